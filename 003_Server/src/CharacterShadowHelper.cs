/*
 * Forwards this object's camera pre-cull and post-render events to the CharacterShadow component
 * on its parent transform.
 */
using UnityEngine;

[AddComponentMenu("")]
public class CharacterShadowHelper : MonoBehaviour {
	void OnPreCull () {
		CharacterShadow shadow = transform.parent.GetComponent<CharacterShadow>();
		shadow.OnPreCull();
	}
	
	void OnPostRender () {
		CharacterShadow shadow = transform.parent.GetComponent<CharacterShadow>();
		shadow.OnPostRender();
	}
}
