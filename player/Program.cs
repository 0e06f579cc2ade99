// The start: applies the settings, opens the first scene and runs frames until the game loads its menu or game
// scene (or for the number of frames given), printing the game's log.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0].Length > 0)
            EngineHost.DataPath = args[0];
        int frames = args.Length > 1 ? int.Parse(args[1]) : 0;
        if (string.IsNullOrEmpty(EngineHost.ServerAddress))
            EngineHost.ServerAddress = "http://127.0.0.1:8787";
        int ntpPort = int.Parse(Environment.GetEnvironmentVariable("SERVER_NTP_PORT") ?? "8123");
        Console.WriteLine("player: data folder " + EngineHost.DataPath + ", server " + EngineHost.ServerAddress);

        EngineHost.RealTime = true;
        FirstScene.Open("127.0.0.1", ntpPort);
        EngineHost.SendApplicationFocus(true);
        if (frames > 0)
            EngineHost.RunFrames(frames);
        else
            EngineHost.RunUntil(() => SceneManager.GetActiveScene().name != "MainLoader", 20000);
        string scene = SceneManager.GetActiveScene().name;
        Console.WriteLine("player: config loaded " + RC.CoreDataConfigLoader.ConfigWasLoaded + ", hash " + PlayerPrefs.GetString("OldConfHash", "-"));
        EngineHost.SendApplicationQuit();
        Console.WriteLine("player: reached scene " + scene + " after " + Time.frameCount + " frames");
        return scene == "MainLoader" && frames == 0 ? 1 : 0;
    }
}
