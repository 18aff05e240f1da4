using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game scene: stage setup, start, pause, clear and fail, and the tutorial stage.</summary>
public class GameTests
{
	const string Uuid = "night-guard";

	/// <summary>A returning player taps start on the title and lands on home, or on the tutorial stage.</summary>
	internal static GameServer.User Login(GameFixture game, bool tutorialDone, int battery = 3)
	{
		// These values are what later checks compare against: battery 3 is expected again after a
		// clear or a game over, and coin 1000 is expected untouched after the tutorial clear.
		var user = new GameServer.User { uuid = Uuid, username = "警備員", coin = 1000, battery = battery, album_ticket = 3, open_stage = 0 };
		// The loop starts at column 1, so column 0 is never set. LogIn reads the MAIN column to
		// choose between waiting for home and waiting for the tutorial stage.
		for (int column = 1; column < (int)Tutorial_Type.Num; column++) { user.tutorial[column] = tutorialDone; }
		return game.LogIn(user);
	}

	/// <summary>Starts stage 1 as home's stage start does, and plays until the start animation ends.</summary>
	internal static GameServer.User PlayStage(GameFixture game, int difficulty)
	{
		var user = Login(game, true);
		// Always stage 1, reached from a login with every tutorial done.
		StartStage(game, difficulty, 1);
		return user;
	}

