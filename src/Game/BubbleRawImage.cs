using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bubble showing a picture, such as a friend's photo.
/// </summary>
public class BubbleRawImage : MonoBehaviour
{
	[SerializeField]
	private RawImage image;

	public void Init(Texture2D _texture)
	{
		image.texture = _texture;
	}
}
