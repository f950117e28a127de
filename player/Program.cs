// The stand-in Unity player: registers the game's scenes, loads "Menu" and runs the frame loop on commands read
// from standard input: tap NAME, key NAME, wait SECONDS, pause, resume, show. End of input or Quit ends it.
using System;
using System.Text;
using UnityEngine;

public static class Program
{
	public static void RegisterScenes()
	{
		EngineLoop.RegisterScene("Menu", MenuScene.Load);
		EngineLoop.RegisterScene("Loading", GameScene.LoadLoading);
		EngineLoop.RegisterScene("InGame", GameScene.Load);
	}

	public static void Start()
	{
		EngineLoop.Reset();
		RegisterScenes();
		EngineLoop.LoadScene("Menu");
		EngineLoop.Frame();
	}

	public static int Main()
	{
		Start();
		string line;
		// QuitRequested is checked before the next read, so a Quit ends the loop without consuming
		// another line.
		while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// Splits into at most two parts: the command, then the rest as one argument, so "tap
			// Play Button" looks for "Play Button".
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			// A blank line trims to "" and splits into one empty word. It is skipped, as are lines
			// starting with #.
			if (words[0].Length == 0 || words[0].StartsWith("#"))
				continue;
			string argument = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "tap":
					if (!Tap(argument))
						Console.WriteLine("> no active object named " + argument);
					break;
				case "key":
					KeyCode key;
					if (Enum.TryParse(argument, out key))
						Key(key);
					else
						Console.WriteLine("> unknown key " + argument);
					break;
				case "wait":
					float seconds;
					// Invariant culture, so "0.5" means half a second whatever the machine's
					// locale.
					if (float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
						EngineLoop.RunSeconds(seconds);
					else
						Console.WriteLine("> not a number of seconds: " + argument);
					break;
				case "pause":
				case "resume":
					// Both commands send the pause event, true only for "pause", then run a frame
					// so its effects show.
					EngineLoop.SendApplicationPause(words[0] == "pause");
					EngineLoop.Frame();
					break;
				case "show":
					Console.Write(Show());
					break;
				default:
					Console.WriteLine("> commands: tap NAME, key NAME, wait SECONDS, pause, resume, show");
					break;
			}
		}
		// Reached on end of input and on Quit alike, so preferences are saved either way.
		PlayerPrefs.Save();
		return 0;
	}

	// A tap on a button, as NGUI's camera sends it: OnClick to the active object of that name, then a frame.
	public static bool Tap(string name)
	{
		GameObject target = GameObject.Find(name);
		if (target == null)
			return false;
		EngineLoop.PressMouse();
		target.SendMessage("OnClick");
		EngineLoop.Frame();
		return true;
	}

	public static void Key(KeyCode key)
	{
		EngineLoop.PressKey(key);
		EngineLoop.Frame();
	}

	// What the screen shows: the active objects, their texts, sprites, rotations and water fill.
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("scene " + Application.loadedLevelName);
		foreach (GameObject go in EngineLoop.Objects)
			if (go.transform.parent == null && go.activeInHierarchy)
				Describe(go.transform, 0, text);
		return text.ToString();
	}

	static void Describe(Transform t, int depth, StringBuilder text)
	{
		// An inactive child is left out together with its whole subtree.
		if (!t.gameObject.activeSelf)
			return;
		text.Append(' ', depth * 2).Append(t.name);
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.text.Length > 0)
			text.Append(" \"").Append(label.text).Append('"');
		UISprite sprite = t.GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
			text.Append(" [").Append(sprite.spriteName).Append(sprite.enabled ? "" : " hidden").Append(']');
		// Rotations under 0.01 degree are not printed; others are rounded to whole degrees.
		if (Math.Abs(t.localEulerAngles.z) > 0.01f)
			text.Append(" z=").Append(Math.Round(t.localEulerAngles.z));
		EnergyBar bar = t.GetComponent<EnergyBar>();
		if (bar != null && bar.valueCurrent > 0)
			text.Append(" water=").Append(bar.valueCurrent);
		text.AppendLine();
		foreach (Transform child in t)
			Describe(child, depth + 1, text);
	}
}
