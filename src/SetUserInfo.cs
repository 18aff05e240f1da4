using UnityEngine;
using UnityEngine.UI;
using System;
using Mode = TransitionManager.Mode;

/// <summary> ショップでのユーザー情報表示クラス </summary>
public class SetUserInfo : MonoBehaviour {
	//=== 定数 ===
	/// <summary> 所持金最大値 </summary>
	private const long COIN_MAX = 99999999999999L;

	//=== 変数 ===
	/// <summary> 名前 </summary>
	[SerializeField] private Text name = default;
	/// <summary> 所持金 </summary>
	[SerializeField] private Text coin = default;
	/// <summary> 所持電池 </summary>
	[SerializeField] private Text battery = default;
	/// <summary> 王国の名前 </summary>
	[SerializeField] private Text label = default;

	//=== 関数 ===
	/// <summary> Start </summary>
	private void Start() {
		UserDataUpdate();
	}


	/// <summary> UserData更新 </summary>
	/// <param name="callback"> 更新後のコールバック </param>
	public void UserDataUpdate(Action callback = null) {
		if (null != NetManager.Instance) {
			name.text = NetManager.Instance.userdata.username;
			// Coin display is capped at COIN_MAX, so a larger balance still shows as the cap with
			// thousands separators, e.g. 1234567 shows "1,234,567 G".
			coin.text = string.Format( "{0:#,0} G", NetManager.Instance.userdata.coin >= COIN_MAX ? COIN_MAX : NetManager.Instance.userdata.coin );
			battery.text = NetManager.Instance.userdata.battery.ToString();
		} else {
			// デバッグ用
			name.text = "デバッグユーザー";
			// Without a NetManager the screen fills in fixed placeholder values so the shop can
			// run on its own.
			coin.text = string.Format( "{0:#,0} G", COIN_MAX );
			battery.text = "99";
		}
		
		// The callback runs before the mode label is set, so anything it reads sees the old label
		// text.
		callback?.Invoke();

		// 王国モードによっての表示の変化
		if (Mode.Stage == TransitionManager.Instance.mode) {
			label.text = "ステージモード警備中！";
		} else {
			label.text = "マラソンモード警備中！";
		}
	}
}
