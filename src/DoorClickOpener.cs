using UnityEngine;

/// <summary>
/// Requires a scene Camera with tag "MainCamera". Set interactableLayers to include the Door layer.
/// If your door's collider is on a parent or child, the controller will try to find it on the collider's GameObject and its parents.
/// </summary>
public class DoorClickOpener : MonoBehaviour
{
    public Camera cam;

    public LayerMask interactableLayers = ~0; // all by default

    public float maxDistance = 500f;

    public bool ignoreClicksOverUI = true;

    [Tooltip("Maximale Bewegung (in Pixeln) zwischen Press und Release, damit es als Klick zählt")]
    public float clickDragThreshold = 10f;

    void Awake()
    {
        if (cam == null) cam = Camera.main;
    }

    Vector2 _mouseDownPos;
    bool _mouseDragExceeded = false;
    Vector2 _touchStartPos;
    bool _touchDragExceeded = false;

    void Update()
    {
        // Mouse (PC) click
        if (Input.GetMouseButtonDown(0))
        {
            _mouseDownPos = Input.mousePosition;
            _mouseDragExceeded = false;
        }

        if (Input.GetMouseButton(0))
        {
            if (!_mouseDragExceeded)
            {
                if (Vector2.Distance(Input.mousePosition, _mouseDownPos) > clickDragThreshold)
                    _mouseDragExceeded = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // If the pointer moved more than the threshold, treat this as a drag (do nothing)
            if (_mouseDragExceeded)
                return;

            // ignore clicks over UI unless toggled off
            if (ignoreClicksOverUI && UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                return;

            // global gate: allow only one click processing per frame among interactables
            if (!InputClickGate.TryLockThisFrame("doors"))
                return;

            // This shares the "doors" channel with ClickInteractor, so if both components are
            // present only one handles a given frame's click.
            TryOpenAt(Input.mousePosition);
        }

        // Touch (mobile) - handles one finger
        if (Input.touchCount > 0)
        {
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began)
            {
                _touchStartPos = t.position;
                _touchDragExceeded = false;
            }
            if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
            {
                if (!_touchDragExceeded && Vector2.Distance(t.position, _touchStartPos) > clickDragThreshold)
                    _touchDragExceeded = true;
            }
            if (t.phase == TouchPhase.Canceled)
            {
                _touchDragExceeded = true;
            }
            // These phase checks are independent ifs rather than else-if, but a touch has only one
            // phase per frame, so at most one branch runs.
            if (t.phase == TouchPhase.Ended)
            {
                // The return also skips the rest of Update, so nothing may be added after this
                // block expecting to run.
                if (_touchDragExceeded)
                    return;

                if (ignoreClicksOverUI && UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(t.fingerId))
                    return;

                // global gate: allow only one click processing per frame among interactables
                if (!InputClickGate.TryLockThisFrame("doors"))
                    return;

                TryOpenAt(t.position);
            }
        }
    }

    void TryOpenAt(Vector2 screenPos)
    {
        // Camera.main is looked up again on each click in case no camera was found in Awake.
        if (cam == null) cam = Camera.main;
        if (cam == null) return;

        Ray ray = cam.ScreenPointToRay(screenPos);
        // Triggers are always included here, unlike ClickInteractor, so trigger-only door
        // colliders still respond.
        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, interactableLayers, QueryTriggerInteraction.Collide))
        {
            // ensure we don't open a GUI panel binding target (clicking sphere should open panel)
            if (PanelBinder.HasBindingForTransform(hit.collider.transform))
                return;

            // try find sliding door on the collider or its parents
            var sliding = hit.collider.GetComponentInParent<SlidingDoorController>();
            // Sliding doors are checked before hatches here, the opposite order to
            // ClickInteractor.
            if (sliding != null)
            {
                Debug.Log($"DoorClickOpener: Hit '{hit.collider.name}', toggling SlidingDoorController on '{sliding.name}'");
                sliding.ToggleOpen();
                return;
            }

            // If not a sliding door, also check for HatchDoorController
            var hatch = hit.collider.GetComponentInParent<HatchDoorController>();
            if (hatch != null)
            {
                Debug.Log($"DoorClickOpener: Hit '{hit.collider.name}', toggling HatchDoorController on '{hatch.name}'");
                hatch.ToggleOpen();
                return;
            }

            Debug.Log($"DoorClickOpener: Hit '{hit.collider.name}' but no known door controller found in parents.");
        }
    }
}
