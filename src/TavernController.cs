/*
 * Runs a persisted daily-challenge cycle in which every counter and flag is a PlayerPrefs entry
 * behind a property, so the state outlives scene loads and app restarts. Awake keeps one
 * registered instance alive across scenes and subscribes to the timer and to time saves. Start,
 * and each finish of the tavern timer, call InitializeChallenge, which refreshes the shared pool
 * of eligible challenges and then restores the saved one or rolls a new one. The UI window reads
 * these properties and writes the claim and progress counters back. Reward amounts and hero
 * unlocks come from the weekly and daily counts.
 */
using UnityEngine;
using System.Collections.Generic;

using I2.Loc;

public class TavernController : MonoBehaviour
{
    public const string LEGACY_currentChallengeKey = "currentChallenge";
    public const string currentChallengeKey = "fixedCurrentChallenge";
    public const string hasWonDailyKey = "hasWonDaily";
    public const string hasClaimedRewardKey = "hasClaimedReward";
	public const string dailiesCompletedKey = "dailiesCompleted";
    public const string currentChallengeWaveKey = "currentChallengeWave";
	public const string challengesCompletedKey = "challengesCompleted";
	public const string challengeActiveKey = "challengeActive";
	public const string weekliesCompletedKey = "weekliesCompleted";
    public const string firstTimeKey = "firstTime";
	public const string newMissionKey = "newMission";
	public const string tavernNotificationKey = "tavernNotification";
	public const string timerKey = "DailyChallengeTimer";
	public const string MOVE_TO_ICON = "ChallengeMoveToIcon";
	const int TAVERN_NOTIFICATION_ID = 1;

	public StationSignal challengeCompleted = new StationSignal();

	public bool moveToIcon
	{
		get {
			// && binds tighter than ||, so this is true when the stored flag is set, or when
			// today's daily is won and its reward is still unclaimed; clearing the flag alone
			// cannot hide the second case.
			return PlayerPrefs.GetInt(MOVE_TO_ICON, 0) == 1 || CheckDailyCompleted() && !CheckClaimedReward();
		}

		set {
			PlayerPrefs.SetInt(MOVE_TO_ICON, value ? 1 : 0);
		}
	}

	public int tavernNotification
	{
		get {
			// Defaults to 1, so notifications count as enabled until the player turns them off.
			return PlayerPrefs.GetInt(tavernNotificationKey, 1);
		}

		set {
			PlayerPrefs.SetInt(tavernNotificationKey, value);
		}
	}

	public int challengesCompleted
	{
		get {
			return PlayerPrefs.GetInt(challengesCompletedKey, 0);
		}

		set {
			PlayerPrefs.SetInt(challengesCompletedKey, value);
		}
	}

	public int challengeActive
	{
		get {
			return PlayerPrefs.GetInt(challengeActiveKey, 0);
		}
		
		set {
			PlayerPrefs.SetInt(challengeActiveKey, value);
		}
	}

    //Mantein for backwards compatibility
	public int LEGACY_currentChallenge
	{
		get {
			// A value of -1 comes back when the key is missing; TryRestoreChallenge tests only
			// whether the key exists.
			return PlayerPrefs.GetInt(LEGACY_currentChallengeKey, -1);
		}

		set {
            PlayerPrefs.SetInt(LEGACY_currentChallengeKey, value);
		}
	}

	public int currentChallenge
	{
		get {
            // This holds an index into challenges, not into the available list. The default -1
            // means no challenge has been rolled yet and makes TryRestoreChallenge roll one.
            return PlayerPrefs.GetInt(currentChallengeKey, -1);
		}

		set {
            PlayerPrefs.SetInt(currentChallengeKey, value);
		}
	}

	public int hasWonDaily
	{
		get {
			return PlayerPrefs.GetInt(hasWonDailyKey, 0);
		}

		set {
			PlayerPrefs.SetInt(hasWonDailyKey, value);
		}
	}
	
	public int hasClaimedReward
	{
		get {
			return PlayerPrefs.GetInt(hasClaimedRewardKey, 0);
		}

		set {
			PlayerPrefs.SetInt(hasClaimedRewardKey, value);
		}
	}

