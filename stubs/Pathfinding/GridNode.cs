// Replacement of the A* Pathfinding Project's grid node types (Pathfinding.GridNode, Int3), not that product: a grid
// node holds its position and tag, plus the two fields the game added to it (mapObject, SafetyZones).
using System.Collections;
using UnityEngine;

namespace Pathfinding
{
	/// <summary>A position in thousandths of a world unit.</summary>
	public struct Int3
	{
		public const int Precision = 1000;

		public int x, y, z;

		public Int3(Vector3 v)
		{
			x = (int)System.Math.Round(v.x * Precision);
			y = (int)System.Math.Round(v.y * Precision);
			z = (int)System.Math.Round(v.z * Precision);
		}

		public static explicit operator Vector3(Int3 p) { return new Vector3(p.x / (float)Precision, p.y / (float)Precision, p.z / (float)Precision); }
	}

	public class GridNode
	{
		public Int3 position;
		/// <summary>The node's tag (the game reads 0 for free ground and 3 for tourist spots).</summary>
		public int Tag;
		/// <summary>Game addition: what stands on the node (null: nothing).</summary>
		public object mapObject;
		/// <summary>Game addition: the safety zones covering the node (null or empty: none).</summary>
		public IList SafetyZones;
	}
}
