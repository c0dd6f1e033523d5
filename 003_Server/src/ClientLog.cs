/*
 * Implements Common.ILogger by forwarding to the Unity console. Trace and the exception overloads
 * go to LogError, Debug and Info go to Log, Warn goes to LogWarning, and Name is a fixed string.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class ClientLog : Common.ILogger
{
	public string Name
	{
		get
		{
			return "ClientName";
		}
	}

	public void Trace(Exception e)
	{
		// The global:: prefix is needed because this class's own Debug method hides
		// UnityEngine.Debug inside it.
		global::UnityEngine.Debug.LogError(e.ToString());
	}

	public void Error(Exception e)
	{
		global::UnityEngine.Debug.LogError(e.ToString());
	}

	public void Error(string title, Exception e)
	{
		global::UnityEngine.Debug.LogError(title + " " + e.ToString());
	}

	public void Error(string message)
	{
		global::UnityEngine.Debug.LogError(message);
	}

	public void Debug(string message)
	{
		global::UnityEngine.Debug.Log(message);
	}

	public void Info(string message)
	{
		global::UnityEngine.Debug.Log(message);
	}

	public void Warn(string message)
	{
		global::UnityEngine.Debug.LogWarning(message);
	}
}
