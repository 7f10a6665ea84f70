using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.GUI;

namespace Mimenia.SDK
{
	/// <summary>
	/// A list of GUIItems copied from a template: the first child, kept inactive. Elements below
	/// count are in use; Clear deactivates them and keeps them for reuse.
	/// </summary>
	public class GUIList : MonoBehaviour
	{
		private GUIItem template;
		private readonly List<GUIItem> items = new List<GUIItem>();

		public int count { get; private set; }

		public GUIItem this[int _index]
		{
			get { return items[_index]; }
		}

		/// <summary>
		/// The element at that index, made from the template when missing, and active (with the
		/// unused ones before it).
		/// </summary>
		public GUIItem getElement(int _index)
		{
			if (template == null)
			{
				template = transform.GetChild(0).GetComponent<GUIItem>();
				template.gameObject.SetActive(false);
			}
			while (items.Count <= _index)
			{
				GameObject go = Instantiate(template.gameObject, transform);
				go.name = template.name + items.Count;
				items.Add(go.GetComponent<GUIItem>());
			}
			for (; count <= _index; count++)
				items[count].gameObject.SetActive(true);
			items[_index].gameObject.SetActive(true);
			return items[_index];
		}

		/// <summary>
		/// Deactivates the elements from _keep on.
		/// </summary>
		public void Clear(int _keep = 0)
		{
			for (int i = _keep; i < items.Count; i++)
				items[i].gameObject.SetActive(false);
			count = Math.Min(count, _keep);
		}

		/// <summary>
		/// The next unused element.
		/// </summary>
		public T GetItem<T>() where T : GUIItem
		{
			return (T)getElement(count);
		}

		/// <summary>
		/// The first element in use that matches, else the next unused one.
		/// </summary>
		public GUIItem GetItem(Predicate<GUIItem> _match)
		{
			for (int i = 0; i < count; i++)
			{
				if (_match(items[i]))
					return getElement(i);
			}
			return getElement(count);
		}
	}
}
