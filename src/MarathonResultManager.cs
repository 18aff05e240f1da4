/*
 * Plays the marathon result screen. Standby sends the run's scores and clear count to the server,
 * then enters Start once the result music is ready and the screen has faded in. Start chains
 * DOTween animations that reveal the floor count, count the score up to the server's total and
 * show the high-score badge on a new best, then enters Finish. Finish enables the tap button,
 * which resets the marathon data and returns to the marathon lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;

public class MarathonResultManager : MonoBehaviour
{
    public enum MarathonResultState
    {
        Standby = 0,
        Start = 1,
        Finish = 2,
    }

    /// <summary>プレイヤーステート</summary>
    private MarathonResultState currentState;

    [SerializeField]
    private Image baseImage;

    [SerializeField]
    private Image completeImage;

    [SerializeField]
    private GameObject floarParent;

    [SerializeField]
    private Text floarText;

    [SerializeField]
    private GameObject scoreParent;

    [SerializeField]
    private Text scoreText;

    /// <summary>
    /// Replaced with ClearCount in StandbyAction before any tween reads it.
    /// </summary>
    private int floarNum = 50;

    [SerializeField]
    private Button skipButton;

    [SerializeField]
    private Image tapImage;

    [SerializeField]
    private GameObject character;

    [SerializeField]
    private ParticleSystem particle;

    [SerializeField]
    private Button tapButton;

    /// <summary>
    /// Driven by the tweens from their starting value of 0 up to floarNum and scoreNum; the texts
    /// are redrawn from them on each update.
    /// </summary>
    private int floarCount;
    private int scoreCount;

    /// <summary>
    /// Total returned by the server, not a local sum of the score list.
    /// </summary>
    private int scoreNum;

    private Sequence sequence;

    /// <summary>
    /// Guards the move to Finish so the character, the particles and the state change happen only
    /// once.
    /// </summary>
    private bool isDataOk;

    private bool isHighScore;
    private bool isReachHigher;
    [SerializeField] AnimationEvent marathonResultAnimEvent;
    [SerializeField] Animator highScoreAnim;
    [SerializeField] Image highScoreImage;
    private void Start()
    {
        SingletonBehaviour<TerminalManager>.Instance.SetFps(30);
        Input.multiTouchEnabled = false;

        // The result animation fires the "cheer" event to play the cheer sound.
        marathonResultAnimEvent.SetAction("cheer", () => {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_cheer");
        });

        SetCurrentState(MarathonResultState.Standby);
    }

    /// <summary>
    /// 現在のステートを設定
    /// </summary>
    public void SetCurrentState(MarathonResultState state, Action callback = null)
    {
        currentState = state;
        StateChanged(currentState);
        callback?.Invoke();
    }

    /// <summary>
    /// ステートが変わったとき実行
    /// </summary>
    private void StateChanged(MarathonResultState state)
    {
        AppDebug.Log("MarathonResultState:" + currentState.ToString());
        switch (state) {
            case MarathonResultState.Standby:
                StandbyAction();
                break;
            case MarathonResultState.Start:
                StartAction();
                break;
            case MarathonResultState.Finish:
                FinishAction();
                break;
            default:
                break;
        }
    }

    private void StandbyAction()
    {
        var dataInfoManager = SingletonBehaviour<DataInfoManager>.Instance;
        // The listener is attached in Standby, and FinishAction makes the button interactable once
        // the animations end.
        tapButton.onClick.AddListener(() => {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            // The finished run is cleared before the lobby loads, so the lobby sees no scores to
            // save.
            dataInfoManager.MarathonRest();
            SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Marathon);
        });

        skipButton.onClick.AddListener(() => {
            OnScreenTap();
        });

        // The floor count comes from local ClearCount, while the score total and high-score flags
        // come back from the server.
        floarNum = dataInfoManager.ClearCount;
        Api.MarathonResult(dataInfoManager.ScoreList, dataInfoManager.ClearCount, (totalScore, highScore, reachHigher) => {
            scoreNum = totalScore;
            isHighScore = highScore;
            isReachHigher = reachHigher;

            // The loading cover hides the music fade. The screen then fades in, and only then does
            // the count-up start.
            SingletonBehaviour<TransitionManager>.Instance.Connect(true);
            SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_result", AudioManager.BGM_FADE_SPEED_RATE_HIGH,  ()=> {
                SingletonBehaviour<TransitionManager>.Instance.Connect(false);
                SingletonBehaviour<TransitionManager>.Instance.FadeOut(() => {
                    SetCurrentState(MarathonResultState.Start);
                });
            }, true);
        });
    }

    private void StartAction()
    {
        // Each stage begins in the previous stage's OnComplete, so floor, score and badge appear
        // one after another rather than together.
        sequence = DOTween.Sequence()
            .OnStart(() => {
                baseImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                completeImage.transform.DOScaleY(1, 1.0f)
                .OnComplete(() => {
                    completeImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_result");
                    floarParent.SetActive(true);
                    floarText.text = floarCount.ToString();
                    floarText.gameObject.SetActive(true);

                    // Counts floarCount from 0 to floarNum over one second after a half-second
                    // delay; with ClearCount 12 the text runs from 0 up to 12.
                    DOTween.To(() => floarCount, (a) => floarCount = a, floarNum, 1.0f)
                        .SetDelay(0.5f)
                        .OnUpdate(() => {
                             floarText.text = floarCount.ToString();
                        })
                        .SetDelay(0.5f)
                        .OnComplete(() => {
                            // The exact floor count is written once the count ends.
                            floarText.text = floarNum.ToString();
                            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_result");
                            scoreParent.SetActive(true);
                            // "{0:#,0}" groups thousands, so 1234567 shows as 1,234,567 and 0
                            // shows as 0.
                            scoreText.text = string.Format("{0:#,0}", scoreCount);
                            scoreText.gameObject.SetActive(true);

                            DOTween.To(() => scoreCount, (a) => scoreCount = a, scoreNum, 1.0f)
                                .SetDelay(0.5f)
                                .OnUpdate(() => {
                                    scoreText.text = string.Format("{0:#,0}", scoreCount);
                                })
                                .OnComplete(() => {
                                    scoreText.text = string.Format("{0:#,0}", scoreNum);
                                    if (isHighScore) {
                                        // The colour tween is started from the scale tween's
                                        // OnUpdate, so more than one can complete. isDataOk lets
                                        // only the first completion show the character and enter
                                        // Finish.
                                        highScoreImage.gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f)
                                            .OnUpdate(() => {
                                                highScoreImage.DOColor(new Color(1f, 1f, 1f, 1f), 0.5f)
                                                    .OnComplete(() => {
                                                        highScoreAnim.enabled = true;
                                                        if (!isDataOk) {
                                                            isDataOk = true;
                                                            character.SetActive(true);
                                                            particle.Play();
                                                            SetCurrentState(MarathonResultState.Finish);
                                                        }
                                                    });
                                            });
                                    } else {
                                        // Without a high score, the finish step runs right after
                                        // the score count ends.
                                        if (!isDataOk) {
                                            isDataOk = true;
                                            character.SetActive(true);
                                            particle.Play();
                                            SetCurrentState(MarathonResultState.Finish);
                                        }
                                    }
                                });
                        });
                });
            });
        sequence.Play();
    }

    private void FinishAction()
    {
        // Finish swaps the skip button for the tap prompt and tap button.
        tapImage.enabled = true;
        tapButton.interactable = true;
        skipButton.interactable = false;
    }

    private void OnScreenTap()
    {
    }
}
