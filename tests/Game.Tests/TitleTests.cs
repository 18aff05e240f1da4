/*
 * These tests drive start-up from the splash scene through the title screen: the terms modal,
 * sign-up, login, caching of master and resource data under the fixture's DataPath, and network
 * errors. StartToTitle loads the splash, waits for the title scene and skips its animation. SignUp
 * continues from there through the terms modal and name entry, then submits. game.Restart keeps
 * files and PlayerPrefs, which is how the later-start tests see the cache and the stored uuid.
 * StopServer and Server.Failing make requests fail, either all of them or one path at a time.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Splash, title, terms, sign-up, login and master data.</summary>
public class TitleTests
{
	const string Modals = "TitleManager/uiParent/";

	/// <summary>
	/// The cached terms text lets the tests tell whether terms were fetched or dropped.
	/// </summary>
	static string TermsFile(GameFixture game) => Path.Combine(game.DataPath, "Cache/Resource/Text/termsOfService.txt");

	/// <summary>Starts at the splash screen and waits for the title's tap logo.</summary>
	static void StartToTitle(GameFixture game)
	{
		Engine.LoadScene(SceneData.Splash);
		game.WaitForScene(SceneData.Title);
		// Calling SkipAnimation directly makes the tap logo appear without waiting for the
		// animation to play.
		Assert.StartsWith("called", game.Do("call TitleManager SkipAnimation"));
		Assert.NotNull(GameFixture.Find("TitleManager/tapLogo"));
	}

	static void SignUp(GameFixture game, string name)
	{
		StartToTitle(game);
		Assert.StartsWith("tapped", game.Do("tap TitleManager/startButton"));
		// The terms modal appears only after the terms arrive, so the test waits for it. The extra
		// half second lets the modal finish opening before its button is tapped.
		game.RunUntil(() => GameFixture.Find(Modals + "ContractModal(Clone)") != null, "the terms modal");
		game.Run(0.5f);
		Assert.StartsWith("tapped", game.Do("tap " + Modals + "ContractModal(Clone)/yesButton"));
		game.Run(0.5f);
		const string modal = Modals + "ModalController(Clone)";
		// The name may be empty; with an empty name, sign-up still goes through.
		Assert.StartsWith("typed", game.Do("type " + modal + "/content/UserCreateModal(Clone)/inputField " + name));
		Assert.StartsWith("called", game.Do("call " + modal + " OnPushOK"));
	}

	[Fact]
	public void SplashHandsOverToTitle()
	{
		using var game = new GameFixture();
		StartToTitle(game);
		Assert.Equal(TransitionManager.Mode.Stage, TransitionManager.Instance.mode);
		Assert.NotNull(GameFixture.Find("TitleManager/cacheDeleteButton"));
	}

	[Fact]
	public void ATransitionAskedForOnTheFirstFrameStillLoadsItsScene()
	{
		using var game = new GameFixture();
		Engine.LoadScene(SceneData.Splash);
		// As a splash shown for no time asks: the first fade has only begun.
		TransitionManager.Instance.SceneTransition(SceneData.Title);
		game.WaitForScene(SceneData.Title);
	}

	[Fact]
	public void TermsAreFetchedOnceThenReadFromTheCache()
	{
		using var game = new GameFixture();
		StartToTitle(game);
		Assert.Contains("利用規約", File.ReadAllText(TermsFile(game)));

		// With the server stopped after restart, the title is still reached and NetManager shows
		// no modal, so the terms came from the cache file.
		game.StopServer();
		game.Restart();
		StartToTitle(game);
		Assert.Equal(0, GameFixture.Find("NetManager/uiParent").transform.childCount);
	}

	[Fact]
	public void NewUserSignsUpAndGoesToTheTutorialStage()
	{
		using var game = new GameFixture();
		SignUp(game, "");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Tutorial, "the tutorial scene");

		var user = game.Server.Users.Values.Single();
		Assert.Equal("警備員", user.username);
		// The uuid is stored in PlayerPrefs encrypted, and Aes.Decryption turns it back into plain
		// text.
		Assert.Equal(user.uuid, Aes.Decryption(PlayerPrefs.GetString(NetManager.UUID_KEY)));
		Assert.Equal(user.username, NetManager.Instance.userdata.username);
		Assert.True(PlayerPrefs.HasKey(Api.VERSIONKEY));
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(game.DataPath, "Cache/Master")));
		Assert.Equal(TransitionManager.Mode.Tutorial, TransitionManager.Instance.mode);
		// The tutorial stage is selected as stage 0 at difficulty 0.
		Assert.Equal(0, DataInfoManager.Instance.StageId);
		Assert.Equal(0, DataInfoManager.Instance.DifficultyId);
	}

	[Fact]
	public void CancellingTheTermsShowsTheTapLogoAgain()
	{
		using var game = new GameFixture();
		StartToTitle(game);
		game.Do("tap TitleManager/startButton");
		game.RunUntil(() => GameFixture.Find(Modals + "ContractModal(Clone)") != null, "the terms modal");
		Assert.Null(GameFixture.Find("TitleManager/tapLogo"));
		Assert.Contains("利用規約", GameFixture.Find(Modals + "ContractModal(Clone)/contractText").GetComponent<Text>().text);

		game.Run(0.5f);
		game.Do("tap " + Modals + "ContractModal(Clone)/cancelButton");
		game.Run(0.5f);
		Assert.NotNull(GameFixture.Find("TitleManager/tapLogo"));
		Assert.Null(GameFixture.Find(Modals + "ContractModal(Clone)"));
		// Cancelling the terms creates no account, so no uuid is saved.
		Assert.False(PlayerPrefs.HasKey(NetManager.UUID_KEY));
	}

	[Fact]
	public void LaterStartLogsTheSameUserInAndSendsTheVersionBack()
	{
		using var game = new GameFixture();
		SignUp(game, "夜警");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Tutorial, "the tutorial scene");
		var user = game.Server.Users.Values.Single();
		// With the main tutorial marked done, the next login goes to home instead of the tutorial.
		user.tutorial[(int)Tutorial_Type.MAIN] = true;

		game.Restart();
		StartToTitle(game);
		// The current version is saved, then replaced with a stale master version. The test later
		// checks that login restored it.
		var current = PlayerPrefs.GetString(Api.VERSIONKEY);
		PlayerPrefs.SetString(Api.VERSIONKEY, "{\"master\":0}");
		game.Do("tap TitleManager/startButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Home, "the home scene");

		// Login reuses the stored uuid and creates no second user.
		Assert.Single(game.Server.Users);
		Assert.Equal("夜警", NetManager.Instance.userdata.username);
		// The old version sent back makes the server drop the resource cache.
		Assert.False(File.Exists(TermsFile(game)));
		Assert.Equal(current, PlayerPrefs.GetString(Api.VERSIONKEY));
	}

	[Fact]
	public void CacheDeleteRemovesMasterResourcesAndVersion()
	{
		using var game = new GameFixture();
		SignUp(game, "A");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Tutorial, "the tutorial scene");

		game.Restart();
		StartToTitle(game);
		game.Do("tap TitleManager/cacheDeleteButton");
		game.Run(0.5f);
		// The asserts follow the tap with no frames run between them, so deletion completes within
		// the tap.
		Assert.StartsWith("tapped", game.Do("tap " + Modals + "ConfirmationModal(Clone)/yesButton"));

		Assert.False(Directory.Exists(Path.Combine(game.DataPath, "Cache/Master")));
		Assert.False(Directory.Exists(Path.Combine(game.DataPath, "Cache/Resource")));
		Assert.False(PlayerPrefs.HasKey(Api.VERSIONKEY));
		// The uuid survives cache deletion, so the player can still log in.
		Assert.True(PlayerPrefs.HasKey(NetManager.UUID_KEY));
	}

	[Fact]
	public void RefusedLoginShowsTheServersMessageAndForgetsTheDevice()
	{
		using var game = new GameFixture();
		// The stored uuid matches no user on the server, so the login is refused.
		PlayerPrefs.SetString(NetManager.UUID_KEY, Aes.Encryption(""));
		StartToTitle(game);
		game.Do("tap TitleManager/startButton");
		game.RunUntil(() => GameFixture.Find("NetManager/uiParent/ConfirmationModal(Clone)") != null, "the error modal");

		var modal = "NetManager/uiParent/ConfirmationModal(Clone)";
		Assert.Equal("エラー", GameFixture.Find(modal + "/modalName").GetComponent<Text>().text);
		Assert.False(string.IsNullOrEmpty(GameFixture.Find(modal + "/confirmationText").GetComponent<Text>().text));
		// A refused login deletes the stored uuid, whereas a login that merely fails keeps it (see
		// the retry test).
		Assert.False(PlayerPrefs.HasKey(NetManager.UUID_KEY));
		Assert.Empty(game.Server.Users);
	}

	[Fact]
	public void ServerDownShowsTheErrorModalAndReturnsToTitle()
	{
		using var game = new GameFixture();
		// The server is stopped before the splash loads, so the first request already fails.
		game.StopServer();
		Engine.LoadScene(SceneData.Splash);
		game.RunUntil(() => GameFixture.Find("NetManager/uiParent/ConfirmationModal(Clone)") != null, "the error modal");
		var modal = "NetManager/uiParent/ConfirmationModal(Clone)";
		Assert.Equal("通信エラー", GameFixture.Find(modal + "/modalName").GetComponent<Text>().text);

		// The counter subscribes after the error is shown, so only the load that OK triggers is
		// counted.
		int loads = 0;
		Engine.SceneLoaded += index => loads++;
		game.Do("call " + modal + " OnPushOK");
		game.RunUntil(() => loads > 0, "a scene load");
		Assert.Equal(SceneData.Title, Engine.ActiveSceneIndex);
	}

	[Fact]
	public void LoginTheServerFailsToAnswerKeepsTheDeviceAndTheRetryLogsTheSameUserIn()
	{
		using var game = new GameFixture();
		SignUp(game, "夜警");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Tutorial, "the tutorial scene");
		var user = game.Server.Users.Values.Single();

		game.Restart();
		StartToTitle(game);
		// Only the login request fails; the title screen was already reached without it.
		game.Server.Failing.Add("login");
		game.Do("tap TitleManager/startButton");
		var modal = "NetManager/uiParent/ConfirmationModal(Clone)";
		game.RunUntil(() => GameFixture.Find(modal) != null, "the error modal");
		Assert.Equal("通信エラー", GameFixture.Text(modal + "/modalName"));
		// Failures are cleared before OK so that the retry after returning to the title can
		// succeed.
		game.Server.Failing.Clear();
		game.Do("call " + modal + " OnPushOK");
		game.WaitForScene(SceneData.Title);
		// After a failed login, the device keeps its uuid.
		Assert.Equal(user.uuid, Aes.Decryption(PlayerPrefs.GetString(NetManager.UUID_KEY)));

		StartToTitle(game);
		game.Do("tap TitleManager/startButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Tutorial, "the tutorial scene");
		Assert.Single(game.Server.Users);
		Assert.Equal("夜警", NetManager.Instance.userdata.username);
	}

	[Fact]
	public void SoundBundleTheServerFailsToSendShowsTheConnectionError()
	{
		using var game = new GameFixture();
		// Only the Android sound-effect bundle request fails.
		game.Server.Failing.Add("resource/AssetBundle/Android/se");
		SignUp(game, "夜警");
		var modal = "NetManager/uiParent/ConfirmationModal(Clone)";
		// The sign-up's login and master data go through; the sound bundle after them fails.
		game.RunUntil(() => GameFixture.Find(modal) != null, "the error modal");
		Assert.Single(game.Server.Users);
		Assert.Equal("通信エラー", GameFixture.Text(modal + "/modalName"));
		// The failed bundle download leaves no asset bundle stored.
		Assert.Null(NetManager.Instance.assetBundle);
	}
}
