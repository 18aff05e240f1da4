using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Master;
using UnityEngine;
using UnityEngine.UI;
using VirtualInput;
using Xunit;

/// <summary>Playing the game scene: stick, light and battery, exhibits, union, guides and the tutorial's triggers.</summary>
public class PlayTests
{
	static readonly Color Green = new Color(0, 1, 0), Yellow = new Color(1, 1, 0), Red = new Color(1, 0, 0), Off = new Color(1, 1, 1);

	/// <summary>Stage 1 started from home with the ride and search items chosen, played until the start animation ends.</summary>
	static Player Play(GameFixture game, int battery = 3, ItemId ride = ItemId.None, ItemId search = ItemId.None)
	{
		var user = GameTests.Login(game, true, battery);
		var items = new Dictionary<int, int>();
		if (ride != ItemId.None) { items[1] = (int)ride; user.items[(int)ride] = 1; }
		if (search != ItemId.None) { items[2] = (int)search; user.items[(int)search] = 1; }
		GameTests.StartStage(game, 1, 1, items);
		game.Run(0.2f);
		return PlayerManager.Instance.GetPlayer();
	}

	/// <summary>The engine reports a trigger: each script on the receiver's object gets the message with the other's collider.</summary>
	static void Trigger(Component receiver, Component other, string message = "OnTriggerEnter")
	{
		foreach (var script in receiver.GetComponents<MonoBehaviour>())
		{
			script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, new object[] { other.GetComponent<Collider>() });
		}
	}

	/// <summary>A finger drags the stick by the tilt, stays for the frames and lets go.</summary>
	static void Drag(GameFixture game, float x, float y, int frames = 30)
	{
		var stick = Joystick.GetJoystick();
		stick.OnPointerDown(Vector2.zero);
		stick.OnDrag(new Vector2(x * 100, y * 100));
		game.Frames(frames);
		stick.OnPointerUp();
	}

	/// <summary>The player touches the exhibit and walks on to the box that the probe ahead of it finds.</summary>
	static void Capture(GameFixture game, Player player, EnemyBase exhibit, EnemyBase boxOf = null)
	{
		Trigger(player, exhibit);
		Engine.RayHit = (boxOf ?? exhibit).MyHolder.Pair.Box.GetComponent<Collider>();
		Drag(game, 1, 0, 3);
		Engine.RayHit = null;
		game.Frames(3);
	}

	static EnemyBase Exhibit(int id) => EnemyManager.Instance.becamedEnemies.First(e => e.Data.enemy_id == id);

	static AreaCollider Area(AreaName name) => GameObject.Find("MapManager/routePointOffset").transform.Cast<Transform>()
		.Select(t => t.GetComponent<AreaCollider>()).First(area => MapManager.Instance.GetCurrentAreaName(area.transform.position) == name);

	static string Label(AreaName area) => area == AreaName.Lobby ? "ロビーに" : "エジプトエリアに";

	static string Animation(Player player) => player.GetComponent<SimpleAnimation>().state;

	static string Log() => string.Join("\n", GameObject.Find("GameManager/guideLog").transform.Cast<Transform>().Select(e => e.GetComponentInChildren<Text>().text));

	static string MiniMap(EnemyBase exhibit) => exhibit.MyHolder.Pair.Box.GetComponentInChildren<MeshRenderer>().material.textures["_MainTex"].name;

	[Fact]
	public void StickMovesThePlayerAtTheRideItemsSpeedWithItsAnimations()
	{
		using var game = new GameFixture();
		var player = Play(game, ride: ItemId.Skates, search: ItemId.Monocle);
		Assert.Equal("GlassesSkatesPlayer(Clone)", player.name);
		var prefab = Resources.Load<Player>("Prefabs/Player/GlassesSkatesPlayer");
		Assert.Equal(prefab.Speed + ItemsData.Instance.GetItemdata((int)ItemId.Skates).value, player.Speed);

		var start = player.transform.position;
		Drag(game, 1, 0);
		Assert.Equal(start.x + player.Speed, player.transform.position.x, 2);
		Assert.Equal("SkatesGlasses@Right", Animation(player));
		// A half tilt up and left moves half as fast, and the drag's end stops it.
		start = player.transform.position;
		Drag(game, -0.5f, 0.5f);
		Assert.Equal(start.x - player.Speed / 2, player.transform.position.x, 2);
		Assert.Equal(start.z + player.Speed / 2, player.transform.position.z, 2);
		Assert.Equal("SkatesGlasses@LeftUp", Animation(player));
		start = player.transform.position;
		game.Run(1);
		Assert.Equal(start, player.transform.position);

		var exhibit = Exhibit(2101);
		Trigger(player, exhibit);
		Assert.Same(exhibit, player.CarriedEnemy);
		Assert.Equal("SkatesCarryGlasses@Down", Animation(player));
		Drag(game, 1, 0, 3);
		Assert.Equal("SkatesCarryGlasses@Right", Animation(player));

		// Carried past its recovery time, the exhibit breaks free and the player faints: the stick does nothing until he is up.
		game.RunUntil(() => Animation(player) == "SkatesGlasses@Faint", "the faint");
		Assert.NotNull(GameFixture.Find(player.name + "/faintEffect"));
		start = player.transform.position;
		Drag(game, 1, 0);
		Assert.Equal(start, player.transform.position);
		game.RunUntil(() => Animation(player) == "SkatesGlasses@Down", "the player to get up");
		Assert.Null(player.CarriedEnemy);
		Assert.Null(GameFixture.Find(player.name + "/faintEffect"));
		Assert.Equal(2.2f, player.FaintTime, 3);
	}

	[Fact]
	public void TheLightDrainsTheBatteryUntilItGoesOutAndAPickedUpBatteryRechargesIt()
	{
		using var game = new GameFixture();
		var player = Play(game, battery: 0);
		// With one exhibit back in its box, no union cut-in stops the time.
		Capture(game, player, Exhibit(2103));
		var light = player.GetHandLight();
		var gage = GameFixture.Find("BatteryGage").GetComponent<Image>().material;
		Assert.Equal(Off, gage.color);
		game.Run(2);
		Assert.Equal(1f, gage.GetFloat("_Power"));

		Assert.Equal("tapped Switch/button", game.Do("tap Switch/button"));
		Assert.True(light.IsOn);
		Assert.Equal(Green, gage.color);
		// Each second takes maxBatteryPower / (the user's light battery 40 + the stage's attenuation 10) of 1000.
		game.RunUntil(() => gage.GetFloat("_Power") < 1, "the battery to drain");
		Assert.Equal(0.98f, gage.GetFloat("_Power"), 4);
		game.RunUntil(() => gage.GetFloat("_Power") <= 0.5f, "half the battery");
		Assert.Equal(Yellow, gage.color);
		game.RunUntil(() => gage.GetFloat("_Power") <= 0.25f, "a quarter of the battery");
		Assert.Equal(Red, gage.color);
		// With no spare battery the light goes out and its switch locks.
		game.RunUntil(() => !light.Interactable, "the battery to die");
		Assert.Equal(0f, gage.GetFloat("_Power"));
		Assert.Equal("×0", GameFixture.Text("BatteryGage/reserveBatteryText"));
		Assert.Equal("not interactable Switch/button", game.Do("tap Switch/button"));

		// A battery picked up on the floor is used at once: the light is charged and can be switched on again.
		var battery = GameObject.Find("ReserveBattery(Clone)");
		Trigger(player, battery.transform);
		game.RunUntil(() => gage.GetFloat("_Power") == 1 && light.Interactable, "the recharge");
		Assert.True(battery == null);
		Assert.False(light.IsOn);
		Assert.Equal(Off, gage.color);
		Assert.Equal("×0", GameFixture.Text("BatteryGage/reserveBatteryText"));
		game.Do("tap Switch/button");
		Assert.Equal(Green, gage.color);
		// One more is kept as a spare.
		Trigger(player, GameObject.Find("ReserveBattery(Clone)").transform);
		Assert.Equal("×1", GameFixture.Text("BatteryGage/reserveBatteryText"));
	}

	[Fact]
	public void ExhibitsWanderFleeAreWeakenedByTheLightAndAreCapturedInTheirBoxes()
	{
		using var game = new GameFixture();
		var player = Play(game);
		var mummy = Exhibit(2101);
		var cat = Exhibit(2103);
		Assert.Equal("questionStandTexture", MiniMap(cat));
		Capture(game, player, cat);
		Assert.Null(player.CarriedEnemy);
		Assert.Equal("残り1体", GameFixture.Text("GameManager/enemyCount"));
		Assert.Equal("standTexture", MiniMap(cat));

		// The exhibit heads for a corner of its area or the next; its agent takes it there and the
		// engine reports the area it walks into. The guide log tells the moves between areas (the
		// first may go untold: the exhibits' last area is taken before the areas are laid out).
		Trigger(Area(MapManager.Instance.GetCurrentAreaName(mummy.transform.position)), mummy);
		for (int moves = 0; moves < 2; )
		{
			var from = mummy.CurrentAreaName;
			game.RunUntil(() => !mummy.IsArrivedDestination && mummy.Agent.destination != mummy.transform.position, "the exhibit to set off");
			var to = MapManager.Instance.GetAreaDataWithAreaName(mummy.DestinationAreaName);
			Assert.Contains(to.areaName, MapManager.Instance.GetAreaDataWithAreaName(from).movableAreas);
			Assert.Contains(mummy.Agent.destination, Enumerable.Range(0, 4).Select(to.Point));
			mummy.transform.position = mummy.Agent.destination;
			Trigger(Area(to.areaName), mummy);
			if (to.areaName != from) { moves++; }
		}
		var label = Label(mummy.CurrentAreaName);
		game.RunUntil(() => Log().Contains("展示物  " + label + "移動開始") && Log().Contains("展示物  " + label + "移動完了"), "the guide log");

		// It notices the player coming and flees away from him.
		mummy.transform.position = player.transform.position + new Vector3(150, 0, 0);
		Trigger(mummy.Sensor, player);
		game.Frames(10);
		Assert.True(mummy.CheckCurrentState(EnemyBase.EnemyAvoidState.SmartGoFar));
		Assert.True(Vector3.Distance(mummy.Agent.destination, player.transform.position) > 1000);

		// The light slows it to a crawl.
		Trigger(mummy, player.GetHandLight().GetComponentInChildren<SquarePyramidCollider>());
		game.Run(1.6f);
		Assert.True(mummy.Speed <= 1);

		// Put in another's box it stays carried; in its own, the last exhibit is captured and the stage is clear.
		Capture(game, player, mummy, cat);
		Assert.Same(mummy, player.CarriedEnemy);
		Capture(game, player, mummy);
		Assert.Equal("残り0体", GameFixture.Text("GameManager/enemyCount"));
		game.RunUntil(() => GameManager.Instance.IsClear, "the clear");
	}

	[Fact]
	public void AnExhibitPutAwayWhileFleeingFleesAndCalmsDownAgainOnceOut()
	{
		using var game = new GameFixture();
		var player = Play(game);
		var mummy = Exhibit(2101);
		mummy.transform.position = player.transform.position + new Vector3(150, 0, 0);
		Trigger(mummy.Sensor, player);
		game.Frames(10);
		Assert.True(mummy.CheckCurrentState(EnemyBase.EnemyAvoidState.SmartGoFar));

		// Put back in its box while fleeing, then out again on the floor as the map's spawn does.
		mummy.SetEnemyActive(false);
		game.Frames(3);
		mummy.SetEnemyActive(true, player.transform.position + new Vector3(150, 0, 0));
		Trigger(mummy.Sensor, player);
		game.Frames(10);
		Assert.True(mummy.CheckCurrentState(EnemyBase.EnemyAvoidState.SmartGoFar));
		Assert.True(Vector3.Distance(mummy.Agent.destination, player.transform.position) > 1000);

		// Its agent takes it far away, where it calms down and goes back to its patrol.
		mummy.transform.position = mummy.Agent.destination;
		game.Run(8);
		Assert.True(mummy.CheckCurrentState(EnemyBase.EnemyWanderState.RandomNextArea));
	}

	[Fact]
	public void TwoExhibitsOfARecipeBecomeTheUnionWhichSplitsAtTheirBoxes()
	{
		using var game = new GameFixture();
		var player = Play(game);
		var mummy = Exhibit(2101);
		var cat = Exhibit(2103);
		var area = MapManager.Instance.GetCurrentAreaName(mummy.transform.position);
		Trigger(Area(area), mummy);
		Trigger(mummy, cat);
		Assert.Null(GameFixture.Find("GameManager/cutIn"));
		Trigger(cat, mummy);

		// The cut-in waits for the player's surprise, then plays with time stopped until its clip ends.
		var recipe = Recipes.Instance.GetRecipe(2101, 2103);
		Assert.NotNull(GameFixture.Find("GameManager/cutIn"));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("anim_Surprise", player.SurpriseIcon.EventAnimation.state);
		Assert.Equal(new[] { "2101", "2103", recipe.after_enemy_id.ToString() }, new[] { "character01", "character02", "unionCharacter" }.Select(c => GameFixture.Find("GameManager/cutIn/" + c).GetComponent<Image>().sprite.name));
		game.Do("call " + player.name + "/surpriseIcon EndAction");
		Assert.Equal("anim_CutIn_Phase1", GameFixture.Find("GameManager/cutIn").GetComponent<Animator>().state);
		Assert.StartsWith("called", game.Do("call GameManager/cutIn Finish"));
		Assert.Equal(1f, Time.timeScale);

		var union = EnemyManager.Instance.becamedEnemies.Last();
		Assert.Equal(recipe.after_enemy_id, union.Data.enemy_id);
		Assert.Equal(new EnemyBase[] { mummy, cat }, union.ElementEnemies);
		Assert.False(mummy.gameObject.activeSelf || cat.gameObject.activeSelf);
		Assert.Equal("残り2体", GameFixture.Text("GameManager/enemyCount"));
		game.RunUntil(() => Log().Contains("合体展示物  " + Label(area) + "出現！"), "the guide log");

		// Carried to the mummy's box, the mummy is put back and the cat is carried on.
		Capture(game, player, union, mummy);
		Assert.True(union == null);
		Assert.Same(cat, player.CarriedEnemy);
		Assert.False(mummy.IsActive);
		Assert.Equal("残り1体", GameFixture.Text("GameManager/enemyCount"));
		Capture(game, player, cat);
		Assert.Equal("残り0体", GameFixture.Text("GameManager/enemyCount"));
	}

	[Fact]
	public void TheCompassMiniMapAndAreaNameShowWhereThePlayerAndTheExhibitsAre()
	{
		using var game = new GameFixture();
		var player = Play(game, search: ItemId.Compass);
		Trigger(Area(AreaName.Egypt), player);
		Assert.Equal("エジプトエリア", GameFixture.Text("GameManager/areaInfo/areaText"));
		Assert.Equal("AreaLabel5", GameFixture.Find("GameManager/areaInfo/areaLabel").GetComponent<Image>().sprite.name);
		Trigger(Area(AreaName.Egypt), player, "OnTriggerExit");
		Assert.Equal(AreaName.Corridor, player.CurrentAreaName);
		Trigger(Area(AreaName.Lobby), player);
		Assert.Equal("ロビー", GameFixture.Text("GameManager/areaInfo/areaText"));

		// The compass needle turns to the nearest exhibit: one to the right is at +90 degrees.
		Exhibit(2101).transform.position = player.transform.position + new Vector3(200, 0, 0);
		Exhibit(2103).transform.position = player.transform.position + new Vector3(0, 0, -900);
		var needle = GameFixture.Find(player.name + "/compass/needlePivot").transform;
		game.Run(1.2f);
		Assert.Equal(90f, needle.localEulerAngles.z, 1);

		// The player's mark on the mini-map turns with his walk; the boxes show "?" while their exhibits are out.
		Drag(game, 0, -1, 3);
		Assert.True(Vector3.forward == GameFixture.Find(player.name + "/miniMapObject").transform.forward);
		Assert.Equal("questionStandTexture", MiniMap(Exhibit(2101)));
		game.Do("call GameManager OpenMap");
		game.Run(0.5f);
		Assert.NotNull(GameFixture.Find("GameManager/map"));
		Assert.Equal(1f, GameFixture.Find("GameManager/mapImage").GetComponent<RawImage>().color.a);
	}

	[Fact]
	public void TutorialTriggersPauseTheGameAndShowTheirSteps()
	{
		using var game = new GameFixture();
		GameTests.Login(game, false);
		const string slides = "TutorialManager/parent/SlideModal(Clone)";
		game.RunUntil(() => GameFixture.Find(slides) != null, "the tutorial slides");
		game.Do("tap " + slides + "/closeButton");
		game.RunUntil(() => GameFixture.Find(slides) == null, "the slides to close");
		GameTests.EndStartAnimation(game);
		var player = PlayerManager.Instance.GetPlayer();
		var exhibit = EnemyManager.Instance.becamedEnemies.Single();

		foreach (var (trigger, text) in new[] { ("TutorialBatteryCollider", "電池を拾うと"), ("TutorialEnemyCollider", "箱から展示物が逃げだしました") })
		{
			Trigger(player, GameFixture.Find(trigger).transform);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("anim_Surprise", player.SurpriseIcon.EventAnimation.state);
			game.Do("call " + player.name + "/surpriseIcon EndAction");
			game.RunUntil(() => GameFixture.Find(slides) != null, "the step's slides");
			Assert.StartsWith(text, GameFixture.Text(slides + "/text"));
			Assert.False(exhibit.gameObject.activeSelf);
			game.Do("tap " + slides + "/closeButton");
			game.RunUntil(() => GameFixture.Find(slides) == null, "the slides to close");
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(GameFixture.Find(trigger));
		}
		// The box step lets the exhibits out.
		Assert.True(exhibit.gameObject.activeSelf);
	}
}
