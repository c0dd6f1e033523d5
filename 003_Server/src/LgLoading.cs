using UnityEngine;

public class LgLoading : MonoBehaviour
{
    static GameObject window = null;

    // A plain object with the text, kept across level loads until Hide.
    public static void Show(string text)
    {
        Hide();
        window = new GameObject();
        window.name = "Loading";
        window.AddComponent<UILabel>().text = text;
        DontDestroyOnLoad(window);
    }

    public static void Hide()
    {
        if (window != null)
        {
            DestroyImmediate(window);
            window = null;
        }
    }

    public static bool IsVisible { get { return window != null; } }
}
