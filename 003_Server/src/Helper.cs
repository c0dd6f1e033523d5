/*
 * Collects static helpers for a Unity client: launching files, reading text under the data folder,
 * finding and re-parenting nodes in a transform hierarchy, and bulk changes to renderers and
 * layers. It also has small math and input checks, hex and color strings, screen capture, image
 * loading from WWW, and millisecond epoch time. Most are extension methods on GameObject or
 * Transform and keep no state. The one shared value is the UTC epoch that CurrentTimeMillis counts
 * from.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;

public static class Helper
{
	static readonly System.DateTime Epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, new System.Globalization.GregorianCalendar(), System.DateTimeKind.Utc);
	
	#region Process
	public static void LaunchApp(string path)
	{
		FileInfo info = new FileInfo(path);
		if (info.Exists)
		{
            Process.Start(path);
		}else
		{
			UnityEngine.Debug.LogWarning("Not found app "+path);
		}
	}
	#endregion

    #region File
    public static bool ReadLocalFile(string url, out string text)
    {
        text = string.Empty;
        // The path is joined to Application.dataPath by plain concatenation, so it needs its own
        // leading separator. Any failure to open or read is logged and gives false, with text left
        // empty.
        url = Application.dataPath + url;
        try
        {
            StreamReader reader = new StreamReader(url);
            text = reader.ReadToEnd();
            reader.Close();
            return true;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e.ToString());
        }
        return false;
    }
    #endregion

    #region Node
    /// <summary>
    /// Searches depth-first, checking the node itself before its children. It returns the first
    /// exact name match, or null.
    /// </summary>
    public static Transform Search(this Transform target, string name)
	{
		if (target.name == name) return target;
		for (int i = 0; i < target.childCount; ++i)
		{
			Transform result = Search(target.GetChild(i), name);
			if (result != null) return result;
		}
		return null;
	}

	/// <summary>
	/// Removes only the first node that Search finds, and removes it immediately.
	/// </summary>
	public static void Destroy(this GameObject obj, string nodeName)
	{
		Transform findTransform=Search(obj.transform, nodeName);
		if(findTransform!=null)
			GameObject.DestroyImmediate(findTransform.gameObject);
	}
	
	public static void Bind(this GameObject obj, string bindName, GameObject item)
	{
		Transform node = Search(obj.transform, bindName);
		if (node!=null)
		{
			Bind(node, item);
		}else
		{
			UnityEngine.Debug.LogWarning("Not found bind node "+bindName);
		}
	}
	
	/// <summary>
	/// Re-parents item under o and resets its local position, rotation and scale, so it sits
	/// exactly on the bind node.
	/// </summary>
	public static void Bind(this Transform o , GameObject item)
	{
		item.transform.parent = o;
		item.transform.localPosition = Vector3.zero;
		item.transform.localRotation = Quaternion.identity;
		item.transform.localScale= Vector3.one;
	}
	#endregion Node
	#region Color
	public static void SetColor(this GameObject o,UnityEngine.Color color)
	{
		// Reading Renderer.materials yields per-renderer material instances, so the color change
		// stays on this object's renderers and does not touch shared materials.
		Renderer[] rens = o.GetComponentsInChildren<Renderer>();
		for(int i=0;i < rens.Length;++i)
		{
			for(int j=0;j < rens[i].materials.Length;++j)
			{
				rens[i].materials[j].color = color;
			}
		}
	}
	#endregion Color
	#region Layer
	public static void SetLayerRecursively(this GameObject o, int newLayer,int ignoreLayer)
	{
		// An object on ignoreLayer is left unchanged, and its whole subtree is skipped because
		// recursion stops there.
		if(o.layer == ignoreLayer) return;
		o.layer = newLayer;
		foreach (Transform child in o.transform)
		{
			SetLayerRecursively(child.gameObject,newLayer,ignoreLayer);
		}
	}
	#endregion Layer
	#region Queue
	public static void SetQueue(this GameObject o, int queue)
	{
		MeshRenderer[] meshes = o.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < meshes.Length; ++i)
		{
			for (int j = 0; j < meshes[i].materials.Length; ++j)
			{
				meshes[i].materials[j].renderQueue = queue;
			}
		}
		
		SkinnedMeshRenderer[] skinnedMeshes = o.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < skinnedMeshes.Length; ++i)
		{
			for (int j = 0; j < skinnedMeshes[i].materials.Length; ++j)
			{
				skinnedMeshes[i].materials[j].renderQueue = queue;
			}
		}
	}
	#endregion Queue
	#region Math
	public static float SqrMagnitude(this GameObject o,GameObject target)
	{
		return (o.transform.position- target.transform.position).sqrMagnitude;
	}
	#endregion Math
	#region Action
	public static IEnumerator MoveTo( this Transform t, Vector3 end, float time )
	{
		float i = 0.0f;
		// Each frame i grows by deltaTime/time; for example, time 2 gives rate 0.5, so i reaches 1
		// after about 2 seconds. Lerping from the current position each step eases out and lands
		// on end once i reaches 1.
		float rate = 1.0f/time;
		while (i < 1.0f) {
			i += Time.deltaTime * rate;
			t.position = Vector3.Lerp(t.position, end, i);
			yield return new WaitForEndOfFrame();
		}
	}
	
	public static Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle) {
		Vector3 result = point - pivot;
		result = angle * result;
		result += pivot;
		return result;
	}
	#endregion Action
	
	#region Input
	/// <summary>
	/// Returns false when there is no current IMGUI event or the event is already used, so input
	/// consumed by another handler is not reported.
	/// </summary>
	public static bool DidMouseEvent(EventType type,int button)
	{
		if(Event.current==null|| Event.current.type == EventType.Used)
			return false;
		if(Event.current.isMouse && Event.current.type == type && Event.current.button == button)
		{
			return true;
		}
		return false;
	}
	public static bool DidKeyEvent(EventType type,KeyCode key)
	{
		if(Event.current==null)
			return false;
		if(Event.current.type == EventType.Used)
			return false;
		if(Event.current.isKey && Event.current.type == type && Event.current.keyCode == key)
		{
			return true;
		}
		return false;
	}
	#endregion Input
	
	#region Convert
	public static string Color2String(UnityEngine.Color color)
	{
		// Each channel is scaled to 0–255, truncated and written as two lowercase hex digits, then
		// joined in red, blue, green order. For example, r 1, g 0, b 0.5 gives "ff7f00".
		string strR = System.Convert.ToString((int)(color.r * 255.0f), 16);
		strR = strR.Length < 2 ? '0'+strR : strR;
		
		string strB = System.Convert.ToString((int)(color.b * 255.0f), 16);
		strB = strB.Length < 2 ? '0'+strB : strB;
		
		string strG = System.Convert.ToString((int)(color.g * 255.0f), 16);
		strG = strG.Length < 2 ? '0'+strG : strG;
		return strR +strB+strG;
	}
	
	public static int HexStringToInt(string hexStr)
	{
		int number = 0;
		int value = 1;
		hexStr = hexStr.ToUpper();
		char[] charArray = hexStr.ToCharArray(0,hexStr.Length);

		// Walks from the last digit, multiplying the place value by 16 at each step; for example,
		// "1F" gives 15 + 1×16 = 31. A non-hex character returns -1, an empty string returns 0,
		// and results above int.MaxValue wrap around.
		for(int i=hexStr.Length-1;i>=0;--i)
		{
			int c = 0;
			if(charArray[i]>='0'&&charArray[i]<='9')
			{
				c = charArray[i]-'0';
			}
			else if(charArray[i]>='A'&&charArray[i]<='F')
			{
				c = charArray[i]-65+10;
			}else return -1;
			number+=c*value;
			value*=16;
		}
		return number;
	}
	#endregion Convert
	#region Unity proprietary
	//截取屏幕指定区域图像。
	public static byte[] CaptureScreenshot2(Rect rect)
	{
		Texture2D tex=new Texture2D((int)rect.width, (int)rect.height,TextureFormat.RGB24, false);
		tex.ReadPixels(rect,0,0);
		tex.Apply();
		Color32[] color=tex.GetPixels32();
		int index=0;
		byte[] rgbJPG=new byte[(int)rect.width*(int)rect.height*3];
		// Copies pixels in GetPixels32 order, with rows from the bottom up. Each pixel becomes
		// three bytes in blue, green, red order, so the buffer holds width × height × 3 bytes.
		for(int y=0;y<(int)rect.height;++y)
		{
			for(int x=0;x<(int)rect.width;++x)
			{
				rgbJPG[index]  = color[x+y*(int)rect.width].b;
				rgbJPG[index+1]= color[x+y*(int)rect.width].g;
				rgbJPG[index+2]= color[x+y*(int)rect.width].r;
				index+=3;
			}
		}
		return rgbJPG;
	}
	
	public static Texture2D LoadImageFromWWW(WWW www)
	{
		Texture2D spriteTexture=null;
		try
		{
			if(string.IsNullOrEmpty(www.error))
			{
				spriteTexture = new Texture2D(www.texture.width, www.texture.height,TextureFormat.RGB24, false);
                string text = www.text;
                // Text containing "GIF" is treated as GIF data: System.Drawing decodes it and
                // re-encodes it as PNG for Texture2D.LoadImage. Other data is loaded by WWW
                // directly.
                if (!string.IsNullOrEmpty(text) && text.ToUpper().Contains("GIF"))
                {
                    using (MemoryStream ms = new MemoryStream(www.bytes))
                    {
                        using (Image destination_img = Image.FromStream(ms))
                        {
                            using (MemoryStream ms2 = new MemoryStream())
                            {
                                destination_img.Save(ms2, ImageFormat.Png);
                                spriteTexture.LoadImage(ms2.ToArray());
                            }
                        }
                    }
                }
                else
                {
                    www.LoadImageIntoTexture(spriteTexture);
                }
				return spriteTexture;
			}
		}catch(System.Exception e)
		{
			// On an exception, the partly built texture is destroyed and null is returned, the
			// same result as when the request reports an error.
			if(spriteTexture != null)
				UnityEngine.Object.Destroy(spriteTexture);
			UnityEngine.Debug.Log(e.ToString());
		}
		return null;
	}
	#endregion 
	
	#region Time
	//获取系统UTC时间
	public static long CurrentTimeMillis()
	{
		// DateTime ticks are 100 ns each, so dividing by 10000 gives whole milliseconds since the
		// epoch.
		return (System.DateTime.UtcNow.Ticks-Epoch.Ticks)/10000;
	}
	//Java UTC时间转换为 DateTime
	public static System.DateTime ConvertJavaMiliSecondToDateTime(long javaMS)
	{
		System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);//利用构造函数，构造出1970年1月1日0点0分0秒，使用UTC表示
		return dt.Add(new System.TimeSpan(javaMS*10000)).ToLocalTime();//从1970年1月1日0点0分0秒开始向后推javaMS毫秒，并且转换成本地时间
	}
	#endregion Time
    #region addChild
    public static void AddChild(GameObject parent,GameObject go)
    {
        // Does nothing if either object is null. Otherwise it parents the object the same way Bind
        // does and also copies the parent's layer.
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
    }
    #endregion
}
