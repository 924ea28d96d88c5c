using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WyrmTale;
using Xunit;

public class BaseBuilderTests
{
	// Job 36: a server's upgrade button upgrades it only up to the security room's limit and with enough intel; the timed upgrade is
	// finished with badges.
	[Fact]
	public void ServerUpgradeIsCappedByTheSecurityRoomPaidInIntelAndFinishedWithBadges()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomPropModel server = AddProp(session, "oc6", "o14", "Server", 7);
		RoomLayoutHandler layout = EditBase(game);
		TestGame.Prefab<UpgradeScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/ResourceUpdateScreen");
		Tap(layout.gridSystem.items[0].GetComponent<PartitionHandler>().gridSystem_RoomBase.items[0]);
		UpgradeScreen screen = ObjectUpgrade(layout);

		session.intel = 5000;
		screen.UpgradeButtonClick();
		Assert.Equal(TestGame.Text("upgradeSecurityRoom", 2), CloseAlert(game));
		Assert.Equal(5000, session.intel);
		Assert.Equal(0, server.upgradeTimeStamp);

		// The security room has reached level 2 and the screen is opened again.
		session.gameSession.missionbase.roomsList.Find(r => r.objectCode == "o1").objectLevel = 2;
		screen = ObjectUpgrade(layout);
		session.intel = 700;
		screen.UpgradeButtonClick();
		Assert.Equal(TestGame.Text("moreIntel", 100), CloseAlert(game));
		Assert.Equal(700, session.intel);
		Assert.Equal(0, server.upgradeTimeStamp);

