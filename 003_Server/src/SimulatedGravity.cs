/*
 * Moves the object in an arc through local-space Translate. It rises with upVelocity while that
 * velocity's y is positive, then falls with downVelocity; both lose gravity units per second. When
 * the object drops below world y 0, it is set to y 0 and the component removes itself, leaving the
 * GameObject in place.
 */
using UnityEngine;

public class SimulatedGravity : MonoBehaviour {
	public const float gravity = 21.0f;

	public Vector3 upVelocity = new Vector3(0, 8f, 0);

    private Vector3 downVelocity = Vector3.zero;
    public float mulit = 2;

    private void Start()
    {
        // The forward speed is copied only here, so InitUpVelocity must run before Start for the
        // fall to keep it; e.g. InitUpVelocity(5, 2) gives z = 10.
        downVelocity.z = upVelocity.z;
    }

    public void InitUpVelocity(float speed, float mulit)
    {
        this.mulit = mulit;
        upVelocity.z = speed * mulit;
    }

	// Update is called once per frame
	void Update () {
        if (upVelocity.y > 0)
        {
			upVelocity.y -= gravity * Time.deltaTime;
            transform.Translate(upVelocity * Time.deltaTime);
        }
        else
        {
            downVelocity.y -= gravity * Time.deltaTime;
            transform.Translate(downVelocity * Time.deltaTime);
            if (transform.position.y < 0)
            {
                // downVelocity is reused as scratch space to clamp the position to y 0.
                downVelocity = transform.position;
                downVelocity.y = 0;
                transform.position = downVelocity;
                Object.Destroy(this);
            }
        }
	}
}
