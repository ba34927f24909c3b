/*
 * Sets the attached camera's normalized viewport rect from the chosen mode: whole screen, upper
 * half or customRect. Apply runs on enable and after inspector edits, so changes show at once,
 * also outside play mode unless applyInEditMode is off.
 */
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(Camera))]
public class TopHalfCameraViewport : MonoBehaviour
{
    public enum ViewportMode { FullScreen, TopHalf, Custom }

    [Tooltip("Welcher Viewport-Modus soll angewendet werden? Standard: FullScreen (ganzer Bildschirm)")]
    public ViewportMode mode = ViewportMode.FullScreen;

    [Tooltip("Wenn deaktiviert, wird das Rect nur im Playmode gesetzt.")]
    public bool applyInEditMode = true;

    [Tooltip("Eigener Rect für Custom-Modus (x,y,width,height)")]
    public Rect customRect = new Rect(0f, 0f, 1f, 1f);

    private void OnEnable()
    {
        Apply();
    }

    private void OnValidate()
    {
        Apply();
    }

    public void Apply()
    {
        if (!Application.isPlaying && !applyInEditMode) return;
        var cam = GetComponent<Camera>();
        switch (mode)
        {
            case ViewportMode.FullScreen:
                cam.rect = new Rect(0f, 0f, 1f, 1f);
                break;
            case ViewportMode.TopHalf:
                // Viewport rects are normalized with the origin at the bottom left, so y 0.5 with
                // height 0.5 covers the upper half.
                cam.rect = new Rect(0f, 0.5f, 1f, 0.5f);
                break;
            case ViewportMode.Custom:
                cam.rect = customRect;
                break;
        }
    }
}
