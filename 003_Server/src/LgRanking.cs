/*
 * Shows the friends ranking. With the stored auth flag at 1 and a network connection, it pages
 * through Global.Friends four at a time in the cells Net/Player0 to Player3. Otherwise it shows a
 * panel with the host's held-pet count and star count. UpdateFriendsPanel hides the loading
 * indicator and redraws the current page.
 */
using UnityEngine;

public class LgRanking : MonoBehaviour
{
	int pageNum = 0;
	Transform node;
	
	// Use this for initialization
	void Start ()
	{
		node = transform.FindChild("Camera/Anchor/Panel");
		
		int auth = PlayerPrefs.GetInt("__THE_CROODS_GAME__SinaAuth", 0);
		
 		if (auth == 1 && Application.internetReachability !=  NetworkReachability.NotReachable) {
			node.FindChild("Net").gameObject.SetActive(true);
			node.FindChild("NoNet").gameObject.SetActive(false);
			// The loading indicator is shown only while there are no friends and the list is not
			// marked as loaded.
			if (Global.Friends.Count == 0 && !Global.friendsLoaded)
				ShowLoading(true);
			
			FillFriendsPanel();
		} else {
			node.FindChild("Net").gameObject.SetActive(false);
			node.FindChild("NoNet").gameObject.SetActive(true);
			var theLab = node.FindChild("NoNet/Pet/Sprite/Label").GetComponent<UILabel>();
			theLab.text = Global.Host.holdPets.Count.ToString();
			theLab = node.FindChild("NoNet/Star/Sprite/Label").GetComponent<UILabel>();
			theLab.text = Global.Host.Stars.ToString();
		}
	}
	
	void OnClose()
	{
		Game.ChangeScene("Lobby");
	}
	
	void OnPrev()
	{
		if (pageNum == 0)
			return;
		--pageNum;
		pageNum = Mathf.Max(0, pageNum);
		
		FillFriendsPanel();
	}
	
	void ShowLoading(bool show)
	{
		transform.FindChild("Camera/Anchor/Waitting_UI").gameObject.SetActive(show);
	}
	
	void UpdateFriendsPanel()
	{
		ShowLoading(false);
		FillFriendsPanel();
	}
	
	void FillFriendsPanel()
	{
		int i = 0;
		// Cells fill from index pageNum*4. With 6 friends on page 1, j runs 4 and 5 into Player0
		// and Player1.
		for (int j = pageNum * 4; j < Global.Friends.Count && i < 4; ++i, ++j) {
			Transform cell = node.FindChild("Net/Player" + i);
			cell.gameObject.SetActive(true);
			var lab = (cell.FindChild("Name")).GetComponent<UILabel>();
			lab.text =  Global.Friends[j].name;
			lab = (cell.FindChild("Star/Label")).GetComponent<UILabel>();
			lab.text = Global.Friends[j].starCount.ToString();
			lab = (cell.FindChild("Pet/Label")).GetComponent<UILabel>();
			lab.text = Global.Friends[j].petCount.ToString();
			UITexture tex = (cell.FindChild("Icon")).GetComponent<UITexture>();
			if (Global.Friends[j].texture != null)
				tex.mainTexture = Global.Friends[j].texture;
		}
		// Hides the cells left over on a short page, such as Player2 and Player3 in the example
		// above.
		for (; i < 4; ++i) {
			Transform cell = node.FindChild("Net/Player" + i);
			cell.gameObject.SetActive(false);
		}
	}
	
	void OnNext()
	{
		// This is the last page index. 9 friends gives 2, while 8 gives 2 minus 1, that is 1,
		// since an exact multiple leaves no partial page. With no friends it is -1 and the method
		// returns.
		int maxPage = Global.Friends.Count / 4;
		if (Global.Friends.Count % 4 == 0)
			maxPage -= 1;
		if (pageNum >= maxPage)
			return;
		++pageNum;
		pageNum = Mathf.Min(pageNum, maxPage);
		
		FillFriendsPanel();
	}
	
	public void OnLoginWeibo()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			LgMessageBox.Show("您的终端没有开启网络连接。", string.Empty, string.Empty);
			return;
		}
	}
}
