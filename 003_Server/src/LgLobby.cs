/*
 * Builds the lobby screen in Start. It unlocks menu buttons by how many scenes the host has
 * passed, swaps sprites to their "ch_" versions for Chinese, lays out the level buttons on the
 * map, places friends' pictures, fills the item bar and fetches an announcement that Update then
 * scrolls. Most handlers only switch scenes, but the slot, guess-cup and PK handlers first check
 * network reachability and the lock state of the clicked control's parent button. ShowEnterBox is
 * static and reaches this component through the current scene's UI root, so it works only while
 * the lobby is loaded. It and the message box both turn finger gestures off while open.
 */
using UnityEngine;

public class LgLobby : MonoBehaviour
{
    /// <summary>
    /// Looked up again in Start and hidden there. ShowEnterBox shows it and OnCloseEntryBox hides
    /// it.
    /// </summary>
    public Transform enterBox;
    /// <summary>
    /// Map root holding the "node" + index anchors. InitLevelEnterPoint sets it, or
    /// InitFriendsLevel sets it lazily when called first.
    /// </summary>
    private Transform sceneRoot;

    /// <summary>
    /// Both stay null until OnAnnouncementResponse shows a panel, and Update scrolls nothing while
    /// either is null.
    /// </summary>
    private UIPanel annRoot;
    private UILabel annNode;

    void Start()
    {
        // Until a list arrives, each visit asks for the challengers the way a PK result does.
        if (Global.Challengers.Count == 0)
            Game.handle.OnUpdateArenaRank(string.Empty);

        // At quality level 0 the main camera's glow effect, if the camera has one, is turned off.
        if (QualitySettings.GetQualityLevel() == 0)
        {
            var glow = Camera.main.GetComponent<GlowEffect>();
            if (glow != null) glow.enabled = false;
        }

        // Lobby music is started only when the lobby is entered from a battle.
        if (Game.LastScene == "Battle")
            Game.PlaySound<Lobby>();

        // Turns gestures back on, since the enter box and message boxes switch them off while
        // shown.
        ActiveFinger(true);

        transform.FindChild("Camera/Anchor/Panel/SlotM").gameObject.SetActive(true);

        enterBox = transform.FindChild("Camera/Anchor/EnterBox");
        enterBox.gameObject.SetActive(false);

        // pig pen btn new tips
        var petNew = transform.FindChild("Camera/Anchor/Panel/LeftBar/PigpenBtn/New");
        // The tip shows only when the saved new-pet flag is positive and the host holds at least
        // two pets. ShowEnterBox checks only the flag.
        var newPet = PlayerPrefs.GetInt("__THE_CROODS_GAME___NewPet", 0);
        if (newPet > 0 && Global.Host.holdPets.Count > 1)
            petNew.gameObject.SetActive(true);
        else
            petNew.gameObject.SetActive(false);

        var giftNode = transform.FindChild("Camera/Anchor/Panel/GiftBtn");
        // The gift button is shown only until the setup gift has been received, and OnGift repeats
        // the check.
        ResetUIButton(giftNode, !Global.Host.isRecvSetupGift);

        var guessNode = transform.FindChild("Camera/Anchor/Panel/GuessBtn");
        ResetUIButton(guessNode, true);
        var button = guessNode.GetComponent<UIButton>();
        // The guess-cup button unlocks at 4 passed scenes. With 3 passed it stays disabled with
        // its Lock and Label showing, and OnEnterGuessCup plays the tip instead of opening the
        // scene.
        button.isEnabled = Global.Host.passScenes.Count >= 4;
        if (button.isEnabled)
        {
            guessNode.FindChild("Lock").gameObject.SetActive(false);
            guessNode.FindChild("Label").gameObject.SetActive(false);
        }

        // disable menu button
        var slotNode = transform.FindChild("Camera/Anchor/Panel/SlotM");
        ResetUIButton(slotNode, true);
        button = slotNode.GetComponent<UIButton>();
        // The slot button works the same way but needs 8 passed scenes.
        button.isEnabled = Global.Host.passScenes.Count >= 8;
        if (button.isEnabled)
        {
            slotNode.FindChild("Lock").gameObject.SetActive(false);
            slotNode.FindChild("Label").gameObject.SetActive(false);
        }

        // language of text in imagebutton
        var home = transform.FindChild("Camera/Anchor/Panel/LeftBar/HomeBtn");
        ResetImageButton(home);
        home = transform.FindChild("Camera/Anchor/Panel/LeftBar/PigpenBtn");
        ResetImageButton(home);
        home = transform.FindChild("Camera/Anchor/Panel/LeftBar/ScoreBtn");
        ResetImageButton(home);
        home = transform.FindChild("Camera/Anchor/Panel/LeftBar/ShopBtn");
        ResetImageButton(home);

        // Runs before InitFriendsLevel because it sets sceneRoot and places the anniu_01 buttons
        // whose picture node the friend code looks for.
        InitLevelEnterPoint();
        var hasAuth = PlayerPrefs.GetInt("__THE_CROODS_GAME__SinaAuth", 0);
        // Friend pictures are drawn only when the saved auth flag is 1 and the plugin reports the
        // auth as not expired.
        if (hasAuth == 1 && !AndroidNativePlugin.IsAuthExpires())
        {
            InitFriendsLevel();
        }
        InitItems();

        // The story runs until the EnterLobby guide phase is passed. After that, the
        // daily-attendance scene opens only when attendance is not yet done and NetTime.Code is 1.
        if (!RookieGuide.IsPass(RookieGuide.Phase.EnterLobby))
        {
            Story.StartScene();
        }
        else if (LgDailyAttendance.IsAttendance == false && NetTime.Code == 1)
        {
            Game.ChangeScene("DailyAttendance");
        }

        RookieGuide.Update(RookieGuide.Phase.EnterLobby);

        // The request is sent only while no announcement is stored. The reply comes back by method
        // name to OnAnnouncementResponse.
        if (string.IsNullOrEmpty(Global.Announcement))
        {
            HttpEx http = new HttpEx(this);
            string url = "http://203.0.113.10:8080/ServerPayment/getBulletinEditor" + "?version=" + CurrentBundleVersion.version
                + ";language=" + Global.Language;

            http.GET(url, "OnAnnouncementResponse");
        }

        // Product data is requested from the native plugin only on this platform, only with the
        // network reachable and only while the mall list is empty.
        if (Global.InterPlatform == GCore.Platform.Sohu &&
            Application.internetReachability != NetworkReachability.NotReachable &&
            LgGemMall.products.Count == 0)
        {
            AndroidNativePlugin.SohuProductsRequest();
        }
    }

