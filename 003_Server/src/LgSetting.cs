/*
 * Drives a three-tab settings screen. Start sets the sound, music and graphics-quality toggles
 * from Global flags and a stored preference, and the toggle callbacks write those settings back
 * and apply them. Each toggle's Background and Checkmark children are switched by hand to match
 * its value. The screen also offers a confirmed reset that deletes saved data, a login action that
 * depends on Global.InterPlatform and the stored auth flag, and two pages of listings in the third
 * tab.
 */
using UnityEngine;

public class LgSetting : MonoBehaviour
{
	void Start()
	{
		Transform node = transform.FindChild("Camera/Anchor/Panel/Tab1");
		UIToggle toggle = (node.FindChild("MuteSound")).GetComponent<UIToggle>();
		// The toggle shows sound as enabled, so its value is the inverse of the mute flag.
		toggle.value = !Global.MuteSound;
		if (toggle.value) {
			toggle.transform.FindChild("Background").gameObject.SetActive(false);
			toggle.transform.FindChild("Checkmark").gameObject.SetActive(true);
		} else {
			toggle.transform.FindChild("Background").gameObject.SetActive(true);
			toggle.transform.FindChild("Checkmark").gameObject.SetActive(false);
		}
		
		toggle = (node.FindChild("MuteMusic")).GetComponent<UIToggle>();
		toggle.value = !Global.MuteMusic;
		if (toggle.value) {
			toggle.transform.FindChild("Background").gameObject.SetActive(false);
			toggle.transform.FindChild("Checkmark").gameObject.SetActive(true);
		} else {
			toggle.transform.FindChild("Background").gameObject.SetActive(true);
			toggle.transform.FindChild("Checkmark").gameObject.SetActive(false);
		}
		
		// The value is 1 when nothing is stored, so the quality toggle starts checked.
		int quality = PlayerPrefs.GetInt("__THE_CROODS_GAME__Quality", 1);
		toggle = (node.FindChild("PictureEffect")).GetComponent<UIToggle>();
		toggle.value = quality == 1;
		if (toggle.value) {
			// Only the Background is hidden here; the Checkmark keeps its state from the scene.
			toggle.transform.FindChild("Background").gameObject.SetActive(false);
		}
		
		// On this one platform the login button is relabelled; on all others it is hidden.
		if (Global.InterPlatform == GCore.Platform.Baidu) {
			var theLab = (node.FindChild("LoginWeibo/Label")).GetComponent<UILabel>();
			theLab.text = "User Center";//single language	
		}
		else {
			(node.FindChild("LoginWeibo")).gameObject.SetActive(false);
		}
		(node.FindChild("Sina")).gameObject.SetActive(false);
		
		(transform.FindChild("Camera/Anchor/Panel/Toggle3")).gameObject.SetActive(false);
	}
	
	public void OnClose()
	{
		Game.ChangeScene("Login");
	}
	
	void OnDeleteCache()
	{
		// The second and third arguments name the callbacks on this object for confirm and cancel.
		LgMessageBox.Show("是否重置游戏", "OnDelOK", "OnDelCancel");
	}
	
	void OnDelOK()
	{
		// The quality preference is not deleted, so the graphics choice survives a reset.
		ES2.Delete("_THE_CROODS_");//player data
		ES2.Delete("__THE_CROODS_GAME___GEM");//gem data
		
		PlayerPrefs.DeleteKey("__THE_CROODS_GAME__Story");//story
		PlayerPrefs.DeleteKey("__THE_CROODS_GAME___Guide");//guide
		PlayerPrefs.DeleteKey("__THE_CROODS_GAME__RotAngle");
		
		PlayerPrefs.DeleteKey("__THE_CROODS_GAME__SinaAuth");
		
		PlayerPrefs.DeleteKey("__THE_CROODS_GAME___NewPet");//new pets cache
		
		// Re-initialises the guide after its stored progress key has been removed.
		RookieGuide.Init();
		
		LgMessageBox.Hide();
	}
	
	void OnDelCancel()
	{
		LgMessageBox.Hide();
	}
	
	public void OnOpenSound()
	{
		// UIToggle.current is the toggle that fired this callback; it fires when checked and when
		// unchecked.
		if (UIToggle.current.value) {
			Global.MuteSound = false;
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(false);
			UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(true);
		} else {
			Global.MuteSound = true;
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(true);
			UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(false);
		}
		
		// FindGameObjectsWithTag returns only active objects, so inactive sources are not changed
		// here, and objects without an AudioSource are skipped.
		GameObject[] objs = GameObject.FindGameObjectsWithTag("SoundAudio");
		for(int i = 0; i < objs.Length; ++i) {
			AudioSource theAudio = objs[i].GetComponent<AudioSource>();
			if (theAudio != null)
				theAudio.mute = Global.MuteSound;
		}
	}
	
