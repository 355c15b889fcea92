using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class TavernControllerTests
{
    /// <summary>
    /// The pool is a private static field, so it is reached by reflection, which lets the tests
    /// read it and clear it.
    /// </summary>
    static IList Pool => (IList)typeof(TavernController).GetField("availableChallenges", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    static int SavedProgress => PlayerPrefs.GetInt(AbstractChallengeCondition.savedValueKey);

    public TavernControllerTests()
    {
        NewGame();
    }

    /// <summary>A new run with no save; the static pool of challenges is cleared too.</summary>
    internal static void NewGame()
    {
        StandInPlayer.Reset();
        PlayerPrefs.DeleteAll();
        // Being static, the pool outlives StandInPlayer.Reset; without clearing it, challenges
        // from an earlier test would stay in it.
        Pool.Clear();
        Program.BuildEngine();
    }

    [Fact]
    public void FirstStartRollsASettableChallengeAndReachingItsGoalMarksTheIcon()
    {
        PlayerPrefsController.playerWave = 5;
        TavernController tavern = Program.LoadMainScene();

        // At wave 5 only challenge 0 or 1 may be rolled, and the wave of the roll is recorded as
        // 5.
        Assert.Contains(tavern.currentChallenge, new[] { 0, 1 });
        Assert.Equal(5, tavern.currentChallengeWave);
        Assert.True(tavern.moveToIcon);

        tavern.moveToIcon = false;
        int completed = 0;
        tavern.challengeCompleted.AddCallback(() => completed++);
        // Adding exactly the value needed reaches the goal, which runs the completion callback
        // once and flags the icon again after it was cleared.
        tavern.challengeSelected.AddProgress(tavern.challengeSelected.GetValueNeeded());
        Assert.Equal(1, completed);
        Assert.True(tavern.moveToIcon);
    }

    [Fact]
    public void TheTavernIsOpenFromOneWallLevelBelowTheUnlockUntilEveryWeeklyIsDone()
    {
        TavernController tavern = Program.LoadMainScene();
        int unlock = ConfigPrefsController.tavernWallUnlockCondition[0];

        // Two levels below the unlock the tavern is closed, and one level below it is open; once
        // every weekly is completed it closes again.
        PlayerPrefsController.WallLvl = unlock - 2;
        Assert.False(tavern.CheckCondition());
        PlayerPrefsController.WallLvl = unlock - 1;
        Assert.True(tavern.CheckCondition());
        tavern.weekliesCompleted = ConfigPrefsController.maxAmountOfWeeklies;
        Assert.False(tavern.CheckCondition());
    }

    [Fact]
    public void AStoredChallengeIsRestoredUntilItIsWonClaimedAndCooledDown()
    {
        PlayerPrefsController.playerWave = 10;
        PlayerPrefs.SetInt(TavernController.currentChallengeKey, 2);
        // Saved progress 4 is restored as 0.5, which means challenge 2 needs 8 here.
        PlayerPrefs.SetInt(AbstractChallengeCondition.savedValueKey, 4);
        TavernController tavern = Program.LoadMainScene();

        Assert.Same(tavern.challenges[2], tavern.challengeSelected);
        Assert.Equal(0.5f, tavern.challengeSelected.GetProgress());
        Assert.True(tavern.challengeSelected.running);

        // While the challenge is won but unclaimed the saved progress of 4 is kept; once the
        // reward is claimed, both the progress and hasWonDaily go back to 0.
        tavern.hasWonDaily = 1;
        tavern.InitializeChallenge();
        Assert.Equal(4, SavedProgress);

        tavern.hasClaimedReward = 1;
        tavern.InitializeChallenge();
        Assert.Equal((0, 0), (SavedProgress, tavern.hasWonDaily));
    }

    [Fact]
    public void ALegacySaveRestoresChallengeZeroWithItsValuePastTheGoalOnceTheTimerHasFinished()
    {
        // The legacy key is deleted on load, and the game restores challenge 0 with its progress
        // at 0; when the key is set again, InitializeChallenge stores one past the goal.
        PlayerPrefs.SetInt(TavernController.LEGACY_currentChallengeKey, 2);
        PlayerPrefs.SetInt(AbstractChallengeCondition.savedValueKey, 2);
        TavernController tavern = Program.LoadMainScene();

        Assert.False(PlayerPrefs.HasKey(TavernController.LEGACY_currentChallengeKey));
        Assert.Equal((0, 0), (tavern.currentChallenge, SavedProgress));

        PlayerPrefs.SetInt(TavernController.LEGACY_currentChallengeKey, 2);
        tavern.InitializeChallenge();
        Assert.Equal(tavern.challenges[0].GetValueNeeded() + 1, SavedProgress);
    }

    [Fact]
    public void ThePoolKeepsAChallengeThatCanNoLongerBeSetOnlyWhileOneIsActive()
    {
        PlayerPrefsController.playerWave = 10;
        TavernController tavern = Program.LoadMainScene();

        // At wave 0 no challenge can be set, yet the pool still holds 3; once challengeActive is
        // 0, only challenge 0 remains in it.
        PlayerPrefsController.playerWave = 0;
        tavern.InitializeChallenge();
        Assert.Equal(3, Pool.Count);

        tavern.challengeActive = 0;
        tavern.InitializeChallenge();
        Assert.Equal(new[] { tavern.challenges[0] }, Pool);
    }

    [Fact]
    public void OnQuitAReminderIsScheduledOnlyWhileTheTimerCountsAndNotificationsAreOn()
    {
        TavernController tavern = Program.LoadMainScene();
        Program.LoadMainScene();
        var reminders = new List<string>();
        // Reminders are picked out of the log messages that begin with "LOCAL NOTIFICATION".
        Application.logMessageReceived += (message, stackTrace, type) => { if (message.StartsWith("LOCAL NOTIFICATION")) reminders.Add(message); };

        // The first Quit, with the timer not yet counting, schedules nothing; after Restart and
        // one frame of 1 s, the reminder is due in 60 - 1 = 59 s; with tavernNotification at 0,
        // the third Quit schedules nothing.
        Application.Quit();
        tavern.tavernTimer.Restart();
        StandInPlayer.Frame(1f);
        Application.Quit();
        tavern.tavernNotification = 0;
        Application.Quit();

        Assert.Equal(new[] { "LOCAL NOTIFICATION 1 - in 59 s, every 60 s: The tavern awaits / A new daily challenge is ready." }, reminders);
    }

    [Fact]
    public void GemsGrowEachWeekAndEachFinishedWeekUnlocksItsHero()
    {
        TavernController tavern = Program.LoadMainScene();
        int baseGems = ConfigPrefsController.dailiesGemBaseReward[2];
        var gems = new List<int>();
        for (int week = 0; week <= 3; week++)
        {
            tavern.weekliesCompleted = week;
            gems.Add(tavern.CalculateGemReward(2));
        }
        // For difficulty 2, week 0 pays the base, week 1 adds the minimum modifier, week 2 adds
        // the maximum modifier, and week 3 pays 0.
        Assert.Equal(new[] { baseGems, baseGems + ConfigPrefsController.dailiesGemMinModifier, baseGems + ConfigPrefsController.dailiesGemMaxModifier, 0 }, gems);

        tavern.weekliesCompleted = 0;
        // Three dailies done still pays the base, but the reward drops to 0 once the maximum
        // number of dailies is reached.
        tavern.dailiesCompleted = 3;
        Assert.Equal(baseGems, tavern.GetGemReward());
        tavern.dailiesCompleted = ConfigPrefsController.maxAmountOfDailies;
        Assert.Equal(0, tavern.GetGemReward());

        var names = new List<string>();
        // Each finished week unlocks its own hero: week 1 sets heroeLvl5, week 2 sets heroeLvl6
        // and week 3 sets heroeLvl4 to 1, and the unlock window shows that hero's name.
        foreach ((int week, int hero) in new[] { (1, 5), (2, 6), (3, 4) })
        {
            tavern.weekliesCompleted = week;
            tavern.UnlockTavernHero();
            Assert.Equal(1, PlayerPrefs.GetInt("heroeLvl" + hero));
            var window = Object.FindObjectOfType<UIUnlockCharacter>();
            names.Add(window.GetComponent<UnityEngine.UI.Text>().text);
            // FindObjectOfType skips dying objects, so destroying the window keeps the next loop
            // from finding it, without running a frame first.
            Object.Destroy(window.gameObject);
        }
        Assert.Equal(new[] { "Ranger", "Sorceress", "Paladin" }, names);
    }
}
