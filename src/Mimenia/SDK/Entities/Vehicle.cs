using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// Moves over a list of world points frame by frame at speed (world units a second): PathBegin when a route is set,
	/// PathDone at its last point. OnReturn raises onReturn; onReturnOnce is raised with it once and then dropped.
	/// </summary>
	public abstract class Vehicle : MonoBehaviour
	{
		public delegate void EventHandler();

		public BezierPath path;
		public BezierPath reversePath;
		public float speed = 1f;
		public Collider collider;
		[System.NonSerialized]
		public bool IsGoingBack;
		[System.NonSerialized]
		public bool available;
		[System.NonSerialized]
		public EventHandler onReturnOnce;
		public event EventHandler onReturn;

		List<Vector3> route;
		int next;

		public virtual bool unlocked { get { return true; } }

		protected virtual void Awake()
		{
			if (collider == null)
				collider = GetComponent<Collider>();
		}

		protected virtual void Start() { }

		/// <summary>Follows the given points from the first one on.</summary>
		public void Set(List<Vector3> _nodes)
		{
			route = _nodes;
			next = 0;
			PathBegin();
		}

		/// <summary>Starts or stops the vehicle's wiggle animation (nothing is drawn here).</summary>
		public void ToggleWiggle(bool _on)
		{
		}

		void Update()
		{
			if (route == null)
				return;
			float step = speed * UnityEngine.Time.deltaTime;
			while (next < route.Count)
			{
				Vector3 d = route[next] - transform.position;
				float m = d.magnitude;
				if (m > step)
				{
					transform.position += d * (step / m);
					return;
				}
				transform.position = route[next];
				step -= m;
				next++;
			}
			route = null;
			PathDone();
		}

		protected virtual void PathBegin() { }

		/// <summary>Arrived (not going back) makes the vehicle available.</summary>
		protected virtual void PathDone()
		{
			available = !IsGoingBack;
			OnReturn();
		}

		public virtual void OnReturn()
		{
			EventHandler once = onReturnOnce;
			if (onReturn != null)
				onReturn();
			if (once != null)
			{
				onReturn -= once;
				if (onReturnOnce == once)
					onReturnOnce = null;
			}
		}

		#region Shared by the ship and the plane

		/// <summary>Goes away along the reverse path (or the path backwards).</summary>
		public void Send()
		{
			StopAllCoroutines();
			available = false;
			IsGoingBack = true;
			Set(reversePath != null ? reversePath.nodes : path.reverseNodes);
		}

		/// <summary>After the delay, comes in from the path start and calls back on arrival.</summary>
		public void Summon(EventHandler _onArrive, float _delay)
		{
			StopAllCoroutines();
			StartCoroutine(RCome(_onArrive, _delay));
		}

		IEnumerator RCome(EventHandler _onArrive, float _delay)
		{
			if (_delay > 0f)
				yield return new WaitForSeconds(_delay);
			IsGoingBack = false;
			CallOnce(_onArrive);
			transform.position = path[0];
			Set(path.nodes);
		}

		protected void CallOnce(EventHandler _callback)
		{
			if (_callback == null)
				return;
			onReturnOnce = _callback;
			onReturn += _callback;
		}

		/// <summary>Stands at the path start (away) or at its end (arrived), with no route.</summary>
		protected void Place(bool _atEnd)
		{
			StopAllCoroutines();
			route = null;
			IsGoingBack = false;
			available = _atEnd;
			transform.position = _atEnd ? path[path.nodes.Count - 1] : path[0];
		}

		#endregion
	}
}
