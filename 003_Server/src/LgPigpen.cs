/*
 * Runs the pet pen screen, where the player's held pets are shown five per page on spawn points,
 * each with a floating hunger or hatch-countdown widget, alongside three battle slots (War0 to
 * War2). Start sets the camera, caches UI roots, positions the widgets, works out which pets are
 * still eggs, then fills the slots and the current page. Each frame, Update counts up a timer, and
 * about once a second it checks the tracked eggs through CheckEgg, which swaps a hatched egg for
 * its pet model. Feeding, hen hatching and slot changes all follow one pattern: reload Global.Host
 * from the AnalogServer cache, change it, stamp lastSaveDate, write it back, then refresh the
 * affected widgets. Slot changes also post the three slot pets to a server. pageNum is static, so
 * the page being viewed stays the same across instances of this component in one run.
 */
using System;
using UnityEngine;
using Common;

public class LgPigpen : MonoBehaviour {
	/// <summary>
	/// Pets shown per page, and the number of Spawner and HungerT nodes looked up; page p covers
	/// held-pet indices p*5 through p*5+4.
	/// </summary>
	private const int MaxDisplayCount = 5;

	/// <summary>
	/// Backpack node holding the War0..War2 slot widgets; UpdatePets and OnFeedPet read it.
	/// </summary>
	private Transform favoRoot;
	/// <summary>
	/// Panel that holds HungerT0..HungerT4, one widget per spawner position.
	/// </summary>
	private Transform hungerRoot;
	/// <summary>
	/// Static so the static ShowTemplate can reach it; it is only assigned in Start.
	/// </summary>
	public static Transform template = null;
	public static DragDropPet lastHit = null;
	// 当前显示的owned Pet的位置。
	private static int pageNum = 0;
	// Egg的检查间隔（秒）
	private float hatchingTimer;
	/// <summary>
	/// Item id picked by OnAccHatchingL/M/H (105, 106 or 107) and read later by BuyChicken.
	/// </summary>
	private int selectHatching;
	// 注意：List中一些元素被认为“eggState”，将需要更新时间来实时检查其状态。
	private System.Collections.Generic.List<int> petsIndex = new System.Collections.Generic.List<int>();
	/// <summary>
	/// Counts attempts to take the pet out of slot 0; OnRemovePet switches its message after two.
	/// </summary>
	private int removedCount = 0;

	/// <summary>
	/// Order matters: widgets are placed before anything fills them, and UpdatePetAges sets
	/// eggState before SpawnPet and SetCurrentDisplay read it to choose models and widget modes.
	/// </summary>
	void Start () {
		ResetCameraView();
		
		// 内置资源。
		petShader = Shader.Find("Toon/Basic");

		// 缓存数据
		hungerRoot = this.transform.FindChild("Camera/Anchor/Panel");
		// 布局：[0]	瓜哥，[1~2]	战斗位
		favoRoot = this.transform.FindChild("Camera/Anchor/Panel/Backpack");
		template = this.transform.FindChild("Camera/Anchor/Panel/Template");
		// Kept hidden until ShowTemplate turns it on for a drag.
		template.gameObject.SetActive(false);

		// 可用肉段数量
		UILabel label = this.transform.FindChild("Camera/Anchor/Panel/Feed/Label").GetComponent<UILabel>();
		// Meat count is shown as "X" plus the count, e.g. X3.
		label.text = "X" + Global.Host.hasMeatCount;

		// 清除孵蛋成功标记。
		PlayerPrefs.SetInt("__THE_CROODS_GAME___NewPet", 0);

		InitHungerUIPt();
		UpdatePetAges();
		UpdatePets();
		
		// pageNum is static, so reopening the pen shows the page viewed last.
		SetCurrentDisplay(pageNum);
		OnTeaching();
	}

	/// <summary>
	/// Advances at most one guide phase per call, checked in the order ViewPet, Feeding, DragPet;
	/// Feeding also needs meat and the first held pet's hunger below 100.
	/// </summary>
	public static void OnTeaching() {
		if (!RookieGuide.IsPass(RookieGuide.Phase.ViewPet) && Global.Host.holdPets.Count > 1) {
			RookieGuide.Update(RookieGuide.Phase.ViewPet);
		}
		else if (!RookieGuide.IsPass(RookieGuide.Phase.Feeding) && Global.Host.hasMeatCount > 0 && Global.Host.holdPets[0].hunger < 100) {
			RookieGuide.Update(RookieGuide.Phase.Feeding);
		}
		else if (!RookieGuide.IsPass(RookieGuide.Phase.DragPet) && Global.Host.holdPets.Count > 1) {
			RookieGuide.Update(RookieGuide.Phase.DragPet);
		}
	}

	/// <summary>
	/// Projects each Spawner's world position to screen pixels, moves the origin to the screen
	/// centre, shifts it 40 left and 12 down, then scales by the root's pixelSizeAdjustment.
	/// Example on 1280x720 with a spawner at (700,400): x = 700-680 = 20, y = 400-372 = 28.
	/// </summary>
	void InitHungerUIPt() {
		for (int i=0; i<LgPigpen.MaxDisplayCount; ++i) {
			Transform t = hungerRoot.FindChild("HungerT"+i);
			UIRoot r = NGUITools.FindInParents<UIRoot>(t.gameObject);
			GameObject s = GameObject.Find("Spawner"+i);
			// The assignment to Vector2 drops the depth component of the screen point.
			Vector2 pos = Camera.main.WorldToScreenPoint(s.transform.position);
			pos.y -= Screen.height * 0.5f + 12;
			pos.x -= Screen.width * 0.5f + 40;
			
			t.localPosition = pos * r.pixelSizeAdjustment;
		}
	}

