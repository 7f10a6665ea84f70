using UnityEngine;

namespace Mimenia.SDK.Road
{
	/// <summary>
	/// A cell of a road or path on the map grid (one unit a cell), kept under its Key.
	/// </summary>
	public class RoadPoint
	{
		public readonly int X, Y;

		public RoadPoint(int _x, int _y)
		{
			X = _x;
			Y = _y;
		}

		public int Key { get { return (X << 16) ^ (Y & 0xFFFF); } }

		public Vector3 PointToWorld3D { get { return new Vector3(X, 0f, Y); } }
	}
}
