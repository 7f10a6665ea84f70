using UnityEngine;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Character models for the interface, held as its children and found by name.
	/// </summary>
	public class CharacterPrefabs : MonoBehaviour
	{
		public static CharacterPrefabs Instance;

		void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// The model of that name, else the one named "Default".
		/// </summary>
		public GameObject GetPrefab(string _name)
		{
			GameObject fallback = null;
			for (int i = 0; i < transform.childCount; i++)
			{
				GameObject go = transform.GetChild(i).gameObject;
				if (go.name == _name)
					return go;
				if (go.name == "Default")
					fallback = go;
			}
			return fallback;
		}
	}
}
