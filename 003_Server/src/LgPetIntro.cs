/*
 * Shows the detail page of the held pet whose ID is in the static selectPet: name, hunger gauge,
 * attributes scaled by level and hunger, its skill, and what the next level costs. A level-up
 * needs meat from levelupReqMeat and pet experience from duplicate draws. OnLevelup checks both
 * and sends the player to the shop when either is short. Otherwise it reloads the cached player,
 * spends meat, raises the level, saves, plays a one-second effect and redraws the page. Experience
 * is never spent; the requirement is measured against a running total instead.
 */
using UnityEngine;
using System.Collections;
using Common;

public class LgPetIntro : MonoBehaviour
{
    /// <summary>
    /// Set by whoever opens this page, and looked up among Global.Host's held pets.
    /// </summary>
    public static int selectPet = 0;

    /// <summary>
    /// Meat needed for the next level, indexed by current level 0..4. Level 5 has no entry, and the
    /// page hides the level-up button at that level.
    /// </summary>
    static int[] levelupReqMeat = new int[] { 40, 60, 80, 100, 120};

    void Start()
    {
        // Records the ViewPet guide phase when it hasn't been passed yet.
        if (!RookieGuide.IsPass(RookieGuide.Phase.ViewPet))
        {
            RookieGuide.Save(RookieGuide.Phase.ViewPet, false);
        }

        PetInfo pet = Global.Host.FindFormHoldPets(selectPet);
        if (pet != null)
        {
            Role role = AssetLoader.Instance.roles[pet.roleID];
            Transform panel=transform.FindChild("Camera/Anchor/Panel");
            Transform intro = panel.FindChild("Intro");

            UILabel nameLab = intro.FindChild("Name/Label").GetComponent<UILabel>();
            nameLab.text = role.name;

            UISlider hungerSlider = intro.FindChild("Hunger").GetComponent<UISlider>();
            // Hunger times 0.01 fills the slider, so a hunger of 75 gives 0.75.
            hungerSlider.value = pet.hunger * 0.01f;

            UISprite iconSprite = intro.FindChild("Icon").GetComponent<UISprite>();
            iconSprite.spriteName = role.icon;

            UISprite hungerSprite = intro.FindChild("Hunger/Sprite").GetComponent<UISprite>();
            // Picks one of four gauge sprites by band: above 80, 51..80, 21..50, and 20 or less.
            if (pet.hunger > 80)
            {
                hungerSprite.spriteName = "cwgl_8";
            }
            else
            {
                if (pet.hunger > 50)
                {
                    hungerSprite.spriteName = "cwgl_9";
                }
                else
                {
                    if (pet.hunger > 20)
                    {
                        hungerSprite.spriteName = "cwgl_10";
                    }
                    else
                    {
                        hungerSprite.spriteName = "cwgl_11";
                    }
                }
            }

            //属性
            InitPetAttribute(pet, role);

            InitPetSkillView(pet, role);

            UpdateLevelupMaterial(pet, panel);
        }
    }


    void UpdateLevelupMaterial(PetInfo pet, Transform panel)
    {
        UILabel reqActorLab = panel.FindChild("ReqActorLab").GetComponent<UILabel>();
        UILabel reqMeatLab = panel.FindChild("ReqMeatLab").GetComponent<UILabel>();

        // Level 5 is the cap, so the requirements and the button are hidden.
        if (pet.Level >= 5)
        {
            //满级.隐藏升级需求
            reqActorLab.gameObject.SetActive(false);
            reqMeatLab.gameObject.SetActive(false);

            panel.FindChild("LevelupBtn").gameObject.SetActive(false);
        }
        else
        {
            //升级需要的肉.
            reqMeatLab.text = NGUITools.L("升级需要【[119933]肉[-]】：") + " " + Global.Host.hasMeatCount + "/" + levelupReqMeat[pet.Level];
            // Short meat only turns the line red; the button stays, and OnLevelup checks again.
            if (Global.Host.hasMeatCount < levelupReqMeat[pet.Level])
            {
                reqMeatLab.color = Color.red;
            }

            // count is 1+..+(L+1), and subtracting L+1 leaves 1+..+L, the experience earlier
            // levels already used. cur is what remains toward the next level, which needs L+1. For
            // example, at level 2 with 5 experience: count is 6, 6 - 3 = 3, so cur is 2 of 3.
            // Reaching level 5 takes 15 in all, the same cap eggs apply when adding experience.
            int count = 0;
            for (int i = 1; i <= pet.Level + 1; i++)
            {
                count += i;
            }
            int cur = pet.experience - (count - (pet.Level + 1));
            string petName = AssetLoader.Instance.roles[pet.roleID].name;
            //升级需要的宠物经验
            reqActorLab.text = NGUITools.L("升级需要") + "【[119933]" + petName + "[-]】:" + cur + "/" + (pet.Level + 1);
            if (cur < (pet.Level + 1))
            {
                reqActorLab.color = Color.red;
            }
        }

        //等级星级
        Transform level = panel.FindChild("Level");

        UILabel levelLab = level.FindChild("Label").GetComponent<UILabel>();
        if (pet.Level >= 5)
        {
            levelLab.text = NGUITools.L("最大等级");
        }
        else
        {
            levelLab.text = NGUITools.L("等级：") + "[11da11]" + pet.Level + "[-]";
        }

        UpdateLevelStar(pet, level);
    }

