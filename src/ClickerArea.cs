/*
 * Spawns clickable objects inside zones and keeps at most MaxCount of them tracked at once. Groups
 * pairs each clicker group, found through the owning ClickerManager by index, with an optional
 * bounds zone. Activate flattens the clicker entries of all groups into one list and then spawns
 * either one right away or a timed series from a coroutine. Each spawn takes a pooled object,
 * places it at a random point away from the existing clickers, and tracks it until Deactivate or
 * Clear drops it. Groups are saved as Savedata records because Unity's serializer cannot store the
 * nullable Bounds, and they are rebuilt from those records after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class ClickerArea : MonoBehaviour, ISerializationCallbackReceiver
{
    /// <summary>
    /// Refers to its group by index rather than by reference, together with an optional zone; a
    /// null Collider makes GetCollider pick a random unlocked area instead.
    /// </summary>
    public class ClickerGroup
    {
        [SerializeField]
        ClickerArea owner;
        [SerializeField]
        int groupIndex = -1;

        /// <summary>
        /// Holds the resolved group for groupIndex; it is filled on the first read of Group and
        /// dropped whenever the index changes.
        /// </summary>
        ClickerManager.PrefabGroup cached;
        public Bounds? Collider;

        public ClickerGroup(ClickerArea _owner)
        {
            owner = _owner;
            Group = null;
            Collider = null;
        }

        public ClickerGroup( ClickerArea _owner, int _index, Bounds? _cldr)
        {
            owner = _owner;
            groupIndex = _index;
            Collider = _cldr;
        }

        public ClickerGroup(ClickerArea _owner, ClickerManager.PrefabGroup _group, Bounds? _cldr)
        {
            owner = _owner;
            Group = _group;
            Collider = _cldr;
        }

        /// <summary>
        /// The getter looks the group up in owner.Owner by groupIndex once and then caches it, and
        /// it stays null while there is no owner. The setter stores value.Index, or -1 for null,
        /// and keeps the cache when the index is unchanged.
        /// </summary>
        public ClickerManager.PrefabGroup Group
        {
            get
            {
                if (cached == null)
                {
                    cached = owner == null ? null : owner.Owner.FindGroup<ClickerManager.PrefabGroup>(groupIndex);
                }
                return cached;
            }

            set
            {
                int newGI = value  == null ? -1 : value.Index;
                if (newGI == groupIndex) return;

                groupIndex = newGI;
                cached = null;
            }
        }

        public int GroupIndex
        {
            get { return groupIndex; }
        }
        /// <summary>
        /// With no Collider, a random unlocked area's ZoneBorder is returned, so two calls can give
        /// different zones.
        /// </summary>
        public Bounds GetCollider()
        {
            return Collider ?? AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder;
        }
    }

    [Candlelight.PropertyBackingField("Index")]
    [SerializeField]
    int index = -1;

    [Tooltip("Максимальное число сгенерированных кликеров")]
    public int MaxCount = 5;

    [SerializeField] [CanBeNull]
    ClickerManager owner = null;

    [SerializeField, HideInInspector]
    Savedata[] groupIndexes = new Savedata[0];

    [SerializeField]
    public List<ClickerGroup> Groups = new List<ClickerGroup>();

    //Какие группы кликеров будут активны
    List<ParsedInfo> info;
    List<ClickerObject> objects;
    Coroutine activationRoutine;

    public ClickerManager Owner { get{ return owner; } }

    /// <summary>
    /// Taken from the owner's GetNextId on the first read; it stays -1 while there is no owner.
    /// </summary>
    public int Index
    {
        get
        {
            if (index == -1 && owner != null)
            {
                index = owner.GetNextId();
            }

            return index;
        }
    }

    public int Count
    {
        get { return objects != null ? objects.Count : 0; }
    }

    /// <summary>
    /// The first call builds objects and info, with one ParsedInfo per clicker entry of each group.
    /// info is never rebuilt, so later changes to Groups are not picked up. The call then either
    /// spawns now or starts the spawning coroutine, replacing any routine already running so only
    /// one is active.
    /// </summary>
    public void Activate(bool _onlyOne = false)
    {
        if (Groups.Count == 0) return;
        if (info == null)
        {
            objects  = new List<ClickerObject>(MaxCount);
            info     = new List<ParsedInfo>(Groups.Count * 4);

            foreach (ClickerGroup grp in Groups)
            {
                foreach (ClickerManager.ClickerObjectInfo objInfo in grp.Group.Clickers)
                {
                    info.Add(new ParsedInfo(grp, objInfo));
                }
            }
        }

        int curActiveCount = objects.Count;
        // Groups whose clicker lists are all empty leave nothing to spawn.
        if (curActiveCount >= MaxCount || info.Count == 0) return;

        // For example, MaxCount 5 with 4 active leaves one slot, so a single random entry spawns
        // now instead of starting the coroutine.
        if (_onlyOne || MaxCount - curActiveCount == 1)
        {
            Activate(info.GetRandom());
            return;
        }

        info.Shuffle();
        if (activationRoutine != null) StopCoroutine(activationRoutine);
        activationRoutine = StartCoroutine(activeRoutine());
    }

    /// <summary>
    /// Walks the shuffled entries in the same order, pass after pass, spawning one every 0.5 to 2
    /// seconds until MaxCount objects are tracked. Entries whose group has no AvailableCount spawn
    /// nothing but still cost a wait.
    /// </summary>
    IEnumerator activeRoutine()
    {
        yield return new WaitForSeconds(Random.Range(0.5f, 2f));

        while (true)
        {
            foreach (ParsedInfo i in info)
            {
                if (objects.Count >= MaxCount)
                {
                    activationRoutine = null;
                    yield break;
                }

                Activate(i);
                yield return new WaitForSeconds(Random.Range(0.5f, 2f));
            }
        }
    }
    /// <summary>
    /// Spawns one pooled clicker for the entry, using the entry's own prefab name when it is a
    /// ClickerObject and the owner's DefaultObject otherwise.
    /// </summary>
    private void Activate(ParsedInfo _info)
    {
        int left = _info.Group.Group.AvailableCount;
        if (left <= 0) return;

        ClickerObject cObj = PoolManager
            .Pools["clickers"]
            .Spawn(_info.Info.Object is ClickerObject ? _info.Info.Object.name : Owner.DefaultObject.name)
            .GetComponent<ClickerObject>();
        Transform tr = cObj.transform;
        // The zone is taken once here, so a randomly picked area stays the same for both placement
        // and Init.
        Bounds zone = _info.Group.GetCollider();

        tr.SetParent(transform);
        // A point within 1 unit of any tracked clicker (sqrMagnitude of 1 or less) is rejected.
        // After 4 rejections tryCount reaches 0 and the fifth point is kept unchecked, so at most
        // five points are drawn.
        sbyte tryCount = 4;
        bool incorrectPosition;
        do
        {
            incorrectPosition = false;
            tr.position = zone.GetRandomPoint();

            if (tryCount <= 0) break;

            foreach (ClickerObject visObj in objects)
            {
                if ((visObj.transform.position - tr.position).sqrMagnitude > 1f) continue;

                incorrectPosition = true;
                tryCount--;
                break;
            }

        } while (incorrectPosition);

        cObj.Init(_info.Group.Group, _info.Info, this, zone);
        // Usages is raised once for every clicker spawned from this group.
        _info.Group.Group.Usages++;
        objects.Add(cObj);
    }

    /// <summary>
    /// Only drops the object from tracking, which frees a slot for the next Activate; it does not
    /// despawn the object.
    /// </summary>
    public void Deactivate(ClickerObject _obj)
    {
        objects.Remove(_obj);
    }

    /// <summary>
    /// Destroys every tracked clicker and empties the list; info and any running activation routine
    /// are left as they are.
    /// </summary>
    public void Clear()
    {
        if (objects == null) return;
        foreach (ClickerObject clicker in objects)
        {
            Destroy(clicker.gameObject);
        }

        objects.Clear();
    }

    /// <summary>
    /// Reading Index forces id assignment before saving, and each group is copied into a Savedata
    /// so its nullable collider survives serialization.
    /// </summary>
    public void OnBeforeSerialize()
    {
        index = Index;
        groupIndexes = new Savedata[Groups.Count];
        for (uint i = 0; i < Groups.Count; i++)
        {
            groupIndexes[i] = new Savedata(Groups[(int)i]);
        }
    }

    /// <summary>
    /// Rebuilds Groups from the saved records only when an owner is set. The rebuilt groups hold
    /// just their index and resolve the real group on the first Group read.
    /// </summary>
    public void OnAfterDeserialize()
    {
        if (owner == null) return;

        Groups = new List<ClickerGroup>(groupIndexes.Length);

        foreach (Savedata saved in groupIndexes)
        {
            Groups.Add(new ClickerGroup(this, saved.GroupIndex, saved.GotCollider ? saved.Collider : (Bounds?)null));
        }
    }

    [Serializable]
    private struct Savedata
    {
        public int GroupIndex;
        public Bounds Collider;
        //Используется, чтобы отличать null-значения от initial values
        public bool GotCollider;

        public Savedata(int _groupIndex, Bounds? _collider)
        {
            GroupIndex = _groupIndex;
            GotCollider = _collider != null;
            Collider = _collider ?? new Bounds();
        }


        /// <summary>
        /// A null group is saved as index -1 with no collider; a group without a Collider is saved
        /// with a default Bounds and GotCollider set to false.
        /// </summary>
        public Savedata(ClickerGroup _group)
        {
            if (_group == null)
            {
                GroupIndex = -1;
                Collider = new Bounds();
                GotCollider = false;
                return;
            }

            GroupIndex = _group.GroupIndex;

            if (_group.Collider != null)
            {
                Collider = _group.Collider.Value;
                GotCollider = true;
                return;
            }

            Collider = new Bounds();
            GotCollider = false;
        }
    }

    /// <summary>
    /// Pairs one clicker entry with the group it came from, so a spawn can reach that group's zone
    /// and counters.
    /// </summary>
    private class ParsedInfo
    {
        public ClickerGroup Group;
        public ClickerManager.ClickerObjectInfo Info;

        public ParsedInfo(ClickerGroup _group, ClickerManager.ClickerObjectInfo _info)
        {
            Group = _group;
            Info = _info;
        }
    }
}
