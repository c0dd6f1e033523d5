/*
 * A feedback chat. Start hooks input validation, posts a welcome line and fetches this device's
 * earlier messages for OnResponse to list. OnSubmit echoes the typed text, posts it with the
 * device identifier, clears the input and starts a 3-second cooldown that Update counts down.
 * OnInputChar flips the label pivot so the end of long text stays visible while typing.
 */
using GCore;
using UnityEngine;

public class LgFeedback : MonoBehaviour
{
    string inputContext = string.Empty;
    UILabel inputLab;
    UIInput input;
    float delay = 0.0f;
    
    void Start()
    {
        input = transform.FindChild("Camera/Anchor/Panel/Context/InputControl/Input").GetComponent<UIInput>();
        // Runs OnInputChar for each character typed.
        input.onValidate += OnInputChar;
        inputLab = transform.FindChild("Camera/Anchor/Panel/Context/InputControl/Input/Label").GetComponent<UILabel>();

        UITextList label = transform.FindChild("Camera/Anchor/Panel/Context").GetComponent<UITextList>();
        label.Add(NGUITools.L("[33ee44]系统:[-]欢迎给我们提出意见和建议，每一条新的反馈我们都会认真阅读和评估。"));

        HttpEx http = new HttpEx(this);

        string szURL = "http://203.0.113.10:8080/ServerPayment/getUserText?speakerid=" + SystemInfo.deviceUniqueIdentifier;
        http.GET(szURL, "OnResponse");
    }

    void Update()
    {
        if (delay > 0)
        {
            delay -= UnityEngine.Time.deltaTime;
        }
    }

    void OnClose()
    {
        Game.ChangeScene("Login", 0.0f);
    }

    void OnSubmit()
    {
        UITextList label = transform.FindChild("Camera/Anchor/Panel/Context").GetComponent<UITextList>();

        // While the cooldown is running, a warning is shown and nothing is sent.
        if (delay > 0)
        {
            label.Add("[33ee44]" + NGUITools.L("系统：") + "[-][aa1111]您提交问题过于频繁[-]");
            return;
        }

        inputContext = inputLab.text;

        // Blank or whitespace-only input is ignored and does not start the cooldown.
        if (string.IsNullOrEmpty(inputContext.Trim()))
        {
            return;
        }

        label.Add("[33ee44]" + NGUITools.L("我：") + "[-][009911]" + inputContext + "[-]");

        string szUrl = "http://203.0.113.10:8080/ServerPayment/setFeedBack";

        System.Collections.Generic.Dictionary<string, string> pars = new System.Collections.Generic.Dictionary<string, string>();
        pars.Add("speakerid", SystemInfo.deviceUniqueIdentifier);
        pars.Add("text", inputContext);

        HttpEx http = new HttpEx(this);
        // No handler name is given, so nothing in this class processes the reply.
        http.POST(szUrl, pars, string.Empty);

        input.value = string.Empty;
        inputLab.text = string.Empty;
        delay = 3.0f;
    }

    public char OnInputChar(string text, int charIndex, char addedChar)
    {
        // Measures the text as it would be with the new character added.
        UnityEngine.Vector2 size = NGUIText.CalculatePrintedSize(text + addedChar, inputLab.trueTypeFont, inputLab.fontSize, inputLab.fontStyle, false);

        // Text wider than the label is anchored right so the newest characters stay in view; it
        // switches back to left once it fits again.
        if (size.x > inputLab.width && inputLab.pivot == UIWidget.Pivot.Left)
        {
            inputLab.pivot = UIWidget.Pivot.Right;
        }
        else if (size.x < inputLab.width && inputLab.pivot == UIWidget.Pivot.Right)
        {
            inputLab.pivot = UIWidget.Pivot.Left;
        }

        // The character is returned unchanged, so no input is filtered.
        return addedChar;
    }

    void OnResponse(string result)
    {
        try
        {
            // Replies of four characters or fewer are treated as having no history.
            if (result.Length > 4)
            {
                UITextList label = transform.FindChild("Camera/Anchor/Panel/Context").GetComponent<UITextList>();
                string[] messages = result.Split('|');

                for (int i = 0; i < messages.Length; i++)
                {
                    if (string.IsNullOrEmpty(messages[i]))
                    {
                        continue;
                    }

                    // Each '|'-separated entry is "sender#text". A sender of "System" gets the
                    // system prefix and any other sender is shown as the user's own line. An entry
                    // without '#' throws, and lines already added stay in the list.
                    string[] fields = messages[i].Split('#');

                    if (!fields[0].Equals("System"))
                    {
                        label.Add("[33ee44]" + NGUITools.L("我：") + "[-][009911]" + fields[1] + "[-]");
                    }
                    else
                    {
                        label.Add("[33ee44]" + NGUITools.L("系统：") + "[-][009911]" + fields[1] + "[-]");
                    }
                }
            }
        }
        catch (System.Exception e)
        {
        }
    }
}
