/*
 * Relays trigger events from its EventSource publishers and raises OnTriggerRecieved with the
 * sender after a delay.
 */
using System;
using System.Collections;
using System.Timers;
using UnityEngine;

public class LevelControl : MonoBehaviour
{
    public EventSource[] triggerPublishers;

    public event Action<GameObject> OnTriggerRecieved;

    void Start()
    {
        Array.ForEach(triggerPublishers, triggerPublisher =>
                {
                    triggerPublisher.OnEventTriggered += OnTriggerPublished;

                });
    }

    public void ReactivateTriggerPublishers()
    {
        Array.ForEach(triggerPublishers, triggerPublisher =>
                {
                    triggerPublisher.OnEventTriggered += OnTriggerPublished;

                });

    }

    void OnTriggerPublished( GameObject sender )
    {
        StartCoroutine (Trigger (sender));
    }

    /// <summary>
    /// Waits HACK_PROGRESS_DURATION plus CAMERA_MOVE_DURATION before raising the event. The null
    /// check skips raising it when nothing is subscribed.
    /// </summary>
    IEnumerator Trigger(GameObject sender)
    {
        yield return new WaitForSeconds (Constants.HACK_PROGRESS_DURATION + Constants.CAMERA_MOVE_DURATION);
        if (OnTriggerRecieved != null)
            OnTriggerRecieved(sender);
    }
    /// <summary>
    /// Unsubscribes from every publisher in the current array so they stop calling into this
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        Array.ForEach(triggerPublishers, triggerPublisher =>
                {
                    triggerPublisher.OnEventTriggered -= OnTriggerPublished;

                });
    }
}
