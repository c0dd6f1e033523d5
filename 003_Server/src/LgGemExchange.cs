using UnityEngine;

// Redeem-code window (GemExchange_UI, opened by Setting's InputCode): the typed code goes to the
// server, whose answer goes to the ExchangedGiftBox scene, whose LgExchangedGift grants it as
// title^explain^id|count;... or tells that no such code exists.
public class LgGemExchange : MonoBehaviour
{
    void OnOK()
    {
        HttpEx http = new HttpEx(this);
        http.GET(Global.SERVER_URL + "exchange?code=" + transform.FindChild("Panel/Input").GetComponent<UIInput>().value
            + "&user=" + SystemInfo.deviceUniqueIdentifier, "OnExchangeResponse");
    }

    void OnExchangeResponse(string result)
    {
        Game.ChangeScene("ExchangedGiftBox", 0f, true, result);
    }

    void OnClose()
    {
        Destroy(gameObject);
    }
}
