/*
 * Records gameplay events into time-stamped slots and later plays them back against the game
 * clock. In record mode, saveSlots stamps each event with the seconds since Init and hands it to
 * TimeSlotsDataController, which groups events that share a rounded time. In playback mode, Update
 * compares Time.time with nextSlotStartTime and calls setNextSlotData, which applies the slot at
 * nextIndex, advances the index and schedules the next slot from the recorded time gap. Init must
 * run after playReplay is set, since it picks the mode from that flag. Pause and resume keep the
 * remaining gap so that playback continues where it stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class ReplayManager : MonoBehaviour
{
    public TimeSlotsDataController timeSlotDataController;
    public List<string> weaponsList;

    public bool playReplay;
    public bool recordReplay;
    public bool isPuased;
    public bool isTrajectroyReversed;

    //replay handler
    bool allowProcessState;
    /// <summary>
    /// Index of the next slot to play; the slot now in effect is nextIndex - 1, which
    /// GetCurrentSlot and GetCurrentSlotPlayerData rely on.
    /// </summary>
    public int nextIndex;
    public int userIntel;
    [SerializeField] float replaySpeed;
    /// <summary>
    /// Absolute Time.time at which the next slot fires; -1 marks that no slot follows, and Update
    /// ignores any value that is not above zero.
    /// </summary>
    float nextSlotStartTime;
    float currentTime;
    /// <summary>
    /// Gap still left before the next slot at the moment of pausing, reapplied on resume.
    /// </summary>
    float slotsRemainingTime;
    float replayStartTime;
    TimeSlot currentTimeSlot;

    //record handler
    public delegate void PauseAction(bool isPaused);
    public event PauseAction OnReplayPaused;

    // Camera Zoom
    [SerializeField] float camZoomReplaySpeed = .5f;
    Vector3 cameraStartPosition;
    float timeCheck = 0.1f;

    public ReplayManager()
    {
        timeSlotDataController = new TimeSlotsDataController();
    }

    public void Init()
    {
        if (playReplay)
        {
            nextIndex = 0;
            allowProcessState = true;
            recordReplay = false;
            replaySpeed = 1f;
            // Applies slot 0 immediately and schedules slot 1 relative to it.
            setNextSlotData();
            LevelManager.Instance.mainDriver.replayPanelButtonObject.SetActive(true);
        }
        else
        {
            replayStartTime = Time.time;
            allowProcessState = false;
            recordReplay = true;
            isPuased = false;
            timeSlotDataController.allTimeSlots.Clear();
            weaponsList = new List<string>();
        }
    }

    void Update()
    {
        if(allowProcessState && !isPuased)
        {
            currentTime = Time.time;
            if (nextSlotStartTime > 0 && currentTime >= nextSlotStartTime)
            {
                setNextSlotData();
            }
         }
    }

    void setNextSlotData()
    {
        if (timeSlotDataController.allTimeSlots.Count > nextIndex)
        {
            currentTimeSlot = timeSlotDataController.allTimeSlots[nextIndex];
            currentTime = Time.time;

            if (timeSlotDataController.allTimeSlots.Count > nextIndex + 1)
            {
                // Example: current slot recorded at 2.0s, next at 2.5s and Time.time at 10 gives a
                // start of 10.5, so recorded gaps replay in game time scaled by Time.timeScale.
                nextSlotStartTime = timeSlotDataController.allTimeSlots[nextIndex + 1].time - currentTimeSlot.time + Time.time;
            }
            else 
            {
                nextSlotStartTime = -1;
            }
            // Incremented before ProcesSlot, so handlers running during processing already see
            // nextIndex pointing past this slot.
            nextIndex++;
            timeSlotDataController.ProcesSlot(currentTimeSlot);
        }
    }
    
    public void saveSlots(System.Object data)
    {
        if (!playReplay && recordReplay && !isPuased)
        {
            float slotTime = Time.time - replayStartTime;
            timeSlotDataController.SaveSlot(data, slotTime);
        }
    }

    public TimeSlot GetCurrentSlot()
    {
        int index = nextIndex - 1;
        return timeSlotDataController.allTimeSlots[index];
    }

    public PlayerData GetCurrentSlotPlayerData()
    {
        int index = nextIndex - 1;
        return timeSlotDataController.getSlotPlayerData(index);
    }

    public TimeSlot GetNextPlayerMovementSlotData()
    {
        return timeSlotDataController.getPlayerMovementSlotData(nextIndex);
    }

    public TimeSlot GetNextEnemyMovementSlotData(long enemyIndex, int slotCounter = 0)
    {
        return timeSlotDataController.getEnemyMovementSlotData(nextIndex + slotCounter, enemyIndex);
    }

    public float getNextSlotTimeDiff()
    {
        if(timeSlotDataController.allTimeSlots.Count > nextIndex)
        {
            // Recorded gap between the slot at nextIndex and the current slot, or -1 when no slot
            // remains.
            return timeSlotDataController.allTimeSlots[nextIndex].time - currentTimeSlot.time;
        }
        else
        {
            return -1;
        }
    }

    public float GetSpecificSlotTimeDiff(int index)
    {
        if (timeSlotDataController.allTimeSlots.Count > index)
        {
            return timeSlotDataController.allTimeSlots[index].time - currentTimeSlot.time;
        }
        else
        {
            return -1;
        }
    }

    public void PauseReplay()
    {
        isPuased = true;
        LevelManager.Instance.timeManager.Pause();
        // Stored so ResumeReplay can rebuild the deadline; for example, a deadline of 12.0 paused
        // at 11.7 keeps 0.3 seconds.
        slotsRemainingTime = nextSlotStartTime - currentTime;

        if (OnReplayPaused != null)
        {
            OnReplayPaused(isPuased);
        }
    }

    public void ResumeReplay()
    {
        currentTime = Time.time;
        if (timeSlotDataController.allTimeSlots.Count > nextIndex)
        {
            // Reschedules only when a slot is left; otherwise nextSlotStartTime keeps its value.
            nextSlotStartTime = slotsRemainingTime + Time.time;
        }
        isPuased = false;
        LevelManager.Instance.timeManager.Resume();

        if (OnReplayPaused != null)
        {
            OnReplayPaused(isPuased);
        }
    }

    public float chnageReplaySpeed()
    {
        if (GameConstants.REPLAY_FASTFORWARD)
        {
            // Cycles 1, 2, 3, then back to 1, applied through Time.timeScale.
            replaySpeed += 1;

            if (replaySpeed > 3)
            {
                replaySpeed = 1;
            }

            Time.timeScale = replaySpeed;
        }

        return replaySpeed;
    }

    public void setCameraZoomLevel(bool isZoomIn, bool doZoom = true)
    {
        if(isZoomIn)
        {
            if (doZoom)
            {
                // Remembered so that zooming out returns the camera to where it was.
                cameraStartPosition = LevelManager.Instance.cameraController.GetCameraPosition();

                Vector3 newLocation = LevelManager.Instance.playerController.transform.position;
                newLocation.z = -20;

                LevelManager.Instance.cameraController.SetMaxZoomDistance(newLocation, null);
            }

            // Slows time while zoomed in; zooming out restores the chosen replaySpeed.
            Time.timeScale = camZoomReplaySpeed;
        }
        else
        {
            if (doZoom)
            {
                LevelManager.Instance.cameraController.SetMaxZoomDistance(cameraStartPosition, null);
            }

            Time.timeScale = replaySpeed;
        }
    }

    public void resetReplay()
    {
        nextIndex = -1;
        allowProcessState = false;
        recordReplay = false;
        allowProcessState = false;
        playReplay = false;
        isPuased = false;
    }
}
