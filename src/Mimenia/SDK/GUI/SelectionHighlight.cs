using UnityEngine;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// The marker over the selected object of the map.
	/// </summary>
	public class SelectionHighlight : MonoBehaviour
	{
		private static SelectionHighlight _instance;

		public static SelectionHighlight instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject("SelectionHighlight").AddComponent<SelectionHighlight>();
				return _instance;
			}
		}

		void Awake()
		{
			_instance = this;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
