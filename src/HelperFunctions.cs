/*
 * Runs a callback after a delay in seconds or in frames, using coroutines started on the
 * persistent StaticMonoBehaviourEvents singleton so they keep running across scene loads. A null
 * callback is ignored, and a delay of zero or less runs the callback at once, before the call
 * returns.
 */
using System;
using System.Collections;
using UnityEngine;

public static class HelperFunctions
{
    //Calls the function after the given number of seconds
    public static void CallFunctionDelayed(float a_Delay, Action a_Func)
    {
        if (a_Func == null)
        {
            return;
        }

        if (a_Delay <= 0f)
        {
            a_Func();
            return;
        }

        StaticMonoBehaviourEvents.Instance.StartCoroutine(CallFunctionDelayedRoutine(a_Delay, a_Func));
    }

    private static IEnumerator CallFunctionDelayedRoutine(float a_Delay, Action a_Func)
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds the callback back.
        yield return new WaitForSeconds(a_Delay);
        a_Func();
    }

    //Calls the function after the given number of frames
    public static void CallFunctionDelayedFrames(int a_NumFrames, Action a_Func)
    {
        if (a_Func == null)
        {
            return;
        }

        if (a_NumFrames <= 0)
        {
            a_Func();
            return;
        }

        StaticMonoBehaviourEvents.Instance.StartCoroutine(CallFunctionDelayedFramesRoutine(a_NumFrames, a_Func));
    }

    private static IEnumerator CallFunctionDelayedFramesRoutine(int a_NumFrames, Action a_Func)
    {
        if (a_Func == null)
        {
            yield break;
        }

        if (a_NumFrames <= 0)
        {
            a_Func();
            yield break;
        }

        // Example: with three frames the loop yields three times, so the callback runs in the
        // third frame after the call.
        for (int i = 0; i < a_NumFrames; i++)
        {
            yield return null;
        }

        a_Func();
    }
}
