using UnityEngine;

public class StationTimerConfiguration : ScriptableObject
{
    /// <summary>Seconds.</summary>
    public float time;
}
