using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity component for the top HUD bar. It fills its Inspector-assigned Text, Image and GameObject
/// references from GameManager's session data. A self-renewing one-second timer keeps the shield,
/// league and reward countdowns current. Its button handlers toggle dropdowns and open the store,
/// profile and leaderboard screens.
/// </summary>
public class HudView : MonoBehaviour
{
    public Text levelText;
    public Text intelText;
    public Text bedgesText;
    public Text rewardTimeText;
    public Image levelProgressBar;
    public Text energyText;
    public Text moreEnergyText;
    public Text shieldText;
    public Text honorText;
    public GameObject energyDropDown;
    public GameObject intelDropDown;
    public GameObject honorPanel;
    public GameObject shieldPanel;
    public GameObject timerRewardPanel;
    public Text maxIntelText;
    public Text requiredXpText;
    public Text questBadgeText;
    public GameObject questButton;
    public GameObject questBadge;
    public Image honorIcon;
    public GameObject intelAnim;
    public GameObject intelIcon;
    public GameObject intelGlow;
    public GameObject badgeAnim;
    public GameObject badgeIcon;
    public GameObject badgeGlow;
    public GameObject shieldAnim;
    public GameObject shieldIcon;
    public GameObject shieldGlow;
    public GameObject energyAnim;
    public GameObject energyIcon;
    public GameObject energyGlow;
    /// <summary>
    /// Public flag; when it is true, PlusButtonsAction and ShowProfileScreen call BackClick before
    /// doing their own work.
    /// </summary>
    public bool isWeaponSelectionActive;
    /// <summary>
    /// Set on each shield tick: true while the shield countdown is still above zero, false once it
    /// has run out.
    /// </summary>
    bool timerRunning = true;

    /// <summary>
    /// Cached in Start from the main camera; PlusButtonsAction returns early when its WrongSetup
    /// check is true.
    /// </summary>
    CameraFollowAndZoom camera_follow_and_zoom;
    public GameObject energyDeduction;
    public GameObject intelDeduction;
    public GameObject BattleLogBadge;
    public Text battelLogBadgeCount;
    public Text leagueEndTime;
    public GameObject honorLeaguebadge;

    void Start()
    {
        // Shows the storage cap as the localized "max" word in upper case followed by the number;
        // UpdateHUDUI and IntelDropdownAction rewrite the same label later.
        maxIntelText.text = LocalizationManager.Instance.GetText("max").ToUpper() + ": " + GameManager.Instance.gameSessionHandler.totalIntelStorage;
        camera_follow_and_zoom = Camera.main.GetComponent<CameraFollowAndZoom>();

    }

    void OnEnable()
    {
        // Without a timer manager no countdown loop starts here, though startShieldTimer can still
        // run a tick directly.
        if (GameManager.Instance.timeManager != null)
        {
            // Schedules one call of UpdateShieldTimer after one second. That method removes and
            // re-adds itself, so the loop lasts only as long as it keeps re-arming.
            GameManager.Instance.timeManager.AddTimer(1.0f, UpdateShieldTimer);    
        }
    
        UpdateHUD();
    }
    void OnDisable()
    {

    }

    public void BackButtonClick()
    {
        GameManager.Instance.uiManager.BackClick();
    }
    public void HomeButtonClick()
    {

    }
    public void SetHomeScreenHudButtons(bool isHomeScreen)
    {
    }
    void UpdateHUD()
    {
        // Asks the session handler to refresh the HUD; nothing happens when no handler exists yet.
        if (GameManager.Instance.gameSessionHandler != null)
            GameManager.Instance.gameSessionHandler.UpdateHud();
    }
  
