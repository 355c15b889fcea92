using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

/// <summary>
/// The window that shows a newly unlocked character by its localized name.
/// </summary>
public class UIUnlockCharacter : MonoBehaviour
{
    public void Initialize(ArmyType armyType, int index)
    {
        GetComponent<Text>().text = ScriptLocalization.Get(armyType + "/name_" + index);
    }
}
