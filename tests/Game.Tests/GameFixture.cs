using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A clean engine with a fresh persistentDataPath and master tables, the host's scenes, and a
/// server stand-in on a free loopback port that GAME_SERVER_URL points at.
/// </summary>
public sealed class GameFixture : IDisposable
{
	public GameServer.Server Server { get; private set; }
	public string DataPath { get; }

	public GameFixture(bool withServer = true, string dataPath = null)
	{
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		if (withServer) { StartServer(); }
		else { Environment.SetEnvironmentVariable("GAME_SERVER_URL", null); }
		Restart();
	}

	/// <summary>A new start of the game on the same device: objects and memory go, files stay.</summary>
	public void Restart()
	{
		Engine.Reset(DataPath);
		foreach (var type in typeof(Api).Assembly.GetTypes().Where(t => !t.IsAbstract && IsMaster(t)))
		{
			type.BaseType.GetMethod("Reset").Invoke(Activator.CreateInstance(type), null);
		}
		Scenes.Register();
	}

	static bool IsMaster(Type type)
	{
		return type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(SavableSingletonBase<>);
	}

	public void StartServer()
	{
		Server = GameServer.Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
	}

	public void StopServer()
	{
		Server?.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
	}

	/// <summary>
	/// A returning player: the server knows the user and the device holds its id; the title's start
	/// logs in and the game goes home (or to the tutorial stage) and waits for the fade to end.
	/// </summary>
	public GameServer.User LogIn(GameServer.User user)
	{
		lock (Server.Users) { Server.Users[user.uuid] = user; }
		PlayerPrefs.SetString(NetManager.UUID_KEY, Aes.Encryption(user.uuid));
		Engine.LoadScene(SceneData.Splash);
		WaitForScene(SceneData.Title);
		Do("call TitleManager SkipAnimation");
		Do("tap TitleManager/startButton");
		bool tutorialDone = user.tutorial.TryGetValue((int)Tutorial_Type.MAIN, out var done) && done;
		WaitForScene(tutorialDone ? SceneData.Home : SceneData.Tutorial);
		return user;
	}

	/// <summary>Taps a button of the screen and waits for the scene it loads to finish its fade.</summary>
	public void Open(string button, int scene)
	{
		Assert.StartsWith("tapped", Do("tap " + button));
		WaitForScene(scene);
	}

	/// <summary>Runs frames until the scene is loaded and its fade is over.</summary>
	public void WaitForScene(int scene)
	{
		RunUntil(() => Engine.ActiveSceneIndex == scene && TransitionManager.Instance.GetState() == TransitionManager.TransitionState.None, "scene " + scene);
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count; i++) { Engine.Step(Program.FrameTime); }
	}

	/// <summary>Runs frames (letting requests finish) until the condition holds; fails after 60 s.</summary>
	public void RunUntil(Func<bool> condition, string what)
	{
		var deadline = DateTime.UtcNow.AddSeconds(60);
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < deadline, "timed out waiting for " + what);
			Engine.Step(Program.FrameTime);
			Thread.Sleep(1);
		}
	}

	public void Run(float seconds)
	{
		Frames((int)(seconds / Program.FrameTime));
	}

	public string Do(string command)
	{
		return Commands.Run(command, out _);
	}

	/// <summary>The text shown at an active object's path.</summary>
	public static string Text(string path)
	{
		return Find(path).GetComponent<UnityEngine.UI.Text>().text;
	}

	public static GameObject Find(string path)
	{
		var found = GameObject.Find(path);
		return found != null && Commands.ActiveInHierarchy(found) ? found : null;
	}

	public void Dispose()
	{
		Engine.Reset(Path.GetTempPath());
		Server?.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
