/*
 * Maps a click on a textured widget to a pixel of its texture. If that pixel is fully transparent,
 * it sends the configured message and string parameter to the target. Start caches the widget size
 * and texture, so it must run before OnClick.
 */
using UnityEngine;

public class ColorPick : MonoBehaviour {
	public UITexture uiTexture;
	public GameObject target;
	private Texture2D colorPicker;
	private int imageWidth;
	private int imageHeight;
	public string function= string.Empty;
	public string parameter = string.Empty;
	public void Start()
	{
		imageWidth = uiTexture.width;
		imageHeight = uiTexture.height;
		colorPicker = (Texture2D)uiTexture.mainTexture;
	}
	
	public void OnClick()
	{
		Vector3 mousePos = Input.mousePosition;
		int pickerPosX = System.Convert.ToInt32((mousePos.x*colorPicker.width)/imageWidth);
		int pickerPosY = System.Convert.ToInt32((mousePos.y*colorPicker.height)/imageHeight);
		int imageOffsetX = System.Convert.ToInt32(uiTexture.transform.localPosition.x);
		int imageOffsetY = System.Convert.ToInt32(uiTexture.transform.localPosition.y);
		Color pickedColor = colorPicker.GetPixel(pickerPosX+imageOffsetX, pickerPosY+imageOffsetY);
		if(pickedColor.a == 0 && target != null && ! string.IsNullOrEmpty(function))
		{
			target.SendMessage(function, parameter);
		}
	}
}
