/*
 * Sends GET and POST requests as coroutines on a host MonoBehaviour and reports each outcome to
 * that host by SendMessage, using the callback name as the method. On success the callback gets
 * the response text with URL escapes decoded; on error it gets the string "-100".
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class HttpEx 
{
	public MonoBehaviour root=null;
	public HttpEx(MonoBehaviour root)
	{
		this.root=root;
	}
	
	public void GET(string url,string callback="")
	{
		root.StartCoroutine(WaitForRequestGet(url,callback));
	}
	
	public void POST(string url,Dictionary<string, string> post,string callback="")
	{
		WWWForm form=new WWWForm();
		// Every dictionary entry becomes a form field, and WWW sends a request with a form as a
		// POST.
		foreach(KeyValuePair<string, string> field in post)
			form.AddField(field.Key,field.Value);
		root.StartCoroutine(WaitForRequestPost(url,form,callback));
	}
	
	private IEnumerator WaitForRequestGet(string url,string callback)
	{
		WWW www=new WWW(url);
		// Suspends until the request finishes, and only then are error and text read.
		yield return www;
		try
		{
			if(string.IsNullOrEmpty(www.error))
			{
				string result = WWW.UnEscapeURL(www.text, Encoding.UTF8);
                if (root != null)
                {
                    // DontRequireReceiver lets a missing callback method pass without an error.
                    // Any exception raised while handling the reply is only logged.
                    root.SendMessage(callback, result, SendMessageOptions.DontRequireReceiver);
                }
			}else
			{
				UnityEngine.Debug.LogWarning(url+"-"+www.error);
                if (root != null)
                {
                    root.SendMessage(callback, "-100", SendMessageOptions.DontRequireReceiver);
                }
			}
		}catch(System.Exception e)
		{
			Debug.Log(e.ToString());
		}
	}
	
	private IEnumerator WaitForRequestPost(string url,WWWForm form,string callback)
	{
		WWW www=new WWW(url,form);
		yield return www;
		try
		{
			if(string.IsNullOrEmpty(www.error))
			{
				string result = WWW.UnEscapeURL(www.text, Encoding.UTF8);
                if (root != null)
                {
                    root.SendMessage(callback, result, SendMessageOptions.DontRequireReceiver);
                }
			}else
			{
				UnityEngine.Debug.LogWarning(url+"-"+www.error);
                if (root != null)
                {
                    root.SendMessage(callback, "-100", SendMessageOptions.DontRequireReceiver);
                }
			}
		}catch(System.Exception e)
		{
			Debug.Log(e.ToString());
		}
	}

}
