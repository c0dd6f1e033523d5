/*
 * A battle actor, either a pet or the prey. Its stats come from its Role property, scaled by
 * level, with the active buffs added on. Awake adds the Engine and AI, and Start finds the
 * animation node, the pet record and both skills. The public On, Go and GoAgain methods let other
 * code make it jump, climb, fire or run. Damage lowers property.curHP directly. The first drop to
 * 0 or below marks the actor dead, plays its fail clip and, for the prey, ends or restarts the
 * round. The static Cale methods hold the stat formulas and need no actor.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;

public class Actor : MonoBehaviour
{
    /// <summary>
    /// The battle slot, set by ActorManager.Regist; Start and OnDead treat 0-2 as pets and 3 as the
    /// prey.
    /// </summary>
    public int uid;
    public int level;
    /// <summary>
    /// Hurt and OnDead write curHP into this object, so the actor's health lives here rather than
    /// in a field of Actor.
    /// </summary>
    public Role property;
    public AI ai;
    public Engine engine;
    public Skill normlSkill;
    public Transform rotNode;
    public Animation animProxy;
    /// <summary>
    /// AddBuffs appends a clone here; Speed, God, BeCursed and MpRecoveryAddi each read across the
    /// whole list.
    /// </summary>
    public List<Buffs> buffs = new List<Buffs>();
    /// <summary>
    /// Fired by OnFire, which charges MP before firing it.
    /// </summary>
    Skill trigrSkill;
    /// <summary>
    /// Set in Start only for slots 0-2; the prey keeps null here.
    /// </summary>
    PetInfo pet;
    /// <summary>
    /// Set only by OnDead and never cleared in this class; once it is true, Hurt and OnHitted
    /// return at once.
    /// </summary>
    bool dead;

    public float Speed
    {
        get
        {
            // Base speed plus each buff's speed bonus; e.g. base 5 with buffs of 1 and -2 gives 4.
            float speed = property.speed;
            buffs.ForEach(b => speed += b.speed);
            return speed;
        }
    }

    public bool IsDead
    {
        get { return dead; }
    }

    /// <summary>
    /// True while any buff in the list has god set; OnTriggerGodBuff adds such a buff.
    /// </summary>
    public bool God
    {
        get { return buffs.Exists(b => b.god); }
    }

    public bool BeCursed
    {
        get { return buffs.Exists(b => b.beCursed); }
    }

    public int CurHP
    {
        get { return property.curHP; }
    }

    public int MaxHP
    {
        // CaleMaxHP ignores the level, so this is property.blood at every level.
        get { return CaleMaxHP(property, level); }
    }

    // Level bonuses as the pet screen shows them: +20% max MP and +3% MP recovery a level.
    public float MaxMP
    {
        // Truncated to a whole number: maxMP 100 at level 3 gives 100 * 1.6 = 160.
        get { return (int)(property.maxMP * (1 + level * 0.2f)); }
    }

    public float MpRecovery
    {
        // Not truncated: recoveryRateMP 10 at level 5 gives 10 * 1.15 = 11.5.
        get { return property.recoveryRateMP * (1 + level * 0.03f); }
    }

    public float MpRecoveryAddi
    {
        get
        {
            // Only the buffs' magicRecovery values, with no base term, so it is 0 when there are
            // no buffs.
            float sum = 0;
            buffs.ForEach(b => sum += b.magicRecovery);
            return sum;
        }
    }

    // The AI comes with the actor, so each pet's AI finds the prey's when it starts.
    protected void Awake()
    {
        engine = gameObject.AddComponent<Engine>();
        ai = gameObject.AddComponent<AI>();
        ai.host = this;
    }

    // Slots 0-2 hold the player's pets, in the order of Global.Host.usedPets; slot 3 is the prey.
    protected virtual void Start()
    {
        rotNode = transform.FindChild("root");
        animProxy = rotNode.GetComponent<Animation>();
        // Start reads uid, so ActorManager.Regist has to run before it; at the default 0 the actor
        // would take slot 0's pet.
        if (uid < 3)
        {
            // Takes the pet record named by usedPets at this actor's slot; its hunger later feeds
            // CaleAttack and CaleConsumeMP.
            pet = Global.Host.FindFormHoldPets(Global.Host.usedPets[uid]);
        }
        // Either skill is null when its id has no entry in AssetLoader's skills.
        normlSkill = AddSkill(property.normlSkill);
        trigrSkill = AddSkill(property.trigrSkill);
    }

    /// <summary>
    /// Adds a component of the type the skill row names and hands it the row's Clone() as its
    /// property; an unknown id gives null.
    /// </summary>
    Skill AddSkill(int id)
    {
        if (!AssetLoader.Instance.skills.ContainsKey(id))
        {
            return null;
        }
        Lever l = AssetLoader.Instance.skills[id];
        Skill skill = gameObject.AddComponent(l.type) as Skill;
        skill.property = l.Clone();
        return skill;
    }

    // Gives the clip length, or 0 when the model has no such clip.
    public float PlayAnim(string anim, bool crossFade, float speed = 1)
    {
        AnimationState state = animProxy[anim];
        if (state == null)
        {
            return 0;
        }
        // The speed stays set on the state, so later plays of the clip keep it.
        state.speed = speed;
        if (crossFade)
        {
            animProxy.CrossFade(anim);
        }
        else
        {
            animProxy.Play(anim);
        }
        return state.length;
    }

    public void PlayAnimQueued(string anim)
    {
        // Unlike PlayAnim, this neither checks that the clip exists nor sets its speed.
        animProxy.CrossFadeQueued(anim);
    }

    public float GetAnimLength(string anim)
    {
        AnimationState state = animProxy[anim];
        return state == null ? 0 : state.length;
    }

    public void ShowSpeedLine(bool show)
    {
        ShowNode("SpeedLine", show);
    }

    public void ShowRunningDust(bool show)
    {
        ShowNode("RunningDust", show);
    }

    public void ShowSlideDust(bool show)
    {
        ShowNode("SlideDust", show);
    }

    // The effects are optional nodes of the model.
    void ShowNode(string name, bool show)
    {
        Transform node = transform.Search(name);
        if (node != null)
        {
            node.gameObject.SetActive(show);
        }
    }

    // Turns to face the prey before a strike.
    public void UpdateDir()
    {
        // Slot 3 is the prey; the actor's own up axis is kept as the up direction.
        transform.LookAt(ActorManager.Get(3).transform.position, transform.up);
    }

    // The first buff row with god set gives the shield and its lifetime.
    public void OnTriggerGodBuff()
    {
        foreach (Buffs b in AssetLoader.Instance.buffs.Values)
        {
            if (b.god)
            {
                AddBuffs(b, null);
                return;
            }
        }
    }

    /// <summary>
    /// One SkBuffs component per actor serves every buff. Each call overwrites its emitter with the
    /// newest skill, or with null for the god buff, before Run starts the new buff.
    /// </summary>
    void AddBuffs(Buffs data, Skill emitter)
    {
        Buffs buff = data.Clone();
        SkBuffs sbuff = GetComponent<SkBuffs>();
        if (sbuff == null)
        {
            sbuff = gameObject.AddComponent<SkBuffs>();
        }
        sbuff.host = this;
        sbuff.emitter = emitter;
        buffs.Add(buff);
        sbuff.Run(buff);
    }

    public void OnJump()
    {
        ai.Jump();
    }

    public void OnClimb()
    {
        ai.Climb();
    }

    public void OnFire()
    {
        // The cost is paid from the static LgBattle.playerCurMP pool that all pets share; with too
        // little MP, MagicPoor is called and nothing fires.
        float mp = CaleConsumeMP(property, pet);
        if (LgBattle.playerCurMP < mp)
        {
            LgBattle.MagicPoor();
            return;
        }
        LgBattle.playerCurMP -= mp;
        trigrSkill.Fire();
    }

    public void Go()
    {
        ai.ChangeBehavior(AI.Behavior.Running);
    }

    public void GoAgain()
    {
        // ResetPrey runs before running again; Go skips it.
        ai.ResetPrey();
        ai.ChangeBehavior(AI.Behavior.Running);
    }

    void OnHitted(Skill skill)
    {
        if (IsDead)
        {
            return;
        }
        // Buffs from the skill are applied first, so a skill with hurtful false still passes on
        // its buff.
        OnTriggeredBuffs(skill);
        if (skill.property.hurtful)
        {
            Actor source = skill.Host;
            // Damage uses the attacker's Role, level and its pet's hunger, not the target's.
            Hurt(CaleAttack(source.property, source.level, source.pet.hunger));
        }
    }

    void OnTriggeredBuffs(Skill skill)
    {
        if (AssetLoader.Instance.buffs.ContainsKey(skill.property.BID))
        {
            AddBuffs(AssetLoader.Instance.buffs[skill.property.BID], skill);
        }
    }

    public void OnBuffsDamage(Actor source, int blood)
    {
        // Goes straight to Hurt, so buff damage triggers no new buff.
        Hurt(blood);
    }

    void Hurt(int blood)
    {
        if (IsDead)
        {
            return;
        }
        // E.g. curHP 30 hit for 45 reaches -15, which calls OnDead, and OnDead then sets it to 0.
        property.curHP -= blood;
        if (property.curHP <= 0)
        {
            OnDead();
        }
    }

    // The prey's death wins the level; in a Destroy level it starts the next round instead.
    public void OnDead()
    {
        dead = true;
        property.curHP = 0;
        PlayAnim(property.failAnim, false);
        if (uid == 3)
        {
            // Finds the level being played by its ID in Global.WillEnter; a pet's death (uid 0-2)
            // only marks and animates the pet.
            Level level = AssetLoader.Instance.levels.Find((l) => { return l.ID == Global.WillEnter; });
            if (level.mode == Level.Mode.Destroy)
            {
                LgBattle.RestartGame();
            }
            else
            {
                LgBattle.OnGameOver(true);
            }
        }
    }

    // As the pet screen shows it: hunger under 20, 50 or 80 cuts attack to 40%, 60% or 80%, then
    // each level adds 12%.
    public static int CaleAttack(Role property, int level, int hunger)
    {
        // E.g. attack 100, hunger 30, level 5: 100 * 0.6 = 60, then 60 * 1.6 = 96.
        int atk = property.attack;
        if (hunger < 20)
        {
            atk = (int)(atk * 0.4f);
        }
        else if (hunger < 50)
        {
            atk = (int)(atk * 0.6f);
        }
        else if (hunger < 80)
        {
            atk = (int)(atk * 0.8f);
        }
        return (int)(atk * (1 + level * 0.12f));
    }

    public static int CaleMaxHP(Role property, int level)
    {
        return property.blood;
    }

    // Hunger under 20, 50 or 80 adds 150%, 100% or 50% to the skill's MP cost.
    public static float CaleConsumeMP(Role role, PetInfo pet)
    {
        // Each addition is truncated to whole MP: cost 5 at hunger 10 adds (int)7.5 = 7, giving
        // 12.
        float cost = role.fireConsumeMP;
        if (pet.hunger < 20)
        {
            cost += (int)(cost * 1.5f);
        }
        else if (pet.hunger < 50)
        {
            cost += (int)(cost * 1.0f);
        }
        else if (pet.hunger < 80)
        {
            cost += (int)(cost * 0.5f);
        }
        return cost;
    }
}
