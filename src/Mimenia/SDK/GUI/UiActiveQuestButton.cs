using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// One current quest in the side list: the giver's picture and a mark while new; a click opens
	/// the quest window (where a finished quest's reward is taken). It leaves the list once its quest
	/// is rewarded or dropped.
	/// </summary>
	public class UiActiveQuestButton : GUIItem
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private GameObject newMark;
		[SerializeField]
		private Button button;

		public QuestActionsOrder QuestActionsOrder { get; private set; }

		public void Init(QuestActionsOrder _order, bool _isNew)
		{
			DisableObject();
			QuestActionsOrder = _order;
			gameObject.SetActive(true);
			icon.sprite = _order.OwnerQuest.GiverImage;
			newMark.SetActive(_isNew);
			button.onClick.AddListener(OnClick);
		}

		private void OnClick()
		{
			newMark.SetActive(false);
			UIActiveQuest.instance.RemoveFromNew(QuestActionsOrder.OwnerQuest);
			QuestsInterface.Show(QuestActionsOrder);
		}

		void Update()
		{
			if (QuestActionsOrder != null && QuestActionsOrder.Active == null)
				DisableObject();
		}

		public void DisableObject()
		{
			button.onClick.RemoveAllListeners();
			QuestActionsOrder = null;
			gameObject.SetActive(false);
		}
	}
}
