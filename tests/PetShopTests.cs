/*
 * End-to-end tests that drive pets, meat, eggs, gems and gifts through the game's real screens.
 * Each test either seeds a save with Save or starts from a fresh one, walks from the title to a
 * screen with Open and Tap, and then checks both the labels shown and the PlayerInfo read back by
 * Saved. Pig pen input comes from Gesture rather than from touches: it sends gesture messages to
 * the PigpenGestureEvent object that BuildLevel adds, at the screen point of a spawner or a UI
 * collider. Platform payment results are simulated by messages sent to the Root object.
 */
using System;
using System.IO;
using Common;
using UnityEngine;
using Xunit;

// Pig pen, pet details, shop, eggs, gem mall and payment, daily attendance, gift windows, exchanged gift.
public class PetShopTests : GameTest
{
	/// <summary>
	/// Path prefixes are joined with child names to find UI objects; Pay is the payment window's
	/// panel under the gem mall's anchor.
	/// </summary>
	const string Lobby = "Lobby_UI/Camera/Anchor/Panel/";
	const string Pen = "Pigpen_UI/Camera/Anchor/Panel/";
	const string Shop = "Shopping_UI/Camera/Anchor/Panel/";
	const string Mall = "GemMall_UI/Camera/Anchor/Panel/";
	const string Pay = "GemMall_UI/Camera/Anchor/Payment_UI/Panel/";

	// The pig pen scene holds the camera (made by the level load), the five spawners of pets and eggs in front of
	// it and the object whose gesture recognizers send it the finger gestures (PigpenGestureEvent).
	protected override void BuildLevel(string name)
	{
		base.BuildLevel(name);
		if (name != "pigpen")
			return;
		// Spawner i sits at x = i - 2, so spawners 0 to 4 span x -2 to 2 at depth 10; the tests
		// treat spawner 0 as the role in slot 0, spawner 1 as the next pet and spawner 2 as the
		// egg.
		for (int i = 0; i < 5; i++)
			new GameObject("Spawner" + i).transform.position = new Vector3(i - 2, 0, 10);
		new GameObject("Gestures").AddComponent<PigpenGestureEvent>();
	}

	// A gesture as the plug-in sends it, at the screen point of the pet or egg on a spawner.
	void Gesture(string message, Gesture gesture, int spawner)
	{
		// The spawner's world position is projected through the main camera, so the gesture lands
		// on whatever stands on that spawner.
		Gesture(message, gesture, Camera.main.WorldToScreenPoint(GameObject.Find("Spawner" + spawner).transform.position));
	}

	void Gesture(string message, Gesture gesture, Vector2 at)
	{
		gesture.Position = at;
		GameObject.Find("Gestures").SendMessage(message, gesture);
		// One second of game time lets the pen react to the gesture before the test checks it.
		Run(1f);
	}

	// The screen point of a UI object: the UI camera's unit is a pixel, from the centre of the screen.
	Vector2 At(string path)
	{
		// Adding half the screen size moves the origin from the centre to the bottom-left corner:
		// on an 800 by 600 screen, a centre of (0, -100) becomes (400, 200).
		return (Vector2)Find(path).GetComponent<Collider>().bounds.center + new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
	}

	// A save as a new player's (role 1001 in slot 0), changed by the test, before the game starts.
	static void Save(Action<PlayerInfo> edit)
	{
		var p = new PlayerInfo();
		// The generated pet's uid goes into team slot 0, and edit runs afterwards, so a test can
		// change that pet through holdPets[0].
		p.usedPets[0] = p.GenPets(1001, 100).uid;
		edit(p);
		AnalogServer.WriteObjectToCache(p);
	}

	void Open(string button, string scene)
	{
		Tap(button);
		RunUntil(() => Screen(scene));
		// A short extra run lets the new screen finish opening after its scene is reported.
		Run(0.2f);
	}

	void ToLobby()
	{
		Boot();
		Open("Login_UI/Camera/Anchor/Panel/Start", "Lobby");
	}

	void ToShopWare(int tab, int ware)
	{
		ToLobby();
		Open(Lobby + "LeftBar/ShopBtn", "Shop");
		// The tab and ware indices select the ware that Infos/Button then buys.
		Tap(Shop + "Tab" + tab);
		Tap(Shop + "Wares/Ware" + ware + "/Toggle");
	}

