using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A character's wandering in its yard; the game only turns it off (the quest window, on its copy of a character).
	/// </summary>
	public class YardUnit : MonoBehaviour
	{
	}
}
