/*
 * Runs one stage session as a state machine that moves from Start to Prepare to Playing to End.
 * Prepare loads enemy sprites from an asset bundle, fetching one through NetManager if none is
 * cached. It then builds the field, applies the stage weather, starts the timer and BGM, and fades
 * in before play begins, directly or after a tutorial modal. The session ends through
 * SuccessAction, which runs when all enemies are gone, or through FaildAction, and each flag
 * blocks the other. It also handles a blurred map overlay, the enemy sprite cache and a battery
 * counter capped at 99.
 */
using System.Collections.Generic;
using Master;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class GameManager :SingletonBehaviour<GameManager>
{

    /// <summary>
    /// Written only by SetCurrentState, which dispatches on it at once.
    /// </summary>
    private GameState currentGameState;

    [SerializeField]
    private Timer timer;

    [SerializeField]
    private MapField mapField;

    [SerializeField]
    private Clear clear;
    /// <summary>
    /// Set by SuccessAction; once true it makes FaildAction and OpenMap return early.
    /// </summary>
    private bool isClear = false;

    [SerializeField]
    private GameObject faild;
    /// <summary>
    /// Set by FaildAction; once true it makes SuccessAction return early.
    /// </summary>
    private bool isFaild = false;

    /// <summary>
    /// Seeded from user data in Awake, changed through SetBatteryCount and sent to the server in
    /// EndAction.
    /// </summary>
    private int reparBatteryNum = 0;

    [SerializeField]
    private CutIn cutIn;

    [SerializeField]
    private WeatherController weatherController;
    /// <summary>
    /// Stays SUN until PrepareAction replaces it with the stage's weather, which also selects the
    /// BGM track.
    /// </summary>
    private WEATHERTYPE weatherType = WEATHERTYPE.SUN;

    public MapField Map
    {
        get { return mapField; }
    }

    public bool IsClear
    {
        get { return isClear; }
    }

    public bool IsFaild
    {
        get { return isFaild; }
    }

    [SerializeField]
    private Canvas gameCanvas;
    public Canvas GameCanvas
    {
        get { return gameCanvas; }
    }

    [SerializeField]
    private AnimationEvent startAnim;

    /// <summary>
    /// Becomes true only when the start animation finishes; FaildAction clears it again.
    /// </summary>
    private bool isStart = false;
    public bool IsStart
    {
        get { return isStart; }
    }

    [SerializeField]
    private GuideLog guideLog;
    public GuideLog GetGuideLog
    {
        get { return guideLog; }
    }

    [SerializeField]
    private GameObject pauseButton;

    private AssetBundle assetBundle;

    [SerializeField]
    private GameObject map;

    [SerializeField]
    private BlurPostEffect blurPostEffect;

    [SerializeField]
    private RawImage mapImage;

    [SerializeField]
    private Text enemyCount;

    [SerializeField]
    private AreaInfo areaInfo;

    /// <summary>
    /// Tracks whether the map overlay is open; OpenMap toggles it and ResetMap forces it off.
    /// </summary>
    private bool isMap = false;




    public delegate void GameStateEvent();
    /// <summary>
    /// Both events start with empty lambdas, so they can be invoked without a null check.
    /// </summary>
    public GameStateEvent onStartGame = () => { };
    public GameStateEvent onFinishGame = () => { };

    /// <summary>
    /// Placeholder ids that StartAction overwrites from DataInfoManager before Prepare reads them.
    /// </summary>
    private int stageId = 1;
    private int difficultyId = 1;

    /// <summary>
    /// Sprites keyed by asset name, so GetSprite finds an enemy's sprite by its id as a string;
    /// DicClear sets this to null.
    /// </summary>
    private Dictionary<string, Sprite> enemySpriteDic = new Dictionary<string, Sprite>();

    protected override void Awake()
    {
        // The base call runs first, then the session is started by entering Start at the end of
        // Awake.
        base.Awake();

        SingletonBehaviour<TerminalManager>.Instance.SetFps(SingletonBehaviour<TerminalManager>.Instance.Fps);

        Input.multiTouchEnabled = true;
        reparBatteryNum = SingletonBehaviour<NetManager>.Instance.userdata.battery;

        SetCurrentState(GameState.Start);
    }

    /// <summary>
    /// The callback runs only after the state's handler returns, including any transitions that
    /// handler triggers synchronously.
    /// </summary>
    public void SetCurrentState(GameState state, System.Action callback = null)
    {
        currentGameState = state;
        GameStateChanged(currentGameState);

        callback?.Invoke();
    }

    private void GameStateChanged(GameState state)
    {
        AppDebug.Log("GameState:" + currentGameState.ToString());

        // States other than these four are ignored.
        switch (state)
        {
            case GameState.Start:
                StartAction();
                break;

            case GameState.Prepare:
                PrepareAction();
                break;

            case GameState.Playing:
                PlayingAction();
                break;

            case GameState.End:
                EndAction();
                break;

            default:
                break;
        }
    }

    private void StartAction()
    {
        // Reads the chosen stage and difficulty before entering Prepare, so Prepare looks up the
        // right stage data.
        System.Action setState = () =>
        {
            stageId = SingletonBehaviour<DataInfoManager>.Instance.StageId;
            difficultyId = SingletonBehaviour<DataInfoManager>.Instance.DifficultyId;

            SetCurrentState(GameState.Prepare);
        };

        if (null == SingletonBehaviour<NetManager>.Instance.assetBundle)
        {
            setState();
        }

        else
        {
            setState();
        }
    }

    private void PrepareAction()
    {
        // Caps difficulty at 50 for stage 6 only, so difficulty 73 becomes 50 before the stage
        // data lookup.
        if (stageId == 6 && difficultyId > 50)
        {
            difficultyId = 50;
        }


        // The weather id is read up front and captured by both field-creation callbacks below.
        int weather_id = SavableSingletonBase<StagesData>.Instance.GetStageData(stageId, difficultyId).weather;
        SingletonBehaviour<AudioManager>.Instance.FadeOutBGM(AudioManager.BGM_FADE_SPEED_RATE_LOW);

        // Handles a freshly downloaded bundle: it keeps the first bundle it receives, caches its
        // sprites, then builds the field, which reports the stage time.
        System.Action<object, object> callback = (bundle, arg) =>
        {
            if (assetBundle == null)
            {
                assetBundle = (AssetBundle)bundle;
            }

            SetDic(assetBundle.LoadAllAssets<Sprite>());

            mapField.CreateField(
                (time) =>
                {
                    AppDebug.Log("天候：" + weather_id);

                    weatherType = SavableSingletonBase<StagesWeather>.Instance.GetWeather(weather_id);

                    weatherController.SetData(weatherType);

                    timer.SetTimer(time);

                    // Subscribes SuccessAction so that wiping out every enemy clears the stage;
                    // each Prepare adds another subscription.
                    SingletonBehaviour<EnemyManager>.Instance.onAnnihilation += SuccessAction;

                    // Sunny weather uses the in-game track, and any other weather uses the rain
                    // track.
                    string bgmName = weatherType == WEATHERTYPE.SUN ? "bgm_inGame" : "bgm_game_rain";
                    // Connect(true) here pairs with Connect(false) in the PlayBGM callback,
                    // bracketing the wait until the music starts.
                    SingletonBehaviour<TransitionManager>.Instance.Connect(true);
                    SetEnemyCount();
                    SingletonBehaviour<AudioManager>.Instance.PlayBGM(bgmName, AudioManager.BGM_FADE_SPEED_RATE_HIGH, () =>
                    {
                        SingletonBehaviour<NetManager>.Instance.UnloadAssetbundle();
                        // Unload(false) releases the bundle but keeps objects already loaded from
                        // it, so the cached sprites stay usable.
                        assetBundle.Unload(false);

                        SingletonBehaviour<TransitionManager>.Instance.Connect(false);

                        SingletonBehaviour<TransitionManager>.Instance.FadeOut(() =>
                        {
                            // Outside the tutorial the start animation is shown and play begins.
                            // In the tutorial the spawned enemies are hidden, and Playing waits
                            // until the modal is closed.
                            if (SingletonBehaviour<TransitionManager>.Instance.mode
                                != TransitionManager.Mode.Tutorial)
                            {
                                startAnim.gameObject.SetActive(true);
                                SetCurrentState(GameState.Playing);
                            }

                            else
                            {
                                foreach(var ene in SingletonBehaviour<EnemyManager>.Instance.becamedEnemies)
                                {
                                    ene.gameObject.SetActive(false);
                                }

                                SingletonBehaviour<TutorialManager>.Instance.CreateModal(
                            Tutorial_Type.MAIN,
                            TutorialStep.Default,
                            () =>
                            {
                                SetCurrentState(GameState.Playing);
                            });
                            }

                        });
                    });
                });
        };

        // With no cached bundle the "stage" bundle is requested and handled by the callback above.
        // Otherwise NetManager's bundle is read directly, and this path does not unload it.
        if(null == SingletonBehaviour<NetManager>.Instance.assetBundle)
        {
            ConnectContainer container = new ConnectContainer("stage", ConnectContainer.Category.ASSETBUNDLE);
            SingletonBehaviour<NetManager>.Instance.AccessRequest(container, callback);
        }

        else
        {
            SetDic(SingletonBehaviour<NetManager>.Instance.assetBundle.LoadAllAssets<Sprite>());
            mapField.CreateField(
                (time) =>
                {
                    AppDebug.Log("天候：" + weather_id);

                    weatherType = SavableSingletonBase<StagesWeather>.Instance.GetWeather(weather_id);

                    weatherController.SetData(weatherType);

                    timer.SetTimer(time);

                    SingletonBehaviour<EnemyManager>.Instance.onAnnihilation += SuccessAction;

                    string bgmName = weatherType == WEATHERTYPE.SUN ? "bgm_inGame" : "bgm_game_rain";
                    SingletonBehaviour<TransitionManager>.Instance.Connect(true);
                    SetEnemyCount();
                    SingletonBehaviour<AudioManager>.Instance.PlayBGM(bgmName, 1f, () =>
                    {
                        SingletonBehaviour<TransitionManager>.Instance.Connect(false);

                        SingletonBehaviour<TransitionManager>.Instance.FadeOut(() =>
                        {
                            if (SingletonBehaviour<TransitionManager>.Instance.mode
                                    != TransitionManager.Mode.Tutorial)
                            {
                                startAnim.gameObject.SetActive(true);
                                SetCurrentState(GameState.Playing);
                            }

                            else
                            {
                                foreach (var ene in SingletonBehaviour<EnemyManager>.Instance.becamedEnemies)
                                {
                                    ene.gameObject.SetActive(false);
                                }

                                SingletonBehaviour<TutorialManager>.Instance.CreateModal(
                            Tutorial_Type.MAIN,
                            TutorialStep.Default,
                            () =>
                            {
                                SetCurrentState(GameState.Playing);
                            });
                            }
                        });
                    }); ;
                });
        }
    }

    private void PlayingAction()
    {
        // Restores normal speed, since FaildAction sets the time scale to 0.
        Time.timeScale = 1f;

        // The first callback fires as the animation starts, playing its sound effect. The second
        // fires when it ends: it marks the game started, notifies listeners, enables the timer
        // only outside the tutorial and destroys the animation object.
        startAnim.StartAction(() =>
        {
            startAnim.EventAnimation.enabled = true;
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_start");
        }, () =>
        {
            isStart = true;
            onStartGame();

            if (SingletonBehaviour<TransitionManager>.Instance.mode != TransitionManager.Mode.Tutorial)
            {
                timer.enabled = true;
            }
            else
            {
                timer.enabled = false;
            }

            SingletonBehaviour<AudioManager>.Instance.IsAutoStart = true;
            Destroy(startAnim.gameObject);
        });
    }

    private void EndAction()
    {
        // Empties the sprite cache, then reports stage, difficulty, batteries, remaining time and
        // enemy ids to the server.
        DicClear();
        Api.GameEnd(stageId, difficultyId, reparBatteryNum, timer.GetRemainingTime(), SingletonBehaviour<EnemyManager>.Instance.EnemiesIds, (dic, score, rank) =>
        {
            DataInfoManager data = SingletonBehaviour<DataInfoManager>.Instance;
            // Stores the returned results, and additionally records marathon results when in
            // Marathon mode.
            data.SetResutData(dic, score, rank);

            var transitionManagerMode = SingletonBehaviour<TransitionManager>.Instance.mode;
            if (transitionManagerMode == TransitionManager.Mode.Marathon)
            {
                data.SetMarathonResultData();
            }
        });
    }

    /// <summary>
    /// Does nothing after a failure. Outside the tutorial it stops the music, fires onFinishGame,
    /// hides the pause button and enters End, showing the clear panel only after EndAction has sent
    /// its request. In the tutorial it skips End and the server report and just shows the clear
    /// panel.
    /// </summary>
    public void SuccessAction()
    {
        if (isFaild)
        {
            return;
        }

        ResetMap();

        if (SingletonBehaviour<TransitionManager>.Instance.mode != TransitionManager.Mode.Tutorial)
        {
            SingletonBehaviour<AudioManager>.Instance.StopBGM();
            isClear = true;
            onFinishGame();
            pauseButton.SetActive(false);
            SetCurrentState(GameState.End, () =>
            {
                clear.gameObject.SetActive(true);
            });
        }

        else
        {
            DicClear();
            SingletonBehaviour<AudioManager>.Instance.StopBGM();
            isClear = true;
            onFinishGame();
            clear.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Does nothing after a clear. It freezes time, closes the map, drops the sprite cache and
    /// shows the failure panel. It never enters End, so this path sends no GameEnd report.
    /// </summary>
    public void FaildAction()
    {
        if (isClear)
        {
            return;
        }

        Time.timeScale = 0f;

        ResetMap();
        DicClear();

        SingletonBehaviour<AudioManager>.Instance.StopBGM();

        isFaild = true;
        isStart = false;
        faild.SetActive(true);
        onFinishGame();
    }

    public void DicClear()
    {
        // The null-conditional call makes a second DicClear a no-op.
        enemySpriteDic?.Clear();
        enemySpriteDic = null;
    }

    public void SetPlayerPosition(Vector3 pos)
    {
        SingletonBehaviour<PlayerManager>.Instance.GetPlayer().transform.position = pos;
    }

    /// <summary>
    /// Adds the count and caps the total at 99, so 95 plus 10 gives 99; negative totals are not
    /// raised.
    /// </summary>
    public int SetBatteryCount(int count)
    {
        reparBatteryNum += count;

        if (reparBatteryNum >= 100)
        {
            reparBatteryNum = 99;
        }

        return reparBatteryNum;
    }

    public int GetRepairBattery()
    {
        return reparBatteryNum;
    }

    /// <summary>
    /// Does nothing after a clear. Opening tweens the blur up to 5 over 0.1s, then fades the map
    /// image in. Closing fades the image out, then disables the blur, hides the map and tweens the
    /// intensity back to 1.
    /// </summary>
    public void OpenMap()
    {
        if (isClear)
        {
            return;
        }

        if (isMap == false)
        {
            isMap = true;

            map.SetActive(true);
            blurPostEffect.enabled = true;
            int count = blurPostEffect.intensity;
            // The tween drives a local int, and OnUpdate copies it into blurPostEffect.intensity
            // on each step.
            DOTween.To(() => count, a => count = a, 5, 0.1f).OnUpdate(() =>
            {
                blurPostEffect.intensity = count;
            }).OnComplete(() =>
            {
                mapImage.DOFade(1f, 0.1f);

            });
        }

        else
        {
            isMap = false;

            int count = blurPostEffect.intensity;

            mapImage.DOFade(0f, 0.1f).OnComplete(() =>
            {
                blurPostEffect.enabled = false;
                map.SetActive(false);
                DOTween.To(() => count, a => count = a, 1, 0.1f).OnUpdate(() =>
                {
                    blurPostEffect.intensity = count;
                });
            });
        }
    }

    /// <summary>
    /// Closes the map at once without tweens; it is used before cut-ins and when the game ends.
    /// </summary>
    private void ResetMap()
    {
        if (isMap == false)
        {
            return;
        }

        isMap = false;
        blurPostEffect.intensity = 1;
        map.SetActive(false);
    }

    public void StartCutIn(int charaId01, int charaId02, int unionId, System.Action callback = null)
    {
        // The map is closed so it does not cover the cut-in.
        ResetMap();
        cutIn.StartCutIn(charaId01, charaId02, unionId, callback);
    }

    public void SetAreaInfo(AreaName areaName)
    {
        this.areaInfo.SetAreaInfo(areaName);
    }

    private void SetDic(Sprite[] sprites)
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            // On duplicate names the first sprite wins; a later sprite named "12" is skipped if
            // "12" is already cached.
            if (!enemySpriteDic.ContainsKey(sprites[i].name))
            {
                enemySpriteDic.Add(sprites[i].name, sprites[i]);
                AppDebug.Log(sprites[i].name);
            }
        }
    }

    /// <summary>
    /// Looks up the id in decimal form, so enemy 12 reads key "12". After DicClear the null
    /// dictionary raises NullReferenceException, which opens the error modal and returns null. A
    /// missing key raises KeyNotFoundException, which is not caught here.
    /// </summary>
    public Sprite GetSprite(int enemyId)
    {
        try
        {
            return enemySpriteDic[enemyId.ToString()];
        }

        catch (MissingReferenceException)
        {
            AppDebug.LogError("Missing assetbundle");

            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("通信エラー", "通信失敗しました。\n タイトルに戻ります。");

            return null;
        }

        catch (System.NullReferenceException)
        {
            AppDebug.LogError("NullReference Exception");
            SingletonBehaviour<NetManager>.Instance.OpenErrorModal("通信エラー", "通信失敗しました。\n タイトルに戻ります。");

            return null;
        }

    }

    public void SetEnemyCount()
    {
        int count = 0;
        // Counts only candidate enemies whose IsActive is true and writes that number into the
        // remaining-enemies label.
        for (int i = 0; i < SingletonBehaviour<EnemyManager>.Instance.candidateEnemyPairs.Count; i++)
        {
            if (SingletonBehaviour<EnemyManager>.Instance.candidateEnemyPairs[i].Enemy.IsActive)
            {
                count++;
            }
        }

        this.enemyCount.text = "残り" + count + "体";
        AppDebug.LogError("カウント変更");
    }
}
