using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Master;

/// <summary> アイテム要素クラス </summary>
public class ItemElement : MonoBehaviour {
	//=== 定数 ===
	/// <summary> 購入数最大値 </summary>
	private const int BUY_COUNT_MAX = 99;
	/// <summary> 開放条件テキスト </summary>
	private const string UNLOCK_INFO_FORMAT = "このアイテムを開放するには、\n第{0}ステージを\nクリアしてください";

	//=== 変数 ===
	/// <summary> 購入数テキスト </summary>
	[SerializeField] private Text countText = default;
	/// <summary> 個数 </summary>
	private int buyCount = default;
	public int BuyCount { get { return buyCount; } }
	/// <summary> 必要金額テキスト </summary>
	[SerializeField] private Text needCoinText = default;
	/// <summary> アイテムID </summary>
	private int itemId = default;
	public int ItemId { get { return itemId; } }
	/// <summary> 名前テキスト </summary>
	[SerializeField] private Text name = default;
	/// <summary> 説明テキスト </summary>
	[SerializeField] private Text exampleText = default;
	/// <summary> 所持数テキスト </summary>
	[SerializeField] private Text haveCountText = default;
	/// <summary> 価格テキスト </summary>
	[SerializeField] private Text priceText = default;
	/// <summary> アイテム画像 </summary>
	[SerializeField] private Image itemImage = default;
	/// <summary> スモーク画像 </summary>
	[SerializeField] private GameObject smokeImage = default;
	/// <summary> 鍵 </summary>
	[SerializeField] private GameObject lockObj = default;
	/// <summary> 所持数 </summary>
	[SerializeField] private GameObject haveCountObj = default;
	/// <summary> アイテム価格 </summary>
	private int price = default;
	public int Price { get { return price; } }
	/// <summary> 合計金額 </summary>
	private int totalCoin = default;
	/// <summary> マイナス影 </summary>
	[SerializeField] private Image minusShadowImage = default;
	/// <summary> プラス影 </summary>
	[SerializeField] private Image plusShadowImage = default;
	/// <summary> 更新後のコールバック </summary>
	private Action updateCallback;
	/// <summary> 上限 </summary>
	private bool isLimit = default;
	/// <summary> リピートボタン(アップ) </summary>
	[SerializeField] private RepeatButton upRepeatButton = default;
	/// <summary> リピートボタン(ダウン) </summary>
	[SerializeField] private RepeatButton downRepeatButton = default;
	/// <summary> 所持数 </summary>
	[SerializeField] private int haveCount = default;
	/// <summary> 開放条件ボタン </summary>
	[SerializeField] private Button UnlockInfoButton = default;
	/// <summary> 開放ステージ </summary>
	private int openStage = default;
	/// <summary> UI親 </summary>
	private Transform uiParent = default;

	//=== 関数 ===
	/// <summary> データ設定 </summary>
	/// <param name="itemData"> アイテム情報 </param>
	/// <param name="parent"> 親オブジェクト(UIシーン) </param>
	/// <param name="callback"> 更新後のコールバック </param>
	public void SetData(ItemData itemData, Transform parent, Action callback = null) {
		Dictionary<int, UserItemData> temp = NetManager.Instance.userItem.GetUserItemDic();
		openStage = itemData.open_stage;
		itemId = itemData.item_id;
		uiParent = parent;

		// アイテム画像設定
		if (itemImage != null) {
			ResourceContainer.GetSprite( "Texture/Item/", itemData.item_id.ToString(), ( Sprite s ) => {
				itemImage.sprite = s;
			} );
		}
		// buyCount is still 0 on first setup, so the row starts at "0".
		countText.text = buyCount.ToString();

		// アイテム解放状態による表示の変化
		if (temp[itemId].isLock) {
			// ロックされているアイテムの場合
			priceText.text = "????????";
			name.text = "???????";
			exampleText.text = "????????";
			if (haveCountText != null) {
				haveCountText.text = string.Empty;
			}
			if (needCoinText != null) {
				needCoinText.text = string.Empty;
			}
			itemImage.color = new Color( 0, 0, 0 );
			UnlockInfoButton.enabled = true;
			smokeImage.SetActive( true );
			lockObj.SetActive( true );
			haveCountObj.SetActive( false );
		} else {
			price = itemData.price;
			priceText.text = string.Format( "{0:#,0} G", price );
			name.text = itemData.name;
			exampleText.text = itemData.text;
			// The owned count limits how many more can be bought, since owned plus bought can't go
			// past BUY_COUNT_MAX.
			haveCount = temp[itemId].count;
			if (haveCountText != null) {
				haveCountText.text = haveCount.ToString();
			}
			if (needCoinText != null) {
				needCoinText.text = string.Format( "{0:#,0} G", price * buyCount );
			}

			UnlockInfoButton.enabled = false;
			smokeImage.SetActive( false );
			lockObj.SetActive( false );
			minusShadowImage.enabled = true;

			// 所持数より所持金が多いor同じか確認
			if (price <= NetManager.Instance.userdata.coin) {
				plusShadowImage.enabled = false;
			}
		}

		// A null callback leaves any callback set earlier in place.
		if (callback != null) {
			updateCallback = callback;
		}

		// Actions are bound again on every call, replacing the previous ones.
		upRepeatButton.SetAction( () => CountUp() );
		downRepeatButton.SetAction( () => CountDown() );
	}


