/*
 * Inspector-set enable and debug switches for rate server retrieval, plus the server URL string.
 */
using UnityEngine;

public class StationEngineRateServerConfiguration : MonoBehaviour {

	[Header("RATE SERVER")]
	public bool enableRateServerRetriever = true;
	public bool debugRateServerRetriever = false;

	public string rateServer = "http://www.rates.example/studio/ow.aspx?uid=36";
}
