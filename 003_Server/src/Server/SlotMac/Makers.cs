using UnityEngine;
using System;
using Common;

namespace Server.SlotMac
{
	public class Result
	{
		public int[,]   	ids = new int[3,3];
		public int  		gold = 0;
		public int 			odds = 0;
		public int			winnings = 0;

		/// <summary>
		/// Writes rows from 2 down to 0, each id followed by a comma, then |gold|odds|winnings.
		/// </summary>
		public string toString()
		{
			string result = string.Empty;
			for (int r = 2; r >= 0; r--)
			{
				for (int c = 0; c < 3; c++)
				{
					result += ids[r, c] + ",";
				}
			}
			result += "|" + gold;
			result += "|" + odds;
			result += "|" + winnings;
			return( result );
		}
	}

	// 随机结果的生成
	public class Makers
	{
		private PrizePool pool = new PrizePool();
		private Matrix matrix = new Matrix();

		// 中奖概率 
		public static int ProbOfWinning = 13;
		
		// 金币池的上限(净投入值)
		public static int GoldPit  = 100;

		public static int GoldBase = 1;

		public static int MaxBet = 5;
		
		public Makers()
		{
			SlotMacGlobal.record = Record.read();
			if (SlotMacGlobal.record == null)
			{
				SlotMacGlobal.record = new Record();
			}
		}
		
		public Result onBet(string user, int buyLines, int bet, int gold)
		{
			// Clamps bet to 1..MaxBet, so 9 becomes 5 and 0 becomes 1.
			bet = Math.Min(bet, MaxBet);
			bet = Math.Max(1, bet);

			// 最终的矩阵
			Result result = new Result();
			int odd = 0;
			int winnings = 0;

			// 随机命中某个图标
			int hittedId = getHittedItem();
			if (hittedId > 0)
			{
				odd = Matrix.get(hittedId).odds;
				winnings = odd * bet;
				
				// The win is dropped unless the pool holds strictly more than the payout.
				if (pool.getAmount(false) <= winnings)
				{
					hittedId = 0;
				}
				
				// 中奖系数，决定了是否失败
				if (hittedId > 0)
				{
					if (!SlotMacGlobal.record.isLosing(winnings))
					{
						hittedId = 0;
					}
				}
			}
			
			// 命中的行
			int hittedLine = getHittedLine();
			
			// 生成矩阵
			result.ids = matrix.generate(hittedId, hittedLine);
			
			if (hittedId > 0)
			{
				if (buyLines == 1 && hittedLine == 1)
				{
					result.odds      = odd;
					result.winnings  = winnings;
					// 将赢取的部分从奖池里面弹出
					pool.pop(result.winnings);
				}
				else
				{
					pool.push(bet);
				}
			}
			else
			{
				pool.push(bet);
			}
			
			SlotMacGlobal.record.addBet(bet, result.winnings);
			return(result);
		}
		
		// 获取命中的物体
		private int getHittedItem()
		{
			// r runs from 0 to 1000 inclusive. Rates are running totals, so the first element
			// whose total reaches r is hit, and an r above the last total means no hit (0).
			int r = Matrix.randInt(0, 1000);
			
			for (int i = 0; i < Matrix.getList().Count; i ++)
			{
				Matrix.Elem ele = Matrix.getList()[i];
				if (r <= ele.rate)
				{
					return ele.id;
				}
			}
			
			return 0;
		}

		// 获取命中的线
		private int getHittedLine()
		{
			int rn = 1;
			int r = Matrix.randInt(1, 100);
			
			if (r <= 80)
			{
				rn = 1;
			}
			else if (r <= 90)
			{
				rn = 0;
			}
			else if (r <= 100)
			{
				rn = 2;
			}
			return rn;
		}
		
	}
}
