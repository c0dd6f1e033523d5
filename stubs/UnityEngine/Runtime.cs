// Stand-in for the Unity engine (UnityEngine.dll), not the real one: the frame loop (EngineHost), Time, Input, Debug, Application, PlayerPrefs, SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static List<KeyValuePair<string, AsyncOperation>> loads = new List<KeyValuePair<string, AsyncOperation>>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();
		internal static bool building, mouse;
		static Vector3? nextMouse;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static bool QuitRequested;
		public static List<string> Errors = new List<string>();
		public static IEnumerable<GameObject> Roots { get { return objects.Where(g => (object)g.transform.parent == null).ToList(); } }

		public static void PressKey(KeyCode key) { nextKeys.Add(key); }

		// The left mouse button goes down at a screen point for the next frame.
		public static void PressMouse(Vector3 screenPoint) { nextMouse = screenPoint; }

		public static void Frame(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			// Unlike Unity, which reads the real clock, realtimeSinceStartup only advances by the
			// deltaTime each frame is given.
			Time.realtimeSinceStartup += deltaTime;
			keys = nextKeys;
			nextKeys = new HashSet<KeyCode>();
			if (mouse = nextMouse.HasValue) Input.mousePosition = nextMouse.Value;
			nextMouse = null;
			Each("Start", true);
			// FixedUpdate runs once per frame here, not on Unity's fixed timestep, which can call
			// it zero or several times in a frame.
			if (Time.timeScale > 0f) Each("FixedUpdate", false);
			Each("Update", false);
			foreach (var c in coroutines.ToArray())
				if (c.Ready(false)) c.Step();
			Each("LateUpdate", false);
			// Scripts added during the frame start in it, as in the engine, before the end of the frame.
			Each("Start", true);
			foreach (var c in coroutines.ToArray())
				if (c.Ready(true)) c.Step();
			coroutines.RemoveAll(c => c.done);
			foreach (var d in destroys.ToArray())
				if (d.Value <= Time.time)
				{
					destroys.Remove(d);
					Object.DestroyImmediate(d.Key);
				}
			foreach (var l in loads.ToArray())
			{
				loads.Remove(l);
				foreach (var g in Roots)
					if (!g.keep) Object.DestroyImmediate(g);
				new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
				Application.loadedLevelName = l.Key;
				l.Value.isDone = true;
			}
			keys.Clear();
			mouse = false;
		}

		// Calls a callback on every running script: Start on those not started yet, else on those started.
		static void Each(string method, bool start)
		{
			foreach (var m in objects.ToArray().SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToArray())
				if (m.enabledState && !m.destroyed && m.started != start)
				{
					if (start) m.started = true;
					m.Run(method, null, true);
				}
		}

		public static void Reset()
		{
			foreach (var g in objects)
			{
				g.destroyed = true;
				foreach (var c in g.comps) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			destroys.Clear();
			loads.Clear();
			keys.Clear();
			nextKeys.Clear();
			nextMouse = null;
			mouse = false;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Application.loadedLevelName = "";
			QuitRequested = false;
			Errors.Clear();
			PlayerPrefs.prefs = null;
			Resources.cache.Clear();
		}

		internal static void Fail(Exception e)
		{
			Errors.Add(e.ToString());
			Console.Error.WriteLine(e);
		}

		// A component class by simple name: the game's (any other assembly) first, then the engine's.
		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				if (a != typeof(Object).Assembly && (t = a.GetType(name)) != null && typeof(Component).IsAssignableFrom(t)) return types[name] = t;
			t = typeof(Object).Assembly.GetType("UnityEngine." + name);
			if (t != null) types[name] = t;
			return t;
		}
	}

	public static class Time
	{
		public static float deltaTime, time, realtimeSinceStartup, timeScale = 1f;
		public static int frameCount;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool GetKeyDown(KeyCode key) { return EngineHost.keys.Contains(key); }
		/// <summary>
		/// Only the left button is modelled, so any other button index gives false, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.mouse; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message)
		{
			EngineHost.Errors.Add("" + message);
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		/// <summary>
		/// Platform and reachability are fixed values that the stub never updates, unlike Unity,
		/// which reports the running device and network.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName = "";
		public static int targetFrameRate = -1;
		public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); } }

		// The data folder: GAME_DATA, default "data" under the current directory.
		public static string persistentDataPath
		{
			get
			{
				var d = Environment.GetEnvironmentVariable("GAME_DATA");
				return string.IsNullOrEmpty(d) ? Path.Combine(Environment.CurrentDirectory, "data") : d;
			}
		}

		// The level loads at the end of the frame: an empty level holding a Main Camera.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			var op = new AsyncOperation();
			EngineHost.loads.Add(new KeyValuePair<string, AsyncOperation>(levelName, op));
			return op;
		}

		public static void CaptureScreenshot(string filename)
		{
			Directory.CreateDirectory(persistentDataPath);
			// The file written is empty, where Unity saves a picture of the screen.
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new byte[0]);
		}

		/// <summary>
		/// Only a flag is set and the process runs on, whereas Unity closes the player.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	public enum RuntimePlatform { Android = 8, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	// Kept in playerprefs.txt in the data folder, one "type<TAB>key<TAB>value" line each, written on every change.
	public class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> P
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var p = line.Split('\t');
						var v = Regex.Unescape(p[2]);
						prefs[Regex.Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return prefs;
			}
		}

		static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		public static bool HasKey(string key) { return P.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return P.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return P.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return P.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { P[key] = value; Save(); }
		public static void SetFloat(string key, float value) { P[key] = value; Save(); }
		public static void SetString(string key, string value) { P[key] = value; Save(); }
		public static void DeleteKey(string key) { P.Remove(key); Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, P.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Esc(p.Key) + "\t"
				+ Esc(p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}
	}

	public static class SystemInfo
	{
		// A stable id kept in deviceid.txt in the data folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				var f = Path.Combine(Application.persistentDataPath, "deviceid.txt");
				if (!File.Exists(f))
				{
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(f, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(f).Trim();
			}
		}
	}
}
