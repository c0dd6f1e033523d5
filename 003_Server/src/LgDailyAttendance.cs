/*
 * Keeps a seven-day login-reward streak in PlayerPrefs. One key holds the '|'-separated weekdays
 * already claimed (1 is Monday through 7 is Sunday), and the other holds the ticks of the last
 * claim. Start reloads the list only when the last claim was today or yesterday, counts its
 * entries into attendance and takes the last entry as lastDayOfWeek. Refresh then decides which
 * day's receive button and marks show. A claim goes from OnReceveDay to OnReceveAward, which
 * extends or restarts the list, credits the reward for day attendance + 1 through AnalogServer and
 * returns to the Lobby.
 */
using GCore;
using UnityEngine;
using Common;

// DailyAttendance
public class LgDailyAttendance : MonoBehaviour
{
    Transform dayTrans;
    /// <summary>
    /// Number of days claimed in the current streak; day attendance + 1 is the next to claim.
    /// </summary>
    int attendance = 0;
    string myDaily = string.Empty;
    /// <summary>
    /// Blocks a second claim from repeated taps.
    /// </summary>
    bool clicked = false;
    /// <summary>
    /// Weekday of the last claim, or -1 when there is no streak.
    /// </summary>
    int lastDayOfWeek = -1;

    void Start()
    {
        dayTrans = transform.FindChild("Camera/Anchor/Panel");

        string lastTicks = PlayerPrefs.GetString("__THE_CROODS_GAME___DailyTime", string.Empty);

        if (!string.IsNullOrEmpty(lastTicks))
        {
            System.DateTime lastDate = new System.DateTime(long.Parse(lastTicks));
            int daysSince = (int)(NetTime.Now.Date - lastDate.Date).TotalDays;

            // An older claim drops the streak, because myDaily stays empty.
            if (daysSince == 1 || daysSince == 0)
            {
                myDaily = PlayerPrefs.GetString("__THE_CROODS_GAME___Daily", string.Empty);
            }
        }

        if (!string.IsNullOrEmpty(myDaily))
        {
            string[] daysOfWeek = myDaily.Split('|');

            if (daysOfWeek != null && daysOfWeek.Length > 0)
            {
                // Walking from the end, the first non-empty entry is the latest claim; empty
                // entries are skipped and not counted. For example, "1|2|3" gives lastDayOfWeek 3
                // and attendance 3.
                for (int i = daysOfWeek.Length - 1; i >= 0; i--)
                {
                    if (string.IsNullOrEmpty(daysOfWeek[i]))
                    {
                        continue;
                    }
                    
                    if (lastDayOfWeek == -1)
                    {
                        lastDayOfWeek = int.Parse(daysOfWeek[i]);
                    }

                    attendance++;
                }
            }
        }

        Refresh();
    }

    public static bool IsAttendance
    {
        get
        {
            string lastTicks = PlayerPrefs.GetString("__THE_CROODS_GAME___DailyTime", string.Empty);

            if (!string.IsNullOrEmpty(lastTicks))
            {
                System.DateTime lastDate = new System.DateTime(long.Parse(lastTicks));
                int daysSince = (int)(NetTime.Now.Date - lastDate.Date).TotalDays;
                // True only when the last claim falls on today's date; with no stored time it is
                // false.
                return daysSince == 0;
            }

            return false;
        }
    }

    void Refresh()
    {
        int today = (int)NetTime.Now.DayOfWeek;

        if (today == 0)
        {
            today = 7;
        }

        // A gap of 0 means already claimed today and 1 means claimed yesterday. Any other value
        // restarts at day 1, including -1 from no streak and Sunday to Monday (1 - 7 = -6), so the
        // streak cannot cross a week boundary.
        int dayGap = today - lastDayOfWeek;

        if (dayGap != 0 && dayGap != 1)
        {
            attendance = 0;
            dayGap = 1;
        }

        for (int i = 1; i < 8; i++)
        {
            Transform flip = dayTrans.FindChild("Day" + i + "/ReceiveButton");
            // Example: attendance 2, lastDayOfWeek 2 and today 3 give a gap of 1, so Day3 shows
            // its button and Day1 and Day2 show OK. With a gap of 0, no button shows.
            flip.gameObject.SetActive(i == attendance + 1 && dayGap != 0);

            flip = dayTrans.FindChild("Day" + i + "/OK");
            flip.gameObject.SetActive(i <= attendance);

            if (flip.gameObject.activeSelf)
            {
                if (Global.Language == GCore.Language.English)
                {
                    UISprite sp = flip.GetComponent<UISprite>();
                    sp.spriteName = "dljl_4_en";
                }
            }

            // Days up to and including the next claimable one get the highlighted background.
            if (i <= attendance + 1)
            {
                flip = dayTrans.FindChild("Day" + i + "/Sprite");
                UISprite daySprite = flip.GetComponent<UISprite>();
                daySprite.spriteName = "dljl_2";
            }
        }
    }

