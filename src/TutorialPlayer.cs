/*
 * Reacts to trigger objects tagged Tutorial whose names match the battery step or the enemy step.
 * It pauses the game by setting timeScale to 0, plays a surprise animation through AnimationEvent,
 * and then opens the matching tutorial modal. Closing the modal restores timeScale to 1, and the
 * enemy step also reactivates every enemy in becamedEnemies.
 */
using UnityEngine;

public class TutorialPlayer : MonoBehaviour {
    [SerializeField] Animator animator;
    AnimationEvent animationEvent;
    const string tutorialBattery = "TutorialBatteryCollider";
    const string tutorialBox = "TutorialEnemyCollider";
    const string surpriseAnimation = "anim_Surprise";

    void Start() {
        // The animator runs on unscaled time so the surprise animation still plays while timeScale
        // is 0.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        animationEvent = animator.GetComponent<AnimationEvent>();
    }

    void OnTriggerEnter(Collider col) {
        if (!col.CompareTag("Tutorial")) {
            return;
        }

        // The steps are told apart by the trigger object's name.
        if (tutorialBattery == col.name) {
            if (Time.timeScale != 0) {
                Time.timeScale = 0;
            }

            animationEvent.StartAction(() => {
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_happening");
                    animator.Play(surpriseAnimation);
                },
                //アニメーションクリア後
                () => {
                    SingletonBehaviour<TutorialManager>.Instance.CreateModal(
                        Tutorial_Type.MAIN, TutorialStep.Step02,() => {
                            Time.timeScale = 1;
                        });
                    // Destroying the trigger after the animation keeps this step from firing
                    // again.
                    Destroy(col.gameObject);
                });
        }
        if (tutorialBox == col.name) {
            if (Time.timeScale != 0) {
                Time.timeScale = 0;
            }

            animationEvent.StartAction(() => {
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_happening");
                    animator.Play(surpriseAnimation);
                },
                //アニメーションクリア後
                () => {
                    SingletonBehaviour<TutorialManager>.Instance.CreateModal(
                        Tutorial_Type.MAIN, TutorialStep.Step03,() => {
                            Time.timeScale = 1;
                            // Reactivates the enemies only after the modal closes and time has
                            // resumed.
                            for (int i = 0; i < SingletonBehaviour<EnemyManager>.Instance.becamedEnemies.Count; i++){
                                SingletonBehaviour<EnemyManager>.Instance.becamedEnemies[i].gameObject.SetActive(true);
                            }
                        });
                    Destroy(col.gameObject);
                });
        }
    }
}
