/*
 * Holds the story data configured on the game handle's Story component and decides when a scene
 * starts whether to show the opening story. Only the Lobby can trigger it, and the Award scene
 * does nothing. The first entry of plotArray is handed to the Plot prefab, which then runs on its
 * own.
 */
using UnityEngine;
using System.Collections.Generic;

public class Story : MonoBehaviour
{
    [System.Serializable]
    public class Data
    {
        [System.Serializable]
        public class Section
        {
            public string picture = string.Empty;
            public string caption = string.Empty;
        }

        public int level;
        public List<Section> sections = new List<Section>();
    }

    public List<Data> plotArray = new List<Data>();

    public static void StartScene()
    {
        Story sp = Game.handle.GetComponent<Story>();
        if (sp.plotArray.Count == 0)
            return;

        int story = PlayerPrefs.GetInt("__THE_CROODS_GAME__Story", 0);
        if (Game.CurrentSceneName == "Award")
        {
        }
        else if (Game.CurrentSceneName == "Lobby" && story == 0 &&
            Global.Host.passScenes.Count == 0 && !RookieGuide.IsPass(RookieGuide.Phase.EnterLobby))
        {
            // Reached only when the story flag saved by Plot is still 0, no scenes have been
            // passed, and the lobby guide step is unpassed.
            GameObject plot = Instantiate(Resources.Load("Story_UI")) as GameObject;
            Transform anchor = Game.CurrentScene.uiRoot.transform.FindChild("Camera/Anchor");
            // The local transform is reset after parenting, so the prefab sits at the anchor
            // origin with unit scale.
            plot.transform.parent = anchor;
            plot.transform.localPosition = Vector3.zero;
            plot.transform.localRotation = Quaternion.identity;
            plot.transform.localScale = Vector3.one;

            Plot p = plot.GetComponent<Plot>();
            // The first entry is used whatever its level field holds.
            p.data = sp.plotArray[0];
        }
    }
}
