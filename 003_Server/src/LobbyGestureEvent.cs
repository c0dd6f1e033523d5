/*
 * Lets the player spin the lobby globe by vertical drag and open a level by tapping its entry
 * point. The total spin is kept in a static field, loaded from PlayerPrefs on the first Start and
 * saved on destroy, so the globe keeps its angle between lobby visits. Both gestures are ignored
 * outside a loaded Lobby or while a message box or plot is showing.
 */
using UnityEngine;
using Common;

public class LobbyGestureEvent : MonoBehaviour
{
    public GameObject earth = null;

    /// <summary>
    /// Starts below zero to mean not yet read; afterwards it stays within -260 to 0.
    /// </summary>
    public static float sumRotAngle = -1.0f; //地球旋转的累计角度 从记录中读取

    void Start()
    {
        if (sumRotAngle < 0)
        {
            sumRotAngle = PlayerPrefs.GetFloat("__THE_CROODS_GAME__RotAngle", 0);
        }

        // Re-applies the saved spin to the freshly loaded globe.
        earth.transform.Rotate(Vector3.right, sumRotAngle);
    }

    void OnTap(TapGesture gesture)
    {
        if (Game.CurrentSceneName != "Lobby" || !Game.CurrentScene.Loaded)
            return;

        if (LgMessageBox.Visible || Plot.isVisible)
            return;

        Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
        RaycastHit hit;
        
        // Only colliders on the EntryPoint layer can be tapped.
        if (Physics.Raycast(ray, out hit, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("EntryPoint")))
        {
            EntryPoint ep = hit.collider.GetComponent<EntryPoint>();
            // Asks for battle pets when none are chosen, and says the level is not yet open when
            // it is beyond MaxLevelNum.
            if (Global.Host.UsedPetsCount == 0)
            {
                LgMessageBox.Show("请先选择参加战斗的宠物", string.Empty, string.Empty);
            }
            else if(ep.levelID > Global.MaxLevelNum)
            {
                LgMessageBox.Show("还未开放，敬请期待",string.Empty,string.Empty);
            }
            else if (Global.Host.passScenes.Count > 0)
            {
                int id = Global.Host.passScenes[Global.Host.passScenes.Count - 1].levelID;
                for (int i = id; i < ep.levelID - 1; ++i)
                {
                    if (AssetLoader.Instance.levels[i].mode == Level.Mode.Lock)
                        return;
                }

                LgLobby.ShowEnterBox(ep.levelID);
            }
            else if(ep.levelID == 1)
            {
                LgLobby.ShowEnterBox(ep.levelID);
            }
        }
    }

    void OnDrag(DragGesture gesture)
    {
        if (Game.CurrentSceneName != "Lobby" || !Game.CurrentScene.Loaded)
            return;

        if (LgMessageBox.Visible || Plot.isVisible)
            return;

        if (RookieGuide.CurrentPhase == RookieGuide.Phase.EnterLobby)
            return;

        // Vertical drag times frame time times 7 gives this frame's turn in degrees.
        float deltaAngle = gesture.DeltaMove.y * Time.deltaTime * 7.0f;

        float newAngle = sumRotAngle + deltaAngle;
        // A step that would leave the -260 to 0 range is dropped whole: at -255, a step of -6 (to
        // -261) is ignored.
        if (newAngle > 0 || newAngle < -260)
            return;

        earth.transform.Rotate(Vector3.right, deltaAngle);
        sumRotAngle += deltaAngle;
    }

    void OnDestroy()
    {
        PlayerPrefs.SetFloat("__THE_CROODS_GAME__RotAngle", sumRotAngle);
    }
}
