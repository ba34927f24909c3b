// The start: does the host's part for the car viewer. It builds the scene in code, in edit mode, as a scene file
// would, with the scripts and the stand-in for Unity, then runs the commands read from stdin, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

static class Program
{
    /// <summary>
    /// Reads until ReadLine gives null. An exception from one command, such as IndexOutOfRange from
    /// missing arguments, a parse error or one thrown by component code during a step, is printed
    /// and the loop goes on.
    /// </summary>
    static void Main()
    {
        BuildScene();
        Console.WriteLine("Scene built, in edit mode. Commands: set, play, click, drag, tap, swipe, wait, select, show.");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries makes runs of spaces act as one separator, and a blank line gives
            // no words, so it is skipped without an echo.
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            Console.WriteLine("> " + line);
            try
            {
                Run(a);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Cannot read '{line}': {e.Message}");
            }
        }
    }

    /// <summary>
    /// Runs while Application.isPlaying is false, so AddComponent sends Reset and OnValidate to
    /// each new behaviour at once, while Awake and Start wait for the play command.
    /// </summary>
    static void BuildScene()
    {
        var car = Make("Car", null, Vector3.zero);
        car.tag = "Player";
        foreach (var (name, x) in new[] { ("DoorLeft", -1f), ("DoorRight", 1f) })
        {
            var door = Make(name, car, new Vector3(x, 0.75f, 0f));
            door.AddComponent<BoxCollider>().size = new Vector3(0.2f, 1.2f, 2f);
            door.AddComponent<SlidingDoorController>();
        }
        var hatch = Make("Hatch", car, new Vector3(0f, 1.5f, 0f));
        hatch.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
        // The pivot, like the camera's distance below, is assigned after AddComponent returns, so
        // the Reset and OnValidate sent inside it ran before the value was set.
        hatch.AddComponent<HatchDoorController>().pivot = Make("HatchHinge", car, new Vector3(0f, 1.5f, -0.5f)).transform;
        var sphere = Make("InfoSphere", null, new Vector3(0f, 3f, 0f));
        sphere.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);

        var cam = Make("MainCamera", null, new Vector3(0f, 4f, -7f));
        // Camera.main only finds an enabled camera on an object with this tag, and Show and
        // Host.ScreenPoint rely on it.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<OrbitCamera>().distance = 8f;
        cam.AddComponent<CameraScreenCenter>();
        cam.AddComponent<TopHalfCameraViewport>();
        cam.AddComponent<PortraitAndTopHalfSetup>();
        cam.AddComponent<ClickInteractor>();
        cam.AddComponent<DoorClickOpener>();

        var panel = Make("InfoPanel", null, Vector3.zero);
        // In 0..1 of the screen, this covers the full width and y from 0 to half the height, so on
        // the default 1920x1080 screen OverPanel counts pointers with y from 0 to 540.
        panel.AddComponent<UIPanel>().screenArea = new Rect(0f, 0f, 1f, 0.5f);
        Make("Panels", null, Vector3.zero).AddComponent<PanelBinder>().bindings.Add(
            new PanelBinder.Binding { panelRoot = panel, targetObject = sphere });
        Make("EventSystem", null, Vector3.zero).AddComponent<EventSystem>();
    }

    /// <summary>
    /// localPosition is set after parenting, so with a parent it is relative to that parent: the
    /// doors at x = -1 and 1 sit on either side of the car's origin.
    /// </summary>
    static GameObject Make(string name, GameObject parent, Vector3 localPosition)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = localPosition;
        return g;
    }

    static void Run(string[] a)
    {
        switch (a[0])
        {
            case "set":
                // The component is matched by its type's simple name, e.g. "set MainCamera
                // OrbitCamera distance 5".
                Set(Find(a[1]).GetComponent(a[2]) ?? throw new ArgumentException("no component " + a[2]), a[3], a[4]);
                break;
            case "play":
                // One Step right after Play gives each live behaviour its Start and first Update
                // before the next command is read.
                Host.Play();
                Host.Step();
                break;
            case "click":
                Press(Point(a, 1), Point(a, 1), false);
                break;
            case "drag":
                Press(Point(a, 1), Point(a, 3), false);
                break;
            case "tap":
                Press(Point(a, 1), Point(a, 1), true);
                break;
            case "swipe":
                Press(Point(a, 1), Point(a, 3), true);
                break;
            case "wait":
                // Seconds become frames at Step's default of 1/60 s each: "wait 0.5" steps 30
                // frames, "wait 0" none.
                for (int i = 0; i < Math.Round(Number(a[1]) * 60f); i++) Host.Step();
                break;
            case "select":
                Host.Select(Find(a[1]));
                // Step removes lines whose until has passed, so those with until <= now carry
                // exactly the current time, as gizmo lines do; debug rays lasting into the future
                // are left out.
                Console.WriteLine("Gizmos: " + string.Join(" ", Host.Lines.Where(l => l.until <= Time.unscaledTime).Select(l => $"{l.from}->{l.to}")));
                break;
            case "show":
                Show();
                break;
            default:
                throw new ArgumentException("unknown command");
        }
    }

    // The inspector: a field or property, private serialized fields and enabled too, then OnValidate.
    static void Set(Component c, string member, string text)
    {
        // NonPublic lets private fields be set; when a field and a property share the name, the
        // field is used.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        FieldInfo field = c.GetType().GetField(member, flags);
        PropertyInfo property = c.GetType().GetProperty(member, flags);
        Type type = field?.FieldType ?? property?.PropertyType ?? throw new ArgumentException("no member " + member);
        // Enums parse by member name; other types go through Convert.ChangeType with the invariant
        // culture, so "1.5" reads the same on any locale. A type that is not IConvertible, such as
        // Vector3, throws and Main reports the line.
        object value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        if (field != null) field.SetValue(c, value);
        else property.SetValue(c, value);
        Host.Validate(c);
    }

    // Presses at one point, moves to the other over ten frames, and releases there: a mouse, or a finger.
    static void Press(Vector2 from, Vector2 to, bool touch)
    {
        // A click has no moves and takes two frames: pressed at from, then released. A drag takes
        // twelve: frames 0 to 10 held at from + (to - from) * i / 10, so frame 10 is already at
        // to, and frame 11 released there.
        int moves = from == to ? 0 : 10;
        for (int i = 0; i <= moves + 1; i++)
        {
            // Math.Max(moves, 1f) avoids dividing by zero for a click and makes the division
            // floating point.
            Vector2 p = i > moves ? to : from + (to - from) * (i / Math.Max(moves, 1f));
            // Held while i <= moves, so GetMouseButtonDown is true on the first frame and
            // GetMouseButtonUp on the last, since Step copies held into wasHeld after each frame.
            if (!touch) Host.SetMouse(p, i <= moves);
            else Host.AddTouch(0, p, i == 0 ? TouchPhase.Began : i > moves ? TouchPhase.Ended : TouchPhase.Moved);
            Host.Step();
        }
    }

    static void Show()
    {
        foreach (var g in Host.Objects)
        {
            Vector3? s = Host.ScreenPoint(g.transform.position);
            string screen = s.HasValue ? $"({s.Value.x:F0}, {s.Value.y:F0})" : "not drawn";
            Console.WriteLine($"{g.name}: active={g.activeInHierarchy} position={g.transform.position} rotation={g.transform.rotation.eulerAngles} screen={screen}");
        }
        var cam = Camera.main;
        // The default perspective Camera builds leaves these two entries at zero, so other values
        // show a projection matrix set on the camera.
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Camera: rect={0} projection[0,2]={1:F3} projection[1,2]={2:F3}",
            cam.rect, cam.projectionMatrix[0, 2], cam.projectionMatrix[1, 2]));
        Console.WriteLine($"Screen: {Screen.width}x{Screen.height} orientation={Screen.orientation}");
    }

    static GameObject Find(string name) =>
        Host.Objects.FirstOrDefault(g => g.name == name) ?? throw new ArgumentException("no object " + name);

    /// <summary>
    /// The invariant culture keeps "." as the decimal point whatever the locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    /// <summary>
    /// "drag 100 200 300 400" gives from (100, 200) and to (300, 400).
    /// </summary>
    static Vector2 Point(string[] a, int i) => new Vector2(Number(a[i]), Number(a[i + 1]));
}
