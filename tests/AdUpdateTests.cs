/*
 * Checks how a scene reconciles the ad session cached in its data folder with the session the
 * server answers at launch. Each test writes VarssData.dat and video files before building the
 * scene, so the launch finds them. One test expects new videos fetched, stale ones deleted and the
 * cache rewritten. The other expects a failed launch to delete the cache and its videos and leave
 * no ad ready.
 */
using System.IO;
using System.Linq;
using TortaZa;
using UnityEngine;
using Xunit;

public class AdUpdateTests
{
    [Fact]
    public void SessionUpdateDownloadsNewVideosAndDropsStaleOnes()
    {
        using var server = new AdServer();
        server.Serve(new AdSessionManager { adsInSession = new[] { AdServer.Ad("fresh", 0), AdServer.Ad("kept", 100) } });
        string data = Run.Folder();
        // The cache lists gone and kept, and the server lists fresh and kept, so gone is stale and
        // its video must be deleted.
        File.WriteAllText(Path.Combine(data, "gone.mp4"), "old");
        File.WriteAllText(Path.Combine(data, "VarssData.dat"), new AdSessionManager { adsInSession = new[] { AdServer.Ad("gone", 50), AdServer.Ad("kept", 50) } }.GetJsonEncodedObj());

        var scene = Scene.Build(server.url, "APP", data);
        Run.Until(() => scene.ads.ADsReadyToPlay());
        Assert.True(server.Saw("launch", "appid=APP"));
        Assert.Equal("video fresh", File.ReadAllText(Path.Combine(data, "fresh.mp4")));
        Assert.Equal("video kept", File.ReadAllText(Path.Combine(data, "kept.mp4")));
        Assert.False(File.Exists(Path.Combine(data, "gone.mp4")));
        // The cache can be rewritten later than the ads become ready, so this waits for the file
        // to name fresh instead of reading it at once.
        Run.Until(() => File.Exists(Path.Combine(data, "VarssData.dat")) && File.ReadAllText(Path.Combine(data, "VarssData.dat")).Contains("fresh"));
        Assert.Equal(new[] { "fresh", "kept" }, AdSessionManager.CreateFromJSON(File.ReadAllText(Path.Combine(data, "VarssData.dat"))).adsInSession.Select(a => a.id));

        scene.Command("ad");
        // fresh has display rate 0, so kept is the ad expected to play.
        Run.Until(() => server.Saw("adplay", "cid=kept"));
        Assert.Null(scene.lastStatus);
    }

    [Fact]
    public void FailedUpdateRemovesTheCacheAndNoAdIsReady()
    {
        using var server = new AdServer();
        string data = Run.Folder();
        File.WriteAllText(Path.Combine(data, "old.mp4"), "old");
        File.WriteAllText(Path.Combine(data, "VarssData.dat"), new AdSessionManager { adsInSession = new[] { AdServer.Ad("old", 100) } }.GetJsonEncodedObj());

        // The server folder has no UNKNOWN.json, so the launch is answered failed.
        var scene = Scene.Build(server.url, "UNKNOWN", data);
        Run.Until(() => !File.Exists(Path.Combine(data, "VarssData.dat")));
        Assert.True(server.Saw("launch", "appid=UNKNOWN"));
        Assert.False(File.Exists(Path.Combine(data, "old.mp4")));
        Assert.False(scene.ads.ADsReadyToPlay());
        scene.Command("ad");
        Assert.Equal(ADPlayStatus.Failed, scene.lastStatus);
    }
}
