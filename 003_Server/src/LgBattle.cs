/*
 * Runs the battle scene's UI and flow. On Start it takes 3 hunger from each chosen pet and saves,
 * loads the level whose ID is Global.WillEnter, spawns pets in actor slots 0–2 and the ogre in
 * slot 3, and runs a countdown before switching Battle.CurrentPhase to Running. Each Update
 * refreshes the ogre HP bar, ticks the level timer down and adds MP; when the timer runs out,
 * OnGameOver(false) ends the battle. In Destroy mode RandomNewLevel keeps rerolling a level,
 * respawns a stronger ogre and flies meat and egg rewards to the buff icons. Static fields and
 * methods reach the live instance through Game.CurrentScene.uiRoot, and OnGameOver and OnSave put
 * stars and rewards into Global.LastLevel and write the player back through AnalogServer's cache.
 */
using System;
using System.Collections;
using Common;
using UnityEngine;

/// <summary>
/// 战斗场景
/// </summary>
public class LgBattle : MonoBehaviour
{
	private float interval = 3;
	/// <summary>
	/// Copied from the current level whenever a level is loaded or rerolled; it is static so other
	/// scripts can read it without a reference.
	/// </summary>
	public static float orbitalSpeed = 0;
	
	/// <summary>
	/// In Destroy mode this moves away from willEnterLevel once RandomNewLevel picks other levels.
	/// </summary>
	public static Level currentLevel = null;
	
	private UISlider hpProgress;
  	private UISprite hpSprite;
    private UISlider mpProgress;
    private UILabel timerLabel;
	
	private Transform countdown;
	private Transform menuTrans;
	private TweenColor tweenColor;
	private TweenScale tweenScale;
	
	private Transform itemTemplate;
	
    /// <summary>
    /// Set in Start; OnApplicationFocus only acts after this is true.
    /// </summary>
    private bool started;
    /// <summary>
    /// Starts at 0, so the HP bar is first drawn on the first frame the ogre's HP differs from 0.
    /// </summary>
    private int lastHpValue;
    /// <summary>
    /// Seconds left in the current level; OnGameOver also reads it to work out the time used.
    /// </summary>
    public float timer = 0;
    /// <summary>
    /// Countdown seconds for the Waitting phase, set to 4 in InitBattleData.
    /// </summary>
    private float readyTime = 0;
    public bool readyToEnd = false;

    /// <summary>
    /// The last whole second of readyTime that updated the countdown, so each digit and its sound
    /// fire once rather than every frame.
    /// </summary>
    private int lastTimer = 0;
    /// <summary>
    /// Sum of the spawned pets' MpRecovery, each scaled by its hunger multiplier; per-actor bonuses
    /// are added on top each frame.
    /// </summary>
    private float recoveryRateMP = 0;
    private float playerMaxMP = 0;
    /// <summary>
    /// Static current MP, kept between 0 and playerMaxMP by OnConsumeMP.
    /// </summary>
    public static float playerCurMP = 0;
	/// <summary>
	/// Reset in InitBattleData and read in OnGameOver, where each collision can cost stars.
	/// </summary>
	public static int playerCollisions = 0;
    public Level willEnterLevel;
    LgSkillTouch skillTouch;
    /// <summary>
    /// Number of RandomNewLevel calls so far; 0 means the first Destroy level has not been chosen
    /// yet.
    /// </summary>
    int currentRound = 0;
	/// <summary>
	/// Meat and egg rewards collected in Destroy mode, shown on the buff labels and saved as meat
	/// and coupons.
	/// </summary>
	int meatCount = 0;
	int eggCount = 0;

    void Start()
    {
        // Seeds Unity's random generator from the clock ticks, truncated to int.
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
		skillTouch = transform.GetComponent<LgSkillTouch>();
        started = true;
		// At the lowest quality level, the camera's glow effect is turned off.
		if (QualitySettings.GetQualityLevel() == 0) {
			GlowEffect glowEffect = Camera.main.GetComponent<GlowEffect>();
			if (glowEffect != null)
				glowEffect.enabled = false;
		}
		Game.StopBackgroundAudio();
		// This runs before InitBattleData because it replaces Global.Host with the cached copy and
		// lowers hunger, so SpawnMyPets works on the fresh data and its MP multipliers use the
		// reduced hunger.
		UpdateHungerInfo();
        InitBattleData();
		
		// The item panel stays hidden during the countdown; OnWaittingPhase shows it again.
		Transform itemTrans = transform.FindChild("Camera/Anchor/Panel/Items");
		itemTrans.gameObject.SetActive(false);
    }
	
