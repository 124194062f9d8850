/*
 * Builds the controller rig at scene start: the viewer and root prefabs are instantiated only when
 * no object with that name is found, and the controller prefab is instantiated whenever it is
 * assigned. The controller's transform then becomes the root's referenceRotation, and the setup
 * object destroys itself.
 */
using UnityEngine;

public class GvrSetup : MonoBehaviour
{
	[SerializeField]
	private GameObject GvrViewerMain;
	[SerializeField]
	[Tooltip("Prefab for ControllerModel and MainCamera. It will instantiate one if there are none in the scene")]
	private GameObject GvrRoot;
    [SerializeField]
    [Tooltip("Prefab for connection to controller")]
    private GameObject GvrControllerMain;

	private void Awake()
	{
		if (GvrViewerMain)
		if (GameObject.Find ("GvrViewerMain") == null) {
			Instantiate (GvrViewerMain);
		}

		var gvrRoot = GameObject.Find ("GvrRoot");
		if (GvrRoot && gvrRoot == null) {
			gvrRoot = Instantiate (GvrRoot);
		}

        GameObject controller = null;
        if (GvrControllerMain != null)
        {
            controller = Instantiate(GvrControllerMain);
            if (gvrRoot)
            {
                // Expects GvrMainControllerModel on the root object itself, not on a child.
                var gvrMainControllerModel = gvrRoot.GetComponent<GvrMainControllerModel>();

                gvrMainControllerModel.referenceRotation = controller.transform;
            }
        }
        Destroy(this.gameObject);
	}
}