	/// <summary> アイテム個数増加 </summary>
	public void CountUp() {
		// 範囲外
		if (!isLimit) {
			// 購入上限チェック
			if (buyCount >= BUY_COUNT_MAX - haveCount) {
				buyCount = BUY_COUNT_MAX - haveCount;
			} else {
				SingletonBehaviour<AudioManager>.Instance.PlaySE( "se_shop_inputUp" );
				buyCount++;
			}
			countText.text = buyCount.ToString();

			// 表示更新
			needCoinText.text = string.Format( "{0:#,0} G", price * buyCount );
			// The callback is called with no null check, so SetData must have been given one
			// before the buttons are used.
			updateCallback();
		}
	}


	/// <summary> アイテム個数減少 </summary>
	public void CountDown() {
		// ボタン制限上限チェック
		if (buyCount <= 0) {
			// Count never drops below zero; pressing at zero only refreshes the display.
			buyCount = 0;
		} else {
			SingletonBehaviour<AudioManager>.Instance.PlaySE( "se_shop_inputDown" );
			buyCount--;
		}
		countText.text = buyCount.ToString();

		// 表示更新
		needCoinText.text = string.Format( "{0:#,0} G", price * buyCount );
		updateCallback();
	}


	/// <summary> アイテム解放条件 </summary>
	public void UnlockInfo() {
		ConfirmationModal prefab = Resources.Load<ConfirmationModal>( "Prefabs/UI/Modal/ConfirmationModal" );
		if (null != prefab) {
			ConfirmationModal modal = Instantiate( prefab, uiParent );
			modal.OpenModal( "開放条件", null, null, true, ScrollType.Vertical );
			modal.SetData( string.Format( UNLOCK_INFO_FORMAT, openStage.ToString() ), null, null, false );
		}
	}


	/// <summary> 個数情報をリセット </summary>
	public void ResetCount() {
		buyCount = 0;
		countText.text = buyCount.ToString();

		// 表示をリセット
		needCoinText.text = string.Format( "{0:#,0} G", price * buyCount );

		// 所持数更新
		Dictionary<int, UserItemData> temp = NetManager.Instance.userItem.GetUserItemDic();
		// The owned count is read again after a purchase so the buy cap reflects the new stock.
		haveCount = temp[itemId].count;
		haveCountText.text = haveCount.ToString();

		// リストから全体の金額の再計算
		if (updateCallback != null) {
			updateCallback();
		}
	}


	/// <summary> 購入可能か確認 </summary>
	public void CountCheck(int sum) {
		// Limited when one more unit at this row's price would take the running total past the
		// player's coins, e.g. total 900, price 200, coins 1000 gives limited.
		if (price + sum > NetManager.Instance.userdata.coin) {
			// 現在持っているGよりも多いか
			if (!isLimit) {
				isLimit = true;
				plusShadowImage.enabled = true;
			}
		} else {
			// そうでないか
			if (isLimit) {
				isLimit = false;
				plusShadowImage.enabled = false;
			}
		}

		// The minus shadow marks that the count cannot go lower.
		if (buyCount <= 0) {
			minusShadowImage.enabled = true;
		} else {
			minusShadowImage.enabled = false;
		}
	}
}
