// The console host: it builds what the game's scenes would hold, with blank placeholders for art
// and layout, runs the stand-in engine's frames of 1/30 s, and then takes commands from standard
// input, one a line, each followed by a status line.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    public static void Main()
    {
        GameObject engine = BuildEngine();
        LogoSceneBehaviour logo = BuildLogoScene();
        float seconds = RunUntilScene("SplashScene");
        Console.WriteLine($"SplashScene after {seconds:0.00} s; logo {logo.logoImage.color}, text {logo.textImage.color}");

        var remoteConfig = WaitForFetch(engine.GetComponent<StationEngineRemoteConfigRetriever>());
        Console.WriteLine($"Remote config {remoteConfig.status}: offerDuration {ConfigPrefsController.offerDuration}, offerWaveFlag {ConfigPrefsController.offerWaveFlag}, " +
            $"offerMinWave {ConfigPrefsController.offerMinWave}, heroTutorialWaveUnlock {ConfigPrefsController.heroTutorialWaveUnlock}");
        LoadMainScene();
        Console.WriteLine(Status());

        string line;
        while ((line = Console.ReadLine()) != null && Run(line))
        {
            Console.WriteLine(Status());
        }
        Application.Quit();
    }

    /// <summary>The engine object, which StationEngine keeps across scenes.</summary>
    public static GameObject BuildEngine()
    {
        var engine = new GameObject("StationEngine");
        engine.AddComponent<StationEngine>();
        engine.AddComponent<StationEngineCrashlytics>();
        engine.AddComponent<StationEngineRemoteConfigRetriever>();
        engine.AddComponent<StationEngineGPGConfiguration>();
        engine.AddComponent<StationEngineGameCenterConfiguration>();
        engine.AddComponent<StationEngineIAPConfiguration>();
        engine.AddComponent<StationEngineRateServerConfiguration>();
        engine.AddComponent<StationEngineShareConfiguration>();
        engine.AddComponent<StationTimeManager>();
        engine.AddComponent<StationEngineLocalNotifications>();
        return engine;
    }

    /// <summary>The fetch goes on beside the frames: waits until it has ended.</summary>
    public static StationEngineRemoteConfigRetriever WaitForFetch(StationEngineRemoteConfigRetriever remoteConfig)
    {
        SpinWait.SpinUntil(() => remoteConfig.status != ComponentStatus.INITIALIZING, 5000);
        return remoteConfig;
    }

    /// <summary>
    /// Loads the main scene and builds it: the tavern with its timer and challenge conditions, and
    /// the HUD with the tavern icon. Returns the tavern that is kept across scenes.
    /// </summary>
    public static TavernController LoadMainScene()
    {
        AsyncOperation load = SceneManager.LoadSceneAsync("MainScene");
        while (!load.isDone)
        {
            StandInPlayer.Frame(FrameTime);
        }

        var tavernObject = new GameObject("Tavern");
        tavernObject.SetActive(false);
        var timer = tavernObject.AddComponent<StationTimer>();
        timer.configuration = new StationTimerConfiguration { time = 60 };
        var tavern = tavernObject.AddComponent<TavernController>();
        tavern.tavernTimer = timer;
        tavern.challenges = new[] { Condition(tavernObject, 3, 0), Condition(tavernObject, 5, 5), Condition(tavernObject, 8, 10) };
        tavernObject.SetActive(true);

        var hud = new GameObject("HUD");
        var icon = new GameObject("TavernIcon").AddComponent<TavernUIIcon>();
        icon.transform.parent = hud.transform;
        icon.notificationMark = new GameObject("NotificationMark");
        StandInPlayer.Frame(FrameTime);
        return StationInjector.the.InjectInstance<TavernController>();
    }

    static AbstractChallengeCondition Condition(GameObject tavernObject, int waves, int minimumWave)
    {
        var condition = tavernObject.AddComponent<RegularBattleWavesCondition>();
        condition.valueNeeded = waves;
        condition.minimumWave = minimumWave;
        condition.descriptionTerm = "TAVERN/condition_waves";
        return condition;
    }

    public static LogoSceneBehaviour BuildLogoScene()
    {
        var logo = new GameObject("Logo").AddComponent<LogoSceneBehaviour>();
        logo.logoImage = new GameObject("LogoImage").AddComponent<Image>();
        logo.textImage = new GameObject("TextImage").AddComponent<Image>();
        logo.logoSoundSource = new GameObject("LogoSound").AddComponent<AudioSource>();
        logo.logoSoundSource.clip = new AudioClip { name = "LogoJingle" };
        return logo;
    }

    /// <summary>Runs frames until the scene is active; returns the seconds that took.</summary>
    public static float RunUntilScene(string scene)
    {
        float seconds = 0f;
        while (SceneManager.GetActiveScene().name != scene)
        {
            StandInPlayer.Frame(FrameTime);
            seconds += FrameTime;
        }
        return seconds;
    }

    public static void Wait(float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds / FrameTime); frame++)
        {
            StandInPlayer.Frame(FrameTime);
        }
    }

    /// <summary>Carries out one command; false for quit.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        TavernController tavern = StationInjector.the.InjectInstance<TavernController>();
        switch (words[0])
        {
            case "wait": Wait(float.Parse(argument, CultureInfo.InvariantCulture)); break;
            case "warn": Debug.LogWarning(argument); break;
            case "error": Debug.LogError(argument); break;
            case "progress": tavern.challengeSelected.AddProgress(int.Parse(argument)); break;
            case "win":
                tavern.hasWonDaily = 1;
                tavern.challengesCompleted += 1;
                LoadMainScene();
                break;
            case "quit": return false;
            default: Console.WriteLine("Commands: wait SECONDS, progress N, win, warn TEXT, error TEXT, quit"); break;
        }
        return true;
    }

    public static string Status()
    {
        TavernController tavern = StationInjector.the.InjectInstance<TavernController>();
        return $"[scene {SceneManager.GetActiveScene().name}] gems {PlayerPrefsController.playerGems} | tavern open {tavern.CheckCondition()}, " +
            $"challenge {tavern.currentChallenge} at {PlayerPrefs.GetInt(AbstractChallengeCondition.savedValueKey)}/{tavern.challengeSelected?.GetValueNeeded()}, " +
            $"won {tavern.hasWonDaily}, claimed {tavern.hasClaimedReward}, new mission {tavern.hasNewMission}, dailies {tavern.dailiesCompleted}, " +
            $"challenges {tavern.challengesCompleted}, weeklies {tavern.weekliesCompleted}, timer {tavern.tavernTimer.currentValue:0} s | " +
            $"icon mark {UnityEngine.Object.FindObjectOfType<TavernUIIcon>().notificationMark.activeSelf}";
    }
}
