/*
 * Holds one player's saved profile: currencies, level results, held items and pets, and up to
 * three pets placed in battle slots. Items are kept as id/count pairs that AddItem creates,
 * adjusts and removes. Pets are created through GenPets, which gives each a uid unique within
 * holdPets. The slot array usedPets stores those uids, and InsertUsedPet accepts only uids found
 * in holdPets. CombatRecord, LevelHistory and RecordGame are plain record holders beside it.
 */
using System;
using System.Collections.Generic;

namespace Common {
	[System.Serializable]
	public class ItemInfo {
		public ushort id;
		public ushort count = 0;
	}

	[System.Serializable]
	public class LevelInfo {
		public ushort levelID;
		public ushort star;             // 得到的星星数目
		public int ogreID;            // 该关卡打死怪物的id
		public ushort meat;             // 花费体力值
		public ushort coupon;           // 花费代用券
		public bool usedWishingItem;    // 使用保护神道具
		public ushort usedAddTimeItem;  // 使用了增加时间的道具
		public ushort frequency;        // 消灭怪物产生波数
		public int collisions;          // 被攻击碰撞的次数
	}

	[System.Serializable]
	public class PlayerInfo : IData {
		/// <summary>
		/// One generator per player instance, used only for the pet uid draws in GenPets.
		/// </summary>
		private System.Random rand = new System.Random();

		public const int MaxUsedPetCount = 3;
		public const int MaxGuessTimes = 6;

		public string username = "";
		public string password = "";
		public string country = "";
		public string challenger = "";                      // 敌方的玩家
		public int arenaRank = 99999;   	                // 玩家的排名
		public int beChallenged = 0;	                    // 被挑战成功
		public bool isRecvSetupGift = false;                // 接受了安装成功的奖励
		public int rechargedGift = 0;                       // 接受了充值奖励的次数
		public int recvStarAwards = 0;		                // 领取星级奖励

		public string headPortrait = "";                    // 头像地址

		public int gem = 0;	                        // 宝石
		public int coupon = 0;                         // 次数卡折扣券


		public List<LevelInfo> passScenes = new List<LevelInfo>();    // 过关记录
		public List<CombatRecord> combatRecord = new List<CombatRecord>();

		public List<PetInfo> holdPets = new List<PetInfo>();	        // 拥有的宠物

		/// <summary>
		/// Holds pet uids, one per battle slot, not counts; slots are 0 by default and set to -1 by
		/// RemoveUsedPet, and only positive values count as occupied.
		/// </summary>
		public int[] usedPets = new int[MaxUsedPetCount];	        // 使用的宠物数目
		public int[] skillSlot = new int[2];			                // 技能槽

		public List<ItemInfo> holdItems = new List<ItemInfo>();       // 拥有物品

		public int hasMeatCount = 0;	                    // 有草的数目
		public ushort usedWishingCount = 0;        // 使用保护神数量
		public int guessTimes = 0;

		public string lastGuessDate = "";
		public long challengeLastDate = 0L;
		public int challengeNumberDay = 0;

		public string lastSaveDate = "";

        /*--------------------------------------------------------------------
         * 宠物
         --------------------------------------------------------------------*/
        public int FindIndexRole( int role ) {
			// Index of the first pet with this roleID, or -1; several pets can share a roleID
			// since GenPets does not check it.
			return holdPets.FindIndex (pi => pi.roleID == role);
		}

		public ItemInfo FindItem(int id) {
			return holdItems.Find (i => i.id == id);
		}

		public ItemInfo FindItem(Item.Type type) {
			// Looks up the catalogue entry of that type on AssetLoader.Instance, then the held
			// entry with its id; returns null when the loader, the entry or the held item is
			// missing.
			if ( AssetLoader.Instance != null ) {
				var item = AssetLoader.Instance.items.Find ( it => it.type == type );
				if ( item != null ) {
					return holdItems.Find (i => i.id == item.id);
				}
			}
			return null;
		}

		/// <summary>
		/// A negative count takes stock away. Example: holding 5, AddItem(id, -5) gives 0 and drops
		/// the entry; AddItem(id, -7) gives -2 and returns false with nothing changed; an unheld id
		/// with a count of 0 or less also returns false.
		/// </summary>
		public bool AddItem( int id, int count ) {
			var item = holdItems.Find (i => i.id == id);
			if (item != null) {
				int total = item.count + count;
				if ( total < 0 ) return false;
				item.count = (ushort)total;
				if ( item.count == 0 ) holdItems.Remove (item);
				return true;
			} else if ( count > 0 ) {
				item = new ItemInfo ();
				item.id = (ushort)id;
				item.count = (ushort)count;
				holdItems.Add (item);
				return true;
			}
			return false;
		}
			
