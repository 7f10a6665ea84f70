/*
 * Countdown window with a slider, the remaining time and a speed-up button with its price.
 * Open(EntityBase) binds it to an entity's job queue and lets that queue's begin, update and
 * finish events drive the display. Open(finishTime, ...) instead runs its own coroutine that
 * updates once a second until the finish time passes. SetProgress fills the slider with the
 * elapsed fraction and rewrites the price label only when the price changes. OnClose drops the
 * speed-up action, the event subscriptions and the coroutines.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UIProgressInterface : WindowBase, ITargetedWindow
{
    [SerializeField] private Button speedUpButton;
    [SerializeField] private Text titleText;
    [SerializeField] private Text timeText;
    [SerializeField] private GameObject priceIcon;
    [SerializeField] private Text priceText;
    [SerializeField] private MainSlider slider;
    private ComponentJobQueueData jobData;

    /// <summary>
    /// Total duration in seconds, used as the slider denominator; SetMax replaces it.
    /// </summary>
    private int max = 60;
    private Action onSpeedUp;
    private Func<int> speedUpPrice;
    /// <summary>
    /// Starts at -1 so the first non-negative price is always written to the label.
    /// </summary>
    private int lastPrice = -1;

    protected override void Awake()
    {
        base.Awake();
        speedUpButton.onClick.AddListener(() =>
        {
            // Copied before Close because OnClose sets onSpeedUp to null.
            var _act = this.onSpeedUp;
            Close(false);
            _act.Execute();
        });
    }

    public void SetMax(int _max)
    {
        this.max = _max;
    }
    public void SetProgress(int _seconds, bool _instant = true)
    {
        timeText.text = _seconds.SecToTime();

        if (_instant)
        {
            // Slider shows elapsed time as a fraction: with max 60 and 15 seconds left, (60 - 15)
            // / 60 = 0.75.
            slider.value = (float)(this.max - _seconds) / (float)this.max;
        }
        else
        {
            this.slider.SetAnimated((float)(this.max - _seconds) / (float)this.max, 0.5f, Easing.easeOutElastic);
        }
        priceText.gameObject.SetActive(speedUpPrice != null);
        if (speedUpPrice != null)
        {
            var _price = speedUpPrice.Invoke();
            if (_price != lastPrice)
            {
                // A price of zero or less shows the localized "free" text without the currency
                // icon.
                if (_price > 0)
                {
                    priceIcon.SetActive(true);
                    priceText.text = _price.ToString();
                }
                else
                {
                    priceIcon.SetActive(false);
                    priceText.text = Language.Get("free");
                }
            }
            lastPrice = _price;
        }
    }
    /// <summary>
    /// Drops any earlier job first, so only one queue feeds the window; a null job closes it.
    /// </summary>
    public void Subscribe(ComponentJobQueueData _jobData)
    {
        Unsubscribe();
        jobData = _jobData;
        if (jobData == null)
        {
            Debug.Log("Subscribe null jobData");
            Close(false);
            return;
        }
        jobData.OnProduceUpdate += JobUpdate;
        jobData.OnProduceBegin += JobBegin;
        jobData.OnProduceFinish += JobFinish;
    }
    public void Unsubscribe()
    {
        if (jobData == null)
        {
            return;
        }
        jobData.OnProduceUpdate -= JobUpdate;
        jobData.OnProduceBegin -= JobBegin;
        jobData.OnProduceFinish -= JobFinish;
        jobData = null;
    }
    private void JobFinish(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        // Shows a full slider and zero time, then closes.
        SetProgress(0);
        Close(false);
    }
    private void JobBegin(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        if (_entityJob == null)
        {
            return;
        }
        // Job length becomes the maximum and the job timer is shown at once.
        SetMax(_entityJob.Length);
        SetProgress(_entityJob.Timer);
    }
    private void JobUpdate(ComponentJobQueueData _componentJobQueueData, EntityJob _entityJob)
    {
        SetProgress(_entityJob.Timer, false);
    }
    private static void SpeedUp(ComponentJobQueueData _job)
    {
        // CanSpeedUp performs the speed-up; when it fails, the gem bank is shown.
        if (!CanSpeedUp(_job))
        {
            UIBank.ShowGem(StatisticTag.RECIPE_SPEEDUP);
        }
    }
    /// <summary>
    /// Returns true when there is no job to speed up. The next entity in the same category is found
    /// before SpeedUp runs, and after a successful speed-up it is selected unless the entity is a
    /// Clicker.
    /// </summary>
    public static bool CanSpeedUp(ComponentJobQueueData _job)
    {
        if (_job == null || _job.Entity == null || !_job.GotJob())
        {
            return true;
        }
        var _entity = _job.Entity;
        var _next = _ComponentJobQueueDataHelper.GetNextByCategory(_entity, true, _job.GetCurrentJob().ID);
        if (!_job.SpeedUp())
        {
            return false;
        }
        if (_next != null && _entity.EntityData.Category != EntityCategory.Clicker)
        {
            _next.GetData<ComponentMapObjectData>().OnObjectSelect();
        }
        return true;
    }
    public override bool Open(EntityBase _entity)
    {
        if (_entity == null)
        {
            return false;
        }
        var _jobData = _entity.GetData<ComponentJobQueueData>();
        if (_jobData == null)
        {
            Debug.Log("Trying to init UIProgressInterface with null data");
            return false;
        }
        if (_entity.EntityData.Category == EntityCategory.Clicker)
        {
            // A Clicker entity gets the camera to follow it and the selection highlight is hidden.
            GameCamera.instance.Follow(_entity.ViewObjectTransform);
            SelectionHighlight.instance.Hide();
        }
        Subscribe(_jobData);
        // Also proceeds when the window was already open, so it retargets to the new entity
        // instead of failing, and an earlier countdown stops.
        if (Open() || IsOpened)
        {
            StopAllCoroutines();
            this.onSpeedUp = () => { SpeedUp(_jobData); };
            titleText.enabled = true;
            // Farm entities show the name of the item being produced; any other entity shows its
            // own name.
            titleText.text = _entity.EntityData.Category == EntityCategory.Farm ? _jobData.GetCurrentJob().AsItem.name.CapitalLocalize() : _entity.EntityData.name.CapitalLocalize();
            speedUpPrice = () =>
            {
                return GamePricing.SpeedUpPrice(_jobData);
            };
            speedUpButton.gameObject.SetActive(true);
            JobBegin(jobData, jobData.GetCurrentJob());
            return true;
        }
        // Opening failed, so the event subscriptions made above are removed.
        Unsubscribe();
        return false;
    }
    public bool Open(long _finishTime, int _length, string _name = null, Action _onSpeedUp = null, Func<int> _speedupPrice = null)
    {

        // Refuses a countdown whose finish time has already passed.
        if (Clocks.time > _finishTime)
            return false;

        if (!Open())
        {
            return false;
        }
        if (_name != null)
        {
            titleText.enabled = true;
            titleText.text = _name;
        }
        else
        {
            titleText.enabled = false;
        }
        speedUpButton.gameObject.SetActive(_onSpeedUp != null);
        this.onSpeedUp = _onSpeedUp;

        if (_speedupPrice != null)
        {
            speedUpPrice = _speedupPrice;
        }
        else
        {
            // Without a custom price, the price comes from the remaining time to finishTime.
            speedUpPrice = () => { return GamePricing.SpeedUpPrice(_finishTime); };
        }

        StartCoroutine(RTimer(_finishTime, _length));

        return true;
    }
    /// <summary>
    /// For example, length 30 with 10 seconds left gives a slider at 20 / 30, about 0.67; then it
    /// updates every second and closes when time runs out.
    /// </summary>
    private IEnumerator RTimer(long _finishTime, int _length)
    {
        SetMax(_length);

        SetProgress((int)(_finishTime - Clocks.time));

        yield return null;

        var waiter = new WaitForSeconds(1);

        while (_finishTime > Clocks.time)
        {
            SetProgress((int)(_finishTime - Clocks.time), false);
            yield return waiter;
        }

        Close(false);
    }
    public static void HideTitle()
    {
        // Hides the title object; OnClose shows it again.
        GetElement<UIProgressInterface>().titleText.gameObject.SetActive(false);
    }
    public override void OnOpen()
    {
        // Price changes are picked up while open; OnClose removes this handler.
        GamePricing.PriceCalculationModified += RefreshTimer;
    }
    private void RefreshTimer()
    {
        // Only redraws when bound to a job that has a current job.
        var _job = jobData != null ? jobData.GetCurrentJob() : null;
        if (_job != null)
        {
            SetProgress(_job.Timer);
        }
    }
    public override void OnClose()
    {
        onSpeedUp = null;
        titleText.gameObject.SetActive(true);
        GamePricing.PriceCalculationModified -= RefreshTimer;
        Unsubscribe();
        StopAllCoroutines();
    }

    public EntityBase[] GetTargets()
    {
        // Null when no job queue is bound.
        return jobData == null ? null : new EntityBase[] { jobData.Entity };
    }
}
