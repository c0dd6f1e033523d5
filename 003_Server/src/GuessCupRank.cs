/*
 * Pages through GuessCupGlobal.gamblers four at a time on the ranking panel. OnPrev and OnNext
 * keep pageNum within bounds, and FillFriendsPanel redraws the four row slots.
 */
using UnityEngine;

public class GuessCupRank : MonoBehaviour 
{
	private int pageNum = 0;

	private void Start() 
	{
		FillFriendsPanel();
	}

	private void OnPrev()
	{
		if (pageNum == 0) return;

		pageNum --;
		pageNum = Mathf.Max(0, pageNum);
		FillFriendsPanel();
	}

	private void OnNext()
	{
		// Index of the last page: 8 gamblers give 2 - 1 = 1 and 9 give 2. With none it is -1, so
		// the early return keeps pageNum at 0.
		int v_NumPage = GuessCupGlobal.gamblers.Count / 4;
		if ((GuessCupGlobal.gamblers.Count % 4) == 0) v_NumPage--;

		if (pageNum >= v_NumPage) return;

		pageNum ++;
		pageNum = Mathf.Min(pageNum, v_NumPage);
		FillFriendsPanel();
	}

	private void FillFriendsPanel()
	{
		int index = 0;
		// Fills slots Player0 to Player3 from the page start and shows each 1-based rank. It
		// colours this device's row green and falls back to the first eight characters of userId
		// when the name is empty.
		for (int v_Num=(pageNum * 4); (v_Num < GuessCupGlobal.gamblers.Count) && (index < 4); v_Num++, index++)
		{
			Transform trans = this.transform.FindChild("Net/Player" + index.ToString());
			trans.gameObject.SetActive(true);
			UISprite bk = trans.FindChild("bk").GetComponent<UISprite>();
			if (GuessCupGlobal.gamblers[v_Num].userId == SystemInfo.deviceUniqueIdentifier)
			{
				bk.color = Color.green;
			}
			else
			{
				bk.color = Color.white;
			}
			UILabel numLab = trans.FindChild("Num").GetComponent<UILabel>();
			numLab.text = "(" + (v_Num + 1) + ")";
			
			UILabel nameLab = trans.FindChild("Name").GetComponent<UILabel>();
			if (!string.IsNullOrEmpty(GuessCupGlobal.gamblers[v_Num].username))
			{
				nameLab.text = GuessCupGlobal.gamblers[v_Num].username;
			}
			else
			{
				nameLab.text = GuessCupGlobal.gamblers[v_Num].userId.Substring(0, 8);
			}
			
			UILabel levelLab = trans.FindChild("Pet/Label").GetComponent<UILabel>();
			levelLab.text = GuessCupGlobal.gamblers[v_Num].level.ToString();
		}
	
		// Slots left empty on a short last page are hidden.
		for(;index < 4; index++)
		{
			Transform trans = this.transform.FindChild("Net/Player" + index.ToString());
			trans.gameObject.SetActive(false);
		}
	}

	private void OnClose()
	{
		Destroy(this.gameObject);
	}
	
}
