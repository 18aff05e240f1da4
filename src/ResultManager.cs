/*
 * Runs the post-stage result screen as three states. Standby wires the buttons and reads score,
 * rank and background from shared data. It then loads the icon bundle and the album bundle one
 * after the other, starts the result music and calls FadeOut before entering Start. Start plays a
 * chain of DOTween callbacks that counts the salary up, optionally doubles it, reveals the rank,
 * fills the album list and enters Finish. Finish releases sprite lists and enables the tap button
 * that leaves the scene. The name-keyed sprite dictionaries filled in Standby are read back
 * through GetIconSprite and GetDetailSprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ResultManager : SingletonBehaviour<ResultManager>
{
    public enum ResultState
    {
        Standby,
        Start,
        Finish
    }

    /// <summary>
    /// This is changed only through SetCurrentState, which immediately runs the matching action.
    /// </summary>
    private ResultState currentState;

    [SerializeField] private Image baseImage;
    [SerializeField] private Image completeImage;
    [SerializeField] private Image rank;
    [SerializeField] private List<Sprite> rankImageList;
    [SerializeField] private Text salary;
    [SerializeField] private Image salaryUpImage;
    [SerializeField] private Animator salaryUpAnimation;
    [SerializeField] private GameObject characterImage;
    [SerializeField] private GameObject doubleUpCharacterImage;
    [SerializeField] private Transform albumItemParent;
    [SerializeField] private Text tapText;
    [SerializeField] private Button skipButton;
    [SerializeField] private Button tapButton;
    /// <summary>
    /// This is overwritten with DataInfoManager.Score in StandbyAction before any tween reads it.
    /// </summary>
    private int salaryNum = 9780;
    /// <summary>
    /// This is the displayed running value that the tweens animate. It starts at 0, so the first
    /// count-up runs from 0 to salaryNum.
    /// </summary>
    private int coin;

    [SerializeField] List<Sprite> bgImageList;
    [SerializeField] Image bgImage;

    Sequence sequence;

    public enum SequenceState
    {
        Open, Logo, Salary, Rank, Item, End, Max
    }
    private SequenceState sequenceState;

    List<ResultData> resultList;

    /// <summary>
    /// This flag guards the album fill and the move to Finish so they run once, even if a rank
    /// completion callback fires more than once.
    /// </summary>
    bool isDataOk;
    bool scoreSetFlg;

    /// <summary>
    /// Icon sprites are filtered to names that are EnemyList keys. FinishAction clears this
    /// dictionary and sets it to null.
    /// </summary>
    Dictionary<string, Sprite> iconSpriteDic = new Dictionary<string, Sprite>();
    private AssetBundle iconBundle;
    /// <summary>
    /// Album sprites are filtered the same way. They survive FinishAction and are released only
    /// when the tap handler leaves the scene.
    /// </summary>
    Dictionary<string, Sprite> detailSpriteDic = new Dictionary<string, Sprite>();
    private AssetBundle detailBundle;

    [SerializeField] private ResultDetailModal detailModal;

    // Initialized
    protected override void Awake()
    {
        // Entering Standby here starts the whole asset-loading and animation chain as soon as the
        // object wakes.
        base.Awake();
        Input.multiTouchEnabled = false;

        SingletonBehaviour<TerminalManager>.Instance.SetFps(30);

        SetCurrentState(ResultState.Standby);
    }

    public void SetCurrentState(ResultState state, System.Action callback = null)
    {
        currentState = state;
        StateChanged(currentState);

        // The callback runs after the state's action returns, while asynchronous work started by
        // that action may still be pending.
        if(null != callback)
        {
            callback();
        }
    }

    private void StateChanged(ResultState state)
    {
        AppDebug.Log("ResutState:" + currentState.ToString());
        switch (state)
        {
            case ResultState.Standby:
                StandbyAction();
                break;

            case ResultState.Start:
                StartAction();
                break;

            case ResultState.Finish:
                FinishAction();
                break;
        }
    }

    void StandbyAction()
    {
        var transitionManager = SingletonBehaviour<TransitionManager>.Instance;
        // Tapping leaves the scene and releases the detail modal and sprites; it is usable only
        // after FinishAction enables it, and only once.
        tapButton.onClick.AddListener(() => 
        {
            tapButton.interactable = false;
            // The detail modal is released and detailSpriteDic set to null before the scene
            // changes; after that, GetDetailSprite takes its NullReferenceException branch.
            detailModal.Uninit();
            detailSpriteDic.Clear();
            detailSpriteDic = null;
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
            if(transitionManager.mode == TransitionManager.Mode.Stage)
            {
                transitionManager.SceneTransition(SceneData.Home);
            }
            else
            {
                transitionManager.SceneTransition(SceneData.Marathon);
            }            
        });
        // The skip button calls OnScreenTap, and FinishAction makes it non-interactable.
        skipButton.onClick.AddListener(()=> { OnScreenTap(); });

        salaryNum = SingletonBehaviour<DataInfoManager>.Instance.Score;
        // Rank indexes rankImageList and the transition mode indexes bgImageList, so each list
        // needs an entry for every value these can take.
        rank.sprite = rankImageList[SingletonBehaviour<DataInfoManager>.Instance.Rank];
        bgImage.sprite = bgImageList[(int)transitionManager.mode];
        var iconAccess = new ConnectContainer("icon", ConnectContainer.Category.ASSETBUNDLE);
        // The album bundle is requested only after the icon bundle arrives, and the result music
        // only after both dictionaries are filled.
        SingletonBehaviour<NetManager>.Instance.AccessRequest(iconAccess, (loadedIconBundle, iconArg) =>
        {
            // A bundle already held in the field is kept, and the newly delivered one is not
            // stored.
            if(null == iconBundle)
            {
                iconBundle = (AssetBundle)loadedIconBundle;
            }
            var icons = iconBundle.LoadAllAssets<Sprite>();
            SetIconDic(icons);
            var detailAccess = new ConnectContainer("album", ConnectContainer.Category.ASSETBUNDLE);
            SingletonBehaviour<NetManager>.Instance.AccessRequest(detailAccess, (loadedDetailBundle, detailArg) =>
            {
                if (null == detailBundle)
                {
                    detailBundle = (AssetBundle)loadedDetailBundle;
                }
                var details = detailBundle.LoadAllAssets<Sprite>();
                SetDetailDic(details);
                // Connect(true) is lowered again in the PlayBGM callback, and Start is entered
                // only once FadeOut completes.
                transitionManager.Connect(true);
                SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_result", AudioManager.BGM_FADE_SPEED_RATE_HIGH,
                    () =>
                    {
                        transitionManager.Connect(false);
                        SingletonBehaviour<TransitionManager>.Instance.FadeOut(() =>
                        {
                            SetCurrentState(ResultState.Start);
                        });
                    }
                    , true);
            });
        });
    }

    void StartAction()
    {
        // The result music is requested again here, with no callback.
        SingletonBehaviour<AudioManager>.Instance.PlayBGM("bgm_outGame_result", AudioManager.BGM_FADE_SPEED_RATE_HIGH, null, true);
        
        // Nothing is appended to this sequence. The entire animation runs as nested callbacks
        // launched from OnStart, and each step starts the next one in its completion handler.
        sequence = DOTween.Sequence().
            OnStart(() =>
            {
                //Open complete
                completeImage.transform.DOScaleY(1f, 1.0f).OnComplete(() =>
                {
                    completeImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_result");
                    salary.text = string.Format("{0:#,0} G", coin);
                    salary.gameObject.SetActive(true);
                    // This counts coin from its current value up to salaryNum over one second and
                    // reformats the text on every update with thousands separators. For example,
                    // with salaryNum 12000 the text climbs to 12,000 G.
                    DOTween.To(() => coin, a => coin = a, salaryNum, 1.0f).
                        OnUpdate(() => { salary.text = string.Format("{0:#,0} G", coin); }).
                        OnComplete(() =>
                        {
                            salary.text = string.Format("{0:#,0} G", salaryNum);
                            // The double bonus is consumed by resetting IsDoubleScore, so it
                            // applies to this one result only.
                            if (SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore)
                            {
                                SingletonBehaviour<DataInfoManager>.Instance.IsDoubleScore = false;
                                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_result");
                                salaryUpImage.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f);
                                salaryUpImage.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f).OnComplete(() =>
                                {
                                    salaryUpImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                                    salary.color = new Color(1.0f, 0.8f, 0.6f, 1.0f);
                                    // This counts from salaryNum to twice salaryNum in half a
                                    // second; with salaryNum 12000 the text ends at 24,000 G.
                                    // salaryNum itself is left unchanged.
                                    DOTween.To(() => coin, a => coin = a, salaryNum * 2, 0.5f).
                                        OnUpdate(() => { salary.text = string.Format("{0:#,0} G", coin); }).
                                        OnComplete(() =>
                                        {
                                            salary.text = string.Format("{0:#,0} G", salaryNum * 2);
                                            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_result");
                                            // The rank scale and the rank fade both wait 0.5 s
                                            // after the doubled count finishes.
                                            rank.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetDelay(0.5f).OnComplete(() =>
                                            {
                                                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_result");
                                                rank.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                                            });
                                            rank.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f)
                                            .SetDelay(0.5f).OnComplete(() =>
                                            {
                                                if (!isDataOk)
                                                {
                                                    isDataOk = true;
                                                    SetAreaItem(() =>
                                                    {
                                                        // Unload(false) releases the bundles while leaving
                                                        // the sprites already loaded into the dictionaries
                                                        // usable.
                                                        iconBundle.Unload(false);
                                                        detailBundle.Unload(false);
                                                        // The double path turns on the salary-up animation
                                                        // and the double character image, while the plain
                                                        // path shows only characterImage.
                                                        salaryUpAnimation.enabled = true;
                                                        doubleUpCharacterImage.SetActive(true);
                                                        SetCurrentState(ResultState.Finish);
                                                    });

                                                }
                                            });
                                        });
                                });
                            }
                            else
                            {
                                SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_result");
                                // In the plain path the rank fade is started from the scale
                                // tween's OnUpdate, and the fade's completion performs the album
                                // fill. isDataOk limits that fill to one run.
                                rank.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).OnUpdate(() =>
                                {
                                    rank.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f)
                                    .OnComplete(() =>
                                    {
                                        rank.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                                        if (!isDataOk)
                                        {
                                            isDataOk = true;
                                            SetAreaItem(() =>
                                            {
                                                iconBundle.Unload(false);
                                                detailBundle.Unload(false);
                                                characterImage.SetActive(true);
                                                SetCurrentState(ResultState.Finish);

                                            });
                                        }
                                    });
                                });
                            }
                        });
                });
            }
            );
        sequence.Play();
    }


    void FinishAction()
    {
        // After this, GetIconSprite takes its NullReferenceException branch, and the rank and
        // background lists can no longer be indexed; detailSpriteDic is left intact.
        iconSpriteDic.Clear();
        bgImageList.Clear();
        rankImageList.Clear();
        iconSpriteDic = null;
        bgImageList = null;
        rankImageList = null;
        tapText.enabled = true;
        tapButton.interactable = true;
        skipButton.interactable = false;
    }

    void OnScreenTap()
    {

    }


    void SetAreaItem(System.Action callback = null)
    {
        // One album element is created per EnemyList key, with the key and its value. If the list
        // or the prefab is missing, no elements are made, but the callback still runs and the
        // state still advances.
        var dataDic = SingletonBehaviour<DataInfoManager>.Instance.EnemyList;
        if (null != dataDic)
        {
            var elementPrefab = Resources.Load<ResultAlbumElement>(ResourceList.Item.Result.RESUT_ALBUM_ELEMENT);
            if(null != elementPrefab)
            {
                foreach (var id in dataDic.Keys)
                {
                    var element = Instantiate(elementPrefab, albumItemParent);
                    element.SetData(id, dataDic[id]);
                }
            }
        }

        if(null != callback)
        {
            callback();
        }
    }

    private void SetIconDic(Sprite[] sprites)
    {
        // Only sprites whose name is an EnemyList key are kept, and when names repeat the first
        // sprite wins. For example, sprites named 3, 3 and 9 with EnemyList keys 3 and 5 store a
        // single entry for 3.
        for (int i = 0; i < sprites.Length; i++)
        {
            if (false == iconSpriteDic.ContainsKey(sprites[i].name))
            {
                if (SingletonBehaviour<DataInfoManager>.Instance.EnemyList.ContainsKey(sprites[i].name))
                {
                    iconSpriteDic.Add(sprites[i].name, sprites[i]);
                    AppDebug.Log(sprites[i].name);
                }
            }
        }
    }

    private void SetDetailDic(Sprite[] sprites)
    {
        // This applies the same name filter and first-wins rule as SetIconDic, writing into
        // detailSpriteDic.
        for (int i = 0; i < sprites.Length; i++)
        {
            if (false == detailSpriteDic.ContainsKey(sprites[i].name))
            {
                if (SingletonBehaviour<DataInfoManager>.Instance.EnemyList.ContainsKey(sprites[i].name))
                {
                    detailSpriteDic.Add(sprites[i].name, sprites[i]);
                    AppDebug.Log(sprites[i].name);
                }
            }
        }
    }

    //入手アイコン返却
    public Sprite GetIconSprite(string enemyId)
    {
        // The lookup uses the id's string form. A null dictionary (after FinishAction) or a null
        // id raises NullReferenceException, which opens the communication error modal and returns
        // null.
        try
        {
            return iconSpriteDic[enemyId.ToString()];
        }
        catch (MissingReferenceException)
        {
            AppDebug.LogError("Missing assetbundle");
            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("通信エラー", "通信失敗しました。\n タイトルに戻ります。", null, true);
            return null;
        }
        catch (System.NullReferenceException)
        {
            AppDebug.LogError("NullReference Exception");
            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("通信エラー", "通信失敗しました。\n タイトルに戻ります。", null, true);
            return null;
        }
    }
    //入手アイコン返却
    public Sprite GetDetailSprite(string enemyId)
    {
        try
        {
            // The id is used directly as the key here. A null detailSpriteDic, after the tap
            // handler has run, opens the error modal and returns null.
            return detailSpriteDic[enemyId];
        }
        catch (MissingReferenceException)
        {
            AppDebug.LogError("Missing assetbundle");
            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("通信エラー", "通信失敗しました。\n タイトルに戻ります。", null, true);
            return null;
        }
        catch (System.NullReferenceException)
        {
            AppDebug.LogError("NullReference Exception");
            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("通信エラー", "通信失敗しました。\n タイトルに戻ります。", null, true);
            return null;
        }
    }

    /// <summary>
    /// モーダルに設定する
    /// </summary>
    /// <param name="data"></param>
    public void OpenDetail(EnemyAlbumData data)
    {
        // The album entry is passed straight to the serialized detail modal.
        detailModal.SetData(data);
        return;
    }
}
