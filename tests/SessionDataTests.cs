/*
 * Checks that an ad session survives a JSON round trip and that ad file paths resolve inside the
 * app's data folder. The test builds a session with two ads, encodes and decodes it, and compares
 * fields and a re-encoding. It then points the static data path at the temp folder, so test
 * parallelization is turned off for the assembly.
 */
using System;
using System.IO;
using TortaZa;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SessionDataTests
{
    [Fact]
    public void SessionRoundTripsAsJsonAndAdFilesStayInTheDataFolder()
    {
        var session = new AdSessionManager
        {
            firstRun = 2,
            displayFrequency = 3,
            adsInSession = new[]
            {
                new VARSSAdData { id = "room1", varssActive = true, adType = VARSSAdData.VARSSADUnitType.RoomAD, stereoscopic = true, stereoscopicType = "TB", aspectRatio = 1.2f, displayRate = 40, time = 5, location = "http://127.0.0.1/room1.mp4" },
                new VARSSAdData { id = "sphere", adType = VARSSAdData.VARSSADUnitType.ThreeSixityAD, useDarkLogo = true },
            },
        };
        string json = session.GetJsonEncodedObj();
        // The ad type enum is written as its number, not its name.
        Assert.Contains("\"adType\":1", json);

        var read = AdSessionManager.CreateFromJSON(json);
        Assert.Equal(2, read.firstRun);
        Assert.Equal(3, read.displayFrequency);
        // Re-encoding the decoded session must reproduce the same text, so no field is lost or
        // reordered by the round trip.
        Assert.Equal(json, read.GetJsonEncodedObj());
        Assert.Equal(VARSSAdData.VARSSADUnitType.ThreeSixityAD, read.adsInSession[1].adType);
        Assert.Equal("TB", read.adsInSession[0].stereoscopicType);

        // Trimming the trailing slash lets the expected path add exactly one separator before the
        // file name.
        Application.persistentDataPath = Path.GetTempPath().TrimEnd('/');
        Assert.Equal("file://" + Application.persistentDataPath + "/room1.mp4", read.adsInSession[0].GetVarssFileLocation());
        // An id that climbs out with ../ must be refused with an ArgumentException rather than
        // resolved outside the data folder.
        Assert.Throws<ArgumentException>(() => new VARSSAdData { id = "../escape" }.GetVarssFileLocation());
    }
}
