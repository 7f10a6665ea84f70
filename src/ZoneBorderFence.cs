/*
 * Orients a fence sprite for a border side and returns its Gap as the step length.
 */
using Mimenia.SDK.Sequire;
using UnityEngine;

public class ZoneBorderFence : ZoneBorderElement {
	public Sprite FenceFront;
	public Sprite FenceBack;
	public float Gap = 1.5f;

	public override float Init(Side _side) {
		Renderer.sprite = _side < Side.Right ? FenceBack : FenceFront;
		Trans.localRotation = (int)_side % 2 == 0 ? Quaternion.Euler(0, 180, 0) : Quaternion.Euler(0, 90, 0);
		// Even sides shift along X, odd sides along Z, by half the gap (0.75 for a 1.5 gap).
		Trans.localPosition = (int)_side % 2 == 0 ? new Vector3(Gap * 0.5f, 0f, 0f) : new Vector3(0f, 0f, Gap * 0.5f);
		return Gap;
	}
}
