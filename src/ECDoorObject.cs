/*
 * Serializable record for a door: its panels, position, trigger names, lock side, hack indexes,
 * indicator, affected object, collider and tutorial flag.
 */
using System;
using UnityEngine;

[Serializable]
public class ECDoorObject
{
    public GameObject[] DoorPanelList;

    public Vector3 DoorPosition;

    public string[] DoorTriggerList;

    public bool lockOnLeftSide;

    public int[] hackSourceIndexes;

    public GameObject doorIndicator;

    public GameObject effectedObject;

    public BoxCollider2D doorCollider;

    public bool CanInteractableIntutorial = false;
}