	public void OnOpenMusic()
	{
		if (UIToggle.current.value) {
			Global.MuteMusic = false;
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(false);
			UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(true);
		} else {
			Global.MuteMusic = true;
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(true);
			UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(false);
		}
		
		GameObject[] objs = GameObject.FindGameObjectsWithTag("MusicAudio");
		for(int i = 0; i < objs.Length; ++i) {
			AudioSource theAudio = objs[i].GetComponent<AudioSource>();
			if (theAudio != null)
				theAudio.mute = Global.MuteMusic;
		}
	}
	
	public void OnSetQuality()
	{
		if (UIToggle.current.value) {
			// Uses quality level 1 when checked and 0 when unchecked, and stores the same number
			// for Start to read next time.
			QualitySettings.SetQualityLevel(1);
			PlayerPrefs.SetInt("__THE_CROODS_GAME__Quality", 1);
		
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(false);
			UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(true);
			
		} else {
			QualitySettings.SetQualityLevel(0);
			PlayerPrefs.SetInt("__THE_CROODS_GAME__Quality", 0);
			
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(true);
			UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(false);
		}
	}
	
	public void OnLoginWeibo()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			LgMessageBox.Show("您的终端没有开启网络连接。", string.Empty, string.Empty);
			return;
		}
		
		// On this platform login goes straight to the native auth call, and the stored flag below
		// is not touched.
		if (Global.InterPlatform == GCore.Platform.Baidu) {
			AndroidNativePlugin.BaiduAuth();
			return;
		}
		
		int auth = PlayerPrefs.GetInt("__THE_CROODS_GAME__SinaAuth", 0);
		// When the flag is set and IsAuthExpires returns false, the flag is cleared and the button
		// and owner widgets are reset. With the flag at 0 nothing happens.
		if (auth != 0 && !AndroidNativePlugin.IsAuthExpires()) {
			PlayerPrefs.SetInt("__THE_CROODS_GAME__SinaAuth", 0);
			var theLab = (transform.FindChild("Camera/Anchor/Panel/Tab1/LoginWeibo/Label")).GetComponent<UILabel>();
			theLab.text = "登陆微博";
			
			Global.Friends.Clear();//clear the friends, so if reopen ranking, the friends will be fetch
			
			if (Global.OwnerInfo != null) {
				var node = transform.FindChild("Camera/Anchor/Panel/Tab1");
				var theTexture = node.FindChild("Sina").GetComponent<UITexture>();
				theTexture.mainTexture = Resources.Load("sina_g", typeof(Texture2D)) as Texture2D;
				theLab = node.FindChild("Sina/Name").GetComponent<UILabel>();
				theLab.text = "登录新浪微博";
			}
		}
	}
	
	public void OnSelectTab1()
	{
		// Acts only for the toggle that became checked, since the one being unchecked fires the
		// same callback.
		if (UIToggle.current.value) {
			Transform node = transform.FindChild("Camera/Anchor/Panel/Tab1");
			node.gameObject.SetActive(true);
			node = transform.FindChild("Camera/Anchor/Panel/Tab2");
			node.gameObject.SetActive(false);
			node = transform.FindChild("Camera/Anchor/Panel/Tab3");
			node.gameObject.SetActive(false);
		}
	}
	
	public void OnSelectTab2()
	{
		if (UIToggle.current.value) {
			Transform node = transform.FindChild("Camera/Anchor/Panel/Tab1");
			node.gameObject.SetActive(false);
			node = transform.FindChild("Camera/Anchor/Panel/Tab3");
			node.gameObject.SetActive(false);
			
			node = transform.FindChild("Camera/Anchor/Panel/Tab2");
			node.gameObject.SetActive(true);
			
			UILabel lab = node.FindChild("Version/Label").GetComponent<UILabel>();
			// The version label is refreshed each time this tab is selected.
			lab.text = CurrentBundleVersion.version;
		}
	}
	
	public void OnSelectTab3()
	{
		if (UIToggle.current.value) {
			Transform node = transform.FindChild("Camera/Anchor/Panel/Tab1");
			node.gameObject.SetActive(false);
			node = transform.FindChild("Camera/Anchor/Panel/Tab2");
			node.gameObject.SetActive(false);
			
			node = transform.FindChild("Camera/Anchor/Panel/Tab3");
			node.gameObject.SetActive(true);
		}
	}
	
	void OnDownloadSoHa()
	{
	}
	
	void OnDownloadMoTo()
	{
		
	}
	
	void OnNextGames()
	{
		// Tab3 holds two pages, G1 and G2, and each switch leaves exactly one of them visible.
		Transform node = transform.FindChild("Camera/Anchor/Panel/Tab3/G2");
		node.gameObject.SetActive(true);
		node = transform.FindChild("Camera/Anchor/Panel/Tab3/G1");
		node.gameObject.SetActive(false);
	}
	
	void OnPrevGames()
	{
		Transform node = transform.FindChild("Camera/Anchor/Panel/Tab3/G1");
		node.gameObject.SetActive(true);
		node = transform.FindChild("Camera/Anchor/Panel/Tab3/G2");
		node.gameObject.SetActive(false);
	}
	
	void OnInputCode()
	{
		Game.OpenUI("GemExchange_UI");
	}
}
