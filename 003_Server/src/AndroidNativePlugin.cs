/*
 * Bridges Unity calls to one Java utility class on Android. It covers device queries, an alert
 * box, vibration, a login trigger, a product request and several payment entry points. Each
 * bridging method first checks Application.platform, and most payment methods also check
 * Global.InterPlatform. When a check fails, a query returns a fixed fallback and a payment sends
 * "0" to OnPayingResult on the Root object at once. Otherwise the method builds the Java class,
 * fetches its Instance object and calls one method by name. No state is kept between calls.
 */
using GCore;
using UnityEngine;

public class AndroidNativePlugin
{
	public static string getPhotosDir()
	{
		string result;
		// Off Android the Java bridge is unavailable, so callers get an empty string rather than
		// an exception.
		if (Application.platform != RuntimePlatform.Android)
		{
			result = string.Empty;
		}
		else
		{
			// The using blocks release the JNI references to both the class and the instance after
			// the call, so nothing is held between calls and the class is looked up again on every
			// call.
			using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
			{
				// The named call goes to the object returned by the static Instance method, not to
				// the class; the method name string must match a Java method exactly or the call
				// throws at runtime.
				using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
				{
					result = androidJavaObject.Call<string>("getPhotosDir", new object[0]);
				}
			}
		}
		return result;
	}

	public static string getPhoneNumber()
	{
		string result;
		if (Application.platform != RuntimePlatform.Android)
		{
			result = string.Empty;
		}
		else
		{
			using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
			{
				using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
				{
					result = androidJavaObject.Call<string>("getPhoneNumber", new object[0]);
				}
			}
		}
		return result;
	}

	public static string getCountryCode()
	{
		string result;
		if (Application.platform != RuntimePlatform.Android)
		{
			// Unlike the other queries, the non-Android fallback here is the fixed code "cn", so
			// editor and desktop runs see that code instead of an empty string.
			result = "cn";
		}
		else
		{
			using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
			{
				using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
				{
					result = androidJavaObject.Call<string>("getCountryCode", new object[0]);
				}
			}
		}
		return result;
	}

	public static void ShowAlertBox(string title, string message)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				// Both strings are passed positionally, so the Java method must take two strings
				// in title, message order.
				androidJavaObject.Call("showAlert", new object[]
				{
					title,
					message
				});
			}
		}
	}

	public static void Mo9Pay(string invoice, string payer_id, string amout, string item_name)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			// Outside Android the payment completes at once by sending "0" to OnPayingResult; an
			// active object named Root must exist, since GameObject.Find returns null otherwise.
			GameObject.Find("Root").SendMessage("OnPayingResult", "0");
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				// Arguments go over positionally as strings in parameter order, so the Java
				// signature must match this count and order.
				androidJavaObject.Call("Pay", new object[]
				{
					invoice,
					payer_id,
					amout,
					item_name
				});
			}
		}
	}

	public static void CMMPay(int n)
	{
		// Both conditions must hold: on Android with a different InterPlatform value the call
		// still takes the immediate "0" path and never reaches Java.
		if (Application.platform != RuntimePlatform.Android || Global.InterPlatform != Platform.TianKun)
		{
			GameObject.Find("Root").SendMessage("OnPayingResult", "0");
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				// The integer is sent as its decimal string, e.g. 3 becomes "3", so the Java side
				// receives a String.
				androidJavaObject.Call("PayByM10086", new object[]
				{
					n.ToString()
				});
			}
		}
	}

	public static void AliPay(string description, string amout, string item_name)
	{
		if (Application.platform != RuntimePlatform.Android || Global.InterPlatform != Platform.Tencent)
		{
			GameObject.Find("Root").SendMessage("OnPayingResult", "0");
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				// The order differs from the C# parameters: item_name goes first, then
				// description, then amout.
				androidJavaObject.Call("AliPayHandle", new object[]
				{
					item_name,
					description,
					amout
				});
			}
		}
	}

	public static void QiHooPay(string payer_id, string amout, string item_id, string item_name)
	{
		if (Application.platform != RuntimePlatform.Android || Global.InterPlatform != Platform.Qihoo)
		{
			GameObject.Find("Root").SendMessage("OnPayingResult", "0");
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				androidJavaObject.Call("PayByQiHoo", new object[]
				{
					payer_id,
					amout,
					item_id,
					item_name
				});
			}
		}
	}

	public static void BaiduPay(string amount)
	{
		if (Application.platform != RuntimePlatform.Android || Global.InterPlatform != Platform.Baidu)
		{
			GameObject.Find("Root").SendMessage("OnPayingResult", "0");
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				androidJavaObject.Call("PayByBaiduMobo", new object[]
				{
					amount
				});
			}
		}
	}

	public static void FortumoPay()
	{
		if (Application.platform != RuntimePlatform.Android || Global.InterPlatform != Platform.Baidu)
		{
			GameObject.Find("Root").SendMessage("OnPayingResult", "0");
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				androidJavaObject.Call("PayByFortumo", new object[0]);
			}
		}
	}

	public static void SohuPay(string amount, string category)
	{
		if (Application.platform != RuntimePlatform.Android || Global.InterPlatform != Platform.Sohu)
		{
			GameObject.Find("Root").SendMessage("OnPayingResult", "0");
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				androidJavaObject.Call("PayBySohuMobo", new object[]
				{
					amount,
					category
				});
			}
		}
	}

	public static void BaiduAuth()
	{
		if (Application.platform != RuntimePlatform.Android || Global.InterPlatform != Platform.Baidu)
		{
			// Unlike the payment methods, a failed check here returns silently and nothing is sent
			// to Root.
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				androidJavaObject.Call("LoginBaiduMobo", new object[0]);
			}
		}
	}

	public static bool IsAuthExpires()
	{
		// Short-circuit evaluation means AccessTokenKeeper is consulted only on Android with
		// Chinese language; everywhere else the result is false.
		return Application.platform == RuntimePlatform.Android && Global.Language == GCore.Language.Chinese && AccessTokenKeeper.IsAuthExpires();
	}

	public static void SohuProductsRequest()
	{
		if (Application.platform != RuntimePlatform.Android || Global.InterPlatform != Platform.Sohu)
		{
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				androidJavaObject.Call("ProductsRequest", new object[0]);
			}
		}
	}

	public static void Vibrator(long milliseconds)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.calvito.croods.Utility"))
		{
			using (AndroidJavaObject androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("Instance", new object[0]))
			{
				// The long is boxed and passed as a long argument to the Java method.
				androidJavaObject.Call("Vibrator", new object[]
				{
					milliseconds
				});
			}
		}
	}
}
