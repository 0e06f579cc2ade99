// Test support: a fresh engine host on its own data folder, and the server stand-in on loopback ports.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using RC;
using StandIn.Server;
using UnityEngine;

public static class Host
{
    private static IDisposable server;

    public static int HttpPort { get; private set; }
    public static int NtpPort { get; private set; }

    /// <summary>Destroys everything of the last test and starts on an empty data folder (or the one given).</summary>
    public static void Fresh(string dataPath = null)
    {
        if (server == null)
        {
            HttpPort = FreePort();
            NtpPort = FreePort();
            server = StandInServer.Start(HttpPort, NtpPort, null, StandInServer.NtpStartSetting());
        }
        EngineHost.DataPath = dataPath ?? NewDataFolder();
        EngineHost.ServerAddress = "http://127.0.0.1:" + HttpPort;
        EngineHost.LocalPlayer = null;
        EngineHost.RealTime = false;
        EngineHost.Reset();
        // A new process holds none of the last test's game state: its requests in flight, currencies, loaders, game state.
        WWWManager.SessionCounter = 0;
        RC.Currency.CurrencyManager.ClearAllCurrency();
        CoreDataLoader.ClearAllLoadedPointer();
        CoreData.gameState = CoreData.GameState.none;
    }

    public static string NewDataFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"))).FullName;
    }

    /// <summary>Runs frames paced to the wall clock until the condition holds, as a device would wait for a reply.</summary>
    public static bool RunUntil(Func<bool> condition, int maxFrames = 1000)
    {
        EngineHost.RealTime = true;
        try
        {
            return EngineHost.RunUntil(condition, maxFrames);
        }
        finally
        {
            EngineHost.RealTime = false;
        }
    }

    /// <summary>Starts the player program on a data folder against this test run's server, signed in as the Game Center player given; returns its output.</summary>
    public static string StartPlayer(string dataPath, string gamePlayer = null)
    {
        var info = new ProcessStartInfo("mono", "\"" + typeof(FirstScene).Assembly.Location + "\" \"" + dataPath + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.EnvironmentVariables["GAME_SERVER"] = "http://127.0.0.1:" + HttpPort;
        info.EnvironmentVariables["SERVER_NTP_PORT"] = NtpPort.ToString();
        if (gamePlayer != null)
            info.EnvironmentVariables["GAME_PLAYER"] = gamePlayer;
        using (Process player = Process.Start(info))
        {
            string output = player.StandardOutput.ReadToEnd() + player.StandardError.ReadToEnd();
            player.WaitForExit();
            return output;
        }
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
