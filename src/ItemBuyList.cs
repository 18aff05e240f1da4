/*
 * Builds one shop row per master item under the parent, keeps the running purchase total, and
 * turns the selected counts into a purchase request. Each row reports count changes back through a
 * callback to TotalSum, which sums the rows and updates every row's limit state. OnPush gathers
 * the selection, shows a confirmation modal, and on confirmation sends the purchase. After the
 * user data has been refreshed, it clears all counts through ResetCount.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Master;

/// <summary> アイテム購入リストクラス </summary>
public class ItemBuyList : MonoBehaviour {
	//=== 変数 ===
	/// <summary> 生成先親 </summary>
	[SerializeField] private Transform parent = default;
	/// <summary> 所持アイテムリスト </summary>
	private List<ItemElement> itemDataList = default;
	/// <summary> 合計金額表示テキスト</summary>
	[SerializeField] private Text totalPriceText = default;
	/// <summary> UI親 </summary>
	[SerializeField] private Transform uiParent = default;

	/// <summary> 合計金額 </summary>
	private int totalPrice = default;
	/// <summary> TransitionManager </summary>
	private TransitionManager transitionManager = default;
	/// <summary> 合計金額 </summary>
	private int totalSum = default;

	//=== 関数 ===
	/// <summary> Start </summary>
	private void Start() {
		this.transitionManager = TransitionManager.Instance;
	}


	/// <summary> データ設定 </summary>
	/// <param name="callback"> 更新後のコールバック </param>
	public void SetData(Action callback = null) {
		//=== 変数初期化 ===
		totalPrice = 0;

		List<ItemData> itemDatas = ItemsData.Instance.itemDataList;
		// アイテムリスト生成
		itemDataList = new List<ItemElement>();
		if (itemDatas != null) {
			for (int i = 0; i < itemDatas.Count; i++) {
				ItemElement res = Resources.Load<ItemElement>( "Prefabs/Item/Shop/ItemElement" );

				// アイテム要素生成処理
				if (null != res) {
					ItemElement res2 = Instantiate( res, parent );
					// The callback makes every count change in any row recompute the whole list
					// total and re-check every row's limit.
					res2.SetData( itemDatas[i], uiParent, () => { TotalSum(); } );
					itemDataList.Add( res2 );
				}
			}
		}

		// 合計表示
		TotalSum();

		callback?.Invoke();
	}


	/// <summary> 合計計算 </summary>
	private void TotalSum() {
		// 総数の選択状況
		totalPrice = 0;
		foreach (ItemElement d in itemDataList) {
			// Locked rows never receive a price, so they add 0; e.g. 2 × 300 plus 1 × 500 gives
			// 1,100, shown as "1,100 G".
			totalPrice += d.BuyCount * d.Price;
		}
		totalPriceText.text = string.Format( "{0:#,0} G", totalPrice );

		// 上限チェック
		foreach (ItemElement element in itemDataList) {
			// Each row compares its own price plus this total against the held coins, so a single
			// change can disable the plus button on other rows.
			element.CountCheck( totalPrice );
		}
	}


	/// <summary> 選択中のアイテム取得 </summary>
	/// <returns> 選択しているアイテムリスト </returns>
	public Dictionary<int, int> GetBuyDic() {
		// Stays null when nothing is selected, and OnPush uses that null to do nothing; ItemId
		// must be unique per row or Add throws.
		Dictionary<int, int> buyDic = null;
		// 個数を増やしているアイテムの抽出処理
		for (int i = 0; i < itemDataList.Count; i++) {
			if (itemDataList[i].BuyCount > 0) {
				if (buyDic == null) {
					buyDic = new Dictionary<int, int>();
				}
				buyDic.Add( itemDataList[i].ItemId, itemDataList[i].BuyCount );
			}
		}

		return buyDic;
	}



	/// <summary> 購入確認モーダル起動 </summary>
	public void OnPush() {
		Dictionary<int, int> temp = GetBuyDic();
		if (temp != null) {
			SingletonBehaviour<AudioManager>.Instance.PlaySE( "se_button_3" );

			ConfirmationModal prefab = Resources.Load<ConfirmationModal>( "Prefabs/UI/Modal/ConfirmationModal" );
			if (null != prefab) {
				ConfirmationModal modal = Instantiate( prefab, uiParent );
				modal.OpenModal( "購入確認", ( Transform parent ) => {
					BuyItemModal reserve = Resources.Load<BuyItemModal>( "Prefabs/UI/Modal/BuyItemModal" );
					if (null != reserve) {
						BuyItemModal reserve2 = Instantiate( reserve, parent );
						// temp and totalPrice are captured here and read only when the modal
						// builds its content.
						reserve2.SetData( temp, totalPrice );
					}
				} );

				// The coin check only chooses which action the OK button runs; both branches show
				// the same confirmation.
				if (NetManager.Instance.userdata.coin >= totalPrice) {
					modal.SetData( string.Empty, () => {
						this.transitionManager.Connect( true );

						// 購入処理(Api渡し用整形処理)
						Dictionary<int, int> obj = new Dictionary<int, int>();
						int lightNum = 0;
						// A key whose value divided by 10 equals 1 (10 through 19) is not placed
						// in obj; its count goes into lightNum instead, and if there are several
						// such keys, only the last one read is kept.
						foreach (int key in temp.Keys) {
							if (1 != key / 10) {
								obj.Add( key, temp[key] );
							} else {
								lightNum = temp[key];
							}
						}

						// Both the success and failure callbacks call Connect(false) to undo the
						// Connect(true) made before the request.
						Api.BuyItem( obj, lightNum, totalPrice, () => {
							// ユーザーデータ更新
							ShopManager.Instance.UserInfo.UserDataUpdate( () => {
								// 画面リセット
								ResetCount();
							} );

							this.transitionManager.Connect( false );
							ConfirmationModal com = Instantiate( prefab, uiParent );
							com.OpenModal( "完了", null, null, true );
							com.SetData( "購入しました。", null, null, false );
							AppDebug.LogError( "<color=yellow>購入完了</color>" );
						}, () => {
							this.transitionManager.Connect( false );
						} );
					}, () => modal.OnPushOK(), true );
				} else {
					// 所持Gが足りない場合
					modal.SetData( string.Empty, () => {
						AppDebug.LogError( "購入不可" );
						ConfirmationModal errorModal = Instantiate( prefab, uiParent );
						errorModal.OpenModal( "エラー", null, null, true );
						errorModal.SetData( "所持Gが足りません。", null, null, false );
					}, () => modal.OnPushOK(), true );
				}
			}
		}
	}


	/// <summary> 選択情報リセット </summary>
	public void ResetCount() {
		// Each element's ResetCount also calls back into TotalSum, so CountCheck here sees the old
		// total until TotalSum at the end recomputes it.
		for (int i = 0; i < itemDataList.Count; i++) {
			itemDataList[i].ResetCount();
			itemDataList[i].CountCheck( totalPrice );
		}

		TotalSum();
	}
}
