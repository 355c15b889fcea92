using UnityEngine;

/// <summary>
/// Base of the engine's components: their status, the engine that started them, and debug logs
/// that are written only while debugEnabled.
/// </summary>
public abstract class AbstractStationEngineComponent : MonoBehaviour {

	public ComponentStatus status;
	public StationEngine stationEngine;
	public bool debugEnabled;

	protected void TryLogDebugInfo(string message) {
		if (debugEnabled) {
			Debug.Log(message);
		}
	}

	protected void TryLogDebugError(string message) {
		if (debugEnabled) {
			Debug.LogError(message);
		}
	}
}
