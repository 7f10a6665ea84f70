namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// The training animations, in the order of UITraningAnimation's list; the name is the title's
	/// localisation key.
	/// </summary>
	public enum TraningAnimationEnum : byte
	{
		TraningSow,
		TraningHarvest,
		TraningBuild
	}
}
