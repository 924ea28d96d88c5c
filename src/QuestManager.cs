/*
 * Tracks quest progress and a cycling briefcase reward. perfromQuestSetup reads the session's
 * reward points and cycle index, then derives the current briefcase and its point target from
 * master values. It also updates the progress bar and icon, refreshes quests once the refresh time
 * has passed, and starts a countdown that reschedules itself each second. The active quest list is
 * the session's own list: SyncAllQuests fills it from the master quests by orderKey, and
 * ReloadQuests swaps out a collected quest. UpdateInGameQuest advances a matching quest and
 * records completion in the master data, saved to file. CheckAndAddQuestRewardsPoints and
 * AddQuestRewardBriefCase depend on the target and briefcase that setup sets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class QuestManager : MonoBehaviour {

	/// <summary>
	/// Master quest definitions, assigned from the data holder in SyncAllQuests.
	/// </summary>
	public List<QuestModal> AllQuests;
	/// <summary>
	/// After SyncAllQuests this is the same list object as the session's ingameActiveQuests, so
	/// adds and removals change the session directly.
	/// </summary>
	public List<QuestModal> activeQuests;
	public List<QuestModal> allIngameQuests;
	public List<QuestModal> todaysActiveQuest;

	/// <summary>
	/// Mirror of the session's reward points; each change is written back to the session.
	/// </summary>
	int questRewardPoints;
	int targetQuestPoint;
	BriefCaseModal briefCaseRewardModal;

	/// <summary>
	/// Cached by perfromQuestSetup and the countdown, and read by SyncAllQuests to decide whether
	/// the cap resets to 4.
	/// </summary>
	long serverTime;
	long nextQuesttime;

	/// <summary>
	/// Cap that SyncAllQuests fills the active list up to.
	/// </summary>
	int activeQuestsCount = 4;
	/// <summary>
	/// Rebuilt on each briefcase claim with intel, badges and blueprint totals, then shown by the
	/// reward panel.
	/// </summary>
	Dictionary<string, int> rewards = new Dictionary<string, int>();

	void Start () {
	}
	public void perfromQuestSetup()
	{
		string[] questRewardLimits = GameManager.Instance.skDataHolder.masterValues.questRewardLimits;
		questRewardPoints = GameManager.Instance.gameSessionHandler.gameSession.questRewardsPoints;
		int briefCaseIndex = GameManager.Instance.gameSessionHandler.gameSession.questBriefCaseIndex;

		// Indexes above 60 wrap to 0 and are saved, so questChestCycle needs at least 61 entries.
		if (briefCaseIndex > 60)
		{
			briefCaseIndex = 0;
			GameManager.Instance.gameSessionHandler.gameSession.questBriefCaseIndex = 0;
		}

		string cycleValue = GameManager.Instance.skDataHolder.masterValues.questChestCycle[briefCaseIndex];

		// The cycle entry picks the briefcase (1 to 5) and, minus one, its point limit; "3" gives
		// the leather briefcase and questRewardLimits[2].
		int questIndex = int.Parse(cycleValue);

		briefCaseRewardModal = GetBriefCaseModalForIndex(questIndex);

		int targetPointIndex = questIndex - 1;

		targetQuestPoint = int.Parse(questRewardLimits[targetPointIndex]);

		// A limit of 0 becomes 100, which also keeps the fill division below from dividing by
		// zero.
		if (targetQuestPoint == 0)
		{
			targetQuestPoint = 100;
		}

		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
		{
			// 30 points toward a target of 100 gives 0.3.
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questProgressbar.fillAmount = (float)((float)questRewardPoints / (float)targetQuestPoint);
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questBriefCaseRewardIcon.sprite = GetBriefCaseForType((int)briefCaseRewardModal.type);
		}

		serverTime = ServerTimer.Instance.ServerTimeStamp;
		nextQuesttime = GameManager.Instance.gameSessionHandler.gameSession.nextQuestRefrestTime;

		// Runs only when a refresh time exists and has passed. The refresh moves 300 seconds ahead
		// first, so ReloadQuests only drops a collected quest and returns early. SyncAllQuests
		// then refills up to 4 from the cached times.
		if (nextQuesttime > 0 && serverTime > nextQuesttime)
		{

			GameManager.Instance.gameSessionHandler.gameSession.nextQuestRefrestTime = serverTime + 300;
			ReloadQuests();
			SyncAllQuests();
		}

		if (questRewardPoints >= targetQuestPoint)
		{
			// Shown once the target is met; it is not hidden here otherwise.
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questCollectButton.gameObject.SetActive(true);
		}

		updateTimertexts();
	}

	void updateTimertexts()
	{
		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
		{
			serverTime = ServerTimer.Instance.ServerTimeStamp;
			nextQuesttime = GameManager.Instance.gameSessionHandler.gameSession.nextQuestRefrestTime;
			// The countdown shows only while a refresh time is pending.
			if (nextQuesttime > 0 && serverTime < nextQuesttime)
			{
				int remianingtime = (int)(nextQuesttime - serverTime);

				// 90061 seconds gives 1 day, 1 hour, 1 minute and 1 second.
				int day = remianingtime / 86400;
				remianingtime -= day * 24*60*60;
				int hourValues = remianingtime / 3600;
				remianingtime -= hourValues * 3600;
				int minute = remianingtime / 60;
				remianingtime -= minute * 60;
				int sec = remianingtime;

				string dayString = day.ToString();
				if (day <= 9)
				{
					dayString = "0" + day.ToString();
				}

				dayString = day.ToString();
				
				string hourString = hourValues.ToString();
				if (hourValues <= 9)
				{
					hourString = "0" + hourValues.ToString();
				}
				string minutesString = minute.ToString();
				if (minute <= 9)
				{
					minutesString = "0" + minute.ToString();
				}
				string secString = sec.ToString();
				if (sec <= 9)
				{
					secString = "0" + sec.ToString();
				}

				// Under a day the text reads like "01:01:01"; with days it reads like
				// "1D:01H:01M", because the day number is not padded in the end.
				string timerString = hourString + ":" + minutesString + ":" + secString;
				if (day > 0)
				{
					timerString = dayString + "D:" + hourString + "H:" + minutesString + "M";
				}

				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questTimerText.text = "NEXT QUEST IN \n" + timerString;
			}
			else
			{
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questTimerText.text = string.Empty;
			}
		}
		// Reschedules itself every second, even without the UI; OnDisable removes it.
		GameManager.Instance.timeManager.AddTimer(1, updateTimertexts, gameObject);
	}

	/// <summary>
	/// Gets the brief case sprite for type.
	/// </summary>
	/// <returns>The brief case sprite for type.</returns>
	/// <param name="type">Type.</param>
	public Sprite GetBriefCaseForType(int type)
	{
		// Types 1 to 5 map to wooden, silver, leather, gold and epic, matching
		// GetBriefCaseModalForIndex; other types leave the path empty.
		string rewardIconsfolder = string.Empty;
		switch (type)
		{
			case 1:
				rewardIconsfolder = "Sprites/Store_Icons/wooden_box";
				break;
			case 3:
				rewardIconsfolder = "Sprites/Store_Icons/leather_box";
				break;
			case 2:
				rewardIconsfolder = "Sprites/Store_Icons/silver_box";
				break;
			case 4:
				rewardIconsfolder = "Sprites/Store_Icons/gold_box";
				break;
			case 5:
				rewardIconsfolder = "Sprites/Store_Icons/epic_box";
				break;
			default:
				break;
		}
		Sprite rewardIcon = Resources.Load<Sprite>(rewardIconsfolder);
		return rewardIcon;
	}


	public void SyncAllQuests()
	{
		activeQuests = GameManager.Instance.gameSessionHandler.gameSession.ingameActiveQuests;
		AllQuests = GameManager.Instance.skDataHolder.inGameQuests;
		// A non-empty list keeps its current size as the cap, unless the cached refresh time has
		// passed, which resets the cap to 4.
		if (activeQuests.Count > 0)
		{
			activeQuestsCount = activeQuests.Count;
		}
		if (serverTime > nextQuesttime)
		{
			activeQuestsCount = 4;
		}
		// The master list length bounds the passes. Each pass adds at most one uncompleted quest
		// whose orderKey is one above the highest active key; active keys 3 and 4 with a cap of 4
		// add key 5, then key 6.
		foreach (QuestModal modal in AllQuests)
		{
			if (activeQuests.Count < activeQuestsCount)
			{
				int latestOrderKey = 0;
				foreach (QuestModal questModal in activeQuests)
				{
					if (questModal.orderKey > latestOrderKey)
					{
						latestOrderKey = questModal.orderKey;
					}
				}
				QuestModal nextQuests = AllQuests.Where(temp => temp.orderKey == latestOrderKey + 1 && temp.isCompleted == false && activeQuests.Contains(temp) == false).FirstOrDefault();
				if (nextQuests != null && activeQuests.Contains(nextQuests) == false)
				{
					activeQuests.Add(nextQuests);
				}
			}
		}

		// Definition fields are refreshed from the master quest with the same questCode.
		// currentCount, isCompleted and rewardsCollected are not copied, so session progress is
		// kept.
		foreach (QuestModal activeQuest in activeQuests)
		{
			QuestModal _activeQuest = AllQuests.Where(temp => temp.questCode == activeQuest.questCode).FirstOrDefault();
			if (_activeQuest != null)
			{
				activeQuest.questCode = _activeQuest.questCode;
				activeQuest.questDescription = _activeQuest.questDescription;
				activeQuest.reward = _activeQuest.reward;
				activeQuest.orderKey = _activeQuest.orderKey;
				activeQuest.totalCount = _activeQuest.totalCount;
				activeQuest.questType = _activeQuest.questType;
				activeQuest.genericQuestType = _activeQuest.genericQuestType;
				activeQuest.reqdBluePrintType = _activeQuest.reqdBluePrintType;
				activeQuest.reqdWeaponType = _activeQuest.reqdWeaponType;
				activeQuest.bonusPoints = _activeQuest.bonusPoints;
			}

		}
	}

	public void UpdateQuest(QuesTypes questType, int count, WeaponType reqdWeaponType = WeaponType.None, BluePrintModel.BluePrintType bluePrintType = BluePrintModel.BluePrintType.None)
	{
	}

	public void updateQuestCompletionInAllQuests(QuestModal reqdQuest)
	{
		List<QuestModal> fulQuestList = GameManager.Instance.skDataHolder.inGameQuests;

		// Matches on questType and totalCount, not questCode; only the first such master quest is
		// marked, and the whole data holder is saved.
		QuestModal questInfo = fulQuestList.Where(temp => temp.questType == reqdQuest.questType && temp.totalCount == reqdQuest.totalCount).FirstOrDefault();
		if (questInfo != null)
		{
			questInfo.isCompleted = true;
			SKDataHolder.SaveToFile(GameManager.Instance.skDataHolder);
		}
	}

	public int GetNumberQuestsCompleted()
	{
		int completedCount = 0;
		foreach (QuestModal modal in activeQuests)
		{
			if (modal.isCompleted)
			{
				completedCount++;
			}
		}
		return completedCount;
	}

	/// <summary>
	/// Reloads the quests if 5 mins completed
	/// </summary>
	public void ReloadQuests()
	{
		

		long servertime = ServerTimer.Instance.ServerTimeStamp;
		long timerTime = GameManager.Instance.gameSessionHandler.gameSession.nextQuestRefrestTime;
		// With no refresh time set, one is placed 300 seconds ahead, and the local copy too, so
		// this call returns before adding a quest.
		if (timerTime == 0)
		{
			GameManager.Instance.gameSessionHandler.gameSession.nextQuestRefrestTime = servertime + 300;
			timerTime = GameManager.Instance.gameSessionHandler.gameSession.nextQuestRefrestTime;
		}

		List<QuestModal> todayComleteQuest = new List<QuestModal>();
		foreach (QuestModal activeQuest in activeQuests)
		{
			if (activeQuest.rewardsCollected == true)
			{
				todayComleteQuest.Add(activeQuest);
				// Only the first collected quest is taken, so each call removes at most one.
				break;
			}
		}

		// The highest key is measured before removal, so collecting the top quest still moves on;
		// keys 2 and 3 with 3 collected lead to key 4.
		int latestOrderKey = 0;
		foreach (QuestModal activeQuest in activeQuests)
		{
			if (activeQuest.orderKey > latestOrderKey)
			{
				latestOrderKey = activeQuest.orderKey;
			}
		}

		foreach (QuestModal completedQuest in todayComleteQuest)
		{
			activeQuests.Remove(completedQuest);
		}

		if (todayComleteQuest.Count > 0 && GameManager.Instance.gameSessionHandler.gameSession.nextQuestRefrestTime == 0)
		{ 

			GameManager.Instance.gameSessionHandler.gameSession.nextQuestRefrestTime = servertime + 300;
		}
		// This lookup does not check completion or need AllQuests to hold a key above the highest;
		// no match adds nothing.
		QuestModal nextQuest = AllQuests.Where(temp => temp.orderKey == latestOrderKey + 1).FirstOrDefault();

		// Removal has already happened; the next quest is added only once the refresh time has
		// passed.
		if (servertime < timerTime)
		{
			return;
		}

		if (nextQuest != null && activeQuests.Contains(nextQuest) == false)
		{
			activeQuests.Add(nextQuest);
		}
			
	}

	public void ShowQuestPopUp(string description, string intelText, string questName)
	{
		string fileName = "Prefabs/DevPrefabs/QuestPopUp";
		Transform gameParent = null;
		// The popup goes under the level driver when a level is running, otherwise under the main
		// canvas.
		if (LevelManager.Instance != null && LevelManager.Instance.mainDriver != null)
		{
			gameParent = LevelManager.Instance.mainDriver.transform;
		}
		else
		{
			gameParent = MainCanvas.MainCanvasInstance.transform;
		}
		GameObject questPopUpObj = Instantiate(Resources.Load(fileName), gameParent) as GameObject;
		questPopUpObj.GetComponent<QuestPopUp>().ShowQuestPopUp(description, intelText, questName);
	}

	public void UpdateInGameQuest(GenericQuestType questType, int count = 1, WeaponType reqdWeaponType = WeaponType.None, BluePrintModel.BluePrintType bluePrintType = BluePrintModel.BluePrintType.None, string objectCode = null)
	{
		// Progress is ignored with no active quests, before base builder stage II, and in replay
		// or campaign tutorial levels.
		if (activeQuests == null || activeQuests.Count == 0)
		{
			return;
		}

		if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII)
		{
			return;
		}
		if (GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
		{
			return;
		}
		if (GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
		{
			return;
		}
		// Only the first active quest of this generic type is checked. If its blueprint type,
		// weapon type or object code differs, the event is dropped rather than tried on another
		// quest.
		QuestModal qm = activeQuests.Where(temp => temp.genericQuestType == questType).FirstOrDefault();

		if (qm != null && questType == GenericQuestType.CollectBluePrintsOfType)
		{
			if (qm.reqdBluePrintType != bluePrintType)
			{
				qm = null;
			}
		}
		if (qm != null && (questType == GenericQuestType.KillEnemyUsingWeaponTypeInCampaign || questType == GenericQuestType.KillEnemyUsingWeaponTypeInPvp))
		{
			if (qm.reqdWeaponType != reqdWeaponType)
			{
				qm = null;
			}
		}
		if (qm != null && questType == GenericQuestType.UpgradeWeaponTypeToMax)
		{
			if (qm.reqdWeaponType != reqdWeaponType)
			{
				qm = null;
			}
		}
		if (qm != null && questType == GenericQuestType.UpgradeObjectofTypeToLevel)
		{
			if (qm.reqdObjectCode != objectCode)
			{
				qm = null;
			}
		}

		if (qm != null)
		{
			int totalCount = qm.totalCount;
			if (qm.currentCount < totalCount)
			{
				// Most types add count. For completed levels, league level and object upgrades,
				// count is the absolute value; with a total of 5 and a current count of 3, a count
				// of 4 gives 4 for those types and 7 otherwise.
				qm.currentCount += count;
				if (questType == GenericQuestType.CompleteLevel)
				qm.currentCount = count;

				if (questType == GenericQuestType.ReachLeagueLevel)
					qm.currentCount = count;
				
				if (questType == GenericQuestType.UpgradeObjectofTypeToLevel)
					qm.currentCount = count;

				// On reaching the total, the popup shows the description, reward intel and name,
				// and completion is recorded in both lists.
				if (qm.currentCount >= totalCount)
				{
					string description = qm.questDescription;
					string intel = qm.reward.intel.ToString();
					string questName = qm.questName;
					ShowQuestPopUp(description, intel, questName);
					qm.isCompleted = true;
					updateQuestCompletionInAllQuests(qm);
				}
			}
			else if (qm.currentCount >= totalCount)
			{
				// A quest already at or over its total is marked complete without a popup.
				qm.isCompleted = true;
				updateQuestCompletionInAllQuests(qm);
			}
		}
	}

	public bool CheckAndAddQuestRewardsPoints(int points)
	{
		// The session value is written in every branch; the bar updates only when the UI exists.
		questRewardPoints = questRewardPoints + points;
		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questProgressbar.fillAmount = (float)questRewardPoints / (float)targetQuestPoint; ;
			GameManager.Instance.gameSessionHandler.gameSession.questRewardsPoints = questRewardPoints;
		}
		// Returns true once the target is met. The bar is pinned to 1, so 90 + 20 points against
		// 100 shows full, not 1.1.
		if (questRewardPoints >= targetQuestPoint)
		{
			if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
			{
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questCollectButton.gameObject.SetActive(true);
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questProgressbar.fillAmount = 1;
			}
			GameManager.Instance.gameSessionHandler.gameSession.questRewardsPoints = questRewardPoints;
			return true;
		}
		else
		{
			GameManager.Instance.gameSessionHandler.gameSession.questRewardsPoints = questRewardPoints;
			return false;
		}
	}

	public void AddQuestRewardBriefCase()
	{
		BriefCaseRewardModal rewardModal = null;

		// Uses the first reward entry of the briefcase chosen in setup, so setup must have run.
		rewardModal = briefCaseRewardModal.rewardsModal[0];
		string intelRange = rewardModal.intelRange;
		string badgesRange = rewardModal.badgesRange;

		string[] intelparts = intelRange.Split('-');

		int mIntelMin = int.Parse(intelparts[0]);
		int mIntelMax = int.Parse(intelparts[1]);
		// Ranges are "min-max" strings, and Unity's integer Random.Range excludes max, so "10-20"
		// yields 10 to 19.
		int mIntel = UnityEngine.Random.Range(mIntelMin, mIntelMax);

		string[] badgesParts = badgesRange.Split('-');

		int badgesMin = int.Parse(badgesParts[0]);
		int badgesMax = int.Parse(badgesParts[1]);
		int mBadges = UnityEngine.Random.Range(badgesMin, badgesMax);

		// Created before AddBluePrintRewards so the blueprint totals land in the same dictionary
		// shown by the panel.
		rewards = new Dictionary<string, int>();
		rewards.Add("Intel", mIntel);
		rewards.Add("Badges", mBadges);

		AddBluePrintRewards(rewardModal);


		GameManager.Instance.gameSessionHandler.UpdateScore(0, mIntel, mBadges, 0, false);

		GameObject rewardPanelObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/UI/Panels/BreifcaseRewardsAlert"));
		rewardPanelObject.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
		rewardPanelObject.GetComponent<BriefCaseRewardAlert>().UpdateUi((int)briefCaseRewardModal.type, rewards);

		// Reset Points and check for next Brief Case

		questRewardPoints = 0;

		GameManager.Instance.gameSessionHandler.gameSession.questRewardsPoints = questRewardPoints;
		GameManager.Instance.gameSessionHandler.gameSession.questBriefCaseIndex++;

		string[] questRewardLimits = GameManager.Instance.skDataHolder.masterValues.questRewardLimits;
		int briefCaseIndex = GameManager.Instance.gameSessionHandler.gameSession.questBriefCaseIndex;

		if (briefCaseIndex > 60)
		{
			briefCaseIndex = 0;
			GameManager.Instance.gameSessionHandler.gameSession.questBriefCaseIndex = 0;
		}
		string cycleValue = GameManager.Instance.skDataHolder.masterValues.questChestCycle[briefCaseIndex];
		int questIndex = int.Parse(cycleValue);

		briefCaseRewardModal = GetBriefCaseModalForIndex(questIndex);

		int targetPointIndex = questIndex - 1;

		targetQuestPoint = int.Parse(questRewardLimits[targetPointIndex]);

		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questProgressbar.fillAmount = (float)questRewardPoints / (float)targetQuestPoint;
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.questBriefCaseRewardIcon.sprite = GetBriefCaseForType((int)briefCaseRewardModal.type);
		}
	}

	private void AddBluePrintRewards(BriefCaseRewardModal rewardModal)
	{
		string bluePrintsCount = rewardModal.bluePrintsRange;

		string bluePrints = rewardModal.bluePrints;

		string[] rBluePrints = bluePrints.Split(';');

		// bluePrintsRange is read as a single number of draws.
		int count = int.Parse(bluePrintsCount);

		Dictionary<string, int> rewardBluePrints = new Dictionary<string, int>();

		rewardBluePrints = new Dictionary<string, int>();
		// Each draw picks one ';'-separated "code,min-max" entry at random. With "O,1-3;B,2-5" and
		// 2 draws, picking O twice sums both amounts under one key. Each amount also goes straight
		// to the armory.
		while (count > 0)
		{
			count--;
			int index = UnityEngine.Random.Range(0, rBluePrints.Length);

			string bStr = rBluePrints[index];

			string[] bpParts = bStr.Split(',');

			string blueprintType = bpParts[0];

			string valueRange = bpParts[1];

			string[] vParts = valueRange.Split('-');

			int vMin = int.Parse(vParts[0]);

			int vMax = int.Parse(vParts[1]);

			int value = UnityEngine.Random.Range(vMin, vMax);


			BluePrintModel.BluePrintType mBluePrintType = GetBluePrintModalForStr(blueprintType);

			if (!rewardBluePrints.ContainsKey(mBluePrintType.ToString()))
			{
				rewardBluePrints.Add(mBluePrintType.ToString(), value);
				rewards.Add(mBluePrintType.ToString(), value);
			}
			else
			{
				int lastCount = rewardBluePrints[mBluePrintType.ToString()];
				lastCount = lastCount + value;
				rewardBluePrints[mBluePrintType.ToString()] = lastCount;
				rewards[mBluePrintType.ToString()] = lastCount;
			}
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(mBluePrintType, value, "Briefcase");
		}
	}

	private BluePrintModel.BluePrintType GetBluePrintModalForStr(string str)
	{
		BluePrintModel.BluePrintType bluePrintType = BluePrintModel.BluePrintType.None;
		// Codes not listed map to None, which is still counted and sent to the armory.
		if (str == "O")
		{
			bluePrintType = (BluePrintModel.BluePrintType.Orange);
		}
		else if (str == "B")
		{
			bluePrintType = BluePrintModel.BluePrintType.Blue;
		}
		else if (str == "R")
		{
			bluePrintType = BluePrintModel.BluePrintType.Red;
		}
		else if (str == "Y")
		{
			bluePrintType = BluePrintModel.BluePrintType.Yellow;
		}
		else if (str == "AR")
		{
			bluePrintType = BluePrintModel.BluePrintType.AR;
		}
		else if (str == "K")
		{
			bluePrintType = BluePrintModel.BluePrintType.knife;
		}
		else if (str == "P")
		{
			bluePrintType = BluePrintModel.BluePrintType.pistol;
		}
		else if (str == "SK")
		{
			bluePrintType = BluePrintModel.BluePrintType.shoeKnife;
		}
		else if (str == "UG")
		{
			bluePrintType = BluePrintModel.BluePrintType.umbrellaGun;
		}
		else if (str == "AG")
		{
			bluePrintType = BluePrintModel.BluePrintType.automaticGun;
		}
		else if (str == "SD")
		{
			bluePrintType = BluePrintModel.BluePrintType.sleepDart;
		}
		else if (str == "CM")
		{
			bluePrintType = BluePrintModel.BluePrintType.cufflinkMine;
		}
		else if (str == "G")
		{
			bluePrintType = BluePrintModel.BluePrintType.grenade;
		}
		else
		{
			bluePrintType = BluePrintModel.BluePrintType.None;
		}
		return bluePrintType;
	}

	private BriefCaseModal GetBriefCaseModalForIndex(int index)
	{
		BriefCaseModal bModal = null;
		// Index 2 is silver and 3 is leather; any value outside 1 to 5 falls back to wooden.
		switch (index)
		{
			case 1:
				bModal = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
				break;
			case 2:
				bModal = GameManager.Instance.skDataHolder.breifCaseInfo.silverBriefCase;
				break;
			case 3:
				bModal = GameManager.Instance.skDataHolder.breifCaseInfo.leatherBriefCase;
				break;
			case 4:
				bModal = GameManager.Instance.skDataHolder.breifCaseInfo.goldBriefCase;
				break;
			case 5:
				bModal = GameManager.Instance.skDataHolder.breifCaseInfo.epicBriefCase;
				break;
			default:
				bModal = GameManager.Instance.skDataHolder.breifCaseInfo.woodenBriefCase;
				break;
		}
		return bModal;
	}

	public void OnDisable()
	{
		// Stops the self-rescheduling countdown when the component is disabled.
		GameManager.Instance.timeManager.RemoveTimer(updateTimertexts);
	}
}
