using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests
{
	// Jobs 1, 2, 3, 6, 8: splash, initial asset bundles, first-run files, login, game info refined, session uploaded, first scene asked for.
	[Fact]
	public void NewPlayerLaunchRegistersRefinesUploadsAndOpensTheMap()
	{
		GameManager game = TestGame.Launch();
		string data = Utility.DataPathWithDirectory();
		string user = game.skApiHandler.Username;
		Assert.False(string.IsNullOrEmpty(user));
		Assert.True(File.Exists(Path.Combine(data, "ServerDB", "GameSession.json")));
		Assert.True(File.Exists(Path.Combine(data, "LocalDB", "RefinedGameInfo.json")));
		Assert.True(File.Exists(Path.Combine(TestGame.Server.DataDir, "sessions", user + ".zip")));
		Assert.Equal("LevelMapScene", game.sceneSwitcher.CurrentLoadedLevel());
		Assert.NotNull(game.skDataHolder.GetArmory("o59"));
		Assert.True(game.assetBundleManager.IsBundleLoaded("Hero"));
	}

	// Jobs 1, 3: a second start on the same device loads the initial asset bundles again and resumes the saved user instead of registering again.
	[Fact]
	public void SecondLaunchResumesTheSavedUser()
	{
		string user = TestGame.Launch().skApiHandler.Username;
		GameManager again = TestGame.Launch(newDevice: false);
		Assert.Equal(user, again.skApiHandler.Username);
		Assert.True(again.assetBundleManager.IsBundleLoaded("Hero"));
	}
}
