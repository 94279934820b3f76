using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's own commands on a fresh copy of the shipped data, with the server stand-in reached through
/// HTTP_PROXY as the README's start command does.
/// </summary>
static class Play
{
    public static readonly string Server = "http://127.0.0.1:" + FreePort();
    public static string Data, Persistent, Device;

    static Play() => GameServer.Start(Server, "RU");

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>New data folders holding the shipped levels, and a new device.</summary>
    public static void Fresh()
    {
        string root = Directory.CreateTempSubdirectory("velik").FullName, shipped = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(shipped, "src/StreamingAssets/Levels"))) shipped = Path.GetDirectoryName(shipped);
        Data = root + "/data";
        Persistent = root + "/persistent";
        Directory.CreateDirectory(Data + "/StreamingAssets/Levels");
        foreach (string level in Directory.GetFiles(shipped + "/src/StreamingAssets/Levels"))
            File.Copy(level, Data + "/StreamingAssets/Levels/" + Path.GetFileName(level));
        Device = "device-" + Guid.NewGuid().ToString("N");
        Online(true);
    }

    /// <summary>Starts the example with these options, then runs the commands; gives what it printed.</summary>
    public static string Start(string options, params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Host.Start($"--data {Data} --persistent {Persistent} --platform LinuxEditor --device {Device} {options}".Split(' ', StringSplitOptions.RemoveEmptyEntries));
        return output + Run(commands);
    }

    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (string command in commands) Host.Run(command);
        return output.ToString();
    }

    /// <summary>The server stand-in, or a port where nothing listens.</summary>
    public static void Online(bool online) => Environment.SetEnvironmentVariable("HTTP_PROXY", online ? Server : "http://127.0.0.1:" + FreePort());

    /// <summary>A POST to the game server through the proxy, as the game makes it.</summary>
    public static string Ask(string form)
    {
        var client = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Server) });
        var fields = form.Split('&').Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1]);
        return client.PostAsync("http://game-backend.example/velik/user.php", new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
    }

    public static GameObject Obj(string name) => Host.Find(name);

    public static T Get<T>(string name) => Obj(name).GetComponent<T>();

    public static string Text(string name) => Get<UnityEngine.UI.Text>(name).text;

    public static string Read(string path) => File.ReadAllText(Data + "/StreamingAssets/" + path);

    public static void Write(string path, string text) => File.WriteAllText(Data + "/StreamingAssets/" + path, text);

    public static LevelData Level(string name) => JsonUtility.FromJson<LevelData>(Read("Levels/" + name + ".levj"));

    public static UserSettings Settings(string folder = null) => JsonUtility.FromJson<UserSettings>(File.ReadAllText((folder ?? Data) + "/StreamingAssets/options.opt"));
}
