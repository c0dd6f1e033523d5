/*
 * Component holding a level id, which defaults to 0.
 */
using UnityEngine;

public class LevelParam : MonoBehaviour {

    public int level_id = 0;
}
