/*
 * Drives one pet's side of a PK fight. A StartWar message makes it run to a fixed x position on
 * its camp's side. iTween's oncomplete callback OnArriveTarget then switches it to Fighting, which
 * loops normal-skill attacks and calls battle.OnDamage each cycle while its player has HP and the
 * state stays Fighting. OnGameOver switches to the win or lose animation, which also stops the
 * loop. Start must run before StartWar, because it finds the "root" child's Animation and adds the
 * Engine component.
 */
using UnityEngine;
using System.Collections;

public class PkAI : MonoBehaviour
{
    public enum State : int
    {
        Idle,
        Running,
        Fighting,
        Win,
        Lose,
        End
    }

    public int camp = -1;
    public PkEntity player;
    public PkEntity.Pet host;
    public LgPkBattle battle;
    internal Transform rotNode;
    internal Animation animProxy;

    private Engine engine;
    private Vector3 tarStand = Vector3.zero;
    private State currentState;
        
	private void Start ()
    {
        rotNode = transform.FindChild("root");
        animProxy = rotNode.GetComponent<Animation>();
        engine = gameObject.AddComponent<Engine>();
    }
    
    private void StartWar()
    {
        ChangeState(State.Running);
    }
	
    private void ChangeState(State state)
    {
        if (state == State.Running)
        {
            animProxy.Play(host.property.runAnim);
            // Only x changes: camp 0 stands at -0.7 and any other camp at 0.7. The pet is moved
            // there linearly over 0.8 seconds, and y and z are kept.
            tarStand = transform.position;
            if (camp == 0)
                tarStand.x = -0.7f;
            else
                tarStand.x = 0.7f;

            Hashtable hs = new Hashtable();
            hs.Add("position", tarStand);
            hs.Add("time", 0.8f);
            hs.Add("easetype", iTween.EaseType.linear);
            hs.Add("oncomplete", "OnArriveTarget");
            iTween.MoveTo(gameObject, hs);
        }
        else if (state == State.Fighting)
        {
            // This animation name is used when the normal skill's effect ID has no entry in the
            // effects table.
            string anim = "skill_01001";
            int sid = Common.AssetLoader.Instance.skills[host.property.normlSkill].EID;
            if (Common.AssetLoader.Instance.effects.ContainsKey(sid))
            {
                anim = Common.AssetLoader.Instance.effects[sid].beginAnim;
            }

            float delay = animProxy[anim].length;
            // Clips shorter than 0.2 s are given a 0.6 s cycle instead. For example, a 0.1 s clip
            // gives 0.6 s, while a 1.2 s clip keeps 1.2 s.
            if (delay < 0.2f)
                delay = 0.6f;

            animProxy.CrossFade(anim);
            // Each entry into Fighting starts one coroutine, which re-enters Fighting itself, and
            // this forms the attack loop.
            StartCoroutine(AgainFiring(delay));
        }
        else if (state == State.Win)
        {
            animProxy.CrossFade(host.property.winAnim);
        }
        else if (state == State.Lose)
        {
            animProxy.CrossFade(host.property.failAnim);
        }

        currentState = state;
    }

    private void OnArriveTarget()
    {
        ChangeState(State.Fighting);

        // The first pet to arrive turns the smoke on; later arrivals find it already active.
        if (!battle.smokeObj.activeSelf)
        {
            battle.smokeObj.SetActive(true);
        }
    }

    /// <summary>
    /// Damage lands 0.15 s into each cycle, and the next cycle starts after the remaining delay
    /// minus 0.15 s. Both steps recheck HP and state, so Win, Lose or zero HP ends the loop. For
    /// example, delay 0.6 deals damage at 0.15 s and attacks again at 0.6 s.
    /// </summary>
    private IEnumerator AgainFiring(float delay)
    {
		yield return new WaitForSeconds (0.15f);
        if (player.currentHP > 0 && currentState == State.Fighting)
        {
            battle.OnDamage(camp, host.Attack);
        }

        yield return new WaitForSeconds(delay-0.15f);
        if (player.currentHP > 0 && currentState == State.Fighting)
        {
            ChangeState(State.Fighting);
        }
    }

    private void OnGameOver(bool result)
    {
        ChangeState(result ? State.Win : State.Lose);
    }
}
