/*
 * Loads default values from a JSON resource, registers them with Firebase Remote Config, and
 * starts a fetch whose continuation activates the results and copies a few into
 * ConfigPrefsController. Initialize must run first: it sets status to INITIALIZING, and the
 * continuation acts only in that state, ending in INITIALIZED or ERROR. Every typed getter reads
 * through GetValue, so it returns fetched values once activated and the registered defaults before
 * that.
 */
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;

public class StationEngineRemoteConfigRetriever : AbstractStationEngineComponent {

    private const string LOCAL_JSON_FILENAME = "Data/RemoteConfigDefaults";

    private const string EXPERIMENT_ID_USER_PROPERTY = "Experiment_id";
    private const string EXPERIMENT_ID_KEY = "experiment_id";

    private const string OFFER_DURATION = "offer_duration";
    private const string OFFER_WAVES = "offer_waves";
    private const string OFFER_START = "offer_start";

    private const string UNLOCK_HERO = "unlock_hero";

    Dictionary<string, object> defaultRemoteValues;
    ConfigSettings settings;

    public void Initialize(StationEngine stationEngine, bool isDebugEnabled) {

        status = ComponentStatus.INITIALIZING;

        this.stationEngine = stationEngine;

        TryLogDebugInfo("FIREBASE REMOTE CONFIG - Initializing");

        this.defaultRemoteValues = new Dictionary<string, object>();
        // The defaults go into a fresh dictionary before SetDefaults below, so calling Initialize
        // again does not collide with keys from an earlier call.
        GetLocalDefaultValues(LOCAL_JSON_FILENAME);

        //Remote
        this.settings = FirebaseRemoteConfig.Settings;
        settings.IsDeveloperMode = isDebugEnabled;
        this.debugEnabled = isDebugEnabled;

        TimeSpan cacheSpan = new TimeSpan(6, 0, 0);  //cache for six hours to prevent too many requests
        FirebaseRemoteConfig.SetDefaults(defaultRemoteValues);

        // In developer mode the fetch uses no cache and always asks the server; otherwise results
        // up to six hours old are reused.
        FirebaseRemoteConfig.FetchAsync(settings.IsDeveloperMode ? TimeSpan.Zero : cacheSpan)
          .ContinueWith(ContinueFirebaseRemote);
    }

    private void GetLocalDefaultValues(string fileName) {
        TextAsset textFile = Resources.Load<TextAsset>(fileName);
        if (textFile != null) {

            JSONObject jsonObject = new JSONObject(textFile.text);
            for (int i = 0; i < jsonObject.keys.Count; i++) {
                string key = jsonObject.keys[i];
                JSONObject getObj = jsonObject.list[i];
                // Numbers and bools keep their type, and any other kind of value is stored as its
                // str field; a key repeated in the file makes Dictionary.Add throw.
                if (getObj.IsNumber) {
                    this.defaultRemoteValues.Add(key, getObj.n);
                } else if (getObj.IsBool) {
                    this.defaultRemoteValues.Add(key, getObj.b);
                } else {
                    this.defaultRemoteValues.Add(key, getObj.str);
                }
            }
        } else {
            // With no file the dictionary stays empty and is still registered as the defaults.
            TryLogDebugError("Local game balance JSON file not resources with name: " + fileName);
        }
    }

    public int GetInteger(string key) {
        // Narrows the long to int; outside the int range the value wraps in an unchecked context,
        // e.g. 2147483648 becomes -2147483648.
        return (int)GetLongInteger(key);
    }

    public long GetLongInteger(string key) {
        return GetValue(key).LongValue;
    }

    public float GetFloat(string key) {
        return (float)GetValue(key).DoubleValue;
    }

    public double GetDouble(string key) {
        return GetValue(key).DoubleValue;
    }

    public bool GetBool(string key) {
        return GetValue(key).BooleanValue;
    }

    public string GetString(string key) {
        return GetValue(key).StringValue;
    }

    private ConfigValue GetValue(string key) {
        ConfigValue value = FirebaseRemoteConfig.GetValue(key);

        TryLogDebugInfo("FIREBASE REMOTE CONFIG - Got key: " + key + " ; value: " + value.StringValue);

        return value;
    }

    void ContinueFirebaseRemote(Task fetchTask) {

        // A continuation arriving after status has left INITIALIZING does nothing.
        if (status == ComponentStatus.INITIALIZING) {

            // Canceled and faulted are tested before IsCompleted because IsCompleted is also true
            // for both. On failure SetRemoteValues is skipped, so ConfigPrefsController keeps its
            // earlier values.
            if (fetchTask.IsCanceled) {
                TryLogDebugInfo("FIREBASE REMOTE CONFIG - Fetch canceled : " + FirebaseRemoteConfig.Info.LastFetchFailureReason);
                status = ComponentStatus.ERROR;

            } else if (fetchTask.IsFaulted) {
                TryLogDebugInfo("FIREBASE REMOTE CONFIG - Fetch encountered an error: " + FirebaseRemoteConfig.Info.LastFetchFailureReason);
                status = ComponentStatus.ERROR;

            } else if (fetchTask.IsCompleted) {

                TryLogDebugInfo("FIREBASE REMOTE CONFIG - Fetch completed successfully!");
                // Activation must come before the reads below, or they would return the values
                // that were active before this fetch.
                FirebaseRemoteConfig.ActivateFetched();

                //Get experiment id
                string experimentID = GetString(EXPERIMENT_ID_KEY);
                TryLogDebugInfo("FIREBASE REMOTE CONFIG - Experiment ID: " + experimentID);

                // Set user property in Firebase
                StationEngineFirebase.SetUserProp(EXPERIMENT_ID_USER_PROPERTY, experimentID);

                // Set local remote values
                SetRemoteValues();

                status = ComponentStatus.INITIALIZED;

            }
        }
    }

    /// <summary>
    /// Copies four keys into static ConfigPrefsController fields: offer_duration as a float, the
    /// others through GetInteger.
    /// </summary>
    private void SetRemoteValues() {
        ConfigPrefsController.offerDuration = GetFloat(OFFER_DURATION);
        ConfigPrefsController.offerWaveFlag = GetInteger(OFFER_WAVES);
        ConfigPrefsController.offerMinWave = GetInteger(OFFER_START);

        ConfigPrefsController.heroTutorialWaveUnlock = GetInteger(UNLOCK_HERO);
    }
}
