using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A path as its points in world space, sampled along the curve; vehicles follow them in order (or backwards).
	/// </summary>
	public class BezierPath : MonoBehaviour
	{
		public List<Vector3> nodes = new List<Vector3>();

		public List<Vector3> reverseNodes
		{
			get
			{
				List<Vector3> r = new List<Vector3>(nodes);
				r.Reverse();
				return r;
			}
		}

		public Vector3 this[int _index] { get { return nodes[_index]; } }
	}
}
