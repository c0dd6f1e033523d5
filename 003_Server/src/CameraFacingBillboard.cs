/*
 * Each frame, turns this object to face along the camera's view and share its up vector. This is
 * skipped if the top-level ancestor's name contains "dummy", which is checked once at start.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    bool isDummy;

    void Start()
    {
        //判断是否为骨骼动画控制下的特效
        Transform root = transform;
        while (root.parent != null)
        { 
            root = root.parent;
        }

        isDummy = root.gameObject.name.ToLower().IndexOf("dummy") >= 0;

    }

    void Update()
    {
        if (false == isDummy)
        {
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.back,
                Camera.main.transform.rotation * Vector3.up);
        }
    }
}
