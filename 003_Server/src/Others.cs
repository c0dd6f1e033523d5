/*
 * Scene classes that each make sure one Unity level is loaded and then show a UI prefab. If the
 * level is already loaded, Start creates the UI and sets loaded at once; otherwise Start begins an
 * async load, and the LoadedScene override creates the UI. Award, Ranking and SlotMac share the
 * lobby level, and GuessCup and PkBattle only load their level and create no UI.
 */
using UnityEngine;

public class Award : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        if (Application.loadedLevelName != "lobby")
        {
            // Start and LoadedScene must create the same prefab, because for any one entry only
            // one of them builds the UI.
            async = Application.LoadLevelAsync("lobby");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Award_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Award_UI")) as GameObject;
    }
}

public class Ranking : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        if (Application.loadedLevelName != "lobby")
        {
            async = Application.LoadLevelAsync("lobby");
        }
        else
        {
            // English uses a separate ranking prefab, and LoadedScene repeats the same choice so
            // both paths agree.
            if (Global.Language == GCore.Language.English)
            {
                uiRoot = Instantiate(Resources.Load("En_Ranking_UI")) as GameObject;
            }
            else
            {
                uiRoot = Instantiate(Resources.Load("Ranking_UI")) as GameObject;
            }
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();

        if (Global.Language == GCore.Language.English)
        {
            uiRoot = Instantiate(Resources.Load("En_Ranking_UI")) as GameObject;
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Ranking_UI")) as GameObject;
        }
    }
}

public class SlotMac : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        if (Application.loadedLevelName != "lobby")
        {
            async = Application.LoadLevelAsync("lobby");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("SlotMachine_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();

        uiRoot = Instantiate(Resources.Load("SlotMachine_UI")) as GameObject;
    }
}

public class GuessCup : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        if (Application.loadedLevelName != "guess")
        {
            async = Application.LoadLevelAsync("guess");
        }
        else
        {
            // No UI prefab is created on either path, and there is no LoadedScene override.
            loaded = true;
        }
    }
}

public class PkBattle : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        if (Application.loadedLevelName != "battle")
        {
            async = Application.LoadLevelAsync("battle");
        }
        else
        {
            loaded = true;
        }
    }
}

public class Challenge : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        // Challenge uses its own "challenge" level rather than the lobby.
        if (Application.loadedLevelName != "challenge")
        {
            async = Application.LoadLevelAsync("challenge");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Challenge_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Challenge_UI")) as GameObject;
    }
}
