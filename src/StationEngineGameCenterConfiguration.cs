/*
 * Inspector-set Game Center options: enable and debug switches plus lists of leaderboard and
 * achievement IDs.
 */
using UnityEngine;
using System.Collections.Generic;

public class StationEngineGameCenterConfiguration : MonoBehaviour {

	[Header("GAME CENTER")]
	public bool enableGameCenter = true;
	public bool debugGameCenter = false;

	public List<string> leaderboardID = new List<string>();
	public List<string> achievementsID = new List<string>();
}
