using UnityEngine;

/// <summary>The sides of an area's border, clockwise from the far one.</summary>
public enum Side
{
	Top,
	Right,
	Bottom,
	Left
}

/// <summary>
/// A piece of an area's border: Init dresses it for its side and gives the distance to the next piece.
/// </summary>
public abstract class ZoneBorderElement : MonoBehaviour
{
	/// <summary>The piece's picture: the first one under it.</summary>
	public SpriteRenderer Renderer
	{
		get { return GetComponentInChildren<SpriteRenderer>(true); }
	}

	/// <summary>The transform of the picture (the piece's own without one).</summary>
	public Transform Trans
	{
		get { return Renderer != null ? Renderer.transform : transform; }
	}

	public abstract float Init(Side _side);
}
