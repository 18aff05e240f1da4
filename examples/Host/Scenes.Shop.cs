using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The shop: the item and light lists with their rows' repeat buttons (pressed with
	/// `call PATH StartPush` and `call PATH StopPush`), the user info and the tutorial.
	/// </summary>
	static partial void Shop()
	{
		Add<TutorialManager>("TutorialManager");
		Add<ShopManager>("ShopManager", shop =>
		{
			Set(shop, "itemBuyList", Child<ItemBuyList>(shop, "itemBuyList"));
			Set(shop, "userInfo", Child<SetUserInfo>(shop, "userInfo"));
			Set(shop, "lightUpList", Child<LightUpList>(shop, "lightUpList", list =>
			{
				var elements = new List<LightElement>();
				for (int i = 0; i < (int)LIGHTTYPE.MAX; i++) { elements.Add(Child<LightElement>(list, ((LIGHTTYPE)i).ToString(), WithRepeatButtons)); }
				Set(list, "lightUpList", elements);
			}));
		});
	}

	/// <summary>The shop's prefabs: item rows with their repeat buttons, one modal element per light type.</summary>
	static void ShopPrefabs()
	{
		WithRepeatButtons(Resources.Load<ItemElement>(ResourceList.Item.Shop.SHOP_ITEM_ELEMENT));
		var lightUp = Resources.Load<LightUpModal>(ResourceList.Ui.Modal.LIGHT_UP_MODAL);
		Set(lightUp, "elementList", LightTypeElements<LightUpElement>(lightUp));
		var effect = Resources.Load<LightUpEffectModal>(ResourceList.Ui.Modal.LIGHT_UP_EFFECT_MODAL);
		Set(effect, "elementList", LightTypeElements<LightUpEffectElement>(effect));
	}

	static void WithRepeatButtons(Component row)
	{
		Set(row, "upRepeatButton", Child<RepeatButton>(row, "upRepeatButton"));
		Set(row, "downRepeatButton", Child<RepeatButton>(row, "downRepeatButton"));
	}

	/// <summary>One hidden element per light type, in LIGHTTYPE order, shown by the modal's SetData.</summary>
	static List<T> LightTypeElements<T>(Component modal) where T : Component
	{
		var elements = new List<T>();
		for (int i = 0; i < (int)LIGHTTYPE.MAX; i++)
		{
			elements.Add(Child<T>(modal, ((LIGHTTYPE)i).ToString()));
			elements[i].gameObject.SetActive(false);
		}
		return elements;
	}
}
