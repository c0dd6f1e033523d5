/*
 * Runs the in-game shop screen. Items from the asset loader are sorted once into three global tab
 * lists, and the player picks a tab and one of six ware slots through toggle callbacks. The chosen
 * tab and each tab's slot are kept in static fields, so Start can restore them when the screen
 * opens again. Selecting a ware fills the info panel through UpdateWare. Buying goes through
 * OnBuyIem for the funds check and confirmation, then OnBuyOK, which reloads the player from the
 * AnalogServer cache, applies the item, deducts gems and coupons and writes the player back.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;

using GCore;
using Common;


public class LgShopping : MonoBehaviour
{
    /// <summary>
    /// Root under which every label, toggle and slot path here is looked up; it is set in Start, so
    /// UpdateGem and the UI callbacks rely on Start having run first.
    /// </summary>
    private Transform panel;
    /// <summary>
    /// Slot index in the current tab last passed to UpdateWare; OnBuyIem and OnBuyOK index the tab
    /// list with it.
    /// </summary>
    private static int selectWare;
    /// <summary>
    /// Active tab, 0 to 2, which picks Global.tab0Items, tab1Items or tab2Items; being static, it
    /// survives reopening the screen, and Start checks this tab's toggle on.
    /// </summary>
    public static int selectTab = 0;

    /// <summary>
    /// Last selected slot per tab, so that switching back to a tab selects the same ware again.
    /// </summary>
    public static int selectTab0Ware = 0;
    public static int selectTab1Ware = 0;
    public static int selectTab2Ware = 0;

    #region UnityMessage

    /// <summary>
    /// Stays false until Start has waited past the end of the frame; SelectTab0 and SelectWare0
    /// ignore calls made before then.
    /// </summary>
    private bool inited = false;

    IEnumerator Start()
    {
        // The tab lists are global and are only built while tab0 is empty, so reopening the shop
        // does not add the same items to tab0 again.
        if (Global.tab0Items.Count == 0)
        {
            Init();
        }

        panel = transform.FindChild("Camera/Anchor/Panel");

        UILabel gem = panel.FindChild("Gem").GetComponent<UILabel>();
        gem.text = Global.Host.gem.ToString();

        UILabel coupon = panel.FindChild("Coupon/Label").GetComponent<UILabel>();
        coupon.text = Global.Host.coupon.ToString();


        // The toggles are set and inited is raised only after this end-of-frame wait.
        yield return new WaitForEndOfFrame();



        inited = true;
        // The stored tab is checked on and the other two are forced off, e.g. selectTab 2 turns
        // Tab2 on and Tab0 and Tab1 off.
        UIToggle tog = panel.FindChild("Tab" + selectTab).GetComponent<UIToggle>();
        tog.Check(true);

        for (int i = 0; i < 3; i ++)
        {
            if (i != selectTab)
            {
                tog = panel.FindChild("Tab" + i).GetComponent<UIToggle>();
                tog.Check(false);
            }
        }


        // Only the English language swaps the banner sprite.
        if (Global.Language == GCore.Language.English)
        {
            UISprite tex = transform.FindChild("Camera/Anchor/Panel/Infos/Show").GetComponent<UISprite>();
            tex.spriteName = "sp_hotsale";
        }
    }

    #endregion

    #region static methods
    /// <summary>
    /// Static hook to refresh the gem label from Global.Host.gem; it does nothing when the current
    /// scene's uiRoot has no LgShopping.
    /// </summary>
    public static void UpdateGem()
    {
        if (Game.CurrentScene.uiRoot != null)
        {
            LgShopping shopping = Game.CurrentScene.uiRoot.GetComponent<LgShopping>();
            if (shopping != null)
            {
                UILabel gem = shopping.panel.FindChild("Gem").GetComponent<UILabel>();
                gem.text = Global.Host.gem.ToString();
            }
        }
    }
    #endregion

    #region private methods

    /// <summary>
    /// Sorts every loaded item into a tab by type: seven listed types go to tab1, Egg and Food to
    /// tab0, and every other type to tab2, except Pet, Frame, Title and Medal, which join no tab.
    /// For example, a Meat item lands in tab2.
    /// </summary>
    private void Init()
    {
        List<Item> items = Common.AssetLoader.Instance.items;
        for (int i = 0; i < items.Count; i++)
        {
            Item info = items[i];
            Item.Type type = info.type;
            if(type == Item.Type.BackGround || type == Item.Type.Clothes || type == Item.Type.MiniGameLimitedType || type == Item.Type.DecorationA 
               || type == Item.Type.Other || type == Item.Type.PhysicalStrength || type == Item.Type.Shield)
            {
                Global.tab1Items.Add(info.Clone());
            }
            else if(type == Item.Type.Egg || type == Item.Type.Food)
            {
                Global.tab0Items.Add(info.Clone());
            }
            else if(type != Item.Type.Pet && type != Item.Type.Frame && type != Item.Type.Title && type != Item.Type.Medal)
            {
                Global.tab2Items.Add(info.Clone());
            }
        }
    }

    #endregion

    #region UIMessage

    /// <summary>
    /// Acts only when the toggle turns on, so the off event of the previously active tab does
    /// nothing. It redraws the slots, checks the remembered slot and loads its details.
    /// </summary>
    public void SelectTab0()
    {
        if(!inited)
        {
            return;
        }
        
        if(UIToggle.current.value)
        {
            selectTab = 0;
            UpdateWaresTable(selectTab);
            UIToggle toggle = panel.FindChild("Wares/Ware" + selectTab0Ware + "/Toggle").GetComponent<UIToggle>();

            toggle.Check(true);

            // Ware0 is unchecked when another slot is remembered, e.g. selectTab0Ware 3 leaves
            // Ware3 on and Ware0 off.
            if (selectTab0Ware != 0)
            {
                toggle = panel.FindChild("Wares/Ware0/Toggle").GetComponent<UIToggle>();
                toggle.Check(false);
            }

            UpdateWare(selectTab0Ware);
        }
    }

    /// <summary>
    /// Same steps as SelectTab0, using tab1Items and selectTab1Ware.
    /// </summary>
    public void SelectTab1()
    {
        if(UIToggle.current.value)
        {
            selectTab = 1;
            UpdateWaresTable(selectTab);
            UIToggle toggle = panel.FindChild("Wares/Ware" + selectTab1Ware + "/Toggle").GetComponent<UIToggle>();

            toggle.Check(true);

            //Check另外一个
            if (selectTab1Ware != 0)
            {
                toggle = panel.FindChild("Wares/Ware0/Toggle").GetComponent<UIToggle>();
                toggle.Check(false);
            }

            UpdateWare(selectTab1Ware);
        }
    }

    /// <summary>
    /// Same steps as SelectTab0, using tab2Items and selectTab2Ware.
    /// </summary>
    public void SelectTab2()
    {
        if(UIToggle.current.value)
        {
            selectTab = 2;
            UpdateWaresTable(selectTab);
            UIToggle toggle = panel.FindChild("Wares/Ware" + selectTab2Ware + "/Toggle").GetComponent<UIToggle>();

            toggle.Check(true);

            if (selectTab2Ware != 0)
            {
                toggle = panel.FindChild("Wares/Ware0/Toggle").GetComponent<UIToggle>();
                toggle.Check(false);
            }

            UpdateWare(selectTab2Ware);
        }
    }
    

    /// <summary>
    /// Each SelectWare callback maps its slot toggle to the matching UpdateWare index; only this
    /// one waits for inited.
    /// </summary>
    public void SelectWare0()
    {
        if(!inited)
        {
            return;
        }
        if(UIToggle.current.value)
        {
            UpdateWare(0);
        }
    }

    public void SelectWare1()
    {
        if(UIToggle.current.value)
        {
            UpdateWare(1);
        }
    }

    public void SelectWare2()
    {
        if(UIToggle.current.value)
        {
            UpdateWare(2);
        }
    }

    public void SelectWare3()
    {
        if(UIToggle.current.value)
        {
            UpdateWare(3);
        }
    }

    public void SelectWare4()
    {
        if(UIToggle.current.value)
        {
            UpdateWare(4);
        }
    }

    public void SelectWare5()
    {
        if(UIToggle.current.value)
        {
            UpdateWare(5);
        }
    }

    #endregion

    #region private methods
    /// <summary>
    /// Draws up to six slots from the chosen tab list. The early return tests tab0Items whatever
    /// the index.
    /// </summary>
    private void UpdateWaresTable(int index)
    {
        if(Global.tab0Items.Count == 0)
        {
            return;
        }
        // An index outside 0 to 2 leaves items null.
        List<Item> items = null;
        if(index == 0)
        {
            items = Global.tab0Items;
        }
        else if(index == 1)
        {
            items = Global.tab1Items;
        }
        else if(index == 2)
        {
            items = Global.tab2Items;
        }

        int i = 0;
        // Fills slot i while the list has an item i and breaks at the first gap; i carries over
        // into the second loop, which hides the rest. With 4 items, slots 0 to 3 are filled and 4
        // and 5 are hidden.
        for(; i < 6; i ++)
        {
            Transform background = panel.FindChild("Wares/Ware" + i + "/Background");
            //设置图标
            if(items.Count > i)
            {
				// 如果有售出标志
				if(items[i].type == Item.Type.Pet)
				{
					// A Pet entry shows SOLD when the host already holds a pet whose roleID equals
					// the item's userdata cast to int, and the buy button is then hidden. Because
					// this runs per slot, the button keeps the state set by the last filled slot.
					PetInfo pet = Global.Host.holdPets.Find(pi => pi.roleID == (int)items[i].userdata);
					if(pet != null)
					{
						background.parent.FindChild("SOLD").gameObject.SetActive(true);
						panel.FindChild("Infos/Button").gameObject.SetActive(false);
					}
					else
					{
						background.parent.FindChild("SOLD").gameObject.SetActive(false);
						panel.FindChild("Infos/Button").gameObject.SetActive(true);
					}
				}
				else
				{
					background.parent.FindChild("SOLD").gameObject.SetActive(false);
					panel.FindChild("Infos/Button").gameObject.SetActive(true);
				}
				
				
                background.parent.gameObject.SetActive(true);
                UISprite sprite = background.GetComponent<UISprite>();
                sprite.spriteName = items[i].icon;
                //设置数量

                Transform count = background.parent.FindChild("Count");
                // Egg, Win and Meat show a count badge with userdata rounded, e.g. 2.6 shows "3".
                if(items[i].type == Item.Type.Egg || items[i].type == Item.Type.Win || items[i].type == Item.Type.Meat)
                {
                    count.gameObject.SetActive(true);
                    UILabel num = count.FindChild("Label").GetComponent<UILabel>();
                    num.text = ((int)Mathf.Round(items[i].userdata)).ToString();
                }
                else
                {
                    count.gameObject.SetActive(false);
                }
                //设置限购数量
                Transform sale = background.parent.FindChild("Sprite");
                // If the host holds none of this item (null or count 0), the badge shows the
                // discount, e.g. 15 gives "-15%" in green, or is hidden at discount 0; otherwise
                // it shows the held count in white.
                ItemInfo item = Global.Host.FindItem(items[i].id);
                if(item == null || item.count == 0)
                {
                    if(items[i].discount > 0)
                    {
                        sale.gameObject.SetActive(true);
                        UILabel leftNum = sale.FindChild("Label").GetComponent<UILabel>();
                        leftNum.text = "-" + items[i].discount + "%";
                        leftNum.color = Color.green;
                        sale.GetComponent<UISprite>().spriteName = "discount";
                    }
                    else
                    {
                        sale.gameObject.SetActive(false);
                    }
                }
                else
                {
                    sale.gameObject.SetActive(true);
                    UILabel leftNum = sale.FindChild("Label").GetComponent<UILabel>();
                    leftNum.text = item.count.ToString();
                    leftNum.color = Color.white;
					sale.GetComponent<UISprite>().spriteName = "sd_1";
                }
            }
            else
            {
                break;
            }
        }

        //隐藏其他
        for(; i < 6; i ++)
        {
            // Hides the whole slot object, not only its background.
            Transform background = panel.FindChild("Wares/Ware" + i);
            background.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stores index as selectWare and as the current tab's remembered slot before checking its
    /// range, then fills the name, tips, price icon and price, or clears them for an index with no
    /// item.
    /// </summary>
    private void UpdateWare(int index)
    {
        selectWare = index;
        List<Item> items = null;
        if(selectTab == 0)
        {
            items = Global.tab0Items;
            selectTab0Ware = index;
        }
        else if(selectTab == 1)
        {
            items = Global.tab1Items;
            selectTab1Ware = index;
        }
        else if(selectTab == 2)
        {
            items = Global.tab2Items;
            selectTab2Ware = index;
        }

        if(items != null && index >= 0 && index < items.Count)
        {
            //设置名称
            UILabel name = panel.FindChild("Infos/Name").GetComponent<UILabel>();
            name.text = items[index].name;

            //设置详细描述
            UILabel tips = panel.FindChild("Infos/Text").GetComponent<UILabel>();
            tips.text = items[index].tips;

            UISprite gem = panel.FindChild("Infos/Button/Gem").GetComponent<UISprite>();

            // Chooses one of two sprites for the price icon, depending on whether the item has a
            // coupon cost.
            if(items[index].coupon > 0)
            {
                gem.spriteName = "sd_7_2";
            }
            else
            {
                gem.spriteName = "sd_7_1";
            }
            //设置价格
            UILabel pice = panel.FindChild("Infos/Button/Pice").GetComponent<UILabel>();
            // Normal items show pice when it is positive, else the coupon cost.
            // MiniGameLimitedType adds half of pice per used wish, e.g. pice 10 with
            // usedWishingCount 2 gives 10 + (int)(10*2*0.5) = 20.
            if(items[index].type != Item.Type.MiniGameLimitedType)
            {
                if(items[index].pice > 0)
                {
                    pice.text = items[index].pice.ToString();
                }
                else
                {
                    pice.text = items[index].coupon.ToString();
                }
            }
            else
            {
                pice.text = (items[index].pice + (int)(items[index].pice * Global.Host.usedWishingCount * 0.5f)).ToString();
            }
        }
        else
        {
            UILabel name = panel.FindChild("Infos/Name").GetComponent<UILabel>();
            name.text = string.Empty;

            UILabel tips = panel.FindChild("Infos/Text").GetComponent<UILabel>();
            tips.text = string.Empty;

            UILabel pice = panel.FindChild("Infos/Button/Pice").GetComponent<UILabel>();
            pice.text = "0";
        }
    }
    #endregion

    /// <summary>
    /// Checks gems against the price, including the wish surcharge, then checks coupons, and opens
    /// a confirmation that names OnBuyOK, the method in this class that carries out the purchase.
    /// </summary>
    private void OnBuyIem()
    {
        List<Item> items = null;
        if(selectTab == 0)
        {
            items = Global.tab0Items;
        }
        else if(selectTab == 1)
        {
            items = Global.tab1Items;
        }
        if(selectTab == 2)
        {
            items = Global.tab2Items;
        }

        if(items != null && items.Count > selectWare && selectWare >= 0)
        {
            //验证宝石数量
            int pice = items[selectWare].pice;
            if( items[selectWare].type == Item.Type.MiniGameLimitedType)
            {
                pice += (int)(pice * Global.Host.usedWishingCount * 0.5f);
            }

            if(pice <= Global.Host.gem)
            {
                if(items[selectWare].coupon <= Global.Host.coupon)
                {
                    // The message quotes the gem price when the item has no coupon cost, otherwise
                    // the coupon cost.
                    if(items[selectWare].coupon == 0)
                    {
                        LgMessageBox.Show(NGUITools.L("是否购买") + " " + NGUITools.L(items[selectWare].name) + " " + NGUITools.L("将花费您") + " " + pice + " " + NGUITools.L("个宝石"), "OnBuyOK", string.Empty);
                    }
                    else
                    {
                        LgMessageBox.Show(NGUITools.L("是否购买") + " " + NGUITools.L(items[selectWare].name) + " " + NGUITools.L("将花费您") + " " + items[selectWare].coupon + " " + NGUITools.L("个购物券"), "OnBuyOK", string.Empty);
                    }
                }
                else
                {
                    // With too few coupons it shows a message, jumps to Tab2, unchecks the current
                    // slot and checks Ware4 as the default slot.
                    LgMessageBox.Show(NGUITools.L("购物券不足"), string.Empty, string.Empty);
                    UIToggle toggle = panel.FindChild("Tab2").GetComponent<UIToggle>();

                    toggle.Check(true);
                    toggle = panel.FindChild("Wares/Ware" + selectWare + "/Toggle").GetComponent<UIToggle>();
                    toggle.Check(false);

                    //默认选项
                    toggle = panel.FindChild("Wares/Ware4/Toggle").GetComponent<UIToggle>();
                    toggle.Check(true);
                }
            }
            else
            {
                // With too few gems it shows a message and goes on to OnBuyGem.
                LgMessageBox.Show(NGUITools.L("宝石不足"), string.Empty, string.Empty);
                OnBuyGem();
            }
        }
    }

    private void OnBuyOK()
    {
        List<Item> items = null;
        if(selectTab == 0)
        {
            items = Global.tab0Items;
        }
        else if(selectTab == 1)
        {
            items = Global.tab1Items;
        }
        if(selectTab == 2)
        {
            items = Global.tab2Items;
        }
       
        if(items != null && items.Count > selectWare && selectWare >= 0)
        {
            // Eggs switch to the OpenEgg scene with the item as the argument; no gems or coupons
            // are deducted here.
            if(items[selectWare].type == Item.Type.Egg)
            {
                Game.ChangeScene("OpenEgg", 0f, true, new object[] { items[selectWare] });
            }
            else
            {
                PlayerInfo player = null;
                // The player is reloaded from the cache and replaces Global.Host; the purchase
                // goes ahead only if the read returns more than 0 and a non-null player.
                if(AnalogServer.ReadObjectFromCache<PlayerInfo>(out player) > 0 && player != null)
                {
                    Global.Host = player;
                    
                    // Funds are checked again against the base pice and the coupon cost; a
                    // shortfall returns before the message box is hidden.
                    if(Global.Host.gem < items[selectWare].pice || Global.Host.coupon < items[selectWare].coupon)
                    {
                        return;
                    }
                
                    int pice = items[selectWare].pice;

                    if(items[selectWare].type == Item.Type.Pet) 
                    {
                        // A pet is granted through GenPets(role.ID, 100) only if it is not already
                        // held and its role exists; a PlayerPrefs flag is then set to 1.
                        PetInfo info = Global.Host.holdPets.Find(pi => pi.roleID == (int)items[selectWare].userdata);
                        if(info == null && AssetLoader.Instance.roles.ContainsKey((int)items[selectWare].userdata))
                        {
                            Role role = AssetLoader.Instance.roles[(int)items[selectWare].userdata];
                            Global.Host.GenPets(role.ID, 100);

                            PlayerPrefs.SetInt("__THE_CROODS_GAME___NewPet", 1);
                        }
                    }
                    else if(items[selectWare].type == Item.Type.Meat)
                    {
                        // Meat and Win add userdata, truncated by the int cast, to hasMeatCount or
                        // to coupon.
                        Global.Host.hasMeatCount += (int)items[selectWare].userdata;
                    }
                    else if(items[selectWare].type == Item.Type.Win)
                    {
                        Global.Host.coupon += (int)items[selectWare].userdata;
                    }
                    else if(items[selectWare].type == Item.Type.Shield)//toolpackage
                    {
                         // Shield grants four fixed item ids, one of each, instead of the item's
                         // own id.
                         Global.Host.AddItem(108,1);
                         Global.Host.AddItem(113,1);
                         Global.Host.AddItem(114,1);
                         Global.Host.AddItem(115,1);

                    }
                    else
                    {
                        Global.Host.AddItem(items[selectWare].id, 1);
                        // The surcharge uses the wish count before the increment, e.g. pice 10
                        // with count 1 costs 15, the count becomes 2, and the next price is 20.
                        if(items[selectWare].type == Item.Type.MiniGameLimitedType)
                        {
                            pice += (int)(pice * Global.Host.usedWishingCount * 0.5f) ;
                            Global.Host.usedWishingCount++;
                        }
                    }
                    // Costs are deducted after the effects, the save time is stamped in local
                    // yyMMddHHmmss form, and the whole host is written back to the cache.
                    Global.Host.coupon -= items[selectWare].coupon;
                    Global.Host.gem -= pice ;
                    Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
                    AnalogServer.WriteObjectToCache(Global.Host);
                    //更新界面
                    UpdateWaresTable(selectTab);
                    UILabel gem = panel.FindChild("Gem").GetComponent<UILabel>();
                    gem.text = Global.Host.gem.ToString();

                    UILabel coupon = panel.FindChild("Coupon/Label").GetComponent<UILabel>();
                    coupon.text = Global.Host.coupon.ToString();

                    // For MiniGameLimitedType the price label is recomputed with the incremented
                    // wish count.
                    if(items[selectWare].type == Item.Type.MiniGameLimitedType)
                    {
                        UILabel pice2 = panel.FindChild("Infos/Button/Pice").GetComponent<UILabel>();
                        pice2.text = (items[selectWare].pice  + (int)(items[selectWare].pice * Global.Host.usedWishingCount * 0.5f)).ToString();
                    }
                }
            }
        }

        // Hides the confirmation box after a purchase or the egg scene change.
        LgMessageBox.Hide();
    }

    /// <summary>
    /// On the one platform value checked here, network reachability is tested first: offline shows
    /// a message, online opens a payment UI and renames it Payment_UI. Every other platform goes to
    /// the GemMall scene.
    /// </summary>
    private void OnBuyGem()
    {
        if(Global.InterPlatform == GCore.Platform.Baidu)
        {
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                LgMessageBox.Show("您的终端没有开启网络连接，将不能享受包月权益及其他活动优惠。", "", "");
            }
            else
            {
                string path = "Baidu_Pay_UI";
                GameObject ui = Game.OpenUI(path);

                ui.name = "Payment_UI";
            }
        }
        else
        {
            Game.ChangeScene("GemMall", 0f, true, new object[0]);
        }
    }

    /// <summary>
    /// Goes back to the scene recorded in Game.LastScene, or to Lobby when it is null or empty.
    /// </summary>
    private void OnClose()
    {
        if(String.IsNullOrEmpty(Game.LastScene))
        {
            Game.ChangeScene("Lobby", 0f, true, new object[0]);
        }
        else
        {
            Game.ChangeScene(Game.LastScene, 0f, true, new object[0]);
        }
    }
}
