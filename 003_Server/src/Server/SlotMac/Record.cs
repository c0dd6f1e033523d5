/*
 * Keeps the slot machine's last 30 bets as chips spent and gold won, stored as XML through ES2.
 * addBet appends and saves after every bet, and isLosing uses the net sum to decide whether Makers
 * lets a win through.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Common;
using System.Text.RegularExpressions;

namespace Server.SlotMac
{
	[Serializable]
	public class Record : IData
	{
		[Serializable]
		public class Bet
		{
			public int chip = 0;
			public int gold = 0;
		}

		public const string RecordCacheName = "__THE_CROODS_GAME___SLOTMAC_RECORD";
		
		private const int MaxAccCount = 30;

		public List<Bet> bets = new List<Bet>();

		public Record()
		{
			
		}
		
		public void addBet(int chip, int gold)
		{
			Bet bet = new Bet();
			bet.chip = chip;
			bet.gold = gold;
			bets.Add(bet);
			// Drops the oldest entry so at most MaxAccCount bets are kept.
			if (bets.Count > MaxAccCount)
			{
				bets.RemoveAt(0);
			}
			
			save(this);
		}
		
		// 计数器，连续投注30次后，采取掉落机制
		// 每次有玩家输赢的操作，都需要调用此函数进行判断
		// 保证30次以内，玩家一定输光，否则适当吐出。
		public bool isLosing(int gold)
		{
			// Net loss over the kept bets: 21 bets of 5 with no wins give 105, above GoldPit 100,
			// so the win is allowed. Otherwise an rn of 1 to 12 (12%, since it must be below 13)
			// also allows it. Allowing clears the history in memory, and that is saved on the next
			// addBet.
			int cost = 0;
			for (int i = 0; i < bets.Count; i ++)
			{
				Bet bet = bets[i];
				cost += bet.chip;
				cost -= bet.gold;
			}
			
			int rn = Matrix.randInt(1, 100);
			if (cost > Makers.GoldPit || rn < Makers.ProbOfWinning)
			{
				bets.Clear();
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns null when nothing is stored or deserialization fails; the Makers constructor
		/// then starts a fresh Record.
		/// </summary>
		public static Record read()
		{
            if (ES2.Exists(RecordCacheName))
            {
                try 
                {
					string xmlText = ES2.Load<string>(RecordCacheName);
					return Common.Serialize.DeserializeObjectXml<Record>(xmlText); 
                }
                catch (Exception ex)
                {
                    Debug.LogError("read object " + ex.ToString());
                }
			}
			return null;
		}
		
		public static void save(Record r)
		{
			string xmlText = Common.Serialize.SerializeObjectXml(r);  
			xmlText = Regex.Replace(xmlText, @"[\r\n]|[ ]{2}", string.Empty);
			ES2.Save(xmlText, RecordCacheName);
		}
	}
}
