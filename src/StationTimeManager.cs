using UnityEngine;

/// <summary>
/// Tells its listeners to save time-dependent state when the app goes to the background or quits.
/// </summary>
public class StationTimeManager : MonoBehaviour
{
    public StationSignal onTimeSave = new StationSignal();

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            onTimeSave.Dispatch();
        }
    }

    void OnApplicationQuit()
    {
        onTimeSave.Dispatch();
    }
}
