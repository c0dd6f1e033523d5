/*
 * Requests the ranking only when the shared list is empty, then parses the reply into
 * SlotMacGlobal.gamblers sorted by gold, highest first. Records are separated by '|' and each is
 * userId;username;gold. On this device's record, a locally held username replaces the server's; if
 * none is held locally, the server's name is saved to the cached player data.
 */
using UnityEngine;
using System;

public class SlotMacRankAgent : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (SlotMacGlobal.gamblers.Count == 0)
            SlotMacGlobal.SendRankMessage(this);
    }

    void OnResponse(string resultStr)
    {
        ParseRank(resultStr);
    }

    public static void ParseRank(string resultStr)
    {
        try
        {
            // The list is cleared first, so if a record fails to parse, only the records before it
            // remain, and they stay unsorted because the exception skips the sort.
            SlotMacGlobal.gamblers.Clear();

            string[] gamblerStrs = resultStr.Split(new char[] { '|' });

            if (gamblerStrs != null)
            {
                for (int i = 0; i < gamblerStrs.Length; i++)
                {
                    if (string.IsNullOrEmpty(gamblerStrs[i]))
                    {
                        // Empty segments, such as one after a trailing '|', are skipped.
                        continue;
                    }
                    string[] info = gamblerStrs[i].Split(new char[] { ';' });

                    SlotMacGlobal.Gambler gambler = new SlotMacGlobal.Gambler();

                    gambler.userId = info[0];
                    gambler.username = info[1];
                    gambler.gold = int.Parse(info[2]);

                    if (gambler.userId == SystemInfo.deviceUniqueIdentifier)
                    {
                        if (string.IsNullOrEmpty(Global.Host.username))
                        {
                            SlotMacShare.UpdateUserData(gambler.username);
                        }
                        else
                        {
                            gambler.username = Global.Host.username;
                        }
                    }
                    SlotMacGlobal.gamblers.Add(gambler);
                }
            }

            SlotMacGlobal.gamblers.Sort(
                delegate(SlotMacGlobal.Gambler info1, SlotMacGlobal.Gambler info2)
                {
                    // Subtracting gold values orders the list in descending gold.
                    return info2.gold - info1.gold;
                });
        }
        catch (Exception)
        {
        }
    }
}
