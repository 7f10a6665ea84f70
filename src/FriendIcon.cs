/*
 * Thin wrapper that hands a texture to its bubble image.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendIcon : MonoBehaviour
{
    [SerializeField]
    private BubbleRawImage bubble;

    public void Init(Texture2D texture)
    {
        bubble.Init(texture);
    }
}