    /// <summary>
    /// Shows or hides the button. When it is shown and the language is Chinese, the Background
    /// sprite name gets a "ch_" prefix, so "btn" becomes "ch_btn".
    /// </summary>
    void ResetUIButton(Transform btnNode, bool active)
    {
        btnNode.gameObject.SetActive(active);
        if (active)
        {
            var sprite = btnNode.FindChild("Background").GetComponent<UISprite>();
            if (Global.Language == GCore.Language.Chinese)
                sprite.spriteName = "ch_" + sprite.spriteName;
        }
    }

    /// <summary>
    /// For Chinese, switches the background and all three image-button states to "ch_" sprites,
    /// sizes the background to 74 by 100 and moves the button 16 units down. Other languages leave
    /// the button unchanged.
    /// </summary>
    void ResetImageButton(Transform btnNode)
    {
        var sprite = btnNode.FindChild("Background").GetComponent<UISprite>();
        if (Global.Language == GCore.Language.Chinese)
        {
            sprite.spriteName = "ch_" + sprite.spriteName;
            sprite.width = 74;
            sprite.height = 100;
            var imageButton = btnNode.GetComponent<UIImageButton>();
            imageButton.normalSprite = "ch_" + imageButton.normalSprite;
            imageButton.hoverSprite = "ch_" + imageButton.hoverSprite;
            imageButton.pressedSprite = "ch_" + imageButton.pressedSprite;
            btnNode.localPosition = new Vector3(btnNode.localPosition.x, btnNode.localPosition.y - 16, 0);
        }
    }

