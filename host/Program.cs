// The start: does the engine's part for the first scene "Launch" and no more (settings, the scene's GameManager object, frames).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 60f;

    // Usage: Host [--data DIR] [--seconds N]
    public static void Main(string[] args)
    {
        double seconds = 0;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data")
                Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.GetFullPath(args[i + 1]));
            else if (args[i] == "--seconds")
                seconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
        }
        Console.WriteLine("Data folder: " + Application.persistentDataPath);

        // The first scene and the one object it holds.
        SceneManager.LoadScene("Launch");
        new GameObject("GameManager").AddComponent<GameManager>();

        // Frames at 60 per second of real time, until the game leaves the scene or the time limit ends.
        Stopwatch clock = Stopwatch.StartNew();
        while (SceneManager.GetActiveScene().name == "Launch" && (seconds <= 0 || clock.Elapsed.TotalSeconds < seconds))
        {
            double due = clock.Elapsed.TotalSeconds + FrameTime;
            PlayerLoopHost.Frame(FrameTime);
            int wait = (int)((due - clock.Elapsed.TotalSeconds) * 1000);
            if (wait > 0)
                Thread.Sleep(wait);
        }

        string scene = SceneManager.GetActiveScene().name;
        if (scene != "Launch" && GameManager.Instance != null && GameManager.Instance.sceneSwitcher != null)
            scene += " (loading " + GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() + ")";
        Console.WriteLine("Scene reached: " + scene);
        // A launch that waits on an alert (offline, update, under attack) tells the user why.
        GameObject alert = GameManager.Instance != null ? GameManager.Instance.uiManager.AlertControllerInstance.CurrentAlert : null;
        if (alert != null)
            Console.WriteLine("Alert on screen: " + alert.transform.Find("Title").GetComponent<Text>().text + ": " + alert.transform.Find("Message").GetComponent<Text>().text);
        // The player ends with the game's own threads, as on a device.
        Environment.Exit(0);
    }
}
