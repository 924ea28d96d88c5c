/*
 * Serializable ladder record with a position, stop positions and top and base colliders.
 */
using System;
using UnityEngine;

[Serializable]
public class ECLadderObject
{
    public Vector3 ladderPosition;

    public Vector3[] LadderStopList;

    public BoxCollider2D[] ladderTopBaseboxColliderList;
}
