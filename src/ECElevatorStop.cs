/*
 * Serializable stop record with a position, door objects, lock trigger names and an affected
 * object.
 */
using System;
using UnityEngine;

[Serializable]
public class ECElevatorStop
{
    public Vector3 stopPosition;

    public GameObject[] doorsList;

    public string[] lockTriggerList;

    public GameObject effectedObj;
}
