/*
 * Describes one ad as a JsonUtility-serializable record and maps its id to a local video path. The
 * files sit under Application.persistentDataPath and are named id plus .mp4.
 */
using System;
using System.IO;
using UnityEngine;

namespace TortaZa {
[System.Serializable]
public class VARSSAdData{
	public enum VARSSADUnitType{RoomAD, ThreeSixityAD, OneEightyAD};
	public string id;
	public bool varssActive;
	public int size;
	public int time;
	public string location;
	public bool useDarkLogo=false;
	public float aspectRatio=-1;
	public bool stereoscopic;
	public VARSSADUnitType adType;
	public int displayRate;
	public bool showAdditions;
	public string stereoscopicType;

	public bool isDownloaded=false;

	public static VARSSAdData CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<VARSSAdData>(jsonString);
	}

	public string EncodeToJSON()
	{
		return JsonUtility.ToJson (this);
	}

	public void DebugLog()
	{
		Debug.Log ("id: "+id+" varssActive: "+varssActive+" size: "+size+" time: "+time+" stereoscopic: "+stereoscopic+" adType: "+adType+" displayRate: "+displayRate+" location: "+location+"useDarkLogo: "+useDarkLogo);
	}

	public string GetVarssFileLocation(){
		string basePath = Path.GetFullPath (GetVarssPathLocation ());
		string fullPath = Path.GetFullPath (Path.Combine (basePath, id + ".mp4"));
		// Both paths are normalised first, so an id that resolves outside the data folder, such as
		// one containing ../, fails the prefix check and throws instead of returning a URL.
		if (!fullPath.StartsWith (basePath, StringComparison.Ordinal)) {
			throw new ArgumentException ("Ad id does not resolve to a file inside the data folder: " + id);
		}
		return "file://" + GetVarssPathLocation () + id+".mp4";
	}

	public string GetVarssPathLocation(){
		return Application.persistentDataPath+"/";
	}

}
}
