/*
 * An emitter skill that, once a target is found, also triggers the host's god buff.
 */
using UnityEngine;

public class SkJump : SkEmitter {
	public override void Fire()
	{
		base.Fire();
		if(target == null)
			return;
		host.OnTriggerGodBuff();
	}
}
