using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;

namespace Mimenia.SDK.Items
{
	/// <summary>
	/// Shows a price; OK runs OkButtonClick, which pays it (Payment) and closes the window. Without
	/// the items the payment refuses and the window stays.
	/// </summary>
	public class UINeedItem : WindowBase
	{
		[SerializeField]
		private GUIList itemsList;
		[SerializeField]
		private Button okButton;
		[SerializeField]
		private Button closeButton;

		private List<Item> items = new List<Item>();
		private StatisticTag statisticTag;
		private GameObject source;

		public void SetItems(List<Item> _items, StatisticTag _tag, GameObject _source)
		{
			items = _items;
			statisticTag = _tag;
			source = _source;
		}

		public override void OnOpen()
		{
			itemsList.Clear();
			for (int i = 0; i < items.Count; i++)
				((ItemPrefab)itemsList.getElement(i)).Init(items[i].id, items[i].Count.ToString());
			okButton.onClick.AddListener(OkButtonClick);
			closeButton.onClick.AddListener(() => Close());
		}

		public override void OnClose()
		{
			okButton.onClick.RemoveAllListeners();
			closeButton.onClick.RemoveAllListeners();
		}

		public virtual void OkButtonClick()
		{
			Payment.Pay(items, statisticTag, () => Close(), null, source);
		}
	}
}
