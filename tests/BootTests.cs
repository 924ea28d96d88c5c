using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text.Json;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
	static Server server = TestGame.Server;
	static bool down;
	static readonly HttpClient http = new HttpClient();

	// The device loses the server: it stops until the test brings it back on the same address and data.
	static void ServerDown()
	{
		server.Stop();
		down = true;
	}

	static void ServerUp()
	{
		if (down)
			server = Server.Start(new Uri(server.Url).Port, server.DataDir);
		down = false;
	}

	// Another player's request to the server.
	static Dictionary<string, JsonElement> Ask(string pathAndQuery)
	{
		return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(http.GetStringAsync(server.Url + pathAndQuery).Result);
	}

	// The server's record of a player, as another device's saves leave it.
	static Dictionary<string, string> Record(string user, string key = null, string value = null)
	{
		var record = TestGame.ServerRecord("users", user);
		if (key != null)
		{
			record[key] = value;
			File.WriteAllText(Path.Combine(server.DataDir, "users", user + ".json"), JsonSerializer.Serialize(record));
		}
		return record;
	}

	// The Launch scene's GameManager on this device, without waiting for the first scene.
	static GameManager StartGame(bool newDevice)
	{
		TestGame.Restart(newDevice);
		new GameObject("GameManager").AddComponent<GameManager>();
		return GameManager.Instance;
	}

	static GameObject Alert(GameManager game)
	{
		Assert.True(TestGame.Until(() => game.uiManager.AlertControllerInstance.CurrentAlert != null, 600), "no alert");
		return game.uiManager.AlertControllerInstance.CurrentAlert;
	}

	// A device that played online before now starts without the server and takes the offline offer.
	static GameManager OfflineLaunch()
	{
		ServerDown();
		GameManager game = StartGame(false);
		Alert(game);
		Assert.Equal(LocalizationManager.Instance.GetText("launchInOffline"), TestGame.AlertText("Message"));
		TestGame.Press("RightButton");
		Assert.True(TestGame.FirstScene());
		return game;
	}

	// The settings panel as its prefab holds it.
	static SettingsHandler SettingsPanel()
	{
		GameObject panel = new GameObject("SettingsPanel");
		panel.SetActive(false);
		SettingsHandler settings = panel.AddComponent<SettingsHandler>();
		settings.languageButton = new GameObject("Language");
		settings.currentLanguage = new GameObject("Current").AddComponent<Text>();
		settings.musicIcon = new GameObject("MusicIcon").AddComponent<Image>();
		settings.musicText = new GameObject("MusicText").AddComponent<Image>();
		settings.soundIcon = new GameObject("SoundIcon").AddComponent<Image>();
		settings.soundText = new GameObject("SoundText").AddComponent<Image>();
		settings.trajectroyIcon = new GameObject("TrajectoryIcon").AddComponent<Image>();
		panel.SetActive(true);
		return settings;
	}

	// The scene's main canvas with screens that live in the scene.
	static MainCanvas Canvas(params string[] screens)
	{
		MainCanvas canvas = new GameObject("MainCanvas").AddComponent<MainCanvas>();
		canvas.gameObject.AddComponent<Canvas>();
		foreach (string name in screens)
			new GameObject(name).transform.SetParent(canvas.transform, false);
		return canvas;
	}

	// Jobs 4, 15: without the server a known device may start offline on its saved game info; the internet check calls back once the server returns.
	[Fact]
	public void OfflineLaunchRunsOnSavedGameInfoAndInternetCheckCallsBackWhenServerReturns()
	{
		TestGame.Launch();
		try
		{
			GameManager game = OfflineLaunch();
			Assert.False(InternetValidator.Instance.IsInternetAvailable);
			Assert.True(game.isOfflineMode);
			Assert.Equal("LevelMapScene", game.sceneSwitcher.CurrentLoadedLevel());
			Assert.NotNull(game.skDataHolder.GetArmory("o59"));

			bool back = false;
			InternetValidator.Instance.CheckForInternet(0.5f, () => back = true);
			TestGame.Frames(30);
			Assert.False(back);
			ServerUp();
			Assert.True(TestGame.Until(() => back, 100));
			Assert.True(InternetValidator.Instance.IsInternetAvailable);
		}
		finally
		{
			ServerUp();
		}
	}

	// Jobs 4, 7: what was saved while offline is laid over the server's save at the next online launch.
	[Fact]
	public void OfflineProgressIsKeptByTheNextOnlineLaunch()
	{
		int badges = TestGame.Launch().gameSessionHandler.badges;
		try
		{
			GameManager game = OfflineLaunch();
			game.gameSessionHandler.UpdateScore(0, 0, 5, 0);
			game.gameSessionHandler.SaveAndUploadSession();
			Assert.True(File.Exists(Path.Combine(Utility.DataPathWithDirectory("Offline"), "GameSession.json")));
		}
		finally
		{
			ServerUp();
		}
		GameManager online = TestGame.Launch(newDevice: false);
		Assert.False(online.isOfflineMode);
		Assert.True(online.isOfflineSessionSync);
		Assert.Equal(badges + 5, online.gameSessionHandler.badges);
		Assert.False(online.gameSessionHandler.userInfo.isOfflineModeInPreviousLaunch);
	}

	// Jobs 4, 23: a support mail sent offline stops at the no-internet alert; its retry, once back online, leaves the save as it is.
	[Fact]
	public void SupportMailSentOfflineLeavesTheSaveAloneOnRetry()
	{
		GameManager game = TestGame.Launch();
		game.gameSessionHandler.badges += 5;
		int badges = game.gameSessionHandler.badges;
		GameObject panel = new GameObject("SupportPanel");
		panel.SetActive(false);
		SettingsHandler settings = TestGame.Filled<SettingsHandler>(panel);
		settings.OnEmailFieldEdited("player@mail.example");
		settings.OnSubjectFieldEdited("Help");
		try
		{
			ServerDown();
			InternetValidator.Instance.IsInternetAvailable = false;
			settings.SupportSendButtonAction();
			Assert.Equal(LocalizationManager.Instance.GetText("internetUnavailable"), TestGame.AlertText("Message"));
		}
		finally
		{
			ServerUp();
		}
		TestGame.Press("RightButton");
		Assert.False(TestGame.Until(() => game.gameSessionHandler.badges != badges));
	}

	// Job 4: a first launch cannot go offline; it asks to retry and completes once the server is back.
	[Fact]
	public void FirstLaunchWithoutServerAsksToRetryAndCompletesWhenItReturns()
	{
		GameManager game;
		GameObject alert;
		try
		{
			ServerDown();
			game = StartGame(true);
			alert = Alert(game);
		}
		finally
		{
			ServerUp();
		}
		Assert.Equal(LocalizationManager.Instance.GetText("networkFirstLaunch"), TestGame.AlertText("Message"));
		Assert.Null(alert.transform.Find("LeftButton"));
		TestGame.Press("RightButton");
		Assert.True(TestGame.FirstScene());
		Assert.False(game.isOfflineMode);
		Assert.True(File.Exists(Path.Combine(server.DataDir, "users", game.skApiHandler.Username + ".json")));
	}

	// Job 5: a version that game info does not list stops the launch at the update alert.
	[Fact]
	public void UnsupportedVersionStopsTheLaunchAtTheUpdateAlert()
	{
		Environment.SetEnvironmentVariable("GAME_VERSION", "0.9");
		try
		{
			GameManager game = StartGame(true);
			Alert(game);
			Assert.Equal(LocalizationManager.Instance.GetText("updateRequired").ToUpper(), TestGame.AlertText("Title"));
			TestGame.Press("RightButton");
			TestGame.Frames(100);
			Assert.Equal("Launch", SceneManager.GetActiveScene().name);
			Assert.Equal(string.Empty, game.sceneSwitcher.CurrentLoadedLevel());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_VERSION", null);
		}
	}

	// Jobs 3, 6: a new player starts with the first level's income, the default honour and the level-1 storage from game info, kept encrypted for the next start.
	[Fact]
	public void NewPlayerStartsWithGameInfoValuesAndTheRefinedInfoIsKeptEncrypted()
	{
		GameSessionHandler player = TestGame.Launch().gameSessionHandler;
		Assert.Equal(1, player.level);
		Assert.Equal(1000, player.intel);
		Assert.Equal(10, player.badges);
		Assert.Equal(100, player.honorPoints);
		Assert.Equal(5000 + 5000, player.totalIntelStorage);

		Assert.DoesNotContain("masterValues", File.ReadAllText(Path.Combine(Utility.DataPathWithDirectory("LocalDB"), "RefinedGameInfo.json")));
		SKDataHolder saved = TestGame.Launch(newDevice: false).skDataHolder;
		Assert.Equal("1.0", saved.masterValues.supportedAppVersions);
		Assert.Equal(10000, saved.GetMaxStorageForEntity("oc3", "o1", 2).intel);
		Assert.Equal(15000, saved.GetMaxStorageForEntity("oc6", "o14", 9).intel);
	}

	// Job 3: a player whose base is being raided waits at the launch until the raid is over.
	[Fact]
	public void LaunchWaitsWhileTheBaseIsUnderAttack()
	{
		string me = TestGame.Launch().skApiHandler.Username;
		string attacker = Ask("/users/login.json?username=")["userDet"].GetProperty("username").GetString();
		string battle = Ask("/battle/startPvPBattle.json?username=" + attacker + "&neighbour=" + me)["battleId"].GetString();

		GameManager game = StartGame(false);
		Alert(game);
		string wait = LocalizationManager.Instance.GetText("youAreUnderAttack");
		Assert.StartsWith(wait.Substring(0, wait.IndexOf('#')), TestGame.AlertText("Message"));
		Assert.DoesNotContain("#", TestGame.AlertText("Message"));
		TestGame.Frames(60);
		Assert.Equal("Launch", SceneManager.GetActiveScene().name);

		Ask("/battle/endPvPBattle.json?username=" + attacker + "&battleId=" + battle + "&status=1&honorPoints=10");
		TestGame.Press("RightButton");
		Assert.True(TestGame.FirstScene());
		Assert.Equal(me, game.skApiHandler.Username);
	}

	// Job 3: a server that answers but fails the latest-version request gets one retry a second, no more, also past the
	// request time-out.
	[Fact]
	public void FailingLatestVersionIsRetriedOnceASecond()
	{
		string user = TestGame.Launch().skApiHandler.Username;
		string record = Path.Combine(server.DataDir, "users", user + ".json");
		string saved = File.ReadAllText(record);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		try
		{
			File.WriteAllText(record, "broken");
			Console.SetOut(TextWriter.Synchronized(log));
			StartGame(false);
			TestGame.Frames((int)(2 * GameConstants.REQUEST_TIMEOUT / 0.05f));
		}
		finally
		{
			Console.SetOut(console);
			File.WriteAllText(record, saved);
		}
		int requests = log.ToString().Split("/game-info/latest-version.json user=" + user + " -> 500").Length - 1;
		Assert.InRange(requests, GameConstants.REQUEST_TIMEOUT, 2 * GameConstants.REQUEST_TIMEOUT + 1);
	}

	// Job 7: the save is encrypted on the device, sent plain in the zip, and read back after a download.
	[Fact]
	public void SessionIsEncryptedOnDeviceSentPlainAndRestoredFromTheServer()
	{
		GameManager game = TestGame.Launch();
		GameSessionHandler player = game.gameSessionHandler;
		string user = game.skApiHandler.Username;
		int badges = player.badges + 7;
		player.UpdateScore(0, 0, 7, 0);
		player.SaveAndUploadSession(true, true);
		Assert.True(TestGame.Until(() => Record(user)["badges"] == badges.ToString()));

		string local = Path.Combine(Utility.DataPathWithDirectory("ServerDB"), "GameSession.json");
		Assert.DoesNotContain("badges", File.ReadAllText(local));
		Assert.Contains("\"badges\":" + badges, AESCryptography.Decrypt(File.ReadAllText(local)).Replace(" ", ""));
		using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(server.DataDir, "sessions", user + ".zip")))
		using (StreamReader entry = new StreamReader(zip.GetEntry("GameSession.json").Open()))
			Assert.Contains("\"badges\":" + badges, entry.ReadToEnd().Replace(" ", ""));

		player.badges = 0;
		player.SaveAndUploadSession();
		bool? downloaded = null;
		game.StartCoroutine(game.skApiHandler.DownloadingSession(ok => downloaded = ok));
		Assert.True(TestGame.Until(() => downloaded != null));
		Assert.DoesNotContain("badges", File.ReadAllText(local));
		player.ResumeUserSession();
		Assert.Equal(badges, player.badges);

		// With no save on the server the download reports a failure.
		File.Delete(Path.Combine(server.DataDir, "sessions", user + ".zip"));
		downloaded = null;
		game.StartCoroutine(game.skApiHandler.DownloadingSession(ok => downloaded = ok));
		Assert.True(TestGame.Until(() => downloaded != null));
		Assert.False(downloaded);
	}

	// Job 7: a device whose base file is gone while its save remains takes the save from the server at launch.
	[Fact]
	public void LaunchWithoutTheBaseFileTakesTheSaveFromTheServer()
	{
		string user = TestGame.Launch().skApiHandler.Username;
		Assert.True(TestGame.Until(() => File.Exists(Path.Combine(server.DataDir, "sessions", user + ".zip"))));
		string baseFile = Path.Combine(Utility.DataPathWithDirectory("ServerDB"), "BaseSession1.json");
		File.Delete(baseFile);
		TestGame.Launch(newDevice: false);
		Assert.True(File.Exists(baseFile));
	}

	// Job 9: back from the background the game reloads only when the server holds a newer save: it downloads it and opens the first scene again.
	[Fact]
	public void ResumeReloadsOnlyWhenTheServerHoldsANewerSave()
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		UserInfo info = game.gameSessionHandler.userInfo;
		string user = game.skApiHandler.Username;
		int session = info.sessionNumber;
		game.gameSessionHandler.SaveAndUploadSession(true, true);
		Assert.True(TestGame.Until(() => Record(user)["sessionSaveCount"] == info.sessionSaveNumber.ToString()));
		game.gameObject.SendMessage("OnApplicationPause", false);
		TestGame.Frames(60);
		Assert.Equal(session, game.gameSessionHandler.userInfo.sessionNumber);
		Assert.Equal("LevelMapScene", SceneManager.GetActiveScene().name);

		Record(user, "sessionCount", (session + 1).ToString());
		game.gameObject.SendMessage("OnApplicationPause", false);
		Assert.True(TestGame.Until(() => game.gameSessionHandler.userInfo.sessionNumber == session + 2));
		TestGame.Scene("SceneSwitcher");
		TestGame.Scene("LevelMapScene");
	}

	// Job 10: the league refresh writes the server's league into the session and reloads both boards.
	[Fact]
	public void LeagueRefreshWritesTheLeagueIntoTheSessionAndReloadsTheBoards()
	{
		GameManager game = TestGame.Launch();
		GameSession session = game.gameSessionHandler.gameSession;
		session.currentLeagueid = string.Empty;
		session.currentLeagueEndTimeStamp = 0;
		game.gameSessionHandler.weeklyHonorPoints = 5;
		game.skApiHandler.leagueLeaderBoardInfo = game.skApiHandler.globalLeaderBoardInfo = null;

		game.skApiHandler.RefreshLeaderBoardStatusFromServer();
		Assert.True(TestGame.Until(() => game.skApiHandler.leagueLeaderBoardInfo != null && game.skApiHandler.globalLeaderBoardInfo != null));
		DateTime now = DateTime.UtcNow;
		Assert.Equal(ISOWeek.GetYear(now) + "W" + ISOWeek.GetWeekOfYear(now).ToString("00"), session.currentLeagueid);
		long end = session.currentLeagueEndTimeStamp - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Assert.InRange(end, 1, 7 * 86400);
		Assert.True(session.currentLeagueRank >= 1);
		Assert.Equal(session.currentLeagueRank.ToString(), game.skApiHandler.leagueLeaderBoardInfo["usersRank"]);
		Assert.Equal(0, game.gameSessionHandler.weeklyHonorPoints);
	}

	// Job 11: a scene load goes through the loading scene to the scene asked for, and back to the previous one.
	[Fact]
	public void SceneLoadGoesThroughTheLoadingSceneAndBackToThePreviousOne()
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		List<string> loaded = new List<string>();
		game.sceneSwitcher.OnLevelLoaded += loaded.Add;

		game.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
		Assert.True(game.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().animContainer.activeSelf);
		TestGame.Scene("SceneSwitcher");
		TestGame.Scene("BaseBuilder");
		// The base builder scene holds the main canvas, which the loading screen turns to on leaving it.
		Canvas();
		Assert.Equal(new[] { "BaseBuilder" }, loaded);
		Assert.Equal(LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, game.levelStates.LevelType);
		Assert.Equal("LevelMapScene", game.sceneSwitcher.PreviousLoadedLevel());

		game.sceneSwitcher.LoadPreviousLevel();
		TestGame.Scene("LevelMapScene");
		Assert.Equal(new[] { "BaseBuilder", "LevelMapScene" }, loaded);
	}

	// Job 12: the back key does nothing during the tutorial, then closes the alert, then the screen, then leaves the map for the base.
	[Fact]
	public void BackKeyClosesAlertThenScreenThenLeavesTheMap()
	{
		GameManager game = TestGame.Launch();
		TestGame.Scene("LevelMapScene");
		GameObject panel = Canvas("SettingsPanel").transform.Find("SettingsPanel").gameObject;
		game.uiManager.CreateScreen("SettingsPanel", true, string.Empty, false);
		Action back = () =>
		{
			Input.PressKey(KeyCode.Escape);
			TestGame.Frames(1);
		};

		back();
		Assert.Single(game.uiManager.panelSwitcher.ScreenTraceStack);

		game.gameSessionHandler.gameSession.BBCompletedStage = GameSession.BaseBuilderStages.StageII;
		game.gameSessionHandler.CampaignTutorialLevel = GameConstants.CT_COMPLETED_STAGEIV;
		bool? right = null, byBack = null;
		game.uiManager.AlertControllerInstance.ShowCommonAlert("title", "message", "no", "yes", AlertType.NormalOkCancelAlert);
		game.uiManager.AlertControllerInstance.AlertDismissAction += (r, b) => { right = r; byBack = b; };
		back();
		Assert.Null(game.uiManager.AlertControllerInstance.CurrentAlert);
		Assert.False(right);
		Assert.True(byBack);
		Assert.Single(game.uiManager.panelSwitcher.ScreenTraceStack);

		back();
		Assert.Empty(game.uiManager.panelSwitcher.ScreenTraceStack);
		Assert.False(panel.activeSelf);
		Assert.Equal("LevelMapScene", game.sceneSwitcher.CurrentLoadedLevel());

		back();
		Assert.Equal("BaseBuilder", game.sceneSwitcher.CurrentLoadedLevel());
		Assert.Equal(LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, game.levelStates.LevelType);
	}

	// Job 13: screens stack up and come back in order, the same screen is not stacked twice, and an alert tells which button closed it.
	[Fact]
	public void ScreensStackAndComeBackAndAlertsReportTheirButton()
	{
		UIManager ui = TestGame.Launch().uiManager;
		MainCanvas canvas = Canvas("Settings", "Credits");
		GameObject settings = ui.CreateScreen("Settings", true, string.Empty, false);
		Assert.Same(canvas.transform.Find("Settings").gameObject, settings);
		GameObject credits = ui.CreateScreen("Credits", true, string.Empty, false);
		ui.CreateScreen("Credits", true, string.Empty, false);
		Assert.Equal(2, ui.panelSwitcher.ScreenTraceStack.Count);
		Assert.False(settings.activeSelf);
		Assert.True(credits.activeSelf);

		ui.BackClick();
		Assert.True(settings.activeSelf);
		Assert.False(credits.activeSelf);
		ui.HomeClick();
		Assert.Empty(ui.panelSwitcher.ScreenTraceStack);

		bool? right = null;
		ui.AlertControllerInstance.ShowCommonAlert("RESET GAME", "SURE?", "CANCEL", "RESET", AlertType.NormalOkCancelAlert);
		ui.AlertControllerInstance.AlertDismissAction += (r, b) => right = r;
		Assert.Equal("CANCEL", TestGame.AlertText("LeftButton/Text"));
		TestGame.Press("RightButton");
		Assert.True(right);
		Assert.False(ui.AlertControllerInstance.AlertActiveInHierarchy());
	}

	// A player signed in to Google Play Games on this device, as the test signs one in; it keeps the achievements reported.
	internal class SignedIn : UnityEngine.SocialPlatforms.ISocialPlatform, UnityEngine.SocialPlatforms.ILocalUser
	{
		public List<string> reports = new List<string>();
		public string id { get; set; }
		public string userName { get { return "Player"; } }
		public bool authenticated { get { return true; } }
		public bool underage { get { return false; } }
		public UnityEngine.SocialPlatforms.ILocalUser localUser { get { return this; } }
		public void Authenticate(Action<bool> callback) { callback(true); }
		public void ReportScore(long score, string board, Action<bool> callback) { }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { reports.Add(achievementID + " " + progress); callback(true); }
		public void LoadAchievements(Action<UnityEngine.SocialPlatforms.IAchievement[]> callback) { }
		public void LoadAchievementDescriptions(Action<UnityEngine.SocialPlatforms.IAchievementDescription[]> callback) { }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}

	// Job 14: a player signed in to Google Play Games at the launch has this save linked to the id, and another device
	// signing in with the id gets that save.
	[Fact]
	public void PlayGamesIdLinksTheSaveAndBringsItToAnotherDevice()
	{
		string playId = "g" + Guid.NewGuid().ToString("N");
		Social.Active = new SignedIn { id = playId };
		try
		{
			GameManager first = TestGame.Launch();
			string user = first.skApiHandler.GetSKUDID();
			Assert.True(TestGame.Until(() => first.skApiHandler.Username == playId));
			Assert.Equal(playId, Record(user)["facebookId"]);
			first.gameSessionHandler.UpdateScore(0, 0, 11, 0);
			int badges = first.gameSessionHandler.badges;
			first.gameSessionHandler.SaveAndUploadSession(true, true);
			Assert.True(TestGame.Until(() => Record(user)["badges"] == badges.ToString()));

			GameManager second = TestGame.Launch();
			Assert.True(TestGame.Until(() => second.skApiHandler.GetSKUDID() == user && second.gameSessionHandler.badges == badges));
		}
		finally
		{
			Social.Active = null;
		}
	}

	// Job 16: the clock starts at the server's time and counts on with the frames, a tick each whole second.
	[Fact]
	public void ServerClockStartsAtServerTimeAndCountsWithFrames()
	{
		TestGame.Launch();
		ServerTimer clock = ServerTimer.Instance;
		Assert.InRange(clock.ServerStartupTime, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 30, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		long start = clock.ServerTimeStamp;
		List<long> ticks = new List<long>();
		clock.OnCurrentTime += ticks.Add;
		TestGame.Frames(61);
		Assert.InRange(clock.ServerTimeStamp - start, 3, 4);
		Assert.Equal(clock.ServerTimeStamp - start, ticks.Count);
		Assert.Equal(clock.ServerTimeStamp, ticks[ticks.Count - 1]);
	}

	// Job 17: a timer fires once after its time, waits while paused, and is dropped when removed or when a scene load starts.
	[Fact]
	public void TimersFireOnceAndStopWhilePausedRemovedOrOnSceneLoad()
	{
		GameManager game = TestGame.Launch();
		TimeManager timers = game.timeManager;
		int fired = 0, removed = 0, ofEnemy = 0, pauses = 0;
		GameObject enemy = new GameObject("Enemy");
		OnCompletion remove = () => removed++;
		timers.OnPause += () => pauses++;
		timers.AddTimer(1f, () => fired++);
		timers.AddTimer(0.5f, remove);
		timers.AddTimer(0.5f, () => ofEnemy++, enemy);
		timers.RemoveTimer(remove);
		timers.RemoveAllTimers(enemy);

		timers.Pause();
		timers.Pause();
		TestGame.Frames(40);
		Assert.Equal(0, fired);
		Assert.Equal(1, pauses);
		timers.Resume();
		TestGame.Frames(30);
		Assert.Equal(1, fired);
		TestGame.Frames(30);
		Assert.Equal(1, fired);
		Assert.Equal(0, removed + ofEnemy);

		timers.AddTimer(1f, () => fired++);
		game.LoadScene("LevelMapScene");
		TestGame.Frames(40);
		Assert.Equal(1, fired);
	}

	// Job 18: the music and sound buttons mute what is playing and what plays next, and are saved with the user.
	[Fact]
	public void MusicAndSoundButtonsMuteThePlayersAndAreSaved()
	{
		GameManager game = TestGame.Launch();
		SettingsHandler settings = SettingsPanel();
		AudioSource music = AudioSources.Instance.audioSources[0];
		AudioSource alarm = AudioSources.Instance.audioSources[2];
		SoundManager.Instance.PlayMusic(music, "music_levelmap");
		SoundManager.Instance.PlaySound(alarm, "sfx_alarm", false, true);
		Assert.True(music.isPlaying && alarm.isPlaying);
		Assert.False(music.mute || alarm.mute);

		settings.MusicBtnCkick();
		Assert.True(music.mute);
		Assert.False(alarm.mute);
		settings.SoundButtonClick();
		Assert.True(alarm.mute);
		AudioSource tap = AudioSources.Instance.audioSources[1];
		Assert.True(tap.mute);
		Assert.Equal(0f, tap.volume);
		// A loop started while muted keeps its volume for the unmute.
		AudioSource loop = AudioSources.Instance.audioSources[3];
		SoundManager.Instance.PlaySound(loop, "sfx_ladder_loop", false, true);
		Assert.True(loop.mute);
		game.gameSessionHandler.SaveAndUploadSession();
		UserInfo saved = UserInfo.LoadFromFile();
		Assert.False(saved.musicOn || saved.soundOn);

		settings.MusicBtnCkick();
		settings.SoundButtonClick();
		Assert.False(music.mute || alarm.mute || loop.mute);
		Assert.Equal(1f, loop.volume);
		Assert.True(game.gameSessionHandler.userInfo.musicOn && game.gameSessionHandler.userInfo.soundOn);
	}

	// Job 19: choosing a language reloads the game, which downloads game info again and reopens the first scene.
	[Fact]
	public void LanguageChoiceReloadsTheGameWithFreshGameInfo()
	{
		GameManager game = TestGame.Launch();
		string gameInfo = Path.Combine(Utility.DataPathWithDirectory("GameInfo"), "GameInfo.json");
		File.SetLastWriteTimeUtc(gameInfo, new DateTime(2000, 1, 1));
		List<string> loads = new List<string>();
		game.sceneSwitcher.OnLoadStarted += loads.Add;

		SettingsHandler settings = SettingsPanel();
		settings.LanguageButtonClick(2);
		TestGame.Press("RightButton");
		Assert.Equal(1, PlayerPrefs.GetInt("LanguageSwitched"));
		Assert.True(TestGame.Until(() => loads.Count > 0));
		Assert.Equal("LevelMapScene", loads[0]);
		Assert.True(File.GetLastWriteTimeUtc(gameInfo).Year > 2000);
		Assert.Equal(0, PlayerPrefs.GetInt("LanguageSwitched"));
	}
}
