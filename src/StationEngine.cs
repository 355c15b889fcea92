using UnityEngine;

/// <summary>
/// The engine object: kept across scenes, so its components (the crash reporter among them) live
/// for the whole run. It starts the remote config.
/// </summary>
public class StationEngine : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		GetComponent<StationEngineRemoteConfigRetriever>().Initialize(this, Debug.isDebugBuild);
	}
}
