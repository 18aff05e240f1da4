/*
 * Tests of the options scene, each driven through GameFixture. OpenOptions logs a user in and
 * enters the scene from home, and every test starts with it. After that, a test sends "tap",
 * "type" and "call" commands by scene path and checks UI text, PlayerPrefs and manager singletons.
 * The path constants below are the roots those commands use. LoadAfter listens to
 * Engine.SceneLoaded so the back, title and other buttons can be checked by the scene index they
 * load.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The options screen: settings, how to play, terms, rename, credits and its ways out.</summary>
public class OtherTests
{
	const string Config = "OtherManager/uiParent/ConfigModal(Clone)/";
	/// <summary>
	/// The controller receives OnPushOK, while the text field sits deeper under
	/// content/UserCreateModal(Clone).
	/// </summary>
	const string Rename = "OtherManager/uiParent/ModalController(Clone)";
	/// <summary>
	/// Rooted under NetManager rather than OtherManager, because server errors from renaming show
	/// up there.
	/// </summary>
	const string ErrorModal = "NetManager/uiParent/ConfirmationModal(Clone)";

	/// <summary>
	/// A player whose device has its id logs in at the title, then the options screen opens as
	/// the home screen's button opens it, and its buttons are wired.
	/// </summary>
	static GameServer.User OpenOptions(GameFixture game, bool marathonOpen = false)
	{
		var user = new GameServer.User { uuid = "options-player", user_id = 1, username = "夜警", coin = 1000, battery = 3, open_stage = 1, open_marathon = marathonOpen };
		// Set on the user before LogIn, so the client receives it already marked.
		user.tutorial[(int)Tutorial_Type.MAIN] = true;
		game.LogIn(user);
		game.Open("HomeManager/otherButton", SceneData.Other);
		// The home music fades out before the options music starts at the stored volume.
		game.Run(2f);
		return user;
	}

	/// <summary>
	/// A choice counts as selected when its Image component is enabled.
	/// </summary>
	static bool Marked(string path) => GameFixture.Find(path).GetComponent<Image>().enabled;

	/// <summary>
	/// Entries are the direct children of ui_parent, in sibling order, which the tests compare
	/// against the expected labels.
	/// </summary>
	static HowToPlayElement[] HowToPlayEntries() => GameFixture.Find("OtherManager/uiParent/HowToPlayModal(Clone)/ui_parent").transform
		.Cast<Transform>().Select(entry => entry.GetComponent<HowToPlayElement>()).ToArray();

	static int LoadAfter(GameFixture game, string tap)
	{
		// Starts at -1 so RunUntil keeps waiting until a load actually happens after the tap.
		int loaded = -1;
		Engine.SceneLoaded += index => loaded = index;
		// Fails at once if the tap is refused, instead of waiting out the whole RunUntil.
		Assert.StartsWith("tapped", game.Do("tap " + tap));
		game.RunUntil(() => loaded >= 0, "a scene load");
		return loaded;
	}

	[Fact]
	public void SettingsOkStoresThemAndALaterStartReadsThemBack()
	{
		using var game = new GameFixture();
		OpenOptions(game);
		game.Do("tap OtherManager/configButton");
		game.Run(0.5f);
		Assert.Equal("設定", GameFixture.Text(Config + "modalName"));
		// With nothing stored yet, both volumes start at 70%, with low graphics and 30 fps.
		Assert.Equal("70%", GameFixture.Text(Config + "bgmText"));
		Assert.Equal("70%", GameFixture.Text(Config + "seText"));
		Assert.True(Marked(Config + "graphicLow") && Marked(Config + "fps30"));
		Assert.False(Marked(Config + "graphicHigh") || Marked(Config + "fps60"));

		// The slider works in tenths: 4 shows as "40%" and is read back later as 0.4; the 2 on the
		// SE slider becomes 0.2.
		Assert.StartsWith("typed", game.Do("type " + Config + "bgmSlider 4"));
		// Each typed value is followed by an explicit call to its change handler.
		game.Do("call " + Config + " ChangeValueBgm");
		game.Do("type " + Config + "seSlider 2");
		game.Do("call " + Config + " ChangeValueSe");
		// Graphic 2 marks graphicHigh, and fps choice 1 marks fps60; TerminalManager then reports
		// 2 and 60.
		game.Do("call " + Config + " CheckGraphicButton 2");
		game.Do("call " + Config + " CheckFpsButton 1");
		Assert.Equal("40%", GameFixture.Text(Config + "bgmText"));
		Assert.True(Marked(Config + "graphicHigh") && Marked(Config + "fps60"));
		Assert.StartsWith("tapped", game.Do("tap " + Config + "yesButton"));
		game.Run(0.5f);
		Assert.Null(GameFixture.Find(Config.TrimEnd('/')));
		Assert.Equal(2, TerminalManager.Instance.Graphic);
		Assert.Equal(60, TerminalManager.Instance.Fps);

		// A restart that boots from the splash screen can only show the new values if they were
		// stored when yes was tapped.
		game.Restart();
		Engine.LoadScene(SceneData.Splash);
		game.Frames(2);
		Assert.Equal(0.4, AudioManager.Instance.GetValumeBGM(), 3);
		Assert.Equal(0.2, AudioManager.Instance.GetValumeSE(), 3);
		Assert.Equal(2, TerminalManager.Instance.Graphic);
		Assert.Equal(60, TerminalManager.Instance.Fps);
	}

	[Fact]
	public void SettingsCancelKeepsTheOldOnes()
	{
		using var game = new GameFixture();
		OpenOptions(game);
		game.Do("tap OtherManager/configButton");
		game.Run(0.5f);
		game.Do("type " + Config + "bgmSlider 1");
		game.Do("call " + Config + " ChangeValueBgm");
		game.Do("call " + Config + " CheckFpsButton 1");
		Assert.StartsWith("tapped", game.Do("tap " + Config + "cancelButton"));
		game.Run(0.5f);

		// After cancel, the live volume and the stored BGM_VOLUME_KEY both stay at 0.7, and no Fps
		// key is ever written.
		Assert.Equal(0.7, AudioManager.Instance.GetValumeBGM(), 3);
		Assert.Equal(0.7, PlayerPrefs.GetFloat("BGM_VOLUME_KEY"), 3);
		Assert.Equal(30, TerminalManager.Instance.Fps);
		Assert.False(PlayerPrefs.HasKey("Fps"));
	}

	[Fact]
	public void HowToPlayListsEachTutorialTypeAndShowsItsPages()
	{
		using var game = new GameFixture();
		OpenOptions(game, marathonOpen: true);
		game.Do("tap OtherManager/howToPlayButton");
		game.Run(0.5f);
		var entries = HowToPlayEntries();
		Assert.Equal(new[] { "ゲーム", "ホーム", "ショップ", "図鑑", "マラソン" }, entries.Select(e => e.GetComponentInChildren<Text>().text.Trim()));

		entries[0].GetComponent<Button>().onClick.Invoke();
		game.Run(0.5f);
		const string slide = "OtherManager/uiHowToPlayModalParent/SlideModal(Clone)";
		// The slide modal shows one image per MAIN page from the master data; PageUp moves on to
		// the second page's message.
		var pages = Master.TutotialDataList.Instance.GetTutorialByType(Tutorial_Type.MAIN);
		Assert.Equal(pages.Count, GameFixture.Find(slide + "/imageParent").transform.childCount);
		Assert.Equal(pages[0].message, GameFixture.Text(slide + "/text"));
		game.Do("call " + slide + " PageUp");
		game.Run(1f);
		Assert.Equal(pages[1].message, GameFixture.Text(slide + "/text"));
	}

	[Fact]
	public void HowToPlayHidesTheMarathonGuideUntilTheMarathonOpens()
	{
		using var game = new GameFixture();
		OpenOptions(game);
		game.Do("tap OtherManager/howToPlayButton");
		game.Run(0.5f);
		Assert.Equal(4, HowToPlayEntries().Length);
	}

	[Fact]
	public void TermsAreFetchedWhenNotCachedAndShown()
	{
		using var game = new GameFixture();
		var terms = Path.Combine(game.DataPath, "Cache/Resource/Text/termsOfService.txt");
		OpenOptions(game);
		// Deleted only after the scene is open, so tapping terms has to download the file again.
		File.Delete(terms);

		game.Do("tap OtherManager/termsButton");
		// Waits for the file to come back, then checks the modal's text against that file's exact
		// contents.
		game.RunUntil(() => File.Exists(terms), "the terms download");
		game.Run(0.5f);
		const string modal = "OtherManager/uiHowToPlayModalParent/ContractOtherModal(Clone)";
		Assert.Equal("利用規約", GameFixture.Text(modal + "/modalName"));
		Assert.Equal(File.ReadAllText(terms), GameFixture.Text(modal + "/confirmationText"));
		Assert.NotNull(GameFixture.Find(modal + "/content"));
	}

	[Fact]
	public void RenameRenamesTheUserAndTheShownNameFollows()
	{
		using var game = new GameFixture();
		var user = OpenOptions(game);
		Assert.Equal("夜警", GameFixture.Text("UserInfo/name"));
		game.Do("tap OtherManager/renameButton");
		game.Run(0.5f);
		Assert.StartsWith("typed", game.Do("type " + Rename + "/content/UserCreateModal(Clone)/inputField 新人"));
		game.Do("call " + Rename + " OnPushOK");
		// Waits on the shown name; then both the server record and NetManager.userdata must carry
		// the new name.
		game.RunUntil(() => GameFixture.Text("UserInfo/name") == "新人", "the new name shown");

		Assert.Equal("新人", user.username);
		Assert.Equal("新人", NetManager.Instance.userdata.username);
	}

	[Fact]
	public void RenameWithAnEmptyNameSendsNothing()
	{
		using var game = new GameFixture();
		var user = OpenOptions(game);
		game.Do("tap OtherManager/renameButton");
		game.Run(0.5f);
		// No text is typed first, so OK is pressed with an empty field.
		game.Do("call " + Rename + " OnPushOK");
		game.Run(1f);

		// The server refuses an empty name, so a request sent would have shown its error.
		Assert.Null(GameFixture.Find(ErrorModal));
		Assert.Equal("夜警", user.username);
		Assert.Equal("夜警", GameFixture.Text("UserInfo/name"));
	}

	[Fact]
	public void RenameRefusedByTheServerShowsItsMessage()
	{
		using var game = new GameFixture();
		var user = OpenOptions(game);
		game.Do("tap OtherManager/renameButton");
		game.Run(0.5f);
		// The server rejects this long name, and its own message appears in the error modal while
		// the old name is kept.
		game.Do("type " + Rename + "/content/UserCreateModal(Clone)/inputField とても長すぎる警備員の名前");
		game.Do("call " + Rename + " OnPushOK");
		game.RunUntil(() => GameFixture.Find(ErrorModal) != null, "the error modal");

		Assert.Equal("エラー", GameFixture.Text(ErrorModal + "/modalName"));
		Assert.Equal("名前は8文字以内で入力してください。", GameFixture.Text(ErrorModal + "/confirmationText"));
		Assert.Equal("夜警", user.username);
		Assert.Equal("夜警", GameFixture.Text("UserInfo/name"));
	}

	[Fact]
	public void CreditsShowAndTheTitleButtonGoesToTheTitle()
	{
		using var game = new GameFixture();
		OpenOptions(game);
		game.Do("tap OtherManager/creditButton");
		game.Run(0.5f);
		Assert.Equal("クレジット", GameFixture.Text("OtherManager/uiParent/CreditModal(Clone)/modalName"));
		// The credit modal offers no yes button; the scene's own title button is the way out.
		Assert.Null(GameFixture.Find("OtherManager/uiParent/CreditModal(Clone)/yesButton"));

		Assert.Equal(SceneData.Title, LoadAfter(game, "OtherManager/titleButton"));
	}

	[Fact]
	public void BackGoesHomeInStageModeAndToTheMarathonLobbyOtherwise()
	{
		using var game = new GameFixture();
		OpenOptions(game);
		// The mode decides where back goes: Stage returns to Home, and Marathon returns to the
		// Marathon lobby.
		TransitionManager.Instance.mode = TransitionManager.Mode.Stage;
		Assert.Equal(SceneData.Home, LoadAfter(game, "OtherManager/backButton"));
		game.WaitForScene(SceneData.Home);

		// Goes back into options directly, so the same player can press back a second time under
		// the other mode.
		TransitionManager.Instance.SceneTransition(SceneData.Other, false);
		game.WaitForScene(SceneData.Other);
		TransitionManager.Instance.mode = TransitionManager.Mode.Marathon;
		Assert.Equal(SceneData.Marathon, LoadAfter(game, "OtherManager/backButton"));
	}
}
