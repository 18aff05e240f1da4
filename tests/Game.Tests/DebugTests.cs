/*
 * Exercises the in-game debug menu through DebugMenuModal: the log viewer and its stack-trace
 * detail, opening or locking every stage, opening every album entry, and the system panel that
 * changes battery, timer, speed and the field light during a stage. Tests that need a player use
 * LogIn, which hands a returning player with the main tutorial done to the fixture; the log tests
 * run without a server and only add the debug objects. The stage and album actions answer with a
 * confirmation modal whose text Confirmation returns. The stage test checks both the server's user
 * and the client's copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The debug menu: log viewer, stage and album debug, system debug in the game.</summary>
public class DebugTests
{
	/// <summary>A returning player, tutorial done, starts the game and reaches home.</summary>
	static GameServer.User LogIn(GameFixture game)
	{
		// Starting at the server's first open stage lets the stage test see both the full opening
		// and the lock back to this value.
		var user = new GameServer.User { uuid = "debug-device", username = "夜警", open_stage = GameServer.Server.FirstOpenStage };
		user.tutorial[(int)Tutorial_Type.MAIN] = true;
		return game.LogIn(user);
	}

	static Text Confirmation(GameFixture game)
	{
		game.RunUntil(() => GameFixture.Find("DebugMenuModal/parent/ConfirmationModal(Clone)") != null, "the confirmation");
		return GameFixture.Find("DebugMenuModal/parent/ConfirmationModal(Clone)/confirmationText").GetComponent<Text>();
	}

	[Fact]
	public void LogViewerListsEveryLogWithItsTypeAndOpensItsStackTrace()
	{
		using var game = new GameFixture(withServer: false);
		Scenes.AddDebug();
		game.Frames(1);
		// The warning is logged before the viewer opens and the error after, so the list must hold
		// both stored and newly arriving entries.
		Debug.LogWarning("debug warning");
		Assert.StartsWith("called", game.Do("call DebugMenuModal OnPushDebug02"));
		game.Run(0.5f);
		Debug.LogError("debug error");

		var viewer = GameFixture.Find("DebugMenuModal/parent/ModalController(Clone)/content/DebugLogModal(Clone)").transform;
		// Only children carrying a LogText component are rows; the viewer's other children are
		// skipped.
		var rows = viewer.Cast<Transform>().Select(row => row.GetComponent<LogText>()).Where(row => row != null).ToList();
		var warning = rows.First(row => Row(row).text == "debug warning");
		var error = rows.First(row => Row(row).text == "debug error");
		Assert.Equal(LogType.Warning, warning.GetLogType());
		// Warnings are drawn in yellow, RGBA (1, 1, 0, 1).
		Assert.Equal(new Color(1, 1, 0, 1), Row(warning).color);
		Assert.Equal(LogType.Error, error.GetLogType());
		Assert.True(error.gameObject.activeSelf);

		warning.OnClick();
		game.Run(0.5f);
		// The detail opens in a second wrapper beside the viewer's.
		var wrapper = GameFixture.Find("DebugMenuModal/parent").transform.Cast<Transform>().Last();
		var detail = wrapper.GetComponent<ModalController>().Content.Cast<Transform>().Single().GetComponent<DebugLogDetailModal>();
		var text = detail.transform.Cast<Transform>().Single(t => t.name == "text").GetComponent<Text>().text;
		Assert.StartsWith("debug warning", text);
		// The stub's Debug passes Environment.StackTrace, which includes this test method, so
		// finding its name proves the stack trace was shown.
		Assert.Contains(nameof(LogViewerListsEveryLogWithItsTypeAndOpensItsStackTrace), text);
	}

	[Fact]
	public void LogViewerOpensWhenItsRowPrefabIsMissing()
	{
		using var game = new GameFixture(withServer: false);
		Scenes.AddDebug();
		game.Frames(1);
		Debug.LogWarning("debug warning");
		// Entries logged from here on are the ones this test inspects.
		int before = DebugManager.logDataList.Count;
		// Listing the LogText prefab path in Resources.missing makes its load fail.
		Resources.missing.Add("Prefabs/UI/Modal/LogText");
		Assert.StartsWith("called", game.Do("call DebugMenuModal OnPushDebug02"));
		game.Run(0.5f);

		// The failed load is logged while the stored entries are replayed, and the replay goes on.
		var logged = DebugManager.logDataList.Skip(before).Select(log => log.logText).ToList();
		Assert.Contains(logged, text => text.StartsWith("ERROR : Resources.Load"));
		Assert.DoesNotContain(logged, text => text.Contains("InvalidOperationException"));
	}

	static Text Row(LogText row) => row.transform.Cast<Transform>().Single(t => t.name == "log").GetComponent<Text>();

	[Fact]
	public void StageDebugOpensAndLocksEveryStageAndReloadsHome()
	{
		using var game = new GameFixture();
		var user = LogIn(game);
		var menu = GameFixture.Find("DebugMenuModal");
		game.Do("call DebugMenuModal StageOpen");
		Assert.Equal("ステージ全開放", Confirmation(game).text);
		// Both the server's user and the client's userdata hold StageMax as soon as the
		// confirmation shows.
		Assert.Equal(GameServer.Server.StageMax, user.open_stage);
		Assert.Equal(GameServer.Server.StageMax, NetManager.Instance.userdata.open_stage);

		game.Run(0.5f);
		game.Do("call DebugMenuModal/parent/ConfirmationModal(Clone) OnPushOK");
		// The menu captured before the reload compares equal to null once Home reloads and
		// destroys it; a new menu is then awaited.
		game.RunUntil(() => menu == null, "the home scene to reload");
		Assert.Equal(SceneData.Home, Engine.ActiveSceneIndex);
		game.RunUntil(() => GameFixture.Find("DebugMenuModal") != null, "the home scene's debug menu");

		game.Do("call DebugMenuModal StageClose");
		Assert.Equal("ステージロック", Confirmation(game).text);
		// Locking puts the stage back to the first open stage on both sides.
		Assert.Equal(GameServer.Server.FirstOpenStage, user.open_stage);
		Assert.Equal(GameServer.Server.FirstOpenStage, NetManager.Instance.userdata.open_stage);
	}

	[Fact]
	public void AlbumDebugFindsEveryAlbumEntry()
	{
		using var game = new GameFixture();
		LogIn(game);
		game.Do("call DebugMenuModal AlbumAllOpen");
		Assert.Equal("図鑑全開放", Confirmation(game).text);

		List<UserAlbumData> album = null;
		// The callback gives exhibition and union pages; flattening them lists every entry across
		// all pages.
		Api.GetUserAlbum((exhibits, unions, _) => album = exhibits.Values.Concat(unions.Values).SelectMany(page => page).ToList());
		game.RunUntil(() => album != null, "the album");
		// NotEmpty keeps Assert.All from passing on an empty list.
		Assert.NotEmpty(album);
		Assert.All(album, entry => Assert.True(entry.is_open));
	}

	[Fact]
	public void SystemDebugChargesBatteryResetsTimerSetsSpeedAndSwitchesTheLight()
	{
		using var game = new GameFixture();
		GameTests.PlayStage(game, 1);
		var timer = GameFixture.Find("GameManager/timer").GetComponent<Timer>();
		var battery = GameFixture.Find("BatteryGage").GetComponent<Battery>();
		var player = PlayerManager.Instance.GetPlayer();
		var fieldLight = GameFixture.Find("PlayerManager/fieldLight");
		battery.SetPower(100);
		game.Run(3);
		// Three seconds of play bring the timer below its full 180, so the time button's reset can
		// be seen.
		Assert.True(timer.GetRemainingTime() < 180);

		game.Do("call DebugMenuModal OnPushDebug01");
		game.Run(0.5f);
		const string modal = "DebugMenuModal/parent/ModalController(Clone)/content/DebugOtherModal(Clone)";
		// The panel opens showing the player's current speed in both the label and the slider.
		Assert.Equal(player.Speed.ToString(), GameFixture.Find(modal + "/nowSpeed").GetComponent<Text>().text);
		Assert.Equal(player.Speed, GameFixture.Find(modal + "/sliderSpeed").GetComponent<Slider>().value);
		Assert.StartsWith("tapped", game.Do("tap " + modal + "/batteryButton"));
		Assert.StartsWith("tapped", game.Do("tap " + modal + "/timeButton"));
		Assert.StartsWith("tapped", game.Do("tap " + modal + "/lightButton"));
		// Slider.value clamps to its maximum, so 45 survives only if the slider's prefab sets a
		// maximum of at least 45.
		Assert.StartsWith("typed", game.Do("type " + modal + "/sliderSpeed 45"));
		Assert.StartsWith("called", game.Do("call " + modal + " ChangeSpeed"));

		Assert.Equal(battery.maxBatteryPower, battery.GetRemainPowerValue());
		Assert.Equal(180, timer.GetRemainingTime());
		Assert.Equal(45, player.Speed);
		// The light button turns the field light off.
		Assert.False(fieldLight.activeSelf);
	}
}
