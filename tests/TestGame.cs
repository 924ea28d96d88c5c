using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the host does: the engine stand-in's frames, a data folder of its own, the server stand-in in this process.
public static class TestGame
{
	public static readonly GameServer.Server Server;

	static TestGame()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Server = GameServer.Server.Start(0, NewFolder("server"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		string src = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(SourceFile())), "src");
		Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", Path.Combine(src, "Resources"));
		Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH", Path.Combine(src, "StreamingAssets"));
	}

	static string SourceFile([CallerFilePath] string path = "")
	{
		return path;
	}

	public static string NewFolder(string name)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// A fresh engine on the Launch scene; a new device has an empty data folder.
	public static string Restart(bool newDevice = true)
	{
		PlayerLoopHost.Reset();
		// As in a new process, the game's statics kept for the life of the process start empty: the store connection, the analytics queue.
		typeof(IAPController).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(SKAnalytics).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		if (newDevice)
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", NewFolder("device"));
		SceneManager.LoadScene("Launch");
		return Application.persistentDataPath;
	}

	// The start: the Launch scene's GameManager, then frames until the game asks for its first scene.
	public static GameManager Launch(bool newDevice = true)
	{
		Restart(newDevice);
		new GameObject("GameManager").AddComponent<GameManager>();
		Assert.True(Until(() => SceneManager.GetActiveScene().name != "Launch", 4000), "the launch did not reach its first scene");
		return GameManager.Instance;
	}

	public static bool Until(Func<bool> done, int maxFrames = 600)
	{
		return PlayerLoopHost.RunUntil(done, maxFrames, 0.05f);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			PlayerLoopHost.Frame(0.05f);
	}
}
