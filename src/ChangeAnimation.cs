/*
 * Plays one named state on every Animator under this object, either at once or staggered by a
 * coroutine; both entry points first stop a running stagger.
 */
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeAnimation : MonoBehaviour
{
	private void ChangeAnimalAnimationsWithDelay(string animationName)
	{
		StopAllCoroutines();
		StartCoroutine(Change(animationName));
	}

	private void ChangeAnimalAnimations(string animationName)
	{
		// A delayed change still running stops here.
		StopAllCoroutines();
		foreach (var animator in GetComponentsInChildren<Animator>())
		{
			animator.Play(animationName);
		}
	}
	private IEnumerator Change(string animationName)
	{
		foreach (var animator in GetComponentsInChildren<Animator>())
		{
			animator.Play(animationName);
			// With this wait, the third animator starts 0.6 s after the first.
			yield return new WaitForSeconds(0.3f);
		}
	}
}
