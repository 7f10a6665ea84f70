/*
 * Counts a label down from fullTime once per second for as long as the enclosing WindowBase stays
 * open; a restart stops the old countdown and shows the full time again.
 */
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class TimerInAnimation : MonoBehaviour
{
	[SerializeField]
	Text timeText;

	private float currentTime;

	[SerializeField]
	private float fullTime = 180.0f;

	private void StartTimer()
	{
		StopAllCoroutines();
		currentTime = fullTime;
		timeText.text = currentTime.SecToTime();
		StartCoroutine(UpdateTimer());
	}

	IEnumerator UpdateTimer()
	{
		var parentWindow = this.GetComponentInParent<WindowBase>();
		
		// With no WindowBase parent the loop never runs, so the full time stays shown.
		while (parentWindow != null && parentWindow.IsOpened)
		{
			yield return new WaitForSeconds(1f);
			currentTime--;
			timeText.text = currentTime.SecToTime();
		}
	}
}
