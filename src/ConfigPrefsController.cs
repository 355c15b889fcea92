/// <summary>
/// Game balance values. The remote ones are overwritten by StationEngineRemoteConfigRetriever
/// after a successful fetch.
/// </summary>
public static class ConfigPrefsController {

	//Remote
	public static float offerDuration = 24f;
	public static int offerWaveFlag = 5;
	public static int offerMinWave = 10;
	public static int heroTutorialWaveUnlock = 8;
}
