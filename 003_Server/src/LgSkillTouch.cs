/*
 * Drives the battle HUD's skill and item buttons. Start fills the item slots, the buff slots and
 * the skill buttons, and builds one Cooldown entry per skill and per item; while the phase is
 * Running, Update drains item timers and redraws the skill MP gauges. A tap fires a skill or item,
 * or, when a skill slot is locked or an item is out of stock, pauses the battle and opens an
 * LgMessageBox whose named callbacks buy or unlock with gems. Each purchase, use and unlock
 * reloads PlayerInfo from AnalogServer's cache, edits it, writes it back and replaces Global.Host.
 * currentBuyItem and unlockSlot carry the pending choice from the prompt to its callback.
 */
using UnityEngine;
using Common;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 技能按钮和道具按钮控制
/// </summary>
public class LgSkillTouch : MonoBehaviour
{
    /// <summary>
    /// Item type waiting for a buy prompt to be confirmed; OnBuyResponse and OnRecharge read it,
    /// and None means no item purchase is pending.
    /// </summary>
    [HideInInspector]
    public Item.Type currentBuyItem = Item.Type.None;
    /// <summary>
    /// Skill slot index (0 or 1) waiting for an unlock confirmation, or -1 when no unlock is
    /// pending.
    /// </summary>
    public int unlockSlot = -1;
    /// <summary>
    /// Gem price of unlocking a slot. It is static, so all instances share it, and UnlockSkillSlot
    /// recomputes it before each prompt.
    /// </summary>
    public static int UnlockSlotPice = 50;
    /// <summary>
    /// One gauge on a skill or item button. Skill entries keep itemId -1 and use value as the MP
    /// cost; item entries use value as the seconds left and initValue as the full cooldown.
    /// </summary>
    public class Cooldown
    {
        public UISprite img;
        public float value;
        public float initValue;
        public int itemId = -1;
        public bool Enable
        {
            // An item is usable once its remaining time reaches zero or below; entries start at 0,
            // so a fresh item is ready.
            get { return value <= 0; }
        }
        public void Reset()
        {
            value = initValue;
        }
    }
    public const int ItemTipTime = 5;
    /// <summary>
    /// Holds both the skill gauges added by OnInitSkill and the item gauges added by UpdateItemCD,
    /// at most one per item id.
    /// </summary>
    public List<Cooldown> cooldowns = new List<Cooldown>();
    LgBattle battle;
    /// <summary>
    /// Count of held time potions, refreshed by OnInitItemsUI; when it is zero, OnShowPromptUseItem
    /// offers a purchase.
    /// </summary>
    int holdTimerItem;
    /// <summary>
    /// Count of held wishing potions, recorded only in Rookie mode; OnTipBuyWishWater offers one
    /// only when this is zero or less.
    /// </summary>
    public int holdWishingItem;

    /// <summary>
    /// Returns the first entry with this item id, or null; an id of -1 would match a skill gauge.
    /// </summary>
    Cooldown GetCooldownByItem(int id)
    {
        return cooldowns.Find(c => c.itemId == id);
    }

    /// <summary>
    /// Runs as a coroutine so that the LgBattle lookup and the wishing-potion tip happen after the
    /// end of the first frame; Update does nothing until battle is set.
    /// </summary>
    IEnumerator Start()
    {
        OnInitItemsUI();
        OnInitItems();
        OnInitSkill();
        yield return new WaitForEndOfFrame();
        battle = transform.GetComponent<LgBattle>();
        OnTipBuyWishWater();
    }

    void OnTipBuyWishWater()
    {
        // Offers the potion only on a level with no wins and at least three failures, so 0 wins
        // and 3 failures triggers it and 2 failures does not.
        var cr = Global.Host.combatRecord.Find(g => g.levelId == Global.WillEnter);
        if (cr != null && cr.victoryCount == 0 && cr.failedCount > 2 && holdWishingItem <= 0)
        {
            // Pauses the battle until OnBuyWishingItem or OnCancelBuy resumes it.
            Battle.CurrentPhase = Battle.Phase.Pause;
            currentBuyItem = Item.Type.WishingItem;
            LgMessageBox.Show("是否购买[ff0000]许愿药水[-]，它可以让您直接通过此关卡", "OnBuyWishingItem", "OnCancelBuy");
        }
    }

    void Update()
    {
        // Gauges freeze while the battle is paused, because both the MP redraw and the item
        // countdown live in OnUpdateSkillCD.
        if (battle != null && Battle.CurrentPhase == Battle.Phase.Running)
        {
            OnUpdateSkillCD();
        }
    }

