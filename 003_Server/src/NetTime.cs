using UnityEngine;
using System.Collections;
using System;
public class NetTime : MonoBehaviour {
	
	private static string timeURL = "http://203.0.113.10:8080/ServerPayment/time?format=date";
	
	private static DateTime now;
	
	/// <summary>
	/// 1 after a date was parsed, -1 on request or parse failure, and 0 before any reply.
	/// </summary>
	public static int Code;
	
	/// <summary>
	/// The fetched server date (midnight) once Code is 1; the device clock before a reply or after a failure.
	/// </summary>
	public static DateTime Now
	{
		get
		{
			return Code == 1 ? now : DateTime.Now;
		}
	}
	
	// Use this for initialization
	void Start () {
		StartCoroutine(GetTime());
	}
	
	/// <summary>
	/// Run as a coroutine. It polls once per frame until the request finishes.
	/// </summary>
	public static IEnumerator GetTime()
	{
		WWW www = new WWW(timeURL);
		while (!www.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if (string.IsNullOrEmpty(www.error))
		{
			ParseDate(www);
		}else
		{
			Code = -1;
		}
	}
	
	
	private static void ParseDate(WWW www)
	{
		// Expects "year-month-day". The resulting time is midnight with unspecified kind.
		string[] timeStr = www.text.Split(new char[]{'-'});
		try
		{
			int year = int.Parse(timeStr[0]);
			int month = int.Parse(timeStr[1]);
			int day = int.Parse(timeStr[2]);
			now = new System.DateTime(year,month,day,0,0,0);
			Code = 1;
		}catch(Exception e)
		{
			Debug.Log(www.text+e.ToString());
			Code = -1;
		}
	}
}
