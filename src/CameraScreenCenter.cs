/*
 * Moves the camera's projection off-axis so points on its view axis appear at the normalized
 * screen position focusNormalized, in edit mode as well as play. Apply rebuilds the matrix and
 * caches screen size and focus. Update reapplies only when one of those has changed, and disabling
 * restores the default projection.
 */
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(Camera))]
public class CameraScreenCenter : MonoBehaviour
{
    [Tooltip("Zielpunkt im Screen-Raum (0..1). (0.5,0.75) = Mitte oben-hälfte")]
    public Vector2 focusNormalized = new Vector2(0.5f, 0.75f);

    private Camera cam;
    private int lastW;
    private int lastH;
    private Vector2 lastFocus = Vector2.zero;

    void OnEnable()
    {
        cam = GetComponent<Camera>();
        Apply();
    }

    void OnDisable()
    {
        ResetProjection();
    }

    void OnValidate()
    {
        if (cam == null)
            cam = GetComponent<Camera>();
        Apply();
    }

    void Update()
    {
        if (cam == null)
            cam = GetComponent<Camera>();
        if (Screen.width != lastW || Screen.height != lastH || lastFocus != focusNormalized)
            Apply();
    }

    void Apply()
    {
        if (cam == null)
            return;

        // Resetting first rebuilds the matrix from the current field of view and aspect, so a
        // resize is picked up and earlier shifts are replaced, not added to.
        cam.ResetProjectionMatrix();

        // Maps 0..1 screen position to a clip-space shift; focus (0.5, 0.75) gives shiftX 0 and
        // shiftY -0.5, as a point on the view axis is drawn at minus the shift.
        float shiftX = (0.5f - focusNormalized.x) * 2f;
        float shiftY = (0.5f - focusNormalized.y) * 2f;

        var m = cam.projectionMatrix;
        m[0, 2] = shiftX;
        m[1, 2] = shiftY;
        cam.projectionMatrix = m;

        lastW = Screen.width;
        lastH = Screen.height;
        lastFocus = focusNormalized;
    }

    void ResetProjection()
    {
        if (cam == null)
            cam = GetComponent<Camera>();
        if (cam != null)
            cam.ResetProjectionMatrix();
    }
}
