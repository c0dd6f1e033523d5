/*
 * Opens an egg-type item passed in the scene arguments and draws one result for each of
 * item.userdata slots. Each slot rolls a rarity and gathers the roles the player lacks or can
 * still feed experience to; with some chance it shows one of them, and otherwise it shows a pile
 * of meat. Picks are tallied per role in addExp and stored per slot in randomRoles, which
 * OnViewPetInfo later reads to show that role's intro. After the draw, the player is reloaded from
 * AnalogServer's cache, the tallies become experience or new pets, meat and costs are applied, and
 * the result is written back.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;

public class LgOpenEgg : MonoBehaviour
{
    /// <summary>
    /// Parent of the Pet0..Pet9 slot nodes and the Meat label; every slot lookup below goes through
    /// it.
    /// </summary>
    Transform node;
    int meatCount = 0;
    /// <summary>
    /// Maps a slot index to a role ID for slots that drew a pet; meat slots get no entry, which is
    /// how OnViewPetInfo tells the two apart.
    /// </summary>
    Dictionary<int, int> randomRoles = new Dictionary<int, int>();

    // Use this for initialization
    void Start()
    {
        meatCount = 0;
        node = transform.FindChild("Camera/Anchor/Panel/Sprite");

        // The item that opened this scene: userdata is the number of slots to draw, and id selects
        // the guaranteed first pick below.
        Item item = Game.CurrentScene.args[0] as Item;

        Dictionary<int, int> addExp = new Dictionary<int, int>();

        for (int i = 0; i < item.userdata; ++i)
        {
            int rarity = 1;
            // ratio is 1..100. Values 1-60 stay at rarity 1 (60%), 61-90 give 2 (30%), 91-96 give
            // 3 (6%) and 97-100 give 4 (4%).
            int ratio = Random.Range(1, 101);
            if (ratio > 60 && ratio <= 90)
            {
                rarity = 2;
            }
            else if (ratio > 90 && ratio < 97)
            {
                rarity = 3;
            }
            else if (ratio < 101 && ratio > 96)
            {
                rarity = 4;
            }

            List<Role> candidates = new List<Role>();

            // For item 110, the first slot offers only role 1003 when the player doesn't own it or
            // it can still take experience.
            if (i == 0 && item.id == 110)
            {
                int tempIndex = Global.Host.FindIndexRole(1003);
                if (tempIndex < 0)
                {
                    candidates.Add(AssetLoader.Instance.roles[1003]);
                }
                else
                {
                    PetInfo petInfoTemp = Global.Host.holdPets[tempIndex];
                    if (petInfoTemp.Level < 5)
                    {
                        // 1+2+3+4+5 = 15 is the total experience a pet needs to reach level 5; a
                        // pet at that total is no longer offered.
                        int count = 0;
                        for (int j = 1; j <= 5; j++)
                        {
                            count += j;
                        }
                        if (petInfoTemp.experience < count)
                        {
                            candidates.Add(AssetLoader.Instance.roles[1003]);
                        }
                    }
                }
            }

            // Only the forced first slot can already hold a candidate, so this fills the rarity
            // pool whenever that didn't happen.
            if(((candidates.Count==0)&&i==0)||i>0)
            {
                foreach (Role r in AssetLoader.Instance.roles.Values)
                {
                    if (r.rarity == rarity)
                    {
                        // A role is eligible when it isn't owned yet, or when it is owned below
                        // level 5 with experience under 15.
                        int index = Global.Host.FindIndexRole(r.ID);
                        if (index >= 0)
                        {
                            PetInfo pet = Global.Host.holdPets[index];
                            if (pet.Level < 5)
                            {
                                int count = 0;
                                for (int j = 1; j <= 5; j++)
                                {
                                    count += j;
                                }
                                if (pet.experience < count)
                                {
                                    candidates.Add(r);
                                }
                            }
                        }
                        else
                        {
                            candidates.Add(r);
                        }
                    }
                }
            }
            
            if (candidates.Count > 0)
            {
                // Range(0, 100) yields 0..99, so values 73..99 give a pet 27% of the time; a list
                // whose first entry is role 1003 always gives one.
                if (Random.Range(0, 100) > 72||candidates[0].ID==1003)
                {
                    int index = Random.Range(0, candidates.Count);

                    // Counts repeat picks of the same role across slots, so three picks of one
                    // role end as 3 in addExp.
                    if (addExp.ContainsKey(candidates[index].ID))
                    {
                        addExp[candidates[index].ID] += 1;
                    }
                    else
                    {
                        addExp.Add(candidates[index].ID, 1);
                    }

                    UISprite iconSprite = node.FindChild("Pet" + i + "/Icon").GetComponent<UISprite>();
                    iconSprite.spriteName = candidates[index].icon;

                    PetInfo pet = Global.Host.holdPets.Find(
                        delegate(PetInfo pi)
                        {
                            return pi.roleID == candidates[index].ID;
                        }
                    );

                    // An owned pet hides the New badge and, below level 5, shows Upgrade. An
                    // unowned one sets the new-pet flag in PlayerPrefs instead.
                    if (pet != null)
                    {
                        if (pet != null && pet.Level < 5)
                        {
                            node.FindChild("Pet" + i + "/New").gameObject.SetActive(false);
                            node.FindChild("Pet"+i+"/Upgrade").gameObject.SetActive(true);

                        }
                        else
                        {
                            node.FindChild("Pet" + i + "/New").gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        PlayerPrefs.SetInt("__THE_CROODS_GAME___NewPet", 1);
                    }

                    // continue skips the meat branch, so a slot is either a pet or meat, never
                    // both.
                    randomRoles.Add(i, candidates[index].ID);
                    continue;
                }
            }
            // Integer Range excludes its top, so each meat slot adds 10..18.
            meatCount += Random.Range(10, 19);
            UISprite meatSprite = node.FindChild("Pet" + i + "/Icon").GetComponent<UISprite>();
            meatSprite.spriteName = "cwgl_3";
            node.FindChild("Pet" + i + "/New").gameObject.SetActive(false);
        }

        // The scene has slots Pet0..Pet9, and the ones past userdata are hidden.
        for (int i = (int)item.userdata; i < 10; i++)
        {
            node.FindChild("Pet" + i + "/Icon").gameObject.SetActive(false);
            node.FindChild("Pet" + i + "/New").gameObject.SetActive(false);
        }

        // The label shows only the meat from meat slots; meat from pets at their cap is added
        // afterwards.
        node.FindChild("Meat").GetComponent<UILabel>().text = meatCount.ToString();

        //计算升级
        PlayerInfo tempPlayer;
        // A positive result means the cached player was read. It replaces Global.Host, so the
        // edits below land on the stored copy rather than the one used to draw the slots.
        if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out tempPlayer) > 0)
        {
            Global.Host = tempPlayer;
            foreach (int roleID in addExp.Keys)
            {
                int index = Global.Host.FindIndexRole(roleID);
                if (index >= 0)
                {
                    // Experience is capped at 15, so a pet at 13 drawn 4 times ends at 15, not 17.
                    // A pet at level 5 or at 15 experience turns into 10..18 meat once per role,
                    // not once per pick.
                    if ((Global.Host.holdPets[index].Level< 5) && (Global.Host.holdPets[index].experience < 15))
                    {
                        Global.Host.holdPets[index].experience += addExp[roleID];
                        Global.Host.holdPets[index].experience = Mathf.Min(Global.Host.holdPets[index].experience, 15);
                    }
                    else
                    {
                        //兑换成肉
                        meatCount += Random.Range(10, 19);
                    }
                }
                else
                {
                    //添加
                    PetInfo newPet = Global.Host.GenPets(roleID, 100);
                    // The first pick becomes the pet itself and each further pick adds one
                    // experience, so 3 picks give a new pet with experience raised by 2.
                    newPet.experience += addExp[roleID] - 1;
                }
            }
            Global.Host.hasMeatCount += meatCount;
            // The item's price is taken from gems and its coupon cost from coupons, each clamped
            // at zero; the save stamp uses the yyMMddHHmmss format.
            Global.Host.gem = Mathf.Max(0, Global.Host.gem - item.pice);
            Global.Host.coupon = Mathf.Max(0, Global.Host.coupon - item.coupon);
            Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
            AnalogServer.WriteObjectToCache(Global.Host);
        }
    }

    void OnClose()
    {
        //返回牧场
        Game.ChangeScene("Pigpen", 0, true);
    }

    void OnCastOff()
    {
        Game.ChangeScene("Shop", 0f, true);
    }

    void OnMergePets()
    {
        Game.ChangeScene("Shop", 0f, true);
    }

    void OnCloseIntro()
    {
        Transform intro = transform.FindChild("Camera/Anchor/PetIntro");
        intro.gameObject.SetActive(false);
    }

    /// <summary>
    /// The tapped button's parent is named like Pet3, and dropping its first three characters
    /// leaves slot index 3. Meat slots have no randomRoles entry, so tapping them opens nothing.
    /// The role's skill is looked up by its trigrSkill ID.
    /// </summary>
    public void OnViewPetInfo()
    {
        //找到物体的父节点.
        int index = int.Parse(UIButton.current.transform.parent.name.Substring(3));

        if (!randomRoles.ContainsKey(index))
        {
            return;
        }

        Transform intro = transform.FindChild("Camera/Anchor/PetIntro");
        intro.gameObject.SetActive(true);

        Role role = AssetLoader.Instance.roles[randomRoles[index]];

        Transform pTransform = intro.FindChild("Intro");

        UILabel nameLab = pTransform.FindChild("Name/Label").GetComponent<UILabel>();
        nameLab.text = role.name;


        UISprite iconSprite = pTransform.FindChild("Icon").GetComponent<UISprite>();
        iconSprite.spriteName = role.icon;

        //属性
        Transform property = intro.FindChild("Property");

        UILabel magLab = property.FindChild("Mp").GetComponent<UILabel>();
        magLab.text = NGUITools.L("技能值：") + role.maxMP.ToString();
        UILabel magSpeedLab = property.FindChild("MpSpeed").GetComponent<UILabel>();
        magSpeedLab.text = NGUITools.L("技能恢复速度：") + role.recoveryRateMP.ToString();


        UILabel atkLab = property.FindChild("Str").GetComponent<UILabel>();
        atkLab.text = NGUITools.L("力量：") + role.attack.ToString();
        UILabel speedLab = property.FindChild("MoveSpeed").GetComponent<UILabel>();
        speedLab.text = NGUITools.L("移动速度：") + role.speed.ToString();
        //荣格技能
        Lever skill = AssetLoader.Instance.skills[role.trigrSkill];

        Transform skillView = intro.FindChild("Skill");
        UILabel skillLab = skillView.FindChild("Name").GetComponent<UILabel>();
        skillLab.text = skill.name;

        UILabel mplab = skillView.FindChild("MP").GetComponent<UILabel>();
        mplab.text = NGUITools.L("消耗：") + role.fireConsumeMP;

        UILabel tipsLab = skillView.FindChild("Tips").GetComponent<UILabel>();
        tipsLab.text = skill.tips;
    }
}
