// Stands in for the game's server (the /ServerPayment/ web service): answers the game's requests from its own small state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class GameServer
{
	class Player
	{
		public string Name = "", Country = "", Challenger = "";
		public int Gold = -1, Level = -1, Rank, Beaten;
		public string[] Pets = { "0", "0", "0" };
		public List<string> Notes = new List<string>();
	}

	const string DefaultBulletin = "Welcome back! Have fun with your pets today.";
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	string file, novaDay = "", novaName = "";
	int novaCount;
	Thread thread;

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8080/", args.Length > 1 ? args[1] : "data");
		Console.WriteLine("Game server stand-in listening");
		Thread.Sleep(Timeout.Infinite);
	}

	public static GameServer Start(string prefix, string dataDir)
	{
		GameServer s = new GameServer();
		Directory.CreateDirectory(dataDir);
		s.file = Path.Combine(dataDir, "server.txt");
		if (File.Exists(s.file)) s.Load();
		s.listener.Prefixes.Add(prefix);
		s.listener.Start();
		s.thread = new Thread(s.Loop) { IsBackground = true };
		s.thread.Start();
		return s;
	}

	public void Stop()
	{
		listener.Close();
		thread.Join();
	}

	void Loop()
	{
		while (true)
		{
			HttpListenerContext c;
			try { c = listener.GetContext(); } catch (Exception) { return; }
			string reply;
			int status = 200;
			try { reply = Answer(c.Request); }
			catch (Exception e) { Console.Error.WriteLine(c.Request.Url + " " + e.Message); reply = null; status = 500; }
			byte[] body = Encoding.UTF8.GetBytes(reply == null ? "" : Uri.EscapeDataString(reply));
			c.Response.StatusCode = reply == null ? Math.Max(status, 404) : 200;
			c.Response.ContentType = "text/plain; charset=utf-8";
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}
	}

	string Answer(HttpListenerRequest r)
	{
		Dictionary<string, string> q = Parse(r.Url.Query.TrimStart('?'));
		if (r.HasEntityBody)
			foreach (var kv in Parse(new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd())) q[kv.Key] = kv.Value;
		string A(string key) => q.TryGetValue(key, out string v) ? v : "";
		if (A("username") != "") P(A("user")).Name = A("username");
		string today = DateTime.Now.ToString("yyyy-M-d"), reply = "";
		switch (r.Url.AbsolutePath)
		{
			case "/ServerPayment/time": return today;
			case "/ServerPayment/getBulletinEditor":
				string bulletin = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "bulletin.txt");
				return File.Exists(bulletin) ? File.ReadAllText(bulletin).Trim() : DefaultBulletin;
			case "/ServerPayment/getUserText": return string.Join("|", P(A("speakerid")).Notes.Select(t => A("speakerid") + "#" + t));
			case "/ServerPayment/setFeedBack": P(A("speakerid")).Notes.Add(A("text")); break;
			case "/ServerPayment/share":
				P(A("user")).Gold = Math.Max(P(A("user")).Gold, int.Parse(A("bonus")));
				reply = Ranks(p => p.Gold);
				break;
			case "/ServerPayment/rank": return Ranks(p => p.Gold);
			case "/ServerPayment/shareguesscup":
				P(A("user")).Level = Math.Max(P(A("user")).Level, int.Parse(A("level")));
				reply = Ranks(p => p.Level);
				break;
			case "/ServerPayment/rankguesscup": return Ranks(p => p.Level);
			case "/ServerPayment/get_nova": return novaDay == today ? novaName + "$" + novaCount : "";
			case "/ServerPayment/select_pet":
				Player sel = Arena(A("user"));
				sel.Country = A("country");
				sel.Pets = new[] { A("usingPet0"), A("usingPet1"), A("usingPet2") };
				break;
			case "/ServerPayment/challenge":
				Player me = Arena(A("user"));
				if (r.HttpMethod != "POST")
				{
					reply = me.Rank + "$" + me.Beaten + "$" + me.Challenger + "$" + me.Name + "|" + string.Join(";",
						players.Where(p => Team(p.Value) && p.Value.Rank < me.Rank).OrderByDescending(p => p.Value.Rank).Take(5).Select(p => Entry(p.Key, p.Value)));
					break;
				}
				me.Country = A("country");
				me.Pets = new[] { A("usingPet0"), A("usingPet1"), A("usingPet2") };
				if (A("lose") == "0" && players.TryGetValue(A("targ"), out Player t) && t.Rank > 0 && t.Rank < me.Rank)
				{
					int climb = me.Rank - t.Rank;
					t.Rank = me.Rank;
					me.Rank -= climb;
					t.Beaten++;
					t.Challenger = me.Name;
					if (novaDay != today || climb > novaCount) { novaDay = today; novaName = me.Name; novaCount = climb; }
				}
				reply = string.Join(";", players.Where(p => Team(p.Value)).OrderBy(p => p.Value.Rank).Select(p => Entry(p.Key, p.Value)));
				break;
			case "/ServerPayment/exchange":
				// codes.txt: one code a line, a space, its gift; redeemed.txt: "user code" lines, each code once per user.
				string codes = Path.Combine(Path.GetDirectoryName(file), "codes.txt"), redeemed = Path.Combine(Path.GetDirectoryName(file), "redeemed.txt");
				string gift = File.Exists(codes) ? File.ReadAllLines(codes).Select(l => l.Split(new[] { ' ' }, 2)).Where(f => f.Length == 2 && f[0] == A("code"))
					.Select(f => f[1]).FirstOrDefault() : null;
				if (gift == null || File.Exists(redeemed) && File.ReadAllLines(redeemed).Contains(A("user") + " " + A("code"))) return "";
				File.AppendAllText(redeemed, A("user") + " " + A("code") + "\n");
				return gift;
			case "/ServerPayment/verify": return "0";
			case "/ServerPayment/shareaward": case "/ServerPayment/cypaymobile": case "/ServerPayment/mmiap": break;
			default: return null;
		}
		Save();
		return reply;
	}

	Player P(string id)
	{
		if (!players.TryGetValue(id, out Player p)) players[id] = p = new Player();
		return p;
	}

	Player Arena(string id)
	{
		Player p = P(id);
		if (p.Rank == 0) p.Rank = players.Values.Max(x => x.Rank) + 1;
		return p;
	}

	// Only players who sent their team (select_pet or a PK result) are shown to others.
	static bool Team(Player p) => p.Rank > 0 && p.Pets[0] != "0";

	string Ranks(Func<Player, int> score) => string.Join("|", players.Where(p => score(p.Value) >= 0).OrderByDescending(p => score(p.Value))
		.Select(p => p.Key + ";" + p.Value.Name + ";" + score(p.Value)));

	static string Entry(string id, Player p) => id + "$" + p.Name + "$" + p.Country + "$" + p.Rank + "$" + string.Join("$", p.Pets);

	static Dictionary<string, string> Parse(string s)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		foreach (string pair in s.Split('&', ';'))
		{
			int i = pair.IndexOf('=');
			if (i > 0) d[Uri.UnescapeDataString(pair.Substring(0, i).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
		}
		return d;
	}

	static string Line(IEnumerable<string> fields) => string.Join(" ", fields.Select(Uri.EscapeDataString));

	void Save()
	{
		File.WriteAllLines(file, new[] { Line(new[] { novaDay, novaName, novaCount.ToString() }) }.Concat(players.Select(p => Line(new[] { p.Key, p.Value.Name,
			p.Value.Country, p.Value.Challenger, p.Value.Gold.ToString(), p.Value.Level.ToString(), p.Value.Rank.ToString(), p.Value.Beaten.ToString() }
			.Concat(p.Value.Pets).Concat(p.Value.Notes)))));
	}

	void Load()
	{
		string[][] lines = File.ReadAllLines(file).Select(l => l.Split(' ').Select(Uri.UnescapeDataString).ToArray()).ToArray();
		novaDay = lines[0][0];
		novaName = lines[0][1];
		novaCount = int.Parse(lines[0][2]);
		foreach (string[] f in lines.Skip(1))
			players[f[0]] = new Player { Name = f[1], Country = f[2], Challenger = f[3], Gold = int.Parse(f[4]), Level = int.Parse(f[5]),
				Rank = int.Parse(f[6]), Beaten = int.Parse(f[7]), Pets = f.Skip(8).Take(3).ToArray(), Notes = f.Skip(11).ToList() };
	}
}
