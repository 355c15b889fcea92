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

    int savedValue
    {
        get { return PlayerPrefs.GetInt(savedValueKey, 0); }
        set { PlayerPrefs.SetInt(savedValueKey, value); }
    }

    public abstract bool CheckCanBeSet();

    /// <summary>A new challenge starts from 0. It runs while its goal is not reached.</summary>
    public void Init(bool isNew)
    {
        if (isNew)
        {
            savedValue = 0;
        }
        running = !CheckCondition();
    }

    public int GetValueNeeded()
    {
        return valueNeeded;
    }

    public bool CheckCondition()
    {
        return savedValue >= GetValueNeeded();
    }

    public float GetProgress()
    {
        return System.Math.Min(1f, (float)savedValue / GetValueNeeded());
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

        savedValue += amount;
        if (CheckCondition())
        {
            running = false;
            onCompleted.Dispatch();
        }
    }
}
