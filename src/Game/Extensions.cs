/*
 * Small extension helpers used across the game: random picks, shuffles and points drawn from
 * Unity's random generator, list and array shortcuts, a coroutine stop and a delayed call, and
 * delegate calls that ignore null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
	public static T GetRandom<T>(this IList<T> list)
	{
		// A null or empty list yields default(T) (null or zero) instead of throwing.
		if (list == null || list.Count == 0) return default(T);
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static void Shuffle<T>(this IList<T> list)
	{
		// Walks from the end, swapping each slot with a random slot at or before it; Range's int
		// max is exclusive, so i + 1 lets a slot keep its element. With Count 3, i=2 picks j from
		// 0..2, then i=1 picks j from 0..1.
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T t = list[i];
			list[i] = list[j];
			list[j] = t;
		}
	}

	public static Vector3 GetRandomPoint(this Bounds b)
	{
		return new Vector3(UnityEngine.Random.Range(b.min.x, b.max.x), UnityEngine.Random.Range(b.min.y, b.max.y), UnityEngine.Random.Range(b.min.z, b.max.z));
	}

	public static List<T> ToList<T>(this IEnumerable<T> source)
	{
		return new List<T>(source);
	}

	public static bool Contains<T>(this T[] array, T value)
	{
		return Array.IndexOf(array, value) >= 0;
	}

	public static T First<T>(this IList<T> list)
	{
		// The list must hold at least one element.
		return list[0];
	}

	public static T Last<T>(this IList<T> list)
	{
		return list[list.Count - 1];
	}

	/// <summary>
	/// The receiver is ignored and only makes the call available on any object.
	/// </summary>
	public static T Choose<T>(this object _, params T[] values)
	{
		return values.GetRandom();
	}

	/// <summary>
	/// The vector's x and z each scaled by a random factor between min and max; y is 0.
	/// </summary>
	public static Vector3 RandomXZ(this Vector3 v, float min, float max)
	{
		return new Vector3(v.x * UnityEngine.Random.Range(min, max), 0, v.z * UnityEngine.Random.Range(min, max));
	}

	public static bool IsInside(this Vector3 point, Bounds bounds)
	{
		return bounds.Contains(point);
	}

	public static void StopCoroutine(this MonoBehaviour owner, ref Coroutine routine)
	{
		if (routine != null && owner != null) owner.StopCoroutine(routine);
		// The caller's handle is cleared even when the owner is gone, so later checks see no
		// running routine.
		routine = null;
	}

	/// <summary>
	/// Calls the action after the given seconds of game time, while the owner stays active.
	/// </summary>
	public static void CallTimeout(this MonoBehaviour owner, Action action, float seconds)
	{
		owner.StartCoroutine(Timeout(action, seconds));
	}

	static IEnumerator Timeout(Action action, float seconds)
	{
		// The wait runs on the owner's coroutine, so it stops if the owner is disabled or
		// destroyed.
		yield return new WaitForSeconds(seconds);
		action.Execute();
	}

	public static void Execute(this Action action)
	{
		// A null delegate, such as an event with no subscribers, is skipped.
		if (action != null) action();
	}

	public static void Execute<T>(this Action<T> action, T a)
	{
		if (action != null) action(a);
	}

	public static void Execute<T1, T2>(this Action<T1, T2> action, T1 a, T2 b)
	{
		if (action != null) action(a, b);
	}

	public static void Execute<T1, T2, T3>(this Action<T1, T2, T3> action, T1 a, T2 b, T3 c)
	{
		if (action != null) action(a, b, c);
	}
}
