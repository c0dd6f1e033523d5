/*
 * Runs a three-reel slot machine. OnSpin starts Play, which resets the reels, sends the bet
 * through SlotMacGlobal and lets each reel speed up while it waits. OnResponse parses the reply
 * and updates the cached player data. After at least MinEndDelay seconds, OnTheEndResult appends
 * one padding symbol and three result symbols to each reel and sets its deceleration.
 * OnRouletteAnim scrolls each reel down, discarding sprites that leave the view, until the result
 * symbols reach the stop line and OnStopRoulette snaps them; when all three reels have stopped,
 * OnStopAll shows the winnings and clears the spin state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;

public class SlotMachine : MonoBehaviour
{
    #region variable

    public const int Column     = 3;

    public const int InitFruitCount = 8;

    public const float MinEndDelay = 0.6f;

    public float lineSpacing = 5;

    float tileHeight = 80;

    /// <summary>
    /// Symbol ids 101 to 108 map to sprite names; Random.Range(101, 109) draws from exactly this
    /// set because its upper bound is exclusive.
    /// </summary>
    Dictionary<int, string> wagerMap = new Dictionary<int, string>();

    /// <summary>
    /// Items of each reel, ordered bottom to top, since every spawn is placed one tile above the
    /// previous last item.
    /// </summary>
    public List<Item>[] fruitArray = new List<Item>[3];

    /// <summary>
    /// Per-reel motion state: the speed limits and acceleration come from the inspector, while
    /// playing and the current speeds exist only at runtime.
    /// </summary>
    [System.Serializable]
    public class Roulette
    {
        [System.NonSerialized]
        public bool playing;

        public float maxRotSpeed = 100;
        public float minRotSpeed = 10; 
        public float acceleration = 10;

        [System.NonSerialized]
        public float rotSpeed;
        [System.NonSerialized]
        public float deceleration;
    }

    public Roulette[] roulettes = new Roulette[3];

    /// <summary>
    /// Seconds since the bet was sent during a spin; −1 marks no pending request and stops the
    /// counter.
    /// </summary>
    float networkdelay = -1f;

    ResultResponse result;
    BetRequest betRequest = new BetRequest();

    UISprite template;

    UILabel betLab;
    UILabel paidLab;
    UILabel goldLab;

    Transform effect;

    [System.NonSerialized]
    public int bonus;

    /// <summary>
    /// winnerPaid is the number shown in the paid label, and tempWinnerPaid is what remains to be
    /// counted up into it.
    /// </summary>
    int winnerPaid;
    int tempWinnerPaid;

    bool playing;

    /// <summary>
    /// Local y of the template, which serves as the reference for the stop, snap and removal lines
    /// on all reels.
    /// </summary>
    float tileY;

    #endregion

    #region property

    public BetRequest BetRequest
    {
        get
        {
            return betRequest;
        }
    }

    #endregion

    #region function

    void InitProperty()
    {
        wagerMap.Add(101, "77");
        wagerMap.Add(102, "alarm");
        wagerMap.Add(103, "apple");
        wagerMap.Add(104, "bar");
        wagerMap.Add(105, "coconut");
        wagerMap.Add(106, "orange");
        wagerMap.Add(107, "star");
        wagerMap.Add(108, "watermelons");
    }

    // Use this for initialization
    void Start()
    {
        // Order matters: SpawnItem needs the names from wagerMap, and it needs the template, tile
        // size and reel lists that InitView sets up.
        InitProperty();

        InitView();
        for (int i = 0; i < Column; i++)
        {
            UpdateItemTable(i, true);
        }
    }

    void InitView()
    {

        effect = transform.FindChild("Camera/Anchor/Panel/LHJ_1");

        betLab = transform.FindChild("Camera/Anchor/Panel/BetLab").GetComponent<UILabel>();

        goldLab = transform.FindChild("Camera/Anchor/Panel/MyGoldLab").GetComponent<UILabel>();

        paidLab = transform.FindChild("Camera/Anchor/Panel/WinnerPaidLab").GetComponent<UILabel>();
        goldLab.text = Global.Host.hasMeatCount.ToString();

        UIWidget widget = transform.FindChild("Camera/Anchor/Panel/View/C1").GetComponent<UIWidget>();

        template = transform.FindChild("Camera/Anchor/Panel/View/C1/Template").GetComponent<UISprite>();
        // tileHeight comes from the C1 reel widget, so all reels share one tile size.
        tileY = template.transform.localPosition.y;
        tileHeight = widget.height;
        template.gameObject.SetActive(false);

        Random.seed = (int)System.DateTime.Now.Ticks;

        for (int i = 0; i < Column; i++)
        {
            fruitArray[i] = new List<Item>();
        }

        // The rank button stays hidden until a ranking has been loaded.
        if (SlotMacGlobal.gamblers.Count == 0)
        {
            transform.FindChild("Camera/Anchor/Panel/RankBtn").gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (playing)
        {
            for (int col = 0; col < Column; col++)
            {
                if (roulettes[col].playing)
                {
                    // Mathf.Max makes maxRotSpeed a floor, so from rotSpeed 0 the first frame
                    // already yields maxRotSpeed, and the speed keeps growing by the acceleration
                    // after that.
                    if (result == null)
                    {
                        roulettes[col].rotSpeed =
                            Mathf.Max(roulettes[col].rotSpeed + roulettes[col].acceleration * Time.deltaTime,
                            roulettes[col].maxRotSpeed);
                    }
                    else
                    {
                        // Once the result is in, the speed falls by the computed deceleration but
                        // never below minRotSpeed.
                        roulettes[col].rotSpeed =
                            Mathf.Max(roulettes[col].rotSpeed - roulettes[col].deceleration * Time.deltaTime,
                            roulettes[col].minRotSpeed);
                    }

                    UpdateItemTable(col, false);

                    OnRouletteAnim(col);
                }
            }

            if (networkdelay >= 0)
            {
                networkdelay += Time.deltaTime;
            }
        }
    }

    IEnumerator OnTextAnim()
    {
        // Counts the label up by one per tick, at 0.06 s for amounts over 5 and 0.2 s otherwise,
        // so 10 takes about 0.6 s; winnerPaid is not reset, so the label keeps a running total.
        float delay = tempWinnerPaid > 5 ? 0.06f : 0.2f;
        while (tempWinnerPaid > 0)
        {
            yield return new WaitForSeconds(delay);
            winnerPaid++;
            paidLab.text = winnerPaid.ToString();
            tempWinnerPaid--;
        }
    }

    void Play()
    {
        if (playing)
        {
            return;
        }

        for (int i = 0; i < Column; i++)
        {
            roulettes[i].rotSpeed = 0;
            roulettes[i].playing = true;

            UpdateItemTable(i, true);
        }

        result = null;

        playing = true;

        if (Global.Host != null)
        {
            // Gold is a third of the meat count, for example 30 gives 10, or 1000 when there is no
            // host.
            BetRequest.gold = Global.Host.hasMeatCount / Column;
        }
        else
        {
            BetRequest.gold = 1000;
        }

        // SendMessage delivers OnResponse synchronously, so the locally settled reply is handled
        // before the next line; networkdelay still reads −1 then, and the wait becomes 0.6 − (−1)
        // = 1.6 s.
        SlotMacGlobal.SendBetMessage(this);

        networkdelay = 0;
    }

    void UpdateItemTable(int i, bool init)
    {
        // Refills a reel only before a result exists. The loop starts at Count − 1, so it adds 9 −
        // Count items, and an empty reel gets 9.
        if (fruitArray[i].Count < InitFruitCount && result == null)
        {
            if (init || roulettes[i].playing)
            {
                for (int j = fruitArray[i].Count - 1; j < InitFruitCount; j++)
                {
                    int id = Random.Range(101, 109);
                    while (isRepeat(i, id))
                    {
                        id = Random.Range(101, 109);
                    }
                    Item item = SpawnItem(id, i, init);
                    fruitArray[i].Add(item);
                }
            }
        }
    }

    bool isRepeat(int col, int id)
    {
        if (fruitArray[col].Count > 0)
        {
            // Looks back at no more than the last two items of the reel, so a symbol never appears
            // twice in a row or with one symbol between the repeats.
            for (int k = 0, i = fruitArray[col].Count - 1; k < 2 && i >= 0; i--, k++)
            {
                if (fruitArray[col][i].id == id)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void OnBetMax()
    {
        if (!playing)
        {
            if (betRequest.bet < SlotMacGlobal.MaxBet)
            {
                // Toggles between MaxBet and 0, then caps the bet at a third of the meat count;
                // with 12 meat the bet becomes 4 and the gold label shows 0.
                betRequest.bet = SlotMacGlobal.MaxBet;
            }
            else
            {
                betRequest.bet = 0;
            }
            if (betRequest.bet > Global.Host.hasMeatCount / Column)
            {
                betRequest.bet = Global.Host.hasMeatCount / Column;
            }
            betLab.text = betRequest.bet.ToString();
            goldLab.text = (Global.Host.hasMeatCount - (betRequest.bet * Column)).ToString();
        }
    }

    public void OnBetOne()
    {
        if (!playing)
        {
            if (betRequest.bet < SlotMacGlobal.MaxBet)
            {
                if (Global.Host != null)
                {
                    // Steps the bet by one up to MaxBet, and no higher than a third of the meat
                    // count.
                    betRequest.bet = Mathf.Min(betRequest.bet + 1, Global.Host.hasMeatCount / Column);
                }
                else
                {
                    betRequest.bet = Mathf.Min(betRequest.bet + 1, 3);
                }
            }

            betLab.text = betRequest.bet.ToString();
            goldLab.text = (Global.Host.hasMeatCount - (betRequest.bet * Column)).ToString();
        }
    }

    public void OnSpin()
    {
        if (!playing)
        {
            if (betRequest.bet > 0)
            {
                Play();
            }
            else
            {
                LgMessageBox.Show("请先下注", string.Empty, string.Empty);
            }
        }
    }

    public void OnStopRoulette(int col)
    {
        for (int i = 0; i < fruitArray[col].Count; i++)
        {
            Vector3 vec = fruitArray[col][i].sprite.transform.localPosition;
            // Snaps item i to tileY − tileHeight + i·tileHeight, so the lowest item sits one tile
            // below the template and the rest stack exactly one tile apart.
            vec.y = tileY - tileHeight + i * tileHeight;
            fruitArray[col][i].sprite.transform.localPosition = vec;
        }
        roulettes[col].playing = false;
        if (!roulettes[0].playing && !roulettes[1].playing && !roulettes[2].playing)
        {
            OnStopAll();
        }
    }

    public void OnStopAll()
    {
        if (Global.Host != null)
		{
			// After the meat count has dropped, the bet is clamped so the next spin cannot cost
			// more than the player holds.
			if(betRequest.bet > Global.Host.hasMeatCount/Column)
			{
				betRequest.bet =  Global.Host.hasMeatCount/Column;	
			}
		}
        betLab.text = betRequest.bet.ToString();
        if (result.winnings > 0)
        {
            tempWinnerPaid = result.winnings;
            StartCoroutine(OnTextAnim());
        }
        // hasMeatCount has already been reduced by UpdateUserData during OnResponse, so this shows
        // the balance after the bet.
        goldLab.text = Global.Host.hasMeatCount.ToString();

        bonus = result.winnings;
        // A win of 5 or more opens the naming panel when the player has no username, and otherwise
        // posts the share directly.
        if (result.winnings >= 5)
        {
            if (string.IsNullOrEmpty(Global.Host.username))
            {
                transform.FindChild("Camera/Anchor/SharePanel").gameObject.SetActive(true);
            }
            else
            {
                SlotMacGlobal.SendShareMessage(this);
            }
        }

        if (result.winnings > 0)
        {
            // The win effect is cloned with the placeholder's local transform and destroyed after
            // 3 seconds.
            GameObject obj = GameObject.Instantiate(Resources.Load("LHJ_1")) as GameObject;
            obj.transform.parent = effect.parent;
            obj.transform.localPosition = effect.localPosition;
            obj.transform.localRotation = effect.localRotation;
            obj.transform.localScale = effect.localScale;
            Destroy(obj, 3);
        }

        // Clearing result and setting networkdelay to −1 lets the next Play start fresh.
        playing = false;
        result = null;
        networkdelay = -1f;
    }

    void OnRouletteAnim(int col)
    {
        List<Item> removedItems = new List<Item>();
        for (int i = 0; i < fruitArray[col].Count; i++)
        {
            if (roulettes[col].playing)
            {
                fruitArray[col][i].sprite.transform.localPosition += new Vector3(0, -roulettes[col].rotSpeed * Time.deltaTime);
                // A reel stops only when the result is in, the deceleration is set, and three or
                // fewer items remain, meaning the padding and everything below it have scrolled
                // off. The stop comes when the lowest result symbol reaches one tile below tileY
                // plus lineSpacing.
                if (result != null &&
                    roulettes[col].deceleration > 0 &&
                    fruitArray[col].Count <= 3)
                {
                    if (fruitArray[col][i].sprite.transform.localPosition.y <= tileY - tileHeight + lineSpacing)
                    {
                        OnStopRoulette(col);
                    }
                }
            }

            // Items more than two tiles below tileY are collected and removed after the loop, so
            // indices do not shift while it runs.
            if (fruitArray[col][i].sprite.transform.localPosition.y < tileY - tileHeight * 2)
            {
                removedItems.Add(fruitArray[col][i]);
            }
        }

        for (int i = 0; i < removedItems.Count; i++)
        {
            Destroy(removedItems[i].sprite.gameObject);
            fruitArray[col].Remove(removedItems[i]);
        }
    }

    /// <summary>
    /// Clones the hidden template into reel C(col+1), one tile above its last item. With tileHeight
    /// 80 and lineSpacing 5, the first item sits at −85, a second during init at −10, and during
    /// spinning the gap grows by 5 instead.
    /// </summary>
    Item SpawnItem(int id, int col, bool init)
    {
        GameObject obj = GameObject.Instantiate(template.gameObject) as GameObject;
        Transform parent = transform.FindChild("Camera/Anchor/Panel/View/C" + (col + 1));
        obj.transform.parent = parent;
        obj.transform.localScale = Vector3.one;
        obj.SetActive(true);

        float localY = 0;
        if (fruitArray[col].Count > 0)
        {
            localY = fruitArray[col][fruitArray[col].Count - 1].sprite.transform.localPosition.y + tileHeight;
            localY += (init ? -lineSpacing : lineSpacing);
        }
        else
        {
            localY = -tileHeight - lineSpacing;
        }

        obj.transform.localPosition = new Vector3(0, localY);


        UISprite sprite = obj.transform.GetComponent<UISprite>();
        sprite.spriteName = wagerMap[id];
        Item item = new Item()
        {
            id = id,
            sprite = sprite
        };

        return item;
    }

    void OnTheEndResult(ResultResponse resp)
    {
        result = resp;
        if (result != null)
        {
            Item lItem = null;

            for (int row = 0; row < Column; row++)
            {
                for (int col = 0; col < Column; col++)
                {
                    if (row == 0)
                    {
                        int id = Random.Range(101, 109);
                        // The padding symbol must differ from the last two symbols of its reel and
                        // from the result's top symbol.
                        while (isRepeat(col, id) || (id == result.ids[col][row]))
                        {
                            id = Random.Range(101, 109);
                        }
                        lItem = SpawnItem(id, col, false);
                        fruitArray[col].Add(lItem);

                        // The deceleration brings rotSpeed down to minRotSpeed over the distance
                        // from the padding sprite to the stop line.
                        float localY = tileY - tileHeight + lineSpacing;
                        roulettes[col].deceleration = -SlotMacGlobal.CalcAcceler(roulettes[col].rotSpeed, roulettes[col].minRotSpeed, Mathf.Abs(lItem.sprite.transform.localPosition.y - localY));
                    }

                    // Rows are appended in order, so row 0 ends up lowest on its reel, above that
                    // reel's padding symbol.
                    Item item = SpawnItem(result.ids[col][row], col, false);

                    fruitArray[col].Add(item);
                }
            }
        }
        else
        {
            OnStopAll();
        }
    }

    void OnResponse(string resultStr)
    {
        // A null parse shows a timeout message, snaps every reel into place and ends the spin
        // without settling.
        ResultResponse r = ResultResponse.Parse(resultStr);

        if (r != null)
        {
            UpdateUserData(r);
        }
        else
        {
            //request server fail
            LgMessageBox.Show("连接服务器超时", string.Empty, string.Empty);
            for (int i = 0; i < Column; i++)
            {
                for (int j = 0; j < fruitArray[i].Count; j++)
                {
                    Vector3 vec = fruitArray[i][j].sprite.transform.localPosition;
                    vec.y = tileY - tileHeight + j * tileHeight;
                    fruitArray[i][j].sprite.transform.localPosition = vec;
                }
                roulettes[i].playing = false;
            }
            playing = false;
            networkdelay = -1f;
            return;
        }

        // Keeps a spin visible for at least MinEndDelay; a reply after 0.2 s waits 0.4 s more.
        if (networkdelay < MinEndDelay)
        {
            StartCoroutine(OnTheEndResultForWaitting(MinEndDelay - networkdelay, r));
        }
        else
        {
            OnTheEndResult(r);
        }
        networkdelay = -1f;
    }

    IEnumerator OnTheEndResultForWaitting(float delay, ResultResponse result)
    {
        yield return new WaitForSeconds(delay);
        OnTheEndResult(result);
    }

    void OnClose()
    {
        Game.ChangeScene("Lobby", 0, true);
    }

    void OnOpenRank()
    {
        Game.OpenUI("SlotRanking_UI");
    }

    /// <summary>
    /// Reloads the cached player, adds winnings to gem, deducts bet × 3 from hasMeatCount and
    /// saves; nothing changes if the cache read returns no bytes.
    /// </summary>
    void UpdateUserData(ResultResponse r)
    {
        PlayerInfo obj;
        int byteCount = AnalogServer.ReadObjectFromCache<PlayerInfo>(out obj);
        if (byteCount > 0)
        {
            Global.Host = obj;

            if (r.winnings > 0)
            {
                Global.Host.gem += r.winnings;
            }
            Global.Host.hasMeatCount -= betRequest.bet * Column;

            Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");

            AnalogServer.WriteObjectToCache(Global.Host);
        }
    }

    /// <summary>
    /// The share reply carries a ranking string, which refreshes the shared list and shows the rank
    /// button when it holds any entries.
    /// </summary>
    void OnShareResponse(string arg)
    {
        SlotMacRankAgent.ParseRank(arg);

        transform.FindChild("Camera/Anchor/Panel/RankBtn").gameObject.SetActive(SlotMacGlobal.gamblers.Count > 0);
    }

    #endregion

    /// <summary>
    /// Pairs a symbol id with the sprite that displays it on a reel.
    /// </summary>
    public class Item
    {
        public UISprite sprite;
        public int id;
    }
}
