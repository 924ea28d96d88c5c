using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MissionOutcomeTests
{
	// The player at the campaign map, at the given tutorial stage (1 for a new player).
	static GameManager AtTheMap(int tutorialStage, bool newDevice = true)
	{
		GameManager game = TestGame.Launch(newDevice);
		Assert.True(TestGame.Until(() => SceneManager.GetActiveScene().name == game.sceneSwitcher.CurrentLoadedLevel()));
		TestGame.Built<MainCanvas>("MainCanvas", null, c => c.gameObject.AddComponent<Canvas>());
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

	// The Mission scene once loaded: the prefabs it loads, the objects it holds and the hero its loader hands to the LevelManager; then engage is pressed.
	static LevelManager InMission(Action content = null)
	{
		TestGame.Scene("Mission");
		PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/CMP_Knife");
		TestGame.Filled<Clickable>(new GameObject("AnimObject"), icon => icon.gameObject.AddComponent<Animator>()).transform.SetParent(PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/SelectionIcon_Anim").transform, false);
		TestGame.Prefab<MenuScene>("Prefabs/Ingame_Prefabs/PauseMenu");
		TestGame.Prefab<MissionCompleteScene>("Prefabs/Ingame_Prefabs/UI/Panels/Victory/MissionCompleted_New", screen => screen.gameObject.AddComponent<Animator>());
		TestGame.Prefab<VictoryScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Victory/BaseBuilderVictory");
		TestGame.Built<MainCanvas>("MainCanvas", null, c => c.gameObject.AddComponent<Canvas>());
		LevelManager mission = TestGame.Built<LevelManager>("LevelManager", null, lm =>
		{
			lm.cameraController = TestGame.Built<CameraController>("Main Camera", null, c => c.gameObject.AddComponent<Camera>());
			lm.JoyStickController = TestGame.Built<Joystick>("Joystick", null, j => j.gameObject.AddComponent<CanvasGroup>());
			lm.tutorialController = TestGame.Built<TutorialController>("Tutorial", null, t =>
			{
				t.joystick = lm.JoyStickController.gameObject;
				t.TouchInfoScreen.SetActive(false);
			});
			lm.singleActionController = TestGame.Built<SingleActionController>("SingleAction");
			lm.mainDriver = TestGame.Built<MainDriver>("MainDriver", null, d =>
			{
				d.lives = TestGame.Built<Lives>("Lives", d.transform);
				d.weaponSelectionScript = TestGame.Built<WeaponScroll>("Weapons", d.transform);
				d.cameraProgressFill.fillAmount = 0f;
			});
		});
		mission.playerController = TestGame.Built<PlayerControl>("Hero", null, hero =>
		{
			hero.gameObject.AddComponent<Rigidbody2D>();
			hero.gameObject.AddComponent<CapsuleCollider2D>();
			TestGame.Part(typeof(Animator), "Body", hero.transform);
			hero.effectsManager = TestGame.Built<EffectsManager>("Effects", hero.transform);
		});
		if (content != null)
			content();
		TestGame.Frames(5);
		mission.mainDriver.OnEngageButtonClicked();
		TestGame.Frames(30);
		return mission;
	}

	// A safe of the level, as the level prefab holds it.
	static CollectibleSafe Safe(Action<CollectibleSafe> setup = null)
	{
		return TestGame.Built<CollectibleSafe>("Safe", null, s =>
		{
			s.gameObject.AddComponent<Animator>();
			s.ammoRewards = new CollectibleSafeAmmoReward[0];
			s.bluePrintRewards = new CollectibleSafeBluePrintReward[0];
			s.eventSource = Zone(s.transform);
			if (setup != null)
				setup(s);
		});
	}

	// The physics message of a collider of the other object touching this one (a trigger's enter by default).
	static void Touches(Component at, Component other, string message = "OnTriggerEnter2D")
	{
		Collider2D collider = other.GetComponent<Collider2D>();
		at.gameObject.SendMessage(message, message.StartsWith("OnCollision") ? new Collision2D(collider) : (object)collider);
	}

	// A room of the level: the collider the camera follows while the hero is inside.
	static BoxCollider2D Room(string name = "Room")
	{
		GameObject room = new GameObject(name, typeof(BoxCollider2D));
		room.layer = LayerMask.NameToLayer("Room");
		return room.GetComponent<BoxCollider2D>();
	}

	// A level object's trigger zone with the icon it shows while the hero stands in it.
	static EventSource Zone(Transform parent)
	{
		return TestGame.Built<EventSource>("EventSource", parent, e =>
		{
			e.triggersList = new string[0];
			e.triggerIcon = TestGame.Built<Clickable>("Icon", ((GameObject)TestGame.Part(typeof(GameObject), "Icons", e.transform)).transform);
			e.doorLockedText.AddComponent<TextPopUp>().text = ((TextMesh)TestGame.Part(typeof(TextMesh), "Text", e.doorLockedText.transform)).gameObject;
		});
	}

	// A door of the level: its zone, two panels sliding apart and the collider that bars the way while it is shut.
	static TwoPanelDoor Door()
	{
		return TestGame.Built<TwoPanelDoor>("Door", null, d =>
		{
			d.eventSources = new[] { Zone(d.transform) };
			d.doorPanels = new[] { d.doorPanels[0], d.doorPanels[1] };
			d.distance = new[] { new Vector3(-5f, 0f, 0f), new Vector3(5f, 0f, 0f) };
			d.openState = new Vector3[2];
			d.closedState = new Vector3[2];
			d.directHackSources = new SecurityRoom[0];
			d.doorCollider.gameObject.AddComponent<DoorCollider>();
		});
	}

	// The level's components loader as the level prefab holds it, started the way the mission loader starts it.
	static void LevelLoads(Action<ComponentsLoader> setup)
	{
		ComponentsLoader loader = TestGame.Built<ComponentsLoader>("ComponentsLoader", null, setup);
		LevelManager.Instance.componentLoader = loader;
		loader.StartCoroutine(loader.AssignComponentsOnDelay());
	}

	// The action icon prefab the game's code swaps in for an enemy's or a barrel's icon.
	static void ActionIcon()
	{
		if (Resources.Load("Prefabs/DevPrefabs/ActionIcon_Anim") != null)
			return;
		TestGame.Filled<Clickable>(new GameObject("AnimObject"), icon =>
		{
			icon.gameObject.AddComponent<Animator>();
			icon.gameObject.AddComponent<BoxCollider2D>();
		}).transform.SetParent(PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/ActionIcon_Anim").transform, false);
	}

	// A group of two explosive barrels of the level: the collider shots aim at, its blast zone and the barrels with their hidden blast effects.
	static ExplosiveBarrel Barrels(float x)
	{
		ActionIcon();
		GameObject group = new GameObject("Barrels", typeof(BoxCollider2D));
		group.transform.position = new Vector3(x, 0f, 0f);
		return TestGame.Built<ExplosiveBarrel>("Blast", group.transform, b =>
		{
			b.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
			b.barrals = new List<Barrals> { TestGame.Built<Barrals>("Barrel1", group.transform), TestGame.Built<Barrals>("Barrel2", group.transform) };
			b.barrals.ForEach(barrel => barrel.effectedObj.SetActive(false));
		});
	}

	// A guard of the level as the enemy loader places him: his action icons, his lives from his level's upgrade row, and his room.
	static EnemyPatrol Guard(Vector3 position, BoxCollider2D room, Action<EnemyProperties> setup = null)
	{
		ActionIcon();
		EnemyPatrol guard = TestGame.Built<EnemyPatrol>("Guard", null, g =>
		{
			g.gameObject.AddComponent<Animator>();
			g.gameObject.AddComponent<Spine.Unity.SkeletonAnimator>();
			g.gameObject.AddComponent<EnemyAttackBehaviour>();
			g.transform.position = position;
			g.propertiesComponent = g.gameObject.AddComponent<EnemyProperties>();
			g.propertiesComponent.objectCode = "o17";
			g.propertiesComponent.currentEnemyType = EnemyType.kNormal1;
			g.effectsManager = TestGame.Built<EffectsManager>("Effects", g.transform);
			g.boxCollider = new GameObject("Body", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
			g.boxCollider.transform.SetParent(g.transform, false);
			g.stabButton = TestGame.Built<Clickable>("Stab", ((GameObject)TestGame.Part(typeof(GameObject), "Buttons", g.transform)).transform);
			g.shootButton = TestGame.Built<Clickable>("Shoot", g.stabButton.transform.parent);
			g.knifeButton = TestGame.Built<Clickable>("Knife", g.stabButton.transform.parent);
			g.shoeKnifeButton = TestGame.Built<Clickable>("ShoeKnife", g.stabButton.transform.parent);
			g.roomSizeCollider = room;
			g.patrolDisable = true;
			g.id = LevelManager.Instance.enemyController.enemiesList.Count + 1;
			if (setup != null)
				setup(g.propertiesComponent);
		});
		guard.CalculateBounds();
		LevelManager.Instance.enemyController.enemiesList.Add(guard);
		guard.propertiesComponent.GetEnemyInfo();
		return guard;
	}

	// The hero armed with the pistol from the weapon wheel, the gun as his prefab holds it: the shot animation's events fire its bullets.
	static PlayerAnimationEventDispatcher Pistol(PlayerControl hero)
	{
		GameManager.Instance.gameSessionHandler.selectedArmories = new List<ArmoryModel> { GameManager.Instance.gameSessionHandler.gameSession.armoryData.UnlockArmory("o88") };
		hero.UpdateSelectedWeapon("o88");
		hero.gameObject.layer = LayerMask.NameToLayer("Hero");
		PlayerAnimationEventDispatcher events = hero.gameObject.AddComponent<PlayerAnimationEventDispatcher>();
		events.gun = hero.gameObject.AddComponent<Gun>();
		events.gun.bullet = PlayerLoopHost.NewPrefab("Bullet").AddComponent<Rigidbody2D>();
		events.gun.bullet.gameObject.AddComponent<Bullet>();
		return events;
	}

	// The bullet in flight.
	static Bullet Flying()
	{
		return Array.Find(UnityEngine.Object.FindObjectsOfType<Bullet>(), b => b.gameObject.activeInHierarchy);
	}

	// The shot animation's fire event, the bullet reaching what it hits, and the end of the shot.
	static void Fires(PlayerAnimationEventDispatcher events, Component hit)
	{
		events.ShootBullet();
		Touches(Flying(), hit);
		events.DisableHands();
		TestGame.Frames(10);
	}

	static Objective ObjectiveOf(LevelManager mission, ObjectiveType type)
	{
		return Array.Find(mission.objectiveController.levelObjectives, o => o.objectiveType == type);
	}

	static T Shown<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectOfType<T>();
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

	// Job 52: a laser beam does nothing to a hidden hero and takes every life of an exposed one (the campaign's one revive then restores some).
	[Fact]
	public void LaserTrapSparesAHiddenHeroAndTakesAllLivesOfAnExposedOne()
	{
		LevelManager mission = Mission("L2");
		PlayerControl hero = mission.playerController;
		LaserTrap trap = TestGame.Built<LaserTrap>("LaserTrap");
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

		mission.ShowMissionFinishedScreen();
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
		Assert.Equal(ObjectiveType.CollectAllSafes, objectives.GetPrimaryObjectiveType());

		objectives.UpdateObjective(ObjectiveType.StealthKill, 1);
		Assert.Equal(0, objectives.levelStars);
		Assert.Equal("STEALTHKILL", mission.mainDriver.ObjectiveText.text);
		Assert.Equal("1/2", mission.mainDriver.objectivesTotalCount.text);
		objectives.UpdateObjective(ObjectiveType.StealthKill, 1);
		objectives.UpdateObjective(ObjectiveType.StealthKill, 1);
		Assert.Equal(1, objectives.levelStars);
		Assert.Equal(2, ObjectiveOf(mission, ObjectiveType.StealthKill).completedCount);
		Assert.False(objectives.CheckIfObjectivesDone());

		objectives.UpdateObjective(ObjectiveType.CollectAllSafes, 1);
		objectives.UpdateObjective(ObjectiveType.ReachSpecificPlace, 1);
		Assert.Equal(3, objectives.levelStars);
		Assert.True(objectives.IsPrimaryObjectiveCompleted());
		Assert.True(objectives.CheckIfObjectivesDone());
	}

	// Job 54: the HUD of a level whose data holds a single objective names it, leaves the other objective lines empty and finishes its setup.
	[Fact]
	public void HudNamesTheOnlyObjectiveOfALevelAndFinishesItsSetup()
	{
		LevelManager mission = Mission("L2");
		LevelModel level = GameManager.Instance.skDataHolder.GetLevel("L2");
		level.AllObjectives = new[] { level.AllObjectives[0] };
		mission.mainDriver.missionBottomHUD = TestGame.Built<MissionBottomHudController>("BottomHUD", mission.mainDriver.transform);
		Assert.True(mission.mainDriver.arButton.activeSelf);
		mission.mainDriver.InitMainDriver(); // as the mission's loader does once the level is built
		Assert.Equal("1. HACK THE MAIN SYSTEM.", mission.mainDriver.obj1.text);
		Assert.Equal(string.Empty, mission.mainDriver.obj3.text);
		Assert.False(mission.mainDriver.arButton.activeSelf);
	}

	// Job 55: the pause button stops time and opens the menu with the equipped weapons and the objectives' state; resume closes it and lets time run again.
	[Fact]
	public void PauseMenuShowsWeaponsAndObjectivesAndResumes()
	{
		LevelManager mission = Mission("L2");
		GameManager.Instance.gameSessionHandler.selectedArmories = new List<ArmoryModel> { GameManager.Instance.skDataHolder.GetArmory("o59") };
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		mission.mainDriver.OnPauseButtonClicked();
		MenuScene menu = mission.mainDriver.pauseScreen;
		TestGame.Frames(1);

		Assert.True(mission.timeManager.IsPaused);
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

	// Job 55: from the pause menu, restart reloads the same mission and quit goes back to the campaign map; both let time run again.
	[Theory]
	[InlineData("OnClickedRestartButton", "Mission")]
	[InlineData("OnClickedQuitButton", "LevelMapScene")]
	public void PauseMenuRestartsTheMissionOrQuitsToTheMap(string button, string scene)
	{
		LevelManager mission = Mission("L2");
		mission.mainDriver.OnPauseButtonClicked();
		TestGame.Frames(1);

		typeof(MenuScene).GetMethod(button).Invoke(mission.mainDriver.pauseScreen, null);
		Assert.False(mission.timeManager.IsPaused);
		Assert.Equal(scene, GameManager.Instance.sceneSwitcher.CurrentLoadedLevel());
		TestGame.Scene("SceneSwitcher");
		TestGame.Scene(scene);
		Assert.Equal(scene == "Mission" ? "KM_Level2" : string.Empty, GameManager.Instance.CurrentBaseName);
	}

	// Job 56: winning shows the result with its stars, saves the level's stars and difficulty and unlocks the next level; a worse replay keeps the best stars.
	[Fact]
	public void WinSavesTheBestStarsAndUnlocksTheNextLevel()
	{
		LevelManager mission = Mission("L2", 4);
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		mission.objectiveController.UpdateObjective(ObjectiveType.CollectAllSafes, 1);
		mission.CheckIfLevelFinished();
		MissionCompleteScene screen = Shown<MissionCompleteScene>();
		Assert.Equal("SUCCESS", screen.MissionTitle.text);
		Assert.Equal(screen.starReward.sprite, screen.star3.sprite);

		screen.OnClickedRestartButton();
		TestGame.Scene("SceneSwitcher");
		mission = InMission();
		GameManager.Instance.hardLevelSelected = true;
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		mission.CheckIfLevelFinished();

		List<LevelModel> levels = GameSession.LoadFromFile().episodeData.Find(e => e.objectCode == "E1").AllLevels;
		LevelModel played = levels.Find(l => l.objectCode == "L2");
		Assert.Equal(2, played.stars);
		Assert.Equal(DifficultyType.Hard, played.completedLevelType);
		Assert.True(levels.Find(l => l.objectCode == "L3").levelUnlocked);
		Assert.Equal(2, GameManager.Instance.recentCompletedLevel);
	}

	// Job 86: a player signed in to Google Play Games who wins a campaign level has the finish-level achievement reported complete.
	[Fact]
	public void WinSignedInReportsTheFinishLevelAchievement()
	{
		BootTests.SignedIn player = new BootTests.SignedIn { id = "g" + Guid.NewGuid().ToString("N") };
		Social.Active = player;
		try
		{
			LevelManager mission = Mission("L2");
			mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
			mission.CheckIfLevelFinished();
			Assert.Equal(new[] { GPGSIds.achievement_finish_level + " 100" }, player.reports);
		}
		finally
		{
			Social.Active = null;
		}
	}

	// Job 56: the first win of a level gives a briefcase when the result's buttons come up, and only once: a replay of the level gives none.
	[Fact]
	public void FirstWinOfALevelGivesABriefcaseOnce()
	{
		LevelManager mission = Mission("L3", 4);
		for (int play = 0; play < 2; play++)
		{
			if (play == 1)
			{
				Shown<MissionCompleteScene>().OnClickedRestartButton();
				TestGame.Scene("SceneSwitcher");
				mission = InMission();
			}
			int briefcases = GameManager.Instance.gameSessionHandler.gameSession.briefCaseList.Count;
			mission.objectiveController.UpdateObjective(ObjectiveType.StealthKill, 1);
			mission.objectiveController.UpdateObjective(ObjectiveType.StealthKill, 1);
			mission.mainDriver.RetreatAction();
			MissionCompleteScene screen = Shown<MissionCompleteScene>();
			Assert.Equal(screen.starReward.sprite, screen.star1.sprite);
			Assert.NotEqual(screen.starReward.sprite, screen.star2.sprite);
			screen.EnableButtons();
			TestGame.Frames(15);
			Assert.Equal(briefcases + 1 - play, GameManager.Instance.gameSessionHandler.gameSession.briefCaseList.Count);
			Assert.Equal(play == 0, screen.briefCaseImage.transform.parent.gameObject.activeSelf);
		}
	}

	// Job 57: the first fatal hit of a campaign mission uses its one revive; the next kills the hero, and the failed result gives 5 XP, the first star's intel shared over the level's security rooms and safes, and the video offer.
	[Fact]
	public void FatalHitUsesTheOneReviveThenTheFailedResultGivesTheConsolationReward()
	{
		LevelManager mission = Mission("L2", 2, () => Safe());
		PlayerControl hero = mission.playerController;
		GameSessionHandler session = GameManager.Instance.gameSessionHandler;
		session.gameSession.campaignWinStreakCount = 2;
		int xp = session.xp;
		long intel = session.intel;

		hero.CheckAndDie(30);
		Assert.Equal(70, hero.GetPlayerLifes());
		hero.CheckAndDie(100);
		Assert.False(hero.isDead);
		Assert.Equal(GameManager.Instance.skDataHolder.masterValues.revive, hero.GetPlayerLifes());
		hero.CheckAndDie(100);
		Assert.True(hero.isDead);
		Assert.True(TestGame.Until(() => Shown<MissionCompleteScene>() != null, 100));

		MissionCompleteScene screen = Shown<MissionCompleteScene>();
		Assert.Equal("FAILURE", screen.MissionTitle.text);
		Assert.Equal(0, session.gameSession.campaignWinStreakCount);
		Assert.Equal(xp + 5, session.xp);
		Assert.InRange(session.intel - intel, 200, 399);
		Assert.Equal("+" + (session.intel - intel), screen.intelReward.text);
		Assert.True(screen.FreevideosPanel.activeSelf);
		Assert.Equal("+ " + GameManager.Instance.skDataHolder.masterValues.videoIntelReward, screen.intelVideoRewardTxt.text);
	}

	// Job 57: a level with no security rooms and no safes still gives the failed result's 5 XP, the first star's whole intel and the video offer.
	[Fact]
	public void FailedLevelWithoutRoomsOrSafesGivesTheWholeIntel()
	{
		LevelManager mission = Mission("L2");
		GameSessionHandler session = GameManager.Instance.gameSessionHandler;
		int xp = session.xp;
		long intel = session.intel;
		mission.LevelFailed();

		MissionCompleteScene screen = Shown<MissionCompleteScene>();
		Assert.Equal(xp + 5, session.xp);
		Assert.InRange(session.intel - intel, 200, 399);
		Assert.True(screen.FreevideosPanel.activeSelf);
	}

	// Job 57: the failed result's rewards are given once, even when the success update runs on the failed screen.
	[Fact]
	public void FailedResultGivesItsRewardsOnceWhenTheSuccessUpdateRunsAfterIt()
	{
		LevelManager mission = Mission("L2", 2, () => Safe());
		GameSessionHandler session = GameManager.Instance.gameSessionHandler;
		mission.LevelFailed();
		int xp = session.xp;
		long intel = session.intel;

		MissionCompleteScene screen = Shown<MissionCompleteScene>();
		screen.UpdateScreenForSuccess();
		Assert.Equal("FAILURE", screen.MissionTitle.text);
		Assert.Equal(xp, session.xp);
		Assert.Equal(intel, session.intel);
	}

	// Job 57: retry from the failed result reloads the same mission, which starts with none of its objectives met.
	[Fact]
	public void RetryFromTheFailedResultStartsTheMissionAgainWithItsObjectivesOpen()
	{
		LevelManager mission = Mission("L2", 2, () => Safe());
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		mission.LevelFailed();
		Shown<MissionCompleteScene>().OnClickedRestartButton();
		TestGame.Scene("SceneSwitcher");

		mission = InMission();
		Assert.Equal("KM_Level2", GameManager.Instance.CurrentBaseName);
		Assert.All(mission.objectiveController.levelObjectives, o => Assert.Equal(0, o.completedCount));
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		Assert.Equal(1, mission.objectiveController.levelStars);
	}

	// Jobs 58, 26: a weapon's tutorial button opens its training mission with only that weapon; its zone shows the weapon's tutorial step, the hero takes no damage, finishing shows the training result, and campaign progress is left alone.
	[Fact]
	public void WeaponTutorialPlaysWithOnlyItsWeaponAndLeavesProgressAlone()
	{
		GameManager game = AtTheMap(4);
		List<EpisodeModel> progress = game.gameSessionHandler.gameSession.episodeData;
		string before = string.Join(",", progress[0].AllLevels.ConvertAll(l => l.objectCode + l.stars));
		ArmoryUpgradeCell cell = TestGame.Built<ArmoryUpgradeCell>("ShoeKnife");
		cell.Init(game.skDataHolder.GetArmory("o61"), null);
		cell.TutorialButtonAction();
		Assert.Equal("ShoeKnife_Tutorial", game.CurrentBaseName);
		Assert.Equal(LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL, game.levelStates.LevelType);
		// The first mission's start step was done in the campaign tutorial.
		TutorialData.MoveDataToDocumentsPath("Steps");
		TutorialData steps = TutorialData.LoadData("Steps");
		steps.tutorialSteps[0].completed = true;
		TutorialData.SaveData(steps, "Steps");

		LevelManager mission = InMission();
		Assert.Equal(new[] { "o61" }, game.gameSessionHandler.selectedArmories.ConvertAll(a => a.objectCode));
		Touches(TestGame.Built<TutorialTrigger>("ShoeKnife", null, null, typeof(BoxCollider2D)), mission.playerController);
		Assert.Equal(LocalizationManager.Instance.GetText("tutShoeKnife").ToUpper(), mission.tutorialController.dailougeText.text);
		mission.tutorialController.DismissTutorialView();
		mission.playerController.CheckAndDie(100);
		Assert.False(mission.playerController.isDead);
		mission.CheckIfLevelFinished();
		Assert.Equal("YOU HAVE COMPLETED THIS TRAINING", Shown<VictoryScreen>().baseBuilderDescription.text);
		Assert.Equal(before, string.Join(",", progress[0].AllLevels.ConvertAll(l => l.objectCode + l.stars)));
	}

	// Job 59: the campaign map tells the story of the player's current mission; the player dismisses it.
	[Fact]
	public void CampaignMapTellsTheStoryOfTheCurrentMission()
	{
		AtTheMap(1);
		new GameObject("Camera").AddComponent<Camera>();
		CampaignLevelsManager map = TestGame.Built<CampaignLevelsManager>("MapCanvas", null, m => m.NarrativeView.SetActive(false));
		TestGame.Frames(2);
		Assert.True(map.NarrativeView.activeSelf);
		Assert.StartsWith("GOOD TO HAVE YOU BACK AGENT", map.NarrativeText.text);

		map.DismissNarrativeView();
		Assert.False(map.NarrativeView.activeSelf);
	}

	// Jobs 56, 59: winning the second tutorial mission moves the tutorial on; leaving its result then plays the tailor-shop sequence, whose end opens the base builder.
	[Fact]
	public void SecondTutorialMissionLeadsThroughTheTailorShopToTheBase()
	{
		LevelManager mission = Mission("L2", GameConstants.CT_COMPLETED_STAGEII);
		mission.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
		mission.CheckIfLevelFinished();
		TestGame.Frames(20);
		Assert.Equal(GameConstants.CT_COMPLETED_STAGEIII, GameManager.Instance.gameSessionHandler.CampaignTutorialLevel);

		Shown<MissionCompleteScene>().OnClickedMapButton();
		TestGame.Scene("TailorShopSequence");
		TestGame.Built<TailorShopAnim>("TailorShop").OnIntroAnimationCompleted();
		TestGame.Scene("BaseBuilder");
		Assert.Equal(LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, GameManager.Instance.levelStates.LevelType);
	}

	// Job 51: a medikit heals a hurt hero by its health, up to his full health, once, and is gone after the health effect; a hero at full health leaves it.
	[Fact]
	public void MedikitHealsAHurtHeroOnceAndGoes()
	{
		LevelManager mission = Mission("L2");
		PlayerControl hero = mission.playerController;
		PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/HealthUp");
		Medikit kit = TestGame.Built<Medikit>("Medikit"), spare = TestGame.Built<Medikit>("Medikit");
		TestGame.Frames(1);

		hero.CheckAndDie(20);
		Touches(kit, hero);
		Assert.Equal(100, hero.GetPlayerLifes());
		Assert.True(hero.effectsManager.HealthEffect.activeSelf);
		Touches(spare, hero);
		Assert.Equal(30, spare.LivesAvailable);

		hero.CheckAndDie(40);
		Touches(kit, hero);
		Assert.Equal(60, hero.GetPlayerLifes());
		TestGame.Frames(31);
		Assert.True(kit == null);
		Assert.False(hero.effectsManager.HealthEffect.activeSelf);
		Touches(spare, hero);
		Assert.Equal(90, hero.GetPlayerLifes());
	}

	// Jobs 51, 53: a door locked with a key stays shut for a hero without one; the guard who carried the key drops it to the hero once he falls, and at the door the action button opens it and spends the key.
	[Fact]
	public void KeyDroppedByAGuardOpensTheLockedDoor()
	{
		TwoPanelDoor door = null;
		EnemyPatrol guard = null;
		LevelManager mission = Mission("L2", 4, () =>
		{
			guard = Guard(new Vector3(20f, 0f, 0f), Room(), g => g.hasKeyCard = true);
			door = Door();
			LevelLoads(loader => loader.itemsLockedWithKeys = new List<ECEnemyWithKeysModal> { new ECEnemyWithKeysModal { doorObject = door } });
		});
		PlayerControl hero = mission.playerController;
		mission.tutorialController.DismissTutorialView(); // the player closes the mission's opening dialogue
		EventSource zone = door.eventSources[0];
		Vector3 shut = door.doorPanels[1].transform.position;
		Assert.True(door.isDoorLocked);

		Touches(zone, hero);
		Assert.Null(mission.singleActionController.CurrentClickableObject);
		Assert.Equal("THE DOOR IS LOCKED", zone.doorLockedText.GetComponent<TextPopUp>().text.GetComponent<TextMesh>().text);
		Touches(zone, hero, "OnTriggerExit2D");

		PlayerAnimationEventDispatcher pistol = Pistol(hero);
		Touches(hero.gameObject.AddComponent<RoomCollider>(), guard.roomSizeCollider);
		mission.mainDriver.arCamera = new GameObject("ARCamera").AddComponent<Camera>();
		TestGame.Prefab<CollectionAnimations>("Prefabs/Effects/CollectionAnimations");
		for (int shot = 0; shot < 5; shot++)
		{
			hero.WeaponAction();
			Fires(pistol, guard.boxCollider);
		}
		Assert.True(guard.isEnemyDied);
		Assert.Equal(0, hero.keysCount);
		TestGame.Frames(30);
		Assert.Equal(1, hero.keysCount);

		Touches(zone, hero);
		Assert.Same(zone.triggerIcon, mission.singleActionController.CurrentClickableObject);
		mission.singleActionController.performAction();
		TestGame.Frames(10);
		Assert.True(door.isOpen);
		Assert.False(door.isDoorLocked);
		Assert.Equal(shut + new Vector3(4f, 0f, 0f), door.doorPanels[1].transform.position);
		Assert.False(door.doorCollider.enabled);
		Assert.Equal(0, hero.keysCount);
	}

	// Job 51: a door locked with two keys, retina keys or documents offers no action to a hero holding one; with two, the action button opens it and spends both.
	[Theory]
	[InlineData("key")]
	[InlineData("retina")]
	[InlineData("documents")]
	public void LockedDoorOpensOnlyWithAsManyItemsAsItsLockNeeds(string item)
	{
		TwoPanelDoor door = null;
		LevelManager mission = Mission("L2", 4, () =>
		{
			door = Door();
			LevelLoads(loader =>
			{
				if (item == "key")
					loader.itemsLockedWithKeys = new List<ECEnemyWithKeysModal> { new ECEnemyWithKeysModal { doorObject = door, keyCount = 2 } };
				else if (item == "retina")
					loader.itemsLockedWithRetinaKeys = new List<ECEnemyWithRetinaKeyModal> { new ECEnemyWithRetinaKeyModal { doorObject = door, keyCount = 2 } };
				else
					loader.itemsLockedWithDocs = new List<ECEnemyWithDocsModal> { new ECEnemyWithDocsModal { doorObject = door, keyCount = 2 } };
			});
		});
		PlayerControl hero = mission.playerController;
		mission.tutorialController.DismissTutorialView(); // the player closes the mission's opening dialogue
		Func<int> held = () => item == "key" ? hero.keysCount : item == "retina" ? hero.retinakeysCount : hero.docKeysCount;
		Action<int> picks = count =>
		{
			if (item == "key")
				hero.AddKeys(count);
			else if (item == "retina")
				hero.AddRetinaKeys(count);
			else
				hero.AddDocumentKeys(count);
		};
		EventSource zone = door.eventSources[0];

		picks(1);
		Touches(zone, hero);
		Assert.Null(mission.singleActionController.CurrentClickableObject);
		mission.singleActionController.performAction();
		TestGame.Frames(10);
		Assert.False(door.isOpen);
		Touches(zone, hero, "OnTriggerExit2D");

		picks(1);
		Touches(zone, hero);
		mission.singleActionController.performAction();
		TestGame.Frames(10);
		Assert.True(door.isOpen);
		Assert.Equal(0, held());
	}

	// Job 51: a zone the hero steps into takes the action button from a camera's shoot icon; when he steps out, the button goes back to
	// the shoot icon, still in range.
	[Fact]
	public void ActionButtonGoesBackToTheClickableStillInRange()
	{
		LevelManager mission = Mission("L2");
		CollectibleSafe safe = Safe();
		Clickable shoot = TestGame.Built<Clickable>("ShootIcon", new GameObject("Camera").transform, c => c.clickType = ClickableType.kActionCameraShoot);
		TestGame.Frames(2);
		mission.singleActionController.CurrentClickableObject = shoot; // as a camera does when it sees the hero in its room

		Touches(safe.eventSource, mission.playerController);
		Assert.Same(safe.eventSource.triggerIcon, mission.singleActionController.CurrentClickableObject);
		Touches(safe.eventSource, mission.playerController, "OnTriggerExit2D");
		Assert.Same(shoot, mission.singleActionController.CurrentClickableObject);
		Assert.True(mission.mainDriver.allInOneButton.interactable);
	}

	// Job 52: a living hero falling into acid fails the mission with the failure's reward; the body of a hero already dead changes nothing.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AcidFailsTheMissionOfALivingHero(bool dead)
	{
		LevelManager mission = Mission("L2", 2, () => Safe());
		PlayerControl hero = mission.playerController;
		hero.gameObject.layer = LayerMask.NameToLayer("Hero");
		AcidRoomHandler acid = TestGame.Built<AcidRoomHandler>("AcidRoom");
		while (dead && !hero.isDead)
			hero.CheckAndDie(100);
		Assert.True(TestGame.Until(() => dead == (Shown<MissionCompleteScene>() != null), 100));
		int xp = GameManager.Instance.gameSessionHandler.xp;

		Touches(acid, hero, "OnCollisionEnter2D");
		TestGame.Frames(5);
		Assert.True(mission.missionCompleted);
		Assert.Equal("FAILURE", Shown<MissionCompleteScene>().MissionTitle.text);
		Assert.Equal(dead ? xp : xp + 5, GameManager.Instance.gameSessionHandler.xp);
	}

	// Job 53 rules: a dog the room ray finds no room for still takes a dog's scopes when its bounds are worked out.
	[Fact]
	public void DogWithoutARoomStillTakesItsScopes()
	{
		EnemyPatrol dog = null;
		Mission("L2", 4, () => dog = Guard(new Vector3(20f, 0f, 0f), null, g => g.currentEnemyType = EnemyType.kDogs));
		Assert.Equal((25f, 50f), (dog.propertiesComponent.primaryScopeRange, dog.propertiesComponent.secondaryScopeRange));
	}

	// Jobs 52, 53: walking into a glass pane leaves it whole; a dash through it shatters it and opens the way, and the guards of the room the camera shows hear it:
	// after their two seconds of suspicion they turn to the hero and search for him, while a guard in another room keeps his post.
	[Fact]
	public void DashThroughGlassShattersItAndAlertsTheGuardsOfTheRoom()
	{
		GlassScattering glass = null;
		EnemyPatrol near = null, far = null;
		LevelManager mission = Mission("L2", 4, () =>
		{
			near = Guard(new Vector3(20f, 0f, 0f), Room());
			far = Guard(new Vector3(40f, 0f, 0f), Room("OtherRoom"));
			glass = TestGame.Built<GlassScattering>("Glass", null, g =>
			{
				g.gameObject.AddComponent<BoxCollider2D>();
				((BoxCollider2D)TestGame.Part(typeof(BoxCollider2D), "Obstacle", g.transform)).tag = "Obstacles";
				g.brokenGlassObj.SetActive(false);
			});
		});
		PlayerControl hero = mission.playerController;
		mission.tutorialController.DismissTutorialView(); // the player closes the mission's opening dialogue
		PlayerCollider body = TestGame.Built<PlayerCollider>("PlayerCollider", hero.transform, c => c.gameObject.AddComponent<BoxCollider2D>());
		Touches(hero.gameObject.AddComponent<RoomCollider>(), near.roomSizeCollider);
		PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/Glasseffect");
		TestGame.Prefab<EnemyModeIndicator>("Prefabs/Ingame_Prefabs/ModeIndicator");
		TestGame.Frames(1);

		Touches(glass, body);
		Assert.False(glass.glassBreaked);
		Assert.True(glass.glassObj.activeSelf);
		Assert.False(glass.brokenGlassObj.activeSelf);

		hero.StartDash(Vector2.right, hero.transform.position + new Vector3(10f, 0f, 0f));
		Touches(glass, body);
		Assert.True(glass.glassBreaked);
		Assert.False(glass.glassObj.activeSelf);
		Assert.True(glass.brokenGlassObj.activeSelf);
		Assert.True(glass.GetComponent<BoxCollider2D>().isTrigger);
		Assert.False(glass.transform.Find("ObstaclePanel/Obstacle").gameObject.activeSelf);
		Assert.True(near.IsFacingRight);

		TestGame.Frames(45);
		Assert.False(near.IsFacingRight);
		Assert.True(near.GetComponentInChildren<EnemyModeIndicator>().QuestionMark.activeSelf);
		Assert.True(far.IsFacingRight);
		Assert.Null(far.GetComponentInChildren<EnemyModeIndicator>());
	}

	// Job 52: a shot at a barrel blows up its group, one barrel after the other: the hero within five units of the blast takes three kicks' damage, a guard
	// further off loses as many lives as the group has barrels, and a group of barrels within its blast goes off too.
	[Fact]
	public void ShotBarrelsBlowUpAndHurtWhatIsInTheirBlast()
	{
		ExplosiveBarrel barrels = null, next = null;
		EnemyPatrol guard = null;
		LevelManager mission = Mission("L2", 4, () =>
		{
			guard = Guard(new Vector3(13f, 0f, 0f), Room());
			barrels = Barrels(3f);
			next = Barrels(20f);
		});
		PlayerControl hero = mission.playerController;
		mission.tutorialController.DismissTutorialView(); // the player closes the mission's opening dialogue
		PlayerAnimationEventDispatcher pistol = Pistol(hero);
		Touches(barrels, hero);
		Touches(barrels, guard.boxCollider);
		Touches(barrels, next, "OnTriggerStay2D");
		int lives = guard.propertiesComponent.lives, kick = GameManager.Instance.skDataHolder.masterValues.playerKickDamage;
		Assert.Same(barrels.gameObject, hero.nearExplosiveBarrel);

		barrels.barrals[0].actualObj.transform.Find("ShootIcon/Shoot").GetComponent<Clickable>().PerformClickAction();
		Assert.True(hero.isShooting);
		pistol.ShootBullet(); // the shot animation's fire event
		Touches(Flying(), barrels.transform.parent);
		Assert.False(barrels.canShoot);
		Assert.Equal(100 - 3 * kick, hero.GetPlayerLifes());
		Assert.Equal(lives - 2, guard.propertiesComponent.lives);
		Assert.False(next.canShoot);
		Assert.Null(hero.nearExplosiveBarrel);

		TestGame.Frames(1);
		Assert.False(barrels.barrals[0].actualObj.activeSelf);
		Assert.True(barrels.barrals[0].effectedObj.activeSelf);
		Assert.True(barrels.barrals[1].actualObj.activeSelf);
		TestGame.Frames(7);
		Assert.False(barrels.barrals[1].actualObj.activeSelf);
		Assert.True(barrels.barrals[1].effectedObj.activeSelf);
		Assert.True(next.barrals[1].effectedObj.activeSelf);
	}

	// Jobs 52, 54: a guard a barrel blast only hurts is no kill by barrel; the blast of a second group that takes his last lives is.
	[Fact]
	public void OnlyAGuardTheBlastKillsCountsAsKilledByABarrel()
	{
		ExplosiveBarrel barrels = null, next = null;
		EnemyPatrol guard = null;
		LevelManager mission = Mission("L2", 4, () =>
		{
			guard = Guard(new Vector3(13f, 0f, 0f), Room());
			barrels = Barrels(3f);
			next = Barrels(25f);
		});
		mission.tutorialController.DismissTutorialView(); // the player closes the mission's opening dialogue
		mission.objectiveController.levelObjectives = new[] { new Objective { name = "Barrels", objectiveType = ObjectiveType.KillUsingBarrelExplosion, totalCount = 1 } };
		Touches(barrels, guard.boxCollider);
		Touches(next, guard.boxCollider);

		barrels.StartExplosion();
		Assert.False(guard.isEnemyDied);
		Assert.Equal(0, ObjectiveOf(mission, ObjectiveType.KillUsingBarrelExplosion).completedCount);

		guard.propertiesComponent.lives = 2;
		next.StartExplosion();
		Assert.True(guard.isEnemyDied);
		Assert.Equal(1, ObjectiveOf(mission, ObjectiveType.KillUsingBarrelExplosion).completedCount);
	}
}
