using System;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// A walking figure: Move walks it to a point frame by frame at Speed; on arrival IsMoving turns false and OnStop is
	/// raised. Stop halts it where it stands without raising OnStop.
	/// </summary>
	public class Unit : MonoBehaviour
	{
		public float Speed = 1.5f;
		public UnitAppearance appearance;

		public event Action<Unit> OnStop;

		Vector3 destination;

		public bool IsMoving { get; private set; }

		public void Move(Vector3 _target)
		{
			destination = _target;
			IsMoving = true;
		}

		public void Stop()
		{
			IsMoving = false;
		}

		void Update()
		{
			if (!IsMoving)
				return;
			Vector3 d = destination - transform.position;
			float step = Speed * UnityEngine.Time.deltaTime;
			if (d.magnitude > step)
			{
				transform.position += d.normalized * step;
				return;
			}
			transform.position = destination;
			IsMoving = false;
			if (OnStop != null)
				OnStop(this);
		}
	}
}
