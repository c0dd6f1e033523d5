/*
 * Login scene: loads the "login" level asynchronously unless it is already loaded, and creates the
 * login UI either at once in Start or in the LoadedScene override.
 */
using UnityEngine;

public class Login : Scene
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
            uiRoot = Instantiate(Resources.Load("Login_UI")) as GameObject;
            loaded = true;
        }
    }

    protected override void LoadedScene()
    {
        base.LoadedScene();
        uiRoot = Instantiate(Resources.Load("Login_UI")) as GameObject;
    }
}