    public void OnTapSkill()
    {
        // Button names look like "sk_N"; the digits after the third character pick the button.
        int index = int.Parse(UIButton.current.name.Substring(3));
        int skillIndex = 0;
        int actorIndex = 1;
        // sk_2 fires actor 0 with no slot check, sk_3 uses slot 1 and actor 2, and any other
        // button (sk_1) uses slot 0 and actor 1, matching the layout built by OnInitSkill.
        if (index == 2)
        {
            actorIndex = 0;
            skillIndex = -1;
        }
        else if (index == 3)
        {
            skillIndex = 1;
            actorIndex = 2;
        }
        // A locked slot, with a skillSlot value of 0 or below, opens the unlock prompt instead of
        // firing.
        if (skillIndex == -1 || Global.Host.skillSlot[skillIndex] > 0)
        {
            Actor act = ActorManager.Get(actorIndex);
            if (act != null && !act.ai.IsPrey)
            {
                act.OnFire();
                // On level 1 with at most two actors, the first skill tap ends the rookie guide
                // and restores normal time speed.
                if (Global.WillEnter == 1 && ActorManager.Count <= 2)
                {
                    RookieGuide.Close();
                    Battle.TimeScale = 1;
                }
            }
        }
        else
        {
            UnlockSkillSlot(skillIndex);
        }
    }

    public void OnTapItems()
    {
        int id = int.Parse(UIButton.current.name.Substring(3));
        // OnInitItemsUI attaches this UserData and stores the slot's item id and type in it.
        UserData ud = UIButton.current.gameObject.GetComponent<UserData>();
        if (ud != null)
        {
            int itId = (int)ud.param["id"];
            ItemInfo item = Global.Host.FindItem(itId);
            if (item != null && item.count > 0)
            {
                var cd = GetCooldownByItem(itId);

                // && binds before ||, so the item fires when it has no cooldown entry or when its
                // cooldown has run out.
                if (cd != null && cd.Enable || cd == null)
                {
                    // Stock is spent and the cooldown restarted only when firing succeeds; a
                    // wishing potion aimed at an actor that is already dead returns false.
                    if (OnFiringItem((int)item.id))
                    {
                        if (cd != null)
                        {
                            cd.Reset();
                        }
                        UpdateItemsCount(item);
                        // Rebuilding the slots refreshes the count label, and items may shift
                        // slots when one runs out.
                        OnInitItemsUI();
                    }
                }
            }
            else
            {
                // The item is out of stock, so its type is stored in LgMessageBox.param for
                // OnBuyItemOnly to read back after confirmation.
                Item.Type type = (Item.Type)ud.param["type"];
                Item _item = AssetLoader.Instance.items.Find(it => it.type == type);
                if (_item != null)
                {
                    Battle.CurrentPhase = Battle.Phase.Pause;
                    string tips = NGUITools.L("是否购买") + " [ff0000]" + NGUITools.L(_item.name) + "[-] " + NGUITools.L(_item.tips);
                    LgMessageBox.param["type"] = type;
                    LgMessageBox.Show(tips, "OnBuyItemOnly", "OnCancelBuy");
                }
            }
        }
    }

    /// <summary>
    /// Buys one item into the inventory without using it.
    /// </summary>
    void OnBuyItemOnly()
    {
        if (LgMessageBox.param.ContainsKey("type"))
        {
            Item.Type type = (Item.Type)LgMessageBox.param["type"];
            OnBuyItem(type, false);
        }
    }

