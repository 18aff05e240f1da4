/*
 * Tests of the stage result screen, the marathon lobby and the marathon result. LogIn creates the
 * player through the client Api, and PlayGame calls game/start and game/end on the fixture's
 * server. PlayGame stores the result in DataInfoManager the way the game does. Open then moves to
 * a scene through TransitionManager. The order matters: LogIn comes before PlayGame, and PlayGame
 * before Open(Result), because the result screens read DataInfoManager, so a test that skips
 * PlayGame shows no result. The marathon tests also set TransitionManager's mode and the server
 * user's marathon tutorial flag before opening the lobby.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The result screen, the marathon lobby and the marathon result.</summary>
public class ResultTests
{

	/// <summary>At the title, a new player logged in and the master data loaded.</summary>
	static GameServer.User LogIn(GameFixture game)
	{
		// Boots from the splash screen and waits for the title, so the managers exist before any
		// Api call.
		Engine.LoadScene(SceneData.Splash);
		game.WaitForScene(SceneData.Title);
		Api.CreateUserData("夜警");
		bool ready = false;
		// Master data is requested inside the login callback, so ready turns true only after both
		// calls have finished.
		Api.Login(tutorial => Api.GetMaster(() => ready = true, true));
		game.RunUntil(() => ready, "login and master data");
		// Single throws unless the server holds exactly one user, so any other user has to be
		// added after this call.
		return game.Server.Users.Values.Single();
	}

	/// <summary>A game played to its end on the server, and its result kept as GameManager.EndAction keeps it.</summary>
	static void PlayGame(GameFixture game, int stage, int difficulty, params int[] found)
	{
		bool ended = false;
		// Starts with no items, then ends the game with the given stage, difficulty and found
		// exhibit ids. A refused start fails the test.
		Api.GameStart(new Dictionary<int, int>(), () =>
			Api.GameEnd(stage, difficulty, 2, 120, found.ToList(), (albumList, score, rank) =>
			{
				DataInfoManager.Instance.SetResutData(albumList, score, rank);
				// Only in marathon mode does the floor also feed the marathon result data;
				// StartFloor puts the tests in that mode.
				if (TransitionManager.Instance.mode == TransitionManager.Mode.Marathon) { DataInfoManager.Instance.SetMarathonResultData(); }
				ended = true;
			}), () => Assert.Fail("game/start refused"));
		game.RunUntil(() => ended, "game/end");
	}

	/// <summary>Loads a scene as the game does, and waits until its fade is over.</summary>
	static void Open(GameFixture game, int scene)
	{
		// TransitionManager loads the scene, and the fixture waits for both the load and its fade.
		TransitionManager.Instance.SceneTransition(scene);
		game.WaitForScene(scene);
	}

	/// <summary>A result screen's tap to leave is on once its counting is over.</summary>
	static void WaitForTap(GameFixture game, string path)
	{
		// The tap button turns interactable only after the screen has finished counting, so
		// asserting earlier would catch half-drawn numbers.
		game.RunUntil(() => GameFixture.Find(path).GetComponent<Button>().interactable, path);
	}

	static void WaitForScene(GameFixture game, int scene)
	{
		// Unlike game.WaitForScene, this checks only the active scene index and does not wait for
		// the fade.
		game.RunUntil(() => Engine.ActiveSceneIndex == scene, "scene " + scene);
	}

	[Fact]
	public void ResultShowsScoreRankAndFoundExhibitsThenGoesHome()
	{
		using var game = new GameFixture();
		LogIn(game);
		PlayGame(game, 1, 1, 2101, 2103);
		// Read before the scene opens, since the screen is expected to show exactly these stored
		// values.
		int score = DataInfoManager.Instance.Score, rank = DataInfoManager.Instance.Rank;
		Open(game, SceneData.Result);
		WaitForTap(game, "ResultManager/tapButton");

		// Under a culture that uses comma grouping, a score of 12345 appears as "12,345 G".
		Assert.Equal(string.Format("{0:#,0} G", score), GameFixture.Text("ResultManager/salary"));
		Assert.Equal("rank" + rank, GameFixture.Find("ResultManager/rank").GetComponent<Image>().sprite.name);
		var elements = GameFixture.Find("ResultManager/albumItemParent").transform;
		// Two found ids (2101 and 2103) give two album elements.
		Assert.Equal(2, elements.childCount);
		// Opens the detail of the first element matched by that path.
		Assert.StartsWith("called", game.Do("call ResultManager/albumItemParent/ResultAlbumElement(Clone) SetDetailModal"));
		game.Run(0.5f);
		Assert.NotNull(GameFixture.Find("ResultDetailModal/parent"));
		Assert.Equal("ねむりのマミー", GameFixture.Text("ResultDetailModal/name"));

		Assert.StartsWith("tapped", game.Do("tap ResultManager/tapButton"));
		WaitForScene(game, SceneData.Home);
	}

	[Fact]
	public void DoubleScoreDoublesTheShownSalaryOnce()
	{
		using var game = new GameFixture();
		LogIn(game);
		// Set before the game. The screen shows Score × 2 and then clears the flag, so the bonus
		// counts only once.
		DataInfoManager.Instance.IsDoubleScore = true;
		PlayGame(game, 1, 1);
		Open(game, SceneData.Result);
		WaitForTap(game, "ResultManager/tapButton");

		Assert.Equal(string.Format("{0:#,0} G", DataInfoManager.Instance.Score * 2), GameFixture.Text("ResultManager/salary"));
		Assert.False(DataInfoManager.Instance.IsDoubleScore);
	}

	const string Lobby = "MarathonManager/";

	/// <summary>A player who has seen the marathon tutorial, in the lobby as the home screen's marathon button leaves it.</summary>
	static GameServer.User OpenLobby(GameFixture game, bool tutorialDone = true)
	{
		var user = LogIn(game);
		// Written on the server's user after login. When it is false, the lobby opens its tutorial
		// slides (see the last test).
		user.tutorial[GameServer.Server.TutMarathon] = tutorialDone;
		TransitionManager.Instance.mode = TransitionManager.Mode.Marathon;
		Open(game, SceneData.Marathon);
		return user;
	}

	/// <summary>The lobby's start (the item modal before play), with no item chosen.</summary>
	static void StartFloor(GameFixture game)
	{
		Assert.StartsWith("called", game.Do("call MarathonManager OpenStageItemModal"));
		game.Run(0.5f);
		Assert.StartsWith("tapped", game.Do("tap " + Lobby + "modalParent/StageItemModal(Clone)/startButton"));
		// Passing the item modal with nothing selected leads into the Main scene.
		WaitForScene(game, SceneData.Main);
	}

	[Fact]
	public void LobbyShowsTheRankingOfBestScores()
	{
		using var game = new GameFixture();
		var user = LogIn(game);
		user.marathon_score = 500;
		// A second server user with a higher marathon score. Ordered 900 then 500, the player
		// ranks 2 with 500.
		game.Server.Users["other"] = new GameServer.User { uuid = "other", user_id = 2, username = "先輩", marathon_score = 900 };
		user.tutorial[GameServer.Server.TutMarathon] = true;
		Open(game, SceneData.Marathon);

		Assert.Equal(new[] { "先輩", "夜警" }, GameFixture.Find(Lobby + "ranking/rankingListParent").transform.Cast<Transform>().Select(e => e.Cast<Transform>().First(c => c.name == "name").GetComponent<Text>().text));
		Assert.Equal("2", GameFixture.Text(Lobby + "ranking/rankText"));
		Assert.Equal("500", GameFixture.Text(Lobby + "ranking/scoreText"));
	}

	[Theory]
	[InlineData("otherButton", SceneData.Other)]
	[InlineData("albumButton", SceneData.Album)]
	[InlineData("shopButton", SceneData.Shop)]
	public void LobbyButtonsLoadTheirScenes(string button, int scene)
	{
		using var game = new GameFixture();
		OpenLobby(game);
		Assert.StartsWith("tapped", game.Do("tap " + Lobby + button));
		WaitForScene(game, scene);
	}

	[Fact]
	public void WatchingTheAdTurnsDoubleScoreOn()
	{
		using var game = new GameFixture();
		OpenLobby(game);
		game.Do("tap " + Lobby + "doubleScoreButton");
		game.Run(0.5f);
		// Confirming the ad turns double score on, shows the character and disables the button so
		// it cannot be used twice.
		Assert.StartsWith("tapped", game.Do("tap " + Lobby + "uiParent/ConfirmationModal(Clone)/yesButton"));

		Assert.True(DataInfoManager.Instance.IsDoubleScore);
		Assert.NotNull(GameFixture.Find(Lobby + "doubleUpCharacter"));
		Assert.False(GameFixture.Find(Lobby + "doubleScoreButton").GetComponent<Button>().enabled);
	}

	[Fact]
	public void StartBeginsAMarathonGameAtStageSix()
	{
		using var game = new GameFixture();
		var user = OpenLobby(game);
		StartFloor(game);

		// Marathon floors always use stage 6. The first floor runs at difficulty 1, and the server
		// marks the game as type 1 and issues a token.
		Assert.Equal(6, DataInfoManager.Instance.StageId);
		Assert.Equal(1, DataInfoManager.Instance.DifficultyId);
		Assert.Equal(1, user.game_type);
		Assert.NotNull(user.game_token);
	}

	[Fact]
	public void StartRefusedByTheServerShowsAnErrorAndFreesTheLobby()
	{
		using var game = new GameFixture();
		var user = LogIn(game);
		user.tutorial[GameServer.Server.TutMarathon] = true;
		user.items[1] = 1;
		TransitionManager.Instance.mode = TransitionManager.Mode.Marathon;
		Open(game, SceneData.Marathon);
		Assert.StartsWith("called", game.Do("call MarathonManager OpenStageItemModal"));
		game.Run(0.5f);
		const string modal = Lobby + "modalParent/StageItemModal(Clone)";
		// Selects the first ride item, which the user owns as item 1.
		GameFixture.Find(modal + "/rideItamAreaTrans").transform.Cast<Transform>().First().GetComponent<StageItem>().OnPush();
		game.Run(0.5f);
		// The skates shown as owned were used up on another device: game/start refuses.
		lock (game.Server.Users) { user.items[1] = 0; }
		Assert.StartsWith("tapped", game.Do("tap " + modal + "/startButton"));
		// Once the connecting overlay is gone, the error modal has appeared, the lobby is still
		// active and no game token exists.
		game.RunUntil(() => GameFixture.Find("TransitionManager/connectBg") == null, "the connecting screen to go");

		Assert.NotNull(GameFixture.Find("NetManager/uiParent/ConfirmationModal(Clone)"));
		Assert.Equal(SceneData.Marathon, Engine.ActiveSceneIndex);
		Assert.Null(user.game_token);
	}

	[Theory]
	[InlineData("countinueButton", true)]
	[InlineData("newGameButton", false)]
	public void LeavingWithAPendingScoreAsksToSaveIt(string choice, bool saved)
	{
		using var game = new GameFixture();
		var user = OpenLobby(game);
		// Sets a pending score of 1200 from floor 3. "Continue" keeps it on the server and "new
		// game" drops it. Both choices lead home with ClearCount 0 and Stage mode.
		DataInfoManager.Instance.SetMarathonSaveData(1200, 3);
		game.Do("tap " + Lobby + "stageButton");
		game.Run(0.5f);
		var modal = Lobby + "uiParent/MarathonSaveCheckModal(Clone)/";
		Assert.Equal("前回のステージ：3", GameFixture.Text(modal + "stageText"));
		Assert.StartsWith("tapped", game.Do("tap " + modal + choice));
		WaitForScene(game, SceneData.Home);

		Assert.Equal(saved, user.marathon_save != null);
		Assert.Equal(saved ? 1200 : 0, user.marathon_save?.score ?? 0);
		Assert.Equal(0, DataInfoManager.Instance.ClearCount);
		Assert.Equal(TransitionManager.Mode.Stage, TransitionManager.Instance.mode);
	}

	[Fact]
	public void MarathonRunAddsEachFloorAndEndsWithTheServersTotal()
	{
		using var game = new GameFixture();
		var user = OpenLobby(game);
		StartFloor(game);
		// First floor with one exhibit found. Back in the lobby, its score and a clear count of 1
		// are shown.
		PlayGame(game, 6, 1, 2101);
		int floor = DataInfoManager.Instance.Score;
		Open(game, SceneData.Result);
		WaitForTap(game, "ResultManager/tapButton");
		game.Do("tap ResultManager/tapButton");
		game.WaitForScene(SceneData.Marathon);
		Assert.Equal(string.Format("{0:#,0}", floor), GameFixture.Text(Lobby + "ranking/nowScoreText"));
		Assert.Equal("1", GameFixture.Text(Lobby + "ranking/nowClearText"));

		StartFloor(game);
		// The second floor's difficulty goes up to 2.
		Assert.Equal(2, DataInfoManager.Instance.DifficultyId);
		PlayGame(game, 6, 2);
		// The server's total should equal the two floors' scores added together.
		int total = floor + DataInfoManager.Instance.Score;
		// The third floor fails: the run ends on the marathon result.
		Open(game, SceneData.MarathonResult);
		WaitForTap(game, "MarathonResultManager/tapButton");

		// The result shows floor 2 and the total. It also sets high score and rank up, and stores
		// both on the server. Leaving resets ClearCount to 0.
		Assert.Equal("2", GameFixture.Text("MarathonResultManager/floarText"));
		Assert.Equal(string.Format("{0:#,0}", total), GameFixture.Text("MarathonResultManager/scoreText"));
		Assert.True(DataInfoManager.Instance.IsHighScore);
		Assert.Equal(DataInfoManager.RANK_UPDATE.UP, DataInfoManager.Instance.IsRankUpdate);
		Assert.Equal(total, user.marathon_score);
		Assert.Equal(2, user.marathon_floor);
		game.Do("tap MarathonResultManager/tapButton");
		WaitForScene(game, SceneData.Marathon);
		Assert.Equal(0, DataInfoManager.Instance.ClearCount);
	}

	[Fact]
	public void FirstVisitShowsTheMarathonTutorialAndMarksItDone()
	{
		using var game = new GameFixture();
		var user = OpenLobby(game, false);
		Assert.StartsWith("tapped", game.Do("tap TutorialManager/parent/SlideModal(Clone)/closeButton"));
		// Closing the slides sends tutorial/end, and the test waits until the server's flag turns
		// true.
		game.RunUntil(() => user.tutorial.GetValueOrDefault(GameServer.Server.TutMarathon), "tutorial/end");
	}
}
