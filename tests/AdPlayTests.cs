using System;
using TortaZa;
using UnityEngine;
using Xunit;

public class AdPlayTests
{
    /// <summary>
    /// firstRun and displayFrequency go straight into the served session; Serve also points each
    /// ad's location at its video on this server.
    /// </summary>
    static Scene Ready(AdServer server, int firstRun, int displayFrequency, params VARSSAdData[] ads)
    {
        server.Serve(new AdSessionManager { firstRun = firstRun, displayFrequency = displayFrequency, adsInSession = ads });
        var scene = Scene.Build(server.url, "APP", Run.Folder());
        Run.Until(() => scene.ads.ADsReadyToPlay());
        return scene;
    }

    static void End(Scene scene, ADPlayStatus status)
    {
        // Waits for the status recorded at the ad's end, then requires the gameplay camera on and
        // every ad object off; the fader check gets its own shorter limit of 3 seconds.
        Run.Until(() => scene.lastStatus != null);
        Assert.Equal(status, scene.lastStatus);
        Assert.True(scene.gameCamera.gameObject.activeSelf);
        Assert.DoesNotContain(scene.adObjects, o => o.activeSelf);
        Run.Until(() => scene.gameCamera.GetComponent<LSScreenFader>() == null, 3);
    }

    [Fact]
    public void ThreeSixtyAdPlaysToItsEndAndContinues()
    {
        using var server = new AdServer();
        // Display rates 0 and 100: the asserts below expect the ad named chosen to be the one that
        // plays.
        var scene = Ready(server, 0, 0, AdServer.Ad("never", 0), AdServer.Ad("chosen", 100));
        // Half a second instead of the stub's default 3, so the video's end comes well inside the
        // wait limits.
        scene.ads.threeSixityScreen.length = 0.5f;

        scene.Command("ad");
        Run.Until(() => scene.ads.threeSixityScreen.gameObject.activeSelf && !scene.gameCamera.gameObject.activeSelf);
        Assert.True(scene.ads.normalCamObj.activeSelf);
        Assert.False(scene.ads.roomObj.activeSelf);
        // The continue button must still be hidden when the countdown first reads 0, and appear
        // only later.
        Run.Until(() => scene.ads.countDownText.text == "0");
        Assert.False(scene.ads.conitnueButton.activeSelf);
        Run.Until(() => scene.ads.conitnueButton.activeSelf);

        scene.Command("continue");
        End(scene, ADPlayStatus.FullViewComplete);
        Assert.True(server.Saw("adplay", "cid=chosen"));
        Assert.True(server.Saw("adplayfull", "cid=chosen"));
        Assert.True(server.Saw("impression", "imp=true"));
        // The lines are joined so one regex can search them all; the adend line must carry the
        // ad's id and a time field that starts with a digit.
        Assert.Matches(@" adend .*cid=chosen time=\d", string.Join("\n", server.Lines));
    }

    [Fact]
    public void StereoRoomAdEndedBeforeItsVideo()
    {
        using var server = new AdServer();
        // A top-bottom stereo room ad with aspect ratio 1.2; the asserts below expect each eye to
        // show half the texture height, the right eye offset by 0.5, and both screens 8.41944
        // wide.
        var ad = AdServer.Ad("room", 100, VARSSAdData.VARSSADUnitType.RoomAD);
        ad.stereoscopic = true;
        ad.stereoscopicType = "TB";
        ad.aspectRatio = 1.2f;
        var scene = Ready(server, 0, 0, ad);
        // A 60-second video outlasts the test, so EndAd ends the ad before its video does, which
        // gives ViewComplete and no adplayfull.
        scene.ads.stereoLeftVideoScreen.length = 60;

        scene.Command("ad");
        Run.Until(() => scene.ads.stereoRightVideoScreen.activeSelf);
        Assert.True(scene.ads.roomObj.activeSelf && scene.ads.stereoCamObj.activeSelf);
        Assert.Equal("LSDoorAnimation", scene.ads.lsAnim.state);
        var right = scene.ads.stereoRightVideoScreen.GetComponent<Renderer>().material;
        Assert.Equal((0f, 0.5f), (right.mainTextureOffset.x, right.mainTextureOffset.y));
        Assert.Equal(0.5f, scene.ads.stereoLeftVideoScreen.GetComponent<Renderer>().material.mainTextureScale.y);
        Assert.Equal(8.41944f, scene.ads.stereoLeftVideoScreen.transform.localScale.x, 3);
        Assert.Equal(8.41944f, scene.ads.stereoRightVideoScreen.transform.localScale.x, 3);

        scene.ads.EndAd();
        End(scene, ADPlayStatus.ViewComplete);
        Assert.False(server.Saw("adplayfull", "cid=room"));
    }

    [Fact]
    public void DisplayFrequencyDecidesWhichRequestsPlay()
    {
        using var server = new AdServer();
        // firstRun -1 with frequency 2: the asserts expect the first request to be refused and the
        // second to play.
        var scene = Ready(server, -1, 2, AdServer.Ad("only", 100));

        Assert.False(scene.ads.ADWillPlayNext());
        scene.Command("ad");
        // Failed is already set when Command returns, before any frame runs; the skipped play
        // still reaches the server as imp=false.
        Assert.Equal(ADPlayStatus.Failed, scene.lastStatus);
        Run.Until(() => server.Saw("impression", "imp=false"));

        // Cleared so the Null check below shows the second request started an ad instead of
        // failing.
        scene.lastStatus = null;
        Assert.True(scene.ads.ADWillPlayNext());
        scene.Command("ad");
        Run.Until(() => server.Saw("adplay", "cid=only"));
        Assert.Null(scene.lastStatus);
    }

    [Fact]
    public void ValueExchangePlaysOnARequestThatIsNotDue()
    {
        using var server = new AdServer();
        // Frequency 5 makes the next plain request not due, yet the reward argument still gets the
        // ad played.
        var scene = Ready(server, -1, 5, AdServer.Ad("reward", 100));

        Assert.False(scene.ads.ADWillPlayNext());
        scene.Command("ad reward");
        Run.Until(() => server.Saw("adplay", "cid=reward"));
        Assert.Null(scene.lastStatus);
    }

    [Fact]
    public void RequestWithNoGameplayCameraFailsAndTheNextIsHeard()
    {
        using var server = new AdServer();
        var scene = Ready(server, 0, 0, AdServer.Ad("any", 100));
        // Frames run after the Destroy, so the request meets a scene whose gameplay camera is
        // gone.
        UnityEngine.Object.Destroy(scene.gameCamera.gameObject);
        Player.Run(0.05f);

        scene.Command("ad");
        Assert.Equal(ADPlayStatus.Failed, scene.lastStatus);
        // Cleared between two requests that must both fail at once: the second shows the first
        // failure left the ad system still taking requests.
        scene.lastStatus = null;
        scene.Command("ad");
        Assert.Equal(ADPlayStatus.Failed, scene.lastStatus);
    }

    [Fact]
    public void QuitRecordsTheAppRunTime()
    {
        using var server = new AdServer();
        var scene = Ready(server, 0, 0, AdServer.Ad("any", 100));

        // Command returns false for quit; the server must then print an end action with a time
        // field.
        Assert.False(scene.Command("quit"));
        Run.Until(() => server.Saw("end", "time="));
    }
}
