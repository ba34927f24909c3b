using UnityEngine;

/// <summary>
/// Empty marker component; has no behaviour of its own.
/// </summary>
public class InteractableClick : MonoBehaviour
{
}
