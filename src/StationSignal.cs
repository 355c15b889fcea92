/*
 * Keeps parameterless callbacks and, on Dispatch, calls them in the order they were added. A
 * callback added twice is called twice; RemoveCallback takes out one copy, and it warns when there
 * is none unless warnIfMissing is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StationSignal
{
    readonly List<Action> callbacks = new List<Action>();

    public void AddCallback(Action callback)
    {
        callbacks.Add(callback);
    }

    public void RemoveCallback(Action callback, bool warnIfMissing = true)
    {
        if (!callbacks.Remove(callback) && warnIfMissing)
        {
            Debug.LogWarning("StationSignal - Callback to remove not found: " + callback.Method.Name);
        }
    }

    public void RemoveAllCallbacks()
    {
        callbacks.Clear();
    }

    /// <summary>Calls a copy of the list, so callbacks may add or remove callbacks.</summary>
    public void Dispatch()
    {
        foreach (Action callback in callbacks.ToArray())
        {
            callback();
        }
    }
}
