public static class ChallengeConfigurableSpawner
{
    /// <summary>-1 when no wave config is forced.</summary>
    public static int forcedWaveConfigIndex = -1;
}
