using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// One current quest in the side list: the giver's picture and a mark while new; a click opens
	/// the quest window. It leaves the list when its quest completes.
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
			CBQuestManager.OnQuestComplete += OnQuestComplete;
		}

		private void OnClick()
		{
			newMark.SetActive(false);
			UIActiveQuest.instance.RemoveFromNew(QuestActionsOrder.OwnerQuest);
			QuestsInterface.Show(QuestActionsOrder);
		}

		private void OnQuestComplete(QuestActionsOrder _order)
		{
			if (_order == QuestActionsOrder)
				DisableObject();
		}

		public void DisableObject()
		{
			CBQuestManager.OnQuestComplete -= OnQuestComplete;
			button.onClick.RemoveAllListeners();
			QuestActionsOrder = null;
			gameObject.SetActive(false);
		}
	}
}
