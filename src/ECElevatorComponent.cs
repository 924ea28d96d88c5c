/*
 * Serializable group of an elevator box, a staircase flag, a list of ElevatorStop components and
 * two sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ECElevatorComponent
{
    public GameObject elevatorBox;

    public bool isStairCase;

    public List<ElevatorStop> elevatorStops;

    public Sprite activatedSprite;

    public Sprite deactivatedSprite;
}
