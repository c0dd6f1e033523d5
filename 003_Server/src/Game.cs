/*
 * Runs the game's single persistent controller: it registers every screen object under its class
 * name, switches between them through a coroutine that can show a loading overlay until the new
 * screen reports it is loaded, and keeps one looping background track alive across scene loads. It
 * also routes the Escape key as a back button and opens or closes UI prefabs under the active
 * screen's anchor. It parses the '$'-field, ';'-record text replies for the owner, friends,
 * challengers and arena rank into the shared lists on Global, then tells the open screen to
 * refresh. Most static members go through handle, so Start must have run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Common;

/// <summary>
/// Only the first instance survives; its static handle is what every static member here
/// dereferences.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// The one looping background track; PlaySound and StopBackgroundAudio destroy its GameObject
    /// before replacing or clearing it.
    /// </summary>
    private AudioSource backgroundAudio = null;

    /// <summary>
    /// Copied into Global in Start before Global.Initialize, so the inspector value decides the
    /// analytics channel name.
    /// </summary>
    public GCore.Platform platform = GCore.Platform.XiaoMi;
    public GCore.Language language = GCore.Language.SimplifiedChinese;
    public AudioClip lobbyAudio;
    public AudioClip battleAudio;
    public AudioClip buttonAudio;

    public static Game handle = null;
    /// <summary>
    /// Screens keyed by their class name, which is the string passed to ChangeScene and compared in
    /// Update.
    /// </summary>
    private Dictionary<string, Scene> scenes = new Dictionary<string, Scene>();
    /// <summary>
    /// Empty until the first ChangeScene, so CurrentScene is null before then.
    /// </summary>
    private string activeScene = string.Empty;
    /// <summary>
    /// Updated only when leaving Lobby, Pigpen or PetIntro, so it names the last of those three
    /// screens the player left.
    /// </summary>
    private string lastScene = string.Empty;

    public enum Mode
    {
        Hunt,  // 猎手
        BeHunt // 被猎
    }

    void Start()
    {
        // A second copy, for example from reloading a Unity scene that also contains a Game, is
        // destroyed and the first one is kept.
        if (handle == null)
        {
            handle = this;
            Global.Language = language;
            Global.InterPlatform = platform;
            Global.Initialize();

            RegistWindow<Login>();
            RegistWindow<Setting>();
            RegistWindow<Lobby>();
            RegistWindow<Shop>();
            RegistWindow<Pigpen>();
            RegistWindow<Battle>();
            RegistWindow<Award>();
            RegistWindow<GemMall>();
            RegistWindow<PetIntro>();
            RegistWindow<Help>();
            RegistWindow<OpenEgg>();
            RegistWindow<Ranking>();
            RegistWindow<DailyAttendance>();
            RegistWindow<GiftBox>();
            RegistWindow<FirstCharge>();
            RegistWindow<FullStarAward>();
            RegistWindow<ExchangedGiftBox>();
            RegistWindow<Feedback>();
            RegistWindow<SlotMac>();
            RegistWindow<GuessCup>();
            RegistWindow<PkBattle>();
            RegistWindow<Challenge>();

            // Goes to Login at once with no loading overlay, since nothing has been loaded yet to
            // wait for.
            ChangeScene("Login", 0, false);
            PlaySound<Login>();
            // Keeps the controller, and with it the registered screens, alive across Unity scene
            // loads.
            GameObject.DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            GameObject.DestroyImmediate(this.gameObject);
        }
    }

    /// <summary>
    /// Paused means the battle time scale is exactly 0; while the battle is in its own Pause phase,
    /// setting this does nothing, so that phase cannot be resumed from here.
    /// </summary>
    public static bool Pause
    {
        get { return Battle.TimeScale == 0; }
        set
        {
            if (Battle.CurrentPhase == Battle.Phase.Pause)
                return;

            Battle.TimeScale = value ? 0 : 1;
        }
    }

    public static void StopBackgroundAudio()
    {
        if (handle.backgroundAudio != null)
            DestroyImmediate(handle.backgroundAudio.gameObject);

        handle.backgroundAudio = null;
    }

    /// <summary>
    /// Battle gets the battle clip and any other screen type the lobby clip; the old track is
    /// destroyed first so two loops never overlap.
    /// </summary>
    public static void PlaySound<T>() where T : Scene
    {
        if (handle.backgroundAudio != null)
            GameObject.DestroyImmediate(handle.backgroundAudio.gameObject);

        if (typeof(T) == typeof(Battle))
            handle.backgroundAudio = NGUITools.PlaySound(handle.battleAudio, true);
        else
            handle.backgroundAudio = NGUITools.PlaySound(handle.lobbyAudio, true);

        // The returned source may be null, so it is kept across scene loads only when one was
        // created.
        if (handle.backgroundAudio != null)
            GameObject.DontDestroyOnLoad(handle.backgroundAudio.gameObject);
    }

    /// <summary>
    /// Every registered screen gets Update each frame, not just the active one.
    /// </summary>
    void Update()
    {
        foreach (var s in scenes.Values)
            s.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape acts as a back button: an open message box is closed first; otherwise Shop,
            // Pigpen, Award, Battle, Ranking and SlotMac go to Lobby, Lobby, Setting, Help and
            // Feedback go to Login, Login quits, PetIntro and OpenEgg go to Pigpen, and GemMall
            // goes to Shop. Screens not listed ignore the key.
            if (LgMessageBox.Visible)
                LgMessageBox.Hide();
            else if (activeScene == "Shop" || activeScene == "Pigpen" || activeScene == "Award" || activeScene == "Battle" || activeScene == "Ranking" || activeScene == "SlotMac")
                ChangeScene("Lobby");
            else if (activeScene == "Lobby" || activeScene == "Setting" || activeScene == "Help" || activeScene == "Feedback")
                ChangeScene("Login");
            else if (activeScene == "Login")
                Application.Quit();
            else if (activeScene == "PetIntro" || activeScene == "OpenEgg")
                ChangeScene("Pigpen");
            else if (activeScene == "GemMall")
                ChangeScene("Shop");
        }
    }

    /// <summary>
    /// Loads the prefab at resource path ui, parents it under the current screen's Camera/Anchor
    /// and names it ui, so CloseUI can find it later by the same string.
    /// </summary>
    public static GameObject OpenUI(string ui)
    {
        Transform anchor = CurrentScene.uiRoot.transform.FindChild("Camera/Anchor");
        GameObject go = NGUITools.AddChild(anchor.gameObject, Resources.Load(ui) as GameObject);
        go.name = ui;
        return go;
    }

    /// <summary>
    /// Destroys the first child of the anchor named ui; a missing anchor or child is ignored.
    /// </summary>
    public static void CloseUI(string ui)
    {
        Transform anchor = CurrentScene.uiRoot.transform.FindChild("Camera/Anchor");
        if (anchor != null)
        {
            Transform win = anchor.FindChild(ui);
            if (win != null)
                GameObject.Destroy(win.gameObject);
        }
    }

    /// <summary>
    /// Runs as a coroutine on the controller so the optional delay and the wait for loading do not
    /// block the frame.
    /// </summary>
    public static void ChangeScene(string newScene, float time = 0, bool loading = true, params object[] args)
    {
        handle.StartCoroutine(SyncChangeScene(newScene, time, loading, args));
    }

    static IEnumerator SyncChangeScene(string newScene, float time = 0, bool loading = true, params object[] args)
    {
        if (time > 0)
            yield return new WaitForSeconds(time);

        if (loading)
            LgLoading.Show(string.Empty);

        // The asset loader and localization are set up once, on the first scene change, before any
        // screen is started.
        if (Common.AssetLoader.Instance == null)
        {
            Common.AssetLoader.Init(new AssetManager());
            AssetManager.LoadLocalization();
        }        

        // The outgoing screen is destroyed before activeScene is overwritten, because afterwards
        // its name is gone.
        if (handle.scenes.ContainsKey(handle.activeScene))
            handle.scenes[handle.activeScene].Destroy();

        if (handle.activeScene == "Lobby" ||
            handle.activeScene == "Pigpen" ||
            handle.activeScene == "PetIntro")
            handle.lastScene = handle.activeScene;
        
        // An unknown name is still stored as active, so CurrentScene becomes null and only a
        // warning is logged.
        handle.activeScene = newScene;
        if (handle.scenes.ContainsKey(newScene))
            handle.scenes[newScene].Start(args);
        else
            Debug.LogWarning("error not find scene = " + newScene);

        // Only waits when the overlay is showing: checks Loaded every 0.5 s and hides the overlay
        // once the new screen reports it.
        if (LgLoading.IsVisible)
        {
            while (!handle.scenes[newScene].Loaded)
            {
                yield return new WaitForSeconds(0.5f);
            }

            LgLoading.Hide();
        }
    }

    /// <summary>
    /// Lets the active screen clean up when the controller itself is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (scenes.ContainsKey(activeScene))
            scenes[activeScene].Destroy();
    }

    /// <summary>
    /// Creates one T with its default constructor and stores it under the type's name; registering
    /// the same type twice throws from Dictionary.Add.
    /// </summary>
    void RegistWindow<T>() where T : Scene, new()
    {
        T ui = new T();
        scenes.Add(ui.GetType().Name, ui);
    }

    /// <summary>
    /// Null when there is no controller or the active name is not registered.
    /// </summary>
    public static Scene CurrentScene
    {
        get
        {
            return handle != null && handle.scenes.ContainsKey(handle.activeScene) ? handle.scenes[handle.activeScene] : null;
        }
    }

    public static string CurrentSceneName
    {
        get { return handle != null ? handle.activeScene : string.Empty; }
    }

    /// <summary>
    /// Unlike CurrentSceneName, this and LastScene assume handle is set.
    /// </summary>
    public static string ActiveScene
    {
        get { return handle.activeScene; }
    }

    public static string LastScene
    {
        get { return handle.lastScene; }
    }

    /// <summary>
    /// Coroutine that builds the player's own entry once, from info in the form name$iconUrl, and
    /// does nothing if the entry already exists or info is empty.
    /// </summary>
    public static IEnumerator LoadOwnerInfo(string info)
    {
        if (Global.OwnerInfo == null && !String.IsNullOrEmpty(info))
        {
            // Fewer than two fields leaves OwnerInfo null, so the icon download below is skipped.
            string[] attr = info.Split(new char[] {'$'});
            if (attr != null && attr.Length > 1)
            {
                Global.OwnerInfo = new Friend();
                Global.OwnerInfo.name = attr[0];
                Global.OwnerInfo.icon = attr[1];
                // Star, pet and level counts come from Global.Host, not from info, so Host must
                // already be loaded.
                Global.OwnerInfo.starCount = Global.Host.Stars;
                Global.OwnerInfo.petCount = Global.Host.holdPets.Count;
                Global.OwnerInfo.passedLevel = Global.Host.passScenes.Count;
            }

            if (Global.OwnerInfo != null && Global.OwnerInfo.texture == null)
            {
                WWW www = new WWW(Global.OwnerInfo.icon);

                // Waits a frame at a time until the icon download finishes, then turns it into a
                // texture.
                while (!www.isDone)
                    yield return new WaitForEndOfFrame();

                Global.OwnerInfo.texture = Helper.LoadImageFromWWW(www);
                // Only when Setting is showing is its icon and name label filled in directly;
                // other screens read OwnerInfo when they build.
                if (CurrentSceneName == "Setting")
                {
                    UITexture icon = CurrentScene.uiRoot.transform.FindChild("Camera/Anchor/Panel/Tab1/Sina").GetComponent<UITexture>();
                    icon.mainTexture = Global.OwnerInfo.texture;

                    UILabel ownerName = icon.transform.FindChild("Name").GetComponent<UILabel>();
                    ownerName.text = Global.OwnerInfo.name;
                }
            }
        }
    }

    /// <summary>
    /// Coroutine that rebuilds Global.Friends from ';'-separated records of
    /// name$icon$stars$pets$level, downloads each missing icon one after another, adds the player's
    /// own entry and sorts.
    /// </summary>
    public static IEnumerator LoadFriendsInfo(string info)
    {
        // Cleared first so repeated calls do not add duplicate friends.
        Global.Friends.Clear();

        if (!String.IsNullOrEmpty(info))
        {
            string[] infos = info.Split(new char[] {';'});
            for (int i = 0; i < infos.Length; ++i)
            {
                if (String.IsNullOrEmpty(infos[i]))
                    continue;

                string[] attr = infos[i].Split(new char[] { '$' });
                // Records with fewer than five fields are skipped.
                if (attr != null && attr.Length > 4)
                {
                    Friend f = new Friend();
                    f.name = attr[0];
                    f.icon = attr[1];
                    f.starCount = int.Parse(attr[2]);
                    f.petCount = int.Parse(attr[3]);
                    f.passedLevel = int.Parse(attr[4]);
                    Global.Friends.Add(f);
                }
            }

            for (int i = 0; i < Global.Friends.Count; ++i)
            {
                if (Global.Friends[i].texture == null)
                {
                    WWW www = new WWW(Global.Friends[i].icon);
                    while (!www.isDone)
                        yield return new WaitForEndOfFrame();

                    Global.Friends[i].texture = Helper.LoadImageFromWWW(www);
                }
            }
        }

        // The owner is added after the downloads, so the owner's icon comes from LoadOwnerInfo,
        // and it ranks alongside friends.
        if (Global.OwnerInfo != null)
            Global.Friends.Add(Global.OwnerInfo);

        // Descending by pets plus stars: 3 pets and 10 stars (13) sort ahead of 5 and 5 (10).
        Global.Friends.Sort(delegate(Friend info1, Friend info2)
        {
            return (info2.petCount + info2.starCount).CompareTo(info1.petCount + info1.starCount);
        });

        // Refreshes whichever screen shows the list: Ranking by message, Lobby through its LgLobby
        // component.
        if (Game.CurrentSceneName == "Ranking")
            Game.CurrentScene.uiRoot.SendMessage("UpdateFriendsPanel");
        else if (Game.CurrentSceneName == "Lobby")
        {
            LgLobby ui = CurrentScene.uiRoot.GetComponent<LgLobby>();
            if (ui != null)
                ui.InitFriendsLevel();
        }
    }

    /// <summary>
    /// Named as the reply handler in OnUpdateArenaRank's request. The reply is a header of
    /// rank$beChallenged$challenger$name, then '|', then ';'-separated challenger records; any
    /// parse error is caught and logged with the raw reply.
    /// </summary>
    public void OnUpdateChallengers(string result)
    {
        Global.Challengers.Clear();

        try
        {
            if (!String.IsNullOrEmpty(result))
            {
                string[] parts = result.Split(new char[]{'|'});

                string[] attr = parts[0].Split(new char[]{'$'});
                if (attr != null && attr.Length > 0)
                {
                    // Rank known before this reply, compared with the one in the header.
                    int rank = Global.Host.arenaRank;
                    
                    int currRank = int.Parse(attr[0]);
                    Global.Host.beChallenged = int.Parse(attr[1]);
                    Global.Host.challenger = attr[2];

                    string name = attr[3].Trim();
                    // On a rank change or a missing username, the host is reloaded from the local
                    // cache, given the new rank, name and a yyMMddHHmmss save stamp, and written
                    // back; if the cache read returns no result, nothing changes.
                    if (rank != currRank || string.IsNullOrEmpty(Global.Host.username))
                    {
                        PlayerInfo player = null;
                        if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out player) > 0)
                        {
                            Global.Host = player;
                            Global.Host.arenaRank = currRank;
                            Global.Host.username = name;
                            Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
                            AnalogServer.WriteObjectToCache(Global.Host);

                            // The reply can come while the pig pen is open: its pets' egg states were
                            // worked out on the replaced host, so they are worked out again on this one.
                            if (Game.CurrentSceneName == "Pigpen" && Game.CurrentScene.uiRoot != null)
                                Game.CurrentScene.uiRoot.SendMessage("UpdatePetAges");
                        }
                    }   
                }

                // Each record is userId$name$country$rank$pet0$pet1$pet2, where every pet field is
                // one number that LgChallenge.Decompose splits into level and roleId.
                string[] records = parts[1].Split(new char[]{';'});
                for (int i = 0; i < records.Length; ++i)
                {
                    if (String.IsNullOrEmpty(records[i]))
                        continue;

                    attr = records[i].Split(new char[]{'$'});
                    if (attr != null && attr.Length > 0)
                    {
                        PkEntity challenger = new PkEntity();
                        
                        challenger.userId = attr[0];
                        challenger.name = attr[1];
                        challenger.country = attr[2];
                        challenger.arenaRank = int.Parse(attr[3]);
                        
                        int[] tmp = LgChallenge.Decompose(int.Parse(attr[4]));
                        challenger.pets[0].level = tmp[0];
                        challenger.pets[0].roleId = tmp[1];
                        // Challengers' pets start with hunger set to 100.
                        challenger.pets[0].hunger = 100;

                        tmp = LgChallenge.Decompose(int.Parse(attr[5]));
                        challenger.pets[1].level = tmp[0];
                        challenger.pets[1].roleId = tmp[1];
                        challenger.pets[1].hunger = 100;

                        tmp = LgChallenge.Decompose(int.Parse(attr[6]));
                        challenger.pets[2].level = tmp[0];
                        challenger.pets[2].roleId = tmp[1];
                        challenger.pets[2].hunger = 100;

                        // Called after all three pets are filled in.
                        challenger.Initialize();
                        Global.Challengers.Add(challenger);
                    }
                }
            }

            // Highest arenaRank number first.
            Global.Challengers.Sort(delegate(PkEntity info1, PkEntity info2)
             {
                 return info2.arenaRank - info1.arenaRank;
             });

            // Only an open Challenge screen is told to redraw; other screens read
            // Global.Challengers later.
            if (Game.CurrentSceneName == "Challenge" && Game.CurrentScene.uiRoot != null)
                Game.CurrentScene.uiRoot.SendMessage("UpdateChallengerInfos");
        }
        catch(Exception e)
        {
            Debug.LogWarning(result + " -- " + e.ToString());
        }
    }

    /// <summary>
    /// When the language is not English, requests the challengers list every time, even if this
    /// reply is then ignored.
    /// </summary>
    public void OnUpdateArenaRank(string result)
    {
        if (Global.Language != GCore.Language.English)
        {
            HttpEx req = new HttpEx(this);
            req.GET("http://203.0.113.5:8080/ServerPayment/challenge?user=" + SystemInfo.deviceUniqueIdentifier, "OnUpdateChallengers");
        }

        // A reply shorter than 10 characters is ignored, and the previous ArenaRank list is kept
        // instead of being cleared.
        if (string.IsNullOrEmpty(result) || result.Length < 10)
        {
            return;
        }

        // Same record format as the challenger records, but hunger is not set here.
        Global.ArenaRank.Clear();
        try
        {
            string[] record = result.Split(new char[] { ';' });

            for (int i = 0; i < record.Length; ++i)
            {
                if (String.IsNullOrEmpty(record[i]))
                    continue;

                string[] attr = record[i].Split(new char[] { '$' });
                if (attr != null && attr.Length > 0)
                {
                    PkEntity rankInfo = new PkEntity();

                    rankInfo.userId = attr[0];
                    rankInfo.name = attr[1];
                    rankInfo.country = attr[2];
                    rankInfo.arenaRank = int.Parse(attr[3]);
                    int[] tmp = LgChallenge.Decompose(int.Parse(attr[4]));
                    rankInfo.pets[0].level = tmp[0];
                    rankInfo.pets[0].roleId = tmp[1];

                    tmp = LgChallenge.Decompose(int.Parse(attr[5]));
                    rankInfo.pets[1].level = tmp[0];
                    rankInfo.pets[1].roleId = tmp[1];

                    tmp = LgChallenge.Decompose(int.Parse(attr[6]));
                    rankInfo.pets[2].level = tmp[0];
                    rankInfo.pets[2].roleId = tmp[1];
                    rankInfo.Initialize();
                    Global.ArenaRank.Add(rankInfo);
                }
            }

            // Lowest arenaRank number first, the reverse of the challenger order.
            Global.ArenaRank.Sort(delegate(PkEntity info1, PkEntity info2)
            {
                return info1.arenaRank - info2.arenaRank;
            });
        }
        catch (Exception ee)
        {
            Debug.LogWarning(ee.ToString());
        }
    }

    /// <summary>
    /// Starts at -64 so the first call passes the 64-second check at any Time.time of 0 or more.
    /// </summary>
    private static float viewTime = -64;
    public static void ShowAds()
    {
        // At most one ad per 64 s: shown at 100 s, a call at 150 s (gap 50) returns early. The
        // time is recorded only after an Android call, so other platforms never start the wait.
        if (Time.time - viewTime < 64)
            return;

        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = cls.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        activity.Call("showAd");
                        viewTime = Time.time;
                    }
            }
        }
    }
}
