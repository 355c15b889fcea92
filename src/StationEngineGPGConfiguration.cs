/*
 * Inspector-set Google Play Games options: switches for the service, silent sign-in, debug output
 * and cloud saving, plus leaderboard and achievement ID lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class StationEngineGPGConfiguration : MonoBehaviour {

	[Header("GOOGLE PLAY GAMES")]
	public bool enableGooglePlayGames = true;
	public bool googlePlayGamesSilentLogIn = true;
	public bool debugGooglePlayGames = false;
	public List<string> leaderboardID = new List<string>();
	public List<string> achievementsID = new List<string>();
	public bool enableCloudSaving = true;

}
