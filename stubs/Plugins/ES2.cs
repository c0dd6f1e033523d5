// Stand-in for Easy Save 2 (ES2): one plain-text file per key in Application.persistentDataPath; the part of a key after '?' holds parameters, not the name.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class ES2
{
	static string PathOf(string identifier) { return Path.Combine(Application.persistentDataPath, identifier.Split('?')[0]); }

	public static void Save<T>(T param, string identifier)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(PathOf(identifier), Convert.ToString(param, CultureInfo.InvariantCulture));
	}

	public static T Load<T>(string identifier)
	{
		return (T)Convert.ChangeType(File.ReadAllText(PathOf(identifier)), typeof(T), CultureInfo.InvariantCulture);
	}

	public static bool Exists(string identifier) { return File.Exists(PathOf(identifier)); }

	public static void Delete(string identifier) { File.Delete(PathOf(identifier)); }
}
