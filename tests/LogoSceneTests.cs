using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LogoSceneTests
{
    [Fact]
    public void IntroChangesSceneAfterTheTextFadeAndDelayKeepingTheJingle()
    {
        StandInPlayer.Reset();
        LogoSceneBehaviour logo = Program.BuildLogoScene();

        float seconds = Program.RunUntilScene("SplashScene");

        // Logo fade and scale, then the text fade, then the delay, each after the frame that starts it.
        Assert.InRange(seconds, 2 * logo.fadeTime + logo.sceneChangeDelay, 2 * logo.fadeTime + logo.sceneChangeDelay + 0.2f);
        Assert.Equal(1f, logo.textImage.color.a);
        Assert.Equal(0.2f * (1f - 0.9f), logo.logoSoundSource.volume, 4);
        Assert.True(logo == null);
        Assert.True(logo.logoSoundSource != null);
    }
}
