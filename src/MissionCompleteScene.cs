/*
 * Drives the end-of-mission screen. It fills the objective rows, stars, rewards and buttons from
 * the level state held by LevelManager and GameManager, and routes button taps to scene loads.
 * UpdateScreenForSuccess or UpdateScreenForFailure draws the result and grants rewards.
 * EnableButtons then reveals the matching button group and starts the looping star animation. The
 * fields isMissionfailed, starsCount, hasReward and failureRewardsAwarded carry the outcome
 * between these calls, so a draw call must come before EnableButtons. Reward amounts come from
 * configuration strings: "min-max" ranges and comma-separated blueprint codes, parsed here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// This class manages the button clicks and data for Mission complete screen
/// whenever mission is completed and if any rewards we get it binds them to the screen 
/// </summary>
public class MissionCompleteScene : UIBase
{
	/// <summary>
	/// starReward and starFailure are never shown themselves; only their sprites are copied onto
	/// star1 to star3.
	/// </summary>
	public Image starReward;
			public Image starFailure;
			public Image star1;
			public Image star2;
			public Image star3;
			public Image bgImage;
			public Image bgLinesImage;
			public Image border;
			/// <summary>
			/// obj1Status to obj3Status take the sprite of objStatusReward for a met objective, or
			/// of objFailReward for an unmet one.
			/// </summary>
			public Image obj1Status;
			public Image obj2Status;
			public Image obj3Status;
			public Image objStatusReward;
			public Image objFailReward;
			/// <summary>
			/// failedBg, failedBgLines, failedBorder and lineRef are sprite sources that
			/// UpdateScreenForFailure swaps onto bgImage, bgLinesImage, border and line.
			/// </summary>
			public Image failedBg;
			public Image failedBgLines;
			public Image failedBorder;
			public Image line;
			public Image lineRef;
			/// <summary>
			/// buttonRef supplies the sprite that Awake puts on the next and retry buttons while
			/// the campaign tutorial is at or before CT_COMPLETED_STAGEIII.
			/// </summary>
			public Image buttonRef;
			public Text obj1Text;
			public Text obj2Text;
			public Text obj3Text;
			public Text intelReward;
			public Text xpReward;
			public Text MissionTitle;
	/// <summary>
	/// OBJ1 to OBJ3 are the objective row containers. UpdateScreenForSuccess hides rows 2 and 3
	/// when the level has fewer objectives, and hides all three on campaign tutorial levels.
	/// </summary>
	public GameObject OBJ1;
	public GameObject OBJ2;
	public GameObject OBJ3;
	
			/// <summary>
			/// Set only by UpdateScreenForFailure. It then selects the failure branch in
			/// UpdateScreenForSuccess, EnableButtons and ButtonEnableAfterDelay.
			/// </summary>
			private bool isMissionfailed;
	
			public Text button1;
			public Text button2;
			public Text button3;
			/// <summary>
			/// EnableButtons shows exactly one of successButtons and failureButtons, based on
			/// isMissionfailed.
			/// </summary>
			public GameObject successButtons;
			public GameObject failureButtons;
			public GameObject basebuilderConitnue;
			public GameObject baseBuilderFail;
			public GameObject briefCasePanel;
			public GameObject replaySuccessBtn;
			public GameObject nextSuccessButton;
			public GameObject retryFailureButton;
			public GameObject baseFailureBtn;
			public Text briefCaseCount;
			/// <summary>
			/// Every image in this list is tinted red by UpdateScreenForFailure.
			/// </summary>
			public List<Image> coloredImages;
			public Text briefCaseName;
			public Image briefCaseImage;
			public Image  bluePrintImage;
			public Image bluePrintImage2;
			public Image bluePrintImage3;
			public Text badgesRewardTxt;
			public Text bluePrintRewardTxt;
			public Text bluePrintRewardTxt2;
			public Text bluePrintRewardTxt3;
			/// <summary>
			/// Indexed 0 to 2 by PlayStarEffect, one effect for each star result from one to three.
			/// </summary>
			public GameObject[] threeStarEffect;
			/// <summary>
			/// Ranges 0 to 3. It is zero on failure, otherwise the number of met objectives, or 3
			/// when all are met. It chooses the Retry or Replay analytics event, gates
			/// updatebriefCase and drives PlayStarAnimations.
			/// </summary>
			private int starsCount;
			/// <summary>
			/// Hidden on a success draw and shown by AwardRewardsForFailure on every failure draw.
			/// </summary>
			public GameObject FreevideosPanel;
			public Text intelVideoRewardTxt;

			/// <summary>
			/// True while OnClickedRestartButton runs, so that BackButtonPress skips its level map
			/// load during that window.
			/// </summary>
			private bool tappedOnRestartButton = false;

			/// <summary>
			/// Shown only for failed manual campaign levels that have recommended weapons, and
			/// never while the tutorial is at or before CT_COMPLETED_STAGEIII.
			/// </summary>
			[SerializeField]
			private GameObject recomWeaponsPanel;
			/// <summary>
			/// Each cell is filled from the level's recommended weapons in order; cells past the
			/// end of that list get null.
			/// </summary>
			[SerializeField]
			private RecomendedWeaponCell[] recomdedWeaponCells;

			/// <summary>
			/// Set by AwardRewards when the level's briefcase reward has not been shown yet;
			/// ButtonEnableAfterDelay reads it to reveal the briefcase.
			/// </summary>
			private bool hasReward;

			/// <summary>
			/// Makes AwardRewardsForFailure grant intel and XP once, even though it can be called
			/// several times for the same result.
			/// </summary>
			private bool failureRewardsAwarded;

        /// <summary>
        /// Routes back navigation by priority. Offline mode goes straight to the level map and
        /// stops. Base builder play tests and PVP return to the base builder editor. A player with
        /// no base builder stage done and the campaign tutorial at CT_COMPLETED_STAGEIII goes to
        /// TailorShopSequence. Anything else loads the level map.
        /// </summary>
        public override void BackButtonPress()
        {
            base.BackButtonPress();
			if (GameManager.Instance.isOfflineMode)
			{
				GameManager.Instance.LoadScene("LevelMapScene");
				return;
			}
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
            {
                GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
            }
            else if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.None && 
			         GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEIII)
            {
               GameManager.Instance.LoadScene("TailorShopSequence");
            }
			else if (!tappedOnRestartButton)
			{
				// Skipped while tappedOnRestartButton is set, so the level map does not replace
				// the scene load chosen by OnClickedRestartButton.
				GameManager.Instance.LoadScene("LevelMapScene");
			}
        }


        /// <summary>
        /// Resets the star count. While the campaign tutorial has not passed CT_COMPLETED_STAGEIII,
        /// it hides the replay and base failure buttons and gives the next and retry buttons the
        /// buttonRef sprite. Because baseFailureBtn is then inactive, a failure in EnableButtons
        /// neither shrinks the retry button nor schedules ButtonEnableAfterDelay.
        /// </summary>
        void Awake()
        {
		starsCount = 0;
		
		if((GameManager.Instance.gameSessionHandler.CampaignTutorialLevel)<= GameConstants.CT_COMPLETED_STAGEIII){
		replaySuccessBtn.SetActive(false);
		nextSuccessButton.GetComponent<Image>().sprite = buttonRef.sprite;
		retryFailureButton.GetComponent<Image>().sprite = buttonRef.sprite;
		baseFailureBtn.SetActive(false);
		}
}

	/// <summary>
	/// Function is called when the mission is successful
	/// Calculates the rewards and stars according to the mission completed
	/// </summary>
	public void UpdateScreenForSuccess(){
		
			
			// Everything in this block needs a live LevelManager and a non-PVP level. Otherwise
			// only the two tutorial checks at the end run, and no rewards are granted here.
			if (LevelManager.Instance && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP)
			{
				
				if(LevelManager.Instance && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST){
					GameManager.Instance.questManager.UpdateQuest(QuesTypes.ModifyBaseAndSave, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
				}

				// baseXp starts at 25 and is raised to 100, 200 or 300 by the star result below.
				int baseXp = 25;
				FreevideosPanel.SetActive(false);
				Objective[] levelObjectives = LevelManager.Instance.objectiveController.levelObjectives;
			MissionTitle.text = LocalizationManager.Instance.GetText("success").ToUpper();
				if (levelObjectives != null && levelObjectives.Length >= 1)
				{
					obj1Text.text = levelObjectives[0].description.ToUpper();
					Objective objective = levelObjectives[0];
					obj1Status.gameObject.SetActive(true);
					// totalCnt is the target a row must reach. For a KillEnemy objective that the
					// objective controller does not report as complete, the target becomes the
					// current enemy list size instead. Example: totalCount 5, completedCount 3 and
					// three enemies in the list gives a met row.
					int totalCnt = objective.totalCount;

					//Killallenemies Fix
					if (objective.objectiveType == ObjectiveType.KillEnemy && !LevelManager.Instance.objectiveController.IsKillEnemyObjectiveCompleted())
					{
						totalCnt = LevelManager.Instance.enemyController.enemiesList.Count;
					}

					if (objective.completedCount >= totalCnt)
					{
						obj1Status.sprite = objStatusReward.sprite;
					}
					else
					{
						obj1Status.sprite = objFailReward.sprite;
					}

				}

				// Unlike row 1, rows 2 and 3 hide their container when the level has too few
				// objectives.
				if (levelObjectives.Length >= 2)
				{
					obj2Text.text = levelObjectives[1].description.ToUpper();
					Objective objective = levelObjectives[1];
					obj2Status.gameObject.SetActive(true);

					int totalCnt = objective.totalCount;

					//Killallenemies Fix
					if (objective.objectiveType == ObjectiveType.KillEnemy && !LevelManager.Instance.objectiveController.IsKillEnemyObjectiveCompleted())
					{
						totalCnt = LevelManager.Instance.enemyController.enemiesList.Count;
					}

					if (objective.completedCount >= totalCnt)
					{
						obj2Status.sprite = objStatusReward.sprite;
					}
					else
					{
						obj2Status.sprite = objFailReward.sprite;
					}
				}
				else
				{
					OBJ2.SetActive(false);
				}

				if (levelObjectives.Length >= 3)
				{
					obj3Text.text = levelObjectives[2].description.ToUpper();
					Objective objective = levelObjectives[2];
					obj3Status.gameObject.SetActive(true);

					int totalCnt = objective.totalCount;

					//Killallenemies Fix
					if (objective.objectiveType == ObjectiveType.KillEnemy && !LevelManager.Instance.objectiveController.IsKillEnemyObjectiveCompleted())
					{
						totalCnt = LevelManager.Instance.enemyController.enemiesList.Count;
					}

					if (objective.completedCount >= totalCnt)
					{
						obj3Status.sprite = objStatusReward.sprite;
					}
					else
					{
						obj3Status.sprite = objFailReward.sprite;
					}
				}
				else{
					OBJ3.SetActive(false);
				}

				// Stars equal the number of met objectives, or three when all are met, and each
				// objective is tested with the same kill-enemy override as the rows above so the
				// stars match the ticks.
				if (levelObjectives.Length > 0) {
					int totCount = levelObjectives.Length;
					int metCount = 0;


					foreach (Objective objective in levelObjectives) {
						int totalCnt = objective.totalCount;

						//Killallenemies Fix
						if (objective.objectiveType == ObjectiveType.KillEnemy && !LevelManager.Instance.objectiveController.IsKillEnemyObjectiveCompleted())
						{
							totalCnt = LevelManager.Instance.enemyController.enemiesList.Count;
						}

						if (objective.completedCount >= totalCnt) {
							metCount++;
						}

					}
					// Worked cases: 3 of 3 met lights all stars, plays effect 2 and sets
					// starsCount to 3. 2 of 3 lights two stars and plays effect 1. 1 of 3 lights
					// one star and plays effect 0. With two objectives and one met, two stars
					// light and effect 1 plays, while starsCount becomes 1. With none met, no star
					// changes and starsCount is 0.
					if (metCount >= totCount) {
						star1.GetComponent<Image>().sprite = starReward.sprite;
						star2.GetComponent<Image>().sprite = starReward.sprite;
						star3.GetComponent<Image>().sprite = starReward.sprite;
						// The coroutine is started by its method name, so renaming PlayStarEffect
						// breaks these calls without a compile error.
						StartCoroutine("PlayStarEffect", 2);
						baseXp = 300;
					} else if (totCount == 2 && metCount == 1) {
						star1.GetComponent<Image>().sprite = starReward.sprite;
						star2.GetComponent<Image>().sprite = starReward.sprite;
						StartCoroutine("PlayStarEffect", 1);
						baseXp = 200;
					}
					if (totCount == 3) {
						if (metCount == 1) {
							star1.GetComponent<Image>().sprite = starReward.sprite;
							StartCoroutine("PlayStarEffect", 0);
							baseXp = 100;
						} else if (metCount == 2) {
							star1.GetComponent<Image>().sprite = starReward.sprite;
							star2.GetComponent<Image>().sprite = starReward.sprite;
							StartCoroutine("PlayStarEffect", 1);
							baseXp = 200;
						}
					}
					starsCount = (metCount >= totCount) ? 3 : metCount;

					// isMissionfailed is only true if UpdateScreenForFailure ran before this call.
					// In that case the failure view is redrawn and the success briefcase step is
					// not run.
					if (isMissionfailed) {
						UpdateScreenForFailure();
						AwardRewardsForFailure ();
					} else {
						AwardRewards();

					}
					LevelManager.Instance.FireAnalytics("Campaign_Battle_Victory",starsCount);
				


				}
			}
			if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage
            == GameSession.BaseBuilderStages.StageI && GameManager.Instance.gameSessionHandler.CurrentCampaignLevel == 3)
			{
				GameManager.Instance.tutorialLevelSuccess = false;
			}

			// Tutorial levels show no objective rows, overriding any rows turned on above.
			if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
			{
				OBJ1.SetActive(false);
				OBJ2.SetActive(false);
				OBJ3.SetActive(false);
			}
	}

	/// <summary>
	/// Awards the rewards for failure.
	/// </summary>
	private void AwardRewardsForFailure() {
		  // Grants intel and 5 XP for a failed mission from the level's first star reward, then
		  // shows the free video offer. Rooms and safes are counted and their hacked state is
		  // logged; their combined count divides the intel amount.
		  SecurityRoom[] rooms = LevelManager.Instance.rooms;
		  int roomCount = rooms.Length;
		int hackedRomms = 0;
		foreach (SecurityRoom room in rooms)
		{
		    if(room.isHacked)
		    {
		        Debug.Log("hacked");

		        hackedRomms++;
		    }
		    else
		    {
		        Debug.Log("not Hacked");
		    }
		   

		}

		   CollectibleSafe[] safes =LevelManager.Instance.safes;

		   int safeCount = safes.Length;
		   int hackedSafes = 0;
		foreach (CollectibleSafe safe in safes)
		{
		    if(safe.isHacked)
		    {
		          hackedSafes++;
		        Debug.Log("hacked");
		    }
		    else
		    {
		        Debug.Log("not Hacked");
		    }
		   

		}

			// currentLevel must resolve to a LevelModel. A level with no star rewards, or any call
			// after failureRewardsAwarded is set, skips the grant but still shows the video panel.
			LevelModel level = GameManager.Instance.skDataHolder.GetLevel (GameManager.Instance.gameSessionHandler.currentLevel);
			if (level.starRewards.Length > 0 && !failureRewardsAwarded) {
				CampaignLevelReward starReward = level.starRewards [0];
				string intelDef = starReward.intelReward;
				string badgesDef = starReward.badgesReward;
				// intelReward must hold two integers joined by '-'. Unity's integer Random.Range
				// excludes the max, so "10-20" yields 10 to 19.
				string[] intelValues = intelDef.Split ('-');
				int minIntel = int.Parse (intelValues [0]);
				int maxIntel = int.Parse (intelValues [1]);
				int intelAmount = UnityEngine.Random.Range (minIntel, maxIntel);
			if (intelAmount > 0) {
						// Intel is divided by the total of rooms and safes with integer division.
						// Example: 19 intel over 4 rooms and 2 safes gives 3. With no rooms and no
						// safes the value is not divided.
						if (roomCount + safeCount > 0)
							intelAmount = intelAmount/(roomCount+safeCount);
						intelReward.transform.parent.gameObject.SetActive(true);
						intelReward.text = "+" + intelAmount.ToString().ToUpper();
					}
	 
				// The XP label text is set, but its parent is hidden, so the 5 XP granted below is
				// not displayed.
				xpReward.text = "+" + 5;
				xpReward.gameObject.transform.parent.gameObject.SetActive(false);

				LevelManager.Instance.UpdateAnalyticsData ("xpReceived", 5);

					// Grants 5 XP and the divided intel through UpdateScore. A roll of 0 still
					// reaches this call with 0 intel and leaves the intel label hidden.
					GameManager.Instance.gameSessionHandler.UpdateScore(5, intelAmount,0,0, false);
					failureRewardsAwarded = true;
			}

			FreevideosPanel.SetActive(true);

			// The amount on this label comes from masterValues.videoIntelReward.
			// freeVideosButtonAction only requests the ad.
			intelVideoRewardTxt.text = "+ "+ GameManager.Instance.skDataHolder.masterValues.videoIntelReward.ToString();

	}

    /// <summary>
    /// Maps briefcase type numbers 1 to 5 to store icon sprites under Resources; any other number
    /// leaves the path empty. ButtonEnableAfterDelay passes the reward briefcase type cast to int,
    /// so that enum's numeric values must line up with these cases.
    /// </summary>
    public Sprite GetBriefCaseForType(int type)
    {
        string spritePath = string.Empty;
        switch (type)
        {
            case 1:
                spritePath = "Sprites/Store_Icons/wooden_box";
                break;
            case 2:
                spritePath = "Sprites/Store_Icons/silver_box";
                break;
            case 3:
                spritePath = "Sprites/Store_Icons/leather_box";
                break;
            case 4:
                spritePath = "Sprites/Store_Icons/gold_box";
                break;
            case 5:
                spritePath = "Sprites/Store_Icons/epic_box";
                break;
        }
        return Resources.Load<Sprite>(spritePath);
    }
	
	/// <summary>
	/// Awards the rewards.
	/// </summary>
	private void AwardRewards(){

        LevelModel level = GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.gameSessionHandler.currentLevel);

		// The briefcase stays hidden here; ButtonEnableAfterDelay shows it later when hasReward is
		// set.
		briefCaseImage.transform.parent.gameObject.SetActive (false);

        LevelModel currentLevel = null;

        // The level is found in two steps: first the episode whose objectCode equals the session's
        // current episode, then the level inside it with the session's current level code.
        List<EpisodeModel> episodes = GameManager.Instance.skDataHolder.episodes;
        EpisodeModel episode = episodes.Find((e) => e.objectCode == GameManager.Instance.gameSessionHandler.currentEpisode);
        if (episode != null)
        {
            LevelModel episodeLevel = episode.AllLevels.Find((e) => e.objectCode == GameManager.Instance.gameSessionHandler.currentLevel);
            if (episodeLevel != null)
            {
                currentLevel = episodeLevel;
            }
        }

        // badgesRewarded lets each level show the briefcase reward once. A level that is not
        // found shows no briefcase.
        if (currentLevel != null && currentLevel.badgesRewarded)
        {
			briefCaseImage.transform.parent.gameObject.SetActive(false);
        }
        else if (currentLevel != null)
        {
            // Marks the level so later wins skip the briefcase. hasReward tells
            // ButtonEnableAfterDelay to show it this time.
            hasReward = true;
            currentLevel.badgesRewarded = true;
            // Level "L1" is still marked as rewarded, but it never shows the briefcase.
            if (currentLevel.objectCode == "L1")
            {
                hasReward = false;
            }
        }
	}
			
	/// <summary>
	/// Gets the BluePrintModel type for str.
	/// </summary>
	/// <returns>The Blueprint type.</returns>
	/// <param name="type">Type.</param>
	private BluePrintModel.BluePrintType getBluePrintTypeForString(string type)
	{
		// Maps full names such as "Orange" or "shoeKnife" to blueprint types by exact,
		// case-sensitive match; any other string gives None. GetBluePrintModalForStr does the same
		// for short codes.
		BluePrintModel.BluePrintType bluePrintType=BluePrintModel.BluePrintType.None;
		
		if(type == "Orange")
		{
			bluePrintType  = BluePrintModel.BluePrintType.Orange;
		}
		else if(type == "Blue")
		{
			bluePrintType  = BluePrintModel.BluePrintType.Blue;
		}
		else if(type == "Red")
		{
			bluePrintType  = BluePrintModel.BluePrintType.Red;
		}
		else if(type == "Yellow")
		{
			bluePrintType  = BluePrintModel.BluePrintType.Yellow;
		}else if(type == "AR")
		{
		    bluePrintType  = BluePrintModel.BluePrintType.AR;
		}else if (type == "knife")
		{
		    bluePrintType = BluePrintModel.BluePrintType.knife;
		}	else if(type == "pistol")
		{
		    bluePrintType = BluePrintModel.BluePrintType.pistol;
		}else if(type == "shoeKnife")
        {
            bluePrintType = BluePrintModel.BluePrintType.shoeKnife;
        }else if(type == "umbrellaGun")
        {
            bluePrintType = BluePrintModel.BluePrintType.umbrellaGun;
        }else if(type == "automaticGun")
        {
            bluePrintType = BluePrintModel.BluePrintType.automaticGun;
        }else if(type == "sleepDart")
        {
            bluePrintType = BluePrintModel.BluePrintType.sleepDart;
        }else if(type == "cufflinkMine")
        {
            bluePrintType = BluePrintModel.BluePrintType.cufflinkMine;
        }else if(type == "grenade")
        {
            bluePrintType = BluePrintModel.BluePrintType.grenade;
        }
		
		return bluePrintType;
	}
	
	/// <summary>
	/// Plays the star effect.
	/// </summary>
	/// <returns>The star effect.</returns>
	/// <param name="index">Index.</param>
	private IEnumerator PlayStarEffect(int index)
	{
		// Waits one second, then turns on the effect at index. index must be 0 to 2 and within
		// threeStarEffect.
		yield return new WaitForSeconds(1.0f);
		threeStarEffect[index].SetActive(true);
	}
	
	/// <summary>
	/// Updatebriefs the case.
	/// </summary>
	/// <param name="txt">Text.</param>
	public void updatebriefCase(string txt)
	{
		
		// Shows the briefcase name. If at least one star was earned, it grants badges and
		// blueprints from the first reward entry of the briefcase config named txt.
		briefCaseName.text = txt;
        // Fields are copied onto a new modal, so setting starRating below does not write to the
        // configured briefcase object.
        BriefCaseModal modal = new BriefCaseModal();
        BriefCaseModal modBriefModal = GetBriefCaseForName(txt);
        if (modBriefModal != null)
        {
            modal.type = modBriefModal.type;
            modal.name = modBriefModal.name;
            modal.unlockTime = modBriefModal.unlockTime;
            modal.speedUpBadges = modBriefModal.speedUpBadges;
            modal.currentTime = modBriefModal.currentTime;
            modal.isOpen = modBriefModal.isOpen;
            modal.starRating = modBriefModal.starRating;
            modal.rewardsModal = modBriefModal.rewardsModal;
        }
		modal.starRating = starsCount;
		
		// A failed or zero-star result stops here and grants nothing.
		if(starsCount == 0)
			return;

		BriefCaseRewardModal model=null;
		model = modal.rewardsModal[0];

        // badgesRange is "min-max"; with no '-' there is only one part and the badge grant is
        // skipped. "5-10" gives 5 to 9 badges, added through UpdateScore and shown on
        // badgesRewardTxt.
        string badgesDef = model.badgesRange;
        string[] badgesValues = badgesDef.Split('-');
        if (badgesValues.Length > 1)
        {
            int minBadges = int.Parse(badgesValues[0]);
            int maxBadges = int.Parse(badgesValues[1]);
            int badgesCount = UnityEngine.Random.Range(minBadges, maxBadges);

            GameManager.Instance.gameSessionHandler.UpdateScore(0, 0, badgesCount, 0, false);
            badgesRewardTxt.text = "+" + badgesCount.ToString();
            badgesRewardTxt.transform.parent.gameObject.SetActive(true);
        }

        string bluePrintsRange = model.bluePrintsRange;
        string bluePrints = model.bluePrints;
        // bluePrintsRange must contain a '-' with an integer on each side, because both parts are
        // parsed directly.
        string[] bluePrintValues = bluePrintsRange.Split('-');
        int minBluePrints = int.Parse(bluePrintValues[0]);
        int maxBluePrints = int.Parse(bluePrintValues[1]);
        // bluePrintsCount is worked out here but not used below.
        int bluePrintsCount = UnityEngine.Random.Range(minBluePrints, maxBluePrints);

        // bluePrints is a comma-separated list of short codes. For example, "O,B,AR" gives Orange,
        // Blue and AR; unknown codes become None.
        string[] bluePrintTypes = bluePrints.Split(',');
        BluePrintModel.BluePrintType[] prints = new BluePrintModel.BluePrintType[bluePrintTypes.Length];
        for (int i = 0; i < bluePrintTypes.Length; i++)
        {
            prints[i] = GetBluePrintModalForStr(bluePrintTypes[i]);
        }
        // Picks one listed type at random. Integer Random.Range excludes the max, so the index
        // runs from 0 to the count minus 1.
        int randomIndex = UnityEngine.Random.Range(0, bluePrintTypes.Length);
        if (randomIndex < bluePrintTypes.Length)
        {
            BluePrintModel.BluePrintType type = prints[randomIndex];
            // Random.Range(1, 5) gives 1 to 4; the amount is granted and shown on the label.
            int bluePrintAmt = UnityEngine.Random.Range(1, 5);
            GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(type, bluePrintAmt);
            bluePrintRewardTxt.text = "+" + bluePrintAmt.ToString();
            bluePrintRewardTxt.transform.parent.gameObject.SetActive(true);
            // Only the four colour types tint bluePrintImage; other types leave its colour as it
            // was.
            if (type == BluePrintModel.BluePrintType.Orange)
            {
                bluePrintImage.color = new Color(1.0f,0.64f,0.0f);
            }
            if (type == BluePrintModel.BluePrintType.Blue)
            {
                bluePrintImage.color = Color.blue;
            }
            if (type == BluePrintModel.BluePrintType.Red)
            {
                bluePrintImage.color = Color.red;
            }
            if (type == BluePrintModel.BluePrintType.Yellow)
            {
                bluePrintImage.color = Color.yellow;
            }
        }
        else
        {
            if (bluePrintTypes.Length > 0)
            {
                BluePrintModel.BluePrintType type = prints[0];
                int bluePrintAmt = UnityEngine.Random.Range(1, 3);
                bluePrintRewardTxt.text = "+" + bluePrintAmt.ToString();
                bluePrintRewardTxt.transform.parent.gameObject.SetActive(true);
                if (type == BluePrintModel.BluePrintType.Orange)
                {
                    bluePrintImage.color = Color.magenta;
                }
                if (type == BluePrintModel.BluePrintType.Blue)
                {
                    bluePrintImage.color = Color.blue;
                }
                if (type == BluePrintModel.BluePrintType.Red)
                {
                    bluePrintImage.color = Color.red;
                }
                if (type == BluePrintModel.BluePrintType.Yellow)
                {
                    bluePrintImage.color = Color.yellow;
                }
            }
        }

		
	}

    /// <summary>
    /// Maps the short codes used in briefcase configs, such as "O", "SK" or "CM", to blueprint
    /// types by exact match; unknown codes give None.
    /// </summary>
    BluePrintModel.BluePrintType GetBluePrintModalForStr(string code)
    {
        BluePrintModel.BluePrintType type = BluePrintModel.BluePrintType.None;

        if (code == "O")
        {
            type = BluePrintModel.BluePrintType.Orange;
        }
        else if (code == "B")
        {
            type = BluePrintModel.BluePrintType.Blue;
        }
        else if (code == "R")
        {
            type = BluePrintModel.BluePrintType.Red;
        }
        else if (code == "Y")
        {
            type = BluePrintModel.BluePrintType.Yellow;
        }
        else if (code == "AR")
        {
            type = BluePrintModel.BluePrintType.AR;
        }
        else if (code == "K")
        {
            type = BluePrintModel.BluePrintType.knife;
        }
        else if (code == "P")
        {
            type = BluePrintModel.BluePrintType.pistol;
        }
        else if (code == "SK")
        {
            type = BluePrintModel.BluePrintType.shoeKnife;
        }
        else if (code == "UG")
        {
            type = BluePrintModel.BluePrintType.umbrellaGun;
        }
        else if (code == "AG")
        {
            type = BluePrintModel.BluePrintType.automaticGun;
        }
        else if (code == "SD")
        {
            type = BluePrintModel.BluePrintType.sleepDart;
        }
        else if (code == "CM")
        {
            type = BluePrintModel.BluePrintType.cufflinkMine;
        }
        else if (code == "G")
        {
            type = BluePrintModel.BluePrintType.grenade;
        }
        else
        {
            type = BluePrintModel.BluePrintType.None;
        }
        return type;
    }
	
	/// <summary>
	/// Gets the brief case for name.
	/// </summary>
	/// <returns>The brief case for name.</returns>
	/// <param name="name">Name.</param>
	public BriefCaseModal GetBriefCaseForName(string name)
	{
		// Returns the configured briefcase for the exact names Wooden, Leather, Silver, Gold or
		// Epic, and null for any other name.
		BriefCaseModal modal=null;
		switch(name)
			{
				case "Wooden":
					modal=GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
					break;
				case "Leather":
					modal=GameManager.Instance.skDataHolder.breifCaseInfo.leatherBriefCase;
					break;
				case "Silver":
					modal=GameManager.Instance.skDataHolder.breifCaseInfo.silverBriefCase;
					break;
				case "Gold":
					modal=GameManager.Instance.skDataHolder.breifCaseInfo.goldBriefCase;
					break;
				case "Epic":
					modal=GameManager.Instance.skDataHolder.breifCaseInfo.epicBriefCase;
					break;
				
			}
		return modal;
	}
		
			/// <summary>
			/// Redraws the screen as a defeat: analytics, red title and tints, failure background
			/// sprites, every shown objective marked unmet, and all stars empty. It then grants the
			/// failure rewards. It sets starsCount to 0 and isMissionfailed, which EnableButtons
			/// and ButtonEnableAfterDelay read later.
			/// </summary>
			public void UpdateScreenForFailure(){

				//updateAnalytics:
			
				LevelManager.Instance.FireAnalyticsForBattleQuit("Campaign_Battle_Defeat");

				briefCaseImage.transform.parent.gameObject.SetActive (false);
			MissionTitle.color = Color.red;
			MissionTitle.text = LocalizationManager.Instance.GetText("failure").ToUpper();
				foreach (Image img in coloredImages) {
					img.color = Color.red;
				}
			bgImage.GetComponent<Image>().sprite = failedBg.sprite;
			bgLinesImage.GetComponent<Image>().sprite = failedBgLines.sprite;
			border.GetComponent<Image>().sprite = failedBorder.sprite;
			line.GetComponent<Image>().sprite = lineRef.sprite;
				Objective[] levelObjectives = LevelManager.Instance.objectiveController.levelObjectives;
				if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage
            == GameSession.BaseBuilderStages.StageI && GameManager.Instance.gameSessionHandler.CurrentCampaignLevel == 3)
				{
					GameManager.Instance.tutorialLevelSuccess = false;
				}
				// Rows are only filled here. Unlike the success path, rows 2 and 3 are not hidden
				// when the level has fewer objectives.
				if (levelObjectives.Length >= 1)
				{
					obj1Text.text = levelObjectives[0].description.ToUpper();
				obj1Status.sprite = objFailReward.sprite;
					obj1Status.gameObject.SetActive(true);
				}
				if (levelObjectives.Length >= 2)
				{
				obj2Status.sprite = objFailReward.sprite;
					obj2Text.text = levelObjectives[1].description.ToUpper();
					obj2Status.gameObject.SetActive(true);
				}
				if (levelObjectives.Length >= 3)
				{
					obj3Text.text = levelObjectives[2].description.ToUpper();
				obj3Status.sprite = objFailReward.sprite;
					obj3Status.gameObject.SetActive(true);
				}
				star1.GetComponent<Image>().sprite = starFailure.sprite;
				star2.GetComponent<Image>().sprite = starFailure.sprite;
				star3.GetComponent<Image>().sprite = starFailure.sprite;
				// starsCount 0 makes updatebriefCase grant nothing and makes PlayStarAnimations
				// use child 1 for every star.
				starsCount = 0;
				isMissionfailed = true;
			// button1 is optional; when it is assigned, its label becomes the localized "map"
			// text.
			if(button1 != null){
				button1.text = LocalizationManager.Instance.GetText("map").ToUpper();
			}

				// The failure rewards are awarded here as well. If UpdateScreenForSuccess later
				// sees isMissionfailed, it calls this method and AwardRewardsForFailure again, but
				// the rewards are granted only once.
				AwardRewardsForFailure ();

		}
		
		/// <summary>
		/// Sets the color of the star.
		/// </summary>
		/// <param name="star">Star.</param>
		private void SetStarColor(GameObject star)
		{
			// Tints every Image below star green. GetComponentsInChildren also returns star's own
			// transform, which the check skips. Each descendant must carry an Image component.
			Transform[] starChilds=star.GetComponentsInChildren<Transform>();
			foreach (Transform child in starChilds) {
					if(child != star.transform)
						child.GetComponent<Image>().color = Color.green;

			
			}
		}





		/// <summary>
		/// Plays the tap sound, clears the restart flag, sends the L1 event for manual campaign
		/// levels, marks the mission as not completed and goes back through the UI manager.
		/// </summary>
		public void OnClickedMapButton()
		{

			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource],"sfx_button_tap", false, false, 1.0f);
		tappedOnRestartButton = false;
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            UpdateAnalytics();
        }
			LevelManager.Instance.missionCompleted = false;
			GameManager.Instance.uiManager.BackClick();

		}


		/// <summary>
		/// Orns the click main menu button.
		/// </summary>
		public void OnClickMainMenuButton()
		{
		// Goes back through the UI manager, then loads the level map in offline mode, or the base
		// builder editor otherwise.
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource],"sfx_button_tap", false, false, 1.0f);
		LevelManager.Instance.missionCompleted = false;
		GameManager.Instance.uiManager.BackClick();


		if(GameManager.Instance.isOfflineMode)
		{
			GameManager.Instance.LoadScene("LevelMapScene");
		}
		else
		{
			GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
		}
		}


		/// <summary>
		/// Orns the clicked restart button.
		/// </summary>
		public void OnClickedRestartButton()
		{


			// Restarts the mission. It stops the level sounds, removes enemies and goes back. It
			// then reloads according to the base builder stage, fires Retry or Replay analytics,
			// resets the "Intel" PlayerPrefs entry and resumes time.
			LevelManager.Instance.missionCompleted = false;

		// Set before BackClick, so if BackButtonPress runs in that call it does not load the level
		// map over the restart.
		tappedOnRestartButton = true;

		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource],"sfx_button_tap", false, false, 1.0f);
		//Stop music
		SoundManager.Instance.Stop("sfx_music_combat");
	
		SoundManager.Instance.Stop("sfx_sneakwalk");
			SoundManager.Instance.Stop("CufflinkMineBeep");
			SoundManager.Instance.Stop("sfx_alarm");

		LevelManager.Instance.enemyController.DeleteEnemies();
			LevelManager.Instance.missionCompleted = false;
		GameManager.Instance.uiManager.BackClick();


        //Level Model
        LevelModel model;
		// At base builder stage II, a weapon tutorial reloads Mission and returns before the
		// analytics, intel reset and Resume below. Otherwise the level selection screen opens for
		// the current level code with the default weapon list. Other stages reload Mission with
		// the current base and level type.
		if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII)
        {

			if(LevelManager.Instance.mainDriver.weaponTutorial)
			{
				GameManager.Instance.LoadScene("Mission");
				return;
			}
			else
			{
			model  = GameManager.Instance.skDataHolder.GetLevel (GameManager.Instance.currentLevelCode);

			GameManager.Instance.gamePlayType = GamePlayType.Campaign;
				GameObject levelSelectionScreen = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2",true);
				GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
				levelSelectionScreen.GetComponent<LevelScreen>().Init(model);
			}
        }
        else
        {
			GameManager.Instance.LoadScene("Mission",GameManager.Instance.CurrentBaseName, GameManager.Instance.levelStates.LevelType, 2.5f);
        }

			// Sums the energy from each selected armory's level data for the energyUsed parameter;
			// a null selection gives 0.
			int totalEnergy = 0;
			if(GameManager.Instance.gameSessionHandler.selectedArmories!=null)
			{
            for (int i = 0; i < GameManager.Instance.gameSessionHandler.selectedArmories.Count; i++)
            {
                ArmoryModel armory = GameManager.Instance.skDataHolder.GetArmory(GameManager.Instance.gameSessionHandler.selectedArmories[i].objectCode);
                ArmoryLevelData data = GameManager.Instance.skDataHolder.GetArmoryLevelData(GameManager.Instance.gameSessionHandler.selectedArmories[i].objectCode);

                totalEnergy = totalEnergy + data.energy;
                
            }
			
			}

        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        eventParameters.Add("campaignLevel", GameManager.Instance.gameSessionHandler.currentLevel);
        eventParameters.Add("playerLevel", "" + GameManager.Instance.gameSessionHandler.level);
        eventParameters.Add("intelCount", "" + GameManager.Instance.gameSessionHandler.intel);
        eventParameters.Add("badgeCount", "" + GameManager.Instance.gameSessionHandler.badges);
        eventParameters.Add("honorPoints", "" + GameManager.Instance.gameSessionHandler.honorPoints);
        eventParameters.Add("energyUsed", "" + totalEnergy);

        // Zero stars, which includes every failure, counts as a retry; any star counts as a
        // replay.
        if(starsCount == 0){
        	AnalyticsManager.FireAnalyticsEvent("Campaign_Retry", eventParameters);
        }else{
        	AnalyticsManager.FireAnalyticsEvent("Campaign_Replay", eventParameters);
        }

			//SPeed UP intel Reset

			PlayerPrefs.SetInt("Intel",0);

		LevelManager.Instance.timeManager.Resume ();

		// Cleared only at the end, so it stays true through the scene load calls above.
		tappedOnRestartButton = false;

		}

		//Button down
		public void EnableButtons()
		{
		// Reveals the success or failure button group, fills recommended weapons for failed manual
		// campaign levels and starts the looping star animation. The main button may first be
		// shrunk to zero scale with its animator off; ButtonEnableAfterDelay restores it 0.5
		// seconds later.
		if(isMissionfailed)
		{
			// On failure, the retry button is shrunk and its restore scheduled only when
			// baseFailureBtn is active. Otherwise no delayed step runs, so the briefcase is not
			// shown.
			if(baseFailureBtn.activeSelf && retryFailureButton){
			retryFailureButton.GetComponent<RectTransform> ().localScale = Vector3.zero;
			retryFailureButton.GetComponent<Animator> ().enabled = false;
				// Invoke finds the method by name, so renaming ButtonEnableAfterDelay breaks this
				// call without a compile error.
				Invoke ("ButtonEnableAfterDelay", .5f);
			}
		}
		else
		{
			// On success, the next button is shrunk only when replay is also shown. The delayed
			// step is always scheduled, and it is also where the briefcase appears.
			if(nextSuccessButton.activeSelf && replaySuccessBtn.activeSelf){
				nextSuccessButton.GetComponent<RectTransform> ().localScale = Vector3.zero;
				nextSuccessButton.GetComponent<Animator> ().enabled = false;
			}
		Invoke ("ButtonEnableAfterDelay", .5f);
		}
		
		successButtons.SetActive(!isMissionfailed);
		failureButtons.SetActive(isMissionfailed);

			if (isMissionfailed && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
				LevelModel level = GameManager.Instance.skDataHolder.GetLevel (GameManager.Instance.gameSessionHandler.currentLevel);
				if (level.recomedWeapons != null) {
					recomWeaponsPanel.SetActive (isMissionfailed);
					// Every cell is initialised. Cell i gets the level's i-th recommendation, or
					// null when the list is shorter. Example: 3 cells and 2 recommendations leaves
					// the third cell with null.
					for (int i = 0; i < recomdedWeaponCells.Length; i++) {
						RecomedWeapons recWeadonInfo = null;
						if (level.recomedWeapons.Count > i) {
							recWeadonInfo = level.recomedWeapons [i];
						}
						recomdedWeaponCells [i].Init (recWeadonInfo);
					}
				}
			}
		// Players at or before CT_COMPLETED_STAGEIII never see the panel, even if the code above
		// turned it on.
		if((GameManager.Instance.gameSessionHandler.CampaignTutorialLevel)<= GameConstants.CT_COMPLETED_STAGEIII){
		recomWeaponsPanel.SetActive(false);
		}
		StartCoroutine (PlayStarAnimations ());
		}

		//Delay
		private IEnumerator PlayStarAnimations()
		{
		// After 0.5 seconds it disables the screen Animator, then walks the three stars for one
		// second each. An earned star enables its Animator; an unearned one shows child
		// childIndex. Both are turned off after that second. The coroutine then starts itself
		// again, so the cycle repeats while this object stays active.
		yield return new WaitForSeconds (.5f);
		this.GetComponent<Animator> ().enabled = false;

		int childIndex = 0;
		// Child 1 is used for every star on a zero-star result, and child 0 for the unearned stars
		// of a partial win. Example: starsCount 2 animates star1 and star2 and shows star3's child
		// 0.
		if (starsCount == 0) {
			childIndex = 1;
		} else {
			childIndex = 0;
		}

		if (starsCount >= 1) {
			star1.GetComponent<Animator> ().enabled = true;
		} else {
			star1.transform.GetChild (childIndex).gameObject.SetActive (true);
		}
		yield return new WaitForSeconds (1f);
		star1.GetComponent<Animator> ().enabled = false;
		star1.transform.GetChild (childIndex).gameObject.SetActive (false);
		if (starsCount >= 2) {
			star2.GetComponent<Animator> ().enabled = true;
		} else {
			star2.transform.GetChild (childIndex).gameObject.SetActive (true);
		}
		yield return new WaitForSeconds (1f);
		star2.GetComponent<Animator> ().enabled = false;
		star2.transform.GetChild (childIndex).gameObject.SetActive (false);
		if (starsCount >= 3) {
			star3.GetComponent<Animator> ().enabled = true;
		} else {
			star3.transform.GetChild (childIndex).gameObject.SetActive (true);
		}
		yield return new WaitForSeconds (1f);
		star3.GetComponent<Animator> ().enabled = false;
		star3.transform.GetChild (childIndex).gameObject.SetActive (false);
		StartCoroutine (PlayStarAnimations ());
		}
		//Delay
		private void ButtonEnableAfterDelay()
		{
		// Runs 0.5 seconds after EnableButtons. It restores the scale and animator of the retry or
		// next button, then, when hasReward is set, shows the briefcase with the icon for the
		// controller's reward briefcase type.
		if(isMissionfailed)
		{
			retryFailureButton.GetComponent<RectTransform> ().localScale = Vector3.one;
			retryFailureButton.GetComponent<Animator> ().enabled = true;
		}
		else
		{
			nextSuccessButton.GetComponent<RectTransform> ().localScale = Vector3.one;
			nextSuccessButton.GetComponent<Animator> ().enabled = true;
		}
			if (hasReward) {
			briefCaseImage.transform.parent.gameObject.SetActive (true);
						briefCaseImage.sprite = GetBriefCaseForType ((int)GameManager.Instance.briefCaseController.GetRewardBriefCase ().type);
				}

		}

    /// <summary>
    /// Sends the L1_2A20 event only when the current level code is "L1".
    /// </summary>
    private void UpdateAnalytics()
    {
        if(GameManager.Instance.gameSessionHandler.currentLevel == "L1")
        {
            AnalyticsManager.FireAnalyticsEvent("L1_2A20", null);
        }
    }

	/// <summary>
	/// Only requests a video ad through GameManager; any reward for watching it is handled there.
	/// </summary>
	public void freeVideosButtonAction(){
		//show video here
		GameManager.Instance.ShowVideoAd (true);

	}
}
