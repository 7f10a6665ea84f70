using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// A hint over the feed window: the recipe's product and its components, owned out of needed.
	/// </summary>
	public class UIReceipeHint : WindowBase
	{
		[SerializeField]
		private Text titleText;
		[SerializeField]
		private GUIList components;

		public void Init(ItemCraftData _recipe)
		{
			settings = WindowSettings.Secondary;
			Open();
			titleText.text = _recipe.Item.name.CapitalLocalize();
			components.Clear();
			for (int i = 0; i < _recipe.Components.Count; i++)
			{
				Item c = _recipe.Components[i];
				((ItemPrefab)components.getElement(i)).Init(c.id, Player.Current.Items.ItemCount(c.id) + "/" + c.Count);
			}
		}
	}
}
