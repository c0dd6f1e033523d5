/*
 * Keeps the slot machine's pool total in PlayerPrefs. The constructor loads the stored value, push
 * adds lost bets and pop removes payouts, each change saved at once.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;

namespace Server.SlotMac
{
	// 奖金池
	public class PrizePool
	{
		public const string PoolCacheName = "__THE_CROODS_GAME___SLOTMAC_POOL";
		public const int TheMaxAmountOfTime = 500;
			
		// 净金币池
		private int totalAmount = 120;
		
		public PrizePool()
		{
			getAmount(true);
		}
		
		// 获取当前的金币池总量
		public int getAmount(bool focus)
		{
			// Reloads from PlayerPrefs when forced or when the total is negative; without a stored
			// key the default of 120 stays.
			if (focus || totalAmount < 0)
			{
				if (PlayerPrefs.HasKey(PoolCacheName))
				{
					this.totalAmount = PlayerPrefs.GetInt(PoolCacheName);
				}
			}
			return totalAmount;
		}
		
		// 消耗金币，存入的金币
		public void push(int gold)
		{
			totalAmount += gold;
			update();
		}
		
		// 中奖了，弹出部分金币
		public void pop(int gold)
		{
			totalAmount -= gold;
			update();
		}
		
		// 更新
		public void update()
		{
			PlayerPrefs.SetInt(PoolCacheName, totalAmount);
			PlayerPrefs.Save();
		}
	}
}
