using UnityEngine;
using Common;

// First-charge gift (FirstPay_UI, FirstCharge scene): the first payment sets rechargedGift to 1; the
// charge table's row is then claimed once (2, which closes the lobby's offer). Before paying, the
// button leads to the gem mall.
public class LgFirstPay : MonoBehaviour
{
    void Start()
    {
        LgGift.Show(transform, AssetLoader.Instance.firstCharge[0]);
    }

    void OnReceive()
    {
        if (Global.Host.rechargedGift == 1)
            LgGift.Grant(transform, AssetLoader.Instance.firstCharge[0], p => p.rechargedGift = 2);
        else
            Game.ChangeScene("GemMall");
    }

    void OnClose()
    {
        Game.ChangeScene("Lobby");
    }
}