    void InitPetSkillView(PetInfo pet, Role role)
    {
        Lever skill = AssetLoader.Instance.skills[role.trigrSkill];

        Transform skillView = transform.FindChild("Camera/Anchor/Panel/Skill");
        UILabel skillLab = skillView.FindChild("Name").GetComponent<UILabel>();

        skillLab.text = skill.name;

        float fireValueCost = role.fireConsumeMP;
        if (pet != null)
        {
            if (pet.hunger < 20)
            {
                fireValueCost += (int)(fireValueCost * 1.5f);
            }
            else
            {
                if (pet.hunger < 50)
                {
                    fireValueCost += (int)(fireValueCost * 1.0f);
                }
                else
                {
                    if (pet.hunger < 80)
                    {
                        fireValueCost += (int)(fireValueCost * 0.5f);
                    }
                }
            }
        }

        UILabel tipsLab = skillView.FindChild("Tips").GetComponent<UILabel>();
        tipsLab.text = skill.tips;
    }

    void InitPetAttribute(PetInfo pet, Role role)
    {
        Transform property = transform.FindChild("Camera/Anchor/Panel/Property");
        UILabel magLab = property.FindChild("Mp").GetComponent<UILabel>();

        // Max MP gains 20% per level, so 100 at level 3 shows as 160.
        int maxMp = (int)(role.maxMP * (1 + pet.Level * 0.2f));
        magLab.text = NGUITools.L("技能值：") + "[11da11]" + maxMp + "[-]";


        UILabel magSpeedLab = property.FindChild("MpSpeed").GetComponent<UILabel>();
        // Recovery gains 3% per level and is shown unrounded.
        float mpSpeed = role.recoveryRateMP * (1 + pet.Level * 0.03f);
        magSpeedLab.text = NGUITools.L("技能恢复速度：") + "[11da11]" + mpSpeed + "[-]";

        UILabel atkLab = property.FindChild("Str").GetComponent<UILabel>();
        int atk = role.attack;
        // Below 20 hunger attack keeps 40%, below 50 it keeps 60%, below 80 it keeps 80%, and
        // otherwise it stays whole.
        if (pet.hunger < 20)
        {
            atk = (int)(atk * 0.4f);
        }
        else
        {
            if (pet.hunger < 50)
            {
                atk = (int)(atk * 0.6f);
            }
            else
            {
                if (pet.hunger < 80)
                {
                    atk = (int)(atk * 0.8f);
                }
            }
        }
        // Then attack gains 12% per level and is truncated: attack 50 at hunger 30 and level 2
        // gives 30 × 1.24 = 37.
        float finalAtk = (int)(atk * (1 + pet.Level * 0.12f));
        atkLab.text = NGUITools.L("力量：") + "[11da11]" + finalAtk + "[-]";
        UILabel spLab = property.FindChild("MoveSpeed").GetComponent<UILabel>();
        spLab.text = NGUITools.L("移动速度：") + "[11da11]" + role.speed + "[-]";
    }


    /// <summary>
    /// Lights star0 up to star(L-1) in white, or all five at the cap; stars above the level are
    /// left untouched.
    /// </summary>
    static void UpdateLevelStar(PetInfo pet, Transform levelNode)
    {
        if (pet.Level >= 5)
        {
            for (int i = 0; i < 5; i++)
            {
                UISprite s = levelNode.FindChild("star" + i).GetComponent<UISprite>();
                s.color = Color.white;
            }
        }
        else
        {
            for (int i = 0; i < pet.Level; i++)
            {
                UISprite s = levelNode.FindChild("star" + i).GetComponent<UISprite>();
                s.color = Color.white;
            }
        }
    }

