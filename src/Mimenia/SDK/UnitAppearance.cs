using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Plays a unit's animation states on its Animator and knows how long the current one has left.
	/// </summary>
	public class UnitAppearance : MonoBehaviour
	{
		/// <summary>An idle animation state, by name.</summary>
		[Serializable]
		public class IdleState
		{
			public string Value;

			public static explicit operator string(IdleState _state)
			{
				return _state.Value;
			}
		}

		public List<IdleState> IdleAnimationStates = new List<IdleState>();

		Animator animator;
		float stateStart;

		public void TriggerState(string _state)
		{
			stateStart = UnityEngine.Time.time;
			if (animator == null)
				animator = GetComponentInChildren<Animator>();
			if (animator != null)
				animator.CrossFade(_state, 0.1f);
		}

		public float CurrentAnimationTimeLeft()
		{
			float length = animator != null ? animator.GetCurrentAnimatorStateInfo(0).length : 1f;
			return Mathf.Max(0f, length - (UnityEngine.Time.time - stateStart));
		}

		/// <summary>Cycles random idle states of the appearance on the host, replacing the host's earlier loop.</summary>
		public static void StartAnimationLoop(UnitAppearance _appearance, MonoBehaviour _host, ref Coroutine _routine)
		{
			if (_routine != null)
				_host.StopCoroutine(_routine);
			_routine = _appearance == null ? null : _host.StartCoroutine(_appearance.AnimationLoop());
		}

		IEnumerator AnimationLoop()
		{
			while (IdleAnimationStates.Count > 0)
			{
				TriggerState(IdleAnimationStates.GetRandom().Value);
				yield return null;
				yield return new WaitForSeconds(CurrentAnimationTimeLeft());
			}
		}
	}
}
