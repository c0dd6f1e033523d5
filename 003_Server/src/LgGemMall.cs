/*
 * Gem shop screen. It lists the static products on its Products label, shows the player's gem
 * count, and turns a pack button's name into the amount for LgPayment.Buy. UpdateGem is static so
 * any code can refresh the count. It only touches the label when the current UI root is this shop.
 */
using System.Collections.Generic;
using UnityEngine;

public class LgGemMall : MonoBehaviour
{
    public static List<Product> products = new List<Product>();

    void Start()
    {
        UpdateUI();
    }

    // Sent by ThirdPartyPlugin when the platform's product list arrives.
    void UpdateUI()
    {
        UpdateGem();
        string text = string.Empty;
        for (int i = 0; i < products.Count; i++)
            text += products[i].name + " " + products[i].amount + "\n";
        transform.FindChild("Camera/Anchor/Panel/Products").GetComponent<UILabel>().text = text;
    }

    // A pack button's name ends in its gems, e.g. Pack20.
    void OnBuy(GameObject pack)
    {
        // "Pack20".Substring(4) gives "20", so Buy receives 20.
        LgPayment.Buy(int.Parse(pack.name.Substring(4)));
    }

    public static void UpdateGem()
    {
        if (Game.CurrentScene.uiRoot != null)
        {
            LgGemMall mall = Game.CurrentScene.uiRoot.GetComponent<LgGemMall>();
            if (mall != null)
                mall.transform.FindChild("Camera/Anchor/Panel/Gem").GetComponent<UILabel>().text = Global.Host.gem.ToString();
        }
    }
}