		session.intel = 1000;
		long cap = session.totalIntelStorage;
		int badges = session.badges;
		screen.UpgradeButtonClick();
		Assert.Equal(200, session.intel);
		Assert.True(server.upgradeTimeStamp > 0);
		Assert.Equal(1, server.objectLevel);
		Assert.True(TestGame.Until(() => screen.instantUpgradeCost.text != string.Empty));
		int price = int.Parse(screen.instantUpgradeCost.text);
		Assert.True(price > 0);
		screen.OnInstantUpgrade();
		Assert.Equal(badges - price, session.badges);
		Assert.Equal(2, server.objectLevel);
		Assert.Equal(0, server.upgradeTimeStamp);
		Assert.Equal(cap + 5000, session.totalIntelStorage);
		Assert.Equal(2, MissionBaseModel.LoadFromFile(false).roomsList[0].roomPropsList[0].objectLevel);
		Assert.True(TestGame.Until(() => screen == null, 2));
	}

	// Job 36 rules: an upgrade finished with badges at once, before its timer's first tick, still costs the badges for the time left.
	[Fact]
	public void InstantFinishBeforeTheFirstTickStillCostsBadges()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomPropModel server = AddProp(session, "oc6", "o14", "Server", 7);
		RoomLayoutHandler layout = EditBase(game);
		TestGame.Prefab<UpgradeScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/ResourceUpdateScreen");
		session.gameSession.missionbase.roomsList.Find(r => r.objectCode == "o1").objectLevel = 2;
		Tap(layout.gridSystem.items[0].GetComponent<PartitionHandler>().gridSystem_RoomBase.items[0]);
		UpgradeScreen screen = ObjectUpgrade(layout);
		session.intel = 1000;
		int badges = session.badges;

		screen.UpgradeButtonClick();
		screen.OnInstantUpgrade();

		Assert.Equal(2, server.objectLevel);
		Assert.InRange(session.badges, 0, badges - 1);
	}

	// Job 36: a level-1 server upgraded from its panel in view mode finishes on its own timer.
	[Fact]
	public void LevelOneServerUpgradeFinishesOnItsTimer()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomPropModel server = new RoomPropModel { categoryCode = "oc6", objectCode = "o14", assetName = "Server", ID = 7, isPurchased = true };
		session.gameSession.missionbase.roomsList[0].roomPropsList.Add(server);
		session.gameSession.missionbase.roomsList.Find(r => r.objectCode == "o1").objectLevel = 2;
		RoomLayoutHandler layout = OpenBase(game);
		TestGame.Prefab<UpgradeScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/ResourceUpdateScreen");
		ViewTap(layout.gridSystem.items[0].GetComponent<PartitionHandler>().gridSystem_RoomBase.items[0]);
		session.intel = 1000;
		OpenUpgrade<UpgradeScreen>().UpgradeButtonClick();
		Assert.Equal(200, session.intel);
		Assert.True(server.upgradeTimeStamp > 0);

		ServerTimer.Instance.ServerStartupTime = ServerTimer.Instance.ServerTimeStamp + 300;
		Assert.True(TestGame.Until(() => server.objectLevel == 2, 60));
		Assert.Equal(0, server.upgradeTimeStamp);
	}

	// Jobs 36, 33: a guard trained from level 1 in view mode reaches level 2 on its timer, and keeps it when the base is edited and
	// saved.
	[Fact]
	public void TrainedGuardKeepsItsLevelWhenTheBaseIsEditedAndSaved()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		GameSession saved = session.gameSession;
		saved.missionbase.roomsList.Find(r => r.objectCode == "o1").objectLevel = 2;
		foreach (MissionBaseModel bases in new[] { saved.missionbase, saved.inactiveMissionBase })
			bases.enemies.Add(new EnemyModel { categoryCode = "oc9", objectCode = "o17", assetName = "Guard", ID = 8, objectLevel = 1, isPurchased = true, parentGridPosition = bases.roomsList[0].position });
		GuardPrefab();
		RoomLayoutHandler layout = OpenBase(game);
		TestGame.Prefab<UpgradeScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/ResourceUpdateScreen");
		Assert.True(TestGame.Until(() => UnityEngine.Object.FindObjectsOfType<GridItem>().Any(item => item.gridItemModel.ID == 8), 60));
		TestGame.Frames(2);
		ViewTap(UnityEngine.Object.FindObjectsOfType<GridItem>().First(item => item.gridItemModel.ID == 8));
		session.intel = 1000;
		OpenUpgrade<UpgradeScreen>().UpgradeButtonClick();
		Assert.Equal(700, session.intel);

		ServerTimer.Instance.ServerStartupTime = ServerTimer.Instance.ServerTimeStamp + 300;
		Assert.True(TestGame.Until(() => saved.missionbase.enemies[0].objectLevel == 2, 60));
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.SwitchMode();
		TestGame.Frames(60);
		layout.baseBuilder_optionController.MoveToSpectateMode();
		Assert.Equal(2, saved.missionbase.enemies[0].objectLevel);
		Assert.Equal(2, MissionBaseModel.LoadFromFile(false).enemies[0].objectLevel);
	}

	// Job 27: the edit button saves the viewed base and swaps it for the edited one under the builder options and grid; again, back.
	[Fact]
	public void EditButtonSwapsTheSavedBaseForTheEditedOne()
	{
		GameManager game = TestGame.Launch();
		RoomLayoutHandler layout = OpenBase(game);
		BaseBuilderUIHandler ui = MainCanvas.MainCanvasInstance.baseBuilderUiHandler;
		string saved = Path.Combine(Utility.DataPathWithDirectory("ServerDB"), "BaseSession1.json");
		File.Delete(saved);
		game.gameSessionHandler.gameSession.inactiveMissionBase.roomsList.Add(new RoomModel { categoryCode = "oc4", objectCode = "o2", assetName = "Room_1x1", ID = 5, gridPosition = new Vector3(2, -2, 0) });

		ui.SwitchMode();
		Assert.True(File.Exists(saved));
		Assert.True(TestGame.Until(() => layout.gridSystem.items.Count == 3, 60));
		Assert.Equal(new Vector3(60, -60, 0), layout.gridSystem.items[2].transform.position);
		Assert.False(layout.gestureRecogniser.spectate);
		Assert.True(ui.baseBuildeMenu.activeSelf && layout.gridSystem.gridLayout.activeSelf);
		Assert.False(ui.mainMenu.activeSelf || ui.hudView.activeSelf);

		ui.SwitchMode();
		Assert.True(TestGame.Until(() => layout.gridSystem.items.Count == 2, 60));
		Assert.True(layout.gestureRecogniser.spectate);
		Assert.True(ui.mainMenu.activeSelf && ui.hudView.activeSelf);
		Assert.False(ui.baseBuildeMenu.activeSelf || layout.gridSystem.gridLayout.activeSelf);
	}

	// Job 28: a room bought in edit mode lands on the cell at the screen's centre, walled, unpaid until confirmed; the confirmation
	// charges its intel and keeps it in the edited base.
	[Fact]
	public void BoughtRoomIsPlacedWalledAndPaidOnConfirmation()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomLayoutHandler layout = EditBase(game);
		StoreItem cell = StoreCell((SKBaseModal)game.skDataHolder.GetRoomDataInfoForEntity("oc4", "o2"));
		long intel = session.intel;
		Camera.main.transform.position = new Vector3(75, -45, -300);
		cell.BuyButtonClick();
		RoomModel room = session.gameSession.inactiveMissionBase.roomsList[2];
		Assert.Equal(("o2", new Vector3(2, -2, 0), false), (room.objectCode, room.gridPosition, room.isPurchased));
		TestGame.Frames(2);
		Assert.True(layout.baseBuilder_optionController.ObjectSave.activeSelf);
		Assert.Equal(new[] { Direction.Left, Direction.Right }, room.wallsList.ConvertAll(w => w.direction));

		layout.baseBuilder_optionController.ObjectSaveClick();
		Assert.True(room.isPurchased);
		Assert.Equal(intel - 100, session.intel);
		Assert.Null(layout.lastEditedObject);
	}

	// Job 29: the security room takes no computer: bought with it tapped, the computer is left outside the rooms and can't be confirmed.
	[Fact]
	public void BoughtComputerIsNotPlacedInTheSecurityRoom()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomLayoutHandler layout = EditBase(game);
		StoreItem cell = StoreCell((SKBaseModal)game.skDataHolder.GetRoomDataInfoForEntity("oc6", "o13"));
		long intel = session.intel;
		Tap(layout.gridSystem.items[1]);
		cell.BuyButtonClick();
		TestGame.Frames(2);
		GridItem outside = layout.transform.Find("FreeFlow").GetComponentInChildren<GridItem>();
		Assert.Equal("o13", outside.gridItemModel.objectCode);
		Assert.Empty(session.gameSession.inactiveMissionBase.roomsList[1].roomPropsList);
		layout.baseBuilder_optionController.ObjectSaveClick();
		Assert.False(outside.gridItemModel.isPurchased);
		Assert.Equal(intel, session.intel);
	}

	// Job 30: a room dragged to a free cell moves there in the edited base, walled again; dropped onto another room it goes back.
	[Fact]
	public void DraggedRoomMovesToAFreeCellAndBackFromAnOccupiedOne()
	{
		GameManager game = TestGame.Launch();
		RoomModel room = new RoomModel { categoryCode = "oc4", objectCode = "o2", assetName = "Room_1x1", ID = 5, gridPosition = new Vector3(2, -2, 0), isPurchased = true };
		game.gameSessionHandler.gameSession.inactiveMissionBase.roomsList.Add(room);
		RoomLayoutHandler layout = EditBase(game);
		GridItem item = layout.gridSystem.items[2];
		Drag(item, new Vector2(45, -75));
		Assert.Equal(new Vector3(1, -3, 0), room.gridPosition);
		Assert.Equal(new Vector3(30, -90, 0), item.transform.position);
		Assert.Equal(2, item.GetComponent<PartitionHandler>().wallParent_Transform.childCount);
		Assert.True(layout.baseDistorted);

		Drag(item, new Vector2(135, -45));
		Assert.Equal(new Vector3(1, -3, 0), room.gridPosition);
	}

	// Jobs 30, 31: a room removed in edit mode takes with it every two-stop elevator saved with a stop in it.
	[Fact]
	public void RemovedRoomTakesEveryElevatorThatStoppedInIt()
	{
		GameManager game = TestGame.Launch();
		MissionBaseModel edited = game.gameSessionHandler.gameSession.inactiveMissionBase;
		RoomModel room = new RoomModel { categoryCode = "oc4", objectCode = "o2", assetName = "Room_1x1", ID = 5, gridPosition = new Vector3(2, -2, 0), isPurchased = true };
		edited.roomsList.Add(room);
		RoomLayoutHandler layout = EditBase(game);
		for (int i = 0; i < 2; i++)
		{
			List<StopModel> stops = new List<StopModel> { new StopModel { objectCode = "o15", parentGridPosition = room.gridPosition }, new StopModel { objectCode = "o15", parentGridPosition = edited.roomsList[0].gridPosition } };
			edited.elevators.Add(new ElevatorModel { elevatorID = i + 1, stops = stops });
		}
		Tap(layout.gridSystem.items[2]);
		layout.baseBuilder_optionController.ObjectRemoveClick();
		Assert.DoesNotContain(room, edited.roomsList);
		Assert.Empty(edited.elevators);
	}

	// Jobs 30, 33: a computer removed from its room goes to the inventory tray; dragged from the tray with a room tapped, it is
	// placed there again with its ID and level, free, and leaves the inventory.
	[Fact]
	public void RemovedPropGoesToTheInventoryAndComesBackFromItFree()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		List<RoomPropModel> props = session.gameSession.inactiveMissionBase.roomsList[0].roomPropsList;
		props.Add(new RoomPropModel { categoryCode = "oc6", objectCode = "o13", assetName = "Computer", ID = 7, objectLevel = 2, isPurchased = true, gridPosition = new Vector3(10, 0, 0) });
		RoomLayoutHandler layout = EditBase(game);
		Tap(layout.gridSystem.items[0].GetComponent<PartitionHandler>().gridSystem_RoomBase.items[0]);
		layout.baseBuilder_optionController.ObjectRemoveClick();
		Assert.Empty(props);
		InventoryModel stored = Assert.Single(session.gameSession.inventory);
		Assert.Equal(("o13", 7L, 2, 1), (stored.objectCode, stored.ID, stored.objectLevel, stored.count));
		StoreItem trayItem = layout.baseBuilder_optionController.InventoryPanel.GetComponentInChildren<StoreItem>();
		Assert.Equal("1", trayItem.inventoryCount.text);

		long intel = session.intel;
		Tap(layout.gridSystem.items[0]);
		TestGame.Frames(1);
		trayItem.OnBeginDrag(new PointerEventData(null) { position = new Vector2(900, 100) });
		trayItem.OnDrag(new PointerEventData(null) { position = new Vector2(900, 400) });
		TestGame.Frames(2);
		RoomPropModel placed = Assert.Single(props);
		Assert.Equal(("o13", 7L, 2, true), (placed.objectCode, placed.ID, placed.objectLevel, placed.isPurchased));
		Assert.Empty(session.gameSession.inventory);
		Assert.Equal(intel, session.intel);
		Assert.True(trayItem == null);
	}

	// Jobs 29, 30, 33, 36: a sentry gun bought with a room tapped is placed there, unpaid until confirmed; tapped again it turns
	// with the rotate button, its upgrade button opens the upgrade that pays intel, and removed it goes to the inventory tray.
	[Fact]
	public void BoughtSentryGunTurnsUpgradesAndGoesToTheInventory()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomLayoutHandler layout = EditBase(game);
		BaseBuilderOptionsController options = layout.baseBuilder_optionController;
		TestGame.Prefab<UpgradeScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/ResourceUpdateScreen");
		session.intel = 1600;
		Tap(layout.gridSystem.items[0]);
		StoreCell((SKBaseModal)game.skDataHolder.GetRoomDataInfoForEntity("oc5", "o10")).BuyButtonClick();
		TestGame.Frames(2);
		List<RoomPropModel> props = session.gameSession.inactiveMissionBase.roomsList[0].roomPropsList;
		RoomPropModel gun = Assert.Single(props);
		Assert.Equal(("o10", false), (gun.objectCode, gun.isPurchased));
		Assert.True(options.ObjectSave.activeSelf);
		options.ObjectSaveClick();
		Assert.True(gun.isPurchased);
		Assert.Equal(1000, session.intel);

		GridItem item = layout.gridSystem.items[0].GetComponent<PartitionHandler>().gridSystem_RoomBase.items[0];
		Tap(item);
		options.RotateButtonClick();
		Assert.Equal(-1, item.transform.localScale.x);
		session.gameSession.missionbase.roomsList.Find(r => r.objectCode == "o1").objectLevel = 2;
		ObjectUpgrade(layout).UpgradeButtonClick();
		Assert.Equal(400, session.intel);
		Assert.True(gun.upgradeTimeStamp > 0);

		Tap(item);
		options.ObjectRemoveClick();
		Assert.Empty(props);
		Assert.Equal("o10", Assert.Single(session.gameSession.inventory).objectCode);
	}

	// Job 29: each sentry gun of a room loaded with two takes its own ID.
	[Fact]
	public void EachLoadedSentryGunTakesItsOwnId()
	{
		GameManager game = TestGame.Launch();
		List<RoomPropModel> props = game.gameSessionHandler.gameSession.inactiveMissionBase.roomsList[0].roomPropsList;
		for (int i = 0; i < 2; i++)
			props.Add(new RoomPropModel { categoryCode = "oc5", objectCode = "o10", assetName = "SentryGun", ID = 7 + i, objectLevel = 1, isPurchased = true, gridPosition = new Vector3(2 + 10 * i, 0, 0) });
		RoomLayoutHandler layout = EditBase(game);
		SentryGun[] guns = layout.gridSystem.items[0].GetComponentsInChildren<SentryGun>();
		Assert.Equal(new long[] { 7, 8 }, Array.ConvertAll(guns, gun => gun.sentryId));
	}

	// Job 31: a balcony bought for a tapped two-floor room goes on a free side of its upper floor and is saved with the room; the
	// next takes the other side; with both taken, another is refused.
	[Fact]
	public void BalconiesTakeTheFreeSidesOfAnUpperFloor()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomModel room = new RoomModel { categoryCode = "oc4", objectCode = "o5", assetName = "Room_2x2", ID = 5, gridPosition = new Vector3(1, -3, 0), isPurchased = true };
		session.gameSession.inactiveMissionBase.roomsList.Add(room);
		RoomLayoutHandler layout = EditBase(game);
		StoreItem cell = StoreCell((SKBaseModal)game.skDataHolder.GetRoomDataInfoForEntity("oc7", "o24"));
		long intel = session.intel;
		for (int i = 0; i < 2; i++)
		{
			Tap(layout.gridSystem.items[2]);
			cell.BuyButtonClick();
			TestGame.Frames(2);
			layout.baseBuilder_optionController.ObjectSaveClick();
		}
		Assert.Equal(new[] { (Direction.Left, 1, true), (Direction.Right, 1, true) }, room.balconyList.ConvertAll(b => (b.direction, b.floorNumber, b.isPurchased)));
		Assert.Equal(intel - 200, session.intel);

		Tap(layout.gridSystem.items[2]);
		cell.BuyButtonClick();
		TestGame.Frames(2);
		Assert.Equal(LocalizationManager.Instance.GetText("cantPlaceBalconies").ToUpper(), CloseAlert(game));
		Assert.Equal(2, room.balconyList.Count);
	}

	// Job 32: in view mode a tapped room shows the colour palette; a colour repaints the room with that theme's mesh and keeps the
	// theme in the saved and the edited base.
	[Fact]
	public void ChosenColourRepaintsTheRoomInBothBases()
	{
		GameManager game = TestGame.Launch();
		GameSession saved = game.gameSessionHandler.gameSession;
		saved.chamberThemeNumber = 4;
		RoomLayoutHandler layout = OpenBase(game);
		GridItem entry = layout.gridSystem.items[0];
		Assert.True(TestGame.Until(() => entry.transform.Find("SM_KB2_Room_1X2_LVL4") != null, 40));
		ViewTap(entry);
		Assert.True(MainCanvas.MainCanvasInstance.transform.Find("UpgradePanel/Colorpallette").gameObject.activeSelf);

		layout.baseBuilder_optionController.ChamberColorOptions(2);
		TestGame.Frames(1);
		Assert.NotNull(entry.transform.Find("SM_KB2_Room_1X2_LVL2"));
		Assert.Null(entry.transform.Find("SM_KB2_Room_1X2_LVL4"));
		Assert.Equal((2, 2), (saved.missionbase.roomsList[0].themeIndex, saved.inactiveMissionBase.roomsList[0].themeIndex));
		Assert.Equal(new[] { false, true, false, false }, Array.ConvertAll(layout.baseBuilder_optionController.chamberGlowItems, glow => glow.activeSelf));
	}

	// Job 37: the security room's upgrade, opened from its panel in view mode, is refused (silently) above the player level's limit
	// and (with an alert) without its intel; then it pays, raises the room's level in both bases, swaps in the next computer and
	// raises the intel cap; when its progress bar ends the session is saved and the screen closes.
	[Fact]
	public void SecurityRoomUpgradeIsHeldToTheLimitAndIntelThenPaysAndSwapsTheComputer()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomLayoutHandler layout = OpenBase(game);
		UpgradeSecurityScreen prefab = PlayerLoopHost.NewPrefab("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/SecurityRoomUpdateScreen").AddComponent<UpgradeSecurityScreen>();
		prefab.maxStorage = Child(prefab.transform, "Stats/Storage/Value", typeof(Text)).GetComponent<Text>();
		prefab.intelGenerationRate = Child(prefab.transform, "Stats/Rate/Value", typeof(Text)).GetComponent<Text>();
		prefab.upgradeFiller = Child(prefab.transform, "Progress/Bar/Filler", typeof(Image)).GetComponent<Image>();
		TestGame.Wire(prefab);
		GridItem securityRoom = layout.gridSystem.items[1];
		ViewTap(securityRoom);
		session.intel = 5000;
		UpgradeSecurityScreen screen = OpenUpgrade<UpgradeSecurityScreen>();
		screen.UpgradeButtonClick();
		Assert.Null(game.uiManager.AlertControllerInstance.CurrentAlert);
		Assert.Equal(5000, session.intel);

		session.level = 2;
		session.intel = 600;
		screen = OpenUpgrade<UpgradeSecurityScreen>();
		Assert.Equal("2", screen.levelText.text);
		screen.UpgradeButtonClick();
		Assert.Equal(TestGame.Text("moreIntel", 400), CloseAlert(game));
		Assert.Equal(600, session.intel);
		Assert.Equal(1, securityRoom.gridItemModel.objectLevel);

		session.intel = 1500;
		long cap = session.totalIntelStorage;
		screen.UpgradeButtonClick();
		Assert.Equal(500, session.intel);
		Assert.Equal(cap + 5000, session.totalIntelStorage);
		Assert.Equal((2, 2), (session.gameSession.missionbase.roomsList[1].objectLevel, session.gameSession.inactiveMissionBase.roomsList[1].objectLevel));
		TestGame.Frames(1);
		Assert.Equal("SM_SecurityRoomComputer_LVL2(Clone)", securityRoom.GetComponent<PartitionHandler>().securityRoomComputer.name);
		Assert.Single(securityRoom.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("SM_SecurityRoomComputer"));
		Assert.True(TestGame.Until(() => screen == null, 120));
		Assert.Equal(2, MissionBaseModel.LoadFromFile(false).roomsList[1].objectLevel);
	}

	// Job 38: a damaged sentry gun's repair button opens its repair for its repair intel; repair-all pays once for every damaged
	// defence in the base.
	[Fact]
	public void RepairCostsIntelAndRepairAllCoversEveryDamagedDefence()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		session.gameSession.missionbase.roomsList[0].roomPropsList.Add(new RoomPropModel { categoryCode = "oc5", objectCode = "o10", assetName = "SentryGun", ID = 8, isPurchased = true, isDamaged = true });
		RoomLayoutHandler layout = OpenBase(game);
		TestGame.Prefab<RepairScreen>("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/RepairScreen");
		GridItem entry = layout.gridSystem.items[0];
		// The entry room's props, held on the room where the repair screen looks for them.
		PropsLayoutHandler roomProps = entry.gameObject.AddComponent<PropsLayoutHandler>();
		roomProps.enabled = false;
		roomProps.gridSystem = entry.GetComponent<PartitionHandler>().gridSystem_RoomBase;
		SentryGun sentryGun = entry.GetComponentInChildren<SentryGun>();
		GridItemModel gun = sentryGun.GetComponentInParent<GridItem>().gridItemModel;
		RoomPropModel camera = AddProp(session, "oc5", "o9", "CCCamera", 9);
		Place(layout, camera);
		sentryGun.RepairButtonClick(null);
		RepairScreen screen = MainCanvas.MainCanvasInstance.GetComponentInChildren<RepairScreen>();
		session.intel = 50;
		screen.RepairButtonClick();
		Assert.Equal(TestGame.Text("moreIntel", 10), CloseAlert(game));
		Assert.True(gun.isDamaged);
		Assert.Equal(50, session.intel);
		session.intel = 100;
		screen.RepairButtonClick();
		Assert.False(gun.isDamaged);
		Assert.Equal(40, session.intel);
		Assert.True(TestGame.Until(() => screen == null, 2));

		gun.isDamaged = camera.isDamaged = true;
		sentryGun.RepairButtonClick(null);
		screen = MainCanvas.MainCanvasInstance.GetComponentInChildren<RepairScreen>();
		session.intel = 80;
		screen.RepairAllButtonClick();
		Assert.Equal(TestGame.Text("moreIntel", 10), CloseAlert(game));
		Assert.True(gun.isDamaged && camera.isDamaged);
		session.intel = 100;
		screen.RepairAllButtonClick();
		Assert.False(gun.isDamaged || camera.isDamaged);
		Assert.Equal(10, session.intel);
	}

	// Job 39: a computer's intel is collected into the player's storage up to the cap; what does not fit stays on the computer.
	[Fact]
	public void CollectedIntelFillsStorageAndTheOverflowStaysOnTheComputer()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		// A computer of the saved base with two hours of generation waiting, shown with its intel bubble in view mode.
		RoomPropModel computer = new RoomPropModel { categoryCode = "oc6", objectCode = "o13", assetName = "Computer", ID = 10, isPurchased = true, timestamp = ServerTimer.Instance.ServerTimeStamp - 7200 };
		session.gameSession.missionbase.roomsList[0].roomPropsList.Add(computer);
		GridItem item = OpenBase(game).gridSystem.items[0].GetComponent<PartitionHandler>().gridSystem_RoomBase.items[0];
		Assert.Equal(200, item.generatedIntel);
		session.intel = session.totalIntelStorage - 100;
		item.txtNormalIntelText.transform.parent.GetComponent<Clickable>().PerformClickAction();
		Assert.Equal(session.totalIntelStorage, session.intel);
		Assert.Equal(100, computer.previouslyRemainedIntel);
		Assert.Equal(100, item.generatedIntel);
		Assert.True(ServerTimer.Instance.ServerTimeStamp - computer.timestamp < 5);
	}

	// Job 40: the store prices each copy of a room higher, refuses a buy the intel does not cover, and locks at the level's count;
	// an item no level allows shows the limit reached; premium generators are priced in badges.
	[Fact]
	public void StorePricesEachCopyHigherRefusesUnaffordableBuysAndLocksAtTheCount()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		EditBase(game);
		SKBaseModal room = (SKBaseModal)game.skDataHolder.GetRoomDataInfoForEntity("oc4", "o3");
		StoreItem cell = StoreCell(room);
		Assert.Equal("200", cell.costLabel.text);
		Assert.Equal(TestGame.Text("itemsAvailable", string.Empty) + 2, cell.itemsLeftText.text);

		List<RoomModel> rooms = session.gameSession.inactiveMissionBase.roomsList;
		rooms.Add(new RoomModel { categoryCode = "oc4", objectCode = "o3", assetName = room.prefabName, ID = 11, isPurchased = true });
		cell.Init(room);
		Assert.Equal("400", cell.costLabel.text);
		Assert.Equal(TestGame.Text("itemsAvailable", string.Empty) + 1, cell.itemsLeftText.text);
		session.intel = 300;
		cell.BuyButtonClick();
		Assert.Equal(TestGame.Text("getMissingIntel", 100), CloseAlert(game));
		Assert.Equal(3, rooms.Count);
		Assert.Equal(300, session.intel);

		rooms.Add(new RoomModel { categoryCode = "oc4", objectCode = "o3", assetName = room.prefabName, ID = 12, isPurchased = true });
		cell.Init(room);
		Assert.False(cell.buyButton.gameObject.activeSelf);
		Assert.True(cell.lockPanel.activeSelf);
		Assert.Equal(TestGame.Text("unlocksAtLevel", 2), cell.unlocksAtText.text);

		StoreItem guard = StoreCell(game.skDataHolder.GetRoomDataInfoForEntity("oc9", "o99"));
		Assert.Equal(TestGame.Text("max"), guard.unlocksAtText.text);
		Assert.Equal("MAXIMUM LIMIT REACHED", guard.costLabel.text);

		// From security room level 2 a premium computer is sold for badges, and refused without them.
		session.gameSession.missionbase.roomsList.Find(r => r.objectCode == "o1").objectLevel = 2;
		StoreItem premium = StoreCell((SKBaseModal)game.skDataHolder.GetRoomDataInfoForEntity("oc6", "o143"));
		Assert.Equal("50", premium.costLabel.text);
		session.badges = 30;
		premium.BuyButtonClick();
		Assert.Equal(TestGame.Text("getMissingbadges", 20), CloseAlert(game));
		Assert.Equal(30, session.badges);
	}

	// Jobs 34, 27: saving commits the edited base, recomputes intel storage from the security room and servers, keeps both and the intel
	// spent in edit mode over a relaunch, and uploads the base.
	[Fact]
	public void SavingCommitsTheEditedBaseRecomputesStorageAndUploadsIt()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomPropModel server = AddProp(session, "oc6", "o14", "Server", 77);
		server.objectLevel = 2;
		RoomLayoutHandler layout = EditBase(game);
		Assert.DoesNotContain(session.gameSession.missionbase.roomsList[0].roomPropsList, p => p.ID == 77);
		Camera.main.transform.position = new Vector3(75, -45, -300);
		StoreCell((SKBaseModal)game.skDataHolder.GetRoomDataInfoForEntity("oc4", "o2")).BuyButtonClick();
		TestGame.Frames(2);
		layout.baseBuilder_optionController.ObjectSaveClick();
		long intel = session.intel;

		// The Save button's path check finds the rooms' doors by ray (none here), so it refuses; what it runs past the check commits.
		layout.baseBuilder_optionController.SaveClick();
		Assert.Equal(TestGame.Text("mustHaveValiConnections"), CloseAlert(game));
		Assert.DoesNotContain(session.gameSession.missionbase.roomsList[0].roomPropsList, p => p.ID == 77);
		layout.baseBuilder_optionController.MoveToSpectateMode();
		Assert.Contains(session.gameSession.missionbase.roomsList[0].roomPropsList, p => p.ID == 77);
		Assert.True(layout.gestureRecogniser.spectate);
		Assert.Contains(MissionBaseModel.LoadFromFile(true).roomsList[0].roomPropsList, p => p.ID == 77);
		Assert.Equal(5000 + 10000, session.totalIntelStorage);

		// Relaunched on this device, the game keeps the intel spent in edit mode and the storage worked out at the save.
		game = TestGame.Launch(newDevice: false);
		session = game.gameSessionHandler;
		Assert.Equal((intel, 15000L), (session.intel, session.totalIntelStorage));
		string zip = Path.Combine(TestGame.Server.DataDir, "sessions", game.skApiHandler.Username + ".zip");
		DateTime uploaded = File.GetLastWriteTimeUtc(zip);
		session.SaveAndUploadSession(true);
		Assert.True(TestGame.Until(() => File.GetLastWriteTimeUtc(zip) > uploaded));
		using (ZipArchive archive = ZipFile.OpenRead(zip))
		using (StreamReader reader = new StreamReader(archive.GetEntry("BaseSession1.json").Open()))
			Assert.Contains("\"ID\":77", reader.ReadToEnd().Replace(" ", string.Empty));
	}

	// Jobs 34, 36 (base save/load, MissionBaseModel): written encrypted and read back whole, plain JSON read as is, a broken save reset.
	[Fact]
	public void BaseFileRoundTripsEncryptedReadsPlainJsonAndReplacesABrokenSave()
	{
		TestGame.Launch();
		MissionBaseModel edited = MissionBaseModel.LoadFromFile(false);
		edited.roomsList[0].roomPropsList.Add(new RoomPropModel { categoryCode = "oc6", objectCode = "o13", ID = 5, objectLevel = 3, timestamp = 1700000000, gridPosition = new Vector3(2, 1, 0) });
		ElevatorModel lift = new ElevatorModel { elevatorID = 4, elementType = ElementType.Lift };
		lift.stops.Add(new StopModel { objectCode = "o15", elevatorNumber = 4, blockNumber = 1, parentGridPosition = new Vector3(4, -2, 0) });
		edited.elevators.Add(lift);
		edited.enemies.Add(new EnemyModel { categoryCode = "oc9", objectCode = "o17", ID = 6, direction = Direction.Left, parentGridPosition = new Vector3(120, -60, 0) });
		string path = Path.Combine(Utility.DataPathWithDirectory("ServerDB"), "InactiveBase1.json");

		MissionBaseModel.SaveToFile(edited, false);
		Assert.DoesNotContain("roomsList", File.ReadAllText(path));
		AssertSameBase(edited, MissionBaseModel.LoadFromFile(false));

		JSON plain = edited;
		File.WriteAllText(path, plain.serialized);
		AssertSameBase(edited, MissionBaseModel.LoadFromFile(false));

		File.WriteAllText(path, "{}");
		MissionBaseModel restored = MissionBaseModel.LoadFromFile(false);
		Assert.Equal(new long[] { -1, -2 }, restored.roomsList.ConvertAll(r => r.ID));
		Assert.Empty(restored.roomsList[0].roomPropsList);
	}

	static void AssertSameBase(MissionBaseModel expected, MissionBaseModel actual)
	{
		Assert.Equal(expected.roomsList.ConvertAll(r => r.objectCode + r.ID + r.gridPosition), actual.roomsList.ConvertAll(r => r.objectCode + r.ID + r.gridPosition));
		RoomPropModel prop = actual.roomsList[0].roomPropsList[0];
		Assert.Equal((5L, 3, 1700000000L, new Vector3(2, 1, 0)), (prop.ID, prop.objectLevel, prop.timestamp, prop.gridPosition));
		StopModel stop = actual.elevators[0].stops[0];
		Assert.Equal((4, ElementType.Lift, 4, 1, new Vector3(4, -2, 0)), (actual.elevators[0].elevatorID, actual.elevators[0].elementType, stop.elevatorNumber, stop.blockNumber, stop.parentGridPosition));
		EnemyModel enemy = actual.enemies[0];
		Assert.Equal((6L, Direction.Left, new Vector3(120, -60, 0)), (enemy.ID, enemy.direction, enemy.parentGridPosition));
	}

	// Jobs 29-31 (grid validation, GridSystem): props on one layer may not overlap (edges may touch); across layers the overlap table rules.
	[Theory]
	[InlineData("o13", 0, 0, "o10", 0, 2, true)]
	[InlineData("o13", 0, 0, "o10", 0, 4, false)]
	[InlineData("o15", -1, 0, "o13", 0, 2, true)]
	[InlineData("o14", 0, 0, "o15", -1, 2, true)]
	[InlineData("o15", -1, 0, "o10", 0, 2, false)]
	[InlineData("o10", 0, 0, "o15", -1, 2, false)]
	[InlineData("o11", 0, 0, "o10", -1, 2, true)]
	[InlineData("o10", 0, 0, "o196", -1, 2, true)]
	[InlineData("o14", 0, 4, "o25", -1, 6, true)]
	[InlineData("o14", 0, 12, "o25", -1, 14, false)]
	public void PropsOverlapOnlyWhereTheGridRulesForbidIt(string code, int depth, int cell, string otherCode, int otherDepth, int otherCell, bool overlapping)
	{
		TestGame.Restart();
		BoxCollider2D room = new GameObject("RoomBase").AddComponent<BoxCollider2D>();
		room.size = new Vector2(30, 30);
		room.offset = room.size * 0.5f;
		GridSystem grid = room.gameObject.AddComponent<GridSystem>();
		grid.numCellsX = grid.numCellsY = 30;
		grid.SetGridSystemBounds();
		GridItem prop = Prop(grid, code, depth, cell);
		Prop(grid, otherCode, otherDepth, otherCell);
		Assert.Equal(overlapping, (bool)prop.IsOverlapping);
	}

	// A prop as the prop prefabs hold it (a four-cell collider from its corner), at a cell of the room's grid and a drawing depth.
	static GridItem Prop(GridSystem grid, string code, int depth, int cell)
	{
		GameObject go = new GameObject(code);
		go.transform.SetParent(grid.transform, false);
		go.transform.position = new Vector3(0, 0, depth);
		BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(4, 4);
		collider.offset = collider.size * 0.5f;
		GridItem item = go.AddComponent<GridItem>();
		item.numCellsX = item.numCellsY = 4;
		item.gridItemModel = new RoomPropModel { objectCode = code };
		item.xCell = cell;
		item.SetItemPosition();
		grid.AddGridItem(item);
		return item;
	}

	// The BaseBuilder scene as its scene file holds it (camera, lift and staircase controller, main canvas with the base UI) and the
	// prefabs the base builder instantiates, each with only what the game's code reads on it; the game's own loader then brings in
	// the mission base, which resumes the saved base. The player here is past the base tutorial.
	static RoomLayoutHandler OpenBase(GameManager game)
	{
		TestGame.Scene("LevelMapScene");
		game.gameSessionHandler.gameSession.BBCompletedStage = GameSession.BaseBuilderStages.StageII;
		game.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
		TestGame.Scene("BaseBuilder");
		Prefabs();
		new GameObject("LiftAndStaircase").AddComponent<ElevatorStaircaseController>();
		new GameObject("EventSystem", typeof(EventSystem));
		new GameObject("Main Camera", typeof(Camera), typeof(CameraFollowAndZoom), typeof(GestureRecogniser)) { tag = "MainCamera" };
		GameObject root = new GameObject("MainCanvas", typeof(Canvas));
		root.SetActive(false);
		MainCanvas canvas = root.AddComponent<MainCanvas>();
		HudView hud = TestGame.Built<HudView>("HudView", root.transform, null, typeof(RectTransform));
		hud.intelAnim.AddComponent<Animator>();
		canvas.hudView = hud.gameObject;
		BaseBuilderUIHandler ui = canvas.baseBuilderUiHandler = root.AddComponent<BaseBuilderUIHandler>();
		ui.tutorialController = TestGame.Built<BaseBuilderTutorialController>("Tutorial", root.transform);
		BaseBuilderOptionsController options = TestGame.Built<BaseBuilderOptionsController>("BaseBuilderOptions", root.transform);
		options.selectedObjectNameText.gameObject.AddComponent<Animator>();
		options.CollectIntel.AddComponent<Button>();
		options.chamberGlowItems = new GameObject[4];
		for (int i = 0; i < 4; i++)
			options.chamberGlowItems[i] = Child(Child(options.transform, "Colour" + i, typeof(Image)).transform, "Glow");
		ui.baseBuildeMenu = options.gameObject;
		options.gameObject.SetActive(false);
		options.InventoryPanel = Child(options.transform, "InventoryBottom", typeof(ScrollRect));
		Child(options.InventoryPanel.transform, "Viewport/content", typeof(InventoryPopulator));
		MainMenuHandler menu = TestGame.Built<MainMenuHandler>("MainMenu", root.transform);
		ui.mainMenu = menu.gameObject;
		menu.scrollMenu.AddComponent<HorizontalLayoutGroup>();
		menu.menuItemName.gameObject.AddComponent<Animator>();
		menu.baseItem = TestGame.Built<ScrollMenuItem>("Base", menu.scrollMenu.transform, null, typeof(LayoutElement));
		menu.baseItem.stars = null;
		menu.menuItems = new List<ScrollMenuItem> { menu.baseItem };
		Transform upgradePanel = Child(root.transform, "UpgradePanel/Colorpallette").transform.parent;
		ui.spectateModeUpgradePanel = (RectTransform)Child(upgradePanel, "SpectatePanel", typeof(RectTransform)).transform;
		foreach (string part in new[] { "Info", "Upgrade", "Repair", "RoomName" })
			Child(ui.spectateModeUpgradePanel, part, typeof(RectTransform));
		Child(ui.spectateModeUpgradePanel, "RoomName/name", typeof(Text));
		TestGame.Wire(ui);
		root.SetActive(true);
		new GameObject("BaseBuilderLoader").AddComponent<BaseBuilderLoader>();
		RoomLayoutHandler layout = BaseBuilderLoader.Instance.roomLayoutHandler = GameObject.Find("MissionBase").GetComponent<RoomLayoutHandler>();
		Assert.True(TestGame.Until(() => layout.gridSystem != null && layout.gridSystem.items.Count == 2 && game.gameSessionHandler.gameSession.offersShown.Length > 0));
		return layout;
	}

	// The prefabs of the mission base, its rooms and what they instantiate.
	static void Prefabs()
	{
		GameObject missionBase = Prefab("MissionBase", typeof(BoxCollider2D), typeof(GridSystem), typeof(RoomLayoutHandler), typeof(PathValidatorAI));
		GridSystem grid = missionBase.GetComponent<GridSystem>();
		grid.numCellsX = grid.numCellsY = 10;
		missionBase.GetComponent<BoxCollider2D>().offset = new Vector2(150, -150);
		missionBase.GetComponent<RoomLayoutHandler>().TopObject = Child(missionBase.transform, "TopObject");
		foreach (string shop in new[] { "SM_Tailorshops", "SM_Tailorshop_05" })
			Child(missionBase.transform, "TopParent/SM_Street02/" + shop, typeof(MeshRenderer));
		GameObject freeFlow = Child(missionBase.transform, "FreeFlow", typeof(BoxCollider2D), typeof(GridSystem), typeof(PropsLayoutHandler));
		freeFlow.GetComponent<GridSystem>().numCellsX = freeFlow.GetComponent<GridSystem>().numCellsY = 300;
		freeFlow.GetComponent<BoxCollider2D>().size = new Vector2(300, 300);
		freeFlow.GetComponent<BoxCollider2D>().offset = new Vector2(150, -150);
		Prefab("GridLayout", typeof(GridRenderer));
		Child(PropPrefab("Computer", "Computer/Normal/SM_Computer_LVL").transform, "CMP_SecuritySystem", typeof(SecurityRoom));
		Child(PropPrefab("Server", "Servers/Normal/SM_Server_LVL").transform, "CMP_SecuritySystem", typeof(SecurityRoom));
		// The sentry gun: its turret two levels down, with the ranges, repair button and effects it finds about it.
		GameObject sentryGun = PropPrefab("SentryGun", "SentryGun/Normal/SM_SentryGun_LVL0");
		foreach (string range in new[] { "LeftRange", "RightRange" })
			Child(sentryGun.transform, range, typeof(SpriteRenderer));
		Child(sentryGun.transform, "RepairPanel");
		Child(sentryGun.transform, "FX_Repairing");
		Child(sentryGun.transform, "Rotatable/FX_SentryGunExplosion");
		sentryGun.AddComponent<MeshFilter>();
		foreach (string side in new[] { "Left", "Right" })
			PlayerLoopHost.NewPrefab("Mesh/BaseBuilder/CL_SZ_SentryGun-Grid" + side).AddComponent<MeshFilter>();
		TestGame.Wire(Child(sentryGun.transform, "Rotatable/Turret").AddComponent<SentryGun>());
		Prefab("Props/UpgradeMesh/SentryGun/Destroyed/SM_SentryGun_D_LVL01");
		GameObject balcony = Prefab("Props/Balcony", typeof(BoxCollider2D), typeof(GridItem), typeof(CustomDragHandler), typeof(PropMobility), typeof(Balcony), typeof(PropRules));
		balcony.GetComponent<GridItem>().numCellsX = 10;
		balcony.GetComponent<GridItem>().numCellsY = 30;
		balcony.GetComponent<BoxCollider2D>().size = new Vector2(10, 30);
		balcony.GetComponent<BoxCollider2D>().offset = new Vector2(5, 15);
		Child(balcony.transform, "Highlight", typeof(MeshRenderer));
		Child(balcony.transform, "Arrows");
		Child(balcony.transform, "Balcony");
		GameObject arrows = Prefab("Arrows");
		foreach (string arrow in new[] { "Left", "Right", "Top", "Bottom" })
			Child(arrows.transform, arrow);
		TestGame.Prefab<StoreItem>("Prefabs/BaseBuilder/UIElements/InventoryMenuItem");
		PlayerLoopHost.NewPrefab("Prefabs/Effects/Intel_Collection").AddComponent<RectTransform>();
		Prefab("RoomBase", typeof(BoxCollider2D), typeof(GridSystem), typeof(PropsLayoutHandler));
		GameObject editor = Prefab("EditorObjects");
		foreach (string arrow in new[] { "Left", "Right", "Top", "Bottom" })
			Child(editor.transform, "Arrows/" + arrow);
		Prefab("ChamberSlot");
		Prefab("Tutorial_Hand");
		BaseLoadingAnim doors = PlayerLoopHost.NewPrefab("Prefabs/DevPrefabs/EditorLoadingAnimation").AddComponent<BaseLoadingAnim>();
		doors.animContainer = Child(doors.transform, "Container", typeof(Animator));
		doors.anim = doors.animContainer.GetComponent<Animator>();
		Room("Room_1x2", 2, 1);
		Room("Room_1x1", 1, 1);
		Room("Room_2x2", 2, 2);
		GameObject securityRoom = Room("SecurityRoom", 3, 2);
		for (int i = 1; i <= 8; i++)
		{
			Child(securityRoom.transform, "SM_SecurityRoom_LVL" + i);
			Prefab("SecurityRoomComputers/SM_SecurityRoomComputer_LVL" + i);
			Prefab("UpgradeMesh/1X2EX/SM_KB2_1X2_Room_EX_LVL" + i);
			Prefab("UpgradeMesh/1X1/SM_KB2_Room_1X1_LVL" + i);
			Prefab("UpgradeMesh/2X2/SM_KB2_Room_2X2_LVL" + i);
		}
		foreach (string wall in new[] { "CL_SZ_KB2_Wall", "CL_SZ_KB2_WallDoor", "CL_SZ_KB2_GlassWall" })
		{
			GameObject prefab = Prefab(wall, typeof(MeshRenderer));
			for (int i = 1; i <= 8; i++)
				Child(prefab.transform, "SM_KB2_" + i);
		}
	}

	// A room prefab: a collider over its cells from its corner, the highlight, arrows and frame its scripts find, a parent for walls.
	static GameObject Room(string asset, int columns, int rows)
	{
		GameObject room = Prefab(asset, typeof(BoxCollider2D), typeof(GridItem), typeof(CustomDragHandler), typeof(PartitionHandler));
		BoxCollider2D box = room.GetComponent<BoxCollider2D>();
		box.size = new Vector2(30 * columns, 30 * rows);
		box.offset = box.size * 0.5f;
		room.GetComponent<GridItem>().numCellsX = columns;
		room.GetComponent<GridItem>().numCellsY = rows;
		Child(room.transform, "Highlight", typeof(MeshRenderer));
		Child(room.transform, "Arrows");
		foreach (string part in new[] { "Strip0", "Strip1", "Strip2", "Strip3" })
			Child(room.transform, "SZ_frame/" + part, typeof(SpriteRenderer));
		Child(room.transform, "SZ_frame/Intel_Green");
		Child(room.transform, "SZ_frame/Intel_Red");
		Child(room.transform, "WallsParent");
		return room;
	}

	// A prop prefab: a collider over four cells from its corner, its intel bubble, arrows and highlight; with the level meshes the
	// game puts on it, each with its upgrade effects and timer.
	static GameObject PropPrefab(string asset, string mesh)
	{
		GameObject prop = Prefab("Props/" + asset, typeof(BoxCollider2D), typeof(GridItem), typeof(CustomDragHandler));
		prop.tag = "Prop";
		prop.GetComponent<BoxCollider2D>().size = new Vector2(4, 4);
		prop.GetComponent<BoxCollider2D>().offset = new Vector2(2, 2);
		GridItem item = prop.GetComponent<GridItem>();
		item.numCellsX = item.numCellsY = 4;
		Child(prop.transform, "Highlight", typeof(MeshRenderer));
		item.txtNormalIntelText = Child(prop.transform, "Intel/Text", typeof(TextMesh)).GetComponent<TextMesh>();
		item.intelIcon = Child(prop.transform, "Intel/Icon", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		Child(prop.transform, "Intel", typeof(Clickable));
		prop.GetComponent<CustomDragHandler>().mobilityArrows = Child(prop.transform, "Arrows");
		for (int i = 1; i <= 3; i++)
		{
			GameObject level = Prefab("Props/UpgradeMesh/" + mesh + i);
			Child(level.transform, "FX_Upgrade");
			Child(level.transform, "FX_UpgradeProcess/TimerText", typeof(TextMesh));
		}
		return prop;
	}

	// The guard's editor prefab from its bundle: a grid item with its placement rules and the health bar, skeleton and repair effect
	// they find on it; and the upgrade effects the rules put on it.
	static void GuardPrefab()
	{
		GameObject guard = PlayerLoopHost.NewPrefab("AssetBundles/Guard_editor/Guard");
		foreach (Type type in new[] { typeof(BoxCollider2D), typeof(GridItem), typeof(CustomDragHandler), typeof(MBEnemyPlacementRules) })
			guard.AddComponent(type);
		Child(guard.transform, "HealthBarParent/HealthBar", typeof(SpriteRenderer));
		Child(guard.transform, "HealthBarParent/Lives", typeof(TextMesh));
		Child(guard.transform, "Skeleton", typeof(Animator));
		Child(guard.transform, "FX_Repairing");
		Prefab("Props/UpgradeMesh/Enemy/FX_Upgrade");
		Child(Prefab("Props/UpgradeMesh/Enemy/FX_UpgradeProcess").transform, "TimerText", typeof(TextMesh));
	}

	static GameObject Prefab(string name, params Type[] with)
	{
		GameObject prefab = PlayerLoopHost.NewPrefab("Prefabs/BaseBuilder/" + name);
		foreach (Type type in with)
			prefab.AddComponent(type);
		return prefab;
	}

	// A child found by its path under the parent, made with its parts if it is not there yet.
	static GameObject Child(Transform parent, string path, params Type[] with)
	{
		foreach (string name in path.Split('/'))
		{
			Transform child = parent.Find(name) ?? new GameObject(name).transform;
			child.SetParent(parent, false);
			parent = child;
		}
		foreach (Type type in with)
			parent.gameObject.AddComponent(type);
		return parent.gameObject;
	}

	// The base opened and switched to edit mode with its edit button.
	static RoomLayoutHandler EditBase(GameManager game)
	{
		RoomLayoutHandler layout = OpenBase(game);
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.SwitchMode();
		// Until the rooms are rebuilt and their grid rows unlocked for moves.
		Assert.True(TestGame.Until(() => layout.gridSystem.items.Count > 1 && layout.gridSystem.items.TrueForAll(i => i.gridUnlockLevel > 0), 100));
		return layout;
	}

	// A tap on a room (seen from the rooms zoom) or a prop (zoomed in): what the gesture recogniser does with the object its ray hits
	// (the stand-in computes no ray).
	static void Tap(GridItem item)
	{
		bool room = item.element_type == ElementType.Room;
		Camera.main.GetComponent<CameraFollowAndZoom>().ChangeLayoutMode(room ? LayoutEditMode.Rooms : LayoutEditMode.RoomProps);
		CustomDragHandler drag = item.GetComponent<CustomDragHandler>();
		Vector3 point = Camera.main.WorldToScreenPoint(item.transform.position);
		drag.OnBeginDrag(point);
		drag.OnEndDrag(point, room);
	}

	// A tap on a room in view mode: the gesture recogniser sends the camera to it, and the room's panel opens when it arrives.
	static void ViewTap(GridItem room)
	{
		CustomDragHandler drag = room.GetComponent<CustomDragHandler>();
		drag.SetCameraZoomPos();
		drag.SendCameraToThisPos(false);
		Assert.True(TestGame.Until(() => MainCanvas.MainCanvasInstance.baseBuilderUiHandler.currentSelectedGridItem == room, 60));
	}

	// The upgrade button of the selected object's options in edit mode, and the upgrade screen it opens.
	static UpgradeScreen ObjectUpgrade(RoomLayoutHandler layout)
	{
		layout.baseBuilder_optionController.ObjectUpgradeClick();
		TestGame.Frames(1);
		return MainCanvas.MainCanvasInstance.GetComponentInChildren<UpgradeScreen>();
	}

	// The upgrade button of the selected object's panel, and the upgrade screen it opens.
	static T OpenUpgrade<T>() where T : Component
	{
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpgradeButtonClick();
		TestGame.Frames(1);
		return MainCanvas.MainCanvasInstance.GetComponentInChildren<T>();
	}

	// A drag of a room from its centre to a world point, held past the tap time, as the gesture recogniser passes it on.
	static void Drag(GridItem room, Vector2 to)
	{
		CustomDragHandler drag = room.GetComponent<CustomDragHandler>();
		drag.OnBeginDrag(Camera.main.WorldToScreenPoint(room.Bounds.center));
		TestGame.Frames(8);
		Vector3 point = Camera.main.WorldToScreenPoint(to);
		drag.OnDrag(point);
		drag.OnEndDrag(point);
	}

	// A cell of the store's item list, as the list's prefab holds it, showing the item.
	static StoreItem StoreCell(SKBaseModal item)
	{
		Transform list = Child(new GameObject("StoreItemsScreen", typeof(ScrollRect)).transform, "Viewport/Content").transform;
		StoreItem cell = TestGame.Built<StoreItem>("RoomItem", list);
		cell.Init(item);
		TestGame.Frames(1);
		return cell;
	}

	// A prop of the edited base, in the entry room.
	static RoomPropModel AddProp(GameSessionHandler session, string category, string code, string asset, long id)
	{
		RoomPropModel prop = new RoomPropModel { categoryCode = category, objectCode = code, assetName = asset, ID = id, isPurchased = true };
		session.gameSession.inactiveMissionBase.roomsList[0].roomPropsList.Add(prop);
		return prop;
	}

	// Props in the entry room's grid as the prop prefabs hold them, joined to their saved models the way
	// PropsLayoutHandler.ResumeProp joins them.
	static GridItem[] Place(RoomLayoutHandler layout, params RoomPropModel[] props)
	{
		GridSystem roomBase = layout.gridSystem.items[0].GetComponent<PartitionHandler>().gridSystem_RoomBase;
		return Array.ConvertAll(props, prop =>
		{
			GridItem item = TestGame.Built<GridItem>(prop.assetName, roomBase.transform, null, typeof(BoxCollider2D), typeof(Clickable));
			item.element_type = ElementType.Prop;
			item.UpdateSavedModel(prop);
			if (prop.objectCode == "o13" || prop.objectCode == "o14")
				new GameObject("CMP_SecuritySystem", typeof(SecurityRoom)).transform.SetParent(item.transform, false);
			roomBase.AddGridItem(item);
			return item;
		});
	}

	// Dismisses the alert on screen (cancel, or its only button) and returns its message.
	static string CloseAlert(GameManager game)
	{
		GameObject alert = game.uiManager.AlertControllerInstance.CurrentAlert;
		Assert.NotNull(alert);
		Transform button = alert.transform.Find("LeftButton") ?? alert.transform.Find("RightButton");
		button.GetComponent<Button>().onClick.Invoke();
		return alert.transform.Find("Message").GetComponent<Text>().text;
	}
}
