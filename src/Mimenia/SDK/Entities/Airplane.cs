namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// The tourists' hydroplane: Send flies away, Summon lands along its path after a delay and calls back on arrival.
	/// </summary>
	public class Airplane : Vehicle
	{
		/// <summary>The clicker left at the port when the plane departs.</summary>
		public ClickerObject RewardPrefab;

		/// <summary>Away, at the start of the landing path.</summary>
		public void MoveToStartPosition()
		{
			Place(false);
		}

		/// <summary>Landed at the port.</summary>
		public void MoveToEndPosition()
		{
			Place(true);
		}
	}
}
