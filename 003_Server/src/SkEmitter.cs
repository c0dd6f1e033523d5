/*
 * Fires a projectile skill. Fire resolves a target and starts OnFiring, which plays the begin
 * animation and attaches the begin effect to the bind point or the host. After fireDelay it spawns
 * the projectile prefab with an SkProjectile aimed at the target. It then waits out the animation,
 * clears inProgress, and removes the begin effect once its lifetime has passed.
 */
using UnityEngine;
using System.Collections;

public class SkEmitter : Skill {
	
	public GameObject target;	
	
	/// <summary>
	/// Pets with uid below 3 fall back to the actor with uid 3 when no target is set; without any
	/// target nothing fires and inProgress stays true.
	/// </summary>
	public override void Fire ()
	{
		inProgress = true;
		if(target == null && Host.uid < 3)
		{
			Actor master = ActorManager.Get(3);
			if(master != null)
			{
				target = master.gameObject;
			}
		}
		
		if(target != null){
			StartCoroutine(OnFiring());
		}
	}
	
	protected virtual IEnumerator OnFiring()
	{						
		if(!Common.AssetLoader.Instance.effects.ContainsKey(property.EID))
		{
			Debug.Log("not find effect "+property.EID);
		}
		Effect eff = Common.AssetLoader.Instance.effects[property.EID];
		float animLen = Host.PlayAnim(eff.beginAnim, true, 1.0f);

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
		if(string.IsNullOrEmpty(eff.beingPrefab)){
			Debug.Log("not found " + property.ID + " effect id " + property.EID + " projectile " + eff.beingPrefab);
		}
		GameObject newObj = Instantiate(Resources.Load(eff.beingPrefab)) as GameObject;
		SkProjectile proj =  newObj.AddComponent<SkProjectile>();
		proj.emitter = this;
		proj.target = target;
		
		Transform bind = Helper.Search(transform, eff.beingBind);
		if(bind != null)
		{
			// Height is the bind point's distance from the world x axis minus Global.EarthRadii.
			// With EarthRadii 10 and a bind point at (5, 0, 10.3), the projectile flies 0.3 above
			// that radius.
			Vector3 bindPt = new Vector3(bind.position.x, 0f, 0f);
			proj.height = (bind.position-bindPt).magnitude-Global.EarthRadii;
			proj.transform.position = bind.position;
		}else{
			proj.height = 0.2f;
			proj.transform.position = transform.position+transform.up*0.2f;
		}
		
		proj.transform.up = transform.up;
		proj.transform.forward = Vector3.forward;
		// Waits are counted from the animation start. With animLen 1.2 and fireDelay 0.4 this
		// waits 0.8 more, and a beginLifetime of 2 then keeps the begin effect a further 0.8
		// seconds.
		if(animLen - eff.fireDelay > 0f){
			yield return new WaitForSeconds(animLen - eff.fireDelay);
		}
		
		if(host.ai.CurrentBehavior == AI.Behavior.Running)
		{
			Host.PlayAnim(host.property.runAnim, false, 1f);
		}
		// inProgress is cleared before the begin effect is destroyed, so the skill counts as finished
		// while the effect still lingers.
		inProgress = false;
		
		if(eff.beginLifetime - animLen > 0f) {
			yield return new WaitForSeconds(eff.beginLifetime - animLen);
		}
		if(beginObj != null) {
			Destroy(beginObj);
		}
	}
}
