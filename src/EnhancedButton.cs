/*
 * Adds press and hover feedback to a UI element. Pointer down and up scale the object toward a
 * pressed or hover size and tween its colour. Child images that carry their own colour tweener are
 * tinted along with it. The colour effect first switches the image to additive mode and black. A
 * release tween then returns it to normal mode and white when it finishes. OnDisable snaps the
 * scale and colour back so a disabled button doesn't stay mid-animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mimenia.SDK.GUI;

public class EnhancedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField]
    private Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    [SerializeField]
    private Vector3 pressed = new Vector3(0.9f, 0.9f, 0.9f);
    [SerializeField]
    private float duration = 0.1f;
    [SerializeField]
    private Color hoverColor;
    [SerializeField]
    private Color pressedColor;
    [SerializeField]
    private string audioClip;

    /// <summary>
    /// Scale captured in Awake; all targets are computed from it, so repeated presses don't
    /// compound.
    /// </summary>
    private Vector3 mScale;
    private TweenScale scaleTweener;   
    private TweenColor colorTweener;   
    private Image image;
    
    private Image[] images;
    
    private List<Image> decor;
    
    public virtual void OnPointerDown(PointerEventData eventData) {
        OnPress(true, eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData) {
        OnPress(false, eventData);
    }

    void Awake() {
        scaleTweener = GetComponent<TweenScale>();
        image = GetComponent<Image>();
        mScale = transform.localScale;
        
        if (!scaleTweener) {
            scaleTweener = gameObject.AddComponent<TweenScale>();
        }
        scaleTweener.duration = duration;

        // Without an Image, colour tweening is skipped and colorTweener, images and decor stay
        // null, which the later null checks rely on.
        if (!image)
            return;
        
        // Only child images with a TweenColor count as decor; the button's own image is removed so
        // it isn't tinted twice.
        decor = GetComponentsInChildren<Image>().ToList().FindAll(x => x.GetComponent<TweenColor>() != null);
        decor.Remove(image);
        
        colorTweener = GetComponent<TweenColor>();
        if (colorTweener == null) {
            colorTweener = gameObject.AddComponent<TweenColor>();
        }
        colorTweener.duration = duration;
        
        images = new [] { GetComponent<Image>() };
    }

    void OnDisable() {
        if (scaleTweener) {
            scaleTweener.value = mScale;
            scaleTweener.enabled = false;
        }
        if (colorTweener) {
            colorTweener.enabled = false;
            GUIManager.ToggleSpriteMode(images, GUIManager.SpriteMode.Normal);
            image.color = Color.white;
        }
    }
    
    void OnEnable() {
        if (decor != null) {
            foreach (Image i in decor) {
                i.color = Color.black;
            }
        }
    }

    void OnPress(bool isPressed, PointerEventData eventData) {
        // Hover is read from the event's hovered list, so releasing outside the object returns to
        // the original scale instead of the hover scale.
        bool isHovered = eventData.hovered.Find(g => g.Equals(gameObject)) != null;
        TweenScale.Begin(gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : (!isHovered ? mScale : Vector3.Scale(mScale, hover))).method = UITweener.Method.EaseInOut;
        if (image && image.color == Color.white) {
            GUIManager.ToggleSpriteMode(images, GUIManager.SpriteMode.Additive);
            image.color = Color.black;
        }
        if (isPressed && !string.IsNullOrEmpty(audioClip))
            AudioController.Play(audioClip);
        

        if (image)
            TweenColor.Begin(gameObject, duration, isPressed ? pressedColor : (!isHovered ? Color.black : hoverColor));

        if (decor != null) {
            foreach (Image i in decor) {
                TweenColor.Begin(i.gameObject, duration, isPressed ? pressedColor : (!isHovered ? Color.black : hoverColor));
            }
        }

        if (!colorTweener)
            return;
        // Clearing first keeps only the latest callback. A press registers none, so only a release
        // restores normal mode and white once the colour tween ends.
        colorTweener.onFinished.Clear();
        if (!isPressed) {
            colorTweener.onFinished.Add(new EventDelegate(delegate {
                GUIManager.ToggleSpriteMode(images, GUIManager.SpriteMode.Normal);
                image.color = Color.white;
                if (decor != null) {
                    foreach (Image i in decor) {
                        i.color = Color.white;
                        if(!isPressed)
                            TweenColor.Begin(gameObject, duration, Color.white);
                    }
                }    
            }));
        }
    }
    
    public void OnHover(bool isOver, PointerEventData eventData) {
        // Hover scaling is ignored while a press is in progress so it doesn't override the pressed
        // scale.
        if (eventData.pointerPress != null)
            return;
        
        TweenScale.Begin(gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale).method = UITweener.Method.EaseInOut;
    }
}
