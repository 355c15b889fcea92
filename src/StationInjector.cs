using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the one instance of a type: the registered one, else the scene's, which is then kept.
/// A destroyed instance is looked up again.
/// </summary>
public class StationInjector
{
    public static readonly StationInjector the = new StationInjector();

    readonly Dictionary<Type, UnityEngine.Object> instances = new Dictionary<Type, UnityEngine.Object>();

    public bool HasInstance<T>() where T : UnityEngine.Object
    {
        return instances.TryGetValue(typeof(T), out UnityEngine.Object instance) && instance != null;
    }

    public void SetObject<T>(T instance) where T : UnityEngine.Object
    {
        instances[typeof(T)] = instance;
    }

    public T InjectInstance<T>() where T : UnityEngine.Object
    {
        if (!HasInstance<T>())
        {
            SetObject(UnityEngine.Object.FindObjectOfType<T>());
        }
        return (T)instances[typeof(T)];
    }
}
