/*
 * Animates local scale through a row of keys, each key multiplied by the base scale. Begin reuses
 * the component or adds it, resets the time and samples the first key at once. Update advances
 * through the keys each frame and disables the component after the last one.
 */
using UnityEngine;

/// <summary>
/// Scales an object through several keys (factors of a base scale) evenly over a duration, then disables itself.
/// </summary>
public class TweenScaleMulti : MonoBehaviour
{
	public float duration;
	public Vector3 baseScale = Vector3.one;
	public Vector3[] keys = new Vector3[0];

	float time;

	public static TweenScaleMulti Begin(GameObject _go, float _duration, Vector3 _baseScale, params Vector3[] _keys)
	{
		TweenScaleMulti tween = _go.GetComponent<TweenScaleMulti>();
		if (tween == null)
			tween = _go.AddComponent<TweenScaleMulti>();
		tween.duration = _duration;
		tween.baseScale = _baseScale;
		tween.keys = _keys;
		tween.time = 0f;
		tween.enabled = true;
		tween.Sample(0f);
		return tween;
	}

	void Update()
	{
		time += UnityEngine.Time.deltaTime;
		// A zero duration jumps straight to the last key on the first frame.
		float k = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
		Sample(k);
		if (k >= 1f)
			enabled = false;
	}

	void Sample(float _k)
	{
		if (keys.Length == 0)
			return;
		// With 3 keys and k = 0.75, p is 1.5 and i is 1, giving the point halfway between keys[1]
		// and keys[2]. At k = 1, p is 2, i is clamped to 1 and the lerp gives exactly the last
		// key.
		float p = _k * (keys.Length - 1);
		int i = Mathf.Min((int)p, Mathf.Max(keys.Length - 2, 0));
		Vector3 key = keys.Length == 1 ? keys[0] : Vector3.Lerp(keys[i], keys[i + 1], p - i);
		transform.localScale = Vector3.Scale(baseScale, key);
	}
}
