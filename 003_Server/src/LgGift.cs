using UnityEngine;
using Common;

// Install gift (Gifts_UI, GiftBox scene): the gifts table's row, claimed once (isRecvSetupGift).
// Show and Grant serve the first-pay and star-award windows too.
public class LgGift : MonoBehaviour
{
    // Item ids of a gift's fields in order: coupon, meat, gem, itemTime, itemWish, itemMpCo, itemAttck, itemSpeed.
    static readonly int[] ids = { 102, 101, 100, 108, 109, 115, 114, 113 };

    static int[] Counts(Gift g)
    {
        return new int[] { g.coupon, g.meat, g.gem, g.itemTime, g.itemWish, g.itemMpCo, g.itemAttck, g.itemSpeed };
    }

    // Lists the gift on Panel/Label, a "name Xcount" line for each field above 0.
    public static void Show(Transform ui, Gift g)
    {
        int[] counts = Counts(g);
        string text = string.Empty;
        for (int i = 0; i < counts.Length; i++)
            if (counts[i] > 0)
                text += NGUITools.L(AssetLoader.Instance.items.Find(it => it.id == ids[i]).name) + " X" + counts[i] + "\n";
        ui.FindChild("Camera/Anchor/Panel/Label").GetComponent<UILabel>().text = text;
    }

    // Adds the gift and the claim's mark to the saved player and saves it, then shows the gift's tip.
    public static void Grant(Transform ui, Gift g, System.Action<PlayerInfo> mark)
    {
        PlayerInfo p;
        if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out p) > 0)
        {
            Global.Host = p;
            int[] counts = Counts(g);
            p.coupon += counts[0];
            p.hasMeatCount += counts[1];
            p.gem += counts[2];
            for (int i = 3; i < counts.Length; i++)
                p.AddItem(ids[i], counts[i]);
            mark(p);
            p.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
            AnalogServer.WriteObjectToCache(p);
        }
        ui.FindChild("Camera/Anchor/Panel/Label").GetComponent<UILabel>().text = g.tip;
        ui.FindChild("Camera/Anchor/Panel/ReceiveBtn").gameObject.SetActive(false);
    }

    void Start()
    {
        Show(transform, AssetLoader.Instance.gifts[0]);
    }

    void OnReceive()
    {
        if (!Global.Host.isRecvSetupGift)
            Grant(transform, AssetLoader.Instance.gifts[0], p => p.isRecvSetupGift = true);
    }

    void OnClose()
    {
        Game.ChangeScene("Lobby");
    }
}
