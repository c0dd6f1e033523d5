/*
 * Holds the game's shared static state: layer names and limits, platform and language, shop items,
 * friends, the host player, arena lists and the sound settings. Initialize does the one-time setup
 * and should follow assignment of Language and InterPlatform, as the Game controller does. The two
 * mute flags go through ES2 storage on each read and write.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using Common;
using UnityEngine;

public static class Global
{
    /// <summary>
    /// Distances and layer names used by raycasts and lookups elsewhere.
    /// </summary>
    public const float HitMaxDist = 6.3f; // 碰撞检测最大射线距离 6.324555
    public const float EarthRadii = 6.228f; // 地球半径
    public const string LayerBarrier = "Barrier";
    public const string LayerCavern = "Cavern"; // 所有洞口物体所在的层
    /// <summary>
    /// Lobby taps on entry points above this level only show a not-yet-open message.
    /// </summary>
    public const int MaxLevelNum = 28;          // 最大关卡数
    public const string LayerTrap = "Trap";     // 陷阱层
    public const string LayerGround = "Ground";
    public const string LayerPlayer = "Player";
    public const string LayerEntry = "EntryPoint";
    public const string LayerEgg = "Egg";       // 宠物蛋所在的层

    public static GCore.Platform InterPlatform = GCore.Platform.XiaoMi;
    public static GCore.Language Language = GCore.Language.SimplifiedChinese;

    #region Item
    /// <summary>
    /// 商店商品 
    /// </summary>
    public static List<Item> tab0Items = new List<Item>();
    public static List<Item> tab1Items = new List<Item>();
    public static List<Item> tab2Items = new List<Item>();
    #endregion

    #region Friend
    public static Friend OwnerInfo = null;                  // 自己的数据
    public static List<Friend> Friends = new List<Friend>(); // 好友的数据
    public static bool friendsLoaded = false;
    #endregion

    public const string RemoteServer = "203.0.113.5";
    public const string SERVER_URL = "http://203.0.113.5:8080/ServerPayment/";
    /// <summary>
    /// Null until a player is loaded; several Game methods read it without checking.
    /// </summary>
    public static PlayerInfo Host = null; // 主角 宠物的数据
    /// <summary>
    /// Game start-up code reads 1 here as the tutorial battle.
    /// </summary>
    public static int WillEnter = 1001;
    public static PkEntity WillEnemy = null;
    public static List<PkEntity> ArenaRank = new List<PkEntity>();
    public static List<PkEntity> Challengers = new List<PkEntity>();
    public static string Announcement = string.Empty;

    public static LevelInfo LastLevel = new LevelInfo();//玩家上次通关的情况 属性宠物leve通关时间星

    #region Init
    static private bool inited = false;
    static public bool Inited { get { return inited; } }
    /// <summary>
    /// Guarded by inited, so repeat calls do nothing. It starts analytics with the platform name as
    /// the channel, turns error logging off, caps the frame rate at 60 and sets up the tutorial
    /// guide.
    /// </summary>
    public static void Initialize()
    {
        if (inited)
            return;

        inited = true;

        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", InterPlatform.ToString());

        Log.Setup(new ClientLog());
        Log.IsErrorEnabled = false;

        // set target frame rate
        Application.targetFrameRate = 60;

        RookieGuide.Init();
    }
    #endregion

    #region Setting
    /// <summary>
    /// -1 means not yet saved; the getters treat 0 or below as muted, so before the first save both
    /// report true.
    /// </summary>
    private static int muteSound = -1, muteMusic = -1;
    public static bool MuteSound
    {
        get
        {
            // Re-reads the stored value on each get, so a saved setting wins over the cached
            // field.
            if (ES2.Exists("__THE_CROODS_GAME__MuteSound"))
                muteSound = ES2.Load<int>("__THE_CROODS_GAME__MuteSound");

            return muteSound <= 0;
        }
        set
        {
            // true is stored as 0 and false as 1, matching the getter's test of 0 or below.
            muteSound = value ? 0 : 1;
            ES2.Save(muteSound, "__THE_CROODS_GAME__MuteSound");
        }
    }

    public static bool MuteMusic
    {
        get
        {
            if (ES2.Exists("__THE_CROODS_GAME__MuteMusic"))
                muteMusic = ES2.Load<int>("__THE_CROODS_GAME__MuteMusic");

            return muteMusic <= 0;
        }
        set
        {
             muteMusic = value ? 0 : 1;
             ES2.Save(muteMusic, "__THE_CROODS_GAME__MuteMusic");
        }
    }
    #endregion
}
