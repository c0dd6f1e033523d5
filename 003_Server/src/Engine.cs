/*
 * Keeps objects on a Ground-layer surface wrapped around the world X axis. Each move ray-casts
 * toward that axis, snaps to the hit point and turns up to face away from the axis. If the ray
 * misses, the transform is left where it was.
 */
using UnityEngine;

public class Engine : MonoBehaviour {
	
	public void Translate(Vector3 dir, float speed)
    {
        Vector3 dist = transform.position + dir * speed * Time.deltaTime;
		HitGround(ref dist);
    }
	
	public void MoveTowards (Vector3 target, float maxDelta)
	{
		Vector3 forward = (target - transform.position).normalized;
		Vector3	movement = forward * maxDelta;
		Vector3	result = Vector3.zero;
		
        // Squared lengths are compared so no square root is needed.
        float   d0 = (target - transform.position).sqrMagnitude;
		float   d1 = movement.sqrMagnitude;
		
		// Within one step of the target (d0 up to d1) the result is the target itself.
		if (d0 <= d1) {
			result = target;
		} else if (d0 > d1) {
			result = transform.position + movement;
		}
		
        // Points from the position straight toward the X axis in the YZ plane; e.g. from (5, 0,
        // 10) it is (0, 0, -1).
        Vector3 direction = (new Vector3(result.x, 0f, 0f) - result).normalized;
		// The ray starts half of HitMaxDist outward and runs HitMaxDist, so ground up to half that
		// distance above or below the point is found.
		result += -direction * Global.HitMaxDist * 0.5f;
		RaycastHit hit;
		if (Physics.Raycast(result, direction, out hit, Global.HitMaxDist, 1<<LayerMask.NameToLayer("Ground"))) {
			transform.position = hit.point;
			transform.up = -direction;
		}
	}
	
	public void HitGround (ref Vector3 dist)
	{
        Vector3 direction = (new Vector3(dist.x, 0f, 0f) - dist).normalized;
		dist = dist + -direction * Global.HitMaxDist * 0.5f;
		RaycastHit hit;
		if (Physics.Raycast(dist, direction, out hit, Global.HitMaxDist, 1<<LayerMask.NameToLayer("Ground"))) {
			transform.position = hit.point;
			transform.up = -direction;
		}
	}
	
	/// <summary>
	/// Static probe that moves nothing: it starts a full HitMaxDist outward and casts twice that
	/// far. On a hit it writes the hit point into dist and returns true; on a miss it returns false
	/// with dist left at the shifted start.
	/// </summary>
	public static bool CastGround (ref Vector3 dist)
	{
        Vector3 direction = (new Vector3(dist.x, 0f, 0f) - dist).normalized;
		dist = dist + -direction * Global.HitMaxDist;
		RaycastHit hit;
		if (Physics.Raycast(dist, direction, out hit, Global.HitMaxDist*2f, 1<<LayerMask.NameToLayer("Ground"))) {
			dist = hit.point;
			return true;
		}
		return false;
	}
}
