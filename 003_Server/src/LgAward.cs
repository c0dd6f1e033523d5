/*
 * Drives the level result screen. Start reads Global.LastLevel.star to choose the Win or Lose
 * panel. On a win, ShowResult shows the stars and lays out the meat, pet and coupon prizes. When
 * the language is English, Start also either posts a share request through SendShareMessage or, if
 * no username is stored, opens the SharePanel. On a loss it shows a random tip, and OnClose and
 * OnAgain pick the next scene from the same LastLevel data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;

public class LgAward : MonoBehaviour {

	Transform root;
	/// <summary>
	/// Tips are picked at random in Start for the loss panel. Entries 0 and 13 are empty, and
	/// picking one of them leaves the label's existing text in place.
	/// </summary>
	static string[] Tips = new string[]{string.Empty,
										"不同的宠物拥有不同的技能，合理搭配才能发挥最大效果。",
										"相同宠物可以进行等级提升，等级越高宠物能力越高。",
										"满星通过关卡有几率获得当前宠物，多多通关宠物多多。",
										"肉不仅仅能填饱肚子，还是宠物升级的材料，而且还可以用来进行老虎机游戏。",
										"在关卡处滑动可以移动地图。",
										"多玩老虎机，大奖多多。",
										"只做排行榜的第一名才是原始人。",
										"如果关卡比较难，可以多使用道具。",
										"天上飞过的鸟，也许会带来意想不到的帮助。",
										"与小朋友们一起在无尽模式比比。",
										"在宠物介绍中点击升级，可以提升宠物等级。",
										"你的宠物满星了么。",
										string.Empty,
										"如果你和你的宠物太过饥饿，对捕猎影响非常大。",
										"时间水可以延长关卡时间。",
										"许愿水可以直接通过关卡。",
										"加速药可以增加玩家的移动速度。",
										"力量药可以增加玩家的攻击力。",
										"回复药剂可以增加技能值的回复速度。",
										"首次充值可以获得大礼包。",
										"天天登陆有惊喜。",
										"我也很想尝尝，那个肉排究竟是什么味道，希望能够有点辣。",
										"啊！沙子进到眼睛里面啦。",
										"小珊已经吃掉了7个老师，希望我不会是第八个。",
										"那个是什么，反正不是好东西，砸了再说。",
										"最近的蛋味道怪怪的，玛丽又该找个男朋友了。"};

	void Start () {
		// The lobby sound plays only when the previous scene was Battle.
		if(Game.LastScene == "Battle"){
			Game.PlaySound<Lobby>();
		}
		root = transform.FindChild("Camera/Anchor/Panel");
		// Any star counts as a win, and zero stars is a loss.
		bool success = Global.LastLevel.star > 0;
		root.FindChild("Win").gameObject.SetActive(success);
		root.FindChild("Lose").gameObject.SetActive(!success);
		
		LgLobby.ActiveFinger(false);
		
		if(success) {
			ShowResult(0f);
			if(Global.Language == GCore.Language.English){
				root.FindChild("Win/Function/WeiboBtnw").gameObject.SetActive(false);
				// The check keeps the passScenes[Count-1] index in range; with no passed scene
				// nothing is shared.
				if(Global.Host.passScenes.Count > 0)
				{
					// With a stored username the request goes out at once; otherwise the share
					// panel is shown to collect one first.
					if(!string.IsNullOrEmpty(Global.Host.username)) {
						SendShareMessage(Global.Host.passScenes[Global.Host.passScenes.Count-1].levelID, Global.Host.holdPets.Count);
					}else{
						transform.FindChild("Camera/Anchor/SharePanel").gameObject.SetActive(true);
					}
				}
			}
		}else{
			if(Global.Language == GCore.Language.English){
				root.FindChild("Lose/Function/WeiboBtnl").gameObject.SetActive(false);
			}
			// Random.Range with int bounds excludes the upper bound, so every index of Tips, and
			// only those, can be drawn.
			string tip = Tips[UnityEngine.Random.Range(0, Tips.Length)];
			if(!string.IsNullOrEmpty(tip))
			{
				UILabel lbl = root.FindChild("Lose/Message/Label").GetComponent<UILabel>();
				lbl.text = tip;
			}
		}	
	}
	
	
	/// <summary>
	/// Builds a dictionary of the device id, the stored username, the last passed level ID and the
	/// pet count, and hands it to HttpEx.POST with the name OnShareAwardResponse. LgAwardShare
	/// calls it too, after storing a username.
	/// </summary>
	public static void SendShareMessage(int lastPassedLevel, int pets){
		HttpEx request = new HttpEx(Game.handle);
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("user",SystemInfo.deviceUniqueIdentifier);
		dict.Add("username", Global.Host.username);
		dict.Add("lastLevel", lastPassedLevel.ToString());
		dict.Add("pets", pets.ToString());
		request.POST("http://203.0.113.10:8080/ServerPayment/shareaward",dict,"OnShareAwardResponse");
	}
	
	void ShowResult(float delay) {
		//show stars
		int index = 0;
		// The first star-count stars are shown and the rest up to three are hidden: star = 2 turns
		// on Star_0 and Star_1 and hides Star_2.
		for(; index < Global.LastLevel.star; index++) {
			root.FindChild("Win/Star_" + index).gameObject.SetActive(true);
		}
		for( ; index < 3; index ++) {
			root.FindChild("Win/Star_" + index).gameObject.SetActive(false);
		}
		
		Transform meat = root.FindChild("Win/Prize");
		meat.gameObject.SetActive(Global.LastLevel.meat > 0);
		if(Global.LastLevel.meat > 0){
			UILabel lbl = meat.FindChild("Label").GetComponent<UILabel>();
			lbl.text = Global.LastLevel.meat.ToString();
			// With pet and coupon also shown, the meat keeps its position; with one of them it
			// moves to x = 68; alone it is centred at x = 0.
			if(Global.LastLevel.ogreID > 0 && Global.LastLevel.coupon > 0){}
			else if(Global.LastLevel.ogreID > 0 || Global.LastLevel.coupon > 0) {
				meat.localPosition = new Vector2(68, meat.localPosition.y);
			}else if(Global.LastLevel.coupon <= 0 && Global.LastLevel.ogreID <= 0){
				meat.localPosition = new Vector2(0, meat.localPosition.y);
			}
		}
		
		Transform ogre = root.Find("Win/Ogre");
		ogre.gameObject.SetActive(Global.LastLevel.ogreID > 0);
		if(Global.LastLevel.ogreID > 0){
			UISprite sp = ogre.Find("Icon").GetComponent<UISprite>();
			sp.spriteName = Common.AssetLoader.Instance.roles[Global.LastLevel.ogreID].icon;
			// With meat and coupons also shown, the pet keeps its position; beside meat only it
			// moves to x = -68, beside coupons only to x = 68, and alone it stays put.
			if(Global.LastLevel.meat <= 0 || Global.LastLevel.coupon <= 0){
				if(Global.LastLevel.meat > 0) {
					ogre.localPosition = new Vector2(-68, ogre.localPosition.y);
				}else if(Global.LastLevel.coupon > 0){
					ogre.localPosition = new Vector2(68, ogre.localPosition.y);
				}
			}
			PetInfo pet = Global.Host.holdPets.Find(
				(PetInfo pi)=>{ return pi.roleID == Global.LastLevel.ogreID;});
			// The upgrade or experience marker is set only for a held pet with some experience and
			// a Level below 5.
			if(pet != null && pet.experience > 0 && pet.Level < 5)	
			{
				int exp = 0;
				// The threshold is 1 + 2 + ... + Level, so a Level 3 pet needs 6: experience of 6
				// or more shows Upgrade, less shows Exp.
				for(int idx = 1; idx <= pet.Level; idx++) {	exp += idx;	}
				if(exp <= pet.experience){
					ogre.FindChild("Upgrade").gameObject.SetActive(true);
					ogre.FindChild("Exp").gameObject.SetActive(false);
				}else{
					ogre.FindChild("Exp").gameObject.SetActive(true);
					ogre.FindChild("Upgrade").gameObject.SetActive(false);
				}
			}
		}
		
		Transform coupon = root.Find("Win/Coupon");
		coupon.gameObject.SetActive(Global.LastLevel.coupon > 0);
		if(Global.LastLevel.coupon > 0) {
			UILabel lbl = coupon.FindChild("Label").GetComponent<UILabel>();
			lbl.text = Global.LastLevel.coupon.ToString();
			// With meat and pet also shown, the coupon keeps its position; beside either one alone
			// it moves to x = -68, and alone it is centred at 0.
			if(Global.LastLevel.meat <= 0 || Global.LastLevel.ogreID <= 0){
				if(Global.LastLevel.meat > 0) {
					coupon.localPosition = new Vector2(-68, coupon.localPosition.y);
				}else if(Global.LastLevel.ogreID > 0) {
					coupon.localPosition = new Vector2(-68, coupon.localPosition.y);
				}else{
					coupon.localPosition = new Vector2(0, coupon.localPosition.y);
				}
			}
		}
	}
	
	void OnClose() {
		Game.ChangeScene("Lobby",0f,true);
	}
	
	void OnAgain() {
		// After a loss Global.WillEnter is left unchanged, so the same level is played again.
		if(Global.LastLevel.star <= 0){
			Game.ChangeScene("Battle", 0f, true);
		}else{
			// After a win the next ID is used, skipping one more when that level is missing or in
			// Speed mode. From level 7, with 8 a Speed level, WillEnter becomes 9; the level after
			// the skip is not checked.
			int lvl = Global.LastLevel.levelID + 1;
			Level level = Common.AssetLoader.Instance.levels.Find((Level li)=>{return li.ID == lvl;});
			if(level == null || level.mode == Level.Mode.Speed){
				lvl ++;
			}
			Global.WillEnter = lvl;
			// An ID beyond MaxLevelNum sends the player to the lobby instead of a battle.
			if(Global.WillEnter <= Global.MaxLevelNum)
			{
				Game.ChangeScene("Battle",0f,true);
			}else
			{
				Game.ChangeScene("Lobby",0f,true);
			}
		}
	}
	
	void OnShare(){
		LgMessageBox.Show("请先登录微博",string.Empty,string.Empty);
	}
	
	/// <summary>
	/// Set by OnWaitShare for about 2.1 seconds, from the screenshot call until both waits end.
	/// </summary>
	bool clicked;
	IEnumerator OnWaitShare() {
		clicked = true;
		string text = "我用手机在玩#原始人#，使用超强人物组合打到了野兽，轻轻松松完成副本，大家快来加入#原始人#。开启自己的野兽捡肥皂之旅，#原始人#等你哦！";
		Application.CaptureScreenshot("_t_share_picture_.png");
		yield return new WaitForSeconds(1.1f);
		
		yield return new WaitForSeconds(1f);
		clicked = false;
	}
}
