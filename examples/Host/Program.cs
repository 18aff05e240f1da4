using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part. It loads scene 0, runs 30 frames a second and takes the
/// player's taps as typed commands.
/// </summary>
public static class Program
{
	public const float FrameTime = 1f / 30f;

	public static void Main()
	{
		Console.OutputEncoding = Encoding.UTF8;
		Engine.Reset(Application.persistentDataPath);
		Engine.SceneLoaded += index => Console.WriteLine("scene " + index + " " + SceneData.name[index]);
		Application.logMessageReceived += (condition, stackTrace, type) =>
		{
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			{
				Console.WriteLine("error: " + condition);
			}
		};
		Scenes.Register();
		Engine.LoadScene(SceneData.Splash);

		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) { lines.Add(line); }
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		var clock = Stopwatch.StartNew();
		long frames = 0;
		float waitLeft = 0f;
		while (true)
		{
			if (waitLeft <= 0f && lines.TryTake(out var line))
			{
				var answer = Commands.Run(line, out waitLeft);
				if (answer == null) { return; }
				if (answer.Length > 0) { Console.WriteLine(answer); }
				continue;
			}
			if (waitLeft <= 0f && lines.IsCompleted) { return; }
			Engine.Step(FrameTime);
			waitLeft -= FrameTime;
			frames++;
			var ahead = TimeSpan.FromSeconds(frames * FrameTime) - clock.Elapsed;
			if (ahead > TimeSpan.Zero) { Thread.Sleep(ahead); }
		}
	}
}

/// <summary>
/// The touch screen: tap, type (an InputField's text or a Slider's value), call, wait, screen and quit.
/// </summary>
public static class Commands
{
	/// <summary>Runs one command; null means quit. A wait gives the seconds to run first.</summary>
	public static string Run(string line, out float wait)
	{
		wait = 0f;
		var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) { return string.Empty; }
		switch (parts[0])
		{
			case "quit":
				return null;
			case "wait":
				wait = parts.Length > 1 ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 1f;
				return string.Empty;
			case "screen":
				return Screen();
			case "ray":
				// The physics engine's answer to the game's rays: they hit the collider at PATH (none without one).
				Engine.RayHit = parts.Length > 1 ? Find(parts[1])?.GetComponent<Collider>() : null;
				return "rays hit " + (Engine.RayHit != null ? parts[1] : "nothing");
			case "tap":
				return parts.Length > 1 ? Tap(parts[1]) : "usage: tap PATH";
			case "type":
				return parts.Length > 1 ? Type(parts[1], parts.Length > 2 ? parts[2] : string.Empty) : "usage: type PATH TEXT";
			case "call":
				if (parts.Length < 3) { return "usage: call PATH METHOD [ARGS]"; }
				var rest = parts[2].Split(' ', StringSplitOptions.RemoveEmptyEntries);
				return Call(parts[1], rest[0], rest.Skip(1).ToArray());
			default:
				return "commands: tap PATH, type PATH TEXT, call PATH METHOD [ARGS], ray [PATH], wait SECONDS, screen, quit";
		}
	}

	public static string Tap(string path)
	{
		var target = Find(path);
		if (target == null || !ActiveInHierarchy(target)) { return "no active object " + path; }
		var button = target.GetComponent<Button>();
		if (button != null)
		{
			if (!button.interactable || !button.enabled) { return "not interactable " + path; }
			button.onClick.Invoke();
			return "tapped " + path;
		}
		var toggle = target.GetComponent<Toggle>();
		if (toggle != null && toggle.interactable)
		{
			toggle.isOn = !toggle.isOn;
			return "toggled " + path;
		}
		return "nothing to tap at " + path;
	}

	public static string Type(string path, string text)
	{
		var target = Find(path);
		var slider = target != null ? target.GetComponent<Slider>() : null;
		if (slider != null)
		{
			slider.value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
			return "typed " + path;
		}
		var field = target != null ? target.GetComponent<InputField>() : null;
		if (field == null) { return "no input field " + path; }
		field.text = text;
		return "typed " + path;
	}

	/// <summary>
	/// Runs the method on each component at PATH that has it, of any access, as the engine's messages
	/// (a trigger: ARGS is the other object's PATH) and animation events reach them.
	/// </summary>
	public static string Call(string path, string method, string[] args)
	{
		var target = Find(path);
		if (target == null) { return "no active object " + path; }
		// The arguments are taken before any call, as the engine hands each script the same ones.
		var calls = target.GetComponents<MonoBehaviour>()
			.Select(component => (component, info: component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length)))
			.Where(call => call.info != null)
			.Select(call => (call.component, call.info, values: call.info.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray()))
			.ToList();
		foreach (var (component, info, values) in calls)
		{
			// An exception is logged and play goes on, as in the engine.
			try { info.Invoke(component, values); }
			catch (TargetInvocationException e) { UnityEngine.Debug.LogError(e.InnerException); }
		}
		return calls.Count > 0 ? "called " + string.Join(", ", calls.Select(call => call.component.GetType().Name + "." + method)) : "no method " + method + " at " + path;
	}

	static object Parse(string text, System.Type type)
	{
		if (type.IsEnum) { return Enum.Parse(type, text); }
		if (type == typeof(Vector2))
		{
			var xy = text.Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			return new Vector2(xy[0], xy[1]);
		}
		if (typeof(Component).IsAssignableFrom(type)) { return Find(text)?.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType); }
		return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The object at PATH; "NAME#N/REST" starts from the N-th active object named NAME (in the
	/// order screen lists them), for the objects the game makes under one name.
	/// </summary>
	static GameObject Find(string path)
	{
		var mark = path.Split('#', 2);
		if (mark.Length == 1) { return GameObject.Find(path); }
		var rest = mark[1].Split('/');
		var found = Engine.RootObjects().SelectMany(root => Tree(root.transform))
			.Where(t => t.name == mark[0] && ActiveInHierarchy(t.gameObject)).ElementAtOrDefault(int.Parse(rest[0]) - 1);
		foreach (var name in rest.Skip(1))
		{
			found = found?.Cast<Transform>().FirstOrDefault(t => t.name == name && t.gameObject.activeSelf);
		}
		return found?.gameObject;
	}

	static IEnumerable<Transform> Tree(Transform transform) => new[] { transform }.Concat(transform.Cast<Transform>().SelectMany(Tree));

	/// <summary>The active scene and its active objects, each with its text if it shows one.</summary>
	public static string Screen()
	{
		var output = new StringBuilder("scene " + Engine.ActiveSceneIndex + "\n");
		foreach (var root in Engine.RootObjects())
		{
			Describe(root.transform, root.name, output);
		}
		return output.ToString().TrimEnd();
	}

	static void Describe(Transform transform, string path, StringBuilder output)
	{
		if (!transform.gameObject.activeSelf) { return; }
		var text = transform.GetComponent<Text>();
		output.Append(path);
		if (text != null && !string.IsNullOrEmpty(text.text)) { output.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"'); }
		output.Append('\n');
		foreach (Transform child in transform)
		{
			Describe(child, path + "/" + child.name, output);
		}
	}

	public static bool ActiveInHierarchy(GameObject gameObject)
	{
		for (var transform = gameObject.transform; transform != null; transform = transform.parent)
		{
			if (!transform.gameObject.activeSelf) { return false; }
		}
		return true;
	}
}