    public int firstTime
    {
        get {
            return PlayerPrefs.GetInt(firstTimeKey, 0);
        }

        set {
            PlayerPrefs.SetInt(firstTimeKey, value);
        }
    }

	public int hasNewMission
	{
		get {
			return PlayerPrefs.GetInt(newMissionKey, 0);
		}

		set {
			PlayerPrefs.SetInt(newMissionKey, value);
		}
	}

	public int weekliesCompleted
	{
		get {
			return PlayerPrefs.GetInt(weekliesCompletedKey, 0);
		}

		set {
			PlayerPrefs.SetInt(weekliesCompletedKey, value);
		}
	}

	public int dailiesCompleted
    {
        get {
			return PlayerPrefs.GetInt(dailiesCompletedKey, 0);
        }

        set {
			PlayerPrefs.SetInt(dailiesCompletedKey, value);
        }
	}

    public int challengeWaveIndex
    {
        get
        {
            // Flattens week and day into one wave-config number. For example, with
            // maxAmountOfDailies at 5, one finished weekly and 3 dailies give 1*5+3 = 8.
            return weekliesCompleted * ConfigPrefsController.maxAmountOfDailies +  dailiesCompleted;
        }
    }

    public int currentChallengeWave
    {
        get
        {
            return PlayerPrefs.GetInt(currentChallengeWaveKey, 0);
        }

        set
        {
            PlayerPrefs.SetInt(currentChallengeWaveKey, value);
        }
    }

	public bool newMissionAvailable
	{
		get {
			return hasNewMission == 1;	
		}
	}

	/// <summary>
	/// The order of this array is the index space that currentChallenge saves, so reordering it
	/// changes which challenge a stored index restores.
	/// </summary>
	public AbstractChallengeCondition[] challenges;
	public AbstractChallengeCondition challengeSelected;

	public StationTimer tavernTimer;
	public TavernUIIcon tavernUIIcon;

	/// <summary>
	/// Static, so the pool is shared by every instance and keeps its contents across scene loads.
	/// </summary>
	private static List<AbstractChallengeCondition> availableChallenges = new List<AbstractChallengeCondition>();
    private bool hasLegacyIndex = false;

	private StationTimeManager stationTimeManager;
	private StationEngineLocalNotifications stationEngineLocalNotifications;

	void Awake()
	{
		// The first instance registers itself and survives scene loads. Later copies destroy their
		// GameObject and stop here.
		if (!StationInjector.the.HasInstance<TavernController>())
		{
			DontDestroyOnLoad(this);
			StationInjector.the.SetObject<TavernController>(this);
		}
		else
		{
			Destroy(gameObject);
			return;
		}

		// CheckFirstTime holds while the stored value is 0, which is also the default for a
		// missing key.
		if (CheckFirstTime() && CheckCondition())
        {
			tavernTimer.currentValue = 0;
		}

		stationTimeManager = StationInjector.the.InjectInstance<StationTimeManager>();
		// Schedules the tavern notification whenever the time manager saves time.
		stationTimeManager.onTimeSave.AddCallback(SetNotification);

		stationEngineLocalNotifications = StationInjector.the.InjectInstance<StationEngineLocalNotifications>();

		tavernTimer.onFinish.AddCallback(OnFinish);
	}

	void Start()
	{
		if (CheckCondition())
		{
			InitializeChallenge();
		}
	}

	void SetNotification()
	{
		// Schedules only when the tavern is unlocked, the timer is still counting and
		// notifications are toggled on.
		if (CheckCondition() && !CheckTimerReady() && tavernNotification == 1)
		{
			// The first notification fires at the timer's remaining value, rounded (3599.6 becomes
			// 3600). It then repeats every full configured timer length, truncated to an int.
			var fireTime = Mathf.RoundToInt(tavernTimer.currentValue);
			var repeatInterval = (int)tavernTimer.configuration.time;
			stationEngineLocalNotifications.SetRepeatNotification(fireTime, repeatInterval, ScriptLocalization.Get("TAVERN/notification_title"), ScriptLocalization.Get("TAVERN/notification_body"), TAVERN_NOTIFICATION_ID);
		}
	}

