using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Common;
using Server.SlotMac;
using UnityEngine;
using Xunit;
using Record = Server.SlotMac.Record;

// The lobby's mini games: slot machine, guess the cup, the arena with its PK fight, the rankings.
public class MiniGameTests : GameTest, IDisposable
{
	const string Lobby = "Lobby_UI/Camera/Anchor/Panel/";
	const string Slot = "SlotMachine_UI/Camera/Anchor/";
	const string Guess = "UIRoot/Camera/Anchor/Panel/";
	const string Arena = "Challenge_UI/Camera/Anchor/Panel/Arena/";

	public MiniGameTests()
	{
		SlotMacGlobal.gamblers.Clear();
		GuessCupGlobal.gamblers.Clear();
		Global.Friends.Clear();
		Global.OwnerInfo = null;
		Global.friendsLoaded = false;
	}

	// Teams sent to the server stand-in (shared by the whole run) are withdrawn, so later tests' newcomers find
	// the arena as it was.
	readonly List<string> teams = new List<string>();

	void IDisposable.Dispose()
	{
		foreach (var id in teams)
			Post("select_pet", "user=" + id + "&usingPet0=0&usingPet1=0&usingPet2=0");
		Dispose();
	}

	// A returning player (passed levels and the rest set in the save) goes from the title screen to the lobby.
	void EnterLobby(int passed, Action<PlayerInfo> setup = null)
	{
		Boot();
		for (int i = 1; i <= passed; i++)
			Global.Host.passScenes.Add(new LevelInfo { levelID = (ushort)i, star = 3 });
		setup?.Invoke(Global.Host);
		AnalogServer.WriteObjectToCache(Global.Host);
		Tap("Login_UI/Camera/Anchor/Panel/Start");
		RunUntil(() => Screen("Lobby"));
	}

	protected override void BuildLevel(string name)
	{
		base.BuildLevel(name);
		if (name == "guess")
			BuildGuess();
		else if (name == "battle")
			BuildPk();
	}

	static GameObject Child(GameObject parent, string path)
	{
		foreach (var n in path.Split('/'))
			parent = new GameObject(n) { transform = { parent = parent == null ? null : parent.transform } };
		return parent;
	}

	static void Button(GameObject parent, string name, GameObject target, string function)
	{
		var b = Child(parent, name).AddComponent<UIButtonMessage>();
		b.target = target;
		b.functionName = function;
	}

	// What the guess scene holds: its screen (UIRoot, with the cup maker whose handlers its buttons reach), three
	// cups (on the Player layer, with a collider) on their places in front of the camera with a lid animation, the
	// paths of the three swaps and the bait.
	static void BuildGuess()
	{
		var ui = Child(null, "UIRoot");
		var makers = ui.AddComponent<CupMakers>();
		makers.bait = Child(null, "bait");
		var places = Enumerable.Range(0, 3).Select(i => Child(null, "place" + i).transform).ToArray();
		for (int i = 0; i < 3; i++)
		{
			places[i].position = new Vector3(i - 1, 0, 5);
			var cup = Child(null, "cup" + i).AddComponent<Cup>();
			cup.gameObject.layer = LayerMask.NameToLayer("Player");
			cup.gameObject.AddComponent<Collider>().bounds.size = new Vector3(0.8f, 1, 0.8f);
			cup.uid = i + 1;
			cup.position = places[i];
			Child(cup.gameObject, "lid").AddComponent<Animator>();
			makers.cups.Add(cup);
		}
		foreach (var p in new[] { new[] { 0, 1 }, new[] { 2, 1 }, new[] { 0, 2 } })
			makers.paths.Add(new CupMakers.Path { clockwise = { places[p[0]], places[p[1]] }, counterclockwise = { places[p[1]], places[p[0]] } });
		var panel = Child(ui, "Camera/Anchor/Panel");
		Child(panel, "Label").AddComponent<UILabel>().gameObject.AddComponent<TweenAlpha>();
		foreach (var n in new[] { "LevelLab", "AwardLab", "ConsumeLab", "RemainLab" })
			Child(panel, n).AddComponent<UILabel>();
		Button(panel, "StartBtn", ui, "StartGame");
		Button(panel, "RankBtn", ui, "OnOpenRank");
		Button(panel, "Close", ui, "OnClose");
	}

