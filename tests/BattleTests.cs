using System;
using System.Linq;
using System.Reflection;
using Common;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	const string Panel = "Battle_UI/Camera/Anchor/Panel/";
	const string Menu = "Battle_UI/Camera/Anchor/Menu/background/";
	const string Box = "Battle_UI/Camera/Anchor/MessageBox/Sprite/";
	const string Award = "Award_UI/Camera/Anchor/";

	// As on a fresh start, the game reads the level's animals again: the first bird comes after
	// their delay.
	public BattleTests()
	{
		typeof(NaturalGenerator).GetField("animalSet", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// What a level scene holds once it has loaded. The lobby: a point for each level on the map,
	// in front of the camera, and the map's gesture handler. A level: the ground (a tube of radius
	// 6.228 around the x axis, as the code's rays and places imply), start places on it, the pets
	// behind the prey; the camera, turned down to the pet that CamControl sets it above and behind,
	// and its control; the generators; the gesture handler.
	protected override void BuildLevel(string name)
	{
		base.BuildLevel(name);
		if (name == "lobby")
		{
			var map = GameObject.Find("xuanguan");
			new GameObject("Gestures").AddComponent<LobbyGestureEvent>().earth = map;
			for (int i = 1; i <= AssetLoader.Instance.levels.Count; i++)
			{
				var point = new GameObject("EntryPoint" + i) { layer = LayerMask.NameToLayer("EntryPoint") };
				point.transform.parent = map.transform;
				point.transform.position = new Vector3(i - 14.5f, 0, 30);
				point.AddComponent<EntryPoint>().levelID = i;
				point.AddComponent<Collider>().bounds.size = new Vector3(0.9f, 0.9f, 0.9f);
			}
		}
		if (name != "game")
			return;
		var ground = new GameObject("ground") { layer = LayerMask.NameToLayer("Ground") }.AddComponent<CapsuleCollider>();
		ground.direction = 0;
		ground.radius = 6.228f;
		ground.height = 100;
		var cache = new GameObject("BattleResCache").AddComponent<BattleResCache>();
		cache.ogrePos = Place(0);
		cache.startingPos = new[] { Place(-20), Place(-25), Place(-30) };
		var cam = GameObject.Find("Main Camera");
		cam.transform.rotation = Quaternion.AngleAxis(20, Vector3.right);
		cam.AddComponent<CamControl>();
		var root = new GameObject("SceneRoot");
		root.AddComponent<ObstacleGenerator>();
		root.AddComponent<NaturalGenerator>();
		new GameObject("Gestures").AddComponent<GestureEvent>();
	}

	static Transform Place(float angle)
	{
		var t = new GameObject("place").transform;
		t.rotation = Quaternion.AngleAxis(angle, Vector3.right);
		t.position = t.rotation * new Vector3(0, 6.228f, 0);
		return t;
	}

	// Whether a 3D object shows on the screen.
	static bool Shown(Transform target)
	{
		var p = Camera.main.WorldToScreenPoint(target.position);
		return p.z > 0 && p.x > 0 && p.x < UnityEngine.Screen.width && p.y > 0 && p.y < UnityEngine.Screen.height;
	}

	// Taps where a 3D object shows, as FingerGestures sends them to the scene's gesture handler.
	void TapOn(Transform target, int taps = 1)
	{
		Assert.True(Shown(target));
		for (int i = 0; i < taps; i++)
			GameObject.Find("Gestures").SendMessage("OnTap", new TapGesture { Position = Camera.main.WorldToScreenPoint(target.position) });
		Run(1f);
	}

	// A player who dodges: a swipe up as a barrier comes within a unit ahead of the pet, down as a
	// cavern does, made of the finger's moves that FingerGestures sends the scene's gesture handler.
	bool dodging = true;
	protected override void Frame()
	{
		base.Frame();
		var pet = ActorManager.Get(0);
		if (!dodging || pet == null || pet.ai.CurrentBehavior != AI.Behavior.Running)
			return;
		var near = EngineHost.Roots.Where(g => g.activeSelf).Select(g => g.GetComponent<Obstacle>())
			.FirstOrDefault(o => o != null && Math.Abs(pet.transform.InverseTransformPoint(o.transform.position).z - 1) < 0.5f);
		if (near != null && near != dodged)
			Swipe(near.type == Obstacle.Type.Barrier ? 50 : -50);
		dodged = near;
	}
	Obstacle dodged;

	void Swipe(float y)
	{
		var gestures = GameObject.Find("Gestures");
		gestures.SendMessage("OnFingerMove", new FingerMotionEvent { Phase = FingerMotionPhase.Started, Position = new Vector2(400, 240) });
		gestures.SendMessage("OnFingerMove", new FingerMotionEvent { Phase = FingerMotionPhase.Updated, Position = new Vector2(400, 240 + y) });
		gestures.SendMessage("OnFingerUp", new FingerUpEvent());
	}

	// A player who passed level 1 (changed by setup and saved) goes from the title screen to the
	// lobby and enters the level through its entry box, which a tap on the level's map point opens.
	LgBattle Enter(int level, Action<PlayerInfo> setup = null)
	{
		Boot();
		Global.Host.passScenes.Add(new LevelInfo { levelID = 1, star = 1 });
		setup?.Invoke(Global.Host);
		AnalogServer.WriteObjectToCache(Global.Host);
		Tap("Login_UI/Camera/Anchor/Panel/Start");
		RunUntil(() => Screen("Lobby"));
		TapOn(GameObject.Find("xuanguan/EntryPoint" + level).transform);
		Assert.Equal(AssetLoader.Instance.levels[level - 1].name, Label("Lobby_UI/Camera/Anchor/EnterBox/background/LevelId"));
		Tap("Lobby_UI/Camera/Anchor/EnterBox/background/OK");
		RunUntil(() => Screen("Battle"));
		return Find("Battle_UI").GetComponent<LgBattle>();
	}

	void Running()
	{
		RunUntil(() => Battle.CurrentPhase == Battle.Phase.Running, 5);
	}

	// The lobby, which opens the day's attendance on its own once its guide is passed.
	bool Lobby()
	{
		return Screen("Lobby") || Screen("DailyAttendance");
	}

	// The item bar's slot that holds an item.
	string Slot(int item)
	{
		return Panel + "Items/" + Find(Panel + "Items").transform.Cast<Transform>()
			.First(t => (int)t.GetComponent<UserData>().param["id"] == item).name;
	}

	[Fact]
	public void APlayerEntersALevelFromTheLobbyAndWinsItWithStarsAndPrizesSaved()
	{
		Enter(2);
		Assert.NotNull(Find(Panel + "Countdown"));
		Assert.Null(Find(Panel + "Items"));
		Assert.Equal(97, Saved().holdPets[0].hunger);
		Running();
		Assert.Null(Find(Panel + "Countdown"));

		// The pet runs on the ground up to the prey, which stops to take its strikes.
		var pet = ActorManager.Get(0);
		var prey = ActorManager.Get(3);
		var start = pet.transform.position;
		RunUntil(() => pet.ai.CurrentBehavior == AI.Behavior.Melee, 5);
		Assert.Equal(AI.Behavior.Idle, prey.ai.CurrentBehavior);
		Assert.True(pet.transform.position.z > start.z + 1);
		Assert.Equal(6.228, new Vector2(pet.transform.position.y, pet.transform.position.z).magnitude, 2);
		var hp = Find(Panel + "HP").GetComponent<UISlider>();
		RunUntil(() => hp.value < 1, 5);
		Assert.Equal(prey.CurHP / 60f, hp.value, 3);

		// Asked to, the player taps the pet: each tap quickens its strikes (untapped one in 1.3 s),
		// so ten bring the prey down within a second.
		Assert.NotNull(Find(Panel + "ClickPlayer"));
		TapOn(pet.transform, 10);
		Assert.True(prey.IsDead);
		Assert.Equal(AI.Behavior.Win, pet.ai.CurrentBehavior);
		var saved = Saved();
		Assert.Equal(3, saved.passScenes.Single(l => l.levelID == 2).star);
		Assert.Equal(1, saved.coupon);
		Assert.InRange(saved.hasMeatCount, 2, 5);
		bool caught = Global.LastLevel.ogreID == 1005;
		Assert.Equal(caught, saved.holdPets.Any(p => p.roleID == 1005));
		Assert.Equal(1, saved.combatRecord.Single(c => c.levelId == 2).victoryCount);

		RunUntil(() => Screen("Award"));
		Assert.NotNull(Find(Award + "Panel/Win/Star_2"));
		Assert.Equal(saved.hasMeatCount.ToString(), Label(Award + "Panel/Win/Prize/Label"));
		Assert.Equal("1", Label(Award + "Panel/Win/Coupon/Label"));
		Assert.Equal(caught, Find(Award + "Panel/Win/Ogre") != null);
		Assert.Empty(EngineHost.Errors);
	}

	// Level 1 teaches the dodge: as a cavern nears, time slows to a tenth and the prompt to swipe
	// down shows; the swipe under the cavern passes the lesson and time runs on.
	[Fact]
	public void TheFirstLevelTeachesTheSwipeDownUnderACavern()
	{
		Enter(1);
		Running();
		RunUntil(() => Find("Battle_UI/Camera/Anchor/G_DodgeDown") != null);
		Assert.Equal(0.1f, Time.timeScale);
		for (int i = 0; i < 3000 && !RookieGuide.IsPass(RookieGuide.Phase.DodgeDown); i++)
			Run(Step);
		Assert.Equal(AI.Behavior.Climbing, ActorManager.Get(0).ai.CurrentBehavior);
		Assert.Null(Find("Battle_UI/Camera/Anchor/G_DodgeDown"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, LgBattle.playerCollisions);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PauseAndTheMenuStopTheClockSetSoundAndMusicAndRestartOrLeave()
	{
		var battle = Enter(2);
		Running();
		Tap(Panel + "Function/Toggle");
		Assert.NotNull(Find(Panel + "PausePanel"));
		float timer = battle.timer;
		Run(1);
		Assert.Equal(timer, battle.timer);
		Tap(Panel + "Function/Toggle");
		Assert.Null(Find(Panel + "PausePanel"));
		Assert.True(battle.timer < timer - 0.9f);

		Tap(Panel + "Function/Mute");
		Assert.Equal(0f, NGUITools.SoundVolume);
		Tap(Panel + "Function/Mute");
		Assert.Equal(1f, NGUITools.SoundVolume);

		// The menu's toggles keep their state (kept by Global).
		Tap(Panel + "Function/Menu");
		Assert.Equal(0f, Time.timeScale);
		var sound = Find(Menu + "MuteSound").GetComponent<UIToggle>();
		bool on = sound.value;
		Tap(Menu + "MuteSound");
		Assert.Equal(!on, sound.value);
		Assert.Equal(!on, Find(Menu + "MuteSound/Checkmark") != null);
		Tap(Menu + "Continue");
		Assert.Null(Find("Battle_UI/Camera/Anchor/Menu"));
		Assert.Equal(1f, Time.timeScale);
		Tap(Panel + "Function/Menu");
		Assert.Equal(!on, sound.value);
		var music = Find(Menu + "MuteMusic").GetComponent<UIToggle>();
		on = music.value;
		Tap(Menu + "MuteMusic");
		Assert.Equal(!on, music.value);
		Tap(Menu + "MuteMusic");
		Tap(Menu + "MuteSound");
		Assert.Equal(on, music.value);

		Tap(Menu + "Restart");
		RunUntil(() => Screen("Battle"));
		Assert.NotSame(battle, Find("Battle_UI").GetComponent<LgBattle>());
		Assert.Equal(94, Saved().holdPets[0].hunger);
		Tap(Panel + "Function/Menu");
		Tap(Menu + "Home");
		RunUntil(Lobby);
		Assert.Empty(Saved().combatRecord);
		Assert.Empty(EngineHost.Errors);
	}

	// In an endless level, which goes on while the pets beat one prey after another.
	[Fact]
	public void SkillSlotsItemsAndBirdsGiveAndCostGemsAndItems()
	{
		var battle = Enter(28, p =>
		{
			p.usedPets[1] = p.GenPets(1004, 100).uid;
			p.usedPets[2] = p.GenPets(1002, 100).uid;
			p.gem = 60;
			p.AddItem(108, 2);
		});
		Running();
		// Short of MP the spear does nothing.
		Tap(Panel + "Skill/sk_2");
		Assert.DoesNotContain(ActorManager.Get(3).buffs, b => b.palsy);
		Assert.True(LgBattle.playerCurMP > 0);

		// A time potion adds 20 s, then cools down for 10 s.
		float timer = battle.timer;
		Tap(Slot(108));
		Assert.InRange(battle.timer, timer + 19, timer + 20);
		Assert.Equal(1, Saved().FindItem(108).count);
		Assert.Equal("1", Label(Slot(108) + "/Sprite/Label"));
		Tap(Slot(108));
		Assert.Equal(1, Saved().FindItem(108).count);

		// The first skill slot costs 50 gems, the second 100.
		Assert.NotNull(Find(Panel + "Skill/sk_1/lock"));
		Tap(Panel + "Skill/sk_1");
		Assert.Equal(Battle.Phase.Pause, Battle.CurrentPhase);
		Assert.Contains("50", Label(Box + "Label"));
		Tap(Box + "OK");
		Assert.Null(Find(Panel + "Skill/sk_1/lock"));
		Assert.Equal(10, Saved().gem);
		Assert.Equal(1, Saved().skillSlot[0]);
		Assert.Equal(Battle.Phase.Running, Battle.CurrentPhase);
		Tap(Panel + "Skill/sk_3");
		Assert.Contains("100", Label(Box + "Label"));
		Tap(Box + "Cancel");
		Assert.NotNull(Find(Panel + "Skill/sk_3/lock"));
		Assert.Equal(Battle.Phase.Running, Battle.CurrentPhase);
		Run(6.5f);
		Tap(Slot(108));
		Assert.Null(Saved().FindItem(108));

		// One bought with gems; short of gems, the payment answers unpaid.
		Tap(Slot(113));
		Tap(Box + "OK");
		Assert.Equal(5, Saved().gem);
		Assert.Equal("1", Label(Slot(113) + "/Sprite/Label"));
		Tap(Slot(109));
		Tap(Box + "OK");
		Assert.Contains("钻石不足", Label(Box + "Label"));
		Tap(Box + "OK");
		Tap("Battle_UI/Camera/Anchor/Payment_UI/Panel/OK");
		Assert.Null(Find("Battle_UI/Camera/Anchor/Payment_UI"));
		Assert.Equal(Battle.Phase.Running, Battle.CurrentPhase);
		Assert.Equal(5, Saved().gem);
		Assert.Null(Saved().FindItem(109));

		// With MP the spear costs it and stuns the prey (one shielded, so the pets don't kill it first).
		RunUntil(() => LgBattle.playerCurMP >= 30 && ActorManager.Get(3).God);
		float mp = LgBattle.playerCurMP;
		var prey = ActorManager.Get(3);
		Tap(Panel + "Skill/sk_2");
		Assert.InRange(LgBattle.playerCurMP, mp - 30, mp - 15);
		Assert.Contains(prey.buffs, b => b.palsy);

		// A bird flies past; a tap on it catches the item it carries.
		GameObject bird = null;
		RunUntil(() => (bird = GameObject.Find("bird(Clone)")) != null && Shown(bird.transform));
		int item = bird.GetComponent<Bird>().carryItem, count = Saved().FindItem(item)?.count ?? 0;
		TapOn(bird.transform);
		Assert.True(bird.GetComponent<Bird>().IsDead);
		Assert.Equal(count + 1, Saved().FindItem(item).count);
		Assert.Equal((count + 1).ToString(), Label(Slot(item) + "/Sprite/Label"));
		// The player's swipes kept the pet clear of the obstacles; without them it runs into one:
		// the crash counts, costs the role's MP and knocks the pet back, which then gets past it.
		Assert.Equal(0, LgBattle.playerCollisions);
		dodging = false;
		var pet = ActorManager.Get(0);
		float end = Time.time + 90;
		Vector3 at;
		do
		{
			mp = LgBattle.playerCurMP;
			at = pet.transform.position;
			Run(Step);
		} while (LgBattle.playerCollisions == 0 && Time.time < end);
		Assert.Equal(1, LgBattle.playerCollisions);
		Assert.Equal(Math.Max(0, mp - pet.property.collConsumeMP), LgBattle.playerCurMP, 3);
		Assert.True(pet.transform.InverseTransformPoint(at).z > 0.3f);
		RunUntil(() => pet.ai.CurrentBehavior == AI.Behavior.Jumping || pet.ai.CurrentBehavior == AI.Behavior.Climbing);
		Assert.Empty(EngineHost.Errors);
	}

	// Big Boy's rope, in the first skill slot, pulls the prey back once when it arrives.
	[Fact]
	public void TheRopeGivesThePreyItsBuffOnce()
	{
		Enter(28, p => { p.usedPets[1] = p.GenPets(1004, 100).uid; p.skillSlot[0] = 1; });
		Running();
		RunUntil(() => LgBattle.playerCurMP >= 30);
		var prey = ActorManager.Get(3);
		Tap(Panel + "Skill/sk_1");
		RunUntil(() => prey.buffs.Any(b => b.backOff), 5);
		Run(0.5f);
		Assert.Single(prey.buffs, b => b.backOff);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AnEndlessLevelStartsAStrongerRoundForEachPreyAndPaysTheRoundsOnLeaving()
	{
		var battle = Enter(28);
		Running();
		// The pet beats the prey.
		var prey = ActorManager.Get(3);
		RunUntil(() => ActorManager.Get(3) != prey);
		Assert.True(prey.IsDead);
		Run(0.2f);
		var next = ActorManager.Get(3);
		Assert.NotSame(prey, next);
		Assert.Equal(AssetLoader.Instance.roles[next.property.ID].blood + 20, next.CurHP);
		Assert.InRange(battle.timer, 55, 56);
		Assert.True(next.God);
		Run(2);
		Assert.False(next.God);
		int meat = int.Parse(Label(Panel + "Buffs/Item0/Sprite/Label"));
		Assert.InRange(meat, 2, 4);

		Tap(Panel + "Function/Menu");
		Tap(Menu + "Home");
		RunUntil(() => Screen("Award"));
		var saved = Saved();
		Assert.Equal(meat, saved.hasMeatCount);
		Assert.DoesNotContain(saved.passScenes, l => l.levelID == 28);
		Assert.NotNull(Find(Award + "Panel/Win/Star_0"));
		Assert.Null(Find(Award + "Panel/Win/Star_1"));
		Assert.Empty(EngineHost.Errors);
	}

	// Stars: under the level's threeStarTime 3, 5 s more 2, else 1; one or two collisions take one
	// away, three or more two, but a win keeps one.
	[Fact]
	public void AWinsStarsComeFromTheTimeUsedAndTheCollisions()
	{
		var battle = Enter(2, p => p.AddItem(109, 3));
		foreach (var c in new[] { new[] { 32, 0, 2 }, new[] { 10, 2, 2 }, new[] { 40, 0, 1 }, new[] { 10, 3, 1 } })
		{
			Running();
			battle.timer = 60 - c[0];
			LgBattle.playerCollisions = c[1];
			Tap(Slot(109));
			Assert.Equal(c[2], Saved().passScenes.Single(l => l.levelID == Global.WillEnter).star);
			RunUntil(() => Screen("Award"));
			Assert.Equal(c[2] > 1, Find(Award + "Panel/Win/Star_1") != null);
			Assert.Null(Find(Award + "Panel/Win/Star_2"));
			Assert.Null(Find(Award + "Panel/Win/Coupon"));
			Assert.Null(Find(Award + "Panel/Win/Ogre"));
			if (c[2] == 1)
				break;
			Tap(Award + "Panel/Win/Function/Next");
			RunUntil(() => Screen("Battle"));
			battle = Find("Battle_UI").GetComponent<LgBattle>();
		}
		Assert.Equal(0, Saved().coupon);
		Tap(Award + "Panel/Win/Function/WeiboBtnw");
		Assert.Equal("请先登录微博", Label(Award + "MessageBox/Sprite/Label"));
		Tap(Award + "MessageBox/Sprite/OkAndCancel");
		Tap(Award + "Panel/Win/Function/Close");
		RunUntil(Lobby);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheAwardScreenSharesWithANameAndGoesOnToTheNextLevelOrAgain()
	{
		Enter(2, p => p.AddItem(109, 1));
		Global.Language = GCore.Language.English;
		Running();
		Tap(Slot(109));
		Assert.Null(Saved().FindItem(109));
		RunUntil(() => Screen("Award"));
		Assert.Null(Find(Award + "Panel/Win/Function/WeiboBtnw"));
		Run(0.1f);
		Find(Award + "SharePanel/Input").GetComponent<UIInput>().value = "Bo b!";
		Tap(Award + "SharePanel/OK");
		Assert.Equal("Bob", Saved().username);
		Assert.Null(Find(Award + "SharePanel"));

		Tap(Award + "Panel/Win/Function/Next");
		RunUntil(() => Screen("Battle"));
		Assert.Equal(3, Global.WillEnter);
		var battle = Find("Battle_UI").GetComponent<LgBattle>();
		Running();
		// The next level times its birds from its own start again: the first after 20 + 10 s.
		Run(8);
		Assert.Null(GameObject.Find("bird(Clone)"));
		battle.timer = 2;
		Run(0.1f);
		Assert.Equal(Battle.Phase.Pause, Battle.CurrentPhase);
		Tap(Box + "Cancel");
		RunUntil(() => Battle.CurrentPhase == Battle.Phase.End, 5);
		Assert.Equal(AI.Behavior.Lost, ActorManager.Get(0).ai.CurrentBehavior);
		RunUntil(() => Screen("Award"));
		Assert.NotNull(Find(Award + "Panel/Lose"));
		Assert.Null(Find(Award + "Panel/Win"));
		var saved = Saved();
		Assert.DoesNotContain(saved.passScenes, l => l.levelID == 3);
		Assert.Equal(1, saved.combatRecord.Single(c => c.levelId == 3).failedCount);

		Tap(Award + "Panel/Lose/Function/Again");
		RunUntil(() => Screen("Battle"));
		Assert.Equal(3, Global.WillEnter);
		Assert.Empty(EngineHost.Errors);
	}
}
