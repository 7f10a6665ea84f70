using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Base of the tappable objects on the map.
	/// </summary>
	public class ClickerObjectBase : MonoBehaviour
	{
		/// <summary>The puff effect (its sound) where an object vanishes.</summary>
		public static void PlayPuff(Vector3 _position, string _effect)
		{
			AudioController.Play(_effect, _position);
		}
	}
}
