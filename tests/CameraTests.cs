/*
 * Exercises the camera scripts in scenes built with SceneTest's helpers. The tests cover
 * OrbitCamera following and orbiting a target under mouse drags and touch, warning when it has no
 * target, and offsetting the projection. They also cover CameraScreenCenter moving the projection
 * centre to a focus point, TopHalfCameraViewport and PortraitAndTopHalfSetup setting the camera
 * rect and the screen, and the path a selected SlidingDoorController draws in edit mode. Each test
 * adds components in edit mode, then usually calls Host.Play and advances frames with Host.Step or
 * Frames before it checks transforms, projection entries or logged text. The screen starts at 1920
 * by 1080, which the pixel coordinates used here rely on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraTests : SceneTest
{
    static Camera MainCamera(Vector3 position)
    {
        var g = Make("MainCamera", position);
        g.tag = "MainCamera";
        return g.AddComponent<Camera>();
    }

    // The camera's elevation above the pivot, in degrees.
    static float Pitch(Transform cam, Vector3 pivot) => Mathf.Asin((cam.position - pivot).normalized.y) * Mathf.Rad2Deg;

    [Fact]
    public void OrbitCameraFindsTheCarAndOrbitsItByMouseAndTouchWithinItsPitchLimits()
    {
        var car = Make("Car", new Vector3(0f, 0f, 5f));
        var cam = MainCamera(new Vector3(0f, 5f, -5f));
        var orbit = cam.gameObject.AddComponent<OrbitCamera>();
        // The orbit already has the Car as its target when it is added, before Play.
        Assert.Same(car.transform, orbit.target);
        orbit.distance = 10f;
        orbit.pivotVerticalOffset = 1f;
        // The pivot is the car at (0, 0, 5) raised by pivotVerticalOffset 1.
        Vector3 pivot = new Vector3(0f, 1f, 5f);
        Host.Play();
        Frames(60);
        float startPitch = Pitch(cam.transform, pivot);
        // Whatever pitch the camera settles on, it sits 10 units from the pivot, straight behind
        // it on the z side, with x 0.
        Near(new Vector3(0f, 1f + 10f * Mathf.Sin(startPitch * Mathf.Deg2Rad), 5f - 10f * Mathf.Cos(startPitch * Mathf.Deg2Rad)), cam.transform.position);

        // A 14-pixel drag stays short of the drag threshold, so the camera does not turn and x
        // stays 0.
        Drag(new Vector2(500f, 500f), new Vector2(514f, 500f), 7);
        Frames(60);
        Assert.Equal(0f, cam.transform.position.x, 3);

        // A 100-pixel drag to the right swings the camera to negative x. It keeps the distance of
        // 10, faces the pivot along its local forward, and keeps the pitch, since the drag is
        // horizontal.
        Drag(new Vector2(500f, 500f), new Vector2(600f, 500f), 10);
        Frames(60);
        Assert.True(cam.transform.position.x < -1f);
        Assert.Equal(10f, Vector3.Distance(cam.transform.position, pivot), 3);
        Near((pivot - cam.transform.position).normalized, cam.transform.rotation * new Vector3(0f, 0f, 1f));
        Assert.Equal(startPitch, Pitch(cam.transform, pivot), 2);

        // An upward drag leaves the pitch where it started. A long downward drag ends at maxPitch
        // and goes no further.
        Drag(new Vector2(500f, 500f), new Vector2(500f, 1000f), 10);
        Frames(60);
        Assert.Equal(startPitch, Pitch(cam.transform, pivot), 2);
        Drag(new Vector2(500f, 1000f), new Vector2(500f, 0f), 10);
        Frames(120);
        Assert.Equal(orbit.maxPitch, Pitch(cam.transform, pivot), 1);

        float x = cam.transform.position.x;
        // Touch turns the camera as a mouse drag does: a 300-pixel move shifts x by more than 1.
        Host.AddTouch(0, new Vector2(500f, 500f), TouchPhase.Began);
        Host.Step();
        Host.AddTouch(0, new Vector2(800f, 500f), TouchPhase.Moved);
        Frames(30);
        Assert.True(Mathf.Abs(cam.transform.position.x - x) > 1f);

        // A press held short of the drag threshold does not stop the camera following the car.
        Host.SetMouse(new Vector2(500f, 500f), true);
        Host.Step();
        car.transform.position = new Vector3(3f, 0f, 5f);
        Frames(2);
        // The pivot follows the car to (3, 1, 5), and the camera keeps its distance of 10 from it.
        Assert.Equal(10f, Vector3.Distance(cam.transform.position, new Vector3(3f, 1f, 5f)), 3);
    }

    [Fact]
    public void OrbitCameraWithoutTargetWarnsAndTurnsItselfOff()
    {
        var orbit = MainCamera(Vector3.zero).gameObject.AddComponent<OrbitCamera>();
        // With no Car in the scene, Play logs this warning and the component disables itself.
        Assert.Contains("[OrbitCamera] Kein Target zugewiesen.", Logged(Host.Play));
        Assert.False(orbit.enabled);
    }

    [Fact]
    public void OrbitCameraShiftsTheSavedProjectionInPlayAndRestoresItWhenDisabled()
    {
        Make("Player", Vector3.zero).tag = "Player";
        var cam = MainCamera(new Vector3(0f, 0f, -10f));
        var saved = cam.projectionMatrix;
        // The saved projection has 0.1 at [1,2].
        saved[1, 2] = 0.1f;
        cam.projectionMatrix = saved;
        var orbit = cam.gameObject.AddComponent<OrbitCamera>();
        orbit.projectionVerticalOffset = 0.2f;
        Host.Step();
        // In edit mode the offset is not applied.
        Assert.Equal(0.1f, cam.projectionMatrix[1, 2], 5);
        Host.Play();
        Host.Step();

        // A positive offset moves the image up: a point on the view axis is drawn at minus [1,2].
        Assert.Equal(-0.1f, cam.projectionMatrix[1, 2], 5);

        // Turned to portrait after the projection was saved, the image keeps the screen's aspect.
        float tall = cam.projectionMatrix[1, 1] * 1920f / 1080f;
        cam.gameObject.AddComponent<PortraitAndTopHalfSetup>();
        Host.Step();
        // In portrait, [0,0] is [1,1] divided by the aspect 1080/1920.
        Assert.Equal(tall, cam.projectionMatrix[0, 0], 4);
        orbit.enabled = false;
        // Disabling puts back the saved 0.1 at [1,2] but keeps the portrait aspect, so only the
        // offset is undone.
        Assert.Equal(0.1f, cam.projectionMatrix[1, 2], 5);
        Assert.Equal(tall, cam.projectionMatrix[0, 0], 4);
    }

    [Fact]
    public void CameraScreenCenterShiftsAFreshProjectionToTheFocusInEditModeAndPlay()
    {
        var cam = MainCamera(Vector3.zero);
        var other = cam.projectionMatrix;
        other[2, 3] = 5f;
        cam.projectionMatrix = other;
        // Adding the component in edit mode already replaces the projection: the 5 set at [2,3] is
        // gone.
        var center = cam.gameObject.AddComponent<CameraScreenCenter>();
        Assert.Equal(0f, cam.projectionMatrix[0, 2]);
        // Each entry is 1 minus twice the focus coordinate. For the default focus (0.5, 0.75),
        // [0,2] is 0 and [1,2] is 1 - 1.5 = -0.5.
        Assert.Equal(-0.5f, cam.projectionMatrix[1, 2], 5);
        Assert.NotEqual(5f, cam.projectionMatrix[2, 3]);
        // The point straight ahead is drawn at the focus, the middle of the upper half.
        Near(new Vector3(0f, 0f, 1f), cam.ScreenPointToRay(new Vector3(960f, 810f, 0f)).direction.normalized);

        center.focusNormalized = new Vector2(0.75f, 0.25f);
        Host.Validate(center);
        // For focus (0.75, 0.25), [0,2] is 1 - 1.5 = -0.5 and [1,2] is 1 - 0.5 = 0.5.
        Assert.Equal(-0.5f, cam.projectionMatrix[0, 2], 5);
        Assert.Equal(0.5f, cam.projectionMatrix[1, 2], 5);
        center.focusNormalized = new Vector2(0.5f, 1f);
        // One Step applies the new focus without Validate, giving 1 - 2 = -1.
        Host.Step();
        Assert.Equal(-1f, cam.projectionMatrix[1, 2], 5);

        // The aspect of the reset projection follows the screen.
        float wide = cam.projectionMatrix[0, 0];
        Host.Play();
        cam.gameObject.AddComponent<PortraitAndTopHalfSetup>();
        Host.Step();
        // [0,0] is [1,1] times 1080/1920 in landscape and [1,1] times 1920/1080 in portrait, so
        // the ratio is (1920/1080) squared.
        Assert.Equal(wide * 1920f * 1920f / (1080f * 1080f), cam.projectionMatrix[0, 0], 3);
        Assert.Equal(-1f, cam.projectionMatrix[1, 2], 5);

        center.enabled = false;
        // Disabling leaves 0 at [1,2], not any value that was set before.
        Assert.Equal(0f, cam.projectionMatrix[1, 2]);
    }

    [Fact]
    public void TopHalfCameraViewportSetsTheRectOfItsModeInEditModeOnlyWhenAsked()
    {
        var cam = MainCamera(Vector3.zero);
        var viewport = cam.gameObject.AddComponent<TopHalfCameraViewport>();
        viewport.mode = TopHalfCameraViewport.ViewportMode.TopHalf;
        Host.Validate(viewport);
        // TopHalf is the upper half of the screen: y from 0.5, with height 0.5.
        Assert.Equal(new Rect(0f, 0.5f, 1f, 0.5f), cam.rect);
        viewport.mode = TopHalfCameraViewport.ViewportMode.Custom;
        viewport.customRect = new Rect(0.1f, 0.2f, 0.3f, 0.4f);
        Host.Validate(viewport);
        Assert.Equal(new Rect(0.1f, 0.2f, 0.3f, 0.4f), cam.rect);

        viewport.applyInEditMode = false;
        viewport.mode = TopHalfCameraViewport.ViewportMode.FullScreen;
        Host.Validate(viewport);
        // With applyInEditMode off, Validate leaves the Custom rect in place.
        Assert.Equal(new Rect(0.1f, 0.2f, 0.3f, 0.4f), cam.rect);
        Host.Play();
        // Play applies the current FullScreen mode anyway.
        Assert.Equal(new Rect(0f, 0f, 1f, 1f), cam.rect);
    }

    [Fact]
    public void PortraitAndTopHalfSetupSetsPortraitResolutionAndRectWhenAsked()
    {
        var kept = MainCamera(Vector3.zero);
        kept.rect = new Rect(0f, 0f, 0.5f, 0.5f);
        var setup = kept.gameObject.AddComponent<PortraitAndTopHalfSetup>();
        setup.setStandaloneResolution = false;
        Host.Play();
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        // With setStandaloneResolution off, the orientation turns portrait but the width stays
        // 1920.
        Assert.Equal(1920, Screen.width);
        // setTopHalfViewport is not set here, so the camera's own rect is kept.
        Assert.Equal(new Rect(0f, 0f, 0.5f, 0.5f), kept.rect);

        var cam = Make("Other", Vector3.zero).AddComponent<Camera>();
        cam.gameObject.AddComponent<PortraitAndTopHalfSetup>().setTopHalfViewport = true;
        Host.Step();
        // The second setup, with setStandaloneResolution left at its value, switches to a 1080 by
        // 1920 portrait resolution.
        Assert.Equal((1080, 1920), (Screen.width, Screen.height));
    }

    [Fact]
    public void SlidingDoorSelectedInEditModeDrawsItsPathFromTheClosedPose()
    {
        var car = Make("Car", new Vector3(0f, 0f, 5f));
        var door = Make("DoorRight", new Vector3(1f, 0f, 0f), car);
        door.AddComponent<SlidingDoorController>();
        Host.Select(door);

        var path = Host.Lines;
        // Twenty segments lead from the closed pose, the car at z 5 plus local (1, 0, 0), to the
        // open pose.
        Assert.Equal(20, path.Count);
        Near(new Vector3(1f, 0f, 5f), path[0].from);
        // Each segment pairs with the one before it: every segment starts where the previous one
        // ended, so the path is unbroken.
        Assert.All(path.Skip(1).Zip(path), p => Near(p.Second.to, p.First.from));
        // The end matches the open position that DoorTests reach: (0, 0, 5) plus local (2, 0, 10).
        Near(new Vector3(2f, 0f, 15f), path[19].to);
    }
}
