/*
 * Declares the row types that AssetLoader fills from text tables. They all derive from IData and
 * are marked Serializable for the binary path in Serialize. ParseText fills fields by position
 * from GetFields, so reordering or inserting fields can shift which column each one reads. Field
 * initializers matter only for columns a row leaves out or that fail to parse, because an empty
 * numeric cell sets 0. The Clone methods return field-by-field copies of the row.
 */
using System;
using System.Xml.Serialization;

/// <summary>
/// IData is the common base that the generic constraints in AssetLoader and Serialize require.
/// </summary>
[Serializable]
public abstract class IData{}

[Serializable]
public class Language : IData
{
	public string id = "";
	public string cn = "";
	public string en = "";
}

[Serializable]
public class Animal : IData
{
	/// <summary>
	/// AssetLoader keys the animals table by this value.
	/// </summary>
	public int mapId = 0;
	public string prefab = "";
	public float beginTime = 20f;
	public float minInterval = 10f;
	public string carryItems = "";
	public int catchTimes = 0;
}

[Serializable]
public class Countries : IData
{
	public string enName = "";
	public string chName = "";
	/// <summary>
	/// AssetLoader lower-cases this value and uses it as the countries key.
	/// </summary>
	public string domainAbbr = "";
	public int code = 0;
}

[Serializable]
public class ArenaRobot : IData
{
	public int order;
	public string name = "";
	public string country = "";
	public string pet0 = "";
	public string pet1 = "";
	public string pet2 = "";
}

[Serializable]
public class GuessInfo : IData
{
	public int level;
	public string name = "";
	public float swapSpeed;
	public int swapTimes;
	public int consume;
	public int awardMeat;
	public int awardItem;
	public int awardGem;
	public int awardPet;
}

[Serializable]
public class Role : IData
{
	/// <summary>
	/// Text cells for this field must name a member, or give its number, for Enum.Parse.
	/// </summary>
	public enum Type {Ogre, Man, Women, Girl, Boy};

	public int ID;
	public string icon = "";
	public string name = "";
	public string tips = "";
	public string model = "";
	public Type type;
	public float speed = 1f;
	public int blood = 50;
	public int attack = 2;
	public int normlSkill;
	public int trigrSkill;
	public string runAnim = "";
	public string jumpAnim = "";
	public string climbAnim = "";
	public string poseAnim = "";
	public string hurtAnim = "";
	public string winAnim = "";
	public string failAnim = "";
	public string backAnim = "";
	public string restAnim = "";
	public float collictionProb;
	public float recoveryRateMP;
	public int maxMP;
	public float collConsumeMP;
	public float fireConsumeMP;
	public double hatchTime;
	public float caughtProb;
	public int rarity;
	
	/// <summary>
	/// curHP is also a public field, so a row with enough columns can set it.
	/// </summary>
	public int curHP = 0;
	/// <summary>
	/// The copy starts with curHP equal to blood rather than the source's curHP, so it begins at
	/// full health.
	/// </summary>
	public Role Clone()
	{
		return new Role()
		{
			ID=this.ID,
			name=this.name,
			tips=this.tips,
			type=this.type,
			icon = this.icon,
			model = this.model,
			normlSkill=this.normlSkill,
			trigrSkill=this.trigrSkill,
			speed=this.speed,
			blood=this.blood,
			attack=this.attack,
			collictionProb = this.collictionProb,
			recoveryRateMP = this.recoveryRateMP,
			maxMP = this.maxMP,
			collConsumeMP = this.collConsumeMP,
			fireConsumeMP = this.fireConsumeMP,
			hatchTime = this.hatchTime,
			caughtProb=this.caughtProb,
			rarity=this.rarity,
			curHP=this.blood,
			runAnim = this.runAnim,
			jumpAnim = this.jumpAnim,
			climbAnim = this.climbAnim,
			poseAnim = this.poseAnim,
			hurtAnim = this.hurtAnim,
			winAnim = this.winAnim,
			failAnim = this.failAnim,
			backAnim = this.backAnim,
			restAnim = this.restAnim
		};
	}
}

[Serializable]
public class Lever : IData
{
	public int ID;
	public int BID;
	public int EID;
	public string type = "";
	public string name = "";
	public string icon = "";
	public string tips = "";
	public float cooldown = 1f;
	public Scope scope;
	public bool hurtful = false;
	public float fireFrequency = 1.2f;

	/// <summary>
	/// Copies every field of the skill row.
	/// </summary>
	public Lever Clone()
	{
		return new Lever()
		{
			ID=this.ID,
			BID=this.BID,
			EID=this.EID,
			type=this.type,
			name=this.name,
			icon=this.icon,
			tips=this.tips,
			cooldown=this.cooldown,
			scope=this.scope,
			hurtful = this.hurtful,
			fireFrequency = this.fireFrequency
		};
	}
}

