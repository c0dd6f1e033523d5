using UnityEngine;

// Lives in a level scene (and the arena's): its sounds and the actors' start positions.
public class BattleResCache : MonoBehaviour
{
    public static BattleResCache handle;

    public AudioClip crash;
    public AudioClip jump;
    public AudioClip readygo;
    public AudioClip countdown;
    public AudioClip win;
    public AudioClip lose;
    public Transform ogrePos;
    public Transform[] startingPos;

    void Awake()
    {
        handle = this;
    }
}
