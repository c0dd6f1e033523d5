// Stand-in for the Unity engine (UnityEngine.dll), not the real one: WWW does real HTTP in the background, always to the GAME_SERVER setting.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UnityEngine
{
	public class WWW
	{
		volatile bool done;
		byte[] mBytes = new byte[0];
		string mError;

		public WWW(string url) : this(url, null) { }

		// The URL's scheme, host and port are replaced by GAME_SERVER (default http://127.0.0.1:8080), so no request leaves this machine.
		public WWW(string url, WWWForm form)
		{
			var server = Environment.GetEnvironmentVariable("GAME_SERVER");
			url = Regex.Replace(url, "^[A-Za-z][A-Za-z0-9+.-]*://[^/?#]*", (string.IsNullOrEmpty(server) ? "http://127.0.0.1:8080" : server).TrimEnd('/'));
			// Made on the caller's thread, so the configuration it reads is loaded there and not beside the game's own work (a save
			// once failed at boot on Mono's configuration; not seen since).
			var req = (HttpWebRequest)WebRequest.Create(url);
			req.Proxy = null;
			req.KeepAlive = false;
			req.ServicePoint.Expect100Continue = false;
			new Thread(() =>
			{
				try
				{
					if (form != null)
					{
						var data = form.data;
						req.Method = "POST";
						req.ContentType = "application/x-www-form-urlencoded";
						using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
					}
					using (var r = req.GetResponse()) mBytes = Read(r);
				}
				catch (WebException e)
				{
					var r = e.Response as HttpWebResponse;
					mError = r == null ? e.Message : (int)r.StatusCode + " " + r.StatusDescription;
					if (r != null) mBytes = Read(r);
				}
				catch (Exception e) { mError = e.Message; }
				done = true;
			}) { IsBackground = true }.Start();
		}

		static byte[] Read(WebResponse r)
		{
			using (var s = r.GetResponseStream())
			using (var m = new MemoryStream())
			{
				s.CopyTo(m);
				return m.ToArray();
			}
		}

		public bool isDone { get { return done; } }
		public string error { get { return mError; } }
		public byte[] bytes { get { return mBytes; } }
		public string text { get { return Encoding.UTF8.GetString(mBytes); } }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D();
				t.LoadImage(mBytes);
				return t;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(mBytes); }

		// '+' decodes to a space.
		public static string UnEscapeURL(string s, Encoding e) { return WebUtility.UrlDecode(s); }
	}

	public class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();
		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0) fields.Append('&');
			fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value));
		}
		public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
	}
}
