/*
 * Handles drags from a feed or harvest panel onto map entities. Dropping a recipe id of 0 or more
 * on an entity pays the recipe components and queues a job. Dropping with a negative id claims the
 * entity's finished drops. Drag and drag-end events are raised for listeners, and ending the drag
 * restores any saved camera zoom and closes the panel.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using System;
using UnityEngine;

public class SowOrHarwestInterface : UIFeedBase
{
    public static event Action<EntityView> OnDrag;

    public static event Action OnDragEnd;

    protected override void SetUIInfo(ref UIFeedBase.FeedUIResult _info)
    {
        _info.HarvestSprite = this.targetJob.Settings.CollectorImage;
    }

    /// <summary>
    /// A negative `lastZoom` means no zoom was saved; it is reset to -1 after being restored.
    /// </summary>
    protected override void ReciepeDragEnd()
    {
        IsDragging = false;
        if (lastZoom >= 0) {
            GameCamera.instance.Zoom(lastZoom);
            lastZoom = -1;
        }

        OnDragEnd.Execute();

        this.Close(false);
    }

    /// <summary>
    /// Returns true only for an entity of the same category as the target; an entity of another
    /// category hides the panel and its items.
    /// </summary>
    protected override bool DragHandle(GameObject _object, int _reciepeId)
    {
        var view = _object.GetComponent<EntityView>();
        if (view != null) {
            if (target.EntityData.Category == view.Entity.EntityData.Category) {
                OnDrag.Execute(view);

                this.OnRecieptEnter(_reciepeId, view.Entity);
                return true;
            } else {
                HidePanelAndItems();
            }
        }

        return false;
    }

    void OnRecieptEnter(int id, EntityBase entity)
    {
        if (id >= 0) {
            ComponentJobQueueData jobData = entity.GetData<ComponentJobQueueData>();
            System.Collections.Generic.Queue<EntityJob> jobs = jobData.GetJobs();
            if (entity.EntityData == this.target.EntityData) {
                // Accepts while the queue holds at most as many jobs as the queue slots, e.g. with
                // 2 slots while 0 to 2 jobs are queued. The job is added only in the payment
                // success callback.
                if (jobs == null || jobs.Count < jobData.GetQueueSlots() + 1) {
                    if (!jobData.GotDrop()) {
                        Payment.Pay(jobData.Settings.GetRecipe(id).Components, StatisticTag.SOW_CRAFT, () =>
                        {
                            this.AddJob(id, entity);
                        }, null, entity.ViewGameObject);

                    }
                }
            }
        } else {
            OnBasketEnter(entity);
        }
    }

    void OnBasketEnter(EntityBase entity)
    {
        ComponentJobQueueData jobData = entity.GetData<ComponentJobQueueData>();
        if (!jobData.GotDrop()) {
            return;
        }

        // When claiming all drops reports failure, the storage-extension window is opened.
        if (!jobData.ClaimDropAll()) {
            UIExtendStorageInterface.Show();
        }
    }

    void AddJob(int id, EntityBase entity)
    {
        entity.GetData<ComponentJobQueueData>().AddJob(ItemDatabase.instance[id]);
    }
}
