/*
 * Clears the box set by Collider when the reactor's version changes for a player. Clickers and
 * garbage inside are destroyed, any other entity inside is moved to storage, and path and road
 * points inside are deleted unless they lie near a listed position. If anything went to storage
 * and the player is current, LaunchOnTrigger is begun.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Road;
using Mimenia.SDK.Tutorial;
using UnityEngine;

[ExecuteInEditMode]
public class VCFreeArea : VCReactor
{
    #region Public vars

    public BoxCollider Collider;
    public List<Vector3> RoadsToIgnore = new List<Vector3>();
    public List<Vector3> PathToIgnore = new List<Vector3>();
    public ushort[] EntitiesToIgnore;
    [Tooltip("Запускать сценку если какая-то сущность была перенесена на склад")]
    public Mimenia.SDK.Tutorial.Tutorial LaunchOnTrigger;

    #endregion

    #region Protected members

    protected override void OnVersionChanged(Mimenia.SDK.Player _player)
    {
        bool launchedTutorial = false;

        // Iterates a copied list so entities can be destroyed or stored during the loop.
        foreach (EntityBase ent in _player.Entities.GetEntities().ToList())
        {
            if (EntitiesToIgnore.Contains(ent.ID)) continue;
            if (!IsInside(ent.ViewObjectPosition)) continue;

            switch (ent.EntityData.Category)
            {
                case EntityCategory.Clicker:
                case EntityCategory.Garbage:
                    ent.Destroy();
                    break;

                default:
                    _player.Entities.AddEntityInStorage(ent);
                    launchedTutorial = true;
                    break;
            }
        }

        // One list is reused: filled with path points to delete, cleared, then filled with road
        // points.
        List<RoadPoint> points = new List<RoadPoint>();

        foreach (RoadPoint point in Path.Instance.Points.Values)
        {
            if (IsInside(point, PathToIgnore)) points.Add(point);
        }

        Path.Instance.Delete(points);
        points.Clear();

        foreach (RoadPoint point in TheRoad.Instance.Points.Values)
        {
            if (IsInside(point, RoadsToIgnore)) points.Add(point);
        }

        TheRoad.Instance.Delete(points);

        if (launchedTutorial && LaunchOnTrigger != null && _player.IsCurrent())
            LaunchOnTrigger.Begin();
    }

    #endregion

    #region Private members

    private bool IsInside(Vector3 _position)
    {
        // The box is centred at the object position plus Collider.center with Collider.size, so
        // the object's rotation and scale are not applied; without a collider nothing is inside.
        return Collider != null && _position.IsInside(new Bounds(transform.position + Collider.center, Collider.size));
    }

    private bool IsInside(RoadPoint _point, List<Vector3> _ignoreList)
    {
        Vector3 point = _point.PointToWorld3D;
        foreach (Vector3 ignorePosition in _ignoreList)
        {
            // Points within about 0.45 units of a listed position (squared distance up to 0.2) are
            // kept.
            if ((point - ignorePosition).sqrMagnitude <= 0.2f)
            {
                return false;
            }
        }

        return IsInside(point);
    }

    private void Reset()
    {
        // Editor reset: uses a child BoxCollider if there is one, otherwise adds one here, and
        // makes it a trigger.
        Collider = GetComponentInChildren<BoxCollider>() ?? gameObject.AddComponent<BoxCollider>();
        Collider.isTrigger = true;
    }

    #endregion
}
