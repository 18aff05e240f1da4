/*
 * An item selection modal shown before a stage. SetData creates a StageItem for each owned item
 * under the ride area (type 1) or the search area (type 2), indexes them by type and then by item
 * id, and hooks up the start and cancel buttons. Each toggle change calls CheckItemToggle, which
 * keeps one selection per type, recomputes the coin total left after buying the selected Buy items
 * (animated with DOTween), marks items of the other type that the remaining coins cannot cover,
 * and redraws the character through AvaterChange. GetUseStageItem and GetBuyItemList read the
 * toggles back for whoever receives the modal in okCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
public class StageItemModal : ModalController
{
	[SerializeField]
	private Transform rideItamAreaTrans;
	[SerializeField]
	private Transform searchItemAreaTrans;
	[SerializeField]
	private Button startButton;
	[SerializeField]
	private Button cancelButton;

	/// <summary>
	/// Per the code, the outer key is item_data.item_type and the inner key is item_id. Only types
	/// 1 and 2 get items, but any other type still gets an empty inner dictionary. The whole map is
	/// rebuilt on each SetData.
	/// </summary>
	[SerializeField]
	//1つ目のKeyがアイテムId 2つ目のKeyがアイテムValue 各アイテムは別IDなのですべてのKeyは重複しない
	private Dictionary<int,Dictionary<int, StageItem>> itemDic;
	[SerializeField]
	private Text userCoinText;
	/// <summary>
	/// userCoin is the balance read from NetManager in SetData. oldUserCoin holds the value
	/// currently shown, which the tween moves toward the new total.
	/// </summary>
	private int userCoin;
	private int oldUserCoin;
	[SerializeField]
	private Image charaImage;
	[SerializeField]
	private Sprite[] charaImageList;
	[SerializeField]
	private Text rideItemName;
	[SerializeField]
	private Text searchItemName;

	/// <summary>
	/// キャラクターが移動の機械等の装備をしている絵の差し替えタイプ
	/// </summary>
	public enum CharaImageType
	{
		/// <summary>
		/// The values index charaImageList, so that array needs 12 sprites in this order.
		/// </summary>
		Default= 0,
		Skate = 1,
		Transporter = 2,
		Bear = 3,
		Monocle = 4,
		Compass = 5,
		SkateAndMonocle = 6,
		TransporterAndMonocle = 7,
		BearAndMonocle = 8,
		SkateAndCompass = 9,
		TransporterAndCompass = 10,
		BearAndCompass = 11
	}

	public void SetData(List<UserItemData> itemData, Action<StageItemModal> okCallback, Action cancelCallback)
	{
		var resource = Resources.Load<StageItem>(ResourceList.Item.Home.STAGE_ITEM);
		itemDic = new Dictionary<int,Dictionary<int, StageItem>>();
		if (null != resource)
		{
			foreach (var item in itemData)
			{
				// The inner dictionary is created before the type check below, so an item of type
				// 3 leaves an empty entry behind.
				if (!itemDic.ContainsKey(item.item_data.item_type))
				{
					itemDic.Add(item.item_data.item_type, new Dictionary<int, StageItem>());
				}
				StageItem instance;
				//アイテムの種類によって生成場所をかえて作る
				if(item.item_data.item_type == 1)
				{
					instance = Instantiate(resource, rideItamAreaTrans);
				}
				else if(item.item_data.item_type == 2)
				{
					instance = Instantiate(resource, searchItemAreaTrans);
				}
				else
				{
					continue;
				}
				instance.SetData(item, (ItemData) =>
				{
					CheckItemToggle(ItemData);
				});
				// Dictionary.Add throws if the same item_id occurs twice within one type.
				itemDic[item.item_data.item_type].Add(item.item_data.item_id, instance);
			}
		}else
		{
			Debug.LogError("Null:StageItem");
		}
		userCoin = SingletonBehaviour<NetManager>.Instance.userdata.coin;
		userCoinText.text = string.Format("{0:#,0} G", userCoin);
		oldUserCoin = userCoin;
		// The portrait and both item names are reset to the no-item state on each SetData.
		charaImage.sprite = charaImageList[(int)CharaImageType.Default];
		rideItemName.text = "なし";
		searchItemName.text = "なし";
		// okCallback receives this modal so that the caller can read GetUseStageItem and
		// GetBuyItemList.
		if (null != okCallback){
			startButton.onClick.AddListener(() => {
				SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_8");
				okCallback(this);
			});
		}
		if (null != cancelCallback)
			cancelButton.onClick.AddListener(() => {
				SingletonBehaviour<AudioManager>.Instance.PlaySE("se_button_6");
				cancelCallback();
			});
	}
	/// <summary>
	/// アイテムを同じ種類で複数選ばないように処理
	/// </summary>
	/// <param name="data"></param>
	private void CheckItemToggle(ItemData data)
	{
		//全アイテムでダブってないかチェック
		foreach(var key in itemDic.Keys)
		{
			// Within the toggled item's type, every other item is switched off, whether or not the
			// toggled item itself is on. ChageTextColor runs for every item of that type,
			// including the toggled one.
			if (key == data.item_type)
			{
				foreach (var key2 in itemDic[key].Keys)
				{
					if (key2 != data.item_id)
					{
						itemDic[key][key2].useToggle.isOn = false;
					}
					//価格の余波でgUserCoinの色変更後処理
					itemDic[key][key2].ChageTextColor();
				}
			}
		}
		//価格チェック
		int upAmount = 0;
		// Example: selecting a 300-coin Buy ride item together with an owned search item gives
		// upAmount 300, so with 1,000 coins the label counts down to 700.
		var dic = GetUseStageItem();
		//使われているならば
		if (dic.Count != 0)
		{
			foreach(var key in dic.Keys)
			{
				if(itemDic[key][dic[key]].GetLabelType == LabelType.Buy)
				{
					upAmount += itemDic[key][dic[key]].GetItemData.price;
				}
			}
		}
		// Tweens for 0.3 s from the shown value and writes each step back into oldUserCoin, so the
		// next change starts from what is on screen.
		DOTween.To(() => oldUserCoin, (int i) => oldUserCoin = i, userCoin - upAmount, 0.3f)
			.OnUpdate(() => {
				userCoinText.text = string.Format("{0:#,0} G", oldUserCoin);			
			});
		//お金が変わっていないならば文字の色白
		if(userCoin == userCoin - upAmount)
		{
			userCoinText.color = new Color(1f, 1f, 1f, 1f);
		}
		//お金が引かれたら文字の色オレンジ
		else
		{
			userCoinText.color = new Color(247 / 255f, 97 / 255f, 44 / 255f, 1f);
		}
		//お金が足りないならば"※所持金不足で装備できません"を表示
		foreach (var key in itemDic.Keys)
		{
			foreach (var key2 in itemDic[key].Keys)
			{
				// Checked for Buy items of the other type priced up to userCoin, against the coin
				// left by the toggled item when it is a Buy item now on. With 1,000 coins and a 600
				// item now on, a 500 item of the other type shows notHave, since 400 < 500.
				if (itemDic[key][key2].GetLabelType == LabelType.Buy && userCoin >= itemDic[key][key2].GetItemData.price && data.item_type != key)
				{
					if(userCoin - ((itemDic[data.item_type][data.item_id].useToggle.isOn && itemDic[data.item_type][data.item_id].GetLabelType == LabelType.Buy)?data.price:0)  < itemDic[key][key2].GetItemData.price)
					{
						itemDic[key][key2].notHave.gameObject.SetActive(true);
					}
					else
					{
						itemDic[key][key2].notHave.gameObject.SetActive(false);
					}
				}
			}
		}
		// The same type-to-item map drives the portrait and the item names.
		AvaterChange(dic);
	}
	/// <summary>
	/// Ride items set the base picture and search items combine with it, so the types are read
	/// in order and the ride entry (type 1) comes before the search entry (type 2).
	/// </summary>
	private void AvaterChange(Dictionary<int, int> dic)
	{
		//デフォルト
		CharaImageType type = CharaImageType.Default;
		string rideitemname = "なし";
		string searchitemname = "なし";
		foreach (var key in new SortedSet<int>(dic.Keys))
		{
			// Selected ids that match none of these cases leave the portrait type and the names
			// unchanged.
			switch ((ItemId)dic[key])
			{
				case ItemId.Skates:
					type = CharaImageType.Skate;
					rideitemname = "ころころブーツ";
					break;
				case ItemId.Transporter:
					type = CharaImageType.Transporter;
					rideitemname = "直立移動装置";
					break;
				case ItemId.Bear:
					type = CharaImageType.Bear;
					rideitemname = "くまちゃん";
					break;
				case ItemId.Monocle:
					// A search item combines with whichever ride image is already set: Skate
					// followed by Monocle gives SkateAndMonocle (6), and from Default it gives
					// Monocle alone.
					switch (type)
					{
						case CharaImageType.Skate:
							type = CharaImageType.SkateAndMonocle;
							rideitemname = "ころころブーツ";
							break;
						case CharaImageType.Transporter:
							type = CharaImageType.TransporterAndMonocle;
							rideitemname = "直立移動装置";
							break;
						case CharaImageType.Bear:
							type = CharaImageType.BearAndMonocle;
							rideitemname = "くまちゃん";
							break;
						case CharaImageType.Default:
							type = CharaImageType.Monocle;
							break;
					}
					searchitemname = "モノクル";
					break;
				case ItemId.Compass:
					switch (type)
					{
						case CharaImageType.Skate:
							type = CharaImageType.SkateAndCompass;
							rideitemname = "ころころブーツ";
							break;
						case CharaImageType.Transporter:
							type = CharaImageType.TransporterAndCompass;
							rideitemname = "直立移動装置";
							break;
						case CharaImageType.Bear:
							type = CharaImageType.BearAndCompass;
							rideitemname = "くまちゃん";
							break;
						case CharaImageType.Default:
							type = CharaImageType.Compass;
							break;
					}
					searchitemname = "コンパス";
					break;
			}
		}
		// The enum value is used directly as the index into charaImageList.
		charaImage.sprite = charaImageList[(int)type];
		rideItemName.text = rideitemname;
		searchItemName.text = searchitemname;
	}
	/// <summary>
	/// 現在選択中のアイテムを返す
	/// </summary>
	/// <returns></returns>
	public Dictionary<int,int> GetUseStageItem()
	{
		Dictionary<int, int> dic = new Dictionary<int, int>();
		foreach (var key in itemDic.Keys)
		{
			foreach (var key2 in itemDic[key].Keys)
			{
				if (itemDic[key][key2].useToggle.isOn)
				{
					// Returns a map from type to selected item id. After the first selected item
					// of a type is added the inner loop stops, and an item id already chosen under
					// another type is logged instead of added.
					if (!dic.ContainsKey(key))
					{
						if (!dic.ContainsValue(key2))
						{
							dic.Add(key, key2);
							break;
						}
						else
						{
							AppDebug.LogError("GetUseStageItem:ValueError");
						}
					}
					else
					{
						AppDebug.LogError("GetUseStageItem:KeyError");
					}
				}
			}
		}
		return dic;
	}
	/// <summary>
	/// 使用しているアイテムが何かを調べて、購入したものにのみ返す
	/// </summary>
	/// <returns>購入したアイテムがなければnullが返る</returns>
	public List<StageItem> GetBuyItemList()
	{
		// Only types that have a selection are scanned, and every item in them that is both on and
		// a Buy item is collected. The list stays null when nothing needs buying, so callers must
		// check for null.
		List<StageItem> list = null;
		Dictionary<int, int> dic = GetUseStageItem();			
		foreach (var key in dic.Keys)
		{
			foreach (var key2 in itemDic[key].Keys)
			{
				if (itemDic[key][key2].GetLabelType == LabelType.Buy && itemDic[key][key2].useToggle.isOn)
				{
					if(null == list)
					{
						list = new List<StageItem>();
					}
					list.Add(itemDic[key][key2]);
				}
			}
		}
		return list;
	}

}
