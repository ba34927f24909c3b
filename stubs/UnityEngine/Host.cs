// The host's part, not Unity's API: what a scene file and the editor would do around the stand-in for Unity.
// Components are added, colliders and UI panels placed, play mode entered, frames stepped with input, and a scene ended.
// Its state is static, as Unity's is: one scene at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class GameObject
    {
        public string tag { get; set; } = "Untagged";

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // In edit mode the new component gets Reset, then OnValidate.
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is Behaviour b)
            {
                if (!Application.isPlaying)
                {
                    Host.Send(b, "Reset");
                    Host.Send(b, "OnValidate");
                }
                Host.Refresh(b);
            }
            return c;
        }

        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
    }

    // A box in its object's local space, for clicks to hit.
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        // Slabs on each local axis; a ray that starts inside the box does not hit it.
        internal override float? Cast(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = Quaternion.Inverse(transform.rotation) * ray.direction;
            float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, half = { size.x / 2f, size.y / 2f, size.z / 2f };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (Math.Abs(origin[i]) > half[i]) return null;
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / dir[i], t2 = (half[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0f ? near : (float?)null;
        }
    }

    // The screen area of a UI panel, in 0..1 of the screen; it covers the pointer while its object is active.
    public class UIPanel : Component
    {
        public Rect screenArea { get; set; }
    }

    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Vector3 from, Vector3 to, Color color, float until)> lines = new List<(Vector3, Vector3, Color, float)>();
        static readonly Dictionary<int, Vector2> s_lastTouch = new Dictionary<int, Vector2>();

        public static IReadOnlyList<GameObject> Objects => objects;

        // Gizmos and debug rays drawn and not yet gone.
        public static IReadOnlyList<(Vector3 from, Vector3 to, Color color, float until)> Lines => lines;

        static List<Behaviour> Behaviours() => objects.SelectMany(g => g.components).OfType<Behaviour>().ToList();

        // Messages go by name, private methods too.
        internal static void Send(Component c, string message)
        {
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        // Awake once the object is active in play; OnEnable or OnDisable when the state changes.
        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed) return;
            if (Application.isPlaying && !b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool live = b.enabled && b.gameObject.activeInHierarchy
                && (Application.isPlaying ? b.awoken : b.GetType().IsDefined(typeof(ExecuteAlways), true));
            if (live == b.live) return;
            b.live = live;
            Send(b, live ? "OnEnable" : "OnDisable");
        }

        static void DisableAll()
        {
            foreach (var b in Behaviours().Where(b => b.live))
            {
                b.live = false;
                Send(b, "OnDisable");
            }
        }

        // Leaves edit mode, then wakes every active object.
        public static void Play()
        {
            DisableAll();
            Application.isPlaying = true;
            foreach (var b in Behaviours()) Refresh(b);
        }

        // One frame: Start, Update, coroutines, then OnPreCull on each enabled camera's object.
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            lines.RemoveAll(l => l.until < Time.unscaledTime);

            if (Application.isPlaying)
            {
                foreach (var b in Behaviours().Where(b => b.live && !b.started))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (var b in Behaviours().Where(b => b.live)) Send(b, "Update");

            foreach (var c in coroutines.Where(c => c.frame < Time.frameCount).ToList())
            {
                if (!coroutines.Contains(c)) continue;
                c.frame = Time.frameCount;
                if (!c.owner.gameObject.activeInHierarchy || !c.routine.MoveNext()) coroutines.Remove(c);
            }

            foreach (var cam in Object.FindObjectsOfType<Camera>().Where(c => c.enabled))
                foreach (var b in cam.gameObject.components.OfType<Behaviour>().Where(b => b.live)) Send(b, "OnPreCull");

            Input.wasHeld = Input.held;
            Input.lastMousePosition = Input.mousePosition;
            Input.touches.Clear();
        }

        // The mouse as the next frame sees it.
        public static void SetMouse(Vector2 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.held = pressed;
        }

        // A touch for the next frame; its deltaPosition is its move since the finger's last touch.
        public static void AddTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Vector2 delta = phase != TouchPhase.Began && s_lastTouch.TryGetValue(fingerId, out var last) ? position - last : Vector2.zero;
            s_lastTouch[fingerId] = position;
            Input.touches.Add(new Touch { fingerId = fingerId, position = position, deltaPosition = delta, phase = phase });
        }

        // What the inspector sends after a field is changed.
        public static void Validate(Component c) => Send(c, "OnValidate");

        // The selected object draws its gizmos.
        public static void Select(GameObject g)
        {
            foreach (var b in g.components.OfType<Behaviour>().Where(b => b.enabled)) Send(b, "OnDrawGizmosSelected");
        }

        // Where the main camera draws a world point on the screen, standing in for the missing renderer.
        public static Vector3? ScreenPoint(Vector3 world) => Camera.main?.WorldToScreen(world);

        internal static bool OverPanel(Vector2 p) => Object.FindObjectsOfType<UIPanel>().Any(u =>
            p.x >= u.screenArea.x * Screen.width && p.x <= (u.screenArea.x + u.screenArea.width) * Screen.width &&
            p.y >= u.screenArea.y * Screen.height && p.y <= (u.screenArea.y + u.screenArea.height) * Screen.height);

        // Leaves play mode: OnDisable, OnDestroy, then every object compares equal to null.
        public static void EndScene()
        {
            DisableAll();
            foreach (var b in Behaviours().Where(b => b.awoken)) Send(b, "OnDestroy");
            foreach (var c in objects.SelectMany(g => g.components)) c.destroyed = true;
            foreach (var g in objects) g.destroyed = true;
            objects.Clear();
            coroutines.Clear();
            lines.Clear();
            s_lastTouch.Clear();
            Application.isPlaying = false;
            Screen.width = 1920;
            Screen.height = 1080;
            Screen.orientation = default;
            SetMouse(Vector2.zero, false);
            Input.wasHeld = false;
            Input.lastMousePosition = Vector3.zero;
            Input.touches.Clear();
        }
    }
}