    /// <summary>
    /// Writes every counter in the bar. Intel, badges and level come from the arguments, while XP
    /// progress, honor and energy are read from the session handler and the data holder.
    /// </summary>
    public void UpdateHUDUI(int xp, long intel, int badges, int level)
    {
		long maxIntelcount = (long)GameManager.Instance.gameSessionHandler.totalIntelStorage;
		maxIntelText.text =  LocalizationManager.Instance.GetText("max").ToUpper()+": "+ maxIntelcount;
        if (intel >= maxIntelcount)
		{
            intelText.text = intel.ToString();
           
        }
		else
		{
			intelText.text = intel.ToString();

        }
        bedgesText.text = badges.ToString();
        levelText.text = level.ToString();
        // Progress is measured within the current level: the span is this level's threshold minus
        // the previous one. Example: points 600 at index 3 and 1000 at index 4, session xp 800 and
        // level 4 give value 200, span 400, text "200/400" and fill 0.5. Level must be at least 1,
        // because level - 1 is used as a list index.
        int levelUp = GetLevelUpXp(level);
        int levelDown = GetLevelUpXp(level - 1);
        levelUp = levelUp - levelDown;
        int value = GameManager.Instance.gameSessionHandler.xp - levelDown;
        float xpProgress = (float)value / levelUp;
        requiredXpText.text = value + "/" + levelUp;
        levelProgressBar.fillAmount = xpProgress;
        // The league is looked up from honor points; its objectCode names a sprite under
        // Resources/Sprites/HudIcons/honorIcons.
        HonoryLeaguesModal league1 = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints(GameManager.Instance.gameSessionHandler.honorPoints);
		string honorLeagueLabel = league1.LeagueName;
        honorText.text = GameManager.Instance.gameSessionHandler.honorPoints.ToString();
        string honorLeague = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints(GameManager.Instance.gameSessionHandler.honorPoints).objectCode;
        Sprite honorSprite = GetImageForHonorLeagueWithName(honorLeague);
        // Resources.Load returns null when no sprite exists at the path, so in that case the icon
        // keeps its previous sprite.
        if (honorSprite != null && honorIcon != null) {
			honorIcon.sprite = honorSprite;
		}

        int energy = GameManager.Instance.gameSessionHandler.GetAvailableEnergy();
		int totalEnergyCount = GameManager.Instance.gameSessionHandler.GetTotalEnergySlots();
		// Only the full case writes moreEnergyText; below capacity the label keeps whatever it
		// held before.
		if (energy >= totalEnergyCount) {
			moreEnergyText.text = LocalizationManager.Instance.GetText ("full").ToUpper ();
		}
		energyText.text = energy.ToString() + "/" + totalEnergyCount.ToString();
    }
	/// <summary>
	/// Loads the sprite by name from a Resources folder on every call, with no caching.
	/// </summary>
	Sprite GetImageForHonorLeagueWithName(string name){
		Sprite sprite = null;
		string path = "Sprites/HudIcons/honorIcons/" + name;
		sprite = Resources.Load<Sprite> (path);
		return sprite;
	}



