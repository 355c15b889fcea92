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

	//Tavern
	public static int maxAmountOfDailies = 7;
	public static int maxAmountOfWeeklies = 3;
	public static int[] tavernWallUnlockCondition = { 1 };
	public static int[] dailiesGemBaseReward = { 5, 5, 10, 10, 15, 20 };
	public static int dailiesGemMinModifier = 5;
	public static int dailiesGemMaxModifier = 10;
}
