/*
 * Base for full-screen transitions. The object starts inactive, and StartTransition activates it
 * and runs the subclass's TransitionRoutine, which calls onSwap and reports progress through done.
 */
using System.Collections;
using UnityEngine;

public abstract class ScreenTransition : MonoBehaviour
{
    /// <summary>
    /// Hides Component.gameObject with a copy cached in Awake, so StartTransition relies on Awake
    /// having run.
    /// </summary>
    protected new GameObject gameObject;

    public delegate void EventHandler();

    public bool done { get; protected set; }

    protected virtual void Awake()
    {
        gameObject = base.gameObject;
        gameObject.SetActive(false);
    }

    public void StartTransition(EventHandler onSwap)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        // An earlier transition still running is stopped before its swap.
        StopAllCoroutines();
        StartCoroutine(TransitionRoutine(onSwap));
    }

    protected abstract IEnumerator TransitionRoutine(EventHandler onSwap);
}
