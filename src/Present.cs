/*
 * Animates a gift box built from a body and a separate Top lid on top of the AnimJumping bounce.
 * Awake records the starting pose, and SetIdle stops every coroutine and restores that pose.
 * OnEnable and SetJumping start lid or body-and-lid jumps from the idle pose. OpenUp squashes the
 * body, then flings a detached copy of the lid as a bouncing particle and hides the real lid until
 * the next SetIdle.
 */
using Mimenia.SDK;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Present : AnimJumping {
	public Transform Top;

	private Vector3 bottomStartPosition, topStartPosition, topStartScale, shadowStartPosition, shadowScale;

	protected override void Awake() {
		base.Awake();
		bottomStartPosition = TransformTarget.localPosition;
		topStartPosition = Top.localPosition;
		topStartScale = Top.localScale;
	}

	public void SetIdle() {
		StopAllCoroutines();
		TransformTarget.localPosition = bottomStartPosition;
		TransformTarget.localScale = baseScale;
		Top.localPosition = topStartPosition;
		Top.localScale = topStartScale;
		Top.gameObject.SetActive(true);
	}

	protected override void OnEnable() {
		// SetIdle stops all coroutines, so it runs before any jump is started here and doesn't
		// cancel them.
		SetIdle();
		base.OnEnable();
		// The lid hops at 30% of the body's jump height.
		StartCoroutine(JumpAnimation(Top, Vector3.up * JumpHeight * 0.3f, true, topStartScale));
	}

	public void SetJumping() {
		SetIdle();

		if (gameObject.activeInHierarchy) {
			StartCoroutine(JumpAnimation(TransformTarget, (JumpInLocalSpace ? TransformTarget.up : Vector3.up) * JumpHeight, true, baseScale));
			StartCoroutine(JumpAnimation(Top, Vector3.up * JumpHeight * 0.3f, true, topStartScale));
		}
	}

	public Coroutine OpenUp() {
		SetIdle();

		if (gameObject.activeInHierarchy) {
			return StartCoroutine(ROpenUp());
		}
		return null;
	}

	protected IEnumerator ROpenUp() {
		Vector3 bottomScale = TransformTarget.transform.localScale;

		// Waits for the 0.4 s squash to finish; the following 0.1 s rebound is not awaited.
		var twn = TweenScaleMulti.Begin(TransformTarget.gameObject, 0.4f, bottomScale, new Vector3(1f, 1f, 1f), new Vector3(1.1f, 0.75f, 1.1f));
		while (twn.enabled) yield return null;
		TweenScaleMulti.Begin(TransformTarget.gameObject, 0.1f, bottomScale, new Vector3(1.1f, 0.85f, 1.1f) ,new Vector3(0.95f, 1.1f, 0.95f), new Vector3(1f, 1f, 1f));
		GameObject topCopy = Instantiate(Top.gameObject);
		Transform topTransform = topCopy.transform;
		// Parenting to Top with a zeroed local pose and then detaching with world position kept
		// leaves the copy exactly where the lid is, but free of the box.
		topTransform.SetParent(Top, false);
		topTransform.localPosition = Vector3.zero;
		topTransform.localScale = Vector3.one;
		topTransform.localRotation = Quaternion.identity;
		topTransform.SetParent(null, true);

		ObjectParticle prt = topCopy.AddComponent<ObjectParticle>();
		prt.UseBounce = true;
		// The flying lid lasts 1.3–2 s, spins up to 270°/s either way around Z, is launched upward
		// at 6 with a random sideways push, and falls under 9.81 gravity.
		prt.Life = UnityEngine.Random.Range(1.3f, 2f);
		prt.AngleSpeed = new Vector3(0f, 0f, UnityEngine.Random.Range(-270f, 270f));
		prt.Speed = Vector3.up * 6 + new Vector3(2f, 0f, 2f).RandomXZ(-1f, 1f);
		prt.Gravity = Vector3.down * 9.81f;

		Top.gameObject.SetActive(false);
	}
}
