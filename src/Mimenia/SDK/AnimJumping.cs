using System;
using System.Collections;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Makes its target hop: up by the jump and down again in JumpTime, stretched in the air, then a random pause.
	/// </summary>
	public class AnimJumping : MonoBehaviour
	{
		public Transform TransformTarget;
		public float JumpHeight = 0.5f;
		public bool JumpInLocalSpace;
		public float JumpTime = 0.4f;
		public float PauseMin = 1f;
		public float PauseMax = 3f;

		/// <summary>The target's scale at rest.</summary>
		[NonSerialized]
		public Vector3 baseScale;

		protected virtual void Awake()
		{
			if (TransformTarget == null)
				TransformTarget = transform;
			baseScale = TransformTarget.localScale;
		}

		protected virtual void OnEnable()
		{
			StartCoroutine(JumpAnimation(TransformTarget, (JumpInLocalSpace ? TransformTarget.up : Vector3.up) * JumpHeight, true, baseScale));
		}

		/// <summary>One hop of the target by the jump vector (again and again with _repeat), back at its scale at rest.</summary>
		public IEnumerator JumpAnimation(Transform _target, Vector3 _jump, bool _repeat, Vector3 _scale)
		{
			Vector3 start = _target.localPosition;
			do
			{
				for (float t = 0f; t < JumpTime; t += UnityEngine.Time.deltaTime)
				{
					float k = t / JumpTime, up = 4f * k * (1f - k);
					_target.localPosition = start + _jump * up;
					_target.localScale = Vector3.Scale(_scale, new Vector3(1f - 0.1f * up, 1f + 0.15f * up, 1f - 0.1f * up));
					yield return null;
				}
				_target.localPosition = start;
				_target.localScale = _scale;
				if (_repeat)
					yield return new WaitForSeconds(UnityEngine.Random.Range(PauseMin, PauseMax));
			}
			while (_repeat);
		}
	}
}
