using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;

namespace Mimenia.SDK
{
	/// <summary>
	/// Opens the upgrade window of an entity from another window, which it reopens on close.
	/// Shown only when the entity's job queue allows upgrades.
	/// </summary>
	public class UIUpgradeButton : MonoBehaviour
	{
		[SerializeField]
		private Button button;

		public void Init(EntityBase _entity, WindowBase _window)
		{
			ComponentJobQueueData job = _entity.GetData<ComponentJobQueueData>();
			gameObject.SetActive(job != null && job.Settings.AllowUpgrades);
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => GUIManager.Instance.GetWindow<UIUpgradeInterface>().Open(_entity, _window));
		}
	}
}
