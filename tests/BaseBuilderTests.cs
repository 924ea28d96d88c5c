using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WyrmTale;
using Xunit;

public class BaseBuilderTests
{
	// Job 36: a server is upgraded only up to the security room's limit and with enough intel; the timed upgrade is finished with badges.
	[Fact]
	public void ServerUpgradeIsCappedByTheSecurityRoomPaidInIntelAndFinishedWithBadges()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomLayoutHandler layout = OpenBase(game);
		RoomPropModel server = AddProp(session, "oc6", "o14", "Server", 7);
		GridItem item = Place(layout, server)[0];
		UpgradeScreen screen = OpenScreen<UpgradeScreen>(game, "ResourceUpdateScreen");
		screen.Init(server, item.gameObject);
		TestGame.Frames(1);

		session.intel = 5000;
		screen.UpgradeButtonClick();
		Assert.Equal(Text("upgradeSecurityRoom", 2), CloseAlert(game));
		Assert.Equal(5000, session.intel);
		Assert.Equal(0, server.upgradeTimeStamp);

		// The security room has reached level 2 and the screen is opened again.
		session.gameSession.missionbase.roomsList.Find(r => r.objectCode == "o1").objectLevel = 2;
		screen.Init(server, item.gameObject);
		session.intel = 700;
		screen.UpgradeButtonClick();
		Assert.Equal(Text("moreIntel", 100), CloseAlert(game));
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
		Assert.False(screen.gameObject.activeSelf);
	}

	// Job 37 (its checks): the security room upgrades only below the player level's limit and with the intel; a refusal charges nothing.
	[Fact]
	public void SecurityRoomUpgradeIsRefusedAboveThePlayersLimitOrWithoutTheIntel()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomLayoutHandler layout = OpenBase(game);
		RoomModel securityRoom = session.gameSession.inactiveMissionBase.roomsList[1];
		GridItem room = Item(layout.transform, securityRoom, ElementType.Room);
		UpgradeSecurityScreen screen = OpenScreen<UpgradeSecurityScreen>(game, "SecurityRoomUpdateScreen");
		screen.Init(securityRoom, room.gameObject);
		TestGame.Frames(1);
		session.intel = 5000;
		screen.UpgradeButtonClick();
		Assert.Null(game.uiManager.AlertControllerInstance.CurrentAlert);
		Assert.Equal(5000, session.intel);

		session.level = 2;
		screen.Init(securityRoom, room.gameObject);
		session.intel = 600;
		screen.UpgradeButtonClick();
		Assert.Equal(Text("moreIntel", 400), CloseAlert(game));
		Assert.Equal(600, session.intel);
		Assert.Equal(1, securityRoom.objectLevel);
	}

	// Job 38: a damaged defence is repaired for its repair intel; repair-all pays once for every damaged defence in the base.
	[Fact]
	public void RepairCostsIntelAndRepairAllCoversEveryDamagedDefence()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomLayoutHandler layout = OpenBase(game);
		RoomPropModel gun = AddProp(session, "oc5", "o10", "SentryGun", 8);
		RoomPropModel camera = AddProp(session, "oc5", "o9", "CCCamera", 9);
		GridItem[] items = Place(layout, gun, camera);
		gun.isDamaged = true;
		RepairScreen screen = OpenScreen<RepairScreen>(game, "RepairScreen");
		screen.Init(gun, items[0].gameObject, items[0].currentObjectUpgradeModal);
		session.intel = 50;
		screen.RepairButtonClick();
		Assert.Equal(Text("moreIntel", 10), CloseAlert(game));
		Assert.True(gun.isDamaged);
		Assert.Equal(50, session.intel);
		session.intel = 100;
		screen.RepairButtonClick();
		Assert.False(gun.isDamaged);
		Assert.Equal(40, session.intel);
		Assert.False(screen.gameObject.activeSelf);

		gun.isDamaged = camera.isDamaged = true;
		screen = OpenScreen<RepairScreen>(game, "RepairAllScreen");
		screen.Init(gun, items[0].gameObject, items[0].currentObjectUpgradeModal);
		session.intel = 80;
		screen.RepairAllButtonClick();
		Assert.Equal(Text("moreIntel", 10), CloseAlert(game));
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
		RoomLayoutHandler layout = OpenBase(game);
		// The base in view mode, where the computers show their intel bubbles; two hours of generation are waiting.
		layout.gestureRecogniser.spectate = true;
		RoomPropModel computer = AddProp(session, "oc6", "o13", "Computer", 10);
		computer.timestamp = ServerTimer.Instance.ServerTimeStamp - 7200;
		GridItem item = Place(layout, computer)[0];
		TestGame.Frames(1);
		Assert.Equal(200, item.generatedIntel);
		session.intel = session.totalIntelStorage - 100;
		item.GetComponent<Clickable>().PerformClickAction();
		Assert.Equal(session.totalIntelStorage, session.intel);
		Assert.Equal(100, computer.previouslyRemainedIntel);
		Assert.Equal(100, item.generatedIntel);
		Assert.True(ServerTimer.Instance.ServerTimeStamp - computer.timestamp < 5);
	}

	// Job 40: the store prices each copy of a room higher, refuses a buy the intel does not cover, and locks at the level's count.
	[Fact]
	public void StorePricesEachCopyHigherRefusesUnaffordableBuysAndLocksAtTheCount()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		OpenBase(game);
		Transform list = new GameObject("StoreItemsScreen", typeof(ScrollRect)).transform;
		foreach (string part in new[] { "Viewport", "Content" })
		{
			Transform child = new GameObject(part).transform;
			child.SetParent(list, false);
			list = child;
		}
		StoreItem cell = Make<StoreItem>("RoomItem", list);
		SKBaseModal room = (SKBaseModal)game.skDataHolder.GetRoomDataInfoForEntity("oc4", "o3");
		cell.Init(room);
		Assert.Equal("200", cell.costLabel.text);
		Assert.Equal(Text("itemsAvailable", null) + 2, cell.itemsLeftText.text);

		List<RoomModel> rooms = session.gameSession.inactiveMissionBase.roomsList;
		rooms.Add(new RoomModel { categoryCode = "oc4", objectCode = "o3", assetName = room.prefabName, ID = 11, isPurchased = true });
		cell.Init(room);
		Assert.Equal("400", cell.costLabel.text);
		Assert.Equal(Text("itemsAvailable", null) + 1, cell.itemsLeftText.text);
		TestGame.Frames(1);
		session.intel = 300;
		cell.BuyButtonClick();
		Assert.Equal(Text("getMissingIntel", 100), CloseAlert(game));
		Assert.Equal(3, rooms.Count);
		Assert.Equal(300, session.intel);

		rooms.Add(new RoomModel { categoryCode = "oc4", objectCode = "o3", assetName = room.prefabName, ID = 12, isPurchased = true });
		cell.Init(room);
		Assert.False(cell.buyButton.gameObject.activeSelf);
		Assert.True(cell.lockPanel.activeSelf);
		Assert.Equal(Text("unlocksAtLevel", 2), cell.unlocksAtText.text);
	}

	// Job 34: saving commits the edited base, recomputes intel storage from the security room and servers, and uploads the base.
	[Fact]
	public void SavingCommitsTheEditedBaseRecomputesStorageAndUploadsIt()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler session = game.gameSessionHandler;
		RoomPropModel server = AddProp(session, "oc6", "o14", "Server", 77);
		server.objectLevel = 2;
		Assert.DoesNotContain(session.gameSession.missionbase.roomsList[0].roomPropsList, p => p.ID == 77);

		session.SaveBaseSession();
		Assert.Contains(session.gameSession.missionbase.roomsList[0].roomPropsList, p => p.ID == 77);
		Assert.Contains(MissionBaseModel.LoadFromFile(true).roomsList[0].roomPropsList, p => p.ID == 77);
		Assert.Equal(5000 + 10000, session.totalIntelStorage);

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

	// The BaseBuilder scene as its scene file and the MissionBase prefab would hold it (neither is written): the game loads
	// the scene, then the objects the base builder code reads are built plainly. The loader's Awake logs the missing prefab.
	static RoomLayoutHandler OpenBase(GameManager game)
	{
		Assert.True(TestGame.Until(() => SceneManager.GetActiveScene().name == "LevelMapScene"));
		game.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
		Assert.True(TestGame.Until(() => SceneManager.GetActiveScene().name == "BaseBuilder"));
		new GameObject("BaseBuilderLoader").AddComponent<BaseBuilderLoader>();
		GameObject missionBase = new GameObject("MissionBase", typeof(BoxCollider2D), typeof(GridSystem));
		RoomLayoutHandler layout = BaseBuilderLoader.Instance.roomLayoutHandler = Disabled(missionBase.AddComponent<RoomLayoutHandler>());
		layout.gridSystem = missionBase.GetComponent<GridSystem>();
		layout.elevatorAndStairController = new GameObject("LiftAndStaircase").AddComponent<ElevatorStaircaseController>();
		new GameObject("EventSystem", typeof(EventSystem));
		GameObject camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
		layout.cameraFollowZoom = camera.AddComponent<CameraFollowAndZoom>();
		layout.gestureRecogniser = Disabled(camera.AddComponent<GestureRecogniser>());
		MainCanvas canvas = Make<MainCanvas>("MainCanvas");
		HudView hud = Make<HudView>("HudView", canvas.transform, typeof(RectTransform));
		hud.intelAnim.AddComponent<Animator>();
		canvas.hudView = hud.gameObject;
		canvas.baseBuilderUiHandler = layout.base_builder_UI_handler = Disabled(Fill(canvas.gameObject.AddComponent<BaseBuilderUIHandler>()));
		canvas.baseBuilderUiHandler.tutorialController = Disabled(Make<BaseBuilderTutorialController>("Tutorial", canvas.transform));
		layout.baseBuilder_optionController = Make<BaseBuilderOptionsController>("BaseBuilderOptions", canvas.transform);
		// The launch's special offer comes up in the base (its panel is a prefab too); screens open after it.
		Assert.True(TestGame.Until(() => game.gameSessionHandler.gameSession.offersShown.Length > 0));
		return layout;
	}

	// A prop of the edited base, in the entry room.
	static RoomPropModel AddProp(GameSessionHandler session, string category, string code, string asset, long id)
	{
		RoomPropModel prop = new RoomPropModel { categoryCode = category, objectCode = code, assetName = asset, ID = id, isPurchased = true };
		session.gameSession.inactiveMissionBase.roomsList[0].roomPropsList.Add(prop);
		return prop;
	}

	// The entry room with its RoomBase grid and the props in it, as the room and prop prefabs hold them, joined to their saved
	// models the way RoomLayoutHandler.CreateRoom and PropsLayoutHandler.ResumeProp join them.
	static GridItem[] Place(RoomLayoutHandler layout, params RoomPropModel[] props)
	{
		RoomModel roomModel = GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.roomsList[0];
		GridItem room = Item(layout.transform, roomModel, ElementType.Room);
		Disabled(room.gameObject.AddComponent<CustomDragHandler>());
		layout.gridSystem.AddGridItem(room);
		GameObject roomBase = new GameObject("RoomBase", typeof(BoxCollider2D), typeof(GridSystem), typeof(PropsLayoutHandler));
		roomBase.transform.SetParent(room.transform, false);
		return Array.ConvertAll(props, prop =>
		{
			GridItem item = Item(roomBase.transform, prop, ElementType.Prop);
			if (prop.objectCode == "o13" || prop.objectCode == "o14")
				new GameObject("CMP_SecuritySystem", typeof(SecurityRoom)).transform.SetParent(item.transform, false);
			roomBase.GetComponent<GridSystem>().AddGridItem(item);
			return item;
		});
	}

	static GridItem Item(Transform parent, GridItemModel model, ElementType type)
	{
		GridItem item = Make<GridItem>(model.assetName, parent, typeof(BoxCollider2D), typeof(Clickable));
		item.element_type = type;
		item.UpdateSavedModel(model);
		return item;
	}

	// A screen the game loads from its prefab, held on the canvas as the prefab holds it and opened through the game's panel switcher.
	static T OpenScreen<T>(GameManager game, string name) where T : Component
	{
		T screen = Make<T>(name, MainCanvas.MainCanvasInstance.transform);
		Assert.Equal(screen.gameObject, game.uiManager.CreateScreen(name, false, string.Empty, false));
		return screen;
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

	// A localized message as the game shows it, its "#" replaced by the value.
	static string Text(string key, object value)
	{
		return LocalizationManager.Instance.GetText(key).ToUpper().Replace("#", value + string.Empty);
	}

	static T Disabled<T>(T behaviour) where T : Behaviour
	{
		behaviour.enabled = false;
		return behaviour;
	}

	// A screen or scene object as its prefab holds it: the game's component, its Inspector fields (objects, texts, images, buttons)
	// set to plain objects under it before Awake runs.
	static T Make<T>(string name, Transform parent = null, params Type[] with) where T : Component
	{
		GameObject go = new GameObject(name, with);
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		T component = Fill(go.AddComponent<T>());
		go.SetActive(true);
		return component;
	}

	static T Fill<T>(T component) where T : Component
	{
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			if ((field.GetValue(component) == null || field.GetValue(component) is Array { Length: 0 }) && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
				field.SetValue(component, Part(field.FieldType, field.Name, component.transform));
		return component;
	}

	static bool IsPart(Type type)
	{
		return type == typeof(GameObject) || type == typeof(Text) || type == typeof(TextMesh) || type == typeof(SpriteRenderer) || type == typeof(Image) || type == typeof(Button) || type == typeof(RectTransform);
	}

	static object Part(Type type, string name, Transform parent)
	{
		if (type.IsArray && IsPart(type.GetElementType()))
		{
			Array parts = Array.CreateInstance(type.GetElementType(), 3);
			for (int i = 0; i < parts.Length; i++)
				parts.SetValue(Part(type.GetElementType(), name + i, parent), i);
			return parts;
		}
		if (!IsPart(type))
			return null;
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		if (type == typeof(Text))
			new GameObject("Value", typeof(Text)).transform.SetParent(go.transform, false);
		return type == typeof(GameObject) ? go : (object)(type == typeof(RectTransform) ? go.transform : go.AddComponent(type));
	}
}
