using System.Collections;
using UnityEngine;

/// <summary>
/// Drives the door from a single progress value _t, where 0 is closed and 1 is open. Every pose is
/// computed from the base pose captured in Start, so the motion never accumulates drift.
/// </summary>
public class SlidingDoorController : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Das Transform der Tür, das bewegt/gedreht wird. Wenn leer, dieses Objekt.")]
    [SerializeField] private Transform door;

    [Header("Side")]
    [Tooltip("Wähle die Seite. Auto erkennt die Seite anhand der lokalen X-Position der Tür (negativ = links).")]
    public SideOption side = SideOption.Auto;
    [Tooltip("Invertiert das Vorzeichen des Rückwärts-Gleitens (falls das Modell 'vorwärts' statt 'rückwärts' bewegt).")]
    [SerializeField] private bool invertBack = false;

    [Header("Local Axes (relativ zum Parent)")]
    [Tooltip("Richtung für das anfängliche kurze Ausrasten (seitlich).")]
    [SerializeField] private Vector3 localOutward = Vector3.right;   // X: rechts/links
    [Tooltip("Richtung für das eigentliche Zurückgleiten.")]
    [SerializeField] private Vector3 localBack    = Vector3.back;    // Z: rückwärts
    [Tooltip("Optional: kleine Hubbewegung nach oben/unten.")]
    [SerializeField] private Vector3 localUp      = Vector3.up;      // Y: hoch/runter

    [Header("Distances / Angles")]
    [Tooltip("Ausrast-Abstand (Meter). Rechts positiv, links negativ (oder Achse invertieren).")]
    [SerializeField] private float outwardDistance = 1f;            // seitlich raus
    [Tooltip("Gleitweg nach hinten (Meter).")]
    [SerializeField] private float slideDistance = -10f;            // hinten
    [Tooltip("Optionaler Lift (Meter). 0 = aus.")]
    [SerializeField] private float liftDistance = 0f;               // hoch
    [Tooltip("Optionale leichte Neigung (Grad). 0 = aus.")]
    [SerializeField] private float tiltAngle = 0f;                  // Kipper
    [Tooltip("Lokale Achse für die Neigung (z. B. Y).")]
    [SerializeField] private Vector3 localTiltAxis = Vector3.up;

    [Header("Animation Curves (0=zu … 1=offen)")]
    [Tooltip("Wie schnell die Tür seitlich ausrastet. Default: früh.")]
[SerializeField] private AnimationCurve outwardCurve = new AnimationCurve(
    new Keyframe(0f, 0f, 0f, 8f),
    new Keyframe(0.10f, 0.6f, 0f, 6f),
    new Keyframe(0.25f, 1f, 0f, 0f),
    new Keyframe(1f, 1f, 0f, 0f)
);
    [Tooltip("Wie die Tür nach hinten gleitet. Jetzt mit leichtem Frühstart für sanfte Überlappung.")]
