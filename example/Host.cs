// The host example: does the engine's part of starting the game and no more. It creates the boot
// object Root as the boot scene holds it, runs frames, takes typed lines as the player's input and
// prints the current screen as text.
//   tap PATH | type PATH TEXT | key Escape | wait SECONDS | show | quit
// PATH starts at a root object's name, e.g. Login_UI/Camera/Anchor/Panel/Start.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

static class Host
{
	const float Step = 1f / 30f;

	static void Main()
	{
		var root = new GameObject("Root");
		var game = root.AddComponent<Game>();
		// The boot scene's language; GAME_LANGUAGE names another (SimplifiedChinese, Chinese, English).
		var language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
		if (!string.IsNullOrEmpty(language))
			game.language = (GCore.Language)Enum.Parse(typeof(GCore.Language), language, true);
		root.AddComponent<Story>();
		root.AddComponent<ThirdPartyPlugin>();
		root.AddComponent<NetTime>();
		Run(1f);
		Console.Write(ShowScreen());
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			string verb = words[0].ToLowerInvariant(), arg = words.Length > 1 ? words[1] : "";
			if (verb == "quit")
				break;
			if (verb == "show")
			{
				Console.Write(ShowScreen());
				continue;
			}
			if (verb == "wait")
			{
				Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				Console.Write(ShowScreen());
				continue;
			}
			KeyCode key;
			if (verb == "key" && Enum.TryParse(arg, true, out key))
				EngineHost.PressKey(key);
			else if (verb == "tap" || verb == "type")
			{
				var go = Find(arg);
				if (go == null)
				{
					Console.WriteLine("no active object " + arg);
					continue;
				}
				if (verb == "tap")
					UICamera.Tap(go);
				else
					go.GetComponent<UIInput>().value = words.Length > 2 ? words[2] : "";
			}
			else
			{
				Console.WriteLine("commands: tap PATH | type PATH TEXT | key NAME | wait SECONDS | show | quit");
				continue;
			}
			Run(1f);
			Console.Write(ShowScreen());
		}
	}

	// Runs frames in real time, as the engine would.
	static void Run(float seconds)
	{
		for (float t = 0; t < seconds && !EngineHost.QuitRequested; t += Step)
		{
			EngineHost.Frame(Step);
			Thread.Sleep((int)(Step * 1000));
		}
	}

	static GameObject Find(string path)
	{
		var parts = path.Split(new[] { '/' }, 2);
		var top = EngineHost.Roots.FirstOrDefault(g => g.activeSelf && (g.name == parts[0] || g.name == parts[0] + "(Clone)"));
		if (top == null || parts.Length == 1)
			return top;
		var t = top.transform.Find(parts[1]);
		return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
	}

	static string ShowScreen()
	{
		var sb = new StringBuilder("--- " + Game.CurrentSceneName + " ---\n");
		foreach (var go in EngineHost.Roots.Where(g => g.activeSelf && (g.transform.Find("Camera") != null || g.GetComponentsInChildren<UIWidget>().Length > 0)).ToList())
			Print(go.transform, "", sb);
		return sb.ToString();
	}

	static void Print(Transform t, string indent, StringBuilder sb)
	{
		if (!t.gameObject.activeSelf)
			return;
		sb.Append(indent).Append(t.name);
		var label = t.GetComponent<UILabel>();
		if (label != null)
			sb.Append(" \"").Append(label.text).Append('"');
		var sprite = t.GetComponent<UISprite>();
		if (sprite != null)
			sb.Append(" [").Append(sprite.spriteName).Append(']');
		var toggle = t.GetComponent<UIToggle>();
		if (toggle != null)
			sb.Append(toggle.value ? " (on)" : " (off)");
		var slider = t.GetComponent<UISlider>();
		if (slider != null)
			sb.Append(" (").Append(slider.value.ToString("0.##")).Append(')');
		var input = t.GetComponent<UIInput>();
		if (input != null)
			sb.Append(" <").Append(input.value).Append('>');
		sb.Append('\n');
		var list = t.GetComponent<UITextList>();
		if (list != null)
			foreach (var line in list.lines)
				sb.Append(indent).Append("  | ").Append(line).Append('\n');
		foreach (Transform child in t)
			Print(child, indent + "  ", sb);
	}
}
