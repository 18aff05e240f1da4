using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Home: stage lists, stage start with items, double score, marathon entry, tutorial, speech bubble, transitions.</summary>
public class HomeTests
{
	const string Home = "HomeManager/";
	const string ItemModal = Home + "modalParent/StageItemModal(Clone)";

	/// <summary>A player the server knows (main tutorial done) logs in from the title and waits on home.</summary>
	static User LogInToHome(GameFixture game, Action<User> setup = null)
	{
		// A new Guid per call gives each login its own uuid.
		var user = new User { uuid = Guid.NewGuid().ToString(), user_id = 1, username = "夜警", coin = 1000, battery = 3 };
		// Both flags are true, so LogIn waits for home and the home tutorial's slides stay away.
		// FirstVisitShowsTheHomeTutorialAndClosingMarksItDone turns TutHome off to see them.
		user.tutorial[Server.TutMain] = user.tutorial[Server.TutHome] = true;
		// Setup runs before LogIn, so the server already holds the changed values at login.
		setup?.Invoke(user);
		return game.LogIn(user);
	}

	static void WaitForHome(GameFixture game)
	{
		game.WaitForScene(SceneData.Home);
	}

	static void BackToHome(GameFixture game)
	{
		// A transition from home to home reloads the scene, which the facts use to see what shows
		// only on the first load.
		TransitionManager.Instance.SceneTransition(SceneData.Home);
		WaitForHome(game);
	}

	/// <summary>
	/// If the object is missing or inactive, Find returns null and GetComponent throws.
	/// </summary>
	static T Get<T>(string path) => GameFixture.Find(path).GetComponent<T>();

	static void Tap(GameFixture game, string path)
	{
		// The object must be active before the tap, and the command's answer must start with
		// "tapped".
		game.RunUntil(() => GameFixture.Find(path) != null, path);
		Assert.StartsWith("tapped", game.Do("tap " + path));
	}

	/// <summary>The item modal's items of one area (ride or search), in order.</summary>
	static List<StageItem> Items(string area) => GameFixture.Find(ItemModal + "/" + area).transform.Cast<Transform>().Select(t => t.GetComponent<StageItem>()).ToList();

	/// <summary>
	/// A lock object that is found means the stage is locked. Locked(4, 4) looks for
	/// HomeManager/stageList4/stage4/stageLock.
	/// </summary>
	static bool Locked(int difficulty, int stage) => GameFixture.Find(Home + "stageList" + difficulty + "/stage" + stage + "/stageLock") != null;

	[Fact]
	public void HomeShowsOpenStagesRanksAndTheLoginBonusOnce()
	{
		using var game = new GameFixture();
		LogInToHome(game, user =>
		{
			user.open_stage = 2;
			user.stage_rank[(1, 1)] = 0;
			user.stage_rank[(2, 3)] = 3;
		});

		Assert.Equal(6, NetManager.Instance.userItem.userItemList.Count);
		// With open_stage 2, stage 3 of difficulty 1 is already unlocked.
		Assert.False(Locked(1, 3));
		Assert.True(Locked(4, 4));
		Assert.Equal("rank0", Get<Image>(Home + "stageList1/stage1/clearRankImage").sprite.name);
		// The key (2, 3) shows up on stageList3/stage2, so the list number is the pair's second
		// value; a stage with no rank has a null sprite.
		Assert.Equal("rank3", Get<Image>(Home + "stageList3/stage2/clearRankImage").sprite.name);
		Assert.Null(Get<Image>(Home + "stageList1/stage2/clearRankImage").sprite);
		Assert.NotNull(GameFixture.Find(Home + "modalParent/LoginItemModal(Clone)"));

		BackToHome(game);
		// The login bonus modal shows after login but not after home is loaded again.
		Assert.Null(GameFixture.Find(Home + "modalParent/LoginItemModal(Clone)"));
	}

