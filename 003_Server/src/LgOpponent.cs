/*
 * Fills the challenge popup for the opponent held in Global.WillEnemy with name, arena rank,
 * country flag and three pet slots, drawn once from Start. Entering battle requests the PkBattle
 * scene, then reloads the cached player, updates its daily challenge count and saves it back.
 */
using UnityEngine;
using Common;

public class LgOpponent : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
    {
        InitView();
	}

    void FillChallengerInfos()
    {
        Transform panel = transform.FindChild("Backpack");
        // There are always three slots, War0..War2, read from the first three entries of
        // WillEnemy.pets.
        for (int i = 0; i < 3; ++i)
        {
            Transform petNode = panel.FindChild("War" + i);
            UISprite petIcon = petNode.FindChild("Icon").GetComponent<UISprite>();
            UILabel petNameLab = petNode.FindChild("Label").GetComponent<UILabel>();

            int roleId = Global.WillEnemy.pets[i].roleId;
            int level = Global.WillEnemy.pets[i].level;
            // A role ID of zero or less marks an empty slot, so its icon, name and level are
            // hidden.
            if (roleId > 0)
            {
                petIcon.gameObject.SetActive(true);
                petNameLab.gameObject.SetActive(true);
                petNameLab.text = AssetLoader.Instance.roles[roleId].name;
                petIcon.spriteName = AssetLoader.Instance.roles[roleId].icon;

                // LgPigpen.UpdateLevelUI draws the level under the slot's Level node.
                LgPigpen.UpdateLevelUI(level, petNode.FindChild("Level"));
            }
            else
            {
                petIcon.gameObject.SetActive(false);
                petNameLab.gameObject.SetActive(false);
                petNode.FindChild("Level").gameObject.SetActive(false);
            }
        }
    }

    void InitView()
    {
        UILabel nameLab = transform.FindChild("Backpack/NameLab").GetComponent<UILabel>();

        nameLab.text = Global.WillEnemy.name.ToString();
        nameLab = transform.FindChild("Backpack/RankLab").GetComponent<UILabel>();
        nameLab.text =NGUITools.L("世界排名：")+ Global.WillEnemy.arenaRank.ToString();

        UISprite sprite = transform.FindChild("Backpack/Flag").GetComponent<UISprite>();
        // The country string is used directly as the flag's sprite name.
        sprite.spriteName = Global.WillEnemy.country;

        //英雄信息
        FillChallengerInfos();
    }

  

    void OnClose()
    {
        // Closing destroys only this popup; the scene stays as it is.
        GameObject.Destroy(this.gameObject);
    }

    void OnEnterBattle()
    {
        if (Global.WillEnemy!=null)
        {
            // The scene change is requested before the save, and the count is updated only if the
            // cache read returns a positive value.
            Game.ChangeScene("PkBattle", 0f, true);
            PlayerInfo temp;
            if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out temp) > 0)
            {
                Global.Host = temp;

                // challengeLastDate holds DateTime ticks.
                System.DateTime time = new System.DateTime(Global.Host.challengeLastDate);
                // Calendar days since challengeLastDate; on a later day the stored date moves to now
                // and the day's count starts again, then challengeNumberDay counts this entry.
                int day = (int)(NetTime.Now.Date - time.Date).TotalDays;
                if (day > 0)
                {
                    Global.Host.challengeLastDate = NetTime.Now.Ticks;
                    Global.Host.challengeNumberDay = 0;
                }
                Global.Host.challengeNumberDay++;
                Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
                //保存服务器
                AnalogServer.WriteObjectToCache(Global.Host);
            }
        }
    }
}