	/// <summary>
	/// Rebuilds petsIndex from scratch, so it can be called again after any change. A pet is an egg
	/// while Remaining(hatchTime) is above 1 second. A pet whose roleID is not in roles keeps its
	/// old eggState and is not tracked.
	/// </summary>
	void UpdatePetAges() {
		petsIndex.Clear();
		
		for (int i = 0; i < Global.Host.holdPets.Count; ++i) {
			float rate = GetHatchingRate(i);
			if (AssetLoader.Instance.roles.ContainsKey((int)Global.Host.holdPets[i].roleID)) {
				// With 1 second or less left, a pet already counts as hatched, which matches
				// CheckEgg's under-1-second test closely.
				Global.Host.holdPets[i].eggState = Global.Host.holdPets[i].Remaining(AssetLoader.Instance.roles[(int)Global.Host.holdPets[i].roleID].hatchTime) > 1;
				if (Global.Host.holdPets[i].eggState) {
					petsIndex.Add(i);
				}
			}
			else Debug.Log("not find "+Global.Host.holdPets[i].roleID);
		}
	}

	// http://wiki.unity3d.com/index.php/FieldOfViewAutoFit
	// 如果y为60，aspect为1.5（3:2）是完美的墙。
	static void ResetCameraView()
	{
		// Aspect ratio form of: Numerator/Denominator
		if (Camera.main.aspect == (3f / 2f)) // Handle 2:3 aspect ratio with 60 fov
		{
			// These are exact float comparisons, so an aspect that matches none of the three
			// ratios keeps the camera's current field of view.
			Camera.main.fieldOfView = 60f;
		}
		else if (Camera.main.aspect == (16f / 10f)) // Handle 16:10 aspect ratio with 57 fov
		{
			Camera.main.fieldOfView = 57f;
		}
		else if (Camera.main.aspect == (16f / 9f)) // Handle 16:9 aspect ratio with 52 fov
		{
			Camera.main.fieldOfView = 52f;
		}
	}

	/// <summary>
	/// The per-frame work is only the egg timer.
	/// </summary>
	void Update() {
		UpdateHatchingTime();
	}

	/// <summary>
	/// hatchingTimer accumulates frame time. Once it passes 1 second, the tracked eggs are scanned
	/// and the timer resets to 0, so checks run slightly more than a second apart.
	/// </summary>
	void UpdateHatchingTime() {
		// 每秒检查缓存的eggState。
		if (hatchingTimer > 1) {
			// The scan stops at the first hatch, so it never goes on over a list whose entries
			// were just shifted. Other eggs that hatched in the same second are caught on later
			// checks.
			for (int i = 0; i < petsIndex.Count; ++i) {
				// eggState变为非eggState了。停止定期检查。
				if (CheckEgg(petsIndex[i])) {
					petsIndex.RemoveAt(i);
					break;
				}
			}
			hatchingTimer = 0;
		}

		hatchingTimer += Time.deltaTime;
	}
	
	/// <summary>
	/// Returns true once the egg has under 1 second left. In that case it clears eggState and, if
	/// the pet is on the current page, replaces its spawner model and turns its widget into a
	/// hunger bar. Otherwise it refreshes the visible countdown and returns false. Example: i = 7
	/// on page 1 is Spawner2 and HungerT2.
	/// </summary>
	bool CheckEgg(int i) {
		float rate = GetHatchingRate(i);
		double seconds = AssetLoader.Instance.roles[(int)Global.Host.holdPets[i].roleID].hatchTime;
		TimeSpan r = TimeSpan.FromSeconds(Global.Host.holdPets[i].Remaining(seconds));
		
		if (r.TotalSeconds < 1) {
			Global.Host.holdPets[i].eggState = false;

			// 更新UI
			int ip = i / LgPigpen.MaxDisplayCount;
			if (ip == LgPigpen.pageNum) {
				GameObject spawner = GameObject.Find("Spawner" + (i - LgPigpen.pageNum * LgPigpen.MaxDisplayCount));
				// Destroy is deferred to the end of the frame, so the old egg coexists with the
				// new model for this frame.
				for (int k = 0; k < spawner.transform.childCount; ++k)
					GameObject.Destroy(spawner.transform.GetChild(k).gameObject);
				
				// 孵化
				SpawnPet(i, spawner);
				
				Transform t = hungerRoot.FindChild("HungerT" + (i - LgPigpen.pageNum * LgPigpen.MaxDisplayCount));
				t.FindChild("MeetSprite").gameObject.SetActive(true);
				t.FindChild("Time").gameObject.SetActive(false);
				
				UISlider hslider = t.GetComponent< UISlider >();
				// Hunger runs 0 to 100 and the slider 0 to 1, e.g. 64 gives 0.64.
				hslider.value = Global.Host.holdPets[i].hunger * 0.01f;
			}
			return true;
		}
		
		int ip2 = i / LgPigpen.MaxDisplayCount;
		if (ip2 == LgPigpen.pageNum) {
			Transform t = hungerRoot.FindChild("HungerT" + (i - LgPigpen.pageNum * LgPigpen.MaxDisplayCount));
			
			UISlider hslider = t.GetComponent< UISlider >();
			TimeSpan span = Global.Host.holdPets[i].Age;
			// Progress is age over hatch time, e.g. 1800 s of 7200 s gives 0.25.
			hslider.value = (float)(span.TotalSeconds / seconds);
			
			UILabel rtLabel = t.FindChild("Time").GetComponent< UILabel >();
			rtLabel.text = NGUITools.L("还剩：");
			// Days are folded into hours, and zero parts are left out. Example: 1 day 2 h 0 min 5
			// s shows 26 hours and 5 seconds, with no minutes part.
			if (r.Hours > 0 || r.Days > 0)
				rtLabel.text += (r.Hours + r.Days * 24) + NGUITools.L("小时");
			
			if (r.Minutes > 0)
				rtLabel.text += r.Minutes + NGUITools.L("分");
			
			if (r.Seconds > 0)
				rtLabel.text += r.Seconds + NGUITools.L("秒");
		}
		return false;
	}

