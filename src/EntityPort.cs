/*
 * Runs a repairable port's ship cycle. Generate fills Requests with BoxCount quests, and
 * TrySendShip sends the ship once every request is complete. A per-second coroutine then waits
 * until NextArriveTime and summons the ship back into ShipReturn. Selecting the port takes the
 * rewards (when the ship is docked and either all requests are done or this is the first voyage
 * after repair), shows the required level, or opens the speed-up window while the ship is away.
 * TakeRewards pays out, sets IsCollected and regenerates requests two seconds later.
 * NextArriveTime, SendCount and Requests survive Serialize/Deserialize, and Ship exists only while
 * the view is enabled.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Plugins.PushNotifications;
using Mimenia.SDK.Quests;
using Mimenia.SDK.UI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Entities;
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using Mimenia.SDK.GUI;

[RequireComponent(typeof(ComponentMapObject))]
[EntityFriendKeepBehaviour]
public class EntityPort : EntityRepairable, ISender
{
    /// <summary>
    /// Cooldown supplies C as SendCount and c as SendCountToday. With the default expression, C=4
    /// gives min(60+240, 18000) = 300 seconds, and the cap of 18000 is reached at C=299.
    /// </summary>
    [ExpressionArgument("C", 0d, "Суммарное количество отправленных кораблей")]
    [ExpressionArgument("c", 0d, "Количество кораблей, отплавленных за сегодня")]
    [SerializeField]
    private Expression cooldown = new Expression("min( 60 + C * 60, 18000)");

    /// <summary>
    /// Cache for Price, built once from _price on first read.
    /// </summary>
    private Item[] price;
    [SerializeField]
    private ItemLight[] _price = new ItemLight[0];

    /// <summary>
    /// Number of requests Generate creates, and of quests it asks the generator for.
    /// </summary>
    public int BoxCount = 3;

    public EntityRailway.Request[] Requests = new EntityRailway.Request[0];

    /// <summary>
    /// Set by a successful repair so the next pickup pays DeskShipController's FirstReward instead
    /// of request rewards; TakeRewards clears it and Serialize does not write it.
    /// </summary>
    private bool _isFirst = false;


    private ComponentAnimatorData animator;

    protected override void Init()
    {
        base.Init();
        animator = GetData<ComponentAnimatorData>();
        Player.OnAfterLoaded += Player_OnAfterLoaded;
    }

    private void Player_OnAfterLoaded(Mimenia.SDK.Player player, bool isFirst)
    {
        // Unsubscribing first makes this a one-shot hook for the first load.
        Player.OnAfterLoaded -= Player_OnAfterLoaded;
        var mapObjectData = GetData<ComponentMapObjectData>();
        // An unrepaired port gets its select handler later, from TryRepair.
        if (IsRepaired)
            mapObjectData.OnSelectFirst += OnSelect;
    }

    public override bool TryRepair(bool _forced = false)
    {
        if (base.TryRepair(_forced))
        {
            ComponentMapObjectData mapObjectData = GetData<ComponentMapObjectData>();
            mapObjectData.OnSelectFirst += OnSelect;
            // After repair the ship is brought straight in through ShipReturn, where _isFirst also
            // queues the camera on it.
            Ship.SpeedUp(ShipReturn);
            _isFirst = true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when rewards were taken or the speed-up window was opened.
    /// </summary>
    public bool OnSelect(bool isCurrent)
    {
        if (!isCurrent)
            return false;
        if (Level > Player.level)
        {
            SoaringText.instance.Init(Level, 1.0f);
            return false;
        }
        if (Ship.available)
        {
            // With the ship docked but requests unfinished, selection does nothing.
            if (_isFirst || IsAllCompleted())
            {
                return TakeRewards();
            }

            return false;
        }
        // A negative or already passed arrival time means the ship is on its way in, so only a
        // text is shown; a future time opens speed-up for this port.
        if (NextArriveTime < 0 || NextArriveTime < Clocks.time)
        {
            SoaringText.instance.Init(Language.Get("ship_back"));
        }
        else
        {
          GUIManager.Instance.OpenWindow<UISpeedUpPort>(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when at least one request is complete; an empty array gives false.
    /// </summary>
    public bool HaveCompleteQuests()
    {
        foreach (EntityRailway.Request _box in Requests)
        {
            if (_box.IsComplete)
                return true;
        }
        return false;
    }

    public event Action OnRewardTaken;
    /// <summary>
    /// Experience rewards are merged into one experience item, while all other rewards go through
    /// AddItemsToListWithoutDuplicates into totalReward.
    /// </summary>
    public bool TakeRewards()
    {
        if (IsCollected)
            return false;
        List<Item> totalReward = new List<Item>();
        Item experience = new Item(Player.Items.Experience.id);
        if (_isFirst)
        {
            totalReward.AddRange(DeskShipController.Instance.FirstReward);
            _isFirst = false;
        }
        else
        {
            foreach (var _request in Requests)
            {
                foreach (var reward in _request.Rewards)
                {
                    if (reward.id == experience.id)
                    {
                        experience += reward;
                    }
                    else
                    {
                        PlayerItems.AddItemsToListWithoutDuplicates(reward, totalReward);
                    }
                }
            }
        }

        // Only totalReward is checked for space; on failure nothing is given and IsCollected stays
        // false, so the player can retry.
        if (!Player.Items.CanAddItems(totalReward))
        {
            UIExtendStorageInterface.Show();
            return false;
        }

        Player.Items.AddItems(totalReward, Ship.RewardBox.gameObject, StatisticTag.RECIPE, ProcessMethod.NoCheck, DisplayType.Drop);

        // Experience is scaled by the Reward upgrade factor and rounded, for example 20 × 1.5 =
        // 30.
        experience.Count = Mathf.RoundToInt(experience.Count * Job.Settings.GetUpgradeKoef(ComponentJobQueue.UpgradeType.Reward));
        Player.Items.AddItem(experience, Ship.RewardBox.gameObject, StatisticTag.QUEST, ProcessMethod.InstantSpend);

        // Blocks a second payout until ShipReturn resets it.
        IsCollected = true;

        OnRewardTaken.Execute();

        // The coroutine runs on DeskShipController, so disabling this port's view does not stop
        // regeneration.
        DeskShipController.Instance.StartCoroutine(WaitAndGenerate());
        return true;
    }

    IEnumerator WaitAndGenerate()
    {
        yield return new WaitForSeconds(2.0f);
        // New requests are created only after a 2 second pause, followed by OnGotReward.
        Generate();
        OnGotReward.Execute();
    }

    public bool IsAvailible
    {
        // Generate does nothing unless this holds.
        get { return Level <= Player.level && IsRepaired; }
    }

    public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
    {
        base.Destroy(_isClearing, _removeViewObject);
        StopWaitTimer();
    }

    public Item[] Price
    {
        get
        {
            // Built lazily. The reverse loop still stores each item at its own index.
            if (price == null)
            {
                price = new Item[_price.Length];
                for (int i = _price.Length - 1; i >= 0; i--)
                    price[i] = _price[i].AsItem;
            }
            return price;
        }
    }

    [Header("Tasks")]
    [Id(typeof(TaskDatabase))]
    [SerializeField]
    private int requestGenerator;
    public TaskData RequestGenerator { get { return TaskDatabase.instance[requestGenerator]; } }

    public int Cooldown
    {
        get
        {
            // SendShip increments SendCount before reading this, so the first send uses C=1:
            // min(120, 18000) = 120, and a City factor of 0.5 gives 60 seconds.
            var cd = ((float) cooldown.Evaluate(new Expression.Arg("C", SendCount), new Expression.Arg("c", SendCountToday)))
                * Job.Settings.GetUpgradeKoef(ComponentJobQueue.UpgradeType.City);
            return Mathf.RoundToInt(cd);
        }
    }

    /// <summary>
    /// Сколько кораблей отправлено из порта за сегодня
    /// </summary>
    [NonSerialized]
    public int SendCountToday;

    /// <summary>
    /// Сколько кораблей отправлено из порта всего
    /// </summary>
    [NonSerialized]
    public int SendCount;

    /// <summary>
    /// Absolute Clocks.time of the ship's return; 0 means nothing pending. Generate resets it to 0
    /// and SpeedUp sets it to now.
    /// </summary>
    [NonSerialized]
    public long NextArriveTime;

    public int SecondsTillArrival
    {
        get
        {
            // Clamped at 0, and 0 while no arrival is set.
            return NextArriveTime > 0 ? Mathf.Max(0, (int)(NextArriveTime - Clocks.time)) : 0;
        }
    }

    /// <summary>
    /// Runs on ViewObject, so it exists only while a view exists.
    /// </summary>
    private Coroutine waitRoutine;

    public Action OnShipReturn;
    public event Action OnShipSend;
    public event Action OnGenerate;
    public event Action OnGotReward;

    public int Level = 1;

    public Steamship Ship { get; private set; }

    public void Generate()
    {
        // When available, this clears any arrival and replaces every request. It indexes
        // quests[0..BoxCount-1] from GenerateQuestMulti.
        if (!IsAvailible) return;

        NextArriveTime = 0;
        Requests = new EntityRailway.Request[BoxCount];

        var quests = Player.ShipQuests.GenerateQuestMulti(TaskDatabase.instance[requestGenerator], BoxCount);

        for (int i = 0; i < Requests.Length; i++)
        {
            Requests[i] = new EntityRailway.Request(quests[i]);
        }

        OnGenerate.Execute();
    }

    public bool TrySendShip()
    {
        // An empty Requests array passes this check.
        foreach (var _task in Requests)
        {
            if (!_task.IsComplete)
                return false;
        }
        return SendShip();
    }

    private bool SendShip()
    {
        // A pending arrival blocks a second send. The counters rise before Cooldown reads them,
        // and the return time is copied to the ship.
        if (NextArriveTime > 0)
            return false;
        SendCount++;
        SendCountToday++;
        NextArriveTime = Clocks.time + Cooldown;
        Ship.ReturnTime = NextArriveTime;
        Ship.Send();
        OnShipSend.Execute();
        StartWaitTimer();
        animator.SwitchToState("off");
        return true;
    }

    public bool SpeedUp()
    {
        // Sets the arrival to now and stops the timer, so ShipReturn comes only from the ship's
        // SpeedUp callback.
        if (SecondsTillArrival <= 0)
            return false;
        NextArriveTime = Clocks.time;
        if (Ship != null)
            Ship.SpeedUp(ShipReturn);
        StopWaitTimer();
        return true;
    }

    public bool IsAllCompleted()
    {
        // Null entries are skipped, and an empty array counts as all completed.
        foreach (EntityRailway.Request task in Requests)
        {
            if (task != null && task.IsComplete == false)
                return false;
        }
        return true;
    }

    public bool IsCollected { get; set; }

    private void StopWaitTimer()
    {
        // The handle is cleared even when the view is already gone.
        if (waitRoutine != null && ViewObject != null)
            ViewObject.StopCoroutine(waitRoutine);
        waitRoutine = null;
    }

    private void StartWaitTimer()
    {
        if (ViewObject == null)
            return;
        // Without a view no timer starts; OnViewEnable restarts it. Any earlier routine is stopped
        // so only one waits.
        if (waitRoutine != null)
            ViewObject.StopCoroutine(waitRoutine);
        waitRoutine = ViewObject.StartCoroutine(RWaitForTime());
    }

    private IEnumerator RWaitForTime()
    {
        // Skips one frame, then polls every second, and finally summons the ship with no delay
        // into ShipReturn.
        yield return null;
        var waiter = new WaitForSeconds(1);
        while (Clocks.time < NextArriveTime)
        {
            yield return waiter;
        }
        waitRoutine = null;
        Ship.Summon(ShipReturn, 0.0f);
    }

    protected override void OnViewEnable()
    {
        base.OnViewEnable();

        // Ship is looked up again on each enable. A passed arrival brings it straight back,
        // otherwise the wait resumes.
        Ship = ViewObject.GetComponentInChildren<Steamship>();

        if (Clocks.time > NextArriveTime)
        {
            Ship.SpeedUp(ShipReturn);
        }
        else
        {
            StartWaitTimer();
        }

    }

    public void ShipReturn()
    {
        // Allows TakeRewards to pay out again.
        IsCollected = false;
        HaveCompleteQuests();

        if (OnShipReturn != null)
            OnShipReturn.Execute();

        AudioController.Play("ship", this.ViewObjectWorldPosition);
        animator.SwitchToState("on");

        // The camera focus is queued. The lambda rechecks Ship because the view may be disabled
        // before the queue runs.
        if (_isFirst || (IsAllCompleted() && SendCount <= 1))
        {
            GUIManager.Instance.CallInQueue(() =>
            {
                if (Ship != null)
                    GameCamera.instance.ShowObject(Ship.transform, Ship.gameObject);
            });
        }

    }

    public void ShowActiveBox()
    {
        // Only before the first ever send. The loop keeps searching past incomplete requests whose
        // box GetBox returns as null.
        if (!IsAllCompleted() && SendCount == 0)
        {
            int i = 0;
            BoatBox selectedBox = null;
            while (i < Requests.Length && selectedBox == null)
            {
                if (!Requests[i].IsComplete)
                {
                    selectedBox = DeskShipController.Instance.GetBox(Requests[i]);
                }

                i++;
            }

            GUIManager.Instance.CallInQueue(() =>
            {
                if (selectedBox != null)
                    GameCamera.instance.ShowObject(selectedBox.transform, selectedBox.gameObject, false, Vector3.up * 2f);
            });
        }
    }

    protected override void OnViewDisable()
    {
        // Both Ship and the timer are restored in OnViewEnable.
        Ship = null;
        StopWaitTimer();
    }

    #region Save/Load

    public override JsonObject Serialize()
    {
        JsonObject result = base.Serialize();
        // "t" is written only for a non-empty array and "a" only while an arrival is pending;
        // SendCountToday is not saved.
        if (Requests != null && Requests.Length > 0)
        {
            JsonArray jr = new JsonArray(Requests.Length);
            foreach (var _request in Requests)
            {
                jr.Add(_request.Serialize());
            }
            result["t"] = jr;
        }

        result["s"] = SendCount;

        if (NextArriveTime > 0)
            result["a"] = NextArriveTime;

        return result;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);

        // Missing keys fall back to 0.
        NextArriveTime = _data.Get("a", 0L);

        SendCount = _data.Get("s", 0);

        // Without saved requests, Generate fills them only if the port is available; otherwise the
        // array stays empty.
        JsonArray jr = _data.Get<JsonArray>("t", null);
        if (jr != null)
        {
            Requests = new EntityRailway.Request[jr.Count];
            for (int i = jr.Count - 1; i >= 0; i--)
            {
                Requests[i] = new EntityRailway.Request((JsonObject)jr[i]);
            }
        }
        else
        {
            Requests = new EntityRailway.Request[0];
            Generate();
        }
    }

    #endregion

    #region Sheduler

    public Message[] PushMessage()
    {
        // A single notification at arrival, only while the ship is away; otherwise null.
        long time = NextArriveTime;
        if (SecondsTillArrival > 0)
        {
            return new Message[] { new Message("port", time, "NOTIF_PORT") };
        }
        return null;
    }

    #endregion
}
