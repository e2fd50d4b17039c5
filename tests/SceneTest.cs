using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test launches the example's scene on its own data folder (PlayerPrefs, custom skins).
public abstract class SceneTest : IDisposable
{
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "landix-test-" + Guid.NewGuid().ToString("N"));

    // The stand-in server's ports for tests that start it (StandInServer.Start(LobbyPort, PromoPort)).
    protected static readonly int LobbyPort = Port("LANDIX_TEST_LOBBY_PORT", 19000), PromoPort = Port("LANDIX_TEST_PROMO_PORT", 19080);

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("LANDIX_DATA", Data);
        Environment.SetEnvironmentVariable("LC_ALL", "C"); // an English device, whatever the machine's locale
        Environment.SetEnvironmentVariable("LANDIX_HOSTS", "203.0.113.10:9000=127.0.0.1:" + LobbyPort + ",203.0.113.10:80=127.0.0.1:" + PromoPort);
        Launch();
    }

    static int Port(string variable, int fallback)
    {
        int port;
        return int.TryParse(Environment.GetEnvironmentVariable(variable), out port) ? port : fallback;
    }

    // A launch of the app on a landscape phone, as the start's: everything of the last one is gone but the data folder.
    protected void Launch()
    {
        Engine.Reset();
        Device.SetScreen(1920, 1080, 420);
        UnityEngine.Random.InitState(5); // the same bases and names every run
        LandixScene.Build();
        Engine.Run(1f);
    }

    protected static string Do(params string[] commands)
    {
        string output = "";
        foreach (string command in commands) output += DeviceCommands.Execute(command);
        return output;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
