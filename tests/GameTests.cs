/*
 * Drives the game scene with text commands and game time to check the menu, steering, pause and
 * resume, the tutorial, the controller meshes, the gaze cursor and the object and audio pools.
 * Tilt commands set the controller pose as three angles, and hand commands set the handedness.
 * Pause(true) then Pause(false) gives the focus change the steering test relies on. Playing, used
 * by the pause tests, sets a right hand and a level pose, then waits for the Playing state.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class GameTests
{
    // Right-handed: after a focus change the controller is level pointing the other way.
    static Scene Playing()
    {
        var scene = Run.Game();
        scene.Command("hand right");
        scene.Command("tilt 0 90 0");
        Run.Until(() => GameManager.Instance.State == GameManager.GameState.Playing);
        return scene;
    }

    [Fact]
    public void FirstStartLevellingTheControllerStartsTheGame()
    {
        var scene = Run.Game();
        // Without a level pose the game stays in Menu with the tutorial up after 0.3 seconds.
        Player.Run(0.3f);
        Assert.Equal(GameManager.GameState.Menu, GameManager.Instance.State);
        Assert.True(scene.tutorial.activeSelf);

        scene.Command("tilt 0 90 0");
        Player.Run(0.2f);
        // Starting stores ShowTutorial as 1 and saves it, so the prefs file holds that single
        // pair.
        Assert.Equal("1", PlayerPrefs.GetString("ShowTutorial"));
        Assert.Equal("ShowTutorial=1", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")).Trim());
        Assert.Equal(GameManager.GameState.Playing, GameManager.Instance.State);
        Assert.False(scene.tutorial.activeSelf);
    }

    [Fact]
    public void VrSetupMakesTheRigAndRemovesItself()
    {
        Run.Game();
        // One frame lets the setup object build the rig and remove itself before the checks.
        Player.Frame();
        var model = GvrMainControllerModel.Instance;
        Assert.Equal("GvrRoot(Clone)", model.name);
        Assert.Equal("GvrControllerMain(Clone)", model.referenceRotation.name);
        // Unity objects convert to bool, true for a live object, so this asserts that the viewer
        // exists.
        Assert.True(GameObject.Find("GvrViewerMain(Clone)"));
        Assert.True(GameObject.Find("RotationWatcher").transform == model.rotationWatcher);
        Assert.Null(GameObject.Find("GvrSetup"));
    }

    [Fact]
    public void SteeringFollowsThePoseClampedAndInTheHandsDirection()
    {
        var scene = Run.Game();
        scene.Command("tilt -30 90 0");
        Player.Run(0.1f);
        // A -30 degree pitch is expected to steer -0.5, and -80 below is expected to clamp to -1.
        Assert.Equal(-0.5f, GvrMainControllerModel.SteerValue(), 3);
        Assert.Equal(-0.5f, GvrMainControllerModel.SteerValueWithZ(), 3);

        scene.Command("tilt -80 90 0");
        Player.Run(0.1f);
        Assert.Equal(-1f, GvrMainControllerModel.SteerValue(), 3);

        // The handedness is read on a focus change.
        scene.Command("hand right");
        // The new yaw is still read with the hand read earlier and gives -1; after the focus
        // change and 0.4 s, the same pose gives 0.5.
        scene.Command("tilt -30 -90 0");
        Player.Run(0.1f);
        Assert.Equal(-1f, GvrMainControllerModel.SteerValue(), 3);
        Player.Pause(true);
        Player.Pause(false);
        Player.Run(0.4f);
        Assert.Equal(0.5f, GvrMainControllerModel.SteerValue(), 3);
    }

    [Fact]
    public void PauseShowsWhenReadyAndALevelControllerResumesAfterADelay()
    {
        var scene = Playing();
        scene.Command("pause");
        Player.Run(0.1f);
        Assert.Equal(GameManager.GameState.Paused, GameManager.Instance.State);
        Assert.True(scene.tutorial.activeSelf);
        Assert.True(GvrMainControllerModel.DisableSteering);
        // While paused, steering is disabled and SteerValueWithZ reads 0.
        Assert.Equal(0f, GvrMainControllerModel.SteerValueWithZ());

        // Levelling then resuming doesn't restore steering at once: it is still disabled after 0.2
        // s, enabled by 1.4 s, and the state turns Playing only within a further second.
        scene.Command("tilt 0 -90 0");
        scene.Command("resume");
        Player.Run(0.2f);
        Assert.True(GvrMainControllerModel.DisableSteering);
        Player.Run(1.2f);
        Assert.False(GvrMainControllerModel.DisableSteering);
        Assert.Equal(GameManager.GameState.Paused, GameManager.Instance.State);
        Run.Until(() => GameManager.Instance.State == GameManager.GameState.Playing, 1);
        Assert.False(scene.tutorial.activeSelf);
    }

    [Fact]
    public void ControllerLevelledAfterSteeringReturnsResumesAtOnce()
    {
        var scene = Playing();
        scene.Command("pause");
        // For the right hand 0 0 0 is not the level pose, so resume waits; turning to 0 -90 0
        // resumes within 0.1 s.
        scene.Command("tilt 0 0 0");
        scene.Command("resume");
        Player.Run(0.5f);
        Assert.Equal(GameManager.GameState.Paused, GameManager.Instance.State);
        scene.Command("tilt 0 -90 0");
        Player.Run(0.1f);
        Assert.Equal(GameManager.GameState.Playing, GameManager.Instance.State);
    }

    [Fact]
    public void TutorialAlternatesItsSpritesMirroredForARightHand()
    {
        var culture = CultureInfo.CurrentCulture;
        // es-ES isn't neutral, so systemLanguage takes its parent es, whose English name Spanish
        // parses to SystemLanguage.Spanish; the old culture is restored once the scene is built.
        CultureInfo.CurrentCulture = new CultureInfo("es-ES");
        GvrSettings.Handedness = GvrSettings.UserPrefsHandedness.Right;
        var scene = Run.Game();
        CultureInfo.CurrentCulture = culture;
        Assert.Equal("Cuando estés listo", scene.tutorialText.text);

        Player.Frame();
        Assert.Equal("tutorial1", scene.tutorialImage.sprite.name);
        Assert.True(scene.tutorialArrowImage.gameObject.activeSelf);
        // With a right hand, both images are mirrored by an x scale of -1.
        Assert.Equal(-1f, scene.tutorialImage.transform.localScale.x);
        Assert.Equal(-1f, scene.tutorialArrowImage.transform.localScale.x);

        scene.Command("hand left");
        // After hand left and 1.6 s, the second sprite shows without its arrow and the image is no
        // longer mirrored.
        Player.Run(1.6f);
        Assert.Equal("tutorial2", scene.tutorialImage.sprite.name);
        Assert.False(scene.tutorialArrowImage.gameObject.activeSelf);
        Assert.Equal(1f, scene.tutorialImage.transform.localScale.x);
    }

    [Fact]
    public void ControllerMeshesShowAndHide()
    {
        var scene = Run.Game();
        scene.Command("mesh off");
        Assert.Null(GameObject.Find("ControllerBody"));
        Assert.Null(GameObject.Find("ControllerTouchpad"));
        scene.Command("mesh on");
        Assert.True(GameObject.Find("ControllerBody"));
    }

    [Fact]
    public void GazeCursorShowsForShowTimeFromTheLatestCall()
    {
        var scene = Run.Game();
        // showTime is 1 s: the second call at 0.6 s restarts it, so the cursor is still there at
        // 1.2 s and gone by 1.8 s.
        GazeActiveCursor.Instance.showTime = 1;
        scene.Command("cursor");
        Player.Run(0.6f);
        Assert.True(GameObject.Find("Cursor"));
        scene.Command("cursor");
        Player.Run(0.6f);
        Assert.True(GameObject.Find("Cursor"));
        Player.Run(0.6f);
        Assert.Null(GameObject.Find("Cursor"));
    }

    /// <summary>
    /// Counts the OnSpawned and OnDespawned messages that the pool sends to a pooled object.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public int spawned, despawned;
        void OnSpawned() => spawned++;
        void OnDespawned() => despawned++;
    }

    [Fact]
    public void PoolReusesInactiveCopiesAndInstantiatesWhenExhausted()
    {
        var scene = Run.Game();
        // The first spawn is expected to be parented to the camera and placed at its position, y
        // 5.
        scene.gameCamera.transform.position = new Vector3(0, 5, 0);
        scene.Command("spawn");
        var first = scene.spawned[0];
        Assert.True(first.parent == scene.gameCamera.transform);
        Assert.Equal(5f, first.position.y);
        var receiver = first.gameObject.AddComponent<Receiver>();

        // spawnat is expected to place the copy at the given point, with no parent.
        scene.Command("spawnat 1 2 3");
        Assert.Equal(3f, scene.spawned[1].position.z);
        Assert.True(scene.spawned[1].parent == null);
        // The third spawn must be an active copy distinct from both earlier ones.
        scene.Command("spawn");
        var extra = scene.spawned[2];
        Assert.True(extra != first && extra != scene.spawned[1] && extra.gameObject.activeSelf);

        scene.Command("despawn");
        scene.Command("despawn");
        scene.Command("despawn");
        // One despawn message, not zero: the Receiver was added after the spawn, so it sees only
        // the despawn, and the first copy then waits inactive under the pool.
        Assert.Equal(1, receiver.despawned);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(first.parent == LSPool.instance.transform);

        // The next spawn must reuse that first copy and send it OnSpawned.
        scene.Command("spawnat 0 0 0");
        Assert.True(scene.spawned[0] == first);
        Assert.Equal(1, receiver.spawned);
    }

    [Fact]
    public void AudioPoolGivesAFreeSourceOrNullWhenAllAreBusy()
    {
        var scene = Run.Game();
        var cam = scene.gameCamera.transform;
        cam.position = new Vector3(2, 0, 0);
        // The arguments give the clip, position, parent and pitch; the returned source must be
        // active, parented to the camera and at x 2.
        var source = LSPool.instance.SpawnAudio(scene.clips[0], cam.position, cam, 1.5f);
        Assert.Equal(1.5f, source.pitch);
        Assert.True(source.clip == scene.clips[0] && source.transform.parent == cam && source.gameObject.activeSelf);
        Assert.Equal(2f, source.transform.position.x);

        // clips[0] gets a second source but not a third, yet clips[1] still gets one.
        Assert.NotNull(LSPool.instance.SpawnAudio(scene.clips[0], cam.position, cam));
        Assert.Null(LSPool.instance.SpawnAudio(scene.clips[0], cam.position, cam));
        Assert.NotNull(LSPool.instance.SpawnAudio(scene.clips[1], cam.position, cam));
    }
}
