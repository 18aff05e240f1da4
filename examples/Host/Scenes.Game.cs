using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VirtualInput;

public static partial class Scenes
{
	/// <summary>The areas' material sets: chip_id / 1000 picks one (0 is the corridor).</summary>
	const int MaterialSets = 7;

	static partial void MainGame() => GameScene(false);

	/// <summary>
	/// The tutorial stage's copy of the game scene: the start animation's object is active from the
	/// start, since GameManager activates it only outside the tutorial.
	/// </summary>
	static partial void Tutorial() => GameScene(true);

	static void GameScene(bool tutorial)
	{
		var toggle = Add<ToggleButton>("Switch");
		var battery = Add<Battery>("BatteryGage", gage =>
		{
			Set(gage, "toggleButton", toggle);
			// The gage shows the charge and its colour through its image's material.
			Set(gage, "material", gage.gameObject.AddComponent<Image>().material);
			var colors = new[] { new Color(1, 1, 1), new Color(0, 1, 0), new Color(1, 0, 0), new Color(1, 1, 0) };
			Set(gage, "batteryColors", colors);
			Set(gage, "batteryBgColors", colors);
		});
		Add<Animator>("ReserveBattery");
		if (tutorial)
		{
			// The player reaching these shows the battery and box steps of the tutorial.
			Add<BoxCollider>("TutorialBatteryCollider").tag = Tags.Tutorial;
			Add<BoxCollider>("TutorialEnemyCollider").tag = Tags.Tutorial;
		}
		var joystick = Add<Joystick>("Joystick");
		Timer timer = null;

		Add<GameManager>("GameManager", game =>
		{
			Set(game, "timer", timer = Child<Timer>(game, "timer", t => t.enabled = false));
			Set(game, "mapField", Child<MapField>(game, "mapField", field =>
			{
				Get<Transform>(field, "parent").localScale = new Vector3(5, 5, 5);
				Set(field, "tileMatList", Assets<Material>("Host/Tile", MaterialSets));
				Set(field, "wallMatList", Assets<Material>("Host/Wall", MaterialSets));
				Set(field, "miniMapMatList", Assets<Material>("Host/MiniMap", MaterialSets));
				Set(field, "areaNameMatList", Assets<Material>("Host/AreaName", MaterialSets - 1));
			}));
			Set(game, "clear", Child<Clear>(game, "clear", clear => clear.gameObject.SetActive(false)));
			var faild = Get<GameObject>(game, "faild");
			faild.SetActive(false);
			var screen = faild.AddComponent<Faild>();
			Set(screen, "virtualConroller", joystick.gameObject);
			Set(screen, "pauseButton", Get<GameObject>(game, "pauseButton"));
			Get<Image>(screen, "modalBg").transform.localScale = new Vector3(1, 0, 1);
			// The cut-in's clip calls its events on the cut-in itself.
			Set(game, "cutIn", Child<Animator>(game, "cutIn", animator =>
			{
				var cutIn = animator.gameObject.AddComponent<CutIn>();
				Set(cutIn, "animEvent", animator.gameObject.AddComponent<AnimationEvent>());
				animator.gameObject.SetActive(false);
			}).GetComponent<CutIn>());
			Set(game, "weatherController", Child<WeatherController>(game, "weatherController",
				weather => Set(weather, "thunder", Child<ThunderLight>(weather, "thunder"))));
			Set(game, "startAnim", Child<Animator>(game, "startAnim", animator =>
			{
				animator.enabled = false;
				animator.gameObject.SetActive(tutorial);
			}).gameObject.AddComponent<AnimationEvent>());
			Set(game, "guideLog", Child<GuideLog>(game, "guideLog", log => Set(log, "position", new[] { 0f, -60f, -120f })));
			Set(game, "blurPostEffect", Child<BlurPostEffect>(game, "blurPostEffect", blur => blur.enabled = false));
			Set(game, "areaInfo", Child<AreaInfo>(game, "areaInfo", info => info.areaLabelList = Assets<Sprite>("Host/AreaLabel", 6)));
			Get<GameObject>(game, "map").SetActive(false);
		});

		Add<MapManager>("MapManager", map =>
		{
			Set(map, "areaColliderPrefab", Prefab<AreaCollider>("Prefabs/Item/Map/AreaCollider",
				area => Set(area, "boxCollider", area.gameObject.AddComponent<BoxCollider>())));
			// Corners of one area in chips (left-top, right-top, right-down, left-down); areas are
			// three chips apart, and rows go down the map.
			Set(map, "tutorialChipPosition", Corners(2));
			Set(map, "easyChipPosition", Corners(3));
			Set(map, "hardChipPosition", Corners(5));
		});
		Add<EnemyManager>("EnemyManager", enemies => enemies.combinedEnemy = Prefab<CombinedEnemy>("Prefabs/Item/Map/CombinedEnemy", EnemyParts));
		var players = Add<PlayerManager>("PlayerManager", manager => Set(manager, "battery", battery));
		AddDebug(timer, battery, Get<Light>(players, "fieldLight").gameObject);
		Add<EffectManager>("EffectManager", effects =>
		{
			var pools = new[] { "clearEffectPool", "getEffectPool", "setEffectPool", "weakenEffectPool", "footstampEffectPool", "unionEffectPool", "unionMaterialEffectPool" };
			for (int i = 0; i < pools.Length; i++)
			{
				var name = ((EffectName)i).ToString();
				Set(effects, pools[i], Child<Pool>(effects, pools[i], pool => Set(pool, "poolObject", Prefab<PoolableParticle>("Prefabs/Effect/" + name))));
			}
		});
		Add<TutorialManager>("TutorialManager");
		Add<PauseManager>("PauseManager");

		foreach (var glasses in new[] { "NoGlasses", "Glasses" })
		{
			foreach (var ride in new[] { "Walk", "Skates", "Transporter", "Bear" })
			{
				Prefab<Player>("Prefabs/Player/" + glasses + ride + "Player", PlayerPrefab);
			}
		}
		Prefab<BoxCollider>("Prefabs/Item/Map/ReserveBattery", battery => battery.tag = Tags.Battery);
		Prefab<BoxAndEnemyHolder>("Prefabs/Item/Map/Box/BoxAndEnemyHolder", holder =>
		{
			Set(holder, "popIcon", Child<PopIconController>(holder, "popIcon"));
			Child<Box>(holder, "Box", box =>
			{
				Set(box, "matTopList", Assets<Material>("Host/BoxTop", MaterialSets - 2).ToList());
				Set(box, "matSideList", Assets<Material>("Host/BoxSide", MaterialSets - 2).ToList());
			});
			Child<BasicEnemy>(holder, "Enemy", EnemyParts);
		});
	}

