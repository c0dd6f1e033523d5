/*
 * Panel for naming the player before a win is shared. As text is typed, the input drops the listed
 * punctuation and spaces. A non-empty trimmed name is saved to the cached player data, the share
 * is posted for the root SlotMachine, and the panel closes. The ranking parser also calls
 * UpdateUserData.
 */
using Common;
using System;
using System.Linq;
using UnityEngine;

public class SlotMacShare : MonoBehaviour
{
    void Start()
    {
        UIInput input = transform.FindChild("Input").GetComponent<UIInput>();
        input.onValidate += OnInputKeyCode;
    }

    void OnShareInfo()
    {
        UIInput input = transform.FindChild("Input").GetComponent<UIInput>();
        string username = input.value.Trim();
        if (!string.IsNullOrEmpty(username))
        {
            UpdateUserData(username);

            SlotMachine mono = transform.root.GetComponent<SlotMachine>();
            SlotMacGlobal.SendShareMessage(mono);
            OnClose();
        }
    }

    public char OnInputKeyCode(string text, int charIndex, char addedChar)
    {
        string filter = "`~!@#$%^&*()_+|{}<>?:\"-=\\[];',./。，；‘】【？》《：“￥！ ";
        if (filter.Contains(addedChar.ToString()))
        {
            // Returning '\0' makes the input drop the typed character.
            return '\0';
        }
        return addedChar;
    }

    void OnClose()
    {
        Destroy(gameObject);
    }

    public static void UpdateUserData(string username)
    {
        PlayerInfo obj;
        int byteCount = AnalogServer.ReadObjectFromCache<PlayerInfo>(out obj);
        // Global.Host is replaced and saved only when the cache read returns bytes; otherwise the
        // name is not stored anywhere.
        if (byteCount > 0)
        {
            Global.Host = obj;

            Global.Host.username = username;
            Global.Host.lastSaveDate = DateTime.Now.ToString("yyMMddHHmmss");

            AnalogServer.WriteObjectToCache(Global.Host);
        }
    }
}
