// The console host: it builds what the game's scenes would hold, with blank placeholders for art
// and layout, runs the stand-in engine's frames of 1/30 s, and then takes commands from standard
// input, one a line, each followed by a status line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    /// <summary>
    /// Null until the first open command, then the latest window. Placeholder parents its new
    /// objects under it, and Run and Status read it, which is why those commands test it first.
    /// </summary>
    static TavernUIController window;

    public static void Main()
    {
        // Built first so that the frames run by RunUntilScene call StationEngine.Start, which
        // starts the remote config fetch that WaitForFetch then waits on.
        GameObject engine = BuildEngine();
        LogoSceneBehaviour logo = BuildLogoScene();
        float seconds = RunUntilScene("SplashScene");
        Console.WriteLine($"SplashScene after {seconds:0.00} s; logo {logo.logoImage.color}, text {logo.textImage.color}");

        // ConfigPrefsController keeps its defaults unless the fetch succeeded; the printed status
        // can still be INITIALIZING if WaitForFetch's 5 s ran out.
        var remoteConfig = WaitForFetch(engine.GetComponent<StationEngineRemoteConfigRetriever>());
        Console.WriteLine($"Remote config {remoteConfig.status}: offerDuration {ConfigPrefsController.offerDuration}, offerWaveFlag {ConfigPrefsController.offerWaveFlag}, " +
            $"offerMinWave {ConfigPrefsController.offerMinWave}, heroTutorialWaveUnlock {ConfigPrefsController.heroTutorialWaveUnlock}");
        LoadMainScene();
        Console.WriteLine(Status());

        string line;
        // Stops at end of input or on quit; every other line, unknown ones included, is followed
        // by a status line.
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
        // Each controller gets its own AudioSource by direct assignment, since the engine object
        // holds two. Clips are named in SfxUI's declared order, so clips[(int)SfxUI.ClickBuy] is
        // the clip named ClickBuy.
        var sfx = engine.AddComponent<SfxUIController>();
        sfx.audioSource = engine.AddComponent<AudioSource>();
        sfx.clips = Enum.GetNames(typeof(SfxUI)).Select(name => new AudioClip { name = name }).ToArray();
        var music = engine.AddComponent<MusicController>();
        music.audioSource = engine.AddComponent<AudioSource>();
        // Four tracks, so ChangeTrack takes indices 0 to 3.
        music.tracks = Enumerable.Range(0, 4).Select(track => new AudioClip { name = "Track" + track }).ToArray();
        return engine;
    }

    /// <summary>The fetch goes on beside the frames: waits until it has ended.</summary>
    public static StationEngineRemoteConfigRetriever WaitForFetch(StationEngineRemoteConfigRetriever remoteConfig)
    {
        // No frames run while spinning, so only work outside the frame loop can end the fetch;
        // after 5000 ms it returns even if the status is still INITIALIZING.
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
        // The object stays inactive while it is filled, because StationTimer's Awake calls
        // Restart, which reads configuration.time. Awake must therefore wait until activation,
        // after the configuration and the tavern's fields are set.
        tavernObject.SetActive(false);
        var timer = tavernObject.AddComponent<StationTimer>();
        // A 60 s countdown on unscaled time; "wait 60" runs 1800 frames.
        timer.configuration = new StationTimerConfiguration { time = 60 };
        var tavern = tavernObject.AddComponent<TavernController>();
        tavern.tavernTimer = timer;
        // These need 3, 5 and 8 waves and can be set from player wave 0, 5 and 10, so at wave 7
        // only the first two pass CheckCanBeSet. All three share the one saved progress value
        // under savedValueKey.
        tavern.challenges = new[] { Condition(tavernObject, 3, 0), Condition(tavernObject, 5, 5), Condition(tavernObject, 8, 10) };
        tavernObject.SetActive(true);

        // UIController's Start reads gemsText and tavernIcon, so both are assigned before the
        // frame below runs it.
        var ui = new GameObject("UI").AddComponent<UIController>();
        ui.hud = new GameObject("HUD");
        ui.gemsText = new GameObject("Gems").AddComponent<Text>();
        var icon = new GameObject("TavernIcon").AddComponent<TavernUIIcon>();
        icon.transform.parent = ui.hud.transform;
        icon.notificationMark = new GameObject("NotificationMark");
        ui.tavernIcon = icon.gameObject;
        StandInPlayer.Frame(FrameTime);
        // The injector keeps returning its registered tavern while that object is alive, so after
        // a reload this can be an earlier tavern rather than the one just built.
        return StationInjector.the.InjectInstance<TavernController>();
    }

    /// <summary>
    /// The tavern icon's button: hides the HUD and opens a new window, each of its fields a blank
    /// placeholder, with as many glows and slots as days in a week, and a chest, reward and gem label
    /// for each day but the last.
    /// </summary>
    public static TavernUIController OpenWindow()
    {
        UnityEngine.Object.FindObjectOfType<UIController>().hud.SetActive(false);
        window = new GameObject("TavernWindow").AddComponent<TavernUIController>();
        foreach (FieldInfo field in typeof(TavernUIController).GetFields())
        {
            // An array field is judged by its element type. Only Unity objects, or arrays of them,
            // are filled, so strings and numbers keep their values.
            Type type = field.FieldType.GetElementType() ?? field.FieldType;
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type)) continue;
            if (!field.FieldType.IsArray)
            {
                field.SetValue(window, Placeholder(type, field.Name));
                continue;
            }
            int days = ConfigPrefsController.maxAmountOfDailies;
            // An array the window already holds is kept, and only its entries are replaced. With
            // maxAmountOfDailies 7, a field named with Glow or Slots gets 7 entries and any other
            // array gets 6, one for each of dailiesGemBaseReward's six values.
            var array = (Array)field.GetValue(window) ?? Array.CreateInstance(type, field.Name.Contains("Glow") || field.Name.Contains("Slots") ? days : days - 1);
            for (int i = 0; i < array.Length; i++) array.SetValue(Placeholder(type, field.Name + i), i);
            field.SetValue(window, array);
        }
        window.Initialize();
        return window;
    }

    static UnityEngine.Object Placeholder(Type type, string name)
    {
        // A Sprite is made on its own. Anything else gets a new child of the window, returned as
        // the object itself, as its transform for a RectTransform, or as a new component of the
        // asked type.
        if (type == typeof(Sprite)) return new Sprite { name = name };
        var placeholder = new GameObject(name);
        placeholder.transform.parent = window.transform;
        return type == typeof(GameObject) ? placeholder : type == typeof(RectTransform) ? placeholder.transform : placeholder.AddComponent(type);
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
        // Counts whole frames, so the result is a multiple of 1/30 s, and 0 when the scene is
        // already active.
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
        // Rounds to whole frames: 2.5 s gives 75 frames and 0.01 s gives none.
        for (int frame = 0; frame < Math.Round(seconds / FrameTime); frame++)
        {
            StandInPlayer.Frame(FrameTime);
        }
    }

    /// <summary>Carries out one command in a frame; false for quit.</summary>
    public static bool Run(string line)
    {
        // Splits at the first space only, so "warn low on gems" keeps "low on gems" whole. An
        // empty line gives an unknown command and the help text.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        TavernController tavern = StationInjector.the.InjectInstance<TavernController>();
        switch (words[0])
        {
            // Parsed with the invariant culture, so "1.5" works in any locale. Text that is not a
            // number throws, and nothing in this class catches it.
            case "wait": Wait(float.Parse(argument, CultureInfo.InvariantCulture)); break;
            case "warn": Debug.LogWarning(argument); break;
            case "error": Debug.LogError(argument); break;
            // Adds to the single saved value that all conditions share. Once it reaches
            // valueNeeded, the condition stops running and dispatches onCompleted once: with
            // valueNeeded 3, "progress 2" twice gives 4 and completes on the second.
            case "progress": tavern.challengeSelected.AddProgress(int.Parse(argument)); break;
            case "win":
                tavern.hasWonDaily = 1;
                tavern.challengesCompleted += 1;
                LoadMainScene();
                break;
            case "open": OpenWindow(); break;
            case "claim": if (window != null && window.claimButtonParentObject.activeSelf && window.claimRewardButton.interactable) window.ClaimRewardButton(); break;
            case "play": if (window != null && window.playButton.activeSelf) window.PlayButton(); break;
            case "tick": window?.TickNotification(); break;
            case "close": window?.CloseButton(); break;
            case "escape": StandInPlayer.Press(KeyCode.Escape); break;
            case "quit": return false;
            default: Console.WriteLine("Commands: wait SECONDS, open, claim, play, tick, close, escape, progress N, win, warn TEXT, error TEXT, quit"); break;
        }
        // Every command but quit ends with one frame, so its effects show in the status line that
        // follows.
        StandInPlayer.Frame(FrameTime);
        return true;
    }

    public static string Status()
    {
        TavernController tavern = StationInjector.the.InjectInstance<TavernController>();
        UIController ui = UnityEngine.Object.FindObjectOfType<UIController>();
        TavernUIIcon icon = ui?.tavernIcon.GetComponent<TavernUIIcon>();
        // A chest counts as open when its sprite is rewardChestsOpen; a slot counts when its fill
        // image is enabled.
        string windowStatus = window == null ? "no window" : $"window \"{window.descriptionText.text}\" \"{window.challengeText.text}\", play {window.playButton.activeSelf}, " +
            $"claim {window.claimButtonParentObject.activeSelf && window.claimRewardButton.interactable}, tick {window.notificationTick.enabled}, " +
            $"chests open {window.rewardChestsImage.Count(chest => chest.sprite == window.rewardChestsOpen)}, slots {window.challengeSlotsFill.Count(slot => slot.enabled)}, " +
            $"gems {string.Join("/", window.gemRewardText.Select(text => text.text))}, hero {window.heroSilhoutteImage.sprite.name}, flag {window.factionFlagImage.sprite.name}";
        // Progress is read straight from PlayerPrefs, the value every condition shares. When no
        // UIUnlockCharacter is found, the last part is null and adds nothing.
        return $"[scene {SceneManager.GetActiveScene().name}] gems {ui?.gemsText.text} (saved {PlayerPrefsController.playerGems}), HUD {ui?.hud.activeSelf} | tavern open {tavern.CheckCondition()}, " +
            $"challenge {tavern.currentChallenge} at {PlayerPrefs.GetInt(AbstractChallengeCondition.savedValueKey)}/{tavern.challengeSelected?.GetValueNeeded()}, " +
            $"won {tavern.hasWonDaily}, claimed {tavern.hasClaimedReward}, new mission {tavern.hasNewMission}, dailies {tavern.dailiesCompleted}, " +
            $"challenges {tavern.challengesCompleted}, weeklies {tavern.weekliesCompleted}, timer {tavern.tavernTimer.currentValue:0} s | " +
            $"icon {ui?.tavernIcon.activeSelf}, mark {icon?.notificationMark.activeSelf} | {windowStatus}" +
            $"{UnityEngine.Object.FindObjectOfType<UIUnlockCharacter>()?.GetComponent<Text>().text.Insert(0, " | unlocked ")}";
    }
}
