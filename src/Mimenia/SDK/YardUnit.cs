using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Lets its Unit wander around the spot it started on, pausing between walks.
	/// </summary>
	public class YardUnit : MonoBehaviour
	{
		public float Radius = 1f;
		public float PauseMin = 2f;
		public float PauseMax = 5f;

		Unit unit;
		Vector3 home;
		float wait;

		void Start()
		{
			unit = GetComponent<Unit>();
			home = transform.position;
		}

		void Update()
		{
			if (unit == null || unit.IsMoving)
				return;
			wait -= UnityEngine.Time.deltaTime;
			if (wait > 0f)
				return;
			wait = UnityEngine.Random.Range(PauseMin, PauseMax);
			Vector2 r = UnityEngine.Random.insideUnitCircle * Radius;
			unit.Move(home + new Vector3(r.x, 0f, r.y));
		}
	}
}