[Serializable]
public class Buffs : IData
{
	public int ID;
	public float speed = 0f;
	public int blood = 0;
	public float attack = 0f;
	public int defence = 0;
	public bool god = false;
	public bool sleep = false;
	public bool palsy = false;
	public bool beAllured = false;
	public bool bitten = false;
	public bool backOff = false;
	public bool beCursed = false;
	public float magicRecovery = 0f;
	public float lifeTime = 1f;
	public float repeatRate = 0f;
	public int EID;

	/// <summary>
	/// Copies every field, including the buff's effect reference EID.
	/// </summary>
	public Buffs Clone()
	{
		return new Buffs()
		{
			ID = this.ID,
			speed = this.speed,
			blood = this.blood,
			attack = this.attack,
			defence = this.defence,
			god = this.god,
			sleep = this.sleep,
			palsy = this.palsy,
			beAllured = this.beAllured,
			bitten = this.bitten,
			backOff = this.backOff,
			beCursed = this.beCursed,
			lifeTime = this.lifeTime,
			magicRecovery = this.magicRecovery,
			repeatRate = this.repeatRate,
			EID = this.EID
		};
	}
}

[Serializable]
public class Effect : IData
{
	public int ID;
	public string beginAnim = "";
	public string beginPrefab = "";
	public float beginLifetime = 0f;
	public string beginBind = "";
	public float fireDelay;
	public string beingPrefab = "";
	public string beingBind = "";
	public int flySpeed = 1;
	public string endPrefab = "";
	public string endBind = "";
	public string endAnim = "";

	/// <summary>
	/// Copies every field of the effect row.
	/// </summary>
	public Effect Clone()
	{
		return new Effect()
		{
			ID = this.ID,
			beginAnim = this.beginAnim,
			beginPrefab = this.beginPrefab,
			beginLifetime = this.beginLifetime,
			beginBind = this.beginBind,
			fireDelay = this.fireDelay,
			beingPrefab = this.beingPrefab,
			beingBind = this.beingBind,
			flySpeed = this.flySpeed,
			endPrefab = this.endPrefab,
			endBind = this.endBind,
			endAnim = this.endAnim
		};
	}
}

[Serializable]
public class Level : IData
{
	/// <summary>
	/// Cells for mode may give a name or a number, and the numbers follow declaration order
	/// starting at 0.
	/// </summary>
	public enum Mode : int{Normal, Unlimited, Extreme, Destroy, Default, Explore, Endless, Klepto, Tutorial, Lock, Rookie,
		Speed, Fight, Arena}

	public int ID;
	public string name = "";
	public Mode mode = Mode.Normal;
	public int ogreID;
	public int timer;
	public float threeStarTime;
	public int meat;
	public string scene = "";
	public float orbitalSpeed = 0f;
	public float interval;
	public string ground = "";
	public string sky = "";
	public string landscapes = "";
	public float obstacleProb;
	
	public float barrierProb;
	public string barrier = "";
	
	public float cavernProb;
	public string cavern = "";
}

[Serializable]
public class Item : IData
{
	/// <summary>
	/// The byte base type allows at most 256 distinct values.
	/// </summary>
	public enum Type : byte {Meat, Egg, Pet, PowerBuff, SpeedBuff, MagicBuff, MagicRecBuff, AddTime, CatchRate,
		Wishing, HatchingL, HatchingM, HatchingH, BunchEggs, PetFelder, Coupon, Package, End,
		None, TimeItem, WishingItem, Coingain, Expgain, Rebirth, ShowRole, HpUp, AtkDef, Diamond, AutoAim, Shield, Feed,
		Icefreeze, MushroomSpeed, BackGround, Clothes, MiniGameLimitedType, DecorationA, Other, PhysicalStrength, Food, Win,
		Frame, Title, Medal, Wish, WishingBone, Sword, Heart, SoulRock, Book, Skill,
		/// <summary>
		/// These three members reuse the values of HatchingL, HatchingM and HatchingH, so each pair
		/// compares equal.
		/// </summary>
		ChickenLevel10 = HatchingL, ChickenLevel11, ChickenLevel12};

	public int id;
	public string name = "";
	public int pice;
	public string tips = "";
	public string icon = "";
	public Type type = Type.Meat;
	public float userdata;
	public int coupon;
	public int discount;

	/// <summary>
	/// All nine fields are copied, so the clone is a full copy of the item row.
	/// </summary>
	public Item Clone()
	{
		return new Item
		{
			id = this.id,
			name = this.name,
			pice = this.pice,
			tips = this.tips,
			icon = this.icon,
			type = this.type,
			userdata = this.userdata,
			coupon = this.coupon,
			discount = this.discount,
		};
	}
}
