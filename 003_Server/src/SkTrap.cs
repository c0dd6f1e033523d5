/*
 * A skill whose Fire override and Update and collision callbacks have empty bodies.
 */
using UnityEngine;

public class SkTrap : Skill {

	void Update()
	{
		
	}
	
	void OnCollisionEnter(Collision collision)
	{
		
	}
	
	public override void Fire ()
	{
		
	}
}
