/*
 * Debug panel with three buttons, matched by list position, that call DebugManager's battery
 * charge, its time charge and a light toggle. A slider controls the player's move speed. Start
 * seeds the slider and the nowSpeed label from the current speed. Update copies the slider value
 * into textSpeedNum every frame, and ChangeSpeed passes it to DebugManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary> デバック機能モーダル </summary>
public class DebugOtherModal : ModalController {
    [SerializeField] List<Button> buttonList;
    [SerializeField] Slider sliderSpeed;
    [SerializeField] Text nowSpeed;
    [SerializeField] Text textSpeedNum;

    private void Start() {
        // buttonList needs at least three entries, in the order battery, time, light.
        buttonList[0].onClick.AddListener(DebugManager.Instance.ChargeBattery);
        buttonList[1].onClick.AddListener(DebugManager.Instance.ChargeTime);
        buttonList[2].onClick.AddListener(FloarLight);


        float sliderValue = DebugManager.Instance.GetPlayerSpeed();
        sliderSpeed.value = sliderValue;
        nowSpeed.text = sliderValue.ToString();
    }

    /// <summary> プレイヤー移動速度変更 </summary>
    public void ChangeSpeed() {
        DebugManager.Instance.ChangePlayerSpeed(sliderSpeed.value);
        // nowSpeed still holds the speed read at Start, so the log shows that value next to the
        // new slider value, for example "3 => 5".
        Debug.LogFormat("<color=blue>プレイヤー移動速度 : {0} => {1} </color>", nowSpeed.text, sliderSpeed.value);
    }

    /// <summary> ライトの表示を切り替える </summary>
    void FloarLight() {
        // The light's active state is flipped each time this runs.
        if (DebugManager.Instance.light.gameObject.active) {
            DebugManager.Instance.light.gameObject.SetActive(false);
        } else {
            DebugManager.Instance.light.gameObject.SetActive(true);
        }
    }

    private void Update() {
        textSpeedNum.text = sliderSpeed.value.ToString();
    }

    public override void OnPushOK() {
        base.OnPushOK();
    }
}
