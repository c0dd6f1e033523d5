/*
 * Shows two paged lists of four rows under Net/Player0 to Player3: the arena ranking from
 * Global.ArenaRank (tab 0) and friends from Global.Friends (tab 1). pageNum selects rows starting
 * at pageNum * 4. OnPrev and OnNext move it and redraw whichever tab currentTab names, and the tab
 * handlers reset to page 0. Start draws the ranking only when the network is reachable and shows a
 * loading panel while either list is empty; UpdateFriendsPanel hides the panel and redraws.
 */
using GCore;
using UnityEngine;
using System.Collections;
using Common;

public class LgEnRanking : MonoBehaviour
{
    /// <summary>
    /// Zero-based page index shared by both tabs.
    /// </summary>
    int pageNum = 0;
    Transform node;

    // 0 Ranking, firends 1
    int currentTab = -1;

    IEnumerator Start()
    {
        node = transform.FindChild("Camera/Anchor/Panel");
      
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Global.Friends.Count == 0 || Global.ArenaRank.Count == 0)
            {
                // The loading panel stays up until UpdateFriendsPanel hides it.
                ShowLoading(true); 
            }

            FillArenaChallengers();
        }

        yield return new WaitForEndOfFrame();

        // currentTab stays -1 until the end of the first frame, so before then neither
        // OnChangeRank handler switches tabs.
        currentTab = 0;
    }

    void OnClose()
    {
        Game.ChangeScene("Lobby", 0.0f);
    }
    
    void OnPrev()
    {
        if (pageNum == 0)
        {
            return;
        }

        pageNum--;
        pageNum = Mathf.Max(0, pageNum);

        if (currentTab == 1)
        {
            FillFriendsPanel();
        }
        else
        {
            FillArenaChallengers();
        }
    }

    void ShowLoading(bool show)
    {
        transform.FindChild("Camera/Anchor/Waitting_UI").gameObject.SetActive(show);
    }

    void UpdateFriendsPanel()
    {
        ShowLoading(false);

        if (currentTab == 1)
        {
            FillFriendsPanel();
        }
        else
        {
            FillArenaChallengers();
        }
    }

    void FillArenaChallengers()
    {
        int i = 0;

        // j walks the list and i walks the four slots. With pageNum 2 and 10 entries, slots 0 and
        // 1 show entries 8 and 9, and the loop below hides slots 2 and 3.
        for (int j = pageNum * 4; j < Global.ArenaRank.Count && i < 4; i++, j++)
        {
            Transform playerNode = node.FindChild("Net/Player" + i);
            playerNode.gameObject.SetActive(true);

            UISprite sp = playerNode.FindChild("bk").GetComponent<UISprite>();

            // The host's own row is tinted green when its userId equals this device's identifier.
            if (Global.ArenaRank[j].userId == SystemInfo.deviceUniqueIdentifier)
            {
                sp.color = Color.green;
            }
            else
            {
                sp.color = Color.white;
            }

            UILabel label = playerNode.FindChild("Name").GetComponent<UILabel>();
            label.text = "[11ed11][No." + Global.ArenaRank[j].arenaRank + "][-]  " + Global.ArenaRank[j].name;

            playerNode.FindChild("Star").gameObject.SetActive(false);
            playerNode.FindChild("Pet").gameObject.SetActive(false);
            Transform tf = playerNode.FindChild("Flag");
            tf.gameObject.SetActive(true);
            UISprite flagSprite = tf.GetComponent<UISprite>();

            string[] countries = new string[] { "jp", "us", "vg", "et", "fj" };

            string country = "cn";

            // An unknown country is replaced by a random one and written back into the list, so
            // the row keeps the same flag on later pages.
            if (AssetLoader.Instance.countries.ContainsKey(Global.ArenaRank[j].country))
            {
                country = Global.ArenaRank[j].country;
            }
            else
            {
                country = countries[UnityEngine.Random.Range(0, countries.Length)];
                Global.ArenaRank[j].country = country;
            }

            UILabel lab = tf.FindChild("Label").GetComponent<UILabel>();

            if (Global.Language == GCore.Language.English)
            {
                lab.text = AssetLoader.Instance.countries[country].enName;
            }
            else
            {
                lab.text = AssetLoader.Instance.countries[country].chName;
            }

            flagSprite.spriteName = country;

            Transform maxPetNode = playerNode.FindChild("MaxPet");
            maxPetNode.gameObject.SetActive(true);

            UISprite pet = maxPetNode.GetComponent<UISprite>();

            // The pet icon is set only when a max-level pet exists.
            if (Global.ArenaRank[j].MaxLevelPet != null)
            {
                pet.spriteName = Global.ArenaRank[j].MaxLevelPet.property.icon;
            }
        }

        for (; i < 4; i++)
        {
            Transform playerNode = node.FindChild("Net/Player" + i);
            playerNode.gameObject.SetActive(false);
        }
    }

    void FillFriendsPanel()
    {
        int i = 0;

        for (int j = pageNum * 4; j < Global.Friends.Count && i < 4; i++, j++)
        {
            Transform playerNode = node.FindChild("Net/Player" + i);
            playerNode.gameObject.SetActive(true);

            UISprite sp = playerNode.FindChild("bk").GetComponent<UISprite>();

            // This row is highlighted when the friend's icon field equals this device's
            // identifier.
            if (Global.Friends[j].icon == SystemInfo.deviceUniqueIdentifier)
            {
                sp.color = Color.green;
            }
            else
            {
                sp.color = Color.white;
            }

            UILabel label = playerNode.FindChild("Name").GetComponent<UILabel>();
            label.text = Global.Friends[j].name;
            playerNode.FindChild("Star").gameObject.SetActive(true); 
            playerNode.FindChild("Pet").gameObject.SetActive(true);

            UILabel star = playerNode.FindChild("Star/Label").GetComponent<UILabel>();
          
            playerNode.FindChild("Flag").gameObject.SetActive(false);
            playerNode.FindChild("MaxPet").gameObject.SetActive(false);

            // The passed level is shown by its name when it is found in the loaded levels, and
            // otherwise as the raw id.
            Level lvl = AssetLoader.Instance.levels.Find(ls => ls.ID == Global.Friends[j].passedLevel);

            if (lvl != null)
            {
                star.text = lvl.name;
            }
            else
            {
                star.text = Global.Friends[j].passedLevel.ToString();
            }

            UILabel pet = playerNode.FindChild("Pet/Label").GetComponent<UILabel>();
            pet.text = Global.Friends[j].petCount.ToString();
        }

        for (; i < 4; i++)
        {
            Transform playerNode = node.FindChild("Net/Player" + i);
            playerNode.gameObject.SetActive(false);
        }
    }

    void OnNext()
    {
        int number = 0;
        
        if (currentTab == 1)
        {
            number = Global.Friends.Count;
        }
        else
        {
            number = Global.ArenaRank.Count;
        }
        
        // sumPage is the last valid page index. 9 entries give 9 / 4 = 2 with remainder 1, so page
        // 2 is the last. 8 entries give 2 - 1 = 1. 0 entries give -1, so the guard below always
        // returns.
        int sumPage = number / 4;
        
        if (number % 4 == 0)
        {
            sumPage--;
        }
        
        if (pageNum >= sumPage)
        {
            return;
        }
        
        pageNum++;
        pageNum = Mathf.Min(pageNum, sumPage);

        if (currentTab == 1)
        {
            FillFriendsPanel();
        }
        else
        {
            FillArenaChallengers();
        }
    }

    public void OnChangeRank0()
    {
        pageNum = 0;

        // The page is always reset, but a redraw happens only when switching away from friends.
        if (currentTab == 1)
        {
            FillArenaChallengers();
            currentTab = 0;
        }
    }

    public void OnChangeRank1()
    {
        pageNum = 0;

        if (currentTab == 0)
        {
            FillFriendsPanel();
            currentTab = 1;
        }
    }
}
