using System.Collections;
using UnityEngine;

// A dropped meat or egg flying to the buff bar; it counts when the flight ends.
public class Cake : MonoBehaviour
{
    public bool meat;
    public float lifetime;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(lifetime);
        Game.CurrentScene.uiRoot.GetComponent<LgBattle>().AddCake(meat);
        Destroy(gameObject);
    }
}
