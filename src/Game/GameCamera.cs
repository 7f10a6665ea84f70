using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city camera, without drawing: it looks at a point (following a target if told), keeps its zoom, and keeps the
/// input allowances owners set (the latest one holds: what input it lets through, None or UI, and the objects then
/// usable besides).
/// </summary>
public class GameCamera : MonoBehaviour
{
	public enum Restrictions
	{
		None,
		UI
	}

	class Allowance
	{
		public object Owner;
		public Restrictions Allowed;
		public List<GameObject> Objects = new List<GameObject>();
	}

	public static GameCamera instance;

	static readonly List<Allowance> allowances = new List<Allowance>();

	/// <summary>From the point looked at to the camera, at zoom 1.</summary>
	public Vector3 ViewOffset = new Vector3(0f, 10f, -10f);

	public event Action onDragEnd;

	float zoom = 1f;
	Vector3 lookAt;
	/// <summary>What the camera follows (null: nothing).</summary>
	Transform target;

	/// <summary>
	/// Whether input on the object may go through: always with no allowance set; else when the latest allowance lists
	/// the object, or allows UI and the input is on the UI.
	/// </summary>
	public static bool IsAllowed(GameObject _target, bool _onUI)
	{
		if (allowances.Count == 0)
			return true;
		Allowance a = allowances[allowances.Count - 1];
		return a.Objects.Contains(_target) || (a.Allowed == Restrictions.UI && _onUI);
	}

	void Awake()
	{
		instance = this;
		allowances.Clear();
	}

	public static void Allow(object _owner, Restrictions _allowed, IEnumerable<GameObject> _objects = null, GameObject _object = null)
	{
		Disallow(_owner);
		Allowance a = new Allowance { Owner = _owner, Allowed = _allowed };
		if (_objects != null)
			a.Objects.AddRange(_objects);
		if (_object != null)
			a.Objects.Add(_object);
		allowances.Add(a);
	}

	public static void Disallow(object _owner)
	{
		allowances.RemoveAll(a => a.Owner == _owner);
	}

	public void Zoom(float _zoom)
	{
		zoom = _zoom;
		Place();
	}

	public void Follow(Transform _target)
	{
		target = _target;
		Place();
	}

	/// <summary>Looks at the object (plus the offset), following it on request.</summary>
	public void ShowObject(Transform _target, GameObject _object, bool _follow = true, Vector3 _offset = default(Vector3))
	{
		target = _follow ? _target : null;
		lookAt = _target.position + _offset;
		Place();
	}

	/// <summary>The player has ended dragging the view.</summary>
	public void DragEnd()
	{
		target = null;
		onDragEnd.Execute();
	}

	void Update()
	{
		Place();
	}

	void Place()
	{
		if (target != null)
			lookAt = target.position;
		transform.position = lookAt + ViewOffset * zoom;
	}
}
