/*
 * Menu scenes that each show one UI prefab, grouped by the Unity level they need. DailyAttendance,
 * Lobby and GemMall need the lobby level, Setting, Feedback and Help need the login level, and
 * Pigpen needs its own level. Each of these creates its UI in Start when its level is already
 * loaded; otherwise it starts an async load and creates the UI in LoadedScene. GiftBox,
 * FullStarAward, FirstCharge and ExchangedGiftBox load no level and show their UI over whatever
 * level is current. Shop, PetIntro and OpenEgg do the same but also keep a LoadedScene override.
 */
using UnityEngine;

public class DailyAttendance : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        // Checking the loaded level first avoids reloading the lobby when it is already current.
        // In that case the UI must be built here, because no async load is started.
        if (Application.loadedLevelName != "lobby")
        {
            async = Application.LoadLevelAsync("lobby");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Daily_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Daily_UI")) as GameObject;
    }
}

public class GiftBox : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        // Builds the UI at once without checking or loading any level, and marks the scene as
        // loaded.
        uiRoot = Instantiate(Resources.Load("Gifts_UI")) as GameObject;
        loaded = true;
    }
}

public class FullStarAward : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        uiRoot = Instantiate(Resources.Load("StarLevel_UI")) as GameObject;
        loaded = true;
    }
}

public class FirstCharge : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        uiRoot = Instantiate(Resources.Load("FirstPay_UI")) as GameObject;
        loaded = true;
    }
}

public class ExchangedGiftBox : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        uiRoot = Instantiate(Resources.Load("ExchangeGift_UI")) as GameObject;
        loaded = true;
    }
}

public class Setting : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        // Settings use the login level, so entering from any other level loads it first and defers
        // the UI to LoadedScene.
        if (Application.loadedLevelName != "login")
        {
            async = Application.LoadLevelAsync("login");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Setting_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Setting_UI")) as GameObject;
    }
}

public class Feedback : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        // Same pattern as Setting on the login level, with the feedback prefab.
        if (Application.loadedLevelName != "login")
        {
            async = Application.LoadLevelAsync("login");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Feedback_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Feedback_UI")) as GameObject;
    }
}

public class Help : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        if (Application.loadedLevelName != "login")
        {
            async = Application.LoadLevelAsync("login");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Help_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Help_UI")) as GameObject;
    }
}

public class Lobby : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        // Entering the lobby from any other level loads it first; otherwise the lobby UI is
        // created at once.
        if (Application.loadedLevelName != "lobby")
        {
            async = Application.LoadLevelAsync("lobby");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Lobby_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Lobby_UI")) as GameObject;
    }
}

public class Shop : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        // Start sets no async load, and LoadedScene creates the same prefab as Start.
        uiRoot = Instantiate(Resources.Load("Shopping_UI")) as GameObject;
        loaded = true;
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Shopping_UI")) as GameObject;
    }
}

public class PetIntro : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        uiRoot = Instantiate(Resources.Load("PetIntro_UI")) as GameObject;
        loaded = true;
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("PetIntro_UI")) as GameObject;
    }
}
public class OpenEgg : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);

        uiRoot = Instantiate(Resources.Load("OpenEgg_UI")) as GameObject;
        loaded = true;
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("OpenEgg_UI")) as GameObject;
    }
}

public class GemMall : Scene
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
            uiRoot = Instantiate(Resources.Load("GemMall_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("GemMall_UI")) as GameObject;
    }
}

public class Pigpen : Scene
{
    public override void Start(params object[] args)
    {
        base.Start(args);
        // Pigpen is the only scene here with a level of its own, named "pigpen".
        if (Application.loadedLevelName != "pigpen")
        {
            async = Application.LoadLevelAsync("pigpen");
        }
        else
        {
            uiRoot = Instantiate(Resources.Load("Pigpen_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Pigpen_UI")) as GameObject;
    }
}
