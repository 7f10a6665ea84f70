/*
 * Plays a training animation in a window that can't close until OK is enabled. PlayAnim picks an
 * entry by enum value and opens, and OnOpen disables OK, starts that entry's animator and enables
 * OK again through an animation event, or after a timed wait when the animator has no event
 * passer. OnClose hides the animator and releases the camera taken in OnOpen.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UITraningAnimation : WindowBase
{
	[System.Serializable]
	public class TraningAnimation
	{
		public TraningAnimationEnum State;
		public Animator Animator;
		public string AnimationName = "Anim";
	}

	public Button OkButton;
	[SerializeField]
    private Animator okAnimator;
	[SerializeField]
    private TraningAnimation[] animatorList;
	[SerializeField]
    private Text titleText;

	TraningAnimation currentState;
	Animator currentAnimator
	{
		get
		{
			return currentState != null ? currentState.Animator : null;
		}
	}

	protected override bool TryClose()
	{
		// Close requests are refused while the OK button is disabled.
		return OkButton.enabled;
	}

	protected override void Awake()
	{
		base.Awake();
		OkButton.onClick.AddListener(() => Close());
		// All animators start hidden; OnOpen shows only the chosen one.
		foreach (var iAnim in animatorList)
		{
			if (iAnim.Animator != null)
			{
				iAnim.Animator.gameObject.SetActive(false);
			}
		}
	}

	public override void OnClose()
	{
		GameCamera.Disallow(this);
		if (currentState != null)
		{
			if (currentAnimator != null)
			{
				currentAnimator.gameObject.SetActive(false);
			}
			currentState = null;
		}
		
		StopAllCoroutines();		
		
		base.OnClose();
	}

	public override void OnOpen()
	{
		GameCamera.Allow(this, GameCamera.Restrictions.None, null, OkButton.gameObject);

		// currentState must be set before opening, as PlayAnim does.
		titleText.text = Language.Get(currentState.State.ToString());
		
		// With no animator, OK is enabled at once.
		if (currentAnimator == null)
		{
			ResetOkButton();
			base.OnOpen();
			return;
		}
		OkButton.enabled = false;
		okAnimator.Play("off");

		currentAnimator.gameObject.SetActive(true);
		currentAnimator.CrossFade(currentState.AnimationName, 0);

		AnimationEventPasser eventPasser = currentAnimator.GetComponent<AnimationEventPasser>();
		if (eventPasser != null)
		{
			eventPasser.OnAnimationEvent = ResetOkButton;
		}
		else
		{
			StartCoroutine(ResetOkButtonTimed(currentAnimator));
		}
		base.OnOpen();
	}

	private IEnumerator ResetOkButtonTimed(Animator _anim)
	{
		//Пропускаем один кадр, чтобы успела отработать анимация
		yield return null;
		// Waits the clip length minus 1.2 s, so a 3 s state enables OK after 1.8 s.
		yield return new WaitForSeconds(_anim.GetCurrentAnimatorStateInfo(0).length - 1.2f);
		ResetOkButton();
	}

	private void ResetOkButton()
	{
		// The guard makes repeated calls harmless, whether they come from the event, the timer or
		// the skip.
		if (OkButton.enabled) return;
		OkButton.enabled = true;
		okAnimator.Play("on");
	}

	public void PlayAnim(TraningAnimationEnum anim, bool _canSkip = false)
	{
		// The enum value cast to byte indexes animatorList, so the array order must follow the
		// enum.
		currentState = animatorList[(byte) anim];
		Open();
		
		// A skippable animation enables OK after a 0.05 delay.
		if (_canSkip)
			this.CallTimeout(ResetOkButton, 0.05f);
	}
}