	// Types a redeem code into the window that Setting's InputCode opens, and sends it.
	void Redeem(string code)
	{
		Tap("Setting_UI/Camera/Anchor/Panel/Tab1/InputCode");
		Find("Setting_UI/Camera/Anchor/GemExchange_UI/Panel/Input").GetComponent<UIInput>().value = code;
		// The tests expect OK to open the exchanged-gift screen both for a granted code and for a
		// refused one, which shows its message box there.
		Open("Setting_UI/Camera/Anchor/GemExchange_UI/Panel/OK", "ExchangedGiftBox");
	}

	[Fact]
	public void FeedingAllPetsInThePigPenSpendsMeatUpToFullHunger()
	{
		Save(p => { p.holdPets[0].hunger = 50; p.hasMeatCount = 10; });
		ToLobby();
		Open(Lobby + "LeftBar/PigpenBtn", "Pigpen");
		Assert.Equal("X10", Label(Pen + "Feed/Label"));
		// Meat dragged from the stack onto the pet in the pen feeds that pet.
		Gesture("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Started }, At(Pen + "Feed"));
		Assert.Equal("cwgl_3", Find(Pen + "Template/Icon").GetComponent<UISprite>().spriteName);
		Gesture("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Ended }, 0);
		// One dragged meat raises hunger from 50 to 58, so each meat gives 8 and takes one from
		// the stack.
		Assert.Equal(58, Saved().holdPets[0].hunger);
		Assert.Equal("X9", Label(Pen + "Feed/Label"));
		// A tap on the stack feeds up to full: from 58, the remaining 42 hunger needs six meats,
		// since five give only 40. That leaves 9 - 6 = 3 meat, and hunger is capped at 100.
		Tap(Pen + "Feed");
		var saved = Saved();
		Assert.Equal(100, saved.holdPets[0].hunger);
		Assert.Equal(3, saved.hasMeatCount);
		Assert.Equal("X3", Label(Pen + "Feed/Label"));
		Assert.Equal("100%", Label(Pen + "Backpack/War0/HungerBar/Label"));
		// The back key leaves the pig pen for the lobby.
		EngineHost.PressKey(KeyCode.Escape);
		RunUntil(() => Screen("Lobby"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void APetLevelsUpWithMeatAndExperienceFromItsDetails()
	{
		Save(p => { p.holdPets[0].experience = 1; p.hasMeatCount = 45; });
		ToLobby();
		Open(Lobby + "LeftBar/PigpenBtn", "Pigpen");
		// A tap on the pet in the pen opens its details.
		Gesture("OnTap", new TapGesture(), 0);
		RunUntil(() => Screen("PetIntro"));
		Tap("PetIntro_UI/Camera/Anchor/Panel/LevelupBtn");
		var saved = Saved();
		// From experience 1, the level-up takes 40 meat (45 down to 5) and raises the level to 1.
		Assert.Equal(1, saved.holdPets[0].level);
		Assert.Equal(5, saved.hasMeatCount);
		Assert.Equal("Level: [11da11]1[-]", Label("PetIntro_UI/Camera/Anchor/Panel/Level/Label"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheShopSellsMeatForGems()
	{
		Save(p => p.gem = 25);
		ToShopWare(2, 0);
		Assert.Equal("Meat", Label(Shop + "Infos/Name"));
		Tap(Shop + "Infos/Button");
		Tap("Shopping_UI/Camera/Anchor/MessageBox/Sprite/OK");
		var saved = Saved();
		// The meat ware costs 10 gems and gives 50 meat, so 25 gems become 15.
		Assert.Equal(15, saved.gem);
		Assert.Equal(50, saved.hasMeatCount);
		Assert.Equal("15", Label(Shop + "Gem"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AnEggBoughtWithCouponsOpensIntoAPetOrMeat()
	{
		Save(p => p.coupon = 5);
		ToShopWare(0, 1);
		Tap(Shop + "Infos/Button");
		Open("Shopping_UI/Camera/Anchor/MessageBox/Sprite/OK", "OpenEgg");
		var saved = Saved();
		// The egg costs 2 of the 5 coupons.
		Assert.Equal(3, saved.coupon);
		int meat = int.Parse(Label("OpenEgg_UI/Camera/Anchor/Panel/Sprite/Meat"));
		Assert.Equal(meat, saved.hasMeatCount);
		// An egg yields exactly one of two things: meat that is shown and counted, or a second pet
		// added beside the starting one.
		Assert.NotEqual(meat > 0, saved.holdPets.Count == 2);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ShortOfGemsTheShopOpensTheGemMallWhosePaymentEndsUnpaid()
	{
		// A new player has no gems, so the buy button sends the player to the gem mall instead of
		// buying.
		ToShopWare(2, 0);
		Tap(Shop + "Infos/Button");
		RunUntil(() => Screen("GemMall"));
		Tap(Mall + "Pack20");
		Assert.Equal("You buy 20 Diamond", Label(Pay + "Label"));
		// OK alone grants nothing: gems and the recharge count change only when a payment result
		// arrives, as the platform payment test shows.
		Tap(Pay + "OK");
		var saved = Saved();
		Assert.Equal(0, saved.gem);
		Assert.Equal(0, saved.rechargedGift);
		Assert.Equal("0", Label(Mall + "Gem"));
		Tap(Pay + "Cancel");
		// Cancel closes the whole payment window.
		Assert.Null(Find(Pay));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheDailyRewardIsClaimedOnceTheGuideIsPassed()
	{
		// Both preferences are set before RookieGuide.Init and Boot, so the game starts with them.
		PlayerPrefs.SetString("__THE_CROODS_GAME___Guide", "1");
		// Yesterday's reward was claimed a second before midnight.
		PlayerPrefs.SetString("__THE_CROODS_GAME___DailyTime", DateTime.Today.AddSeconds(-1).Ticks.ToString());
		RookieGuide.Init();
		Boot();
		Open("Login_UI/Camera/Anchor/Panel/Start", "DailyAttendance");
		Tap("Daily_UI/Camera/Anchor/Panel/Day1/ReceiveButton");
		// Day 1's reward is 30 meat.
		Assert.Equal(30, Saved().hasMeatCount);
		// A cloned effect object under the day's OK appears once the claim is made.
		Assert.NotNull(Find("Daily_UI/Camera/Anchor/Panel/Day1/OK/yanhua(Clone)"));
		RunUntil(() => Screen("Lobby"));
		Assert.True(LgDailyAttendance.IsAttendance);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheInstallFirstPayAndStarGiftsAreClaimedFromTheLobby()
	{
		Save(p =>
		{
			// A recharge count of 1 stands for one payment whose first-pay gift is not yet
			// claimed; claiming that gift raises the count to 2.
			p.rechargedGift = 1;
			// The 3 and 2 stars add up to the 5 that the star gift records in recvStarAwards.
			p.passScenes.Add(new LevelInfo { levelID = 1, star = 3 });
			p.passScenes.Add(new LevelInfo { levelID = 2, star = 2 });
		});
		ToLobby();
		Open(Lobby + "GiftBtn", "GiftBox");
		Assert.StartsWith("Coupon X2\nMeat X30\nGems X20\n", Label("Gifts_UI/Camera/Anchor/Panel/Label"));
		Tap("Gifts_UI/Camera/Anchor/Panel/ReceiveBtn");
		Assert.Equal("Welcome! Here is a gift to start with.", Label("Gifts_UI/Camera/Anchor/Panel/Label"));
		Open("Gifts_UI/Camera/Anchor/Panel/Close", "Lobby");
		// Once the install gift is claimed, its button is removed from the lobby.
		Assert.Null(Find(Lobby + "GiftBtn"));

		Open(Lobby + "FirstPayBtn", "FirstCharge");
		Tap("FirstPay_UI/Camera/Anchor/Panel/ReceiveBtn");
		Open("FirstPay_UI/Camera/Anchor/Panel/Close", "Lobby");
		Open(Lobby + "StarAwardBtn", "FullStarAward");
		Assert.Equal("Coupon X5\n", Label("StarLevel_UI/Camera/Anchor/Panel/Label"));
		Tap("StarLevel_UI/Camera/Anchor/Panel/ReceiveBtn");

		var saved = Saved();
		Assert.True(saved.isRecvSetupGift);
		Assert.Equal(2, saved.rechargedGift);
		Assert.Equal(5, saved.recvStarAwards);
		// Coupons come from three gifts: 2 from the install gift, 5 from the first-pay gift and 5
		// from the star gift. Meat is 30 from the install gift plus 100 from the first-pay gift,
		// and the 20 gems are the install gift's.
		Assert.Equal(2 + 5 + 5, saved.coupon);
		Assert.Equal(30 + 100, saved.hasMeatCount);
		Assert.Equal(20, saved.gem);
		Assert.Equal(1 + 2, saved.FindItem(108).count);
		Assert.Equal(1 + 2, saved.FindItem(113).count);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ARedeemCodeFromTheSettingsGrantsItsExchangedGift()
	{
		// Each line of the codes file holds a code and a space, then fields split by ^: a title, a
		// second text and rewards as id|count pairs split by ;. Here id 101 gives 20 meat, 102
		// gives 3 coupons and 100 gives 5 gems.
		File.WriteAllText(Path.Combine(serverData, "codes.txt"), "GIFT2026 Gift^For you^101|20;102|3;100|5\n");
		Boot();
		Open("Login_UI/Camera/Anchor/Panel/Setting", "Setting");
		Redeem("GIFT2026");
		var saved = Saved();
		Assert.Equal(20, saved.hasMeatCount);
		Assert.Equal(3, saved.coupon);
		Assert.Equal(5, saved.gem);
		Assert.Equal("Gift", Label("ExchangeGift_UI/Camera/Anchor/Panel/Title/Label"));
		Assert.Equal("X20", Label("ExchangeGift_UI/Camera/Anchor/Panel/G1/Label"));
		// Three rewards fill slots G1 to G3, so no G4 exists.
		Assert.Null(Find("ExchangeGift_UI/Camera/Anchor/Panel/G4"));
		Tap("ExchangeGift_UI/Camera/Anchor/Panel/ReceiveBtn");
		RunUntil(() => Screen("Setting"));
		// The same code again has been redeemed.
		Redeem("GIFT2026");
		// The second redeem is refused with the same message an unknown code gets, and the gems
		// stay at 5.
		Assert.Equal("兑换码不存在或已经被兑换", Label("ExchangeGift_UI/Camera/Anchor/MessageBox/Sprite/Label"));
		Assert.Equal(5, Saved().gem);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PlatformPaymentMessagesGrantGemsOnlyWhenPaidAndDoubleTheFirstCharge()
	{
		ToLobby();
		// Before any payment the first-pay offer leads to the gem mall.
		Open(Lobby + "FirstPayBtn", "FirstCharge");
		Open("FirstPay_UI/Camera/Anchor/Panel/ReceiveBtn", "GemMall");
		// Root receives the platform's payment callbacks, which the test sends here as messages.
		var root = GameObject.Find("Root");
		Tap(Mall + "Pack20");
		// Result "1" after Pack20 pays it: the first charge is doubled to 40 gems and the recharge
		// count becomes 1.
		root.SendMessage("OnPayingResult", "1");
		Assert.Equal(40, Saved().gem);
		Assert.Equal(1, Saved().rechargedGift);
		Assert.Equal("40", Label(Mall + "Gem"));
		Assert.Null(Find(Pay));
		Tap(Mall + "Pack40");
		// The second charge isn't doubled: Pack40 adds 40 to make 80. A result of "0", with or
		// without an amount, adds nothing.
		root.SendMessage("OnPayingResult", "1");
		root.SendMessage("OnPayingResultWithAmount", "0|500");
		root.SendMessage("OnPayingResult", "0");
		Assert.Equal(80, Saved().gem);

		// An order verification shows a window that closes by itself and grants no gems.
		root.SendMessage("OnVerifyOrder", "order-1");
		Assert.NotNull(Find("GemMall_UI/Camera/Anchor/Verification_UI"));
		RunUntil(() => Find("GemMall_UI/Camera/Anchor/Verification_UI") == null);
		Assert.Equal(80, Saved().gem);

		// Products arrive as entries split by ; with fields split by |, and the label lists the
		// second and third fields of each entry, one per line.
		root.SendMessage("OnProductsResponse", "gem|60 Gems|6;gem|120 Gems|12");
		Assert.Equal("60 Gems 6\n120 Gems 12\n", Label(Mall + "Products"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void InThePigPenAHenSpeedsUpATappedEggAndADraggedPetJoinsTheTeamOnTheSlotItIsDroppedOn()
	{
		int pet = 0, egg = 0;
		// The pet made with 1002 is reached at spawner 1 and the egg at spawner 2, after the
		// starting role at spawner 0.
		Save(p => { pet = p.GenPets(1002, 100).uid; egg = p.GenPets(1003, 0).uid; p.gem = 5; });
		ToLobby();
		Open(Lobby + "LeftBar/PigpenBtn", "Pigpen");
		// A tap on the egg opens the hen menu over it.
		Gesture("OnTap", new TapGesture(), 2);
		// Chicken0 costs all 5 gems.
		Tap(Pen + "EggMenu/Chicken0");
		Tap("Pigpen_UI/Camera/Anchor/MessageBox/Sprite/OK");
		var saved = Saved();
		Assert.Equal(0, saved.gem);
		Assert.Equal(10, saved.FindFormHoldPets(egg).hatching);
		// With 7200 as the argument, the egg has 3590 to 3600 left, which is half of 7200 less the
		// seconds the test has run.
		Assert.InRange(saved.FindFormHoldPets(egg).Remaining(7200), 3590, 3600);
		// The hen is spawned as a child of the egg's spawner and named after it.
		Assert.NotNull(GameObject.Find("Spawner2/__HEN_Spawner2"));
		Assert.Null(Find(Pen + "EggMenu"));

		// A drag of the pet from the pen lifts its icon and drops it on battle slot 1.
		Gesture("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Started }, 1);
		Assert.Equal("head_1002", Find(Pen + "Template/Icon").GetComponent<UISprite>().spriteName);
		// Dropped on the screen point of battle slot War1, the lifted icon is removed and the
		// pet's uid fills usedPets[1].
		Gesture("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Ended }, At(Pen + "Backpack/War1"));
		Assert.Null(Find(Pen + "Template"));
		Assert.Equal(pet, Saved().usedPets[1]);
		Assert.Equal("Runner", Label(Pen + "Backpack/War1/Label"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ShortOfMeatOrCopiesALevelUpLeadsToTheShopsMeatOrEggs()
	{
		// 39 meat is one short of the 40 a level-up takes, and 10 gems buy one meat ware.
		Save(p => { p.hasMeatCount = 39; p.gem = 10; });
		// The shop's static ware selections are set before the game starts; the asserts then show
		// which ware each redirect selects.
		LgShopping.selectTab2Ware = 3;
		LgShopping.selectTab0Ware = 0;
		ToLobby();
		Open(Lobby + "LeftBar/PigpenBtn", "Pigpen");
		Open(Pen + "Backpack/War0", "PetIntro");
		Open("PetIntro_UI/Camera/Anchor/Panel/LevelupBtn", "Shop");
		Assert.Equal("Meat", Label(Shop + "Infos/Name"));
		Tap(Shop + "Infos/Button");
		Tap("Shopping_UI/Camera/Anchor/MessageBox/Sprite/OK");
		Open(Shop + "Close", "PetIntro");
		// With 89 meat the level-up is still refused; the box's OK opens the shop on the Egg ware,
		// and the level stays 0.
		Tap("PetIntro_UI/Camera/Anchor/Panel/LevelupBtn");
		Open("PetIntro_UI/Camera/Anchor/MessageBox/Sprite/OK", "Shop");
		Assert.Equal("Egg", Label(Shop + "Infos/Name"));
		Assert.Equal(0, Saved().holdPets[0].level);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ShortOfCouponsTheShopTurnsToTheCouponPack()
	{
		Save(p => p.gem = 10);
		ToShopWare(0, 1);
		Tap(Shop + "Infos/Button");
		// With 10 gems and no coupons the egg can't be bought, so the shop switches to tab 2 and
		// selects the coupon pack without buying anything.
		Assert.Equal("Not enough coupons.", Label("Shopping_UI/Camera/Anchor/MessageBox/Sprite/Label"));
		Assert.True(Find(Shop + "Tab2").GetComponent<UIToggle>().value);
		Assert.Equal("Coupons", Label(Shop + "Infos/Name"));
		Assert.Equal(0, Saved().coupon);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AnUnknownRedeemCodeGrantsNothing()
	{
		const string window = "Setting_UI/Camera/Anchor/GemExchange_UI";
		Boot();
		Open("Login_UI/Camera/Anchor/Panel/Setting", "Setting");
		Tap("Setting_UI/Camera/Anchor/Panel/Tab1/InputCode");
		// Close removes the whole exchange window, not just its panel.
		Tap(window + "/Panel/Close");
		Assert.Null(Find(window));
		// Text shaped like a reward list is not a code: it is refused, and gems, coupons and meat
		// all stay at 0.
		Redeem("x^y^100|5000");
		Assert.Equal("兑换码不存在或已经被兑换", Label("ExchangeGift_UI/Camera/Anchor/MessageBox/Sprite/Label"));
		Open("ExchangeGift_UI/Camera/Anchor/MessageBox/Sprite/OK", "Setting");
		var saved = Saved();
		Assert.Equal(0, saved.gem + saved.coupon + saved.hasMeatCount);
		Assert.Empty(EngineHost.Errors);
	}
}
