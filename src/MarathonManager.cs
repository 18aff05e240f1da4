/*
 * Runs the marathon lobby screen. Awake wires the navigation buttons, syncs the double-score
 * display and enters Standby, and every call to SetCurrentState runs the action for that state.
 * Standby loads the ranking and then the user item list, unlocks stage items and may show the
 * tutorial before moving to Start. Start plays the lobby music and fades the screen in before
 * moving to Idle. DataInfoManager holds the run's scores, clear count and double-score flag, which
 * the leave button, the video offer and OpenStageItemModal all read or reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class MarathonManager : MonoBehaviour
{
    /// <summary>
    /// Standby and Start are entered from Awake and from server and audio callbacks, and Start ends
    /// by entering Idle.
    /// </summary>
    public enum MarathonState
    {
        Standby = 0,
        Start = 1,
        Idle = 2,
        Finish = 3,
    }

    /// <summary>現在HomeState</summary>
    MarathonState currentState;
    /// <summary>ボタン変換用List</summary>
    [SerializeField] List<Button> transitionButtonList;

    /// <summary>
    /// Parent for the save, error and video modals; the stage item modal goes under modalParent
    /// instead.
    /// </summary>
    [SerializeField] Transform uiParent;
    [SerializeField] Transform modalParent;
    [SerializeField] Ranking ranking;

    /// <summary>
    /// Its score and reach_floor are filled just before the save prompt opens and sent unchanged by
    /// Api.MarathonSave.
    /// </summary>
    public UserMarathonSave save;
    [SerializeField] GameObject doubleUpCharacter;
    [SerializeField] GameObject normalCharacter;
    [SerializeField] Image doubleScoreActiveImage;

    /// <summary>
    /// Overwritten with ClearCount + 1 when a game starts, so the difficulty follows the marathon's
    /// progress rather than this starting value.
    /// </summary>
    int difficultyId = 1;
    /// <summary>
    /// Sent with the difficulty when a game starts; SetStageId can replace the default of 6.
    /// </summary>
    int stageId = 6;
    TransitionManager transitionManager;

    private void Awake()
    {
        transitionManager = SingletonBehaviour<TransitionManager>.Instance;

        Input.multiTouchEnabled = false;
        // The flag can already be on when this scene loads, so the characters and the video button
        // are set from it before any input.
        SetFireMode(SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore);
        SingletonBehaviour<TerminalManager>.Instance.SetFps(30);

        transitionButtonList[0].onClick.AddListener(() => {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            transitionManager.SceneTransition(SceneData.Other);
        });

        transitionButtonList[1].onClick.AddListener(() => {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            transitionManager.SceneTransition(SceneData.Album);
        });

        transitionButtonList[2].onClick.AddListener(() => {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            transitionManager.SceneTransition(SceneData.Shop);
        });

        // Sums the run's scores to decide whether there is anything to save. Scores 120, 0 and 30
        // give 150 and open the save prompt; a null list or all-zero scores reset the marathon and
        // go Home at once.
        transitionButtonList[3].onClick.AddListener(() => {
            var dataInfoManager = SingletonBehaviour<DataInfoManager>.Instance;
            var scoreList = dataInfoManager.ScoreList;
            int score = 0;
            if (scoreList != null) {
                for (int i = 0; i < scoreList.Count; i++) {
                    score += scoreList[i];
                }
            }

            if (scoreList == null || score == 0) {
                dataInfoManager.MarathonRest();
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                transitionManager.mode = TransitionManager.Mode.Stage;
                transitionManager.SceneTransition(SceneData.Home);
            }
            else {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
                MarathonSaveCheckModal modalObj = Resources.Load<MarathonSaveCheckModal>("Prefabs/UI/Modal/MarathonSaveCheckModal");
                if (null != modalObj) {
                    var modal = Instantiate(modalObj, uiParent);
                    modal.OpenModal("セーブ確認");
                    modal.SetText("セーブする", "現在のマラソンデータをセーブします。\n次回、このデータの続きから遊べます。"
                        , "セーブしない", "現在のマラソンデータを破棄します。\nこのデータに戻すことができなくなります。");

                    // Both fields are taken at the moment of the prompt, so the saved run is the
                    // one the player sees in the modal.
                    save.score = score;
                    save.reach_floor = dataInfoManager.ClearCount;
                    // The save callback leaves only when the server reports success (1). Any other
                    // result keeps the player on this screen and shows an error modal.
                    modal.SetData(save.reach_floor, save.score,
                        () => {
                            Api.MarathonSave(save, success => {
                                //0..失敗、1..成功
                                if (success == 1) {
                                    dataInfoManager.MarathonRest();
                                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                                    transitionManager.mode = TransitionManager.Mode.Stage;
                                    transitionManager.SceneTransition(SceneData.Home);
                                } else {
                                    var errorModalObj = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
                                    if (null != errorModalObj) {
                                        var errorModal = Instantiate(errorModalObj, uiParent);
                                        errorModal.OpenModal("エラー", null, () => {
                                            errorModal.OnPushOK();
                                        });
                                        errorModal.SetData("セーブデータの更新に失敗しましt。");
                                    }
                                }

                            });
                        },
                        () => {
                            // Discarding resets the marathon data and leaves the same way as a
                            // successful save.
                            dataInfoManager.MarathonRest();
                            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                            transitionManager.mode = TransitionManager.Mode.Stage;
                            transitionManager.SceneTransition(SceneData.Home);
                        });
                }
            }
        });

        transitionButtonList[4].onClick.AddListener(() => {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
            var obj = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
            if (obj != null) {
                var modal = Instantiate(obj, uiParent);
                modal.OpenModal("確認", null, null, false, ScrollType.Vertical);
                modal.SetData("動画を見ると\n報酬が倍になります。\n動画を見ますか？",
                    () => {
                        // The loading cover stays on until the ad callback turns it off. The
                        // confirmation modal closes at once, without waiting for the ad.
                        transitionManager.Connect(true);
                        OpenAds.ShowAds(() => {
                            // Double score is switched on only from the ad completion callback.
                            // SetFireMode then hides this offer.
                            SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore = true;
                            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_fire");
                            SetFireMode(SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore);
                            transitionManager.Connect(false);
                        });
                        modal.OnPushOK();
                    },
                    () => {
                        modal.OnPushOK();
                    }, true);
            }

        });

        // Standby is entered only after every listener is attached, so the screen is fully wired
        // before its server calls start.
        SetCurrentState(MarathonState.Standby);
    }

    /// <summary>
    /// 現在のステートを設定
    /// </summary>
    public void SetCurrentState(MarathonState state, Action callback = null)
    {
        // The state action runs before callback. The callback sees the new state, but any server
        // or audio work the action started may still be pending.
        currentState = state;
        StateChanged(currentState);
        callback?.Invoke();
    }

    /// <summary>
    /// ステートが変わったとき実行
    /// </summary>
    private void StateChanged(MarathonState state)
    {
        AppDebug.Log("HomeState:" + currentState.ToString());
        switch (state) {
            case MarathonState.Standby:
                StandbyAction();
                break;
            case MarathonState.Start:
                StartAction();
                break;
            case MarathonState.Idle:
                IdleAction();
                break;
            case MarathonState.Finish:
                FinishAction();
                break;
            default:
                break;
        }
    }

    private void StandbyAction()
    {
        // Each load runs inside the previous one's callback: ranking, then the user item list,
        // then the tutorial check, then Start.
        Api.MarathonRanking(new Action<MarathonRankingData, bool>((data, tutorialDone) => {
            //大会用初期化
            ranking.CreateRanking(data);

            Api.GetUserItemList((stageTuto, rankDic) => {
                var itemDataList = SavableSingletonBase<Master.ItemsData>.Instance.itemDataList;
                if (itemDataList != null) {
                    int openStage = SingletonBehaviour<NetManager>.Instance.userdata.open_stage;
                    var userItemDic = SingletonBehaviour<NetManager>.Instance.userItem.GetUserItemDic();
                    // The first master item is always unlocked. A later item at index i stays
                    // locked while i exceeds open_stage, so with open_stage 2 the items at indexes
                    // 0 to 2 open and index 3 onward stay locked.
                    userItemDic[itemDataList[0].item_id].isLock = false;
                    for (int i = 1; i < itemDataList.Count; i++) {
                        userItemDic[itemDataList[i].item_id].isLock = i > openStage;
                    }
                }

                // The tutorial modal is only created here, and Start is entered right after
                // without waiting for it to close.
                if (!tutorialDone) {
                    //チュートリアル完了送信
                    var tutorialManager = SingletonBehaviour<TutorialManager>.Instance;
                    tutorialManager.CreateModal(Tutorial_Type.MARATHON, TutorialStep.Default, () => {
                        //チュートリアル更新
                        Api.TutorialDone(Tutorial_Type.MARATHON);
                    });
                }
                SetCurrentState(MarathonState.Start);
            }, false);
        }));
        // Reset runs as soon as the ranking request is issued, not inside its callback.
        SingletonBehaviour<DataInfoManager>.Instance.Reset();
    }

    private void StartAction()
    {
        // The loading cover hides the wait for the music. The callback removes it and fades the
        // screen in before entering Idle.
        transitionManager.Connect(true);
        SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_marathon", AudioManager.BGM_FADE_SPEED_RATE_HIGH, () => {
            transitionManager.Connect(false);
            transitionManager.FadeOut(() => {
                SetCurrentState(MarathonState.Idle);
            });
        }, true);
    }

    private void IdleAction()
    {
    }

    private void FinishAction()
    {
    }

    /// <summary>
    /// Opens the item picker. Confirming buys any items chosen for purchase, reports the items used
    /// through Api.GameStart, stores difficulty, stage and item in DataInfoManager, stops the music
    /// and loads the main scene.
    /// </summary>
    public void OpenStageItemModal()
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
        var userItemsData = SingletonBehaviour<NetManager>.Instance.userItem.userItemList;
        StageItemModal modalObj = Resources.Load<StageItemModal>("Prefabs/UI/Modal/StageItemModal");
        if (null != modalObj) {
            var modal = Instantiate(modalObj, modalParent);
            modal.OpenModal("使用アイテム確認", (parent) => {}, null, false);
            modal.SetData(userItemsData,
                (useItem) => {
                    // The loading cover stays on through the purchase and game start. On failure,
                    // NetManager.OpenErrorModal turns it off.
                    transitionManager.Connect(true);
                    int price = 0;
                    //購入
                    Dictionary<int, int> bookDic = null;
                    if (modal.GetBuyItemList() != null) {
                        foreach (var item in modal.GetBuyItemList()) {
                            if (bookDic == null) {
                                bookDic = new Dictionary<int, int>();
                            }
                            // Each bought item is booked with quantity 1 and its price added to
                            // the total, so items priced 100 and 250 send 350. Dictionary.Add
                            // throws if an item_id repeats, so the buy list must hold distinct
                            // items.
                            bookDic.Add(item.GetItemData.item_id, 1);
                            price += item.GetItemData.price;
                        }
                    }

                    if (bookDic != null) {
                        Api.BuyItem(bookDic, Api.BOOK_TYPE.NOMALBUY, price, () => {
                            // アイテム使用
                            Api.GameStart(useItem.GetUseStageItem(), () => {
                                    // With ClearCount 4 the game starts at difficulty 5 on
                                    // stageId, which is 6 unless SetStageId changed it.
                                    difficultyId = SingletonBehaviour<DataInfoManager>.Instance.ClearCount + 1;
                                    SingletonBehaviour<DataInfoManager>.Instance.SetStageId(difficultyId, stageId);
                                    SingletonBehaviour<DataInfoManager>.Instance.SetStageItemId(useItem.GetUseStageItem());
                                SingletonBehaviour<AudioManager>.Instance.StopBGM();

                                transitionManager.Connect(false);
                                SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Main);
                            }, () => {
                                SingletonBehaviour<NetManager>.Instance.OpenErrorModal("エラー", "アイテム消費に失敗しました", null, false);
                            });
                        });
                    } else {
                        // アイテム使用
                        Api.GameStart(useItem.GetUseStageItem(), () => {
                                difficultyId = SingletonBehaviour<DataInfoManager>.Instance.ClearCount + 1;
                                SingletonBehaviour<DataInfoManager>.Instance.SetStageId(difficultyId, stageId);
                                SingletonBehaviour<DataInfoManager>.Instance.SetStageItemId(useItem.GetUseStageItem());
                            SingletonBehaviour<AudioManager>.Instance.StopBGM();

                            transitionManager.Connect(false);
                            SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Main);
                        }, () => {
                            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("エラー", "アイテム消費に失敗しました", null, false);
                        });
                    }
                },
                () => {
                    modal.OnPushOK();
                });

        } else {
            AppDebug.LogError("Null:ModalController");
        }
    }

    public void SetDifficultyId(int id)
    {
        difficultyId = id;
    }

    public void SetStageId(int id)
    {
        stageId = id;
    }

    /// <summary>
    /// The video button and its badge show only while double score is off, and the doubled and
    /// normal characters swap on the same flag.
    /// </summary>
    private void SetFireMode(bool isDouble)
    {
        // 無料2倍ボタンの有効切り替え
        transitionButtonList[4].enabled = !isDouble;
        doubleScoreActiveImage.enabled = !isDouble;
        doubleUpCharacter.SetActive(isDouble);
        normalCharacter.SetActive(!isDouble);
    }
}