	[Fact]
	public void ClearingTheOpenStageRunsTheUnlockAndShowsTheOpenedItem()
	{
		using var game = new GameFixture();
		var user = LogInToHome(game);
		Assert.True(Locked(1, 2));
		game.Do("call HomeManager OpenStageItemModal 1");
		Tap(game, ItemModal + "/startButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Main, "the game scene");
		// The game scene's result: the stage is cleared on the server.
		Api.GameEnd(1, 1, 3, 120, new List<int>(), null);
		game.RunUntil(() => DataInfoManager.Instance.OpenItem == 1, "the opened item");

		BackToHome(game);
		// Stage 2 stays locked on return until its key animation's EndAction runs.
		Assert.True(Locked(1, 2));
		// The end of stage 2's key animation.
		Assert.StartsWith("called", game.Do("call " + Home + "stageList1/stage2 EndAction"));
		Assert.False(Locked(1, 2));
		Assert.False(Locked(4, 2));
		// The unlock opens stage 2 on difficulty 4 too, while stage 3 stays locked.
		Assert.True(Locked(1, 3));
		Assert.Equal(1, DataInfoManager.Instance.OpenStageOld);
		game.RunUntil(() => Get<Image>(Home + "modalParent/OpenItemModal(Clone)/itemImage").enabled, "the item image");
		Assert.Equal(1, user.open_stage);
	}

	[Fact]
	public void StartingAStageBuysTheChosenItemsAndLoadsTheGame()
	{
		using var game = new GameFixture();
		var user = LogInToHome(game, u =>
		{
			u.open_stage = 3;
			u.coin = 400;
			u.items[1] = 1;
		});
		// Stage 5 is past the open stages, so a confirmation with the unlock condition appears
		// instead of the item modal.
		game.Do("call HomeManager OpenStageItemModal 5");
		game.RunUntil(() => GameFixture.Find(Home + "uiParent/ConfirmationModal(Clone)") != null, "the unlock condition");
		Assert.Contains("第4ステージ", GameFixture.Text(Home + "uiParent/ConfirmationModal(Clone)/confirmationText"));

		game.Do("call HomeManager SetDifficultyId 2");
		game.Do("call HomeManager OpenStageItemModal 2");
		game.RunUntil(() => GameFixture.Find(ItemModal) != null, "the item modal");
		var ride = Items("rideItamAreaTrans");
		var search = Items("searchItemAreaTrans");
		// Skates (owned), transporter (500 G, more than the coins), bear (stage 5); monocle (300 G), compass (stage 4).
		Assert.Equal(new[] { LabelType.Have, LabelType.Buy, LabelType.Lock }, ride.Select(i => i.GetLabelType));
		Assert.Equal(new[] { LabelType.Buy, LabelType.Lock }, search.Select(i => i.GetLabelType));
		Assert.False(ride[1].useToggle.interactable);
		Assert.True(search[0].useToggle.interactable);

		ride[0].OnPush();
		search[0].OnPush();
		game.Run(0.5f);
		// The skates are owned and cost nothing, and the monocle costs 300, so 400 − 300 leaves
		// 100 G.
		Assert.Equal("100 G", GameFixture.Text(ItemModal + "/userCoinText"));
		Assert.Equal("モノクル", GameFixture.Text(ItemModal + "/searchItemName"));
		Tap(game, ItemModal + "/startButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Main, "the game scene");

		// The server takes the 300 G, uses up the owned skates (1 → 0) and leaves no monocle,
		// since the bought one is used.
		Assert.Equal(100, user.coin);
		Assert.Equal(0, user.items[1]);
		Assert.Equal(0, user.items[(int)ItemId.Monocle]);
		Assert.NotNull(user.game_token);
		var data = DataInfoManager.Instance;
		// The tuple compares stage 2, difficulty 2, ride item 1 and the monocle together.
		Assert.Equal((2, 2, 1, (int)ItemId.Monocle), (data.StageId, data.DifficultyId, data.RideItemId, data.SearchItemId));
		Assert.True(data.UserLightValue.light_range > 0);
	}

	/// <summary>
	/// Run once without and once with buying the monocle.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void StartRefusedByTheServerShowsAnErrorAndFreesTheScreen(bool buy)
	{
		using var game = new GameFixture();
		var user = LogInToHome(game, u =>
		{
			u.open_stage = 3;
			u.coin = 400;
			u.items[1] = 1;
		});
		game.Do("call HomeManager OpenStageItemModal 2");
		game.RunUntil(() => GameFixture.Find(ItemModal) != null, "the item modal");
		Items("rideItamAreaTrans")[0].OnPush();
		if (buy) { Items("searchItemAreaTrans")[0].OnPush(); }
		game.Run(0.5f);
		// The skates shown as owned were used up on another device: game/start refuses.
		lock (game.Server.Users) { user.items[1] = 0; }
		Tap(game, ItemModal + "/startButton");
		game.RunUntil(() => GameFixture.Find("TransitionManager/connectBg") == null, "the connecting screen to go");

		Assert.NotNull(GameFixture.Find("NetManager/uiParent/ConfirmationModal(Clone)"));
		Assert.Equal(SceneData.Home, Engine.ActiveSceneIndex);
		// The expected coins are 100 after buying the monocle (400 − 300) and 400 without it. No
		// game token is issued.
		Assert.Equal(buy ? 100 : 400, user.coin);
		Assert.Null(user.game_token);
	}

	[Fact]
	public void ATransitionWithRequestsStillQueuedCallsItsStayCallbackOnceAndLoadsOnce()
	{
		using var game = new GameFixture();
		LogInToHome(game);
		// Thirty queued item-list requests keep the transition waiting.
		for (int i = 0; i < 30; i++) { Api.GetUserItemList(null, false); }
		int stays = 0, loads = 0;
		// SceneLoaded counts actual loads, separately from the stay callback.
		Action<int> loaded = index => loads++;
		Engine.SceneLoaded += loaded;
		TransitionManager.Instance.SceneTransition(SceneData.Shop, false, () => stays++);
		game.WaitForScene(SceneData.Shop);
		// An extra second of frames lets any late duplicate load or callback show up.
		game.Run(1f);
		Engine.SceneLoaded -= loaded;

		Assert.Equal(1, stays);
		Assert.Equal(1, loads);
	}

	[Fact]
	public void AnOwnedItemReplacingABoughtOneUngreysTheOtherTypesItems()
	{
		using var game = new GameFixture();
		LogInToHome(game, u =>
		{
			u.open_stage = 3;
			// 500 coins is exactly the transporter's price, so buying it leaves nothing for the
			// monocle.
			u.coin = 500;
			u.items[1] = 1;
		});
		game.Do("call HomeManager OpenStageItemModal 1");
		game.RunUntil(() => GameFixture.Find(ItemModal) != null, "the item modal");
		var ride = Items("rideItamAreaTrans");
		var search = Items("searchItemAreaTrans");
		// Skates (owned), transporter (500 G); monocle (300 G).
		Assert.Equal(new[] { LabelType.Have, LabelType.Buy }, ride.Take(2).Select(i => i.GetLabelType));
		Assert.Equal(LabelType.Buy, search[0].GetLabelType);

		ride[1].OnPush();
		// Choosing the transporter greys the monocle (notHave is shown).
		Assert.True(search[0].notHave.gameObject.activeSelf);
		// The owned skates replace the transporter, so the monocle is affordable again.
		ride[0].OnPush();
		// The skates replace the transporter, so the transporter's toggle goes off and all 500 G
		// are shown again.
		Assert.False(ride[1].useToggle.isOn);
		Assert.False(search[0].notHave.gameObject.activeSelf);
		game.Run(0.5f);
		Assert.Equal("500 G", GameFixture.Text(ItemModal + "/userCoinText"));
	}

	[Fact]
	public void WatchingTheAdDoublesTheScoreAndCancelDoesNothing()
	{
		using var game = new GameFixture();
		LogInToHome(game);
		Tap(game, Home + "doubleScoreButton");
		Tap(game, Home + "uiParent/ConfirmationModal(Clone)/cancelButton");
		game.Run(0.5f);
		Assert.Null(GameFixture.Find(Home + "uiParent/ConfirmationModal(Clone)"));
		// Cancelling leaves the score normal and the normal character in place.
		Assert.False(DataInfoManager.Instance.IsDoubleScore);
		Assert.NotNull(GameFixture.Find(Home + "normalCharacter"));

		Tap(game, Home + "doubleScoreButton");
		Tap(game, Home + "uiParent/ConfirmationModal(Clone)/yesButton");
		Assert.True(DataInfoManager.Instance.IsDoubleScore);
		// Accepting swaps in the fire character, hides the speech bubble and disables the button.
		Assert.NotNull(GameFixture.Find(Home + "fireCharacter"));
		Assert.Null(GameFixture.Find(Home + "normalCharacter"));
		Assert.Null(GameFixture.Find(Home + "tweetWindow"));
		Assert.False(Get<Button>(Home + "doubleScoreButton").enabled);
	}

	[Fact]
	public void LockedMarathonShowsItsCondition()
	{
		using var game = new GameFixture();
		LogInToHome(game);
		Tap(game, Home + "marathonButton");
		// The locked marathon only shows its condition text and stays on home.
		Assert.Contains("第5ステージのEXPART", GameFixture.Text(Home + "uiParent/ConfirmationModal(Clone)/confirmationText"));
		Assert.Equal(SceneData.Home, Engine.ActiveSceneIndex);
	}

	[Fact]
	public void MarathonWithASaveContinuesFromItsScoreAndFloor()
	{
		using var game = new GameFixture();
		var user = LogInToHome(game, u =>
		{
			u.open_stage = Server.StageMax;
			u.open_marathon = true;
			// A save at floor 3 with score 1200 is on the server before login.
			u.marathon_save = new MarathonSave { reach_floor = 3, coin = 50, score = 1200 };
		});
		Tap(game, Home + "marathonButton");
		const string modal = Home + "uiParent/MarathonSaveCheckModal(Clone)";
		game.RunUntil(() => GameFixture.Find(modal) != null, "the save check");
		// The score is shown with a thousands separator.
		Assert.Equal("スコア：1,200", GameFixture.Text(modal + "/scoreText"));
		Tap(game, modal + "/countinueButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Marathon, "the marathon scene");

		// Continuing clears the save on the server and carries floor 3 and score 1200 into
		// ClearCount and ScoreList.
		Assert.Null(user.marathon_save);
		Assert.Equal(TransitionManager.Mode.Marathon, TransitionManager.Instance.mode);
		Assert.Equal(3, DataInfoManager.Instance.ClearCount);
		Assert.Equal(new[] { 1200 }, DataInfoManager.Instance.ScoreList);
	}

	[Fact]
	public void MarathonWithoutASaveStartsAtOnce()
	{
		using var game = new GameFixture();
		LogInToHome(game, u => u.open_marathon = true);
		Tap(game, Home + "marathonButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Marathon, "the marathon scene");
		Assert.Equal(TransitionManager.Mode.Marathon, TransitionManager.Instance.mode);
		// With no save, the marathon starts without UseSaveData.
		Assert.False(DataInfoManager.Instance.UseSaveData);
	}

	[Fact]
	public void FirstVisitShowsTheHomeTutorialAndClosingMarksItDone()
	{
		using var game = new GameFixture();
		var user = LogInToHome(game, u => u.tutorial[Server.TutHome] = false);
		const string slides = "TutorialManager/parent/SlideModal(Clone)";
		// The slides are checked as soon as LogIn returns, without waiting.
		Assert.Equal("ホームではステージを選んで遊べます。", GameFixture.Text(slides + "/text"));
		Tap(game, slides + "/closeButton");
		// Wait for the server's flag first, then one frame for the slides to go.
		game.RunUntil(() => user.tutorial[Server.TutHome], "the tutorial flag");
		game.Frames(1);
		Assert.Null(GameFixture.Find(slides));
	}

	[Fact]
	public void TheGuardSaysOneLineAfterAnother()
	{
		using var game = new GameFixture();
		LogInToHome(game);
		const string bubble = Home + "tweetWindow";
		// A line counts as shown when the click indicator is active and the text is not empty.
		Func<bool> lineShown = () => GameFixture.Find(bubble + "/clickWaitingIndicator") != null && GameFixture.Text(bubble + "/tweetText") != "";
		game.RunUntil(lineShown, "the first line");
		var first = GameFixture.Text(bubble + "/tweetText");

		game.Frames(1);
		// A frame runs on each side of the click, so the bubble can take the click and start its
		// next line.
		game.Do("call " + bubble + " OnClick");
		game.Frames(1);
		game.RunUntil(lineShown, "the next line");
		Assert.NotEqual(first, GameFixture.Text(bubble + "/tweetText"));
	}

	[Theory]
	[InlineData("shopButton", SceneData.Shop)]
	[InlineData("albumButton", SceneData.Album)]
	[InlineData("otherButton", SceneData.Other)]
	public void TransitionButtonsLoadTheirScenes(string button, int scene)
	{
		using var game = new GameFixture();
		LogInToHome(game);
		Tap(game, Home + button);
		// Only the scene index is checked, not the end of the fade.
		game.RunUntil(() => Engine.ActiveSceneIndex == scene, "scene " + scene);
	}
}
