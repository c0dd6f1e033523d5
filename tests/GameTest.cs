using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

// Starts the game as the host example does (Root with Game, Story, ThirdPartyPlugin, NetTime), with a
// fresh data folder and the server stand-in on a local port, and drives it frame by frame.
public abstract class GameTest : IDisposable
{
	static GameServer server;
	protected static string serverData;
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected const float Step = 1f / 30f;

	protected GameTest()
	{
		if (server == null)
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			server = GameServer.Start("http://127.0.0.1:" + port + "/", serverData = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N")));
			Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
		}
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA", dataDir);
		EngineHost.Reset();
		Game.handle = null;
		Global.Host = null;
		Global.Challengers.Clear();
		Global.ArenaRank.Clear();
		Global.Announcement = string.Empty;
		NetTime.Code = 0;
		Battle.TimeScale = 1;
		foreach (var name in new[] { "muteSound", "muteMusic" })
			typeof(Global).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		RookieGuide.Init();
	}

	// Boots the game and waits on the title screen.
	protected void Boot()
	{
		var root = new GameObject("Root");
		root.AddComponent<Game>();
		root.AddComponent<Story>();
		root.AddComponent<ThirdPartyPlugin>();
		root.AddComponent<NetTime>();
		RunUntil(() => Screen("Login") && Global.Host != null && NetTime.Code != 0);
	}

	protected bool Screen(string scene)
	{
		return Game.CurrentSceneName == scene && Game.CurrentScene.Loaded && !LgLoading.IsVisible;
	}

	protected void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += Step)
			Frame();
	}

	// One frame; right after a level loads (a new Main Camera), the test builds the objects its engine
	// scene would hold.
	Camera levelCamera;
	protected virtual void BuildLevel(string name)
	{
		if (name == "lobby")
			new GameObject("root").transform.parent = new GameObject("SceneRoot") { transform = { parent = new GameObject("xuanguan").transform } }.transform;
	}

	protected virtual void Frame()
	{
		EngineHost.Frame(Step);
		if (Camera.main != levelCamera && (levelCamera = Camera.main) != null)
			BuildLevel(Application.loadedLevelName);
	}

	// Runs frames until the condition holds, giving background requests real time to answer.
	protected void RunUntil(Func<bool> condition, float seconds = 20f)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				throw new TimeoutException("condition not met; errors: " + string.Join("\n", EngineHost.Errors));
			Frame();
			Thread.Sleep(1);
		}
	}

	// Runs frames for the given real time, as a player waiting.
	protected void Wait(float seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		RunUntil(() => clock.Elapsed.TotalSeconds >= seconds);
	}

	protected GameObject Find(string path)
	{
		var parts = path.Split(new[] { '/' }, 2);
		var top = EngineHost.Roots.FirstOrDefault(g => g.activeSelf && (g.name == parts[0] || g.name == parts[0] + "(Clone)"));
		var t = top == null || parts.Length == 1 ? top?.transform : top.transform.Find(parts[1]);
		return t != null && t.gameObject.activeSelf ? t.gameObject : null;
	}

	// Taps an active object as a finger would, then lets a second of frames run.
	protected void Tap(string path)
	{
		var go = Find(path);
		if (go == null)
			throw new InvalidOperationException("no active object " + path);
		UICamera.Tap(go);
		Run(1f);
	}

	// The player's save as the game last wrote it.
	protected static Common.PlayerInfo Saved()
	{
		Common.PlayerInfo p;
		AnalogServer.ReadObjectFromCache(out p);
		return p;
	}

	protected string Label(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	public void Dispose()
	{
		EngineHost.Reset();
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}
}
