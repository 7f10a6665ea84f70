/*
 * Places one billboard sprite on a zone border side and returns a random size from the chosen
 * variant.
 */
using System;
using UnityEngine;
using Mimenia.SDK;

public class ZoneBorderBillboard : ZoneBorderElement {
	[Serializable]
	private class Variant {
		public Sprite Sprite;
		public bool RandomizeSide = true;
		public float SizeMin = 0.8f;
		public float SizeMax = 2f;
	}

	[SerializeField]
	private Variant[] Variants;

	public override float Init(Side _side) {
		Variant v = Variants.GetRandom();

		// Without randomising, odd sides are mirrored and even sides are not.
		bool mirror = v.RandomizeSide ? this.Choose(true, false) : ((int)_side % 2 != 0);

		Trans.localScale = Vector3.one;
		// A random XZ jitter is added so neighbouring billboards don't line up exactly.
		Trans.Translate(Vector3.one.RandomXZ(-0.2f, 0.2f));

		Renderer.sprite = v.Sprite;
		Billboard.ApplyBillboardRotation(transform, Camera.main, mirror, false, true);

		return UnityEngine.Random.Range(v.SizeMin, v.SizeMax);
	}
}
