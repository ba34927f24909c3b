using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Clicks are decided on release. A release counts only if the pointer stayed within
/// clickDragThreshold of the press, so drags used to rotate the view never change the panel.
/// </summary>
[DisallowMultipleComponent]
public class PanelBinder : MonoBehaviour
{
    [Header("Einstellungen")]
    [Tooltip("Kamera für Raycasts. Wenn leer, wird Camera.main verwendet.")]
    public Camera raycastCamera;

    [Tooltip("LayerMask für Raycast in die Welt")]
    public LayerMask interactableLayers = ~0; // default all

    [Tooltip("Maximale Distanz für Raycast")]
    public float maxDistance = 500f;

    [Tooltip("Maximale Bewegung (in Pixeln) zwischen Press und Release, damit es noch als Klick zählt")]
    public float clickDragThreshold = 15f;

    [Tooltip("Klicks über UI ignorieren (EventSystem)")]
    public bool ignoreClicksOverUI = false;

    [Header("Bindings")]
    [Tooltip("Liste aus PanelRoot <-> TargetObject Zuweisungen")]
    public List<Binding> bindings = new List<Binding>();

    /// <summary>
    /// Holds the target transform and every descendant, each mapped to its binding. When two
    /// bindings share a transform, the one registered first wins.
    /// </summary>
    private readonly Dictionary<Transform, Binding> _targetLookup = new Dictionary<Transform, Binding>();
    /// <summary>
    /// At most one panel is shown at a time. Null means nothing is shown.
    /// </summary>
    private Binding _current;

    // internal working for mouse drag detection
    private Vector2 _mouseDownPos;
    private bool _mouseDragExceeded = false;

    // internal working for touch drag detection
    private Vector2 _touchStartPos;
    private bool _touchDragExceeded = false;

    // Press caching: remember what we raycasted at MouseDown so release can
    // reliably resolve the intended target even if the release raycast hits
    // a different object or the mouse moved slightly.
    private Transform _pressHitTransform = null;
    private Binding _pressBinding = null;
    private Vector2 _pressScreenPos;

    [System.Serializable]
    public class Binding
    {
        [Tooltip("Root GameObject des UI-Panels (wird an/aus geschaltet)")]
        public GameObject panelRoot;

        [Tooltip("Ziel-Objekt in der Szene mit Collider (z.B. BoxCollider), das angeklickt werden kann")]
        public GameObject targetObject;
    }

    /// <summary>
    /// Every binding's panel is hidden here. This keeps the rule that only _current's panel can be
    /// active.
    /// </summary>
    void Awake()
    {
        // Register instance so static helpers can query which transforms are bound
        if (!s_instances.Contains(this))
            s_instances.Add(this);
        if (raycastCamera == null)
            raycastCamera = Camera.main;

        // Build lookup: map each binding's targetObject transform AND all its child
        // transforms to the binding. This way `ResolveBindingFromHit` can match
        // colliders placed on child objects (or any colliders added to the target hierarchy).
        _targetLookup.Clear();
        // A null entry in the inspector list is skipped instead of failing the whole setup.
        foreach (var b in bindings)
        {
            if (b == null) continue;

            // ensure panel hidden initially
            if (b.panelRoot != null)
            {
                try { b.panelRoot.SetActive(false); } catch { }
            }

            if (b.targetObject != null)
            {
                MapTransformAndChildren(b.targetObject.transform, b);
            }
            else
            {
                Debug.LogWarning("PanelBinder: Binding has no targetObject assigned (panelRoot=" + (b.panelRoot != null ? b.panelRoot.name : "<null>") + ").");
            }
        }

        // The fallback runs only when no binding has a target at all. Each door becomes a binding
        // with no panel, so a click on it changes _current without showing anything.
        if (_targetLookup.Count == 0)
        {
            Debug.Log("PanelBinder: No target bindings registered.");
            // Try to auto-discover SlidingDoorController instances and register their GameObjects
            var found = FindObjectsOfType<SlidingDoorController>();
            if (found != null && found.Length > 0)
            {
                Debug.Log($"PanelBinder: Auto-registering {found.Length} SlidingDoorController(s) as bindings (fallback).");
                foreach (var s in found)
                {
                    if (s == null) continue;
                    var go = s.gameObject;
                    // create transient binding object (not added to bindings list to avoid modifying inspector)
                    var b = new Binding { panelRoot = null, targetObject = go };
                    MapTransformAndChildren(go.transform, b);
                    Debug.Log($"PanelBinder: Auto-registered door '{go.name}' for SlidingDoorController '{s.name}'.");
                }
            }
        }
        else
        {
            // Debug: list registered mappings
            foreach (var kv in _targetLookup)
            {
                Debug.Log($"PanelBinder: Registered binding for transform='{kv.Key.name}' -> panelRoot={(kv.Value.panelRoot!=null? kv.Value.panelRoot.name : "<null>")} targetObject={(kv.Value.targetObject!=null? kv.Value.targetObject.name : "<null>")}");
            }
        }
    }

    void OnDestroy()
    {
        s_instances.Remove(this);
    }

