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
			case "tap":
				return parts.Length > 1 ? Tap(parts[1]) : "usage: tap PATH";
			case "type":
				return parts.Length > 1 ? Type(parts[1], parts.Length > 2 ? parts[2] : string.Empty) : "usage: type PATH TEXT";
			case "call":
				if (parts.Length < 3) { return "usage: call PATH METHOD [ARGS]"; }
				var rest = parts[2].Split(' ', StringSplitOptions.RemoveEmptyEntries);
				return Call(parts[1], rest[0], rest.Skip(1).ToArray());
			default:
				return "commands: tap PATH, type PATH TEXT, call PATH METHOD [ARGS], wait SECONDS, screen, quit";
		}
	}

	public static string Tap(string path)
	{
		var target = GameObject.Find(path);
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
		var target = GameObject.Find(path);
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

	public static string Call(string path, string method, string[] args)
	{
		var target = GameObject.Find(path);
		if (target == null) { return "no active object " + path; }
		foreach (var component in target.GetComponents<MonoBehaviour>())
		{
			var info = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
				.FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
			if (info == null) { continue; }
			var values = info.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
			info.Invoke(component, values);
			return "called " + component.GetType().Name + "." + method;
		}
		return "no method " + method + " at " + path;
	}

	static object Parse(string text, System.Type type)
	{
		if (type.IsEnum) { return Enum.Parse(type, text); }
		return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
	}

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
