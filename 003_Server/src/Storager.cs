/*
 * Stores a PlayerInfo record as compacted XML through ES2 under one fixed key and reads it back.
 * When no record can be loaded, it builds a new one, and in both cases it publishes the record as
 * Global.Host.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using Common;
using System.Runtime.Serialization.Formatters.Binary;

public static class AnalogServer {
    

    public static bool WriteObjectToCache(object obj)
    {
        try
        {
            string xml = Serialize.SerializeObjectXml<object>(obj);
            // Removes line breaks and every run of two spaces, which strips the serializer's
            // indentation before saving.
            xml = Regex.Replace(xml, @"[\r\n]|[ ]{2}", string.Empty);
            ES2.Save(xml, "_THE_CROODS_?encrypt=true");
           
            return true;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError(e.ToString());
        }
        return false;
    }

    /// <summary>
    /// Returns 1 when the record loads, 0 when no saved entry exists, and -1 when loading or
    /// parsing fails; in the last two cases o stays default.
    /// </summary>
    public static int ReadObjectFromCache<T>(out T o) where T : IData
    {
        o = default(T);
        // 指定路径上文件是否存在

        if (ES2.Exists("_THE_CROODS_"))
        {
            try
            {
                string backXml = ES2.Load<string>("_THE_CROODS_?encrypt=true");
                o = Serialize.DeserializeObjectXml<T>(backXml);
                return 1;
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("read object "+e.ToString());
                return -1;
            }
        }
        else
        {
            return 0;
        }
    }

    public static void OnLoadHost()
    {
        PlayerInfo host;
        // A failed read (-1) is handled like a missing one, so the new record replaces whatever
        // was stored.
        if (ReadObjectFromCache<PlayerInfo>(out host) <= 0)
        {
            // A new player starts with role 1001, hatched, in the first slot, which the pig pen keeps for it.
            host = new PlayerInfo();
            host.usedPets[0] = host.GenPets(1001, 100).uid;
            host.lastSaveDate = System.DateTime.Now.ToString("yyMMddHHmmss");
            WriteObjectToCache(host);
        }
        Global.Host = host;
    }
}
