/*
 * Builds the level-select grid for the first 15 levels (or fewer) in AssetLoader.Instance.levels,
 * attaching a LevelParam that holds each level's id. Levels found in Global.Host.passScenes show
 * their number and stars. The level right after the last passed one shows "?", and other locked
 * ones show "X" with their collider disabled. Tapping a level stores its id in Global.WillEnter
 * and loads the Battle scene.
 */
using GCore;
using Common;
using UnityEngine;

public class LgEntryway : MonoBehaviour
{
    const int DisplayCount = 15;
    Transform lvlRoot;

	void Start()
	{
        lvlRoot = transform.FindChild("Camera/Anchor/Panel/Widget");

        for (int i = 0; i < DisplayCount && i < AssetLoader.Instance.levels.Count; i++)
        {
            Transform level = lvlRoot.FindChild("Level_" + i);

            LevelParam lp = level.GetComponent<LevelParam>();

            // The component is added on first use so that OnEnterLevel can always read it.
            if (lp == null)
            {
                lp = level.gameObject.AddComponent<LevelParam>();
            }

            lp.level_id = AssetLoader.Instance.levels[i].ID;

            LevelInfo li = Global.Host.passScenes.Find(pl => pl.levelID == AssetLoader.Instance.levels[i].ID);

            if (li != null)
            {
                Transform t = level.FindChild("Label");
                UILabel tl = t.GetComponent<UILabel>();
                tl.text = (i + 1).ToString();
            }
            else
            {
                // With nothing passed, only the first level is open.
                if (Global.Host.passScenes.Count == 0)
                {
                    SetDowillPassLevel(i == 0, i, level);
                }
                else
                {
                    // The next playable level is the one whose id is one above the last entry in
                    // passScenes; if that id is 1004, level 1005 shows "?".
                    SetDowillPassLevel(AssetLoader.Instance.levels[i].ID == (Global.Host.passScenes[Global.Host.passScenes.Count - 1].levelID + 1), i, level);
                }
            }
            
            for (int j = 0; j < 3; j++)
            {
                Transform star = level.FindChild("Star" + j);
                // Star j shows when the stored star count exceeds j, so 2 stars light Star0 and
                // Star1.
                star.gameObject.SetActive(li != null && li.star - j > 0);
            }
        }
	}

    void SetDowillPassLevel(bool will, int i, Transform lvl)
    {
        if (will)
        {
            Transform t = lvlRoot.FindChild("Level_" + i + "/Label");
            UILabel tl = t.GetComponent<UILabel>();
            tl.text = "?";
        }
        else
        {
            Transform t = lvl.FindChild("Label");
            if (t == null)
            {
                UnityEngine.Debug.Log("not find " + i);
            }

            UILabel tl = t.GetComponent<UILabel>();
            tl.text = "X";

            // Disabling the collider keeps locked levels from sending OnEnterLevel.
            lvl.GetComponent<Collider>().enabled = false;
        }
    }
    
    void OnClose()
    {
        Game.ChangeScene("Lobby", 0.0f);
    }
    
    void OnEnterLevel(GameObject arg)
    {
        LevelParam lp = arg.GetComponent<LevelParam>();

        Global.WillEnter = lp.level_id;

        Game.ChangeScene("Battle", 0.0f);
    }
}
