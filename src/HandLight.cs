/*
 * Controls the player's hand light during play. The toggle button switches a set of objects and
 * the field light between on and off settings, and the battery drains once per second while the
 * light is on. Start tunes the LightShafts effect for the graphics setting, applies the user's
 * range and angle, works out the drain and rebuilds the collider. OnEnable and OnDisable attach
 * and detach the toggle, battery and game-finish handlers. The battery's die and revival events
 * lock and unlock the toggle, and finishing the game deactivates the whole object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ハンドライトのクラス
/// </summary>
public class HandLight : MonoBehaviour
{
    /// <summary>
    /// Field-light values for the on and off states; the spot light itself keeps the user's range
    /// and angle.
    /// </summary>
    private const float ON_INTENSITY = 10.0f;
    private const float OFF_INTENSITY = 3.0f;
    private const float ON_ANGLE = 75.0f;
    private const float OFF_ANGLE = 50.0f;

    // トグルボタン
    [SerializeField]
    private ToggleButton toggleButton = null;
    // バッテリー
    [SerializeField]
    private Battery battery = null;
    // リキャスト時間
    [SerializeField]
    private int recastTime = 2;
    // ライトを使用しているとき有効にするもの
    [SerializeField]
    private float usePowerAmount = 0;
    // 時間
    private float timeCnt = 0;
    // プレイヤー
    [SerializeField]
    private Player player = null;
    // 必要なマテリアルやオブジェクトを持つ（ライトを一番前にしたやつとか）
    [SerializeField]
    private GameObject[] switchableObjects = null;

    // ----- ライトの初期値や制御を行う
    // メインのライト
    [SerializeField]
    private Light spotLight = null;
    // 視野のライト（../から参照）
    [SerializeField]
    private Light fieldLight = null;
    // ライトの当たり判定
    [SerializeField]
    private SquarePyramidCollider lightCollider = null;

    /// <summary>プロパティ：視野ライト</summary>
    public Light FieldLight
    {
        get
        {
            return this.fieldLight;
        }

        set
        {
            this.fieldLight = value;
        }
    }

    private GameManager gameManager;

    /// <summary>プロパティ：バッテリー</summary>
    public Battery Battery
    {
        get
        {
            return this.battery;
        }

        set
        {
            this.battery = value;
        }
    }

    /// <summary>プロパティ：バッテリー消費量</summary>
    public float UsePowerAmount
    {
        get
        {
            return this.usePowerAmount;
        }

        set
        {
            this.usePowerAmount = value;
        }
    }

    /// <summary>操作可否</summary>
    public bool Interactable
    {
        get { return toggleButton.Interactable; }
        set { toggleButton.Interactable = value; }
    }
    /// <summary>オンオフ状態</summary>
    public bool IsOn
    {
        get { return toggleButton.IsOn; }
        set { toggleButton.IsOn = value; }
    }

    void Start()
    {
        GraphicSetting graphicSetting = (GraphicSetting)SingletonBehaviour<TerminalManager>.Instance.Graphic;

        LightShafts lightShafts = spotLight.GetComponent<LightShafts>();
        if (null != lightShafts)
        {
            // Low turns the effect off, and Midium and High set sample counts and resolution. Any
            // other value leaves the component as configured.
            switch (graphicSetting)
            {
                case GraphicSetting.Low:
                    lightShafts.enabled = false;
                    break;
                case GraphicSetting.Midium:
                    lightShafts.m_DepthThreshold = 0.01f;
                    lightShafts.m_ShadowmapRes = 128;
                    lightShafts.m_EpipolarSamples = 128;
                    lightShafts.m_EpipolarLines = 128;
                    lightShafts.m_InterpolationStep = 8;
                    break;
                case GraphicSetting.High:
                    lightShafts.m_DepthThreshold = 20f;
                    lightShafts.m_ShadowmapRes = 256;
                    lightShafts.m_EpipolarSamples = 256;
                    lightShafts.m_EpipolarLines = 256;
                    lightShafts.m_InterpolationStep = 32;
                    break;
            }
        }

        // Replaces the serialized battery with the one on the object named BatteryGage, which must
        // exist in the scene.
        battery = GameObject.Find("BatteryGage").GetComponent<Battery>();

        // 使用データを取得してライトに適応する
        SetLightValue(SingletonBehaviour<DataInfoManager>.Instance.UserLightValue);

        // 使用できる範囲で当たり判定を再作成してウエポンでのみ動作するようにする
        lightCollider.SetCollider();

        // Brings the switchable objects in line with the toggle's state before any toggle event
        // arrives.
        SetSwitchableObjectActive(toggleButton.IsOn);

        // ゲームマネージャー取得
        gameManager = SingletonBehaviour<GameManager>.Instance;
    }

    /// <summary>
    /// ライトの値を設定する
    /// </summary>
    /// <param name="lightValue"></param>
    private void SetLightValue(UserLightValue lightValue)
    {
        spotLight.range = lightValue.light_range;
        spotLight.spotAngle = lightValue.light_angle;
        if (SingletonBehaviour<TransitionManager>.Instance.mode != TransitionManager.Mode.Tutorial)
        {
            // Example: maxBatteryPower 100, light_battery 40 and stage attenuation 10 give -100 /
            // 50 = -2 per second. A result of -2.5 would drain only 2 per second after the int
            // cast in FixedUpdate.
            UsePowerAmount = -battery.maxBatteryPower / (lightValue.light_battery + SavableSingletonBase<Master.StagesData>.Instance.GetStageData(SingletonBehaviour<DataInfoManager>.Instance.StageId, SingletonBehaviour<DataInfoManager>.Instance.DifficultyId).attenuation);
        }
        else
        {
            UsePowerAmount = 0;
        }
    }

    void OnEnable()
    {
        // Runs before the toggle handler is added, because OnEnable runs before Start and the
        // serialized reference may be empty.
        FindAttachment();
        toggleButton.onToggle += OnToggle;
        if (null == battery)
        {
            battery = GameObject.Find("BatteryGage").GetComponent<Battery>();
        }
        battery.onBatteryDie += OnBatteryDie;
        battery.onBatteryRevival += OnBatteryRevival;

        // マネージャーのイベント登録
        gameManager = SingletonBehaviour<GameManager>.Instance;
        gameManager.onFinishGame += OnFinishGame;
    }

    private void OnFinishGame()
    {
        // Deactivating the object triggers OnDisable, which removes the handlers added in
        // OnEnable.
        gameObject.SetActive(false);
        toggleButton.Interactable = false;
        battery.FinishBatteryColor();
    }

    void OnDisable()
    {
        toggleButton.onToggle -= OnToggle;
        if (null != battery)
        {
            battery.onBatteryDie -= OnBatteryDie;
            battery.onBatteryRevival -= OnBatteryRevival;
        }

        // マネージャーのイベント削除
        gameManager.onFinishGame -= OnFinishGame;
    }

    /// <summary>
    /// ライトの最終的な設定を行う所
    /// </summary>
    private void FixedUpdate()
    {
        // ゲームマネージャーのインスタンスが取れない（nullが返ってくる）場合処理をしない
        if (!gameManager || !gameManager.IsStart)
        {
            return;
        }

        // ライトの向きを固定する
        transform.rotation = Quaternion.LookRotation(player.Direction);

        // クリアしていたらライトに関する処理を止める
        if (gameManager.IsClear) { return; }

        // バッテリー切れていたら実行しない
        if (null == battery || battery.IsDiedBattery) { return; }

        // Drain is applied once per whole second, not spread over frames; leftover time past one
        // second is kept for the next.
        timeCnt += Time.deltaTime;
        if (timeCnt >= 1) // 1秒経過時
        {
            // オンの時だけ処理
            if (toggleButton.IsOn)
            {
                // With a 0.02 second fixed step, timeCnt reaches 1 after 50 calls, so the drain
                // lands about once every 50 steps.
                battery.AddPower((int)usePowerAmount);
            }
            timeCnt -= 1;
        }
    }

    void OnToggle(bool value)
    {
        // With an empty battery this handler does nothing: no sound and no change to the objects
        // or the field light.
        if (battery.GetRemainPowerValue() > 0)
        {
            SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_switch");
            SetSwitchableObjectActive(value);
            if (toggleButton.IsOn)
            {
                fieldLight.intensity = ON_INTENSITY;
                fieldLight.spotAngle = ON_ANGLE;
            }
            else
            {
                fieldLight.intensity = OFF_INTENSITY;
                fieldLight.spotAngle = OFF_ANGLE;
            }
        }
    }
    void OnBatteryDie()
    {
        toggleButton.Interactable = false;
        // IsOn is left unchanged, so OnBatteryRevival can restore the objects to the state the
        // toggle still shows.
        SetSwitchableObjectActive(false);
        fieldLight.intensity = OFF_INTENSITY;
        fieldLight.spotAngle = OFF_ANGLE;
        SingletonBehaviour<AudioManager>.Instance.PlaySE("se_inGame_switch");
    }

    void OnBatteryRevival()
    {
        // The field light's intensity and angle are not set here; they keep the off values from
        // OnBatteryDie until the next toggle.
        toggleButton.Interactable = true;
        SetSwitchableObjectActive(toggleButton.IsOn);
    }

    public void SetSwitchableObjectActive(bool value)
    {
        foreach (GameObject obj in switchableObjects)
        {
            obj.SetActive(value);
        }
    }

    /// <summary>
    /// 取得不可オブジェクトが取れない
    /// 1フレーム疲れ処理
    /// </summary>
    public void FindAttachment()
    {
        // Unity's object test also treats a destroyed ToggleButton as missing. The lookup expects
        // an object named Switch to exist.
        if (!toggleButton)
        {
            toggleButton =
                GameObject  // カーソル取得
                .Find("Switch") // 名前で検索
                .GetComponent<ToggleButton>();  // ToggleButtonの取得
        }
    }
}
