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
	[SerializeField]
	SpriteRenderer spriteRenderer;
	[SerializeField]
	Transform trans;

	/// <summary>The piece's picture (the first one under it unless set).</summary>
	public SpriteRenderer Renderer
	{
		get
		{
			if (spriteRenderer == null)
				spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
			return spriteRenderer;
		}
	}

	/// <summary>The transform of the picture (the piece's own without one).</summary>
	public Transform Trans
	{
		get
		{
			if (trans == null)
				trans = Renderer != null ? Renderer.transform : transform;
			return trans;
		}
	}

	public abstract float Init(Side _side);
}
