using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TortaZa;
using UnityEngine;
using Xunit;

static class Run
{
    // A scene with the ad server down, for the game's own jobs.
    public static Scene Game() => Scene.Build("http://127.0.0.1:1", "APP", Folder());

    /// <summary>
    /// Each call gives a new, empty temporary directory, so tests don't share files.
    /// </summary>
    public static string Folder() => Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Runs the game 0.05 s at a time until the condition holds and fails once the clock passes the
    /// limit; a condition already true returns before any frame.
    /// </summary>
    public static void Until(Func<bool> condition, float seconds = 10)
    {
        for (float end = Time.realtimeSinceStartup + seconds; !condition(); Player.Run(0.05f))
            Assert.True(Time.realtimeSinceStartup < end, "timed out");
    }
}

// The ad server's stand-in, on a free port with a folder of its own.
sealed class AdServer : IDisposable
{
    public readonly string folder = Run.Folder();
    public readonly string url;
    readonly Process process;
    readonly List<string> lines = new List<string>();

    public AdServer()
    {
        // Port 0 makes the OS pick a free port; the probe stops so the server can bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port;
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "VarssServer.dll"));
        start.ArgumentList.Add(port.ToString());
        start.ArgumentList.Add(folder);
        process = Process.Start(start);
        // Output arrives on another thread, so every add and every read of the list takes the
        // lock.
        process.OutputDataReceived += (_, e) => { lock (lines) if (e.Data != null) lines.Add(e.Data); };
        process.BeginOutputReadLine();
        // The server prints a line once it is listening, so any first line means it is up; the
        // wait is 20 s.
        Assert.True(SpinWait.SpinUntil(() => Lines.Length > 0, 20000), "the ad server didn't start");
    }

    public string[] Lines { get { lock (lines) return lines.ToArray(); } }

    /// <summary>
    /// The spaces keep one action from matching inside a longer one: " adplay " doesn't match an "
    /// adplayfull " line.
    /// </summary>
    public bool Saw(string action, string field) => Lines.Any(l => l.Contains(" " + action + " ") && l.Contains(field));

    // The session that `launch` answers for APP; each ad's video holds its id.
    public void Serve(AdSessionManager session)
    {
        foreach (var ad in session.adsInSession)
        {
            // Each ad's location is pointed at this server, so the scene downloads the video from
            // here.
            ad.location = url + "/" + ad.id + ".mp4";
            File.WriteAllText(Path.Combine(folder, ad.id + ".mp4"), "video " + ad.id);
        }
        // Saved as APP.json, so only a launch with appid APP gets this session.
        File.WriteAllText(Path.Combine(folder, "APP.json"), session.GetJsonEncodedObj());
    }

    public static VARSSAdData Ad(string id, int displayRate, VARSSAdData.VARSSADUnitType adType = VARSSAdData.VARSSADUnitType.ThreeSixityAD) =>
        new VARSSAdData { id = id, varssActive = true, displayRate = displayRate, adType = adType, time = 1 };

    public void Dispose() => process.Kill();
}
