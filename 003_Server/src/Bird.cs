/*
 * Parents a bird under the actor from ActorManager.Get(0), at local x 6, and slides it toward
 * local x -6 while the battle runs. Escaping past -6 and being caught both end in Dead, which
 * removes the bird after a delay. Its OnDestroy then sends OnDestroyAnimal to SceneRoot if that
 * object exists.
 */
using UnityEngine;

// An animal flying past the player, as Rockfall does; tapping it catches the item it carries.
public class Bird : MonoBehaviour
{
    public float speed = 5.0f;
    public int carryItem;
    private float destructionDelay = 1.5f;

    private bool isDead = false;
    public bool IsDead
    {
        get { return isDead; }
    }

    void Start()
    {
        transform.parent = ActorManager.Get(0).transform;
        transform.localPosition = new Vector3(6f, -0.2f, 3f);
        transform.localEulerAngles = new Vector3(0, -90, 4);
    }

    void Update()
    {
        // Nothing moves outside the Running phase or once the bird is dead, so a caught bird stays
        // where it was tapped until it is destroyed.
        if (Battle.CurrentPhase != Battle.Phase.Running || isDead)
        {
            return;
        }
        transform.localPosition += Vector3.left * speed * Time.deltaTime;
        // At the default speed of 5, crossing the 12 units takes 2.4 s of running time.
        if (transform.localPosition.x < -6f)
        {
            Dead();
        }
    }

    // Item 0 means it carries nothing; each catch counts toward the level's catch limit.
    public void WasArrested()
    {
        NaturalGenerator.catchTimes++;
        if (carryItem > 0)
        {
            Global.Host.AddItem(carryItem, 1);
            Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
            AnalogServer.WriteObjectToCache(Global.Host);
            Game.CurrentScene.uiRoot.SendMessage("OnInitItemsUI");
        }
        Dead();
    }

    void Dead()
    {
        isDead = true;
        Destroy(gameObject, destructionDelay);
    }

    void OnDestroy()
    {
        GameObject sceneRoot = GameObject.Find("SceneRoot");
        if (sceneRoot != null)
        {
            sceneRoot.SendMessage("OnDestroyAnimal");
        }
    }
}
