/*
 * Runs the gem payment popup around shared static state. Buy or BuyItem set money and payGem,
 * Start shows them, OnOKPayment passes money to the native billing call, and ClosePayment clears
 * the values and removes the popup. Taps on OK within 1.3 seconds of a payment are ignored.
 */
using UnityEngine;

public class LgPayment : MonoBehaviour 
{
    public static int payGem;

    public static int money;
    //再赠送给用户的砖石
    public static int giveGem;

    /// <summary>
    /// Starts at the threshold so the first tap passes. OnOKPayment sets it to 0, and Update counts
    /// it back up.
    /// </summary>
    float payTimespace = 1.3f;

	void Start () 
    {
        UILabel payLab = transform.FindChild("Panel/Label").GetComponent<UILabel>();
        if (Global.Language == GCore.Language.Chinese)
        {
            payLab.text = NGUITools.L("您购买") + payGem + NGUITools.L("颗宝石，将花费") + money + NGUITools.L("元人民币");
        }
        else if (Global.InterPlatform == GCore.Platform.Baidu)
        {
            if (Game.CurrentSceneName == "GemMall")
            {
                payLab.text = NGUITools.L("您购买") + payGem + " Diamond";
            }
            else
            {
                payLab.text = "Choose payment channel";
            }
        }
        else
        {
            payLab.text = NGUITools.L("您购买") + payGem + " Diamond";
        }
    }

   
    void Update()
    {
        if (payTimespace < 1.3f)
        {
            payTimespace += Time.deltaTime;
        }
    }


    public static void Pay()
    {
        // Derives a billing code from the price: 2 yuan gives 0, 4 gives 1, 6 gives 2, and 8 or
        // more gives 3.
        AndroidNativePlugin.CMMPay(money < 8 ? (money / 2 - 1) % 4 : 3);
    }

    public void OnOKPayment()
    {
        if (payTimespace < 1.3f)
        {
            return;
        }
        payTimespace = 0;
        Pay();
    }

    private void CloseOKWindow()
    {
        // Destroy takes effect at the end of the frame, so the message below is still sent to this
        // object's root.
        Destroy(this.gameObject);
        transform.root.SendMessage("OnCancelBuy", SendMessageOptions.DontRequireReceiver);
    }


    // Opens the payment window for at least diamond gems, at ten gems a yuan in the even-yuan steps
    // of Pay's billing codes: e.g. 50 gems cost 6 yuan and buy 60.
    public static void Buy(int diamond)
    {
        // A request of 0 gems still costs 2 yuan and buys 20 gems because of the Max.
        money = Mathf.Max(2, (diamond + 19) / 20 * 2);
        payGem = money * 10;
        Game.OpenUI("Payment_UI");
    }


    public static int lastItem = -1;
    public static bool BuyItem(int itemID)
    {
        lastItem = itemID;
        Item item = Common.AssetLoader.Instance.items.Find(
            delegate(Item i)
            { 
                return i.id == itemID; 
            }
         );

        if (item != null)
        {
            int total = item.pice;
            if (item.type == Item.Type.Wish)
            {
                // Wish items cost half the base price more for each earlier wish: a price of 100
                // after 3 wishes costs 100 + 150 = 250.
                total += (int)(item.pice * Global.Host.usedWishingCount * 0.5f);
            }
            LgPayment.Buy(total);
        }

        // Always returns false; the payment itself goes through the popup opened above.
        return false;
    }

    public static void ClosePayment()
    {
        Transform paymentTransform = Game.CurrentScene.uiRoot.transform.FindChild("Camera/Anchor/Payment_UI");
        if (paymentTransform != null)
        {
            GameObject.Destroy(paymentTransform.gameObject);
        }
        // Resets the shared amounts so a later popup starts from zero.
        payGem = 0;
        money = 0;
        giveGem = 0;

    }


}
