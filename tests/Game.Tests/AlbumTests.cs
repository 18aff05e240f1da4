/*
 * Drives the album screen in a game run against the fixture's server. Each test signs a new player
 * up through the title flow, edits that player's album state on the server under the Users lock,
 * moves to the Album scene, and then taps or calls UI objects by their hierarchy path. Assertions
 * check what the screen shows, read back from Text and Image components. They also check what the
 * server recorded, such as tickets spent, hints opened and the tutorial flag. Exhibit slots are
 * addressed by appending a slot number to the first exhibition page's path, and the detail and
 * hint modals by names under ObjectDetailModal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Album: exhibition and union pages, details, hints bought with tickets, back, tutorial.</summary>
public class AlbumTests
{
	/// <summary>
	/// A slot index is appended, so slot 0 becomes exhibit0 on the first exhibition page.
	/// </summary>
	const string Exhibit = "AlbumManager/exhibition/page0/exhibit";
	/// <summary>
	/// Ends in a slash so a child name can be appended directly.
	/// </summary>
	const string Detail = "ObjectDetailModal/";
	/// <summary>
	/// The same cloned modal first asks to confirm a hint purchase and then shows the hint itself.
	/// </summary>
	const string Modal = Detail + "ConfirmationModal(Clone)";

	/// <summary>
	/// A new player signs up, has found the mummy (2101) and opens the album as Home's album button
	/// does; setup changes the player's server state first, loaded the album scene before its data comes.
	/// </summary>
	static GameServer.User OpenAlbum(GameFixture game, System.Action<GameServer.User> setup = null, System.Action loaded = null)
	{
		Engine.LoadScene(SceneData.Splash);
		game.WaitForScene(SceneData.Title);
		game.Do("call TitleManager SkipAnimation");
		game.Do("tap TitleManager/startButton");
		game.RunUntil(() => GameFixture.Find("TitleManager/uiParent/ContractModal(Clone)") != null, "the terms modal");
		game.Run(0.5f);
		game.Do("tap TitleManager/uiParent/ContractModal(Clone)/yesButton");
		game.Run(0.5f);
		game.Do("call TitleManager/uiParent/ModalController(Clone) OnPushOK");
		game.WaitForScene(SceneData.Tutorial);

		// Sign-up must have created exactly one server user; Single throws otherwise, which fails
		// the test here.
		var user = game.Server.Users.Values.Single();
		// Server state is edited under the Users lock, the same lock the tutorial test holds when
		// it reads the flag back.
		lock (game.Server.Users)
		{
			// Marking the album tutorial done keeps its slide modal away, which the first test
			// checks; opening 2101 makes slot 0 a found exhibit.
			user.tutorial[(int)Tutorial_Type.ALBUM] = true;
			user.album[2101] = new GameServer.AlbumState { is_open = true };
			// setup runs after both defaults, so it can override them, as the tutorial test does
			// by removing the flag.
			setup?.Invoke(user);
		}
		TransitionManager.Instance.SceneTransition(SceneData.Album);
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Album, "the album scene");
		// loaded runs once the Album scene is active but before its data is in, so a test can
		// change scene objects that the data will then fill.
		loaded?.Invoke();
		game.WaitForScene(SceneData.Album);
		// The album counts as shown once AlbumManager holds the exhibition data.
		game.RunUntil(() => AlbumManager.Instance.exhibitionAlbum != null, "the album");
		return user;
	}

	static void OpenDetail(GameFixture game, int slot)
	{
		// Do returns text starting with called only when it found and invoked the method, so a
		// wrong path fails here.
		Assert.StartsWith("called", game.Do("call " + Exhibit + slot + " OnPush"));
		game.RunUntil(() => GameFixture.Find(Detail + "parent") != null, "the detail panel");
	}

	/// <summary>Opens hint 1 of the mummy and waits for the hint's modal.</summary>
	static void BuyFirstHint(GameFixture game)
	{
		OpenDetail(game, 0);
		game.Do("call ObjectDetailModal Tips 1");
		game.Run(0.3f);
		Assert.StartsWith("tapped", game.Do("tap " + Modal + "/yesButton"));
		// Waits for the modal's title to switch from the confirmation to the first hint.
		game.RunUntil(() => GameFixture.Find(Modal + "/modalName")?.GetComponent<Text>().text == "ヒント1", "the hint");
		Assert.Equal("エジプトの部屋にいる。", GameFixture.Text(Modal + "/confirmationText"));
	}

	[Fact]
	public void AlbumShowsFoundAndUnfoundExhibitsWithTheServersImages()
	{
		using var game = new GameFixture();
		OpenAlbum(game);

		Assert.Equal("2101", GameFixture.Find(Exhibit + "0/charaImage").GetComponent<Image>().sprite.name);
		// A found exhibit has no shadow image, while the unfound 2103 in slot 1 shows one.
		Assert.Null(GameFixture.Find(Exhibit + "0/shadowImage"));
		Assert.Equal("2103", GameFixture.Find(Exhibit + "1/shadowImage").GetComponent<Image>().sprite.name);
		var union = AlbumManager.Instance.unionAlbum[2].Single();
		Assert.Equal(7001, union.enemy_id);
		Assert.False(union.is_open);
		// Three tickets at the start; the purchase test expects two after one hint.
		Assert.Equal("残り3枚", GameFixture.Text("AlbumManager/ticket/countText"));
		Assert.Null(GameFixture.Find("TutorialManager/parent/SlideModal(Clone)"));
	}

	[Fact]
	public void AnExhibitSlotWithoutAShadowImageStillShowsItsExhibit()
	{
		using var game = new GameFixture();
		// The hook clears slot 0's shadowImage field before the data arrives, so filling the page
		// must cope with a slot that has none.
		OpenAlbum(game, loaded: () => Scenes.Set(GameFixture.Find(Exhibit + "0").GetComponent<AlbumCharaData>(), "shadowImage", null));

		Assert.Equal("2101", GameFixture.Find(Exhibit + "0/charaImage").GetComponent<Image>().sprite.name);
		Assert.Equal("2103", GameFixture.Find(Exhibit + "1/charaImage").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void TheTabsSwitchToTheUnionPageAndBack()
	{
		using var game = new GameFixture();
		// 7001 is opened so that its union entry can be pushed and its name shown.
		OpenAlbum(game, user => user.album[7001] = new GameServer.AlbumState { is_open = true });
		Assert.StartsWith("tapped", game.Do("tap AlbumManager/unionTab"));
		// Switching to the union tab removes the exhibition page rather than only hiding it.
		Assert.Null(GameFixture.Find(Exhibit + "0"));
		Assert.StartsWith("called", game.Do("call AlbumManager/union/page0/exhibit0 OnPush"));
		game.RunUntil(() => GameFixture.Find(Detail + "parent") != null, "the detail panel");
		Assert.Equal("ねこマミー", GameFixture.Text(Detail + "name"));

		Assert.StartsWith("tapped", game.Do("tap AlbumManager/exhibitionTab"));
		Assert.NotNull(GameFixture.Find(Exhibit + "0"));
		Assert.Null(GameFixture.Find("AlbumManager/union"));
	}

	[Fact]
	public void TappingAnExhibitShowsItsNameTextAndOpenedHints()
	{
		using var game = new GameFixture();
		OpenAlbum(game, user => user.album[2101].open_hint = 1);
		OpenDetail(game, 0);

		Assert.Equal("ねむりのマミー", GameFixture.Text(Detail + "name"));
		Assert.Equal("包帯をまいた展示物。夜になると歩きだす。", GameFixture.Text(Detail + "detail"));
		// With one hint opened, the second hint's lock is gone and the third's remains.
		Assert.Null(GameFixture.Find(Detail + "hintLock2"));
		Assert.NotNull(GameFixture.Find(Detail + "hintLock3"));
		// The detail shows the very Sprite instance used in the album slot.
		Assert.Same(GameFixture.Find(Exhibit + "0/charaImage").GetComponent<Image>().sprite,
			GameFixture.Find(Detail + "charaImage").GetComponent<Image>().sprite);
	}

	[Fact]
	public void AFoundExhibitOpenedAfterAnUnfoundOneShowsItsArea()
	{
		using var game = new GameFixture();
		OpenAlbum(game);
		OpenDetail(game, 1);
		// Opening the unfound exhibit first hides the area image; the found one opened next must
		// turn it back on rather than keep that state.
		Assert.False(GameFixture.Find(Detail + "areaImage").GetComponent<Image>().enabled);
		Assert.StartsWith("tapped", game.Do("tap " + Detail + "backButton"));
		game.RunUntil(() => GameFixture.Find(Detail + "parent") == null, "the detail to close");

		OpenDetail(game, 0);
		Assert.Equal("ねむりのマミー", GameFixture.Text(Detail + "name"));
		Assert.True(GameFixture.Find(Detail + "areaImage").GetComponent<Image>().enabled);
	}

	[Fact]
	public void OpeningAHintSpendsATicketAndTheScreenFollows()
	{
		using var game = new GameFixture();
		var user = OpenAlbum(game);
		BuyFirstHint(game);
		// By the time the hint text is shown, the server has charged one ticket (3 to 2) and
		// opened hint 1.
		Assert.Equal(2, user.album_ticket);
		Assert.Equal(1, user.album[2101].open_hint);

		// After the hint modal is closed, the test waits for the album's count to read two left;
		// the detail's own count and the second lock follow as well.
		game.Do("call " + Modal + " OnPushOK");
		game.RunUntil(() => GameFixture.Text("AlbumManager/ticket/countText") == "残り2枚", "the ticket count");
		Assert.Null(GameFixture.Find(Detail + "hintLock2"));
		Assert.Equal("残り2枚", GameFixture.Text(Detail + "ticketText"));
	}

	[Fact]
	public void WithoutTicketsTheHintComesWithAnAdAndNothingIsSpent()
	{
		using var game = new GameFixture();
		var user = OpenAlbum(game, u => u.album_ticket = 0);
		BuyFirstHint(game);
		// With zero tickets the count stays at 0, yet hint 1 is still opened on the server.
		Assert.Equal(0, user.album_ticket);
		Assert.Equal(1, user.album[2101].open_hint);
	}

	[Fact]
	public void BackGoesHomeInStageMode()
	{
		using var game = new GameFixture();
		OpenAlbum(game);
		// Stage mode is set only after arrival, and the back button must then lead to Home.
		TransitionManager.Instance.mode = TransitionManager.Mode.Stage;
		game.Do("tap AlbumManager/backButton");
		game.RunUntil(() => Engine.ActiveSceneIndex == SceneData.Home, "the home scene");
	}

	[Fact]
	public void FirstVisitShowsTheTutorialAndClosingItMarksItDone()
	{
		using var game = new GameFixture();
		var user = OpenAlbum(game, u => u.tutorial.Remove((int)Tutorial_Type.ALBUM));
		const string slide = "TutorialManager/parent/SlideModal(Clone)";
		Assert.Contains("図鑑", GameFixture.Text(slide + "/text"));

		Assert.StartsWith("tapped", game.Do("tap " + slide + "/closeButton"));
		// The flag is read under the server's lock; GetValueOrDefault gives false while the key is
		// missing, so the wait lasts until closing the slide writes it.
		game.RunUntil(() => { lock (game.Server.Users) { return user.tutorial.GetValueOrDefault((int)Tutorial_Type.ALBUM); } }, "the tutorial flag");
		Assert.Null(GameFixture.Find(slide));
	}
}
