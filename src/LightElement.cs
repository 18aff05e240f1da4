using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Master;

/// <summary> 探照灯購入要素クラス </summary>
public class LightElement : MonoBehaviour {
	//=== 定数 ===
	/// <summary> 最大レベル最大値 </summary>
	private const int UP_LEVEL_MAX = 9;
	/// <summary> ポイント最大値 </summary>
	private const int UP_POINT_MAX = 90;

	//=== 変数 ===
	/// <summary> 増加レベル </summary>
	public int UpLevelCount { get { return upLevelCount; } }
	/// <summary> 増加数テキスト </summary>
	[SerializeField] private Text countText = default;
	/// <summary> 増加レベル </summary>
	private int upLevelCount = default;
	/// <summary> 増加ポイント </summary>
	private int upPointCount = default;
	public int UpPointCount { get { return upPointCount; } }
	/// <summary> 必要金額テキスト </summary>
	[SerializeField] private Text needCoinText = default;
	/// <summary> 必要金額 </summary>
	private int needCoin = default;
	public int NeedCoin { get { return needCoin; } }

	/// <summary> レベルテキスト </summary>
	[SerializeField] private Text levelText = default;
	/// <summary> 現在の所持ポイント </summary>
	public int Point { get { return point; } }
	/// <summary> アイテム価格 </summary>
	[SerializeField] private int price = default;
	/// <summary> タイプ </summary>
	public LIGHTTYPE Type { get; private set; }
	/// <summary> ゲージ </summary>
	[SerializeField] private Image gage = default;
	/// <summary> 更新後のコールバック </summary>
	private Action updateCallback;
	/// <summary> 設定フラグ </summary>
	private bool setFlg;
	/// <summary> マイナス影 </summary>
	[SerializeField] private Image minusShadowImage = default;
	/// <summary> プラス影 </summary>
	[SerializeField] private Image plusShadowImage = default;
	/// <summary> 上限 </summary>
	private bool isLimit = default;
	/// <summary> リピートボタン(アップ) </summary>
	[SerializeField] private RepeatButton upRepeatButton = default;
	/// <summary> リピートボタン(ダウン) </summary>
	[SerializeField] private RepeatButton downRepeatButton = default;
	/// <summary> 現在の所持レベル </summary>
	private int level = default;
	/// <summary> 現在の所持ポイント </summary>
	private int point = default;
	/// <summary> 強化情報テーブル </summary>
	private Dictionary<int, LightGrowUp> growUpTable = default;

	//=== 関数 ===
	/// <summary> Start </summary>
	private void Start() {
		countText.text = upPointCount.ToString();
	}


	/// <summary> データ設定 </summary>
	/// <param name="type"> 強化タイプ </param>
	/// <param name="lightData"> 探照灯情報テーブル </param>
	/// <param name="callback"> 更新後のコールバック </param>
	public void SetData(LIGHTTYPE type, Dictionary<int, LightGrowUp> lightData, Action callback = null) {
		Type = type;
		// Only the first call loads data; later calls just bind the buttons again.
		if (!setFlg) {
			UserLightData temp = ShopManager.Instance.UserLight;
			growUpTable = lightData;

			// 情報をセット
			switch (type) {
				case LIGHTTYPE.BATTERY:
					level = temp.light_battery_level;
					point = temp.light_battery_count;
					price = growUpTable[temp.light_battery_level].price;
					break;
				case LIGHTTYPE.RANGE:
					level = temp.light_range_level;
					point = temp.light_range_count;
					price = growUpTable[temp.light_range_level].price;
					break;
				case LIGHTTYPE.ANGLE:
					level = temp.light_angle_level;
					point = temp.light_angle_count;
					price = growUpTable[temp.light_angle_level].price;
					break;
			}
			// The level read from the table above is overwritten and worked out from points, e.g.
			// 37 points gives level 4 and a gauge filled to 0.7.
			level = point / 10 + 1;
			levelText.text = "Lv " + level.ToString();
			// growUpTable needs an entry for every level up to 10, since 90 points gives level 10.
			price = growUpTable[level].price;
			needCoin = 0;
			needCoinText.text = string.Format( "{0:#,0} G", price );

			// 増加しているかのテキスト表示
			countText.text = "+0";

			// ゲージ計算
			gage.fillAmount = ( point % 10 ) / 10.0f;
			if (level > 9) {
				levelText.text = "Lv MAX";
				levelText.color = new Color( 1, 1, 0, 1 );
				gage.fillAmount = 1.0f;
				gage.color = new Color( 1, 0.9f, 0, 1 );
			} else {
				levelText.color = new Color( 1, 1, 1, 1 );
				gage.color = new Color( 0.2f, 1, 0, 1 );
			}

			if (callback != null) {
				updateCallback = callback;
			}
			setFlg = true;

			minusShadowImage.enabled = true;
			if (price <= NetManager.Instance.userdata.coin) {
				plusShadowImage.enabled = false;
			}
		}

		upRepeatButton.SetAction( () => CountUp() );
		downRepeatButton.SetAction( () => CountDown() );
	}