    /// <summary>
    /// One tick of the shared one-second loop. It first removes itself, then re-adds itself only
    /// when the shield still has time left or a timed reward is still ahead. The loop therefore
    /// stops once neither applies. Each tick also refreshes the league countdown, the quest badge
    /// and the score.
    /// </summary>
    void UpdateShieldTimer()
    {
        GameManager.Instance.timeManager.RemoveTimer(UpdateShieldTimer);
        if (shieldText != null)
        {
            shieldText.text = "00:00:00";
        }
        long shieldEndTime = GameManager.Instance.gameSessionHandler.shieldEndTime;
        long presentTime = ServerTimer.Instance.ServerTimeStamp;
        // Both timestamps are in seconds on the server clock, so the difference is the shield time
        // left in seconds.
        long remaining = shieldEndTime - presentTime;
        if (remaining > 0)
        {
            // Splits the seconds into days, hours, minutes and seconds by repeated subtraction.
            // Example: 90061 gives 1 day (86400), 1 hour (3600), 1 minute and 1 second.
            int seconds = (int)remaining;
            int days = seconds / (3600 * 24);
            seconds -= days * 3600 * 24;
            int hours = seconds / 3600;
            seconds -= hours * 3600;
            int minutes = seconds / 60;
            seconds -= minutes * 60;
            int resultSeconds = seconds;
            if (days < 0) { days = 0; }
            if (hours < 0) { hours = 0; }
            if (minutes < 0) { minutes = 0; }
            if (resultSeconds < 0) { resultSeconds = 0; }
            string dayString = days.ToString();
            if (days <= 9) { dayString = "0" + days.ToString(); }
            dayString = days.ToString();
            string hourString = hours.ToString();
            if (hours <= 9) { hourString = "0" + hours.ToString(); }
            string minuteString = minutes.ToString();
            if (minutes <= 9) { minuteString = "0" + minutes.ToString(); }
            string secondString = resultSeconds.ToString();
            if (resultSeconds <= 9) { secondString = "0" + resultSeconds.ToString(); }
            // Under a day the text is HH:MM:SS, so 3725 seconds gives "01:02:05". With days left
            // it becomes D:HH:MM without seconds, so 90061 gives "1:01:01".
            string time = hourString + ":" + minuteString + ":" + secondString;
            if (days > 0)
            {
                time = dayString + ":" + hourString + ":" + minuteString + string.Empty;
            }
            if (shieldText != null)
            {
                shieldText.text = time.ToUpper();
            }
            GameManager.Instance.timeManager.AddTimer(1.0f, UpdateShieldTimer);
            timerRunning = true;
        }
        else
        {
            if (shieldText != null)
            {
                // The shield is over: the label shows the localized "none", and the loop lapses
                // unless the reward branch below re-arms it.
                shieldText.text = LocalizationManager.Instance.GetText("none").ToUpper();
            }
            timerRunning = false;
        }

		long leagueEndTime = 0;
		// Runs only when the league label is assigned and a session exists; the time left is cast
		// to int seconds.
		if(this.leagueEndTime != null && GameManager.Instance.gameSessionHandler.gameSession != null){
			leagueEndTime = GameManager.Instance.gameSessionHandler.gameSession.currentLeagueEndTimeStamp;
            int leaguetimerrunning = (int)(leagueEndTime - presentTime);

            if (leaguetimerrunning > 0) {
				int seconds = leaguetimerrunning;
				int days = seconds/(3600*24);
				seconds -= days * 3600*24;
				int hours = seconds/3600;
				seconds-= hours * 3600;
				int minutes = seconds / 60;
				seconds-=minutes * 60;
				int resultSeconds = seconds;
				string dayString = days.ToString();
				if (days <= 9) { dayString = "0" + days.ToString(); }
				dayString = days.ToString();
				string hourString = hours.ToString();
				if (hours <= 9) { hourString = "0" + hours.ToString(); }
				string minuteString = minutes.ToString();
				if (minutes <= 9) { minuteString = "0" + minutes.ToString(); }
				string secondString = resultSeconds.ToString();
				if (resultSeconds <= 9) { secondString = "0" + resultSeconds.ToString(); }
				string time = hourString + ":" + minuteString + ":" + secondString;
				// With at least one day left the label uses unit letters, so 90061 seconds reads
				// "1D:01H:01M"; otherwise it is HH:MM:SS.
				if (days > 0)
				{
					time = dayString + "D:" + hourString + "H:" + minuteString+"M";
				}
				if (this.leagueEndTime != null)
				{
					this.leagueEndTime.text = time;
				}
			}
            else
            {
				// League time is up, so the label is cleared. Rewards are processed when the
				// player holds a league id and a positive rank; otherwise the leaderboard status
				// is fetched from the server.
				leagueEndTime = 0;
				this.leagueEndTime.text = string.Empty;
				if(GameManager.Instance.gameSessionHandler.gameSession.currentLeagueid != string.Empty && GameManager.Instance.gameSessionHandler.gameSession.currentLeagueRank > 0){
					GameManager.Instance.ProcessLeagueRewards();
				}
				else{
					GameManager.Instance.skApiHandler.RefreshLeaderBoardStatusFromServer();
				}
			}
		}



		// Breaks the shield cooldown into days, hours, minutes and seconds the same way as above,
		// taking the cooldown timestamp minus server time.
		int geStTime = (int)GameManager.Instance.gameSessionHandler.shieldCoolDown;
		long time1 = ServerTimer.Instance.ServerTimeStamp;
		int sTime12 = (int)(geStTime - time1);

		int days1 = sTime12/(3600*24);
		sTime12-= days1 * 3600*24;
		int hours1 = sTime12/3600;
		sTime12-= hours1 * 3600;
		int minutes1 = sTime12 /60;
		sTime12-= minutes1 * 60;

		int seconds1 = sTime12;
		// Counts completed quests among the active ones, skipping null entries, and shows the
		// count on the quest badge.
		if (GameManager.Instance.questManager.activeQuests != null) {
			int count = 0;
			if (GameManager.Instance.questManager != null && GameManager.Instance.questManager.activeQuests != null) {
				foreach (QuestModal quest in GameManager.Instance.questManager.activeQuests) {
					if (quest != null && quest.isCompleted) {
						count++;
					}
				}
			}
			updateQuetBadgeViewWithCount (count);
		}
			// Reads only the first reward set, so timeBasedRewards must hold at least one entry.
			List<TimebasedRewardSet> rewardSet = GameManager.Instance.skDataHolder.timeBasedRewards;
			TimebasedRewardSet set = rewardSet [0];
			string termsArray = set.timeSlots;
			List<TimeBaseRewardModal> rewardInfo = set.rewardsInfo;
			int lastLoginTime = GameManager.Instance.gameSessionHandler.gameSession.currentDayActiveTime;
			// timeSlots is a comma-separated list of second marks; int.Parse throws on any entry
			// that is not a whole number.
			string[] timeTerms = termsArray.Split(',');
			int countdownTime = 0;
			// Takes the first mark in list order that is greater than today's active time.
			// Example: "600,1800,3600" with an active time of 900 picks 1800.
			for (int index = 0; index < timeTerms.Length; index++)
			{
				int time = int.Parse(timeTerms[index]);
				if (time > lastLoginTime)
				{
					countdownTime = time;
					break;
				}
			}
			// A countdown of 0 means no mark lies ahead, and the label reads "COMPLETED".
			// Otherwise the gap is shown as HH:MM:SS (1800 - 900 = 900 gives "00:15:00") and the
			// one-second loop is re-armed.
			if (countdownTime > 0)
			{


				int totalSeconds = countdownTime - lastLoginTime;
				int days = totalSeconds / (3600 * 24);
				totalSeconds -= days * 3600 * 24;
				int hours = totalSeconds / 3600;
				totalSeconds -= hours * 3600;
				int minutes = totalSeconds / 60;
				totalSeconds -= minutes * 60;
				int resultSeconds = totalSeconds;
				string dayString = days.ToString();
				if (days <= 9) { dayString = "0" + days.ToString(); }
				dayString = days.ToString();
				string hourString = hours.ToString();
				if (hours <= 9) { hourString = "0" + hours.ToString(); }
				string minuteString = minutes.ToString();
				if (minutes <= 9) { minuteString = "0" + minutes.ToString(); }
				string secondString = resultSeconds.ToString();
				if (resultSeconds <= 9) { secondString = "0" + resultSeconds.ToString(); }
				string time12 = hourString+":"+minuteString+":"+secondString;
				GameManager.Instance.timeManager.AddTimer(1.0f, UpdateShieldTimer);
				if (rewardTimeText != null)
				{
					rewardTimeText.text = time12;
				}
		}else{
			if (rewardTimeText != null)
			{
				rewardTimeText.text = "COMPLETED";
			}
		}

			// Runs on every tick, whichever branches were taken above.
			GameManager.Instance.gameSessionHandler.UpdateScore();
    }
 
