using UnityEngine;
using UnityEngine.UI;

/// <summary> 選択アイテム要素クラス </summary>
public class BuyItemElement : MonoBehaviour {
	//=== 変数 ===
	/// <summary> アイテム画像 </summary>
	[SerializeField] private Image itemImage = default;
	/// <summary> 個数テキスト </summary>
	[SerializeField] private Text count = default;

	//=== 関数 ===
	/// <summary> データ設定 </summary>
	/// <param name="sprite"> 表示するアイテム画像 </param>
	/// <param name="buyCount"> 購入個数 </param>
	public void SetData(Sprite sprite, int buyCount) {
		itemImage.sprite = sprite;
		// Quantity is shown as "×" followed by the count, e.g. 3 gives "×3".
		count.text = string.Format( "×{0}", buyCount );
	}
}
