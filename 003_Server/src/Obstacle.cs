/*
 * Tags an obstacle with its kind; SetActive enables it at a position, with up pointing away from
 * the world origin.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {
	public enum Type {
        Barrier = 0,
        Cavern,
        End
    }

	public Type type;

    public void SetActive(Vector3 pos)
    {
        this.gameObject.SetActive(true);
        transform.position = pos;
        transform.up = pos.normalized;

    }
}
