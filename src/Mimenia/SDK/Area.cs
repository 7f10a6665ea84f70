using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A part of the city: its border and its grid of nodes, one every Step units inside the border. Tags gives the
	/// node tags row by row (one digit a node, along x; rows along z; missing ones are 0).
	/// </summary>
	[Serializable]
	public class Area
	{
		public int Index;
		public bool Unlocked;
		public Bounds ZoneBorder;
		public float Step = 1f;
		public List<string> Tags = new List<string>();

		[NonSerialized]
		public List<GridNode> Nodes = new List<GridNode>();

		public void Build()
		{
			Nodes = new List<GridNode>();
			Vector3 min = ZoneBorder.min;
			int nx = Mathf.FloorToInt(ZoneBorder.size.x / Step), nz = Mathf.FloorToInt(ZoneBorder.size.z / Step);
			for (int z = 0; z < nz; z++)
			{
				string row = z < Tags.Count ? Tags[z] : "";
				for (int x = 0; x < nx; x++)
				{
					Vector3 p = new Vector3(min.x + (x + 0.5f) * Step, ZoneBorder.center.y, min.z + (z + 0.5f) * Step);
					Nodes.Add(new GridNode { position = new Int3(p), Tag = x < row.Length ? row[x] - '0' : 0 });
				}
			}
		}
	}
}
