namespace Mimenia.SDK
{
	/// <summary>
	/// The running application's bundle identifier and version (the build sets them).
	/// </summary>
	public static class CurrentBundle
	{
		public static string identifier = "com.example.citygame";
		public static string version = "1.0.0";
	}
}
