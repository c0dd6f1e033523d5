/*
 * Serializable record holding a friend's name, icon string, progress counts and a Texture2D field.
 */
using System;
using UnityEngine;

[Serializable]
public class Friend
{
	public string name = string.Empty;

	public string icon = string.Empty;

	public int petCount;

	public int starCount;

	public int passedLevel;

	public Texture2D texture;
}
