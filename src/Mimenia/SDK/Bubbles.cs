using System;
using System.Collections;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A bubble over an object of the map.
	/// </summary>
	public class Bubble : MonoBehaviour
	{
	}

	/// <summary>
	/// A bubble that acts when tapped.
	/// </summary>
	public class BubbleButton : Bubble, IClickable
	{
		protected Action onClick;

		public void OnTap()
		{
			if (onClick != null)
				onClick();
		}

		public virtual void SetRotation(float _angleDegrees)
		{
			transform.localRotation = Quaternion.Euler(0, 0, _angleDegrees);
		}
	}

	/// <summary>
	/// The object holding one named group of bubbles under a node.
	/// </summary>
	public class BubbleGroup : MonoBehaviour
	{
		internal IEnumerator HideAfter(float _delay)
		{
			yield return new WaitForSeconds(_delay);
			Bubbles.Hide(this, 0f);
		}
	}

	/// <summary>
	/// What a custom bubble shows.
	/// </summary>
	public class BubbleIcon
	{
		public Sprite Icon;
	}

	/// <summary>
	/// Shows bubbles as named groups under a node (node / group / bubble) and hides them.
	/// </summary>
	public static class Bubbles
	{
		public static BubbleIcon BIcon(Sprite _icon)
		{
			return new BubbleIcon { Icon = _icon };
		}

		/// <summary>
		/// A group named _name under the node at _offset, holding a bubble with the icon at _scale.
		/// </summary>
		public static Bubble ShowCustom(Transform _node, string _name, Vector3 _offset, float _scale, BubbleIcon _icon)
		{
			GameObject group = new GameObject(_name);
			group.AddComponent<BubbleGroup>();
			group.transform.SetParent(_node, false);
			group.transform.localPosition = _offset;
			GameObject go = new GameObject("bubble");
			go.transform.SetParent(group.transform, false);
			go.transform.localScale = Vector3.one * _scale;
			go.AddComponent<SpriteRenderer>().sprite = _icon.Icon;
			return go.AddComponent<Bubble>();
		}

		/// <summary>
		/// Hides the group of that name under the node, after _delay seconds.
		/// </summary>
		public static void Hide(Transform _node, string _name, float _delay = 0f)
		{
			if (_node == null)
				return;
			for (int i = _node.childCount - 1; i >= 0; i--)
			{
				Transform child = _node.GetChild(i);
				if (child.name != _name)
					continue;
				BubbleGroup group = child.GetComponent<BubbleGroup>();
				Hide(group != null ? group : child.gameObject.AddComponent<BubbleGroup>(), _delay);
			}
		}

		public static void Hide(BubbleGroup _group, float _delay)
		{
			if (_group == null)
				return;
			if (_delay > 0f && _group.isActiveAndEnabled)
			{
				_group.StartCoroutine(_group.HideAfter(_delay));
				return;
			}
			_group.transform.SetParent(null, false);
			UnityEngine.Object.Destroy(_group.gameObject);
		}
	}
}