	public void InitializeChallenge()
	{
        SetAvailableChallenges();
        TryRestoreChallenge();
	}

	void OnFinish()
	{
		hasNewMission = 1;
        // Re-running initialization here rolls a fresh challenge when the finished timer follows a
        // won and claimed daily. Otherwise it restores the saved one.
        InitializeChallenge();

        TavernUIIcon tavernUIIcon = StationInjector.the.InjectInstance<TavernUIIcon>();
        // The icon may not be registered in every scene, so it is refreshed only when injection
        // returns one.
        if (tavernUIIcon != null)
        {
            tavernUIIcon.UpdateTavernIcon();
        }
	}

    public void SetNewChallenge()
    {
        // Records the player's wave at the moment the challenge is rolled.
        currentChallengeWave = PlayerPrefsController.playerWave;

        RollChallenge();

        hasWonDaily = 0;
        hasClaimedReward = 0;

		moveToIcon = true;

        // Writes the changed prefs to disk at once, not at application quit.
        PlayerPrefs.Save();
    }

    void SetAvailableChallenges()
    {
        for (int i = 0; i < challenges.Length; i++)
        {
            // Eligible challenges join the pool without duplicates. Ineligible ones leave it only
            // while no challenge is active, so an active roll keeps its candidates.
            if (challenges[i].CheckCanBeSet())
            {
                if (!availableChallenges.Contains(challenges[i]))
                {
                    availableChallenges.Add(challenges[i]);
                }
            }
            else
            {
                if (availableChallenges.Contains(challenges[i]) && challengeActive == 0)
                {
                    availableChallenges.Remove(challenges[i]);
                }
            }
        }
    }

	void RollChallenge()
	{
		// Random.Range with ints excludes the upper bound, so any pool position can be picked.
		var challengeIndex = AvailableToChallengeIndex(Random.Range(0, availableChallenges.Count));
		challengeSelected = challenges[challengeIndex];
		challengeSelected.Init(true);

		challengeActive = 1;
		// The array index is stored, not the pool position, because the pool's contents can change
		// between runs.
		currentChallenge = challengeIndex;
	}

	public int AvailableToChallengeIndex(int index)
	{
		// Looks up the pooled challenge by reference in challenges and returns 0 if it is not
		// there.
		var challenge = availableChallenges[index];

	    for (int i = 0; i < challenges.Length; i++)
	    {
	        if (challenge == challenges[i])
	            return i;
	    }

	    return 0;
	}

	void RestoreChallenge()
    {
        // A legacy key found by TryRestoreChallenge forces challenge 0. Its saved progress is set
        // past the needed value when the timer has finished and to 0 otherwise, under both a float
        // key and the condition's int key.
        if (hasLegacyIndex)
        {
            currentChallenge = 0;

            challengeSelected = challenges[currentChallenge];
            challengeSelected.Init(false);

            if (CheckTimerReady())
            {
                PlayerPrefs.SetFloat("ChallengeConditionSavedValue", challengeSelected.GetValueNeeded() + 1);
                PlayerPrefs.SetInt(AbstractChallengeCondition.savedValueKey, challengeSelected.GetValueNeeded() + 1);
            }
            else
            {
                PlayerPrefs.SetFloat("ChallengeConditionSavedValue", 0);
                PlayerPrefs.SetInt(AbstractChallengeCondition.savedValueKey, 0);
            }
        }
        else
        {
			challengeSelected = challenges[currentChallenge];
			challengeSelected.Init(false);
		}
    }

