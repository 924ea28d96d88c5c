/*
 * Builds the end-of-battle result screen: one of UpdateScreenForSuccess or UpdateScreenForFailure
 * fills in stars, texts, rewards and analytics for the loaded level type, then EnableButtons shows
 * the matching button and starts the star animation loop. The two update methods record the
 * outcome in isMissionfailed, which EnableButtons reads, so they must run before it. Rewards are
 * rolled here with UnityEngine.Random and written straight into the session through UpdateScore.
 * Leaving goes through BackButtonPress, which loads the base builder scene unless a restart is in
 * progress. Briefcase and blueprint helpers turn names and short codes into sprites, models and
 * blueprint types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VictoryScreen : UIBase
{
	public Image star1;
	public Image star2;
	public Image star3;
	public Image starSuccess;
	public Image starFailure;
	public List<Image> colorElements;
	public Image borderImg;
	public Image bgImage;
	public Image bgLines;
	public Image bgFailure;
	public Image bgLinesFailure;
	public Image borderFailure;
	public Image line;
	public Image lineRef;
	public Text victoryText;
	public Text baseBuilderDescription;
	public Image bluePrintImage,bluePrintImage2,bluePrintImage3;
	public Text badgesRewardTxt;
	public Text bluePrintRewardTxt1,bluePrintRewardTxt2,bluePrintRewardTxt3;
	public Text retryCostText;
	public GameObject successBtn;
	public GameObject failureBtn;
	public Text objectiveText1;
	public Text objectiveText2;
	public Image objectiveImage1;
	public Image objectiveImage2;
	public Image objSuccessImg;
	public Image objFailImg;
	public Text xpRewardText;
	public Text intelRewardText;
	public Text trophiesRewardText;
	public Text briefcaseRewardText;
	public Text damageText;
	public Image briefCaseImage;
	/// <summary>
	/// One effect object per star count, indexed by stars minus one and shown by PlayStarEffect.
	/// </summary>
	public GameObject[] threeStarEffect;
	/// <summary>
	/// Set by the two UpdateScreenFor methods and read by EnableButtons to pick which button group
	/// is active.
	/// </summary>
	bool isMissionfailed;
	/// <summary>
	/// Raised while a restart is being started so that a BackButtonPress call made during it skips
	/// loading the base builder scene.
	/// </summary>
	bool tappedOnRestartButton;
	public override void BackButtonPress()
	{
		base.BackButtonPress();
		if(!tappedOnRestartButton)
		    GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, 1.5f);
	}
	/// <summary>
	/// info is indexed directly in the PVP branch, so it must hold the keys "intel", "honorPoints"
	/// and "damage"; a missing key throws, while a null value just skips that row.
	/// </summary>
	public void UpdateScreenForSuccess(Dictionary<string, object> info)
	{
		isMissionfailed = false;
		// The tutorial only needs a description line, so it returns before any stars, rewards or
		// analytics are touched.
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
		{
			baseBuilderDescription.text = "YOU HAVE COMPLETED THIS TRAINING";
			return;
		}
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
		{
			LevelManager.Instance.GetAnalyticsData().Add("playersecurityroomlevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
			LevelManager.Instance.GetAnalyticsData().Add("currentIntel", string.Empty + GameManager.Instance.gameSessionHandler.intel);
			LevelManager.Instance.GetAnalyticsData().Add("currentBadges", string.Empty + GameManager.Instance.gameSessionHandler.badges);
			LevelManager.Instance.FireAnalyticsForBattleQuit("base_save_sucess");
			victoryText.text = LocalizationManager.Instance.GetText("successfullySaved").ToUpper();
			baseBuilderDescription.text = LocalizationManager.Instance.GetText("baseSecured").ToUpper();
		}
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
		{
			// Fills stars left to right, e.g. 2 stars turns star1 and star2 to the success sprite
			// and leaves star3 as it was.
			int starCount = LevelManager.Instance.objectiveController.levelStars;
			if(GameManager.Instance.levelStates != null &&GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
			{
				starCount = 3;
			}
			if(starCount > 0)
			{
				star1.sprite = starSuccess.sprite;
			}
			if(starCount > 1)
			{
				star2.sprite = starSuccess.sprite;
			}
			if(starCount >2)
			{
				star3.sprite = starSuccess.sprite;
			}
			// Starts by name after a one second delay; with 2 stars this shows threeStarEffect[1].
			StartCoroutine("PlayStarEffect",starCount-1);
			victoryText.text = LocalizationManager.Instance.GetText("success").ToUpper();
			// The integer overload excludes the upper bound, so the XP is 80 to 119.
			int receivedXp = UnityEngine.Random.RandomRange(80, 120);
			xpRewardText.text = "+" + receivedXp.ToString();
			int reward_intel = 0;
			if(info["intel"] != null)
			{
				intelRewardText.text = "+" + info["intel"];
				reward_intel = int.Parse(info["intel"].ToString());
				intelRewardText.transform.parent.gameObject.SetActive(true);
			}
			GameManager.Instance.gameSessionHandler.UpdateScore(receivedXp, 0);
			if(info["honorPoints"] != null)
			{
				trophiesRewardText.text = "+" + info["honorPoints"];
				trophiesRewardText.transform.parent.gameObject.SetActive(true);
			}
			if(info["damage"] != null)
			{
				damageText.text = info["damage"].ToString()+"%";
			}
			AddPvpRewards();
			LevelManager.Instance.GetAnalyticsData().Add("opponentId", GameManager.Instance.pvpController.currentOpponentId);
			LevelManager.Instance.GetAnalyticsData().Add("opponentName", GameManager.Instance.pvpController.currentGuestName);
			LevelManager.Instance.GetAnalyticsData().Remove("xpReceived");
			LevelManager.Instance.FireAnalytics("pvp_Battle_Victory", starCount);
			
			if(GameManager.Instance.gameSessionHandler.PVPTutorialFinished||GameManager.Instance.gameSessionHandler.PVPRevangeTutorialFinished)
			{
				if(!GameManager.Instance.gameSessionHandler.PVPTutorialFinished)
				{
					AnalyticsManager.FireAnalyticsEvent ("tutorial_v2Step_54","win");
				}
			}
		}
	}
	/// <summary>
	/// Maps a briefcase type number to its store icon sprite and loads it from Resources; 1 is
	/// wooden, 2 silver, 3 leather, 4 gold and 5 epic, and other values match no case.
	/// </summary>
	public Sprite GetBriefCaseForType(int type)
	{
		string path = string.Empty;
		switch(type)
		{
		case 1:
		{
			path = "Sprites/Store_Icons/wooden_box";
			break;
		}
		case 3:
		{
			path = "Sprites/Store_Icons/leather_box";
			break;
		}
		case 2:
		{
			path = "Sprites/Store_Icons/silver_box";
			break;
		}
		case 4:
		{
			path = "Sprites/Store_Icons/gold_box";
			break;
		}
		case 5:
		{
			path = "Sprites/Store_Icons/epic_box";
			break;
		}
		}
		Sprite sprite = Resources.Load<Sprite>(path);
		return sprite;
	}
	private IEnumerator PlayStarEffect(int index)
	{
		yield return new WaitForSeconds(1f);
		threeStarEffect[index].SetActive(true);
	}

	/// <summary>
	/// Returns the shared briefcase model from the data holder for one of five exact names, or null
	/// when the name matches none of them.
	/// </summary>
	public BriefCaseModal GetBriefCaseForName(string name)
	{
		BriefCaseModal model = null;
		switch(name)
		{
		  
        case "Wooden":
            {
                model = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
                break;
            }
		case "Leather":
        {
            model = GameManager.Instance.skDataHolder.breifCaseInfo.leatherBriefCase;
            break;
		}
		case "Silver":
        {
            model = GameManager.Instance.skDataHolder.breifCaseInfo.silverBriefCase;
            break;
		}
		case "Gold":
        {
            model = GameManager.Instance.skDataHolder.breifCaseInfo.goldBriefCase;
            break;
		}
		case "Epic":
        {
            model = GameManager.Instance.skDataHolder.breifCaseInfo.epicBriefCase;
            break;
		}
		}
		return model;
	}

	/// <summary>
	/// Unlike the success path, info may be null here; the PVP branch then writes "0" into the XP
	/// and intel texts instead of rewarding anything.
	/// </summary>
	public void UpdateScreenForFailure(Dictionary<string, object> info)
	{
		isMissionfailed = true;
		if(briefCaseImage != null)
			briefCaseImage.transform.parent.gameObject.SetActive(false);
		// Every star gets the failure sprite and every tinted element turns red, whatever the star
		// count.
		star1.GetComponent<Image>().sprite = starFailure.sprite;
		star2.GetComponent<Image>().sprite = starFailure.sprite;
		star3.GetComponent<Image>().sprite = starFailure.sprite;
		foreach(Image img in colorElements)
		{
			img.color = Color.red;
		}
		bgImage.GetComponent<Image>().sprite=bgFailure.sprite;
		bgLines.GetComponent<Image>().sprite=bgLinesFailure.sprite;
		borderImg.GetComponent<Image>().sprite=borderFailure.sprite;
		line.GetComponent<Image>().sprite=lineRef.sprite;
		victoryText.color = Color.red;
		victoryText.text = LocalizationManager.Instance.GetText("failure").ToUpper();
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
		{
			LevelManager.Instance.GetAnalyticsData().Add("playersecurityroomlevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
			LevelManager.Instance.GetAnalyticsData().Add("currentIntel", string.Empty + GameManager.Instance.gameSessionHandler.intel);
			LevelManager.Instance.GetAnalyticsData().Add("currentBadges", string.Empty + GameManager.Instance.gameSessionHandler.badges);
			LevelManager.Instance.FireAnalyticsForBattleQuit("base_save_failed");
			baseBuilderDescription.text = LocalizationManager.Instance.GetText("secureBase").ToUpper();
		}
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
		{
			if(info != null)
			{
				if(info["xp"] != null)
				{
					xpRewardText.text = "+" + info["xp"];
				}
				if(info["honorPoints"] != null)
				{
					trophiesRewardText.text = "-" + info["honorPoints"];
					trophiesRewardText.transform.parent.gameObject.SetActive(true);
				}
				if(info["damage"] != null)
				{
					damageText.text = info["damage"].ToString()+"%";
				}
				LevelManager.Instance.GetAnalyticsData().Add("playersecurityroomlevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
				LevelManager.Instance.GetAnalyticsData().Add("opponentId", GameManager.Instance.pvpController.currentOpponentId);
				LevelManager.Instance.GetAnalyticsData().Add("opponentName", GameManager.Instance.pvpController.currentGuestName);
				LevelManager.Instance.GetAnalyticsData().Remove("xpReceived");
				LevelManager.Instance.FireAnalyticsForBattleQuit("pvp_Battle_Defeat");
				// Neither tutorial finished fires one step, only the revenge one finished fires
				// the loss result of another step, and both finished fires nothing.
				if (!GameManager.Instance.gameSessionHandler.PVPTutorialFinished && !GameManager.Instance.gameSessionHandler.PVPRevangeTutorialFinished)
					AnalyticsManager.FireAnalyticsEvent ("tutorial_v2Step_38", null);
				else if (!GameManager.Instance.gameSessionHandler.PVPTutorialFinished)
					AnalyticsManager.FireAnalyticsEvent ("tutorial_v2Step_54", "loss");
				// This random 50 to 59 XP replaces the text written from info["xp"] above and is
				// the amount passed to UpdateScore.
				int receivedXp = UnityEngine.Random.RandomRange(50, 60);
				xpRewardText.text = "+" + receivedXp.ToString();
				int reward_intel = 0;
				// Intel is added to the score even when zero, but its row is only shown for a
				// nonzero amount.
				if(info["intel"] != null)
				{
					reward_intel = int.Parse(info["intel"].ToString());
					if(reward_intel != 0)
					{
						intelRewardText.text = "+" + info["intel"];
						intelRewardText.transform.parent.gameObject.SetActive(true);
					}
				}
				GameManager.Instance.gameSessionHandler.UpdateScore(receivedXp, reward_intel);
			}
			else
			{
				xpRewardText.text = "0";
				intelRewardText.text = "0";
			}
		}
	}
	/// <summary>
	/// Plays the tap sound, then leaves through BackButtonPress.
	/// </summary>
	public void ButtonAction()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1],"sfx_button_tap",false,false);
		BackButtonPress();
	}
	/// <summary>
	/// Tutorial levels reload the mission, bot games show an unavailable alert, base play tests
	/// open level selection, and other games spend 3 badges on a revenge battle or show an alert
	/// when fewer than 3 are held.
	/// </summary>
	public void OnClickedRestartButton()
	{
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
		{
			GameManager.Instance.LoadScene("Mission", GameManager.Instance.CurrentBaseName, LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL, 2.5f);
		}
		else if ((GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST) && GameManager.Instance.pvpController.isBotGameplay ||GameManager.Instance.pvpController.isPvpBotGamePlay)
		{
			string msg = LocalizationManager.Instance.GetText("currentlyUnavailable").ToUpper();
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("retry").ToUpper(),msg,LocalizationManager.Instance.GetText("okay").ToUpper(),LocalizationManager.Instance.GetText("okay").ToUpper(),AlertType.NormalOkAlert);
		}
		else
		{
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1],"sfx_button_tap",false,false);
			if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
			{
				GameManager.Instance.gamePlayType = GamePlayType.CampaignTestPlay;
				GameObject screen = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2", true, string.Empty, true);
				GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
				screen.GetComponent<LevelScreen>().Init(null);
			}
			else
			{
				if(GameManager.Instance.gameSessionHandler.badges >= 3)
				{
					tappedOnRestartButton = true;
					string opponentId = GameManager.Instance.pvpController.currentOpponentId;
					string pvpBattleId = GameManager.Instance.skPvPHandler.currentBattleId;
					string opponentName = GameManager.Instance.pvpController.currentGuestName;
					// The guest profile name, when set, replaces the controller's guest name for
					// the revenge call only; the analytics below still send the controller's name.
					if(GameManager.Instance.gameSessionHandler.pvpGameSession.GuestProfileName != null)
						opponentName = GameManager.Instance.gameSessionHandler.pvpGameSession.GuestProfileName;
					GameManager.Instance.pvpController.CanStartPvpRevengeBattle(opponentId,pvpBattleId,opponentName);
					string currentBase =GameManager.Instance.CurrentBaseName;
					Dictionary<string,object> analyticsData = new Dictionary<string,object>();
					analyticsData.Add("playerLevel",GameManager.Instance.gameSessionHandler.level.ToString());
					analyticsData.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
					analyticsData.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
					analyticsData.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
					analyticsData.Add("opponentId",GameManager.Instance.pvpController.currentOpponentId);
					analyticsData.Add("opponentName",GameManager.Instance.pvpController.currentGuestName);
					analyticsData.Add("BadgeSpent","3");
					// Sums the energy of every selected armory from its level data, e.g. two items
					// of energy 3 and 5 report 8; a null list reports 0.
					int energyUsed = 0;
					if(GameManager.Instance.gameSessionHandler.selectedArmories != null)
					{
						for(int i = 0; i < GameManager.Instance.gameSessionHandler.selectedArmories.Count; i ++)
						{
							ArmoryModel armory = GameManager.Instance.skDataHolder.GetArmory(GameManager.Instance.gameSessionHandler.selectedArmories[i].objectCode);
							ArmoryLevelData data = GameManager.Instance.skDataHolder.GetArmoryLevelData(GameManager.Instance.gameSessionHandler.selectedArmories[i].objectCode);
							energyUsed += data.energy;
						}
					}
					analyticsData.Add("energyUsed", string.Empty + energyUsed);
					AnalyticsManager.FireAnalyticsEvent("pvp_Battle_Retry", analyticsData);
					// The 3 badges are taken only after the revenge call and analytics, and the
					// flag is lowered right after.
					GameManager.Instance.gameSessionHandler.UpdateScore(0,0,-3);
					tappedOnRestartButton = false;
				}
				else
				{
					string msg = LocalizationManager.Instance.GetText ("noEnoughBadges").ToUpper ();
					GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert (LocalizationManager.Instance.GetText ("purchase").ToUpper (), msg, LocalizationManager.Instance.GetText ("okay").ToUpper (), LocalizationManager.Instance.GetText ("get").ToUpper (), AlertType.NormalOkAlert);
				}
			}
		}
	}

	/// <summary>
	/// Call after one of the UpdateScreenFor methods so isMissionfailed is already set.
	/// </summary>
	public void EnableButtons()
	{
		successBtn.SetActive(!isMissionfailed);
		failureBtn.SetActive(isMissionfailed);
		if(GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST && !isMissionfailed)
		{
			// Only a success outside base play tests shows the reward briefcase icon, looked up by
			// its type number.
			int _type = (int)GameManager.Instance.briefCaseController.GetRewardBriefCase().type;
			if(briefCaseImage != null)
			briefCaseImage.sprite = GetBriefCaseForType(_type);
		}
		StartCoroutine(PlayStarAnimations());
	}

	/// <summary>
	/// Runs only for PVP levels and starts itself again after each pass, so the stars keep cycling
	/// while the screen lives.
	/// </summary>
	IEnumerator PlayStarAnimations()
	{
		yield return new WaitForSeconds(0.5f);
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
		{
			// The screen Animator is turned off so it does not fight the per-star animators
			// enabled below.
			GetComponent<Animator>().enabled = false;
			int starcount = LevelManager.Instance.objectiveController.levelStars;
			// Picks which child of each unearned star to show: child 1 when no star was earned,
			// child 0 otherwise; e.g. 2 stars animates star1 and star2 and shows star3's child 0.
			int _count = 0;
			if(starcount == 0)
			{
				_count = 1;
			}
			else
			{
				_count = 0;
			}
			if(starcount >= 1)
			{
				star1.GetComponent<Animator>().enabled = true;
			}
			else
			{
				star1.transform.GetChild(_count).gameObject.SetActive(true);
			}
			yield return new WaitForSeconds(1f);
			star1.GetComponent<Animator>().enabled = false;
			star1.transform.GetChild(_count).gameObject.SetActive(false);
			if(starcount >= 2)
			{
				star2.GetComponent<Animator>().enabled = true;
			}
			else
			{
				star2.transform.GetChild(_count).gameObject.SetActive(true);
			}
			yield return new WaitForSeconds(1f);
			star2.GetComponent<Animator>().enabled = false;
			star2.transform.GetChild(_count).gameObject.SetActive(false);
			if(starcount >= 3)
			{
				star3.GetComponent<Animator>().enabled = true;
			}
			else
			{
				star3.transform.GetChild(_count).gameObject.SetActive(true);
			}
			star3.GetComponent<Animator>().enabled = false;
			star3.transform.GetChild(_count).gameObject.SetActive(false);
			yield return new WaitForSeconds(1f);
			StartCoroutine(PlayStarAnimations());
		}
	}
	/// <summary>
	/// Copies the named briefcase into a new model so the shared data holder entry is not changed,
	/// then sets its star rating from the level stars.
	/// </summary>
	public void updatebriefCase(string txt)
	{
		int stars = LevelManager.Instance.objectiveController.levelStars;
		var model = new BriefCaseModal();
		var _model = GetBriefCaseForName(txt);
        if (_model != null)
        {
            model.type = _model.type;
            model.name = _model.name;
            model.unlockTime = _model.unlockTime;
            model.speedUpBadges = _model.speedUpBadges;
            model.currentTime = _model.currentTime;
            model.isOpen = _model.isOpen;
            model.starRating = _model.starRating;
            model.rewardsModal = _model.rewardsModal;
        }

		model.starRating = stars;

		BriefCaseRewardModal rewards = null;
		// Only the first reward entry is used; its ranges are text "from-to" strings.
		rewards = model.rewardsModal[0];

		string badgesRange = rewards.badgesRange;
		string[] badgesRangeInt =   badgesRange.Split(new [] {'-'});
		int badgeFrom = int.Parse(badgesRangeInt[0]);
		int badgeTo = int.Parse(badgesRangeInt[1]);
		// With a range such as "2-5" the integer overload gives 2, 3 or 4, since the upper bound
		// is excluded.
		int badgesReceived = UnityEngine.Random.Range(badgeFrom,badgeTo);

		GameManager.Instance.gameSessionHandler.UpdateScore(0,0,badgesReceived,0);
		badgesRewardTxt.text = "+" + badgesReceived.ToString();
		badgesRewardTxt.transform.parent.gameObject.SetActive(true);

		string blueprints = rewards.bluePrintsRange;
		string[] bluePrintsRange = blueprints.Split(new [] {'-'});
		int blueprintFrom = int.Parse(bluePrintsRange[0]);
		int blueprintTo = int.Parse(bluePrintsRange[1]);
		int blueprintCount = UnityEngine.Random.Range(blueprintFrom,blueprintTo);

		string blueprint_type = rewards.bluePrints;
		// Blueprint types are comma separated short codes, e.g. "O,B" becomes Orange and Blue
		// through GetBluePrintModalForStr.
		string[] arrType = blueprint_type.Split(new [] {','});
		BluePrintModel.BluePrintType[] arrBPType = new BluePrintModel.BluePrintType[arrType.Length];
		for(int i = 0; i < arrType.Length; i ++)
		{
			string typeRead = arrType[i];
			BluePrintModel.BluePrintType modelType = GetBluePrintModalForStr(typeRead);
			arrBPType[i] = modelType;
		}
		// Range(0, n) returns an index below n, so one of the listed types is picked at random.
		int randomIndex = UnityEngine.Random.Range(0,arrType.Length);//random index is being generated to check whether the blueprint is weapon or armor to update image and description
		if(randomIndex<arrType.Length)
		{
			BluePrintModel.BluePrintType bpType = arrBPType[randomIndex];
			// Grants 1 to 4 blueprints of the picked type and shows that amount.
			int armorCount = UnityEngine.Random.Range(1, 5);
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(bpType, armorCount, "PvP");
			bluePrintRewardTxt1.text = "+" + armorCount.ToString();
			bluePrintRewardTxt1.transform.parent.gameObject.SetActive(true);
			// Tints the reward image by colour type; other types leave the image colour unchanged.
			if(bpType == BluePrintModel.BluePrintType.Orange)
			{
				bluePrintImage.color = new Color(1,0.64f,0);
			}
			if(bpType == BluePrintModel.BluePrintType.Blue)
			{
				bluePrintImage.color = Color.blue;
			}
			if(bpType == BluePrintModel.BluePrintType.Red)
			{
				bluePrintImage.color = Color.red;
			}
			if(bpType == BluePrintModel.BluePrintType.Yellow)
			{
				bluePrintImage.color = Color.yellow;
			}
		}
		else if(arrType.Length>0)
		{
			BluePrintModel.BluePrintType bpType = arrBPType[0];
			int armorCount = UnityEngine.Random.Range(1, 3);
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(bpType, armorCount, "PvP");
			bluePrintRewardTxt1.text = "+" + armorCount.ToString();
			bluePrintRewardTxt1.transform.parent.gameObject.SetActive(true);
			if(bpType == BluePrintModel.BluePrintType.Orange)
			{
				bluePrintImage.color = Color.magenta;
			}
			if(bpType == BluePrintModel.BluePrintType.Blue)
			{
				bluePrintImage.color = Color.blue;
			}
			if(bpType == BluePrintModel.BluePrintType.Red)
			{
				bluePrintImage.color = Color.red;
			}
			if(bpType == BluePrintModel.BluePrintType.Yellow)
			{
				bluePrintImage.color = Color.yellow;
			}
		}
	}

	/// <summary>
	/// Converts a short blueprint code to its enum value; codes are matched exactly and case
	/// sensitively, and anything else yields None.
	/// </summary>
	private BluePrintModel.BluePrintType GetBluePrintModalForStr(string str)
	{
		BluePrintModel.BluePrintType bType = BluePrintModel.BluePrintType.None;
		if(str == "O")
		{
			bType = BluePrintModel.BluePrintType.Orange;
		}
		else if(str == "B")
		{
			bType = BluePrintModel.BluePrintType.Blue;
		}
		else if(str == "R")
		{
			bType = BluePrintModel.BluePrintType.Red;
		}
		else if(str == "Y")
		{
			bType = BluePrintModel.BluePrintType.Yellow;
		}
		else if(str == "AR")
		{
			bType = BluePrintModel.BluePrintType.AR;
		}
		else if(str == "K")
		{
			bType = BluePrintModel.BluePrintType.knife;
		}
		else if(str == "P")
		{
			bType = BluePrintModel.BluePrintType.pistol;
		}
		else if(str == "SK")
		{
			bType = BluePrintModel.BluePrintType.shoeKnife;
		}
		else if(str == "UG")
		{
			bType = BluePrintModel.BluePrintType.umbrellaGun;
		}
		else if(str == "AG")
		{
			bType = BluePrintModel.BluePrintType.automaticGun;
		}
		else if(str == "SD")
		{
			bType = BluePrintModel.BluePrintType.sleepDart;
		}
		else if(str == "CM")
		{
			bType = BluePrintModel.BluePrintType.cufflinkMine;
		}
		else if(str == "G")
		{
			bType = BluePrintModel.BluePrintType.grenade;
		}
		else
		{
			bType = BluePrintModel.BluePrintType.None;
		}
		return bType;
	}

	private void AddPvpRewards()
	{
	}

	/// <summary>
	/// Same mapping as GetBluePrintModalForStr but keyed by full type names; unmatched names give
	/// None.
	/// </summary>
	private BluePrintModel.BluePrintType getBluePrintTypeForString(string type)
	{
		BluePrintModel.BluePrintType typeLocal = BluePrintModel.BluePrintType.None;
		if(type == "Orange")
		{
			typeLocal = BluePrintModel.BluePrintType.Orange;
		}
		else if(type == "Blue")
		{
			typeLocal = BluePrintModel.BluePrintType.Blue;
		}
		else if(type == "Red")
		{
			typeLocal = BluePrintModel.BluePrintType.Red;
		}
		else if(type == "Yellow")
		{
			typeLocal = BluePrintModel.BluePrintType.Yellow;
		}
		else if(type == "AR")
		{
			typeLocal = BluePrintModel.BluePrintType.AR;
		}
		else if(type == "knife")
		{
			typeLocal = BluePrintModel.BluePrintType.knife;
		}
		else if(type == "pistol")
		{
			typeLocal = BluePrintModel.BluePrintType.pistol;
		}
		else if(type == "shoeKnife")
		{
			typeLocal = BluePrintModel.BluePrintType.shoeKnife;
		}
		else if(type == "umbrellaGun")
		{
			typeLocal = BluePrintModel.BluePrintType.umbrellaGun;
		}
		else if(type == "automaticGun")
		{
			typeLocal = BluePrintModel.BluePrintType.automaticGun;
		}
		else if(type == "sleepDart")
		{
			typeLocal = BluePrintModel.BluePrintType.sleepDart;
		}
		else if(type == "cufflinkMine")
		{
			typeLocal = BluePrintModel.BluePrintType.cufflinkMine;
		}
		else if(type == "grenade")
		{
			typeLocal = BluePrintModel.BluePrintType.grenade;
		}
		return typeLocal;
	}
}
