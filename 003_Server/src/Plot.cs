/*
 * Shows a story as a sequence of picture-and-caption sections, loading every picture at start and
 * advancing one section per press. Presses are ignored for the first second. After the last
 * section, a press saves the story as seen in PlayerPrefs and destroys the object. The static
 * isVisible flag is set while it is shown and cleared in OnDestroy. data must be set before Start,
 * or the object destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Plot : MonoBehaviour
{
    public Story.Data data;
    int index;
    Texture[] textures;
	
	// 推出窗口, 等1s后可点击操作
	bool enabledPress = false;

	public static bool isVisible = false;

    private IEnumerator Start()
    {
		if(data != null && data.sections.Count > 0)
		{
	        textures = new Texture[data.sections.Count];
	        for (int i = 0; i < data.sections.Count; i++)
	        {
	            // All pictures are loaded up front, and a picture that fails to load leaves a null
	            // entry.
	            textures[i] = Resources.Load(data.sections[i].picture, typeof(Texture)) as Texture;
	        }
	
	        UITexture uiTex = transform.FindChild("Plot").GetComponent<UITexture>();
	        uiTex.mainTexture = textures[index];
	
	        UILabel lab = transform.FindChild("Caption").GetComponent<UILabel>();
	        lab.text = data.sections[index].caption;
	        // index always points at the next section to show, so the first press shows section 1.
	        index++;
		}else
		{
			// Destroy takes effect at the end of the frame, so isVisible is still set below, and
			// OnDestroy later sets it back to false.
			Destroy(gameObject);
		}
		isVisible = true;

		yield return new WaitForSeconds(1f);
		enabledPress = true;
    }

    void OnPress()
    {
		if(!enabledPress)
			return;

		if(textures != null && textures.Length > 0)
		{
	        // For example, with three sections, Start shows section 0, two presses show sections 1
	        // and 2, and a fourth press saves the flag and closes.
	        if (index >= textures.Length)
	        {
	            PlayerPrefs.SetInt("__THE_CROODS_GAME__Story", 1);
	            Destroy(gameObject);
	        }
	        else
	        {
	            UITexture uiTex = transform.FindChild("Plot").GetComponent<UITexture>();
	            uiTex.mainTexture = textures[index];
	
	            UILabel lab = transform.FindChild("Caption").GetComponent<UILabel>();
	            lab.text = data.sections[index].caption;
	            index++;
	        }
		}
    }

	void OnDestroy()
	{
		isVisible = false;
	}
}
