/*
 * Handles a username form. Start attaches a validator that drops the listed punctuation and
 * spaces. OnShareInfo stores the trimmed name in the cached player record, sends the share request
 * through LgAward.SendShareMessage and destroys the panel.
 */
using System;
using UnityEngine;
using Common;

public class LgAwardShare : MonoBehaviour {
	
	void Start () {		
		UIInput input = transform.FindChild("Input").GetComponent<UIInput>();
		input.onValidate += OnInputKeyCode;
	}
	
	void OnShareInfo(){
		UIInput input = transform.FindChild("Input").GetComponent<UIInput>();		
		string usr = input.value.Trim();
		if(!string.IsNullOrEmpty(usr))
		{
			// Runs first because SendShareMessage reads Global.Host.username; the request also
			// indexes the last passScenes entry, which must exist.
			UpdateUserData(usr);
			LgAward.SendShareMessage(Global.Host.passScenes[Global.Host.passScenes.Count-1].levelID, Global.Host.holdPets.Count);
			OnClose();
		}
	}
	
	public char OnInputKeyCode(string text, int charIndex, char addedChar) {
		string invalidChars = "`~!@#$%^&*()_+|{}<>?:\"-=\\[];',./。，；‘】【？》《：“￥！ ";
        // Returning '\0' rejects the typed character.
        if ( invalidChars.Contains(addedChar.ToString()) ) {
            return '\0';
        }
		return addedChar;		
	}
	
	void OnClose(){
		Destroy(gameObject);
	}
	
	void UpdateUserData(string username){
		Common.PlayerInfo p;
		// Global.Host is replaced and written back only when the cache read returns more than
		// zero; the save time is stamped as yyMMddHHmmss.
		if(AnalogServer.ReadObjectFromCache<Common.PlayerInfo>(out p) > 0){
			Global.Host = p;
			Global.Host.username = username;
			Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
			AnalogServer.WriteObjectToCache(Global.Host);
		}
	}
}