    /// <summary>
    /// Reloads the cached PlayerInfo, removes one of the item and writes it back with a
    /// yyMMddHHmmss save stamp; if the cache read returns 0 or less, nothing changes.
    /// </summary>
    void UpdateItemsCount(ItemInfo item)
    {
        PlayerInfo pi;
        if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out pi) > 0)
        {
            Global.Host = pi;
            Global.Host.AddItem((int)item.id, -1);
            Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
            AnalogServer.WriteObjectToCache(Global.Host);
        }
    }

    void OnUpdateSkillCD()
    {
        for (int i = 0; i < cooldowns.Count; i++)
        {
            // Skill gauge: value holds the MP cost, so with a cost of 40 and 10 MP the cover is 1
            // - 10/40 = 0.75, and it empties as MP reaches the cost.
            if (cooldowns[i].itemId == -1)//mp
            {
                cooldowns[i].img.fillAmount = 1 - LgBattle.playerCurMP / cooldowns[i].value;
            }
            else if (cooldowns[i].value > 0)
            {
                // Item countdown: a 10 s time potion with 4 s left shows 0.4 of the cover, and the
                // countdown stops once value drops to zero or below.
                cooldowns[i].value -= Time.deltaTime;
                cooldowns[i].img.fillAmount = cooldowns[i].value / cooldowns[i].initValue;
            }

        }
    }

    void OnInitSkill()
    {
        Transform skills = transform.FindChild("Camera/Anchor/Panel/Skill");
        // Loop index i follows usedPets and the actor order: pet 0 sits on sk_2 with no slot lock,
        // pet 1 on sk_1 guarded by slot 0, and pet 2 on sk_3 guarded by slot 1.
        for (int i = 0; i < 3; i++)
        {
            int si = -1;
            int skPos = 2;
            if (i == 1)
            {
                skPos = 1;
                si = 0;
            }
            else if (i == 2)
            {
                skPos = 3;
                si = 1;
            }

            int uid = Global.Host.usedPets[i];
            // A uid of 0 or less means no pet in that position, so its button is hidden.
            if (uid > 0)
            {
                PetInfo pet = Global.Host.FindFormHoldPets(uid);
                if (pet != null)
                {
                    Role role = AssetLoader.Instance.roles[(int)pet.roleID];
                    int skId = role.trigrSkill;
                    UISprite icon = skills.FindChild("sk_" + skPos).GetComponent<UISprite>();
                    icon.spriteName = AssetLoader.Instance.skills[skId].icon;
                    Cooldown cd = new Cooldown();
                    cd.img = skills.FindChild("sk_" + skPos + "/cd").GetComponent<UISprite>();
                    // The MP cost is stored as the gauge value, and itemId stays -1; that is how
                    // OnUpdateSkillCD tells skill gauges from item gauges.
                    cd.value = Actor.CaleConsumeMP(role, pet);

                    if (si != -1)
                    {
                        // The lock overlay shows while the slot value is 0 or less.
                        skills.FindChild("sk_" + skPos + "/lock").gameObject.SetActive(Global.Host.skillSlot[si] <= 0);
                    }
                    cooldowns.Add(cd);
                }
            }
            else
            {
                skills.FindChild("sk_" + skPos).gameObject.SetActive(false);
            }
        }
    }

    void OnInitItemsUI()
    {
        // Records the types already shown so that the placeholder pass below does not repeat them.
        List<Item.Type> itemsTypes = new List<Item.Type>();
        Transform holdItems = transform.FindChild("Camera/Anchor/Panel/Items");
        int holdCount = 0;
        for (int i = 0; i < Global.Host.holdItems.Count; i++)
        {
            ItemInfo info = Global.Host.holdItems[i];
            Item _item = AssetLoader.Instance.items.Find(it => it.id == info.id);
            // Only these six types get a slot; other held items are skipped and use no slot
            // number.
            if (_item != null && (_item.type == Item.Type.TimeItem
                || _item.type == Item.Type.Expgain || _item.type == Item.Type.ShowRole
                || _item.type == Item.Type.Coingain || _item.type == Item.Type.Rebirth || _item.type == Item.Type.WishingItem))
            {

                // Slots are filled in order, it_1, it_2 and so on, as matching held items are
                // found.
                Transform item = holdItems.FindChild("it_" + (holdCount + 1));
                UISprite icon = item.GetComponent<UISprite>();
                icon.spriteName = _item.icon;
                icon.color = Color.white;
                UserData ud = item.gameObject.GetComponent<UserData>();
                if (ud == null)
                {
                    ud = item.gameObject.AddComponent<UserData>();
                }
                ud.param["id"] = _item.id;
                ud.param["type"] = _item.type;
                UpdateItemCD(_item, item);

                item.FindChild("Sprite").gameObject.SetActive(true);
                UILabel itemLable = item.FindChild("Sprite/Label").GetComponent<UILabel>();
                itemLable.enabled = true;
                itemLable.text = info.count.ToString();
                itemsTypes.Add(_item.type);
                // Wishing potions are counted only in Rookie mode, while time potions are counted
                // in every mode.
                if (LgBattle.currentLevel.mode == Level.Mode.Rookie)
                {
                    if (_item.type == Item.Type.TimeItem)
                    {
                        holdTimerItem = info.count;
                    }
                    else if (_item.type == Item.Type.WishingItem)
                    {
                        holdWishingItem = info.count;
                    }
                }
                else if (_item.type == Item.Type.TimeItem)
                {
                    holdTimerItem = info.count;
                }
                holdCount++;
            }
        }
        Item.Type[] totalItemType = new Item.Type[] { Item.Type.TimeItem, Item.Type.Coingain, Item.Type.Expgain, Item.Type.Rebirth, Item.Type.WishingItem };
        // The remaining slots, up to five in total, show greyed-out items the player lacks so that
        // tapping them offers a purchase; ShowRole gets no placeholder.
        for (int i = 0; i < 5 && holdCount < 5; i++)
        {
            var itType = totalItemType[i];
            if (!itemsTypes.Contains(itType))
            {
                Item item_ = AssetLoader.Instance.items.Find(it => it.type == itType);
                if (item_ != null)
                {
                    Transform item = holdItems.FindChild("it_" + (holdCount + 1));
                    UISprite icon = item.GetComponent<UISprite>();
                    icon.spriteName = item_.icon;
                    float value = 144.0f / 255.0f;
                    icon.color = new Color(value, value, value, 188.0f / 255.0f);
                    UpdateItemCD(item_, item);
                    UserData ud = item.gameObject.GetComponent<UserData>();
                    if (ud == null)
                    {
                        ud = item.gameObject.AddComponent<UserData>();
                    }
                    ud.param["type"] = itType;
                    ud.param["id"] = item_.id;

                    // Hides the count badge, since none of this item is held.
                    item.FindChild("Sprite").gameObject.SetActive(false);
                    holdCount++;
                }
            }
        }
    }

    /// <summary>
    /// Reuses the existing entry for the item id so a running cooldown survives a UI rebuild; only
    /// the cover sprite is rebound, because the item may now sit in a different slot.
    /// </summary>
    void UpdateItemCD(Item item, Transform itemNode)
    {
        Cooldown cd = GetCooldownByItem(item.id);
        if (cd == null)
        {
            cd = new Cooldown();
            cd.img = itemNode.FindChild("cd").GetComponent<UISprite>();
            cd.value = 0;
            cd.itemId = item.id;
            cooldowns.Add(cd);
        }
        else
        {
            cd.img = itemNode.FindChild("cd").GetComponent<UISprite>();
            cd.img.fillAmount = cd.value / cd.initValue;
        }
        // Time and wishing potions have fixed cooldowns of 10 and 30 seconds; other items take the
        // cooldown of the skill whose index is stored in item.userdata.
        if (item.type == Item.Type.TimeItem)
        {
            cd.initValue = 10;
        }
        else if (item.type == Item.Type.WishingItem)
        {
            cd.initValue = 30;
        }
        else
        {
            cd.initValue = AssetLoader.Instance.skills[(int)item.userdata].cooldown;
        }
    }

    void OnInitItems()
    {
        Transform buffs = transform.FindChild("Camera/Anchor/Panel/Buffs");
        int t = 0;
        // Only Endless mode shows the HpUp and AtkDef buff slots, both with a count of 0; setting
        // t to 2 skips the hiding loop, and in other modes both Item0 and Item1 are hidden.
        if (LgBattle.currentLevel.mode == Level.Mode.Endless)
        {
            Item i = AssetLoader.Instance.items.Find(it => it.type == Item.Type.HpUp);
            SetItemCount(buffs, 0, i.icon, 0);
            i = AssetLoader.Instance.items.Find(it => it.type == Item.Type.AtkDef);
            SetItemCount(buffs, 1, i.icon, 0);

            t = 2;
        }
        for (; t < 2; t++)
        {
            buffs.FindChild("Item" + t).gameObject.SetActive(false);
        }
    }
    void SetItemCount(Transform rightMenu, int index, string texture, int count)
    {
        Transform item = rightMenu.FindChild("Item" + index);
        item.gameObject.SetActive(true);
        UISprite icon = item.GetComponent<UISprite>();
        icon.spriteName = texture;
        UILabel itemLable = item.FindChild("Sprite/Label").GetComponent<UILabel>();
        itemLable.text = count.ToString();
    }

    /// <summary>
    /// Rebirth, coin-gain and exp-gain items fire the NaturalGenerator entry in item.userdata and
    /// return true; other types go to the type overload, and an unknown id also returns true.
    /// </summary>
    bool OnFiringItem(int itemId)
    {
        Item item = AssetLoader.Instance.items.Find(it => it.id == itemId);
        if (item != null)
        {
            if (item.type == Item.Type.Rebirth || item.type == Item.Type.Coingain || item.type == Item.Type.Expgain)
            {
                NaturalGenerator.Fire((int)item.userdata);
            }
            else
            {
                return OnFiringItem(item.type);
            }
        }
        return true;
    }

    bool OnFiringItem(Item.Type itemType)
    {
        // Cancels any running ShowItemTools coroutine by name.
        StopCoroutine("ShowItemTools");
        if (itemType == Item.Type.TimeItem)
        {
            // Adds 20 seconds and clears readyToEnd so OnShowPromptUseItem can prompt again when
            // time next runs low; the cave spawned with that prompt is removed.
            battle.timer += 20f;
            battle.readyToEnd = false;
            ObstacleGenerator.DestroyCave();
        }
        else if (itemType == Item.Type.WishingItem)
        {
            // Kills actor 3 with the Dianji effect attached to it; if that actor is already dead
            // the method returns false, so no stock is spent.
            Actor actor = ActorManager.Get(3);
            if (!actor.IsDead)
            {
                GameObject eff = Instantiate(Resources.Load("Dianji")) as GameObject;
                Helper.Bind(actor.gameObject, "eff", eff);
                actor.OnDead();
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Only waits ItemTipTime (5) seconds.
    /// </summary>
    public IEnumerator ShowItemTools(Item.Type itemType)
    {
        yield return new WaitForSeconds(ItemTipTime);
    }

    /// <summary>
    /// Called with the remaining time; readyToEnd latches so the prompt shows once per low-time
    /// period, at 3 s or less, and only when no time potion is held.
    /// </summary>
    public void OnShowPromptUseItem(float timer)
    {
        if (timer <= 3 && !battle.readyToEnd)
        {
            battle.readyToEnd = true;
            if (holdTimerItem <= 0)
            {
                Battle.CurrentPhase = Battle.Phase.Pause;
                currentBuyItem = Item.Type.TimeItem;
                ObstacleGenerator.SpawnCave();
                LgMessageBox.Show("是否购买[ff0000]时间药水[-]，它可以为您延长游戏时间", "OnBuyTimeItem", "OnCancelBuy");
            }
        }
    }

    public void OnClosePromptUseItem()
    {

    }

    void OnBuyWishingItem()
    {
        OnBuyItem(Item.Type.WishingItem, true);
    }

    void OnBuyTimeItem()
    {
        OnBuyItem(Item.Type.TimeItem, true);
    }

    /// <summary>
    /// "1" confirms: a pending item is bought and used at once, otherwise a pending slot unlock is
    /// confirmed; any other answer cancels.
    /// </summary>
    void OnBuyResponse(string r)
    {
        if ("1" == r)
        {
            if (currentBuyItem != Item.Type.None)
            {
                OnBuyItem(currentBuyItem, true);
            }
            else if (unlockSlot >= 0)
            {
                OnOKUnlockSlot();
            }
            currentBuyItem = Item.Type.None;
        }
        else
        {
            OnCancelBuy();
        }
    }

    /// <summary>
    /// Pauses first; when offline, only an information dialog is shown and unlockSlot stays unset.
    /// </summary>
    void UnlockSkillSlot(int index)
    {
        Battle.CurrentPhase = Battle.Phase.Pause;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            LgMessageBox.ShowSingleDialog("您的终端没有开启网络连接，将不能享受包月权益及其他活动优惠。", "OnCancelUnlock");
        }
        else
        {
            unlockSlot = index;
            // The first slot costs 50 gems; once either slot is open, the other costs 100.
            if (Global.Host.skillSlot[0] > 0 || Global.Host.skillSlot[1] > 0)
            {
                UnlockSlotPice = 100;
            }
            else
            {
                UnlockSlotPice = 50;
            }
            LgMessageBox.Show("花费 " + UnlockSlotPice + " 个钻石，解锁技能槽", "OnOKUnlockSlot", "OnCancelUnlock");
        }
    }

    void OnOKUnlockSlot()
    {
        // The gem check uses the in-memory Global.Host before the cached copy is reloaded; when
        // gems are short, unlockSlot is kept, so a later confirmation still knows which slot to
        // open.
        if (Global.Host.gem >= UnlockSlotPice)
        {
            PlayerInfo pi;
            // Only slots 0 and 1 exist; slot 0 maps to sk_1 and slot 1 to sk_3, as in OnInitSkill.
            if (unlockSlot >= 0 && unlockSlot < 2 && AnalogServer.ReadObjectFromCache<PlayerInfo>(out pi) > 0)
            {
                Global.Host = pi;
                Global.Host.gem -= UnlockSlotPice;
                Global.Host.skillSlot[unlockSlot] = 1;
                Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
                AnalogServer.WriteObjectToCache(Global.Host);
                int skPos = 0;
                if (unlockSlot == 0)
                {
                    skPos = 1;
                }
                else
                {
                    skPos = 3;
                }
                transform.FindChild("Camera/Anchor/Panel/Skill/sk_" + skPos + "/lock").gameObject.SetActive(false);
            }
            unlockSlot = -1;
            // Returns to whatever phase came before the pause.
            Battle.CurrentPhase = Battle.LastPhase;
            LgMessageBox.Hide();
        }
        else
        {
            LgMessageBox.Show("钻石不足，请充值", "OnUnlockRecharge", "OnCancelUnlock");
        }
    }
    void OnCancelUnlock()
    {
        Battle.CurrentPhase = Battle.LastPhase;
        unlockSlot = -1;
        LgMessageBox.Hide();
    }
    void OnUnlockRecharge()
    {
        LgMessageBox.Hide();
        // Pays the current unlock price through LgPayment.
        LgPayment.Buy(UnlockSlotPice);
    }

    void OnBuyItem(Item.Type type, bool firing)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            LgMessageBox.ShowSingleDialog("您的终端没有开启网络连接，将不能享受包月权益及其他活动优惠。", "OnCancelBuy");
        }
        else
        {
            Item item = AssetLoader.Instance.items.Find(tm => tm.type == type);
            if (item != null)
            {
                int price = item.pice;
                if (type == Item.Type.WishingItem)
                {
                    // Wishing potions add 50% of the base price for each earlier use, truncated: a
                    // base of 20 with 3 uses gives 20 + (int)(20 * 3 * 0.5) = 50.
                    price += (int)(price * Global.Host.usedWishingCount * 0.5f);
                }
                if (Global.Host.gem >= price)
                {
                    PlayerInfo pi;
                    if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out pi) > 0)
                    {
                        Global.Host = pi;
                        Global.Host.gem -= price;
                        // With firing true, the item is used on the spot rather than stored, so
                        // only the gems change.
                        if (!firing)
                        {
                            Global.Host.AddItem(item.id, 1);
                        }
                        if (type == Item.Type.WishingItem)
                        {
                            Global.Host.usedWishingCount++;
                        }
                        Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
                        AnalogServer.WriteObjectToCache(Global.Host);
                    }
                    // Resumes to Waitting if the battle had not started before the prompt,
                    // otherwise to Running.
                    if (Battle.LastPhase == Battle.Phase.None)
                    {
                        Battle.CurrentPhase = Battle.Phase.Waitting;
                    }
                    else
                    {
                        Battle.CurrentPhase = Battle.Phase.Running;
                    }
                    if (firing)
                    {
                        OnFiringItem(type);
                    }
                    else
                    {
                        OnInitItemsUI();
                    }
                    LgMessageBox.Hide();
                }
                else
                {
                    // Remembers the type so that OnRecharge knows which item to pay for.
                    currentBuyItem = type;
                    LgMessageBox.Show("钻石不足，请充值", "OnRecharge", "OnCancelBuy");
                }
            }
            else
            {
                // An unknown type just closes the prompt and resumes the battle.
                if (Battle.LastPhase == Battle.Phase.None)
                {
                    Battle.CurrentPhase = Battle.Phase.Waitting;
                }
                else
                {
                    Battle.CurrentPhase = Battle.Phase.Running;
                }
                LgMessageBox.Hide();
            }
        }
    }

    void OnRecharge()
    {
        // Pays for the pending item through LgPayment; if no known item type is pending, this
        // falls back to cancelling.
        Item item = AssetLoader.Instance.items.Find(tm => tm.type == currentBuyItem);
        if (item != null)
        {
            LgMessageBox.Hide();
            LgPayment.BuyItem(item.id);
        }
        else
        {
            OnCancelBuy();
        }
    }

    /// <summary>
    /// Each cancel callback for a purchase ends here: the battle resumes the same way as after a
    /// purchase and the pending item is dropped.
    /// </summary>
    void OnCancelBuy()
    {
        LgMessageBox.Hide();
        if (Battle.LastPhase == Battle.Phase.None)
        {
            Battle.CurrentPhase = Battle.Phase.Waitting;
        }
        else
        {
            Battle.CurrentPhase = Battle.Phase.Running;
        }
        currentBuyItem = Item.Type.None;
    }
}
