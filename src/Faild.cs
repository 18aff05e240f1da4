/*
 * Start wires the retry and home buttons, then runs one long chain of tweens in which each
 * completion callback starts the next step, ending with the game over music, whose callback
 * chooses between the retry modal and the marathon result. Connect(true) and Connect(false)
 * bracket two waits: the GameOver server call and the music start. CountnueMenu handles retry
 * through a confirmation modal and a rewarded ad.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Failure screen: hides the controls, fades in, drops text and dots one by one, tilts them, then
/// shows the retry modal, or the marathon result in marathon mode.
/// </summary>
public class Faild : MonoBehaviour
{
    [SerializeField]
    private GameObject virtualConroller;
    [SerializeField]
    private GameObject pauseButton;
    [SerializeField]
    private Transform parent;
    [SerializeField]
    private Image fadeImage;
    [SerializeField]
    private Transform textParent;
    [SerializeField]
    private Image text001;
    [SerializeField]
    private Image text002;
    [SerializeField]
    private Image text003;
    [SerializeField]
    private Image text004;

    [SerializeField]
    private Image dot001;
    [SerializeField]
    private Image dot002;
    [SerializeField]
    private Image dot003;

    [SerializeField]
    private Image modalBg;

    [SerializeField]
    private Button retryButton;
    [SerializeField]
    private Button backHomeButton;

    private void Start()
    {
        virtualConroller.SetActive(false);
        pauseButton.SetActive(false);
        // The instance is captured once and reused in the button and tween callbacks below.
        TransitionManager manager = SingletonBehaviour<TransitionManager>.Instance;

        retryButton.onClick.AddListener(() =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
            CountnueMenu();
        });

        backHomeButton.onClick.AddListener(() =>
        {
            // Connect(true) is set before Api.GameOver, which sends GameManager's repair battery
            // value, and Connect(false) runs in its callback.
            SingletonBehaviour<TransitionManager>.Instance.Connect(true);
            Api.GameOver(SingletonBehaviour<GameManager>.Instance.GetRepairBattery(), () =>
            {
                SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                // The double score flag is cleared and the BGM stopped before the home transition.
                SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore = false;
                SingletonBehaviour<AudioManager>.Instance.StopBGM();
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                manager.SceneTransition(SceneData.Home);
            });
        });

        // The 1 s fade runs alongside the text drop chain, which starts at the same time.
        fadeImage.DOFade(1f, 1f);
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_faild");
        // Each glyph drops to local Y 0 over 0.3 s; OnUpdate fires on every tween frame, so a new
        // 0.3 s fade to full alpha starts on each frame of the drop.
        text001.transform.DOLocalMoveY(0f, 0.3f).OnUpdate(() =>
        {
            text001.DOFade(1f, 0.3f);
        }).OnComplete(() =>
        {
            // On landing, the glyph hops 20 units up and back in place over 0.4 s while the next
            // glyph starts its drop, so the hops overlap.
            text001.transform.DOLocalJump(text001.transform.localPosition, 20f, 1, 0.4f);
            text002.transform.DOLocalMoveY(0f, 0.3f).OnUpdate(() =>
            {
                text002.DOFade(1f, 0.3f);
            }).OnComplete(() =>
            {
                text002.transform.DOLocalJump(text002.transform.localPosition, 20f, 1, 0.4f);
                text003.transform.DOLocalMoveY(0f, 0.3f).OnUpdate(() =>
                {
                    text003.DOFade(1f, 0.3f);
                }).OnComplete(() =>
                {
                    text003.transform.DOLocalJump(text003.transform.localPosition, 20f, 1, 0.4f);
                    text004.transform.DOLocalMoveY(0f, 0.3f).OnUpdate(() =>
                    {
                        text004.DOFade(1f, 0.3f);
                    }).OnComplete(() =>
                    {
                        text004.transform.DOLocalJump(text004.transform.localPosition, 20f, 1, 0.4f);
                        // The three dots drop in 0.1 s each, faster than the text.
                        dot001.transform.DOLocalMoveY(0f, 0.1f).OnUpdate(() =>
                        {
                            dot001.DOFade(1f, 0.3f);
                        }).OnComplete(() =>
                        {
                            dot001.transform.DOLocalJump(dot001.transform.localPosition, 20f, 1, 0.4f);
                            dot002.transform.DOLocalMoveY(0f, 0.1f).OnUpdate(() =>
                            {
                                dot002.DOFade(1f, 0.3f);
                            }).OnComplete(() =>
                            {
                                dot002.transform.DOLocalJump(dot002.transform.localPosition, 20f, 1, 0.4f);
                                dot003.transform.DOLocalMoveY(0f, 0.1f).OnUpdate(() =>
                                {
                                    dot003.DOFade(1f, 0.3f);
                                }).OnComplete(() =>
                                {
                                    // Only the last dot's hop has a completion callback. The drops
                                    // end at 1.5 s (4 × 0.3 + 3 × 0.1), this hop ends at 1.9 s,
                                    // and after the 0.2 s delay the 10 degree tilt of textParent
                                    // finishes at about 2.3 s.
                                    dot003.transform.DOLocalJump(dot003.transform.localPosition, 20f, 1, 0.4f).OnComplete(() =>
                                    {
                                        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_faildDown");
                                        textParent.DOLocalRotate(new Vector3(0f, 0f, 10f), 0.2f).SetDelay(0.2f).OnComplete(() =>
                                        {
                                            // Connect stays true from here until the game over
                                            // BGM's callback runs.
                                            SingletonBehaviour<TransitionManager>.Instance.Connect(true);

                                            SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_inGame_gameOver", AudioManager.BGM_FADE_SPEED_RATE_HIGH, () =>
                                            {
                                                SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                                                // Outside the marathon the retry modal opens by
                                                // scaling modalBg's Y to 1 after 1 s. The marathon
                                                // clears the double score flag and goes to its result.
                                                if (manager.mode != TransitionManager.Mode.Marathon)
                                                {
                                                    modalBg.transform.DOScaleY(1f, 0.4f).SetDelay(1f);
                                                }
                                                else
                                                {
                                                    SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore = false;
                                                    manager.SceneTransition(SceneData.MarathonResult);
                                                }
                                            }, true);
                                        });
                                    });
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Loads the confirmation modal prefab from Resources on each retry press and opens a new
    /// instance under parent.
    /// </summary>
    private void CountnueMenu()
    {
        ConfirmationModal confirmationModal = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
        if (null != confirmationModal)
        {
            ConfirmationModal modal = Instantiate(confirmationModal, parent);
            modal.OpenModal("確認");
            // The first callback shows a rewarded ad and reloads Main with the BGM stopped only
            // when ShowAds reports the ad finished; if the ad is not ready, skipped or failed, no
            // scene change happens. The second callback calls the modal's OnPushOK.
            modal.SetData("動画を見ることで\nアイテムを消費せずに\nリトライできます。\n動画を見ますか？", () =>
            {
                OpenAds.ShowAds(() =>
                {
                    SingletonBehaviour<AudioManager>.Instance.StopBGM();
                    SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Main);
                });
            }, () =>
            {
                modal.OnPushOK();
            });
        }
        else
        {
            // Without the prefab, the retry goes straight to Main with no ad.
            AppDebug.LogError("ADSエラー");
            SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Main);
        }
    }
}