	// What the battle scene holds for a PK: its screen (with LgPkBattle), the six places of the two teams, the
	// smoke of the fight and the sounds.
	static void BuildPk()
	{
		var ui = Child(null, "PkRoot");
		ui.AddComponent<LgPkBattle>();
		var panel = Child(ui, "Camera/Anchor/Panel");
		var countdown = Child(panel, "Countdown");
		foreach (var n in new[] { "3", "2", "1", "go" })
			Child(countdown, n);
		Child(panel, "MyName/Label").AddComponent<UILabel>();
		Child(panel, "EnName/Label").AddComponent<UILabel>();
		Child(panel, "MyHP").AddComponent<UISlider>();
		Child(panel, "EnHP").AddComponent<UISlider>();
		Button(panel, "SpeedBtn", ui, "OnAccelPlay");
		Child(panel.transform.Find("SpeedBtn").gameObject, "Speed").AddComponent<UILabel>();
		Child(null, "SmokeRoot");
		var spawner = Child(null, "Spawner");
		for (int i = 0; i < 3; i++)
		{
			Child(spawner, "R" + i).AddComponent<MeshRenderer>().transform.position = new Vector3(-3, 0, i);
			Child(spawner, "B" + i).AddComponent<MeshRenderer>().transform.position = new Vector3(3, 0, i);
		}
		Child(null, "BattleResCache").AddComponent<BattleResCache>();
	}

	// A press on a cup where the player sees it; CupMakers.Update picks it.
	void Pick(Cup cup)
	{
		EngineHost.PressMouse(Camera.main.WorldToScreenPoint(cup.transform.position));
		Run(Step);
	}

	void EnterGuessCup(int passed, Action<PlayerInfo> setup)
	{
		EnterLobby(passed, setup);
		Tap(Lobby + "GuessBtn/Background");
		RunUntil(() => Screen("GuessCup") && Find(Guess + "LevelLab") != null && Label(Guess + "LevelLab") != "");
	}

	// Starts a round, watches the cup the bait is shown under and waits until the swaps are over and the player is
	// asked to choose; gives that cup.
	Cup PlayARound()
	{
		UICamera.Tap(Find(Guess + "StartBtn"));
		Assert.Null(Find(Guess + "StartBtn"));
		var lucky = Find("UIRoot").GetComponent<CupMakers>().cups.Single(c => c.IsOpen);
		RunUntil(() => Find(Guess + "Label") != null && Label(Guess + "Label").StartsWith("猜猜肉在哪儿"), 10);
		return lucky;
	}

	// Other players who chose their pets (level << 16 + role) for the arena: they rank above the next newcomer.
	string Rival(string name, int pet)
	{
		string id = "rival-" + name + "-" + Guid.NewGuid().ToString("N");
		teams.Add(id);
		Post("select_pet", "user=" + id + "&username=" + name + "&country=us&usingPet0=" + pet + "&usingPet1=0&usingPet2=0");
		return id;
	}

	void OnTheArenaScreen()
	{
		RunUntil(() => Screen("Challenge") && Find(Arena + "Label") != null && Label(Arena + "Label") != "");
	}

	void EnterArena(Action<PlayerInfo> setup = null)
	{
		EnterLobby(1, setup);
		RunUntil(() => Global.Challengers.Count > 0, 5);
		Tap(Lobby + "PkBtn");
		OnTheArenaScreen();
	}

	// Another player's request to the server stand-in, as their own game would send it.
	static string Post(string path, string form)
	{
		using (var c = new WebClient())
		{
			c.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
			return Uri.UnescapeDataString(c.UploadString(Environment.GetEnvironmentVariable("GAME_SERVER") + "/ServerPayment/" + path, form));
		}
	}

	// The slot machine's dice (Matrix.randInt gives min + the roll): scripted rolls first, then random ones.
	class Dice : System.Random
	{
		readonly Queue<int> rolls;
		public Dice(int[] r) { rolls = new Queue<int>(r); }
		public override int Next(int maxValue) { return rolls.Count > 0 ? rolls.Dequeue() : base.Next(maxValue); }
	}

	static void Roll(params int[] rolls)
	{
		new Matrix();
		typeof(Matrix).GetField("rand", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dice(rolls));
	}

