/*
 * Displays and grants a redeemed gift pack passed in scene args[0] as
 * "title^explain^id|count;id|count". Parse fills the title and the items, dropping counts of zero
 * or less. Any malformed input shows an error dialog whose OnCancel returns to Setting. Start
 * always draws the UI but credits items only when parsing succeeded. OnReceive plays an effect and
 * returns to Setting.
 */
using GCore;
using UnityEngine;
using Common;
using System.Collections.Generic;

public class LgExchangedGift : MonoBehaviour
{
    class GiftItem
    {
        public int id;
        public int count;
    }

    string title = string.Empty;
    string explain = string.Empty;

    List<GiftItem> items = new List<GiftItem>();
    
	public bool Parse()
	{
        try
        {
            string args = Game.CurrentScene.args[0].ToString();

            string[] parts = args.Split('^');

            title = parts[0];
            explain = parts[1];

            // A missing field or a non-numeric value throws, and the catch below turns that into
            // the error dialog.
            string[] entries = parts[2].Split(';');

            for (int i = 0; i < entries.Length; i++)
            {
                string[] pair = entries[i].Split('|');

                GiftItem item = new GiftItem();
                item.id = int.Parse(pair[0]);
                item.count = int.Parse(pair[1]);

                // Entries with a count of zero or less are dropped, so they neither show nor
                // grant.
                if (item.count > 0)
                {
                    items.Add(item);
                }
            }

            return true;
        }
        catch (System.Exception e)
        {
            LgMessageBox.ShowSingleDialog("兑换码不存在或已经被兑换", "OnCancel");
        }

        return false;
    }

    void Start()
    {
        bool ret = Parse();
        UpdateUI();

        if (ret)
        {
            UpdateData();
        }
    }
    
    void UpdateData()
    {
        PlayerInfo tmp;
        if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out tmp) > 0)
        {
            Global.Host = tmp;

            for (int i = 0; i < items.Count; i++ )
            {
                Item item = AssetLoader.Instance.items.Find(s => s.id == items[i].id);

                if (item != null)
                {
                    // These item types go into the inventory. Meat and coupons go to their own
                    // counters, and id 100 goes to gems, capped at 1000 per entry. A coupon entry
                    // counts as count times userdata, so 3 with userdata 10 gives 30. Ids not
                    // found in AssetLoader.Instance.items are skipped.
                    if (item.type == Item.Type.Sword ||
                        item.type == Item.Type.Heart ||
                        item.type == Item.Type.SoulRock ||
                        item.type == Item.Type.Book ||
                        item.type == Item.Type.Skill)
                    {
                        Global.Host.AddItem(item.id, items[i].count);
                    }
                    else if (item.type == Item.Type.Meat)
                    {
                        Global.Host.hasMeatCount += items[i].count;
                    }
                    else if (item.type == Item.Type.Coupon)
                    {
                        Global.Host.coupon += items[i].count * (int)item.userdata;
                    }
                    else if (item.id == 100)
                    {
                        Global.Host.gem += UnityEngine.Mathf.Min(items[i].count, 1000);
                    }
                }
            }

            Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
            AnalogServer.WriteObjectToCache(Global.Host);
        }
    }

    void UpdateUI()
    {
        UILabel label = transform.FindChild("Camera/Anchor/Panel/Title/Label").GetComponent<UILabel>();
        label.text = title;
        
        // There are six slots, G1 to G6, and slot i shows items[i - 1]. Slots with no item or an
        // unknown id are hidden, so 2 items hide G3 to G6.
        for (int i = 1; i < 7; i++ )
        {
            Transform slot = transform.FindChild("Camera/Anchor/Panel/G" + i);

            UISprite icon = slot.FindChild("Sprite").GetComponent<UISprite>();
            UILabel countLabel = slot.FindChild("Label").GetComponent<UILabel>();

            if (i <= items.Count)
            {
                Item item = AssetLoader.Instance.items.Find(s => s.id == items[i - 1].id);

                if (item != null)
                {
                    icon.spriteName = item.icon;
                    countLabel.text = "X" + items[i - 1].count;
                    continue;
                }
            }

            slot.gameObject.SetActive(false);
        }
    }

    void OnReceive()
    {
        transform.FindChild("Camera/Anchor/Panel/Mask").gameObject.SetActive(true);

         UnityEngine.Transform receiveBtn = transform.FindChild("Camera/Anchor/Panel/ReceiveBtn");
        // Hiding the button keeps the pack from being received twice from this screen.
        receiveBtn.gameObject.SetActive(false);

        string fxName = "lingqulibao";

        if (Global.Language == GCore.Language.English)
        {
            fxName = "lingqulibao_en";
        }

        GameObject receiveFx = Instantiate(Resources.Load(fxName)) as GameObject;
        receiveFx.layer = gameObject.layer;
        receiveFx.transform.parent = receiveBtn.parent;

        receiveFx.transform.localPosition = UnityEngine.Vector3.zero;
        receiveFx.transform.localScale = UnityEngine.Vector3.one * 120;

        // The effect is destroyed at 2.4 s, before the scene change at 2.6 s.
        UnityEngine.Object.Destroy(receiveFx, 2.4f);

        Game.ChangeScene("Setting", 2.6f);
    }

    void OnCancel()
    {
        Game.ChangeScene("Setting", 0.0f);
    }
}
