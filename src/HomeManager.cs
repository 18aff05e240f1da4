/*
 * Runs the home screen. Awake wires the menu buttons, then SetCurrentState(Standby) starts a chain
 * of states in which each state moves to the next from an asynchronous callback. Standby resets
 * DataInfoManager and loads unlock data from the server, Start hooks up animation sounds and plays
 * the BGM, and the fade-out after that enters Idle. Idle shows the tutorial, login bonus, marathon
 * unlock or stage unlock. Button handlers and OpenStageItemModal load modals from Resources and
 * call Api methods, with transitionManager.Connect(true) before each request and Connect(false) in
 * its reply. The flags compared here, such as IsDoubleScore, OpenMarathon and OpenStageOld, live
 * in the shared DataInfoManager and NetManager singletons.
 */
using LordaTix.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeManager : SingletonBehaviour<HomeManager>
{
    /// <summary>
    /// Entering a state runs its action at once through StateChanged; Standby, Start and Idle
    /// follow each other in that order, and Finish has an empty action.
    /// </summary>
    public enum HomeState
    {
        Standby,
        Start,
        Idle,
        Finish
    }

    /// <summary>
    /// Last state passed to SetCurrentState; read only by the log line in StateChanged.
    /// </summary>
    HomeState currentState;

    /// <summary>
    /// Filled with the number of the stage that must be cleared first, which OpenStageItemModal
    /// computes as stageId - 1.
    /// </summary>
    private const string UNLOCK_STAGE_FORMAT = "このステージを開放するには、\n第{0}ステージを\nクリアしてください。";
    private const string UNLOCK_MARATHON_FORMAT = "このモードを開放するには、\n第5ステージのEXPARTを\nクリアしてください。";

    /// <summary>
    /// Index roles are fixed by Awake and SetFireMode: 0 shop, 1 album, 2 other scene, 3 marathon,
    /// 4 the double-score ad offer.
    /// </summary>
    [SerializeField]
    Button[] transitionButtonList;

    /// <summary>
    /// Parent for the confirmation modals and the marathon save modal; the item and stage modals go
    /// under modalParent.
    /// </summary>
    [SerializeField]
    Transform uiParent;
    [SerializeField]
    Transform modalParent;

    /// <summary>
    /// Stored by SetDifficultyId and written to DataInfoManager, together with the stage id, only
    /// after the server accepts a game start.
    /// </summary>
    int difficultyId;
    int stageId;
    int nowMode = 0;

    TransitionManager transitionManager;

    [SerializeField]
    bool isLock = true;

    /// <summary>
    /// Set from the server reply in StandbyAction; IdleAction runs the home tutorial when it is
    /// false.
    /// </summary>
    bool isTutorialEnd = false;


    /// <summary>
    /// Entry i receives the unlock dictionary stored under stage key i + 1, and entry 0 also drives
    /// the stage-open animation and the unlock count check in IdleAction.
    /// </summary>
    [SerializeField]
    StageList[] stageLists;

    /// <summary>
    /// Lock overlay on the marathon button, hidden in Awake when the unlock is already recorded, or
    /// at the end of the unlock animation in IdleAction.
    /// </summary>
    [SerializeField]
    AnimationEvent marathonLockAnimEvent;

    [SerializeField]
    GameObject fireCharacter = null;

    [SerializeField]
    GameObject normalCharacter = null;

    [SerializeField]
    GameObject doubleScoreCharacter = null;

    /// <summary>
    /// Enabled while the marathon unlock sequence plays and turned off at its end.
    /// </summary>
    [SerializeField]
    public Image safeImage;

    /// <summary>
    /// Receives the named animation events key, chain and keyDrop, which StartAction registers.
    /// </summary>
    [SerializeField]
    AnimationEvent animEventHome;

    [SerializeField]
    Image doubleScoreActiveImage = null;

    [SerializeField]
    TweetManager tweetWindow = null;


    // Unityのライフサイクルを使う場合、
    // 基本継承先でOverrideして下さい。
    protected override void Awake()
    {
        base.Awake();

        //マルチタッチ無効
        Input.multiTouchEnabled = false;

        //ダブルスコアチェック
        SetFireMode(SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore);

        // トランジションマネージャー取得
        transitionManager = SingletonBehaviour<TransitionManager>.Instance;

        // fpsを30に変更
        SingletonBehaviour<TerminalManager>.Instance.SetFps(30);

        // Shop
        transitionButtonList[0].onClick.AddListener(() =>
        {
            // The three plain navigation buttons each play the same click sound, then ask
            // TransitionManager for their scene with the second argument false.
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            transitionManager.SceneTransition(SceneData.Shop, false);
        });

        // BOX
        transitionButtonList[1].onClick.AddListener(() =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            transitionManager.SceneTransition(SceneData.Album, false);
        });

        // Other
        transitionButtonList[2].onClick.AddListener(() =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            transitionManager.SceneTransition(SceneData.Other, false);
        });

        //マラソンが開放されている場合
        if (SingletonBehaviour<NetManager>.Instance.userdata.open_marathon)
        {
            // Which handler button 3 gets depends on the server flag open_marathon at Awake time;
            // the lock visuals depend on DataInfoManager.OpenMarathon further down.
            transitionButtonList[3].onClick.AddListener(() =>
            {
                // Loading starts before MarathonLogin and ends once the reply has either built the
                // save modal or started the scene transition.
                transitionManager.Connect(true);
                Api.MarathonLogin((UserMarathonSave save, bool hasSave) =>
                {
                    // A true hasSave means a marathon save exists, so the player chooses between
                    // resuming and discarding it.
                    if (hasSave)
                    {
                        // A saved run exists, so the player chooses between resuming it and
                        // discarding it.
                        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
                        AppDebug.Log(save.ToString());
                        MarathonSaveCheckModal saveModal = Resources.Load<MarathonSaveCheckModal>("Prefabs/UI/Modal/MarathonSaveCheckModal");
                        if (null != saveModal)
                        {
                            MarathonSaveCheckModal modal = Instantiate(saveModal, uiParent);
                            modal.OpenModal("セーブデータ", null, null, true, ScrollType.None);
                            modal.SetText("続きから始める",
                                          "現在のマラソンデータをロードして" + "\n" + "続きから始めます。",
                                          "最初から始める",
                                          "保存しているマラソンデータを破棄して" + "\n" + "新しくゲームを始めます。");
                            // The save modal shows the saved floor and score and takes two
                            // callbacks. Both callbacks delete the server-side save first and move
                            // on only when the call reports 1.
                            modal.SetData(save.reach_floor,
                                          save.score,
                                          //続きからボタンが押された場合
                                          () =>
                                          {
                                              transitionManager.Connect(true);
                                              // Continue path: the server copy is deleted, and on
                                              // success the saved score and reach_floor go to
                                              // DataInfoManager.SetMarathonSaveData before the
                                              // switch to the Marathon scene.
                                              Api.MarathonSaveDelete((int success) =>
                                              {
                                                  if (1 == success)
                                                  {
                                                      DataInfoManager dataInfoManager = SingletonBehaviour<DataInfoManager>.Instance;
                                                      dataInfoManager.SetMarathonSaveData(save.score, save.reach_floor);
                                                      SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                                                      // The mode is set before SceneTransition, so it is
                                                      // already Marathon when the transition starts.
                                                      transitionManager.mode = TransitionManager.Mode.Marathon;
                                                      transitionManager.Connect(false);
                                                      transitionManager.SceneTransition(SceneData.Marathon, false);
                                                  }
                                                  else
                                                  {
                                                      // Any value other than 1 counts as failure: loading
                                                      // ends and an error modal appears while the player
                                                      // stays on the home screen.
                                                      ConfirmationModal errorModalPrefab = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
                                                      transitionManager.Connect(false);
                                                      if (null != errorModalPrefab)
                                                      {
                                                          ConfirmationModal errorModal = Instantiate(errorModalPrefab, uiParent);
                                                          errorModal.OpenModal("エラー", null, () =>
                                                          {
                                                              errorModal.OnPushOK();
                                                          }, true);
                                                          errorModal.SetData("セーブデータの更新に失敗しましt。", null, null, false);
                                                      }
                                                  }
                                              });
                                          },
                                          //最初から始めるボタンが押された場合
                                          () =>
                                          {
                                              transitionManager.Connect(true);
                                              // New-game path: the same delete call, but the saved
                                              // score and floor are not passed to DataInfoManager.
                                              Api.MarathonSaveDelete((int success) =>
                                              {
                                                  if (1 == success)
                                                  {
                                                      SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                                                      transitionManager.mode = TransitionManager.Mode.Marathon;
                                                      transitionManager.Connect(false);
                                                      transitionManager.SceneTransition(SceneData.Marathon, false);
                                                  }
                                                  else
                                                  {
                                                      ConfirmationModal errorModalPrefab = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
                                                      transitionManager.Connect(false);
                                                      if (null != errorModalPrefab)
                                                      {
                                                          ConfirmationModal errorModal = Instantiate(errorModalPrefab, uiParent);
                                                          errorModal.OpenModal("エラー", null, () =>
                                                          {
                                                              errorModal.OnPushOK();
                                                          }, true);
                                                          errorModal.SetData("セーブデータの更新に失敗しましt。", null, null, false);
                                                      }
                                                  }
                                              });
                                          });
                            // Runs right after the modal is built, so loading ends while the
                            // player chooses; each choice turns loading back on for its own
                            // request.
                            transitionManager.Connect(false);
                        }
                    }
                    else
                    {
                        // No save on the server, so the marathon starts directly with the mode set
                        // first.
                        AppDebug.Log("not have save data");
                        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
                        transitionManager.mode = TransitionManager.Mode.Marathon;
                        transitionManager.Connect(false);
                        transitionManager.SceneTransition(SceneData.Marathon, false);
                    }
                    // Logged after both branches, whatever the reply held.
                    AppDebug.Log(SingletonBehaviour<NetManager>.Instance.userMarathonData.ToString());
                });
            });
        }
        else
        {
            // While marathon is locked on the server, the button only explains the unlock
            // condition.
            transitionButtonList[3].onClick.AddListener(() =>
            {
                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
                ConfirmationModal modalPrefab = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
                if (modalPrefab != null)
                {
                    ConfirmationModal modal = Instantiate(modalPrefab, uiParent);
                    modal.OpenModal("開放条件", null, null, true, ScrollType.Vertical);
                    modal.SetData(UNLOCK_MARATHON_FORMAT, null, null, false);
                }
            });
        }

        //マラソンがマスターデータで閉じられているかどうか
        if (SingletonBehaviour<DataInfoManager>.Instance.OpenMarathon)
        {
            // OpenMarathon is the locally recorded unlock. When it is already true, the overlay is
            // hidden at once. When it lags behind the server flag, IdleAction plays the unlock
            // animation instead.
            transitionButtonList[3].enabled = true;
            marathonLockAnimEvent.gameObject.SetActive(false);
        }

        //ノーマルモード
        transitionButtonList[4].onClick.AddListener(() =>
        {
            // Offers a rewarded ad that doubles rewards; the button is disabled by SetFireMode
            // while double score is active.
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
            ConfirmationModal modalPrefab = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
            if (modalPrefab != null)
            {
                ConfirmationModal modal = Instantiate(modalPrefab, uiParent);
                modal.OpenModal("確認", null, null, false, ScrollType.Vertical);
                modal.SetData("動画を見ると\n報酬が倍になります。\n動画を見ますか？",
                () =>
                {
                    // The ad starts and the confirmation modal closes in the same step; the
                    // double-score flag and the fire visuals change only in the ShowAds callback.
                    transitionManager.Connect(true);
                    OpenAds.ShowAds(() =>
                    {
                        transitionManager.Connect(false);
                        // The flag is set before SetFireMode reads it, so button 4 is disabled and
                        // the offer cannot be accepted again while the flag stays true.
                        SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore = true;
                        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_fire");
                        SetFireMode(SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore);
                    });
                    modal.OnPushOK();
                }, () =>
                {
                    modal.OnPushOK();
                }, true);
            }
        });

        // Starts the state chain; every later state change comes from callbacks of the state
        // before it.
        SetCurrentState(HomeState.Standby);

    }

    /// <summary>
    /// Stores the state, runs its action synchronously and only then invokes callback. Work the
    /// action left waiting on a network reply or animation is still pending when callback runs.
    /// </summary>
    public void SetCurrentState(HomeState state, Action callback = null)
    {
        currentState = state;
        StateChanged(currentState);

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Maps a state to its action; values outside the four cases do nothing.
    /// </summary>
    void StateChanged(HomeState state)
    {
        AppDebug.Log("HomeState:" + currentState.ToString());
        switch (state)
        {
            case HomeState.Standby:
                StandbyAction();
                break;
            case HomeState.Start:
                StartAction();
                break;
            case HomeState.Idle:
                IdleAction();
                break;
            case HomeState.Finish:
                FinishAction();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clears DataInfoManager before asking for the item list. The reply stores the tutorial flag,
    /// opens the stage lists, ends loading and moves on to Start.
    /// </summary>
    private void StandbyAction()
    {
        //読み込み
        transitionManager.Connect(true);
        //データ初期化
        SingletonBehaviour<DataInfoManager>.Instance.Reset();
        Api.GetUserItemList((bool tutorialDone, Dictionary<int, Dictionary<int, int>> unlockItem) =>
        {
            isTutorialEnd = tutorialDone;
            for (int i = 0; i < stageLists.Length; i++)
            {
                // With three stage lists this reads keys 1, 2 and 3; a key missing from unlockItem
                // makes the Dictionary indexer throw KeyNotFoundException.
                stageLists[i].OpenStage(unlockItem[i + 1]);
            }

            transitionManager.Connect(false);
            SetCurrentState(HomeState.Start);
        }, false);
    }

    /// <summary>
    /// Registers sounds for three named animation events, then starts the home BGM. The BGM
    /// callback fades the transition out and enters Idle only after the fade completes.
    /// </summary>
    private void StartAction()
    {
        animEventHome.SetAction("key", () =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_key");
        });
        animEventHome.SetAction("chain", () =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_chain");
        });
        animEventHome.SetAction("keyDrop", () =>
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_keyDrop");
        });
        //BGM
        SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_home", AudioManager.BGM_FADE_SPEED_RATE_HIGH, () =>
        {
            transitionManager.FadeOut(() =>
            {
                SetCurrentState(HomeState.Idle);
            });
        }, true);
    }

    /// <summary>
    /// Two independent parts: first the tutorial or the login bonus, then either the marathon
    /// unlock animation or the stage unlock handling.
    /// </summary>
    private void IdleAction()
    {
        if (isTutorialEnd)
        {
            // IsLoginBounus is cleared once the modal is created, so each time the flag is raised
            // the bonus modal appears once.
            if (SingletonBehaviour<DataInfoManager>.Instance.IsLoginBounus)
            {
                OpenItemModal modalPrefab = Resources.Load<OpenItemModal>("Prefabs/UI/Modal/LoginItemModal");
                if (null != modalPrefab)
                {
                    OpenItemModal modal = Instantiate(modalPrefab, modalParent);
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_outGame_itemOpen");
                    SingletonBehaviour<DataInfoManager>.Instance.IsLoginBounus = false;
                }
            }
        }
        else
        {
            // Before the tutorial is done, the login bonus waits until the home tutorial modal
            // calls back; that callback also reports TutorialDone to the server.
            SingletonBehaviour<TutorialManager>.Instance.CreateModal(Tutorial_Type.HOME, TutorialStep.Default, () =>
            {
                Api.TutorialDone(Tutorial_Type.HOME, null);
                transitionManager.Connect(false);
                if (SingletonBehaviour<DataInfoManager>.Instance.IsLoginBounus)
                {
                    OpenItemModal modalPrefab = Resources.Load<OpenItemModal>("Prefabs/UI/Modal/LoginItemModal");
                    if (null != modalPrefab)
                    {
                        OpenItemModal modal = Instantiate(modalPrefab, modalParent);
                        SingletonBehaviour<DataInfoManager>.Instance.IsLoginBounus = false;
                    }
                }
            });
        }

        // A mismatch means the server flag differs from the stored OpenMarathon. The unlock
        // animation plays, and its end callback copies the server flag into OpenMarathon so later
        // visits take the else branch.
        if (SingletonBehaviour<NetManager>.Instance.userdata.open_marathon != SingletonBehaviour<DataInfoManager>.Instance.OpenMarathon)
        {
            safeImage.enabled = true;
            marathonLockAnimEvent.StartAction(() =>
            {
                marathonLockAnimEvent.EventAnimation.Play("anim_StageOpen");
            },
            () =>
            {
                transitionButtonList[3].enabled = true;
                marathonLockAnimEvent.gameObject.SetActive(false);
                SingletonBehaviour<DataInfoManager>.Instance.OpenMarathon = SingletonBehaviour<NetManager>.Instance.userdata.open_marathon;
                // After the marathon animation, the stage unlock item modal is shown when
                // open_stage has grown past OpenStageOld, and OpenStageOld then advances to it.
                if (SingletonBehaviour<DataInfoManager>.Instance.OpenStageOld < SingletonBehaviour<NetManager>.Instance.userdata.open_stage)
                {
                    OpenItemModal modalPrefab = Resources.Load<OpenItemModal>("Prefabs/UI/Modal/OpenItemModal");
                    if (null != modalPrefab)
                    {
                        OpenItemModal modal = Instantiate(modalPrefab, modalParent);
                        modal.SetData(SingletonBehaviour<DataInfoManager>.Instance.OpenItem);
                        SingletonBehaviour<DataInfoManager>.Instance.OpenStageOld = SingletonBehaviour<NetManager>.Instance.userdata.open_stage;
                        safeImage.enabled = false;
                    }
                }
                else
                {
                    safeImage.enabled = false;
                }
            });
        }
        else
        {
            // Example with 5 elements in stageLists[0]: an open_stage of 5 or more takes this
            // branch and shows the item modal only if it exceeds OpenStageOld. Below 5, the open
            // animation plays and each list then reapplies OpenStage(null).
            if (SingletonBehaviour<NetManager>.Instance.userdata.open_stage >= stageLists[0].GetElementCount())
            {
                if (SingletonBehaviour<NetManager>.Instance.userdata.open_stage > SingletonBehaviour<DataInfoManager>.Instance.OpenStageOld)
                {
                    OpenItemModal modalPrefab = Resources.Load<OpenItemModal>("Prefabs/UI/Modal/OpenItemModal");
                    if (null != modalPrefab)
                    {
                        OpenItemModal modal = Instantiate(modalPrefab, modalParent);
                        modal.SetData(SingletonBehaviour<DataInfoManager>.Instance.OpenItem);
                        SingletonBehaviour<DataInfoManager>.Instance.OpenStageOld = SingletonBehaviour<NetManager>.Instance.userdata.open_stage;
                    }
                }
            }
            else
            {
                stageLists[0].OpenAnim(() =>
                {
                    for (int i = 0; i < stageLists.Length; i++)
                    {
                        stageLists[i].OpenStage(null);
                    }
                });
            }
        }
    }

    /// <summary>
    /// The Finish state exists but has no action.
    /// </summary>
    private void FinishAction()
    {

    }

    // 指定したステージ選択モーダル開く
    public void OpenStageItemModal(int stageId)
    {
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_3");
        // The parameter stageId is the one the start callback below captures; the field copy is
        // kept for other readers.
        SetStageId(stageId);

        // Locked when stageId - 1 exceeds open_stage. With open_stage 2, stage 4 gives 3 > 2, so
        // the modal asks the player to clear stage 3. Stage 3 gives 2 > 2, which is false, so its
        // item modal opens.
        if (stageId - 1 > SingletonBehaviour<NetManager>.Instance.userdata.open_stage)
        {
            ConfirmationModal modalPrefab = Resources.Load<ConfirmationModal>("Prefabs/UI/Modal/ConfirmationModal");
            if (modalPrefab != null)
            {
                ConfirmationModal modal = Instantiate(modalPrefab, uiParent);
                modal.OpenModal("開放条件", null, null, true, ScrollType.Vertical);
                modal.SetData(string.Format(UNLOCK_STAGE_FORMAT, stageId - 1), null, null, false);
            }
        }
        else
        {
            List<UserItemData> userItem = SingletonBehaviour<NetManager>.Instance.userItem.userItemList;

            StageItemModal modalPrefab = Resources.Load<StageItemModal>("Prefabs/UI/Modal/StageItemModal");
            if (null != modalPrefab)
            {
                StageItemModal modal = Instantiate(modalPrefab, modalParent);
                // The parent callback passed here does nothing; the last callback to SetData
                // closes the modal.
                modal.OpenModal("使用アイテム確認", (parent) =>
                {
                    return;
                }, null, false, ScrollType.None);
                modal.SetData(
                userItem,
                 (useItem) =>
                 {
                     // Start pressed: each bought item is added with quantity 1 and its price
                     // summed. Two items at 100 and 200 give two entries and totalPrice 300.
                     // Dictionary.Add throws if two bought items share an item_id.
                     transitionManager.Connect(true);
                     //スタートステージ処理
                     int totalPrice = 0;
                     System.Collections.Generic.Dictionary<int, int> buyStageItem = null;
                     if (modal.GetBuyItemList() != null)
                     {
                         foreach (StageItem buyItem in modal.GetBuyItemList())
                         {
                             if (buyStageItem == null)
                             {
                                 buyStageItem = new System.Collections.Generic.Dictionary<int, int>();
                             }
                             buyStageItem.Add(buyItem.GetItemData.item_id, 1);//アイテムは一つずつ
                             totalPrice += buyItem.GetItemData.price;
                         }
                     }

                     // buyStageItem stays null when nothing was bought, which skips BuyItem and
                     // goes straight to GameStart.
                     if (buyStageItem != null)
                     {
                         // GameStart is sent only from BuyItem's success callback, so purchased
                         // items exist on the server before the start uses them.
                         Api.BuyItem(buyStageItem, 0, totalPrice, () =>
                         {
                             Api.GameStart(useItem.GetUseStageItem(), () =>
                             {
                                 // difficultyId is whatever SetDifficultyId last stored. Stage and
                                 // item choices reach DataInfoManager only after the server
                                 // accepts the start, and the BGM stops before the Main scene
                                 // loads.
                                 SingletonBehaviour<DataInfoManager>.Instance.SetStageId(difficultyId, stageId);
                                 SingletonBehaviour<DataInfoManager>.Instance.SetStageItemId(useItem.GetUseStageItem());
                                 SingletonBehaviour<AudioManager>.Instance.StopBGM();
                                 transitionManager.Connect(false);
                                 SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Main, false);
                             }, () =>
                             {
                                 SingletonBehaviour<NetManager>.Instance.OpenErrorModal("エラー", "アイテム消費に失敗しました", null, false);
                             });
                         }, null
                         , false);
                     }
                     else
                     {
                         Api.GameStart(useItem.GetUseStageItem(), () =>
                         {
                             SingletonBehaviour<DataInfoManager>.Instance.SetStageId(difficultyId, stageId);
                             SingletonBehaviour<DataInfoManager>.Instance.SetStageItemId(useItem.GetUseStageItem());
                             SingletonBehaviour<AudioManager>.Instance.StopBGM();
                             transitionManager.Connect(false);
                             SingletonBehaviour<TransitionManager>.Instance.SceneTransition(SceneData.Main, false);
                         }, () =>
                         {
                             SingletonBehaviour<NetManager>.Instance.OpenErrorModal("エラー", "アイテム消費に失敗しました", null, false);
                         });
                     }
                 }, () =>
                   {
                       modal.OnPushOK();
                   }
                );
            }
            else
            {
                // Reached when the StageItemModal prefab cannot be loaded; nothing else happens.
                AppDebug.LogError("Null:ModalController");
            }
        }

    }

    /// <summary>
    /// Read only by the game-start callbacks in OpenStageItemModal, so it must be set before a
    /// stage is started there.
    /// </summary>
    public void SetDifficultyId(int id)
    {
        difficultyId = id;
    }

    public void SetStageId(int id)
    {
        stageId = id;
    }

    /// <summary>
    /// Switches between the normal and double-score looks. true shows the fire character and hides
    /// the normal character, the tweet window and the indicator image, and it disables the ad
    /// button component; false does the reverse.
    /// </summary>
    void SetFireMode(bool isDouble)
    {
        doubleScoreActiveImage.enabled = !isDouble;
        transitionButtonList[4].enabled = !isDouble;
        fireCharacter.SetActive(isDouble);
        normalCharacter.SetActive(!isDouble);
        tweetWindow.gameObject.SetActive(!isDouble);
    }
}
