// Stand-in of NGUI's tweens (UITweener, TweenScale, TweenColor, EventDelegate), not NGUI itself: a tween moves its
// value from where it stands to the target over `duration` seconds of game time, frame by frame in Update, shaped by
// `method`; at the end it calls its onFinished delegates once and disables itself.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback call) { callback = call; }

	public void Execute()
	{
		if (callback != null) callback();
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseInOut
	}

	public Method method = Method.Linear;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float factor;

	/// <summary>Moves the value to the given point of the way (0 start, 1 target).</summary>
	protected abstract void Sample(float t);

	/// <summary>Starts again from the current value.</summary>
	protected void Restart(float _duration)
	{
		duration = _duration;
		factor = 0f;
		enabled = true;
	}

	protected void Update() { Step(Time.deltaTime); }

	void Step(float delta)
	{
		factor = duration > 0f ? Math.Min(1f, factor + delta / duration) : 1f;
		Sample(method == Method.EaseInOut ? factor * factor * (3f - 2f * factor) : factor);
		if (factor < 1f) return;
		enabled = false;
		foreach (EventDelegate d in onFinished.ToArray()) d.Execute();
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected void Awake() { from = to = value; }

	protected override void Sample(float t) { value = from + (to - from) * t; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = go.GetComponent<TweenScale>();
		if (tw == null) tw = go.AddComponent<TweenScale>();
		tw.from = tw.value;
		tw.to = scale;
		tw.Restart(duration);
		return tw;
	}
}

/// <summary>Tints the UI Graphic (Image, Text) on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	public Color value
	{
		get { return GetComponent<Graphic>().color; }
		set { GetComponent<Graphic>().color = value; }
	}

	protected void Awake() { from = to = value; }

	protected override void Sample(float t) { value = Color.Lerp(from, to, t); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tw = go.GetComponent<TweenColor>();
		if (tw == null) tw = go.AddComponent<TweenColor>();
		tw.from = tw.value;
		tw.to = color;
		tw.Restart(duration);
		return tw;
	}
}
