/*
 * Repeats melee strikes frame by frame, using the base inProgress flag. OnFiring plays the attack
 * and sets fireDelay, the countdown to the hit, and fireWaittingTime, the cycle length. Update
 * counts down to the hit and decides whether to continue, then counts fireTime up through the rest
 * of the cycle before striking again. Clicks shrink the cycle while it runs.
 */
using UnityEngine;

public class SkStrikeT : Skill {
	
	const float initAttackSpeed = 1.3f;
	const float initAttackAccel = 0.15f;
	public GameObject target;
	
	float attackSpeed;
	int clicks;
	
	float delay;
	float initFireDelay;
	float fireDelay;
	float animLen;
	Actor tar;
	float initFireWaittingTime;
	float fireWaittingTime;
	float fireTime;
	protected override void Start ()
	{
		base.Start ();
		attackSpeed = initAttackSpeed;
	}
	
	public void Click(){
		clicks ++;
		float acc = clicks * initAttackAccel;
		acc = Mathf.Min(acc, 1);
		// Each click cuts a further 15 percent: two clicks give 1.3 * 0.7 = 0.91, with a floor of
		// 0.2.
		attackSpeed = Mathf.Max(initAttackSpeed * ( 1 - acc), 0.2f);
	}
	
	void Update () {
		if(!inProgress){
			return ;
		}
		if(fireDelay > 0){
			fireDelay -= Time.deltaTime;
			if(fireDelay <= 0)
			{
				bool continued = true;
				if(!tar.IsDead)
				{
					target.SendMessage("OnHitted",this);
					if(tar.ai.CurrentBehavior != AI.Behavior.Idle || 
						host.ai.CurrentBehavior != AI.Behavior.Melee)
					{
						continued = false;
					}
				}else 
				{
					if(tar.ai.IsPrey){
						host.ai.ChangeBehavior(AI.Behavior.Win);
					}else{
						host.ai.ChangeBehavior(AI.Behavior.Lost);
					}
					continued = false;
				}
				if(continued){
					fireTime = 0;
				}else{
					inProgress = false;
				}
			}
		}else{
			// The wait shrinks over time in proportion to the speed-up, so clicking shortens the
			// gap before the next strike.
			fireWaittingTime -= initFireWaittingTime * (1- attackSpeed / initAttackSpeed) * Time.deltaTime;
			// The next strike starts once fireTime reaches the cycle minus the initial delay. A
			// 1.0 s animation gives a delay of 0.75 and a cycle of max(1.0, 1.3) = 1.3, so the
			// next strike comes 0.55 s after the hit.
			if(fireTime < fireWaittingTime - initFireDelay){
				fireTime += Time.deltaTime;
			}else{
				OnFiring();
			}
		}
	}
	
	public override void Fire ()
	{
		if(inProgress) {
			return ;
		}
		OnFiring();
		inProgress = true;
	}
	
	public override void Interrupt ()
	{
		StopCoroutine("OnFiring");
		inProgress = false;
		Host.PlayAnim(Host.property.poseAnim, false, 1f);
		// Clicks and speed are reset only here, so a run that ends by itself keeps its speed-up
		// for the next Fire.
		clicks = 0;
		attackSpeed = initAttackSpeed;
	}

	void OnFiring(){
		Effect eff = Common.AssetLoader.Instance.effects[property.EID];
		if(target != null)
		{
			tar = target.GetComponent<Actor>();
			// When the target is not alive and Idle, fireWaittingTime keeps its previous value.
			if(!tar.IsDead && tar.ai.CurrentBehavior == AI.Behavior.Idle){
				fireWaittingTime = Host.PlayAnim(eff.beginAnim,false,1f);
				Host.PlayAnimQueued(Host.property.poseAnim);
			}
			fireDelay = fireWaittingTime <= 0? eff.fireDelay : fireWaittingTime * 0.75f;
			initFireDelay = fireDelay;
			if(fireWaittingTime <= attackSpeed){
				fireWaittingTime = attackSpeed;
			}
			initFireWaittingTime = fireWaittingTime;
		}		
	}
}