    void OnAnnouncementResponse(string result)
    {
        // Replies of five characters or fewer are ignored and leave any stored announcement in
        // place. The panel shows only when some announcement text exists.
        if (result.Length > 5)
            Global.Announcement = result;

        var ann = transform.FindChild("Camera/Anchor/Panel/Announcement");
        ann.gameObject.SetActive(!string.IsNullOrEmpty(Global.Announcement));

        if (ann.gameObject.activeSelf)
        {
            annRoot = ann.GetComponent<UIPanel>();
            annNode = ann.FindChild("Label").GetComponent<UILabel>();
            annNode.text = Global.Announcement;
            // The label starts at half the clip width, for example x = 200 for a 400-wide clip.
            // Update also resets it to this point.
            annNode.transform.localPosition = new Vector2(annRoot.clipRange.z * 0.5f, 0);
        }
    }

    void OnResponse(string result)
    {
    }

    /// <summary>
    /// Scrolls the announcement left at 30 units per second. With a 400-wide clip and a 600-wide
    /// label it moves from 200 until x passes -1000, which takes about 40 seconds, then jumps back
    /// to 200.
    /// </summary>
    void Update()
    {
        if (string.IsNullOrEmpty(Global.Announcement) == false && annNode != null && annRoot != null)
        {
            var nodeX = annNode.transform.localPosition.x;
            if (nodeX > -(annRoot.clipRange.z + annNode.width))
                annNode.transform.localPosition = new Vector3(nodeX - Time.deltaTime * 30, 0, 0);
            else
                annNode.transform.localPosition = new Vector2(annRoot.clipRange.z * 0.5f, 0);
        }
    }

    /// <summary>
    /// Node i holds level ID i + 1. count is the levelID of the last passScenes entry, not the
    /// highest, and the loop covers nodes 0 to count, so it reaches the node one past that level.
    /// </summary>
    void InitLevelEnterPoint()
    {
        sceneRoot = GameObject.Find("xuanguan/SceneRoot/root").transform;

        int count = 0;
        if (Global.Host.passScenes.Count > 0)
            count = Global.Host.passScenes[Global.Host.passScenes.Count - 1].levelID;

        for (int i = 0; i <= count; ++i)
        {
            Transform anchor = sceneRoot.FindChild("node" + i);
            if (anchor == null) continue;

            // A passed level gets an anniu_01 button in place of the node's first child, with the
            // stars from pass.star upward hidden. A pass with 1 star leaves only root/stars/0
            // visible.
            var pass = Global.Host.passScenes.Find(li => li.levelID == i + 1);
            if (pass != null)
            {
                DestroyImmediate(anchor.GetChild(0).gameObject);
                var go = Instantiate(Resources.Load("anniu_01")) as GameObject;
                go.name = "anniu_01";
                go.transform.parent = anchor;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = new Vector3(1, -1, 1);
                for (int j = pass.star; j < 3; ++j)
                    go.transform.FindChild("root/stars/" + j).gameObject.SetActive(false);
            }
            else
            {
                // Any unpassed node the loop reaches starts its scale tween.
                var spring = anchor.GetComponent<TweenScale>();
                spring.enabled = true;

                // An endless level gets an anniu_03 button. Its Text shows the frequency from the
                // pass entry matching the level's ID, or is hidden when no entry exists.
                if (Common.AssetLoader.Instance.levels[i].mode == Level.Mode.Endless)
                {
                    DestroyImmediate(anchor.GetChild(0).gameObject);
                    var go = Instantiate(Resources.Load("anniu_03")) as GameObject;
                    go.transform.parent = anchor;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = new Vector3(1, -1, 1);
                    var endlessPass = Global.Host.passScenes.Find(li => li.levelID == Common.AssetLoader.Instance.levels[i].ID);
                    if (endlessPass != null)
                    {
                        var info = go.transform.FindChild("Text").GetComponent<TextMesh>();
                        info.text = endlessPass.frequency.ToString();
                    }
                    else
                        go.transform.FindChild("Text").gameObject.SetActive(false);

                    // When this endless node is the last one, count grows so the following node is
                    // handled too. For example, a last passed levelID of 3 makes count 3, and an
                    // endless node 3 lets node 4 start its tween as well.
                    if (i == count)
                        ++count;
                }
            }
        }
    }

