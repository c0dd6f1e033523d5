/*
 * A component that only carries a level ID to read.
 */
using UnityEngine;

public class EntryPoint : MonoBehaviour
{
    public int levelID;
}
