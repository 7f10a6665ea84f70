// Replacement of Path-o-logical's PoolManager, not that product: named pools hold prefabs registered by name
// (the host adds them); Spawn makes an active copy of the prefab registered under that name.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public class SpawnPools : Dictionary<string, SpawnPool>
	{
		/// <summary>Host side: makes (or gives) the pool of that name.</summary>
		public SpawnPool Create(string name)
		{
			if (!TryGetValue(name, out SpawnPool pool)) this[name] = pool = new SpawnPool();
			return pool;
		}
	}

	public static readonly SpawnPools Pools = new SpawnPools();
}

public class SpawnPool
{
	readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

	/// <summary>Host side: registers a prefab under its name.</summary>
	public void Add(Transform prefab) { prefabs[prefab.name] = prefab; }

	public Transform Spawn(string prefabName)
	{
		Transform copy = UnityEngine.Object.Instantiate(prefabs[prefabName]);
		copy.gameObject.SetActive(true);
		return copy;
	}
}
