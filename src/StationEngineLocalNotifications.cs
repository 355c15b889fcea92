using UnityEngine;

/// <summary>
/// Local notifications. The device's notification service is not here, so this only logs what it
/// schedules; on a device a later call with the same id replaces the earlier notification.
/// </summary>
public class StationEngineLocalNotifications : MonoBehaviour
{
    public void SetRepeatNotification(int fireSeconds, int repeatSeconds, string title, string body, int id)
    {
        Debug.Log("LOCAL NOTIFICATION " + id + " - in " + fireSeconds + " s, every " + repeatSeconds + " s: " + title + " / " + body);
    }
}
