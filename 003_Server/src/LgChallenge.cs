/*
 * Runs the arena challenge screen. Start first fills the labels from Global.Host and
 * Global.Challengers, then requests a promotion message over HTTP that OnUpdateNova displays, and
 * resets the daily challenge counter when the stored challenge date is before today. The remaining
 * count is always shown as MaxFreeTimes minus Global.Host.challengeNumberDay, and the
 * extra-challenge button appears only when that reaches zero or below. Picking a slot stores
 * Global.WillEnemy and opens the opponent UI. Buying an extra challenge spends 20 gems, and
 * changes to Host are written back through AnalogServer only after a successful cache read.
 */
using GCore;
using Common;
using UnityEngine;

public class LgChallenge : MonoBehaviour
{
    /// <summary>
    /// Daily free challenges, and also the number of Player slots that FillChallengerInfos walks
    /// when hiding unused ones.
    /// </summary>
    public const int MaxFreeTimes = 5;

    void Start()
    {
        // InitView hides NovaLab, so it has to run before the reply handler can show that label.
        InitView();

        HttpEx http = new HttpEx(this);
        // The second argument names the handler method, so it must match OnUpdateNova exactly.
        http.GET("http://203.0.113.10:8080/ServerPayment/get_nova", "OnUpdateNova");

        System.DateTime dt = new System.DateTime(Global.Host.challengeLastDate);
        // Only calendar dates are compared, so the time of day is ignored: a last challenge at
        // 23:50 yesterday and a check at 00:10 today gives 1.
        int delayDay = (int)(NetTime.Now.Date - dt.Date).TotalDays;

        // Zero or negative gaps keep the current count; only a later day resets it.
        if (delayDay > 0)
        {
            Common.PlayerInfo tmp;
            if (AnalogServer.ReadObjectFromCache<Common.PlayerInfo>(out tmp) > 0)
            {
                // Stamping the current time makes the reset happen once per day.
                Global.Host.challengeLastDate = NetTime.Now.Ticks;
                Global.Host.challengeNumberDay = 0;
                Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
                AnalogServer.WriteObjectToCache(Global.Host);
                // InitView has already drawn the old count, so the labels are refreshed after the
                // reset.
                UpdateRemainChalleCount();
            }
        }
    }

    void OnUpdateNova(string result)
    {
        try
        {
            // The reply is expected as at least two '$'-separated fields: the first is colored,
            // and the second sits between two localized phrases. With fewer fields the label stays
            // hidden, and any exception is swallowed so the screen is left unchanged.
            string[] parts = result.Split('$');
            if (parts != null && parts.Length > 1)
            {
                Transform t = transform.FindChild("Camera/Anchor/Panel/Arena");
                UILabel lab = t.FindChild("NovaLab").GetComponent<UILabel>();
                lab.gameObject.SetActive(true);
                lab.text = "[aaea22]" + parts[0] + "[-]" + NGUITools.L("在竞技场连升") + parts[1] + NGUITools.L("名，成为竞技场新星");
            }
        }
        catch (System.Exception e)
        {
        }
    }

    void UpdateChallengerInfos()
    {
        Transform root = transform.FindChild("Camera/Anchor/Panel/Arena");
        FillChallengerInfos(root);
    }

    void FillChallengerInfos(Transform root)
    {
        // Slot i shows Global.Challengers[i], and i carries over into the hiding loop below.
        int i = 0;
        for (; i < Global.Challengers.Count; i++)
        {
            PkEntity challenger = Global.Challengers[i];
            challenger.Initialize();

            UILabel lab = root.FindChild("Player" + i + "/Name").GetComponent<UILabel>();
            lab.text = challenger.name;
            UILabel rk = root.FindChild("Player" + i + "/Rank/Label").GetComponent<UILabel>();
            rk.text = challenger.arenaRank.ToString();
            UISprite sp = root.FindChild("Player" + i + "/Flag").GetComponent<UISprite>();
            string[] countries = new string[] { "jp", "us", "vg", "et", "fj" };

            // An unknown country code is replaced by a random one from the five and stored back on
            // the challenger, so the flag stays the same on later fills.
            if (!AssetLoader.Instance.countries.ContainsKey(challenger.country))
            {
                challenger.country = countries[Random.Range(0, countries.Length)];
            }

            sp.spriteName = challenger.country;

            // Shown level is the sum of the first three pets, for example 10 + 12 + 8 gives 30, so
            // each challenger needs at least three pets.
            int sumL = challenger.pets[0].level + challenger.pets[1].level + challenger.pets[2].level;
            UILabel lv = root.FindChild("Player" + i + "/Level").GetComponent<UILabel>();
            lv.text = NGUITools.L("等级：") + sumL.ToString();

            if (challenger.MaxLevelPet != null)
            {
                UISprite icon = root.FindChild("Player" + i + "/Icon").GetComponent<UISprite>();
                icon.spriteName = challenger.MaxLevelPet.property.icon;
            }
        }

        // Slots from the challenger count up to MaxFreeTimes are hidden; with 3 challengers,
        // Player3 and Player4 are turned off.
        for (; i < MaxFreeTimes; i++)
        {
            root.FindChild("Player" + i).gameObject.SetActive(false);
        }
    }