[SerializeField] private AnimationCurve backCurve = new AnimationCurve(
    // start after ~6% so the back slide overlaps the outward phase
    new Keyframe(0f, 0f, 0f, 2f),
    new Keyframe(0.08f, 0.15f, 0f, 3f),
    new Keyframe(0.30f, 0.70f, 0f, 2f),
    new Keyframe(1f, 1f, 0f, 0f)
);
    [Tooltip("Lift-Verlauf (0..1).")]
    [SerializeField] private AnimationCurve liftCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [Tooltip("Tilt-Verlauf (0..1).")]
    [SerializeField] private AnimationCurve tiltCurve = AnimationCurve.Linear(0, 0, 1, 1);

    [Header("Timing")]
    [Tooltip("Gesamtdauer (Sekunden) von ganz zu → ganz auf.")]
    [SerializeField] private float duration = 0.7f;

    [Header("State")]
    [Tooltip("Startzustand beim Play.")]
    [SerializeField] private bool startOpen = false;

    /// <summary>
    /// This is a fraction of the progress. With a duration of 0.7 s, 0.06 delays the back phase by
    /// about 0.042 s.
    /// </summary>
    [SerializeField] private float backPhaseOffsetOpen = 0.06f; // 6% of duration => ~0.042s overlap

    /// <summary>
    /// ApplyPose always passes closing=false, so this value does not affect the pose.
    /// </summary>
    [SerializeField] private float outwardPhaseOffsetClose = 0.18f; // 18%

    /// <summary>
    /// This is never assigned, so it stays 0 and the outward phase starts at once.
    /// </summary>
    private float outwardPhaseOffsetOpen;
    private float backPhaseOffsetClose;

    [Header("Debug")]
    [Tooltip("Schalte Debug-Logs für diese Tür ein.")]
    [SerializeField] private bool debug = false;

    private Vector3 _baseLocalPos;
    private Quaternion _baseLocalRot;
    private float _t;                     // 0..1
    private Coroutine _routine;
    public bool IsOpen { get; private set; }

    // Tracks whether the current animation is a close operation
    private bool _isClosing = false;

    void Reset()
    {
        door = transform;
    }

    void Awake()
    {
        if (door == null) door = transform;

        if (debug)
            Debug.Log($"SlidingDoorController[{name}].Awake: door={(door != null ? door.name : "null")}");
    }

    void Start()
    {
        // The base pose is captured in Start, after Awake has resolved door. Every later offset is
        // applied relative to this pose.
        _baseLocalPos = door.localPosition;
        _baseLocalRot = door.localRotation;

        IsOpen = startOpen;
        SnapTo(IsOpen ? 1f : 0f);

        if (debug)
            Debug.Log($"SlidingDoorController[{name}].Start: startOpen={startOpen} basePos={_baseLocalPos} baseRot={_baseLocalRot.eulerAngles}");
    }

    // ---------- Public API ----------

    /// <summary>Toggle open/close.</summary>
    public void ToggleOpen()
    {
        if (debug) Debug.Log($"SlidingDoorController[{name}].ToggleOpen called. IsOpen={IsOpen} routine={(_routine != null ? "running" : "idle")}");
        SetOpen(!IsOpen);
    }

    /// <summary>Explicit open.</summary>
    public void Open()
    {
        SetOpen(true);
    }

    /// <summary>Explicit close.</summary>
    public void Close()
    {
        SetOpen(false);
    }

    public void SetOpen(bool open)
    {
        // A repeated request is ignored only while the door is idle. During an animation the
        // request is restarted toward the same target.
        if (IsOpen == open && _routine == null)
        {
            if (debug) Debug.Log($"SlidingDoorController[{name}].SetOpen: already in state={open} and idle; no action.");
            return;
        }

        if (debug) Debug.Log($"SlidingDoorController[{name}].SetOpen: request open={open} (IsOpen={IsOpen})");

        IsOpen = open;
        if (_routine != null)
        {
            if (debug) Debug.Log($"SlidingDoorController[{name}].SetOpen: stopping existing routine");
            StopCoroutine(_routine);
        }

        // The new animation starts from the current _t, so reversing halfway picks up from the
        // midpoint. It still runs for the full duration.
        float target = IsOpen ? 1f : 0f;
        // Determine if we're animating towards close (target smaller than current t)
        _isClosing = target < _t;
        _routine = StartCoroutine(AnimateTo(target));
    }

    // ---------- Animation ----------

    private IEnumerator AnimateTo(float target)
    {
        // Each run lasts duration seconds regardless of distance. Going from t=0.5 to 1 still
        // takes 0.7 s by default.
        float start = _t;
        float time  = 0f;

        if (debug) Debug.Log($"SlidingDoorController[{name}].AnimateTo: start={start} target={target} duration={duration}");

        // If duration is 0 or less, the loop is skipped and the door snaps straight to the target.
        while (time < duration)
        {
            time += Time.deltaTime;
            float k = Mathf.Clamp01(time / duration);
            _t = Mathf.Lerp(start, target, k);
            ApplyPose(_t);
            yield return null;
        }

        _t = target;
        ApplyPose(_t);
        if (debug) Debug.Log($"SlidingDoorController[{name}].AnimateTo: finished t={_t}");
        _routine = null;
    }

    private void SnapTo(float t)
    {
        _t = Mathf.Clamp01(t);
        ApplyPose(_t);
    }

    /// <summary>
    /// Closing uses the same curves, evaluated backward over t, so the close path is the open path
    /// in reverse.
    /// </summary>
    private void ApplyPose(float t)
    {
        // Evaluate curves with optional phase offsets so phases overlap
        var outward = localOutward.sqrMagnitude > 0.0001f ? localOutward.normalized : Vector3.zero;
        var back    = localBack.sqrMagnitude    > 0.0001f ? localBack.normalized    : Vector3.zero;
        var up      = localUp.sqrMagnitude      > 0.0001f ? localUp.normalized      : Vector3.zero;

        float outwardK = EvaluateCurvePhase(outwardCurve, t, outwardPhaseOffsetOpen, false);
        float backK    = EvaluateCurvePhase(backCurve,    t, backPhaseOffsetOpen,    false);
        float liftK    = EvaluateCurvePhase(liftCurve,    t, 0f, false);
        float tiltK    = EvaluateCurvePhase(tiltCurve,    t, 0f, false);

        float sideMul  = GetSideMultiplier();
        float backSign = invertBack ? -1f : 1f;

        Vector3 pos = _baseLocalPos
                    + outward * (outwardDistance * sideMul * outwardK)
                    + back    * (slideDistance   * backSign * backK)
                    + up      * (liftDistance    * liftK);

        Quaternion rot = _baseLocalRot * Quaternion.AngleAxis(tiltAngle * tiltK, localTiltAxis.sqrMagnitude > 0.0001f ? localTiltAxis.normalized : Vector3.up);

        door.localPosition = pos;
        door.localRotation = rot;
    }

    // Evaluate a normalized curve with a phase offset so two curves can overlap
    private float EvaluateCurvePhase(AnimationCurve curve, float t, float offset, bool closing)
    {
        if (curve == null) return 0f;

        offset = Mathf.Clamp01(offset);

        if (!closing)
        {
            // opening: standard phase shift
            float u = (t - offset) / Mathf.Max(1f - offset, 0.0001f);
            u = Mathf.Clamp01(u);
            return Mathf.Clamp01(curve.Evaluate(u));
        }
        else
        {
            // closing: invert the phase so outward finishes EARLIER in the closing timeline
            // and back phase runs appropriately
            float reversedT = 1f - t; // timeline reversed
            // t=1 maps to u=0 here, so the returned value is 1 at the start of the close.
            float u = (reversedT - offset) / Mathf.Max(1f - offset, 0.0001f);
            u = Mathf.Clamp01(u);

            // keep same direction as opening for curve evaluation (so curve shapes match)
            // return inverted value because Apply uses the closed-state pose when value == 0
            return 1f - Mathf.Clamp01(curve.Evaluate(u));
        }
    }

    // Optional: show a little debug slide path
    void OnDrawGizmosSelected()
    {
        if (door == null) door = transform;
        // In edit mode the current transform is treated as closed. In play mode the captured base
        // is used.
        Vector3 basePos = Application.isPlaying ? _baseLocalPos : door.localPosition;
        Quaternion baseRot = Application.isPlaying ? _baseLocalRot : door.localRotation;

        Vector3 outward = localOutward.sqrMagnitude > 0.0001f ? localOutward.normalized : Vector3.zero;
        Vector3 back    = localBack.sqrMagnitude    > 0.0001f ? localBack.normalized    : Vector3.zero;
        Vector3 up      = localUp.sqrMagnitude      > 0.0001f ? localUp.normalized      : Vector3.zero;

        Gizmos.color = Color.yellow;
        // basePos is a local position, so it is converted through the parent; with no parent it is
        // already in world space. The gizmo preview ignores phase offsets.
        Vector3 prev = ((door.parent) ? door.parent.TransformPoint(basePos) : basePos);

        for (int i = 1; i <= 20; i++)
        {
            float ft = i / 20f;
            float outwardK = Mathf.Clamp01(outwardCurve.Evaluate(ft));
            float backK    = Mathf.Clamp01(backCurve.Evaluate(ft));
            float liftK    = Mathf.Clamp01(liftCurve.Evaluate(ft));

            float sideMul  = GetSideMultiplier();
            float backSign = invertBack ? -1f : 1f;

            Vector3 local = basePos
                          + outward * (outwardDistance * sideMul * outwardK)
                          + back    * (slideDistance   * backSign * backK)
                          + up      * (liftDistance    * liftK);

            Vector3 pos = (door.parent) ? door.parent.TransformPoint(local) : local;
            Gizmos.DrawLine(prev, pos);
            prev = pos;
        }
    }

    // Returns the current side multiplier: left = -1, right = +1
    private float GetSideMultiplier()
    {
        switch (side)
        {
            case SideOption.Left:  return -1f;
            case SideOption.Right: return 1f;
            case SideOption.Auto:
            default:
                {
                    var d = (door != null) ? door : transform;
                    // In Auto mode a door left of center (local x < 0) gets -1 and a door at
                    // local x ≥ 0 gets +1, so with the default localOutward = right each door
                    // moves away from the center line. In play the side is read from the closed
                    // pose, so it holds while the door moves.
                    float x = Application.isPlaying ? _baseLocalPos.x : d.localPosition.x;
                    return (x >= 0f) ? 1f : -1f;
                }
        }
    }

    public enum SideOption
    {
        Auto,
        Left,
        Right
    }
}
