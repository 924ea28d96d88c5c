using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MissionOutcomeTests : IDisposable
{
	public void Dispose()
	{
		Leave();
	}

	// The engine's reset drops the objects without their OnDisable; destroying them first takes their static input handlers with them.
	static void Leave()
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
			if (go && go.transform.parent == null)
				UnityEngine.Object.DestroyImmediate(go);
	}

	static readonly Type[] parts = { typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(Text), typeof(Image), typeof(Button), typeof(Animator), typeof(SpriteRenderer), typeof(TextMesh), typeof(Canvas), typeof(BoxCollider2D), typeof(CapsuleCollider2D) };

	// A behaviour as its prefab holds it: built inactive, every empty reference to a plain part set, then woken.
	static T Built<T>(string name, Transform parent = null, Action<T> setup = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<RectTransform>();
		go.transform.SetParent(parent, false);
		T c = go.AddComponent<T>();
		for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetCustomAttribute<HideInInspector>() != null || (f.GetValue(c) is Array set ? set.Length > 0 : f.GetValue(c) != null))
					continue;
				Type part = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
				if (Array.IndexOf(parts, part) < 0)
					continue;
				Array items = Array.CreateInstance(part, 3);
				for (int i = 0; i < items.Length; i++)
					items.SetValue(Part(part, f.Name + i, go.transform), i);
				f.SetValue(c, f.FieldType.IsArray ? items : items.GetValue(0));
			}
		if (setup != null)
			setup(c);
		go.SetActive(true);
		return c;
	}

	// A part sits in a panel of its own, as prefab parts do.
	static object Part(Type type, string name, Transform parent)
	{
		GameObject panel = new GameObject(name + "Panel", typeof(RectTransform));
		panel.transform.SetParent(parent, false);
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(panel.transform, false);
		if (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(Image))
			return go.AddComponent(type);
		go.AddComponent<Image>().sprite = new Sprite { name = name };
		foreach (Type t in new[] { typeof(Text), typeof(Button), typeof(Animator), typeof(SpriteRenderer) })
			go.AddComponent(t);
		return type == typeof(Image) ? go.GetComponent<Image>() : type == typeof(Transform) ? (object)go.transform : go;
	}

	// The player at the campaign map, at the given tutorial stage (1 for a new player).
	static GameManager AtTheMap(int tutorialStage, bool newDevice = true)
	{
		Leave();
		GameManager game = TestGame.Launch(newDevice);
		Assert.True(TestGame.Until(() => ActiveScene() == game.sceneSwitcher.CurrentLoadedLevel()));
		Built<MainCanvas>("MainCanvas", null, c => c.gameObject.AddComponent<Canvas>());
		game.gameSessionHandler.CampaignTutorialLevel = tutorialStage;
		return game;
	}

	// A campaign mission in progress, as the Mission scene holds it, after the player pressed engage; the player's progress has reached the level.
	static LevelManager Mission(string level, int tutorialStage = 2, Action content = null, bool newDevice = true)
	{
		GameManager game = AtTheMap(tutorialStage, newDevice);
		List<LevelModel> reached = game.gameSessionHandler.gameSession.episodeData[0].AllLevels;
		for (int i = reached.Count + 1; i <= int.Parse(level.Substring(1)); i++)
			reached.Add(new LevelModel { objectCode = "L" + i, levelUnlocked = true });
		game.gameSessionHandler.currentLevel = level;
		game.LoadScene("Mission", game.skDataHolder.GetLevel(level).prefabName, LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL);
		return InMission(content);
	}

	static LevelManager InMission(Action content = null)
	{
		Assert.True(TestGame.Until(() => SceneManager.GetActiveScene().name == "Mission"));
		Built<MainCanvas>("MainCanvas", null, c => c.gameObject.AddComponent<Canvas>());
		LevelManager mission = Built<LevelManager>("LevelManager", null, lm =>
		{
			lm.cameraController = Built<CameraController>("Main Camera", null, c => c.gameObject.AddComponent<Camera>());
			lm.tutorialController = Built<TutorialController>("Tutorial");
			lm.singleActionController = Built<SingleActionController>("SingleAction");
			lm.JoyStickController = Built<Joystick>("Joystick");
			lm.mainDriver = Built<MainDriver>("MainDriver", null, d =>
			{
				d.lives = Built<Lives>("Lives", d.transform);
				d.weaponSelectionScript = Built<WeaponScroll>("Weapons", d.transform);
				d.cameraProgressFill.fillAmount = 0f;
			});
		});
		mission.playerController = Built<PlayerControl>("Hero", null, hero =>
		{
			hero.gameObject.AddComponent<Rigidbody2D>();
			hero.gameObject.AddComponent<CapsuleCollider2D>();
			Part(typeof(Animator), "Body", hero.transform);
			hero.effectsManager = Built<EffectsManager>("Effects", hero.transform);
		});
		if (content != null)
			content();
		TestGame.Frames(5);
		// The hero's Start stops at its knife prefab, which the stand-in has not; the revive it offers after that line is offered here.
		mission.playerController.reviveAvailable = GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL;
		mission.mainDriver.OnEngageButtonClicked();
		TestGame.Frames(30);
		return mission;
	}

	static CollectibleSafe Safe(Action<CollectibleSafe> setup = null)
	{
		return Built<CollectibleSafe>("Safe", null, s =>
		{
			s.ammoRewards = new CollectibleSafeAmmoReward[0];
			s.bluePrintRewards = new CollectibleSafeBluePrintReward[0];
			s.eventSource = Built<EventSource>("SafeEventSource", s.transform, e =>
			{
				e.triggersList = new string[0];
				Transform icons = ((GameObject)Part(typeof(GameObject), "Icons", e.transform)).transform;
				e.triggerIcon = Built<Clickable>("Icon", icons, i =>
				{
					i.clickType = ClickableType.kActionCollectSafe;
					i.gameObject.AddComponent<Animator>();
				});
			});
			if (setup != null)
				setup(s);
		});
	}

	static Objective ObjectiveOf(LevelManager mission, ObjectiveType type)
	{
		return Array.Find(mission.objectiveController.levelObjectives, o => o.objectiveType == type);
	}

	static string ActiveScene()
	{
		return SceneManager.GetActiveScene().name;
	}

	// Job 51: the player steps up to a safe and opens it with the action button: its ammo, blueprints and documents are given once.
	[Fact]
	public void SafeOpenedWithTheActionButtonGivesItsRewardsOnce()
	{
		LevelManager mission = Mission("L2");
		ArmoryData armory = GameManager.Instance.gameSessionHandler.gameSession.armoryData;
		armory.UnlockArmory("o88");
		int ammo = armory.GetArmoryAmmoCount("o88");
		int prints = armory.GetBluePrintCount(BluePrintModel.BluePrintType.pistol);
		CollectibleSafe safe = Safe(s =>
		{
			s.GetDocuments = true;
			s.ammoRewards = new[] { new CollectibleSafeAmmoReward { objectCode = "o88", count = 4 } };
			s.bluePrintRewards = new[] { new CollectibleSafeBluePrintReward { type = BluePrintModel.BluePrintType.pistol, count = 2 } };
		});
		TestGame.Frames(2);

		safe.eventSource.gameObject.SendMessage("OnTriggerEnter2D", mission.playerController.GetComponent<CapsuleCollider2D>());
		Assert.Same(safe.eventSource.triggerIcon, mission.singleActionController.CurrentClickableObject);
		mission.singleActionController.performAction();
		safe.eventSource.triggerIcon.PerformClickAction();

		Assert.Equal(ammo + 4, armory.GetArmoryAmmoCount("o88"));
		Assert.Equal(prints + 2, armory.GetBluePrintCount(BluePrintModel.BluePrintType.pistol));
		Assert.Equal(1, mission.playerController.docKeysCount);
		Assert.False(safe.eventSource.gameObject.activeSelf);
		Assert.Equal(1, ObjectiveOf(mission, ObjectiveType.CollectAllSafes).completedCount);
	}

	// Job 52: a laser beam does nothing to a hidden hero; an exposed hero loses every life (the campaign's one revive then restores some).
	[Fact]
	public void LaserTrapSparesAHiddenHeroAndTakesAllLivesOfAnExposedOne()
	{
		LevelManager mission = Mission("L2");
		PlayerControl hero = mission.playerController;
		LaserTrap trap = Built<LaserTrap>("LaserTrap");
		TestGame.Frames(1);

		hero.IsPlayerHidden = true;
		trap.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<CapsuleCollider2D>());
		Assert.Equal(GameManager.Instance.skDataHolder.masterValues.playerHealth, hero.GetPlayerLifes());

		hero.IsPlayerHidden = false;
		trap.gameObject.SendMessage("OnTriggerEnter2D", hero.GetComponent<CapsuleCollider2D>());
		Assert.False(hero.reviveAvailable);
		Assert.Equal(GameManager.Instance.skDataHolder.masterValues.revive, hero.GetPlayerLifes());
		Assert.False(hero.isDead);
	}

	// Job 53: a camera that sees the hero fills the detection meter over ten seconds, it cools when the hero leaves its view, and a full meter kills.
	[Fact]
	public void CameraDetectionMeterFillsCoolsAndKillsWhenFull()
	{
		LevelManager mission = Mission("L2");
		Image meter = mission.mainDriver.cameraProgressFill;

		mission.mainDriver.ChangeIncrementState(true);
		TestGame.Frames(100);
		Assert.InRange(meter.fillAmount, 0.45f, 0.55f);
		Assert.True(mission.mainDriver.CameraDetectionProgressbar.activeSelf);

		mission.mainDriver.ChangeIncrementState(false);
		TestGame.Frames(60);
		Assert.InRange(meter.fillAmount, 0.35f, 0.45f);
		Assert.False(mission.playerController.isDead);

		mission.mainDriver.ChangeIncrementState(true);
		TestGame.Frames(130);
		Assert.True(mission.playerController.isDead);
	}

	// Jobs 53, 54: the bonus objective "leave without being seen" is earned at the end only when no guard has ever spotted the hero.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ExitUndetectedIsEarnedOnlyWhenTheHeroWasNeverSpotted(bool spotted)
	{
		LevelManager mission = Mission("L1", 4);
		if (spotted)
			mission.playerController.IsPlayerInCombatMode = true;
		mission.enemyController.CanEnemiesTargetPlayer();

		// The mission ends as EnemyController ends it, with an invoked call; the result screen it opens last is a prefab the stand-in has not.
		mission.Invoke("ShowMissionFinishedScreen", 0f);
		TestGame.Frames(2);

		Assert.Equal(spotted ? 0 : 1, ObjectiveOf(mission, ObjectiveType.ExitUndetected).completedCount);
		Assert.Equal(1, ObjectiveOf(mission, ObjectiveType.DonotTriggerAlarm).completedCount);
		Assert.Equal(spotted ? 1 : 2, mission.objectiveController.levelStars);
	}

	// Job 54: each objective met gives one star, once, the HUD names the objective updated, and the level is done when every objective is met or can no longer be.
	[Fact]
	public void ObjectivesGiveOneStarEachAndFinishTheLevelWhenSettled()
	{
		LevelManager mission = Mission("L3");
		ObjectiveController objectives = mission.objectiveController;
		Assert.Equal(3, objectives.levelObjectives.Length);
		Assert.Equal(ObjectiveType.RetrieveDocuments, objectives.GetPrimaryObjectiveType());

		objectives.UpdateObjective(ObjectiveType.StealthKill, 1);
		Assert.Equal(0, objectives.levelStars);
		Assert.Equal("STEALTHKILL", mission.mainDriver.ObjectiveText.text);
		Assert.Equal("1/2", mission.mainDriver.objectivesTotalCount.text);
		objectives.UpdateObjective(ObjectiveType.StealthKill, 1);
		objectives.UpdateObjective(ObjectiveType.StealthKill, 1);
		Assert.Equal(1, objectives.levelStars);
		Assert.Equal(2, ObjectiveOf(mission, ObjectiveType.StealthKill).completedCount);
		Assert.False(objectives.CheckIfObjectivesDone());

		objectives.UpdateObjective(ObjectiveType.RetrieveDocuments, 1);
		objectives.UpdateObjective(ObjectiveType.ExitLevel, 1);
		Assert.Equal(3, objectives.levelStars);
		Assert.True(objectives.IsPrimaryObjectiveCompleted());
		Assert.True(objectives.CheckIfObjectivesDone());
	}

	static MenuScene PauseMenu(LevelManager mission)
	{
		mission.timeManager.Pause();
		return Built<MenuScene>("PauseMenu", mission.mainDriver.canvas.transform);
	}

	// Job 55: the pause menu lists the equipped weapons and the objectives with their state; resume closes it and lets time run again.
	[Fact]
	public void PauseMenuShowsWeaponsAndObjectivesAndResumes()
	{
		LevelManager mission = Mission("L2");
		GameManager.Instance.gameSessionHandler.selectedArmories = new List<ArmoryModel> { GameManager.Instance.skDataHolder.GetArmory("o59") };
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		MenuScene menu = PauseMenu(mission);
		TestGame.Frames(1);

		Assert.True(menu.unlockSlots[0].gameObject.activeSelf);
		Assert.False(menu.unlockSlots[1].gameObject.activeSelf);
		Assert.Equal("HACK THE MAIN SYSTEM.", menu.PrimaryObj.text);
		Assert.Equal(menu.CheckMarkImage.sprite, menu.PrimaryObjStatus.sprite);
		Assert.Equal("TAKE DOWN THE GUARDS.", menu.SecondaryObj.text);
		Assert.NotEqual(menu.CheckMarkImage.sprite, menu.SecondaryObjStatus.sprite);
		Assert.Equal("EPISODE 1, MISSION 2.", menu.MissionBrief.text);

		menu.OnClickedResumeButton();
		TestGame.Frames(1);
		Assert.False(mission.timeManager.IsPaused);
		Assert.True(menu == null);
	}

	// Job 55: restart reloads the same mission, quit goes back to the campaign map; both leave time running.
	[Theory]
	[InlineData("OnClickedRestartButton", "Mission")]
	[InlineData("OnClickedQuitButton", "LevelMapScene")]
	public void PauseMenuRestartsTheMissionOrQuitsToTheMap(string button, string scene)
	{
		LevelManager mission = Mission("L2");
		MenuScene menu = PauseMenu(mission);
		TestGame.Frames(1);

		typeof(MenuScene).GetMethod(button).Invoke(menu, null);
		Assert.False(mission.timeManager.IsPaused);
		Assert.Equal(scene, GameManager.Instance.sceneSwitcher.CurrentLoadedLevel());
		Assert.True(TestGame.Until(() => ActiveScene() == "SceneSwitcher"));
		Assert.True(TestGame.Until(() => ActiveScene() == scene));
		Assert.Equal(scene == "Mission" ? "Level_2" : string.Empty, GameManager.Instance.CurrentBaseName);
	}

	static MissionCompleteScene ResultScreen(LevelManager mission)
	{
		return Built<MissionCompleteScene>("MissionCompleted_New", mission.mainDriver.canvas.transform, screen => screen.gameObject.AddComponent<Animator>());
	}

	// Job 56: a win keeps the best star count of the level, records the difficulty played, unlocks the next level and saves the session.
	[Fact]
	public void WinKeepsTheBestStarsRecordsTheDifficultyAndUnlocksTheNextLevel()
	{
		LevelManager mission = Mission("L2");
		GameSessionHandler session = GameManager.Instance.gameSessionHandler;
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		mission.objectiveController.UpdateObjective(ObjectiveType.CollectAllSafes, 1);
		mission.SaveLevelsData();
		// The level played again, on hard, with one objective met.
		mission.objectiveController.Init("Level_2");
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		GameManager.Instance.hardLevelSelected = true;
		mission.SaveLevelsData();

		List<LevelModel> levels = GameSession.LoadFromFile().episodeData.Find(e => e.objectCode == "E1").AllLevels;
		LevelModel played = levels.Find(l => l.objectCode == "L2");
		Assert.Equal(2, played.stars);
		Assert.Equal(DifficultyType.Hard, played.completedLevelType);
		Assert.True(levels.Find(l => l.objectCode == "L3").levelUnlocked);
		Assert.Equal(2, GameManager.Instance.recentCompletedLevel);
		Assert.Equal(3, session.CurrentCampaignLevel);
	}

	// Job 56: the result screen fills one star per objective met and marks the level's first-win briefcase, which is given once, even after a restart.
	[Fact]
	public void WinScreenShowsTheStarsAndGivesTheFirstWinBriefcaseOnce()
	{
		LevelManager mission = Mission("L3", 4);
		mission.objectiveController.UpdateObjective(ObjectiveType.StealthKill, 1);
		mission.objectiveController.UpdateObjective(ObjectiveType.StealthKill, 1);
		MissionCompleteScene screen = ResultScreen(mission);
		screen.UpdateScreenForSuccess();
		screen.EnableButtons();
		TestGame.Frames(15);

		Assert.Equal(screen.starReward.sprite, screen.star1.sprite);
		Assert.NotEqual(screen.starReward.sprite, screen.star2.sprite);
		Assert.Equal(screen.objStatusReward.sprite, screen.obj2Status.sprite);
		Assert.Equal(screen.objFailReward.sprite, screen.obj1Status.sprite);
		Assert.Equal("SUCCESS", screen.MissionTitle.text);
		Assert.Single(GameManager.Instance.gameSessionHandler.gameSession.briefCaseList);
		mission.SaveLevelsData();

		mission = Mission("L3", 4, null, false);
		screen = ResultScreen(mission);
		screen.UpdateScreenForSuccess();
		screen.EnableButtons();
		TestGame.Frames(15);
		Assert.Single(GameManager.Instance.gameSessionHandler.gameSession.briefCaseList);
		Assert.False(screen.briefCaseImage.transform.parent.gameObject.activeSelf);
	}

	// Job 57: a failed mission gives 5 XP and the level's first star intel shared over its security rooms and safes, and offers the video reward.
	[Fact]
	public void FailureScreenGivesTheConsolationRewardAndOffersTheVideo()
	{
		LevelManager mission = Mission("L2", 2, () => Safe());
		GameSessionHandler session = GameManager.Instance.gameSessionHandler;
		int xp = session.xp;
		long intel = session.intel;
		MissionCompleteScene screen = ResultScreen(mission);
		screen.UpdateScreenForFailure();

		Assert.Equal(xp + 5, session.xp);
		Assert.InRange(session.intel - intel, 200, 399);
		Assert.Equal("+" + (session.intel - intel), screen.intelReward.text);
		Assert.Equal("FAILURE", screen.MissionTitle.text);
		Assert.Equal(screen.starFailure.sprite, screen.star1.sprite);
		Assert.True(screen.FreevideosPanel.activeSelf);
		Assert.Equal("+ " + GameManager.Instance.skDataHolder.masterValues.videoIntelReward, screen.intelVideoRewardTxt.text);
	}

	// Job 57: the first fatal hit of a campaign mission uses its one revive; the next one kills the hero and the mission fails.
	[Fact]
	public void FatalHitUsesTheOneReviveThenTheMissionFails()
	{
		LevelManager mission = Mission("L2");
		PlayerControl hero = mission.playerController;
		GameManager.Instance.gameSessionHandler.gameSession.campaignWinStreakCount = 2;

		hero.CheckAndDie(30);
		Assert.Equal(70, hero.GetPlayerLifes());
		hero.CheckAndDie(100);
		Assert.False(hero.isDead);
		Assert.Equal(GameManager.Instance.skDataHolder.masterValues.revive, hero.GetPlayerLifes());
		Assert.False(mission.missionCompleted);

		hero.CheckAndDie(100);
		Assert.True(hero.isDead);
		Assert.True(TestGame.Until(() => mission.missionCompleted, 100));
		Assert.Equal(0, GameManager.Instance.gameSessionHandler.gameSession.campaignWinStreakCount);
	}

	// Job 57: retry reloads the same mission, which starts with none of its objectives met.
	[Fact]
	public void RetriedMissionStartsWithItsObjectivesOpen()
	{
		LevelManager mission = Mission("L2");
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		Built<MissionFailed>("MissionFailed", mission.mainDriver.canvas.transform).OnClickedRestartButton();
		Assert.True(TestGame.Until(() => ActiveScene() == "SceneSwitcher"));

		mission = InMission();
		Assert.Equal("Level_2", GameManager.Instance.CurrentBaseName);
		Assert.All(mission.objectiveController.levelObjectives, o => Assert.Equal(0, o.completedCount));
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		Assert.Equal(1, mission.objectiveController.levelStars);
	}

	// Job 58: a weapon's tutorial button opens its training mission with only that weapon; the hero takes no damage and campaign progress is left alone.
	[Fact]
	public void WeaponTutorialPlaysWithOnlyItsWeaponAndLeavesProgressAlone()
	{
		GameManager game = AtTheMap(4);
		List<EpisodeModel> progress = game.gameSessionHandler.gameSession.episodeData;
		string before = string.Join(",", progress[0].AllLevels.ConvertAll(l => l.objectCode + l.stars));
		ArmoryUpgradeCell cell = Built<ArmoryUpgradeCell>("ShoeKnife");
		cell.Init(game.skDataHolder.GetArmory("o61"), null);
		cell.TutorialButtonAction();
		Assert.Equal("ShoeKnife_Tutorial", game.CurrentBaseName);
		Assert.Equal(LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL, game.levelStates.LevelType);

		LevelManager mission = InMission();
		Assert.Equal(new[] { "o61" }, game.gameSessionHandler.selectedArmories.ConvertAll(a => a.objectCode));
		mission.playerController.CheckAndDie(100);
		Assert.False(mission.playerController.isDead);
		mission.SaveLevelsData();
		Assert.Equal(before, string.Join(",", progress[0].AllLevels.ConvertAll(l => l.objectCode + l.stars)));
	}

	// Job 59: the campaign map tells the story of the player's current mission; the player dismisses it.
	[Fact]
	public void CampaignMapTellsTheStoryOfTheCurrentMission()
	{
		AtTheMap(1);
		new GameObject("Camera").AddComponent<Camera>();
		CampaignLevelsManager map = Built<CampaignLevelsManager>("MapCanvas", null, m => m.NarrativeView.SetActive(false));
		TestGame.Frames(2);
		Assert.True(map.NarrativeView.activeSelf);
		Assert.StartsWith("GOOD TO HAVE YOU BACK AGENT", map.NarrativeText.text);

		map.DismissNarrativeView();
		Assert.False(map.NarrativeView.activeSelf);
	}

	// Job 59: leaving the result of the last tutorial mission before the base is built plays the tailor-shop sequence, whose end opens the base builder.
	[Fact]
	public void LastTutorialMissionLeadsThroughTheTailorShopToTheBase()
	{
		LevelManager mission = Mission("L3", 3);
		ResultScreen(mission).BackButtonPress();
		Assert.True(TestGame.Until(() => ActiveScene() == "TailorShopSequence"));

		Built<TailorShopAnim>("TailorShop").OnIntroAnimationCompleted();
		Assert.True(TestGame.Until(() => ActiveScene() == "BaseBuilder"));
		Assert.Equal(LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, GameManager.Instance.levelStates.LevelType);
	}
}
