/*
 * Spawns tourists at the port plane entrance and tracks them until all return, then destroys them
 * and raises AllOnTheBoat. Instance is set in Awake and read by tourists for their quest wait
 * time. SpawnTourists starts a coroutine that creates one tourist per step from mobs,
 * SendAllToShip orders each back, and each tourist's OnBack makes CheckAllBack test whether any
 * view remains. Disabling the spawner or a player load stops the spawn coroutine and destroys
 * every tracked entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;
using UnityEngine;

public class TouristSpawner : MonoBehaviour
{
    #region Public vars

    public static TouristSpawner Instance;

    #endregion

    #region Private vars

    private Coroutine loading;
    [SerializeField]
    private EntityData[] mobs = new EntityData[0];
    /// <summary>
    /// Tourists per spawn from the aviary count; with the default, 5 aviaries give 3 tourists and 1
    /// aviary gives 1.
    /// </summary>
    [ExpressionArgument("c", 0, "Количество загонов у игрока")]
    [SerializeField]
    Expression mobCount = new Expression("min( c, 3)");

    /// <summary>
    /// Evaluated by each tourist with L set to the player level and truncated to int; the default
    /// gives 65 at level 1.
    /// </summary>
    [Tooltip("Время ожидания между генерацией квестов для туристов")]
    [ExpressionArgument("L", 1, "Уровень игрока.")]
    public Expression QuestWaitTime = new Expression("60 + L * 5");
    /// <summary>
    /// Every entity made by CreateMob, including ones whose view is already gone, until CleanupMobs
    /// clears it.
    /// </summary>
    private List<EntityBase> existing = new List<EntityBase>();

    #endregion

    private bool isEnabled = true;

    #region Public event members
    public event Action AllOnTheBoat;
    #endregion

    #region Public properties

    public bool IsEnabled
    {
        get { return isEnabled; }
        // Only a change to false has an effect: it stops spawning and destroys current tourists;
        // turning it back on spawns nothing by itself.
        set
        {
            if (isEnabled == value) return;

            isEnabled = value;
            if (!isEnabled)
            {
                StopAllCoroutines();
                CleanupMobs();
            }
        }
    }

    #endregion

    #region Private members

    private void Awake()
    {
        Instance = this;
        Player.OnBeforeLoad += OnBeforeLoad;
    }

    private void OnDestroy()
    {
        Player.OnBeforeLoad -= OnBeforeLoad;
    }

    private void OnBeforeLoad(Player _player, bool _isFirst)
    {
        CleanupMobs();
    }

    private void CleanupMobs()
    {
        if (loading != null)
        {
            StopCoroutine(loading);
            loading = null;
        }

        if (existing != null)
        {
            foreach (EntityBase mobEntity in existing)
            {
                mobEntity.Destroy();
            }

            existing.Clear();
        }
    }

    private EntityBase CreateMob(EntityData entityData, Player _player, Vector3 point)
    {
        // Null data yields no entity, and nothing is tracked.
        if (entityData == null)
        {
            return null;
        }

        var entity = EntityBase.Create(entityData, point, _contextPlayerEntity: _player.Entities);
        existing.Add(entity);

        EntityTourist t = entity as EntityTourist;
        if (t)
        {
            // Each tourist's return triggers the all-back check.
            t.OnBack += CheckAllBack;
        }

        return entity;
    }

    private void CheckAllBack()
    {
        bool allBack = true;
        // A tourist counts as back once its view object is gone; while AllOnTheBoat has no
        // listener, nothing is cleaned up.
        foreach (EntityBase existingEntity in existing)
        {
            if (existingEntity != null && existingEntity.ViewObject != null)
            {
                allBack = false;
            }
        }

        if (allBack && AllOnTheBoat != null)
        {
            CleanupMobs();
            AllOnTheBoat();
        }
    }

    #endregion

    public void SpawnTourists()
    {
        DoSpawn(Player.Active);
    }

    private void DoSpawn(Player _player)
    {
        // A running spawn is stopped first so two spawn loops never run at once; tourists already
        // spawned stay.
        if (loading != null)
        {
            StopCoroutine(loading);
        }

        loading = StartCoroutine(MobSpawnRoutine(_player));
    }

    private IEnumerator MobSpawnRoutine(Player _player)
    {
        yield return new WaitForSeconds(1);
        // The bound is evaluated again on each pass, and mobs must hold at least that many entries
        // because the i-th tourist uses mobs[i].
        for (int i = 0; i < mobCount.EvaluateToInt(new Expression.Arg("c", Player.Current.Entities.GetEntities<EntityAviary>().Count)); i++)
        {
            var entityPortPlane = Player.Current.Entities.GetEntity<EntityPortPlane>();
            Vector3 portPoint = (entityPortPlane.ViewObjectPosition + entityPortPlane.GetData<ComponentMapObjectData>().Settings.EntrancePosition);
            CreateMob(mobs[i], _player, portPoint);

            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 4f));
        }

        loading = null;
    }

    public void SendAllToShip()
    {
        foreach (var ent in existing)
        {
            if (ent is EntityTourist)
            {
                (ent as EntityTourist).BackToShip();
            }
        }

        // With no tracked entities nobody will raise OnBack, so AllOnTheBoat is raised at once.
        if (existing.Count == 0)
        {
            if (AllOnTheBoat != null)
                AllOnTheBoat();
        }

    }
}
