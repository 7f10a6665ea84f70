/*
 * Holds a border element and an inward distance pair; resizing is ignored.
 */
using Mimenia.SDK.Sequire;
using UnityEngine;

public class ZoneBorderFiller : ZoneBorderPlane {
	public ZoneBorderElement Part;
	public FloatPair MoveInsideDistance = new FloatPair(1f, 1f);

	public override void SetSize(Vector3 _min, Vector3 _max) { }
}
