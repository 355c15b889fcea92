using UnityEngine;

/// <summary>
/// Counts down from its configuration's time on unscaled time, and dispatches onFinish once when it
/// reaches 0.
/// </summary>
public class StationTimer : MonoBehaviour
{
    public StationTimerConfiguration configuration;
    public float currentValue;
    public bool finished;
    public StationSignal onFinish = new StationSignal();

    void Awake()
    {
        Restart();
    }

    void Update()
    {
        if (finished)
        {
            return;
        }

        currentValue -= Time.unscaledDeltaTime;
        if (currentValue <= 0)
        {
            currentValue = 0;
            finished = true;
            onFinish.Dispatch();
        }
    }

    public void Restart()
    {
        currentValue = configuration.time;
        finished = false;
    }
}
