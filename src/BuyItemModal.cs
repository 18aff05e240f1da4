using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Master;

/// <summary> 購入アイテム表示モーダルクラス </summary>
public class BuyItemModal : MonoBehaviour {
	//=== 変数 ===
	/// <summary> 合計金額表示テキスト </summary>
	[SerializeField] private Text totalCoin = default;
	/// <summary> 選択個数リスト親 </summary>
	[SerializeField] private Transform buyItemParent = default;

	//=== 関数 ===
	/// <summary> モーダルデータ設定 </summary>
	/// <param name="buyList"> 購入リスト </param>
	/// <param name="totalPrice"> 合計金額 </param>
	public void SetData(Dictionary<int, int> buyList, int totalPrice) {
		totalCoin.text = string.Format( "{0:#,0} G", totalPrice );

		// 要素生成
		foreach (var items in buyList) {
			// The prefab is loaded once per entry; if it fails to load that entry is skipped
			// without notice.
			BuyItemElement res = Resources.Load<BuyItemElement>( "Prefabs/UI/Modal/BuyItemElement" );
			if (null != res) {
				ItemData item = ItemsData.Instance.GetItemdata( items.Key );
				// Elements are created only inside the sprite callback, so an item whose sprite is
				// missing gets no row, and rows can appear in the order the sprites arrive.
				ResourceContainer.GetSprite( "Texture/Item/", item.item_id.ToString(), (Sprite s) => {
					if (s != null) {
						// アイテム画像設定
						BuyItemElement element = Instantiate( res, buyItemParent );
						element.SetData( s, items.Value );
					}
				} );
			}
		}
	}
}