	/// <summary>　探照灯ポイント増加 </summary>
	public void CountUp() {
		// 範囲外
		if (!isLimit && point < UP_POINT_MAX) {
			// ポイント上限チェック
			if (point + upPointCount >= UP_POINT_MAX) {
				upPointCount = UP_POINT_MAX - point;
			} else {
				SingletonBehaviour<AudioManager>.Instance.PlaySE( "se_shop_inputUp" );

				// Each added point is charged at the price of the level that point lands in, e.g.
				// point 8 with 1 pending at level 1 costs the level 2 price.
				price = growUpTable[level + (upPointCount + point % 10) / 10].price;
				upPointCount++;
				needCoin += price;
			}

			// テキスト管理
			CheckCount();

			// 更新
			updateCallback();
		}
	}


	/// <summary> 探照灯ポイント減少 </summary>
	public void CountDown() {
		// ボタン制限上限チェック
		if (point + upPointCount > point) {
			SingletonBehaviour<AudioManager>.Instance.PlaySE( "se_shop_inputDown" );

			if (point + upPointCount <= point) {
				upPointCount = 0;
			} else {
				upPointCount--;

				// Subtracts the same per-level price that CountUp added for that point, so
				// needCoin goes back to its earlier value.
				price = growUpTable[level + (upPointCount + point % 10) / 10].price;
				needCoin -= price;
			}

			// テキスト管理
			CheckCount();

			// 更新
			updateCallback();
		}
	}


	/// <summary> テキスト管理 </summary>
	private void CheckCount() {
		// 必要GUI
		upLevelCount = ( level + (upPointCount + point % 10) / 10 );
		price = growUpTable[upLevelCount].price;
		needCoinText.text = string.Format( "{0:#,0} G", price );

		// レベルGUI
		levelText.text = "Lv " + ( level + (upPointCount + point % 10) / 10 ).ToString();

		// ゲージ
		gage.fillAmount = ( ( point + upPointCount ) % 10 ) / 10.0f;

		// レベルアップしているか
		if ((upPointCount + point) / 10 + 1 > level) {
			// A projected level above 9 means 90 points, which shows as MAX with a full gold
			// gauge.
			if ((upPointCount + point) / 10 + 1 > 9) {
				levelText.text = "Lv MAX";
				levelText.color = new Color( 1, 1, 0, 1 );
				gage.color = new Color( 1, 0.9f, 0, 1 );
				gage.fillAmount = 1.0f;
			} else {
				levelText.color = new Color( 0, 1, 0, 1 );
				gage.color = new Color( 0.2f, 1, 0, 1 );
			}
		} else {
			levelText.color = new Color( 1, 1, 1, 1 );
			gage.color = new Color( 0.2f, 1, 0, 1 );
		}

		// プラスマイナスGUI
		countText.text = "+" + upPointCount.ToString();
	}


	/// <summary> 表示個数のリセット </summary>
	/// <param name="count"> 現在の所持ポイント </param>
	public void ResetUp(int count) {
		// Level and point are set from the server count after a purchase, and pending points are
		// cleared.
		level = count / 10 + 1;
		point = count;
		upPointCount = 0;
		countText.text = "+" + upPointCount;

		// 表示をリセット
		level = point / 10 + 1;
		levelText.text = "Lv " + level.ToString();
		price = growUpTable[level].price;
		needCoin = 0;
		needCoinText.text = string.Format( "{0:#,0} G", price );

		// CheckCount updates the text and gauge; the lines after it set the reset gauge and
		// colours again.
		CheckCount();

		// ゲージ計算
		gage.fillAmount = ( point % 10 ) / 10.0f;
		if (level > 9) {
			levelText.text = "Lv MAX";
			levelText.color = new Color( 1, 1, 0, 1 );
			gage.color = new Color( 1, 0.9f, 0, 1 );
			gage.fillAmount = 1.0f;
		} else {
			levelText.color = new Color( 1, 1, 1, 1 );
			gage.color = new Color( 0.2f, 1, 0, 1 );
		}
	}


	/// <summary> 購入可能かの確認 </summary>
	public void LimitCheck(int sum) {
		// 現在持っているGよりも多いか・9以上なら
		if (price + sum > NetManager.Instance.userdata.coin || level > 9) {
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

		if (upPointCount <= 0) {
			minusShadowImage.enabled = true;
		} else {
			minusShadowImage.enabled = false;
		}
	}
}