	private void UpdateHungerInfo()
	{
		PlayerInfo player;
		// Nothing changes unless the cache read returns a positive value, in which case the cached
		// player becomes Global.Host.
		int ret = AnalogServer.ReadObjectFromCache<PlayerInfo>(out player);
		if(ret > 0)
		{
			Global.Host = player;
			for (int i = 0; i < 3; i++)
         	{
            	// Used slots hold role IDs; a slot with no matching held pet gives null and is
            	// skipped.
            	PetInfo pi = Global.Host.FindFormHoldPets(Global.Host.usedPets[i]);
            	if (pi != null) {
					// Each battle costs 3 hunger, floored at 0; for example, hunger 2 becomes 0.
					pi.hunger = Mathf.Max(0, pi.hunger - 3);
            	}
        	}
			//------------update lastsaveDate
			Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
            AnalogServer.WriteObjectToCache(Global.Host);
		}
	}
	
	private void InitBattleData()
	{
		menuTrans = transform.FindChild("Camera/Anchor/Menu");
		
		itemTemplate = transform.FindChild("Camera/ItemTemplate");
		itemTemplate.gameObject.SetActive(false);
		
        // Global.WillEnter must match a loaded level ID; otherwise this is null and the next line
        // throws.
        willEnterLevel = AssetLoader.Instance.levels.Find((l) => { return l.ID == Global.WillEnter; });
		
		timer = willEnterLevel.timer;
		currentLevel = willEnterLevel;
		orbitalSpeed = currentLevel.orbitalSpeed;
		
		countdown = transform.FindChild("Camera/Anchor/Panel/Countdown");
		// Only the "3" digit is visible at first; OnWaittingPhase swaps in 2, 1 and go.
		countdown.FindChild("3").gameObject.SetActive(true);
		countdown.FindChild("2").gameObject.SetActive(false);
		countdown.FindChild("1").gameObject.SetActive(false);
		countdown.FindChild("go").gameObject.SetActive(false);
		
		timerLabel = transform.FindChild("Camera/Anchor/Panel/Timer/Label").GetComponent<UILabel>();
		timerLabel.text = timer.ToString();
		// Left off until Update sees fewer than 15 seconds remaining.
		timerTween = timerLabel.GetComponent<TweenColor>();
		timerTween.enabled = false;

		hpProgress = transform.FindChild("Camera/Anchor/Panel/HP").GetComponent<UISlider>();
		mpProgress = transform.FindChild("Camera/Anchor/Panel/MP").GetComponent<UISlider>();
		tweenColor = mpProgress.GetComponent<TweenColor>();
		tweenScale = mpProgress.GetComponent<TweenScale>();
		hpSprite = hpProgress.transform.FindChild("Foreground").GetComponent<UISprite>();

        // Default and Explore place the ogre at its fixed start point. Destroy lets RandomNewLevel
        // spawn it: slot 3 is still empty and currentRound is 0, so that call gives no reward and
        // does not start StartAgain.
        if (willEnterLevel.mode == Level.Mode.Default || willEnterLevel.mode == Level.Mode.Explore)
		{
        	SpawnActors();
		}
		else if (willEnterLevel.mode == Level.Mode.Destroy)
		{
			SpawnMyPets();
			RandomNewLevel();
		}

        mpProgress.value = 0.0f;
        playerCurMP = 0.0f;
        // 4 seconds gives the countdown ticks for 4, 3, 2 and 1, then go.
        readyTime = 4.0f;
		timerLabel.text = ((int)timer).ToString();
        playerCollisions = 0;
    }

    private void SpawnActors()
    {
        SpawnMyPets();

		SpawnActor(3, currentLevel.ogreID, BattleResCache.handle.ogrePos.position, BattleResCache.handle.ogrePos.rotation);
    }

    private void SpawnMyPets()
    {
        // If the lead slot is empty, the first filled slot is moved into it so slot 0 always gets
        // the Hero; for example, [0, 0, 7] becomes [7, 0, 0].
        if (Global.Host.usedPets[0] <= 0)
        {
            for (int i = 1; i < 3; i++)
            {
                if (Global.Host.usedPets[i] > 0)
                {
                    Global.Host.usedPets[0] = Global.Host.usedPets[i];
                    Global.Host.usedPets[i] = 0;
                    break;
                }
            }
        }

        for (int i = 0; i < 3; i++)
        {
            int roleId = Global.Host.usedPets[i];
            // Role IDs that are not in holdPets (including 0) are skipped.
            int index = Global.Host.IndexOfHoldPet(roleId);
            if (index < 0)
            {
                continue;
            }
            PetInfo petInfo = Global.Host.holdPets[index];
            var actor = SpawnActor(i, petInfo.roleID, BattleResCache.handle.startingPos[i].position, BattleResCache.handle.startingPos[i].rotation);
            // The pet's actor level is capped at 5.
            actor.level = Mathf.Min(petInfo.Level, 5);

            // The lead pet becomes the camera target.
            if (i == 0)
            {
                CamControl camControl = Camera.main.GetComponent<CamControl>();
                camControl.target = actor.transform;
				camControl.Init();
            }
			
			// Hunger multiplier: below 20 gives 0.1, 20–49 gives 0.4, 50–99 keeps 1.0 and 100 or
			// more gives 1.1. For example, hunger 30 with MpRecovery 2 adds 0.8 per second.
			float mpAddi = 1.0f;
			if(petInfo.hunger < 20)
			{
				mpAddi = 0.1f;
			}
			else if(petInfo.hunger < 50)
			{
				mpAddi = 0.4f;
			}
			else if(petInfo.hunger >= 100)
			{
				mpAddi = 1.1f;
			}
			else if(petInfo.hunger > 80)
			{
				mpAddi = 1.0f;
			}
						
			playerMaxMP += actor.MaxMP;
            recoveryRateMP += actor.MpRecovery * mpAddi;
        }
    }
	
