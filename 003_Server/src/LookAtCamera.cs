/*
 * Each LateUpdate, turns the object to face opposite the main camera's forward, and does nothing
 * when there is no main camera.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
	public bool yAxisOnly = false;
	
	void LateUpdate () {
		if (!yAxisOnly)
        {
			if (Camera.main != null)
            {
              transform.LookAt(transform.position + Camera.main.transform.rotation*Vector3.back);			
			}
        }else if (Camera.main != null){
			// With yAxisOnly, the camera's up is used as the look-up vector instead of world up.
			transform.LookAt(transform.position + Camera.main.transform.rotation*Vector3.back, Camera.main.transform.rotation * Vector3.up);
		}
	}
}
