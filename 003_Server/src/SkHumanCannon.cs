/*
 * Launches the host itself at the actor with uid 3. After the begin animation and fireDelay, it
 * adds an SkProjectile to its own game object, so the host is the thing that flies.
 * SkProjectile.OnEnd then removes only that component and sets the host Running unless the buff
 * bites.
 */
using UnityEngine;
using System.Collections;

public class SkHumanCannon : Skill {
	
	public GameObject target;
	
	public override void Fire()
	{
		// Without actor 3 there is nothing to fly to, so nothing starts.
		if(ActorManager.Get(3) == null){
			return;
		}
		
		StartCoroutine(OnFiring());
	}
	
	IEnumerator OnFiring()
	{
		Host.ai.ChangeBehavior(AI.Behavior.Firing);
		Effect eff = Common.AssetLoader.Instance.effects[property.EID];
		Host.PlayAnim(eff.beginAnim,true,1f);
		
		GameObject beginObj = null;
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
		yield return new WaitForSeconds(eff.fireDelay);
	
		SkProjectile proj =  gameObject.AddComponent<SkProjectile>();
		proj.emitter = this;
		proj.target = ActorManager.Get(3).gameObject;
		
		// The begin effect is removed 0.6 seconds after launch, regardless of the flight.
		yield return new WaitForSeconds(0.6f);
		if(beginObj != null) {
			Destroy(beginObj);
		}
	}
}
