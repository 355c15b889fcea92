/// <summary>
/// One shared volume of 0.6, on AudioSource's 0 to 1 scale.
/// </summary>
public static class AudioPrefsController
{
    public static float volumeMusicChallenge = 0.6f;
}
