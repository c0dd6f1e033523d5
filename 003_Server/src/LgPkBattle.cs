/*
 * Runs one pet battle between the local player and an enemy. Start builds both teams, spawns their
 * pets at named spawn points and binds the name and HP widgets. Update then plays a 3-2-1-go
 * countdown and releases the pets with a StartWar message. Each pet's PkAI reports hits through
 * OnDamage, which drains the opposing team's shared HP and updates its bar. When that HP reaches
 * zero, OnGameOver tells every pet who won, posts the result as an HTTP form and changes scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// pvp pk logic.
/// 1. spawn pet
/// 2. searching target / runing to target
/// 3. attack/receive damage/cancel target/select next target
/// 4. pk end
/// </summary>
public class LgPkBattle : MonoBehaviour
{
	/// <summary>
	/// Index 0 is the local player's team and index 1 the enemy; the same index is the camp number
	/// given to each pet's PkAI.
	/// </summary>
	PkEntity[] teams = new PkEntity[2];
	Transform countdown;
	public float timer = 0; //seconds
	float readyTime = 0;//seconds
	float playSpeed = 1f;
	bool readyToEnd = false;
	int lastTimer = 0;
	UISlider myHpProgress;
	UISlider enHpProgress;
	[NonSerialized]public GameObject smokeObj;
	
	IEnumerator Start()
	{
		// This runs before the first yield, so the smoke is hidden from the start and smokeObj is
		// already set when OnGameOver uses it.
		smokeObj = GameObject.Find("SmokeRoot");
		smokeObj.SetActive(false);
		
		// Until Start resumes here, countdown stays null and Update returns early.
		yield return new WaitForEndOfFrame();
		LgLoading.Hide();
		countdown = transform.FindChild("Camera/Anchor/Panel/Countdown");
		countdown.FindChild("3").gameObject.SetActive(true);
		countdown.FindChild("2").gameObject.SetActive(false);
		countdown.FindChild("1").gameObject.SetActive(false);
		countdown.FindChild("go").gameObject.SetActive(false);
		// From 4, the frames at 4.x and 3.x only play the tick sound because "3" is already shown.
		// At 2.x "2" appears, at 1.x "1" appears, at 1 or below "go" appears, and below 0.5 the
		// pets start.
		readyTime = 4;
		// This must run before InitTeamUI, which reads the team names filled in here.
		InitBattleData();
		InitTeamUI();
		Game.CurrentScene.uiRoot = this.gameObject;
	}

	// Update is called once per frame
	void Update ()
	{
		if (countdown == null)
			return;
		
		if (!readyToEnd) {
			if (readyTime < 0.5f) {
				countdown.gameObject.SetActive(false);
				StartPK();
				readyToEnd = true;
			} else if (lastTimer != (int)readyTime) {
				if (readyTime <= 1f) {
					NGUITools.PlaySound(BattleResCache.handle.readygo);
					countdown.FindChild("go").gameObject.SetActive(true);
					countdown.FindChild("1").gameObject.SetActive(false);
				} else {
					NGUITools.PlaySound(BattleResCache.handle.countdown);
					if ((int)readyTime == 2) {
						countdown.FindChild("2").gameObject.SetActive(true);
						countdown.FindChild("3").gameObject.SetActive(false);
					} else if ((int)readyTime == 1) {
						countdown.FindChild("1").gameObject.SetActive(true);
						countdown.FindChild("2").gameObject.SetActive(false);
					}
				}
				lastTimer = (int)readyTime;
			}
			// Time.deltaTime is scaled by Time.timeScale, so a raised play speed also shortens the
			// countdown.
			readyTime -= Time.deltaTime;
		}
	}
	
	void InitBattleData()
	{
		GenAllEntity();
		SpawnTeams();
	}
	
	void InitTeamUI()
	{
		UILabel lab = transform.FindChild("Camera/Anchor/Panel/MyName/Label").GetComponent<UILabel>();
		lab.text = teams[0].name;
		lab = transform.FindChild("Camera/Anchor/Panel/EnName/Label").GetComponent<UILabel>();
		lab.text = teams[1].name;
		lab.color = Color.red;
		myHpProgress = transform.FindChild("Camera/Anchor/Panel/MyHP").GetComponent<UISlider>();
		enHpProgress = transform.FindChild("Camera/Anchor/Panel/EnHP").GetComponent<UISlider>();
	}

	void SpawnTeams()
	{
		// The spawn markers are children of Spawner named R0-R2 for camp 0 and B0-B2 for camp 1,
		// and their renderers are turned off.
		for (int i = 1; i >= 0; --i) {
			string campName = i == 0 ? "R" : "B";
			Transform anchor = GameObject.Find("Spawner").transform;
			for (int j = 0; j < 3; ++j) {
				Transform tran = anchor.FindChild(campName + j);
				tran.renderer.enabled = false;
				PkEntity.Pet pet = teams[i].pets[j];
				// A slot without a property gets no body, and later loops skip pets whose body is
				// null.
				if (pet.property != null) {
					GameObject petObj = Instantiate(Resources.Load(pet.property.model)) as GameObject;
					petObj.transform.position = tran.position;
					petObj.transform.rotation = tran.rotation;
					petObj.transform.localScale = Vector3.one * 2;
					PkAI ai = petObj.AddComponent<PkAI>();
					ai.host = pet;
					ai.player = teams[i];
					ai.camp = i;
					ai.battle = this;
					pet.body = petObj;
				}
			}
		}
	}
	
	void GenAllEntity()
	{
		// spawn team 1
		teams[0] = new PkEntity();
		teams[0].name = Global.Host.username;
		teams[0].country = Global.Host.country;
		for (int i = 0; i < 3; ++i) {
			int uuid = Global.Host.usedPets[i];
			Common.PetInfo pet = Global.Host.FindFormHoldPets(uuid);
			if (pet != null)
				teams[0].pets[i] = PkEntity.Pet.Convert(pet);
		}
		teams[0].Initialize();
		// spawn team 2
		teams[1] = Global.WillEnemy;
	}
	
	void StartPK()
	{
		for (int i = 1; i >= 0; --i) {
			for (int j = 0; j < 3; ++j) {
				if (teams[i].pets[j].body != null) {
					teams[i].pets[j].body.SendMessage("StartWar");
				}
			}
		}
	}
	
	/// <summary>
	/// camp is the attacker's camp, so the damage lands on the other team. Example: camp 1 deals
	/// 250 to team 0 at 1000 of 1000 HP, leaving 750 and setting my bar to 0.75.
	/// </summary>
	public void OnDamage(int camp, int damage)
	{
		int ind = camp == 0 ? 1 : 0;
		teams[ind].currentHP -= damage;
		if (camp == 1) {
			myHpProgress.value = (float)teams[ind].currentHP / teams[ind].TotalHP;
		} else if (camp == 0) {
			enHpProgress.value = (float)teams[ind].currentHP / teams[ind].TotalHP;
		}
		if (teams[ind].currentHP <= 0) {
			// The attacking camp is passed as the winner.
			OnGameOver(camp);
		}
	}
	
	private void OnGameOver(int winCamp)
	{
		smokeObj.SetActive(false);
		for (int i = 0; i < 2; ++i) {
			for (int j = 0; j < 3; ++j) {
				if (teams[i].pets[j].body != null) {
					teams[i].pets[j].body.SendMessage("OnGameOver", i == winCamp);
				}
			}
		}
		// Restores normal speed in case OnAccelPlay raised it.
		Time.timeScale = 1f;
		
		// update arena rank
		HttpEx http = new HttpEx(Game.handle);
		Dictionary<string, string> postForm = new Dictionary<string, string>();
		postForm.Add("user", SystemInfo.deviceUniqueIdentifier);
		postForm.Add("usingPet0", LgChallenge.Compose(teams[0].pets[0].level, teams[0].pets[0].roleId) + "");
		postForm.Add("usingPet1", LgChallenge.Compose(teams[0].pets[1].level, teams[0].pets[1].roleId) + "");
		postForm.Add("usingPet2", LgChallenge.Compose(teams[0].pets[2].level, teams[0].pets[2].roleId) + "");
		postForm.Add("country", AndroidNativePlugin.getCountryCode());
		postForm.Add("targ", Global.WillEnemy.userId);
		// Sends "0" when camp 0, the local team, won and "1" otherwise.
		postForm.Add("lose", winCamp == 0 ? "0" : "1");//start from 0
		http.POST("http://203.0.113.10:8080/ServerPayment/challenge", postForm, "OnUpdateArenaRank");
		Game.ChangeScene("Challenge", 3, true, winCamp == 0, Global.WillEnemy.name);
		// This is cleared only after its userId and name have been read above.
		Global.WillEnemy = null;
	}
	
	public void OnAccelPlay()
	{
		// The speed cycles 1, 2, 3, 4 and back to 1. At 4 the increment gives 5, which resets to
		// 1, and the label shows "X1".
		playSpeed += 1;
		if (playSpeed > 4)
			playSpeed = 1;
		Time.timeScale = playSpeed;
		UILabel lab = transform.FindChild("Camera/Anchor/Panel/SpeedBtn/Speed").GetComponent<UILabel>();
		lab.text = "X" + playSpeed;
	}
}
