// The start: a console program that plays the Unity player's part. It starts the game-server stand-in
// on 127.0.0.1, builds the boot level, runs frames and then reads one command a line from standard input:
// wait [N], show, click NAME, tap [X Y], drag X1 Y1 X2 Y2, type NAME TEXT, quit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// The most frames that a plain `wait` runs.
	/// </summary>
	public const int MaxWaitFrames = 3000;

	static GameServer _server;

	public static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		Start();
		try
		{
			string line;
			while (!UnityHost.quitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
				{
					continue;
				}
				Console.WriteLine("> " + line);
				if (line == "quit")
				{
					break;
				}
				Console.Write(Run(line));
			}
		}
		finally
		{
			Stop();
		}
		return 0;
	}

	/// <summary>
	/// Starts the game-server stand-in, points GAME_SERVER at it, builds the boot level and runs
	/// frames until the boot has settled.
	/// </summary>
	public static void Start()
	{
		// The server's state is kept beside the game's saved data, so a user stays known from run to run.
		_server = GameServer.Start(null, System.IO.Path.Combine(Application.persistentDataPath, "GameServer.json"));
		Environment.SetEnvironmentVariable("GAME_SERVER", _server.baseUrl);
		Levels.BuildBoot();
		Wait(MaxWaitFrames);
	}

	public static void Stop()
	{
		_server.Stop();
	}

	/// <summary>
	/// Runs one command and gives what it prints.
	/// </summary>
	public static string Run(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
		case "wait":
			int frames;
			Wait(int.TryParse(rest, out frames) ? frames : MaxWaitFrames, rest.Length > 0);
			return string.Empty;
		case "show":
			return Show();
		case "click":
			return Click(rest);
		case "tap":
			return Tap(rest);
		case "drag":
			return Drag(rest);
		case "type":
			return Type(rest);
		default:
			return "unknown command: " + words[0] + "\n";
		}
	}

	/// <summary>
	/// Runs the given number of frames; a plain wait stops early once nothing is pending.
	/// </summary>
	public static void Wait(int frames, bool exact = false)
	{
		for (int i = 0; i < frames && !UnityHost.quitRequested; ++i)
		{
			if (!exact && i > 0 && UnityHost.isIdle && !UITweener.anyCallbackPending)
			{
				break;
			}
			UnityHost.Frame();
		}
	}

	/// <summary>
	/// The active objects as a tree, with what each widget shows.
	/// </summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		foreach (GameObject root in UnityHost.rootObjects.ToList())
		{
			Show(root.transform, 0, text);
		}
		return text.ToString();
	}

	static void Show(Transform transform, int depth, StringBuilder text)
	{
		GameObject go = transform.gameObject;
		if (!go.activeSelf)
		{
			return;
		}
		text.Append(' ', depth * 2).Append(go.name);
		foreach (Component component in go.GetComponents<Component>())
		{
			if (component is UILabel)
			{
				text.Append(" [label: ").Append(((UILabel)component).text).Append(']');
			}
			else if (component is UISprite)
			{
				text.Append(" [sprite: ").Append(((UISprite)component).spriteName).Append(']');
			}
			else if (component is UIInput)
			{
				text.Append(" [input: ").Append(((UIInput)component).text).Append(']');
			}
			else if (component is UICheckbox)
			{
				text.Append(" [checkbox: ").Append(((UICheckbox)component).isChecked ? "on" : "off").Append(']');
			}
		}
		text.Append('\n');
		for (int i = 0; i < transform.childCount; ++i)
		{
			Show(transform.GetChild(i), depth + 1, text);
		}
	}

	/// <summary>
	/// The active object of that name, or whose path ends with it; the latest made where several fit.
	/// </summary>
	public static GameObject Find(string name)
	{
		GameObject found = null;
		foreach (GameObject root in UnityHost.rootObjects.ToList())
		{
			Find(root.transform, string.Empty, name, ref found);
		}
		return found ?? FindByLabel(name);
	}

	/// <summary>
	/// Where no name fits: the button whose label shows that text, as a user picks one of many copies of a
	/// button or row: the object under the label that takes the tap (an enabled collider, NGUI's touch target) in the
	/// nearest part around the label that holds one, a button within that part before the part's own; else the label's own.
	/// </summary>
	static GameObject FindByLabel(string text)
	{
		UILabel label = UnityHost.rootObjects.ToList()
			.SelectMany(root => root.GetComponentsInChildren<UILabel>())
			.LastOrDefault(each => each.gameObject.activeInHierarchy && each.text == text);
		if (label == null)
		{
			return null;
		}
		for (Transform each = label.transform; each.parent != null; each = each.parent)
		{
			Collider found = each.gameObject.GetComponentsInChildren<Collider>().Where(c => c.enabled).OrderBy(c => c.transform == each).FirstOrDefault();
			if (found != null)
			{
				return found.gameObject;
			}
		}
		return label.gameObject;
	}

	static void Find(Transform transform, string path, string name, ref GameObject found)
	{
		if (!transform.gameObject.activeSelf)
		{
			return;
		}
		path = path + "/" + transform.name;
		if (transform.name == name || path.EndsWith("/" + name))
		{
			found = transform.gameObject;
		}
		for (int i = 0; i < transform.childCount; ++i)
		{
			Find(transform.GetChild(i), path, name, ref found);
		}
	}

	/// <summary>
	/// What a tap on that object does in NGUI: OnPress(true), OnPress(false), OnClick; then waits.
	/// </summary>
	static string Click(string name)
	{
		GameObject go = Find(name);
		if (go == null)
		{
			return "no such object: " + name + "\n";
		}
		// NGUI's UICamera sends a tap's messages in its Update.
		UnityHost.Frame(() => UICamera.SimulateClick(go));
		Wait(MaxWaitFrames);
		return string.Empty;
	}

	/// <summary>
	/// A finger tap on the screen, at its centre by default, as FingerGestures reports it; then waits.
	/// </summary>
	static string Tap(string rest)
	{
		string[] xy = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		Vector2 position = xy.Length == 2
			? new Vector2(float.Parse(xy[0]), float.Parse(xy[1]))
			: new Vector2(Screen.width / 2f, Screen.height / 2f);
		// The finger is down for one frame, as FingerGestures and Unity's mouse state both see it.
		Input.SetMouseButton(0, true, position);
		FingerGestures.SimulateTap(position);
		UnityHost.Frame();
		Input.SetMouseButton(0, false, position);
		Wait(MaxWaitFrames);
		return string.Empty;
	}

	/// <summary>
	/// A finger put down at one screen point, moved to another and lifted, as FingerGestures and NGUI's UI camera
	/// report it; then waits.
	/// </summary>
	static string Drag(string rest)
	{
		float[] xy = Array.ConvertAll(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), float.Parse);
		if (xy.Length != 4)
		{
			return "usage: drag X1 Y1 X2 Y2\n";
		}
		FingerGestures.FingerMoveEventHandler move = (finger, position) => UICamera.SimulateTouch(position, null);
		UICamera.SimulateTouch(new Vector2(xy[0], xy[1]), true);
		FingerGestures.OnFingerMove += move;
		FingerGestures.SimulateSwipe(new Vector2(xy[0], xy[1]), new Vector2(xy[2], xy[3]), 0.5f);
		FingerGestures.OnFingerMove -= move;
		UICamera.SimulateTouch(new Vector2(xy[2], xy[3]), false);
		Wait(MaxWaitFrames);
		return string.Empty;
	}

	/// <summary>
	/// Sets that UIInput's text and submits it as NGUI does; then waits.
	/// </summary>
	static string Type(string rest)
	{
		string[] words = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		GameObject go = words.Length > 0 ? Find(words[0]) : null;
		UIInput input = go != null ? go.GetComponents<UIInput>().FirstOrDefault() : null;
		if (input == null)
		{
			return "no such object: " + (words.Length > 0 ? words[0] : string.Empty) + "\n";
		}
		UICamera.SimulateType(go, words.Length > 1 ? words[1] : string.Empty);
		Wait(MaxWaitFrames);
		return string.Empty;
	}
}
