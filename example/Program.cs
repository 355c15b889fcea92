// The console host: it builds what the game's scenes would hold, with blank placeholders for art
// and layout, and runs the stand-in engine's frames of 1/30 s.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    public static void Main()
    {
        LogoSceneBehaviour logo = BuildLogoScene();
        float seconds = RunUntilScene("SplashScene");
        Console.WriteLine($"SplashScene after {seconds:0.00} s; logo {logo.logoImage.color}, text {logo.textImage.color}");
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
}
