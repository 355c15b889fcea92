// Stand-in for the Firebase Remote Config and Analytics SDKs: only the calls that the game makes.
// The remote config server is the JSON file of values that REMOTE_CONFIG_FILE names; analytics
// prints the user property.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public class ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public enum FetchFailureReason { Invalid, Error }

    public class ConfigInfo
    {
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
        public double DoubleValue => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
        public long LongValue => (long)DoubleValue;
        public bool BooleanValue => StringValue == "1" || string.Equals(StringValue, "true", StringComparison.OrdinalIgnoreCase);
    }

    public static class FirebaseRemoteConfig
    {
        public static ConfigSettings Settings { get; } = new ConfigSettings();
        public static ConfigInfo Info { get; } = new ConfigInfo();
        static Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> active = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;
        static DateTime lastFetch;

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = values.ToDictionary(v => v.Key, v => Convert.ToString(v.Value, CultureInfo.InvariantCulture));
        }

        /// <summary>Reads the server's file, unless the last fetch is younger than cacheExpiration.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // Here the returned task is already finished or faulted when it comes back, while
            // Firebase's fetch completes later over the network.
            if (fetched != null && DateTime.Now - lastFetch < cacheExpiration) return Task.CompletedTask;
            try
            {
                fetched = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE")))
                    .ToDictionary(v => v.Key, v => v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : v.Value.GetRawText());
                lastFetch = DateTime.Now;
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                Info.LastFetchFailureReason = FetchFailureReason.Error;
                return Task.FromException(e);
            }
        }

        public static bool ActivateFetched()
        {
            // Always true in this stub; Firebase returns false when there is nothing new to
            // activate.
            active = fetched;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue { StringValue = active.TryGetValue(key, out string value) || defaults.TryGetValue(key, out value) ? value : "" };
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Prints the property instead of sending it to Firebase Analytics.
        /// </summary>
        public static void SetUserProperty(string name, string property) => Console.WriteLine($"Analytics user property {name} = {property}");
    }
}
