/*
 * Holds only an egg transform and a uid, with no behaviour.
 */
using UnityEngine;

public class Chicken : MonoBehaviour
{
    public Transform egg;
    public int uid;
}
