// The start: does the engine's part. It loads scene 0, runs frames in real time, and takes the
// player's typed commands from standard input, one a line (see README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	public const float FrameTime = 1f / 30f;

	public static void Main()
	{
		Scenes.Install();
		Engine.LoadLevel(0);
		Run(0.5f);
		// Frames go on while the player thinks; each typed line is taken between two frames.
		var lines = new BlockingCollection<string>();
		new Thread(() => { for (string l; (l = Console.ReadLine()) != null;) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		while (!Engine.QuitRequested && !lines.IsCompleted)
		{
			if (!lines.TryTake(out string line, (int)(FrameTime * 1000)))
			{
				Engine.Frame(FrameTime);
				continue;
			}
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			Command(line.Trim());
			Run(0.3f);
		}
		Engine.OnApplicationQuit();
	}

	/// <summary>Runs frames for that many seconds of real time, so that answers from the servers arrive.</summary>
	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds && !Engine.QuitRequested; t += FrameTime)
		{
			Engine.Frame(FrameTime);
			Thread.Sleep((int)(FrameTime * 1000));
		}
	}

	public static void Command(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string verb = words[0], name = words.Length > 1 ? words[1] : string.Empty, rest = words.Length > 2 ? words[2] : string.Empty;
		try
		{
			switch (verb)
			{
				case "call": CallMethod(name, words.Length > 2 ? rest : null); break;
				case "tap": Tap(Find(line.Substring(4).Trim())); break;
				case "type": Find(name).GetComponent<UIInput>().value = rest; break;
				case "set": Set(Find(name), rest); break;
				case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name)); Engine.Frame(FrameTime); break;
				case "swipe": Swipe(name == "left" ? -200 : 200); break;
				case "wait": Run(float.Parse(name, CultureInfo.InvariantCulture)); break;
				case "show": Show(); break;
				default: Console.WriteLine("unknown command: " + verb); break;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is NullReferenceException || e is FormatException)
		{
			Console.WriteLine("cannot " + line + ": " + e.Message);
		}
	}

	/// <summary>An object on the screen (else an active one) with that name, or else with that tag.</summary>
	public static GameObject Find(string name)
	{
		List<GameObject> shown = InOrder().Where(Visible).Concat(InOrder().Where(o => o.activeInHierarchy)).ToList();
		GameObject found = shown.FirstOrDefault(o => o.name == name) ?? shown.FirstOrDefault(o => o.CompareTag(name));
		if (found == null) throw new ArgumentException("no active object named " + name);
		return found;
	}

	/// <summary>As an NGUI button's On Click: the method on the active component of that type.</summary>
	public static void CallMethod(string target, string argument)
	{
		string typeName = target.Substring(0, target.LastIndexOf('.')), methodName = target.Substring(target.LastIndexOf('.') + 1);
		Component component = Engine.SceneObjects().Where(o => o.activeInHierarchy)
			.SelectMany(Engine.Components).FirstOrDefault(c => c.GetType().Name == typeName && (!(c is Behaviour b) || b.enabled));
		if (component == null) throw new ArgumentException("no active " + typeName);
		MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (argument == null ? 0 : 1));
		if (method == null) throw new ArgumentException(typeName + " has no " + methodName);
		object[] args = argument == null ? new object[0] : new[] { Convert(argument, method.GetParameters()[0].ParameterType) };
		Engine.Call(component, methodName, args);
	}

	private static object Convert(string value, Type type)
	{
		if (type == typeof(GameObject))
			return Engine.SceneObjects().Where(o => o.name == value).OrderBy(o => o.activeInHierarchy ? 0 : 1).FirstOrDefault() ?? throw new ArgumentException("no object named " + value);
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	/// <summary>A click on the object's collider: the button down, then up (NGUI's OnClick).</summary>
	public static void Tap(GameObject target)
	{
		Engine.Mouse(true, new Vector3(640, 360), target);
		Engine.Frame(FrameTime);
		Engine.Mouse(false, new Vector3(640, 360), target);
		Engine.Frame(FrameTime);
		if (target.activeInHierarchy) Engine.Send(target, "OnClick");
	}

	private static void Swipe(float dx)
	{
		Engine.Mouse(true, new Vector3(640 - dx / 2, 360), null);
		Engine.Frame(FrameTime);
		Engine.Mouse(false, new Vector3(640 + dx / 2, 360), null);
		Engine.Frame(FrameTime);
	}

	private static void Set(GameObject target, string value)
	{
		UISlider slider = target.GetComponent<UISlider>();
		if (slider != null) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
		else target.GetComponent<UIToggle>().value = bool.Parse(value);
	}

	/// <summary>
	/// Shown: active, and not inside a panel whose tween has slid it out (or not yet in).
	/// </summary>
	static bool Visible(GameObject o)
	{
		for (Transform t = o.transform; t != null; t = t.parent)
		{
			UITweener tween = t.gameObject.GetComponent<UITweener>();
			if (t.name.Contains("Panel") && tween != null && !tween.forward) return false;
		}
		return o.activeInHierarchy;
	}

	/// <summary>The scene's objects, each followed by its children in their order.</summary>
	static IEnumerable<GameObject> InOrder()
	{
		return Engine.SceneObjects().Where(o => o.transform.parent == null).SelectMany(Tree);
	}

	static IEnumerable<GameObject> Tree(GameObject o)
	{
		return new[] { o }.Concat(Enumerable.Range(0, o.transform.childCount).SelectMany(i => Tree(o.transform.GetChild(i).gameObject)));
	}

	/// <summary>Every text, text input and picture on the screen, then the open panels.</summary>
	public static void Show()
	{
		foreach (GameObject o in InOrder().Where(Visible))
		{
			Sprite sprite = o.GetComponent<SpriteRenderer>()?.sprite;
			string text = o.GetComponent<TextMesh>()?.text ?? o.GetComponent<UILabel>()?.text ?? o.GetComponent<UIInput>()?.value ?? (sprite != null ? "[" + sprite.name + "]" : null);
			if (!string.IsNullOrEmpty(text)) Console.WriteLine((o.transform.parent != null ? o.transform.parent.name + "/" : "") + o.name + ": " + text.Replace("\n", " | "));
		}
		Console.WriteLine("panels: " + string.Join(", ", InOrder().Where(o => Visible(o) && o.name.Contains("Panel")).Select(o => o.name)));
	}
}
