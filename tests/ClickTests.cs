/*
 * Tests how ClickInteractor, DoorClickOpener and PanelBinder turn mouse clicks and touch taps into
 * door toggles or panel switches. A camera at z -10 looks along +z, and box colliders are placed
 * where their centres project onto the screen. The helpers add each touch phase in its own frame.
 * An optional half-screen UIPanel with an EventSystem checks clicks over UI. The tests check that
 * drags past a small pixel threshold, cancelled touches and clicks over UI are ignored, and which
 * component wins when several could respond.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ClickTests : SceneTest
{
    // A camera at z -10 looking along +z, tagged MainCamera, with the given click script.
    static T Camera<T>() where T : Component, new()
    {
        var cam = Make("MainCamera", new Vector3(0f, 0f, -10f));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        return cam.AddComponent<T>();
    }

    static GameObject Box(string name, Vector3 position, float size = 1f)
    {
        var g = Make(name, position);
        g.AddComponent<BoxCollider>().size = new Vector3(size, size, size);
        return g;
    }

    /// <summary>
    /// The screen point of the object's centre. Value throws if ScreenPoint gives null.
    /// </summary>
    static Vector2 On(GameObject g) => Host.ScreenPoint(g.transform.position).Value;

    /// <summary>
    /// A point near the screen corner where no collider lies in these scenes.
    /// </summary>
    static readonly Vector2 Sky = new Vector2(10f, 10f);

    /// <summary>
    /// Each phase gets its own frame, so the scripts see Began and Ended separately. cancel inserts
    /// a Canceled phase before the Ended one.
    /// </summary>
    static void Tap(Vector2 at, bool cancel = false)
    {
        Host.AddTouch(0, at, TouchPhase.Began);
        Host.Step();
        if (cancel)
        {
            Host.AddTouch(0, at, TouchPhase.Canceled);
            Host.Step();
        }
        Host.AddTouch(0, at, TouchPhase.Ended);
        Host.Step();
    }

    // A panel over the lower half of the screen, with an EventSystem to test the pointer against it.
    static GameObject LowerPanel()
    {
        Make("EventSystem", Vector3.zero).AddComponent<EventSystem>();
        var panel = Make("Panel", Vector3.zero);
        // screenArea is in normalised screen units, so this covers the lower half.
        panel.AddComponent<UIPanel>().screenArea = new Rect(0f, 0f, 1f, 0.5f);
        return panel;
    }

    [Fact]
    public void ClickInteractorTogglesAHatchBeforeASlidingDoorByClickOrTap()
    {
        Camera<ClickInteractor>();
        var both = Box("Roof", Vector3.zero, 4f);
        var hatch = both.AddComponent<HatchDoorController>();
        var sliding = both.AddComponent<SlidingDoorController>();
        var door = Box("Door", new Vector3(5f, 0f, 0f), 4f).AddComponent<SlidingDoorController>();
        Host.Play();
        Host.Step();

        // The roof carries both a hatch and a sliding door, and a click toggles only the hatch.
        Click(On(both));
        Assert.True(hatch.IsOpen);
        Assert.False(sliding.IsOpen);
        Click(On(both));
        Assert.False(hatch.IsOpen);
        Tap(On(door.gameObject));
        Assert.True(door.IsOpen);
        Click(On(door.gameObject));
        Assert.False(door.IsOpen);
    }

    [Fact]
    public void ClickInteractorIgnoresDragsCancelledTouchesAndClicksOverUI()
    {
        Camera<ClickInteractor>();
        // At y -2 with size 4, the door's centre projects into the lower half, under the panel.
        var door = Box("Door", new Vector3(0f, -2f, 0f), 4f).AddComponent<SlidingDoorController>();
        var panel = LowerPanel();
        Host.Play();
        Host.Step();
        Vector2 at = On(door.gameObject);

        // The click and the tap land on the panel.
        Click(at);
        Tap(at);
        panel.SetActive(false);
        // An 11-pixel drag counts as a drag, while the 9-pixel drag below still counts as a click
        // and opens the door.
        Drag(at, at + new Vector2(11f, 0f));
        Tap(at, cancel: true);
        Assert.False(door.IsOpen);
        Drag(at, at + new Vector2(9f, 0f));
        Assert.True(door.IsOpen);
    }

    [Fact]
    public void ClickInteractorFindsATriggerDoorByItsSecondRayAndLogsNoHit()
    {
        var clicks = Camera<ClickInteractor>();
        // With logHits on, the script logs what each click hit.
        clicks.logHits = true;
        var box = Make("Door", Vector3.zero);
        // A trigger collider that only the fallback ray finds.
        box.AddComponent<BoxCollider>().isTrigger = true;
        var door = box.AddComponent<SlidingDoorController>();
        Host.Play();
        Host.Step();

        Assert.Contains("hit TRIGGER 'Door' (fallback)", Logged(() => Click(On(box))));
        Assert.True(door.IsOpen);
        Assert.Contains("ClickInteractor: no hit", Logged(() => Click(Sky)));
    }

    [Fact]
    public void DoorClickOpenerTogglesASlidingDoorElseAHatchAndLogsWhich()
    {
        Camera<DoorClickOpener>();
        var door = Box("Door", new Vector3(-2f, 0f, 0f)).AddComponent<SlidingDoorController>();
        var hatch = Box("Hatch", new Vector3(2f, 0f, 0f)).AddComponent<HatchDoorController>();
        Host.Play();
        Host.Step();

        Assert.Contains("toggling SlidingDoorController on 'Door'", Logged(() => Click(On(door.gameObject))));
        Assert.True(door.IsOpen);
        Assert.Contains("toggling HatchDoorController on 'Hatch'", Logged(() => Tap(On(hatch.gameObject))));
        Assert.True(hatch.IsOpen);
    }

    [Fact]
    public void DoorClickOpenerLeavesBoundTargetsDragsAndClicksOverUIAlone()
    {
        var opener = Camera<DoorClickOpener>();
        var bound = Box("Bound", new Vector3(2f, 2f, 0f)).AddComponent<SlidingDoorController>();
        var door = Box("Door", new Vector3(0f, -2f, 0f), 4f).AddComponent<SlidingDoorController>();
        // This binding has no panelRoot, but it still marks the door as bound, so the opener skips
        // it.
        Make("Panels", Vector3.zero).AddComponent<PanelBinder>().bindings.Add(new PanelBinder.Binding { targetObject = bound.gameObject });
        LowerPanel();
        Host.Play();
        Host.Step();
        Vector2 at = On(door.gameObject);

        Click(On(bound.gameObject));
        // With ignoreClicksOverUI at its initial value, this click lands on the panel and is
        // ignored.
        Click(at);
        opener.ignoreClicksOverUI = false;
        // A 20-pixel drag is ignored even with UI checks off.
        Drag(at, at + new Vector2(0f, 20f));
        Assert.False(bound.IsOpen);
        Assert.False(door.IsOpen);
        Click(at);
        Assert.True(door.IsOpen);
    }

    [Fact]
    public void OneClickTogglesADoorOnceWithBothClickScriptsAndTheNextClickAgain()
    {
        // Both scripts sit on one camera, yet one click toggles the door once rather than twice.
        Camera<ClickInteractor>().gameObject.AddComponent<DoorClickOpener>();
        var door = Box("Door", Vector3.zero, 4f).AddComponent<SlidingDoorController>();
        Host.Play();
        Host.Step();

        Click(On(door.gameObject));
        Assert.True(door.IsOpen);
        Click(On(door.gameObject));
        Assert.False(door.IsOpen);
    }

    [Fact]
    public void PanelBinderShowsTheClickedTargetsPanelAndHidesTheOneBefore()
    {
        Camera<Camera>();
        var a = Box("A", new Vector3(-2f, 0f, 0f));
        var child = Box("AChild", new Vector3(-2f, 2f, 0f));
        // The child sits under A, so clicking it resolves to A's binding.
        child.transform.SetParent(a.transform, true);
        var b = Box("B", new Vector3(2f, 0f, 0f));
        var unbound = Box("Unbound", new Vector3(0f, -2f, 0f));
        var panelA = Make("PanelA", Vector3.zero);
        var panelB = Make("PanelB", Vector3.zero);
        var binder = Make("Panels", Vector3.zero).AddComponent<PanelBinder>();
        binder.bindings.Add(new PanelBinder.Binding { panelRoot = panelA, targetObject = a });
        binder.bindings.Add(new PanelBinder.Binding { panelRoot = panelB, targetObject = b });
        Host.Play();
        Host.Step();
        // Bound panels are hidden once play starts.
        Assert.False(panelA.activeInHierarchy);

        Click(On(child));
        Assert.True(panelA.activeInHierarchy);
        Tap(On(b));
        Assert.False(panelA.activeInHierarchy);
        Assert.True(panelB.activeInHierarchy);
        Click(On(b));
        // Clicking B again keeps B's panel, and a drag from A to B changes nothing.
        Drag(On(a), On(b));
        Assert.True(panelB.activeInHierarchy);
        // Clicking an unbound collider, or empty sky, hides the shown panel.
        Click(On(unbound));
        Assert.False(panelB.activeInHierarchy);

        Click(On(a));
        Click(Sky);
        Assert.False(panelA.activeInHierarchy);

        // The binding hit at press decides, though the target has gone by the release.
        Vector2 at = On(a);
        Host.SetMouse(at, true);
        Host.Step();
        a.transform.localPosition = new Vector3(50f, 0f, 0f);
        Host.SetMouse(at, false);
        Host.Step();
        Assert.True(panelA.activeInHierarchy);
    }

    [Fact]
    public void PanelBinderIgnoresClicksOverUIWhenAsked()
    {
        Camera<Camera>();
        var target = Box("Target", new Vector3(0f, -2f, 0f));
        var info = Make("Info", Vector3.zero);
        var binder = Make("Panels", Vector3.zero).AddComponent<PanelBinder>();
        binder.bindings.Add(new PanelBinder.Binding { panelRoot = info, targetObject = target });
        binder.ignoreClicksOverUI = true;
        LowerPanel();
        Host.Play();
        Host.Step();

        // The target lies under the lower-half panel, so the click and the tap are ignored.
        Click(On(target));
        Tap(On(target));
        Assert.False(info.activeInHierarchy);
        binder.ignoreClicksOverUI = false;
        Click(On(target));
        Assert.True(info.activeInHierarchy);
    }

    [Fact]
    public void PanelBinderWithNoBindingsRegistersEverySlidingDoor()
    {
        Camera<DoorClickOpener>();
        var door = Box("Door", Vector3.zero).AddComponent<SlidingDoorController>();
        var handle = Make("Handle", Vector3.zero, door.gameObject);
        var other = Box("Other", new Vector3(3f, 0f, 0f));
        Make("Panels", Vector3.zero).AddComponent<PanelBinder>();
        Host.Play();
        Host.Step();

        // Every SlidingDoorController is bound, along with its children such as the handle. A
        // collider without a door is not bound.
        Assert.True(PanelBinder.HasBindingForTransform(door.transform));
        Assert.True(PanelBinder.HasBindingForTransform(handle.transform));
        Assert.False(PanelBinder.HasBindingForTransform(other.transform));
        Click(On(door.gameObject));
        // The door is now bound, so DoorClickOpener leaves it closed.
        Assert.False(door.IsOpen);
    }
}
