// Stand-in for the Unity engine (UnityEngine.dll), not the real one: Resources.Load from the Resources folder beside the assemblies, text assets and view (.prefab) files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { using (var r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8)) return r.ReadToEnd(); } }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] exts = { ".txt", ".csv", ".bytes", ".xml", ".prefab", ".png", ".jpg", ".mat", ".wav", ".ogg", ".mp3" };

		public static Object Load(string path)
		{
			Object o;
			if (cache.TryGetValue(path, out o)) return o;
			var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
			var file = exts.Select(e => Path.Combine(dir, path + e)).FirstOrDefault(File.Exists);
			if (file == null) return null;
			int kind = Array.IndexOf(exts, Path.GetExtension(file));
			o = kind < 4 ? new TextAsset { bytes = File.ReadAllBytes(file) } : kind == 4 ? View.Build(File.ReadAllLines(file))
				: kind < 7 ? new Texture2D() : kind == 7 ? new Material() : (Object)new AudioClip();
			o.name = Path.GetFileNameWithoutExtension(file);
			return cache[path] = o;
		}

		// A file of another kind than asked gives a blank instance of the type asked.
		public static Object Load(string path, Type systemTypeInstance)
		{
			var o = Load(path);
			if (o == null || systemTypeInstance.IsInstanceOfType(o)) return o;
			var b = (Object)Activator.CreateInstance(systemTypeInstance, true);
			b.name = o.name;
			return b;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	// Builds a prefab (outside the scene) from the view format in CONVENTIONS.md.
	static class View
	{
		internal static GameObject Build(string[] lines)
		{
			var path = new List<Transform>();
			var sets = new List<Tuple<object, string, string>>();
			EngineHost.building = true;
			try
			{
				foreach (var line in lines)
				{
					var s = line.Trim();
					if (s == "" || s[0] == '#') continue;
					int depth = (line.Length - line.TrimStart(' ').Length) / 2, sep = s.IndexOf(" : ");
					var name = (sep < 0 ? s : s.Substring(0, sep)).Trim();
					var go = new GameObject(name.TrimStart('-').Trim()) { activeSelf = name[0] != '-' };
					if (depth > 0) go.transform.SetParent(path[depth - 1]);
					path.RemoveRange(depth, path.Count - depth);
					path.Add(go.transform);
					for (int i = sep < 0 ? s.Length : sep + 3; i < s.Length;)
					{
						if (char.IsWhiteSpace(s[i])) { i++; continue; }
						int j = i;
						while (j < s.Length && !char.IsWhiteSpace(s[j]) && s[j] != '(') j++;
						var type = s.Substring(i, j - i);
						// GameObject(field=value) sets the object's own fields (layer).
						var c = type == "GameObject" ? (object)go : go.AddComponent(EngineHost.FindType(type) ?? throw new Exception("view: no component type " + type));
						i = j;
						if (j == s.Length || s[j] != '(') continue;
						bool quoted = false;
						for (j++; quoted || s[j] != ')'; j++)
							if (s[j] == '"' && s[j - 1] != '\\') quoted = !quoted;
						foreach (var a in Split(s.Substring(i + 1, j - i - 1), ';'))
						{
							int e = a.IndexOf('=');
							if (e > 0) sets.Add(Tuple.Create(c, a.Substring(0, e).Trim(), a.Substring(e + 1).Trim()));
						}
						i = j + 1;
					}
				}
			}
			finally { EngineHost.building = false; }
			var root = path[0].gameObject;
			foreach (var x in sets)
			{
				var t = x.Item1.GetType();
				const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				var f = t.GetField(x.Item2, all);
				var p = f == null ? t.GetProperty(x.Item2, all) ?? throw new Exception("view: no member " + t.Name + "." + x.Item2) : null;
				var v = Convert(x.Item3, f != null ? f.FieldType : p.PropertyType, root);
				if (f != null) f.SetValue(x.Item1, v); else p.SetValue(x.Item1, v, null);
			}
			return root;
		}

		// Splits at sep outside "quotes".
		static List<string> Split(string s, char sep)
		{
			var r = new List<string>();
			bool quoted = false;
			int start = 0;
			for (int i = 0; i < s.Length; i++)
				if (s[i] == '"' && (i == 0 || s[i - 1] != '\\')) quoted = !quoted;
				else if (s[i] == sep && !quoted)
				{
					r.Add(s.Substring(start, i - start));
					start = i + 1;
				}
			r.Add(s.Substring(start));
			return r;
		}

		static object Convert(string s, Type t, GameObject root)
		{
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = s == "" ? new List<object>() : Split(s, '|').Select(x => Convert(x.Trim(), et, root)).ToList();
				var l = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++)
					if (t.IsArray) l[i] = items[i]; else l.Add(items[i]);
				return l;
			}
			if (t == typeof(string)) return s.StartsWith("\"") ? s.Substring(1, s.Length - 2).Replace("\\\"", "\"").Replace("\\n", "\n") : s;
			if (t.IsEnum) return Enum.Parse(t, s);
			if (t.IsPrimitive) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var go = s == "@" ? root : root.transform.Find(s.Substring(1).TrimStart('/')).gameObject;
				return t == typeof(GameObject) ? go : go.GetComponent(t);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				var o = Resources.Load(s, t);
				if (o == null)
				{
					o = (Object)Activator.CreateInstance(t, true);
					o.name = s;
				}
				return o;
			}
			// A plain serializable class: field:value,field:value.
			if (t.IsClass)
			{
				var c = Activator.CreateInstance(t);
				foreach (var a in s.Split(',').Select(x => x.Split(':')))
					t.GetField(a[0].Trim()).SetValue(c, Convert(a[1].Trim(), t.GetField(a[0].Trim()).FieldType, root));
				return c;
			}
			var n = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
			if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (t == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
			if (t == typeof(Bounds)) return new Bounds { center = new Vector3(n[0], n[1], n[2]), size = new Vector3(n[3], n[4], n[5]) };
			return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
		}
	}
}
