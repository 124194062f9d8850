/*
 * Holds one ad session as the server returns it: a display frequency, a firstRun value and the ads
 * to show. Instances come from JsonUtility, either parsed from the server reply by CreateFromJSON
 * or built locally by Test.
 */
using UnityEngine;

namespace TortaZa {
[System.Serializable]
public class AdSessionManager {
	public int firstRun;
	public int displayFrequency;
	public VARSSAdData[] adsInSession;
	
	public static AdSessionManager CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<AdSessionManager>(jsonString);
	}

	public static AdSessionManager Test()
	{
		AdSessionManager adsessionManager=new AdSessionManager ();
		adsessionManager.InitTest ();
		return adsessionManager;
	}

	void InitTest()
	{
		VARSSAdData ad1=new VARSSAdData ();
		VARSSAdData ad2=new VARSSAdData ();
		VARSSAdData ad3=new VARSSAdData ();
		ad1.adType = VARSSAdData.VARSSADUnitType.OneEightyAD;
		ad1.id = "Mas3reh";
		ad2.adType = VARSSAdData.VARSSADUnitType.ThreeSixityAD;
		ad2.id = "Nwuhdh";
		ad3.adType = VARSSAdData.VARSSADUnitType.RoomAD;
		ad3.id = "asdef";
		// Fixed size of three, one entry per ad unit type, in the order 180, 360, room.
		adsInSession = new VARSSAdData[3];
		adsInSession [0] = ad1;
		adsInSession [1] = ad2;
		adsInSession [2] = ad3;
		Debug.Log (JsonUtility.ToJson (this));
		// Round-trips the object through JSON and logs the copy, so the output shows what parsing
		// this shape yields.
		AdSessionManager a = JsonUtility.FromJson<AdSessionManager>(JsonUtility.ToJson (this));
		a.DebugInfo ();
	}
	public string GetJsonEncodedObj(){
		return JsonUtility.ToJson (this);
	}

	public void DebugInfo(){
		Debug.Log ("Display Freq: "+displayFrequency);
		Debug.Log ("Total Ads: " + adsInSession.Length);
		foreach (var b in adsInSession) {
			b.DebugLog();
		}
	}
}
}
