using UnityEngine;
using UnityEngine.UI;

/// <summary> 探照灯レベルアップ要素 </summary>
public class LightUpElement : MonoBehaviour {
	//=== 変数 ===
	/// <summary> 前レベル表示テキスト </summary>
	[SerializeField] private Text beforeLevelText = default;
	/// <summary> 前ゲージ </summary>
	[SerializeField] private Image beforeGage = default;
	/// <summary> 後レベル表示テキスト </summary>
	[SerializeField] private Text afterLevelText = default;
	/// <summary> 後ゲージ </summary>
	[SerializeField] private Image afterGage = default;

	//=== 関数 ===
	/// <summary> 表示データ設定 </summary>
	/// <param name="data"> 探照灯表示要素データ </param>
	public void SetData(LightElementData data) {
		beforeLevelText.text = "Lv " + ( data.userPoint / 10 + 1 ).ToString();
		beforeGage.fillAmount = ( data.userPoint % 10 ) / 10f;
		int level = ( data.userPoint + data.upPoint ) / 10 + 1;
		// A projected level above 9 means 90 points, shown as MAX with a full gauge.
		if (level > 9) {
			afterLevelText.text = "Lv MAX";
			afterLevelText.color = new Color( 1, 1, 0, 1 );
			afterGage.fillAmount = 1;
		} else {
			// Green only when the points purchased move the player into a higher level.
			if (level > data.userPoint / 10 + 1) {
				afterLevelText.color = new Color( 0, 1, 0, 1 );
			}
			afterLevelText.text = "Lv " + level.ToString();
			afterGage.fillAmount = ( ( data.userPoint + data.upPoint ) % 10 ) / 10f;
		}
	}
}