	public static void RestartGame ()
	{
		// Rerolls the level on the live battle instance found through the current scene's UI root.
		LgBattle battleInst = Game.CurrentScene.uiRoot.GetComponent<LgBattle>();
		battleInst.RandomNewLevel();
	}
	
	/// <summary>
	/// Counts one meat (true) or egg (false) reward, shows that reward's buff icon the first time,
	/// and refreshes both count labels.
	/// </summary>
	public void AddCake(bool meat)
	{
		Transform buffsTrans = transform.FindChild("Camera/Anchor/Panel/Buffs");
		if(meat)
		{
			meatCount++;
			Transform t = buffsTrans.FindChild("Item0");
			if(!t.gameObject.activeSelf)
				t.gameObject.SetActive(true);
		}
		else
		{
			eggCount++;
			Transform t = buffsTrans.FindChild("Item1");
			if(!t.gameObject.activeSelf)
				t.gameObject.SetActive(true);
		}
		
		UILabel uiLabel = buffsTrans.FindChild("Item0/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = meatCount.ToString();
		uiLabel = buffsTrans.FindChild("Item1/Sprite/Label").GetComponent<UILabel>();
		uiLabel.text = eggCount.ToString();
	}

    private void RandomNewLevel()
    {
		int meat = 0;
		bool egg = false;
        if (currentRound > 0)
        {
            // Random.Range with int bounds excludes the maximum, so meat is the level's meat plus
            // −1, 0 or 1; for example, 2 gives 1 to 3.
            meat = currentLevel.meat + UnityEngine.Random.Range(-1, 2);
			// The roll uses the outgoing level's ogre, because currentLevel has not changed yet.
			// An egg needs both the caughtProb roll and a 10% roll; caughtProb 0.5 gives a 5%
			// chance.
			if(UnityEngine.Random.value < AssetLoader.Instance.roles[currentLevel.ogreID].caughtProb) { egg = UnityEngine.Random.Range(0, 100) < 10; }

			if(meat > 0 || egg) { CreateNewItem(meat, egg); }
        }
        // Rolls again until it finds a non-Destroy level whose list index is at most
        // Global.WillEnter + 5. At least one such index must exist, or this loop does not end.
        int levelId = UnityEngine.Random.Range(0, AssetLoader.Instance.levels.Count);
        while (AssetLoader.Instance.levels[levelId].mode == Level.Mode.Destroy || levelId > Global.WillEnter + 5)
        {
            levelId = UnityEngine.Random.Range(0, AssetLoader.Instance.levels.Count);
        }
        currentLevel = AssetLoader.Instance.levels[levelId];
		
		orbitalSpeed = currentLevel.orbitalSpeed;
        // Each round takes 4 seconds off the level timer, down to half of it; with 60 s, round 3
        // gives 48 s and round 10 gives 30 s.
        timer = currentLevel.timer - currentRound * 4;
        timer = Mathf.Max(timer, currentLevel.timer * 0.5f);
		timerTween.enabled = false;

        // Obstacles are rebuilt for the new level; a SceneRoot object with an ObstacleGenerator
        // must exist.
        ObstacleGenerator generator = GameObject.Find("SceneRoot").GetComponent<ObstacleGenerator>();
        generator.InitGenerator(currentLevel.ID);
			
		Actor ogre = ActorManager.Get(3);
		if (ogre != null)
		{
			// The new ogre appears 3 units ahead of the old one, dropped onto the ground, and
			// keeps the old one's facing.
			Vector3 ogrePos = ogre.transform.TransformPoint(Vector3.forward * 3);
			Engine.CastGround(ref ogrePos);
			Vector3 newPos = ogrePos;
			Quaternion rotation = ogre.transform.rotation;
			ActorManager.Destroy(3);
			
			// Every remaining actor's AI is set to None until StartAgain calls GoAgain.
			var itor = ActorManager.ToList();
			while (itor.MoveNext())
			{
				itor.Current.ai.ChangeBehavior(AI.Behavior.None);
			}
			ogre = SpawnActor(3, currentLevel.ogreID, newPos, rotation);
			// The ogre gets 20 more blood per earlier round and starts at full HP; in round 1 it
			// has 20 extra.
			ogre.property.blood += currentRound * 20;
			ogre.property.curHP = ogre.property.blood;
		}
		else
		{
			ogre = SpawnActor(3, currentLevel.ogreID, BattleResCache.handle.ogrePos.position, BattleResCache.handle.ogrePos.rotation);
		}
		// On the first call the Waitting phase starts the actors, so StartAgain is only used for
		// later rounds.
		if(currentRound > 0)
		{
			StartCoroutine("StartAgain", ogre);
		}
        currentRound++;
    }
	
	private void CreateNewItem(int meat, bool egg)
	{
		// The template is inactive at rest; it is turned on while cloning so the copies are
		// active, then turned off again below.
		itemTemplate.gameObject.SetActive(true);
		if(egg)
		{
			GameObject newItem = NGUITools.AddChild(itemTemplate.parent.gameObject, itemTemplate.gameObject);
			TweenPosition tween = newItem.AddComponent<TweenPosition>();
			tween.duration = 0.8f;
			// Meat item i waits i × 0.2 s and the egg waits meat × 0.2 s, so it flies after all
			// the meat; with 3 meat the delays are 0, 0.2, 0.4 and then 0.6 for the egg.
			tween.delay = meat * 0.2f;
			tween.from = newItem.transform.localPosition;
			tween.enabled = true;
			tween.style = UITweener.Style.Once;
			
			Cake cake = newItem.AddComponent<Cake>();
			cake.meat = false;
			// The lifetime is set to the moment the tween finishes.
			cake.lifetime = tween.duration + tween.delay;
			
			Transform lightTrans = transform.FindChild("Camera/Anchor/Panel/Buffs/Item" + 1);
			UISprite sprite = lightTrans.GetComponent<UISprite>();
			// The egg flies to the Item1 buff icon, offset by half the screen minus one sprite
			// width horizontally and by 178 less than half the screen height vertically.
			tween.to = lightTrans.TransformPoint(lightTrans.localPosition) + new Vector3(Screen.width * 0.5f - sprite.width, Screen.height * 0.5f - 178);
			
			UISprite item = newItem.GetComponent<UISprite>();
			item.spriteName = "item_10";
		}
		for(int i = 0; i < meat; i++)
		{
			GameObject newItem = NGUITools.AddChild(itemTemplate.parent.gameObject, itemTemplate.gameObject);
			TweenPosition tween = newItem.AddComponent<TweenPosition>();
			tween.duration = 0.8f;
			tween.delay = i * 0.2f;
			tween.from = newItem.transform.localPosition;
			tween.enabled = true;
			tween.style = UITweener.Style.Once;
			
			Cake cake = newItem.AddComponent<Cake>();
			cake.meat = true;
			cake.lifetime = tween.duration + tween.delay;
			
			Transform lightTrans = transform.FindChild("Camera/Anchor/Panel/Buffs/Item" + 0);
			UISprite sprite = lightTrans.GetComponent<UISprite>();
			// Meat flies to the Item0 icon; its horizontal offset takes off two sprite widths
			// instead of one.
			tween.to = lightTrans.TransformPoint(lightTrans.localPosition) + new Vector3(Screen.width * 0.5f - 2 * sprite.width, Screen.height * 0.5f - 178);
			
			UISprite item = newItem.GetComponent<UISprite>();
			item.spriteName = "item_2";
		}
		itemTemplate.gameObject.SetActive(false);
	}
	
	private IEnumerator StartAgain(Actor ogre)
	{
		// After a short wait, every actor resumes and the new ogre gets its god buff.
		yield return new WaitForSeconds(0.1f);
		var itor = ActorManager.ToList();
    	while (itor.MoveNext())
    	{
        	itor.Current.GoAgain();
    	}
		ogre.OnTriggerGodBuff();
	}

    void Update()
    {
        UpdateHP();
        if (Battle.CurrentPhase == Battle.Phase.Running)
        {
            timer -= Time.deltaTime;
            if (timer > 0)
            {
				// The timer label starts flashing once fewer than 15 seconds remain.
				if(!timerTween.enabled && timer < 15.0f)
				{
					timerTween.enabled = true;
				}
                skillTouch.OnShowPromptUseItem(timer);
                timerLabel.text = ((int)timer).ToString();
                // MP does not rise in level 1 while two or fewer actors are registered and either
                // rookie dodge guide step has not been passed.
                if (!(Global.WillEnter == 1 && ActorManager.Count <= 2 && (!RookieGuide.IsPass(RookieGuide.Phase.DodgeDown) || !RookieGuide.IsPass(RookieGuide.Phase.DodgeUp))))
                {
                    // Base recovery plus each present pet's MpRecoveryAddi, applied per frame.
                    float sum = recoveryRateMP;
                    for (int i = 0; i < 3; i++)
                    {
                        var actor = ActorManager.Get(i);
                        if (actor != null)
                        {
                            sum += actor.MpRecoveryAddi;
                        }
                    }
                    OnConsumeMP(Time.deltaTime * sum);
                }
            }
            else
            {
                skillTouch.OnClosePromptUseItem();
                // Running out of time counts as a loss.
                OnGameOver(false);
            }
        }
        else if (Battle.CurrentPhase == Battle.Phase.Waitting)
        {
            OnWaittingPhase();
        }
    }
	TweenColor timerTween;

    void UpdateHP()
    {
		Actor ogre = ActorManager.Get(3);
        if (ogre != null)
        {
            if (ogre.CurHP != lastHpValue)
            {
                // The bar shows the HP fraction, and its tint fades from white toward red; at half
                // HP the colour is (1, 0.5, 0.5).
                hpProgress.value = (float)ogre.CurHP / (float)ogre.MaxHP;
				lastHpValue = ogre.CurHP;
				hpSprite.color = new Color(1.0f, hpProgress.value, hpProgress.value);
            }
        }
    }

    void OnWaittingPhase()
    {
        // Once readyTime drops below 0.5, every actor starts, the phase becomes Running and the
        // item panel appears.
        if (readyTime < 0.5f)
        {
            var itor = ActorManager.ToList();
            while (itor.MoveNext())
            {
                itor.Current.Go();
            }

			Game.PlaySound<Battle>();

            // In Default mode beyond the first level, a held wishing bone is offered as soon as
            // the battle starts.
            if (currentLevel.mode == Level.Mode.Default && skillTouch.holdWishingItem > 0 && Global.WillEnter > 1)
            {
                skillTouch.StartCoroutine("ShowItemTools", Item.Type.WishingBone);
            }
            Battle.CurrentPhase = Battle.Phase.Running;
			countdown.gameObject.SetActive(false);
			
			Transform itemTrans = transform.FindChild("Camera/Anchor/Panel/Items");
			itemTrans.gameObject.SetActive(true);
        }
        else if(lastTimer != (int)readyTime )
		{
			// Readings of 1.0 or less play the go sound and show "go"; 2 and 1 swap the digits,
			// while 4 and 3 only play the tick.
			if(readyTime <= 1.0f)
			{
				NGUITools.PlaySound(BattleResCache.handle.readygo, false);
				countdown.FindChild("go").gameObject.SetActive(true);
				countdown.FindChild("1").gameObject.SetActive(false);
			}
			else
			{
				NGUITools.PlaySound(BattleResCache.handle.countdown, false);
				if((int)readyTime == 2)
				{
					countdown.FindChild("2").gameObject.SetActive(true);
					countdown.FindChild("3").gameObject.SetActive(false);
				}
				else if((int)readyTime == 1)
				{
					countdown.FindChild("1").gameObject.SetActive(true);
					countdown.FindChild("2").gameObject.SetActive(false);
				}
			}
			lastTimer = (int)readyTime;
		}

        readyTime -= Time.deltaTime;
    }

    private Actor SpawnActor(int index, int pid, Vector3 position, Quaternion rotation)
    {
        var role = AssetLoader.Instance.roles[pid];
        // The model is loaded from Resources using the role's model path.
        var heroGo = UnityEngine.GameObject.Instantiate(Resources.Load(role.model)) as GameObject;
        heroGo.transform.position = position;
        heroGo.transform.rotation = rotation;
        Actor actor = null;

        // Slot 0 gets a Hero component; the other slots, including the ogre's slot 3, get a plain
        // Actor.
        if (index == 0)
        {
            actor = heroGo.AddComponent<Hero>();
        }
        else
        {
            actor = heroGo.AddComponent<Actor>();
        }
        actor.property = role.Clone();

        // The actor is registered under its slot, which is how ActorManager.Get(0) and Get(3) find
        // the lead pet and the ogre.
        ActorManager.Regist(actor, index);

        return actor;
    }

    void OnEnter()
    {
        // Returns to the lobby unless the battle has already ended.
        if (Battle.CurrentPhase != Battle.Phase.End)
        {
            Game.ChangeScene("Lobby");
        }
    }
	
	void OnMute()
	{
		// Toggles the NGUI sound volume between 0 and 1.
		if(NGUITools.SoundVolume > 0)
		{
			NGUITools.SoundVolume = 0;
		}
		else
		{
			NGUITools.SoundVolume = 1;
		}
	}
	
	public void OnPauseChanged()
	{
		// Reads UIToggle.current, so this only works when called as a toggle's change callback.
		GamePause = UIToggle.current.value;
	}

    /// <summary>
    /// Write-only: pausing the game and showing the pause panel always happen together.
    /// </summary>
    bool GamePause
    {
		set
		{
        	Game.Pause = value;
        	transform.FindChild("Camera/Anchor/Panel/PausePanel").gameObject.SetActive(value);
		}
    }

    void OnOpenMenu()
    {
		GamePause = true;
		menuTrans.gameObject.SetActive(true);
		
		UIToggle toggle = menuTrans.FindChild("background/MuteSound").GetComponent<UIToggle>();
		// A checked toggle means the sound is not muted; the Background and Checkmark children are
		// set by hand to match.
		toggle.value = !Global.MuteSound;
		if (toggle.value)
		{
			toggle.transform.FindChild("Background").gameObject.SetActive(false);
            toggle.transform.FindChild("Checkmark").gameObject.SetActive(true);
		}
		else
		{
			toggle.transform.FindChild("Background").gameObject.SetActive(true);
            toggle.transform.FindChild("Checkmark").gameObject.SetActive(false);
		}
		
		toggle = menuTrans.FindChild("background/MuteMusic").GetComponent<UIToggle>();
		toggle.value = !Global.MuteMusic;
		if (toggle.value)
		{
			toggle.transform.FindChild("Background").gameObject.SetActive(false);
            toggle.transform.FindChild("Checkmark").gameObject.SetActive(true);
		}
		else
		{
			toggle.transform.FindChild("Background").gameObject.SetActive(true);
            toggle.transform.FindChild("Checkmark").gameObject.SetActive(false);
		}
    }

    void OnContinueGame()
    {
        GamePause = false;
		menuTrans.gameObject.SetActive(false);
    }

    void OnRestartGame()
    {
        // Reloads the battle scene for the same level, only while the battle is not over and a
        // level is chosen.
        if (Battle.CurrentPhase != Battle.Phase.End && Global.WillEnter > 0) {
            Game.ChangeScene("Battle");
        }
    }

    void OnGoHome()
    {
        if (Battle.CurrentPhase != Battle.Phase.End)
        {
            // Leaving a Destroy battle counts as a finished run: rewards are kept and saved as a
            // win.
            if (willEnterLevel.mode != Level.Mode.Destroy)
            {
                Game.ChangeScene("Lobby");
            }
            else
            {
                LgBattle battleInst = Game.CurrentScene.uiRoot.GetComponent<LgBattle>();
                Global.LastLevel.meat = (ushort)battleInst.meatCount;
                Global.LastLevel.coupon = (ushort)battleInst.eggCount;
				// Stars equal the rounds completed, capped at 3: currentRound 4 gives 3 stars and
				// currentRound 1 gives 0.
				Global.LastLevel.star = (ushort)Mathf.Min(3, battleInst.currentRound-1);
                OnSave(true);
                Battle.CurrentPhase = Battle.Phase.End;
                Game.ChangeScene("Award");
            }
        }
    }
	
	void OnApplicationFocus(bool focusStatus)
    {
        if (started && !focusStatus)
        {
            // Losing focus checks the pause toggle.
            UIToggle toggle = transform.
                FindChild("Camera/Anchor/Panel/Function/Toggle").GetComponent<UIToggle>();
            toggle.Check(true);
        }
    }

    void OnDestroy()
    {
        // Leaving while Running saves Destroy-mode rewards, and the phase is marked End.
        if (Battle.CurrentPhase == Battle.Phase.Running)
        {
            if (willEnterLevel.mode == Level.Mode.Destroy)
            {
                LgBattle battleInst = Game.CurrentScene.uiRoot.GetComponent<LgBattle>();
                Global.LastLevel.meat = (ushort)battleInst.meatCount;
                Global.LastLevel.coupon = (ushort)battleInst.eggCount;
                OnSave(true);
            }
            Battle.CurrentPhase = Battle.Phase.End;
        }
        // Registered actors are cleared so the next scene starts with none.
        ActorManager.Clear();
    }

    void OnConsumeMP(float value)
    {
		// MP only changes while the lead pet is running, climbing or jumping.
		AI.Behavior behavior = ActorManager.Get(0).ai.CurrentBehavior;
		if(behavior == AI.Behavior.Running || behavior == AI.Behavior.Climbing || behavior == AI.Behavior.Jumping)
		{
			if (value > 0)
			{
		      	// Gains are capped at playerMaxMP and losses floored at 0; with a max of 10, 9.5
		      	// plus 1 becomes 10.
		      	playerCurMP = Mathf.Min(playerMaxMP, playerCurMP + value);
			}
			else
			{
				playerCurMP = Mathf.Max(0, playerCurMP + value);
			}
			mpProgress.value = playerCurMP/playerMaxMP;
		}
    }
	
	private IEnumerator OnMagicPoor()
	{
		// Pulses the MP bar's scale and colour tweens for 0.6 s.
		tweenScale.enabled = true;
		tweenColor.enabled = true;
		yield return new WaitForSeconds(0.6f);
		tweenScale.enabled = false;
		tweenColor.enabled = false;
	}
	
	public static void MagicPoor()
	{
		// Does nothing when there is no UI root or no LgBattle on it.
		if (Game.CurrentScene.uiRoot == null) { return; }
		LgBattle inst = Game.CurrentScene.uiRoot.GetComponent<LgBattle>();
		if(inst != null)
		{
			inst.StartCoroutine(inst.OnMagicPoor());
		}
	}

    public static void OnGameOver(bool win)
    {
        // Returns early once the phase is End, so a second call cannot give rewards again.
        if (Battle.CurrentPhase == Battle.Phase.End) { return; }
		Game.StopBackgroundAudio();
		NGUITools.PlaySound(win ? BattleResCache.handle.win : BattleResCache.handle.lose, false);
		
		LgBattle battleInst = Game.CurrentScene.uiRoot.GetComponent<LgBattle>();
		
        Level level = AssetLoader.Instance.levels.Find((l) => { return l.ID == Global.WillEnter; });
        Global.LastLevel = new LevelInfo();
        Global.LastLevel.levelID = (ushort)level.ID;
        if (win)
        {
            int star = 1;

            // Used time is measured against the entered level's full timer. With threeStarTime 20,
            // finishing in under 20 s gives 3 stars and under 25 s gives 2.
            float usedTime = level.timer - battleInst.timer;
            if (usedTime < level.threeStarTime)
            {
                star = 3;
            }
            else if (usedTime < (level.threeStarTime + 5))
            {
                star = 2;
            }

            // One or two collisions take away one star, three or more take away two, and the
            // result is floored at 1.
            if (playerCollisions > 0)
            {
                if (playerCollisions < 3) { star--; }
                else { star -= 2; }
            }

			Global.LastLevel.collisions = playerCollisions;
            Global.LastLevel.star = (ushort)Mathf.Max(star, 1);
			
            // Only a 3-star clear outside Destroy mode can catch the ogre. LastLevel was created
            // new above, so frequency is still 0 here, and the coupon depends only on the level
            // not being in passScenes yet.
            if (Global.LastLevel.star == 3 && level.mode != Level.Mode.Destroy)
            {
                OnCaughtPet(level.ogreID);
                bool isPassed = Global.Host.passScenes.Find((l) => { return l.levelID == level.ID; }) != null;
                if (Global.LastLevel.frequency == 0 && !isPassed)
                {
                    Global.LastLevel.coupon++;
                }
            }

            // The float range adds −1 up to just under 2 before rounding; for example, meat 3 with
            // +1.6 rounds to 5.
            Global.LastLevel.meat = (ushort)Mathf.RoundToInt(level.meat + UnityEngine.Random.Range(-1f, 2f));
        }
        else
        {
            Global.LastLevel.star = 0;
            // A Destroy-mode loss still keeps the collected meat and eggs, and gets stars from the
            // rounds, as in OnGoHome.
            if (level.mode == Level.Mode.Destroy)
            {
                Global.LastLevel.meat = (ushort)battleInst.meatCount;
                Global.LastLevel.coupon = (ushort)battleInst.eggCount;
				Global.LastLevel.star = (ushort)Mathf.Min(3, battleInst.currentRound-1);
            }
        }

        Global.LastLevel.frequency++;

        OnSave(win);
        Battle.CurrentPhase = Battle.Phase.End;
		var itor = ActorManager.ToList();
    	while (itor.MoveNext())
    	{
			Actor actor = itor.Current;
			// The creature runs off; each pet plays the outcome's animation.
			if(actor.uid == 3)
			{
				actor.ai.ChangeBehavior(AI.Behavior.Running);
			}
			else
			{
        		actor.ai.ChangeBehavior(win ? AI.Behavior.Win : AI.Behavior.Lost);
			}
    	}
		Game.ShowAds();
        Game.ChangeScene("Award", 3.0f);
    }

    private static void OnCaughtPet(int ogreID)
    {
        // A catch only sets ogreID when the caughtProb roll succeeds and the player does not
        // already own that pet at level 5 or higher; 0 means nothing was caught.
        if (UnityEngine.Random.value < AssetLoader.Instance.roles[ogreID].caughtProb)
        {
            int index = Global.Host.FindIndexRole(ogreID);
            if (index >= 0)
            {
                if (Global.Host.holdPets[index].Level >= 5)
                {
                    Global.LastLevel.ogreID = 0;
                }
                else
                {
                    Global.LastLevel.ogreID = ogreID;
                }
            }
            else
            {
                Global.LastLevel.ogreID = ogreID;
            }
        }
        else
        {
            Global.LastLevel.ogreID = 0;
        }
    }

    private static void OnSave(bool win)
    {
        // save user data.
        PlayerInfo player;
        // The player is reloaded from the cache before rewards are added, so Global.Host becomes
        // the cached copy; if the read fails, nothing is saved.
        int ret = AnalogServer.ReadObjectFromCache<PlayerInfo>(out player);
        if (ret > 0)
        {
            Global.Host = player;
			Global.Host.hasMeatCount += Global.LastLevel.meat;
            Global.Host.coupon += Global.LastLevel.coupon;
			// Consumes the add-time items used in the battle (item 108).
			if (Global.LastLevel.usedAddTimeItem > 0)
				Global.Host.AddItem(108, -Global.LastLevel.usedAddTimeItem);
			
			
            if (win)
            {
                // On a win, a cleared level keeps its best star count; a new level is added to
                // passScenes unless it is in Destroy mode.
                LevelInfo la = Global.Host.passScenes.Find((l) => { return l.levelID == Global.LastLevel.levelID; });
                if (la != null)
                {
                    if (la.star < Global.LastLevel.star)
                    {
                        la.star = Global.LastLevel.star;
                    }
                }
                else
                {
                    Level level = AssetLoader.Instance.levels.Find((l) => { return l.ID == Global.WillEnter; });
                    if (level.mode != Level.Mode.Destroy)
                    {
                        Global.Host.passScenes.Add(Global.LastLevel);
                    }
                }

                // A caught pet the player does not own is created and a PlayerPrefs flag is set;
                // one already owned gains 1 experience, capped at 20.
                if (Global.LastLevel.ogreID > 0)
                {
                    PetInfo p = Global.Host.holdPets.Find((pi) => { return pi.roleID == Global.LastLevel.ogreID; });
                    if (p == null)
                    {
                        Global.Host.GenPets(Global.LastLevel.ogreID);
                        PlayerPrefs.SetInt("__THE_CROODS_GAME___NewPet", 1);
                    }
                    else
                    {
                        p.experience++;
                        p.experience = (ushort)Mathf.Min(p.experience, 20);
                    }
                }
            }
            UpdateCombatRecord(win);
			
            Global.Host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
            AnalogServer.WriteObjectToCache(Global.Host);
        }
    }

    private static void UpdateCombatRecord(bool win)
    {
        // Keeps one win/loss counter record per level ID, creating it on the first result.
        CombatRecord post =
                        Global.Host.combatRecord.Find((cr) => { return cr.levelId == Global.LastLevel.levelID; });
        if (post != null)
        {
            if (!win)
            {
                post.failedCount++;
            }
            else
            {
                post.victoryCount++;
            }
        }
        else
        {
            post = new CombatRecord();
            post.levelId = Global.LastLevel.levelID;
            if (!win)
            {
                post.failedCount++;
            }
            else
            {
                post.victoryCount++;
            }
            Global.Host.combatRecord.Add(post);
        }
    }
	
	public void SetMusicVolume()
	{
	}
	
	public void SetSoundVolume()
	{
	}
	
	public void OnOpenSound()
	{
		// Checked means sound is on; the flag is then applied to every AudioSource tagged
		// SoundAudio.
		if (UIToggle.current.value)
        {
            Global.MuteSound = false;
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(false);
            UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(true);
        }
        else
        {
            Global.MuteSound = true;
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(true);
            UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(false);
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("SoundAudio");
        for (int i = 0; i < gos.Length; ++i)
        {
            AudioSource au = gos[i].GetComponent<AudioSource>();
            if (au != null)
            {
                au.mute = Global.MuteSound;
            }
        }
	}
	
	public void OnOpenMusic()
	{
		// Same as OnOpenSound, for the music flag and MusicAudio-tagged sources.
		if (UIToggle.current.value)
        {
			Global.MuteMusic = false;
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(false);
            UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(true);
        }
        else
        {
            Global.MuteMusic = true;
			UIToggle.current.transform.FindChild("Background").gameObject.SetActive(true);
            UIToggle.current.transform.FindChild("Checkmark").gameObject.SetActive(false);
        }

        GameObject[] gos = GameObject.FindGameObjectsWithTag("MusicAudio");
        for (int i = 0; i < gos.Length; ++i)
        {
            AudioSource au = gos[i].GetComponent<AudioSource>();
            if (au != null)
            {
                au.mute = Global.MuteMusic;
            }
        }
	}
	
	public void OnCloseSkillTips()
	{
		transform.FindChild("Camera/Anchor/Panel/SkillTips").gameObject.SetActive(false);
		RookieGuide.Save(RookieGuide.Phase.SkillTips, false);
	}
	
	public static void ShowSkillTips(bool show)
	{
		// Does nothing once the skill tips guide step is passed or there is no UI root; otherwise
		// it changes the panel's visibility only when it differs.
		if (RookieGuide.IsPass(RookieGuide.Phase.SkillTips)) { return; }
		if (Game.CurrentScene.uiRoot == null) { return; }
		Transform tips = Game.CurrentScene.uiRoot.transform.FindChild("Camera/Anchor/Panel/SkillTips");
		if(tips.gameObject.activeSelf != show) 
		{ 
			tips.gameObject.SetActive(show); 
		}
	}
}
