/*
 * Bubble widgets that show icons, counts, text and progress. IconBubble puts one sprite into
 * whichever of its SpriteRenderer or UI Image is assigned, stores the click action and can play an
 * animation; its subclasses add item-count text or a second icon. ItemBubble has two modes: after
 * Set it hides itself when a camera drag ends, and after SetReciept it hides when a recipe drag
 * ends. Each of these handlers removes itself on its first call.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using System;
using Mimenia.SDK;

public class IconBubble : BubbleButton
{
    [SerializeField]
    SpriteRenderer icon;
    [SerializeField]
    Image iconGui;
    [SerializeField,FormerlySerializedAs("animation")]
    protected Animation anim;
    
    /// <summary>
    /// CrossFade with a zero fade switches to the clip at once; without useAnimation, any playing
    /// clip is stopped.
    /// </summary>
    public void Set(Sprite _icon, Action _onConfirm, bool useAnimation = false)
    {
        if (icon != null) {
            icon.sprite = _icon;
        }
        if (iconGui != null) {
            iconGui.sprite = _icon;
        }
        onClick = _onConfirm;
        if(anim != null)
        {
            if (useAnimation)
                anim.CrossFade("ClickIcoAnim", 0f);
            else
                anim.Stop();
        }
    }

    public void Confirm()
    {
        OnTap();
    }

    /// <summary>
    /// Turns the bubble by -angle and its icon by +angle so the icon keeps its world orientation.
    /// This is skipped when the icon sits on the bubble's own transform, because there the second
    /// rotation would overwrite the first.
    /// </summary>
    public override void SetRotation(float _angleDegrees)
    {
        Transform parent = transform;
        Transform icon = (this.icon != null) ? this.icon.transform : iconGui.transform;

        if(parent != icon)
        {
            parent.localRotation = Quaternion.Euler(0, 0, -_angleDegrees);
            icon.localRotation = Quaternion.Euler(0, 0, _angleDegrees);
        }
    }
}

public class IconCountBubble : IconBubble
{
    [SerializeField]
    Text textCount;

    /// <summary>
    /// Animates while the player owns fewer than needCount; for example, owning 2 of 5 shows "2/5"
    /// in BadColor with the animation on.
    /// </summary>
    public void Set(ItemData itemData, int needCount, Action _onConfirm)
    {
        Set(itemData.icon, _onConfirm, Player.Current.Items.ItemCount(itemData.id) < needCount);
        textCount.text = string.Format("{0}/{1}", Player.Current.Items.ItemCount(itemData.id), needCount);
        textCount.color = Player.Current.Items.ItemCount(itemData.id) < needCount ? ItemPrefab .BadColor : ItemPrefab.GoodColor;
    }
}

public class TextBubble : Bubble
{
    [SerializeField]
    Text textMesh;

    /// <summary>
    /// The fraction becomes a whole percent, so 0.25 is shown as "+25%".
    /// </summary>
    public void Set(float bonus)
    {
        int bonusPercent = Mathf.RoundToInt(bonus * 100);
        textMesh.text = "+" + bonusPercent + "%";
    }

    public void Set(string text)
    {
        textMesh.text = text;
    }
}
public class ItemBubble : TextBubble
{
    [SerializeField]
    Image icon;

    [SerializeField]
    Transform panesTransform;

    [SerializeField]
   [FormerlySerializedAs("animation")]
    Animation anim;

    /// <summary>
    /// Bonus mode shifts the panes left and removes any recipe handler left from SetReciept, so a
    /// reused bubble stops reacting to recipe drags.
    /// </summary>
    internal void Set(float bonus, Sprite sprite)
    {
        icon.sprite = sprite;
        Set(bonus);
        panesTransform.localPosition = new Vector3(-1.5f, 0f, 0f);
        UIEventManager.onReciepeDragEnd -= OnReciepeDragEnd;
    }

    void OnEnable()
    {
        GameCamera.instance.onDragEnd += OnDragEnd;
    }

    void OnDisable()
    {
        GameCamera.instance.onDragEnd -= OnDragEnd;
    }

    /// <summary>
    /// Runs once, then hides the bubble by its parent's name within the grandparent area.
    /// </summary>
    void OnDragEnd()
    {
        GameCamera.instance.onDragEnd -= OnDragEnd;

        Transform areaTransform = (transform.parent != null) ? transform.parent.parent : null;
        if(areaTransform != null)
        {
          Bubbles.Hide(areaTransform, transform.parent.name, 0);
        }
    }

    /// <summary>
    /// Recipe mode stops listening for camera drags and waits for the recipe drag to end instead.
    /// </summary>
    public void SetReciept(int count, Sprite sprite)
    {
        panesTransform.localPosition = new Vector3(0f, 0.5f, 0f);
        GameCamera.instance.onDragEnd -= OnDragEnd;
        icon.sprite = sprite;
        Set("-" + count);
        UIEventManager.onReciepeDragEnd += OnReciepeDragEnd;
    }

    void OnReciepeDragEnd()
    {
        UIEventManager.onReciepeDragEnd -= OnReciepeDragEnd;
        // The static event can fire after this object has been destroyed, and Unity's overloaded
        // null check catches that case.
        if (this != null && transform.parent != null)
        {
            Bubbles.Hide(transform.parent.GetComponent<BubbleGroup>(), 0);
        }
    }
}

public class ReceiptBubble : ItemBubble
{
    public Image ItemIcon;
    internal void Set(int count, Sprite coinSprite, Sprite iconSprite)
    {
        ItemIcon.sprite = iconSprite;
        SetReciept(count, coinSprite);
    }
}

// Прогрессбар
public class ProgressBubble : Bubble
{
    [SerializeField] Image progress;

    public void Set(float progress, Sprite icon)
    {
        this.progress.fillAmount = progress;
    }

    public float curPorgress
    {
        get { return progress.fillAmount; }
        set { progress.fillAmount = value; }
    }
}
