using UnityEngine;

// Redeem-code window (GemExchange_UI, opened by Setting's InputCode): the typed code goes to the
// ExchangedGiftBox scene, whose LgExchangedGift grants it as title^explain^id|count;... or tells
// that no such code exists.
public class LgGemExchange : MonoBehaviour
{
    void OnOK()
    {
        Game.ChangeScene("ExchangedGiftBox", 0f, true, transform.FindChild("Panel/Input").GetComponent<UIInput>().value);
    }

    void OnClose()
    {
        Destroy(gameObject);
    }
}