	/// <summary>
	/// Maps the pet's hatching item to a growth rate: ChickenLevel10 gives 3600, ChickenLevel11
	/// gives 0.5, ChickenLevel12 gives 0, and any other value gives 1. OnAcceleratedHatching passes
	/// the result to Growing.
	/// </summary>
	static float GetHatchingRate(int i) {
		float rate = 1;
		int hatching = Global.Host.holdPets[i].hatching;
		if (hatching == (int)Item.Type.ChickenLevel10) {
			rate = 3600;	// ChickenLevel10
		}
		else if (hatching == (int)Item.Type.ChickenLevel11) {
			rate = 0.5f;	// ChickenLevel11
		}
		else if (hatching == (int)Item.Type.ChickenLevel12) {
			rate = 0;		// ChickenLevel12
		}
		
		return rate;
	}

	/// <summary>
	/// Fills the three battle slots from usedPets, where a value above 0 is a pet uid and 0 means
	/// empty. An empty slot gets drag key 0 and hides its icon, name, bar and level-up mark.
	/// </summary>
	private void UpdatePets() {
		for (int k = 0; k < 3; ++k) {
			Transform node = favoRoot.FindChild("War" + k);
			DragDropPet drag = node.GetComponent< DragDropPet >();
			UISprite icon = node.FindChild("Icon").GetComponent< UISprite >();
			UILabel nameL = node.FindChild("Label").GetComponent< UILabel >();
			Transform hunger = node.FindChild("HungerBar");
			if (Global.Host.usedPets[k] > 0) {
				PetInfo pet = Global.Host.FindFormHoldPets(Global.Host.usedPets[k]);

				drag.key = Global.Host.usedPets[k];
				icon.gameObject.SetActive(true);
				nameL.gameObject.SetActive(true);
				nameL.text = AssetLoader.Instance.roles[(int)pet.roleID].name;
				icon.spriteName = AssetLoader.Instance.roles[(int)pet.roleID].icon;
				hunger.gameObject.SetActive(true);
				UISlider sld = hunger.GetComponent< UISlider >();
				sld.value = pet.hunger * 0.01f;
				UILabel ttl = hunger.FindChild("Label").GetComponent< UILabel >();
				ttl.text = pet.hunger.ToString() + "%";

				// tip is 1+2+...+(Level+1), so tip-(Level+1) is Level*(Level+1)/2. The level-up
				// mark shows when experience beyond that reaches Level+1. Example: Level 2 gives
				// tip 6 and base 3, so the mark shows from experience 6.
				int tip = 0;
				for (int m = 1; m <= pet.Level + 1; ++m) tip += m;
				int addExp = pet.experience - (tip - (pet.Level + 1));
				Transform lvup = node.FindChild("Levelup");
				lvup.gameObject.SetActive(addExp >= pet.Level + 1);

				// 星级。
				UpdateLevelStar(pet, hunger.FindChild("Level"));
			}
			else {
				drag.key = 0;
				icon.gameObject.SetActive(false);
				nameL.gameObject.SetActive(false);
				hunger.gameObject.SetActive(false);
				Transform lvup = node.FindChild("Levelup");
				lvup.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the drag icon at pt: the meat sprite when feeding, otherwise the held pet's role icon.
	/// For an egg it returns after activating the template, without setting the icon.
	/// </summary>
	public static void ShowTemplate(Vector3 pt, int uid, bool feed) {
		template.gameObject.SetActive(true);
		template.localPosition = pt;
		
		UISprite icon = template.FindChild("Icon").GetComponent< UISprite >();
		if (!feed) {
			PetInfo pet = Global.Host.holdPets.Find(pi=>pi.uid==uid);
			if (pet.eggState) return;
			else icon.spriteName = AssetLoader.Instance.roles[(int)pet.roleID].icon;
		}
		else icon.spriteName = "cwgl_3";
	}

	/// <summary>
	/// Does nothing when the current scene has no UI root or no LgPigpen on it.
	/// </summary>
	public static void HideEggMenu() {
		if (Game.CurrentScene.uiRoot != null) {
			LgPigpen ui = Game.CurrentScene.uiRoot.GetComponent< LgPigpen >();
			if (ui != null) {
				Transform egg = ui.transform.FindChild("Camera/Anchor/Panel/EggMenu");
				egg.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Refreshes the owned-count badges for the three chicken items and records the egg and its uid
	/// on a Chicken component, which is added once and reused. It then places the menu over the egg
	/// using the same centre shift as InitHungerUIPt, with no offset.
	/// </summary>
	public static void ShowEggMenu(Transform egg, int uid, float sizeAdju) {
		LgPigpen ui = Game.CurrentScene.uiRoot.GetComponent< LgPigpen >();
		if (ui != null) {
			Vector2 pos = Camera.main.WorldToScreenPoint(egg.position);
			Transform eggSet = ui.transform.FindChild("Camera/Anchor/Panel/EggMenu");
			eggSet.gameObject.SetActive(true);
			
			ItemInfo item = Global.Host.FindItem(Item.Type.ChickenLevel10);
			UpdateHasChickenCount(eggSet, item, "Chicken0");
			
			item = Global.Host.FindItem(Item.Type.ChickenLevel11);
			UpdateHasChickenCount(eggSet, item, "Chicken1");
			
			item = Global.Host.FindItem(Item.Type.ChickenLevel12);
			UpdateHasChickenCount(eggSet, item, "Chicken2");
			
			Chicken chc = eggSet.GetComponent< Chicken >();
			if (chc == null) chc = eggSet.gameObject.AddComponent< Chicken >();
			chc.egg = egg;
			chc.uid = uid;
			
			pos.y -= Screen.height * 0.5f;
			pos.x -= Screen.width * 0.5f;
			
			eggSet.transform.localPosition = pos * sizeAdju;
		}
	}
	
	/// <summary>
	/// The badge shows only when the item exists with a count above 0; otherwise it is hidden.
	/// </summary>
	private static void UpdateHasChickenCount(Transform menu, ItemInfo hasItem, string nodeName) {
		Transform badge = menu.FindChild(nodeName + "/Sprite");
		if (hasItem != null && hasItem.count > 0) {
			badge.gameObject.SetActive(true);
			UILabel countLabel = badge.FindChild( "Label" ).GetComponent< UILabel >();
			countLabel.text = hasItem.count.ToString();
		}
		else {
			if (badge.gameObject.activeSelf) badge.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// in_store is true when the player owns none of the chosen item. Only then are gem and coupon
	/// checked against the item's price. An owned item goes straight to hatching. Ids 105, 106 and
	/// 107 map to ChickenLevel10, 11 and 12.
	/// </summary>
	void BuyChicken() {
		bool in_store = Global.Host.FindItem(selectHatching) == null;
		Item item = AssetLoader.Instance.items.Find(it=>it.id == selectHatching);
		if (in_store && (Global.Host.gem < item.pice || Global.Host.coupon < item.coupon)) {
			LgMessageBox.Show(NGUITools.L("宝石不足"), string.Empty, string.Empty);
			return;
		}

		LgMessageBox.Hide();
		// 使用该道具孵化
		
		if (selectHatching == 105) {
			OnAcceleratedHatching(Item.Type.ChickenLevel10, selectHatching, in_store);
		}
		else if (selectHatching == 106) {
			OnAcceleratedHatching(Item.Type.ChickenLevel11, selectHatching, in_store);
		}
		else if (selectHatching == 107) {
			OnAcceleratedHatching(Item.Type.ChickenLevel12, selectHatching, in_store);
		}
	}

	/// <summary>
	/// Records the choice for BuyChicken and shows the price confirmation, passing "BuyChicken" to
	/// the message box. OnAccHatchingM and OnAccHatchingH work the same way for 106 and 107.
	/// </summary>
	void OnAccHatchingL() {
		selectHatching = 105;
		Item item = AssetLoader.Instance.items.Find(it=>it.id == selectHatching);
		LgMessageBox.Show(NGUITools.L("召唤小母鸡为您孵蛋需要花费") + " " + item.pice + " " 
		                  + NGUITools.L("钻石。削减孵化时间1小时。"), "BuyChicken", string.Empty);
	}

	void OnAccHatchingM() {
		selectHatching = 106;
		Item item = AssetLoader.Instance.items.Find(it=>it.id == selectHatching);
		LgMessageBox.Show(NGUITools.L("召唤母鸡为您孵蛋需要花费") + " " + item.pice + " " 
		                  + NGUITools.L("钻石。削减孵化时间一半。"), "BuyChicken", string.Empty);
	}

	void OnAccHatchingH() {
		selectHatching = 107;
		Item item = AssetLoader.Instance.items.Find(it=>it.id == selectHatching);
		LgMessageBox.Show(NGUITools.L("召唤老母鸡为您孵蛋需要花费") + " " + item.pice + " " 
		                  + NGUITools.L("钻石。削减全部孵化时间。"), "BuyChicken", string.Empty);
	}
	
	/// <summary>
	/// Acts on the pet whose uid ShowEggMenu stored on the Chicken component, and returns if it has
	/// already hatched. It swaps the egg for a hen playing "fudan", hides the menu, then on a
	/// cached player sets hatching, grows the pet at the matching rate, uses one item, charges if
	/// the item was bought, and saves. CheckEgg and UpdatePetAges then refresh the display and the
	/// tracking.
	/// </summary>
	void OnAcceleratedHatching(Item.Type level, int itemId, bool boughten) {
		Transform eggSet = this.transform.FindChild("Camera/Anchor/Panel/EggMenu");
		Chicken chc = eggSet.GetComponent< Chicken >();
		PetInfo pet = Global.Host.FindFormHoldPets(chc.uid);
		if (!pet.eggState) return;
		
		Transform parent = chc.egg.parent;
		for (int i = 0; i < parent.childCount; ++i)
			GameObject.Destroy(parent.GetChild(i).gameObject);
		
		GameObject go = Instantiate(Resources.Load("muji")) as GameObject;
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.LookAt(Camera.main.transform);
		go.name = "__HEN_" + chc.egg.parent.name;
		
		go.animation.CrossFadeQueued("fudan");
		chc.egg.gameObject.SetActive(false);

		eggSet.gameObject.SetActive(false);
		// The index is taken before the reload and reused on the reloaded player, so it assumes
		// the cache lists held pets in the same order.
		int id = Global.Host.IndexOfHoldPet(pet.uid);
		
		PlayerInfo player = null;
		if (AnalogServer.ReadObjectFromCache(out player) > 0) {
			Global.Host = player;

			pet = Global.Host.FindFormHoldPets(chc.uid);
			if (pet != null) {
				pet.hatching = (byte)level;
				// The rate is read after hatching is set, so it reflects the new chicken.
				float rate = GetHatchingRate(id);
				pet.Growing(AssetLoader.Instance.roles[(int)pet.roleID].hatchTime, rate);
				Global.Host.AddItem(itemId, -1);
				if (boughten) {
					Item item = AssetLoader.Instance.items.Find(it=>it.id == itemId);
					// Costs are clamped at 0, e.g. 3 gems minus a price of 5 leaves 0.
					Global.Host.gem = Mathf.Max(Global.Host.gem - item.pice, 0);
					Global.Host.coupon = Mathf.Max(Global.Host.coupon - item.coupon, 0);
				}
				
				// Save stamp as a 12-digit yyMMddHHmmss string.
				Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
				AnalogServer.WriteObjectToCache(Global.Host);
			}
		}
		
		CheckEgg(id);
		UpdatePetAges();
	}

	/// <summary>
	/// For each of the five positions on the page, clears the spawner, spawns the pet if one
	/// exists, and shows either the hunger view (hatched pet) or the countdown view (egg).
	/// Positions past the end of holdPets have their widget hidden.
	/// </summary>
	void SetCurrentDisplay(int page) {
		int i = 0;
		for (int m=page * LgPigpen.MaxDisplayCount; m<(page+1)*LgPigpen.MaxDisplayCount; ++m) {
			i = m - LgPigpen.pageNum * LgPigpen.MaxDisplayCount;
			GameObject spawner = GameObject.Find("Spawner" + i);
			// DestroyImmediate removes children at once, so the loop counts down to keep indices
			// valid, and the spawner is empty before SpawnPet adds the new model.
			for (int k = spawner.transform.childCount - 1; k >= 0; --k)
				GameObject.DestroyImmediate(spawner.transform.GetChild(k).gameObject);
			
			Transform t = hungerRoot.FindChild("HungerT"+i);
			if (m < Global.Host.holdPets.Count) {
				SpawnPet(m, spawner);
				t.gameObject.SetActive(true);
				if (!Global.Host.holdPets[m].eggState) {
					t.FindChild("Time").gameObject.SetActive(false);
					Transform img = t.FindChild("MeetSprite");
					img.gameObject.SetActive(true);
				
					UISlider hslider = t.GetComponent< UISlider >();
					hslider.value = Global.Host.holdPets[m].hunger * 0.01f;

					UISprite showNode = img.GetComponent< UISprite >();
					// Thresholds: above 80 gives cwgl_8, above 50 gives cwgl_9, above 20 gives
					// cwgl_10, and anything else gives cwgl_11. For example, 50 gives cwgl_10.
					if (Global.Host.holdPets[m].hunger > 80) showNode.spriteName = "cwgl_8";
					else if (Global.Host.holdPets[m].hunger > 50) showNode.spriteName = "cwgl_9";
					else if (Global.Host.holdPets[m].hunger > 20) showNode.spriteName = "cwgl_10";
					else showNode.spriteName = "cwgl_11";

					// 星级。
					Transform levelNode = t.FindChild("Level");
					levelNode.gameObject.SetActive(true);
					PetInfo pet = Global.Host.holdPets[m];
					int tip = 0;
					for (int n = 1; n <= pet.Level + 1; ++n) tip += n;
					int addExp = Global.Host.holdPets[m].experience - (tip - (pet.Level + 1));

					Transform lvup = t.FindChild("Levelup");
					lvup.gameObject.SetActive(addExp >= pet.Level + 1);

					UpdateLevelStar(Global.Host.holdPets[m], levelNode);
				}
				else {
					t.FindChild("Time").gameObject.SetActive(true);
					t.FindChild("MeetSprite").gameObject.SetActive(false);

					UISlider hslider = t.GetComponent< UISlider >();
					double seconds = AssetLoader.Instance.roles[(int)Global.Host.holdPets[m].roleID].hatchTime;
					TimeSpan span = Global.Host.holdPets[m].Age;
					hslider.value = (float)(span.TotalSeconds / seconds);
					
					UILabel rtLabel = t.FindChild("Time").GetComponent< UILabel >();
					TimeSpan r = TimeSpan.FromSeconds(Global.Host.holdPets[m].Remaining(seconds));
					rtLabel.text = NGUITools.L("还剩：");
					if (r.Hours > 0 || r.Days > 0) rtLabel.text += (r.Hours + r.Days * 24) + NGUITools.L("小时");
					if (r.Minutes > 0) rtLabel.text += r.Minutes + NGUITools.L("分");
					if (r.Seconds > 0) rtLabel.text += r.Seconds + NGUITools.L("秒");
					
					Transform levelNode = t.FindChild("Level");
					levelNode.gameObject.SetActive(false);
					Transform lvup = t.FindChild("Levelup");
					lvup.gameObject.SetActive(false);
				}
			}
			else {
				t.gameObject.SetActive(false);
			}
		}
		
		for (int m = i+1; m < LgPigpen.MaxDisplayCount; ++m) {
			Transform t = hungerRoot.FindChild("HungerT"+i);
			t.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Set in Start by Shader.Find and applied by SpawnPet to hatched pet models.
	/// </summary>
	static Shader petShader = null;
	/// <summary>
	/// Picks the model: a hatched pet gets its role model, an egg with a hatching item gets the hen
	/// "muji", and any other egg gets "Egg". Role models and eggs are scaled by 2, while the hen
	/// plays "fudan" at its own scale. Each spawned object gets a DragDropPet keyed by the pet uid.
	/// </summary>
	static void SpawnPet(int i, GameObject o) {
		var pet = Global.Host.holdPets[i];
		
		string model = "Egg";
		if (!pet.eggState) model = AssetLoader.Instance.roles[(int)pet.roleID].model;
		else if (pet.hatching != 0) model = "muji";
		GameObject go = Instantiate(Resources.Load(model)) as GameObject;
		go.transform.parent = o.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.LookAt(Camera.main.transform);
		
		if (model == "muji") {
			go.animation.Play("fudan");
		}
		else {
			if (model != "Egg") {
				SkinnedMeshRenderer[] rs =	go.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
				// Reading .material gives each renderer its own material instance before the
				// shader swap.
				for (int k = 0; k < rs.Length; ++k) rs[k].material.shader = petShader;
			}
			go.transform.localScale *= 2f;
		}
	
		// pet.uid
		DragDropPet dd = go.AddComponent< DragDropPet >();
		dd.key = Global.Host.holdPets[i].uid;
	}

	void OnClose() {
		Game.ChangeScene("Lobby", 0f);
	}

	/// <summary>
	/// Last page index is count/5, less one on an exact multiple. Example: 10 pets gives page 1, 11
	/// pets gives page 2. Egg tracking is rebuilt before the new page is drawn.
	/// </summary>
	void OnToNext() {
		int page = Global.Host.holdPets.Count / LgPigpen.MaxDisplayCount;
		if (Global.Host.holdPets.Count % LgPigpen.MaxDisplayCount == 0) page--;
		
		if (pageNum == page) {
			return;
		}
		// 翻页了，所有显示需要更新
		pageNum++;
		pageNum = Mathf.Min(pageNum, page);
		UpdatePetAges();
		SetCurrentDisplay(pageNum);
	}

	/// <summary>
	/// Page 0 is the floor, and egg tracking is rebuilt before redrawing.
	/// </summary>
	void OnToPrev() {
		if (pageNum == 0) {
			return;
		}
		// 翻页了，所有显示需要更新
		pageNum--;
		pageNum = Mathf.Max(0, pageNum);
		UpdatePetAges();
		SetCurrentDisplay(pageNum);
	}

	/// <summary>
	/// Hands out meat in list order, at 8 hunger per piece. Each pet needs ceil((100-hunger)/8)
	/// pieces, capped by what is left. Example: hunger 70 needs 4 pieces and ends at 100 after
	/// clamping; with only 2 left it ends at 86. The two flags limit the refresh to the slots and
	/// page that changed.
	/// </summary>
	void OnFeedAllPet() {
		bool updateUsedPets = false;
		bool updatePage = false;
		if (Global.Host.hasMeatCount > 0) {
			PlayerInfo player = null;
			// If the cache read fails, nothing is fed, but the labels and widgets below still
			// redraw from the current data.
			if (AnalogServer.ReadObjectFromCache(out player) > 0) {
				Global.Host = player;
				
				for (int k=0; k<Global.Host.holdPets.Count;++k) {
					if (Global.Host.holdPets[k].hunger >= 100) continue;
					if (!updateUsedPets) updateUsedPets = Global.Host.IndexOfUsedPet(Global.Host.holdPets[k].uid) >= 0;
					if (!updatePage) updatePage = (k / LgPigpen.MaxDisplayCount) == (LgPigpen.pageNum);
					
					int limit = 100 - Global.Host.holdPets[k].hunger;
					int coverMeat = limit / 8 + (limit % 8 > 0 ? 1 : 0);
					if (Global.Host.hasMeatCount <= coverMeat) 
						coverMeat = Global.Host.hasMeatCount;
					
					Global.Host.holdPets[k].hunger = Mathf.Min(Global.Host.holdPets[k].hunger + 8 * coverMeat, 100);
					Global.Host.hasMeatCount -= coverMeat;
					
					// Stops as soon as the meat runs out; later pets stay unfed.
					if (Global.Host.hasMeatCount <= 0) break;
				}
				
				Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
				AnalogServer.WriteObjectToCache(Global.Host);
			}

			// 剩余肉段数量
			UILabel label = this.transform.FindChild("Camera/Anchor/Panel/Feed/Label").GetComponent< UILabel >();
			label.text = "X" + Global.Host.hasMeatCount;
			
			int i = 0;
			for (int m=LgPigpen.pageNum * LgPigpen.MaxDisplayCount; m<(LgPigpen.pageNum+1)*LgPigpen.MaxDisplayCount; ++m) {
				i = m - LgPigpen.pageNum * LgPigpen.MaxDisplayCount;
				Transform t = hungerRoot.FindChild("HungerT"+i);
				if (m < Global.Host.holdPets.Count && !Global.Host.holdPets[m].eggState) {
					UISlider hslider = t.GetComponent< UISlider >();
					hslider.value = Global.Host.holdPets[m].hunger * 0.01f;
					
					UISprite showNode = t.FindChild("MeetSprite").GetComponent< UISprite >();
					if (Global.Host.holdPets[m].hunger > 80) showNode.spriteName = "cwgl_8";		// 吃饱啦！
					else if (Global.Host.holdPets[m].hunger > 50) showNode.spriteName = "cwgl_9";	// 五分饱了
					else if (Global.Host.holdPets[m].hunger > 20) showNode.spriteName = "cwgl_10";	// 一点也不饿了
					else showNode.spriteName = "cwgl_11";											// 再不喂就饿死了！
				}
			}
			
			UpdatePetAges();
			if (updateUsedPets) UpdatePets();
			if (updatePage) SetCurrentDisplay(LgPigpen.pageNum);
		}

		// The guide phases are updated even when there was no meat to feed.
		if (!RookieGuide.IsPass(RookieGuide.Phase.Feeding)) {
			RookieGuide.Save(RookieGuide.Phase.Feeding, false);
		}
		if (!RookieGuide.IsPass(RookieGuide.Phase.DragPet) && Global.Host.holdPets.Count > 1) {
			RookieGuide.Update(RookieGuide.Phase.DragPet);
		}
	}

	/// <summary>
	/// Feeds one piece (+8, capped at 100) to a pet below 100. Meat is checked before and after the
	/// reload because the cached player may hold a different count. The pet's page widget and, if
	/// it sits in a battle slot, the slot bar are then refreshed.
	/// </summary>
	void OnFeedPet(int uid) {
		// 给持有的Pet喂食
		PetInfo pet = Global.Host.FindFormHoldPets(uid);
		if (pet != null && pet.hunger < 100) {
			PlayerInfo player = null;
			if (Global.Host.hasMeatCount > 0 && AnalogServer.ReadObjectFromCache(out player) > 0) {
				Global.Host = player;
				
				if (Global.Host.hasMeatCount > 0) {
					// 食物充足
					pet = Global.Host.FindFormHoldPets(uid);
					pet.hunger = Mathf.Min(pet.hunger + 8, 100);
					Global.Host.hasMeatCount--;
					
					Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
					AnalogServer.WriteObjectToCache(Global.Host);
					
					UpdatePetAges();
					
					// 刷新进度条
					int id = Global.Host.holdPets.IndexOf(pet) - pageNum * LgPigpen.MaxDisplayCount;
					Transform hungerNode = this.transform.FindChild("Camera/Anchor/Panel/HungerT" + id);
					UISlider hslider = hungerNode.GetComponent< UISlider >();
					hslider.value = pet.hunger * 0.01f;
					
					UISprite icon = hungerNode.FindChild("MeetSprite").GetComponent< UISprite >();
					if (pet.hunger > 80) icon.spriteName = "cwgl_8";		// 吃饱啦！
					else if (pet.hunger > 50) icon.spriteName = "cwgl_9";	// 五分饱了
					else if (pet.hunger > 20) icon.spriteName = "cwgl_10";	// 一点也不饿了
					else icon.spriteName = "cwgl_11";						// 再不喂就饿死了！
					
					id = Global.Host.IndexOfUsedPet( uid );
					if (id >= 0) {
						hungerNode = favoRoot.FindChild("War"+id+"/HungerBar");
						hslider = hungerNode.GetComponent< UISlider >();
						hslider.value = pet.hunger * 0.01f;
						
						UILabel ttl = hungerNode.FindChild("Label").GetComponent< UILabel >();
						ttl.text = pet.hunger.ToString() + "%";
					}
					
					// 剩余肉段数量
					UILabel label = this.transform.FindChild("Camera/Anchor/Panel/Feed/Label").GetComponent< UILabel >();
					label.text = "X" + Global.Host.hasMeatCount;
				}
			}

			if (!RookieGuide.IsPass(RookieGuide.Phase.Feeding)) {
				RookieGuide.Save(RookieGuide.Phase.Feeding, false);
			}
			if (!RookieGuide.IsPass(RookieGuide.Phase.DragPet) && Global.Host.holdPets.Count > 1) {
				RookieGuide.Update(RookieGuide.Phase.DragPet);
			}
		}
	}

	/// <summary>
	/// Handles a drop. When arg.ui is false, a pen pet lands on a slot whose name has at most four
	/// characters, with the slot digit from index 3 (as in War2); a pet already in a slot is
	/// swapped, otherwise it is inserted. When arg.ui is true, two slots swap. Only roles with id
	/// 1001 or less may occupy slot 0, and slot-to-slot moves never touch slot 0.
	/// </summary>
	void OnSelectPet(DragDropPet.Arg arg) {
		if (!arg.ui) {
			if (arg.sender.name.Length > 4) return;
			int si = Global.Host.IndexOfUsedPet(arg.collider.key);
			if (si >= 0) {
				// 交换Pet位置
				int ti = System.Convert.ToInt32(arg.sender.name.Substring(3));
				PetInfo pet = Global.Host.FindFormHoldPets(arg.collider.key);
				if (pet == null) return;
				if (pet.roleID > 1001 && ti == 0) {
					// 非瓜哥
					LgMessageBox.Show("这里是【[ff0000]瓜哥[-]】的位置", string.Empty, string.Empty);
					return;
				}
				if (si != ti) OnSwapPet(si, ti);
				if (!RookieGuide.IsPass(RookieGuide.Phase.DragPet)) {
					RookieGuide.Save(RookieGuide.Phase.DragPet, false);
				}
			}
			else {
				PetInfo pet = Global.Host.FindFormHoldPets(arg.collider.key);
				if (pet == null) return;
				
				int k = System.Convert.ToInt32(arg.sender.name.Substring(3));
				if (pet.roleID > 1001 && k == 0) {
					// 非瓜哥
					LgMessageBox.Show("这里是【[ff0000]瓜哥[-]】的位置", string.Empty, string.Empty);
					return;
				}
				
				// Reads straight into Global.Host, then inserts, saves and posts the slots to the
				// server.
				if (AnalogServer.ReadObjectFromCache(out Global.Host) > 0) {
					Global.Host.InsertUsedPet(k, arg.collider.key);
					Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
					AnalogServer.WriteObjectToCache(Global.Host);
					
					UpdatePetAges();
					SaveToServer();
				}
				if (!RookieGuide.IsPass(RookieGuide.Phase.DragPet)) {
					RookieGuide.Save(RookieGuide.Phase.DragPet, false);
				}
			}
		}
		else {
			// 交换index1、2及其相应的UsedPets。
			if (arg.sender.name.Length > 4 || arg.collider.name.Length > 4) return;
			int sl = Convert.ToInt32(arg.sender.name.Substring(3));
			int tr = Convert.ToInt32(arg.collider.name.Substring(3));
			if (sl == 0 || tr == 0) {
				// 非瓜哥
				LgMessageBox.Show("【[ff0000]瓜哥[-]】的位置不能乱动", string.Empty, string.Empty);
				return;
			}
			OnSwapPet(sl, tr);
			if (!RookieGuide.IsPass(RookieGuide.Phase.DragPet)) {
				RookieGuide.Save(RookieGuide.Phase.DragPet, false);
			}
		}
		
		UpdatePets();
	}

	/// <summary>
	/// Swaps two slots on a freshly read player, saves it, and posts the new slots to the server.
	/// </summary>
	void OnSwapPet(int index1, int index2) {
		if (AnalogServer.ReadObjectFromCache(out Global.Host) > 0) {
			Global.Host.SwapUsedPet(index1, index2);
			Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
			AnalogServer.WriteObjectToCache(Global.Host);
			
			UpdatePetAges();
			SaveToServer();
		}
	}

	/// <summary>
	/// Pets not in any slot are ignored, and slot 0 cannot be emptied. The first two attempts
	/// (removedCount 0 and 1) show one message and later attempts show the other. Any other slot is
	/// removed, saved and posted.
	/// </summary>
	void OnRemovePet(DragDropPet.Arg arg) {
		int index = Global.Host.IndexOfUsedPet(arg.sender.key );
		if ( index < 0 ) return;
		if (index == 0) {
			if (removedCount < 2) LgMessageBox.Show("没有我【[ff0000]瓜哥[-]】你什么都抓不到", string.Empty, string.Empty);
			else LgMessageBox.Show("求求你不要抛弃我好不好~~", string.Empty, string.Empty);
			removedCount++;
			return;
		}
		
		// 撤下攻击宠
		if (AnalogServer.ReadObjectFromCache(out Global.Host) > 0) {
			Global.Host.RemoveUsedPet(arg.sender.key);
			Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
			AnalogServer.WriteObjectToCache(Global.Host);
			
			UpdatePetAges();
		}
		
		UpdatePets();
		SaveToServer();
	}

	/// <summary>
	/// Posts the device id, the country code and one value per battle slot. Each value is
	/// LgChallenge.Compose(Level, roleID), or "0" when no held pet matches the slot uid.
	/// </summary>
	static void SaveToServer() {
		HttpEx client = new HttpEx(Game.handle);
		System.Collections.Generic.Dictionary<string,string> form = new System.Collections.Generic.Dictionary<string, string>();
		form.Add("user", SystemInfo.deviceUniqueIdentifier);
		form.Add("country", AndroidNativePlugin.getCountryCode());
		
		PetInfo pet = Global.Host.FindFormHoldPets(Global.Host.usedPets[0]);
		if (pet != null) form.Add("usingPet0", LgChallenge.Compose(pet.Level, pet.roleID).ToString());
		else form.Add("usingPet0", "0");
		
		pet = Global.Host.FindFormHoldPets(Global.Host.usedPets[1]);
		if (pet != null) form.Add("usingPet1", LgChallenge.Compose(pet.Level, pet.roleID).ToString());
		else form.Add("usingPet1", "0");
		
		pet = Global.Host.FindFormHoldPets(Global.Host.usedPets[2]);
		if (pet != null) form.Add("usingPet2", LgChallenge.Compose(pet.Level, pet.roleID).ToString());
		else form.Add("usingPet2", "0");
		client.POST("http://203.0.113.10:8080/ServerPayment/select_pet", form, string.Empty);
	}

	void OnShowPet(int id) {
	}

	/// <summary>
	/// Button names carry the slot digit from index 3, e.g. War1 gives slot 1. Only an occupied
	/// slot opens PetIntro.
	/// </summary>
	public void OnClickPet() {
		int i = System.Convert.ToInt32(UIButton.current.transform.name.Substring(3));
		if (Global.Host.usedPets[i] > 0) {
			LgPetIntro.selectPet = Global.Host.usedPets[i];
			Game.ChangeScene("PetIntro", 0f);
		}
	}

	public static void UpdateLevelStar(PetInfo pet, Transform levelNode) {
		UpdateLevelUI(pet.Level, levelNode);
	}

	/// <summary>
	/// Shows the first min(level, 5) stars tinted (68/255, 1, 1) and centres them. An even count
	/// sits at ±(k/2*w + w/2); an odd count puts star 0 at the centre and alternates the rest. With
	/// w = 20: level 2 gives +10 and -10; level 3 gives 0, -20 and +20.
	/// </summary>
	public static void UpdateLevelUI(int level, Transform levelNode) {
		for (int k = 0; k < level && k < 5; ++k) {
			Transform star = levelNode.FindChild("star" + k);
			star.gameObject.SetActive(true);
			UISprite si = star.GetComponent< UISprite >();
			si.color = new Color(1 / 255f * 68, 1, 1);
			if (level % 2 == 0) {
				Vector3 pt = star.localPosition;
				pt.x = (k % 2 == 0 ? 1 : -1) * (k / 2 * si.width + si.width / 2);
				star.localPosition = pt;
			}
			else {
				Vector3 pt = star.localPosition;
				if (k == 0) pt.x = 0;
				else pt.x = si.width * (k % 2 == 0 ? k / 2 : -(k + 1) / 2);
				star.localPosition = pt;
			}
		}
		
		// Hides the stars from index level up to 4; at level 5 or more nothing is hidden.
		for (int k = level; k < 5; ++k) {
			Transform star = levelNode.FindChild("star" + k);
			star.gameObject.SetActive(false);
		}		
	}
}