	/// <summary>Starts a stage with the chosen items (item type -> item id) as home's stage start does, and plays until the start animation ends.</summary>
	internal static void StartStage(GameFixture game, int difficulty, int stage, Dictionary<int, int> items = null)
	{
		// A null map becomes an empty one, so GameStart and SetStageItemId always get a
		// dictionary.
		items ??= new Dictionary<int, int>();
		// The stage and item ids are stored before SceneTransition starts, so they are set when
		// the game scene loads. The failure callback does nothing, so a refused start only shows
		// up as the 60 s timeout in RunUntil.
		Api.GameStart(items, () =>
		{
			DataInfoManager.Instance.SetStageId(difficulty, stage);
			DataInfoManager.Instance.SetStageItemId(items);
			TransitionManager.Instance.SceneTransition(SceneData.Main);
		}, () => { });
		// Only the scene index is checked here, not the end of the fade that WaitForScene also
		// waits for.
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Main, "the game scene");
		EndStartAnimation(game);
	}

	/// <summary>The start animation's clip ends: its event calls the game's handler.</summary>
	internal static void EndStartAnimation(GameFixture game)
	{
		// The null-conditional chain gives null while startAnim is missing or inactive, and
		// comparing it with true turns that into false, so the wait goes on.
		game.RunUntil(() => GameFixture.Find("GameManager/startAnim")?.GetComponent<AnimationEvent>().EventAnimation.enabled == true, "the start animation");
		Assert.False(GameManager.Instance.IsStart);
		// Calling EndAction by hand stands in for the clip's event. The asserts on each side show
		// that IsStart turns true only through this call.
		Assert.StartsWith("called", game.Do("call GameManager/startAnim EndAction"));
		Assert.True(GameManager.Instance.IsStart);
	}

	/// <summary>Exhibits are put back in their boxes, as placing a carried one does.</summary>
	static void Capture(int count = int.MaxValue)
	{
		// Take(int.MaxValue) takes every exhibit, and Capture(1) takes only the first. The loop
		// runs over a copy made by ToList.
		foreach (var enemy in EnemyManager.Instance.becamedEnemies.Take(count).ToList())
		{
			enemy.SetEnemyActive(false);
			// The count is recounted after each exhibit, so two captures take the label from 残り2体
			// to 残り0体.
			GameManager.Instance.SetEnemyCount();
		}
	}

	/// <summary>
	/// Find returns null for an inactive object, so this throws if the timer is hidden.
	/// </summary>
	static Timer Timer() => GameFixture.Find("GameManager/timer").GetComponent<Timer>();

	static string EnemyCount() => GameFixture.Find("GameManager/enemyCount").GetComponent<Text>().text;

	[Fact]
	public void StageIsBuiltFromTheMasterMapAndPlays()
	{
		using var game = new GameFixture();
		PlayStage(game, 1);

		// Master data for difficulty 1, stage 1. Dimension 0 of the chip array is the map height
		// and dimension 1 is the width.
		var stage = Master.StagesData.Instance.GetStageData(1, 1);
		var chips = GameManager.Instance.Map.ChipList;
		Assert.Equal(stage.map_height, chips.GetLength(0));
		Assert.Equal(stage.map_width, chips.GetLength(1));
		Assert.Equal(stage.map[2, 5], chips[2, 5].chipId);
		// The player starts on the lobby's 1040 chip, which is the lobby's first route corner.
		var start = chips[1, 1].transform.position;
		Assert.Equal(start, PlayerManager.Instance.GetPlayer().transform.position);
		var map = MapManager.Instance;
		Assert.Equal(start, map.GetAreaDataWithAreaName(AreaName.Lobby).Point(0));
		Assert.Equal(new[] { AreaName.Lobby, AreaName.Egypt }, map.areas.Where(a => a.enabled).Select(a => a.areaName).OrderBy(a => a));
		Assert.Equal(AreaName.Egypt, map.GetCurrentAreaName(chips[3, 9].transform.position));
		Assert.Equal(24, map.wanderingRoutePoints.Count);

		var enemies = EnemyManager.Instance;
		Assert.Equal(new[] { 2101, 2103 }, enemies.candidateEnemyPairs.Select(p => p.Enemy.Data.enemy_id).OrderBy(id => id));
		Assert.Equal(stage.enemy_count, enemies.becamedEnemies.Count(e => e.IsActive));
		// Cast flattens the 2D chip array so every chip with a battery is counted.
		Assert.Equal(stage.battery_count, chips.Cast<MapChip>().Count(c => c.battarySet));
		Assert.Equal("残り2体", EnemyCount());
		// Deck 1 draws only sunshine, which puts the weather controller away.
		Assert.Null(GameFixture.Find("GameManager/weatherController"));

		var timer = Timer();
		Assert.True(timer.enabled);
		// The timer starts at the stage's full time and goes down after 3 s of frames.
		Assert.Equal(stage.time, timer.GetRemainingTime());
		game.Run(3);
		Assert.True(timer.GetRemainingTime() < stage.time);
	}

	[Fact]
	public void PauseStopsTimeResumeGoesOnAndRetireGoesHome()
	{
		using var game = new GameFixture();
		PlayStage(game, 1);
		const string modal = "PauseManager/transParent/ModalController(Clone)";

		game.Do("call PauseManager Pause");
		// Half a second of frames runs before timeScale is checked.
		game.Run(0.5f);
		Assert.Equal(0f, Time.timeScale);
		var timer = Timer();
		int left = timer.GetRemainingTime();
		// With timeScale at 0, two seconds of steps leave the remaining time unchanged.
		game.Run(2);
		Assert.Equal(left, timer.GetRemainingTime());

		Assert.StartsWith("called", game.Do("call " + modal + "/content/PauseModal(Clone) CountinueButton"));
		Assert.Equal(1f, Time.timeScale);
		game.Run(2);
		Assert.True(timer.GetRemainingTime() < left);

		game.Do("call PauseManager Pause");
		game.Run(0.5f);
		// Going home needs the confirmation's yes button; the home scene then runs at timeScale 1
		// again.
		game.Do("call " + modal + "/content/PauseModal(Clone) BackHomeButton");
		game.Run(0.5f);
		Assert.StartsWith("tapped", game.Do("tap PauseManager/transParent/ConfirmationModal(Clone)/yesButton"));
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Home, "the home scene");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void CapturingEveryExhibitSendsTheResultAndLoadsTheResultScene()
	{
		using var game = new GameFixture();
		var user = PlayStage(game, 1);
		game.Run(2);
		// The server's coin count before the result, so the score's payout can be checked.
		int coins = user.coin;

		Capture();
		Assert.Equal("残り0体", EnemyCount());
		// IsClear comes first. EnemyList stays null until the game end answer arrives.
		game.RunUntil(() => GameManager.Instance.IsClear, "the clear");
		Assert.NotNull(GameFixture.Find("GameManager/clear"));
		game.RunUntil(() => DataInfoManager.Instance.EnemyList != null, "the game end answer");

		// Two found exhibits and about 178 of 180 s left: the best rank.
		Assert.Equal(0, DataInfoManager.Instance.Rank);
		Assert.Equal(new[] { "2101", "2103" }, DataInfoManager.Instance.EnemyList.Keys.OrderBy(k => k));
		Assert.True((bool)DataInfoManager.Instance.EnemyList["2101"]);
		// The score is paid out as coins, the battery stays at 3, and open_stage goes from 0 to 1.
		Assert.Equal(coins + DataInfoManager.Instance.Score, user.coin);
		Assert.Equal(3, user.battery);
		Assert.Equal(1, user.open_stage);
		Assert.True(user.album[2103].is_open);
		// stage_rank is keyed by a pair; here that is difficulty 1, stage 1.
		Assert.Equal(0, user.stage_rank[(1, 1)]);

		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Result, "the result scene");
	}

	[Fact]
	public void ClearingTheLastStageOpensTheMarathonOnlyAtExpert()
	{
		using var game = new GameFixture();
		var user = Login(game, true);
		// With one stage short of the last open, clearing the last stage moves open_stage up to
		// StageMax.
		user.open_stage = GameServer.Server.StageMax - 1;
		// Both runs use the same user and start the next stage straight from the result scene.
		// After Hard, open_stage is StageMax but open_marathon stays false; Expert then sets it.
		foreach (var (difficulty, open) in new[] { (Difficulty.Hard, false), (Difficulty.Expert, true) })
		{
			StartStage(game, (int)difficulty, GameServer.Server.StageMax);
			Capture();
			game.WaitForScene(SceneData.Result);
			Assert.Equal(GameServer.Server.StageMax, user.open_stage);
			Assert.Equal(open, user.open_marathon);
		}
	}

	[Fact]
	public void TimeRunningOutFailsAndHomeSendsGameOver()
	{
		using var game = new GameFixture();
		var user = PlayStage(game, 1);
		// With one exhibit back in its box, no union cut-in stops the time.
		Capture(1);
		game.RunUntil(() => GameManager.Instance.IsFaild, "the time to run out");
		// When time runs out, the timer reads 0 and timeScale drops to 0.
		Assert.Equal(0, Timer().GetRemainingTime());
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(GameFixture.Find("GameManager/faild"));
		// The fail animation ends with the retry and home buttons.
		var modalBg = GameFixture.Find("GameManager/faild/modalBg").transform;
		// A tolerance is used because the scale grows over frames as a float.
		game.RunUntil(() => modalBg.localScale.y >= 0.999f, "the retry modal");
		Assert.Null(GameFixture.Find("Joystick"));
		Assert.Equal(SceneData.Main, Engine.ActiveSceneIndex);

		// Zeroing the battery means the later check of 3 can only pass if the server resets it on
		// going home.
		user.battery = 0;
		Assert.StartsWith("tapped", game.Do("tap GameManager/faild/backHomeButton"));
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Home, "the home scene");
		Assert.Equal(3, user.battery);
		Assert.Null(user.game_token);
	}

	[Fact]
	public void RetryAfterFailingWatchesTheAdAndLoadsTheStageAgain()
	{
		using var game = new GameFixture();
		PlayStage(game, 1);
		// The first GameManager is kept, so the reload can be seen as a different instance.
		var first = GameManager.Instance;
		Capture(1);
		game.RunUntil(() => GameManager.Instance.IsFaild, "the time to run out");
		game.Run(0.5f);

		Assert.StartsWith("tapped", game.Do("tap GameManager/faild/retryButton"));
		game.Run(0.5f);
		Assert.StartsWith("tapped", game.Do("tap GameManager/faild/parent/ConfirmationModal(Clone)/yesButton"));
		game.RunUntil(() => GameManager.Instance != null && GameManager.Instance != first, "the stage again");
		EndStartAnimation(game);
		// After the retry the clock runs again and both exhibits are back.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("残り2体", EnemyCount());
	}

	[Fact]
	public void TutorialStageHidesTheExhibitsUntilItsSlidesCloseAndItsClearGoesHome()
	{
		using var game = new GameFixture();
		var user = Login(game, false);
		Assert.Equal(TransitionManager.Mode.Tutorial, TransitionManager.Instance.mode);
		const string slides = "TutorialManager/parent/SlideModal(Clone)";
		game.RunUntil(() => GameFixture.Find(slides) != null, "the tutorial slides");
		// Single also asserts that the tutorial stage has exactly one exhibit.
		var exhibit = EnemyManager.Instance.becamedEnemies.Single();
		Assert.Equal(2101, exhibit.Data.enemy_id);
		// The exhibit stays inactive and play has not started while the slides are open.
		Assert.False(exhibit.gameObject.activeSelf);
		Assert.False(GameManager.Instance.IsStart);

		Assert.StartsWith("tapped", game.Do("tap " + slides + "/closeButton"));
		game.RunUntil(() => GameFixture.Find(slides) == null, "the slides to close");
		EndStartAnimation(game);
		// The tutorial stage has no running timer.
		Assert.False(Timer().enabled);

		// The box step's slides show the exhibits; then it is captured.
		exhibit.gameObject.SetActive(true);
		Capture();
		game.RunUntil(() => GameFixture.Find(slides) != null, "the clear slides");
		// The clear slides freeze the game with timeScale 0.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("クリアおめでとう。ホームからステージを選べます。", GameFixture.Find(slides + "/text").GetComponent<Text>().text);

		game.Do("tap " + slides + "/closeButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Home, "the home scene");
		// Only the MAIN tutorial flag is set. The mode returns to Stage, no coins are paid, and no
		// game end answer is stored.
		Assert.True(user.tutorial[(int)Tutorial_Type.MAIN]);
		Assert.Equal(TransitionManager.Mode.Stage, TransitionManager.Instance.mode);
		Assert.Equal(1000, user.coin);
		Assert.Null(DataInfoManager.Instance.EnemyList);
	}
}
