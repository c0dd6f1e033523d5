/*
 * Holds one side of a PK match: identity fields, three pet slots, and the combined HP and attack
 * derived from them. Slots are filled by Pet.Convert or by setting fields, and Pet.Initialize
 * looks up role data that is still missing. PkEntity.Initialize then sums attack and max HP over
 * the slots that have role data and resets currentHP to the total. TotalHP, TotalAttack, currentHP
 * and MaxLevelPet are only set by Initialize, so it must run after the slots are filled.
 */
using UnityEngine;

public class PkEntity
{
    public class Pet
    {
        public int roleId;
        public int level;
        public int hunger;

        public Role property;
        public GameObject body;

        public static Pet Convert(Common.PetInfo p)
        {
            Pet data = new Pet();
            data.level = p.Level;
            data.roleId = p.roleID;
            data.hunger = p.hunger;
            // Indexes the roles table directly, so an unknown roleID throws here, unlike
            // Initialize, which checks the key first.
            data.property = Common.AssetLoader.Instance.roles[data.roleId].Clone();
            return data;
        }

        public int Attack
        {
            get
            {
                return Actor.CaleAttack(property, level, hunger);
            }
        }

        public void Initialize()
        {
            // When roleId is not in the roles table, property stays null and the slot adds nothing
            // to the totals.
            if (property == null)
            {
                if (Common.AssetLoader.Instance.roles.ContainsKey(roleId))
                {
                    property = Common.AssetLoader.Instance.roles[roleId].Clone();
                }
            }
        }
    }

    public string userId = string.Empty;	// user id
    public string name = string.Empty;
    public Pet[] pets = new Pet[3];
    public int currentHP;
    public string country = string.Empty;
    public int arenaRank = 99999999;

    private int totalHP;
    private int totalAttack;
    private Pet maxLevelPet;

    public PkEntity()
    {
        for (int i = 0; i < 3; i++)
            pets[i] = new Pet();
    }

    public Pet MaxLevelPet
    {
        get { return maxLevelPet; }
    }
	
    public void Initialize()
    {
        totalAttack = 0;
        totalHP = 0;
        // Starting at -1 makes the first slot with a non-negative level the initial maximum. Ties
        // keep the earlier slot because the comparison is strict.
        int maxLevel = -1;
        for (int i = 0; i < 3; i++)
        {
            pets[i].Initialize();
            if(pets[i].property != null)
            {
                totalAttack += Actor.CaleAttack(pets[i].property, pets[i].level, pets[i].hunger);
                totalHP += Actor.CaleMaxHP(pets[i].property, pets[i].level);    
            }
            
            // The level check also covers slots without role data, so MaxLevelPet can have a null
            // property.
            if (pets[i].level > maxLevel)
            {
                maxLevelPet = pets[i];
                maxLevel = pets[i].level;
            }
        }
        // For example, pets with max HP 100 and 80 plus one unknown role give totalHP 180, and
        // currentHP starts at 180.
        currentHP = totalHP;
    }

    public int TotalHP
    {
        get{ return totalHP; }
    }

    public int TotalAttack
    {
        get { return totalAttack; }
    }
}
