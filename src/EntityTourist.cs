/*
 * Drives a tourist citizen that walks from the port plane to aviaries, takes quests built from
 * what the aviary's animals eat, and walks back when sent. A static list shared by all tourists
 * records which aviary each one is heading to, so tourists prefer unclaimed aviaries. That list is
 * seeded from current aviaries, kept in step with aviary visibility and emptied before a player
 * load. After a quest ends, a timer keeps the tourist wandering and refusing quests until it
 * expires, then it picks a new target. Reaching the port plane removes the view and raises OnBack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Pathfinding;
using UnityEngine;

public class EntityTourist : EntityCitizen
{
    #region TargetTourist

    /// <summary>
    /// Claim record pairing an aviary with the tourist currently walking to it, or with null when
    /// no tourist holds it.
    /// </summary>
    private class TargetTourist
    {
        #region Public properties

        public EntityTourist EntityTourist { get; set; }

        public EntityBase Target { get; set; }

        #endregion
    }

    #endregion

    /// <summary>
    /// Set by BackToShip and cleared on arrival at the port plane; while set, the tourist takes no
    /// quest, skips feeding and the cooldown timer, and is not diverted to wandering.
    /// </summary>
    private bool isComingBack;
    /// <summary>
    /// True from StartTimer until doTimer finishes; blocks quests and makes StartMoving send the
    /// tourist wandering instead of to a target.
    /// </summary>
    private bool isWaitForTimerEnd;
    private static List<TargetTourist> targets = new List<TargetTourist>();

    public Action OnBack;

    #region Constructors

    /// <summary>
    /// Runs once for the type, so only aviaries that have animals at that moment are seeded; later
    /// ones arrive through OnVisibilityChanged.
    /// </summary>
    static EntityTourist()
    {
        foreach (EntityAviary entityAviary in Player.Current.Entities.GetEntities<EntityAviary>())
        {
            if (entityAviary.Units.Count > 0)
            {
                targets.Add(new TargetTourist
                {
                    Target = entityAviary
                });
            }
        }

        EntityBase.OnEntityVisibility += OnVisibilityChanged;

        // Claims point at the loaded player's entities, so they are dropped before another load.
        Player.OnBeforeLoad += (_player, _isFirst) => { targets.Clear(); };
    }

    #endregion

    #region Private getter properties

    private static int QuestWaitTime
    {
        get { return (int) TouristSpawner.Instance.QuestWaitTime.Evaluate(new Expression.Arg("L", Player.Current.level)); }
    }

    #endregion

    #region Static members

    private static void OnVisibilityChanged(EntityView entityView, bool enabled)
    {
        if (!Player.Active.IsCurrent()) return;
        EntityAviary entity = entityView.Entity as EntityAviary;
        if (ReferenceEquals(entity, null)) return;
        if (enabled)
        {
            targets.Add(new TargetTourist
            {
                Target = entity
            });
        }
        else
        {
            // If no claim matches the hidden aviary, Find yields null and Remove leaves the list
            // unchanged.
            var currTourist = targets.Find(x => x.Target == entity);
            targets.Remove(currTourist);
        }
    }

    #endregion

    #region Overrided members

    public override void Start()
    {
    }

    #endregion

    protected override void Init()
    {
        base.Init();

        // When a sold tourist was heading to the port plane, its walk there is restarted.
        OnSold += (citizen, info) =>
        {
            if (Target == Player.Entities.GetEntity<EntityPortPlane>())
            {
                StartMoving(Player.Entities.GetEntity<EntityPortPlane>());
            }
        };
    }

    public void BackToShip()
    {
        MoveStop();
        isComingBack = true;
        // Stopping the cooldown coroutine keeps doTimer from later retargeting the tourist away
        // from the port plane.
        if(timer != null)
        Player.Current.StopCoroutine(timer);
        TryRejectQuest();
        StartMoving(Player.Entities.GetEntity<EntityPortPlane>());
    }

    protected override void OnStop(Unit _unit)
    {
        // Acts only once the unit has really stopped.
        if (unit == null || unit.IsMoving) return;
        if (Target == Player.Entities.GetEntity<EntityPortPlane>())
        {
            ViewObjectDestroy();
            OnBack.Execute();
            isComingBack = false;
            return;
        }

        // No quest is taken at the aviary the player is dragging; once a quest is held, the target
        // is cleared.
        if (Map.instance.CurrenltyDragged == null || Target != Map.instance.CurrenltyDragged.data.Entity)
        {
            TakeQuest();
        }

        if (Quest != null)
            Target = null;

        PlayHello((string) unit.appearance.IdleAnimationStates.GetRandom());
    }

    protected override Vector3 GetPositionNearTarget(ComponentMapObjectSettings set)
    {
        // Scatters tourists around the entrance on the XZ plane: entrance at (10, 0, 5) with a
        // random (0.3, -0.4) gives (10.3, 0, 4.6).
        var random = UnityEngine.Random.insideUnitCircle;
        Vector3 forwardPos = Target.ViewObjectPosition + set.EntrancePosition;

        return new Vector3(forwardPos.x + random.x, forwardPos.y, forwardPos.z + random.y);
    }

    protected override Mimenia.SDK.Quests.QuestInfo MakeQuest()
    {
        List<Mimenia.SDK.Items.Item> recipeItems = new List<Mimenia.SDK.Items.Item>();
        if (Target != null)
        {
            recipeItems = GetRecipeItems(Target);
        }

        // Picks one random ingredient from all recipes of the first animal in the target aviary;
        // with no target or no ingredients, the base quest is used.
        if (recipeItems.Count > 0)
            return MainGenerator.Generate(recipeItems.GetRandom().Data);

        return base.MakeQuest();
    }

    protected override IEnumerator Hello(string _animName)
    {
        MoveStop();
        if (Quest == null)
        {
            unit.appearance.TriggerState(_animName);

            // Waits one frame before reading how much of the triggered animation remains, then
            // resumes walking only after it finishes.
            yield return null;
            yield return new WaitForSeconds(unit.appearance.CurrentAnimationTimeLeft());

            MoveStart();
        }
        else
        {
            // Keeps cycling random idle animations in place for as long as a quest is open.
            while (Quest != null)
            {
                unit.appearance.TriggerState(unit.appearance.IdleAnimationStates.GetRandom().Value);
                yield return null;
                yield return new WaitForSeconds(unit.appearance.CurrentAnimationTimeLeft());
            }
        }
    }

    protected override void CompleteQuest(bool _isComplete)
    {
        if (!isComingBack)
        {
            // The feed item shows the first task's item and an aviary animal eats, but only when
            // the tourist is not heading back.
            var feed = GetViewComponentInChildren<FeedItem>();
            if (feed != null)
            {
                if(Quest != null)
                feed.Init(Quest.tasks.First().Item);
            }

            PlayAnimalEat();
        }

        base.CompleteQuest(_isComplete);

        if (isComingBack) return;
        
        // The cooldown starts even for a failed quest; only a completed one plays the feed
        // animation.
        StartTimer();

        if (_isComplete)
            PlayFeed();
    }

    private void PlayAnimalEat()
    {
        // Finds the aviary through this tourist's claim; an animal already busy with a job is left
        // alone.
        var claim = targets.Find(x => x.EntityTourist == this);

        if (claim != null)
        {
            var entityAviary = claim.Target as EntityAviary;
            if (entityAviary != null)
            {
                EntityAnimal randomAnimal = entityAviary.Units.GetRandom();
                if (!randomAnimal.GetData<ComponentJobQueueData>().GotJob())
                    randomAnimal.Feed();
            }
        }
    }

    public void PlayFeed()
    {
        if (ViewObject != null)
        {
            // Runs on the view object, so the coroutine stops if that object is destroyed.
            ViewObject.StartCoroutine(Feed());
        }
    }

    private IEnumerator Feed()
    {
        MoveStop();
        unit.appearance.TriggerState("Feed");
        yield return new WaitForSeconds(5);
        MoveStart();
    }

    protected override bool CanTakeQuest()
    {
        if (CurrentEntityState == EntityState.IDLE) return false;
        if (Quest != null || !Player.IsCurrent()) return false;
        if (isComingBack) return false;
        if (isWaitForTimerEnd) return false;

        return true;
    }

    protected override void StartMoving(EntityBase _target = null)
    {
        // Releases every claim this tourist holds first, so TargetMatch sees those aviaries as
        // free while a new target is chosen.
        foreach (var target in targets)
        {
            if (target.EntityTourist == this)
            {
                target.EntityTourist = null;
            }
        }

        // During the cooldown the previous target is forgotten and the tourist walks to a random
        // node of a fixed area instead of to a target.
        if (isWaitForTimerEnd && !isComingBack)
        {
            targetPrevious = null;
            ApplyOnStop();
            Area area = AreaManager.instance.AllAreas.Find(x => x.Index == 133);
            unit.Move(
                (Vector3) area.Nodes.FindAll(x => x.Tag == 3)
                    .GetRandom()
                    .position);
        }
        else
        {
            base.StartMoving(_target);

            // The port plane is never claimed.
            if (Target != null && !(Target is EntityPortPlane))
            {
                var target = targets.Find(x => x.Target == Target);
                target.EntityTourist = this;
            }
        }
    }

    private void StartTimer()
    {
        // Evaluated result is truncated to int; with the default expression 60 + L * 5 at level 4,
        // the tourist waits 80 clock units.
        nextTimer = Mimenia.SDK.Tools.Clocks.time + QuestWaitTime;
        isWaitForTimerEnd = true;
        timer = Player.Current.StartCoroutine(doTimer());
    }

    private IEnumerator doTimer()
    {
        var wfs = new WaitForSeconds(1);

        // Polls once a second rather than every frame.
        while (nextTimer > Mimenia.SDK.Tools.Clocks.time)
        {
            yield return wfs;
        }

        nextTimer = -1;

        // Calls the base StartMoving directly, since the override would still see
        // isWaitForTimerEnd and send the tourist wandering again; the flag is cleared only
        // afterwards.
        base.StartMoving(null);

        isWaitForTimerEnd = false;
    }

    protected override bool TargetMatch(EntityBase _entityBase)
    {
        // An aviary with animals matches when it is unclaimed or when no listed aviary is free:
        // with A claimed and B free only B matches, with both claimed both match, so tourists may
        // share one.
        var aviariesWithoutTourists = targets.FindAll(x => x.EntityTourist == null);
        if ((_entityBase is EntityAviary) && (_entityBase as EntityAviary).Units.Count > 0)
        {
            if ((aviariesWithoutTourists.Count == 0) || (aviariesWithoutTourists.Find(x => x.Target == _entityBase) != null))
                return true;
        }

        return false;
    }

    private List<Mimenia.SDK.Items.Item> GetRecipeItems(EntityBase entityBase)
    {
        List<Mimenia.SDK.Items.Item> items = new List<Mimenia.SDK.Items.Item>();

        if ((entityBase is EntityAviary))
        {
            var aviary = entityBase as EntityAviary;
            if (aviary.Units.Count > 0)
            {
                // Only the first animal's recipes are read; a non-aviary or an empty aviary gives
                // an empty list.
                var animalBase = aviary.Units.First();
                foreach (var recipe in animalBase.GetData<ComponentJobQueueData>().Settings.RecipeList)
                {
                    items.AddRange(recipe.Components);
                }
            }
        }

        return items;
    }
}
