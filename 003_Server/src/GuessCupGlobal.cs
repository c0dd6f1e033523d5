/*
 * Holds the shared ranking list and exchanges it with the ranking service. SendRankMessage fetches
 * the list and SendShareMessage posts this device's level. Both route the reply to an
 * OnRankResponse method on the passed component, which calls ParseRank to rebuild gamblers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class GuessCupGlobal 
{
	public class Gambler
	{
		public string userId = string.Empty;
		public string username = string.Empty;
		public int level = 0;
	}

	public static List<Gambler> gamblers = new List<Gambler>();

	public static void SendRankMessage(MonoBehaviour obj)
	{
		HttpEx request = new HttpEx(obj);
		
		request.GET("http://203.0.113.10:8080/ServerPayment/rankguesscup", "OnRankResponse");
	}

	public static void SendShareMessage(CupMakers obj)
	{
		HttpEx request = new HttpEx(obj);
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("user", SystemInfo.deviceUniqueIdentifier);
		data.Add("username", Global.Host.username);
		data.Add("level", obj.level.ToString());
		
		request.POST("http://203.0.113.10:8080/ServerPayment/shareguesscup", data, "OnRankResponse");
	}

	/// <summary>
	/// Expects entries separated by | with fields userId;username;level, skips empty entries and
	/// sorts by level, highest first: a;Bob;5|b;Ann;7 gives Ann, then Bob. This device's own entry
	/// takes the local username, or is dropped if there is none. Any exception ends parsing
	/// silently and leaves the entries read so far, unsorted.
	/// </summary>
	public static void ParseRank(string resultStr)
	{
		try
		{
			gamblers.Clear();
			
			string[] strArray = resultStr.Split('|');
			for (int i = 0; (strArray != null) && (i < strArray.Length); i++)
			{
				if (string.IsNullOrEmpty(strArray[i])) continue;

				string[] strInfos = strArray[i].Split(';');
				
				Gambler gambler = new Gambler();
				gambler.userId   = strInfos[0];
				gambler.username = strInfos[1];
				gambler.level    = int.Parse(strInfos[2]);

				if (gambler.userId == SystemInfo.deviceUniqueIdentifier)
				{
					if (!string.IsNullOrEmpty(Global.Host.username))
					{
						gambler.username = Global.Host.username;
					}
					else
					{
						continue;
					}
				}
				gamblers.Add(gambler);
			}
			gamblers.Sort( (GuessCupGlobal.Gambler info1, GuessCupGlobal.Gambler info2) =>
                      	{
				return (info2.level - info1.level);
			}
			);
		}
		catch (Exception )
		{
		   
		}
	}
}
