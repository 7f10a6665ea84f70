using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of data entries found by id; DataManager fills it from the game data.
/// </summary>
public abstract class Database : ScriptableObject
{
	public List<DatabaseEntry> entries = new List<DatabaseEntry>();

	public DatabaseEntry this[int id]
	{
		get { return entries.Find(e => e.id == id); }
	}

	public DatabaseEntry Find(string _name)
	{
		return entries.Find(e => e.name == _name);
	}

	public virtual string GetCategory(byte _index)
	{
		return string.Empty;
	}
}

public abstract class DatabaseEntry : ScriptableObject
{
	public int id;

	public virtual List<ScriptableObject> ComponentList()
	{
		return null;
	}

	public virtual string GetCategoryKey()
	{
		return string.Empty;
	}

	public virtual byte GetCategoryID()
	{
		return 0;
	}

	public virtual void SetCategory(byte _categoryID)
	{
	}
}

[Serializable]
public class Stat
{
}
