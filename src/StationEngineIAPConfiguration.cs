/*
 * Inspector-set purchase options: enable and debug switches, a Google Play key, and name and SKU
 * arrays for regular products and offers.
 */
using UnityEngine;

public class StationEngineIAPConfiguration : MonoBehaviour {

	[Header("IAPs")]
	public bool enableIAP = true;

    public bool debugIAP = false;

    public string pubKeyGooglePlay = string.Empty;
	
	public string[] nameIAP;
    public string[] skuIAP;

    [Header("Offer IAPs")]
    public string[] offerName;
    public string[] offerSku;
}
