/*
 * Stretches a UI rect over a box's XZ footprint.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoneBorderPlaneScaled : ZoneBorderPlane {
	public Image Img;

	public override void SetSize(Vector3 _min, Vector3 _max) {
		RectTransform rectTransform = transform as RectTransform;
		rectTransform.position = _min;
		Vector3 size = _max - _min;
		// Min (0,0,0) and max (4,1,2) give a 4×2 rect; height is ignored.
		rectTransform.sizeDelta = new Vector2(size.x, size.z);
	}
}
