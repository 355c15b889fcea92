using UnityEngine;

using I2.Loc;

/// <summary>
/// A daily challenge's goal. Its progress is saved under the key that TavernController's legacy
/// restore writes; the battle reports progress through AddProgress.
/// </summary>
public abstract class AbstractChallengeCondition : MonoBehaviour
{
    public const string savedValueKey = "ChallengeConditionSavedValueInt";

    public int valueNeeded;
    public string descriptionTerm;

    public StationSignal onCompleted = new StationSignal();
    public bool running;

    public abstract bool CheckCanBeSet();

    /// <summary>A new challenge starts from 0. It runs while its goal is not reached.</summary>
    public void Init(bool isNew)
    {
        if (isNew)
        {
            PlayerPrefs.SetInt(savedValueKey, 0);
        }
        running = !CheckCondition();
    }

    public int GetValueNeeded()
    {
        return valueNeeded;
    }

    public bool CheckCondition()
    {
        return PlayerPrefs.GetInt(savedValueKey, 0) >= GetValueNeeded();
    }

    public float GetProgress()
    {
        return System.Math.Min(1f, (float)PlayerPrefs.GetInt(savedValueKey, 0) / GetValueNeeded());
    }

    public string GetDescriptionText()
    {
        return string.Format(ScriptLocalization.Get(descriptionTerm), GetValueNeeded());
    }

    public void AddProgress(int amount)
    {
        if (!running)
        {
            return;
        }

        PlayerPrefs.SetInt(savedValueKey, PlayerPrefs.GetInt(savedValueKey, 0) + amount);
        if (CheckCondition())
        {
            running = false;
            onCompleted.Dispatch();
        }
    }
}
