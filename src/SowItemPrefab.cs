/*
 * A draggable slot in a sow or feed panel, shown either for a recipe or for a basket. The recipe
 * `Init` sets the icon, the owned count and a level lock; the basket `Init` clears the recipe and
 * sets `myId` to -1. Releasing the pointer without dragging shows a hint, and starting a drag
 * hides both hint windows.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PlayerProxy = Mimenia.SDK.Player;

public class SowItemPrefab : DragItemPrefab
{
    [SerializeField]
    protected Transform itemCountTransform;

    [SerializeField]
    protected Animation sowItemAnim;

    [NonSerialized]
    public ItemCraftData receipeCraftData;

    [SerializeField]
    private Image lockImage;

    /// <summary>
    /// Id of the recipe's first component, or -1 when the recipe has no components.
    /// </summary>
    private int resId;

    protected override void ShowHint()
    {
        if (receipeCraftData == null) {
            return;
        }

        if (showHint) {
            // Factory and farm slots show the recipe hint; other categories show an item hint for
            // the first component.
            if (category == EntityCategory.Factory || category == EntityCategory.Farm) {
                GUIManager.Instance.GetWindow<UIReceipeHint>().Init(receipeCraftData);
            } else {
                GUIManager.Instance.GetWindow<UIItemHInt>().Init(new Item(ItemDatabase.instance[resId], 0));
            }
        }
    }

    protected void HideHint()
    {
        GUIManager.Instance.GetWindow<UIReceipeHint>().Close(false);
        GUIManager.Instance.GetWindow<UIItemHInt>().Close(false);
    }

    private void OnDisable()
    {
        if (lockImage != null) {
            lockImage.enabled = false;
        }
    }

    public void Init(ItemCraftData receipe, EntityCategory category, bool _active = true)
    {
        this.receipeCraftData = receipe;
        this.image.transform.localPosition = Vector3.zero;
        this.category = category;
        this.myId = receipe.Item.id;
        this.resId = receipe.Components.Count > 0 ? receipe.Components.First().id : -1;

        // Animal and yard slots show and count the first component, other categories the produced
        // item.
        int pId = (category == EntityCategory.Animal || category == EntityCategory.Yard) ? resId : myId;

        this.image.sprite = ItemDatabase.instance[pId].icon;
        this.SetStartPosition();

        // Example: recipe level 10 with player level 8 disables the slot, shows "lv10", hides the
        // count and shows the lock image.
        if (receipe.Level > PlayerProxy.Current.level) {
            this.Active = false;
            this.needLevelText.text = "lv" + receipe.Level;
            this.needLevelText.gameObject.SetActive(true);
            this.itemCountTransform.gameObject.SetActive(false);

            if (lockImage != null) {
                this.lockImage.enabled = true;
            }

            this.Discolor(false);
        } else {
            this.countText.text = PlayerProxy.Current.Items.ItemCount(pId).ToString();
            this.countText.transform.parent.gameObject.SetActive(true);
            if (lockImage != null) {
                this.lockImage.enabled = false;
            }

            this.needLevelText.gameObject.SetActive(false);
            this.itemCountTransform.gameObject.SetActive(true);
            this.Active = _active;
            this.Discolor(_active);
        }
    }

    /// <summary>
    /// Basket variant: with no recipe, `ShowHint` returns at once and `myId` is -1.
    /// </summary>
    public void Init(Sprite basket, EntityCategory category, bool _active = true)
    {
        this.receipeCraftData = null;
        this.SetStartPosition();
        this.itemCountTransform.gameObject.SetActive(false);
        this.Discolor(_active);
        this.image.transform.localPosition = Vector3.zero;
        this.image.sprite = basket;
        this.category = category;
        this.myId = -1;
        this.needLevelText.gameObject.SetActive(false);
        this.Active = _active;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        this.HideHint();
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // The count is refreshed only for Farm, and for that category the id expression resolves
        // to `myId`.
        if (Active && category == EntityCategory.Farm) {
            countText.text = PlayerProxy.Current.Items.ItemCount(category == EntityCategory.Animal || category == EntityCategory.Yard ? resId : myId).ToString();
        }

        base.OnDrag(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // A hint appears only for a tap, not at the end of a drag.
        if (!isDrug) {
            this.ShowHint();
        }

        base.OnPointerUp(eventData);
    }
}
