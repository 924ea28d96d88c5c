using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	// Job 22: the settings panel reads the saved toggles and flips the aiming direction; help opens the support panel (music and sound: BootTests, job 18).
	[Fact]
	public void SettingsFlipAimingAndOpenSupport()
	{
		GameManager game = TestGame.Launch();
		UserInfo user = game.gameSessionHandler.userInfo;
		Canvas();
		SettingsHandler settings = Panel<SettingsHandler>("SettingsPanel");
		bool music = user.musicOn, aim = game.IsTrajectoryControlReversed;
		settings.gameObject.SetActive(true);
		Assert.Equal(music, settings.isMusicOn);
		Assert.False(settings.languageButton.activeSelf);
		Assert.Equal("Language: ENGLISH", settings.currentLanguage.text);

		settings.TrajectroyButtonClick();
		Assert.Equal(!aim, game.IsTrajectoryControlReversed);
		Assert.Equal(!aim, user.trajectroyReversed);
		Assert.Equal(aim ? 1f : -1f, settings.trajectroyIcon.transform.localScale.x);

		GameObject support = new GameObject("SupportPanel");
		support.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
		support.SetActive(false);
		settings.HelpandSupportButtonClick();
		Assert.True(support.activeSelf);
		settings.SupportCloseButtonAction();
		Assert.False(support.activeSelf);
	}

	// Job 23: a valid address and a subject send the support mail to the server, which stores it; the player is told it arrived.
	[Fact]
	public void SupportMailReachesTheServer()
	{
		GameManager game = TestGame.Launch();
		SettingsHandler settings = Panel<SettingsHandler>("SupportPanel");
		settings.OnEmailFieldEdited("player@mail.example");
		settings.OnSubjectFieldEdited("My base is gone");
		settings.SupportSendButtonAction();
		Assert.True(TestGame.Until(() => Mails(game).Length > 0 && game.uiManager.AlertControllerInstance.CurrentAlert != null));
		string mail = Mails(game).Single();
		Assert.Contains("player@mail.example", mail);
		Assert.Contains("My base is gone", mail);
		Assert.Equal(LocalizationManager.Instance.GetText("messageReceived"), TestGame.AlertText("Message"));
	}

	// Job 23: a malformed address is refused on the spot (field cleared, alert) and nothing is sent.
	[Fact]
	public void SupportMailWithABadAddressIsNotSent()
	{
		GameManager game = TestGame.Launch();
		SettingsHandler settings = Panel<SettingsHandler>("SupportPanel");
		settings.email.text = "player@x";
		settings.OnEmailFieldEdited("player@x");
		settings.OnSubjectFieldEdited("Help");
		Assert.Equal(string.Empty, settings.email.text);
		Assert.Equal(LocalizationManager.Instance.GetText("enterEmailId"), TestGame.AlertText("Message"));
		settings.SupportSendButtonAction();
		TestGame.Frames(20);
		Assert.Empty(Mails(game));
	}

	// Job 24: confirming the reset puts the saved progress back to a new player's, uploads it and reopens the first scene.
	[Fact]
	public void ResetGameRestoresTheDefaultSessionAndUploadsIt()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		long intel = session.intel;
		Assert.True(intel > 0);
		session.UpdateScore(0, -intel, 0, 0);
		session.SaveAndUploadSession(true, true);
		Assert.True(TestGame.Until(() => ServerUser(game).Contains("\"intel\":\"0\"")));
		TestGame.Scene("LevelMapScene");
		Assert.Equal("Launch", game.sceneSwitcher.PreviousLoadedLevel());

		SettingsHandler settings = Panel<SettingsHandler>("SettingsPanel");
		settings.ResetGame();
		TestGame.Press("LeftButton");
		Assert.Equal(0, session.intel);
		settings.ResetGame();
		TestGame.Press("RightButton");
		Assert.Equal(intel, session.intel);
		Assert.False(settings.resetButton.interactable);
		Assert.True(TestGame.Until(() => ServerUser(game).Contains("\"intel\":\"" + intel + "\"")));
		Assert.Equal("LevelMapScene", game.sceneSwitcher.PreviousLoadedLevel());
		Assert.Equal("LevelMapScene", game.sceneSwitcher.CurrentLoadedLevel());
	}

	// Job 24: deleting the account asks first; only the confirmation removes the player from the server and the device.
	[Fact]
	public void DeleteAccountRemovesThePlayerAfterConfirmation()
	{
		GameManager game = TestGame.Launch();
		string user = game.skApiHandler.Username;
		string userFile = Path.Combine(TestGame.Server.DataDir, "users", user + ".json");
		string save = Path.Combine(Utility.DataPathWithDirectory("ServerDB"), "GameSession.json");
		SettingsHandler settings = Panel<SettingsHandler>("SettingsPanel");
		settings.DeleteButtonClick();
		TestGame.Press("LeftButton");
		TestGame.Frames(20);
		Assert.True(File.Exists(userFile));
		Assert.True(File.Exists(save));

		settings.DeleteButtonClick();
		TestGame.Press("RightButton");
		Assert.True(TestGame.Until(() => !File.Exists(save)));
		Assert.False(File.Exists(userFile));
		Assert.False(File.Exists(Path.Combine(TestGame.Server.DataDir, "sessions", user + ".zip")));
	}

	// Job 25: the profile panel shows the player's name, level, honour, campaign progress, security room and a row per base object.
	[Fact]
	public void ProfileScreenShowsThePlayersProgress()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		session.userInfo.profileName = "Agent Ace";
		session.gameSession.inactiveMissionBase.roomsList[0].roomPropsList.Add(new RoomPropModel { categoryCode = "oc6", objectCode = "o13" });
		ProfileScreen profile = Panel<ProfileScreen>("ProfilePanel");
		profile.armoryItem = Panel<ProfileArmoryItem>("ArmoryItem", profile.transform);
		profile.baseItem = Panel<ProfileBaseItem>("BaseItem", profile.transform);
		profile.gameObject.SetActive(true);
		TestGame.Frames(1);
		string level = LocalizationManager.Instance.GetText("level").ToUpper();
		Assert.Equal("Agent Ace", profile.playerNameTxt.text);
		Assert.Equal(level + " " + session.GameLevel, profile.levelValue.text);
		Assert.Equal(session.honorPoints.ToString(), profile.honorValue.text);
		Assert.Equal((session.CurrentCampaignLevel - 1) + "/40", profile.campaignProgress.text);
		Assert.Equal(level + " " + session.FetchLevel(), profile.securityRoomLevel.text);
		UpgradeInfoModal room = game.skDataHolder.GetUpgradeInfoForEntity("oc3", "o1", session.FetchLevel());
		Assert.Equal(room.maxStorage.intel.ToString(), profile.storage.text);
		Assert.Equal("1", Assert.Single(profile.GetComponentsInChildren<ProfileBaseItem>()).itemCount.text);
	}

	// Job 25: a new name of two letters or more is saved and uploaded with the session; a shorter one is refused.
	[Fact]
	public void RenameIsSavedAndUploadedOnlyForValidNames()
	{
		GameManager game = TestGame.Launch();
		ProfileNameScreen rename = Panel<ProfileNameScreen>("ProfileNamePanel");
		rename.gameObject.SetActive(true);
		string before = game.gameSessionHandler.userInfo.profileName;
		rename.nameField.text = "A";
		rename.OnClickedOkButton();
		Assert.Equal(before, game.gameSessionHandler.userInfo.profileName);
		Assert.False(rename.okButton.interactable);
		Assert.True(rename.gameObject.activeSelf);

		rename.nameField.text = "Shadow";
		rename.OnClickedOkButton();
		Assert.Equal("Shadow", game.gameSessionHandler.userInfo.profileName);
		Assert.False(rename.gameObject.activeSelf);
		Assert.True(TestGame.Until(() => ServerUser(game).Contains("\"profileName\":\"Shadow\"")));
	}

	// Job 20: a tap turns the ring the short way to the item and leaves base mode; a swipe turns it one item; base mode restores it.
	[Fact]
	public void MenuRingTurnsToTheTappedAndSwipedItems()
	{
		GameManager game = TestGame.Launch();
		BaseBuilderUIHandler ui = BaseScene(game);
		MainMenuHandler menu = ui.mainMenu.GetComponent<MainMenuHandler>();
		menu.isRotatingMenu = true;
		Assert.Equal(3, menu.currentIndex);
		Assert.True(game.isBaseModeActive);

		menu.MenuButtonClicked(6);
		Assert.True(TestGame.Until(() => menu.currentIndex == 6 && !game.isBaseModeActive, 100));
		Assert.Equal("Base Store Build Inventory Campaign PvP Armory", Ring(menu));
		Assert.True(menu.MenuBg.activeSelf);
		Assert.False(menu.editModeButton.activeSelf);
		Assert.False(ui.honorPanel.activeSelf);
		Assert.Equal(LocalizationManager.Instance.GetText("inventory"), menu.menuItemName.text);

		TestGame.Frames(4);
		// An upright swipe turns nothing and leaves the ring free for the next.
		menu.OnBeginDrag(new PointerEventData(null) { position = new Vector2(500, 300) });
		menu.OnDrag(new PointerEventData(null) { position = new Vector2(500, 360) });
		TestGame.Frames(4);
		Assert.Equal(6, menu.currentIndex);
		menu.OnBeginDrag(new PointerEventData(null) { position = new Vector2(500, 300) });
		menu.OnDrag(new PointerEventData(null) { position = new Vector2(560, 300) });
		Assert.True(TestGame.Until(() => menu.currentIndex == 5 && !menu.dummyMenuItem.activeSelf, 100));
		Assert.Equal("Armory Base Store Build Inventory Campaign PvP", Ring(menu));

		menu.MoveToBaseMode();
		Assert.Equal(3, menu.currentIndex);
		Assert.True(game.isBaseModeActive);
		Assert.True(menu.editModeButton.activeSelf);
		Assert.Equal("Campaign PvP Armory Base Store Build Inventory", Ring(menu));
	}

	// Job 20: while a tutorial step shows, only the items that step points at can be opened.
	[Fact]
	public void MenuRingIsHeldToTheTutorialStep()
	{
		GameManager game = TestGame.Launch();
		BaseBuilderUIHandler ui = BaseScene(game);
		MainMenuHandler menu = ui.mainMenu.GetComponent<MainMenuHandler>();
		ui.tutorialController.ShowTutorialStep("Intel-Shortage");
		Assert.True(TestGame.Until(() => ui.tutorialController.dailougeView.activeSelf, 30));
		menu.MenuButtonClicked(6);
		menu.MenuButtonClicked(5);
		TestGame.Frames(20);
		Assert.Equal(3, menu.currentIndex);
		Assert.True(game.isBaseModeActive);
		menu.MenuButtonClicked(4);
		Assert.True(TestGame.Until(() => menu.currentIndex == 4, 100));
		Assert.True(ui.storeMenu.activeSelf);
	}

	// Job 20: the armory item opens the armory over the base with a cell for each weapon on show; its close button goes back.
	[Fact]
	public void ArmoryItemOpensTheArmoryOverTheBase()
	{
		GameManager game = TestGame.Launch();
		MainMenuHandler menu = BaseScene(game).mainMenu.GetComponent<MainMenuHandler>();
		Assert.True(TestGame.Until(() => game.gameSessionHandler.gameSession.offersShown.Length > 0));
		ArmoryUpgradeScreen prefab = TestGame.Prefab<ArmoryUpgradeScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/ArmoryPanel");
		ArmoryUpgradeCell cell = prefab.transform.Find("armoryCellPanel/armoryCell").gameObject.AddComponent<ArmoryUpgradeCell>();
		TestGame.Wire(cell);
		menu.ArmoryButtonClick();
		TestGame.Frames(1);
		ArmoryUpgradeScreen screen = MainCanvas.MainCanvasInstance.GetComponentInChildren<ArmoryUpgradeScreen>();
		Assert.Equal(game.skDataHolder.GetAllVisibleArmory().Select(weapon => weapon.objectName), screen.GetComponentsInChildren<ArmoryUpgradeCell>().Select(row => row.name));
		screen.CloseButtonClick();
		TestGame.Frames(1);
		Assert.True(screen == null);
	}

	// Job 21: the HUD's shortcuts open the profile (the player's name), the leaderboard (the player's league) and the play-time
	// rewards, each in place of the one before.
	[Fact]
	public void HudShortcutsOpenProfileLeaderboardAndPlayTimeRewards()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		HudView hud = BaseScene(game).hudView.GetComponent<HudView>();
		// The launch's offer has come up and the league's status (its end) has come from the server.
		Assert.True(TestGame.Until(() => session.gameSession.offersShown.Length > 0 && session.gameSession.currentLeagueEndTimeStamp > ServerTimer.Instance.ServerTimeStamp));
		ProfileScreen profile = TestGame.Prefab<ProfileScreen>("Prefabs/Ingame_Prefabs/UI/Panels/ProfilePanel");
		profile.armoryItem = Panel<ProfileArmoryItem>("ArmoryItem", profile.transform);
		profile.baseItem = Panel<ProfileBaseItem>("BaseItem", profile.transform);
		LeaderBoardHandler board = TestGame.Prefab<LeaderBoardHandler>("Prefabs/Ingame_Prefabs/UI/Panels/LeaderBoardPanel_New");
		board.leaderboardInfoItems = board.leaderboardInfoItems2 = new LeaderBoardItem[0];
		foreach (string row in new[] { "_topLeaderBoardItem", "myLeagueItem", "_localLeaderBoardItem" })
			TestGame.Filled<LeaderBoardItem>(board.transform.Find(row + "Panel/" + row).gameObject);
		TestGame.Prefab<TimeBasedRewardAlert>("Prefabs/Ingame_Prefabs/UI/Panels/TimeBasedRewardsAlert_New");
		session.userInfo.profileName = "Agent Ace";

		hud.ShowProfileScreen();
		TestGame.Frames(1);
		Assert.Equal("Agent Ace", MainCanvas.MainCanvasInstance.GetComponentInChildren<ProfileScreen>().playerNameTxt.text);
		hud.ShowLeaderBoard();
		TestGame.Frames(1);
		Assert.Null(MainCanvas.MainCanvasInstance.GetComponentInChildren<ProfileScreen>());
		Text band = MainCanvas.MainCanvasInstance.GetComponentInChildren<LeaderBoardHandler>().transform.Find("bandNamePanel/bandName").GetComponent<Text>();
		Assert.Equal(game.skDataHolder.GetHonorLeagueForPoints(session.honorPoints).LeagueName.ToUpper(), band.text);
		Assert.False(hud.honorLeaguebadge.activeSelf);
		hud.ShowTimeRewardsBoard();
		TestGame.Frames(1);
		Assert.Null(MainCanvas.MainCanvasInstance.GetComponentInChildren<LeaderBoardHandler>());
		Assert.NotNull(MainCanvas.MainCanvasInstance.GetComponentInChildren<TimeBasedRewardAlert>());
		Assert.Equal(3, game.uiManager.panelSwitcher.ScreenTraceStack.Count);
	}

	// Job 21: the HUD shows the session's intel, badges, level, energy and cap, and counts the shield down by the server clock.
	[Fact]
	public void HudShowsCurrenciesAndCountsTheShieldDown()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		HudView hud = BaseScene(game).hudView.GetComponent<HudView>();
		session.UpdateScore(0, -5, 3, 0);
		session.UpdateHud();
		Assert.Equal(session.intel.ToString(), hud.intelText.text);
		Assert.Equal(session.badges.ToString(), hud.bedgesText.text);
		Assert.Equal(session.level.ToString(), hud.levelText.text);
		Assert.Equal(session.GetAvailableEnergy() + "/" + session.GetTotalEnergySlots(), hud.energyText.text);
		Assert.Equal(LocalizationManager.Instance.GetText("max").ToUpper() + ": " + session.totalIntelStorage, hud.maxIntelText.text);

		session.shieldEndTime = ServerTimer.Instance.ServerTimeStamp + 90061;
		hud.startShieldTimer();
		Assert.Equal("1:01:01", hud.shieldText.text);
		session.shieldEndTime = ServerTimer.Instance.ServerTimeStamp + 3605;
		hud.startShieldTimer();
		Assert.Equal("01:00:05", hud.shieldText.text);
		Assert.True(TestGame.Until(() => hud.shieldText.text == "01:00:02", 100));
		session.shieldEndTime = 0;
		Assert.True(TestGame.Until(() => hud.shieldText.text == LocalizationManager.Instance.GetText("none").ToUpper(), 40));
	}

	// Job 26: a base tutorial step shows its text after its delay; a tap completes and saves it and opens the chained step.
	[Fact]
	public void BaseTutorialStepIsShownSavedAndChained()
	{
		GameManager game = TestGame.Launch();
		BaseBuilderTutorialController tutorial = BaseScene(game).tutorialController;
		tutorial.ShowTutorialStep("BBIntro-1-1");
		Assert.True(tutorial.isTutorialShowing);
		Assert.True(TestGame.Until(() => tutorial.dailougeView.activeSelf, 30));
		Assert.Equal(LocalizationManager.Instance.GetText("tutBBIntro11").ToUpper(), tutorial.dailougeText.text);
		tutorial.DismissTutorialView();
		Assert.True(tutorial.IsTutorialStepCompleted("BBIntro-1-1"));
		Assert.True(TutorialData.LoadData("BaseBuilderStepsv1").tutorialSteps[0].completed);
		Assert.Equal("EnterName", tutorial.currentTutorialStep.location);
		Assert.True(TestGame.Until(() => !tutorial.dismissButton.interactable, 30));
		tutorial.DismissTutorialView();
		Assert.True(tutorial.isTutorialShowing);
	}

	// Job 26: the map tutorial shows a step for its level, saves it when dismissed and shows the next one of the chain.
	[Fact]
	public void MapTutorialStepIsShownSavedAndChained()
	{
		GameManager game = TestGame.Launch();
		LevelMapTutorialController tutorial = Panel<LevelMapTutorialController>("MapTutorial");
		tutorial.panelView.AddComponent<Image>();
		tutorial.dailougeView.AddComponent<Image>();
		tutorial.dailougeTapText.gameObject.AddComponent<Animator>();
		tutorial.gameObject.SetActive(true);
		tutorial.StartCoroutine(tutorial.ShowTutorialStep("Map", 1));
		TestGame.Frames(20);
		Assert.False(tutorial.isTutorialShowing);
		tutorial.StartCoroutine(tutorial.ShowTutorialStep("Map", 2));
		Assert.True(TestGame.Until(() => tutorial.isTutorialShowing, 30));
		Assert.True(tutorial.dailougeView.activeSelf);
		Assert.Equal(LocalizationManager.Instance.GetText("UpgradeTutFiles").ToUpper(), tutorial.dailougeText.text);
		tutorial.DismissTutorialView();
		Assert.True(TutorialData.LoadData("LevelMapSteps").tutorialSteps[0].completed);
		Assert.True(TestGame.Until(() => tutorial.isTutorialShowing, 30));
		Assert.Equal("MapLevel2", tutorial.currentTutorialStep.location);
	}

	// Job 26: a campaign level's briefing step pauses the mission and holds the controls; a tap resumes them and saves the step.
	[Fact]
	public void MissionTutorialBriefingPausesUntilTapped()
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		game.gameSessionHandler.currentLevel = "L1";
		game.LoadScene("Mission", string.Empty, LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL);
		TestGame.Scene("Mission");
		MainCanvas canvas = Canvas();
		// The mission's world (level prefab, player, enemies) is not built: only the references the tutorial reads.
		GameObject world = new GameObject("LevelManager");
		world.SetActive(false);
		LevelManager level = world.AddComponent<LevelManager>();
		LevelManager.Instance = level;
		level.timeManager = game.timeManager;
		level.inputController = world.AddComponent<InputController>();
		level.cameraController = world.AddComponent<CameraController>();
		level.mainDriver = world.AddComponent<MainDriver>();
		level.mainDriver.playerDetectedText = Child("PlayerDetected", world.transform);
		TutorialController tutorial = level.tutorialController = Panel<TutorialController>("Tutorial", canvas.transform);
		tutorial.panelView.AddComponent<Image>();
		tutorial.dailougeView.AddComponent<Image>();
		tutorial.dailougeTapText.gameObject.AddComponent<Animator>();
		tutorial.joystick.AddComponent<CanvasGroup>();
		tutorial.joystick.AddComponent<Joystick>();
		tutorial.joystick.SetActive(false);
		tutorial.rightJoystickMovement.SetActive(false);
		tutorial.TouchInfoScreen.SetActive(false);
		tutorial.gameObject.SetActive(true);
		TestGame.Frames(1);

		tutorial.ShowTutorialStep("LevelMission");
		Assert.Equal("Level1Mission", tutorial.currentTutorialStep.location);
		Assert.True(tutorial.dailougeView.activeSelf);
		Assert.Equal(LocalizationManager.Instance.GetText("tutLevel1Mission").ToUpper(), tutorial.dailougeText.text);
		Assert.True(game.timeManager.IsPaused);
		Assert.False(level.inputController.IsEnabled);
		tutorial.DismissTutorialView();
		Assert.False(tutorial.isTutorialShowing);
		Assert.False(game.timeManager.IsPaused);
		Assert.True(level.inputController.IsEnabled);
		Assert.Contains(TutorialData.LoadData("Steps").tutorialSteps, step => step.location == "Level1Mission" && step.completed);
	}

	// Job 27: edit mode swaps the HUD and ring for the builder options and the grid; home returns to viewing; exit leaves for the map.
	[Fact]
	public void EditModeSwapsTheMenusAndExitLeavesForTheMap()
	{
		GameManager game = TestGame.Launch();
		BaseBuilderUIHandler ui = BaseScene(game);
		RoomLayoutHandler layout = BaseBuilderLoader.Instance.roomLayoutHandler;
		ui.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
		Assert.False(ui.mainMenu.activeSelf);
		Assert.False(ui.hudView.activeSelf);
		Assert.True(ui.baseBuildeMenu.activeSelf);
		Assert.True(layout.gridSystem.gridLayout.activeSelf);
		Assert.False(layout.gestureRecogniser.spectate);

		ui.HomeButtonClicked();
		Assert.True(ui.mainMenu.activeSelf);
		Assert.True(ui.hudView.activeSelf);
		Assert.False(ui.baseBuildeMenu.activeSelf);
		Assert.False(layout.gridSystem.gridLayout.activeSelf);
		Assert.True(layout.gestureRecogniser.spectate);

		ui.OnClickedExitButton();
		TestGame.Scene("LevelMapScene");
	}

	static string Ring(MainMenuHandler menu)
	{
		return string.Join(" ", menu.scrollMenu.GetComponentsInChildren<ScrollMenuItem>().Select(item => item.name));
	}

	static MainCanvas Canvas()
	{
		return new GameObject("MainCanvas").AddComponent<MainCanvas>();
	}

	// The base builder scene as its file holds it, less what the mission base prefab builds (rooms, soil, camera limits, door
	// animation): the camera, the mission base's state, the loader, and the main canvas with the base UI (menu ring, HUD,
	// tutorial, builder options).
	static BaseBuilderUIHandler BaseScene(GameManager game)
	{
		TestGame.Scene("LevelMapScene");
		game.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
		TestGame.Scene("BaseBuilder");
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraFollowAndZoom>().enabled = false;
		GestureRecogniser gestures = camera.AddComponent<GestureRecogniser>();
		gestures.enabled = false;
		new GameObject("LiftAndStaircase").AddComponent<ElevatorStaircaseController>();
		RoomLayoutHandler layout = new GameObject("MissionBase").AddComponent<RoomLayoutHandler>();
		layout.enabled = false;
		layout.gestureRecogniser = gestures;
		layout.cameraFollowZoom = camera.GetComponent<CameraFollowAndZoom>();
		layout.gridSystem = layout.gameObject.AddComponent<GridSystem>();
		layout.gridSystem.enabled = false;
		layout.gridSystem.gridLayout = new GameObject("GridLayout");
		new GameObject("BaseBuilderLoader").AddComponent<BaseBuilderLoader>().roomLayoutHandler = layout;

		GameObject root = new GameObject("MainCanvas");
		root.SetActive(false);
		root.AddComponent<Canvas>();
		MainCanvas canvas = root.AddComponent<MainCanvas>();
		BaseBuilderUIHandler ui = root.AddComponent<BaseBuilderUIHandler>();
		canvas.baseBuilderUiHandler = ui;
		canvas.hudView = ui.hudView = Panel<HudView>("HudView", root.transform).gameObject;
		ui.baseBuildeMenu = Panel<BaseBuilderOptionsController>("BaseBuilderOptions", root.transform).gameObject;
		ui.tutorialController = Panel<BaseBuilderTutorialController>("Tutorial", root.transform);
		foreach (GameObject view in new[] { ui.tutorialController.panelView, ui.tutorialController.dailougeView })
			view.AddComponent<Image>();
		foreach (Text text in new[] { ui.tutorialController.dailougeTapText, ui.tutorialController.dailougeTapText2 })
			text.gameObject.AddComponent<Animator>();
		ui.tutorialController.arrow.AddComponent<RectTransform>();
		GameObject upgradePanel = Child("UpgradePanel", root.transform);
		Child("Colorpallette", upgradePanel.transform);
		ui.spectateModeUpgradePanel = Child("SpectatePanel", upgradePanel.transform).AddComponent<RectTransform>();
		foreach (string part in new[] { "Info", "Upgrade", "Repair", "RoomName" })
			Child(part, ui.spectateModeUpgradePanel.transform);
		Child("name", ui.spectateModeUpgradePanel.transform.Find("RoomName")).AddComponent<Text>();

		MainMenuHandler menu = Panel<MainMenuHandler>("MainMenu", root.transform);
		ui.mainMenu = menu.gameObject;
		menu.gameObject.SetActive(true);
		menu.scrollMenu.AddComponent<RectTransform>();
		menu.scrollMenu.AddComponent<HorizontalLayoutGroup>();
		menu.menuItemName.gameObject.AddComponent<Animator>();
		menu.dummyMenuItem.transform.SetParent(menu.scrollMenu.transform, false);
		menu.dummyMenuItem.AddComponent<LayoutElement>();
		menu.menuItems = new List<ScrollMenuItem>();
		foreach (string name in new[] { "Campaign", "PvP", "Armory", "Base", "Store", "Build", "Inventory" })
		{
			ScrollMenuItem item = Panel<ScrollMenuItem>(name, menu.scrollMenu.transform);
			item.index = menu.menuItems.Count;
			item.stars = null;
			item.gameObject.AddComponent<LayoutElement>();
			item.gameObject.SetActive(true);
			menu.menuItems.Add(item);
		}
		menu.baseItem = menu.menuItems[3];
		menu.storeItem = menu.menuItems[4];
		TestGame.Wire(canvas);
		TestGame.Wire(ui);
		ui.objectToDelete = null;
		ui.storeMenu.SetActive(false);
		ui.hudView.SetActive(true);
		ui.tutorialController.gameObject.SetActive(true);
		root.SetActive(true);
		TestGame.Frames(2);
		return ui;
	}

	// A screen as its prefab would hold it: inactive until the test shows it, every UI field pointing at a child of its own.
	static T Panel<T>(string name, Transform parent = null) where T : MonoBehaviour
	{
		GameObject go = Child(name, parent);
		go.SetActive(false);
		return TestGame.Filled<T>(go);
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	static string[] Mails(GameManager game)
	{
		string user = "\"username\":\"" + game.skApiHandler.Username + "\"";
		return Directory.GetFiles(Path.Combine(TestGame.Server.DataDir, "support")).Select(File.ReadAllText).Where(m => m.Contains(user)).ToArray();
	}

	static string ServerUser(GameManager game)
	{
		string file = Path.Combine(TestGame.Server.DataDir, "users", game.skApiHandler.Username + ".json");
		return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
	}
}
