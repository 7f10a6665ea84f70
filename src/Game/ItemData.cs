using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// A kind of item: 1 coins, 2 gems, 3 experience, 4 letters; goods from 10 up. Recipe.Level is the player
/// level that unlocks it; Price and Experience are its worth in coins and experience.
/// </summary>
[Serializable]
public class ItemData : DatabaseEntry
{
	public Sprite icon;
	public ItemCraftData Recipe;
	public int Price = 10;
	public int Experience = 1;
}

public class ItemDatabase : Database
{
	public static ItemDatabase instance
	{
		get { return DataManager.items; }
	}

	public new ItemData this[int id]
	{
		get { return base[id] as ItemData; }
	}
}
