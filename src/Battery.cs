/*
 * Tracks a battery charge level, drives a shader material's fill and color from it, and swaps in
 * spare batteries when it runs out. AddPower, SetPower, RechargeBattery and the revive tween all
 * change remainBattery and then call CheckBattery. CheckBattery updates the material, recolors it
 * while the toggle is on, and then either spends a spare through GameManager or raises
 * onBatteryDie. When the charge rises above zero after a death, onBatteryRevival fires, and this
 * component's own handler re-enables the toggle and switches it off. The toggle's onToggle event
 * also calls CheckColor directly.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Battery : MonoBehaviour
{
    public delegate void BatteryEvent();

    [SerializeField]
    public int maxBatteryPower = 1000;

    [SerializeField]
    private int remainBattery;

    [SerializeField]
    private UnityEngine.Color[] batteryColors;

    [SerializeField]
    private UnityEngine.Color[] batteryBgColors;

    /// <summary>
    /// Last color band written to the material; CheckColor compares against it so that, with the
    /// toggle on, the material is written only when the charge crosses into another band.
    /// </summary>
    private BatteryColor batteryColorOld;
    private BatteryColor batteryColor;
    //バッテリー段階

    [SerializeField]
    private Material material;

    [SerializeField]
    private bool isDiedBattery;

    [SerializeField]
    private ToggleButton toggleButton;

    [SerializeField]
    private Text reserveBatteryText;

    private int reserveBatteryCount;

    private bool isRevive;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private RuntimeAnimatorController iPadAnim;

    /// <summary>
    /// Both events start as empty lambdas, so they can be invoked without a null check when nothing
    /// else has subscribed.
    /// </summary>
    public BatteryEvent onBatteryDie = () => { };

    public BatteryEvent onBatteryRevival = () => { };

    public bool IsDiedBattery
    {
        get { return isDiedBattery; }

        private set
        {
            isDiedBattery = value;
        }
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled battery does not run its own
        // revival handler.
        onBatteryRevival += OnBatteryRevival;
    }

    void OnDisable()
    {
        if (onBatteryRevival != null)
        {
            onBatteryRevival -= OnBatteryRevival;
        }
    }

    void Start()
    {
        remainBattery = maxBatteryPower;
        batteryColor = BatteryColor.Green;
        batteryColorOld = BatteryColor.None;
        CheckColor(toggleButton.IsOn);
        toggleButton.onToggle += CheckColor;
        // Fill is a 0 to 1 fraction of the maximum, e.g. 1000 / 1000 gives 1 at start.
        material.SetFloat("_Power", (float)remainBattery / (float)maxBatteryPower);
        // Passes 0 to GameManager.SetBatteryCount and writes the current spare count to the label.
        UpdateBattery();
        isDiedBattery = false;
    }

    /// <summary>
    /// バッテリー残量の増減
    /// </summary>
    /// <param name="value"></param>
    public void AddPower(int value)
    {
        // Not clamped, so a large negative value can push remainBattery below zero; CheckBattery
        // treats any value at or below zero as empty.
        remainBattery += value;
        CheckBattery();
    }

    /// <summary>
    /// バッテリー残量の設定
    /// </summary>
    /// <param name="value"></param>
    public void SetPower(int value)
    {
        remainBattery = value;

        if (remainBattery <= 0)
        {
            remainBattery = 0;
        }

        CheckBattery();
    }

    public void ReviveBattery(BatteryRemainLevel remainLevel = BatteryRemainLevel.FULL)
    {
        // SE実行
        AudioManager.Instance.PlaySE("se_inGame_switch");

        animator.Play("anim_ReserveEffect");

        // Tweens the integer charge from its current value to the level's integer value over one
        // second, after a half-second delay. It re-runs CheckBattery on every update so the fill
        // and color follow the rise, and clears isRevive only when the tween completes.
        DOTween.To(() => remainBattery, a => remainBattery = a, (int)remainLevel, 1f).SetDelay(0.5f).OnUpdate(() =>
          {
              CheckBattery();
          }).OnComplete(() =>
          {
              isRevive = false;
          });
    }

    public void CheckBattery()
    {
        // Fill is remainBattery scaled by 0.001 and floored at zero, e.g. 350 gives 0.35 and any
        // negative charge gives 0.
        material.SetFloat("_Power", remainBattery * 0.001f <= 0 ? 0 : remainBattery * 0.001f);

        CheckColor(toggleButton.IsOn);

        if (remainBattery <= 0)
        {
            if (!isRevive)
            {
                // A spare exists: spend one with UpdateBattery(-1) and start the refill tween.
                // isRevive stays true until the tween completes, so empty checks during the delay
                // do not spend a second spare.
                if (GameManager.Instance.GetRepairBattery() > 0) //予備あり
                {
                    AppDebug.LogWarning("回復");
                    UpdateBattery(-1);
                    ReviveBattery(BatteryRemainLevel.FULL);
                    isRevive = true;
                }
                else //予備無し
                {
                    // Because isRevive is not set here, every later CheckBattery at zero with no
                    // spare raises onBatteryDie again.
                    onBatteryDie();
                    isDiedBattery = true;
                }
            }
        }
        else
        {
            // onBatteryRevival fires only on the change from died to charged, not on every
            // positive check.
            if (isDiedBattery)
            {
                onBatteryRevival();
            }

            isDiedBattery = false;
        }
    }

    public void UpdateBattery(int count = 0)
    {
        GameManager.Instance.SetBatteryCount(count);

        reserveBatteryText.text = $"×{GameManager.Instance.GetRepairBattery()}";
    }

    void CheckColor(bool isOn)
    {
        if (isOn)
        {
            // Thresholds use integer division: with maxBatteryPower 1000 the band is Red at 250 or
            // below, Yellow from 251 to 500, and Green above 500.
            if (remainBattery <= maxBatteryPower / 4)
            {
                batteryColor = BatteryColor.Red;
            }
            else if (remainBattery <= maxBatteryPower / 2)
            {
                batteryColor = BatteryColor.Yellow;
            }
            else
            {
                batteryColor = BatteryColor.Green;
            }

            if (batteryColor != batteryColorOld)
            {
                material.SetColor("_Color", batteryColors[(int)batteryColor]);
                material.SetColor("_WaveBgColor", batteryBgColors[(int)batteryColor]);

                batteryColorOld = batteryColor;
            }
        }
        else
        {
            // With the toggle off, the None colors are written every time. Both color arrays are
            // indexed by the enum's integer value, so each needs an entry for every BatteryColor
            // value, including None.
            batteryColor = BatteryColor.None;
            material.SetColor("_Color", batteryColors[(int)batteryColor]);
            material.SetColor("_WaveBgColor", batteryBgColors[(int)batteryColor]);

            batteryColorOld = batteryColor;
        }
    }

    /// <summary>
    /// Returns the raw integer charge widened to float, not a fraction of the maximum.
    /// </summary>
    public float GetRemainPowerValue()
    {
        return remainBattery;
    }

    public void RechargeBattery()
    {
        SetPower(maxBatteryPower);
    }

    /// <summary>
    /// Handler for onBatteryRevival: makes the toggle usable again and leaves it switched off.
    /// </summary>
    private void OnBatteryRevival()
    {
        toggleButton.Interactable = true;

        toggleButton.IsOn = false;
    }

    /// <summary>
    /// Forces the None colors regardless of the toggle and records them as the last written, so the
    /// next CheckColor with the toggle on writes the band colors again.
    /// </summary>
    public void FinishBatteryColor()
    {
        batteryColor = BatteryColor.None;
        material.SetColor("_Color", batteryColors[(int)batteryColor]);
        material.SetColor("_WaveBgColor", batteryBgColors[(int)batteryColor]);

        batteryColorOld = batteryColor;
    }
}
