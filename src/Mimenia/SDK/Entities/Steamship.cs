using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// The port's ship: Send sails away along its reverse path, Summon sails in along its path after a delay and calls
	/// back on arrival, SpeedUp puts it at the quay at once.
	/// </summary>
	public class Steamship : Vehicle
	{
		/// <summary>Where the rewards drop from.</summary>
		public Transform RewardBox;

		[System.NonSerialized]
		public long ReturnTime;

		protected override void Awake()
		{
			base.Awake();
			if (RewardBox == null)
				RewardBox = transform;
		}

		public void SpeedUp(EventHandler _onArrive)
		{
			Place(true);
			CallOnce(_onArrive);
			OnReturn();
		}
	}
}
