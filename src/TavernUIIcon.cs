using UnityEngine;

/// <summary>
/// The tavern's icon in the HUD: its notification mark shows while the tavern has a new mission or
/// wants the player's attention.
/// </summary>
public class TavernUIIcon : MonoBehaviour
{
    public GameObject notificationMark;

    void Start()
    {
        UpdateTavernIcon();
    }

    public void UpdateTavernIcon()
    {
        TavernController tavernController = StationInjector.the.InjectInstance<TavernController>();
        notificationMark.SetActive(tavernController.newMissionAvailable || tavernController.moveToIcon);
    }
}
