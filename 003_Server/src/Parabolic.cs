/*
 * Moves its object toward target in two phases. It first rises toward an apex midway across and
 * elevation above target.y, then falls toward target. Update applies the velocity from
 * UpdateVelociy scaled by deltaTime. Once the object falls below target.y it snaps to target and
 * disables itself.
 */
using UnityEngine;

public class Parabolic : MonoBehaviour
{
	public Vector3 target;

	private bool fall;

	/// <summary>
	/// Subtracted from speed on each falling frame; with the default gravity of -9.81 this adds
	/// 9.81 to speed per frame, regardless of frame time.
	/// </summary>
	public float g = Physics.gravity.y;

	public float elevation = 1f;

	public float speed = 100f;

	private Vector3 velocity = Vector3.zero;

	private Vector3 dir = Vector3.zero;

	private Vector3 ele = Vector3.zero;

	private void UpdateVelociy()
	{
		if (this.fall || base.transform.position.y >= this.target.y + this.elevation)
		{
			Vector3 toTarget = this.target - base.transform.position;
			float angle = Vector3.Angle(toTarget.normalized, this.dir);
			this.velocity = this.dir;
			Vector3 horizontal = this.velocity * this.speed * Mathf.Cos(angle / 180f * Mathf.PI);
			horizontal.y = 0f;
			this.velocity = horizontal;
			this.velocity.y = -this.speed * Mathf.Sin(angle / 180f * Mathf.PI);
			this.speed -= this.g;
			this.fall = true;
		}
		else
		{
			Vector3 toTarget = this.target - base.transform.position;
			// The direction and apex are fixed on the first frame only; later changes to target
			// move only the falling aim.
			if (this.dir == Vector3.zero)
			{
				toTarget.y = 0f;
				this.dir = toTarget.normalized;
				this.ele = base.transform.position + toTarget.magnitude * 0.5f * this.dir;
				this.ele.y = this.target.y + this.elevation;
				base.transform.forward = this.dir;
			}
			// Example: from (0,0,0) to target (10,0,0) with elevation 1, the apex is (5,1,0) and
			// the angle is about 11.3°. With speed 100 that gives about 98 horizontal and 19.6
			// upward.
			float angle = Vector3.Angle((this.ele - base.transform.position).normalized, this.dir);
			this.velocity = this.dir;
			Vector3 horizontal = this.velocity * this.speed * Mathf.Cos(angle / 180f * Mathf.PI);
			horizontal.y = 0f;
			this.velocity = horizontal;
			this.velocity.y = this.speed * Mathf.Sin(angle / 180f * Mathf.PI);
		}
	}

	private void Update()
	{
		this.UpdateVelociy();
		base.transform.position += this.velocity * Time.deltaTime;
		if (this.fall && base.transform.position.y < this.target.y)
		{
			base.transform.position = this.target;
			base.enabled = false;
		}
	}
}
