/// <summary>
/// Exposes a fixed version string, set once when the type initializes.
/// </summary>
public static class CurrentBundleVersion
{
	public static readonly string version = "2.9.4";
}
