/*
 * Applies a buff skill to a group of actors. Fire sets inProgress and starts OnFiring, which plays
 * the begin animation and effect when there is a host, then waits fireDelay. ExciteBuffs then
 * gives a copy of the buff to each actor chosen by property.scope. Finally it waits out the
 * animation, removes the effect and clears inProgress.
 */
using UnityEngine;
using System.Collections;
using Common;

public class SkRoar : Skill {
	
	public override void Fire()
	{
		inProgress = true;
		StartCoroutine(OnFiring());
	}
	
	IEnumerator OnFiring()
	{
		if(!Common.AssetLoader.Instance.effects.ContainsKey(property.EID))
		{
			Debug.Log("not find effect "+property.EID);
		}
		
		GameObject beginObj = null;
		Effect eff = Common.AssetLoader.Instance.effects[property.EID];
		// This is the fallback when there is no host: the wait after the buffs becomes half of
		// fireDelay, for example 0.2 seconds for a fireDelay of 0.4.
		float animLen = eff.fireDelay * 1.5f;
		if(Host != null){
			animLen = Host.PlayAnim(eff.beginAnim, false, 1f);
			if(!string.IsNullOrEmpty(eff.beginPrefab))
			{
				beginObj = Instantiate(Resources.Load(eff.beginPrefab)) as GameObject;
				if(!string.IsNullOrEmpty(eff.beginBind)) {
					beginObj.transform.parent = Helper.Search(host.transform, eff.beginBind);
				}else{
					beginObj.transform.parent = host.transform;
				}
				beginObj.transform.localPosition = Vector3.zero;
				beginObj.transform.localRotation = Quaternion.identity;
			}
		}
		
		
		yield return new WaitForSeconds(eff.fireDelay);
		// Host targets the host, or actor 0 without one, and Master targets the prey. Any other
		// scope targets each pet index from 0 to PetsCount - 1, plus the prey for All.
		if(property.scope == Scope.Host)
		{
			if(Host != null){
				ExciteBuffs(Host);
			}else{
				ExciteBuffs(ActorManager.Get(0));
			}
		}else if(property.scope == Scope.Master)
		{
			ExciteBuffs(ActorManager.GetPrey());
		}else
		{
			for(int i = 0;i < ActorManager.PetsCount;i++ )
			{
				ExciteBuffs(ActorManager.Get(i));
			}
			if(property.scope == Scope.All){
				ExciteBuffs(ActorManager.GetPrey());	
			}
		}

		if(animLen - eff.fireDelay > 0f) {
			yield return new WaitForSeconds(animLen - eff.fireDelay);
		}
	
		if(Host != null && Host.ai.CurrentBehavior == AI.Behavior.Running)
		{
			Host.PlayAnim(host.property.runAnim, false, 1f);
		}
		if(beginObj != null) {
			Destroy(beginObj);
		}
		inProgress = false;
	}
	

	void ExciteBuffs(Actor actor)
	{
		// Each actor gets its own clone of the buff; an existing SkBuffs is reused and repointed
		// at this skill and actor.
		Buffs buff = Common.AssetLoader.Instance.buffs[property.BID].Clone();
		SkBuffs sbuff  = actor.gameObject.GetComponent<SkBuffs>();
		if(sbuff == null){
			sbuff = actor.gameObject.AddComponent<SkBuffs>();
		}
		sbuff.host = actor;
		sbuff.emitter = this;
		sbuff.host.buffs.Add(buff);
		sbuff.Run(buff);
	}
}
