/*
 * Tracks which tutorial steps are done as a bit set of Phase flags, saved in PlayerPrefs as a
 * decimal string. Each step's overlay is found under the scene UI root at "Camera/Anchor/G_" plus
 * the phase name. Init must run first to load the saved bits. Update shows a step only if it has
 * not been passed. Save marks the current step passed only while its overlay is active, and
 * Save(phase) marks any phase directly.
 */
using UnityEngine;

public sealed class RookieGuide
{
    /// <summary>
    /// Each phase has its own bit, four apart, so the passed set fits in one long and each test is
    /// a single AND. For example, EnterLobby plus SelectLevel is stored as 17.
    /// </summary>
    public enum Phase : long
    {
        EnterLobby = 1L ,
        SelectLevel = 1L << 4,
        EnterLevel = 1L << 8,
        DodgeDown = 1L << 12,
        DodgeUp = 1L << 16,
        Firing = 1L << 20,
        SkillTips = 1L << 24,
        ViewPet = 1L << 28,
        DragPet = 1L << 32,
        Feeding = 1L << 36,
        AcceFiring = 1L << 40,  
    }
    private static Phase currentPhase;
    public static Phase CurrentPhase { get { return currentPhase; } }
    private static long passedPhases;
    private static Transform lastGuideUI;
    public static void Init()
    {
        // A missing key gives "0", meaning no phase has been passed.
        passedPhases = long.Parse(PlayerPrefs.GetString("__THE_CROODS_GAME___Guide", "0"));
    }
    public static bool IsPass(Phase phase)
    {
        return ((long)phase & passedPhases) != 0;
    }
    public static bool Update(Phase phase)
    {
        if (((long)phase & passedPhases) != 0)
            return false;

        if(Game.CurrentScene.uiRoot == null)
            return false;
        
        ShowGuideUI(phase);

        return true;
    }
    public static void ShowGuideUI(Phase phase)
    {
        if (lastGuideUI != null)
            lastGuideUI.gameObject.SetActive(false);
        
        Transform t = Game.CurrentScene.uiRoot.transform;
        // The enum name forms the path, so Phase.Firing looks for "Camera/Anchor/G_Firing".
        // currentPhase is set even when no overlay is found, and the previous overlay is hidden
        // either way.
        lastGuideUI = t.FindChild("Camera/Anchor/G_" + phase);
        if (lastGuideUI != null)
            lastGuideUI.gameObject.SetActive(true);
        
        currentPhase = phase;
    }
    public static void ShowGuideAccAttak(bool show)
    {
        // The accelerated-firing overlay is shown only while that phase is unpassed; the
        // ClickPlayer hint is toggled regardless.
        if (((long)Phase.AcceFiring & passedPhases) == 0)
        {
            ShowGuideUI(Phase.AcceFiring);
        }

        Transform t = Game.CurrentScene.uiRoot.transform;
        t = t.FindChild("Camera/Anchor/Panel/ClickPlayer");
        t.gameObject.SetActive(show);
        if (show)
        {
            Vector2 deltaTouch = Camera.main.WorldToScreenPoint(ActorManager.Get(0).transform.position);
            // Moves the hint to actor 0's screen position, measured from the screen centre and
            // raised by 30 pixels. For example, on 1280x720 an actor at (640, 300) gives (0, -30)
            // before scaling to UI units.
            deltaTouch.x -= Screen.width / 2;
            deltaTouch.y -= Screen.height / 2 - 30;
            UIRoot ui2D = Game.CurrentScene.uiRoot.GetComponent<UIRoot>();
            t.localPosition = deltaTouch * ui2D.pixelSizeAdjustment;
        }
    }

    public static void Close()
    {
        if (lastGuideUI != null)
            lastGuideUI.gameObject.SetActive(false);
    }
    public static void Save()
    {
        if (lastGuideUI != null)
        {
            // Only a step whose overlay is still active is recorded, so a step hidden by Close is
            // not saved.
            if (lastGuideUI.gameObject.activeSelf)
            {
                passedPhases |= (long)currentPhase;
                PlayerPrefs.SetString("__THE_CROODS_GAME___Guide", passedPhases.ToString());
            }
        }
        Close();
    }
    public static void Save(Phase phase, bool ui = true)
    {
        passedPhases |= (long)phase;
        PlayerPrefs.SetString("__THE_CROODS_GAME___Guide", passedPhases.ToString());
        Close();
    }
}
