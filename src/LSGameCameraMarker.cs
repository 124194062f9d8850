using UnityEngine;

/// <summary>
/// Marks the gameplay camera, which the ad system fades out while an ad plays.
/// </summary>
public class LSGameCameraMarker : MonoBehaviour
{
	public static LSGameCameraMarker Instance;

	void Awake()
	{
		Instance = this;
	}
}
