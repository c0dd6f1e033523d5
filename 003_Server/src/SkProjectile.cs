/*
 * Flies toward a target over a lifetime set by distance and the emitter effect's fly speed,
 * following the ground at a fixed height, then sends OnHitted to the target and ends. For
 * SkHumanCannon the component sits on the host itself, so OnEnd removes only the component and may
 * set the host Running. For other emitters it destroys the whole object.
 */
using UnityEngine;

public class SkProjectile : MonoBehaviour {
	
	public Skill emitter;
	public GameObject target;
	public float speed = 1f;
	public float height;
	
	/// <summary>
	/// Stays at 1 second when the emitter's effect is not found.
	/// </summary>
	float lifeTime = 1f;
	float time;
	
	void Start () {	
		if(Common.AssetLoader.Instance.effects.ContainsKey(emitter.property.EID))
		{
			Effect effect = Common.AssetLoader.Instance.effects[emitter.property.EID];
			speed = effect.flySpeed;
			Vector3 thisPt = transform.up;
			thisPt.x = 0f;
			Vector3 tarPt = target.transform.up;
			tarPt.x = 0f;
			
			// The distance is padded by 0.5, and the aim point in Update lies half a unit behind
			// the target. A distance of 3.5 at speed 2 gives 2 seconds.
			float d= (transform.position - target.transform.position).magnitude + 0.5f;
			lifeTime = d/speed;
		}
		
		if(speed <= 0f){
			Debug.LogWarning("projectile speed <= 0");
		}
	}
	
	void Update () {
		time += Time.deltaTime;
		if(target == null)
		{
			OnEnd();
			return;
		}
		
		if(time > lifeTime)
		{
			time = lifeTime;
			target.SendMessage("OnHitted",emitter);
			OnEnd();
		}else
		{
			Vector3 tarPt = target.transform.TransformPoint(Vector3.back * 0.5f);
			Vector3 curPt = Vector3.Lerp(transform.position, tarPt, time/lifeTime);
			if(Engine.CastGround(ref curPt))
			{
				// Up is set to point away from the world x axis through the grounded point, and
				// the object is lifted by height along it.
				transform.up = (curPt - new Vector3(curPt.x, 0f, 0f)).normalized;
				curPt += transform.up*height;
				transform.position = curPt;
			}
		}
	}


	void OnEnd(){
		if(emitter.GetType() != typeof(SkHumanCannon)){
			Destroy(gameObject);			
			return;
		}
		bool isBitten = false;
		if(Common.AssetLoader.Instance.buffs.ContainsKey(emitter.property.BID))
		{
			Buffs buff = Common.AssetLoader.Instance.buffs[emitter.property.BID];
			isBitten = buff.bitten;
		}

		if(!isBitten){
			if(emitter.Host.ai.CurrentBehavior == AI.Behavior.Firing 
			   || emitter.Host.ai.CurrentBehavior == AI.Behavior.Standing){
				Vector3 curPt =  transform.position;
				if(Engine.CastGround(ref curPt)){
					transform.position = curPt;
				}
				// The host resumes running only if it is still Firing or Standing; a bitten buff
				// skips this.
				emitter.Host.ai.ChangeBehavior(AI.Behavior.Running);
			}
		}
		Destroy(this);
	}
}