    /// <summary>
    /// Puts each friend's picture on node passedLevel and skips the owner. Only the first friend to
    /// reach a node is shown there, because a picture that is already active is left alone.
    /// </summary>
    public void InitFriendsLevel()
    {
        if (sceneRoot == null) sceneRoot = GameObject.Find("xuanguan/SceneRoot/root").transform;
        for (int i = 0; i < Global.Friends.Count; ++i)
        {
            if (Global.Friends[i] == Global.OwnerInfo)
                continue;

            var level = Global.Friends[i].passedLevel;

            // With node i holding level i + 1, a friend with passedLevel 3 appears on node3, which
            // is the level after their last one.
            var nodeRoot = sceneRoot.FindChild("node" + level + "/anniu_02");
            if (nodeRoot != null)
            {
                var headRoot = nodeRoot.FindChild("root");
                if (!headRoot.gameObject.activeSelf)
                {
                    headRoot.gameObject.SetActive(true);

                    var header = nodeRoot.FindChild("root/head/picture");
                    header.GetComponent<MeshRenderer>().material.mainTexture = Global.Friends[i].texture;
                }
            }
            else
            {
                // Without an anniu_02 button the picture is the anniu_01 one; a node with neither
                // (an endless button, or no node) shows no friend.
                nodeRoot = sceneRoot.FindChild("node" + level + "/anniu_01/picture");
                if (nodeRoot != null && !nodeRoot.gameObject.activeSelf)
                {
                    nodeRoot.gameObject.SetActive(true);
                    nodeRoot.GetComponent<MeshRenderer>().material.mainTexture = Global.Friends[i].texture;
                }
            }
        }
    }

