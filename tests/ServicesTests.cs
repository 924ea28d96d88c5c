using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
	// Job 79: the session starts with the first four quests of the list; progress counts only past the base tutorial and never in the campaign tutorial or a replay, and it is kept with the saved session.
	[Fact]
	public void QuestsStartWithTheSessionAndCountOnlyInPlay()
	{
		GameManager game = TestGame.Launch();
		QuestManager quests = game.questManager;
		GameSession session = game.gameSessionHandler.gameSession;
		Assert.Equal(new[] { "iq1", "iq2", "iq3", "iq4" }, quests.activeQuests.Select(quest => quest.questCode));
		Assert.Same(quests.activeQuests, session.ingameActiveQuests);
		QuestModal win = quests.activeQuests[0];
		Assert.Equal(GenericQuestType.WinCampaignLevel, win.genericQuestType);
		Assert.Equal("Win 3 campaign levels", win.questDescription);

		quests.UpdateInGameQuest(GenericQuestType.WinCampaignLevel);
		Assert.Equal(0, win.currentCount);
		session.BBCompletedStage = GameSession.BaseBuilderStages.StageII;
		game.levelStates.LevelType = LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL;
		quests.UpdateInGameQuest(GenericQuestType.WinCampaignLevel);
		game.levelStates.LevelType = LOADED_LEVEL_TYPE.LEVEL_REPLAY;
		quests.UpdateInGameQuest(GenericQuestType.WinCampaignLevel);
		Assert.Equal(0, win.currentCount);
		game.levelStates.LevelType = LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL;
		quests.UpdateInGameQuest(GenericQuestType.WinCampaignLevel);
		quests.UpdateInGameQuest(GenericQuestType.CollectIntelInCampaign, 120);
		Assert.Equal(1, win.currentCount);
		Assert.Equal(120, quests.activeQuests[2].currentCount);
		Assert.False(win.isCompleted);

		game.gameSessionHandler.SaveAndUploadSession();
		quests = TestGame.Launch(newDevice: false).questManager;
		Assert.Equal(new[] { 1, 0, 120, 0 }, quests.activeQuests.Select(quest => quest.currentCount));
		Assert.Equal("Win 3 campaign levels", quests.activeQuests[0].questDescription);
		Assert.Equal(3, quests.activeQuests[0].totalCount);
	}

	// Job 79: quest points fill the bar toward the chest cycle's briefcase until its target shows the collect button; once the refresh time has passed, a collected quest leaves and the next of the list comes in.
	[Fact]
	public void QuestPointsFillTheBriefcaseBarAndTheListRefreshes()
	{
		GameManager game = TestGame.Launch();
		QuestManager quests = game.questManager;
		GameSession session = game.gameSessionHandler.gameSession;
		BaseBuilderUIHandler ui = BaseUi();
		ui.questCollectButton.gameObject.SetActive(false);
		quests.perfromQuestSetup();
		Assert.Equal("wooden_box", ui.questBriefCaseRewardIcon.sprite.name);
		Assert.False(quests.CheckAndAddQuestRewardsPoints(60));
		Assert.Equal(0.6f, ui.questProgressbar.fillAmount, 3);
		Assert.False(ui.questCollectButton.gameObject.activeSelf);
		Assert.True(quests.CheckAndAddQuestRewardsPoints(40));
		Assert.Equal(1f, ui.questProgressbar.fillAmount);
		Assert.True(ui.questCollectButton.gameObject.activeSelf);
		Assert.Equal(100, session.questRewardsPoints);

		// The first quest's reward was collected; the list refills at the refresh time.
		quests.activeQuests[0].rewardsCollected = true;
		session.nextQuestRefrestTime = ServerTimer.Instance.ServerTimeStamp + 2;
		quests.perfromQuestSetup();
		Assert.Equal("NEXT QUEST IN \n00:00:02", ui.questTimerText.text);
		Assert.Equal("iq1", quests.activeQuests[0].questCode);
		TestGame.Frames(60);
		quests.perfromQuestSetup();
		Assert.Equal(new[] { "iq2", "iq3", "iq4", "iq5" }, quests.activeQuests.Select(quest => quest.questCode));
		Assert.Equal(ServerTimer.Instance.ServerTimeStamp + 300, session.nextQuestRefrestTime);
	}

	// Job 79: a quest reaching its count is completed and announced by the pop-up for a few seconds; collecting its reward in the quest list pays its intel, adds its points to the briefcase bar and lists the quests again without it.
	[Fact]
	public void ACompletedQuestIsAnnouncedAndItsRewardCollected()
	{
		GameManager game = TestGame.Launch();
		QuestManager quests = game.questManager;
		GameSessionHandler session = game.gameSessionHandler;
		session.gameSession.BBCompletedStage = GameSession.BaseBuilderStages.StageII;
		BaseBuilderUIHandler ui = BaseUi();
		TestGame.Prefab<QuestPopUp>("Prefabs/DevPrefabs/QuestPopUp");
		PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/UI/Panels/QuestsPanel");
		QuestModal win = quests.activeQuests[0];
		for (int i = 0; i < 3; i++)
			quests.UpdateInGameQuest(GenericQuestType.WinCampaignLevel);
		QuestPopUp popUp = MainCanvas.MainCanvasInstance.GetComponentInChildren<QuestPopUp>();
		Assert.Equal("WIN 3 CAMPAIGN LEVELS", popUp.questDescription.text);
		Assert.Equal("100", popUp.questIntelReward.text);
		Assert.True(win.isCompleted);
		TestGame.Frames(150);
		Assert.True(popUp == null);

		ui.QuestsInfoAction();
		QuestItemView row = ui.questItems[0];
		Assert.True(row.collectButton.gameObject.activeSelf);
		long intel = session.intel;
		row.CollectAction(0);
		Assert.Equal(intel + 100, session.intel);
		Assert.Equal((intel + 100).ToString(), MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.text);
		Assert.Equal(10, session.gameSession.questRewardsPoints);
		Assert.Equal(new[] { "iq2", "iq3", "iq4" }, quests.activeQuests.Select(quest => quest.questCode));
		Assert.Equal(quests.activeQuests[0].questDescription.ToUpper(), row.QuestDesc.text);
		Assert.False(ui.questItems[3].gameObject.activeSelf);
	}

	// Job 79: the full bar's collect button opens the chest cycle's briefcase: its intel and badges are paid and shown in the rewards alert, and the bar starts again toward the next briefcase.
	[Fact]
	public void TheFullQuestBarOpensItsBriefcase()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		BaseBuilderUIHandler ui = BaseUi();
		TestGame.Prefab<BriefCaseRewardAlert>("Prefabs/Ingame_Prefabs/UI/Panels/BreifcaseRewardsAlert");
		game.questManager.perfromQuestSetup();
		Assert.True(game.questManager.CheckAndAddQuestRewardsPoints(100));
		long intel = session.intel;
		int badges = session.badges;

		ui.QuestCollectAction();
		TestGame.Frames(2);

		BriefCaseRewardAlert alert = MainCanvas.MainCanvasInstance.GetComponentInChildren<BriefCaseRewardAlert>();
		Assert.InRange(session.intel - intel, 100, 199);
		Assert.InRange(session.badges - badges, 1, 2);
		Assert.Equal((session.intel - intel).ToString(), alert.intelIconText.text);
		Assert.Equal((session.badges - badges).ToString(), alert.badgeIconText.text);
		Assert.Equal("wooden_box", alert.briefCaseImage.sprite.name);
		Assert.False(ui.questCollectButton.gameObject.activeSelf);
		Assert.Equal(0, session.gameSession.questRewardsPoints);
		Assert.Equal(1, session.gameSession.questBriefCaseIndex);
		Assert.Equal(0f, ui.questProgressbar.fillAmount);
		Assert.Equal("silver_box", ui.questBriefCaseRewardIcon.sprite.name);
	}

	// Job 80: the launch reads the announcements and opens the first offer's panel on the map, as often as its display count allows (once); claiming it adds its intel and badges, records it as redeemed and closes the panel.
	[Fact]
	public void OfferIsShownOnceAndItsClaimPaysIntelAndBadges()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		TestGame.Prefab<OfferItem>("Prefabs/Ingame_Prefabs/UI/Panels/OfferPanel");
		MainCanvas canvas = MapCanvas();
		Assert.True(TestGame.Until(() => canvas.GetComponentInChildren<OfferItem>() != null, 200));
		OfferItem item = canvas.GetComponentInChildren<OfferItem>();
		Assert.Equal("WELCOME AGENT", item.offerName.text);
		Assert.Equal("500", item.intelIncome.text);
		string shown = session.gameSession.offersShown;
		Assert.Contains("offer1", shown);
		session.CheckAndShowOffers();
		Assert.Equal(shown, session.gameSession.offersShown);
		Assert.Single(canvas.GetComponentsInChildren<OfferItem>());

		long intel = session.intel;
		int badges = session.badges;
		item.ClaimAction();
		TestGame.Frames(1);
		Assert.Equal(intel + 500, session.intel);
		Assert.Equal(badges + 5, session.badges);
		Assert.Contains("offer1", session.gameSession.offersRedeemed);
		Assert.True(item == null);
	}

	// Job 81: in a mission, xp reaching the next level's points raises the player level by one and leaves the level-up to be shown back on the map or at base,
	// which pays the rewards of the level reached and gives its energy slots, the new one to fill from then.
	[Fact]
	public void XpReachingTheNextLevelsPointsRaisesTheLevel()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		long intel = session.intel;
		int badges = session.badges;
		game.LoadScene("Mission", "L1", LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL);
		session.UpdateScore(99);
		Assert.Equal(1, session.level);
		Assert.False(session.levelValidator.canShowLevelUp);
		session.UpdateScore(1);
		Assert.Equal(2, session.level);
		Assert.Equal(2, session.userInfo.userGameLevel);
		Assert.True(session.levelValidator.canShowLevelUp);
		session.UpdateScore(150);
		Assert.Equal(3, session.level);
		Assert.Equal(250, session.xp);
		Assert.Equal(intel, session.intel);
		// The bar has stayed full for an hour: none of that time is banked for the new slot.
		Assert.Equal(5, session.GetAvailableEnergy());
		ServerTimer.Instance.ServerStartupTime = ServerTimer.Instance.ServerTimeStamp + 3600;
		TestGame.Frames(40);

		// Back on the map the level-up left pending is shown, once.
		TestGame.Prefab<LevelUpScreen>("Prefabs/UI/LevelUpScreen");
		game.LoadScene("LevelMapScene");
		MainCanvas canvas = MapCanvas();
		new GameObject("Camera", typeof(Camera));
		Part<CampaignLevelsManager>("MapCanvas").gameObject.SetActive(true);
		TestGame.Frames(1);
		Assert.Equal("2", canvas.GetComponentInChildren<LevelUpScreen>().levelText.text);
		Assert.False(session.levelValidator.canShowLevelUp);
		Assert.Equal(intel + 2000, session.intel);
		Assert.Equal(badges + 20, session.badges);
		Assert.Equal(6, session.GetTotalEnergySlots());
		Assert.Equal(5, session.GetAvailableEnergy());
		Assert.InRange(session.energyController.nextEnergyTime, game.skDataHolder.levelsInfo[2].energytime - 1, game.skDataHolder.levelsInfo[2].energytime);
	}

	// Job 81: on the map, xp reaching the next level's points opens the level-up screen at once with the new level's rewards, and pays them; it counts up
	// from the old level and closes.
	[Fact]
	public void LevelUpOnTheMapShowsTheNewLevelsRewards()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		long intel = session.intel;
		int badges = session.badges;
		TestGame.Prefab<LevelUpScreen>("Prefabs/UI/LevelUpScreen");
		MainCanvas canvas = MapCanvas();

		session.UpdateScore(100);

		LevelUpScreen screen = canvas.GetComponentInChildren<LevelUpScreen>();
		Assert.Equal(2, session.level);
		Assert.False(session.levelValidator.canShowLevelUp);
		Assert.Equal("1", screen.levelText.text);
		Assert.Equal("1500", screen.intelReward.text);
		Assert.Equal("100", screen.xpReward.text);
		Assert.Equal("15", screen.tokensReward.text);
		Assert.Equal(intel + 1500, session.intel);
		Assert.Equal(badges + 15, session.badges);
		screen.SetTheLevelNumber();
		Assert.Equal("2", screen.levelText.text);
		screen.CloseAction();
		TestGame.Frames(1);
		Assert.True(screen == null);
	}

	// Job 81: at the last level there is no next one: xp still adds up and the intel of the same reward is paid, the level stays.
	[Fact]
	public void XpAtTheLastLevelKeepsTheLevelAndPaysTheRest()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		int last = game.skDataHolder.levelsInfo.Count;
		// A player at the last level.
		session.level = last;
		long intel = session.intel;
		session.UpdateScore(500, 100);
		Assert.Equal(last, session.level);
		Assert.Equal(500, session.xp);
		Assert.Equal(intel + 100, session.intel);
	}

	// Job 82: the energy panel's video button counts a try and grants nothing while no ad has been watched; the ad network's
	// closed event then grants the video's energy, once, and starts the offer's cooldown.
	[Fact]
	public void EnergyVideoGrantsItsRewardOnceTheAdCloses()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		int energy = session.GetAvailableEnergy();
		EnergyPanel panel = TestGame.Built<EnergyPanel>("EnergyPanel");
		TestGame.Frames(1);
		panel.EnergyAction(3);
		TestGame.Frames(20);
		Assert.Equal(1, session.userInfo.videoWatchedCount);
		Assert.Equal(energy, session.GetAvailableEnergy());
		Assert.True(session.canShowVideoAd());

		AdColony.Ads.RaiseOnClosed();
		AdColony.Ads.RaiseOnClosed();
		Assert.Equal(energy + game.skDataHolder.masterValues.videoEnergyReward, session.GetAvailableEnergy());
		Assert.Equal(session.GetAvailableEnergy(), session.gameSession.currentEnergy);
		Assert.False(session.canShowVideoAd());
	}

	// Job 82: five video tries a day; the sixth is turned away, a day later the count starts again. After a watched video the offer waits out the cooldown.
	[Fact]
	public void VideoTriesAreLimitedPerDayAndTheOfferWaitsForTheCooldown()
	{
		GameManager game = TestGame.Launch();
		UserInfo user = game.gameSessionHandler.userInfo;
		for (int i = 0; i < 5; i++)
			game.ShowVideoAd(true);
		Assert.Null(game.uiManager.AlertControllerInstance.CurrentAlert);
		game.ShowVideoAd(true);
		Assert.Equal(LocalizationManager.Instance.GetText("videosUnavailable"), TestGame.AlertText("Message"));
		Assert.Equal(5, user.videoWatchedCount);
		TestGame.Press("RightButton");
		ServerTimer.Instance.ServerStartupTime = ServerTimer.Instance.ServerTimeStamp + 86401;
		game.ShowVideoAd(true);
		Assert.Null(game.uiManager.AlertControllerInstance.CurrentAlert);
		Assert.Equal(1, user.videoWatchedCount);

		game.gameSessionHandler.gameSession.SetVideoWatchedTime();
		game.ShowWatchVideoAlert();
		Assert.Null(game.uiManager.AlertControllerInstance.CurrentAlert);
		ServerTimer.Instance.ServerStartupTime = ServerTimer.Instance.ServerTimeStamp + game.skDataHolder.masterValues.videoCoolDownTime + 1;
		game.ShowWatchVideoAlert();
		Assert.NotNull(game.uiManager.AlertControllerInstance.CurrentAlert);
	}

	// Job 83: the player is asked whether to be told of attacks, again after "not now"; "yes" turns notifications on and registers for push, but no token ever arrives, so none reaches the server.
	[Fact]
	public void SayingYesToNotificationsRegistersButNoTokenReachesTheServer()
	{
		GameManager game = TestGame.Launch();
		PushNotifications push = game.GetComponent<PushNotifications>();
		DailyRewardsModal daily = game.gameSessionHandler.gameSession.dailyReward;
		// Today's daily reward is already collected, so answering opens no daily rewards screen.
		daily.lastRewardDay = 1;
		daily.lastRewardTimeStamp = ServerTimer.Instance.ServerTimeStamp;
		Assert.True(push.showNotificationAlert());
		Assert.Equal(LocalizationManager.Instance.GetText("knowWhenAttacked"), TestGame.AlertText("Message"));
		TestGame.Press("RightButton");
		Assert.False(push.IsLocalNotificationEnabled);
		Assert.True(push.showNotificationAlert());
		TestGame.Press("LeftButton");
		Assert.True(push.IsLocalNotificationEnabled);
		Assert.False(push.showNotificationAlert());
		Assert.Null(game.uiManager.AlertControllerInstance.CurrentAlert);
		TestGame.Frames(40);
		string user = File.ReadAllText(Path.Combine(TestGame.Server.DataDir, "users", game.skApiHandler.Username + ".json"));
		Assert.DoesNotContain("deviceToken", user);
	}

	// Job 84: with notifications on, going to the background schedules the reminders (daily reward when due, come back in two days, energy when full again); coming back cancels them.
	[Fact]
	public void PauseSchedulesRemindersAndResumeCancelsThem()
	{
		GameManager game = TestGame.Launch();
		Dictionary<int, KeyValuePair<long, string>> pending = Prime31.EtceteraAndroid.scheduled;
		game.gameObject.SendMessage("OnApplicationPause", true);
		Assert.Empty(pending);
		game.gameObject.SendMessage("OnApplicationPause", false);

		game.GetComponent<PushNotifications>().IsLocalNotificationEnabled = true;
		game.gameSessionHandler.gameSession.dailyReward.lastRewardTimeStamp = ServerTimer.Instance.ServerTimeStamp - 80000;
		game.gameSessionHandler.energyController.currentEnergy -= 2;
		game.gameObject.SendMessage("OnApplicationPause", true);
		Assert.Equal(new long[] { 6400, 172800, 2 * game.gameSessionHandler.energyController.energyGenTime }, pending.OrderBy(p => p.Key).Select(p => p.Value.Key));
		Assert.Equal(new[] { "dailyRewardReady", "comeBackToGame", "fullEnergyNotification" }.Select(LocalizationManager.Instance.GetText), pending.OrderBy(p => p.Key).Select(p => p.Value.Value));
		Assert.Equal(3, PlayerPrefs.GetInt("NotificationCount"));
		game.gameObject.SendMessage("OnApplicationPause", false);
		Assert.Empty(pending);
		Assert.Equal(0, PlayerPrefs.GetInt("NotificationCount"));
		Assert.Equal(-1, PlayerPrefs.GetInt("Notification3"));
	}

	// Job 85: the session start and game events are queued as upload entries with their values; the upload has no address to reach, so they stay queued, are saved when the game quits and read back at the next start.
	[Fact]
	public void AnalyticsEventsStayQueuedAndAreSavedOnQuit()
	{
		GameManager game = TestGame.Launch();
		for (int i = 1; i <= 12; i++)
			AnalyticsManager.FireAnalyticsEvent("quest_reward_collected", new Dictionary<string, object> { { "questName", "Q" + i } });
		TestGame.Frames(20);
		game.gameObject.SendMessage("OnApplicationQuit", null);
		string file = Path.Combine(Utility.DataPathWithDirectory("AnalyticsData"), "data.xml");
		string data = File.ReadAllText(file);
		Assert.Equal(12, data.Split("<url><![CDATA[events/add?name=quest_reward_collected&").Length - 1);
		Assert.Contains("&udid=" + game.skApiHandler.Username, data);
		Assert.Contains("&questName=Q12]]></url>", data);
		Assert.Contains("&segment=&level=" + game.gameSessionHandler.level + "&jailBroken=0&deviceToken=&idfa=00000000-0000-0000-0000-000000000000]]></url>", data);

		TestGame.Launch(newDevice: false);
		Assert.False(File.Exists(file));
	}

	// Jobs 86, 14: nobody signs in to Google Play Games at the launch, so the save is linked to no id, and the achievements screen asks for a login.
	[Fact]
	public void WithoutASignInNothingIsLinkedAndAchievementsAskForALogin()
	{
		GameManager game = TestGame.Launch();
		string user = game.skApiHandler.Username;
		TestGame.Frames(40);
		Assert.Equal(GCStatus.AUTH_FAILED, game.gameCenterManager.gameCenterStatus);
		Assert.True(string.IsNullOrEmpty(game.gameSessionHandler.userInfo.thirdPartyUDId));
		Assert.Equal(user, game.skApiHandler.Username);
		game.gameCenterManager.ShowAchivementsDeafultUI();
		Assert.Equal("Need Google Login", TestGame.AlertText("Message"));
	}

	// Job 87: with the editor switches off, the select-all helper still works in play: moving or scaling it moves and scales every active object of its filter's type alike.
	[Fact]
	public void SelectAllMovesAndScalesEveryObjectOfItsType()
	{
		TestGame.Restart();
		DemoScreen first = new GameObject("First").AddComponent<DemoScreen>();
		DemoScreen second = new GameObject("Second").AddComponent<DemoScreen>();
		DemoScreen hidden = new GameObject("Hidden").AddComponent<DemoScreen>();
		second.transform.position = new Vector3(5, 0, 0);
		hidden.gameObject.SetActive(false);
		SelectAll helper = new GameObject("SelectAll").AddComponent<SelectAll>();
		helper.behaviorFilter = first;
		TestGame.Frames(1);
		helper.transform.position += new Vector3(1, 2, 0);
		helper.transform.localScale = new Vector3(2, 2, 2);
		TestGame.Frames(1);
		Assert.Equal(new Vector3(1, 2, 0), first.transform.position);
		Assert.Equal(new Vector3(6, 2, 0), second.transform.position);
		Assert.Equal(new Vector3(2, 2, 2), second.transform.localScale);
		Assert.Equal(Vector3.zero, hidden.transform.position);
		TestGame.Frames(1);
		Assert.Equal(new Vector3(6, 2, 0), second.transform.position);
	}

	// A behaviour as its prefab holds it, not yet shown.
	static T Part<T>(string name) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return TestGame.Filled<T>(go);
	}

	// The level map's main canvas, once the game has reached the map.
	static MainCanvas MapCanvas()
	{
		TestGame.Scene("LevelMapScene");
		return new GameObject("MainCanvas").AddComponent<MainCanvas>();
	}

	// The main canvas with the base screen's UI held (not started): the HUD, the quest bar and the quest list's rows; the
	// collected intel flies to the HUD.
	static BaseBuilderUIHandler BaseUi()
	{
		MainCanvas canvas = MapCanvas();
		BaseBuilderUIHandler ui = canvas.baseBuilderUiHandler = Part<BaseBuilderUIHandler>("BaseBuilderUIHandler");
		ui.tutorialController = ui.gameObject.AddComponent<BaseBuilderTutorialController>();
		ui.questItems = Enumerable.Range(0, 4).Select(i => Part<QuestItemView>("Quest" + i)).ToList();
		canvas.hudView = Part<HudView>("HudView").gameObject;
		GameObject frame = new GameObject("Frame");
		frame.transform.SetParent(PlayerLoopHost.NewPrefab("Prefabs/Effects/Intel_Collection").transform, false);
		new GameObject("Icon", typeof(Image)).transform.SetParent(frame.transform, false);
		return ui;
	}
}
