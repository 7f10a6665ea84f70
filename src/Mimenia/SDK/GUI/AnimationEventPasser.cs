using System;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Sits on an animated object; its animation event calls PassEvent, which runs OnAnimationEvent.
	/// </summary>
	public class AnimationEventPasser : MonoBehaviour
	{
		public Action OnAnimationEvent;

		public void PassEvent()
		{
			if (OnAnimationEvent != null)
				OnAnimationEvent();
		}
	}
}
