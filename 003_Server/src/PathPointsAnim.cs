/*
 * Reveals dots between levels on a map. The dots are children named "dian" plus a two-digit index,
 * and each PathPoint gives the inclusive index range of one path. Start shows the dots of paths
 * already passed and picks one path to animate. A coroutine then lights that path's dots one at a
 * time every delay seconds; after the last one it hides them all and starts over.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class PathPoint{
    public int begin;
    public int end;
} 


public class PathPointsAnim : MonoBehaviour {

    public int animPath = -1 ;
    public System.Collections.Generic.List<PathPoint> points = new System.Collections.Generic.List<PathPoint>() ;
    private int index = 0;
    public float delay = 0.6f;

	// Use this for initialization
	void Start () {
        int adjust = 0;
        int curLevel= 0 ;
        if (Global.Host.passScenes.Count > 0)
        {
            // The current level is the levelID of the last passed scene, or 0 when none has been
            // passed.
            curLevel = Global.Host.passScenes[Global.Host.passScenes.Count - 1].levelID;
        }
        for (int i = 0; i <= curLevel; i++)
        {
            Common.LevelInfo tl = Global.Host.passScenes.Find((li) => 
                { return li.levelID == (i+1); });
            if (tl != null)
            {
                // When level i+1 has been passed and i is above 0, every dot of path i-1 is shown.
                if (i > 0)
                {
                    for (int j = points[i-1].begin; j <= points[i-1].end; j++)
                    {
                        transform.FindChild("dian" + j.ToString("D2")).gameObject.SetActive(true);
                    }
                }
                continue;
            }
            else
            {
                // At the first unpassed level the loop ends. An arena level that is not the
                // current level is skipped and counted in adjust. A normal level animates path
                // i-1-adjust; e.g. i = 3 after one skipped arena level gives path 1.
                if (Common.AssetLoader.Instance.levels[i].mode == Level.Mode.Arena)
                {// arean mode
                    if(curLevel == i)
                    {
                        animPath = i - 1;
                        if (animPath >= 0)
                            index = points[animPath].begin;
                        break;
                    }
                    else
                    {
                        adjust += 1;
                    }
                }
                else
                {// nomal mode
                    if (i > 0 && i <= this.points.Count)
                    {
                        animPath = i - 1 - adjust;
                        index = points[animPath].begin;
                        break;
                    }
                }
            }
        }
        // If no path was chosen, animPath stays -1 and nothing animates.
        if (animPath >= 0)
        {
            StartCoroutine(UpdatePointsAnimation());
        }
	}

    IEnumerator UpdatePointsAnimation()
    {
        while(true)
        {
            transform.FindChild("dian" + index.ToString("D2")).gameObject.SetActive(true);
            yield return new WaitForSeconds(delay);
            index++;

            // Once the index passes the end of the range, the whole path is hidden and lighting
            // restarts from its first dot.
            if(index > points[animPath].end)
            {
                for(int i = points[animPath].begin; i <= points[animPath].end; i ++)
                    transform.FindChild("dian" + i.ToString("D2")).gameObject.SetActive(false);
                index = points[animPath].begin;
            }
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