    void InitView()
    {
        Transform arena = transform.FindChild("Camera/Anchor/Panel/Arena");

        UILabel lab = arena.FindChild("ChalleInfo").GetComponent<UILabel>();
        lab.text = string.Empty;
        if (!string.IsNullOrEmpty(Global.Host.challenger))
        {
            // Default text names whoever challenged the host; a battle result below replaces it.
            lab.text = Global.Host.challenger + " 挑战了你\n";
        }

        if (Game.CurrentScene.args != null && Game.CurrentScene.args.Length > 0)
        {
            // On return from a battle the scene args carry a win flag and the opponent name.
            bool result = (bool)Game.CurrentScene.args[0];
            string target = (string)Game.CurrentScene.args[1];

            lab.text = NGUITools.L("刚刚你挑战 [ea1111]") + target + "[-] " + (result ? NGUITools.L("，你战胜了！排名上升") : NGUITools.L("，你战败了！排名不变"));

            // On a win the host takes the opponent's rank, and every challenger at that rank or a
            // worse number is dropped. For example, host 50 beats rank 30: the host becomes 30,
            // challengers ranked 30, 40 and 45 are removed, and rank 20 stays.
            if (result && Global.WillEnemy != null)
            {
                Global.Host.arenaRank = Global.WillEnemy.arenaRank;

                for (int i = Global.Challengers.Count - 1; i >= 0; i--)
                {
                    if (Global.Challengers[i].arenaRank >= Global.Host.arenaRank)
                    {
                        Global.Challengers.RemoveAt(i);
                    }
                }
            }
        }

        lab = arena.FindChild("MyRank/Label").GetComponent<UILabel>();
        lab.text = Global.Host.arenaRank.ToString();

        // When challengeNumberDay is 5, the remaining count is 0 and the buy button shows; after
        // one purchase it is 4, the count is 1 and the button hides.
        arena.FindChild("AddChalleBtn").gameObject.SetActive((MaxFreeTimes - Global.Host.challengeNumberDay) <= 0);
        UILabel label = arena.FindChild("Label").GetComponent<UILabel>();
        label.text = NGUITools.L("今日还可挑战") + "[f000f0] " + (MaxFreeTimes - Global.Host.challengeNumberDay) + " [-]" + NGUITools.L("次");

        // 新星 
        UILabel novaLabel = arena.FindChild("NovaLab").GetComponent<UILabel>();
        novaLabel.gameObject.SetActive(false);

        // Filling runs after the removal above, so beaten challengers no longer appear.
        FillChallengerInfos(arena);
    }

    public void OnSelectTarget()
    {
        if (MaxFreeTimes - Global.Host.challengeNumberDay > 0)
        {
            // The slot index is the single character after the six letters of "Player", so
            // "Player3" gives 3.
            int idx = System.Int32.Parse(UIButton.current.name.Substring(6, 1));
            // InitView reads WillEnemy on the return trip to copy its rank after a win.
            Global.WillEnemy = Global.Challengers[idx];
            Game.OpenUI("Opponent_UI");
        }
        else
        {
            LgMessageBox.Show("今日免费挑战次数已用完", string.Empty, string.Empty);
        }
    }

    public void OnAddChalleCount()
    {
        // Each extra challenge costs 20 gems. Lowering the day counter raises the remaining count
        // by one: gem 35 and counter 5 become 15 and 4, leaving 1.
        if (Global.Host.gem >= 20)
        {
            Common.PlayerInfo tmp;
            if (AnalogServer.ReadObjectFromCache<Common.PlayerInfo>(out tmp) > 0)
            {
                Global.Host.gem -= 20;
                Global.Host.challengeNumberDay -= 1;
                Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
                AnalogServer.WriteObjectToCache(Global.Host);
            }

            UpdateRemainChalleCount();
        }
        else
        {
            // The second and third arguments name this class's OnRecharge and OnCancelBuy
            // handlers.
            LgMessageBox.Show("钻石不足，请充值", "OnRecharge", "OnCancelBuy");
        }
    }

    void OnClose()
    {
        Game.ChangeScene("Lobby", 0.0f);
    }

    void OnRecharge()
    {
        LgMessageBox.Hide();
        LgPayment.Buy(20);
    }

    void OnCancelBuy()
    {
        LgMessageBox.Hide();
    }

    /// <summary>
    /// Static so that other code can refresh the count. It does nothing unless the current scene's
    /// uiRoot carries an LgChallenge, and it uses the same formula as InitView.
    /// </summary>
    public static void UpdateRemainChalleCount()
    {
        if (Game.CurrentScene.uiRoot != null)
        {
            LgChallenge challenge = Game.CurrentScene.uiRoot.GetComponent<LgChallenge>();
            if (challenge != null)
            {
                UILabel label = challenge.transform.FindChild("Camera/Anchor/Panel/Arena/Label").GetComponent<UILabel>();
                label.text = NGUITools.L("今日还可挑战") + "[f000f0] " + (MaxFreeTimes - Global.Host.challengeNumberDay) + " [-]" + NGUITools.L("次");

                challenge.transform.FindChild("Camera/Anchor/Panel/Arena/AddChalleBtn").gameObject.SetActive((MaxFreeTimes - Global.Host.challengeNumberDay) <= 0);
            }
        }
    }

    public static int Compose(int level, int roleId)
    {
        // Level goes in the high bits and roleId in the low 16. Compose(3, 7) gives 3 * 65536 + 7
        // = 196615, and Decompose turns 196615 back into [3, 7], which holds only for roleId in
        // 0..65535.
        return (level << 16) + roleId;
    }

    public static int[] Decompose(int n)
    {
        int[] args = new int[2];

        args[0] = n >> 16;
        args[1] = n & 0xFFFF;

        return args;
    }
}
