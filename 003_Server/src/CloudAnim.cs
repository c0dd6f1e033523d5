/*
 * Scrolls the renderer's main texture sideways, ramping the X offset from 0 to 1 every 1/speed
 * seconds (5 s at 0.2), then restarting.
 */
using UnityEngine;


public class CloudAnim : MonoBehaviour {
	private float time = 0.0f;
	
	public float speed = 0.2f;
	
	void Update ()
	{
		Vector2 offset = renderer.material.mainTextureOffset;
		offset.x = Mathf.Lerp(0.0f, 1.0f, time);
		renderer.material.mainTextureOffset = offset;
		
		time += Time.deltaTime * speed;
		if(time > 1.0f)
		{
			time = 0.0f;
		}
	}
}
