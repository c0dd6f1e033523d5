/*
 * Shared slot-machine state and helpers: the ranking list, bet limits, a motion formula and three
 * senders. A bet is settled by the local Makers instance, and its result string is handed to the
 * machine's OnResponse through SendMessage. Rank and share requests go over HTTP, and their
 * replies are routed to the callback named in each call.
 */
using System.Collections.Generic;
using Server.SlotMac;
using UnityEngine;

public static class SlotMacGlobal
{
    public class Gambler
    {
        public string userId = string.Empty;
        public string username = string.Empty;
        public int gold;
    }

    public const int MaxBet = 5;
    public const int MaxConvertMult = 3;

    public static Makers makers = new Makers();

    public static Record record;

    public static List<Gambler> gamblers = new List<Gambler>();

    public static float CalcAcceler(float v0, float vt, float distance)
    {
        // Constant-acceleration relation a = (vt² − v0²) / 2d; for v0 = 100, vt = 10 and d = 45 it
        // gives −110.
        return (vt - v0) * (vt + v0) / (2 * distance);
    }

    public static void SendBetMessage(SlotMachine obj)
    {
        Result result = makers.onBet(SystemInfo.deviceUniqueIdentifier,
            obj.BetRequest.lines, obj.BetRequest.bet, obj.BetRequest.gold);

        string resultStr = result.toString();

        obj.gameObject.SendMessage("OnResponse", resultStr);
    }

    public static void SendRankMessage(MonoBehaviour obj)
    {
        HttpEx webClient = new HttpEx(obj);

        webClient.GET("http://203.0.113.10:8080/ServerPayment/rank", "OnResponse");
    }

    public static void SendShareMessage(SlotMachine obj)
    {
        HttpEx webClient = new HttpEx(obj);

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // The device identifier is the user key, and it is also how a ranking entry is recognised
        // as the local player.
        parameters.Add("user", SystemInfo.deviceUniqueIdentifier);
        parameters.Add("username", Global.Host.username);
        parameters.Add("bonus", obj.bonus.ToString());

        webClient.POST("http://203.0.113.10:8080/ServerPayment/share", parameters, "OnShareResponse");
    }
}
