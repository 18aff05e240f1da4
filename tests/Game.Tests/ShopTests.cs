/*
 * These tests drive the shop scene through a GameFixture and check both the on-screen text and the
 * fake server's record of the player. OpenShop logs in a returning player whose main, home and
 * shop tutorials are already done, then opens the shop from home. Each test taps repeat buttons,
 * fires list and modal handlers, and runs frames before it asserts. The user OpenShop returns is
 * the record the server updates, so purchases and upgrades can be checked on it directly. Rows,
 * Light, Child and Text find components by scene path and child name.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shop: items and light levels shown, buying, light upgrades, back and the tutorial.</summary>
public class ShopTests
{
	const string Uuid = "shop-player";
	const string Info = "ShopManager/userInfo/";
	/// <summary>
	/// Modals are created as clones under each list's uiParent and exist only while open, so Find
	/// returns null once a modal has closed.
	/// </summary>
	const string BuyModal = "ShopManager/itemBuyList/uiParent/ConfirmationModal(Clone)";
	const string LightModal = "ShopManager/lightUpList/uiParent/ConfirmationModal(Clone)";
	const string BackModal = "ShopManager/uiParent/ConfirmationModal(Clone)";

	/// <summary>
	/// A returning player logs in and home's shop button opens the shop; returns when the fade is
	/// over.
	/// </summary>
	static GameServer.User OpenShop(GameFixture game, Action<GameServer.User> setup = null)
	{
		var user = new GameServer.User { uuid = Uuid, user_id = 1, username = "夜警", coin = 1000, battery = 3, open_stage = 1 };
		// With these flags set, no tutorial slide covers the shop. The tutorial test removes the
		// SHOP key to bring its slide back.
		user.tutorial[(int)Tutorial_Type.MAIN] = user.tutorial[(int)Tutorial_Type.HOME] = user.tutorial[(int)Tutorial_Type.SHOP] = true;
		// Setup runs before LogIn, so the server already holds the changed values when the shop
		// first draws them.
		setup?.Invoke(user);
		game.LogIn(user);
		game.Open("HomeManager/shopButton", SceneData.Shop);
		return user;
	}

	/// <summary>
	/// Rows come back in hierarchy order, and the tests index into them: row 0 is batteries and row
	/// 1 is boots.
	/// </summary>
	static ItemElement[] Rows() => GameFixture.Find("ShopManager/itemBuyList/parent").transform.Cast<Transform>().Select(t => t.GetComponent<ItemElement>()).ToArray();

	static Component Light(LIGHTTYPE type) => GameFixture.Find("ShopManager/lightUpList/" + type).transform;

	/// <summary>
	/// First throws if no child has that name, so a renamed child fails the test at the lookup.
	/// </summary>
	static Transform Child(Component parent, string name) => parent.transform.Cast<Transform>().First(t => t.name == name);

	static string Text(Component parent, string child) => Child(parent, child).GetComponent<Text>().text;


	/// <summary>Taps a row's + or - button (a press and release of its repeat button).</summary>
	static void Press(Component row, string button, int times = 1)
	{
		var repeat = Child(row, button).GetComponent<RepeatButton>();
		for (int i = 0; i < times; i++)
		{
			// Start and stop are called back to back with no frame run between them, and each loop
			// is counted as one tap.
			repeat.StartPush();
			repeat.StopPush();
		}
	}

	[Fact]
	public void ShopShowsCoinsItemsAndLightLevels()
	{
		using var game = new GameFixture();
		OpenShop(game, user =>
		{
			user.items[1] = 2;
			// The expected values fit ten-point levels priced at 50 G per level, which is what the
			// upgrade test's numbers imply. On that basis, 25 points is level 3 with 5 of its 10
			// points filled, so the gauge is 0.5 and the next point costs 3 × 50 = 150 G.
			user.light_range_count = 25;
		});

		Assert.Equal("夜警", GameFixture.Text(Info + "name"));
		// Coins are shown with a thousands separator and a " G" suffix.
		Assert.Equal("1,000 G", GameFixture.Text(Info + "coin"));
		Assert.Equal("3", GameFixture.Text(Info + "battery"));
		Assert.Equal("ステージモード警備中！", GameFixture.Text(Info + "label"));

		var rows = Rows();
		Assert.Equal(6, rows.Length);
		Assert.Equal(new[] { "予備電池", "ころころブーツ", "???????" }, rows.Take(3).Select(r => Text(r, "name")));
		// The battery row's owned count follows user.battery (3), not the items table.
		Assert.Equal("3", Text(rows[0], "haveCountText"));
		Assert.Equal("2", Text(rows[1], "haveCountText"));
		Assert.Equal("300 G", Text(rows[1], "priceText"));

		Assert.Equal("Lv 1", Text(Light(LIGHTTYPE.BATTERY), "levelText"));
		Assert.Equal("Lv 3", Text(Light(LIGHTTYPE.RANGE), "levelText"));
		Assert.Equal(0.5f, Child(Light(LIGHTTYPE.RANGE), "gage").GetComponent<Image>().fillAmount);
		Assert.Equal("150 G", Text(Light(LIGHTTYPE.RANGE), "needCoinText"));
	}

	[Fact]
	public void BuyingWithinCoinsAndItemLimitUpdatesServerAndScreen()
	{
		using var game = new GameFixture();
		var user = OpenShop(game, u => u.items[1] = 97);
		var rows = Rows();

		// Boots: 97 owned, so only 2 more fit under 99.
		Press(rows[1], "upRepeatButton", 3);
		// The boots total is 2 × 300 = 600 G.
		Assert.Equal("2", Text(rows[1], "countText"));
		// Batteries: 600 G is spent, so the fifth 100 G battery would pass the 1,000 G held.
		Press(rows[0], "upRepeatButton", 5);
		// Four batteries cost 400 G, which makes exactly 1,000 G. A fifth battery would bring the
		// total to 1,100 G.
		Assert.Equal("4", Text(rows[0], "countText"));
		Assert.Equal("1,000 G", GameFixture.Text("ShopManager/itemBuyList/totalPriceText"));
		Press(rows[0], "downRepeatButton");
		Assert.Equal("900 G", GameFixture.Text("ShopManager/itemBuyList/totalPriceText"));

		// The list's OnPush handler is called directly, and half a second of frames lets the
		// confirmation modal finish opening.
		game.Do("call ShopManager/itemBuyList OnPush");
		game.Run(0.5f);
		var shown = GameFixture.Find(BuyModal + "/content/BuyItemModal(Clone)").transform;
		Assert.Equal("900 G", Text(shown, "totalCoin"));
		Assert.StartsWith("tapped", game.Do("tap " + BuyModal + "/yesButton"));
		// The pending counts reset only after the server answers, so the test waits for that
		// rather than a fixed time.
		game.RunUntil(() => Text(rows[0], "countText") == "0", "the purchase");

		// 1,000 − 900 leaves 100 coins, batteries go from 3 to 6, and boots go from 97 to 99.
		Assert.Equal(100, user.coin);
		Assert.Equal(6, user.battery);
		Assert.Equal(99, user.items[1]);
		Assert.Equal("100 G", GameFixture.Text(Info + "coin"));
		Assert.Equal("6", GameFixture.Text(Info + "battery"));
		Assert.Equal("99", Text(rows[1], "haveCountText"));
		Assert.Equal("6", Text(rows[0], "haveCountText"));
		Assert.Equal("0 G", GameFixture.Text("ShopManager/itemBuyList/totalPriceText"));
	}

	[Fact]
	public void LightUpgradeChargesTheGrowthTableAndShowsTheNewLevels()
	{
		using var game = new GameFixture();
		var user = OpenShop(game, u => u.light_range_count = 8);

		// Battery starts at 0 points, so three level-1 points cost 3 × 50 = 150 G. Together with
		// range's 200 G, that makes the 350 G total.
		Press(Light(LIGHTTYPE.BATTERY), "upRepeatButton", 3);
		// Range has 8 points: the 9th and 10th cost the level 1 price (50), the 11th level 2's (100).
		Press(Light(LIGHTTYPE.RANGE), "upRepeatButton", 3);
		// The count shows pending points, and the level text previews the level they would reach.
		Assert.Equal("+3", Text(Light(LIGHTTYPE.RANGE), "countText"));
		Assert.Equal("Lv 2", Text(Light(LIGHTTYPE.RANGE), "levelText"));
		Assert.Equal("350 G", GameFixture.Text("ShopManager/lightUpList/totalPriceText"));

		game.Do("call ShopManager/lightUpList OnPush");
		game.Run(0.5f);
		var preview = LightModal + "/content/LightUpModal(Clone)/";
		// The preview holds an entry only for a light type that has pending points, so angle is
		// absent.
		Assert.NotNull(GameFixture.Find(preview + "RANGE"));
		Assert.Null(GameFixture.Find(preview + "ANGLE"));
		Assert.StartsWith("tapped", game.Do("tap " + LightModal + "/yesButton"));
		game.RunUntil(() => GameFixture.Find("ShopManager/lightUpList/uiParent/LightUpEffectModal(Clone)") != null, "the effect modal");

		// 1,000 − 350 leaves 650 coins.
		Assert.Equal(650, user.coin);
		Assert.Equal(3, user.light_battery_count);
		Assert.Equal(11, user.light_range_count);
		Assert.Equal("650 G", GameFixture.Text(Info + "coin"));
		Assert.Equal("+0", Text(Light(LIGHTTYPE.RANGE), "countText"));
		Assert.Equal("0 G", GameFixture.Text("ShopManager/lightUpList/totalPriceText"));

		const string effect = "ShopManager/lightUpList/uiParent/LightUpEffectModal(Clone)/";
		// The effect modal's level texts are read after two seconds. Battery shows Lv 1 because 3
		// points stays under the first ten.
		game.Run(2f);
		Assert.Equal("Lv 1", GameFixture.Text(effect + "RANGE/beforeLevelText"));
		Assert.Equal("Lv 2", GameFixture.Text(effect + "RANGE/afterLevelText"));
		Assert.Equal("Lv 1", GameFixture.Text(effect + "BATTERY/afterLevelText"));
		Assert.Null(GameFixture.Find(effect + "ANGLE"));
	}

	[Fact]
	public void BackWarnsOfPendingUpgradeOrPurchaseThenGoesHome()
	{
		using var game = new GameFixture();
		OpenShop(game);

		// One pending point triggers the unfinished-upgrade warning. Pressing down afterwards
		// removes it, so the next check sees only a pending purchase.
		Press(Light(LIGHTTYPE.ANGLE), "upRepeatButton");
		game.Do("tap ShopManager/backButton");
		game.Run(0.5f);
		Assert.Equal("強化が完了していません。\nホームへ戻りますか？", GameFixture.Text(BackModal + "/confirmationText"));
		game.Do("tap " + BackModal + "/cancelButton");
		game.Run(0.5f);
		Assert.Null(GameFixture.Find(BackModal));
		Press(Light(LIGHTTYPE.ANGLE), "downRepeatButton");

		Press(Rows()[0], "upRepeatButton");
		game.Do("tap ShopManager/backButton");
		game.Run(0.5f);
		Assert.Equal("購入が完了していません。\nホームへ戻りますか？", GameFixture.Text(BackModal + "/confirmationText"));
		// The scene changes only after the warning is confirmed.
		Assert.Equal(SceneData.Shop, Engine.ActiveSceneIndex);
		game.Do("tap " + BackModal + "/yesButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Home, "the home scene");
	}

	[Fact]
	public void BackFromTheMarathonGoesToTheMarathonLobby()
	{
		using var game = new GameFixture();
		OpenShop(game);
		// The mode is set after the shop has opened. With nothing pending, back goes straight to
		// the marathon lobby.
		TransitionManager.Instance.mode = TransitionManager.Mode.Marathon;

		game.Do("tap ShopManager/backButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Marathon, "the marathon lobby");
	}

	[Fact]
	public void FirstVisitShowsTheShopTutorialAndClosingMarksItDone()
	{
		using var game = new GameFixture();
		var user = OpenShop(game, u => u.tutorial.Remove((int)Tutorial_Type.SHOP));

		const string slide = "TutorialManager/parent/SlideModal(Clone)";
		Assert.Equal("ショップではアイテムを買ったりライトを強化できます。", GameFixture.Text(slide + "/text"));
		// The flag is not set while the slide is shown. It appears only after close and the server
		// round trip, which is why the test waits on RunUntil.
		Assert.False(user.tutorial.ContainsKey((int)Tutorial_Type.SHOP));
		game.Do("tap " + slide + "/closeButton");
		game.RunUntil(() => user.tutorial.ContainsKey((int)Tutorial_Type.SHOP), "the tutorial flag");
		Assert.Null(GameFixture.Find(slide));
	}
}
