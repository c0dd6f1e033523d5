using UnityEngine;
using System.Collections;
using Common;

public class SkChain : Skill
{
    public const string FrontBind = "front";
    public const string TailBind = "tail";

    public GameObject target = null;

    public override void Fire()
    {
        inProgress = true;
        if (this.target == null)
        {
            // Hosts with uid below 3 lock onto actor 3 when no target is set.
            if (this.Host.uid < 3)
            {//宝箱炸弹技能直接锁定山脚下的第一个宝箱
                target = ActorManager.Get(3).gameObject;
            }
        }
        StartCoroutine(OnFiring());
    }

    IEnumerator OnFiring()
    {
        Effect e = AssetLoader.Instance.effects[property.EID];

        float len = Host.PlayAnim(e.beginAnim, true, 1f);

        yield return new WaitForSeconds(e.fireDelay);

        GameObject obj = Instantiate(Resources.Load(e.beingPrefab)) as GameObject;
        SkChainShot proj = obj.AddComponent<SkChainShot>();
        proj.emitter = this;
        proj.target = target;

        Transform bind = Helper.Search(this.transform, e.beingBind);
        if (bind == null)
        {
            bind = this.transform;
        }
        // The shot's tail is moved onto the caster's bind point so the chain starts at the caster;
        // the shot destroys it with itself.
        Transform tran = Helper.Search(proj.transform, TailBind);
        if (tran != null)
        {
            proj.tail = tran;
            tran.transform.parent = bind;
            tran.transform.localPosition = Vector3.zero;
            tran.transform.localRotation = Quaternion.identity;
        }

        // Waits out the rest of the cast animation before resuming the run animation and clearing
        // inProgress.
        if (len - e.fireDelay > 0)
        {
            yield return new WaitForSeconds(len - e.fireDelay);
        }

        if (host.ai.CurrentBehavior == AI.Behavior.Running)
        {
            Host.PlayAnim(host.property.runAnim, false);
        }

        inProgress = false;
    }
}
