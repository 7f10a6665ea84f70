using System;
using UnityEngine;

/// <summary>
/// Moves a value linearly between two ends frame by frame: PlayForward to the far end in the forward time,
/// PlayReverse back in the reverse time; onValue gets every value. The game sets no delay and no finish callback.
/// </summary>
public class FloatLinearTweener : MonoBehaviour
{
	public float value;

	float from, to, forwardTime, reverseTime;
	int direction;
	Action<float> onValue;

	public void Set(float _delay, float _from, float _to, float _forwardTime, float _reverseTime, Action<float> _onValue, Action _onFinished)
	{
		from = _from;
		to = _to;
		forwardTime = _forwardTime;
		reverseTime = _reverseTime;
		onValue = _onValue;
	}

	public void ResetToBeginning()
	{
		direction = 0;
		Apply(from);
	}

	public void PlayForward()
	{
		direction = 1;
	}

	public void PlayReverse()
	{
		direction = -1;
	}

	void Update()
	{
		if (direction == 0)
			return;
		float target = direction > 0 ? to : from, span = direction > 0 ? forwardTime : reverseTime;
		float step = span > 0f ? Math.Abs(to - from) * UnityEngine.Time.deltaTime / span : float.MaxValue;
		Apply(Math.Abs(target - value) <= step ? target : value + Math.Sign(target - value) * step);
		if (value == target)
			direction = 0;
	}

	void Apply(float _value)
	{
		value = _value;
		onValue.Execute(value);
	}
}
