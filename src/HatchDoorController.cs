/*
 * Swings a door transform about a hinge point, treating the door's pose at startup as angle 0 and
 * openAngle as fully open. Awake supplies the door and a pivot, and Start snaps to the start
 * state. Open, Close and ToggleOpen all go through SetOpen, which restarts the AnimateToT
 * coroutine from the current progress.
 */
using UnityEngine;

/// <summary>
/// Klappentür: rotiert eine Tür um einen Pivot-Punkt. Nutze 'pivot' am Scharnier einer Dachluke.
/// Hinweis: Position und Rotation in der Animation liegen im Welt-Koordinatensystem.
/// </summary>
public class HatchDoorController : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Das Transform, das rotiert (meist die Klappe selbst).")]
    private Transform door;

    [Tooltip("Pivot/Hinge-Transform am Scharnier (Rotationspunkt).")]
    public Transform pivot;

    [Header("Rotation")]
    [Tooltip("Rotationsachse in LOCAL SPACE des Pivot (z.B. (1,0,0) = lokale X-Achse).")]
    private Vector3 localAxis = Vector3.right;

    [Tooltip("Winkel für 'offen' (in Grad). Positiv oder negativ je nach gewüfcnschter Richtung.")]
    private float openAngle = -75f;

    [Header("State")]
    [Tooltip("Startzustand beim Play.")]
    [SerializeField] private bool startOpen = false;

    [Header("Animation")]
    [Tooltip("Gesamtdauer (Sekunden) von ganz zu \u0019e ganz auf.")]
    private float duration = 0.55f;

    [Tooltip("Winkel-Verlauf (0..1). 0 = geschlossen, 1 = offen.")]
    private AnimationCurve angleCurve = AnimationCurve.EaseInOut(0,0,1,1);

    [Tooltip("(Veraltet) Wurde fr\u007Fher f\u007Fr konstante Drehgeschwindigkeit genutzt. Jetzt bestimmt 'duration' + 'angleCurve' die Bewegung.")]
    private float speedDegPerSec = 120f;

    [Header("Debug")]
    private bool debug = false;

    /// <summary>
    /// Rotation already applied to the door away from its startup pose, in degrees; every rotation
    /// step is computed as a difference from it.
    /// </summary>
    private float _currentAngle;
    private float _t; // 0..1 interner Animations-Fortschritt

    private Coroutine _animRoutine;
    public bool IsOpen { get; private set; }

    private void Reset()
    {
        door = this.transform;
    }

    private void Awake()
    {
        if (door == null) door = this.transform;
        if (pivot == null)
        {
            // Falls kein Pivot gesetzt ist,
            // lege automatisch einen temporären Pivot am Startpunkt der Tür an.
            Debug.LogWarning($"[HatchDoorController] Kein Pivot gesetzt an '{name}'. Erstelle tempor\uFFFDren Pivot am T\uFFFDr-Startpunkt.");
            var go = new GameObject(name + "_Pivot_Auto");
            go.transform.SetPositionAndRotation(door.position, door.rotation);
            // Parenting to the door's parent rather than the door keeps the hinge from turning
            // with the door; true keeps the world pose just set.
            go.transform.SetParent(door.parent, true);
            pivot = go.transform;
        }
    }

    private void Start()
    {
        // Setze Startzustand ohne Animation
        IsOpen = startOpen;
        _t = IsOpen ? 1f : 0f;
        // Maps progress through the curve to an angle; with the default ease curve, _t 1 gives
        // openAngle -75 and _t 0 gives 0, so a startOpen door is turned by -75 degrees here.
        float initial = Mathf.Lerp(0f, openAngle, Mathf.Clamp01(angleCurve.Evaluate(_t)));
        RotateToAbsolute(initial);
        _currentAngle = initial;
        if (debug) Debug.Log($"[HatchDoorController:{name}] Start: startOpen={startOpen} angle={_currentAngle} duration={duration}");
    }

    /// <summary>Öffne ODER schließe abhängig vom aktuellen Zustand (einfacher Toggle).</summary>
    public void ToggleOpen()
    {
        if (debug) Debug.Log($"[HatchDoorController:{name}] ToggleOpen (IsOpen={IsOpen})");
        SetOpen(!IsOpen);
    }

    public void Open() { SetOpen(true); }
    public void Close() { SetOpen(false); }

    public void SetOpen(bool open)
    {
        // falls bereits gewünschter Zustand und keine Animation läuft -> ignorieren, sonst Übergang starten
        if (IsOpen == open && _animRoutine == null)
        {
            if (debug) Debug.Log($"[HatchDoorController:{name}] SetOpen: already {(open ? "open" : "closed")} and idle");
            return;
        }

        if (debug) Debug.Log($"[HatchDoorController:{name}] SetOpen: request open={open} (IsOpen={IsOpen})");

        // IsOpen flips at once, before the motion ends, so a second toggle mid-swing reverses
        // direction.
        IsOpen = open;

        if (_animRoutine != null)
            StopCoroutine(_animRoutine);

        _animRoutine = StartCoroutine(AnimateToT(IsOpen ? 1f : 0f));
    }

    private System.Collections.IEnumerator AnimateToT(float targetT)
    {
        // Starting from the current _t lets a reversal continue from mid-swing, yet the full
        // duration is still used: reversing at _t 0.4 toward 0 spends 0.55 s covering 0.4.
        float startT = _t;
        float time = 0f;
        // The axis is fixed for the whole animation; a near-zero localAxis falls back to the
        // pivot's local X.
        Vector3 worldAxis = pivot.TransformDirection(localAxis.sqrMagnitude > 0.0001f ? localAxis.normalized : Vector3.right);

        if (debug) Debug.Log($"[HatchDoorController:{name}] Animate: startT={startT} targetT={targetT} duration={duration}");

        // A duration of zero or less skips the loop and snaps straight to the end angle below.
        while (time < duration)
        {
            time += Time.deltaTime;
            // Clamping keeps the last frame, whose time can pass duration, from overshooting
            // targetT.
            float u = Mathf.Clamp01(time / duration);
            _t = Mathf.Lerp(startT, targetT, u);

            float nextAngle = Mathf.Lerp(0f, openAngle, Mathf.Clamp01(angleCurve.Evaluate(_t)));
            // Only the change since the last frame is rotated, because RotateAround turns relative
            // to the current pose.
            float delta = nextAngle - _currentAngle;
            if (Mathf.Abs(delta) > 0.0001f)
            {
                door.RotateAround(pivot.position, worldAxis, delta);
                _currentAngle += delta;
            }
            yield return null;
        }

        // Finales Setzen (sicherstellen nur den Zielwert)
        _t = targetT;
        float finalAngle = Mathf.Lerp(0f, openAngle, Mathf.Clamp01(angleCurve.Evaluate(_t)));
        RotateToAbsolute(finalAngle);
        _currentAngle = finalAngle;

        if (debug) Debug.Log($"[HatchDoorController:{name}] Animate: finished t={_t} angle={_currentAngle}");
        // Clearing the handle marks the door idle, which SetOpen's early return relies on.
        _animRoutine = null;
    }

    /// <summary>
    /// Hilfsfunktion: dreht absolut zu angegebenem Winkel relativ zu currentAngle.
    /// </summary>
    private void RotateToAbsolute(float targetAngle)
    {
        Vector3 worldAxis = pivot.TransformDirection(localAxis.sqrMagnitude > 0.0001f ? localAxis.normalized : Vector3.right);
        // Only rotates; callers must set _currentAngle to targetAngle afterwards, as Start and
        // AnimateToT do.
        float delta = targetAngle - _currentAngle;
        if (Mathf.Abs(delta) > 0.0001f)
        {
            door.RotateAround(pivot.position, worldAxis, delta);
        }
    }
}