	// Symbols the reel shows from the bottom row up, once it has stopped.
	string[] Reel(int col)
	{
		return Find(Slot + "Panel/View/C" + col).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.OrderBy(t => t.localPosition.y).Select(t => t.GetComponent<UISprite>().spriteName).ToArray();
	}

	[Fact]
	public void ASpinWithTheMaxBetPaysAndSavesTheWinningsAndANamedShareShowsTheRank()
	{
		Post("share", "user=rival-slot-" + Guid.NewGuid().ToString("N") + "&username=Bob&bonus=50");
		EnterLobby(8, p => p.hasMeatCount = 30);
		int gems = Global.Host.gem;
		Tap(Lobby + "SlotM/Background");
		RunUntil(() => Screen("SlotMac"));
		Assert.Equal("30", Label(Slot + "Panel/MyGoldLab"));
		Assert.Null(Find(Slot + "Panel/RankBtn"));
		Tap(Slot + "Panel/SpinBtn");
		Assert.True(LgMessageBox.Visible);
		LgMessageBox.Hide();
		Tap(Slot + "Panel/BetOneBtn");
		Assert.Equal("1", Label(Slot + "Panel/BetLab"));
		Tap(Slot + "Panel/BetMaxBtn");
		Assert.Equal("5", Label(Slot + "Panel/BetLab"));
		Assert.Equal("15", Label(Slot + "Panel/MyGoldLab"));

		// The dice: a hit on the watermelons (2 times the bet), the machine's turn to pay, the middle line.
		Roll(130, 0, 0);
		Tap(Slot + "Panel/SpinBtn");
		Assert.Equal(gems + 10, Saved().gem);
		Assert.Equal(15, Saved().hasMeatCount);
		RunUntil(() => Find(Slot + "SharePanel") != null, 10);
		Run(1f);
		Assert.Equal("10", Label(Slot + "Panel/WinnerPaidLab"));
		Assert.Equal("15", Label(Slot + "Panel/MyGoldLab"));
		for (int c = 1; c <= 3; c++)
			Assert.Equal("watermelons", Reel(c)[1]);
		Assert.Equal(10, Record.read().bets.Last().gold);

		// With no name yet the win asks for one; marks are filtered out as they are typed.
		Find(Slot + "SharePanel/Input").GetComponent<UIInput>().value = "A,nn!";
		Tap(Slot + "SharePanel/ShareBtn");
		Assert.Null(Find(Slot + "SharePanel"));
		Assert.Equal("Ann", Saved().username);
		RunUntil(() => Find(Slot + "Panel/RankBtn") != null, 5);
		Tap(Slot + "Panel/RankBtn");
		const string rank = Slot + "SlotRanking_UI/Net/";
		Assert.Equal("Bob", Label(rank + "Player0/Name"));
		Assert.Equal("50", Label(rank + "Player0/Pet/Label"));
		Assert.Equal("Ann", Label(rank + "Player1/Name"));
		Assert.Equal("(2)", Label(rank + "Player1/Num"));
		Assert.Equal("10", Label(rank + "Player1/Pet/Label"));
		Assert.Equal(Color.green, Find(rank + "Player1/bk").GetComponent<UISprite>().color);
		Tap(Slot + "SlotRanking_UI/Close");
		Assert.Null(Find(Slot + "SlotRanking_UI"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheDaysFreeGuessesComeBackAndAWonRoundPaysTheLevelsAward()
	{
		string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
		EnterGuessCup(4, p => { p.guessTimes = 0; p.lastGuessDate = yesterday; });
		int meat = Global.Host.hasMeatCount;
		Assert.Equal(6, Saved().guessTimes);
		Assert.Equal(NGUITools.L("剩余次数：") + 6, Label(Guess + "RemainLab"));
		Assert.Null(Find(Guess + "ConsumeLab"));
		Assert.Equal("Level 1", Label(Guess + "LevelLab"));
		Assert.Equal(NGUITools.L("本关奖励：") + 10 + " " + NGUITools.L("肉"), Label(Guess + "AwardLab"));

		Pick(PlayARound());
		Assert.NotNull(Find("bait"));
		var saved = Saved();
		Assert.Equal(5, saved.guessTimes);
		Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), saved.lastGuessDate);
		Assert.Equal(meat + 10, saved.hasMeatCount);
		Assert.Equal(NGUITools.L("剩余次数：") + 5, Label(Guess + "RemainLab"));
		RunUntil(() => Find(Guess + "StartBtn") != null, 5);
		Assert.Equal("Level 2", Label(Guess + "LevelLab"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WithTheFreeGuessesUsedATryCostsGemsAndAPickFromLevelSixIsSharedToTheRanks()
	{
		// Dee once shared a slot machine win under that name.
		Post("share", "user=" + SystemInfo.deviceUniqueIdentifier + "&username=Dee&bonus=5");
		Post("shareguesscup", "user=rival-guess-" + Guid.NewGuid().ToString("N") + "&username=Cy&level=9");
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		EnterGuessCup(4, p => { p.guessTimes = 0; p.lastGuessDate = today; p.gem = 5; p.hasMeatCount = 0; });
		Assert.Equal("Dee", Global.Host.username);
		Assert.Equal("免费次数已用完，继续将花费钻石。", Label(Guess + "Label"));
		Assert.Null(Find(Guess + "RemainLab"));
		Assert.Equal(NGUITools.L("本次消耗：") + 5 + " " + NGUITools.L("钻石"), Label(Guess + "ConsumeLab"));

		// A player who has won five rounds plays level 6 and picks a wrong cup: the try is paid, the level's meat not won.
		var makers = Find("UIRoot").GetComponent<CupMakers>();
		makers.level = 6;
		var lucky = PlayARound();
		Pick(makers.cups.First(c => c != lucky));
		Assert.Null(Find("bait"));
		Assert.Equal(0, Saved().gem);
		Assert.Equal(0, Saved().hasMeatCount);
		Assert.Equal(-1, Saved().guessTimes);
		RunUntil(() => Find(Guess + "StartBtn") != null, 5);
		Assert.Equal(6, makers.level);
		Tap(Guess + "StartBtn");
		Assert.True(LgMessageBox.Visible);
		Tap("UIRoot/Camera/Anchor/MessageBox/Sprite/Cancel");
		Assert.False(LgMessageBox.Visible);

		RunUntil(() => GuessCupGlobal.gamblers.Any(g => g.username == "Dee"), 5);
		Tap(Guess + "RankBtn");
		const string rank = "UIRoot/Camera/Anchor/GuessRanking_UI(Clone)/Net/";
		Assert.Equal("Cy", Label(rank + "Player0/Name"));
		Assert.Equal("Dee", Label(rank + "Player1/Name"));
		Assert.Equal("6", Label(rank + "Player1/Pet/Label"));
		Assert.Equal(Color.green, Find(rank + "Player1/bk").GetComponent<UISprite>().color);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheArenaListsTheChallengersAboveThePlayerAndSellsAnExtraTry()
	{
		Rival("Ann", (1 << 16) + 1002);
		Rival("Bob", (2 << 16) + 1003);
		long now = DateTime.Now.Ticks;
		EnterArena(p => { p.challengeNumberDay = 5; p.challengeLastDate = now; p.gem = 20; });
		int rank = Global.Host.arenaRank;
		Assert.Equal(rank.ToString(), Label(Arena + "MyRank/Label"));
		Assert.Equal(rank, Saved().arenaRank);
		Assert.Equal("Bob", Label(Arena + "Player0/Name"));
		Assert.Equal((rank - 1).ToString(), Label(Arena + "Player0/Rank/Label"));
		Assert.Equal("us", Find(Arena + "Player0/Flag").GetComponent<UISprite>().spriteName);
		Assert.Equal(NGUITools.L("等级：") + 2, Label(Arena + "Player0/Level"));
		Assert.Equal("Ann", Label(Arena + "Player1/Name"));
		Assert.Equal(NGUITools.L("今日还可挑战") + "[f000f0] 0 [-]" + NGUITools.L("次"), Label(Arena + "Label"));

		// Today's five tries are used: a challenge is refused until one more is bought for 20 gems.
		Tap(Arena + "Player0");
		Assert.True(LgMessageBox.Visible);
		Assert.Null(Find("Challenge_UI/Camera/Anchor/Opponent_UI"));
		LgMessageBox.Hide();
		Tap(Arena + "AddChalleBtn");
		Assert.Equal(0, Saved().gem);
		Assert.Equal(4, Saved().challengeNumberDay);
		Assert.Null(Find(Arena + "AddChalleBtn"));
		Assert.Equal(NGUITools.L("今日还可挑战") + "[f000f0] 1 [-]" + NGUITools.L("次"), Label(Arena + "Label"));
		Tap(Arena + "Player0");
		const string opponent = "Challenge_UI/Camera/Anchor/Opponent_UI/Backpack/";
		Assert.Equal("Bob", Label(opponent + "NameLab"));
		Assert.Equal(NGUITools.L("世界排名：") + (rank - 1), Label(opponent + "RankLab"));
		Assert.Equal(AssetLoader.Instance.roles[1003].name, Label(opponent + "War0/Label"));
		Assert.NotNull(Find(opponent + "War0/Level/star1"));
		Assert.Null(Find(opponent + "War0/Level/star2"));
		Assert.Null(Find(opponent + "War1/Icon"));
		Tap("Challenge_UI/Camera/Anchor/Opponent_UI/Close");
		Assert.Null(Find("Challenge_UI/Camera/Anchor/Opponent_UI"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheArenasFreeTriesComeBackOnTheNextCalendarDay()
	{
		Rival("Eve", (1 << 16) + 1002);
		// Yesterday's five tries, the last a second before midnight.
		long lastNight = DateTime.Today.AddSeconds(-1).Ticks;
		EnterArena(p => { p.challengeNumberDay = 5; p.challengeLastDate = lastNight; });
		Assert.Equal(0, Saved().challengeNumberDay);
		// The day kept is the server's date (the server stand-in's today).
		Assert.Equal(DateTime.Today.Ticks, Saved().challengeLastDate);
		Assert.Equal(NGUITools.L("今日还可挑战") + "[f000f0] 5 [-]" + NGUITools.L("次"), Label(Arena + "Label"));
		Assert.Null(Find(Arena + "AddChalleBtn"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AWonPkFightSendsTheResultAndBringsTheNewRanksBack()
	{
		string cid = Rival("Cid", (0 << 16) + 1003);
		EnterArena();
		int rank = Global.Host.arenaRank;
		Assert.Equal("Cid", Label(Arena + "Player0/Name"));
		Tap(Arena + "Player0");
		Tap("Challenge_UI/Camera/Anchor/Opponent_UI/Fight");
		teams.Add(SystemInfo.deviceUniqueIdentifier);
		Assert.Equal(1, Saved().challengeNumberDay);
		RunUntil(() => Screen("PkBattle") && Find("PkRoot/Camera/Anchor/Panel/EnName/Label") != null && Label("PkRoot/Camera/Anchor/Panel/EnName/Label") != "");
		Assert.Equal("Cid", Label("PkRoot/Camera/Anchor/Panel/EnName/Label"));
		for (int i = 0; i < 3; i++)
			Tap("PkRoot/Camera/Anchor/Panel/SpeedBtn");
		Assert.Equal("X4", Label("PkRoot/Camera/Anchor/Panel/SpeedBtn/Speed"));
		RunUntil(() => Global.ArenaRank.Count > 0, 10);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Find("PkRoot/Camera/Anchor/Panel/EnHP").GetComponent<UISlider>().value <= 0);
		Assert.Equal(rank - 1, Global.ArenaRank.First(r => r.userId == SystemInfo.deviceUniqueIdentifier).arenaRank);
		Assert.Equal(rank, Global.ArenaRank.First(r => r.userId == cid).arenaRank);

		OnTheArenaScreen();
		Assert.Contains("Cid", Label(Arena + "ChalleInfo"));
		Assert.Contains(NGUITools.L("，你战胜了！排名上升"), Label(Arena + "ChalleInfo"));
		Assert.Equal((rank - 1).ToString(), Label(Arena + "MyRank/Label"));
		Assert.Equal(rank - 1, Saved().arenaRank);
		Assert.DoesNotContain(Global.Challengers, c => c.userId == cid);
		Assert.Empty(EngineHost.Errors);
	}

	// What the Weibo platform sends to Root: the player's own name and picture, then the friends
	// (name$picture$stars$pets$passed level).
	void FriendsArrive()
	{
		var root = Find("Root");
		root.SendMessage("OnInitOwnerInfo", "Me$http://avatar.example/me.png");
		root.SendMessage("OnFriendshipsComplete", "Ann$http://avatar.example/ann.png$9$4$6;Bob$http://avatar.example/bob.png$1$1$1;"
			+ "Cy$http://avatar.example/cy.png$20$3$8;Dan$http://avatar.example/dan.png$0$1$2");
	}

	[Fact]
	public void TheFriendsRankingFillsFromThePlatformsOwnerAndFriendsInfo()
	{
		EnterLobby(2, p => PlayerPrefs.SetInt("__THE_CROODS_GAME__SinaAuth", 1));
		Tap(Lobby + "LeftBar/ScoreBtn");
		RunUntil(() => Screen("Ranking") && Find("Ranking_UI/Camera/Anchor/Waitting_UI") != null);
		const string net = "Ranking_UI/Camera/Anchor/Panel/Net/";
		Assert.Null(Find("Ranking_UI/Camera/Anchor/Panel/NoNet"));
		Assert.Null(Find(net + "Player0"));

		FriendsArrive();
		RunUntil(() => Find("Ranking_UI/Camera/Anchor/Waitting_UI") == null, 5);
		// Sorted by stars and pets: Cy 23, Ann 13, the player 6 + 1, Bob 2, Dan 1.
		Assert.Equal(new[] { "Cy", "Ann", "Me", "Bob" }, Enumerable.Range(0, 4).Select(i => Label(net + "Player" + i + "/Name")));
		Assert.Equal("6", Label(net + "Player2/Star/Label"));
		Assert.Equal("1", Label(net + "Player2/Pet/Label"));
		Tap(net + "Next");
		Assert.Equal("Dan", Label(net + "Player0/Name"));
		Assert.Null(Find(net + "Player1"));
		Tap(net + "Next");
		Assert.Equal("Dan", Label(net + "Player0/Name"));
		Tap(net + "Prev");
		Assert.Equal("Cy", Label(net + "Player0/Name"));
		// Back in the lobby, friends whose levels have no node on the map are left off it.
		Tap("Ranking_UI/Camera/Anchor/Panel/Close");
		RunUntil(() => Screen("Lobby"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WithoutWeiboTheRankingShowsThePlayersOwnPetsAndStarsAndTheEnglishOneHasAFriendsTab()
	{
		EnterLobby(2);
		Tap(Lobby + "LeftBar/ScoreBtn");
		RunUntil(() => Screen("Ranking") && Find("Ranking_UI") != null);
		Assert.Null(Find("Ranking_UI/Camera/Anchor/Panel/Net"));
		Assert.Equal("1", Label("Ranking_UI/Camera/Anchor/Panel/NoNet/Pet/Sprite/Label"));
		Assert.Equal("6", Label("Ranking_UI/Camera/Anchor/Panel/NoNet/Star/Sprite/Label"));

		// The English game's ranking has the arena tab first, then the friends'.
		Global.Language = GCore.Language.English;
		Tap("Ranking_UI/Camera/Anchor/Panel/Close");
		RunUntil(() => Screen("Lobby"));
		Tap(Lobby + "LeftBar/ScoreBtn");
		RunUntil(() => Screen("Ranking") && Find("En_Ranking_UI/Camera/Anchor/Waitting_UI") != null);
		const string net = "En_Ranking_UI/Camera/Anchor/Panel/Net/";
		// The friends' tab is opened and paged on while the list is still loading.
		Tap("En_Ranking_UI/Camera/Anchor/Panel/Rank1");
		Tap("En_Ranking_UI/Camera/Anchor/Panel/Next");
		FriendsArrive();
		RunUntil(() => Find("En_Ranking_UI/Camera/Anchor/Waitting_UI") == null, 5);
		Assert.Equal("Cy", Label(net + "Player0/Name"));
		Assert.Equal("Level 8", Label(net + "Player0/Star/Label"));
		Assert.Equal("3", Label(net + "Player0/Pet/Label"));
		Assert.Null(Find(net + "Player0/Flag"));
		Tap("En_Ranking_UI/Camera/Anchor/Panel/Next");
		Assert.Equal("Dan", Label(net + "Player0/Name"));
		Tap("En_Ranking_UI/Camera/Anchor/Panel/Rank0");
		Assert.Null(Find(net + "Player0"));
		Assert.Empty(EngineHost.Errors);
	}

	static int[] Row(Result r, int line)
	{
		return Enumerable.Range(0, 3).Select(c => r.ids[line, c]).ToArray();
	}

	[Fact]
	public void TheMachinePaysAHitOnlyOnTheMiddleLineWhenItIsItsTurnAndRecordsWhatItPaid()
	{
		var makers = new Makers();
		// Watermelons (2 times the bet), the machine's turn, the middle line: a bet over 5 stakes 5.
		Roll(130, 0, 0);
		var r = makers.onBet("me", 1, 9, 0);
		Assert.Equal(10, r.winnings);
		Assert.Equal(new[] { 108, 108, 108 }, Row(r, 1));
		Assert.Equal(110, PlayerPrefs.GetInt(PrizePool.PoolCacheName));
		// The same hit on the top line pays nothing; the bet goes to the pool.
		Roll(130, 0, 85);
		r = makers.onBet("me", 1, 5, 0);
		Assert.Equal(0, r.winnings);
		Assert.Equal(new[] { 108, 108, 108 }, Row(r, 0));
		Assert.Equal(115, PlayerPrefs.GetInt(PrizePool.PoolCacheName));
		// Not the machine's turn: no hit.
		Roll(130, 50, 0);
		r = makers.onBet("me", 1, 5, 0);
		Assert.Equal(0, r.winnings);
		Assert.NotEqual(new[] { 108, 108, 108 }, Row(r, 1));
		// A miss; a bet of 0 stakes 1.
		Roll(999);
		makers.onBet("me", 1, 0, 0);
		Assert.Equal(121, PlayerPrefs.GetInt(PrizePool.PoolCacheName));
		Assert.Equal(new[] { 5, 5, 1 }, SlotMacGlobal.record.bets.Select(b => b.chip));
		Assert.Equal(new[] { 0, 0, 0 }, SlotMacGlobal.record.bets.Select(b => b.gold));
	}

	[Fact]
	public void TheMachinesRecordAndPrizePoolAreReadBackWhenTheGameStartsAgain()
	{
		var record = new Record();
		for (int i = 0; i < 31; i++)
			record.addBet(5, 0);
		Assert.Equal(30, Record.read().bets.Count);
		PlayerPrefs.SetInt(PrizePool.PoolCacheName, 15);
		typeof(SlotMacGlobal).TypeInitializer.Invoke(null, null);
		Assert.Equal(30, SlotMacGlobal.record.bets.Count);

		// A miss adds the bet to the saved pool.
		Roll(999);
		SlotMacGlobal.makers.onBet("me", 1, 5, 0);
		Assert.Equal(20, PlayerPrefs.GetInt(PrizePool.PoolCacheName));
		// A hit worth the whole pool (4 times 5) is not drawn.
		Roll(80);
		Assert.Equal(0, SlotMacGlobal.makers.onBet("me", 1, 5, 0).winnings);
		Assert.Equal(25, PlayerPrefs.GetInt(PrizePool.PoolCacheName));
		// The last 30 bets took 150, more than the machine keeps: the next hit is paid, whatever the turn roll.
		Roll(130, 50, 0);
		Assert.Equal(10, SlotMacGlobal.makers.onBet("me", 1, 5, 0).winnings);
		Assert.Single(Record.read().bets);
	}

	[Fact]
	public void TheReelsShowAHitOnlyOnItsLineAndNoOtherThreeOfAKindOrColumnRepeat()
	{
		var matrix = new Matrix();
		for (int k = 0; k < 3000; k++)
		{
			int hit = k % 9 == 0 ? 0 : 100 + k % 9, line = k / 9 % 3;
			var g = matrix.generate(hit, line);
			for (int r = 0; r < 3; r++)
			{
				var row = Enumerable.Range(0, 3).Select(c => g[r, c]).ToArray();
				if (hit > 0 && r == line)
					Assert.All(row, id => Assert.Equal(hit, id));
				else
				{
					Assert.DoesNotContain(hit, row);
					Assert.NotEqual(1, row.Distinct().Count());
				}
				Assert.Equal(3, Enumerable.Range(0, 3).Select(x => g[x, r]).Distinct().Count());
			}
		}
	}
}
