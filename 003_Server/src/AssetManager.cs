/*
 * Loads game configuration tables and a localization string table from Unity Resources. LoadFile
 * fetches a text resource and passes its text to the inherited ParseText, or returns an empty list
 * when the resource is missing. LoadLocalization reads a CSV resource once into a static
 * dictionary that L consults. IsLoadLanguage reports whether that load finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Common;
using System.Text;
using LumenWorks.Framework.IO.Csv;
//游戏资源管理类
public sealed class AssetManager : Common.AssetLoader
{

    //存放language表的字典
	private static Dictionary<string, string> language = new Dictionary<string, string>();
    //语言初始化标记
    private static bool isLoadLocalization = false;

    //语言初始化标记的外部接口
    public static bool IsLoadLanguage
    {
        get
        {
            return isLoadLocalization; 
        }
    }
	public static string L(string str)
	{
		// Keys not in the table fall back to the key itself, so L("x") returns "x" before loading
		// or for unknown keys.
		if(language.ContainsKey(str))
		{
			return language[str];
		}
		return str;
	}
    //重载父类的方法  
    //首先Resources.Load来加载文件，如果不存在，则发出警告返回空链表。如果存在则将内容传递给父类的方法。
    protected override List<T> LoadFile<T>(string file)
	{
		List<T>	list = new List<T>();

		TextAsset textAsset = Resources.Load(file) as TextAsset;
		if(textAsset == null)
		{
			Debug.LogWarning("not find config " + file);
			return list;
		}
		
		// ParseText fills list in place; the same list is then returned.
		ParseText<T>(file, list, textAsset.text);
		return list;
	}
	
    //载入Localization配置，首先文件名称是固定的，读取出来后，需要采用UTF-8编码格式
    public static void LoadLocalization()
	{
		TextAsset  textAsset = Resources.Load("string") as TextAsset;
		if(textAsset == null)
		{
			Debug.LogWarning("not find localization config ");
			return;
		}

        //因为采用了csv的格式表达游戏中的表格，所以需要引入csv库，解析csv的时候需要知道具体的编码格式
        //这里采用UTF-8来进行存储的
        Encoding	encode = Encoding.GetEncoding("utf-8");
        System.IO.MemoryStream stream = new MemoryStream(textAsset.bytes);
        System.IO.StreamReader streamReader = new StreamReader(stream, encode);            
        using (CsvReader csv = new CsvReader(streamReader, true))
        {
            //首先判断fieldcount是多少，第一列为string索引，第二列位中文的实际字符串
            int     fieldCount = csv.FieldCount;
            if(fieldCount < 2)
            {
                // This early return leaves the loaded flag false.
                return;                
            }

            //获得表头信息
            string[]    headers = csv.GetFieldHeaders();

            //循环读取csv的每一个记录，存放到名为language的Dictionary表中
            // key -- 字符串索引
            // value -- 目前的字符串信息
            while (csv.ReadNextRecord())
            {
                // Rows with an empty key or text are skipped, and a repeated key overwrites the
                // earlier value, so the last row wins.
                if ((!string.IsNullOrEmpty(csv[0])) && (!string.IsNullOrEmpty(csv[1])))
                {
                    language[csv[0]] = csv[1];
                }            
            }
        }

		isLoadLocalization = true;
	}
}