    void OnClose()
    {
        // Returns to whichever of pigpen or lobby is loaded; from any other scene nothing happens.
        if (Application.loadedLevelName == "pigpen")
        {
            Game.ChangeScene("Pigpen", 0.1f, true);
        }
        else if (Application.loadedLevelName == "lobby")
        {
            Game.ChangeScene("Lobby", 0.1f, true);
        }
    }

    void OnLevelup()
    {
        
        PetInfo pet = Global.Host.FindFormHoldPets(selectPet);
        if (pet != null)
        {
            Role role = AssetLoader.Instance.roles[pet.roleID];
            // Without enough meat, the shop opens on tab 2 at the first ware and nothing is spent.
            if (Global.Host.hasMeatCount < levelupReqMeat[pet.Level])
            {

                LgShopping.selectTab = 2;
                LgShopping.selectTab2Ware = 0;
                Game.ChangeScene("Shop", 0f, true);

                return; //肉量不达，需先获得肉材料.
            }
            int count = 0;
            for (int i = 1; i <= pet.Level + 1; i++)
            {
                count += i;
            }
            int cur = pet.experience - (count - (pet.Level + 1));
            // Without enough duplicate experience, a dialog offers the shop through
            // OnOKToShopping.
            if (cur < (pet.Level + 1))
            {
                LgMessageBox.ShowSingleDialog("所需【[119933]" + role.name + "[-]】数量不足，需要到商城进行抽奖。", "OnOKToShopping");
                return; //进化品数量不达，需先获得进化品.
            }
            //减少肉量.
            //开始升级.

            PlayerInfo player;
            // The cached player replaces Global.Host. Meat is charged at the level read before the
            // reload, and the pet is looked up again so the new level lands on the stored copy.
            // Experience is not deducted; the next requirement moves up because the level rose.
            if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out player) > 0)
            {
                Global.Host = player;
                Global.Host.hasMeatCount -= levelupReqMeat[pet.Level];

                pet = Global.Host.FindFormHoldPets(selectPet);
                // Clamped so a level never goes past 5.
                pet.level = Mathf.Min(pet.level + 1, 5);

                Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
                //保存服务器
                AnalogServer.WriteObjectToCache(Global.Host);
            }

            // Stopping by name first restarts the effect if level-up is tapped again within the
            // second.
            StopCoroutine("OnStopEffect");
            StartCoroutine("OnStopEffect");

            Transform panel = transform.FindChild("Camera/Anchor/Panel");

            // Redraws the requirements and attributes with the new level.
            UpdateLevelupMaterial(pet, panel);

            InitPetAttribute(pet, role);
        }
    }

    /// <summary>
    /// Callback named in the shortage dialog; it opens the shop on tab 0 at ware 1.
    /// </summary>
    void OnOKToShopping()
    {
        LgShopping.selectTab = 0;
        LgShopping.selectTab0Ware = 1;

        Game.ChangeScene("Shop", 0f, true);
    }


    IEnumerator OnStopEffect()
    {
        Transform panel = transform.FindChild("Camera/Anchor/Panel");
        Transform uiEffect1 = panel.FindChild("Intro/LvG_Sp");

        UISpriteAnimation sa1 = uiEffect1.GetComponent<UISpriteAnimation>();
        sa1.Reset();
        uiEffect1.gameObject.SetActive(true);


        Transform uiEffect2 = panel.FindChild("Intro/LvF_Sp");

        UISpriteAnimation sa2 = uiEffect2.GetComponent<UISpriteAnimation>();
        sa2.Reset();
        uiEffect2.gameObject.SetActive(true);

        PetInfo pet = Global.Host.FindFormHoldPets(selectPet);
        // After the raise, star index level-1 is the star just earned.
        Transform uiEffect3 = panel.FindChild("Level/star" + (pet.level - 1) + "/Sprite");

        UISpriteAnimation sa3 = uiEffect3.GetComponent<UISpriteAnimation>();
        sa3.Reset();
        uiEffect3.gameObject.SetActive(true);


        // The effects stay on for one second, then all three are hidden.
        yield return new WaitForSeconds(1);
        
        uiEffect1.gameObject.SetActive(false);
        uiEffect2.gameObject.SetActive(false);
        uiEffect3.gameObject.SetActive(false);
    }
}
