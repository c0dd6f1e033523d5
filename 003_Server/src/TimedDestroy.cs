/*
 * Each time the object is enabled, waits delay seconds and optionally sends completeFunc to
 * target. It then either destroys or deactivates its own object.
 */
using UnityEngine;
using System.Collections;

public class TimedDestroy : MonoBehaviour {
	
	public bool isDestruction;
	public GameObject target;
	public float delay=1.0f;
	public string completeFunc=string.Empty;
	void OnEnable() {
		StartCoroutine(OnTimer());
	}
	
	IEnumerator OnTimer()
	{
		yield return new WaitForSeconds(delay);
		if(target!=null && ! string.IsNullOrEmpty(completeFunc))
		{
			target.SendMessage(completeFunc);
		}	
        if(isDestruction)
		    DestroyImmediate(gameObject);
        else
            gameObject.SetActive(false);
	}
}
