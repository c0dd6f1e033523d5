/*
 * Keeps at most one message box, held in the static window field. Both Show methods call Hide
 * first, clone the MessageBox prefab under the current scene's Camera/Anchor, and wire its buttons
 * to send named messages. Callback names are sent to the scene's UI root, so a matching method
 * must exist there, while the built-in close path targets the box itself and ends in OnOK and
 * Hide. In the Lobby scene, finger gestures are off while a box is shown and back on once it is
 * hidden.
 */
using System.Collections;
using UnityEngine;

public class LgMessageBox : MonoBehaviour
{
    static GameObject window = null;

    public static Hashtable param = new Hashtable();

    /// <summary>
    /// With funcOK, only a centered OK button appears, sending funcOK to the UI root, and Cancel is
    /// hidden. With no funcOK, the buttons are left as the prefab has them.
    /// </summary>
    public static void ShowSingleDialog(string text, string funcOK)
    {
        Hide();
        var anchor = Game.CurrentScene.uiRoot.transform.FindChild("Camera/Anchor");
        window = Instantiate(Resources.Load("MessageBox")) as GameObject;
        window.transform.parent = anchor;
        window.transform.localPosition = Vector3.zero;
        window.transform.localRotation = Quaternion.identity;
        window.transform.localScale = Vector3.one;
        window.name = "MessageBox";

        if (!string.IsNullOrEmpty(funcOK))
        {
            Transform btn = window.transform.FindChild("Sprite/OK");
            btn.gameObject.SetActive(true);
            var msg = btn.GetComponent<UIButtonMessage>();
            msg.target = Game.CurrentScene.uiRoot;
            msg.functionName = funcOK;

            var pos = msg.transform.localPosition;
            pos.x = 0;
            msg.transform.localPosition = pos;

            btn = window.transform.FindChild("Sprite/Cancel");
            btn.gameObject.SetActive(false);
        }

        UILabel label = window.transform.FindChild("Sprite/Label").GetComponent<UILabel>();
        label.text = text;

        if (Game.CurrentSceneName == "Lobby")
            LgLobby.ActiveFinger(false);
    }

    /// <summary>
    /// With funcOK, OK sends it to the UI root, and Cancel sends funcCancel there or just closes
    /// the box when funcCancel is empty. Without funcOK, both are hidden and a single centered
    /// OkAndCancel button closes the box, so funcCancel is ignored.
    /// </summary>
    public static void Show(string text, string funcOK = "", string funcCancel = "")
    {
        Hide();
        var anchor = Game.CurrentScene.uiRoot.transform.FindChild("Camera/Anchor");
        window = Instantiate(Resources.Load("MessageBox")) as GameObject;
        window.transform.parent = anchor;
        window.transform.localPosition = Vector3.zero;
        window.transform.localRotation = Quaternion.identity;
        window.transform.localScale = Vector3.one;
        window.name = "MessageBox";

        if (!string.IsNullOrEmpty(funcOK))
        {
            Transform btn = window.transform.FindChild("Sprite/OK");
            btn.gameObject.SetActive(true);
            var msg = btn.GetComponent<UIButtonMessage>();
            msg.target = Game.CurrentScene.uiRoot;
            msg.functionName = funcOK;
            
            btn = window.transform.FindChild("Sprite/Cancel");
            btn.gameObject.SetActive(true);

            if (!string.IsNullOrEmpty(funcCancel))
            {
                msg = btn.GetComponent<UIButtonMessage>();
                msg.target = Game.CurrentScene.uiRoot;
                msg.functionName = funcCancel;
            }
            else
            {
                msg = btn.GetComponent<UIButtonMessage>();
                msg.target = window;
                msg.functionName = "OnOK";
            }
        }
        else
        {
            Transform btn = window.transform.FindChild("Sprite/Cancel");
            btn.gameObject.SetActive(false);
            btn = window.transform.FindChild("Sprite/OK");
            btn.gameObject.SetActive(false);
            funcCancel = string.Empty;

            btn = window.transform.FindChild("Sprite/OkAndCancel");
            btn.gameObject.SetActive(true);
            var msg = btn.GetComponent<UIButtonMessage>();
            msg.target = window;
            msg.functionName = "OnOK";

            var pos = msg.transform.localPosition;
            pos.x = 0f;
            msg.transform.localPosition = pos;
        }

        UILabel label = window.transform.FindChild("Sprite/Label").GetComponent<UILabel>();
        label.text = text;

        if (Game.CurrentSceneName == "Lobby")
            LgLobby.ActiveFinger(false);
    }

    /// <summary>
    /// Does nothing when no box exists. DestroyImmediate removes the box at once, so a box built
    /// right after in the same frame never sits beside the old one.
    /// </summary>
    public static void Hide()
    {
        if (window != null)
        {
            DestroyImmediate(window);
            window = null;

            if (Game.CurrentSceneName == "Lobby")
                LgLobby.ActiveFinger(true);
        }
    }

    public static bool Visible { get { return (window != null); } }

    /// <summary>
    /// Target of the close-only buttons wired in Show.
    /// </summary>
    void OnOK()
    {
        Hide();
    }
}
