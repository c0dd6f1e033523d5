/*
 * Runs a cup-shuffling guessing mini-game. Start prepares the scene and the daily free tries, and
 * StartGame launches a round. StartRound shows the bait under the lucky cup, then Play and
 * OnComplete chain random pairwise swaps until the round's swap count is reached and clicks are
 * enabled. Update raycasts the click, opens the chosen cup and hands off to OnPickComplete, which
 * spends a try and saves rewards through UpdatePlayerData. Callbacks named by string on the tip
 * tween (OnPassLevelDelay, OnPassLevel, OnUnpassLevel) then advance the level or bring back the
 * start button. The fields playing, round and enableClick gate input between these stages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Common;

public class CupMakers : MonoBehaviour 
{
	public GameObject bait;
	/// <summary>
	/// Waypoints for one swap: one cup walks clockwise and the other walks counterclockwise. Play
	/// reverses both lists to run the same swap in the opposite direction.
	/// </summary>
	[System.Serializable]
	public class Path
	{
		public List<Transform> clockwise = new List<Transform>();
		public List<Transform> counterclockwise = new List<Transform>();
	}

	/// <summary>
	/// cups is indexed by slot, not by cup. Play swaps entries after each move so that indices 0, 1
	/// and 2 always name the cups now in those slots, matching paths 0 (slots 0 and 1), 1 (slots 2
	/// and 1) and 2 (slots 0 and 2).
	/// </summary>
	public List<Cup> 	cups = new List<Cup>();
	public List<Path> 	paths = new List<Path>();

	/// <summary>
	/// Index into guessLevel; it starts at 1 and OnPassLevelDelay caps it at 30.
	/// </summary>
	[NonSerialized]
	public int 			level = 1;
	/// <summary>
	/// These are defaults only; StartRound overwrites interval, swapDelay and minSwapTimes from the
	/// level's GuessInfo.
	/// </summary>
	private float 		interval = 0.6f;
	private float 		swapDelay = 0.5f;
	private int 		minSwapTimes = 4;
	private int 		swapCount = 0;

	/// <summary>
	/// playing blocks clicks while cups move. round counts started rounds, and 0 means clicks are
	/// ignored. luckCup holds the uid of the cup hiding the bait, not its slot.
	/// </summary>
	private bool playing = false;
	private int round = 0;
	private int luckCup = 0;
	/// <summary>
	/// Set only when a round's last swap finishes and cleared by the first pick, so each round
	/// accepts one click.
	/// </summary>
	private bool enableClick = false;

	private Transform startBtn;
	private UILabel tipsLab;
	private UILabel lvlLab;
	private UILabel remainLab;
	private UILabel consumeLab;
	private UILabel awardLab;

	/// <summary>
	/// One entry is picked at random as feedback after a miss, and one from winWords after a hit.
	/// </summary>
	private string[] lossWords = new string[]
	{
		"太快了吗？",
		"别瞎猜了，看准了再选",
		"是不是眼花了",
	};
	private string[] winWords = new string[]
	{
		"这个太简单了",
		"还能再快点不？",
		"太慢没意思",
	};
	
	private string selectTips = "猜猜肉在哪儿？\n（请选择）";

	private IEnumerator Start()  
	{
		// Requests the ranking only when none is held yet; the reply reaches OnRankResponse.
		if (GuessCupGlobal.gamblers.Count == 0)
		{
			GuessCupGlobal.SendRankMessage(this);
		}

		yield return new WaitForEndOfFrame();
		
		LgLoading.Hide();
		Game.CurrentScene.uiRoot = gameObject;

		if (AssetLoader.Instance == null)  
		{
			AssetLoader.Init(new AssetManager());   
		}

		// Every renderer under this object is switched off.
		Renderer[] children = transform.GetComponentsInChildren<Renderer>();
		int i = 0;
		while( i < children.Length )
		{
			children[i].enabled = false;
			i ++;
		}

		// Integer Random.Range excludes the maximum, so this picks uid 1, 2 or 3. The same cup
		// stays lucky for every later round.
		luckCup = UnityEngine.Random.Range(1, 4);
		bait.SetActive(false);

		// Free tries must be recomputed before OnInitView reads guessTimes.
		CaleGuessTimes();
		OnInitView();
	}

	private void OnInitView()
	{
		// UI references are looked up once; a non-null startBtn marks that this has already run.
		if (startBtn == null)
		{
			GameObject root = GameObject.Find("UIRoot");
			Transform anchor = root.transform.FindChild("Camera/Anchor/Panel");
			anchor.gameObject.SetActive(true);

			startBtn = anchor.FindChild("StartBtn");
			tipsLab = anchor.FindChild("Label").GetComponent<UILabel>();

			// With no free tries left the tip warns that diamonds will be spent; otherwise the tip
			// is hidden.
			if (Global.Host.guessTimes <= 0)
			{
				tipsLab.text = "免费次数已用完，继续将花费钻石。";
			}
			else
			{
				tipsLab.gameObject.SetActive(false);
			}

			GuessInfo info = AssetLoader.Instance.guessLevel[level];
			lvlLab = anchor.FindChild("LevelLab").GetComponent<UILabel>();
			lvlLab.text = info.name;

			awardLab = anchor.FindChild("AwardLab").GetComponent<UILabel>();
			UpdateAwardTips(info);

			consumeLab = anchor.FindChild("ConsumeLab").GetComponent<UILabel>();
			remainLab = anchor.FindChild("RemainLab").GetComponent<UILabel>();
			// Shows either the remaining free tries or, once they reach zero, the diamond cost of
			// the next round.
			if (Global.Host.guessTimes > 0)
			{
				remainLab.text = NGUITools.L("剩余次数：") + Global.Host.guessTimes;
				consumeLab.gameObject.SetActive(false);
			}
			else
			{

				remainLab.gameObject.SetActive(false);
				consumeLab.gameObject.SetActive(true);
				consumeLab.text = NGUITools.L("本次消耗：") + info.consume + " " + NGUITools.L("钻石");
			}
			Transform rankBtn = anchor.FindChild("RankBtn");
			rankBtn.gameObject.SetActive((GuessCupGlobal.gamblers.Count > 0));
		}

	}

	/// <summary>
	/// Uses the first positive reward kind in the order meat, item, gem, pet, the same order
	/// UpdatePlayerData pays out in. If the item id is not found, or the pet id is not in roles,
	/// the label keeps its old text.
	/// </summary>
	private void UpdateAwardTips(GuessInfo gi)
	{
		if (gi.awardMeat > 0)
		{
			awardLab.text = NGUITools.L("本关奖励：") + gi.awardMeat + " " + NGUITools.L("肉");
		}
		else if (gi.awardItem > 0)
		{
			Item itm = AssetLoader.Instance.items.Find((Item tm) => 
			                                           {
				return (tm.id == gi.awardItem); 
			});
			if (itm != null)
			{
				awardLab.text = NGUITools.L("本关奖励：") + NGUITools.L(itm.name);
			}
		}
		else if (gi.awardGem > 0)
		{
			awardLab.text = NGUITools.L("本关奖励：") + gi.awardGem + " " + NGUITools.L("钻石");
		}
		else if (gi.awardPet > 0 && AssetLoader.Instance.roles.ContainsKey(gi.awardPet))
		{
			Role role = AssetLoader.Instance.roles[gi.awardPet];
			awardLab.text = NGUITools.L("本关奖励：") + NGUITools.L(role.name);
		}
	}

	private void Update()  
	{
		// Clicks count only after a round has started, the cups have stopped and no pick has been
		// made yet.
		if (!playing && round > 0 && enableClick)  
		{  
			if (Input.GetMouseButtonDown(0))  
			{  
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

				RaycastHit hitInfo;
				// Only colliders on the Player layer within the camera's far clip distance are
				// hit.
				if (Physics.Raycast(ray, out hitInfo, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("Player")))
				{
					Cup cup = hitInfo.collider.gameObject.GetComponent<Cup>();
					if (cup != null)
					{
						cup.Open();
						// Compares uids, so the lucky cup is found wherever the swaps moved it.
						// When the tip's tween ends, it calls OnPassLevelDelay on a hit or
						// OnUnpassLevel on a miss.
						if (luckCup == cup.uid)
						{
							bait.SetActive(true);
							bait.transform.position = cup.transform.position;
							// 选中成功！进入下一关
							int rn = UnityEngine.Random.Range(0, winWords.Length);
							SetTips(winWords[rn], "OnPassLevelDelay");
						}
						else
						{
							int rn = UnityEngine.Random.Range(0, lossWords.Length);
							SetTips(lossWords[rn], "OnUnpassLevel");
						}
						OnPickComplete(cup);
					}
				}
			}
		}
	}

	/// <summary>
	/// Spends one try and saves the outcome. guessTimes may drop below zero, and UpdatePlayerData
	/// charges diamonds exactly when the decremented value is negative: 0 free tries becomes -1 and
	/// the level's consume is deducted. Rewards use the level before OnPassLevelDelay raises it.
	/// </summary>
	private void OnPickComplete(Cup c)
	{
		enableClick = false;

		Global.Host.guessTimes --;

		UpdatePlayerData(Global.Host.guessTimes, level, luckCup == c.uid);
		
		if (Global.Host.guessTimes > 0)
		{
			remainLab.text = NGUITools.L("剩余次数：") + Global.Host.guessTimes;
			consumeLab.gameObject.SetActive(false);
		}
		else
		{
			remainLab.gameObject.SetActive(false);
			consumeLab.gameObject.SetActive(true);
			consumeLab.text = NGUITools.L("本次消耗：") + AssetLoader.Instance.guessLevel[level].consume + " " + NGUITools.L("钻石");
		}

		// From level 6 on, each pick posts the level to the share service, whose reply refreshes
		// the ranking through OnRankResponse.
		if (level >= 6)
		{
			GuessCupGlobal.SendShareMessage(this);
		}
	}

	/// <summary>
	/// Restarts the tip fade and names the method the tween calls on this object when it finishes.
	/// </summary>
	private void SetTips(string tips, string function)
	{
		tipsLab.text = tips;
		TweenAlpha tween = tipsLab.GetComponent<TweenAlpha>();
		tween.Reset();
		tween.PlayForward();
		tween.eventReceiver = this.gameObject;
		tween.callWhenFinished = function;
	}

	/// <summary>
	/// Closes open cups, shows the bait under the lucky cup for one second, then starts the swap
	/// chain. swapDelay is 64% of the level's swap speed, so 0.5 gives 0.32 seconds before each
	/// swap.
	/// </summary>
	private IEnumerator StartRound()  
	{
		playing = true;  
		round ++;

		GuessInfo gi = AssetLoader.Instance.guessLevel[level];

		interval = gi.swapSpeed;
		swapDelay = interval * 0.64f;
		minSwapTimes = gi.swapTimes;

		// OnComplete counts this up to end the round.
		swapCount = 0;

		// 如果有开启的杯子，合上它
		int i = 0;
		while(i < cups.Count)
		{
			if (cups[i].IsOpen && cups[i].uid != luckCup)
			{
				cups[i].Close();
			}
			i ++;
		}

		// 放奖励
		Cup c = FindCupByID(luckCup);
		bait.SetActive(true);
		bait.transform.position = c.transform.position;
		
		c.Open();
		
		yield return new WaitForSeconds(1);
		c.Close();

		// 隐藏奖励
		bait.SetActive(false);

		// 开始随机方向交换杯子
		base.StartCoroutine(Play(swapDelay));
	}


	/// <summary>
	/// Performs one swap after delay: it picks one of three paths, moves the path's two cups in
	/// opposite directions over interval seconds, then swaps their entries in cups. A roll of 2 or
	/// 3 (half the time) uses the lists as stored. A roll of 0 or 1 reverses both lists to swap the
	/// other way round, then reverses them back, because the Path lists are shared by every swap.
	/// </summary>
	private IEnumerator Play(float delay)  
	{  
		playing = true;  
		yield return new WaitForSeconds(delay);
		
		int rp = UnityEngine.Random.Range(0, 3);
		Path p = paths[rp];

		if (rp == 0)
		{
			int roll = UnityEngine.Random.Range(0, 4);
			if (roll > 1)
			{
				cups[0].MoveTo(interval, p.clockwise.ToArray(), null);
				// Only the second cup's move gets this object as receiver, leaving one receiver
				// per swap.
				cups[1].MoveTo(interval, p.counterclockwise.ToArray(), this.gameObject);
			}
			else
			{
				p.clockwise.Reverse();
				cups[1].MoveTo(interval, p.clockwise.ToArray(), null);
				
				p.counterclockwise.Reverse();
				cups[0].MoveTo(interval, p.counterclockwise.ToArray(), this.gameObject);
				
				p.clockwise.Reverse();
				p.counterclockwise.Reverse();
			}
			// Keeps cups in slot order after the move.
			Swap(cups, 0, 1);
		}
		else if (rp == 1)
		{
			int roll = UnityEngine.Random.Range(0, 4);
			if (roll > 1)
			{
				cups[2].MoveTo(interval, p.clockwise.ToArray(), null);
				cups[1].MoveTo(interval, p.counterclockwise.ToArray(), this.gameObject);
			}
			else
			{
				p.clockwise.Reverse();
				cups[1].MoveTo(interval, p.clockwise.ToArray(), null);
				
				p.counterclockwise.Reverse();
				cups[2].MoveTo(interval, p.counterclockwise.ToArray(), this.gameObject);
				
				p.clockwise.Reverse();
				p.counterclockwise.Reverse();
			}
			Swap(cups, 2, 1);
		}
		else if (rp == 2)
		{
			int roll = UnityEngine.Random.Range(0, 4);
			if (roll > 1)
			{
				cups[0].MoveTo(interval, p.clockwise.ToArray(), null);
				cups[2].MoveTo(interval, p.counterclockwise.ToArray(), this.gameObject);
			}
			else
			{
				p.clockwise.Reverse();
				cups[2].MoveTo(interval, p.clockwise.ToArray(), null);
				
				p.counterclockwise.Reverse();
				cups[0].MoveTo(interval, p.counterclockwise.ToArray(), this.gameObject);
				
				p.clockwise.Reverse();
				p.counterclockwise.Reverse();
			}
			Swap(cups, 0, 2);
		}
	}

	/// <summary>
	/// Raises the level, at most to 30, and fades in the new level's name. When that tween ends,
	/// OnPassLevel refreshes the labels and the start button.
	/// </summary>
	private void OnPassLevelDelay()
	{
		level = Mathf.Min(level + 1, 30);
		tipsLab.text = AssetLoader.Instance.guessLevel[level].name;
		TweenAlpha tween = tipsLab.GetComponent<TweenAlpha>();
		tween.Reset();
		tween.PlayForward();
		tween.eventReceiver = this.gameObject;
		tween.callWhenFinished = "OnPassLevel";
	}

	private void OnPassLevel()
	{
		lvlLab.text = AssetLoader.Instance.guessLevel[level].name;
		UpdateAwardTips(AssetLoader.Instance.guessLevel[level]);
		startBtn.gameObject.SetActive(true);
		if (Global.Host.guessTimes <= 0)
		{
			tipsLab.text = "免费次数已用完，继续将花费钻石。";
		}
	}

	/// <summary>
	/// After a miss the level stays the same and the start button returns.
	/// </summary>
	private void OnUnpassLevel()
	{
		startBtn.gameObject.SetActive(true);
		if (Global.Host.guessTimes <= 0)
		{
			tipsLab.text = "免费次数已用完，继续将花费钻石。";
		}
	}

	/// <summary>
	/// Each round needs round + swapTimes finished swaps, so later rounds swap more: round 3 with
	/// swapTimes 4 stops after 7. It then shows the selection prompt and allows one click.
	/// </summary>
	private void OnComplete()  
	{
		swapCount ++;
		if (swapCount < round + minSwapTimes)  
		{
			base.StartCoroutine(Play(swapDelay));
		}
		else
		{
			tipsLab.gameObject.SetActive(true);
			tipsLab.text = selectTips;
			enableClick = true;
			playing = false;
		}
	}

	/// <summary>
	/// Matches by uid and returns null if no cup has it.
	/// </summary>
	public Cup FindCupByID(int id)
	{
		return( cups.Find( ( Cup c1 ) =>{ return( c1.uid==id );} ) );
	}

	private static void Swap(IList<Cup> list, int indexA, int indexB) 
	{
		Cup tmp = list[indexA];
		list[indexA] = list[indexB];
		list[indexB] = tmp;
	}

	/// <summary>
	/// Resets free tries once per calendar day. lastGuessDate is stored as yyyy-MM-dd and parsed as
	/// midnight, so any time on a later day is at least one day past it and restores 6 tries. An
	/// empty date also gives 6, a date that fails to parse gives 0, and on the same day nothing
	/// changes.
	/// </summary>
	private static void CaleGuessTimes()
	{
		string[] v_dStr = (Global.Host.lastGuessDate ?? string.Empty).Split('-');
		try
		{	
			if (!string.IsNullOrEmpty(Global.Host.lastGuessDate))
			{
				int year = int.Parse(v_dStr[0]);
				int month = int.Parse(v_dStr[1]);
				int day = int.Parse(v_dStr[2]);
				DateTime lastGuessDate = new DateTime(year, month, day, 0, 0, 0);
				if ((NetTime.Now - lastGuessDate).TotalDays >= 1 )
				{
					UpdatePlayerData(6, 0);
	            }
			}
			else
			{
				UpdatePlayerData(6, 0);
            }
		}  
		catch (Exception )
		{
			UpdatePlayerData(0, 0);  
		}
	}

	/// <summary>
	/// Writes only when the cache read returns a positive value, and replaces Global.Host with the
	/// cached copy before applying guessTimes and today's date. A level of 0, as CaleGuessTimes
	/// passes, skips charges and rewards. Otherwise diamonds are charged when guessTimes is
	/// negative, and a win pays only the first positive reward kind.
	/// </summary>
	private static void UpdatePlayerData(int guessTimes, int level, bool won = false)
	{
		PlayerInfo info;
		if (AnalogServer.ReadObjectFromCache<PlayerInfo>(out info) > 0)
		{
			Global.Host = info;
			Global.Host.guessTimes = guessTimes;
			Global.Host.lastGuessDate = NetTime.Now.ToString("yyyy-MM-dd");
			if (level > 0)
			{
				if (guessTimes < 0)
				{
					Global.Host.gem -= AssetLoader.Instance.guessLevel[level].consume;
				}

				GuessInfo gi = AssetLoader.Instance.guessLevel[level];
				if (won && gi.awardMeat > 0)
				{
					Global.Host.hasMeatCount += gi.awardMeat;
				}
				else if (won && gi.awardItem > 0)
				{
					Global.Host.AddItem(gi.awardItem, 1);
				}
				else if (won && gi.awardGem > 0)
				{
					Global.Host.gem += gi.awardGem;
				}
				else if (won && gi.awardPet > 0)
				{
					Global.Host.GenPets(gi.awardPet);
					
					if (Global.Host.FindIndexRole(gi.awardPet) < 0)
					{
						PlayerPrefs.SetInt("__THE_CROODS_GAME___NewPet", 1);
					}
				}
			}
            
			// lastSaveDate uses local time, while lastGuessDate uses NetTime.
			Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss"); 
			AnalogServer.WriteObjectToCache(Global.Host);
		}
	}

	private void StartGame()
	{
		// A round starts on free tries, or with none left only if the player holds at least the
		// level's diamond cost. Otherwise a purchase prompt names OnBuyGemItem and OnCancelBuy as
		// its handlers.
		if ((Global.Host.guessTimes <= 0) && (Global.Host.gem < AssetLoader.Instance.guessLevel[level].consume))
		{
			LgMessageBox.Show("钻石不足，请充值？", "OnBuyGemItem", "OnCancelBuy");
			return;
		}
		StartCoroutine(StartRound());  
		tipsLab.gameObject.SetActive(false);
		startBtn.gameObject.SetActive(false);
	}

	private void OnClose()
	{
		Game.ChangeScene("Lobby", 0f);
	}

	private void OnBuyGemItem()
	{
		// Without a network connection no purchase is attempted, and the dialog closes through
		// OnCancelBuy. Otherwise five rounds' worth of diamonds is bought: a consume of 10 buys
		// 50.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			LgMessageBox.ShowSingleDialog("您的终端没有开启网络连接，将不能享受包月权益及其他活动优惠。", "OnCancelBuy");
		}
		else
		{
    		LgMessageBox.Hide();
			LgPayment.Buy(AssetLoader.Instance.guessLevel[level].consume * 5);
		}
	}

	private void OnCancelBuy()
	{
		LgMessageBox.Hide();
	}

	/// <summary>
	/// Adds the ranking panel prefab under the anchor; GuessCupRank fills the panel and destroys it
	/// on close.
	/// </summary>
	private void OnOpenRank()
	{
		GameObject root = GameObject.Find("UIRoot");
		Transform anchor = root.transform.FindChild("Camera/Anchor");

		NGUITools.AddChild(anchor.gameObject, Resources.Load("GuessRanking_UI") as GameObject);
	}

	/// <summary>
	/// Reply handler named in GuessCupGlobal's requests; the rank button shows only when the parsed
	/// list is not empty.
	/// </summary>
	private void OnRankResponse(string result)
	{
		GuessCupGlobal.ParseRank(result);

		GameObject root = GameObject.Find("UIRoot");
		Transform rankBtn = root.transform.FindChild("Camera/Anchor/Panel/RankBtn");
		
		rankBtn.gameObject.SetActive((GuessCupGlobal.gamblers.Count > 0));
	}
}
