using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main scene's HUD: the gems label, and the tavern icon while the tavern is open.
/// </summary>
public class UIController : MonoBehaviour
{
    public GameObject hud;
    public Text gemsText;
    public GameObject tavernIcon;

    void Start()
    {
        UpdateUIGems(false);
        TrySetTavern();
    }

    public void BackFromUpgradeWindow()
    {
        hud.SetActive(true);
    }

    public void UpdateUIGems(bool animate)
    {
        gemsText.text = PlayerPrefsController.playerGems.ToString();
    }

    public void TrySetTavern()
    {
        tavernIcon.SetActive(StationInjector.the.InjectInstance<TavernController>().CheckCondition());
    }
}
