/*
 * Fills one battle-log row from a server dictionary and runs its two buttons: the retry/revenge
 * button opens PvP level selection, and the replay button downloads a recorded session and loads
 * the Mission scene. The creator sets isAttackLog before calling updateUI, because that flag picks
 * which key layout is read. Attack rows take the opponent from a nested "opponent" dictionary, and
 * defence rows take it from top-level "name" and a nested "scores" dictionary. updateUI must run
 * before LoadBattle or ReplayButtonAction, because both read the itemInfo it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BattleLog : MonoBehaviour
{
    public Text levelNo;
    public Text battelStatus;
    public Text attacker;
    public Text defender;
    public Text intelReward;
    public Text honorReward;
    public Image levelXpFiller;
    public Image intelIcon;
    public Image star1;
    public Image star2;
    public Image star3;
    public Button attackButton;
    public Button replayButton;
    public Text reattackIntelCost;
    /// <summary>
    /// Picks the key layout updateUI reads: true reads attacker data under "opponent", false reads
    /// defence data from the top level and "scores".
    /// </summary>
    public bool isAttackLog;
    /// <summary>
    /// Holds the dictionary last passed to updateUI; LoadBattle and ReplayButtonAction read
    /// "challengeId" and opponent fields from it.
    /// </summary>
    public Dictionary<string, System.Object> itemInfo;
    public Image honorIcon;
    public Text honorName;
    void Start()
    {
    }

    /// <summary>
    /// "status", "starrating" and "revenge" are read with int.Parse on their string form, so a
    /// missing key or non-numeric value throws before the rest of the row is filled.
    /// </summary>
    public void updateUI(Dictionary<string, System.Object> info)
    {
        if(itemInfo == null)
            itemInfo = new Dictionary<string, System.Object>();

        itemInfo = info;

        if (isAttackLog)
        {
			// In attack rows the opponent's details sit in a nested dictionary under "opponent".
			Dictionary<string, System.Object> opponent = info["opponent"] as Dictionary<string, System.Object>;

		    defender.text = opponent["name"] as string;

			// A non-empty profileName replaces the account name as the shown defender.
			if(opponent.ContainsKey("profileName") && opponent["profileName"].ToString().Length > 0)
			{
				defender.text = opponent["profileName"] as string;  
			}

			intelReward.text = info["intel"] as string;
            // Written with a plus sign first; the loss branch below rewrites it with a minus, so
            // honorPoints 12 shows "+12" on a win and "-12" on a loss.
            honorReward.text = "+" + info["honorPoints"];
            int status = int.Parse(info["status"].ToString());
            int star = int.Parse(info["starrating"].ToString());
            int revenge = int.Parse(info["revenge"].ToString());
            // Stays 0 when the opponent has no honorPoints or an empty value, so the league shown
            // is whatever GetHonorLeagueForPoints returns for 0.
            int opponentHonourPoints = 0;
			if(opponent.ContainsKey("honorPoints") && opponent["honorPoints"].ToString().Length > 0)
			{
				opponentHonourPoints = int.Parse(opponent["honorPoints"].ToString()); 
			}
            // A null league leaves the row's current name and icon as they were; otherwise the
            // icon sprite is loaded from Resources by the league's objectCode.
            var honorLeague = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints(opponentHonourPoints);
            if (honorLeague != null)
            {
                honorName.text = honorLeague.LeagueName;
                honorIcon.sprite = Resources.Load<Sprite>("Sprites/HudIcons/honorIcons/" + honorLeague.objectCode);

            }
            // Attack-row defaults: a retry label and a visible intel cost of 3; the revenge check
            // below can turn both off.
            attackButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("retry").ToUpper();
            reattackIntelCost.transform.parent.gameObject.SetActive(true);
            reattackIntelCost.text = "3";
            // status 1 means the player's attack won; any other value counts as a loss, which also
            // shows the button's parent.
            if (status == 1)
            {
                battelStatus.text = LocalizationManager.Instance.GetText("won").ToUpper();
            }
            else
            {
                battelStatus.text = LocalizationManager.Instance.GetText("lost").ToUpper();
                honorReward.text = "-" + info["honorPoints"];
				attackButton.transform.parent.gameObject.SetActive(true);
            }
            // A revenge value of 1 or more disables the button and hides the cost, whatever the
            // outcome.
            if (revenge >= 1)
            {
                attackButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("retryUnavailable").ToUpper();
                attackButton.interactable = false;

                reattackIntelCost.transform.parent.gameObject.SetActive (false);
            }
            // All three stars are hidden first, so only the rating's count shows: starrating 2
            // lights star1 and star2, and any value outside 1 to 3, such as 0, shows none.
            star1.gameObject.SetActive(false);
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);
            if (star == 1)
            {
                star1.gameObject.SetActive(true);
            }
            else if (star == 2)
            {
                star1.gameObject.SetActive(true);
                star2.gameObject.SetActive(true);
            }
            else if (star == 3)
            {
                star1.gameObject.SetActive(true);
                star2.gameObject.SetActive(true);
                star3.gameObject.SetActive(true);
            }
        }
        else
        {
            // Defence rows read the attacker's name from the top level of info.
            defender.text = info["name"] as string;

            Dictionary<string, System.Object> scores = info["scores"] as Dictionary<string, System.Object>;

			// A non-empty profileName in scores overrides the account name.
			if(scores != null && scores.ContainsKey("profileName") && scores["profileName"]!=null && scores["profileName"].ToString().Length > 0)
			{
				defender.text = scores["profileName"] as string;  
			}
            attackButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("revenge").ToUpper();

            intelReward.text = info["intel"] as string;
            int revenge = int.Parse(info["revenge"].ToString());
            int star = int.Parse(info["starrating"].ToString());
            star1.gameObject.SetActive(false);
            star2.gameObject.SetActive(false);
            star3.gameObject.SetActive(false);
            if (star == 1)
            {
                star1.gameObject.SetActive(true);
            }
            else if (star == 2)
            {
                star1.gameObject.SetActive(true);
                star2.gameObject.SetActive(true);
            }
            else if (star == 3)
            {
                star1.gameObject.SetActive(true);
                star2.gameObject.SetActive(true);
                star3.gameObject.SetActive(true);
            }
            // Defence rows never show the intel cost.
            reattackIntelCost.transform.parent.gameObject.SetActive(false);
            int opponentHonourPoints = 0;
			if(scores != null && scores.ContainsKey("honorPoints") && scores["honorPoints"].ToString().Length > 0)
			{
				opponentHonourPoints = int.Parse(scores["honorPoints"].ToString()); 
			}
            var honorLeague = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints(opponentHonourPoints);
            if (honorLeague != null)
            {
                honorName.text = honorLeague.LeagueName;
                honorIcon.sprite = Resources.Load<Sprite>("Sprites/HudIcons/honorIcons/" + honorLeague.objectCode);

            }
            // Here status is seen from the attacker's side: 1 is the attacker's win, shown to the
            // defender as lost with minus honor and the revenge button visible; otherwise the row
            // shows won and hides the button.
            int status = int.Parse(info["status"].ToString());
            if (status == 1)
            {
                battelStatus.text = LocalizationManager.Instance.GetText("lost").ToUpper();
                honorReward.text = "-" + info["honorPoints"];
				attackButton.transform.parent.gameObject.SetActive (true);
            }
            else
            {
                honorReward.text = "+" + info["honorPoints"];
                battelStatus.text = LocalizationManager.Instance.GetText("won").ToUpper();
				attackButton.transform.parent.gameObject.SetActive (false);
            }
			// Once revenge is used (1 or more), the button stays visible after a loss but is
			// disabled and carries the unavailable label.
			if (revenge >= 1)
			{
				attackButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("revengeUnavailable").ToUpper();
				attackButton.interactable = false;
			}
        }
			int isBotValue = int.Parse (info ["isBot"].ToString());

        // If either the base-builder or the PvP tutorial is unfinished, this overrides the label
        // either branch set and hides replay.
        if (!(GameManager.Instance.gameSessionHandler.BaseBuilderTutorialFinished) || !(GameManager.Instance.gameSessionHandler.PVPTutorialFinished))
        {
			attackButton.GetComponentInChildren<Text> ().text = LocalizationManager.Instance.GetText ("revenge").ToUpper(); // As per the prd replaying is disabled during tutorials.
            replayButton.gameObject.SetActive(false);
        }
        // A sessionFile of a single space or under two characters counts as no recording, and the
        // replay button stays visible but is disabled; without the key the button is left as it
        // is.
        if (info != null && info.ContainsKey("sessionFile"))
        {
            
            string sessionFileName = info["sessionFile"].ToString();
            if (sessionFileName == " " || sessionFileName.Length < 2)
            {
                replayButton.interactable = false;
                replayButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("replayUnavailable").ToUpper();
            }
        }
    }

    /// <summary>
    /// Opens PvP level selection like battleButtonAction does, but does not hand this row to the
    /// new screen.
    /// </summary>
    private void ContinueTutorialAfterDismissProfileScreen()
    {
        GameManager.Instance.gamePlayType = GamePlayType.PVP;
        GameObject levelScr = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2", true);
        levelScr.transform.SetSiblingIndex(MainCanvas.MainCanvasInstance.hudView.transform.GetSiblingIndex());
        LevelScreen levelScript = levelScr.GetComponent<LevelScreen>();
        levelScript.Init();
    }
 

    /// <summary>
    /// During a tutorial the "PVP-Open" step makes the press do nothing. An uncompleted
    /// "RevengeButton-PVP" step first shows the profile name screen, with this method added to its
    /// callBack.
    /// </summary>
    public void battleButtonAction()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
            if (location == "PVP-Open")
            {
                return;
            }
            if(location == "RevengeButton-PVP")
            {
                if (!MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.IsTutorialStepCompleted("RevengeButton-PVP"))
                {
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.profileScreen.GetComponent<ProfileNameScreen>().callBack += battleButtonAction;
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.profileScreen.GetComponent<ProfileNameScreen>().ShowProfileScreenInLevelMapScene();
                    return;
                }
            }
        }
        GameManager.Instance.gamePlayType = GamePlayType.PVP;
        GameObject levelScr = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2", true);
        // Setting the new screen to the HUD's sibling index places it just before the HUD in draw
        // order, so the HUD renders over it.
        levelScr.transform.SetSiblingIndex(MainCanvas.MainCanvasInstance.hudView.transform.GetSiblingIndex());
        LevelScreen levelScript = levelScr.GetComponent<LevelScreen>();
        levelScript.Init();
        // Hands the level screen this row, which holds the itemInfo that LoadBattle reads.
        levelScript.battleLog = this;
    }

    /// <summary>
    /// Defence entries carry "username" at the top level. Attack entries nest it under "opponent",
    /// which also gives the profile name and sets currentGuestName. If neither is present, name
    /// stays null and is passed on.
    /// </summary>
    public void LoadBattle()
    {
        string name = null;
        string profileName = string.Empty;
        if (itemInfo.ContainsKey("username"))
        {
            name = itemInfo["username"] as string; 
        }
        else
        {
          Dictionary<string, System.Object> opponent = itemInfo["opponent"] as Dictionary<string, System.Object>;
          if (opponent != null)
          {
              name = opponent["username"] as string;
              // Empty when the key is absent; a non-string value gives null from the cast.
              profileName = opponent.ContainsKey("profileName") ? opponent["profileName"] as string : string.Empty;
              GameManager.Instance.pvpController.currentGuestName = opponent["name"] as string;
          }
           
        }
        string challengeId = itemInfo["challengeId"] as string;
        Debug.Log("userId:" + name);
        Debug.Log("challengeId:" + challengeId);
        GameManager.Instance.pvpController.isPvpBotGamePlay = false;
        GameManager.Instance.pvpController.isBotGameplay = false;
        GameManager.Instance.pvpController.CanStartPvpRevengeBattle(name, challengeId, profileName);

        // Sent after the start request; numbers become strings by joining with "", and "type" is
        // the attack button's GameObject name.
        Dictionary<string, System.Object> analyticsData = new Dictionary<string, System.Object>();
        analyticsData.Add("campaignLevel", "" + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        analyticsData.Add("playerLevel", "" + GameManager.Instance.gameSessionHandler.level);
        analyticsData.Add("securityRoomLevel", "" + GameManager.Instance.gameSessionHandler.FetchLevel());
        analyticsData.Add("honorPoints", "" + GameManager.Instance.gameSessionHandler.honorPoints);
        analyticsData.Add("type", attackButton.name);
        analyticsData.Add("opponentID", GameManager.Instance.pvpController.currentOpponentId);
        analyticsData.Add("opponentName", GameManager.Instance.pvpController.currentGuestName);

        AnalyticsManager.FireAnalyticsEvent("battle_log_battle", analyticsData);
    }

	/// <summary>
	/// Sets only the label; the extra tutorial row gets this instead of updateUI, so its itemInfo
	/// stays unset.
	/// </summary>
	public void updateUIForTutorial()
	{
		attackButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("revenge").ToUpper();
	}

    /// <summary>
    /// The button is disabled and the loading animation started before the download;
    /// OnDownloadReplayFile turns the button back on only on failure.
    /// </summary>
    public void ReplayButtonAction()
    {
        Debug.Log("itemInfo: " + itemInfo);
        replayButton.interactable = false;
        GameManager.Instance.EnableSceneLoadAnim(true);
        // Tells the loading panel that BaseBuilder is being left and Mission is the target.
        GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().curSceneName = "BaseBuilder";
        GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().OnSceneLoadDidStarted("Mission");
        string challengeID = itemInfo["challengeId"].ToString();
        GameManager.Instance.skApiHandler.DownloadReplayFile(challengeID, OnDownloadReplayFile); 
    }

    /// <summary>
    /// On failure the loading animation is turned off and the replay button is enabled again.
    /// </summary>
    private void OnDownloadReplayFile(bool status)
    {
        // On success, time slots and the mission base are read from the downloaded file, and a
        // fresh GameSession replaces pvpGameSession to hold that base. The Mission scene then
        // loads as a replay with playReplay set.
        if(status)
        {
            Debug.Log("download replay complete");
            GameManager.Instance.replayManager.timeSlotDataController.allTimeSlots = GameSession.LoadFromReplayFile();
            GameManager.Instance.gameSessionHandler.pvpGameSession = new GameSession();
            GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase = MissionBaseModel.LoadFromReplayFile();
            GameManager.Instance.LoadScene("Mission", "", LOADED_LEVEL_TYPE.LEVEL_REPLAY, 1.5f);
            GameManager.Instance.replayManager.playReplay = true;
        }
        else
        {
            GameManager.Instance.EnableSceneLoadAnim(false);
            replayButton.interactable = true;
        }
    }
}