	/// <summary>An exhibit's sprite, body and sensor.</summary>
	static void EnemyParts(EnemyBase enemy)
	{
		enemy.tag = Tags.Enemy;
		enemy.gameObject.AddComponent<SpriteRenderer>();
		enemy.gameObject.AddComponent<BoxCollider>();
		Set(enemy, "agent", enemy.GetComponent<UnityEngine.AI.NavMeshAgent>());
		// The sensor's target is left empty: it finds the player.
		Set(enemy, "sensor", Child<EnemySensor>(Get<Transform>(enemy, "sensorPivot"), "sensor", sensor => Set(sensor, "target", null)));
	}

	/// <summary>
	/// The player with the parts its Start reads; the light finds the Switch and the battery. The
	/// compass and the faint stars are off until an item or a faint shows them; the tutorial's
	/// triggers reach it through TutorialPlayer, which plays the surprise icon.
	/// </summary>
	static void PlayerPrefab(Player player)
	{
		player.tag = Tags.Player;
		player.gameObject.AddComponent<SpriteRenderer>();
		player.gameObject.AddComponent<SimpleAnimation>();
		player.gameObject.AddComponent<BoxCollider>();
		Set(player, "agent", player.GetComponent<UnityEngine.AI.NavMeshAgent>());
		// A walking speed like the exhibits' (master speeds 20 to 35), and seconds fainted.
		player.Speed = 30;
		player.FaintTime = 2;
		Set(player, "handLight", Child<HandLight>(player, "handLight", light =>
		{
			Set(light, "player", player);
			Set(light, "lightCollider", Child<SquarePyramidCollider>(light, "lightCollider", collider => collider.tag = Tags.Light));
		}));
		Set(player, "rotateWarningLight", Child<Rigidbody>(player, "rotateWarningLight").gameObject.AddComponent<RotateWarningLight>());
		Set(player, "compass", Child<Compass>(player, "compass", compass =>
		{
			Set(compass, "player", player);
			Set(compass, "sprites", new[] { Child<SpriteRenderer>(compass, "needle"), Child<SpriteRenderer>(compass, "frame") });
			compass.gameObject.SetActive(false);
		}));
		Set(player, "faintEffect", Child<FaintEffect>(player, "faintEffect", faint => faint.gameObject.SetActive(false)));
		var surprise = Child<Animator>(player, "surpriseIcon");
		Set(player, "surpriseIcon", surprise.gameObject.AddComponent<AnimationEvent>());
		Set(player.gameObject.AddComponent<TutorialPlayer>(), "animator", surprise);
	}

	static Vector3Int[] Corners(int size)
	{
		return new[] { new Vector3Int(0, 0, 0), new Vector3Int(size, 0, 0), new Vector3Int(size, 0, -size), new Vector3Int(0, 0, -size) };
	}

	static readonly HashSet<UnityEngine.Object> prefabs = new HashSet<UnityEngine.Object>(ReferenceEqualityComparer.Instance);

	/// <summary>A prefab the code instantiates, set up once: Resources keeps it until the engine resets.</summary>
	static T Prefab<T>(string path, Action<T> setup = null) where T : Component
	{
		var prefab = Resources.Load<T>(path);
		if (prefabs.Add(prefab)) { setup?.Invoke(prefab); }
		return prefab;
	}
}
