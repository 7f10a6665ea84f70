using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Throws its object: it flies at Speed under Gravity, spins at AngleSpeed (degrees a second), bounces off the
	/// ground (y 0, or where it started if lower) when UseBounce, and is destroyed after Life seconds.
	/// </summary>
	public class ObjectParticle : MonoBehaviour
	{
		public bool UseBounce;
		public float Life = 1f;
		public Vector3 AngleSpeed;
		public Vector3 Speed;
		public Vector3 Gravity;
		public float Bounce = 0.5f;

		float ground;
		Vector3 angle;

		void Start()
		{
			ground = Mathf.Min(0f, transform.position.y);
			angle = transform.rotation.eulerAngles;
		}

		void Update()
		{
			float dt = UnityEngine.Time.deltaTime;
			Speed += Gravity * dt;
			Vector3 p = transform.position + Speed * dt;
			if (UseBounce && p.y < ground && Speed.y < 0f)
			{
				p.y = ground;
				Speed = new Vector3(Speed.x * Bounce, -Speed.y * Bounce, Speed.z * Bounce);
			}
			transform.position = p;
			angle += AngleSpeed * dt;
			transform.rotation = Quaternion.Euler(angle);
			Life -= dt;
			if (Life <= 0f)
				Destroy(gameObject);
		}
	}
}
