using System;
using Mimenia.SDK;
using UnityEngine;

/// <summary>
/// A tappable object on the map: a tap collects it (in a friend's city only when ClickableForOtherPlayer): it raises
/// OnCollectThis, frees its place in its area, puffs and goes. Its group's use is freed when it goes, tapped or
/// cleared.
/// </summary>
public class ClickerObject : ClickerObjectBase, IClickable
{
	public event Action OnCollectThis;

	public bool ClickableForOtherPlayer;

	ClickerManager.PrefabGroup group;
	ClickerArea area;

	public void Init(ClickerManager.PrefabGroup _group, ClickerManager.ClickerObjectInfo _info, ClickerArea _area, Bounds _zone)
	{
		group = _group;
		area = _area;
		gameObject.SetActive(true);
	}

	public void OnTap()
	{
		if (!enabled || (!ClickableForOtherPlayer && !Player.Active.IsCurrent()))
			return;
		if (OnCollectThis != null)
			OnCollectThis();
		if (area != null)
			area.Deactivate(this);
		PlayPuff(transform.position, "Puff");
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		if (group != null)
			group.Usages--;
	}
}
