/*
 * Moves a chain effect's front end toward its target, keeping it on the ground, over a time set by
 * distance and the effect's fly speed. On arrival it sends OnTriggeredBuffs once and is destroyed,
 * at once or after the buff's lifetime when the buff has backOff; destruction also removes the
 * tail.
 */
using UnityEngine;

public class SkChainShot : MonoBehaviour
{
	public Skill emitter;
	public GameObject target;
	public Transform tail;
	public float speed=1f;
	float lifeTime;
	float time;
	bool arrived;
	Transform front;
	
	void Start()
	{	
		Effect eff =  Common.AssetLoader.Instance.effects[emitter.property.EID];
		speed = eff.flySpeed;
		// Distance is measured once: a target 6 units away at fly speed 3 gives a lifetime of 2
		// seconds.
		lifeTime = (transform.position - target.transform.position).magnitude/speed;
		
		front = Helper.Search(transform, "front");
		if(front == null){
			front = transform;
		}
	}
	
	void Update() {		
		time += Time.deltaTime;
		// The buffs are given once, on arrival; after it the lerp factor stays at 1 while a backOff
		// buff keeps the object alive for its lifetime.
		if(time > lifeTime && !arrived)
		{
			arrived = true;
			time = lifeTime;
			target.SendMessage("OnTriggeredBuffs",emitter);
			if(Common.AssetLoader.Instance.buffs.ContainsKey(emitter.property.BID)){
				Buffs buff = Common.AssetLoader.Instance.buffs[emitter.property.BID];
				if(!buff.backOff){
					Destroy(gameObject);
				}else{
					Destroy(gameObject,buff.lifeTime);
				}
				Debug.Log("chain shot " + buff.palsy + " " + buff.backOff);
			}
		}
		
		// Lerps from the current front position each frame, so the front eases in and lands on the
		// target when time/lifeTime reaches 1. It moves only when CastGround succeeds.
		Vector3 curPt = Vector3.Lerp(front.position, target.transform.position, time/lifeTime);
		if(Engine.CastGround(ref curPt)) {
			front.position = curPt;
		}
	}

	void OnDestroy() {
		if(tail != null)
			Destroy(tail.gameObject);
	}

}
