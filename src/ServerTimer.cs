/*
 * Keeps a server-aligned clock in Unix seconds. Once ServerStartupTime is set, Update adds frame
 * time to a seconds counter, and TimeStamp adds the counter's whole seconds to that base.
 * OnCurrentTime is raised each time a whole second passes. Until a nonzero base is set, both
 * timestamps fall back to the device clock, and Instance finds or attaches the component on the
 * GameManager object.
 */
using UnityEngine;
using System;

public class ServerTimer : MonoBehaviour
{
    static ServerTimer instance;

    public Action<long> OnCurrentTime;

    private long mServerStartupTime;

    private float mSecondsCounter;

    private float prevCounter;

    private bool timerTrigger;
    //=========================
    //GETTERS SETTERS
    //=========================

    public static ServerTimer Instance
    {
        get
        {
            // Looks up the object named "GameManager" on first use and reuses its ServerTimer,
            // adding one if it has none.
            if (instance == null)
            {
                GameObject obj = GameObject.Find("GameManager");
                instance = obj.transform.GetComponent<ServerTimer>();
                if (instance == null)
                {
                    instance = obj.AddComponent<ServerTimer>();
                }
            }
            return instance;
        }
    }

    #region MONO_LIFECYCLE
    //==========================
    //MONO LIFE CYCLE
    //==========================
    void Update()
    {
        if (timerTrigger)
        {
            prevCounter = mSecondsCounter;
            mSecondsCounter += Time.deltaTime;
            // Fires only when the integer part changes: 2.97 plus 0.05 gives 3.02, so listeners
            // get startup + 3, and a frame longer than a second still fires only once.
            if (((int)mSecondsCounter) != ((int)prevCounter))
            {
                if (OnCurrentTime != null)
                {
                    OnCurrentTime(TimeStamp);
                }
            }
        }
    }
    public long ServerStartupTime
    {
        get
        {
            return mServerStartupTime;
        }
        set
        {
            mServerStartupTime = value;
            // Resetting the counter measures elapsed seconds from the moment the base is set, and
            // the trigger lets Update start counting.
            mSecondsCounter = 0;
            timerTrigger = true;
        }
    }

    public long TimeStamp
    {
        get
        {
            if (mServerStartupTime == 0)
            {
                return LocalTimeStamp;
            }
            else
            {
                return mServerStartupTime + (int)mSecondsCounter;
            }
        }
    }

    public long ServerTimeStamp
    {
        get
        {
            if (mServerStartupTime == 0)
            {
                return LocalTimeStamp;
            }
            else
            {
                return mServerStartupTime + (int)mSecondsCounter;
            }
        }
    }


    public long LocalTimeStamp
    {
        get
        {
            DateTime reference_time;
            DateTime time_1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Both sides are in local time, so the zone offset cancels and the result is seconds
            // since the epoch, with fractions dropped by the int cast.
            reference_time = time_1970.ToLocalTime();
            TimeSpan spanTime = DateTime.Now.ToLocalTime() - reference_time;
            return (int)spanTime.TotalSeconds;
       }
    }
    #endregion
}
