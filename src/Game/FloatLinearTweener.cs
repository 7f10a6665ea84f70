using System;
using UnityEngine;

/// <summary>
/// Moves a value linearly between two ends frame by frame: PlayForward to the far end in the forward time,
/// PlayReverse back in the reverse time, each after the delay; onValue gets every value, onFinished each arrival.
/// </summary>
public class FloatLinearTweener : MonoBehaviour
{
	public float value;

	float delay, from, to, forwardTime, reverseTime, wait;
	int direction;
	Action<float> onValue;
	Action onFinished;

	public void Set(float _delay, float _from, float _to, float _forwardTime, float _reverseTime, Action<float> _onValue, Action _onFinished)
	{
		delay = _delay;
		from = _from;
		to = _to;
		forwardTime = _forwardTime;
		reverseTime = _reverseTime;
		onValue = _onValue;
		onFinished = _onFinished;
	}

	public void ResetToBeginning()
	{
		direction = 0;
		Apply(from);
	}

	public void PlayForward()
	{
		direction = 1;
		wait = delay;
	}

	public void PlayReverse()
	{
		direction = -1;
		wait = delay;
	}

	void Update()
	{
		if (direction == 0)
			return;
		float dt = UnityEngine.Time.deltaTime;
		if (wait > 0f)
		{
			wait -= dt;
			return;
		}
		float target = direction > 0 ? to : from, span = direction > 0 ? forwardTime : reverseTime;
		float step = span > 0f ? Math.Abs(to - from) * dt / span : float.MaxValue;
		Apply(Math.Abs(target - value) <= step ? target : value + Math.Sign(target - value) * step);
		if (value == target)
		{
			direction = 0;
			if (onFinished != null)
				onFinished();
		}
	}

	void Apply(float _value)
	{
		value = _value;
		if (onValue != null)
			onValue(value);
	}
}
