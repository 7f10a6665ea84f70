/*
 * Fades a CanvasGroup to opaque, calls the swap callback while the screen is covered, then fades
 * back and deactivates itself. Awake binds a linear tweener to the group's alpha and hides the
 * object, and the inherited StartTransition reactivates it and runs TransitionRoutine.
 */
using System.Collections;
using UnityEngine;

public class BlackoutScreenTransition : ScreenTransition
{
    public static BlackoutScreenTransition instance;

    CanvasGroup canvasGroup;
    FloatLinearTweener alphaTweener;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
        alphaTweener = gameObject.AddComponent<FloatLinearTweener>();
        alphaTweener.Set(0, 0, 1, 2.5f, 1.5f, value => canvasGroup.alpha = value, null);
        alphaTweener.ResetToBeginning();
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        instance = null;
    }

    protected override IEnumerator TransitionRoutine(EventHandler onSwap)
    {
        done = false;
        alphaTweener.PlayForward();
        while (alphaTweener.value < 1f)
            yield return null;
        yield return null;
        if (onSwap != null)
            onSwap();
        yield return null;
        // done turns true only after the swap and one more frame, before the fade-out starts, so
        // code polling done still sees a covered screen.
        done = true;
        alphaTweener.PlayReverse();
        while (alphaTweener.value > 0f)
            yield return null;
        gameObject.SetActive(false);
    }
}
