/*
 * Plays the stage clear sequence and then leaves the scene. Start shows the effect, plays a sound
 * and the first particles, then scales the five text images up and back one after another through
 * chained tween callbacks, and the last callback fires the second particles and sets clearFlg.
 * Update then waits about one second, counted in frames, and either goes to the result scene or,
 * in tutorial mode, pauses for the final tutorial modal before returning home.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Clear : MonoBehaviour
{
    [SerializeField]
    private GameObject clearEffect;

    /// <summary>
    /// Number of completed waits of fps+2 frames since clearFlg became true.
    /// </summary>
    private int count = 0;
    private int timeCount = 0;
    /// <summary>
    /// Number of waits needed before leaving; with 1 the scene changes after the first wait.
    /// </summary>
    private int transitionCount = 1;

    private int fps = 60;
    private bool clearFlg = false;
    public bool ClearFlg { get { return clearFlg; } }

    [SerializeField]
    private Image text001;
    [SerializeField]
    private Image text002;
    [SerializeField]
    private Image text003;
    [SerializeField]
    private Image text004;
    [SerializeField]
    private Image text005;

    [SerializeField]
    private ParticleSystem particleLeft001;
    [SerializeField]
    private ParticleSystem particleRight001;
    [SerializeField]
    private ParticleSystem particleLeft002;
    [SerializeField]
    private ParticleSystem particleRight002;

    private void Start()
    {
        // The frame-counted wait in Update is based on this value; the field's 60 only applies
        // until Start runs.
        fps = SingletonBehaviour<TerminalManager>.Instance.Fps;
        clearFlg = false;

        clearEffect.SetActive(true);
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_clear");

        particleRight001.Play();
        particleLeft001.Play();

        // Each text grows to 1.2 over 0.4 s, and its completion starts both its shrink back to 1
        // over 0.3 s and the next text's growth, so the pops overlap and the chain ends 5 × 0.4 =
        // 2 s after Start.
        text001.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).OnComplete(() =>
        {
            text001.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
            text002.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).OnComplete(() =>
            {
                text002.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
                text003.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).OnComplete(() =>
                {
                    text003.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
                    text004.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).OnComplete(() =>
                    {
                        text004.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
                        text005.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.4f).OnComplete(() =>
                        {
                            text005.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
                            particleRight002.Play();
                            particleLeft002.Play();
                            clearFlg = true;
                        });
                    });
                });
            });
        });
    }

    private void Update()
    {
        if (clearFlg)
        {
            if (count >= transitionCount)
            {
                if (SingletonBehaviour<TransitionManager>.Instance.mode != TransitionManager.Mode.Tutorial)
                {
                    SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Result);
                }
                else
                {
                    // Time is frozen while the tutorial modal is open; the modal's callback sets
                    // it back to 1 before leaving.
                    Time.timeScale = 0f;
                    SingletonBehaviour<TutorialManager>.Instance.CreateModal(Tutorial_Type.MAIN, TutorialStep.Step04, () =>
                    {
                        Api.TutorialDone(Tutorial_Type.MAIN);
                        Time.timeScale = 1f;
                        // Mode is reset to Stage before going home, so a later clear takes the
                        // result-scene branch above.
                        SingletonBehaviour<TransitionManager>.Instance.mode = TransitionManager.Mode.Stage;
                        SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Home, false, () =>
                        {
                            // GameManager's dictionaries are cleared in the callback passed to the
                            // home transition.
                            SingletonBehaviour<GameManager>.Instance.DicClear();
                        });
                    });
                }

                // Clearing the flag right after starting a transition makes this branch run once;
                // count is not reset.
                clearFlg = false;
            }
            else
            {
                // timeCount climbs from 0 to fps+1 and resets on the next frame, so each count
                // takes fps+2 frames; at fps 60 that is 62 frames.
                if (timeCount > fps)
                {
                    count++;
                    timeCount = 0;
                }
                else
                {
                    timeCount++;
                }
            }
        }
    }
}
