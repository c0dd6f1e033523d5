using UnityEngine;
using System.Text.RegularExpressions;
using Common;
using System.Runtime.Serialization.Formatters.Binary;

public static class Storager {
    

    /// <summary>
    /// Any serialize or save error is logged and returns false.
    /// </summary>
    public static bool WriteObjectToCache(object obj)
    {
        try
        {
            string xml = Serialize.SerializeObjectXml<object>(obj);
            // Removes line breaks and every two-space run, which also shortens such runs inside
            // text values.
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
    /// Returns 1 with o loaded, 0 when no save exists, and -1 when loading or parsing throws. In
    /// the last two cases o stays default.
    /// </summary>
    public static int ReadObjectFromCache<T>(out T o) where T : IData
    {
        o = default(T);
        // 指定路径上文件是否存在

        if (ES2.Exists("_THE_CROODS_"))
        {
            try
            {
                string backXml = ES2.Load<string>("_THE_CROODS_");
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
}
