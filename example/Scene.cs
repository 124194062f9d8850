using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TortaZa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene and prefabs, built with the real classes as a scene load would, and the typed
/// commands that stand for the device, the player and the game's calls.
/// </summary>
public class Scene
{
    public GameObject tutorial;
    public Image tutorialImage, tutorialArrowImage;
    public Text tutorialText;
    public Transform vfx;
    public AudioClip[] clips;
    public Camera gameCamera;
    public VARSSManager ads;
    public GameObject[] adObjects;
    public ADPlayStatus? lastStatus;
    public readonly List<Transform> spawned = new List<Transform>();

    // Objects are built inactive, their fields set, then activated, so Awake finds them set.
    public static Scene Build(string server, string appId, string dataDir)
    {
        Player.Clear();
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = Path.GetFullPath(dataDir).TrimEnd('/');
        var s = new Scene();

        // Prefab assets.
        var viewer = Prefab("GvrViewerMain");
        var root = Prefab("GvrRoot");
        var model = root.AddComponent<GvrMainControllerModel>();
        model.rotationWatcher = Child("RotationWatcher", root).transform;
        Player.Set(model, "controllerMeshes", new List<GameObject> { Child("ControllerBody", root), Child("ControllerTouchpad", root) });
        var controller = Prefab("GvrControllerMain");
        s.vfx = Prefab("Sparks").transform;
        var source = Prefab("AudioSource");
        source.AddComponent<AudioSource>();
        s.clips = new[] { new AudioClip { name = "Click" }, new AudioClip { name = "Whoosh" } };

        // VR setup comes first, so that the controller updates before the objects that read it.
        var setup = Make("GvrSetup");
        var gvrSetup = setup.AddComponent<GvrSetup>();
        Player.Set(gvrSetup, "GvrViewerMain", viewer);
        Player.Set(gvrSetup, "GvrRoot", root);
        Player.Set(gvrSetup, "GvrControllerMain", controller);
        setup.SetActive(true);

        s.tutorial = Make("Tutorial");
        var tutorialController = s.tutorial.AddComponent<TutorialController>();
        s.tutorialImage = Child("TutorialImage", s.tutorial).AddComponent<Image>();
        s.tutorialArrowImage = Child("TutorialArrow", s.tutorial).AddComponent<Image>();
        s.tutorialText = Child("TutorialText", s.tutorial).AddComponent<Text>();
        Player.Set(tutorialController, "tutorialImage", s.tutorialImage);
        Player.Set(tutorialController, "tutorialArrowImage", s.tutorialArrowImage);
        Player.Set(tutorialController, "text", s.tutorialText);
        // Missing art: blank placeholders.
        Player.Set(tutorialController, "tutorial1Sprite", new Sprite { name = "tutorial1" });
        Player.Set(tutorialController, "tutorial2Sprite", new Sprite { name = "tutorial2" });
        var manager = Make("GameManager");
        Player.Set(manager.AddComponent<GameManager>(), "tutorial", s.tutorial);
        manager.SetActive(true);
        s.tutorial.SetActive(true);

        var cursor = Make("GazeCursor");
        cursor.AddComponent<GazeActiveCursor>().cursorObject = Child("Cursor", cursor);
        cursor.SetActive(true);

        var pool = Make("LSPool");
        var lsPool = pool.AddComponent<LSPool>();
        lsPool.poolItems = new[] { s.vfx };
        lsPool.poolLength = new[] { 2 };
        lsPool.audioSourcePrefab = source.transform;
        lsPool.audioPoolItems = s.clips;
        lsPool.audioPoolLength = new[] { 2, 2 };
        pool.SetActive(true);

        var gameCamera = Make("GameCamera");
        gameCamera.tag = "MainCamera";
        s.gameCamera = gameCamera.AddComponent<Camera>();
        gameCamera.AddComponent<LSGameCameraMarker>();
        gameCamera.SetActive(true);

        // The ad system's prefab.
        var adSystem = Make("VARSSManager");
        var ads = s.ads = adSystem.AddComponent<VARSSManager>();
        ads.applicationID = appId;
        var logic = adSystem.GetComponent<VARSSLogicInterface>();
        Player.Set(logic, "varssServer", server + "/API/VARSS/api.php");
        Player.Set(logic, "varssTestServer", server + "/API/VARSS/testapi.php");
        ads.normalCamObj = Hidden("NormalCamera", adSystem);
        ads.normalCamFader = CameraFader(ads.normalCamObj);
        ads.stereoCamObj = Hidden("StereoCameras", adSystem);
        ads.leftCamFader = CameraFader(Child("LeftCamera", ads.stereoCamObj));
        ads.rightCamFader = CameraFader(Child("RightCamera", ads.stereoCamObj));
        ads.vrUI = Hidden("VRUI", adSystem);
        ads.countHolder = Child("CountHolder", ads.vrUI);
        ads.countDownText = Child("CountDownText", ads.countHolder).AddComponent<Text>();
        ads.conitnueButton = Child("ContinueButton", ads.vrUI);
        ads.roomObj = Hidden("Room", adSystem);
        ads.lsAnim = ads.roomObj.AddComponent<Animator>();
        ads.darkCover = Hidden("DarkCover", adSystem);
        ads.threeSixityScreen = Hidden("360Screen", adSystem).AddComponent<MediaPlayerCtrl>();
        ads.normalVideoScreen = Hidden("NormalScreen", adSystem).AddComponent<MediaPlayerCtrl>();
        var left = Hidden("StereoLeftScreen", adSystem);
        left.AddComponent<Renderer>();
        ads.stereoLeftVideoScreen = left.AddComponent<MediaPlayerCtrl>();
        ads.stereoRightVideoScreen = Hidden("StereoRightScreen", adSystem);
        ads.stereoRightVideoScreen.AddComponent<Renderer>();
        ads.ADPlayCompletedDelegate = status =>
        {
            s.lastStatus = status;
            Console.WriteLine("ad status: " + status);
        };
        s.adObjects = new[] { ads.normalCamObj, ads.stereoCamObj, ads.vrUI, ads.roomObj, ads.darkCover, ads.threeSixityScreen.gameObject,
            ads.normalVideoScreen.gameObject, left, ads.stereoRightVideoScreen };
        adSystem.SetActive(true);
        return s;
    }

