/*
 * Exercises the tavern challenge window through xUnit tests that drive the game from code. Each
 * test starts a new game, loads the main scene and sets TavernController counters directly. It
 * then opens the window and presses its buttons, or advances time and simulated input. Finally it
 * checks the window's widgets, the controller's counters and the stored player data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TavernUIControllerTests
{
    readonly TavernController tavern;
    readonly UIController ui;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh game and scene from
    /// here.
    /// </summary>
    public TavernUIControllerTests()
    {
        TavernControllerTests.NewGame();
        tavern = Program.LoadMainScene();
        ui = Object.FindObjectOfType<UIController>();
    }

    [Fact]
    public void TheWindowShowsTheRunningChallengeThenPlaysItOnceItsGoalIsMet()
    {
        // These counters select the running challenge, and the test expects its faction to come
        // from wave config 9.
        tavern.weekliesCompleted = 1;
        tavern.dailiesCompleted = 2;
        TavernUIController window = Program.OpenWindow();

        Assert.Equal("Survive 3 waves in regular battles", window.challengeText.text);
        Assert.True(window.challengeProgressBar.activeSelf);
        Assert.False(window.playButton.activeSelf);
        Faction faction = Resources.Load<ChallengeWaveConfig>("Challenge/WaveConfig/ChallengeWaveConfig_9").faction;
        // Flag sprites are indexed by faction value minus one.
        Assert.Same(window.factionFlagSprite[(int)faction - 1], window.factionFlagImage.sprite);
        Assert.Same(window.heroSilhoutte[1], window.heroSilhoutteImage.sprite);

        // Three waves meet the "Survive 3 waves" goal, so the refresh below should reveal the play
        // button.
        tavern.challengeSelected.AddProgress(3);
        window.UpdateWindow();
        Assert.True(window.playButton.activeSelf);

        window.PlayButton();
        // The scene change is only visible after a frame has run.
        StandInPlayer.Frame(Program.FrameTime);
        Assert.Equal("DailyMissionScene", SceneManager.GetActiveScene().name);
        AudioSource music = Object.FindObjectOfType<MusicController>().audioSource;
        Assert.Equal(("Track3", AudioPrefsController.volumeMusicChallenge), (music.clip.name, music.volume));
    }

    [Fact]
    public void AClaimedDayOpensItsChestAddsItsGemsAndCountsDownToTheNextMission()
    {
        tavern.hasWonDaily = 1;
        tavern.challengesCompleted = 1;
        TavernUIController window = Program.OpenWindow();
        Assert.True(window.claimButtonParentObject.activeSelf && window.claimRewardButton.interactable);
        Assert.True(window.rewardGlow[0].activeSelf);

        window.ClaimRewardButton();
        // Claiming updates the counters and restarts the 60 second timer at once, but the gems are
        // checked only after the wait below.
        Assert.Equal((1, 1, 60f), (tavern.hasClaimedReward, tavern.dailiesCompleted, tavern.tavernTimer.currentValue));

        Program.Wait(1f);
        Assert.Equal(tavern.CalculateGemReward(0), PlayerPrefsController.playerGems);
        Assert.Equal(PlayerPrefsController.playerGems.ToString(), ui.gemsText.text);
        Assert.Same(window.rewardChestsOpen, window.rewardChestsImage[0].sprite);
        Assert.Equal("Next mission in", window.descriptionText.text);
        // One second into the 60 second timer, the countdown reads from 00:00:50 to 00:00:59.
        Assert.Matches("^00:00:5[0-9]$", window.challengeText.text);

        window.CloseButton();
        // With challengesCompleted at 2, the second claim pays reward index 1, so the total is
        // reward 0 plus reward 1.
        tavern.hasClaimedReward = 0;
        tavern.challengesCompleted = 2;
        window = Program.OpenWindow();
        window.ClaimRewardButton();
        // The window is closed before the wait, so the gems must arrive even without it.
        window.CloseButton();
        Program.Wait(1f);
        Assert.Equal(tavern.CalculateGemReward(0) + tavern.CalculateGemReward(1), PlayerPrefsController.playerGems);
    }

    [Fact]
    public void TheLastDayOfAWeekUnlocksItsHeroAndStartsTheNextWeekAndTheLastWeekClosesTheWindow()
    {
        tavern.hasWonDaily = 1;
        // One day short of a full week, this claim completes the week: the weekly count rises, the
        // other counts reset and no gems are added.
        tavern.dailiesCompleted = tavern.challengesCompleted = ConfigPrefsController.maxAmountOfDailies - 1;
        TavernUIController window = Program.OpenWindow();

        window.ClaimRewardButton();
        Program.Wait(0.2f);
        Assert.Equal((1, 0, 0, 0), (tavern.weekliesCompleted, tavern.dailiesCompleted, tavern.challengesCompleted, PlayerPrefsController.playerGems));
        Assert.Equal(1, PlayerPrefsController.heroeLvl[5]);

        // On the last week, claiming destroys the window, and Unity's == null reports the
        // destroyed object as null.
        tavern.weekliesCompleted = ConfigPrefsController.maxAmountOfWeeklies - 1;
        tavern.dailiesCompleted = ConfigPrefsController.maxAmountOfDailies - 1;
        window.ClaimRewardButton();
        Program.Wait(0.2f);
        Assert.True(window == null);
        Assert.True(ui.hud.activeSelf);
        Assert.False(ui.tavernIcon.activeSelf);
    }

    [Fact]
    public void EscapeClosesOnlyAfterTutorialStep27AndTheTickTogglesReminders()
    {
        tavern.hasNewMission = 1;
        TavernUIController window = Program.OpenWindow();
        window.TickNotification();
        Assert.Equal(0, tavern.tavernNotification);
        Assert.False(window.notificationTick.enabled);

        // While tutorial step 27 is unfinished, Escape must leave the window open.
        PlayerPrefsController.tutorialSteps[27] = false;
        StandInPlayer.Press(KeyCode.Escape);
        StandInPlayer.Frame(Program.FrameTime);
        Assert.True(window != null);

        PlayerPrefsController.tutorialSteps[27] = true;
        StandInPlayer.Press(KeyCode.Escape);
        StandInPlayer.Frame(Program.FrameTime);
        Assert.True(window == null);
        Assert.True(ui.hud.activeSelf);
        // Closing also clears the new mission flag and hides the icon's notification mark.
        Assert.Equal(0, tavern.hasNewMission);
        Assert.False(ui.tavernIcon.GetComponent<TavernUIIcon>().notificationMark.activeSelf);
    }
}
