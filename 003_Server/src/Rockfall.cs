/*
 * Moves a rock along the local x axis of actor 0's transform, from 6 toward -6, while the battle
 * phase is Running, and marks it dead past -6. Dead plays "stand" and destroys the object after
 * destructionDelay; WasArrested ends it early from outside. On destroy, it asks the UI root to
 * refresh items when carrySkill is positive and notifies SceneRoot if one exists.
 */
using UnityEngine;

public class Rockfall : MonoBehaviour
{
    public float speed = 5.0f;
    public Vector3 offsetPt = Vector3.zero;
    private Vector3 moveDir = Vector3.left;
    private Vector3 target = Vector3.zero;
    private float delay;
	private float destructionDelay = 1.5f;
    private ActorManager rolePlayer;
    [System.NonSerialized]
    public int carrySkill = 0;      // >0 时表示有携带功能

    private bool isDead = false;
    public bool IsDead
    {
        get { return isDead; }
    }

	private void  Start ()
	{
        Vector3 pt = new Vector3(6f, -0.2f, 3f);
        // Parenting to actor 0 makes the start point and the movement relative to that actor.
        transform.parent = ActorManager.Get(0).transform;
        transform.localPosition = pt;
        transform.localRotation = Quaternion.identity;
        transform.localEulerAngles = new Vector3(0, -90, 4);
	}
	
	private void  Update ()
	{
        if (Battle.CurrentPhase != Battle.Phase.Running)
            return;

        if (!isDead)
        {
            // For example, speed 5 at 60 fps moves about 0.083 per frame, so the 12 units from 6
            // to -6 take 2.4 s of Running time.
            float dis = speed * Time.deltaTime;
            transform.localPosition += moveDir * dis;

            if (transform.localPosition.x < -6f)
                Dead();
        }
	}
	
	public void  WasArrested ()
	{
        if (carrySkill > 0)
            delay = 0f;

        Dead();
	}


    private void Dead()
	{
        // Setting isDead stops Update's movement while the object waits out destructionDelay
        // before it is destroyed.
        isDead = true;

        Animation anim = transform.GetComponentInChildren<Animation>();
		anim.Play("stand");
		Destroy(gameObject, destructionDelay);
	}

    void OnDestroy()
    {
        if (carrySkill > 0)
            Game.CurrentScene.uiRoot.SendMessage("OnInitItemsUI");

        GameObject sceneRoot = GameObject.Find("SceneRoot");
        if (sceneRoot != null)
            sceneRoot.SendMessage("OnDestroyAnimal");
    }
}
