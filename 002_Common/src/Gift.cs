/// <summary>
/// Bundles the rewards of one gift: an id, a message, currency amounts and item counts. Clone
/// copies each of the ten fields into a new Gift.
/// </summary>
[System.Serializable]
public class Gift : IData
{
	// 完整克隆一个数据
	public Gift Clone() {
		// A field added to Gift must also be listed here, or clones get its initializer value
		// instead.
		return new Gift() {
			uid=uid, tip=tip, coupon=coupon, meat=meat, gem=gem,
			itemTime=itemTime, itemWish=itemWish, itemAttck=itemAttck,
			itemMpCo=itemMpCo, itemSpeed=itemSpeed};
	}

	public string uid = ""; // 由策划定义的礼品ID，以便玩家能够知道曾经领取过的礼物的来源，同时可用来防止重复领取
	public string tip = ""; // 礼物领取以后显示的一段文字
	public int coupon = 0;  // 次数卡折扣券
	public int meat = 0;    // 体力值
	public int gem = 0;     // 宝石
	public int itemTime = 0;   // 道具：延长时间
	public int itemWish  = 0;    // 道具：保护神
	public int itemMpCo = 0;    // 道具：提高中毒抵抗
	public int itemAttck = 0;   // 道具：增加攻击力
	public int itemSpeed = 0;   // 道具：移动速度增加
}