    /// <summary>
    /// Fills Item0..Item4 in order with held items of the tool-bar types, then hides the unused
    /// slots. Such items past the fifth are not shown, as there are only 5 slots.
    /// </summary>
    void InitItems()
    {
        var bar = transform.FindChild("Camera/Anchor/Panel/RightBar");
        var tabButton = 0;
        // Stops once all five slots are filled or the held items run out.
        for (int i = 0; i < Global.Host.holdItems.Count && tabButton < 5; ++i)
        {
            var info = Global.Host.holdItems[i];

            // Held items with no table entry are skipped and use no slot.
            Item item = Common.AssetLoader.Instance.items.Find(it => it.id == info.id);
            if (item != null)
            {
                // This type filter and the loop order must match OnViewItem, which counts slots
                // the same way to map a click back to an item.
                if (item.type == Item.Type.Diamond ||
                    item.type == Item.Type.AutoAim ||
                    item.type == Item.Type.Shield ||
                    item.type == Item.Type.Feed ||
                    item.type == Item.Type.Icefreeze ||
                    item.type == Item.Type.MushroomSpeed)
                {
                    // then can add to tool bar
                    var btn = bar.FindChild("Item" + tabButton);
                    btn.gameObject.SetActive(true);
                    var sprite = btn.GetComponent<UISprite>();
                    sprite.spriteName = item.icon;
                    var count = btn.FindChild("Sprite/Label").GetComponent<UILabel>();
                    count.text = info.count.ToString();
                    ++tabButton;
                }
            }
        }

        // If 2 items were placed, Item2 to Item4 are hidden here.
        for (; tabButton < 5; ++tabButton)
        {
            var btn = bar.FindChild("Item" + tabButton);
            btn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing when the FingerGestures object or its component is missing.
    /// </summary>
    public static void ActiveFinger(bool enabled)
    {
        GameObject finger = GameObject.Find("FingerGestures");
        if (finger != null)
        {
            FingerGestures fgs = finger.GetComponentInChildren<FingerGestures>();
            if (fgs != null)
                fgs.enabled = enabled;
        }
    }

    void OnOpenShop()
    {
        Game.ChangeScene("Shop");
    }

    void OnOpenHunting()
    {
    }

    void OnOpenSystem()
    {
    }

    void OnOpenRanking()
    {
        Game.ChangeScene("Ranking");
    }

    void OnEnterOK()
    {
        // Guide progress is saved before the battle scene loads.
        RookieGuide.Save();
        Game.ChangeScene("Battle");
    }

    void OnHome()
    {
        Game.ChangeScene("Login");
    }

    void OnOpenPet()
    {
        Game.ChangeScene("Pigpen");
    }

    /// <summary>
    /// Re-enables the gestures that ShowEnterBox turned off, and closes the guide if the EnterLevel
    /// phase is not yet passed.
    /// </summary>
    void OnCloseEntryBox()
    {
        ActiveFinger(true);
        enterBox.gameObject.SetActive(false);

        if (!RookieGuide.IsPass(RookieGuide.Phase.EnterLevel))
            RookieGuide.Close();
    }

    /// <summary>
    /// Fills the level dialog for the level whose ID is level. It needs the lobby loaded, because
    /// it takes LgLobby from the current scene's UI root.
    /// </summary>
    public static void ShowEnterBox(int level)
    {
        RookieGuide.Save(RookieGuide.Phase.EnterLobby, true);

        var lobby = Game.CurrentScene.uiRoot.GetComponent<LgLobby>();
        var tableLevel = Common.AssetLoader.Instance.levels.Find(l => l.ID == level);

        ActiveFinger(false);
        lobby.enterBox.gameObject.SetActive(true);
        var ogreBg = lobby.enterBox.FindChild("background/ogre").GetComponent<UISprite>();

        var levelLabel = lobby.enterBox.FindChild("background/LevelId").GetComponent<UILabel>();
        levelLabel.text = tableLevel.name;
        var timeLabel = lobby.enterBox.FindChild("background/Time").GetComponent<UILabel>();
        // Klepto and Tutorial levels show the timer with a trailing quote and the ogre icon, and
        // Item2 stays visible only while the level is unpassed. Other modes show a fixed sprite
        // and an infinite timer.
        if (tableLevel.mode == Level.Mode.Klepto || tableLevel.mode == Level.Mode.Tutorial)
        {
            timeLabel.text = tableLevel.timer.ToString() + "\"";
            var role = Common.AssetLoader.Instance.roles[tableLevel.ogreID];
            ogreBg.spriteName = role.icon;

            var item = lobby.enterBox.FindChild("background/Item1").GetComponent<UISprite>();
            item.spriteName = role.icon;
            var label = lobby.enterBox.FindChild("background/Item2");
            var pass = Global.Host.passScenes.Find(li => li.levelID == level);
            label.gameObject.SetActive(pass == null);
        }
        else
        {
            var item = lobby.enterBox.FindChild("background/Item1").GetComponent<UISprite>();
            item.spriteName = "sd_7_2_2";
            lobby.enterBox.FindChild("background/Item2").gameObject.SetActive(false);
            ogreBg.spriteName = "all_pets";
            timeLabel.text = "∞\"";
        }

        // Each usedPets entry above 0 is a pet id looked up among the held pets. Hunger 45 sets
        // the slider to 0.45 and the label to "45%". Entries of 0 hide their slot.
        for (int i = 0; i < Global.Host.usedPets.Length; ++i)
        {
            var petNode = lobby.enterBox.FindChild("background/MyPets/pet" + i);
            if (Global.Host.usedPets[i] > 0)
            {
                petNode.gameObject.SetActive(true);
                var pi = Global.Host.FindFormHoldPets(Global.Host.usedPets[i]);
                var role = Common.AssetLoader.Instance.roles[(int)pi.roleID];
                var head = petNode.GetComponent<UISprite>();
                head.spriteName = role.icon;
                var bar = petNode.FindChild("HungerBar").GetComponent<UISlider>();
                bar.value = pi.hunger / 100f;
                var value = petNode.FindChild("HungerBar/Label").GetComponent<UILabel>();
                value.text = pi.hunger.ToString() + "%";
                LgPigpen.UpdateLevelStar(pi, petNode.FindChild("HungerBar/Level"));
            }
            else
                petNode.gameObject.SetActive(false);
        }

        // The earned star count picks how many star objects show. With 2 stars, Star0 and Star1
        // show and Star2 is hidden.
        int star = 0;
            var info = Global.Host.passScenes.Find(li => li.levelID == level);
            if (info != null)
                star = info.star;

        for (int i = 0; i < star; ++i)
        {
            Transform s = lobby.enterBox.FindChild("background/Star" + i);
            s.gameObject.SetActive(true);
        }

        // unused stars
        for (int i = star; i < 3; ++i)
        {
            Transform s = lobby.enterBox.FindChild("background/Star" + i);
            s.gameObject.SetActive(false);
        }

        // pig pen btn new tips
        var petNew = lobby.enterBox.FindChild("background/ChangeChar/New");
        var newPet = PlayerPrefs.GetInt("__THE_CROODS_GAME___NewPet", 0);
        if (newPet > 0)
            petNew.gameObject.SetActive(true);
        else
            petNew.gameObject.SetActive(false);

        // The chosen level is stored globally before the guide advances, and OnEnterOK then loads
        // the battle.
        Global.WillEnter = level;
        RookieGuide.Update(RookieGuide.Phase.EnterLevel);
    }

    void OnGift()
    {
        // Same check Start uses when deciding whether to show the gift button.
        if (Global.Host.isRecvSetupGift) return;

        Game.ChangeScene("GiftBox");
    }

    public void OnViewItem()
    {
        // Button names are "Item" plus the slot index, so skipping the first four characters gives
        // the index: "Item3" gives 3.
        int idx = int.Parse(UIButton.current.gameObject.name.Substring(4));

        int last = -1;
        for (int i = 0; i < Global.Host.holdItems.Count; ++i)
        {
            var info = Global.Host.holdItems[i];
            Item item = Common.AssetLoader.Instance.items.Find(it => it.id == info.id);
            if (item != null)
            {
                if (item.type == Item.Type.Diamond ||
                    item.type == Item.Type.AutoAim ||
                    item.type == Item.Type.Shield ||
                    item.type == Item.Type.Feed ||
                    item.type == Item.Type.Icefreeze ||
                    item.type == Item.Type.MushroomSpeed)
                {
                    // last counts filtered items in InitItems order, so it equals the slot index
                    // where that item is shown.
                    ++last;
                    if (idx == last)
                    {
                        // 如果有，显示提示消息
                        LgMessageBox.Show(
                            "【[FF0000]" + NGUITools.L(item.name) + "[-]】" + NGUITools.L(item.tips),
                            string.Empty, string.Empty);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Offline, shows a message. Online, the ad call comes first, then the clicked control's parent
    /// button decides: no button or an enabled one opens the scene, and a disabled one restarts its
    /// Tips scale tween.
    /// </summary>
    public void OnEnterSlotMac()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            LgMessageBox.Show("您的终端没有开启网络连接。", string.Empty, string.Empty);
        else
        {
            Game.ShowAds();

            var btn = UIButton.current.transform.parent.GetComponent<UIButton>();
            if (btn == null || btn.isEnabled)
            {
                Game.ChangeScene("SlotMac");
            }
            else
            {
                var tips = btn.transform.FindChild("Tips");
                tips.gameObject.SetActive(true);
                var ts = tips.GetComponent<TweenScale>();
                ts.Reset();
                ts.PlayForward();
            }
        }
    }

    /// <summary>
    /// Same flow as OnEnterSlotMac, but opens the guess-cup scene.
    /// </summary>
    public void OnEnterGuessCup()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            LgMessageBox.Show("您的终端没有开启网络连接。", string.Empty, string.Empty);
        else
        {
            Game.ShowAds();

            var btn = UIButton.current.transform.parent.GetComponent<UIButton>();
            if (btn == null || btn.isEnabled)
                Game.ChangeScene("GuessCup");
            else
            {
                var tips = btn.transform.FindChild("Tips");
                tips.gameObject.SetActive(true);
                var ts = tips.GetComponent<TweenScale>();
                ts.Reset();
                ts.PlayForward();
            }
        }
    }

    /// <summary>
    /// No ad is shown here. The room opens only once Global.Challengers has entries, which is the
    /// list Start asks for when it is empty.
    /// </summary>
    public void OnEnterPkRoom()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            LgMessageBox.Show("您的终端没有开启网络连接。", string.Empty, string.Empty);
        else
        {
            var btn = UIButton.current.transform.parent.GetComponent<UIButton>();
            if (btn == null || btn.isEnabled)
            {
                if (Global.Challengers.Count > 0)
                {
                    Game.ChangeScene("Challenge");
                }
                else
                {
                    LgMessageBox.Show("网络连接中，请稍后再试。", string.Empty, string.Empty);
                }
            }
            else
            {
                var tips = btn.transform.FindChild("Tips");
                tips.gameObject.SetActive(true);
                var ts = tips.GetComponent<TweenScale>();
                ts.Reset();
                ts.PlayForward();
            }
        }
    }

    public void OnOpenStarLvlAward()
    {
        Game.ChangeScene("FullStarAward");
    }

    public void OnOpenFirstPay()
    {
        // A value of 2 or more keeps the first-charge scene closed.
        if (Global.Host.rechargedGift >= 2) return;
        Game.ChangeScene("FirstCharge");
    }
}