    /// <summary>
    /// Returns the points field of the levelsInfo entry at the given index; an index outside the
    /// list throws ArgumentOutOfRangeException.
    /// </summary>
    public int GetLevelUpXp(int currentLevel)
    {
        List<SKLevelsInfo> levels = GameManager.Instance.skDataHolder.levelsInfo;
        SKLevelsInfo level = levels[currentLevel];
        int levelUpXp = level.points;
        return levelUpXp;
    }

    #region OnClick

    public void OnBedgesClick()
    {
    }

    public void OnIntelClick()
    {

    }

    /// <summary>
    /// Toggles the energy dropdown by its local y. At 0 it moves to -50, becomes visible and the
    /// quest button hides. At -50 it moves back to 0, hides and the quest button returns. Any other
    /// y does nothing.
    /// </summary>
    public void DropdownAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_button_tap", false, false, 1.0f);
		Debug.Log ("pos"+energyDropDown.transform.localPosition.y);
        // The y is read once before both checks, so the second check still sees the old value and
        // one call toggles only once. The int cast truncates, so a y of -49.9 matches neither
        // case.
        int posy = (int)energyDropDown.transform.localPosition.y;
        Vector3 localPos = energyDropDown.transform.localPosition;
        if (posy == 0)
        {
            if (questButton != null)
            {
                questButton.gameObject.SetActive(false);
            }
			localPos.y = -50;
            energyDropDown.SetActive(true);
			energyDropDown.transform.localPosition = localPos;
        }
		if (posy == -50)
        {
            localPos.y = 0;
            energyDropDown.transform.localPosition = localPos;
            energyDropDown.SetActive(false);
            if (questButton != null)
            {
                questButton.gameObject.SetActive(true);
            }
        }
    }
	/// <summary>
	/// Plays the intel vibration animation, then runs two chained 0.4 s scale tweens to (1,1,1),
	/// the first after a 0.3 s delay. Finally it calls IntelDropdownAction by name after 0.5 s,
	/// about 1.6 s in all. Renaming IntelDropdownAction breaks this string-based Invoke.
	/// </summary>
	void AnimateText(Transform tt){
		intelAnim.GetComponent<Animator>().enabled = true;
		intelAnim.GetComponent<Animator>().Play("Resource_Vibration", -1, 0);
		GoTweenConfig config1 = new GoTweenConfig().scale(new Vector3(1f, 1f, 1f), false);
		config1.setDelay(0.3f);

		GoTween tween1 = Go.to(tt, 0.4f,config1);
		tween1.setOnCompleteHandler((e) => {
			// Each tween is destroyed in its own completion handler before the next step starts.
			tween1.destroy();
			GoTween tween = Go.to(tt, 0.4f,  new GoTweenConfig().scale(new Vector3(1f, 1f, 1f), false));
			tween.setOnCompleteHandler((e2) => {
				tween.destroy();
				Invoke("IntelDropdownAction", 0.5f);
			});
		});
	}
	/// <summary>
	/// When the intel dropdown starts closed, this opens it, and AnimateText's delayed call toggles
	/// it closed again.
	/// </summary>
	public void AnimateIntelDropDown(){
		
		IntelDropdownAction();
		AnimateText(this.maxIntelText.transform);
	}
    /// <summary>
    /// Same toggle pattern as DropdownAction, with -35 as closed and -95 as open; the max label is
    /// refreshed on every call.
    /// </summary>
    public void IntelDropdownAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_button_tap", false, false, 1.0f);
        int posy = (int)intelDropDown.transform.localPosition.y;
        Vector3 localPos = intelDropDown.transform.localPosition;
		maxIntelText.text =  LocalizationManager.Instance.GetText("max").ToUpper()+": "+ GameManager.Instance.gameSessionHandler.totalIntelStorage;
		if (posy == -35)
        {
            localPos.y = -95;
            intelDropDown.SetActive(true);
			intelDropDown.transform.localPosition = localPos;
        }
        if (posy == -95)
        {
            localPos.y = -35;
            intelDropDown.transform.localPosition = localPos;
            intelDropDown.SetActive(false);
        }

    }

	/// <summary>
	/// Entry point for the HUD plus buttons; passes "Hud" as the source recorded in analytics.
	/// </summary>
	public void OnClickedPlusButtonAction(int index){

		PlusButtonsAction (index,"Hud");
	}
    /// <summary>
    /// Does nothing while the PvP tutorial is unfinished, the camera setup check fails, the level
    /// map is loaded, a tutorial is showing, or a manual campaign level is loaded. Otherwise it
    /// cancels any open base-builder options before opening a store view.
    /// </summary>
    public void PlusButtonsAction(int index,string drivenType)
    {
        if (!MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>().IsPvpTutorialCompleted() || camera_follow_and_zoom.WrongSetup())
        {
            return;
        }
        if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene")
        {
            return;
        }

        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            return;
        }

        if(MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
           
        {
            return;
        }
        

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);
        if (isWeaponSelectionActive)
        {
            GameManager.Instance.uiManager.BackClick();
        }
		// The handler is null when no BaseBuilderLoader.Instance exists.
		RoomLayoutHandler roomLayoutHandler = BaseBuilderLoader.Instance != null ? BaseBuilderLoader.Instance.roomLayoutHandler : null;
        if (BaseBuilderLoader.Instance != null)
        {
			// roomLayoutHandler came from the same instance, so it is set whenever this branch
			// runs.
			BaseBuilderOptionsController baseBuilderOptionsController = roomLayoutHandler.baseBuilder_optionController.GetComponent<BaseBuilderOptionsController>();
            if (baseBuilderOptionsController != null)
            {
                baseBuilderOptionsController.CancleOptionsClick();
				roomLayoutHandler.RemoveUnpurchased();
            }
        }
        // Analytics payload; tabName is added only on the path that opens the store tab.
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        data.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
        data.Add("securityRoomLevel", GameManager.Instance.gameSessionHandler.FetchLevel());
        data.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
		data.Add("drivenType", drivenType);
        // Outside spectate mode, or with no room layout handler, the offer panel opens through
        // EditModePanelSwitcher with the index and the method returns. Only in spectate mode does
        // it go on to the store tab.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && roomLayoutHandler != null && roomLayoutHandler.gestureRecogniser.spectate)
		{
        }
		else
		{
			BaseBuilderUIHandler uIHandler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler;
			uIHandler.EditModePanelSwitcher ("OfferPanel", index);
			return;
		}
        // Kept in a field because setContent is reached through Invoke and takes no arguments.
        tempIndex = index;

		Debug.Log ("index"+index);
		MainMenuHandler mainMenuHandler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler> ();

		// The item at index 4 is opened and its name is sent with the store_tab event, so
		// menuItems must hold at least five entries.
		ScrollMenuItem item = mainMenuHandler.menuItems[4];
		mainMenuHandler.MenuButtonClicked (item);

		data.Add("tabName", item.name);
		AnalyticsManager.FireAnalyticsEvent("store_tab", data);
		// Defers setContent through Invoke instead of calling it inline, after MenuButtonClicked
		// has switched the menu.
		Invoke ("setContent", 0);
    }

	/// <summary>
	/// Index handed from PlusButtonsAction to setContent.
	/// </summary>
	private int tempIndex;

	void setContent(){
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.offersMenu.GetComponent<CurrencyStoreScreen> ().StoreButtonClick (tempIndex);
	}


    /// <summary>
    /// Returns early while a base-builder tutorial is showing or the campaign manager reports the
    /// PvP tutorial unfinished. It closes an open level-map offers panel and weapon selection
    /// before creating the profile screen.
    /// </summary>
    public void ShowProfileScreen()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            return;
        }

        if (MainCanvas.MainCanvasInstance.campaignLevelsManager != null && !MainCanvas.MainCanvasInstance.campaignLevelsManager.IsPvpTutorialCompleted())
        {
            return;
        }
        
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);
        if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene" &&
            MainCanvas.MainCanvasInstance.campaignLevelsManager.offersPanel.gameObject.activeInHierarchy)
        {
            GameManager.Instance.uiManager.BackClick();
        }
        if (isWeaponSelectionActive)
        {
            GameManager.Instance.uiManager.BackClick();
        }
        GameObject obj = GameManager.Instance.uiManager.CreateScreen("ProfilePanel", true, string.Empty, true);
    }
    /// <summary>
    /// Shows the number of completed quests; zero clears the text and hides the badge. The
    /// activeInHierarchy checks skip redundant SetActive calls, but a badge under an inactive
    /// parent counts as inactive here.
    /// </summary>
    public void updateQuetBadgeViewWithCount(int count)
    {

        if (questBadge == null)
        {
            return;
        }
        if (count == 0)
        {
            questBadgeText.text = string.Empty;
            if (questBadge.gameObject.activeInHierarchy)
            {
                questBadge.gameObject.SetActive(false);
            }
        }
        else
        {
            questBadgeText.text = count.ToString();
            if (!questBadge.gameObject.activeInHierarchy)
            {
                questBadge.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Checks offline mode, tutorials and the PvP tutorial, hides the league badge, then on the
    /// level map closes an open offers panel before creating the leaderboard.
    /// </summary>
    public void ShowLeaderBoard()
    {
        if (GameManager.Instance.isOfflineMode)
        {
            return;
        }
        if (LevelManager.Instance != null && LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            return;
        }
        if (MainCanvas.MainCanvasInstance.campaignLevelsManager != null && !MainCanvas.MainCanvasInstance.campaignLevelsManager.IsPvpTutorialCompleted())
        {
            return;
        }
        if (honorLeaguebadge != null)
        {
            honorLeaguebadge.gameObject.SetActive(false);
        }

        // In the base builder a showing tutorial stops the call, after the league badge has
        // already been hidden above.
        if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "BaseBuilder")
        {
            if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
            {
                return;
            }
        }
        else if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene")
        {
            if (MainCanvas.MainCanvasInstance.campaignLevelsManager.offersPanel.gameObject.activeInHierarchy)
            {
                GameManager.Instance.uiManager.BackClick();
            }
        }
        GameObject obj = GameManager.Instance.uiManager.CreateScreen("LeaderBoardPanel_New", true, string.Empty, true);
        // On iPhone X class resolutions the created panel is scaled to 0.85 on every axis.
        bool isIphoneXscreen = Utility.IsIphoneXResolutionScreen();
        if (isIphoneXscreen)
        {
            Vector3 size = new Vector3(0.85f, 0.85f, 0.85f);
            obj.transform.localScale = size;
        }
    }

    /// <summary>
    /// Same show/hide pattern as the quest badge, used for the battle log count.
    /// </summary>
    public void updateBattleLogBadgeWithCount(int count)
    {
        if (BattleLogBadge == null)
        {
            return;
        }
        if (count == 0)
        {
            battelLogBadgeCount.text = string.Empty;
            if (BattleLogBadge.gameObject.activeInHierarchy)
            {
                BattleLogBadge.gameObject.SetActive(false);
            }
        }
        else
        {
            battelLogBadgeCount.text = count.ToString();
            if (!BattleLogBadge.gameObject.activeInHierarchy)
            {
                BattleLogBadge.gameObject.SetActive(true);
            }
        }
    }

    public void ShowTimeRewardsBoard()
    {
        GameObject obj = GameManager.Instance.uiManager.CreateScreen("TimeBasedRewardsAlert_New", true, string.Empty, true);
    }

    /// <summary>
    /// Runs one tick directly, which restarts the one-second loop when a countdown is still
    /// pending.
    /// </summary>
    public void startShieldTimer()
    {
        UpdateShieldTimer();
    }

    #endregion
}
