/*
 * Moves this object along z toward a target's z over catchUpTime seconds, with x and y pinned to
 * zero, then removes this component at the end of a frame. A collision ends the catch-up at once
 * and schedules the same removal.
 */
using UnityEngine;

public class Booster : MonoBehaviour
{

    public Transform target;

    public float catchUpTime = 1.0f;

    private float time = 0f;

    void Update()
    {
        if (time < catchUpTime)
        {
            // Lerp runs from the current z rather than a fixed start, so each frame closes a
            // growing share of the remaining gap; at time 0.5 of 1.0 it covers half.
            float newZ = Mathf.Lerp(transform.position.z, target.position.z, time / catchUpTime);
            time += Time.deltaTime;
            if (time > catchUpTime)
            {
                newZ = target.position.z;
                StartCoroutine(CatchUpOn());
            }
            transform.position = new Vector3(0, 0, newZ);
        }
    }

    System.Collections.IEnumerator CatchUpOn()
    {
        yield return new WaitForEndOfFrame();
        Destroy(this);
    }

    void OnCollisionEnter(Collision collision)
    {
        Debug.Log("collider " + collision.collider.name);
        // Setting time to catchUpTime stops the Update branch, so the object stays where the hit
        // left it instead of snapping to the target.
        time = catchUpTime;
        StopCoroutine("CatchUpOn");
        StartCoroutine(CatchUpOn());
    }
}
