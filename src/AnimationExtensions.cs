using UnityEngine;
using System;
using System.Collections;

public static class AnimationExtensions
{
    /// <summary>
    /// Plays clipName and calls onComplete when it ends. Without useTimeScale the clip is stepped
    /// in real time, so it also plays while Time.timeScale is 0.
    /// </summary>
    public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, Action<bool> onComplete)
    {
        AnimationState state = animation[clipName];
        animation.Play(clipName);
        if (!useTimeScale)
        {
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - start < state.length)
            {
                state.time = Time.realtimeSinceStartup - start;
                animation.Sample();
                yield return null;
            }
        }
        else
        {
            while (animation.IsPlaying(clipName))
            {
                yield return null;
            }
        }
        onComplete(true);
    }
}
