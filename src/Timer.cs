/*
 * Holds one countdown. UpdateTime adds elapsed seconds to the current time and, once the total is
 * reached, invokes the callback a single time and clears it, so later updates only keep counting.
 */
using UnityEngine;

public class Timer
{
    #region GETTERS SETTERS
    private float totalTime;
    public float TotalTime
    {
        get
        {
            return totalTime;
        }

        set
        {
            totalTime = value;
        }
    }

    private float currentTime;
    public float CrrentTime
    {
        get
        {
            return currentTime;
        }

        set
        {
            currentTime = value;
        }
    }

    private bool isPaused;
    public bool IsPaused
    {
        get
        {
            return isPaused;
        }

        set
        {
            isPaused = value;
        }
    }

    private TIMER_TYPE timerType;
    public TIMER_TYPE TimerType
    {
        get
        {
            return timerType;
        }
        set
        {
            timerType = value;
        }
    }
    #endregion

    public OnCompletion callBack = null;
    public GameObject parent;

    public void SetData(TIMER_TYPE type, OnCompletion _callBack, float _totalTime, GameObject parentObject, bool _isPaused = false)
    {
        TimerType = type;
        callBack = _callBack;
        TotalTime = _totalTime;
        IsPaused = _isPaused;
        // Reusing a timer through SetData restarts its count from zero.
        CrrentTime = 0f;

        parent = parentObject;
    }

    public void UpdateTime(float duration)
    {
        CrrentTime += duration;

        // The check is inclusive: with a total of 1.0, updates of 0.5 and 0.5 reach exactly 1.0
        // and fire.
        if (CrrentTime >= TotalTime)
        {
            if (callBack != null)
            {
                callBack();
                callBack = null;
            }
        }
    }
}
