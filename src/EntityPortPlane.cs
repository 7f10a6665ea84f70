/*
 * Runs a seaplane stop once it is unlocked. The plane arrives at the next local arriveHour, stays
 * cooldown seconds while tourists spawn, and then TouristSpawner sends them aboard. When
 * AllOnTheBoat fires, Send spawns a collectable reward and schedules the next arrival. One
 * coroutine on the view waits for the pending ArriveTime or DepartureTime and then runs a
 * callback. ArriveTime, DepartureTime, Unlocked and rewardReady are saved, and OnViewEnable
 * rebuilds the timer and the reward object from them.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Plugins.PushNotifications;
using Mimenia.SDK.Tools;

[RequireComponent(typeof(ComponentMapObject))]
public class EntityPortPlane : EntityBase, ISender
{
    /// <summary>
    /// L is the player level when the reward is collected; the default L*5 gives 20 at level 4.
    /// </summary>
    [ExpressionArgument("L", 0d, "Уровень")]
    [SerializeField]
    private Expression rewardCount = new Expression("L*5");
    [Id(typeof(ItemDatabase))]
    [SerializeField]
    [Tooltip("Тип награды")]
    int rewardType;
    /// <summary>
    /// Stay length, added to Clocks.time in OnReturn.
    /// </summary>
    [SerializeField]
    [Tooltip("Время стоянки в секундах")]
    int cooldown;
    /// <summary>
    /// Local hour of arrival. DateTime construction requires 0 to 23.
    /// </summary>
    [SerializeField]
    [Tooltip("Час прибытия")]
    int arriveHour;
    [Tooltip("Уровень доступа")]
    public int Level = 1;

    public bool Unlocked { get; set; }

    public Airplane Airplane { get; set; }

    public long ArriveTime { get; set; }
    public long DepartureTime { get; set; }

    /// <summary>
    /// True from Send until the reward is clicked, so OnViewEnable can spawn it again.
    /// </summary>
    bool rewardReady;

    public int SecondsTillArrival
    {
        get
        {
            return ArriveTime > 0 ? Mathf.Max(0, (int)(ArriveTime - Clocks.time)) : 0;
        }
    }

    public int SecondsTillDeparture
    {
        get
        {
            return DepartureTime > 0 ? Mathf.Max(0, (int)(DepartureTime - Clocks.time)) : 0;
        }
    }

    private Coroutine waitRoutine;

    protected override void Init()
    {
        base.Init();
        Mimenia.SDK.Player.OnAfterLoaded += Player_OnAfterLoaded;
    }

    private void Player_OnAfterLoaded(Mimenia.SDK.Player player, bool isFirst)
    {
        Mimenia.SDK.Player.OnAfterLoaded -= Player_OnAfterLoaded;
        ComponentMapObjectData mapObjectData = GetData<ComponentMapObjectData>();
        // Subscribed regardless of Unlocked or level, and only once.
        mapObjectData.OnSelectFirst += OnSelect;
    }

    /// <summary>
    /// Returns false only for a current selection at a sufficient level, with departure not yet
    /// passed, and without the plane being on its way back after arrival time.
    /// </summary>
    public bool OnSelect(bool isCurrent)
    {
        if (!isCurrent)
            return true;
        if (Level > Player.level)
        {
            SoaringText.instance.Init(Level, 1.0f);
            return true;
        }
        // A passed, nonzero departure returns true with no message.
        if (DepartureTime < Clocks.time && DepartureTime != 0)
        {
            return true;
        }
        if (ArriveTime < Clocks.time && !Airplane.available)
        {
	        SoaringText.instance.Init("hydroplane_coming_back".Localize());
	        return true;
        }
        return false;
    }

    private void Send()
    {
        // A pending arrival blocks Send. Otherwise the reward appears, departure is cleared, the
        // next arrival is set and the timer summons the plane into OnReturn.
        if (ArriveTime > 0)
            return;
        rewardReady = true;
        SpawnReward();
        DepartureTime = 0;
        RefreshArriveTime();
        Airplane.Send();
        StartWaitTimer(ArriveTime, () =>
        {
            Airplane.Summon(OnReturn, 0.0f);
        });
    }

    void SpawnReward()
    {
        // The reward appears at the port. Collecting it evaluates rewardCount at that moment and
        // clears rewardReady.
        var reward = UnityEngine.Object.Instantiate(Airplane.RewardPrefab.gameObject).GetComponent<ClickerObject>();
        reward.transform.position = ViewObjectPosition;
        reward.OnCollectThis += () =>
        {
            Player.Items.AddItem(new Item(ItemDatabase.instance[rewardType], rewardCount.EvaluateToInt(new Expression.Arg("L", Player.level))), this.ViewGameObject, StatisticTag.HARVEST, ProcessMethod.NoCheck);
            rewardReady = false;
        };
    }

    void RefreshArriveTime()
    {
        // At 14:30 with arriveHour 9 (or 14), arrival is tomorrow, 66600 (or 84600) seconds away;
        // with arriveHour 16 it is 5400 seconds away. That offset is added to Clocks.time.
        DateTime d = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, arriveHour, 0, 0);
        if (arriveHour <= DateTime.Now.Hour)
            d += new TimeSpan(1, 0, 0, 0);
        ArriveTime = Clocks.time + (long)(d - DateTime.Now).TotalSeconds;
    }

    public void SpeedUp()
    {
        // Only while an arrival is pending. The plane is summoned with a 3 second delay and the
        // timer is stopped, so OnReturn is not triggered twice.
        if (SecondsTillArrival <= 0)
            return;
        ArriveTime = 0;
        if (Airplane != null)
            Airplane.Summon(OnReturn, 3.0f);
        StopWaitTimer();
    }

    public void OnReturn()
    {
        ArriveTime = 0;
        // The stay starts now; when it ends, the timer sends every tourist to the ship.
        DepartureTime = Clocks.time + cooldown;
        StartWaitTimer(DepartureTime, TouristSpawner.Instance.SendAllToShip);
        TouristSpawner.Instance.SpawnTourists();
    }

    private void StopWaitTimer()
    {
        if (waitRoutine != null && ViewObject != null)
            ViewObject.StopCoroutine(waitRoutine);
        waitRoutine = null;
    }

    private void StartWaitTimer(long nextTime, System.Action onTimerEnd)
    {
        if (ViewObject == null)
            return;
        if (waitRoutine != null)
            ViewObject.StopCoroutine(waitRoutine);
        // Shared by the arrival and departure waits, so starting one cancels the other.
        waitRoutine = ViewObject.StartCoroutine(RWaitForTime(nextTime, onTimerEnd));
    }

    private IEnumerator RWaitForTime(long nextTime, System.Action onTimerEnd)
    {
        // Skips a frame, polls each second, and then invokes the callback.
        yield return null;
        var waiter = new WaitForSeconds(1);
        while (Clocks.time < nextTime)
        {
            yield return waiter;
        }
        waitRoutine = null;
        onTimerEnd.Execute();
    }

    protected override void OnViewEnable()
    {
        base.OnViewEnable();

        Airplane = ViewObject.GetComponentInChildren<Airplane>();
        // The plane is reset to its start position before the Unlocked check, so a locked plane
        // stays there.
        Airplane.MoveToStartPosition();
        if (!Unlocked)
            return;

        if (rewardReady)
            SpawnReward();

        // While a stay is in progress, the plane is shown as arrived, the departure wait resumes,
        // and tourists spawn now or once the player has loaded.
        if (DepartureTime > 0 && DepartureTime > Clocks.time)
        {
            Airplane.MoveToEndPosition();
            StartWaitTimer(DepartureTime, () =>
            {
                DepartureTime = 0;
                TouristSpawner.Instance.SendAllToShip();
            });
            if (Player.Loaded)
                TouristSpawner.Instance.SpawnTourists();
            else
                Mimenia.SDK.Player.OnAfterLoaded += SpawnTourists;
        }
        else
        {
            // An arrival time already in the past, including 0, is replaced by the next arriveHour
            // rather than played back.
            if (ArriveTime < Clocks.time)
            {
                DepartureTime = 0;
                RefreshArriveTime();
            }
            StartWaitTimer(ArriveTime, () =>
            {
                Airplane.Summon(OnReturn, 0.0f);
            });
        }
        // Send is hooked only for an unlocked plane with a view, and removed in OnViewDisable.
        TouristSpawner.Instance.AllOnTheBoat += Send;
    }
    

    protected override void OnViewDisable()
    {
        Airplane = null;
        StopWaitTimer();
        TouristSpawner.Instance.AllOnTheBoat -= Send;
        // Drops a pending tourist spawn hook; removing a handler that is not subscribed has no
        // effect.
        Mimenia.SDK.Player.OnAfterLoaded -= SpawnTourists;
    }

    private void SpawnTourists(Mimenia.SDK.Player player, bool isFirst)
    {
        Mimenia.SDK.Player.OnAfterLoaded -= SpawnTourists;
        TouristSpawner.Instance.SpawnTourists();
    }

    #region Save/Load

    public override JsonObject Serialize()
    {
        JsonObject result = base.Serialize();
        result["a"] = ArriveTime;
        result["d"] = DepartureTime;
        result["l"] = Unlocked;
        result["r"] = rewardReady;

        return result;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        Unlocked = _data.Get("l", false);
        rewardReady = _data.Get("r", false);

        // A missing "a" schedules the next arrival hour, and a missing "d" keeps the current
        // DepartureTime.
        if (_data.ContainsKey("a"))
        {
            ArriveTime = _data.Get("a", 0L);
        }
        else
        {
            RefreshArriveTime();
        }

        if (_data.ContainsKey("d"))
        {
            DepartureTime = _data.Get("d", 0L);
        }
    }

    #endregion

    #region Sheduler

    public Mimenia.SDK.Plugins.PushNotifications.Message[] PushMessage()
    {
        if (!Unlocked)
            return null;
        var messages = new Mimenia.SDK.Plugins.PushNotifications.Message[2];

        DateTime d = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, arriveHour, 0, 0);
        if (arriveHour <= DateTime.Now.Hour)
            d += new TimeSpan(1, 0, 0, 0);
        // Without a pending arrival this uses the same next-hour rule as RefreshArriveTime.
        long tea = ArriveTime > 0 ? ArriveTime : Clocks.time + (long)(d - DateTime.Now).TotalSeconds;

        messages[0] = new Mimenia.SDK.Plugins.PushNotifications.Message("hydroplane_0", tea, "NOTIF_HYDROPLANE_ARRIVE");

        // With both times at 0, an arrival 3600 seconds away and a cooldown of 600, departure is
        // notified at now + 4200. Both messages are returned even when their times are past.
        long ted = DepartureTime > 0 ? DepartureTime : (tea + cooldown);
        messages[1] = new Mimenia.SDK.Plugins.PushNotifications.Message("hydroplane_1", ted, "NOTIF_HYDROPLANE_DEPART");

        return messages;
    }

    #endregion
}
