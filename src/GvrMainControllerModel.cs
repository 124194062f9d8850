/*
 * Turns the pointing direction of a tracked transform into steering values between -1 and 1,
 * exposed through static accessors on one scene-wide instance. Each frame, Update measures the
 * angle between rotationWatcher's forward and referenceRotation's negated right axis (flipped by
 * tiltDirection), signs it with a cross product, clamps it and normalises it. One value zeroes the
 * forward vector's world z first; the other keeps it. Pausing the application during play disables
 * steering, and resuming re-enables it after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daydream tilt controls bridge the game to the Daydream Controller. Gives the x-value as tilt.
/// </summary>
public class GvrMainControllerModel : MonoBehaviour
{

	/// <summary>
	/// Clamp limit in degrees and also the divisor, so a clamped angle maps exactly onto -1..1.
	/// </summary>
	const float maxTurnAngle = 60.0f;
	const float minTurnAngle = 15.0f;

	public static GvrMainControllerModel Instance
	{
		get{ return instance; }
	}

	private static GvrMainControllerModel instance;

	/// <summary>
	/// same as in ControllerMesh in GvrController
	/// </summary>
    [Tooltip("Meshes that makes the controller visible")]
	[SerializeField]
	private List<GameObject> controllerMeshes;

	public Transform referenceRotation;
	public Transform rotationWatcher;

	private float tiltInput;
	/// <summary>
	/// steering input for Main (Virtual) Camera rotation
	/// </summary>
	public float tiltInputWithZ;
	/// <summary>
	/// Checked first in Update; while true, both outputs are forced to zero.
	/// </summary>
	private bool disableSteering = false;

	public Text debugText;

	/// <summary>
	/// Reads the value computed by the last Update; returns 0 and logs an error when no instance
	/// exists.
	/// </summary>
	public static float SteerValue ()
	{
		if (instance == null) {
			Debug.LogError ("Attempting to get the GVR steer value with no GvrMainControllerModel in scene!");
			return 0;
		}

		return instance.tiltInput;
	}

	public static float SteerValueWithZ ()
	{
		if (instance == null) {
			Debug.LogError ("Attempting to get the GVR steer value with no GvrMainControllerModel in scene!");
			return 0;
		}

		return instance.tiltInputWithZ;
	}

    /// <summary>
    /// Reads and writes the singleton's flag directly, with no null check on instance.
    /// </summary>
    public static bool DisableSteering
    {
        get
        {
            return instance.disableSteering;
        }
        set
        {
            instance.disableSteering = value;
        }
    }

    /// <summary>
    /// where the forward of the controller pointing
    /// </summary>
    [Tooltip("where the forward of the controller pointing")]
    [SerializeField]
    bool isTiltedToTheRight = true;

    /// <summary>
    /// direction factor of the currently selected controller handedness.
    /// will use this value to invert the Camera Rotation calculations
    /// </summary>
    float tiltDirection = 1.0f;

    private void Awake()
	{	// Ensure there's only one instance of GvrMainControllerModel
		// A later duplicate destroys its whole GameObject, so the first instance stays registered.
		if (instance != null) {
			Debug.Log ("Only one instance of GvrMainControllerModel can be instantiated");
			Destroy (this.gameObject);
			return;
		}

		instance = this;

        // Otherwise tiltDirection keeps its default of 1; UpdateHandedness can overwrite either
        // value later.
        if (isTiltedToTheRight)
        {
            tiltDirection = -1;
        }
    }

    void Update()
    {
        if (disableSteering)
        {
            tiltInput = 0;
            tiltInputWithZ = 0;
            return;
        }

		/// angle to make camera face ahead only
		float angle = Vector3.Angle(-referenceRotation.right * tiltDirection, rotationWatcher.forward);

		// Zeroing world z keeps only the x/y part of the direction, so angleFlat ignores that
		// axis.
		Vector3 forwardFlat = rotationWatcher.forward;
		forwardFlat.z = 0;

		/// for clamping turning
		float angleFlat = Vector3.Angle(-referenceRotation.right * tiltDirection, forwardFlat);

		Vector3 crossFlat = Vector3.Cross(-referenceRotation.right * tiltDirection, forwardFlat);
		Vector3 cross = Vector3.Cross(-referenceRotation.right * tiltDirection, rotationWatcher.forward);

		if (debugText) {
			debugText.text = angleFlat.ToString ("N0");
		}

		// Vector3.Angle is unsigned (0..180), so the cross product's z picks the side: 30 degrees
		// with positive z becomes -30, giving tiltInput -0.5.
		angleFlat *= crossFlat.z > 0 ? -1 : 1;
		angle *= cross.z > 0 ? -1 : 1;

		// A 90 degree reading clamps to 60 and yields exactly 1.
		angleFlat = Mathf.Clamp(angleFlat, -maxTurnAngle, maxTurnAngle);
		angle = Mathf.Clamp(angle, -maxTurnAngle, maxTurnAngle);

        tiltInput = angleFlat / maxTurnAngle;
		tiltInputWithZ = angle / maxTurnAngle;
    }

	public static void EnableMesh ()
	{
		for (int i = 0; i < instance.controllerMeshes.Count; i++)
			instance.controllerMeshes [i].SetActive (true);
	}

	public static void DisableMesh ()
	{
		for (int i = 0; i < instance.controllerMeshes.Count; i++)
			instance.controllerMeshes [i].SetActive (false);
	}

	private void OnApplicationPause (bool pauseStatus)
	{
		if (GameManager.Instance == null) {
			return;
		}

		// Only Playing and Paused states toggle steering; handedness is refreshed on every pause
		// event regardless.
		if (GameManager.Instance.State == GameManager.GameState.Playing || GameManager.Instance.State == GameManager.GameState.Paused) {
			if (pauseStatus) {
				disableSteering = true;
			} else {
				StartCoroutine (OnResumeSteering());
			}
		}

        UpdateHandedness();
    }

	private IEnumerator OnResumeSteering ()
	{
		// Steering stays off for 0.3 seconds after resume before input is read again.
		yield return new WaitForSeconds (0.3f);
		disableSteering = false;
	}

	private void UpdateHandedness()
	{
		// Any other handedness setting leaves tiltDirection unchanged.
		if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Right)
		{
			tiltDirection = 1;
		}
		else if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
		{
			tiltDirection = -1;
		}
	}
}