    // Recursive mapping helper used to make colliders on child objects work
    private void MapTransformAndChildren(Transform root, Binding b)
    {
        if (root == null || b == null) return;

        // The first binding to claim a transform keeps it. Overlapping hierarchies therefore
        // resolve to the earlier entry in the list.
        if (!_targetLookup.ContainsKey(root))
            _targetLookup.Add(root, b);

        for (int i = 0; i < root.childCount; i++)
        {
            MapTransformAndChildren(root.GetChild(i), b);
        }
    }


    void Update()
    {
        // Mouse input handling: use a combination of MouseDown (to capture the object
        // under pointer) and MouseUp to determine whether a UI button or a world object
        // was released on. We ignore releases while a drag (drag rotate) was in progress.
        if (Input.GetMouseButtonDown(0))
        {
            _mouseDownPos = Input.mousePosition;
            _mouseDragExceeded = false;
            CachePressBinding(_mouseDownPos);
        }

        // Once set, the drag flag stays true until the next press. Moving back near the start
        // point does not turn the gesture back into a click.
        if (Input.GetMouseButton(0))
        {
            // if drag distance exceeds threshold, mark as drag
            if (!_mouseDragExceeded && Vector2.Distance(Input.mousePosition, _mouseDownPos) > clickDragThreshold)
            {
                _mouseDragExceeded = true;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (_mouseDragExceeded)
            {
                Debug.Log($"PanelBinder: Mouse release ignored due to drag (threshold={clickDragThreshold}).");
                // This return also skips the touch handling below for this frame. Mouse and touch
                // share one Update.
                return;
            }
            else
            {
                // If configured to ignore clicks over UI, perform a quick check
                if (ignoreClicksOverUI && IsPointerOverUI())
                {
                    Debug.Log($"PanelBinder: Mouse release at {Input.mousePosition} ignored because pointer is over UI (ignoreClicksOverUI=true).");
                    return;
                }
                else
                {
                    Debug.Log($"PanelBinder: Mouse release at {Input.mousePosition} - processing (non-blocking).");
                    ProcessClick(Input.mousePosition);
                }
            }
        }

        // Touch handling (mobile): use phase 'Ended' as click release
        if (Input.touchCount > 0)
        {
            // Only the first touch is tracked. On devices that emulate the mouse from touch, one
            // tap can reach ProcessClick through both paths, but the second call finds the same
            // binding already current and changes nothing.
            Touch t = Input.GetTouch(0);
            switch (t.phase)
            {
                case TouchPhase.Began:
                    _touchStartPos = t.position;
                    _touchDragExceeded = false;
                    CachePressBinding(_touchStartPos);
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    if (!_touchDragExceeded && Vector2.Distance(t.position, _touchStartPos) > clickDragThreshold)
                        _touchDragExceeded = true;
                    break;
                case TouchPhase.Canceled:
                    // A cancelled touch is marked as a drag so that an Ended phase arriving later
                    // is not taken as a click.
                    _touchDragExceeded = true; // treat cancelled as drag
                    break;
                case TouchPhase.Ended:
                    if (_touchDragExceeded)
                    {
                        Debug.Log($"PanelBinder: Touch release ignored due to drag (threshold={clickDragThreshold}).");
                    }
                    else
                    {
                        if (ignoreClicksOverUI && IsPointerOverUI(t.fingerId))
                        {
                            Debug.Log($"PanelBinder: Touch release at {t.position} (fingerId={t.fingerId}) ignored because pointer is over UI (ignoreClicksOverUI=true).");
                        }
                        else
                        {
                            Debug.Log($"PanelBinder: Touch release at {t.position} (fingerId={t.fingerId}) - processing (non-blocking).");
                            ProcessClick(t.position);
                        }
                    }
                    break;
            }
        }
    }

    // Helper to check whether a raw screen position is over UI; uses EventSystem.IsPointerOverGameObject
    // and requires an EventSystem to be present in the scene. Only used when ignoreClicksOverUI==true.
    private bool IsPointerOverUI(int fingerId = -1)
    {
        // This check repeats the caller's guard, so the method always returns false while the
        // option is off.
        if (!ignoreClicksOverUI) return false; // quick exit
        var es = EventSystem.current;
        if (es == null)
        {
            // No EventSystem found; can't determine UI, assume not over UI to avoid blocking clicks.
            return false;
        }

        // If fingerId >= 0 try pointer id check (Unity supports IsPointerOverGameObject(fingerId))
        if (fingerId >= 0)
        {
            return es.IsPointerOverGameObject(fingerId);
        }

        return es.IsPointerOverGameObject();
    }

    // Cache what the ray hits (and its binding) at MouseDown/TouchBegan.
    // Doesn't perform a raw physics raycast if there's no camera — safe to call.
    private void CachePressBinding(Vector2 screenPos)
    {
        _pressScreenPos = screenPos;
        _pressHitTransform = null;
        _pressBinding = null;

        // The press cache has already been cleared at this point. Without a camera, release falls
        // back to ProcessClick, which also returns early.
        if (raycastCamera == null) return;

        Ray ray = raycastCamera.ScreenPointToRay(screenPos);
        // QueryTriggerInteraction.Collide lets trigger-only colliders act as click targets.
        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, interactableLayers.value, QueryTriggerInteraction.Collide))
        {
            _pressHitTransform = hit.collider.transform;
            _pressBinding = ResolveBindingFromHit(_pressHitTransform);
            if (_pressBinding != null)
            {
                Debug.Log($"PanelBinder: Cached press binding at {screenPos} for transform='{_pressHitTransform.name}' -> panelRoot={(_pressBinding.panelRoot!=null? _pressBinding.panelRoot.name : "<null>")} targetObject={(_pressBinding.targetObject!=null? _pressBinding.targetObject.name : "<null>")}");
            }
        }
    }

    private void ProcessClick(Vector2 screenPos)
    {
        // Raycast from screen
        if (raycastCamera == null) return;
        Debug.Log($"PanelBinder: ProcessClick called with screenPos={screenPos} using camera={(raycastCamera!=null? raycastCamera.name : "<null>")}");

        // Prefer press-time cached binding
        if (_pressBinding != null)
        {
            Debug.Log($"PanelBinder: Using cached press binding for transform='{_pressHitTransform?.name}'");
            // Clicking the object whose panel is already open leaves the panel open. It does not
            // toggle it closed.
            if (_pressBinding != _current)
            {
                HideCurrent();
                Debug.Log($"PanelBinder: Showing panel (cached). panelRoot={(_pressBinding.panelRoot!=null? _pressBinding.panelRoot.name : "<null>")}, targetObject={(_pressBinding.targetObject!=null? _pressBinding.targetObject.name : "<null>")}");
                Show(_pressBinding);
            }
            // The cache is never cleared here, only on the next press. A click that hits nothing
            // bound at press time falls through to a fresh raycast.
            return;
        }

        Ray ray = raycastCamera.ScreenPointToRay(screenPos);
        if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, interactableLayers.value, QueryTriggerInteraction.Collide))
        {
            var hitCol = hit.collider;
            Debug.Log($"PanelBinder: Raycast hit collider='{hitCol.name}', gameObject='{hitCol.gameObject.name}', transform='{hitCol.transform.name}', layer={hitCol.gameObject.layer}, isTrigger={hitCol.isTrigger}, point={hit.point}, distance={hit.distance}");

            var b = ResolveBindingFromHit(hit.collider.transform);
            if (b != null)
            {
                if (b != _current)
                {
                    HideCurrent();
                    Debug.Log($"PanelBinder: Showing panel for binding. panelRoot={(b.panelRoot!=null? b.panelRoot.name : "<null>")}, targetObject={(b.targetObject!=null? b.targetObject.name : "<null>")}");
                    Show(b);
                }
            }
            else
            {
                // If ray hits something else, hide current panel
                Debug.Log("PanelBinder: Raycast hit has no panel binding. Hiding current panel if any.");
                // A click on an unbound collider, or on empty space, closes the open panel.
                HideCurrent();
            }
        }
        else
        {
            Debug.Log("PanelBinder: Raycast hit nothing. Hiding current if any.");
            HideCurrent();
        }
    }

    // Resolve a binding from a hit transform by returning binding registered for this
    // transform (we registered many child transforms at Awake, so this will match children too).
    private Binding ResolveBindingFromHit(Transform hit)
    {
        if (hit == null) return null;

        // Walk up the hierarchy looking for a matching binding. This makes hits on
        // decorations, model parts, or any child collider resolve to the parent's binding
        Transform t = hit;
        // Walks up through the parents, so colliders parented under a target after Awake still
        // resolve to it.
        while (t != null)
        {
            if (_targetLookup.TryGetValue(t, out var b))
                return b;
            t = t.parent;
        }

        return null;
    }

    private void Show(Binding b)
    {
        if (b == null) return;

        if (b.panelRoot != null)
        {
            try
            {
                b.panelRoot.SetActive(true);
            }
            catch { }
        }

        // _current is set even when panelRoot is null. Panel-less door bindings still count as the
        // current selection.
        _current = b;
    }

    private void HideCurrent()
    {
        if (_current != null && _current.panelRoot != null)
        {
            try { _current.panelRoot.SetActive(false); } catch { }
        }
        _current = null;
    }

    // Track active PanelBinder instances so other scripts can query registered targets
    private static readonly List<PanelBinder> s_instances = new List<PanelBinder>();

    // Public static helper: returns true if any active PanelBinder has a binding
    // that maps to the given transform (or a parent of it).
    public static bool HasBindingForTransform(Transform t)
    {
        if (t == null) return false;
        // Only enabled-or-not instances registered in Awake are checked. Removal happens in
        // OnDestroy, so disabled binders still answer.
        for (int i = 0; i < s_instances.Count; i++)
        {
            var pb = s_instances[i];
            if (pb == null) continue;
            if (pb.HasBindingInstance(t)) return true;
        }
        return false;
    }

    // Instance-level check used by static helper
    private bool HasBindingInstance(Transform t)
    {
        return ResolveBindingFromHit(t) != null;
    }
}
