/*
 * Tests the motion of SlidingDoorController and HatchDoorController as children of a Car object.
 * Each door is opened and closed through its public methods while Host advances frames. The
 * sliding door first steps outward along local x, by a sign taken from the side of the car it
 * starts on, then slides 10 along local z. The tests check reversal midway, ignored repeats, the
 * start-open pose with lift and tilt, and the exact closed pose on return. The hatch swings on an
 * ease-in-out curve about its pivot's x axis, with a pivot created for it when none is set. Set
 * writes the controllers' serialized fields by name before Play.
 */
using UnityEngine;
using Xunit;

public class DoorTests : SceneTest
{
    static SlidingDoorController SlidingDoor(string name, float x, GameObject car) =>
        Make(name, new Vector3(x, 0f, 0f), car).AddComponent<SlidingDoorController>();

    [Fact]
    public void SlidingDoorOpensOutwardAndBackThenClosesToItsStartPose()
    {
        var car = Make("Car", new Vector3(0f, 0f, 5f));
        var right = SlidingDoor("DoorRight", 1f, car);
        // Each door steps outward by 1 from its own side: right from 1 to 2, left from -1 to -2.
        var left = SlidingDoor("DoorLeft", -1f, car);
        Host.Play();
        Host.Step();

        right.ToggleOpen();
        left.Open();
        Frames(21);
        // Midway the short outward step is done and the slide (slideDistance -10 along back) is under way.
        Assert.Equal(2f, right.transform.localPosition.x, 3);
        Assert.InRange(right.transform.localPosition.z, 0.5f, 9.9f);
        Frames(25);
        Assert.True(right.IsOpen);
        Near(new Vector3(2f, 0f, 10f), right.transform.localPosition);
        Near(new Vector3(-2f, 0f, 10f), left.transform.localPosition);
        // World position is the car (0, 0, 5) plus local (2, 0, 10).
        Near(new Vector3(2f, 0f, 15f), right.transform.position);

        right.Close();
        left.SetOpen(false);
        Frames(50);
        Assert.False(right.IsOpen);
        // Exact equality: closing ends on the start pose itself, not just near it.
        Assert.Equal(new Vector3(1f, 0f, 0f), right.transform.localPosition);
        Assert.Equal(new Vector3(-1f, 0f, 0f), left.transform.localPosition);
    }

    [Fact]
    public void SlidingDoorTurnsRoundMidwayAndIgnoresARepeatWhileIdle()
    {
        var door = SlidingDoor("DoorRight", 1f, Make("Car", Vector3.zero));
        Host.Play();
        Host.Step();

        door.Open();
        Frames(10);
        Vector3 midway = door.transform.localPosition;
        door.ToggleOpen();
        Host.Step();
        // It heads back from where it was, not from either end.
        Assert.InRange(door.transform.localPosition.z, midway.z * 0.5f, midway.z - 0.01f);
        Frames(45);
        Assert.Equal(new Vector3(1f, 0f, 0f), door.transform.localPosition);

        door.Close();
        Host.Step();
        // Closing an already closed door leaves it where it is.
        Assert.Equal(new Vector3(1f, 0f, 0f), door.transform.localPosition);
    }

    [Fact]
    public void SlidingDoorKeepsItsAutoSideWhileItCrossesTheCentreLine()
    {
        // Set to step left, as the tooltip allows, the door passes x = 0 on its way out.
        var door = SlidingDoor("DoorRight", 0.5f, Make("Car", Vector3.zero));
        // outwardDistance -1 takes the door from x 0.5 to -0.5.
        Set(door, "outwardDistance", -1f);
        Host.Play();
        Host.Step();

        door.Open();
        for (int i = 0; i < 50; i++)
        {
            Host.Step();
            // The side is kept from the start, so the door never turns back to the right after x
            // passes 0.
            Assert.True(door.transform.localPosition.x <= 0.5f, $"x is {door.transform.localPosition.x}");
        }
        Near(new Vector3(-0.5f, 0f, 10f), door.transform.localPosition);
    }

    [Fact]
    public void SlidingDoorStartsOpenWithLiftAndTilt()
    {
        var door = SlidingDoor("DoorRight", 1f, Make("Car", Vector3.zero));
        Set(door, "startOpen", true);
        Set(door, "liftDistance", 0.5f);
        Set(door, "tiltAngle", 10f);
        Host.Play();
        Host.Step();

        Assert.True(door.IsOpen);
        // The open pose (2, 0, 10) is raised by liftDistance 0.5, and the yaw is tiltAngle 10.
        Near(new Vector3(2f, 0.5f, 10f), door.transform.localPosition);
        Assert.Equal(10f, door.transform.localRotation.eulerAngles.y, 2);
    }

    [Fact]
    public void HatchSwingsAboutItsPivotAndBack()
    {
        var car = Make("Car", Vector3.zero);
        var hatch = Make("Hatch", new Vector3(0f, 1.5f, 0f), car).AddComponent<HatchDoorController>();
        hatch.pivot = Make("HatchHinge", new Vector3(0f, 1.5f, -0.5f), car).transform;
        Host.Play();
        // Each frame here is 0.055 seconds long.
        Host.Step(0.055f);

        hatch.ToggleOpen();
        Frames(4, 0.055f);
        // Halfway through the ease-in-out curve: half of openAngle -75 about the hinge's x axis.
        Assert.Equal(360f - 37.5f, hatch.transform.rotation.eulerAngles.x, 2);
        Frames(7, 0.055f);
        Assert.True(hatch.IsOpen);
        Assert.Equal(360f - 75f, hatch.transform.rotation.eulerAngles.x, 2);
        float s = Mathf.Sin(75f * Mathf.Deg2Rad), c = Mathf.Cos(75f * Mathf.Deg2Rad);
        // The hatch lies 0.5 along z from the hinge. Rotated -75 about x, this offset becomes (0,
        // 0.5 sin 75, 0.5 cos 75).
        Near(new Vector3(0f, 1.5f + 0.5f * s, -0.5f + 0.5f * c), hatch.transform.position);

        hatch.Close();
        Frames(11, 0.055f);
        // After closing, position and axes are back within 1e-5.
        Near(new Vector3(0f, 1.5f, 0f), hatch.transform.position, 1e-5f);
        Near(Vector3.up, hatch.transform.rotation * Vector3.up, 1e-5f);
        Near(Vector3.right, hatch.transform.rotation * Vector3.right, 1e-5f);
    }

    [Fact]
    public void HatchWithoutPivotWarnsAndStartsOpenAboutAnAutoPivot()
    {
        var car = Make("Car", new Vector3(3f, 0f, 0f));
        var hatch = Make("Hatch", new Vector3(0f, 1.5f, 0f), car).AddComponent<HatchDoorController>();
        Set(hatch, "startOpen", true);
        string log = Logged(() =>
        {
            Host.Play();
            Host.Step();
        });

        Assert.Contains("Kein Pivot gesetzt an 'Hatch'", log);
        var pivot = GameObject.Find("Hatch_Pivot_Auto").transform;
        Assert.Same(hatch.pivot, pivot);
        // The created pivot is placed under the car, at the hatch's own world position: the car at
        // x 3 plus local (0, 1.5, 0).
        Assert.Same(car.transform, pivot.parent);
        Near(new Vector3(3f, 1.5f, 0f), pivot.position);
        Assert.True(hatch.IsOpen);
        // With the pivot at its own position, the open hatch turns in place without moving.
        Near(new Vector3(3f, 1.5f, 0f), hatch.transform.position);
        Assert.Equal(360f - 75f, hatch.transform.rotation.eulerAngles.x, 2);
    }
}
