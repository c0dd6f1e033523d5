/*
 * Base for game scenes that may load a level asynchronously. Start copies the arguments, and frees
 * unused assets when no async load is set. Update polls async; once it is done, Update calls
 * LoadedScene, clears async and sets loaded. Destroy clears loaded and destroys uiRoot
 * immediately.
 */
using UnityEngine;

public class Scene
{
    internal GameObject uiRoot;
    public object[] args;

    public AsyncOperation async;

    protected bool loaded = false;
    public bool Loaded
    {
        get { return loaded; }
    }

    public virtual void Start(params object[] args)
    {
        if (args != null)
        {
            // Copying means later changes to the caller's array do not show up in args.
            this.args = new object[args.Length];
            args.CopyTo(this.args, 0);
        }

        if (async == null)
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    public virtual void Update()
    {
        if (async != null && async.isDone)
        {
            LoadedScene();
            // Clearing async makes LoadedScene run once per load.
            async = null;

            loaded = true;
        }
    }

    protected virtual void LoadedScene()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public virtual void Destroy()
    {
        loaded = false;
        GameObject.DestroyImmediate(uiRoot);
    }

    protected static Object Instantiate(Object original) { return Object.Instantiate(original); }
}