    public void TryRestoreChallenge()
    {
        if (PlayerPrefs.HasKey(LEGACY_currentChallengeKey))
        {
            hasLegacyIndex = true;
            PlayerPrefs.DeleteKey(LEGACY_currentChallengeKey);
        }

        // A new challenge is rolled when no legacy key was found and either none is stored (-1) or
        // the finished timer follows a won and claimed daily. Every other case restores the stored
        // index.
        if (hasLegacyIndex == false && (currentChallenge < 0 || (CheckTimerReady() && CheckDailyCompleted() && CheckClaimedReward())))
        {
            SetNewChallenge();
        }
        else
        {
            RestoreChallenge();
        }

        hasLegacyIndex = false;
        // Clearing the callbacks before re-adding keeps repeated InitializeChallenge calls from
        // stacking OnChallengeCompleted. Only a running challenge is subscribed.
        challengeSelected.onCompleted.RemoveAllCallbacks();

        if(challengeSelected.running)
            challengeSelected.onCompleted.AddCallback(OnChallengeCompleted);
    }

	void OnChallengeCompleted()
	{
		moveToIcon = true;
		challengeCompleted.Dispatch();
	}

    public bool CheckCondition()
	{
        // Unlocked one wall level below the first configured threshold, and only while weeklies
        // remain. For example, a threshold of 3 admits WallLvl 2.
        return (PlayerPrefsController.WallLvl >= ConfigPrefsController.tavernWallUnlockCondition[0] - 1 && weekliesCompleted < ConfigPrefsController.maxAmountOfWeeklies);
    }

	public bool CheckChallengeCompleted()
    {
        return challengeSelected.CheckCondition();
	}

    public bool CheckTimerReady()
    {
        return tavernTimer.finished;
    }

    public bool CheckDailyCompleted()
    {
        return (hasWonDaily == 1);
    }

    public bool CheckClaimedReward()
    {
        return (hasClaimedReward == 1);
    }

	public bool CheckFirstTime()
    {
        return (firstTime == 0);
    }

    public int GetGemReward()
    {
		// Runs after the claim has incremented dailiesCompleted, so day dailiesCompleted-1 is the
		// day just claimed. For example, a count of 2 pays base entry 1. At the weekly limit it
		// returns 0, which RewardPlayer treats as a hero unlock.
		if(dailiesCompleted < ConfigPrefsController.maxAmountOfDailies)
		{
			return CalculateGemReward(dailiesCompleted - 1);
		}
		else
		{
			return 0;
		}
    }

	public int CalculateGemReward(int day)
	{
        int rewardGemsAmount = 0;

        // The weekly tier picks the bonus: none in week 0, the min modifier in week 1, the max
        // modifier in week 2. Any other weekly count yields 0.
        switch(weekliesCompleted)
        {
            case 0:
				rewardGemsAmount = ConfigPrefsController.dailiesGemBaseReward[day];
                break;
            case 1:
                rewardGemsAmount = ConfigPrefsController.dailiesGemBaseReward[day] + ConfigPrefsController.dailiesGemMinModifier;
                break;
            case 2:
                rewardGemsAmount = ConfigPrefsController.dailiesGemBaseReward[day] + ConfigPrefsController.dailiesGemMaxModifier;
                break;
        }
		return rewardGemsAmount;
	}

    public void UnlockTavernHero()
    {
        int heroIndex = 0;
		// RewardPlayer increments weekliesCompleted before calling this, so finishing the first
		// week reads 1 and unlocks hero slot 5. Counts 2 and 3 unlock slots 6 and 4.
		switch(weekliesCompleted)
		{
            case 1:
				heroIndex = 5;
                PlayerPrefsController.heroeLvl[heroIndex] = 1;
				break;
            case 2:
				heroIndex = 6;
                PlayerPrefsController.heroeLvl[heroIndex] = 1;
				break;
			case 3:
				heroIndex = 4;
				PlayerPrefsController.heroeLvl[heroIndex] = 1;
				break;
		}

        GameObject newCanvasCharacter = Instantiate(Resources.Load("Canvas/Character/CanvasNewCharacter")) as GameObject;

        UIUnlockCharacter newWindow = newCanvasCharacter.GetComponent<UIUnlockCharacter>();
        newWindow.Initialize(ArmyType.Heroe, heroIndex);

        // The unlocked level is persisted after the unlock window has been created.
        PlayerPrefsController.SaveJustCharacters();
    }
}
