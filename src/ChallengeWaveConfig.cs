using UnityEngine;

/// <summary>
/// A daily mission's waves; Challenge/WaveConfig/ChallengeWaveConfig_N holds day N of all weeks.
/// </summary>
public class ChallengeWaveConfig : ScriptableObject
{
    public Faction faction;
}
