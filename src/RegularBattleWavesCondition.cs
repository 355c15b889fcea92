/// <summary>
/// Survive waves in regular battles. It can be set once the player has reached its minimum wave.
/// </summary>
public class RegularBattleWavesCondition : AbstractChallengeCondition
{
    public int minimumWave;

    public override bool CheckCanBeSet()
    {
        return PlayerPrefsController.playerWave >= minimumWave;
    }
}
