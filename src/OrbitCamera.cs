using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OrbitCamera : MonoBehaviour
{
    [Header("Target")]
    public Transform target;

    [Tooltip("Wenn true, wird beim Start die aktuelle Kamera-Position zur Bestimmung von 'distance' verwendet. Wenn false, bleibt der im Inspector eingestellte Wert erhalten.")]
    public bool autoSetDistance = false;

    [Header("Orbit")]
    public float distance = 35f;
    public float sensitivity = 120f;
    public float touchSensitivity = 0.15f;
    public float mouseSensitivityMultiplier = 5f;
    public float damping = 12f;

    private float _lastObservedDistance;
    private Vector3 _lastObservedPosition = Vector3.zero;
    private Vector3 _lastExpectedPosition = Vector3.zero;

    [Header("Debugging")]
    [Tooltip("Aktiviere ausführliche Debug-Logs, um zu sehen, wer distance/position ändert.")]
    public bool debugEnable = true;

    [Tooltip("Sekündliche Statusausgabe (nur wenn debugEnable=true)")]
    public float debugLogInterval = 1f;

    float boostTimer;

    [Header("Initial Boost")]
    public float initialSensitivityMultiplier = 5f;
    public float initialBoostDuration = 0.5f;

    private float yaw;
    private float pitch;
    private float targetYaw;
    private float targetPitch;

    [Header("Pitch Limits (in Grad)")]
    public float minPitch = 0f;
    public float maxPitch = 65f;

    private Vector3 targetOffset;
    private Vector3 initialOffset;

    [Header("View Offset")]
    [Tooltip("Vertikaler Versatz (in Welt-Einheiten) des Dreh- und Blickzentrums während des Spiels. Positiv = nach oben.")]
    public float pivotVerticalOffset = 0f;

    [Tooltip("Alternativ: Bildverschiebung direkt in der Kamera-Projektion (normierter Wert). Positiv = Bild nach oben schieben (Auto erscheint höher). Verwende kleine Werte, z.B. 0.1..0.3.")]
    public float projectionVerticalOffset = 0f;

    [Tooltip("Wenn true, wird die Projektions-Verschiebung angewendet. Nutze dies, wenn du nur das Bild verschieben willst ohne das Welt-Pivot zu verändern.")]
    public bool useProjectionOffset = true;

    private Camera _cam;
    private Matrix4x4 _originalProjection;
    private bool _projSaved = false;
    private bool _panelWasOpenLastFrame = false;
    private float _ignoreInputUntil = 0f; // Zeit (Time.time / Time.unscaledTime), bis zu der Eingabe ignoriert wird

    // When enabled, we ignore mouse input until release after UI closed (prevents reusing same click)
    private bool _ignoreUntilMouseRelease = false;

    // Drag-start handling to avoid click -> small drag right after finger down
    private bool _isPointerDown = false;
    private bool _isDragging = false;
    [Tooltip("Minimum pixel movement before a press is considered a drag (prevents click -> small unintended swipe)")]
    public float dragStartThreshold = 15f;
    private Vector2 _pointerDownPos = Vector2.zero;

    void Reset()
    {
        if (target == null)
        {
            var go = GameObject.Find("Car") ?? GameObject.FindWithTag("Player");
            if (go != null) target = go.transform;
        }
    }

    void Awake()
    {
        if (target == null)
        {
            Debug.LogWarning("[OrbitCamera] Kein Target zugewiesen.");
            enabled = false;
            return;
        }

        // Compute distance from target (optional)
        Vector3 toCam = transform.position - target.position;
        // Keeps the inspector distance unless auto is on and the camera is not sitting on the
        // target.
        if (autoSetDistance && toCam.sqrMagnitude > 0.0001f)
            distance = toCam.magnitude;

        // Initialisiere yaw/pitch anhand der Blickrichtung vom Target zur Kamera
        Vector3 v = toCam.normalized;
        // Pitch and yaw are derived from the target-to-camera direction, so the initial view
        // matches the scene pose.
        pitch = Mathf.Asin(v.y) * Mathf.Rad2Deg;
        yaw = Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;

        targetPitch = pitch;
        targetYaw = yaw;

        // The minimum pitch is overwritten with the starting pitch, so the camera can never orbit
        // lower than where it began.
        minPitch = pitch; // Start appears lowest

        // Look at the (offset) pivot initially
        Vector3 pivot = target.position + Vector3.up * pivotVerticalOffset;
        transform.LookAt(pivot);

        // cache camera and projection
        _cam = GetComponent<Camera>();
        if (_cam != null)
        {
            // The unshifted projection is saved here so OnPreCull can apply the offset to a clean
            // copy each frame.
            _originalProjection = _cam.projectionMatrix;
            _projSaved = true;
        }

        initialOffset = transform.position - target.position;

        // Initialer Boost (z.B. zum schnellen Einschwingen)
        if (initialSensitivityMultiplier > 1f && initialBoostDuration > 0f)
        {
            boostTimer = initialBoostDuration;
        }
    }

    void Update()
    {
        if (target == null) return;

        float mouseSensEffective = sensitivity;
        float touchSensEffective = touchSensitivity;

        if (boostTimer > 0f)
        {
            mouseSensEffective *= initialSensitivityMultiplier;
            touchSensEffective *= initialSensitivityMultiplier;

            boostTimer -= Time.deltaTime;
            if (boostTimer < 0f)
                boostTimer = 0f;
        }

        Vector2 drag = Vector2.zero;

        // --- Mouse press detection ---
        if (Input.GetMouseButtonDown(0))
        {
            _isPointerDown = true;
            _isDragging = false;
            _pointerDownPos = Input.mousePosition;
        }

        // Mouse (PC) - use unscaled time for ignore window
        if (Input.GetMouseButton(0))
        {
            // Ignored input only skips the mouse orbit; the camera below still follows the target.
            bool ignoreMouse = Time.unscaledTime < _ignoreInputUntil // ignore input while panel is closing
                // If the user recently closed a panel, ignore mouse motion until they release the pointer
                || _ignoreUntilMouseRelease;

            // Only start dragging once pointer moved past threshold to avoid tiny jumps after click
            if (!ignoreMouse && _isPointerDown && !_isDragging)
            {
                // Distance from the press point, not per-frame motion, so slow drags still start
                // once the total passes the threshold.
                float moveDist = (Input.mousePosition - (Vector3)_pointerDownPos).magnitude;
                if (moveDist >= dragStartThreshold)
                {
                    _isDragging = true;
                    if (debugEnable) Debug.Log($"[OrbitCamera] Drag started after moving {moveDist:0.0}px");
                }
                // else not dragging yet — ignore small movements (this prevents a slight rotation jump)
            }

            if (!ignoreMouse && _isDragging)
            {
                // Scaled by deltaTime on top of the axis delta; at sensitivity 120 and multiplier
                // 5 an axis value of 1 at 60 fps turns 10 degrees.
                drag = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
                float mouseSens = mouseSensEffective * mouseSensitivityMultiplier;
                targetYaw += drag.x * mouseSens * Time.deltaTime;
                targetPitch -= drag.y * mouseSens * Time.deltaTime;
            }
        }

        // --- Mouse button released -> reset drag state ---
        if (Input.GetMouseButtonUp(0))
        {
            _isPointerDown = false;
            _isDragging = false;
            if (_ignoreUntilMouseRelease) _ignoreUntilMouseRelease = false;
        }

        // Touch (empfohlen für Android)
        if (Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);
            // Touch deltas are applied directly with no drag threshold, unlike the mouse path.
            if (t.phase == TouchPhase.Moved)
            {
                Vector2 d = t.deltaPosition;
                targetYaw += d.x * touchSensEffective;
                targetPitch -= d.y * touchSensEffective;
            }
        }

        // Only pitch is clamped; yaw may grow without bound, which LerpAngle handles by wrapping.
        targetPitch = Mathf.Clamp(targetPitch, minPitch, maxPitch);

        // smoothly interpolate
        yaw = Mathf.LerpAngle(yaw, targetYaw, 1f - Mathf.Exp(-damping * Time.deltaTime));
        pitch = Mathf.Lerp(pitch, targetPitch, 1f - Mathf.Exp(-damping * Time.deltaTime));

        float yawRad = yaw * Mathf.Deg2Rad;
        float pitchRad = pitch * Mathf.Deg2Rad;

        Vector3 dir = new Vector3(
            Mathf.Sin(yawRad) * Mathf.Cos(pitchRad),
            Mathf.Sin(pitchRad),
            Mathf.Cos(yawRad) * Mathf.Cos(pitchRad)
        );

        // Blickpunkt im Welt-Space leicht anheben
        Vector3 pivot = target.position + Vector3.up * pivotVerticalOffset;

        // expected position based on orbit parameters (only written here)
        _lastExpectedPosition = pivot + dir * distance;
        transform.position = _lastExpectedPosition;

        if (dir.sqrMagnitude > 0.000001f)
        {
            // Looks back along -dir toward the pivot; skipped when dir is zero to avoid an invalid
            // look rotation.
            transform.rotation = Quaternion.LookRotation(-dir, Vector3.up);
        }
    }

    // Projection shift happens at render time so camera transform remains unchanged for orbit logic
    void OnPreCull()
    {
        // Skipped outside Play mode so editor rendering keeps the normal projection.
        if (!useProjectionOffset || _cam == null || !Application.isPlaying) return;
        if (!_projSaved)
        {
            _originalProjection = _cam.projectionMatrix;
            _projSaved = true;
        }
        // The saved projection follows the camera's aspect, so a rotation or resize does not
        // stretch the image.
        _originalProjection[0, 0] = _originalProjection[1, 1] / _cam.aspect;

        // shift a copy of the saved original projection vertically
        Matrix4x4 p = _originalProjection;
        // A point on the view axis is drawn at minus [1,2], so the image moves up by the offset.
        p[1, 2] -= projectionVerticalOffset;
        _cam.projectionMatrix = p;
    }

    void OnDisable()
    {
        RestoreProjection();
    }

    void OnDestroy()
    {
        RestoreProjection();
    }

    void RestoreProjection()
    {
        if (_cam != null && _projSaved)
        {
            // Clearing _projSaved makes OnPreCull capture a fresh projection after re-enable.
            _cam.projectionMatrix = _originalProjection;
            _projSaved = false;
        }
    }
}
