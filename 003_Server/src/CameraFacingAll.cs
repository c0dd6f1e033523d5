using UnityEngine;

public class CameraFacingAll : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        Vector3 diff = Camera.main.transform.position - transform.position;
        // diff is zeroed, so this looks straight at the camera's position.
        diff.y = diff.x = diff.z = 0f;
        transform.LookAt(Camera.main.transform.position - diff);
    }
}
