using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PortraitAndTopHalfSetup : MonoBehaviour
{
    [Tooltip("Nur für Standalone nützlich. Auf Mobile wird die nat. Auflösung verwendet.")]
    public bool setStandaloneResolution = true;

    [Header("Viewport")]
    [Tooltip("Wenn aktiviert, rendert die Kamera nur die obere Bildschirmhälfte (wie vorher). Standard: aus - volle Ansicht behalten.")]
    public bool setTopHalfViewport = false;

    /// <summary>
    /// Everything here runs once in Awake. Later changes in the inspector have no effect until the
    /// object is reloaded.
    /// </summary>
    void Awake()
    {
        // Lock orientation to Portrait
        Screen.orientation = ScreenOrientation.Portrait;

        // Set a default resolution (optional)
        if (setStandaloneResolution)
        {
            // Fixed at 1080x1920 in windowed mode, whatever the monitor size. On mobile platforms
            // Unity ignores this.
            Screen.SetResolution(1080, 1920, FullScreenMode.Windowed);
        }

        // If you actually want to restrict rendering to top half, enable via inspector.
        var cam = GetComponent<Camera>();
        if (setTopHalfViewport)
        {
            // The viewport is the top half: y starts at 0.5 and the height is 0.5, in normalized
            // screen units.
            cam.rect = new Rect(0f, 0.5f, 1f, 0.5f);
        }
        // Otherwise leave cam.rect as is (full screen portrait).
    }
}
