/*
 * Stores a login token, user id and expiry time in PlayerPrefs, and reports whether that expiry
 * has passed.
 */
using UnityEngine;

public static class AccessTokenKeeper
{
    public static void WriteAccessToken(string token, string uid, long expiresIn)
    {
        PlayerPrefs.SetString("__THE_CROODS_GAME__AccessToken", token);
        PlayerPrefs.SetString("__THE_CROODS_GAME__Uid", uid);
        PlayerPrefs.SetString("__THE_CROODS_GAME__ExpiresTime", System.DateTime.Now.AddSeconds(expiresIn).Ticks.ToString());
    }

    public static bool IsAuthExpires()
    {
        // A missing expiry reads as 0 ticks, so it counts as expired.
        return System.DateTime.Now.Ticks >= long.Parse(PlayerPrefs.GetString("__THE_CROODS_GAME__ExpiresTime", "0"));
    }
}
