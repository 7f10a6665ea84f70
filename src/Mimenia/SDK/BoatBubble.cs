using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Items;

namespace Mimenia.SDK
{
	/// <summary>
	/// The bubble over a wagon or box: the goods asked, owned out of needed, or marked as brought by
	/// a friend.
	/// </summary>
	public class BoatBubble : MonoBehaviour
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text countText;
		[SerializeField]
		private GameObject friendMark;
		[SerializeField]
		private Animator animator;

		public bool Active
		{
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		public void Init(Item _item, bool _friendHelps)
		{
			icon.sprite = _item.Data.icon;
			int owned = Player.Current.Items.ItemCount(_item.id);
			countText.text = _friendHelps ? _item.Count.ToString() : owned + "/" + _item.Count;
			countText.color = _friendHelps || owned >= _item.Count ? ItemPrefab.GoodColor : ItemPrefab.BadColor;
			friendMark.SetActive(_friendHelps);
			Active = true;
		}

		/// <summary>
		/// Plays the bubble's call for attention.
		/// </summary>
		public void ForcePlayAnimation()
		{
			animator.Play("Bubble_jump");
		}
	}
}
