/*
 * Serializable elevator record with a position, a box, a staircase flag, ECElevatorStop entries
 * and two sprites.
 */
using System;
using UnityEngine;

[Serializable]
public class ECElevatorObject
{
    public Vector3 ElevatorPosition;

    public GameObject elevatorBox;

    public bool isStairCase;

    public ECElevatorStop[] elevatorStopList;

    public Sprite activatedSprite;

    public Sprite deactivatedSprite;
}