    static GameObject Prefab(string name)
    {
        var asset = new GameObject(name);
        Player.Prefab(asset);
        return asset;
    }

    static GameObject Make(string name)
    {
        var obj = new GameObject(name);
        obj.SetActive(false);
        return obj;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent.transform, false);
        return obj;
    }

    static GameObject Hidden(string name, GameObject parent)
    {
        var obj = Child(name, parent);
        obj.SetActive(false);
        return obj;
    }

    static LSScreenFader CameraFader(GameObject obj)
    {
        obj.AddComponent<Camera>();
        return obj.AddComponent<LSScreenFader>();
    }

    // Runs one command; false on quit. A line it can't read changes nothing.
    public bool Command(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return true;
        try
        {
            switch (w[0])
            {
                case "tilt":
                    var e = Numbers(w, 3);
                    GvrMainControllerModel.Instance.rotationWatcher.rotation = Quaternion.Euler(e[0], e[1], e[2]);
                    break;
                case "hand" when w.Length == 2 && (w[1] == "left" || w[1] == "right"):
                    GvrSettings.Handedness = w[1] == "left" ? GvrSettings.UserPrefsHandedness.Left : GvrSettings.UserPrefsHandedness.Right;
                    break;
                case "pause":
                case "resume":
                    Player.Pause(w[0] == "pause");
                    break;
                case "wait":
                    Player.Run(Numbers(w, 1)[0]);
                    break;
                case "cursor":
                    GazeActiveCursor.Show();
                    break;
                case "mesh" when w.Length == 2 && (w[1] == "on" || w[1] == "off"):
                    if (w[1] == "on")
                        GvrMainControllerModel.EnableMesh();
                    else
                        GvrMainControllerModel.DisableMesh();
                    break;
                case "spawn":
                    spawned.Add(LSPool.instance.Spawn(vfx, gameCamera.transform));
                    break;
                case "spawnat":
                    var p = Numbers(w, 3);
                    spawned.Add(LSPool.instance.Spawn(vfx, new Vector3(p[0], p[1], p[2]), Quaternion.identity, null));
                    break;
                case "despawn" when spawned.Count > 0:
                    LSPool.instance.Despawn(spawned[^1]);
                    spawned.RemoveAt(spawned.Count - 1);
                    break;
                case "despawn":
                    Console.WriteLine("nothing spawned");
                    break;
                case "sound":
                    var n = Numbers(w, 2);
                    var clip = clips[(int)n[0]];
                    var audio = LSPool.instance.SpawnAudio(clip, gameCamera.transform.position, gameCamera.transform, n[1]);
                    Console.WriteLine(audio == null ? "every source of " + clip.name + " is busy" : "sound " + clip.name + " at pitch " + audio.pitch);
                    break;
                case "ad":
                    ads.PlayAd(w.Length == 2 && w[1] == "reward");
                    break;
                case "continue" when ads.conitnueButton.activeInHierarchy:
                    ads.EndAd();
                    break;
                case "continue":
                    Console.WriteLine("the continue button doesn't show");
                    break;
                case "state":
                    Console.WriteLine(State());
                    break;
                case "quit":
                    Player.Quit();
                    Player.Run(1);
                    return false;
                default:
                    Console.WriteLine("can't read: " + line);
                    break;
            }
        }
        catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException)
        {
            Console.WriteLine("can't read: " + line);
        }
        return true;
    }

    static float[] Numbers(string[] words, int count)
    {
        if (words.Length != count + 1)
            throw new FormatException();
        return words.Skip(1).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
    }

    public string State()
    {
        return string.Join(Environment.NewLine,
            $"game: {GameManager.Instance.State}; tutorial {(tutorial.activeSelf ? $"shown: {tutorialImage.sprite?.name}, \"{tutorialText.text}\"" : "hidden")}",
            $"steer: {GvrMainControllerModel.SteerValue():0.00}, with z {GvrMainControllerModel.SteerValueWithZ():0.00}{(GvrMainControllerModel.DisableSteering ? ", off" : "")}",
            $"cursor {Shows("Cursor")}; controller meshes {Shows("ControllerBody")}",
            $"pool: {spawned.Count(t => t.gameObject.activeSelf)} copies spawned",
            $"ads: ready {ads.ADsReadyToPlay()}, next request plays {ads.ADWillPlayNext()}",
            $"ad objects: {string.Join(" ", adObjects.Where(o => o.activeSelf).Select(o => o.name).DefaultIfEmpty("none"))}; count-down \"{ads.countDownText.text}\"; continue button {Shows("ContinueButton")}");
    }

    static string Shows(string name) => GameObject.Find(name) != null ? "shows" : "hidden";
}
