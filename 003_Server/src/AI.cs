/*
 * Drives one chase actor's behavior state machine. The actor with uid 3 is the prey, and uids 0 to
 * 2 are hunters, with extra feedback for uid 0. Update runs the handler for the current behavior
 * each frame, and FixedUpdate raycasts ahead for Barrier and Cavern layers to jump, climb or
 * crash. ChangeBehavior is the single transition point that plays animations, toggles effects and
 * stops pending coroutines. When the prey is caught, OnCatchUp idles it and builds attack points,
 * the hunters switch to Hunting and then Melee, and DoRunAway later frees the prey. Coroutines are
 * started and stopped by string name, so those strings must match the method names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AI : MonoBehaviour
{
	public enum Behavior
	{
		None,
		Idle,
		Standing,
		Running,
		Jumping,
		Climbing,
		Firing,
		RunAway,
		Hunting,
		GoBack,
		Melee,
		Win,
		Lost,
		Pause,
	};
	public Behavior LastBehavior
	{
		get { return lastBehavior; }
	}
	public Behavior CurrentBehavior
	{
		get { return behavior; }
	}

	/// <summary>
	/// MinX and MaxX bound the random lateral target the prey steers toward. RunAwayDistance is an
	/// arc length on the ground, not a straight-line distance.
	/// </summary>
	public const float MinX = -0.65f;
	public const float MaxX = 0.65f;
	public const float RunAwayDistance = 4f;
	public const float BufferTime = .33f;
	public const float RunAwayTime = 3f;

	/// <summary>
	/// Seconds left during which FixedUpdate skips obstacle checks; OnCrash sets it to 1 so the
	/// actor is not hit again while recovering.
	/// </summary>
	float ignoreCollider = 0f;
	/// <summary>
	/// Countdown in seconds, set to 0.8 on hunters by DoRunAway and decremented in Update.
	/// </summary>
	public float ignoreCatch = 0f;
	
	[NonSerialized]
	public Actor host;
	[NonSerialized]
	public LayerMask mask;
	Behavior lastBehavior = Behavior.None, behavior = Behavior.None;
	/// <summary>
	/// Lateral x that OnBeRunning steers back toward; for the prey OnSteering replaces it every few
	/// seconds.
	/// </summary>
	float orgPtX;
	bool isPrey;
	/// <summary>
	/// Extra speed whose meaning depends on behavior: it grows while Hunting and shrinks while
	/// RunAway.
	/// </summary>
	float acceler;
	AI preyAI;
	/// <summary>
	/// Seconds since the last landing, advanced only for uid 0; crash checks wait until it exceeds
	/// BufferTime.
	/// </summary>
	float bufferTime;
	float faultTolerantTime;
	/// <summary>
	/// Set on the prey by uid 0's OnFaultTolerance when it makes the prey stand, so only that pause
	/// is undone later.
	/// </summary>
	bool isRest;

	/// <summary>
	/// Three ground points around the prey, indexed by hunter uid in OnBeHunting.
	/// </summary>
	List<Vector3> attackPts = new List<Vector3>();
	float boundRadius = 1;
	public float BoundRadius
	{
		get { return boundRadius; }
	}
	public bool IsPrey
	{
		get { return isPrey; }
	}
	
	void Start ()
	{
		// Half the xz diagonal of the collider bounds, scaled. Example: bounds 1 by 1 at scale 1
		// gives sqrt(0.25 + 0.25) ≈ 0.707, and then 1.13 after the 1.6 factor.
		boundRadius = Mathf.Sqrt(Mathf.Pow((collider.bounds.size.x * 0.5f) * transform.localScale.x, 2) + Mathf.Pow((collider.bounds.size.z * 0.5f) * transform.localScale.z, 2));
		boundRadius *= 1.6f;
		orgPtX = transform.position.x;
		// Only the prey runs the steering loop; hunters cache the prey's AI for OnBeHunting.
		isPrey = host.uid == 3;

		if (isPrey)
		{
			StartCoroutine("OnSteering");
		}
		else
		{
			preyAI = ActorManager.Get(3).GetComponent<AI>();
		}
	}

	/// <summary>
	/// Re-fetches the cached prey AI for hunters, for when the actor at uid 3 changes.
	/// </summary>
	public void ResetPrey()
	{
		if (!isPrey)
		{
			preyAI = ActorManager.Get(3).GetComponent<AI>();
		}
	}
	
	/// <summary>
	/// Ignores repeated or dead transitions. Leaving Melee cancels a hunter's strike, and for uid 0
	/// also closes the guide and undoes its slow motion. Win and Lost are terminal: the early
	/// return below runs before any state change, so lastBehavior and behavior stay put.
	/// </summary>
	public void ChangeBehavior(Behavior newBehavior)
	{
		if (behavior == newBehavior || host.IsDead)
			return; 
 
		if (behavior == Behavior.Melee && !isPrey) 
		{
			host.normlSkill.Interrupt();
			if (host.uid == 0)
			{
				RookieGuide.Close();
				if (Battle.TimeScale < 0.9f)
				{
					Battle.TimeScale = 1f;
				}
			}
		}

		if (behavior == Behavior.Win || behavior == Behavior.Lost)
			return;
		
		if (newBehavior == Behavior.Running)
		{
			acceler = 0;
			// Run animation speed follows the current-to-base speed ratio, and acceler is cleared
			// so a previous run-away or hunt boost does not leak into running.
			host.PlayAnim(host.property.runAnim, false, host.Speed / host.property.speed);
			
			if (host.uid == 0)
				host.ShowSpeedLine(true);
			if (host.uid == 0 || host.uid == 3)
				host.ShowRunningDust(true);
			
			// Snaps the rotation node back to ground height when it is above it, for example after
			// a jump is cut short.
			if (host.rotNode.localPosition.y > 0)
			{
				Vector3 pos = host.rotNode.localPosition;
				pos.y = 0;
				host.rotNode.localPosition = pos;
			}
		}
		else if (newBehavior == Behavior.Standing || newBehavior == Behavior.Idle)
		{
			host.PlayAnim(host.property.poseAnim, false, 1);
			DisableEffect();
		}
		else if (newBehavior == Behavior.Climbing)
		{
			if (host.uid == 0 || host.uid == 3)
				host.ShowSlideDust(true);
		}
		else if (newBehavior == Behavior.RunAway)
		{
			StopCoroutine("OnCrash");
			StopCoroutine("OnFailDown");
			host.PlayAnim(host.property.runAnim, false, 1);
		}
		else if (newBehavior == Behavior.Hunting)
		{
			StopCoroutine("OnCrash");
			StopCoroutine("OnFailDown");
			acceler = 0;
		}
		else if (newBehavior == Behavior.GoBack)
		{
			StopCoroutine("OnCrash");
			StopCoroutine("OnFailDown");
			host.PlayAnim(host.property.backAnim, false, 1);
		}
		else if (newBehavior == Behavior.Melee)
		{
			StopCoroutine("OnCrash");
			StopCoroutine("OnFailDown");
			if (!isPrey) 
			{
				host.UpdateDir();
                // Detaches the hunter from any parent before it strikes the actor at uid 3.
                if (transform.parent != null) 
				{
                    transform.parent = null;
                }
				(host.normlSkill as SkStrike).target = ActorManager.Get(3).gameObject;
				(host.normlSkill as SkStrike).Fire();
			}
			DisableEffect();
		}
		else if (newBehavior == Behavior.Lost)
		{
			StopCoroutine("OnFailDown");
			StopCoroutine("OnCrash");
			host.PlayAnim(host.property.poseAnim, false, 1);
			DisableEffect();
			// Losing ends the game immediately; Win only changes the animation and effects.
			LgBattle.OnGameOver(false);
		}
		else if (newBehavior == Behavior.Win)
		{
			StopCoroutine("OnFailDown");
			StopCoroutine("OnCrash");
			host.PlayAnim(host.property.winAnim, false, 1);
			DisableEffect();
		}
		
		lastBehavior = behavior;
		behavior = newBehavior;
	}
	void DisableEffect()
	{
		if (host.uid == 0)
			host.ShowSpeedLine(false);
		if (host.uid == 0 || host.uid == 3)
		{
			host.ShowRunningDust(false);
			host.ShowSlideDust(false);
		}
	}
	/// <summary>
	/// Started by OnCatchUp with RunAwayTime. After the delay the prey gets a boost equal to its
	/// speed and a god buff. 0.3 s later every hunter at uids 0 to 2 resumes Running with a short
	/// ignoreCatch and its own god buff.
	/// </summary>
	IEnumerator DoRunAway(float delay)
	{
		yield return new WaitForSeconds(delay);

		acceler = host.Speed * 1;
		ChangeBehavior(Behavior.RunAway);
		host.OnTriggerGodBuff();

		yield return new WaitForSeconds(0.3f); 

		for (int i = 0; i < 3; i++)
		{
			Actor hunter = ActorManager.Get(i);
			
			if (hunter != null)
			{
				hunter.ai.ignoreCatch = 0.8f;
				hunter.ai.ChangeBehavior(Behavior.Running);
				hunter.OnTriggerGodBuff();
			}
		}
	}
	/// <summary>
	/// Skips all work while no actors exist or the battle is paused. A dead prey or a hunter that
	/// has won or lost does nothing. OnCatchUp and the timers then run every frame, whatever the
	/// behavior.
	/// </summary>
	void Update ()
	{
		if (ActorManager.Count == 0 || Battle.CurrentPhase == Battle.Phase.Pause)
			return;
		if (isPrey)
		{
			if (host.IsDead)
				return;
		}
		else if (behavior == Behavior.Win || behavior == Behavior.Lost)
			return;
		
		if (behavior == Behavior.Hunting)
		{
			OnBeHunting();
		}
		else if (behavior == Behavior.RunAway)
		{
			OnBeRunAway();
		}
		else if ((behavior == Behavior.Running || behavior == Behavior.Jumping || behavior == Behavior.Climbing))
		{
			OnBeRunning();
		}
		else if (behavior == Behavior.GoBack)
		{
			OnBeGoBack();
		}
		else if (behavior == Behavior.Melee)
		{
			OnBeMelee();
		}
		else if (behavior == Behavior.Standing)
		{
			// Hunters 1 and 2 resume once they drift off uid 0's position. uid 0 resumes after
			// standing a little over 1 s, because the timer is checked before it is advanced.
			int side = TestActorTransform();
			
			if (side != 0)
			{
				ChangeBehavior(Behavior.Running);
			}
			else if (host.uid == 0)
			{
				if (faultTolerantTime > 1)
				{
					ChangeBehavior(Behavior.Running);
					faultTolerantTime = 0;
				}
				faultTolerantTime += Time.deltaTime;
			}
		}
		
		OnCatchUp();
		
		if (host.uid == 0)
		{
			bufferTime += Time.deltaTime;
		}

		if (ignoreCollider > 0)
		{
			ignoreCollider -= Time.deltaTime;
		}
		
		if (ignoreCatch > 0)
		{
			ignoreCatch -= Time.deltaTime;
		}
	}
	/// <summary>
	/// Only the prey acts here. Nothing happens while uid 0 is in Melee, Hunting or Standing.
	/// </summary>
	void OnCatchUp()
	{
		Actor player = ActorManager.Get(0);

		if (player == null)
			return;
		
		if (isPrey)
		{
			if (behavior == Behavior.Running || behavior == Behavior.Standing 
				|| behavior == Behavior.Jumping || behavior == Behavior.Climbing
				|| behavior == Behavior.GoBack)
			{
				bool isGoBack = false;
				
				if (player.ai.behavior == Behavior.Melee || player.ai.behavior == Behavior.Hunting ||  player.ai.behavior == Behavior.Standing)
				{}
				else
				{
					Vector3 prey = transform.up;
					prey.x = 0;
					Vector3 hunt = player.transform.up;
					hunt.x = 0;
					// Converts the degree angle between the two up vectors, x zeroed, into arc
					// length on a sphere of radius Global.EarthRadii. 1° gives EarthRadii ×
					// 0.01745.
					float angle = Vector3.Angle(prey, hunt) * Mathf.PI * Global.EarthRadii / 180f;
					
					prey = (player.transform.position - transform.position).normalized;
					prey.x = 0;
					hunt = transform.forward;
					hunt.x = 0;
					// Caught when uid 0 is within 1.6 × boundRadius along the ground, or already
					// ahead of the prey's facing. A god prey just runs away and does not call the
					// hunters.
					if (angle < boundRadius * 1.6f  || Vector3.Angle(hunt, prey) < 90)
					{
						if (!host.God)
						{
							isGoBack = true;
							UpdateAttackPt();
							ChangeBehavior(Behavior.Idle);
							StopCoroutine("DoRunAway");
							StartCoroutine("DoRunAway", RunAwayTime);
						}
						else
						{
							ChangeBehavior(Behavior.RunAway);
						}
					}
				}
				
				if (isGoBack)
				{
					// Attack points are built before this loop, so each hunter's OnBeHunting has a
					// target from its first frame.
					for (int i = 0; i < 3; i++)
					{
						player = ActorManager.Get(i);
						if (player != null)
						{
							player.ai.ChangeBehavior(Behavior.Hunting);
						}
					}
				}
			}
		}
	}
	
	void OnBeRunAway()
	{
		// Runs at uid 0's speed plus a boost that drops by 1 per second. Example: a boost of 5
		// ends after about 5 s, unless the arc gap passes RunAwayDistance first.
		host.engine.Translate(transform.forward, ActorManager.Get(0).Speed + acceler); 
		acceler -= Time.deltaTime;
		
		if (acceler < 0)
		{
			ChangeBehavior(Behavior.Running);
		}
		else
		{
			Actor player = ActorManager.Get(0);
			Vector3 prey = transform.up;
			prey.x = 0;
			Vector3 hunt = player.transform.up;
			hunt.x = 0;
			float angle = Vector3.Angle(prey, hunt) * Mathf.PI * Global.EarthRadii / 180f;
			
			if (angle > RunAwayDistance)
			{
				ChangeBehavior(Behavior.Running);
			}
		}
	}
	
	void OnBeHunting()
	{
		// Hunters close in only while the prey is Idle. The added speed grows 1 unit per second,
		// and arrival within about 0.03 units (sqrMagnitude 0.001) starts Melee.
		if (preyAI != null && preyAI.CurrentBehavior == Behavior.Idle && this.behavior != Behavior.Melee)
		{
			acceler += Time.deltaTime;
			host.engine.MoveTowards(preyAI.attackPts[host.uid], (host.Speed + acceler) * Time.deltaTime);
			
			if ((preyAI.attackPts[host.uid] - transform.position).sqrMagnitude < 0.001f)
			{
				ChangeBehavior(Behavior.Melee);
			}
		}
	}
	
	void OnBeRunning()
	{
		// uid 0 may be told to stand still this frame, in which case it does not move.
		if (!OnFaultTolerance())
			return;
		Vector3 dir = transform.forward;
		float dis = (orgPtX - transform.position.x);
		// sign is used only when the gap exceeds one frame's step, so a zero gap never steers and
		// a small gap is not overshot. Example: gap 0.3, speed 5, dt 0.02 gives step 0.1, so the
		// actor moves diagonally along forward plus right.
		int sign = (int)(dis / Mathf.Abs(dis));
		float delta = host.Speed * Time.deltaTime;
		if (Mathf.Abs(dis) > delta)
			dir += transform.right * sign;
		
		float ACSpeed = 0;
		int side = TestActorTransform();
		
		// Hunters 1 and 2 get ±half base speed to keep pace with uid 0.
		if (side == 1)
		{
			ACSpeed = host.property.speed * 0.5f;
		}
		else if (side == -1)
		{
			ACSpeed = -host.property.speed * 0.5f;
		}
		
		host.engine.Translate(dir, host.Speed + ACSpeed); 
	}

	/// <summary>
	/// Only affects uid 0 when the prey is more than two bound radii away along the ground. Beyond
	/// 17.4384 the running prey is paused. Below 15.570001 a paused prey resumes, and the gap
	/// between the two thresholds keeps it from toggling every frame.
	/// </summary>
	bool OnFaultTolerance()
	{

		if (host.uid == 0)
		{
			Actor pre = ActorManager.Get(3);

			Vector3 prey = transform.up;
			prey.x = 0;
			Vector3 hunt = pre.transform.up;
			hunt.x = 0;
			float angle = Vector3.Angle(prey, hunt) * Mathf.PI * Global.EarthRadii / 180f;
			if (angle > BoundRadius*2)
			{
				if (angle > 17.4384f)
				{
					if (pre.ai.CurrentBehavior == Behavior.Running)
					{
						pre.ai.ChangeBehavior(Behavior.Standing);
						pre.ai.isRest = true;
					}
				}
				else
				{
					if (angle < 15.570001f && pre.ai.isRest && pre.ai.CurrentBehavior == Behavior.Standing)
					{
						pre.ai.ChangeBehavior(Behavior.Running);
						pre.ai.isRest = false;
					}


					prey = (transform.position - pre.transform.position).normalized;
					prey.x = 0;
					hunt = pre.transform.forward;
					hunt.x = 0;
					// If uid 0 has got ahead of the prey's facing, it stands and skips its move.
					if (Vector3.Angle(hunt, prey) < 90)
					{
						ChangeBehavior(Behavior.Standing);
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// For hunters 1 and 2 only: returns 1 when uid 0 is ahead of this actor's facing, -1 when
	/// behind, and 0 within 0.2 arc units or for any other uid.
	/// </summary>
	int TestActorTransform()
	{
		if (host.uid < 3 && host.uid > 0)
		{
			Actor player = ActorManager.Get(0);
			
			Vector3 prey = transform.up;
			prey.x = 0;
			Vector3 hunt = player.transform.up;
			hunt.x = 0;
			float angle = Vector3.Angle(prey, hunt) * Mathf.PI * Global.EarthRadii / 180f;
			if (angle > 0.2f)
			{
				prey = (player.transform.position - transform.position).normalized;
				prey.x = 0;
				hunt = transform.forward;
				hunt.x = 0;
				if (Vector3.Angle(hunt, prey) < 90)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
		}
		return 0;
	}
	
	void OnBeGoBack()
	{
		host.engine.Translate(-transform.forward, host.Speed * 0.3f);
	}
	
	void OnBeMelee()
	{}
	
	/// <summary>
	/// Every 3 to 5 s, picks a new lateral target for the prey and restarts itself by name.
	/// </summary>
	IEnumerator OnSteering()
	{
		float time = UnityEngine.Random.Range(3f, 5f);
		yield return new WaitForSeconds(time);

		orgPtX = UnityEngine.Random.Range(MinX, MaxX);

		StopCoroutine("OnSteering");
		StartCoroutine("OnSteering");
	}

	/// <summary>
	/// Hunters never choose to collide. The prey collides when cursed, or otherwise with
	/// probability property.collictionProb.
	/// </summary>
	bool EnableCollide()
	{
		if (isPrey)
		{
			if (host.BeCursed)
			{
				return true;
			}

			float random = UnityEngine.Random.Range(0f, 1f);

			if (random < host.property.collictionProb)
			{
				return true;
			}
		}
		return false;
	}
	void FixedUpdate()
	{
		if (behavior == Behavior.Win || behavior == Behavior.Lost)
			return;

		if (Battle.CurrentPhase == Battle.Phase.End)
			return;
		
		if (ignoreCollider > 0)
			return;

		// Actors above uid 0, and any god actor, dodge obstacles automatically within boundRadius
		// ahead. uid 0 without the god buff goes to OnTestAvoidObstacles and must dodge by its own
		// jump or climb.
		if (host.uid > 0 || host.God)
		{
			if (behavior == Behavior.Running 
				|| (host.God 
					&& (behavior == Behavior.RunAway || behavior == Behavior.GoBack 
					|| behavior == Behavior.Running || behavior == Behavior.Hunting)))
			{
				bool enableCollide = false;

				if (Physics.Raycast(transform.position, transform.forward, boundRadius, 1 << LayerMask.NameToLayer("Barrier")))
				{
					enableCollide = !host.God && EnableCollide();

					// During the guide run, with at most two actors, the prey is kept from
					// colliding until both dodge guide phases have passed.
					if (isPrey && Global.WillEnter == 1 
					    && ActorManager.Count <= 2 && enableCollide)
					{
						if (!RookieGuide.IsPass(RookieGuide.Phase.DodgeDown) || !RookieGuide.IsPass(RookieGuide.Phase.DodgeUp))
						{
							enableCollide = false;
						}
					}

					if (!enableCollide)
					{
						Jump();
					}
					else
					{
						StopCoroutine("OnCrash");
						StartCoroutine("OnCrash", Obstacle.Type.Barrier);
					}
				}
				else if (Physics.Raycast(transform.position, transform.forward, boundRadius, 1 << LayerMask.NameToLayer("Cavern")))
				{
					enableCollide = !host.God && EnableCollide();

					if (isPrey && Global.WillEnter == 1 
					    && ActorManager.Count <= 2 && enableCollide)
					{
						if (!RookieGuide.IsPass(RookieGuide.Phase.DodgeDown) || !RookieGuide.IsPass(RookieGuide.Phase.DodgeUp))
						{
							enableCollide = false;
						}
					}

					if (!enableCollide)
					{
						Climb();
					}
					else
					{
						StopCoroutine("OnCrash");
						StartCoroutine("OnCrash", Obstacle.Type.Cavern);
					}
				}
			}
		}
		else
		{
			OnTestAvoidObstacles();
		}
	}
	
	void OnTestAvoidObstacles()
	{
		if (behavior != Behavior.Running && behavior != Behavior.Jumping && behavior != Behavior.Climbing)
			return;

		if (host.God)
			return;

		if (behavior == Behavior.Running)
		{
			// In the guide run, obstacles within three bound radii show the matching dodge hint
			// and slow time to 0.1. A crash restores normal speed.
			if (Global.WillEnter == 1 && ActorManager.Count <= 2)
			{
				if (Physics.Raycast(transform.position, transform.forward, boundRadius * 3, 1 << LayerMask.NameToLayer("Barrier")))
				{
					RookieGuide.ShowGuideUI(RookieGuide.Phase.DodgeUp);
					Battle.TimeScale = 0.1f;
				}
				else if (Physics.Raycast(transform.position, transform.forward, boundRadius * 3, 1 << LayerMask.NameToLayer("Cavern")))
				{
					RookieGuide.ShowGuideUI(RookieGuide.Phase.DodgeDown);
					Battle.TimeScale = 0.1f;
				}
				
				// A crash counts only within 0.3 units ahead and after BufferTime since the last
				// landing, so landing right in front of an obstacle is not punished.
				if (bufferTime > BufferTime && Physics.Raycast(transform.position, transform.forward, .3f, 1 << LayerMask.NameToLayer("Barrier")))
				{
					StopCoroutine("OnCrash");
					StartCoroutine("OnCrash", Obstacle.Type.Barrier);
					if (Global.WillEnter == 1 && ActorManager.Count <= 2)
					{
						RookieGuide.Close();
						Battle.TimeScale = 1f;
					}
				}
				else if (bufferTime > BufferTime && Physics.Raycast(transform.position, transform.forward, .3f, 1 << LayerMask.NameToLayer("Cavern")))
				{
					StopCoroutine("OnCrash");
					StartCoroutine("OnCrash", Obstacle.Type.Cavern);
					if (Global.WillEnter == 1 && ActorManager.Count <= 2)
					{
						RookieGuide.Close();
						Battle.TimeScale = 1f;
					}
				}
			}
			else if (bufferTime > BufferTime)
			{
				if (Physics.Raycast(transform.position, transform.forward, .3f, 1 << LayerMask.NameToLayer("Barrier")))
				{
					StopCoroutine("OnCrash");
					StartCoroutine("OnCrash", Obstacle.Type.Barrier);
				}
				else if (Physics.Raycast(transform.position, transform.forward, .3f, 1 << LayerMask.NameToLayer("Cavern")))
				{
					StopCoroutine("OnCrash");
					StartCoroutine("OnCrash", Obstacle.Type.Cavern);
				}
			}
		}
		else if (behavior == Behavior.Jumping)
		{
			// Casts down from 3.114 above to 3.114 below a point just ahead. Jumping into a cavern
			// or climbing into a barrier both crash.
			Vector3 pos = transform.TransformPoint(new Vector3(0, 3.114f, boundRadius * 0.6f));
			
			if (Physics.Raycast(pos, -transform.up, 6.228f, 1 << LayerMask.NameToLayer("Cavern")))
			{
				StopCoroutine("OnCrash");
				StartCoroutine("OnCrash", Obstacle.Type.Cavern);
			}
		}
		else if (behavior == Behavior.Climbing)
		{
			Vector3 pos = transform.TransformPoint(new Vector3(0, 3.114f, boundRadius * 0.6f));
			if (Physics.Raycast(pos, -transform.up, 6.228f, 1 << LayerMask.NameToLayer("Barrier")))
			{
				StopCoroutine("OnCrash");
				StartCoroutine("OnCrash", Obstacle.Type.Barrier);
			}
		}
	}
	
	/// <summary>
	/// Restores normal time and saves guide progress, only in guide mode.
	/// </summary>
	public static void CloseGuideOperate()
	{
		if (Global.WillEnter == 1)
		{
			Battle.TimeScale = 1f;
			RookieGuide.Save();
		}
	}
	
	void OnBeJumping()
	{}
	
	IEnumerator OnCrash(Obstacle.Type type)
	{
		// Crashes are ignored for Hunting, Melee and RunAway, judged when the coroutine starts.
		if (behavior == Behavior.Hunting || behavior == Behavior.Melee || behavior == Behavior.RunAway)
		{}
		else
		{
			if (host.uid == 0)
			{
				NGUITools.PlaySound(BattleResCache.handle.crash, false);
				CamControl camctl = Camera.main.GetComponent<CamControl>();
				camctl.Shake(0.133f);

				LgBattle.playerCollisions ++;

				if (NGUITools.SoundVolume > 0)
				{
					Handheld.Vibrate();
				}

				// In Fight mode a crash by uid 0 loses the game; otherwise it costs collConsumeMP,
				// sent as a negative amount.
				if (LgBattle.currentLevel != null && LgBattle.currentLevel.mode == Level.Mode.Fight)
				{
					LgBattle.OnGameOver(false);
				}
				else
				{
					Game.CurrentScene.uiRoot.SendMessage("OnConsumeMP", -host.property.collConsumeMP);
				}
			}
			
			if (Battle.CurrentPhase != Battle.Phase.End)
			{
				// Pushes the actor back, stands it, and blocks collisions for 1 s. It then clears
				// the obstacle on its own after 0.4 s for uid 0 or 0.6 s for others; this works
				// because Jump and Climb accept Standing.
				host.engine.Translate(-transform.forward, host.Speed * 3.8f);
				ChangeBehavior(Behavior.Standing);
				ignoreCollider = 1f; 
				yield return new WaitForSeconds(host.uid == 0 ? .4f : .6f);
				if (type == Obstacle.Type.Barrier)
				{
					Jump();
				}
				else if (type == Obstacle.Type.Cavern)
				{
					Climb();
				}
			}
		}
		
	}
	/// <summary>
	/// Stopping any pending OnFailDown keeps an earlier landing timer from cutting this jump short.
	/// The landing delay is the animation length returned by PlayAnim.
	/// </summary>
	public void Jump()
	{
		if (behavior == Behavior.Running || behavior == Behavior.Standing || behavior == Behavior.Climbing)
		{
			StopCoroutine("OnFailDown");
			if (host.uid == 0)
			{
				NGUITools.PlaySound(BattleResCache.handle.jump, false);
			}
			
			float delay = host.PlayAnim(host.property.jumpAnim, false, 1);
			
			ChangeBehavior(Behavior.Jumping);
			StartCoroutine("OnFailDown", delay);
		}
	}
	public void Climb()
	{
		if (behavior == Behavior.Running || behavior == Behavior.Standing || behavior == Behavior.Jumping)
		{
			StopCoroutine("OnFailDown");
			if (host.uid == 0)
			{
				NGUITools.PlaySound(BattleResCache.handle.jump, false);
			}
			
			float delay = host.PlayAnim(host.property.climbAnim, false, 1);
			// Climbing lasts at least 0.7 s, even when its animation is shorter.
			if (delay < 0.7f)
				delay = 0.7f;

			ChangeBehavior(Behavior.Climbing);
			StartCoroutine("OnFailDown", delay);
		}
	}
	
	public void OnSideways(bool left)
	{}
	
	/// <summary>
	/// After the delay, an actor still jumping or climbing lands into Running, and the crash grace
	/// period restarts.
	/// </summary>
	IEnumerator OnFailDown(float delay)
	{
		if (behavior == Behavior.Hunting || behavior == Behavior.Melee || behavior == Behavior.RunAway)
		{}
		else
		{
			yield return new WaitForSeconds(delay);	
			if (behavior == Behavior.Climbing || behavior == Behavior.Jumping)
			{
				ChangeBehavior(Behavior.Running);

				bufferTime = 0;
			}
		}
	}
	
	void OnDrawGizmos()
	{
		for (int i = 0; i < attackPts.Count; i++)
		{
			Gizmos.color = new Color(1, 0f, 0.5f);
			Gizmos.DrawWireCube(attackPts[i], Vector3.one); 
		}
	}
	
	/// <summary>
	/// Point 0 is boundRadius behind the prey, and points 1 and 2 are point 0 swung ±70° about the
	/// prey's up axis. Each point is snapped to the ground, and the order matches hunter uids 0, 1
	/// and 2.
	/// </summary>
	void UpdateAttackPt()
	{
		attackPts.Clear();
		Vector3 attackPt = transform.position + transform.forward * -boundRadius;
		Engine.CastGround(ref attackPt);
		attackPts.Add(attackPt);
		
		attackPt = Helper.RotateAroundPoint(attackPts[0], transform.position, Quaternion.AngleAxis(70, transform.up));	
		Engine.CastGround(ref attackPt);
		attackPts.Add(attackPt); 
		
		attackPt = Helper.RotateAroundPoint(attackPts[0], transform.position, Quaternion.AngleAxis(-70, transform.up));
		Engine.CastGround(ref attackPt);
		attackPts.Add(attackPt);
	}
};
