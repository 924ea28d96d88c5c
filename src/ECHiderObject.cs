/*
 * Serializable record that holds only a position vector and a scale vector.
 */
using System;
using UnityEngine;

[Serializable]
public class ECHiderObject
{
    public Vector3 hiderPosition;

    public Vector3 hiderScaleVector;
}
