/*
 * Inspector-set title and body text used for sharing.
 */
using UnityEngine;

public class StationEngineShareConfiguration : MonoBehaviour {

	[Header("SHARE")]
	public string titleShare = "This is the share title";
	public string bodyShare = "This is the share body";

}
