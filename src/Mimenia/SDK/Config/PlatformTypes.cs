/*
 * Declares an enum with two platform values, ANDROID and AMAZON.
 */
namespace Mimenia.SDK.Config
{
	public enum PlatformTypes
	{
		ANDROID,
		AMAZON
	}
}
