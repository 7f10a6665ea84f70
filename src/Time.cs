/*
 * Shadows UnityEngine.Time with a class of the same name. Most members forward straight to Unity,
 * but deltaTime, smoothDeltaTime and unscaledDeltaTime are plain static fields that are copied
 * once per Update of an active instance.
 */
using UnityEngine;

public class Time : MonoBehaviour
{
    public static float time
    {
        get { return UnityEngine.Time.time; }
    }

    /// <summary>
    /// Reads 0 until some instance's first Update has run, and stops changing if no active instance
    /// exists in the scene.
    /// </summary>
    public static float deltaTime;

    public static float smoothDeltaTime;

    public static float unscaledTime
    {
        get { return UnityEngine.Time.unscaledTime; }
    }

    public static float unscaledDeltaTime;

    public static float realtimeSinceStartup
    {
        get { return UnityEngine.Time.realtimeSinceStartup; }
    }

    public static float timeScale
    {
        get { return UnityEngine.Time.timeScale; }
        set { UnityEngine.Time.timeScale = value; }
    }

    public static float timeSinceLevelLoad
    {
        get { return UnityEngine.Time.timeSinceLevelLoad; }
    }

    public static float maximumDeltaTime
    {
        get { return UnityEngine.Time.maximumDeltaTime; }
        set { UnityEngine.Time.maximumDeltaTime = value; }
    }

    public static int captureFramerate
    {
        get { return UnityEngine.Time.captureFramerate; }
        set { UnityEngine.Time.captureFramerate = value; }
    }

    public static int frameCount
    {
        get { return UnityEngine.Time.frameCount; }
    }


    void Update()
    {
        deltaTime = UnityEngine.Time.deltaTime;
        smoothDeltaTime = UnityEngine.Time.smoothDeltaTime;
        unscaledDeltaTime = UnityEngine.Time.unscaledDeltaTime;
    }
}
