using System;

[Serializable]
public class Product
{
	/// <summary>
	/// The amount is a float; convert it with care when it is passed to the string-based pay
	/// methods.
	/// </summary>
	public float amount;

	public string categoryName = string.Empty;

	public string name = string.Empty;
}
