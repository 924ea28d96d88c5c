using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PvpTests
{
	// Job 60: the base bar's PvP button pays the search cost, finds the opponent nearest in honour, downloads its base and opens it in a raid.
	[Fact]
	public void SearchPaysTheCostAndOpensTheOpponentsBase()
	{
		string defender = Defender(3000);
		GameManager game = Player(3000);
		BaseBar().LoadPvPSession();
		Assert.Equal(950, game.gameSessionHandler.intel);
		Assert.True(TestGame.Until(() => game.sceneSwitcher.CurrentLoadedLevel() == "Mission"));
		Assert.Equal(defender, game.pvpController.currentOpponentId);
		Assert.Equal(LOADED_LEVEL_TYPE.PVP, game.levelStates.LevelType);
		Assert.True(File.Exists(Utility.DataPathWithDirectory("LocalDB/PvpUsers") + "/BaseSession1.json"));
		Assert.True(File.Exists(Utility.DataPathWithDirectory("Replay") + "/BaseSession1.json"));
		Assert.Equal(3000, game.gameSessionHandler.pvpGameSession.honorPoints);
	}

	// Job 62: Next in a raid pays the search cost again and loads the next opponent; short of intel it only shows an alert.
	[Fact]
	public void NextPaysAgainAndLoadsTheNextOpponent()
	{
		string first = Defender(3100);
		string second = Defender(3101);
		GameManager game = Player(3100);
		MainDriver raid = RaidOn(first);
		raid.PvpNextAction();
		Assert.Equal(900, game.gameSessionHandler.intel);
		Assert.True(TestGame.Until(() => game.pvpController.currentOpponentId == second && SceneManager.GetActiveScene().name == "Mission"));

		raid = RaidOn(second);
		game.gameSessionHandler.intel = 50;
		raid.PvpNextAction();
		Assert.Equal(50, game.gameSessionHandler.intel);
		Assert.Equal(TestGame.Text("noEnoughIntel"), TestGame.AlertText());
		TestGame.Frames(20);
		Assert.Equal(second, game.pvpController.currentOpponentId);
	}

	// Jobs 62, 63, 67, 68: engage reports the battle; retreat moves honour and shields the defender by stars, reports, uploads its save and the replay.
	[Theory]
	[InlineData(0, -20, 0, "2")]
	[InlineData(1, 15, 6, "1")]
	[InlineData(3, 45, 24, "1")]
	public void RetreatReportsTheBattleAndUpdatesTheDefender(int stars, int honor, int shieldHours, string status)
	{
		string defender = Defender(3200 + stars);
		GameManager game = Player(3200 + stars);
		MainDriver raid = RaidOn(defender);
		raid.PvpEngageAction();
		Assert.True(TestGame.Until(() => game.skPvPHandler.currentBattleId != ""));
		string battle = game.skPvPHandler.currentBattleId;
		raid.updateStars(stars);
		Retreat(raid);
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("battles", battle)?["sessionFile"] != ""));

		Dictionary<string, string> result = TestGame.ServerRecord("battles", battle);
		Assert.Equal(status, result["status"]);
		Assert.Equal(Math.Abs(honor).ToString(), result["honorPoints"]);
		Assert.Equal(3200 + stars + honor, game.gameSessionHandler.honorPoints);
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("users", game.skApiHandler.Username)["honorPoints"] == (3200 + stars + honor).ToString()));
		Dictionary<string, string> opponent = TestGame.ServerRecord("users", defender);
		Assert.Equal("1", opponent["manuallyModified"]);
		Assert.Equal((3200 + stars - honor).ToString(), opponent["honorPoints"]);
		Assert.InRange(long.Parse(opponent["shieldEndTime"]) - ServerTimer.Instance.ServerTimeStamp, shieldHours * 3600 - 5, shieldHours * 3600 + 5);
		Assert.Equal(1, game.gameSessionHandler.pvpGameSession.missionbase.levelOfDestruction);
		Assert.True(File.Exists(Path.Combine(TestGame.Server.DataDir, "replays", battle + ".zip")));
	}

	// Jobs 54, 62: a raid takes the base's objectives (hack the security room, steal the intel, leave), not those of the campaign level last played.
	[Fact]
	public void RaidTakesTheObjectivesOfABase()
	{
		string defender = Defender(3750);
		GameManager game = Player(3750);
		game.gameSessionHandler.currentLevel = "L3";
		RaidOn(defender);
		LevelManager.Instance.objectiveController.Init(game.CurrentBaseName);
		Assert.Equal(new[] { ObjectiveType.HackMainSystem, ObjectiveType.IntelReceived, ObjectiveType.ExitBase },
			Array.ConvertAll(LevelManager.Instance.objectiveController.levelObjectives, o => o.objectiveType));
	}

	// Job 60: the search costs the security room level's price (50, 100) and needs more intel than that, else an alert and no search.
	[Theory]
	[InlineData(1, 50, false)]
	[InlineData(1, 51, true)]
	[InlineData(2, 100, false)]
	[InlineData(2, 101, true)]
	public void SearchNeedsMoreIntelThanItsCost(int roomLevel, long intel, bool searches)
	{
		GameManager game = Player(3300);
		SecurityRoom(game).objectLevel = roomLevel;
		game.gameSessionHandler.intel = intel;
		BaseBar().LoadPvPSession();
		Assert.Equal(searches ? 1 : intel, game.gameSessionHandler.intel);
		Assert.Equal(searches, game.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP);
		Assert.Equal(searches ? null : TestGame.Text("noEnoughIntel"), TestGame.AlertText());
	}

	// Job 64: bought shields run from now and add up, the save reports them; the PvP button asks first, and only YES drops the shield.
	[Fact]
	public void ShieldIsDroppedForARaidOnlyWhenThePlayerAgrees()
	{
		string defender = Defender(3400);
		GameManager game = Player(3400);
		game.gameSessionHandler.gameSession.pvpTutDone = true;
		StoreModel shield = game.skDataHolder.storeInfo.Find(item => item.storeType == StoreModel.StoreType.Shield && item.count == 8);
		long now = ServerTimer.Instance.ServerTimeStamp;
		game.gameSessionHandler.BuyStoreItem(shield);
		game.gameSessionHandler.BuyStoreItem(shield);
		Assert.InRange(game.gameSessionHandler.shieldEndTime - now, 16 * 3600, 16 * 3600 + 5);
		game.gameSessionHandler.SaveAndUploadSession(true, true);
		string user = game.skApiHandler.Username;
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("users", user)["shieldEndTime"] == game.gameSessionHandler.shieldEndTime.ToString()));

		BaseBar().LoadPvPSession();
		Assert.Equal(TestGame.Text("canDisableShield"), TestGame.AlertText());
		TestGame.Press("RightButton");
		Assert.True(game.gameSessionHandler.shieldEndTime > now);
		Assert.NotEqual(LOADED_LEVEL_TYPE.PVP, game.levelStates.LevelType);

		BaseBar().LoadPvPSession();
		TestGame.Press("LeftButton");
		Assert.Equal(0, game.gameSessionHandler.shieldEndTime);
		Assert.Equal(0, game.gameSessionHandler.gameSession.shieldEndTime);
		Assert.Equal(950, game.gameSessionHandler.intel);
		Assert.True(TestGame.Until(() => game.pvpController.currentOpponentId == defender && SceneManager.GetActiveScene().name == "Mission"));
	}

	// Job 62: hacked computers and servers give the damage stars, at 40% of them one and at 70% two; the only computer of a base gives both.
	[Fact]
	public void HackingTheOnlyComputerGivesBothDamageStars()
	{
		string defender = Defender(3550);
		GameManager game = Player(3550);
		MainDriver raid = RaidOn(defender);
		game.gameSessionHandler.pvpGameSession.missionbase.roomsList[0].roomPropsList.Add(new RoomPropModel { objectCode = "o13", categoryCode = "oc6" });
		LevelManager.Instance.enemyController = raid.gameObject.AddComponent<EnemyController>();
		LevelManager.Instance.enemyController.enemiesList = new List<EnemyPatrol>();
		TestGame.Prefab<PVPStarPopUp>("Prefabs/DevPrefabs/PvpStarPopUp");
		LevelManager.Instance.InitializeDamageController();
		LevelManager.Instance.damageController.performDamage("o13", "oc6");
		Assert.Equal(2, LevelManager.Instance.objectiveController.levelStars);
	}

	// Job 62: the security room's loot is the opponent's stored intel, cut by the level gap when the raider's room is higher (two levels: 60%).
	[Theory]
	[InlineData(1, 1000)]
	[InlineData(3, 600)]
	public void SecurityRoomLootFallsWithTheLevelGap(int raiderRoomLevel, long loot)
	{
		string defender = Defender(3500 + raiderRoomLevel);
		GameManager game = Player(3500 + raiderRoomLevel);
		SecurityRoom(game).objectLevel = raiderRoomLevel;
		MainDriver raid = RaidOn(defender);
		Assert.Equal(1000, game.gameSessionHandler.pvpGameSession.intel);
		LevelManager.Instance.InitializeLootController();
		Assert.Equal(loot, game.gameSessionHandler.ObjectOccurence("o1", "oc3", true)[0].collectiblePvpReward);
		Assert.Equal(LevelManager.Instance.lootController.totalIntel.ToString(), raid.pvpuserIntel.text);
	}

	// Jobs 65, 66, 67: the raid's recorded moves are uploaded; the defender's launch fetches its defence log, whose replay button plays them.
	[Fact]
	public void RaidReplayIsRecordedUploadedAndWatchedByTheDefender()
	{
		string defender = Defender(3600);
		string defenderDevice = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		GameManager game = Player(3600);
		MainDriver raid = RaidOn(defender);
		raid.PvpEngageAction();
		game.replayManager.Init();
		game.replayManager.saveSlots(new PlayerData { movementType = PlayerData.MovementType.DoorOpen });
		TestGame.Frames(3);
		game.replayManager.saveSlots(new PlayerData { movementType = PlayerData.MovementType.HideIn });
		Assert.True(TestGame.Until(() => game.skPvPHandler.currentBattleId != ""));
		string battle = game.skPvPHandler.currentBattleId;
		Retreat(raid);
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("battles", battle)?["sessionFile"] != ""));

		Environment.SetEnvironmentVariable("GAME_DATA_PATH", defenderDevice);
		game = TestGame.Launch(newDevice: false);
		Assert.True(TestGame.Until(() => game.pvpController.offlineBattleLogs.ContainsKey("list")));
		var log = (Dictionary<string, object>)((List<object>)game.pvpController.offlineBattleLogs["list"])[0];
		Assert.Equal(battle, log["challengeId"]);
		// A battle whose replay the server lacks gives the button back and plays nothing.
		BattleLog lost = TestGame.Filled<BattleLog>(new GameObject("BattleLog"));
		lost.updateUI(new Dictionary<string, object>(log) { ["challengeId"] = "gone" });
		lost.ReplayButtonAction();
		Assert.True(TestGame.Until(() => lost.replayButton.interactable));
		Assert.False(game.replayManager.playReplay);
		BattleLog row = TestGame.Filled<BattleLog>(new GameObject("BattleLog"));
		row.updateUI(log);
		row.ReplayButtonAction();
		TestGame.Scene("Mission");
		Assert.Equal(LOADED_LEVEL_TYPE.LEVEL_REPLAY, game.levelStates.LevelType);
		Assert.True(game.replayManager.playReplay);
		List<TimeSlot> slots = game.replayManager.timeSlotDataController.allTimeSlots;
		Assert.Equal(2, slots.Count);
		Assert.Equal(PlayerData.MovementType.HideIn, slots[1].slotsPlayerData[0].movementType);
		Assert.True(slots[1].time > slots[0].time);
		Assert.NotNull(game.gameSessionHandler.pvpGameSession.missionbase);
	}

	// Job 65: on the first launch after offline play, only the defences after the last one seen add their intel and honour (won) or take them (lost).
	[Fact]
	public void OfflineSyncCountsOnlyTheDefencesAfterTheLastSeenOne()
	{
		GameManager game = Player(3660);
		BaseBar();
		MainCanvas.MainCanvasInstance.hudView = TestGame.Built<HudView>("HudView").gameObject;
		game.gameSessionHandler.gameSession.recentBattleDefenceId = "seen";
		game.pvpController.offlineBattleLogs = new Dictionary<string, object> { ["list"] = new List<object> {
			new Dictionary<string, object> { ["challengeId"] = "seen", ["status"] = "2", ["intel"] = "500", ["honorPoints"] = "50" },
			new Dictionary<string, object> { ["challengeId"] = "won", ["status"] = "2", ["intel"] = "30", ["honorPoints"] = "15" },
			new Dictionary<string, object> { ["challengeId"] = "lost", ["status"] = "1", ["intel"] = "20", ["honorPoints"] = "10" } } };
		game.isOfflineSessionSync = true;
		long intel = game.gameSessionHandler.intel;
		game.pvpController.refreshAttackLogBadges();
		Assert.Equal((intel + 10, 3665), (game.gameSessionHandler.intel, game.gameSessionHandler.honorPoints));
	}

	// Job 65: a defence row's revenge button opens the loadout, whose play raids the row's attacker, free, also after a raid on a bot:
	// a new battle linked to the row's, with its own result and replay.
	[Fact]
	public void RevengeFromTheDefenceLogIsANewBattleOnTheAttacker()
	{
		string defender = Defender(3650);
		string defenderDevice = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		GameManager game = Player(3650);
		string attacker = game.skApiHandler.Username;
		MainDriver raid = RaidOn(defender);
		raid.PvpEngageAction();
		Assert.True(TestGame.Until(() => game.skPvPHandler.currentBattleId != ""));
		string battle = game.skPvPHandler.currentBattleId;
		raid.updateStars(1);
		Retreat(raid);
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("battles", battle)?["sessionFile"] != ""));

		Environment.SetEnvironmentVariable("GAME_DATA_PATH", defenderDevice);
		game = TestGame.Launch(newDevice: false);
		TestGame.Scene(game.sceneSwitcher.CurrentLoadedLevel());
		BaseBar().LoadPvPSession();
		TestGame.Press("LeftButton");
		Assert.True(TestGame.Until(() => game.pvpController.isPvpBotGamePlay && SceneManager.GetActiveScene().name == "Mission"));
		Raid().HomeAction();
		TestGame.Scene("BaseBuilder");
		Assert.True(TestGame.Until(() => game.pvpController.offlineBattleLogs.ContainsKey("list")));
		BaseBar();
		MainCanvas.MainCanvasInstance.hudView = new GameObject("HudView");
		MissionTests.Loadout();
		BattleLog row = TestGame.Filled<BattleLog>(new GameObject("BattleLog"));
		row.updateUI((Dictionary<string, object>)((List<object>)game.pvpController.offlineBattleLogs["list"])[0]);
		row.battleButtonAction();
		long intel = game.gameSessionHandler.intel;
		UnityEngine.Object.FindObjectOfType<LevelScreen>().OnPlayButtonClick();
		Assert.True(TestGame.Until(() => SceneManager.GetActiveScene().name == "Mission" && game.pvpController.isRevengeBattle));
		Assert.Equal((attacker, intel), (game.pvpController.currentOpponentId, game.gameSessionHandler.intel));
		string revenge = TestGame.ServerRecord("battles", battle)["revengeBattle"];
		Dictionary<string, string> record = TestGame.ServerRecord("battles", revenge);
		Assert.Equal((defender, attacker, battle), (record["attacker"], record["defender"], record["revengeOf"]));
		raid = Raid();
		raid.PvpEngageAction();
		Retreat(raid);
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("battles", revenge)["sessionFile"] == revenge + ".zip"));
		Assert.Equal(("2", "1"), (TestGame.ServerRecord("battles", revenge)["status"], TestGame.ServerRecord("battles", battle)["revenge"]));
	}

	// Job 65 rules: the result screen's restart pays 3 badges for a retry on the same defender, again after a retry: each a new battle
	// linked to the first, with its own result and replay, none counted as the defender's revenge.
	[Fact]
	public void EachRetryFromTheResultScreenIsANewBattleWithItsOwnResult()
	{
		string defender = Defender(3700);
		GameManager game = Player(3700);
		string battle = EngageAndRetreat(game, RaidOn(defender));
		int badges = game.gameSessionHandler.badges;
		List<string> battles = new List<string> { battle };
		for (int paid = 3; paid <= 6; paid += 3)
		{
			TestGame.Built<VictoryScreen>("PvpVictory").OnClickedRestartButton();
			Assert.Equal(badges - paid, game.gameSessionHandler.badges);
			TestGame.Scene("SceneSwitcher");
			TestGame.Scene("Mission");
			MainDriver raid = RaidOn(defender);
			Assert.True(game.pvpController.isRevengeBattle);
			string retry = TestGame.ServerRecord("battles", battle)["revengeBattle"];
			Assert.DoesNotContain(retry, battles);
			battles.Add(retry);
			Dictionary<string, string> record = TestGame.ServerRecord("battles", retry);
			Assert.Equal((game.skApiHandler.Username, defender, battle), (record["attacker"], record["defender"], record["revengeOf"]));
			raid.PvpEngageAction();
			Retreat(raid);
			Assert.True(TestGame.Until(() => TestGame.ServerRecord("battles", retry)["sessionFile"] == retry + ".zip"));
			Assert.Equal("2", TestGame.ServerRecord("battles", retry)["status"]);
		}
		Assert.Equal((battle + ".zip", "0"), (TestGame.ServerRecord("battles", battle)["sessionFile"], TestGame.ServerRecord("battles", battle)["revenge"]));
	}

	// Jobs 69, 70: the leaderboard lists the players by honour from the server; a row's view button opens that player's base.
	[Fact]
	public void LeaderboardListsPlayersAndOpensTheirBase()
	{
		string other = Defender(90000);
		GameManager game = Player(80000);
		game.gameSessionHandler.SaveAndUploadSession(true, true);
		game.skApiHandler.RefreshLeaderBoardStatusFromServer();
		Assert.True(TestGame.Until(() => "2".Equals(game.skApiHandler.globalLeaderBoardInfo?["usersRank"]) && game.skApiHandler.leagueLeaderBoardInfo != null));
		LeaderBoardItem[] rows = LeaderBoard().GetComponentsInChildren<LeaderBoardItem>();
		Assert.Equal("1", Field(rows[0], "rankText"));
		Assert.Equal("90000", Field(rows[0], "honorPointsText"));
		Assert.Equal("2", Field(rows[1], "rankText"));
		Assert.Equal("80000", Field(rows[1], "honorPointsText"));

		rows[0].ViewButtonAction();
		TestGame.Scene("Mission");
		Assert.Equal(LOADED_LEVEL_TYPE.VIEW_PROFILE, game.levelStates.LevelType);
		Assert.Equal(90000, game.gameSessionHandler.pvpGameSession.honorPoints);
	}

	// Job 68: honour counts for the week on the server; at the league's end the leaderboard pays the rank's reward of the honour league once.
	[Fact]
	public void LeagueEndPaysTheRankRewardOnce()
	{
		GameManager game = Player(0);
		game.gameSessionHandler.UpdateHonorPoints(5000);
		string user = game.skApiHandler.Username;
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("users", user)?["weeklyHonorPoints"] == "5000"));
		game.skApiHandler.RefreshLeaderBoardStatusFromServer();
		Assert.True(TestGame.Until(() => game.gameSessionHandler.gameSession.currentLeagueRank == 1 && "1".Equals(game.skApiHandler.leagueLeaderBoardInfo?["usersRank"])));
		game.gameSessionHandler.gameSession.currentLeagueEndTimeStamp = ServerTimer.Instance.ServerTimeStamp - 1;
		long intel = game.gameSessionHandler.intel;
		LeaderBoard();
		TestGame.Frames(60);
		Assert.Equal(intel + 2000, game.gameSessionHandler.intel);
		Assert.Equal(0, game.gameSessionHandler.gameSession.currentLeagueRank);
	}

	// Job 67: moves of one frame share a time slot, later ones open the next; playback records nothing; the replay file gives the slots back.
	[Fact]
	public void ReplaySlotsGroupMovesByTimeAndComeBackFromTheReplayFile()
	{
		GameManager game = Player(0);
		ReplayManager replay = game.replayManager;
		List<TimeSlot> slots = replay.timeSlotDataController.allTimeSlots;
		slots.Add(new TimeSlot());
		replay.Init();
		Assert.Empty(slots);
		replay.saveSlots(new PlayerData { movementType = PlayerData.MovementType.DoorOpen });
		replay.saveSlots(new PlayerData { movementType = PlayerData.MovementType.DoorClose });
		TestGame.Frames(2);
		replay.saveSlots(new PlayerData { movementType = PlayerData.MovementType.HideIn });
		replay.playReplay = true;
		replay.saveSlots(new PlayerData { movementType = PlayerData.MovementType.HideOut });
		replay.playReplay = false;
		Assert.Equal(2, slots.Count);
		Assert.Equal(2, slots[0].slotsPlayerData.Count);
		Assert.InRange(slots[1].time - slots[0].time, 0.099f, 0.101f);

		GameSession.SaveReplayToFile(slots);
		List<TimeSlot> loaded = GameSession.LoadFromReplayFile();
		Assert.Equal(2, loaded.Count);
		Assert.Equal(PlayerData.MovementType.DoorClose, loaded[0].slotsPlayerData[1].movementType);
		Assert.Equal(PlayerData.MovementType.HideIn, loaded[1].slotsPlayerData[0].movementType);
		Assert.Equal(slots[1].time, loaded[1].time);
	}

	// Job 61: with no other player to raid, the search plays the bundled bots in turn, Next pays for each; a raid on one is kept as a bot
	// battle with its result and replay; past the last one an alert leads home. Later searches of the session raid players as such.
	[Fact]
	public void SearchWithoutOpponentsRaidsTheBotsInTurn()
	{
		string first = Defender(3950);
		string second = Defender(3951);
		GameManager game = Player(3950);
		string aside = UsersAside(game.skApiHandler.Username);
		try
		{
			BaseBar().LoadPvPSession();
			Assert.True(TestGame.Until(() => game.pvpController.isBotGameplay && SceneManager.GetActiveScene().name == "Mission"));
			Assert.Equal(("Night_Owl", 300L, 1), (game.pvpController.currentGuestName, game.gameSessionHandler.pvpGameSession.intel, SecurityRoomLevel(game)));
			Assert.True(File.Exists(Utility.DataPathWithDirectory("Replay") + "/BaseSession1.json"));
			Next(Raid());
			Assert.Equal(("IronMask", 400L, 2), (game.pvpController.currentGuestName, game.gameSessionHandler.pvpGameSession.intel, SecurityRoomLevel(game)));
			Next(Raid());
			Assert.Equal(("Silent_Jack", 500L, 3), (game.pvpController.currentGuestName, game.gameSessionHandler.pvpGameSession.intel, SecurityRoomLevel(game)));
			Assert.Equal(850, game.gameSessionHandler.intel);
			string battle = EngageAndRetreat(game, Raid());
			Assert.Equal(("1", "2"), (TestGame.ServerRecord("battles", battle)["isBot"], TestGame.ServerRecord("battles", battle)["status"]));

			Raid().PvpNextAction();
			Assert.Equal(TestGame.Text("noOpponentFound"), TestGame.AlertText());
			TestGame.Press("RightButton");
			TestGame.Scene("BaseBuilder");
		}
		finally
		{
			UsersBack(aside);
		}

		Next(RaidOn(first));
		Assert.Equal(second, game.pvpController.currentOpponentId);
		string real = EngageAndRetreat(game, Raid());
		Assert.Equal("0", TestGame.ServerRecord("battles", real)["isBot"]);
	}

	// Job 61: Next past the only real opponent raids a bundled bot, which names no player: its battle has no defender, and that player's
	// record and save on the server stay as they were.
	[Fact]
	public void BotAfterTheLastOpponentNamesNoPlayer()
	{
		string defender = Defender(3970);
		GameManager game = Player(3970);
		string aside = UsersAside(game.skApiHandler.Username, defender);
		try
		{
			MainDriver raid = RaidOn(defender);
			Dictionary<string, string> record = TestGame.ServerRecord("users", defender);
			string save = Path.Combine(TestGame.Server.DataDir, "sessions", defender + ".zip");
			byte[] zip = File.ReadAllBytes(save);
			Next(raid);
			Assert.Equal("Night_Owl", game.pvpController.currentGuestName);
			Dictionary<string, string> battle = TestGame.ServerRecord("battles", EngageAndRetreat(game, Raid()));
			Assert.Equal(("", "1"), (battle["defender"], battle["isBot"]));
			Assert.Equal(record, TestGame.ServerRecord("users", defender));
			Assert.Equal(zip, File.ReadAllBytes(save));
		}
		finally
		{
			UsersBack(aside);
		}
	}

	// Job 61: past builder stage II the first searches raid the scripted bot bases, counted in the save; when they run out a player is found.
	[Fact]
	public void FirstSearchesPastStageTwoRaidTheScriptedBots()
	{
		string defender = Defender(3900);
		GameManager game = Player(3900);
		BaseBuilt(game);
		BaseBar().LoadPvPSession();
		Assert.True(TestGame.Until(() => game.pvpController.isPvpBotGamePlay && SceneManager.GetActiveScene().name == "Mission"));
		Assert.Equal((200L, 1, 1), (game.gameSessionHandler.pvpGameSession.intel, SecurityRoomLevel(game), game.gameSessionHandler.userInfo.pvpBotBattleCount));
		Assert.NotEqual(defender, game.pvpController.currentOpponentId);
		Next(Raid());
		Assert.Equal((250L, 2, 2), (game.gameSessionHandler.pvpGameSession.intel, SecurityRoomLevel(game), game.gameSessionHandler.userInfo.pvpBotBattleCount));

		Next(Raid());
		Assert.Equal(defender, game.pvpController.currentOpponentId);
		Assert.False(game.pvpController.isPvpBotGamePlay);
		Assert.Equal(5, game.gameSessionHandler.userInfo.pvpBotBattleCount);
		Assert.Equal(3900, game.gameSessionHandler.pvpGameSession.honorPoints);
	}

	// Job 61: in the PvP tutorial's revenge step the battle log's button opens the raid loadout, whose play button raids the tutorial bot,
	// free; the raid's replay is stored with its battle.
	[Fact]
	public void TutorialRaidsTheTutorialBotFromTheBattleLog()
	{
		GameManager game = Player(0);
		BaseBar();
		MainCanvas.MainCanvasInstance.hudView = new GameObject("HudView");
		MissionTests.Loadout();
		// The step as the tutorial leaves it once its view is tapped away: completed, the tutorial still showing.
		BaseBuilderTutorialController tutorial = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController;
		tutorial.tutorialData = TutorialData.LoadData("BaseBuilderStepsv1");
		tutorial.currentTutorialStep = Array.Find(tutorial.tutorialData.tutorialSteps, step => step.location == "RevengeButton-PVP");
		tutorial.currentTutorialStep.completed = tutorial.isTutorialShowing = true;
		TestGame.Filled<BattleLog>(new GameObject("BattleLog")).battleButtonAction();
		UnityEngine.Object.FindObjectOfType<LevelScreen>().OnPlayButtonClick();
		Assert.Equal(150, game.gameSessionHandler.pvpGameSession.intel);
		Assert.Equal("DeathStar", game.pvpController.currentGuestName);
		Assert.True(File.Exists(Utility.DataPathWithDirectory("Replay") + "/BaseSession1.json"));
		TestGame.Scene("Mission");
		Assert.Equal(LOADED_LEVEL_TYPE.PVP, game.levelStates.LevelType);
		Assert.Equal(1000, game.gameSessionHandler.intel);
		EngageAndRetreat(game, Raid());
	}

	// Job 61: in the base tutorial's PvP step the base menu's PvP button opens the raid loadout, whose play button raids the first tutorial bot.
	[Fact]
	public void TutorialPvpStepRaidsTheFirstTutorialBotFromTheBaseMenu()
	{
		GameManager game = Player(0);
		MainMenuHandler menu = BaseBar().gameObject.AddComponent<MainMenuHandler>();
		MainCanvas.MainCanvasInstance.hudView = new GameObject("HudView");
		MissionTests.Loadout();
		BaseBuilderTutorialController tutorial = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController;
		tutorial.tutorialData = TutorialData.LoadData("BaseBuilderStepsv1");
		tutorial.currentTutorialStep = Array.Find(tutorial.tutorialData.tutorialSteps, step => step.location == "PVP-Open");
		tutorial.isTutorialShowing = true;
		menu.LoadPvPSession();
		UnityEngine.Object.FindObjectOfType<LevelScreen>().OnPlayButtonClick();
		Assert.Equal(LOADED_LEVEL_TYPE.PVP, game.levelStates.LevelType);
		Assert.Equal("DeathStar", game.pvpController.currentGuestName);
		Assert.Equal(GameSession.LoadFromPvPTutorialFile("bot1").intel, game.gameSessionHandler.pvpGameSession.intel);
	}

	// Job 74: an engaged raid spends its loadout's energy, once however it ends; a unit comes back per interval (600 s), the energy panel
	// counts down to the next one, and its first button fills the bar for badges.
	[Fact]
	public void RaidSpendsEnergyThatComesBackAndIsBought()
	{
		string defender = Defender(3800);
		GameManager game = Player(3800);
		GameSessionHandler session = game.gameSessionHandler;
		session.selectedArmories = new List<ArmoryModel> { game.skDataHolder.GetArmory("o59"), game.skDataHolder.GetArmory("o88") };
		EngageAndRetreat(game, RaidOn(defender));
		Assert.Equal(3, session.GetAvailableEnergy());
		Assert.Equal(3, session.gameSession.currentEnergy);

		ServerTimer.Instance.ServerStartupTime = ServerTimer.Instance.ServerTimeStamp + 605;
		Assert.True(TestGame.Until(() => session.GetAvailableEnergy() == 4, 40));
		EnergyPanel panel = TestGame.Built<EnergyPanel>("EnergyPanel");
		TestGame.Frames(1);
		Assert.StartsWith("00:09:5", panel.energytime.text);
		panel.EnergyAction(1);
		Assert.Equal(5, session.GetAvailableEnergy());
		Assert.Equal(0, session.badges);
	}

	// Job 74 rules: a raid costing more energy than is left empties the bar, no lower; the next search then stops at the energy panel.
	[Fact]
	public void EmptyEnergyStopsTheNextSearchAtTheEnergyPanel()
	{
		string defender = Defender(3850);
		GameManager game = Player(3850);
		GameSessionHandler session = game.gameSessionHandler;
		session.energyController.currentEnergy = 1;
		session.selectedArmories = new List<ArmoryModel> { game.skDataHolder.GetArmory("o59"), game.skDataHolder.GetArmory("o88") };
		RaidOn(defender).HomeAction();
		Assert.Equal(0, session.GetAvailableEnergy());

		TestGame.Scene("BaseBuilder");
		TestGame.Prefab<EnergyPanel>("Prefabs/Ingame_Prefabs/UI/Panels/EnergyPanel");
		long intel = session.intel;
		BaseBar().LoadPvPSession();
		TestGame.Frames(20);
		Assert.NotNull(MainCanvas.MainCanvasInstance.GetComponentInChildren<EnergyPanel>());
		Assert.Equal(intel, session.intel);
		Assert.Equal(LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, game.levelStates.LevelType);
	}

	// Job 74 rules: while unlimited energy lasts (to the server time it was given), an engaged raid takes no energy.
	[Fact]
	public void UnlimitedEnergyLetsARaidTakeNone()
	{
		string defender = Defender(3860);
		GameManager game = Player(3860);
		GameSessionHandler session = game.gameSessionHandler;
		session.selectedArmories = new List<ArmoryModel> { game.skDataHolder.GetArmory("o59"), game.skDataHolder.GetArmory("o88") };
		session.AddEnergyFreeTime(ServerTimer.Instance.ServerTimeStamp + 3600);
		RaidOn(defender).PvpEngageAction();
		Assert.Equal(5, session.GetAvailableEnergy());
	}

	// A player whose base is built (builder stage II, base and PvP tutorials done), with these honour points and its save on the server.
	static string Defender(int honor)
	{
		GameManager game = TestGame.Launch();
		BaseBuilt(game);
		game.gameSessionHandler.honorPoints = honor;
		game.gameSessionHandler.SaveAndUploadSession(true, true);
		string user = game.skApiHandler.Username;
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("users", user)?["activeBase"] == "1"));
		return user;
	}

	// The server stand-in serves the whole run: the other players' records are put aside while these players search; the folder they are in.
	static string UsersAside(params string[] kept)
	{
		string aside = TestGame.NewFolder("users");
		foreach (string file in Directory.GetFiles(Path.Combine(TestGame.Server.DataDir, "users")))
			if (Array.IndexOf(kept, Path.GetFileNameWithoutExtension(file)) < 0)
				File.Move(file, Path.Combine(aside, Path.GetFileName(file)));
		return aside;
	}

	static void UsersBack(string aside)
	{
		foreach (string file in Directory.GetFiles(aside))
			File.Move(file, Path.Combine(TestGame.Server.DataDir, "users", Path.GetFileName(file)));
	}

	static void BaseBuilt(GameManager game)
	{
		game.gameSessionHandler.gameSession.BBCompletedStage = GameSession.BaseBuilderStages.StageII;
		game.gameSessionHandler.BaseBuilderTutorialFinished = true;
		game.gameSessionHandler.PVPTutorialFinished = true;
	}

	// A new player with these honour points, once its first scene has loaded.
	static GameManager Player(int honor)
	{
		GameManager game = TestGame.Launch();
		Assert.True(TestGame.Until(() => SceneManager.GetActiveScene().name == game.sceneSwitcher.CurrentLoadedLevel()));
		game.gameSessionHandler.honorPoints = honor;
		return game;
	}

	// The base builder's bottom bar; its scene objects stay inactive, as only their fields are read.
	static BottomMenu BaseBar()
	{
		MainCanvas canvas = new GameObject("MainCanvas", typeof(Canvas)).AddComponent<MainCanvas>();
		GameObject scene = new GameObject("BaseBuilderUI");
		scene.SetActive(false);
		canvas.baseBuilderUiHandler = scene.AddComponent<BaseBuilderUIHandler>();
		canvas.baseBuilderUiHandler.tutorialController = scene.AddComponent<BaseBuilderTutorialController>();
		return scene.AddComponent<BottomMenu>();
	}

	// The raid on this opponent, found from the base bar: the mission's level manager and driver as the Mission scene holds them. They stay
	// inactive, as their Start and Update run the mission's level, which these tests don't build.
	static MainDriver RaidOn(string opponent)
	{
		GameManager game = GameManager.Instance;
		if (SceneManager.GetActiveScene().name != "Mission")
			BaseBar().LoadPvPSession();
		Assert.True(TestGame.Until(() => SceneManager.GetActiveScene().name == "Mission" && game.pvpController.currentOpponentId == opponent));
		return Raid();
	}

	static MainDriver Raid()
	{
		GameObject scene = new GameObject("LevelManager");
		scene.SetActive(false);
		LevelManager level = scene.AddComponent<LevelManager>();
		LevelManager.Instance = level;
		level.objectiveController = new ObjectiveController();
		level.damageController = new BaseDamageController();
		level.inputController = scene.AddComponent<InputController>();
		level.tutorialController = scene.AddComponent<TutorialController>();
		level.playerController = scene.AddComponent<PlayerControl>();
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		level.cameraController = camera.AddComponent<CameraController>();
		camera.SetActive(false);
		level.cameraController.playerTransform = level.playerController.transform;
		level.cameraController.extents = scene.AddComponent<BoxCollider2D>();
		level.mainDriver = TestGame.Filled<MainDriver>(scene);
		return level.mainDriver;
	}

	// The raid's Next button: the mission scene is left for the loading scene and loaded again.
	static void Next(MainDriver raid)
	{
		raid.PvpNextAction();
		TestGame.Scene("SceneSwitcher");
		TestGame.Scene("Mission");
	}

	// The retreat button, pressed through the engine: the result screen it ends on is a prefab (not written), and the engine logs that failure.
	static void Retreat(MainDriver raid)
	{
		raid.Invoke("PvpRetreatAction", 0f);
	}

	// The raid engaged, then left by its retreat button; its battle's id, once the server holds the battle's replay.
	static string EngageAndRetreat(GameManager game, MainDriver raid)
	{
		raid.PvpEngageAction();
		Assert.True(TestGame.Until(() => game.skPvPHandler.currentBattleId != ""));
		string battle = game.skPvPHandler.currentBattleId;
		Retreat(raid);
		Assert.True(TestGame.Until(() => TestGame.ServerRecord("battles", battle)?["sessionFile"] == battle + ".zip"));
		return battle;
	}

	// The leaderboard panel on the base's canvas, with its inactive row templates in their lists as the panel prefab holds them; started.
	static LeaderBoardHandler LeaderBoard()
	{
		BaseBar();
		GameObject panel = new GameObject("LeaderBoardPanel");
		panel.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
		LeaderBoardHandler board = panel.AddComponent<LeaderBoardHandler>();
		foreach (string template in new[] { "_topLeaderBoardItem", "myLeagueItem", "_localLeaderBoardItem" })
		{
			GameObject row = TestGame.Filled<LeaderBoardItem>(new GameObject(template)).gameObject;
			row.transform.SetParent(new GameObject(template + "List").transform, false);
			row.transform.parent.SetParent(panel.transform, false);
			row.SetActive(false);
			typeof(LeaderBoardHandler).GetField(template, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(board, row);
		}
		TestGame.Wire(board);
		TestGame.Frames(1);
		return board;
	}

	static string Field(Component behaviour, string text)
	{
		return ((Text)behaviour.GetType().GetField(text, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(behaviour)).text;
	}

	static int SecurityRoomLevel(GameManager game)
	{
		return game.gameSessionHandler.pvpGameSession.missionbase.roomsList.Find(room => room.objectCode == "o1").objectLevel;
	}

	static RoomModel SecurityRoom(GameManager game)
	{
		return game.gameSessionHandler.gameSession.missionbase.roomsList.Find(room => room.objectCode == "o1");
	}
}
