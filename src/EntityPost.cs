/*
 * Shows a letter bubble on the post office when the player holds letters and a friend can still
 * get a gift, and once the post is built it tops letters up once per day. Item and build events
 * are watched only while the view is enabled. The daily flag is saved under "cl" and dropped when
 * the date changes.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.SocialPlatforms;

public class EntityPost : EntityBase
{
    /// <summary>
    /// True once today's top-up has happened.
    /// </summary>
    private bool isAdded;

    /// <summary>
    /// Minimum letter count after a top-up: 1 letter becomes 3, while 5 letters stay 5 and leave
    /// isAdded false.
    /// </summary>
    private int bonusLetterCount = 3;

    protected override void OnViewEnable()
    {
        base.OnViewEnable();
        RefershBubble();
        Player.Items.ItemUpdatedEventEnd += Items_ItemUpdatedEventEnd;
        EntityBuilder.OnGlobalBuilt += EntityBuilder_OnGlobalBuilt;
    }

    protected override void OnViewDisable()
    {
        base.OnViewDisable();
        Player.Items.ItemUpdatedEventEnd -= Items_ItemUpdatedEventEnd;
        EntityBuilder.OnGlobalBuilt -= EntityBuilder_OnGlobalBuilt;
    }

    private void EntityBuilder_OnGlobalBuilt(EntityBase entityBase, bool isSuccess)
    {
        // Any build event triggers this, but it acts only once the post counts as built.
        if (FireBaseSettings.Instance.PostIsBuilt)
        {
            RefreshBonusLetters();
            RefershBubble();
        }
    }

    private void Items_ItemUpdatedEventEnd(int pId, int pCount, GameObject _object, DisplayType _type, bool _isFirstTime)
    {
        // Only changes to the letter item refresh the bubble.
        if (Player.Items.Letters.id == pId)
        {
            RefershBubble();
        }
    }

    public void RefershBubble()
    {
        Item item = Player.Items.Letters;
        // The bubble shows only when letters are available and the first non-null friend whose
        // branch runs has no gift sent. When Facebook is logged out a real friend leaves canSendGift
        // unchanged.
        bool isShowBubble = item.Count > 0;
        if (isShowBubble)
        {
            bool canSendGift = false;
            foreach (var friend in SocialManager.friends)
            {
                if (friend != null)
                {
                    if (friend.isBot)
                    {
                        // canSendGift is overwritten per friend, so only the friend that ends the loop
                        // counts.
                        canSendGift = !FireBaseSettings.Instance.BotHasGift;
                    }
                    else
                    {
                        if (SocialManager.facebookLoggedIn)
                        {
                            var gift = friend.FindGift(FBAuth.GetPostTag(SocialManager.player.FaceBookID));
                            canSendGift = gift == null;
                        }
                    }
                }
                if (canSendGift)
                {
                    break;
                }
            }
            isShowBubble = canSendGift;
        }
        if (!isShowBubble)
        {
            Bubbles.Hide(BubbleNode, "ind");
            return;
        }
        // Children under BubbleNode count as a shown bubble, so none is added twice.
        if (BubbleNode != null && BubbleNode.childCount > 0)
            return;
        // Placed at 1.3 times the map height above the building.
        Bubbles.ShowCustom(BubbleNode, "ind", new Vector3(0, GetData<ComponentMapObjectData>().MapSize.y, 0) * 1.3f, 2f, Bubbles.BIcon(item.Data.icon));
    }

    public void RefreshBonusLetters()
    {
        if (FireBaseSettings.Instance.PostIsBuilt && !isAdded)
        {
            if (Player.Current.Items.Letters.Count < bonusLetterCount)
            {
                // Sets the count rather than adding to it.
                Player.Current.Items.Letters.Count = bonusLetterCount;
                isAdded = true;
            }
        }
    }

    #region Save/Load

    public override JsonObject Serialize()
    {
        var result = base.Serialize();
        // On a date change the flag is cleared before saving, allowing a new top-up.
        if (Player.Current.IsDateChangedNow)
        {
            isAdded = false;
        }
        result["cl"] = isAdded;
        return result;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        // The flag is kept only on the same date, and the refresh may top up right after loading.
        isAdded = !Player.Current.IsDateChanged && _data.Get("cl", false);
        RefreshBonusLetters();
    }

    #endregion
}
