/*
 * Shows the login screen. Start applies the saved quality level (default 1), calls
 * AnalogServer.OnLoadHost and, for English, swaps in the english_1 texture. OnStart does nothing
 * until Global.Host is set. It then opens daily attendance when NetTime.Code is 1, attendance is
 * not done and the EnterLobby guide phase is passed, and opens the lobby otherwise.
 */
using UnityEngine;

public class LgLogin : MonoBehaviour
{
    void Start()
    {
        int quality = PlayerPrefs.GetInt("__THE_CROODS_GAME__Quality", 1);
        QualitySettings.SetQualityLevel(quality);
        
        AnalogServer.OnLoadHost();

        if (Global.Language == GCore.Language.English)
        {
            var texture = transform.FindChild("Camera/Anchor/Panel/Texture").GetComponent<UITexture>();
            texture.mainTexture = Resources.Load("english_1", typeof(Texture)) as Texture2D;
        }
    }

    void OnExit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shows the Login panel, hides Single and Mulit, and clears the message label.
    /// </summary>
    public void ShowLoginWindow()
    {
        Transform panel = transform.FindChild("Camera/Anchor/Panel");
        panel.FindChild("Login").gameObject.SetActive(true);
        panel.FindChild("Single").gameObject.SetActive(false);
        panel.FindChild("Mulit").gameObject.SetActive(false);
        ShowConnectMsg(string.Empty);
    }

    public void ShowConnectMsg(string msg)
    {
        Transform text = transform.FindChild("Camera/Anchor/Panel/Message");
        UILabel label = text.GetComponent<UILabel>();

        label.text = msg;
    }

    void OnStart()
    {
        if (Global.Host != null)
        {
            if (NetTime.Code == 1 && !LgDailyAttendance.IsAttendance
                && RookieGuide.IsPass(RookieGuide.Phase.EnterLobby))
                Game.ChangeScene("DailyAttendance");
            else
                Game.ChangeScene("Lobby");
        }
    }

    void OnOpenSetting()
    {
        Game.ChangeScene("Setting");
    }

    void OnOpenHelp()
    {
        Game.ChangeScene("Help");
    }

    public void OnOpenFeedback()
    {
        Game.ChangeScene("Feedback");
    }
}
