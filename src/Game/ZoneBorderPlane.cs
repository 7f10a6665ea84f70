using UnityEngine;

/// <summary>
/// A flat part of an area's border, sized to the border's corners.
/// </summary>
public abstract class ZoneBorderPlane : MonoBehaviour
{
	public abstract void SetSize(Vector3 _min, Vector3 _max);
}
