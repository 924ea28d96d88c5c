/*
 * Serializable security system record: position, scale transform, affected objects, animation,
 * trigger name, hack image and progress bar placement, an intel flag, a level-finish flag and
 * receivers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ECSecuritySystemObject
{
    public Vector3 position;

    public Transform scaleTransform;

    public GameObject[] effectedObjects;

    public GameObject mainSystemAnimation;

    public string triggerName;

    public Vector3 hackImagePosition;

    public Vector3 hackImageScale;

    public Vector3 progressBarPosition;

    public bool hasIntel;

    public bool isLevelFinishedTrigger;

    public List<GameObject> triggerReceivers;
}
