/*
 * Talks to the ad server with HTTP POST forms: UpdatedVARSS fetches the session JSON, and the
 * Record methods send play, end and impression events. Every request carries finalHash, an MD5 of
 * the salt computed in Start, so Start must run before any request. Each request runs as a
 * coroutine that polls the WWW until it is done and logs any error. The fetch reports its result
 * through VARSSUpdateCompetedDelegate, while the logging calls report nothing back and are skipped
 * unless isVerfied is true.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


namespace TortaZa {
public class VARSSLogicInterface : MonoBehaviour {
	public delegate void VARSSUpdateCompeted(AdSessionManager data);
	/// <summary>
	/// Called once per fetch, with the parsed session, or with null on a network error, the literal
	/// reply failed, or an empty reply. It is invoked without a null check, so it must be assigned
	/// before UpdatedVARSS.
	/// </summary>
	public VARSSUpdateCompeted VARSSUpdateCompetedDelegate;
	[SerializeField]
	private string varssServer = "http://203.0.113.10/API/VARSS/api.php";
	[SerializeField]
	private string varssTestServer = "http://203.0.113.10/API/VARSS/testapi.php";


	/// <summary>
	/// While false, each Record method returns without starting a request.
	/// </summary>
	[HideInInspector] public bool isVerfied = false;

	private string saltHash = "SALT_PLACEHOLDER";
	private string appid;
	private string uid;
    private string finalHash;

	//--------------------------NON-SINGLETON--------------------------------
	private bool isTestMode=false;

	//------------------INIT------------------------------------

	void Start()
	{
		finalHash = Md5Sum(saltHash);
	}

	void Update()
	{
	}

	/// <summary>
	/// Stores the app and user ids that every later request reuses, then starts the fetch by name
	/// so that StopCoroutine("DownloadData") can cancel it.
	/// </summary>
	public void UpdatedVARSS(string appId, string userId, bool isTesting=false)
	{
		appid=appId;
		uid=userId;
		isTestMode=isTesting;
		StartCoroutine("DownloadData");
	}

	private IEnumerator DownloadData() {
		yield return new WaitForSeconds (1f);
		WWWForm form = new WWWForm();
		form.AddField ("hash", finalHash);
		form.AddField ("action", "launch");
		form.AddField ("appid", appid);
		form.AddField ("uid", uid);
		if (isTestMode) {
			// This overwrites the production URL on the component, so every later request, the
			// Record calls included, also goes to the test server.
			varssServer=varssTestServer;
		}
		WWW download = new WWW(varssServer,form);
		download.threadPriority = ThreadPriority.Low;
		// Yields once per frame until the request finishes, so the coroutine spans as many frames
		// as the download takes.
		while (!download.isDone) {
			yield return null;
		}

		if (!string.IsNullOrEmpty(download.error)) {
			Debug.LogError("Error: " + download.error);
			VARSSUpdateCompetedDelegate(null);
			yield break;
		}
		
		if (!string.IsNullOrEmpty(download.text)) {
			// The server signals rejection with the plain text failed, which is checked before any
			// JSON parsing.
			if(string.Equals(download.text,"failed")){
				VARSSUpdateCompetedDelegate(null);
				yield break;
			}
			//SUCCESS!
			AdSessionManager currentAdSessionManager=AdSessionManager.CreateFromJSON(download.text);
			VARSSUpdateCompetedDelegate(currentAdSessionManager);
		} else {
			Debug.Log("No Data Found");
			VARSSUpdateCompetedDelegate(null);
		}
	}

	//----------------METHIDS FOR LOGGING--------------------

	public void RecordAdPlayFull(string cid)
	{
		// The outcome of the coroutine is only logged and never returned to the caller.
		if(isVerfied)
			StartCoroutine(AdPlayFull(cid));
	}
	private IEnumerator AdPlayFull(string cid) {
		WWWForm form = new WWWForm();
		form.AddField ("hash", finalHash);
		form.AddField ("action", "adplayfull");
		form.AddField ("appid", appid);
		form.AddField ("uid", uid);
		form.AddField ("cid", cid);
		WWW download = new WWW(varssServer,form);
		download.threadPriority = ThreadPriority.Low;
		while (!download.isDone) {
			yield return null;
		}
		
		if (!string.IsNullOrEmpty(download.error)) {
			Debug.LogError("Error: " + download.error);
			yield break;
		}
	}



	public void RecordAdPlay(string cid)
	{
		if(isVerfied)
			StartCoroutine(AdPlay(cid));
	}
	private IEnumerator AdPlay(string cid) {
		WWWForm form = new WWWForm();
		form.AddField ("hash", finalHash);
		form.AddField ("action", "adplay");
		form.AddField ("appid", appid);
		form.AddField ("uid", uid);
		form.AddField ("cid", cid);
		WWW download = new WWW(varssServer,form);
		download.threadPriority = ThreadPriority.Low;
		while (!download.isDone) {
			yield return null;
		}
		
		if (!string.IsNullOrEmpty(download.error)) {
			Debug.LogError("Error: " + download.error);
			yield break;
		}
	}

	public void RecordAdEnd(string cid, int secondsInAd)
	{
		if(isVerfied)
			StartCoroutine(AdEnd(cid, secondsInAd));
	}
	private IEnumerator AdEnd(string cid, int secondsInAd) {
		WWWForm form = new WWWForm();
		form.AddField ("hash", finalHash);
		form.AddField ("action", "adend");
		form.AddField ("appid", appid);
		form.AddField ("uid", uid);
		form.AddField ("cid", cid);
		form.AddField ("time", secondsInAd);

		WWW download = new WWW(varssServer,form);
		download.threadPriority = ThreadPriority.Low;
		while (!download.isDone) {
			yield return null;
		}
		
		if (!string.IsNullOrEmpty(download.error)) {
			Debug.LogError("Error: " + download.error);
			yield break;
		}
	}


	public void RecordAppEnd(int secondsInApp)
	{
		if(isVerfied)
			StartCoroutine(AppEnd(secondsInApp));
	}
	private IEnumerator AppEnd(int secondsInApp) {
		WWWForm form = new WWWForm();
		form.AddField ("hash", finalHash);
		form.AddField ("action", "end");
		form.AddField ("appid", appid);
		form.AddField ("uid", uid);
		form.AddField ("time", secondsInApp);

		WWW download = new WWW(varssServer,form);
		download.threadPriority = ThreadPriority.Low;
		while (!download.isDone) {
			yield return null;
		}
		
		if (!string.IsNullOrEmpty(download.error)) {
			Debug.LogError("Error: " + download.error);
			yield break;
		}
	}

	//WHEN we required an ad, record the impression or not based on whether something gets played or not
	public void RecordImpression(bool played)
	{
		if(isVerfied)
			StartCoroutine(Impression (played));
	}
	/// <summary>
	/// Unlike the other events, this sends no uid or cid, and imp is the string true or false.
	/// </summary>
	private IEnumerator Impression(bool played) {
		WWWForm form = new WWWForm();
		form.AddField ("hash", finalHash);
		form.AddField ("action", "impression");
		form.AddField ("appid", appid);
		if (played)
			form.AddField ("imp", "true");
		else
			form.AddField ("imp", "false");
		
		WWW download = new WWW(varssServer,form);
		download.threadPriority = ThreadPriority.Low;
		while (!download.isDone) {
			yield return null;
		}
		
		if (!string.IsNullOrEmpty(download.error)) {
			Debug.LogError("Error: " + download.error);
			yield break;
		}
	}



	//MAKE SURE TO CHANGE WITH EVERY PHP FILE UPDATE
	private string Md5Sum(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		// Convert the hash bytes to a string (base 16)
		string hashString = "";
		
		for (int i = 0; i < hashBytes.Length; i++)
		{
			// ToString in base 16 drops leading zeros, so each byte is padded to two digits: 0x0A
			// becomes a, then 0a. Sixteen MD5 bytes give 32 characters, so the final PadLeft
			// leaves the string unchanged.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		
		return hashString.PadLeft(32, '0');
	}

}
}
