// Replacement of iTween, not iTween itself: iTween runs as components on the objects it moves; Stop removes them.
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>Stops whatever iTween moves on this object (its own components, not its children's).</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponentsInChildren<iTween>(true))
		{
			if (t.gameObject == target) Destroy(t);
		}
	}
}
