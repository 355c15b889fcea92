/*
 * Drives the tavern challenge window from the persisted state of TavernController. Initialize must
 * run after instantiation to fetch the controller and services that every other method uses.
 * UpdateWindow repaints chests, slots, glows, rewards and bars, and SetWindow chooses among the
 * countdown, claim, play and in-progress layouts. A claim runs ClaimRewardButton, then the chest
 * and glow tweens, then RewardPlayer. rewardPending makes OnDestroy pay a reward whose animation
 * never finished. The timer's finish callback is subscribed in Initialize and removed in
 * OnDestroy, because the controller outlives this window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using I2.Loc;

public class TavernUIController : MonoBehaviour
{
	public Vector2 challengeActiveTextPos;
	public Vector2 challengeInActiveTextPos;
	public Vector2 descriptionTextNotification;
	public Vector2 descriptionTextDefault;

	public GameObject descriptionSection;

	public Text descriptionText;
	public Text challengeText;

	public GameObject playButton;

	public GameObject claimButtonParentObject;
    public Button claimRewardButton;

	public Color completedColor;
    public Color defaultColor;

	public GameObject[] rewardGlow;
    public GameObject[] rewardGlowSilver;
    public GameObject[] rewardGlowGold;
	public GameObject[] currentChallengeGlow;

	public GameObject[] rewardObject;

	public GameObject notificationObject;

    public Image weeklyProgressBarFill;
	public GameObject challengeProgressBar;
	public GameObject weeklyProgressBar;
    public Image[] challengeSlotsFill;
	public Image challengeProgressFill;
    public Image heroSilhoutteImage;

	public Image notificationTick;

    public Image factionFlagImage;

    public Image[] rewardChestsImage;
    public Sprite rewardChestsOpen;
    public Sprite rewardChestsClosed;

	public Sprite currentChallengeFill;
	public Sprite challengeCompletedFill;
    public Sprite challengeCompletedHeroFill;
    public Sprite currentChallengeHeroFill;

    public Sprite[] heroSilhoutte = new Sprite[3];
    public Sprite[] factionFlagSprite = new Sprite[4];

	public Text[] gemRewardText;

    public RectTransform dayMarker;
    public float dayMarkerOffset;

    TavernController tavernController;
	UIController uIController;
	SfxUIController sfxController;
	bool rewardPending;

	void Update()
    {
		// The countdown is shown only after a claim, while time remains. The value is multiplied
		// by 1000 before it is formatted as a clock.
		if(tavernController.CheckClaimedReward() && tavernController.tavernTimer.currentValue > 0)
        {
            challengeText.text = StationTimeUtils.GetFormattedTimeAsClock(tavernController.tavernTimer.currentValue * 1000);
        }

        // Escape closes the window only when no big window is open and tutorial step 27 is
        // flagged.
        if (Input.GetKeyDown(KeyCode.Escape) && !Touch_Battle.IsWindowBigOpen && PlayerPrefsController.tutorialSteps[27])
        {
            CloseButton();
        }
	}

	public void Initialize()
	{
		tavernController = StationInjector.the.InjectInstance<TavernController>();
		uIController = StationInjector.the.InjectInstance<UIController>();
		sfxController = StationInjector.the.InjectInstance<SfxUIController>();

		tavernController.tavernTimer.onFinish.AddCallback(OnFinish);
		// Clears only the stored flag. moveToIcon can still read true while a won daily is
		// unclaimed.
		tavernController.moveToIcon = false;

		Touch_Battle.IsWindowSmallOpen = true;
        // For example, 3 of 5 dailies fill the weekly bar to 0.6.
        weeklyProgressBarFill.fillAmount = (float)tavernController.dailiesCompleted / ConfigPrefsController.maxAmountOfDailies;
        UpdateWindow();
	}

	public void UpdateWindow()
	{
		if (tavernController.CheckCondition())
		{			
            for (int i = 0; i < rewardChestsImage.Length; i++)
            {           
                // Chests before the current day are open. With 2 dailies done, chests 0 and 1 are
                // open and the rest are closed.
                rewardChestsImage[i].sprite = i > tavernController.dailiesCompleted -1 ? rewardChestsClosed: rewardChestsOpen;
			}

			for (int i = 0; i < challengeSlotsFill.Length; i++)
			{
				// Slots up to and including the current day are visible. A slot below
				// challengesCompleted gets the completed sprite, and the last slot uses the hero
				// variants.
				challengeSlotsFill[i].enabled = i <= tavernController.dailiesCompleted;

                if (i < challengeSlotsFill.Length - 1)
                {
                    challengeSlotsFill[i].sprite = i > tavernController.challengesCompleted - 1 ? currentChallengeFill : challengeCompletedFill;
                }
                else
                {
                    challengeSlotsFill[i].sprite = i > tavernController.challengesCompleted - 1 ? currentChallengeHeroFill : challengeCompletedHeroFill;
                }
			}

			// Hide all flags (just to simplfy)
			for (int i = 0; i < rewardGlow.Length; i++)
			{
				// The same index is used on currentChallengeGlow, so that array must be at least
				// as long as rewardGlow.
				rewardGlow[i].SetActive(false);
				currentChallengeGlow[i].SetActive(false);
			}

			// Hide all rewards, so carried ones won't be shown
			for (int i = 0; i < rewardObject.Length; i++)
			{
				// Every day's label shows its gem amount for the current weekly tier. Reward
				// objects for days already claimed are hidden.
				gemRewardText[i].text = tavernController.CalculateGemReward(i).ToString();
				if(i < tavernController.dailiesCompleted)
				{
					rewardObject[i].SetActive(false);
				}
			}

			notificationTick.enabled = tavernController.tavernNotification == 1;
			challengeProgressFill.fillAmount = tavernController.challengeSelected.GetProgress();
            // The silhouette is indexed by weekliesCompleted, which CheckCondition keeps below the
            // weekly maximum.
            heroSilhoutteImage.sprite = heroSilhoutte[tavernController.weekliesCompleted];

            UpdateDayMarker();
            SetFactionFlag();
            SetWindow();

			SetProgressBarSeparators(weeklyProgressBarFill.gameObject, ConfigPrefsController.maxAmountOfDailies);
		}
	}

	public void CloseButton()
	{
        Touch_Battle.IsWindowSmallOpen = false;
		sfxController.PlaySound(SfxUI.ClickClose);
		uIController.BackFromUpgradeWindow();

		tavernController.hasNewMission = 0;
		StationInjector.the.InjectInstance<TavernUIIcon>().UpdateTavernIcon();

		Destroy(gameObject);
	}

	public void PlayButton()
    {
		sfxController.PlaySound(SfxUI.ClickDefault);
        SceneManager.LoadSceneAsync("DailyMissionScene");

		StationInjector.the.InjectInstance<MusicController>().ChangeTrack(3, AudioPrefsController.volumeMusicChallenge);
	}

    public void ClaimRewardButton()
	{
		tavernController.hasClaimedReward = 1;
		// The day count rises before any animation runs, so the chest, glow and reward lookups
		// below all treat dailiesCompleted-1 as the day just claimed.
		tavernController.dailiesCompleted += 1;
		tavernController.tavernTimer.Restart();
		// Set before the tweens start, so closing the window mid-animation still pays through
		// OnDestroy.
		rewardPending = true;

        // Days before the last animate their chest, and RewardPlayer runs at the end of the glow
        // tween. The final daily skips the animation; GetGemReward then returns 0 and the hero
        // unlock follows.
        if(tavernController.dailiesCompleted < ConfigPrefsController.maxAmountOfDailies)
        {   
			AnimateChest();
        }
        else
        {   
			RewardPlayer();
		}

        // Disabled at once, so the same daily cannot be claimed twice during the animation.
        claimRewardButton.interactable = false;
		sfxController.PlaySound(SfxUI.ClickBuy);
    }

    public void SetWindow()
    {
		// Starts from the completed layout and then overrides it for the matching state, so each
		// refresh resets what an earlier state turned on.
		challengeText.rectTransform.offsetMin = challengeInActiveTextPos;
		challengeText.text = ScriptLocalization.Get("TAVERN/completed_mission");
		challengeText.color = completedColor;

		challengeProgressBar.SetActive(false);

        claimButtonParentObject.SetActive(false);
        playButton.SetActive(false);

		descriptionSection.SetActive(true);
		notificationObject.SetActive(false);
		descriptionText.rectTransform.offsetMin = descriptionTextDefault;

		int index = tavernController.dailiesCompleted;

		// Highlights the current day, which is also the count of dailies already done.
		currentChallengeGlow[index].SetActive(true);

		if(tavernController.CheckDailyCompleted())
        {
            // A won daily shows the countdown when it is claimed and the timer is still running.
            // It shows the claim button when it is unclaimed or the timer has finished.
            if(tavernController.CheckClaimedReward() && !tavernController.CheckTimerReady())
			{
				descriptionText.text = ScriptLocalization.Get("TAVERN/timer_pending");
				challengeText.text = StationTimeUtils.GetFormattedTimeAsClock(tavernController.tavernTimer.currentValue * 1000);
				notificationObject.SetActive(true);
				descriptionText.rectTransform.offsetMin = descriptionTextNotification;
            }
            else
            {
				descriptionSection.SetActive(false);
				claimButtonParentObject.SetActive(true);
				claimRewardButton.interactable = true;

				currentChallengeGlow[index].SetActive(false);
				rewardGlow[tavernController.challengesCompleted - 1].SetActive(true);

                AnimateRewardGlowIndicator();
			}
		}
		else
		{
			// The play button shows only when the selected challenge's condition holds. Otherwise
			// its description and a progress bar with one section per unit needed are shown.
			if(tavernController.CheckChallengeCompleted())
			{
				descriptionSection.SetActive(false);
				playButton.SetActive(true);
			}
			else
			{
				challengeText.text = tavernController.challengeSelected.GetDescriptionText();
				descriptionText.text = ScriptLocalization.Get("TAVERN/uncompleted_mission");
                
				challengeText.color = defaultColor;

				challengeProgressBar.SetActive(true);
				SetProgressBarSeparators(challengeProgressFill.gameObject, tavernController.challengeSelected.GetValueNeeded());

				challengeText.rectTransform.offsetMin = challengeActiveTextPos;
			}
		}
    }

	public void TickNotification()
	{
		// Any nonzero value becomes 0 and 0 becomes 1. The window is repainted so the tick
		// matches.
		tavernController.tavernNotification = tavernController.tavernNotification != 0 ? 0 : 1;
		UpdateWindow();
        sfxController.PlaySound(SfxUI.ClickDefault);
	}

    void AnimateChest()
    {
        GameObject chest = rewardChestsImage[tavernController.dailiesCompleted - 1].gameObject;

        // The chest tilts to -20 degrees and back, then the glow starts and the chest squashes
        // vertically. All of it ignores time scale, so it plays even when the game is paused.
        LeanTween.rotateZ(chest, -20, 0.225f).setEaseOutElastic().setOnComplete(() =>
                         LeanTween.rotateZ(chest, 0, 0.225f).setEaseOutElastic().setOnComplete(() => 
                         {    
                             AnimateChestGlow();
                             LeanTween.scaleY(chest, 0.5f, 0.15f).setEaseInOutBack().setOnComplete(() => LeanTween.scaleY(chest, 1, 0.15f).setEaseInOutBack()).setIgnoreTimeScale(true);
                         })
                     ).setIgnoreTimeScale(true);
    }

    void AnimateChestGlow()
    {
            GameObject glow = rewardGlow[tavernController.challengesCompleted - 1];
            // RewardPlayer is chained to the end of the glow animation, so gems arrive only after
            // the chest has animated, or when the window closes sooner (OnDestroy).
            LeanTween.scale(glow, Vector3.zero, 0.15f).setOnComplete(() => LeanTween.scale(glow, Vector3.one, 0.15f).setOnComplete(RewardPlayer)).setIgnoreTimeScale(true);
    }

    void AnimateRewardGlowIndicator()
    {
        GameObject glowSilver = rewardGlowSilver[tavernController.challengesCompleted - 1];
        GameObject glowGold = rewardGlowGold[tavernController.challengesCompleted - 1];
        // The silver and gold glows turn in opposite directions, one full turn every 5 seconds,
        // looping.
        LeanTween.rotateAround(glowSilver, Vector3.back, 360, 5).setLoopClamp().setIgnoreTimeScale(true);
        LeanTween.rotateAround(glowGold, Vector3.forward, 360, 5).setLoopClamp().setIgnoreTimeScale(true);
    }

	void RewardPlayer()
    {
		// Cleared first, so OnDestroy does not pay the same claim a second time.
		rewardPending = false;
		LeanTween.delayedCall(0.1f, () =>
        {
			// The amount is read before the weekly rollover below. On the final daily it is
			// therefore 0, and the incremented weekly count is what UnlockTavernHero reads.
			int amount =  tavernController.GetGemReward();

			if(tavernController.dailiesCompleted >= ConfigPrefsController.maxAmountOfDailies)
            {
				tavernController.weekliesCompleted += 1;
				tavernController.dailiesCompleted = 0;
				tavernController.challengesCompleted = 0;
			}

			// After the final weekly the window closes, unless the player has closed it already. The
			// rest of this callback still runs on the destroyed window in the same frame.
			if (!tavernController.CheckCondition() && this != null)
			{
				CloseButton();
			}

			if (amount <= 0)
			{
				tavernController.UnlockTavernHero();
			}
			else
			{
				PlayerPrefsController.playerGems += amount;

				for (int i = 0; i < amount; i++)
				{
					// Spawns one crystal effect per gem awarded.
					Instantiate(Resources.Load("Canvas/CanvasCrystalIAP"));
				}

				uIController.UpdateUIGems(false);
			}

            // Animates the bar from the previous day to the current day. After a week rollover
            // this runs from -1/max to 0. A window already closed has nothing left to show.
            if (this != null)
            {
                float startValue = (float)(tavernController.dailiesCompleted - 1) / ConfigPrefsController.maxAmountOfDailies;
                float endValue = (float)tavernController.dailiesCompleted / ConfigPrefsController.maxAmountOfDailies;

                LeanTween.value(gameObject, startValue, endValue, 2.0f).setOnUpdate((float val) =>
                {
                    weeklyProgressBarFill.fillAmount = val;
                    UpdateDayMarker();
                }).setEaseLinear().setIgnoreTimeScale(true);

                UpdateWindow();
            }

			// The icon and the tavern entry are refreshed even when the window is gone.
			StationInjector.the.InjectInstance<TavernUIIcon>().UpdateTavernIcon();
			StationInjector.the.InjectInstance<UIController>().TrySetTavern();

		});
    }

	private void SetProgressBarSeparators(GameObject progressBar, int amountSeparators)
	{
		var progressBarWidth = progressBar.GetComponent<RectTransform>().rect.width;
		// The bar is split into equal sections measured from its centre. For example, a width of
		// 300 with 5 sections puts separators 60 apart, at -90, -30, 30 and 90.
		var separatorSpace = progressBarWidth / amountSeparators;

		var progressBarHeight = progressBar.GetComponent<RectTransform>().rect.height;

		// The separators of an earlier refresh are removed first, so they don't pile up on the bar.
		foreach (Transform child in progressBar.transform)
		{
			if (child.name.StartsWith("ProgressBarSeparator"))
			{
				// Unity defers Destroy to the end of the frame, so removing children while
				// iterating the transform is fine here.
				Destroy(child.gameObject);
			}
		}

		// Only bars of ten sections or fewer get separators, placed at interior boundaries 1 to
		// amountSeparators-1.
		if(amountSeparators <= 10)
		{
			for (int i = 1; i < amountSeparators; i++)
			{
				GameObject progressBarSeparator = Instantiate(Resources.Load("UI/ProgressBarSeparator"), progressBar.transform) as GameObject;
				RectTransform separatorRectTransform = progressBarSeparator.GetComponent<RectTransform>();

				separatorRectTransform.anchoredPosition = new Vector2(-progressBarWidth / 2 + (separatorSpace * i), 0);
				separatorRectTransform.sizeDelta = new Vector2(separatorRectTransform.sizeDelta.x, progressBarHeight * 0.7f);

				// Moved to the first sibling so the separator draws beneath the bar's other
				// children.
				separatorRectTransform.SetAsFirstSibling();
			}
		}
	}

    private void SetFactionFlag()
    {
        // A forced config index other than -1 overrides the week-and-day index from the
        // controller.
        ChallengeWaveConfig challengeWaveConfig = Resources.Load<ChallengeWaveConfig>($"Challenge/WaveConfig/ChallengeWaveConfig_{((ChallengeConfigurableSpawner.forcedWaveConfigIndex == -1) ? tavernController.challengeWaveIndex : ChallengeConfigurableSpawner.forcedWaveConfigIndex)}");
        Faction faction = challengeWaveConfig.faction;
        // Faction values start at 1, hence the -1 into the sprite array.
        factionFlagImage.sprite = factionFlagSprite[(int)faction - 1];
    }

    void UpdateDayMarker()
    {
        // The marker follows the fill's right edge. For example, fill 0.5 on a 400-wide bar with
        // offset 10 gives x = 190.
        dayMarker.anchoredPosition = new Vector3(weeklyProgressBarFill.fillAmount * weeklyProgressBarFill.rectTransform.rect.width - dayMarkerOffset , dayMarker.localPosition.y , 0);
    }

    void OnFinish()
    {
		UpdateWindow();
    }

	void OnDestroy()
	{
        // Cancels the tweens on this window's own object, including the progress-bar tween that
        // RewardPlayer starts.
        LeanTween.cancel(gameObject);
		// The controller and its timer survive this window, so the callback must be removed to
		// stop it calling into a destroyed window.
		tavernController.tavernTimer.onFinish.RemoveCallback(OnFinish, false);
        Touch_Battle.IsWindowSmallOpen = false;

		// A claim whose chest was still animating gets its reward all the same.
		if (rewardPending)
		{
			RewardPlayer();
		}
	}
}
