// Stand-in of ClockStone's AudioController (a sound device), not that product: nothing is heard; it keeps the last
// clip name asked for.
using UnityEngine;

public static class AudioController
{
	/// <summary>Host/test side: the clip name of the last Play (null: none yet).</summary>
	public static string LastPlayed;

	public static void Play(string audioID) { LastPlayed = audioID; }

	public static void Play(string audioID, Transform parentObj) { LastPlayed = audioID; }

	public static void Play(string audioID, Vector3 worldPosition) { LastPlayed = audioID; }
}
