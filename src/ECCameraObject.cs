/*
 * Serializable record of a camera's position, its vision and moving objects, facing and hack
 * indexes.
 */
using System;
using UnityEngine;

[Serializable]
public class ECCameraObject
{
    public Vector3 cameraPosition;

    public GameObject CameraVision;

    public GameObject movingCamera;

    public bool isLeftFacing;

    public int[] hackSourceIndexes;
}
