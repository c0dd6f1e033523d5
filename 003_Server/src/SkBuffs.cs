/*
 * Applies one buff to host for its lifetime. Run starts a coroutine that deals the buff's blood
 * value once or repeatedly, attaches the effect prefab, plays the begin animation, switches the
 * host AI behavior according to the buff flags, and matches the run animation speed to the host's
 * speed. After lifeTime plus 0.01 s, OnRemoveBuffs takes the buff out of host.buffs, restores
 * behavior and animation speed, stops repeating damage and destroys the attached effect. When set,
 * emitter's host is credited with the damage, and emitter is the object moved under the host for
 * bitten buffs.
 */
using UnityEngine;
using System.Collections;
using System;

public class SkBuffs : MonoBehaviour
{
    public Actor host;
    public Skill emitter;

    public void Run(Buffs buffs)
    {
        StartCoroutine(StartBuffs(buffs));
    }

    IEnumerator RepeatingBuffs(Buffs buffs)
    {
        // Tick count is lifeTime/repeatRate + 1, truncated; e.g. 3 / 1 gives 4. The first tick
        // comes after one interval, and OnRemoveBuffs stops the loop by name.
        int t = (int)(buffs.lifeTime / buffs.repeatRate + 1);

        while (t > 0)
        {
            yield return new WaitForSeconds(buffs.repeatRate);
            ExecuteBuffs(buffs);
            t --;
        }
    }

    IEnumerator StartBuffs(Buffs buffs)
    {
        if (buffs != null)
        {
            // With a repeat rate, damage is applied periodically. Otherwise a single immediate hit
            // is applied, and only when blood is nonzero.
            if (buffs.repeatRate > 0)
            {//重复计算角色血量
                // Started by name so OnRemoveBuffs can stop it with
                // StopCoroutine("RepeatingBuffs").
                StartCoroutine("RepeatingBuffs", buffs);
            }
            else if (buffs.blood != 0)
            {
                ExecuteBuffs(buffs);
            }

            string beingBind = String.Empty;
            GameObject go = null;
            // When the effect id is unknown, no prefab, begin animation or bind point is used.
            if (Common.AssetLoader.Instance.effects.ContainsKey(buffs.EID))
            {
                Effect e = Common.AssetLoader.Instance.effects[buffs.EID];

                // Bitten buffs get no prefab here, because the emitter itself is attached to the
                // host below.
                if (!String.IsNullOrEmpty(e.beginPrefab) && !buffs.bitten) 
                {//如果是附着效果，那么在角色身上绑定一个本buff装载的特效
                    go = Instantiate(Resources.Load(e.beginPrefab)) as GameObject;
                    if (!String.IsNullOrEmpty(e.beginBind))
                    {
                        // The prefab goes under the named bind point when one is given, otherwise
                        // under the host's root transform.
                        go.transform.parent = Helper.Search(host.transform, e.beginBind);
                    }
                    else
                    {
                        go.transform.parent = host.transform;
                    }
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                }

                //播放被buff附着的角色动作
                host.PlayAnim(e.beginAnim, true);

                //下面被buff附着的角色
                beingBind = e.beingBind;
            }

            //附着
            if (buffs.bitten && emitter != null)
            {
                if (!String.IsNullOrEmpty(beingBind))
                {
                    emitter.transform.parent = Helper.Search(host.transform, beingBind);
                }
                else
                {
                    emitter.transform.parent = host.transform;
                }
            }//减速
            else if (buffs.palsy || buffs.sleep)
            {
                // The bitten check comes first, so those flags win. Paralysis or sleep sets
                // Standing unless the host is in Melee or Idle, and backOff or beAllured sets
                // GoBack under the same condition.
                if (host.ai.CurrentBehavior != AI.Behavior.Melee && 
                    host.ai.CurrentBehavior != AI.Behavior.Idle)
                    host.ai.ChangeBehavior(AI.Behavior.Standing);
            }//减速诱敌
            else if (buffs.backOff || buffs.beAllured)
            {
                if (host.ai.CurrentBehavior != AI.Behavior.Melee && 
                    host.ai.CurrentBehavior != AI.Behavior.Idle)
                    host.ai.ChangeBehavior(AI.Behavior.GoBack);
            }

            // When the host's speed differs from its base speed while running, the run animation
            // plays at their ratio; e.g. 2 / 4 gives 0.5.
            if (host.property.speed != host.Speed && host.ai.CurrentBehavior == AI.Behavior.Running && host.animProxy.IsPlaying(host.property.runAnim))
            {
                host.animProxy[host.property.runAnim].speed = 
                    host.Speed / host.property.speed;
            }

            // The extra 0.01 s makes removal fall just after the full lifetime.
            yield return new WaitForSeconds(buffs.lifeTime + 0.01f);

            OnRemoveBuffs(go, buffs);
        }
    }

    public void OnRemoveBuffs(GameObject go, Buffs buffs)
    {
        // Speed is read before the buff is removed, so the comparison below sees whether removing
        // it changed the speed.
        float speed = host.Speed;
        host.buffs.Remove(buffs);

        if (speed != host.Speed && host.ai.CurrentBehavior == AI.Behavior.Running && host.animProxy.IsPlaying(host.property.runAnim))
        {
            host.animProxy[host.property.runAnim].speed = 
                host.Speed / host.property.speed;
        }

        // A bitten emitter is detached, and its own host goes back to Standing unless it is in
        // Melee or Hunting.
        if (buffs.bitten && emitter != null && emitter.Host != null)
        {//解除附着
            emitter.transform.parent = null;
            if (emitter.Host.ai.CurrentBehavior != AI.Behavior.Melee && 
                emitter.Host.ai.CurrentBehavior != AI.Behavior.Hunting)
                emitter.Host.ai.ChangeBehavior(AI.Behavior.Standing);

        }
        else if((buffs.backOff || buffs.beAllured) && 
                host.ai.CurrentBehavior == AI.Behavior.GoBack )//解除诱敌减速
        {
            host.ai.ChangeBehavior(AI.Behavior.Running);
        }
        else if ((buffs.palsy || buffs.sleep) &&
            host.ai.CurrentBehavior == AI.Behavior.Standing &&
            ActorManager.Get(0).ai.CurrentBehavior != AI.Behavior.Melee)//解除减速
        {
            host.ai.ChangeBehavior(AI.Behavior.Running);
        }

        if (buffs.repeatRate > 0)
        {
            // Stopping by name ends every RepeatingBuffs coroutine that was started by name on
            // this component.
            StopCoroutine("RepeatingBuffs");
        }

        //销毁被buff附着的角色身上装载的特效
        if (go != null)
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// Passes blood to host.OnBuffsDamage and credits the emitter's host when both exist, otherwise
    /// null; nothing happens without a host.
    /// </summary>
    void ExecuteBuffs(Buffs buffs)
    {
        if (host != null)
        {
            if (emitter != null && emitter.Host != null)
            {
                host.OnBuffsDamage(emitter.Host, buffs.blood);
            }
            else
            {
                host.OnBuffsDamage(null, buffs.blood);
            }
        }
    }
}
