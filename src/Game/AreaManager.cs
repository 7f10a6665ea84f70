using System.Collections.Generic;
using Mimenia.SDK;
using UnityEngine;

/// <summary>
/// The city's areas, read once from the data key "areas", each with its grid of nodes.
/// </summary>
public class AreaManager : MonoBehaviour
{
	public static AreaManager instance;

	[SerializeField]
	List<Area> areas = new List<Area>();
	[System.NonSerialized]
	bool loaded;

	public List<Area> AllAreas
	{
		get
		{
			if (!loaded)
			{
				loaded = true;
				DataManager.Load();
				JsonUtility.FromJsonOverwrite(DataManager.Raw.ToJson(), this);
				foreach (Area a in areas)
					a.Build();
			}
			return areas;
		}
	}

	public List<Area> AreasUnlocked
	{
		get { return AllAreas.FindAll(a => a.Unlocked); }
	}

	void Awake()
	{
		instance = this;
	}
}