		/// <summary>
		/// Linear scan by uid that returns the first match, or null when no held pet has it.
		/// </summary>
		public PetInfo FindFormHoldPets( int uid ) {
			for ( int i=0; i<holdPets.Count; i++ ) {
				if ( holdPets[i].uid == uid ) {
					return holdPets [i];
				}
			}
			return null;
		}

		/// <summary>
		/// Same scan as FindFormHoldPets but returns the position, or -1 when absent.
		/// </summary>
		public int IndexOfHoldPet( int uid ) {
			for ( int i=0; i<holdPets.Count; i++ ) {
				if ( holdPets[i].uid == uid ) {
					return i;
				}
			}
			return -1;
		}

		public int IndexOfUsedPet( int uid ) {
			for ( int i=0; i<MaxUsedPetCount; i++ ) {
				if ( usedPets[i] > 0 ) {
					for ( int j=0; j<holdPets.Count; j++ ) {
						if ( usedPets[i] == uid ) {
							return i;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Writes uid into the slot only when index is 0 to 2 and a held pet has that uid;
		/// otherwise returns false and the slot is unchanged.
		/// </summary>
		public bool InsertUsedPet( int index, int uid ) {
			if ( index >= 0 && index < MaxUsedPetCount ) {
				for ( int j=0; j<holdPets.Count; j++ ) {
					if ( holdPets[j].uid == uid ) {
						usedPets[index] = uid;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Swaps two distinct in-range slots, empty ones included; equal or out-of-range indices
		/// return false.
		/// </summary>
		public bool SwapUsedPet( int index1, int index2 ) {
			if ( index1 >= 0 && index1 < MaxUsedPetCount && 
				index2 >= 0 && index2 < MaxUsedPetCount && index2 != index1 ) {
				int tmp = usedPets[index1];
				usedPets[index1] = usedPets[index2];
				usedPets[index2] = tmp;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears only the first slot holding uid, marking it -1.
		/// </summary>
		public void RemoveUsedPet( int uid ) {
			for ( int i=0; i<MaxUsedPetCount; i++ ) {
				if ( usedPets[i] == uid ) {
					usedPets[i] = -1;
					break;
				}
			}
		}

		/// <summary>
		/// Sum of star over every entry in passScenes; 0 when the list is empty.
		/// </summary>
		public int Stars {
			get {
				int count = 0;
				for ( int i=0; i<passScenes.Count; i++ ) {
					count += passScenes [i].star;
				}
				return count;
			}
		}

		/// <summary>
		/// Counts slots holding a positive uid, so 0 and -1 both read as empty.
		/// </summary>
		public int UsedPetsCount {
			get {
				int count = 0;
				for ( int i=0; i<MaxUsedPetCount; i++ ) {
					if ( usedPets [i] > 0 ) count++;
				}
				return count;
			}
		}

        public PetInfo GenPets( int roleID ) {
			var info = new PetInfo ();
			info.roleID = (ushort)roleID;
			// Uids fall in holdPets.Count to holdPets.Count+2013 and are retried until unique and not 0
			// (an empty battle slot); the loop never ends if every value in that range is already taken.
			info.uid = holdPets.Count + rand.Next(2014);
			// Birth is the current time in ticks, so a new pet starts with an Age near zero.
			info.birthday = DateTime.Now.Ticks;
			while ( info.uid == 0 || holdPets.Find ( pi => pi.uid == info.uid ) != null ) {
				info.uid = holdPets.Count + rand.Next(2014);
			}
			holdPets.Add (info);
			return info;
		}

		public PetInfo GenPets( int roleID, int age ) {
			var info = new PetInfo ();
			info.roleID = (ushort)roleID;
			info.uid = holdPets.Count + rand.Next(2014);
			// Backdates birth by age hours: age 2 makes Age start at about two hours.
			info.birthday = (DateTime.Now - new TimeSpan(age,0,0)).Ticks;
			while ( info.uid == 0 || holdPets.Find ( pi => pi.uid == info.uid ) != null ) {
				info.uid = holdPets.Count + rand.Next(2014);
			}
			holdPets.Add (info);
			return info;
		}
	}

	[System.Serializable]
	public class CombatRecord
	{
		public ushort levelId;
		public int failedCount;
		public int victoryCount;
	}


	/// <summary>
	/// 保存每一关的胜败历史记录
	/// </summary>
	[System.Serializable]
	public class LevelHistory : LevelInfo
	{
		public ushort gem;
		public PetInfo[] usedPets = new PetInfo[PlayerInfo.MaxUsedPetCount];
		public float usedTime = 0f;					// 花费的时间
		public string dateTime = "";					// 历史记录时间
	}

	/// <summary>
	/// 对战历史记录列表
	/// </summary>
	public class RecordGame
	{
		public List<LevelHistory> records = new List<LevelHistory>();
	}
}
