/*
 * Holds CCCameraController references in a list created empty in Awake and hidden from the
 * Inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraObjectsController : MonoBehaviour
{
    [HideInInspector]
    public List<CCCameraController> camerasList;
    // Use this for initialization
    void Awake()
    {
        camerasList = new List<CCCameraController>();
    }
}