    /// <summary>
    /// Marks a single day as claimed right after its award, without recomputing the streak.
    /// </summary>
    void Refresh(int i)
    {
        Transform flip = dayTrans.FindChild("Day" + i + "/ReceiveButton");
        flip.gameObject.SetActive(false);

        flip = dayTrans.FindChild("Day" + i + "/OK");
        flip.gameObject.SetActive(true);

        if (Global.Language == GCore.Language.English)
        {
            UISprite sp = flip.GetComponent<UISprite>();
            sp.spriteName = "dljl_4_en";
        }

        flip = dayTrans.FindChild("Day" + i + "/Sprite");
        UISprite daySprite = flip.GetComponent<UISprite>();
        daySprite.spriteName = "dljl_2";
    }

    void OnReceveAward(int tday)
    {
        int today = (int)NetTime.Now.DayOfWeek;

        if (today == 0)
        {
            today = 7;
        }

        int dayGap = today - lastDayOfWeek;

        // A gap of 1 extends the list and other nonzero gaps restart it at today. A gap of 0
        // leaves it as is, though the time is still saved.
        if (dayGap == 1)
        {
            myDaily = myDaily + "|" + today;
        }
        else if (dayGap != 0)
        {
            myDaily = today.ToString();
        }
        
        PlayerPrefs.SetString("__THE_CROODS_GAME___Daily", myDaily);
        PlayerPrefs.SetString("__THE_CROODS_GAME___DailyTime", NetTime.Now.Ticks.ToString());

        int numMeat = 0, numTimeItem = 0, numWishingItem = 0, numGem = 0, numTicket = 0;

        // The reward follows the streak position; after Refresh reset attendance to 0, it is the
        // day 1 reward.
        if (attendance + 1 == 1)
        {
            numMeat = 30;
        }
        else if (attendance + 1 == 2)
        {
            numGem = 20;
        }
        else if (attendance + 1 == 3)
        {
            numTimeItem = 2;
        }
        else if (attendance + 1 == 4)
        {
            numMeat = 50;
        }
        else if (attendance + 1 == 5)
        {
            numTicket = 4;
        }
        else if (attendance + 1 == 6)
        {
            numGem = 40;
        }
        else if (attendance + 1 == 7)
        {
            numWishingItem = 1;
        }

        PlayerInfo tmp;
        if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out tmp) > 0)
        {
            // Rewards are added to the freshly read cached player, which then replaces Global.Host
            // before being written back.
            Global.Host = tmp;

            Global.Host.hasMeatCount += numMeat;
            Global.Host.coupon += numTicket;

            if (numTimeItem > 0)
            {
                Global.Host.AddItem(108, numTimeItem);
            }

            if (numWishingItem > 0)
            {
                Global.Host.AddItem(109, numWishingItem);
            }

            Global.Host.gem += numGem;

            Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
            AnalogServer.WriteObjectToCache(Global.Host);
        }

        Refresh(tday);

        // The delay leaves time for the claim effect before the Lobby loads.
        Game.ChangeScene("Lobby", 1.5f);
    }
    
    void OnReceveDay()
    {
        if (clicked)
        {
            return;
        }

        clicked = true;

        GameObject yanhua = Instantiate(Resources.Load("yanhua")) as GameObject;
        yanhua.layer = gameObject.layer;

        // The effect is attached to the OK mark of the day being claimed, which matches the tday
        // passed below.
        Transform okMark = transform.FindChild("Camera/Anchor/Panel/Day" + (attendance + 1) + "/OK");
        Helper.Bind(okMark, yanhua);

        OnReceveAward(attendance + 1);
    }
}
