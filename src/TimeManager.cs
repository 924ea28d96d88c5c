/*
 * Runs callback timers for the game. AddTimer wraps a duration and a callback in a Timer, and
 * while the manager is not paused, Update feeds the timers elapsed time in chunks of at least
 * timeChunk seconds. Timers can be removed by callback or by owning GameObject, paused one at a
 * time, and are all dropped when a scene load starts. After the application is suspended, the
 * server-time gap is added on resume so the timers catch up.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TimeManager : MonoBehaviour
{
    #region Private Properties

    private List<Timer> timerList;

    private float tick;

    private float gameTimer;

    private Timer timerCache;

    private List<Timer> characterTimersList_Cache;

    private Timer _timer_RemoveTimer_Cache = null;

    private Timer _timer_Cache = null;

    private long pauseTimer = -1;
    #endregion

    public float timeChunk = 0.1f;

    #region Events

    public event Action OnPause;

    public event Action OnResume;

    #endregion

    public bool IsPaused { get; private set; }

	public TimeManager ()
	{
		// The list is created in the constructor, so AddTimer works before Start, but the
		// per-character cache used by RemoveAllTimers exists only once Start has run.
		timerList = new List<Timer>();
	}
    #region Base Methods
    public void Start()
    {
        GameManager.Instance.sceneSwitcher.OnLoadStarted += SceneSwitched;
        timerCache = null;
        characterTimersList_Cache = new List<Timer>();
    }

    public void Pause()
    {
        // Events are raised only on a real state change, so repeated Pause or Resume calls do
        // nothing.
        if (IsPaused)
        {
            return;
        }

        IsPaused = true;

        if (OnPause != null)
        {
            OnPause();
        }
    }

    private void SceneSwitched(string sceneName)
    {
        Debug.Log(">>>>>>>>>>>>> "+timerList.Count);
        // Drops every timer without invoking any callback when a scene load starts.
        timerList.Clear();
    }
    

    public void Resume()
    {
        if (!IsPaused)
        {
            return;
        }

        IsPaused = false;

        if (OnResume != null)
        {
            OnResume();
        }
    }

    public void AddTimer(float timeDuration, OnCompletion callback = null, GameObject parent = null, TIMER_TYPE timerType = TIMER_TYPE.Normal)
    {
        Timer timer = new Timer();
        timer.SetData(timerType, callback, timeDuration, parent);
        // A timer stays in the list after it fires, with its callback cleared, until it is removed
        // or a scene load clears the list.
        timerList.Add(timer);
    }

    public void RemoveTimer(OnCompletion callback)
    {
        for (int i = 0; i < timerList.Count; i++)
        {
            _timer_RemoveTimer_Cache = timerList[i];

            if (_timer_RemoveTimer_Cache.callBack == callback)
            {
                _timer_RemoveTimer_Cache.callBack = null;
                timerList.Remove(_timer_RemoveTimer_Cache);
                // Stepping back keeps the element that shifts into this slot from being skipped,
                // and every timer with an equal delegate is removed, not only the first.
                i--;
            }
        }

        _timer_RemoveTimer_Cache = null;
    }

    public void RemoveAllTimers(GameObject character)
    {
        if (timerList.Count > 0)
        {
            // Matches are collected first and removed in a second pass, so the list is not changed
            // while it is scanned; their callbacks are nulled so a held reference cannot fire.
            for (int i = 0; i < timerList.Count; i++)
            {
                _timer_Cache = timerList[i];

                if (_timer_Cache != null && character == _timer_Cache.parent)
                {
                    characterTimersList_Cache.Add(_timer_Cache);
                }
            }

            _timer_Cache = null;

            for (int i = 0; i < characterTimersList_Cache.Count; i++)
            {
                _timer_Cache = characterTimersList_Cache[i];
                _timer_Cache.callBack = null;
                timerList.Remove(_timer_Cache);
            }

            _timer_Cache = null;

            characterTimersList_Cache.Clear();
        }
    }

    public void PauseTimerForIndex(OnCompletion callback)
    {
        // Pauses the first timer whose callback matches. Find returns null when there is no match,
        // and nothing is paused then.
        Timer time = timerList.Find(delegate (Timer item) { return item.callBack == callback; });
        if (time != null) time.IsPaused = true;
    }

    public void ResumeTimerForIndex(OnCompletion callback)
    {
        // As with PauseTimerForIndex, only the first timer with a matching callback is affected.
        Timer time = timerList.Find(delegate (Timer item) { return item.callBack == callback; });
        if (time != null) time.IsPaused = false;
    }

    void Update()
    {
        if (IsPaused)
        {
            return;
        }

        if (timerList.Count > 0)
        {
            tick += Time.deltaTime;

            // Time is batched: with 0.04 s frames, tick reaches 0.12 on the third frame, every
            // unpaused timer advances by 0.12 at once, and tick resets.
            if (tick >= timeChunk)
            {
                for (int i = 0; i < timerList.Count; i++)
                {
                    timerCache = timerList[i];

                    if (!timerCache.IsPaused)
                    {
                        timerCache.UpdateTime(this.tick);
                    }
                }

                tick = 0;
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (timerList != null)
        {
            if (timerList.Count > 0)
            {
                if (pauseStatus)
                {
                    // Records server time at suspension. On resume the seconds away are added to
                    // tick: paused at 1000 and resumed at 1030 adds 30, so the next chunk
                    // completes timers with up to about 30 s left. -1 means no pause is pending.
                    pauseTimer = ServerTimer.Instance.ServerTimeStamp;
                }
                else if (pauseTimer > 0)
                {
                    pauseTimer = ServerTimer.Instance.ServerTimeStamp - pauseTimer;
                    tick += pauseTimer;
                    pauseTimer = -1;
                }
            }
        }
    }
    #endregion

    public float GetGameDuration()
    {
        return gameTimer;
    }
}
