/*
 * Runs the battle scene. Start finds the level chosen by Global.WillEnter and loads its Unity
 * level asynchronously, and Update waits for that load, then sets the phase to Waitting and
 * creates the battle UI. The static CurrentPhase and TimeScale properties let other code change
 * the active battle's phase and speed. Pause writes 0 to Time.timeScale, while lastTimeScale keeps
 * the speed that is restored afterwards.
 */
using UnityEngine;
using Common;
using System.Collections.Generic;

public class Battle : Scene
{
    public enum Phase
    {
        Waitting = 0,
        Running,
        Pause,
        End,
        None,
    };

    public static Phase LastPhase = Phase.End;
    public Phase phase;
    public Dictionary<int, Actor> pets = new Dictionary<int, Actor>();

    /// <summary>
    /// The speed restored after a pause, set only through TimeScale; pausing never overwrites it.
    /// </summary>
    private static float lastTimeScale = 1.0f;
    public static float TimeScale
    {
        get
        {
            return lastTimeScale;
        }
        set
        {
            lastTimeScale = value;
            Time.timeScale = value;
        }
    }

    /// <summary>
    /// Reads End when the current scene is not a Battle, and setting it then changes nothing, not
    /// even LastPhase.
    /// </summary>
    public static Phase CurrentPhase
    {
        get
        {
            Battle battle = Game.CurrentScene as Battle;
            if(battle != null)
            {
                return battle.phase;
            }
            return Phase.End;
        }
        set
        {
            Battle battle = Game.CurrentScene as Battle;
            if(battle != null)
            {
                LastPhase = battle.phase;
                battle.phase = value;

                if (value == Phase.Pause)
                {
                    Time.timeScale = 0.0f;
                }
                else
                {
                    Time.timeScale = lastTimeScale;
                    // Leaving Pause for any other phase hides the pause panel, but only when the
                    // current scene is named "Battle" and already has a UI root.
                    if (Game.CurrentSceneName == "Battle" && Game.CurrentScene != null && Game.CurrentScene.uiRoot != null)
                    {
                        Transform trans = Game.CurrentScene.uiRoot.transform.FindChild("Camera/Anchor/Panel/PausePanel");
                        trans.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public override void Start(params object[] args)
    {
        base.Start(args);
        Level level = Common.AssetLoader.Instance.levels.Find(l => { return l.ID == Global.WillEnter; });

        if (string.IsNullOrEmpty(level.scene))
            level.scene = "game";

        LgLoading.Show(string.Empty);
        async = Application.LoadLevelAsync(level.scene);
        // The phase stays End until Update sees the load finish.
        phase = Phase.End;
    }

    public override void Update()
    {
        // Completion is detected here by polling, because Battle has no LoadedScene override.
        if(async != null && async.isDone)
        {
            phase = Phase.Waitting;
            async = null;
            loaded = true;
            uiRoot = Instantiate(Resources.Load("Battle_UI")) as GameObject;
        }
    }

    public override void Destroy()
    {
        base.Destroy();
        if(Game.Pause)
        {
            Game.Pause = false;
        }
    }
}
