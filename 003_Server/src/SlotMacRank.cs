/*
 * Shows SlotMacGlobal.gamblers four per page in slots Net/Player0 to Player3, and highlights in
 * green the entry whose userId matches this device. Prev and Next move the page within its bounds
 * and refill the panel, and Close destroys it.
 */
using UnityEngine;

public class SlotMacRank : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        FillFriendsPanel();
    }

    int pageNum = 0;

    void OnPrev()
    {
        if (pageNum == 0)
        {
            return;
        }

        --pageNum;

        pageNum = Mathf.Max(0, pageNum);

        FillFriendsPanel();
    }

    void OnNext()
    {
        // Last page index: 9 gamblers give 9/4 = 2, and 8 give 2 − 1 = 1. An empty list gives −1,
        // so pageNum 0 never equals it, and the clamp below keeps the page at 0.
        int totalpage = SlotMacGlobal.gamblers.Count / 4;
        if (SlotMacGlobal.gamblers.Count % 4 == 0)
        {
            totalpage--;
        }
        if (pageNum == totalpage)
        {
            return;
        }
        ++pageNum;

        pageNum = Mathf.Max(0, Mathf.Min(pageNum, totalpage));

        FillFriendsPanel();
    }

    void FillFriendsPanel()
    {
        int count = 0;
        // i walks this page's slice of the list while count picks the slot; for page 1, i runs
        // from 4 to 7 into slots 0 to 3.
        for (int i = pageNum * 4; i < SlotMacGlobal.gamblers.Count &&
            count < 4; ++i, ++count)
        {
            Transform panel = transform.FindChild("Net/Player" + count);
            panel.gameObject.SetActive(true);

            UISprite bk = panel.FindChild("bk").GetComponent<UISprite>();
            if (SlotMacGlobal.gamblers[i].userId == SystemInfo.deviceUniqueIdentifier)
            {
                bk.color = Color.green;
            }
            else
            {
                bk.color = Color.white;
            }

            UILabel index = panel.FindChild("Num").GetComponent<UILabel>();
            index.text = "(" + (i + 1) + ")";

            UILabel username = panel.FindChild("Name").GetComponent<UILabel>();
            if (!string.IsNullOrEmpty(SlotMacGlobal.gamblers[i].username))
            {
                username.text = SlotMacGlobal.gamblers[i].username;
            }
            else
            {
                // The fallback shows the first eight characters of the id and assumes the id is at
                // least that long.
                username.text = SlotMacGlobal.gamblers[i].userId.Substring(0, 8);
            }


            UILabel gold = panel.FindChild("Pet/Label").GetComponent<UILabel>();
            gold.text = SlotMacGlobal.gamblers[i].gold.ToString();
        }

        // Slots with no entry on this page, such as three of the four on a last page holding one
        // gambler, are hidden.
        for (; count < 4; ++count)
        {
            Transform panel = transform.FindChild("Net/Player" + count);
            panel.gameObject.SetActive(false);
        }
    }

    void OnClose()
    {
        Destroy(gameObject);
    }
}
