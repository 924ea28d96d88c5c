/*
 * Serializable link from one publisher GameObject to a list of receiver GameObjects; Start and
 * Update have empty bodies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ECTrigger
{
    public GameObject TriggerPublisher;

    public List<GameObject> TriggerReceivers;

    private void Start()
    {
    }

    private void Update()
    {
    }
}
