using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests
{
	// Job 41: the map shows the campaign progress: the finished level plays its stars and unlocks the next one, later levels stay
	// locked, and the episode buttons switch maps.
	[Fact]
	public void MapUnlocksTheNextLevelAndSwitchesEpisodes()
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		EpisodeModel episode = game.gameSessionHandler.gameSession.episodeData[0];
		episode.AllLevels[0].stars = 3;
		episode.AllLevels.Add(new LevelModel { objectCode = "L2", levelUnlocked = true });
		game.recentCompletedLevel = 1;

		GameObject canvas = new GameObject("MapCanvas", typeof(Canvas));
		new GameObject("Camera", typeof(Camera));
		GameObject map = new GameObject("Map");
		map.SetActive(false);
		CampaignLevelsManager manager = TestGame.Built<CampaignLevelsManager>("LevelsManager", map.transform);
		manager.pvpArrow.SetActive(false);
		manager.episodeMaps.AddRange(new[] { new GameObject("Episode1"), new GameObject("Episode2") });
		manager.episodeButtons.AddRange(new[] { new GameObject("Button1", typeof(Image)), new GameObject("Button2", typeof(Image)) });
		Level[] nodes = new[] { "L1", "L2", "L3" }.Select(code => Node(canvas, code)).ToArray();
		map.SetActive(true);
		TestGame.Frames(100);

		Assert.Equal("1/34", manager.campaignPregress.text);
		Assert.True(nodes[0].starPanel.activeSelf);
		Assert.True(nodes[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("3Star_anim"));
		Assert.True(nodes[1].lockedLevel.activeSelf);
		Assert.True(nodes[1].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("UnlockLevel"));
		nodes[1].EnableCurrentLevel(); // the unlock animation's end event
		Assert.True(nodes[1].button.interactable);
		Assert.True(episode.AllLevels[1].isRecentlyunlocked);
		Assert.True(nodes[2].lockedLevel.activeSelf);
		Assert.False(nodes[2].button.interactable);

		manager.OnEpisodeButtonClick(2);
		Assert.False(manager.episodeMaps[0].activeSelf);
		Assert.True(manager.episodeMaps[1].activeSelf);
	}

	static Level Node(GameObject canvas, string code)
	{
		Level node = TestGame.Built<Level>(code, canvas.transform, null, typeof(Animator));
		node.levelCode = code;
		node.stars = Enumerable.Range(0, 3).Select(i => new GameObject("Star", typeof(Image)).GetComponent<Image>()).ToArray();
		node.lineGlow.AddComponent<Image>();
		return node;
	}

	// Job 42: the map's difficulty button opens the level's loadout: a row per weapon, those the player's level reaches unlocked, and
	// on the next opening the default weapons in as many slots as the security-room level opens (two, then one more at 3); the locked
	// slots show the level they need. A tapped slot gives its weapon back and a tapped row puts it in the first free slot.
	[Theory]
	[InlineData(1, new[] { "o59", "o60" })]
	[InlineData(3, new[] { "o59", "o60", "o61" })]
	public void LoadoutFillsTheOpenSlotsAndTapsMoveTheWeapons(int securityRoomLevel, string[] loadout)
	{
		GameManager game = TestGame.Launch();
		DifficultyLevelSelectionScreen difficulty = MapWithLoadout(game);
		game.gameSessionHandler.gameSession.missionbase.roomsList.RemoveAll(room => room.objectCode == "o1");
		game.gameSessionHandler.gameSession.missionbase.roomsList.Add(new RoomModel { objectCode = "o1", objectLevel = securityRoomLevel });
		difficulty.OnDifficultySelected(false);
		TestGame.Frames(2);
		Assert.Equal(game.skDataHolder.GetAllVisibleArmory().Where(a => a.unlockLevel <= securityRoomLevel).Select(a => a.objectCode),
			game.gameSessionHandler.gameSession.armoryData.allArmories.Select(a => a.objectCode));
		game.gameSessionHandler.SaveAndUploadSession();

		// The next opening comes after a relaunch on the same device: the weapons are read back from the save.
		game = TestGame.Launch(newDevice: false);
		difficulty = MapWithLoadout(game);
		difficulty.OnDifficultySelected(false);
		TestGame.Frames(2);
		LevelScreen screen = UnityEngine.Object.FindObjectOfType<LevelScreen>();
		Assert.Equal(loadout, game.gameSessionHandler.selectedArmories.Select(a => a.objectCode));
		SelectedArmoryCell[] slots = Field<SelectedArmoryCell[]>(screen, "selectedArmoryCells");
		Assert.Equal(loadout.Select(code => game.skDataHolder.GetArmory(code).armoryLevelData[0].energy.ToString()), slots.Take(loadout.Length).Select(slot => Field<Text>(slot, "energyText").text));
		Assert.Equal(securityRoomLevel < 3, Field<GameObject>(slots[2], "lockPanel").activeSelf);
		if (securityRoomLevel < 3)
			Assert.Equal("3", Field<Text>(slots[2], "secRoomLevelNo").text);

		slots[0].OnArmoryClick();
		Assert.Equal(loadout.Skip(1), game.gameSessionHandler.selectedArmories.Select(a => a.objectCode));
		Assert.Equal(loadout.Length - 1, game.gameSessionHandler.totalEqipedEnergy());
		Assert.False(Field<Image>(slots[0], "icon").transform.parent.gameObject.activeSelf);
		MapArmoryUpgradeCell[] rows = screen.GetComponentsInChildren<MapArmoryUpgradeCell>();
		rows.First(row => row.getArmoryData().objectCode == "o88").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(loadout.Skip(1).Append("o88"), game.gameSessionHandler.selectedArmories.Select(a => a.objectCode));
		Assert.True(Field<Image>(slots[0], "icon").transform.parent.gameObject.activeSelf);
		rows.First(row => row.getArmoryData().objectCode == "o90").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(loadout.Length, game.gameSessionHandler.selectedArmories.Count);
	}

	static DifficultyLevelSelectionScreen MapWithLoadout(GameManager game)
	{
		TestGame.Scene("LevelMapScene");
		Loadout();
		new GameObject("MainCanvas", typeof(RectTransform)).AddComponent<MainCanvas>();
		game.currentLevelCode = "L1";
		return TestGame.Built<DifficultyLevelSelectionScreen>("DifficultySelectionScreen");
	}

	// The loadout prefab (Map/LevelSelectionScreenV2): its template weapon row and its four slots.
	internal static LevelScreen Loadout()
	{
		LevelScreen screen = TestGame.Prefab<LevelScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Map/LevelSelectionScreenV2");
		TestGame.Filled<MapArmoryUpgradeCell>(Field<GameObject>(screen, "armoryCell"), null, typeof(Button));
		typeof(LevelScreen).GetField("selectedArmoryCells", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen,
			Enumerable.Range(1, 4).Select(number => Slot(screen, number)).ToArray());
		return screen;
	}

	static SelectedArmoryCell Slot(LevelScreen screen, int number)
	{
		GameObject go = new GameObject("Slot" + number);
		go.SetActive(false);
		go.transform.SetParent(screen.transform, false);
		SelectedArmoryCell cell = TestGame.Built<SelectedArmoryCell>("Cell", go.transform);
		cell.gameObject.SetActive(false);
		Field<Image>(cell, "icon").transform.SetParent(new GameObject("IconHolder").transform, false);
		Field<Image>(cell, "icon").transform.parent.SetParent(cell.transform, false);
		typeof(SelectedArmoryCell).GetField("slotNo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cell, number);
		cell.levelScreen = screen;
		cell.gameObject.SetActive(true);
		go.SetActive(true);
		return cell;
	}

	static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}

	// Job 42: a tapped map node opens the difficulty panel; the hard choice holds for the mission and opens the level's loadout in the
	// panel's place with the default weapons.
	[Fact]
	public void DifficultyChoiceOpensTheLevelsLoadout()
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		GameObject difficulty = PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/UI/Panels/Map/DifficultySelectionScreen");
		difficulty.AddComponent<RectTransform>();
		TestGame.Built<DifficultyLevelSelectionScreen>("Alert", difficulty.transform);
		Loadout();
		game.gameSessionHandler.gameSession.armoryData.UnlockArmory("o59");
		game.gameSessionHandler.gameSession.armoryData.UnlockArmory("o88");
		MainCanvas canvas = new GameObject("MainCanvas", typeof(RectTransform)).AddComponent<MainCanvas>();
		GameObject map = new GameObject("Map", typeof(RectTransform)), episode = new GameObject("Episode1", typeof(RectTransform));
		map.transform.SetParent(canvas.transform, false);
		episode.transform.SetParent(map.transform, false);
		Level node = Node(episode, "L1");
		TestGame.Frames(1);

		node.OnLevelClick();
		TestGame.Frames(20);
		DifficultyLevelSelectionScreen panel = UnityEngine.Object.FindObjectOfType<DifficultyLevelSelectionScreen>();
		Assert.Equal("L1", game.currentLevelCode);
		Assert.Same(node, panel.currentLevelRef);
		Assert.Same(canvas.transform, panel.transform.parent.parent);

		panel.OnDifficultySelected(true);
		TestGame.Frames(1);
		Assert.True(game.hardLevelSelected);
		Assert.False(panel);
		Assert.Equal("L1", UnityEngine.Object.FindObjectOfType<LevelScreen>().levelModel.objectCode);
		Assert.Equal(new[] { "o59", "o88" }, game.gameSessionHandler.selectedArmories.Select(a => a.objectCode));
	}

	// Job 43: the loadout's play button starts the campaign level: its hero and level bundles load, and in the Mission scene the mission
	// loader places the hero and the level's guards as the level's characters file has them, the level manager resumes the clock the
	// menus paused and the player's loadout is kept, its energy spent.
	[Fact]
	public void PlayButtonLoadsTheLevelWithItsCharacters()
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		PastTheTutorials(game);
		LevelScreen loadout = UnityEngine.Object.Instantiate(Loadout());
		loadout.Init(game.skDataHolder.GetLevel("L2"));
		game.gameSessionHandler.selectedArmories = new List<ArmoryModel> { game.gameSessionHandler.gameSession.armoryData.UnlockArmory("o88") };
		game.timeManager.Pause();
		loadout.OnPlayButtonClick();
		TestGame.Scene("Mission");
		Assert.Equal(LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL, game.levelStates.LevelType);
		Assert.Equal("L2", game.gameSessionHandler.currentLevel);
		Assert.True(game.assetBundleManager.IsBundleLoaded("Hero"));
		Assert.True(game.assetBundleManager.IsBundleLoaded("KM_Level2"));

		TestGame.Prefab<PlayerControl>("AssetBundles/Hero/Hero", hero => hero.effectsManager = TestGame.Built<EffectsManager>("Effects", hero.transform),
			typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(Animator), typeof(Trajectory));
		new GameObject("Extents", typeof(BoxCollider2D)).transform.SetParent(PlayerLoopHost.NewPrefab("AssetBundles/KM_Level2/KM_Level2").transform, false);
		Guard(PlayerLoopHost.NewPrefab("AssetBundles/Enemy_camp/Enemy"));
		LevelManager manager = Drivers();
		MainDriver hud = manager.mainDriver;
		hud.missionBottomHUD = TestGame.Built<MissionBottomHudController>("BottomHUD", hud.transform);
		hud.HudPanel.SetActive(false);
		hud.lives.transform.SetParent(hud.HudPanel.transform, false);
		hud.weaponSelectionScript.transform.SetParent(hud.HudPanel.transform, false);
		MissionBaseLoader loader = new GameObject("MissionBaseLoader").AddComponent<MissionBaseLoader>();
		loader.levelname = string.Empty;
		new GameObject("Characters").transform.SetParent(loader.transform, false);
		manager.gameObject.SetActive(true);
		Assert.True(TestGame.Until(() => manager.enemyController.enemiesList.Count == 3, 50));
		Assert.False(game.timeManager.IsPaused);
		Assert.Same(loader.transform.Find("Characters"), manager.playerController.transform.parent);
		Assert.True(manager.playerController.gameObject.activeSelf);
		Assert.Equal(new Vector3(2f, 1f, 11f), manager.playerController.transform.position);
		Assert.Equal(new[] { 20f, 40f, 60f }, manager.enemyController.enemiesList.Select(guard => guard.transform.position.x));
		Assert.Equal(new[] { "o88" }, game.gameSessionHandler.selectedArmories.Select(a => a.objectCode));
		Assert.Equal(4, game.gameSessionHandler.GetAvailableEnergy());
	}

	static void PastTheTutorials(GameManager game)
	{
		game.gameSessionHandler.CampaignTutorialLevel = GameConstants.CT_COMPLETED_STAGEIV;
		TutorialData.MoveDataToDocumentsPath("Steps");
		TutorialData steps = TutorialData.LoadData("Steps");
		foreach (TutorialStep step in steps.tutorialSteps)
			step.completed = true;
		TutorialData.SaveData(steps, "Steps");
	}

	// The Mission scene's level manager with the camera, tutorial and HUD drivers, not yet woken.
	static LevelManager Drivers()
	{
		PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/CMP_Knife");
		GameObject root = new GameObject("LevelManager");
		root.SetActive(false);
		LevelManager manager = root.AddComponent<LevelManager>();
		manager.cameraController = TestGame.Built<CameraController>("Camera", root.transform, null, typeof(Camera));
		manager.cameraController.tag = "MainCamera";
		manager.tutorialController = TestGame.Built<TutorialController>("Tutorial", root.transform);
		manager.singleActionController = TestGame.Built<SingleActionController>("SingleAction", root.transform);
		MainDriver hud = manager.mainDriver = TestGame.Built<MainDriver>("HUD", root.transform);
		hud.arButton.AddComponent<Button>();
		hud.countDownTimerText.SetActive(false);
		hud.lives = TestGame.Built<Lives>("Lives", hud.transform);
		WeaponScroll wheel = hud.weaponSelectionScript = TestGame.Built<WeaponScroll>("WeaponScroll", hud.transform);
		wheel.wheel.AddComponent<Animator>();
		for (int i = 0; i < 5; i++)
		{
			GameObject slot = new GameObject("Slot" + i, typeof(RectTransform), typeof(Image));
			new GameObject("Weapon", typeof(RectTransform), typeof(Image)).transform.SetParent(slot.transform, false);
			slot.transform.SetParent(wheel.transform, false);
			wheel.weaponsList.Add(slot);
		}
		return manager;
	}

	// The Mission scene as its level prefab holds it, for a player past the tutorials: the level manager with its drivers, and the hero
	// carrying the given weapons.
	static PlayerControl Mission(params string[] weapons)
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		game.gameSessionHandler.currentLevel = "L3";
		PastTheTutorials(game);
		game.gameSessionHandler.selectedArmories = weapons.Select(code => game.gameSessionHandler.gameSession.armoryData.UnlockArmory(code)).ToList();
		game.LoadScene("Mission", "KM_Level3", LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL, 2.5f);
		TestGame.Scene("Mission");

		LevelManager manager = Drivers();
		manager.playerController = TestGame.Built<PlayerControl>("Hero", manager.transform, null, typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(Animator), typeof(Trajectory));
		manager.playerController.effectsManager = TestGame.Built<EffectsManager>("Effects", manager.playerController.transform);
		manager.gameObject.SetActive(true);
		TestGame.Frames(2);
		return manager.playerController;
	}

	// Raises the joystick's input event as InputController does for a touch on the left half of the screen.
	static void Joystick(Vector2 direction, TouchState state, JoyStickDirection towards)
	{
		var moving = (Action<Vector2, TouchState, Vector2, JoyStickDirection>)typeof(InputController).GetField("OnMoving", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		moving(direction, state, Vector2.zero, towards);
	}

	// Job 44: the joystick walks the hero at run speed in its direction and turns him to face it; letting go stops him.
	[Fact]
	public void JoystickWalksAndTurnsTheHero()
	{
		PlayerControl hero = Mission("o59", "o88");
		Rigidbody2D body = hero.GetComponent<Rigidbody2D>();
		Joystick(Vector2.right, TouchState.Began, JoyStickDirection.Right);
		Joystick(Vector2.right, TouchState.Touching, JoyStickDirection.Right);
		TestGame.Frames(2);
		Assert.Equal(hero.maxSpeed * 1.5f, body.velocity.x);
		Assert.True(hero.IsFacingRight);

		Joystick(Vector2.left, TouchState.Touching, JoyStickDirection.Left);
		TestGame.Frames(2);
		Assert.Equal(-hero.maxSpeed * 1.5f, body.velocity.x);
		Assert.False(hero.IsFacingRight);

		Joystick(Vector2.zero, TouchState.Ended, JoyStickDirection.None);
		TestGame.Frames(2);
		Assert.Equal(0f, body.velocity.x);
	}

	// Job 47: the weapon wheel arms the hero with the centre weapon, and tapping the next slot turns the wheel and arms him with that one.
	[Fact]
	public void WeaponWheelSwitchesTheHerosWeapon()
	{
		PlayerControl hero = Mission("o59", "o88");
		WeaponScroll wheel = LevelManager.Instance.mainDriver.weaponSelectionScript;
		Assert.Equal("o59", hero.selectedWeapon);
		Assert.Equal("o88", wheel.weaponsList[3].name);

		wheel.weaponsList[3].GetComponent<Button>().onClick.Invoke();
		TestGame.Frames(15);
		Assert.Equal("o88", hero.selectedWeapon);
		Assert.Equal(WeaponType.Gun, hero.weaponType);
		Assert.Equal(GameManager.Instance.skDataHolder.GetArmoryLevelData("o88").ammoUseLimit, hero.availableAmmoCount);
		Assert.Equal("o88", wheel.weaponsList[2].name);
	}

	// Job 47 rules: a lone weapon sits in the wheel's centre, the other slots hidden; its slot shows its ammo running out and coming back.
	[Fact]
	public void LoneWeaponsSlotShowsItsAmmoRunningOutAndComingBack()
	{
		PlayerControl hero = Mission("o88");
		WeaponScroll wheel = LevelManager.Instance.mainDriver.weaponSelectionScript;
		wheel.outOfAmmoImage = new Sprite { name = "empty" };
		wheel.normalImage = new Sprite { name = "loaded" };
		Image slot = wheel.weaponsList[2].GetComponent<Image>();

		GameManager.Instance.skDataHolder.GetArmory("o88").ammoCount = hero.availableAmmoCount = 0;
		LevelManager.Instance.mainDriver.UpdateAmmoInHud();
		Assert.Same(wheel.outOfAmmoImage, slot.sprite);

		GameManager.Instance.skDataHolder.GetArmory("o88").ammoCount = hero.availableAmmoCount = 5;
		LevelManager.Instance.mainDriver.UpdateAmmoInHud();
		Assert.Same(wheel.normalImage, slot.sprite);
	}

	// An icon prefab of Prefabs/DevPrefabs: the animated Clickable the game's code swaps in for a zone's or an enemy's icon.
	static void IconPrefab(string name)
	{
		Clickable icon = TestGame.Built<Clickable>("AnimObject", PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/" + name).transform, null, typeof(Animator), typeof(BoxCollider2D));
		icon.iconSprite.AddComponent<SpriteRenderer>();
	}

	// A level object's trigger zone with the icon it shows while the hero stands in it.
	static EventSource Zone(GameObject parent)
	{
		EventSource zone = TestGame.Built<EventSource>("EventSource", parent.transform, null, typeof(BoxCollider2D));
		zone.triggersList = new string[0];
		zone.triggerIcon = TestGame.Built<Clickable>("TriggerIcon", zone.transform);
		zone.triggerIcon.iconSprite.AddComponent<SpriteRenderer>();
		return zone;
	}

	// Raises the physics message the engine sends when a collider enters a trigger.
	static void Enter(Component zone, Component other)
	{
		zone.GetType().GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(zone, new object[] { other.GetComponent<Collider2D>() });
	}

	// Job 48: in a hider's zone the action button hides the hero behind the cover at the hide point, and the joystick brings him out.
	[Fact]
	public void ActionButtonHidesTheHeroAndTheJoystickBringsHimOut()
	{
		PlayerControl hero = Mission("o59", "o88");
		IconPrefab("SelectionIcon_Anim");
		GameObject cover = new GameObject("Hider");
		cover.SetActive(false);
		EventSource zone = Zone(cover);
		PlayerHider hider = TestGame.Built<PlayerHider>("PlayerHider", cover.transform);
		hider.eventSource = zone;
		hider.hidePoint.transform.position = hero.transform.position + new Vector3(3f, 0f, 0f);
		cover.SetActive(true);
		TestGame.Frames(2);

		Enter(zone, hero);
		Assert.Equal(ClickableType.kActionHider, LevelManager.Instance.singleActionController.CurrentClickableObject.clickType);
		LevelManager.Instance.singleActionController.performAction();
		TestGame.Frames(20);
		hero.HideCompleted(); // the hide animation's end event
		Assert.True(hero.IsPlayerHidden);
		Assert.Equal(new Vector3(hider.hidePoint.transform.position.x, hero.transform.position.y, 20f), hero.transform.position);

		Joystick(Vector2.left, TouchState.Touching, JoyStickDirection.Left);
		TestGame.Frames(20);
		hero.HideCompleted();
		Assert.False(hero.IsPlayerHidden);
		Assert.Equal(11.5f, hero.transform.position.z);
	}

	// A computer of the level: its screen mesh, the SecurityRoom with its hack bar and zone, and a laser door it is linked to.
	static SecurityRoom Computer()
	{
		IconPrefab("SelectionIcon_Anim");
		PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/FX_Hacked");
		CollectionAnimations rewards = TestGame.Prefab<CollectionAnimations>("Prefabs/Effects/CollectionAnimations");
		rewards.slots = new[] { rewards.Parent };
		rewards.images = new[] { rewards.Parent.AddComponent<Image>() };
		rewards.Parent.AddComponent<Animator>();
		GameObject computer = new GameObject("Computer");
		computer.SetActive(false);
		new GameObject("SM_Computer_LVL1", typeof(BoxCollider2D)).transform.SetParent(computer.transform, false);
		SecurityRoom room = TestGame.Built<SecurityRoom>("SecurityRoom", computer.transform);
		room.eventSource = Zone(computer);
		room.eventSource.doorLockedText = room.eventSource.lockIndicationColorObject = null;
		room.healthBar.AddComponent<HealthBar>().progressBar = room.healthBar.AddComponent<SpriteRenderer>();
		room.hackPad.AddComponent<Animator>();
		room.ComputerBase.AddComponent<Animator>();
		room.MainSystemAnimation = null;
		room.effectedMaterials = new Material[0];
		room.effectedObjects = new[] { new GameObject("LaserDoor") };
		room.effectedObjects[0].SetActive(false);
		computer.SetActive(true);
		TestGame.Frames(5);
		return room;
	}

	// Job 49: at a computer the action button walks the hero to it and starts the hack bar; when the bar has filled the computer is
	// hacked, its linked objects switch on, the laser door it is linked to opens, the hero steps back and its intel is credited.
	[Fact]
	public void ActionButtonHacksTheComputer()
	{
		PlayerControl hero = Mission("o59", "o88");
		SecurityRoom room = Computer();
		float depth = hero.transform.position.z;
		GameObject lasers = new GameObject("LaserDoor");
		LaserDoor door = lasers.AddComponent<LaserDoor>();
		door.hackTriggers = new[] { room };
		door.doorPanels = new[] { new GameObject("Lasers") };
		door.closedState = new[] { Vector3.zero };
		door.openState = new[] { new Vector3(0f, 6f, 0f) };
		door.doorCollider = TestGame.Built<BoxCollider2D>("Collider", lasers.transform);

		Enter(room.eventSource, hero);
		LevelManager.Instance.singleActionController.performAction();
		TestGame.Frames(20);
		Assert.True(hero.isPlayerHacking);
		Assert.Equal(18f, hero.transform.position.z);
		Assert.False(room.isHacked);

		Assert.True(TestGame.Until(() => room.isHacked, 200));
		TestGame.Frames(20);
		Assert.True(room.effectedObjects[0].activeSelf);
		Assert.True(door.isOpen);
		Assert.False(door.doorCollider.enabled);
		Assert.Equal(new Vector3(0f, 6f, 0f), door.doorPanels[0].transform.position);
		Assert.False(hero.isPlayerHacking);
		Assert.Equal(depth, hero.transform.position.z);
		Assert.Equal(50, LevelManager.Instance.mainDriver.collectedIntel);
	}

	// Job 49: a computer locked with a flash drive offers no action to a hero without the drive; with it, the action button spends the
	// drive, lifts the lock and starts the hack, whose bar stands still while the pause menu is open.
	[Fact]
	public void LockedComputerTakesTheFlashDrive()
	{
		PlayerControl hero = Mission("o59", "o88");
		MainDriver hud = LevelManager.Instance.mainDriver;
		hud.OnEngageButtonClicked();
		SecurityRoom room = Computer();
		room.EnableFlashKeyLock(new ECEnemyWithFlashDriveModal { roomObject = room });

		Enter(room.eventSource, hero);
		Assert.Null(LevelManager.Instance.singleActionController.CurrentClickableObject);

		hero.AddFlashDrives(1);
		Enter(room.eventSource, hero);
		LevelManager.Instance.singleActionController.performAction();
		Assert.Equal(0, hero.flashDrivesCount);
		Assert.False(room.isDoorLocked);
		Assert.True(hero.isPlayerHacking);
		Assert.True(room.healthBar.activeSelf);

		TestGame.Prefab<MenuScene>("Prefabs/Ingame_Prefabs/PauseMenu");
		hud.OnPauseButtonClicked();
		TestGame.Frames(300);
		Assert.False(room.isHacked);
		hud.pauseScreen.OnClickedResumeButton();
		Assert.True(TestGame.Until(() => room.isHacked, 200));
	}

	// A camera of the level as its prefab holds it: the controller six levels down its grid item, the rotating camera on its holder
	// (the AR-effected body the hack bar goes over), and the icon, hack image, text and health prefabs it and the AR hack load.
	static CCCameraController SecurityCamera()
	{
		IconPrefab("ActionIcon_Anim");
		PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/AR/HackImage");
		PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/TextPopUp");
		GameObject health = PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/HealthProgress");
		new GameObject("Health1", typeof(SpriteRenderer)).transform.SetParent(health.transform, false);
		new GameObject("Lives", typeof(TextMesh)).transform.SetParent(health.transform, false);
		TestGame.Prefab<HealthBar>("Prefabs/Ingame_Prefabs/AR/TimeIndicatorBar", bar => bar.progressBar = bar.gameObject.AddComponent<SpriteRenderer>());
		Transform item = new GameObject("CCCamera").transform;
		for (int i = 0; i < 5; i++)
		{
			Transform part = new GameObject("Part" + i).transform;
			part.SetParent(item, false);
			item = part;
		}
		CCCameraController camera = TestGame.Built<CCCameraController>("CameraController", item, c => c.hackSources = new SecurityRoom[0]);
		camera.cameraProjectorShadow = null;
		GameObject holder = camera.rotatingCamera.transform.parent.gameObject;
		holder.AddComponent<BoxCollider2D>();
		holder.AddComponent<CCCameraHolder>().targetCameraController = camera;
		TestGame.Frames(2);
		return camera;
	}

	// Job 50: the AR button zooms the view out into AR mode, which holds the clock; the hack icon of a camera in the room takes the
	// action button, and the hack bar over the camera fills all the same: the camera is taken over, one AR hack is spent and the AR
	// button is back. Past the level's AR hacks a camera's hack icon hacks nothing.
	[Fact]
	public void ArGlassesHackTheCamera()
	{
		PlayerControl hero = Mission("o59", "o88");
		LevelManager level = LevelManager.Instance;
		level.ComputerHackEffect = new GameObject("FX_Hacked");
		level.ComputerHackEffect.SetActive(false);
		foreach (Type effect in new[] { typeof(UnityStandardAssets.ImageEffects.Grayscale), typeof(UnityStandardAssets.ImageEffects.Fisheye), typeof(UnityStandardAssets.ImageEffects.NoiseAndScratches) })
			level.cameraController.gameObject.AddComponent(effect);
		// Three cameras in the room; each finds its room by a ray, which hits nothing here: it is given the room the view follows, as the
		// ray would find it. The action button takes the last one's hack icon.
		CCCameraController[] cameras = new[] { SecurityCamera(), SecurityCamera(), SecurityCamera() };
		foreach (CCCameraController each in cameras)
			typeof(CCCameraController).GetField("roomSizeCollider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(each, level.cameraController.roomFollow);
		CCCameraController camera = cameras[2];
		Button arButton = level.mainDriver.arButton.GetComponent<Button>();

		// Rays hit nothing here, so the feet's linecasts never find the floor: the hero is held grounded as the floor would hold him.
		typeof(PlayerControl).GetField("isGrounded", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hero, true);
		level.mainDriver.OnARClicked(true);
		TestGame.Frames(15);
		Assert.Equal(CameraController.CameraState.ARMode, level.cameraController.GetState());
		Assert.True(level.timeManager.IsPaused);
		Assert.True(arButton.interactable);

		level.singleActionController.performAction();
		Assert.True(camera.arHacked);
		Assert.False(arButton.interactable);
		Assert.True(TestGame.Until(() => arButton.interactable, 200));
		Assert.True(level.timeManager.IsPaused);
		Assert.Equal(1, level.mainDriver.ArModeHackCount);
		Assert.True(level.ComputerHackEffect.activeSelf);

		// The second camera's icon spends the last AR hack; the third one's is refused.
		HackIcon(cameras[1]).PerformClickAction();
		Assert.True(TestGame.Until(() => level.mainDriver.ArModeHackCount == 2, 200));
		HackIcon(cameras[0]).PerformClickAction();
		TestGame.Frames(10);
		Assert.False(cameras[0].arHacked);
		Assert.Equal(2, level.mainDriver.ArModeHackCount);
	}

	static Clickable HackIcon(CCCameraController camera)
	{
		return (Clickable)typeof(CCCameraController).GetField("hackIcon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(camera);
	}

	// A guard of the level, as the enemy loader places it: his action icons, his lives from his level's upgrade row, and his room.
	static EnemyPatrol Guard(Vector3 position, BoxCollider2D room)
	{
		GameObject go = new GameObject("Guard");
		go.SetActive(false);
		go.transform.position = position;
		EnemyPatrol guard = Guard(go);
		guard.roomSizeCollider = room;
		guard.patrolDisable = true;
		guard.id = 1;
		LevelManager.Instance.enemyController.enemiesList.Add(guard);
		guard.propertiesComponent.GetEnemyInfo();
		go.SetActive(true);
		return guard;
	}

	static EnemyPatrol Guard(GameObject go)
	{
		IconPrefab("ActionIcon_Anim");
		EnemyProperties properties = go.AddComponent<EnemyProperties>();
		properties.objectCode = "o17";
		properties.currentEnemyType = EnemyType.kNormal1;
		EnemyPatrol guard = TestGame.Filled<EnemyPatrol>(go, null, typeof(Animator), typeof(Spine.Unity.SkeletonAnimator), typeof(EnemyAttackBehaviour));
		guard.propertiesComponent = properties;
		guard.effectsManager = TestGame.Built<EffectsManager>("Effects", go.transform);
		guard.HealthProgressBar.AddComponent<SpriteRenderer>();
		guard.stabButton = TestGame.Built<Clickable>("Stab", go.transform);
		guard.shootButton = TestGame.Built<Clickable>("Shoot", go.transform);
		guard.knifeButton = TestGame.Built<Clickable>("Knife", go.transform);
		guard.shoeKnifeButton = TestGame.Built<Clickable>("ShoeKnife", go.transform);
		return guard;
	}

	// Job 46: with the gun, the fire button aims at the guard in the hero's room; the shot's animation fires a bullet at him, the
	// bullet's hit takes the gun's damage off his lives, and the end of the shot spends one round.
	[Fact]
	public void FireButtonShootsTheGuardInTheRoom()
	{
		PlayerControl hero = Mission("o88", "o59");
		hero.gameObject.layer = LayerMask.NameToLayer("Hero");
		PlayerAnimationEventDispatcher events = hero.gameObject.AddComponent<PlayerAnimationEventDispatcher>();
		events.gun = hero.gameObject.AddComponent<Gun>();
		events.gun.bullet = PlayerLoopHost.NewPrefab("Bullet").AddComponent<Rigidbody2D>();
		events.gun.bullet.gameObject.AddComponent<Bullet>();
		GameObject room = new GameObject("Room", typeof(BoxCollider2D));
		room.layer = LayerMask.NameToLayer("Room");
		Enter(hero.gameObject.AddComponent<RoomCollider>(), room.GetComponent<BoxCollider2D>());
		EnemyPatrol guard = Guard(hero.transform.position + new Vector3(20f, 0f, 0f), room.GetComponent<BoxCollider2D>());
		TestGame.Frames(2);
		int lives = guard.propertiesComponent.lives, rounds = hero.availableAmmoCount;

		hero.WeaponAction();
		Assert.True(hero.isShooting);
		Assert.Same(guard.gameObject, hero.TargtedEnemy);
		events.ShootBullet(); // the shot animation's fire event
		Bullet bullet = UnityEngine.Object.FindObjectsOfType<Bullet>().Single();
		Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.x > 0f);
		Enter(bullet, guard.boxCollider);
		Assert.Equal(lives - GameManager.Instance.skDataHolder.GetArmoryLevelData("o88").damage, guard.propertiesComponent.lives);
		events.DisableHands(); // the end of the shot
		TestGame.Frames(10);
		Assert.Equal(rounds - 1, hero.availableAmmoCount);
		Assert.False(hero.isShooting);
	}
}
