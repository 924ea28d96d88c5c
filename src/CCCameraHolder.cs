using UnityEngine;

/// <summary>
/// Sits on the shootable body of a CC camera and points at the camera's controller.
/// </summary>
public class CCCameraHolder : MonoBehaviour
{
    public CCCameraController targetCameraController;
}
