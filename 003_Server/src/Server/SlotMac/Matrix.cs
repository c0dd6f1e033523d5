/*
 * Loads symbol ids, rates and odds from the slotconfig text asset into static tables, then builds
 * result grids. The first Matrix constructed seeds the shared random generator and fills elements
 * and elemList, which get and getList expose to Makers. Makers and Record call randInt, so a
 * Matrix must be constructed before them.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using System.Collections.Generic;

namespace Server.SlotMac
{
	public class Matrix
	{
		public const int MaxColumn = 3;
		
		public static string ConfigPath = string.Empty;
		private const string Config = "slotconfig";
		
		private static System.Random rand = null;
		
		// 每个图标的概率，整数，范围从0到1000
		private static Dictionary<int, Elem> elements = new Dictionary<int, Elem>();

		private static List<Elem> elemList = new List<Elem>();
		
		/// <summary>
		/// Loads only while elements is empty. The header line is skipped, as are the blank entries
		/// left by splitting CRLF on both characters. Each line is id,rate,odds, with rate a
		/// fraction scaled by 1000: 0.05 becomes 50. If the asset is missing, rand is seeded but
		/// the tables stay empty.
		/// </summary>
		public Matrix()
		{
			if (elements.Count == 0)
			{
				rand = new System.Random((int)DateTime.Now.Ticks);
				// 读取配置文件
				TextAsset asset = Resources.Load(Config) as TextAsset;
				if (asset == null)
				{
					Debug.LogWarning("not find config " + Config);
					return;
				}
				try
				{
					string[] lines = asset.text.Split(new char[]{'\r', '\n'});
					for (int i = 0; i < lines.Length; i++)
					{
						if (i == 0 || string.IsNullOrEmpty(lines[i])) continue;
						
						string[] properties = lines[i].Split(',');
						int id = int.Parse(properties[0]);
						float rate = float.Parse(properties[1]);
						int odds = int.Parse(properties[2]);
					
						Elem elem = new Elem(id, rate * 1000, odds);
						elements.Add(id, elem);
						elemList.Add(elem);
					}
					sortList();
				}
				catch (Exception e)
				{
					Debug.Log(e.ToString());
				}
			}
		}
		
		/// <summary>
		/// Sorts ascending by rate, then turns rates into running totals: 50, 100, 200 become 50,
		/// 150, 350, which getHittedItem compares against its draw.
		/// </summary>
		private void sortList()
		{
			elemList.Sort( (Elem info1, Elem info2) =>{ return ((int)info1.rate - (int)info2.rate);} );
			for (int i = 0; i < elemList.Count; i ++)
			{
				if (i > 0)
				{
					elemList[i].rate += elemList[i - 1].rate;
				}
			}
		}
		
		// 获取奖励
		public static Elem get(int id)
		{
			if (elements.ContainsKey(id))
			{
				return elements[id];
			}
			return null;
		}
		
		public static List<Elem> getList()
		{
			return elemList;
		}
		
		public class Elem
		{
			public int 	id = 0;
			public float 	rate = 0;
			public int 	odds = 0;
			
			public Elem(int id, float rate, int odds)
			{
				this.id = id;
				this.rate = rate;
				this.odds = odds;
			}
			
			//排序方法
			public int compareTo(object o)
			{
				Elem other = (Elem)o;
				if (this.rate > other.rate)
				{
					return 1;
				}
				else if (this.rate < other.rate)
				{
					return -1;
				}
				return 0;
			}
		}
		
		// 判断是否重复
		private bool isRepeat(int[,] m, int row, int col, int id)
		{
			// Refuses id for cell (row, col) if two earlier cells in the row already hold it, or
			// if any earlier row holds it in the same column. Only cells already filled are
			// checked, so a row never gets a third equal id: after 103,103 a third 103 is refused.
			int rCount = 0;
			// 左右
			for (int i = 0; i < col; i++)
			{
				if (m[row, i] == id)
				{
					rCount ++;
					if (rCount >= 2)
					{
						return true;
					}
				}
			}
			
			// 上下
			for (int i = 0; i < row; i++)
			{
				if (m[i, col] == id)
				{
					return true;
				}
			}
			
			return false;
		}
		
		// 随机生成一个图标，id, col, 列， line, 行
		public int[,] generate(int hittedId, int line)
		{
			// Fills the grid row by row. With a positive hittedId, row line becomes all hittedId.
			// Every other cell draws from 101 to 108 and refuses hittedId and any id isRepeat
			// rejects, so only the hit row can hold three equal symbols.
			int[,] elements = new int[3, 3];
			for (int r = 0; r < 3; r++)
			{
				for (int c = 0; c < MaxColumn; c++)
				{
					// 第一个，决定命中的线，第二个，围绕命中的线
					if (hittedId > 0 && line == r)
					{
						elements[r, c] = hittedId;
						// 替换掉之前各行中与命中图标相同的图标
						for (int rs = 0; rs < r; rs ++)
						{
							for (int cs = 0; cs < MaxColumn; cs ++)
							{
								if (elements[rs, cs] == hittedId)
								{
									int newId = randInt(101, 108);
									while(isRepeat(elements, rs, cs, newId)) 
									{
										newId = randInt(101, 108);
									}
									elements[rs, cs] = newId;
								}
							}
						}
					}
					else
					{
						int id = randInt(101, 108);
						while(id == hittedId || isRepeat(elements, r, c, id)) 
						{
							id = randInt(101, 108);
						}
						elements[r, c] = id;
					}
							
				}
			}
			
			return elements;
		}
		
		// 随机整数
		public static int randInt(int min, int max)
		{
			// Inclusive on both ends: randInt(101, 108) returns 101 to 108.
			return rand.Next(max - min + 1) + min;
		}
	}
}
