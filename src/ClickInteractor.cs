using UnityEngine;
using UnityEngine.UI; // falls du UI-Filter willst
using UnityEngine.EventSystems; // für IsPointerOverGameObject check

public class ClickInteractor : MonoBehaviour
{
    public Camera cam;
    public LayerMask interactableLayers = ~0; // everything by default
    public float maxDistance = 200f;
    public bool includeTriggers = false;
    public bool drawRayInScene = true;
    public bool logHits = false;

    [Tooltip("Maximum movement (in pixels) between press and release to still count as a click")]
    public float clickDragThreshold = 10f;

    // Drag detection state
    Vector2 _mouseDownPos;
    bool _mouseDragExceeded = false;
    Vector2 _touchStartPos;
    bool _touchDragExceeded = false;

    void Awake()
    {
        if (cam == null) cam = Camera.main;
    }

    void Update()
    {
        HandleMouse();
        HandleTouch();
    }

    void HandleMouse()
    {
        // --- mouse handling with drag detection to avoid accidental click after orbit ---
        if (Input.GetMouseButtonDown(0))
        {
            _mouseDownPos = Input.mousePosition;
            _mouseDragExceeded = false;
        }

        if (Input.GetMouseButton(0))
        {
            // Once the pointer has moved past the threshold, the press stays a drag even if it
            // returns to the start point.
            if (!_mouseDragExceeded)
            {
                if (Vector2.Distance(Input.mousePosition, _mouseDownPos) > clickDragThreshold)
                    _mouseDragExceeded = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (_mouseDragExceeded)
            {
                // User dragged the camera — ignore this release
                return;
            }

            // ignore clicks over UI if EventSystem present
            if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
                return;

            // global gate: allow only one click processing per frame among interactables
            if (!InputClickGate.TryLockThisFrame("doors"))
                return;

            // Reached only after the drag, UI and per-frame gate checks all pass.
            TryInteractAt(Input.mousePosition);
        }
    }

    void HandleTouch()
    {
        // --- touch handling with simple drag detection ---
        if (Input.touchCount > 0)
        {
            // Only the first finger is tracked; further fingers never count as clicks.
            Touch t = Input.GetTouch(0);
            if (t.phase == TouchPhase.Began)
            {
                _touchStartPos = t.position;
                _touchDragExceeded = false;
            }
            else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
            {
                if (!_touchDragExceeded && Vector2.Distance(t.position, _touchStartPos) > clickDragThreshold)
                    _touchDragExceeded = true;
            }
            else if (t.phase == TouchPhase.Canceled)
            {
                // A cancelled touch is treated as a drag so a later Ended phase cannot trigger a
                // click.
                _touchDragExceeded = true;
            }
            else if (t.phase == TouchPhase.Ended)
            {
                if (_touchDragExceeded)
                    return;

                if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(t.fingerId))
                    return;

                // global gate: allow only one click processing per frame among interactables
                if (!InputClickGate.TryLockThisFrame("doors"))
                    return;

                TryInteractAt(t.position);
            }
        }
    }

    void TryInteractAt(Vector2 screenPos)
    {
        if (cam == null) return;

        Ray ray = cam.ScreenPointToRay(screenPos);
        // The debug ray stays visible for 1.5 seconds so a single click can be inspected in the
        // Scene view.
        if (drawRayInScene) Debug.DrawRay(ray.origin, ray.direction * maxDistance, Color.green, 1.5f);

        QueryTriggerInteraction qri = includeTriggers ? QueryTriggerInteraction.Collide : QueryTriggerInteraction.Ignore;
        // The first ray respects includeTriggers; the else branch retries with triggers only when
        // that ray found nothing.
        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, interactableLayers, qri))
        {
            if (logHits) Debug.Log($"ClickInteractor: hit '{hit.collider.name}' (includeTriggers={includeTriggers})");

            // try to find HatchDoorController on collider or its parents
            var hatch = hit.collider.GetComponentInParent<HatchDoorController>();
            // Hatch controllers are checked before sliding doors, so an object carrying both is
            // handled as a hatch.
            if (hatch != null) { hatch.ToggleOpen(); return; }

            var sliding = hit.collider.GetComponentInParent<SlidingDoorController>();
            if (sliding != null) { sliding.ToggleOpen(); return; }
        }
        else
        {
            // fallback: if trigger-hits are ignored, try a second raycast including triggers
            // this helps when the visible collider itself is marked as Trigger (blocking the first ray)
            if (!includeTriggers && Physics.Raycast(ray, out RaycastHit trigHit, maxDistance, interactableLayers, QueryTriggerInteraction.Collide))
            {
                if (logHits) Debug.Log($"ClickInteractor: hit TRIGGER '{trigHit.collider.name}' (fallback)");
                var hatch = trigHit.collider.GetComponentInParent<HatchDoorController>();
                if (hatch != null) { hatch.ToggleOpen(); return; }
                var sliding = trigHit.collider.GetComponentInParent<SlidingDoorController>();
                if (sliding != null) { sliding.ToggleOpen(); return; }
                // A trigger hit with no door controller ends the search without logging "no hit".
                return;
            }

            if (logHits) Debug.Log("ClickInteractor: no hit");
        }
    }
}
