/*
 * Receives string messages from the native platform layer and applies them to game state: payment
 * results, product lists, order checks, social login state, friend lists, errors and access
 * tokens. Most arguments are '|'-separated fields, and product lists are ';'-separated records.
 * Successful payments all go through UpdatePaymentUI, which credits gems into the cached player
 * record and refreshes the open shop scene. In Battle, payment results also send OnBuyResponse to
 * the UI root and close the payment dialog. Server calls are HttpEx POSTs, each naming its
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ThirdPartyPlugin : MonoBehaviour {
	

	void Awake () {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
	}

    void OnRecordPayingResult(string args)
    {
        try
        {
            // Expects "orderId|amount|currency|productName". A message with fewer fields throws,
            // and the catch drops it without any report.
            string[] arr = args.Split('|');
            string orderId = arr[0];
            string amount = arr[1];
            string currency = arr[2];
            string productName = arr[3];
            string url = "http://203.0.113.10:8080/ServerPayment/cypaymobile";
            HttpEx http = new HttpEx(this);
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("orderId", orderId);
            data.Add("user", SystemInfo.deviceUniqueIdentifier);
            data.Add("amount", amount);
            data.Add("productName", productName);
            data.Add("currency", currency);
            http.POST(url, data, string.Empty);
        }
        catch (System.Exception)
        {
            
        }
    }

    void OnProductsResponse(string args)
    {
		LgGemMall.products.Clear();
		try{ 
			// For example, "Gems|Pack A|6.0;Gems|Pack B|12.0;" gives two products, and the empty
			// trailing record is skipped. A bad amount stops parsing at that record and keeps the
			// products already added.
			string[] arr = args.Split(';');
			for (int i = 0; i < arr.Length; i++)
			{
				if(string.IsNullOrEmpty(arr[i]))
					continue;
				
				string[] list = arr[i].Split('|');
				Product p = new Product();
				p.categoryName = list[0];
				p.name = list[1];
				p.amount = float.Parse(list[2]);
				LgGemMall.products.Add(p);
			}
			if(Game.CurrentSceneName == "GemMall")
			{
				Game.CurrentScene.uiRoot.SendMessage("UpdateUI");
			}else if(Game.CurrentSceneName == "Battle")
			{
				LgMessageBox.Hide();
				LgPayment.BuyItem(LgPayment.lastItem);
			}
		}catch(System.Exception e){
			Debug.Log(e.ToString());
		}
    }

    public static void YidongPay(string index)
    {
    }

    void OnBillingResult(string result)
    {
    }

    void OnPayingResultWithAmount(string args)
    {
        // The defaults make a malformed message count as failure. For example, "1|60" credits 60
        // gems, while "0|60" credits nothing but still leaves payGem at 60.
        string state = "0";
        int amount = 0;
        try
        {
            string[] arr = args.Split('|');
            state = arr[0];
            amount = int.Parse(arr[1]);
            LgPayment.payGem = amount;
        }
        catch (System.Exception)
        {

        }

        if (state == "1" && amount > 0)
        {
			UpdatePaymentUI();
        }

        // Battle is told the result whether or not the payment succeeded.
        if (Game.CurrentSceneName == "Battle" && Game.CurrentScene.uiRoot != null)
        {
            Game.CurrentScene.uiRoot.SendMessage("OnBuyResponse", state);
            LgPayment.ClosePayment();
        }
    }

	private static void UpdatePaymentUI()
	{
		Common.PlayerInfo data;
		// Gems are credited only when player info is read from the cache; otherwise Global.Host is
		// left as it was.
		if ( AnalogServer.ReadObjectFromCache<Common.PlayerInfo>(out data) > 0)
		{
			Global.Host = data;
			// The first recharge doubles the paid gems once, and then giveGem is added. For
			// example, payGem 60 with giveGem 10 credits 130 the first time and 70 afterwards.
			if(Global.Host.rechargedGift == 0)
			{
				Global.Host.rechargedGift = 1;
				LgPayment.payGem = LgPayment.payGem * 2;
			}
			LgPayment.payGem += LgPayment.giveGem;
			Global.Host.gem += LgPayment.payGem;
			Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");
			AnalogServer.WriteObjectToCache(Global.Host);
		}
		
		// On this platform, the paid money and credited coins are also reported to the server,
		// with OnReviceIAP as the callback.
		if (Global.InterPlatform == GCore.Platform.TianKun)
		{
			HttpEx http = new HttpEx(Game.handle);
			Dictionary<string,string> data1 = new Dictionary<string, string>();
			data1.Add("user", SystemInfo.deviceUniqueIdentifier);
			data1.Add("money", LgPayment.money.ToString());
			data1.Add("coin",LgPayment.payGem.ToString());
			http.POST("http://203.0.113.10:8080/ServerPayment/mmiap", data1, "OnReviceIAP");
		}
		
		if (Game.CurrentSceneName == "GemMall")
		{
			LgGemMall.UpdateGem();
			LgPayment.ClosePayment();
		}
		else if (Game.CurrentSceneName == "Shop")
		{
			LgShopping.UpdateGem();
		}
		else if (Game.CurrentSceneName == "Challenge")
		{
			LgPayment.ClosePayment();
		}
	}

    void OnVerifyOrder(string payment_code)
    {
        HttpEx http = new HttpEx(this);
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("order_id", payment_code);
        data.Add("pay_platform", "sms");
        http.POST("http://203.0.113.10:8080/ServerPayment/verify", data, "OnVerifyResult");

        // The verification UI stays open until OnVerifyResult closes it.
        Game.OpenUI("Verification_UI");
    }

    void OnVerifyResult(string result)
    {
        Game.CloseUI("Verification_UI");
        // The response body is read as a gem amount; a positive value credits it, and anything
        // else reports "0" to Battle.
        int amount = int.Parse(result);
        LgPayment.payGem = amount;
        if (amount > 0)
        {
            UpdatePaymentUI();
        }

        if (Game.CurrentSceneName == "Battle" && Game.CurrentScene.uiRoot != null)
        {
            Game.CurrentScene.uiRoot.SendMessage("OnBuyResponse", amount > 0 ? "1" : "0");
            LgPayment.ClosePayment();
        }
    }

    void OnPayingResult(string args)
    {
        // Only an exact "1" counts as success, and args is passed on to Battle unchanged.
        if(args == "1")
        {
            UpdatePaymentUI();
        }

        if (Game.CurrentSceneName == "Battle" && Game.CurrentScene.uiRoot != null)
        {
            Game.CurrentScene.uiRoot.SendMessage("OnBuyResponse", args);
            LgPayment.ClosePayment();
        }
    }

    void OnSinaAuthComplete(string args)
    {
        if(args == "1")
        {
            // Saves the logged-in flag and changes the login button label to its logout text.
            PlayerPrefs.SetInt("__THE_CROODS_GAME__SinaAuth", 1);
            UILabel weiboLabel = Game.CurrentScene.uiRoot.transform.FindChild("Camera/Anchor/Panel/Tab1/LoginWeibo/Label")
                .GetComponent<UILabel>();
            weiboLabel.text = "退出微博";
        }
    }

    void OnLogoutSina(string args)
    {
        PlayerPrefs.SetInt("__THE_CROODS_GAME__SinaAuth", 0);
    }

    void OnFriendshipsError(string args)
    {
        // Even on error, friends are marked loaded and the owner is added once, so Ranking can
        // show at least the owner.
        Global.friendsLoaded = true;

        if (Global.OwnerInfo != null && !Global.Friends.Contains(Global.OwnerInfo))
            Global.Friends.Add(Global.OwnerInfo);

        if (Game.CurrentSceneName == "Ranking")
            Game.CurrentScene.uiRoot.SendMessage("UpdateFriendsPanel");
    }

    void OnFriendshipsComplete(string args)
    {
        // An empty argument is ignored without marking friends as loaded.
        if (string.IsNullOrEmpty(args))
            return;

        Global.friendsLoaded = true;
        Game.handle.StartCoroutine(Game.LoadFriendsInfo(args));
    }

    void OnSaveInfoComplete(string args)
    {
        if (args == "0")
        {
            // "0" means the save failed, and a network warning is shown.
            LgMessageBox.Show("数据更新失败，请检查您的网络状态", string.Empty, string.Empty);
        }
    }

    void OnCatchException(string args)
    {
        if (args == "Timeout")
        {
            LgMessageBox.Show("连接服务器超时", string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// 通用消息盒子
    /// </summary>
    void OnMessageBox(string args)
    {
        LgMessageBox.Show(args, string.Empty, string.Empty);
    }

    void OnInitOwnerInfo(string args)
    {
        Game.handle.StartCoroutine(Game.LoadOwnerInfo(args));
    }

    void OnWriteAccessToken(string args)
    {
        if (string.IsNullOrEmpty(args))
            return;

        string[] token = args.Split('|');
        // Expects three '|'-separated fields, the third parsed as a long; fewer fields throw here.
        AccessTokenKeeper.WriteAccessToken(token[0], token[1], long.Parse(token[2]));
    }
}
