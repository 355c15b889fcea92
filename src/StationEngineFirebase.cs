/*
 * Passes one named user property straight to Firebase Analytics.
 */
using Firebase.Analytics;

public static class StationEngineFirebase {

	public static void SetUserProp(string name, string value) {
		FirebaseAnalytics.SetUserProperty(name, value);
	}
}
