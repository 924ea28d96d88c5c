/*
 * Links publisher objects to the level objects they unlock and plays a camera tour over those
 * objects when a publisher fires. AddEventTrigger builds one entry per publisher, locks each
 * receiver by enabling its event sources, and subscribes to a SecurityRoom publisher's event.
 * OnTriggerPublished then hands that entry's receivers to a camera chain. The chain's state lives
 * in camToMoveIndex, currentUnlockedObjects and camDefaultPos, which MoveCamToUnlockedObjPosition
 * and OnCameMoveAnimStart share across callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TriggersController : MonoBehaviour
{
	/// <summary>
	/// Each entry has two keys. "triggerPublisher" holds the source object and "triggerReceivers"
	/// holds the objects it unlocks.
	/// </summary>
	public List<Dictionary<String, List<GameObject>>> eventTriggers;
    /// <summary>
    /// This is the camera position captured when a tour starts, and the camera returns to it when
    /// the tour ends.
    /// </summary>
    private Vector3 camDefaultPos = new Vector3(0, 0, 0);
    private TimeManager timeManager;
    /// <summary>
    /// This counts the receivers the camera has been sent to so far in the current tour.
    /// </summary>
    private int camToMoveIndex;
    private List<GameObject> currentUnlockedObjects;

    public event Action<GameObject> OnTriggerRecieved;
    public event Action<GameObject> OnHackCompleted;
    public event Action<GameObject> OnHackStart;

    void Awake()
	{
		eventTriggers = new List<Dictionary<String, List<GameObject>>>();
	}

    void Start()
    {
        timeManager = LevelManager.Instance.timeManager;
    }

	void OnTriggerPublished(GameObject sender)
	{
        //Send global event
        Debug.Log("OnTriggerPublished");
        if (OnTriggerRecieved != null)
        {
            OnTriggerRecieved(sender);
        }

        // With entries made only by AddEventTrigger, at most one entry matches a sender.
        foreach (var entry in eventTriggers)
		{
			if(entry["triggerPublisher"].Contains(sender))
			{
                PerformCameraMovementAndUnlockObjects(entry["triggerReceivers"]);
			}
		}
	}

    void PerformCameraMovementAndUnlockObjects(List<GameObject> objects)
    {
        CameraController cc = FindObjectOfType<CameraController>();
        // The position is captured before any move, so the final reset brings the camera back to
        // where it was.
        camDefaultPos = cc.transform.position;

        // Resetting the index and list here restarts the tour from the first receiver.
        camToMoveIndex = 0;
        currentUnlockedObjects = null;
        currentUnlockedObjects = objects;
        MoveCamToUnlockedObjPosition();

        for (var i = 0; i < objects.Count; i++)
        {
            GameObject gameObj = objects[i];
            if (gameObj.GetComponent<CCCameraController>())
            {
                gameObj.GetComponent<CCCameraController>().disableTimerForCamera();
            }
        }
    }

	public void AddEventTrigger(GameObject sourceObject, GameObject unlockObject)
	{
		bool isEventTriggerNew = true;
		// Any existing entry for this source makes the trigger not new, so each publisher keeps a
		// single entry.
		foreach (var entry in eventTriggers)
		{
            if (entry["triggerPublisher"].Contains(sourceObject))
			{
                isEventTriggerNew = false;
			}
		}

		if(isEventTriggerNew)
		{
			var entry = new Dictionary<string, List<GameObject>>();
            var publishers = new List<GameObject>();
            publishers.Add(sourceObject);
            var receivers = new List<GameObject>();
            receivers.Add(unlockObject);

            //First lock the the object for the event
            LockLeveObject(unlockObject);

			entry.Add("triggerPublisher", publishers);
            entry.Add("triggerReceivers", receivers);
            eventTriggers.Add(entry);

            //Check if source object for Event is a security room then subscribe to its event with OnTriggerPublished
            if (sourceObject.GetComponent<SecurityRoom>() != null)
            {
            	sourceObject.GetComponent<SecurityRoom>().OnTriggerPublished += OnTriggerPublished;
            }
		}
        else
        {
            foreach (var entry in eventTriggers)
            {
                // A receiver already in the list is skipped, so it is neither added nor locked
                // again.
                if (entry["triggerPublisher"].Contains(sourceObject) && !entry["triggerReceivers"].Contains(unlockObject))
                {
                    entry["triggerReceivers"].Add(unlockObject);
                    LockLeveObject(unlockObject);
                }
            }
        }
	}

    void LockLeveObject(GameObject obj)
    {
        // The object must have children with these exact names holding an EventSource, or the
        // lookup throws.
        if (obj.GetComponent<TwoPanelDoor>())
        {
            obj.transform.Find("EventSourceLeft").GetComponent<EventSource>().EnabledTrigger();
            obj.transform.Find("EventSourceRight").GetComponent<EventSource>().EnabledTrigger();
        }

        if(obj.GetComponent<SecurityRoom>())
        {
            obj.transform.Find("SecurityRoomEventSource").GetComponent<EventSource>().EnabledTrigger();
        }
    }

    void UnlockLevelObjectForReceiver(GameObject obj)
    {
        
    }

	void RemoveTrigger(GameObject sourceObject)
	{
		Dictionary<String, List<GameObject>> removeThis = null;

		// When several entries match, the last one found is removed.
		foreach (var entry in eventTriggers)
		{
			if (entry["triggerPublisher"].Contains(sourceObject))
			{
                removeThis = entry;
			}
		}

		if(removeThis != null && eventTriggers.Contains(removeThis))
		{
			eventTriggers.Remove(removeThis);
		}
	}

	void OnCameMoveAnimStart()
	{
        // The index was advanced right after GoToPosition, so index minus one names the object the
        // camera was just sent to. This only holds if the callback runs after that increment.
        if(currentUnlockedObjects[camToMoveIndex-1].GetComponent<TwoPanelDoor>())
        {
            Array.ForEach(currentUnlockedObjects[camToMoveIndex-1].GetComponent<TwoPanelDoor>().eventSources, source => {
                // Each door event source is disabled after a 0.25 second timer.
                timeManager.AddTimer(0.25f, source.DisableTrigger, gameObject, TIMER_TYPE.Normal);
            });
        }
        if (OnHackCompleted != null)
        {
            if (currentUnlockedObjects[camToMoveIndex - 1].GetComponent<CCCameraController>())
            {
                currentUnlockedObjects[camToMoveIndex - 1].GetComponent<CCCameraController>().hackCompleted();
            }
        }
        else
        {
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_tap_computer"); 
        }
    }

    void MoveCamToUnlockedObjPosition()
    {
        if(currentUnlockedObjects != null && currentUnlockedObjects.Count > 0 && camToMoveIndex < currentUnlockedObjects.Count)
        {
            CameraController cc = FindObjectOfType<CameraController>();
            // The method passes itself as the completion callback, so each finished move starts
            // the next. For two receivers, the index goes 0, 1, 2, and then the else branch resets
            // the camera.
            cc.GoToPosition(currentUnlockedObjects[camToMoveIndex].transform.position, OnCameMoveAnimStart, MoveCamToUnlockedObjPosition);
        
            camToMoveIndex += 1;
        }
        else
        {
            CameraController cc = FindObjectOfType<CameraController>();
            cc.resetCameraToDefaultPosition(camDefaultPos);
        }
    }

    public GameObject GetTriggerPublisherForReceiver(GameObject reciever)
    {
        Dictionary<String, List<GameObject>> matchedEntry = null;

        // No break is used, so the last matching entry wins. Null is returned when no entry lists
        // the receiver.
        foreach (var entry in eventTriggers)
        {
            if (entry["triggerReceivers"].Contains(reciever))
            {
                matchedEntry = entry;
            }
        }

        if (matchedEntry != null)
        {
            // Entries made by AddEventTrigger hold exactly one publisher, so index zero is that
            // source.
            return matchedEntry["triggerPublisher"][0];
        }

        return null;
    }

}
