using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineComponentTests
{
    /// <summary>
    /// Throws from Update so that StandInPlayer.Send logs it with LogType.Exception, as the player
    /// loop does for any exception a script throws.
    /// </summary>
    class Thrower : MonoBehaviour
    {
        void Update() => throw new InvalidOperationException("broken");
    }

    GameObject engine;

    StationEngineRemoteConfigRetriever StartEngine(string remoteValues)
    {
        // A null remoteValues clears REMOTE_CONFIG_FILE; the failed-fetch test relies on this to
        // get the ERROR status.
        string file = remoteValues == null ? null : Path.GetTempFileName();
        if (file != null) File.WriteAllText(file, remoteValues);
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", file);
        StandInPlayer.Reset();
        engine = Program.BuildEngine();
        StandInPlayer.Frame(Program.FrameTime);
        return Program.WaitForFetch(engine.GetComponent<StationEngineRemoteConfigRetriever>());
    }

    static string[] Reports(Action log)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { log(); } finally { Console.SetOut(console); }
        // Debug.Write echoes every message to the console as well, so only the lines beginning
        // "Raygun report" are counted as reports.
        return output.ToString().Split('\n').Where(line => line.StartsWith("Raygun report")).ToArray();
    }

    [Fact]
    public void WarningsErrorsAndExceptionsAreReportedWithTypeAndPlatformButLogsAreNot()
    {
        StartEngine(null);
        string[] reports = Reports(() =>
        {
            Debug.Log("plain");
            Debug.LogWarning("warned");
            Debug.LogError("failed");
            new GameObject().AddComponent<Thrower>();
            StandInPlayer.Frame(Program.FrameTime);
        });

        // Substring(14, ...) drops "Raygun report " (14 characters) and everything from " (user",
        // leaving "[tags] message"; Debug.Log produces no entry at all.
        Assert.Equal(new[] { "[Warning, Unknown] warned", "[Error, Unknown] failed", "[Exception, Unknown] InvalidOperationException: broken" },
            reports.Select(r => r.Substring(14, r.IndexOf(" (user") - 14)));
        Assert.Contains($"(user {SystemInfo.deviceUniqueIdentifier}, anonymous True", reports[0]);
    }

    [Fact]
    public void ReportsOncePerStackTraceDropsJsonWarningsAndTrimsPlayGamesWarnings()
    {
        StartEngine(null);
        string[] reports = Reports(() =>
        {
            // Both warnings come from the same line inside the loop, so they share a stack trace,
            // and only the first one is reported.
            for (int i = 0; i < 2; i++) Debug.LogWarning("repeated");
            Debug.LogWarning("improper JSON formatting: {");
            Debug.LogWarning("!!! [Play Games Plugin DLL] 10:00 WARNING: slow");
            Debug.LogWarning("*** [Play Games Plugin DLL] 10:00 ERROR: down");
        });

        Assert.Equal(3, reports.Length);
        Assert.Contains("] repeated (", reports[0]);
        // The leading "!!!" or "***" and the time of day are removed from the reported text, while
        // the JSON warning gives no report, which leaves 3 in all.
        Assert.Contains("] [Play Games Plugin DLL] WARNING: slow (", reports[1]);
        Assert.Contains("] [Play Games Plugin DLL] ERROR: down (", reports[2]);
    }

    [Fact]
    public void FetchedValuesAreActivatedIntoConfigPrefs()
    {
        StationEngineRemoteConfigRetriever remoteConfig = StartEngine("{\"experiment_id\": \"b\", \"offer_duration\": 12.5, \"offer_waves\": 3, \"offer_start\": 7}");

        Assert.Equal(ComponentStatus.INITIALIZED, remoteConfig.status);
        Assert.Equal((12.5f, 3, 7, 8), (ConfigPrefsController.offerDuration, ConfigPrefsController.offerWaveFlag,
            ConfigPrefsController.offerMinWave, ConfigPrefsController.heroTutorialWaveUnlock));
        Assert.Equal("b", remoteConfig.GetString("experiment_id"));
    }

    [Fact]
    public void FailedFetchKeepsConfigPrefsWhileGettersAnswerTheLocalDefaults()
    {
        // This is set to a value that no config gives, so a -1 still there afterwards shows that
        // the failed fetch wrote nothing.
        ConfigPrefsController.heroTutorialWaveUnlock = -1;

        StationEngineRemoteConfigRetriever remoteConfig = StartEngine(null);

        Assert.Equal(ComponentStatus.ERROR, remoteConfig.status);
        Assert.Equal(-1, ConfigPrefsController.heroTutorialWaveUnlock);
        Assert.Equal(8, remoteConfig.GetInteger("unlock_hero"));
    }

    [Fact]
    public void OutsideDeveloperModeAFetchWithinSixHoursReusesTheLastOne()
    {
        StationEngineRemoteConfigRetriever remoteConfig = StartEngine("{\"offer_waves\": 3}");
        // The file changes between fetches, so the value a fetch returns shows whether that fetch
        // read the file again.
        File.WriteAllText(Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE"), "{\"offer_waves\": 4}");

        // Passing false, a fetch within six hours reuses the last values, so 3 is still returned;
        // passing true fetches again and sees 4.
        remoteConfig.Initialize(engine.GetComponent<StationEngine>(), false);
        Assert.Equal(3, Program.WaitForFetch(remoteConfig).GetInteger("offer_waves"));

        remoteConfig.Initialize(engine.GetComponent<StationEngine>(), true);
        Assert.Equal(4, Program.WaitForFetch(remoteConfig).GetInteger("offer_waves"));
    }
}
