/*
 * Minimal drop target that offers its own GameObject and supplies no animator and no drop trigger
 * name.
 */
using UnityEngine;
using Mimenia.SDK.GUI;

public class DropTargetSample : MonoBehaviour, IDropTarget
{
    #region IDropTarget implementation

    public GameObject GetTarget ()
    {
        return gameObject;
    }

    public Animator GetAnimator()
    {
        return null;
    }

    public string GetAnimatorDropTriggerName()
    {
        return null;
    }

    #endregion
}
