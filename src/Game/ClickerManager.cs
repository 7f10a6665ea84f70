using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The clicker groups the clicker areas spawn from, and the ids of the areas. It sets going the areas it owns
/// whenever the own city has loaded.
/// </summary>
public class ClickerManager : MonoBehaviour
{
	/// <summary>A clicker of a group: its prefab (or none for the default one).</summary>
	[Serializable]
	public class ClickerObjectInfo
	{
		public UnityEngine.Object Object;
	}

	/// <summary>A group of clickers: at most MaxCount of them out at once.</summary>
	[Serializable]
	public class PrefabGroup
	{
		public int Index;
		public int MaxCount = 5;
		public List<ClickerObjectInfo> Clickers = new List<ClickerObjectInfo>();
		/// <summary>How many of the group are out.</summary>
		[NonSerialized]
		public int Usages;

		public int AvailableCount
		{
			get { return MaxCount - Usages; }
		}
	}

	public ClickerObject DefaultObject;
	public List<PrefabGroup> Groups = new List<PrefabGroup>();
	[SerializeField]
	int nextId;

	void Awake()
	{
		Mimenia.SDK.Player.OnAfterLoaded += OnAfterLoaded;
	}

	void OnDestroy()
	{
		Mimenia.SDK.Player.OnAfterLoaded -= OnAfterLoaded;
	}

	void OnAfterLoaded(Mimenia.SDK.Player _player, bool _isFirst)
	{
		if (!_player.IsCurrent()) return;
		foreach (ClickerArea area in GetComponentsInChildren<ClickerArea>())
			if (area.Owner == this) area.Activate();
	}

	public int GetNextId()
	{
		return nextId++;
	}

	public T FindGroup<T>(int _index) where T : PrefabGroup
	{
		return Groups.Find(g => g.Index == _index) as T;
	}
}
