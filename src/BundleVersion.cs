/// <summary>
/// The build's version, shown on the main menu; a newer build is fetched from the store page.
/// </summary>
public static class BundleVersion
{
	public static readonly string Value = "1.0";

	public static string GetUpdateURL(string Build)
	{
		return (string.IsNullOrEmpty(Build) || Build == Value) ? string.Empty : "market://details?id=com.example.wizards";
	}
}
