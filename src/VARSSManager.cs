/*
 * Downloads the video ads listed in a session from the VARSS logic interface, caches them as .mp4
 * files under the persistent data path, and plays them on a separate camera rig placed outside the
 * game area. Start requests the advertising ID and asks the interface for an update.
 * ProcessVarssData then compares the new session with the one saved in VarssData.dat, and a
 * coroutine deletes stale files, downloads missing ones, saves the session and builds a weighted
 * pick table before it sets systemReady. PlayAd counts requests against first-run and frequency
 * limits, picks an ad, swaps cameras and starts ProcessAdPlay. VideoEnd marks a full view, and
 * EndAd runs ProcessAdEnd, which restores the game camera and reports an ADPlayStatus through
 * ADPlayCompletedDelegate.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TortaZa;
using System.Threading;


/// <summary>
/// Result passed to ADPlayCompletedDelegate. Failed means no ad was shown, because the request was
/// skipped or nothing was ready. ViewComplete means the viewer ended before the video's end event
/// fired. FullViewComplete means VideoEnd ran first.
/// </summary>
public enum ADPlayStatus
{
	Failed,
	ViewComplete,
	FullViewComplete
}


[RequireComponent(typeof(VARSSLogicInterface))]
public class VARSSManager : MonoBehaviour{

	public static VARSSManager Instance;
	[Tooltip("Select a Position Outside the Games Play Area")]
	public string applicationID = string.Empty;
	public Vector3 scenePosition = new Vector3(-10000,-10000,-10000);
	/// <summary>
	/// Requests needed before the first ad, used only when the session gives neither firstRun nor
	/// displayFrequency above zero. PlayAd sets it to -1 after that first ad, and from then on
	/// adDisplayOnRequestFreq applies.
	/// </summary>
	public int runFirstAdOnRequest = 1;
	public int adDisplayOnRequestFreq = 1;

	public bool  testingMode;
	[HideInInspector]
	public bool  systemReady ;
	[HideInInspector]
	public List<VARSSAdData> activeAdUnits ;
	[HideInInspector]
	public int indexAdToPlay ;
	[HideInInspector]
	public Text countDownText ;
	[HideInInspector]
	public GameObject countHolder ;
	[HideInInspector]
	public GameObject conitnueButton ;
	[HideInInspector]
	public LSScreenFader normalCamFader;
	[HideInInspector]
	public LSScreenFader leftCamFader;
	[HideInInspector]
	public LSScreenFader rightCamFader;
	[HideInInspector]
	public GameObject vrUI;
	[HideInInspector]
	public GameObject stereoCamObj;
	[HideInInspector]
	public GameObject normalCamObj;
	[HideInInspector]
	public GameObject roomObj;
	[HideInInspector]
	public MediaPlayerCtrl threeSixityScreen;
	[HideInInspector]
	public MediaPlayerCtrl normalVideoScreen;
	[HideInInspector]
	public GameObject stereoRightVideoScreen;
	[HideInInspector]
	public MediaPlayerCtrl stereoLeftVideoScreen;
	[HideInInspector]
	public GameObject darkCover;
	[HideInInspector]
	public Animator lsAnim;
	public string customButtonAction ;

	public delegate void ADPlayCompleted(ADPlayStatus status);
	public ADPlayCompleted ADPlayCompletedDelegate ;

	private string deviceID;
	private bool  limitAdTracking  ;
	private System.Action adPlayCompleteDelegate ;

	/// <summary>
	/// 100-slot table of activeAdUnits indexes, filled by displayRate weight. It is built only when
	/// more than one ad is active.
	/// </summary>
	private int[] adDisplayMixedIndex ;
	/// <summary>
	/// PlayAd calls counted since the last ad played. It is reset to 0 whenever an ad is chosen by
	/// the counting rules.
	/// </summary>
	private int playRequests ;

	private string fileUrlForDownload = string.Empty;
	private bool fullViewCompleted ;

	private Camera mainCamRef;

	private bool isPlayingAd;
	private bool isEndingAd;
	private VARSSLogicInterface varssInterface ;
	private DateTime startTime;

	private AdSessionManager currentAdSessionManager;
	private AdSessionManager previousAdSession;

	private string toSavePath;
	private byte[] toSaveData;
	/// <summary>
	/// Set by WriteOnThread before its thread starts and cleared by SaveData. The download
	/// coroutine polls it each frame so it knows when the file is on disk.
	/// </summary>
	private bool  isWriting ;
	private bool varssVerfied;
	private string toSaveTextPath;
	private string toSaveTextData;

	/// <summary>
	/// Every log call in this class goes through here, and the empty body writes nothing.
	/// </summary>
	void FLog(string log)
	{
	}
	// Called when script is loaded
	void Awake () {
		FLog("Awake VARSS");

		// Only the first instance survives. Later copies destroy their own GameObject, and the
		// kept one persists across scene loads, placed at scenePosition.
		if (Instance != null)
		{
			Destroy(this.gameObject);
		} else
		{
			Instance = this;
			DontDestroyOnLoad(this.gameObject);

			varssInterface = this.GetComponent<VARSSLogicInterface>();
			this.gameObject.transform.position = scenePosition;
		}
	}

	void Start () {
		//Add Delegate to all the video ends frow VideoPlayer

		threeSixityScreen.OnEnd+=VideoEnd;
		normalVideoScreen.OnEnd+=VideoEnd;
		stereoLeftVideoScreen.OnEnd+=VideoEnd;

		varssInterface.VARSSUpdateCompetedDelegate+= ProcessVarssData;

		// In testing mode an empty ID is replaced by a fixed test ID. Without any ID, no update is
		// requested and systemReady stays false.
		if (testingMode == true && (String.IsNullOrEmpty(applicationID)))
		{
			applicationID = "123456789";
		}

		if (String.IsNullOrEmpty(applicationID))
		{
			Debug.LogError("Missing Your VARSS Application ID");
			return;
		}

		Application.RequestAdvertisingIdentifierAsync(
			delegate(string advertisingId, bool trackingEnabled, string error)
			{
				// The callback's trackingEnabled flag is stored in limitAdTracking as given. The
				// device ID is then handed to the interface, and ProcessVarssData runs when the
				// interface raises VARSSUpdateCompetedDelegate.
				limitAdTracking = trackingEnabled;
				deviceID = advertisingId;
				FLog("Device ID: " + advertisingId);
				varssInterface.UpdatedVARSS(applicationID,deviceID,testingMode);


			}
		);

	}

	void ProcessVarssData(AdSessionManager data)
	{
		// A null session marks the interface unverified and leaves currentAdSessionManager as it
		// was. ProcessData(null) can then still queue deletion of files from the saved session.
		if (data == null)
		{
			varssVerfied = false;
			varssInterface.isVerfied = varssVerfied;
			ProcessData(null);
		} else
		{
			varssVerfied = true;
			varssInterface.isVerfied = varssVerfied;
			currentAdSessionManager = data;
			ProcessData(currentAdSessionManager);

		}
	}

	void ProcessData(AdSessionManager data)
	{
		// True when any ad in the new session has varssActive set. It is always false for null
		// data, which makes ProcessData return at the check below.
		bool hasActiveAds = false ;
		if (data != null) {
			foreach (var item in data.adsInSession) {
				if (item.varssActive == true) {
					hasActiveAds = true;
					break;
				}
			}
		}

		List<VARSSAdData> downloadInfo = new List<VARSSAdData>();
		List<VARSSAdData> deleteInfo = new List<VARSSAdData>();

		// VarssData.dat holds the JSON of the last saved session. Comparing its ads with the
		// current ones decides which cached files are stale.
		string dataFile = GetVarssPathLocation() + "VarssData.dat";
		//1. Parse previous file and find what should be downloaded vs deleted
		if (File.Exists(dataFile)) {
			string previous = File.ReadAllText(dataFile);
			previousAdSession = AdSessionManager.CreateFromJSON(
				previous
			);

			foreach (var previousAd in previousAdSession.adsInSession) {
				// A saved ad is stale unless the same id is in the current session. With no
				// current session, every saved ad is stale.
				bool shouldTag = true;

				if (currentAdSessionManager != null) {
					foreach ( var currentAd in currentAdSessionManager.adsInSession) {
						if (currentAd.id == previousAd.id) {
							shouldTag = false;
							break;
						}
					}
				}
				//2. Ads that we should delete go on the list
				if (shouldTag == true) {
					deleteInfo.Add(previousAd);
					FLog("Adding " + previousAd.id + " to delete list");
				} else {
					string fileToCheck = GetAdFilePath(previousAd);
					if ( File.Exists(fileToCheck) ){
						FLog("This ad is current and ready: " + previousAd.id + string.Empty);
					} else {
						FLog("This ad is current and needs downloading: " + previousAd.id + string.Empty);
						// A current ad whose file is gone is queued here, as the new session's
						// object, so that one is flagged downloaded. The later pass checks ids so
						// it is not queued twice.
						downloadInfo.Add(Array.Find(currentAdSessionManager.adsInSession, a => a.id == previousAd.id));
					}
				}
			}

		}

		// With nothing active, the coroutine only starts when files must be deleted, so
		// systemReady stays false on this path unless that coroutine runs to its end.
		if (hasActiveAds == false) {
			FLog("No Active Ads");

			if (deleteInfo.Count > 0) {
				StartCoroutine(AsyncDownloadDataProcess(downloadInfo,deleteInfo));
			}
		return;	
		}

		//3. For current session - cross check with the files to see which ones need
		//to be downloaded

		foreach (var item in currentAdSessionManager.adsInSession) {
			string fileToCheck = GetAdFilePath(item);
			if ( File.Exists(fileToCheck) ){
				FLog("Current Ad File already downloaded");
				item.isDownloaded =true;
			} else {
				bool shouldAdd = true;

				foreach (var alreadyTagged in downloadInfo) {
					if (alreadyTagged.id == item.id) {
						shouldAdd = false;
					}
				}

				if (shouldAdd == true) {
					downloadInfo.Add(item);
				}
			}
		}

		FLog("To Download: " + downloadInfo.Count + " To Delete: " + deleteInfo.Count);

		StartCoroutine(AsyncDownloadDataProcess(downloadInfo,deleteInfo));


	}

	IEnumerator AsyncDownloadDataProcess(List<VARSSAdData> toDownload, List<VARSSAdData> toDelete)
	{

		// Stale files are deleted first, with a frame between deletions. Missing files are just
		// logged.
		foreach (var fileInfo in toDelete) {
			string fileToCheck = GetAdFilePath(fileInfo);
			if ( File.Exists(fileToCheck) ){
				File.Delete(fileToCheck);
				FLog("File Deleted");
				yield return new WaitForEndOfFrame ();
			} else {
				FLog("No File Found to Delete: " + fileInfo.id);
			}
		}


		// Downloads run one at a time. Each WWW request is polled once per frame, and its bytes
		// are written before the next download starts.
		foreach (var fileInfo in toDownload) {
			FLog("Starting Download from" + fileInfo.location);
			fileUrlForDownload = fileInfo.location ;
			yield return new WaitForEndOfFrame ();

			WWW download = new WWW(fileUrlForDownload);
			download.threadPriority = UnityEngine.ThreadPriority.Low;
			while (!download.isDone) {
				yield return null;
			}
			// A failed download writes nothing and leaves isDownloaded false, so that ad is left
			// out of activeAdUnits below.
			if (string.IsNullOrEmpty(download.error)) {
				OnDownloadComplete(download);

				string adFile = GetAdFilePath(fileInfo);
				// GetAdFilePath returns null for an id that resolves outside the data folder, and
				// in that case the bytes are not saved.
				if (adFile != null) {
					WriteOnThread (
						adFile,
						download.bytes
					);
					while (isWriting == true) {
						yield return null;
					}

					fileInfo.isDownloaded = true;
				}
			}


			FLog("Download Completed - " + fileInfo.id);
		}

        yield return new WaitForEndOfFrame ();

		//Initiate Writing of the new VARSSFile
		if (currentAdSessionManager == null)
		{
			//No active ads or ablility to load ads :(
			string fileToCheck = GetVarssPathLocation()+"VarssData.dat";
			if ( File.Exists(fileToCheck) ){
				File.Delete(fileToCheck);
			}
			yield break;
		}
		string encodedData = currentAdSessionManager.GetJsonEncodedObj();
		string file = GetVarssPathLocation()+"VarssData.dat";
		// Both branches write the same JSON on a background thread. The only difference is the
		// one-second pause after deleting the old file.
		if ( File.Exists(file) ){
			File.Delete(file);
            yield return new WaitForSeconds (1.0f);

			WriteOnThreadText(file,encodedData);
		}else {
			WriteOnThreadText(file,encodedData);
		}

		activeAdUnits = new List<VARSSAdData>();

		// Only ads that are active and have their file on disk can be played.
		foreach (VARSSAdData adUnit in currentAdSessionManager.adsInSession) {
			if (adUnit.varssActive == true && adUnit.isDownloaded == true) {
				activeAdUnits.Add(adUnit);
            }

		}
		// Worked example: displayRate 30 and 70 fill slots 0–29 with 0 and slots 30–99 with 1, so
		// a random slot picks them 30% and 70% of the time. Weights past slot 99 are dropped by
		// the break.
		if ( activeAdUnits.Count > 1)	{
			int indexStart = 0;
			int adIndex = 0;
			adDisplayMixedIndex = new int[100];
			foreach (VARSSAdData adUnit in activeAdUnits) {
				int i = 0 ;
				while ( i < adUnit.displayRate ) {
					if (indexStart > 99) {
						break;
					}
					adDisplayMixedIndex[indexStart] = adIndex;
					indexStart = indexStart + 1;
					i = i + 1;
				}
				adIndex = adIndex + 1;
			}
		} else {
			FLog("activeAdUnits is null");

		}

		FLog("Varss Update Session Completed - " + activeAdUnits.Count + " Active Varss units");

		// Set only here, after files and the session are saved. ADsReadyToPlay and PlayAd read it.
		systemReady = true ;





	}



	public bool ADsReadyToPlay() {
		return systemReady;
	}

	/// <summary>
	/// The path and bytes travel to the thread through fields, so only one write may be in flight.
	/// The caller waits on isWriting before it starts another.
	/// </summary>
	void WriteOnThread(string file, byte[] data) {
		isWriting = true;
		toSavePath = file;
		toSaveData = data;
		Thread t = new Thread(SaveData);
        t.Priority = System.Threading.ThreadPriority.Lowest;
		t.Start();
	}

	void SaveData()
	{
		File.WriteAllBytes(
			toSavePath,
			toSaveData
		);

		isWriting = false;
		toSavePath = null;
		toSaveData = null;

	}
	/// <summary>
	/// Starts a plain-priority thread to write the text file. Nothing here waits for it to finish.
	/// </summary>
	void WriteOnThreadText(string file, string data) {
		isWriting = true;
		toSaveTextPath = file;
		toSaveTextData = data;
		Thread t = new Thread(SaveDataText);
		t.Start();
	}

	void SaveDataText()
	{
		File.WriteAllText(
			toSaveTextPath,
			toSaveTextData
		);

		toSaveTextPath = null;
		toSaveTextData = null;

	}


	public string GetVarssPathLocation() {
		return Application.persistentDataPath+"/";
	}

	/// <summary>
	/// Builds persistentDataPath + id + ".mp4" and resolves it. For an id such as "../x" the full
	/// path leaves the base folder and null is returned, as it also is when path resolution throws.
	/// </summary>
	private string GetAdFilePath(VARSSAdData ad) {
		string filePath = GetVarssPathLocation() + ad.id + ".mp4";
		try {
			string basePath = Path.GetFullPath(GetVarssPathLocation());
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
				basePath += Path.DirectorySeparatorChar;
			}
			if (!Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.Ordinal)) {
				return null;
			}
		} catch (Exception) {
			return null;
		}
		return filePath;
	}


	/// <summary>
	/// Predicts whether the next PlayAd call would play, using the same rules with playRequests +
	/// 1. For example, with firstRun 3 and playRequests 2, 3 &gt;= 3 gives true, and no counter
	/// changes.
	/// </summary>
	public bool ADWillPlayNext()
	{
		if ( currentAdSessionManager == null || systemReady == false) {
			return false;
		}
		if (currentAdSessionManager.firstRun > 0 || currentAdSessionManager.displayFrequency > 0) {
			if (currentAdSessionManager.firstRun != -1) {
				if (playRequests + 1 >= currentAdSessionManager.firstRun) {
					return true;
				} else {
					return false;
				}

			} else {
				if (playRequests + 1 >= currentAdSessionManager.displayFrequency) {
					return true;
				} else {
					return false;
				}
			}

		} else {
			if (runFirstAdOnRequest != -1) {
				if (playRequests + 1 >= runFirstAdOnRequest) {
					return true;
				} else {
					return false;
				}

			} else {
				if (playRequests + 1 >= adDisplayOnRequestFreq) {
					return true;
				} else {
					return false;
				}
			}
		}
	}


	public VARSSAdData GetCurrentAdInfo() {
		// The List indexer throws if activeAdUnits is null or indexAdToPlay is out of range, so
		// call this only after an ad has been chosen.
		return activeAdUnits[indexAdToPlay];
	}

	public void PlayAd(bool valueExchange = false)
	{
		if (ADPlayCompletedDelegate == null) {
			Debug.LogError("Error: No AdPlayCompleted Delegate has been set");
			return;
		}

		// A second call while an ad is playing returns without invoking the delegate.
		if (isPlayingAd == true) {
			return;
		}

		if (activeAdUnits == null || activeAdUnits.Count == 0 || systemReady == false) {

			if(activeAdUnits == null || systemReady == false)
			{
				FLog("activeAdUnits is null");
			}
			ADPlayCompletedDelegate.Invoke(ADPlayStatus.Failed);
			return;
		}
		// The count grows even when valueExchange is true, but then the limits are skipped and the
		// ad plays.
		playRequests = playRequests + 1;
		bool playAd = valueExchange;



		if (valueExchange == false) {
			// Session values win when firstRun or displayFrequency is above zero; otherwise the
			// inspector fields apply. Example with firstRun -1 and displayFrequency 3: requests 1
			// and 2 report Failed, and request 3 plays and resets the count to 0.
			if (currentAdSessionManager.firstRun > 0 || currentAdSessionManager.displayFrequency > 0) {
				//useFirst Run if provided
				if (currentAdSessionManager.firstRun != -1) {
					if (playRequests >= currentAdSessionManager.firstRun) {
						playRequests = 0;
						currentAdSessionManager.firstRun = -1 ;
						playAd = true;
					} else {
						playAd = false;
					}

				} else {
					//user display frequency
					if (playRequests >= currentAdSessionManager.displayFrequency) {
						playRequests = 0;
						playAd = true;
					} else {
						playAd = false;
					}
				}

			} else {
				//Play adfirst run?
				if (runFirstAdOnRequest != -1) {
					if (playRequests >= runFirstAdOnRequest) {
						playRequests = 0;
						runFirstAdOnRequest = -1;
						playAd = true;
					} else {
						playAd = false;
					}

				} else {
					//play ad freq
					if (playRequests >= adDisplayOnRequestFreq) {
						playRequests = 0;
						playAd = true;
					} else {
						playAd = false;
					}
				}
			}
		}

		if (playAd == false) {
			// A skipped request is recorded as an impression with false and reported as Failed.
			varssInterface.RecordImpression(false);
			ADPlayCompletedDelegate.Invoke(ADPlayStatus.Failed);
			return;
		}

		// If there's only one ad Unit... just play.
		VARSSAdData adToPlay = null;
		if (activeAdUnits.Count == 1)
		{
			FLog("only one ad");
			adToPlay = activeAdUnits[0];
			indexAdToPlay = 0;
		}else
		{
			FLog("Multiple ads");

			// Picks a slot from the 100-slot table, so each ad's chance follows its displayRate
			// share.
			int randomIndex = UnityEngine.Random.Range(0, adDisplayMixedIndex.Length);
			indexAdToPlay = adDisplayMixedIndex[randomIndex];
			adToPlay = activeAdUnits[indexAdToPlay];
		}
		varssInterface.RecordAdPlay(adToPlay.id);

		startTime = DateTime.Now;
		isPlayingAd = true;
		// The camera marked by LSGameCameraMarker is preferred, with Camera.main as the fallback.
		if (LSGameCameraMarker.Instance != null) {
			
			mainCamRef  = LSGameCameraMarker.Instance.GetComponent<Camera>();	
		}

		if (mainCamRef == null) {
			mainCamRef = Camera.main;	
		}
		if (mainCamRef == null) {
			//Show Error no ads
			Debug.LogError("No Gameplay Camera Found");
			isPlayingAd = false;
			ADPlayCompletedDelegate.Invoke(ADPlayStatus.Failed);
			return;
		}

		// A fader is added if the game camera lacks one. ProcessAdEnd later destroys whichever
		// fader is on that camera.
		if (null == mainCamRef.GetComponent<LSScreenFader>()) {
			LSScreenFader fader=mainCamRef.gameObject.AddComponent<LSScreenFader>();
			StartCoroutine(ProcessAdPlay(adToPlay,fader));
		} else {
			StartCoroutine( ProcessAdPlay(adToPlay,mainCamRef.GetComponent<LSScreenFader>()));
		}








	}



	IEnumerator ProcessAdPlay(  VARSSAdData ad, LSScreenFader mainCamFader  ) {
		fullViewCompleted = false;

		mainCamFader.FadeOutScreen();
		// The ad camera is switched on 0.2 s before the game camera's fade-out ends.
		yield return new WaitForSeconds (mainCamFader.fadeTime-.2f);
		normalCamObj.SetActive (true);

		normalCamFader.FadeInScreen();

		if (ad.stereoscopic == true)
		{
			normalCamObj.SetActive (true);
			stereoCamObj.SetActive (true);
			rightCamFader.FadeInScreen ();
			leftCamFader.FadeInScreen ();
		}

		conitnueButton.SetActive (false);
		mainCamRef.gameObject.SetActive (false);

		// Room ads play the door animation, start the countdown after 4 s, and start the video on
		// a flat or stereo screen. Every other type plays straight away on the 360 screen.
		if (ad.adType == VARSSAdData.VARSSADUnitType.RoomAD) {
			FLog("Room AD");
			roomObj.SetActive (true);
			normalCamObj.SetActive (true);

			vrUI.SetActive (true);
			countDownText.text = "--";
			countDownText.SetAllDirty();
			if (ad.useDarkLogo == true) {
				darkCover.SetActive(true);
			}else{
				darkCover.SetActive(false);
			}
			lsAnim.Play ("LSDoorAnimation");

			yield return new WaitForSeconds (4.0f);
			StartCoroutine("CountDown");

			//Play ads with a few seconds delaay
			//Check if ad is stereoscopic?

			if (ad.stereoscopic == true)
			{
				yield return new WaitForSeconds(2.0f);
				normalCamObj.SetActive (true);
				stereoCamObj.SetActive (true);
				// Screen width scales with the ad's aspect ratio against 2.4. For example, 1.78
				// gives 16.83888 × 1.78 / 2.4 ≈ 12.49, while 0 or less keeps 16.83888.
				float screenwidth = 16.83888f;
				if (ad.aspectRatio > 0) {
					screenwidth = 16.83888f * (ad.aspectRatio / 2.4f);
				}



				// Each player is loaded the same way: stop, activate, unload, load the cached
				// file, toggle the object off and on, then play.
				stereoLeftVideoScreen.m_strFileName = ad.GetVarssFileLocation();
				stereoLeftVideoScreen.Stop();
				stereoLeftVideoScreen.gameObject.SetActive(true);
				stereoLeftVideoScreen.UnLoad();
				stereoLeftVideoScreen.Load(stereoLeftVideoScreen.m_strFileName);
				stereoLeftVideoScreen.gameObject.SetActive(false);
				stereoLeftVideoScreen.gameObject.SetActive(true);
				stereoLeftVideoScreen.Play();

				stereoLeftVideoScreen.gameObject.transform.localScale = new Vector3(screenwidth,stereoLeftVideoScreen.gameObject.transform.localScale.y,stereoLeftVideoScreen.gameObject.transform.localScale.z);
				stereoRightVideoScreen.gameObject.transform.localScale = new Vector3(screenwidth,stereoRightVideoScreen.gameObject.transform.localScale.y,stereoRightVideoScreen.gameObject.transform.localScale.z);


				stereoRightVideoScreen.SetActive(true);
				if (stereoLeftVideoScreen.OnEnd == null) {
					stereoLeftVideoScreen.OnEnd += VideoEnd;
				}

				// For "TB" each screen samples half the texture height, and the right screen
				// samples v from 0.5 to 1. Otherwise each samples half the width, and the right
				// screen takes the right half.
				if (ad.stereoscopicType == "TB") {
					stereoLeftVideoScreen.gameObject.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1f, 0.5f);
					stereoRightVideoScreen.gameObject.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1f, 0.5f);
					stereoRightVideoScreen.gameObject.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0f, 0.5f);
				}else{
					stereoLeftVideoScreen.gameObject.GetComponent<Renderer>().material.mainTextureScale = new Vector2(0.5f, 1f);
					stereoRightVideoScreen.gameObject.GetComponent<Renderer>().material.mainTextureScale = new Vector2(0.5f, 1f);
					stereoRightVideoScreen.gameObject.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0f);

				}

			} else {
				normalCamObj.SetActive (true);

				float screenwidth = 16.83888f;
				if (ad.aspectRatio > 0) {
					screenwidth = 16.83888f * (ad.aspectRatio / 2.4f);
				}
				normalVideoScreen.gameObject.transform.localScale = new Vector3(screenwidth,normalVideoScreen.gameObject.transform.localScale.y,normalVideoScreen.gameObject.transform.localScale.z);
				normalVideoScreen.m_strFileName = ad.GetVarssFileLocation();
				normalVideoScreen.Stop();
				normalVideoScreen.gameObject.SetActive(true);
				normalVideoScreen.UnLoad();
				normalVideoScreen.Load(normalVideoScreen.m_strFileName);
				normalVideoScreen.gameObject.SetActive(false);
				normalVideoScreen.gameObject.SetActive(true);
				normalVideoScreen.Play();
				if (normalVideoScreen.OnEnd == null) {
					normalVideoScreen.OnEnd += VideoEnd;
				}

			}




		} else {
			FLog("Other Ad Type - NO ACTION");
			StartCoroutine("CountDown");
			normalCamObj.SetActive (true);
			vrUI.SetActive (true);
			if (ad.useDarkLogo == true) {
				darkCover.SetActive(true);
			}else{
				darkCover.SetActive(false);
			}
			threeSixityScreen.m_strFileName = ad.GetVarssFileLocation();
			threeSixityScreen.Stop();
			threeSixityScreen.gameObject.SetActive(true);
			threeSixityScreen.UnLoad();
			threeSixityScreen.Load(threeSixityScreen.m_strFileName);
			threeSixityScreen.gameObject.SetActive(false);
			threeSixityScreen.gameObject.SetActive(true);
			threeSixityScreen.Play();
			if (threeSixityScreen.OnEnd == null) {
				threeSixityScreen.OnEnd += VideoEnd;
			}

		}


	}
	void VideoEnd() {
		// Marks the view as full so ProcessAdEnd reports FullViewComplete, and records it against
		// the ad at indexAdToPlay.
		var adToPlay = activeAdUnits[indexAdToPlay];
		fullViewCompleted = true;
		varssInterface.RecordAdPlayFull(adToPlay.id);
		varssInterface.RecordImpression (true);
	}

	/// <summary>
	/// Started by name. With time 10 it shows 10 for 3 s, then 9 down to 0 one second each, so the
	/// continue button appears after about 13 s.
	/// </summary>
	IEnumerator CountDown() {
		countHolder.SetActive (true);
		conitnueButton.SetActive (false);
		countDownText.text = GetCurrentAdInfo().time.ToString();
		countDownText.SetAllDirty();
		yield return new WaitForSeconds (3.0f);

		int count = GetCurrentAdInfo().time-1;
		while (count >= 0) {
			countDownText.text = count.ToString ();
			yield return new WaitForSeconds (1.0f);
			count--;
		}

		countHolder.SetActive (false);
		conitnueButton.SetActive (true);
	}

	public void EndAd() {


		// Blocks repeat presses until ProcessAdEnd clears the flag at its end.
		if (isEndingAd == true) {
			// if pressed twice
			FLog("Already ending ad... please wait");
			return;
		}
		isEndingAd = true;
		FLog("END AD");
		var adToPlay = activeAdUnits[indexAdToPlay];
		// Time in the ad runs from PlayAd's startTime and is truncated to whole seconds.
		TimeSpan timeInAd = DateTime.Now - startTime;
		varssInterface.RecordAdEnd(adToPlay.id,(int)timeInAd.TotalSeconds);
		varssInterface.RecordImpression (true);
		StartCoroutine (ProcessAdEnd ());
	}

	IEnumerator ProcessAdEnd() {

		normalCamFader.FadeOutScreen();
		// The stereo faders fade out only when either one is active.
		if (rightCamFader.isActiveAndEnabled || leftCamFader.isActiveAndEnabled)
		{
			rightCamFader.FadeOutScreen();
			leftCamFader.FadeOutScreen ();
		}


		yield return new WaitForSeconds (normalCamFader.fadeTime+.1f);
		// Resets the countdown text and hides every ad object before the game camera comes back
		// and fades in.
		countDownText.text = "10";

		countDownText.SetAllDirty();

		normalCamObj.SetActive (false);
		stereoCamObj.SetActive (false);
		roomObj.SetActive (false);
		vrUI.SetActive (false);
		normalVideoScreen.gameObject.SetActive(false);
		threeSixityScreen.gameObject.SetActive(false);
		stereoLeftVideoScreen.gameObject.SetActive(false);
		stereoRightVideoScreen.gameObject.SetActive(false);
		mainCamRef.gameObject.SetActive (true);
		mainCamRef.GetComponent<LSScreenFader>().FadeInScreen();

		// The delegate fires as soon as the game camera starts fading in. The playing flags clear
		// only after that fade and the fader's removal.
		if (fullViewCompleted == true) {
			ADPlayCompletedDelegate.Invoke(ADPlayStatus.FullViewComplete);
		} else {
			ADPlayCompletedDelegate.Invoke(ADPlayStatus.ViewComplete);
		}

		yield return new WaitForSeconds (mainCamRef.GetComponent<LSScreenFader>().fadeTime+.1f);
		Destroy (mainCamRef.GetComponent<LSScreenFader>());
		mainCamRef = null;
		isPlayingAd = false;
		isEndingAd = false;

	}

	// Called once per frame
	void Update () {

	}

	void OnApplicationQuit()
	{
		// Sends the time since startup, truncated to whole seconds.
		varssInterface.RecordAppEnd((int)Time.realtimeSinceStartup);

	}

	void OnError (string error) {

		FLog ("Error in downloading, Error : " + error);

	}


	void OnProgress (float progress) {

		FLog ("Downloading : " + (progress * 100) + "%");

	}

	void OnUploadProgress (float progress) {

		FLog("Uploading...  Please wait...");

	}

	/// <summary>
	/// Called after a successful download, before its bytes are written to disk.
	/// </summary>
	void OnDownloadComplete (WWW data) {

		FLog ("Download Competed, Donwloaded bytes : " + data.bytes.Length);


	}

	void OnUploadComplete (string msg)
	{

		FLog("Upload Competed : " + msg);
	}

	void OnSavedToDisk(string path)
	{
		FLog ("Data saved at path : "+path);
	}

}
