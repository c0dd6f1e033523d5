using UnityEngine;

/// <summary>
/// Base for skills on an Actor; inProgress marks a skill in progress and is exposed as Ongoing.
/// </summary>
public abstract class Skill : MonoBehaviour {
	
	public bool Ongoing {get{ return inProgress;}}
	public Actor Host {get{ return host;}}
	
	public Lever property;
	protected bool inProgress;
	protected Actor host;
	
	/// <summary>
	/// The host is the Actor on the same object, so skills must sit beside an Actor.
	/// </summary>
	protected virtual void Start(){
		host = GetComponent<Actor>();
	}
	
	public abstract void Fire();
	protected virtual void OnComplete(){}
	public virtual void Interrupt(){}
}
