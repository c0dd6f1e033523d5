using UnityEngine;

// Star award (StarLevel_UI, FullStarAward scene): recvStarAwards holds the stars already rewarded;
// each star won since then is worth a coupon, as a first 3-star clear is in battle.
public class LgStarAward : MonoBehaviour
{
    Gift award = new Gift();

    void Start()
    {
        award.coupon = Global.Host.Stars - Global.Host.recvStarAwards;
        LgGift.Show(transform, award);
    }

    void OnReceive()
    {
        if (award.coupon > 0)
            LgGift.Grant(transform, award, p => p.recvStarAwards = p.Stars);
    }

    void OnClose()
    {
        Game.ChangeScene("Lobby");
    }
}
