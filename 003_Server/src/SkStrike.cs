/*
 * Repeats melee strikes on a target while ongoing. Fire starts a run, Update starts OnAttack every
 * attackSpeed seconds, and Click shortens that interval. Each strike plays faster as the interval
 * shrinks and hits after minFireDelay; the run ends when the enemy dies or leaves Idle, or the
 * host leaves Melee. The run uses its own ongoing flag, not the base inProgress.
 */
using UnityEngine;
using System.Collections;

public class SkStrike : Skill {
	
	public GameObject target;
	public Actor enemy;
	const float initAttackSpeed = 1.3f;
	const float initAttackAccel = 0.1f;
	int clicks = 0;
	float attackSpeed;
	float time;
	float animLen;
	bool ongoing = false;
	float minFireDelay = 0.2f;
	
	void Update () {
		if(!ongoing){
			return ;
		}
		if(time > attackSpeed){
			OnFiring();
			time = 0;
		}
		time += Time.deltaTime;
	}
	
	public void Click(){
		clicks ++;
		float acc = clicks * initAttackAccel;
		acc = Mathf.Min(acc, 1);
		// Each click cuts the 1.3 s interval by a tenth: 3 clicks give 1.3 * 0.7 = 0.91 s. From 10
		// clicks on, the interval is held at minFireDelay.
		attackSpeed = Mathf.Max(initAttackSpeed * ( 1 - acc), minFireDelay);
	}
	
	public override void Fire ()
	{
		if(ongoing){
			return ;
		}
		attackSpeed = initAttackSpeed;
		ongoing = true;
		time = 0;
		clicks = 0;
		Effect eff = Common.AssetLoader.Instance.effects[property.EID];
		if(eff != null) {
			animLen = Host.GetAnimLength(eff.beginAnim);
		}
		if(animLen == 0){
			animLen = 0.65f;
		}
		RookieGuide.ShowGuideAccAttak(true);
		OnFiring();
	}
	
	void OnFiring(){
		// Started by name so that Interrupt can stop it with StopCoroutine("OnAttack").
		StartCoroutine("OnAttack");
	}
	
	IEnumerator OnAttack(){
		Effect eff = Common.AssetLoader.Instance.effects[property.EID];
		if(target != null)
		{
			enemy = target.GetComponent<Actor>();
			if(!enemy.IsDead && enemy.ai.CurrentBehavior == AI.Behavior.Idle) {
				// The animation speed scales with the speed-up: at a 0.91 s interval it plays at
				// 1.3 / 0.91, about 1.43.
				float animSpeed = animLen == 0 ? 1f : initAttackSpeed / attackSpeed;
				float atkClipLen = Host.PlayAnim(eff.beginAnim, false, animSpeed);
				// minFireDelay follows 60 percent of the clip length, with a floor of 0.06. It is
				// also the floor Click applies to the interval.
				minFireDelay = Mathf.Max(atkClipLen * 0.6f, 0.06f);
				Host.PlayAnimQueued(Host.property.poseAnim);
			}
		}
		
		yield return new WaitForSeconds(minFireDelay);
		if(!enemy.IsDead)
		{
			target.SendMessage("OnHitted",this);
			if(enemy.ai.CurrentBehavior != AI.Behavior.Idle || 
				host.ai.CurrentBehavior != AI.Behavior.Melee)
			{
				ongoing = false;
			}
		}else 
		{
			// A dead enemy ends the run, with Win if it is the prey and Lost otherwise.
			if(enemy.ai.IsPrey){
				host.ai.ChangeBehavior(AI.Behavior.Win);
			}else{
				host.ai.ChangeBehavior(AI.Behavior.Lost);
			}
			ongoing = false;
		}
		if(!ongoing){
			RookieGuide.ShowGuideAccAttak(false);	
			// More than one click during the run marks the accelerated-attack guide phase as
			// passed.
			if(clicks > 1 && !RookieGuide.IsPass(RookieGuide.Phase.AcceFiring)){
				RookieGuide.Save(RookieGuide.Phase.AcceFiring, true);
			}
		}
	}
	public override void Interrupt ()
	{
		StopCoroutine("OnAttack");
		ongoing = false;
		Host.PlayAnim(Host.property.poseAnim,false,1f);
		RookieGuide.ShowGuideAccAttak(false);
		if(clicks > 1 && !RookieGuide.IsPass(RookieGuide.Phase.AcceFiring)){
			RookieGuide.Save(RookieGuide.Phase.AcceFiring, true);
		}
	}
}
