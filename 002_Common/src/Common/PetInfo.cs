/*
 * Holds one pet's saved state and derives its age from birthday ticks shifted back by growing
 * seconds. Growing adds to that offset so the pet ages faster, and Remaining turns the age into
 * seconds left before a given hatch time.
 */
using System;

namespace Common {
	[System.Serializable]
	public class PetInfo {
		public const int MaxLevel = 5;

		public int uid;             //pet的唯一标识
		public ushort roleID;
		public long birthday;

		// 属性
		public double growing = 0d;     // 当前时间减去出生时间得到年龄。调整growing可以修改宠物孵化时间（快慢）
		public int hunger = 100;        // 饥饿程度，根据growing来得到
		public int level = 0;           // 宠物阶段，根据growing来得到
		public int hatching = 0;        // 勾选宠物时候扣的草
		public int experience;          // 获得的经验

		// 非序列化缓存
		[NonSerialized]
		public bool eggState = true;

		/// <summary>
		/// Example: birthday 10:00 with growing 600 gives an effective birth of 9:50, so at 10:05
		/// Age is 15 minutes.
		/// </summary>
		public TimeSpan Age {
			get {
				var birthTime = new DateTime (birthday) - TimeSpan.FromSeconds(growing);
				return DateTime.Now - birthTime;
			}
		}

		public double Remaining( double hatchTime ) {
			return Math.Max ( hatchTime - Age.TotalSeconds, 0d );
		}

		/// <summary>
		/// Rate 0.25 with lifetime 100 adds 75 seconds; a rate of 1 or more is added itself; a
		/// negative rate changes nothing but the clamp at zero.
		/// </summary>
		public void Growing( double lifetime, float decreaseRate ) {
			if ( decreaseRate < 1f && decreaseRate >= 0f ) {
				growing += (decreaseRate == 0f) ?
					(lifetime - 3.0) : (lifetime * (1f - decreaseRate));
			} else if ( decreaseRate >= 1f ) {
				growing += decreaseRate;
			}
			growing = Math.Max (growing, 0d);
		}

		public int Level {
			get { return Math.Min (level, MaxLevel); }
		}
	}
}
