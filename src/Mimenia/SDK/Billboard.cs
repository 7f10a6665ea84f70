using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// Keeps a flat picture turned to the camera.
	/// </summary>
	public class Billboard : MonoBehaviour
	{
		/// <summary>
		/// Turns the transform as the camera is turned: its pitch and/or yaw, mirrored (half a turn more) on request.
		/// </summary>
		public static void ApplyBillboardRotation(Transform _target, Camera _camera, bool _mirror, bool _pitch, bool _yaw)
		{
			Vector3 e = _camera != null ? _camera.transform.rotation.eulerAngles : Vector3.zero;
			_target.rotation = Quaternion.Euler(_pitch ? e.x : 0f, (_yaw ? e.y : 0f) + (_mirror ? 180f : 0f), 0f);
		}
	}
}
