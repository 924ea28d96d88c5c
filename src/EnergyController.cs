/*
 * Keeps an energy count that gains one unit for every energyGenTime seconds of server time until
 * it reaches the level's slot count. The start of the current interval is held in startTime and is
 * written to the game session through SetStartTime whenever it moves, so regeneration carries
 * across sessions. RefineEnergyTimers runs at Start to load the level's limits and to credit the
 * time that passed while away. After that, Update calls UpdateEnergy once a second, and
 * DeductEnergy and AddEnergy change the count through CurrentEnergy, which mirrors it to the
 * session and raises onEnergyUpdate when it increases.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnergyController : MonoBehaviour
{
    public delegate void OnEnergyUpdate();
    /// <summary>
    /// Raised by the CurrentEnergy setter only when the value goes up; decreases raise nothing.
    /// </summary>
    public event OnEnergyUpdate onEnergyUpdate;


    //Properties To keep track of Energy replenishment
    public int currentEnergy;
    public int purchasedEnergy;
    /// <summary>
    /// The cap for natural regeneration, taken from the current level's energySlots.
    /// </summary>
    public int currentEnergySlots;
    /// <summary>
    /// Seconds until the next unit arrives, and 0 once the bar is full.
    /// </summary>
    public int nextEnergyTime;
    private bool timerRunning;
    float secondPulse = 1f;
    int currentLevel;
    int levelEnergySlots;

    public int energyGenTime;

    public long startTime;

    private void Awake()
    {
        // Zeroing the counts here makes RefineEnergyTimers treat them as unset and load them from
        // the session.
        timerRunning = false;
        currentEnergy = 0;
        purchasedEnergy = 0;
        currentEnergySlots = 0;
        nextEnergyTime = 0;
    }

    void Start()
    {
        RefineEnergyTimers();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void RefineEnergyTimers()
    {
        // GameLevel counts from 1, so level 1 reads levelsInfo[0]. A level of 0, or one past the
        // end of the list, throws.
        currentLevel = GameManager.Instance.gameSessionHandler.GameLevel - 1;
        List<SKLevelsInfo> levelInfo = GameManager.Instance.skDataHolder.levelsInfo;
        SKLevelsInfo levelInfoitem = levelInfo[currentLevel];

        levelEnergySlots = levelInfoitem.energySlots;
        currentEnergySlots = levelEnergySlots;
        energyGenTime = levelInfoitem.energytime;

        startTime = GameManager.Instance.gameSessionHandler.gameSession.energyStartTime;

        if (currentEnergy == 0)
        {
            currentEnergy = GameManager.Instance.gameSessionHandler.gameSession.currentEnergy;
        }

        if (purchasedEnergy == 0)
        {
            purchasedEnergy = GameManager.Instance.gameSessionHandler.gameSession.purchaseEnergy;
        }

        // A start time of zero means no timer has been saved. Energy then falls back to
        // masterValues.defaultEnergy when the session also held none, and the interval starts now.
        if (startTime == 0)
        {
            if (currentEnergy == 0)
            {
                currentEnergy = GameManager.Instance.skDataHolder.masterValues.defaultEnergy;
                purchasedEnergy= GameManager.Instance.gameSessionHandler.gameSession.purchaseEnergy;
            }
            SetStartTime(ServerTimer.Instance.ServerTimeStamp);
        }
        else
        {
            if(currentEnergy >= currentEnergySlots)
            {
                //Energy full onto time stamp
                long diff = ServerTimer.Instance.ServerTimeStamp;
                SetStartTime(diff);
            }
            else if(currentEnergy < currentEnergySlots)
            {
                long diff = ServerTimer.Instance.ServerTimeStamp;
                // Example with energyGenTime 300, 5 slots and 2 energy: 700 seconds away credit 2
                // units for 4 energy and leave 100 seconds over, so nextEnergyTime is 200 and
                // startTime is now minus 100. After 1000 seconds, 3 units fill the bar and
                // nextEnergyTime is 0.
                int diffSeeconds = (int)(diff - startTime);
                Debug.Log("Diff: " + diffSeeconds);

                // Recomputed from the remainder below once a full interval has passed.
                nextEnergyTime = (energyGenTime) - diffSeeconds;
                if(diffSeeconds >= energyGenTime && currentEnergy < currentEnergySlots)
                {
                    int replenished = diffSeeconds / energyGenTime;
                    currentEnergy = currentEnergy + replenished;
                    if (currentEnergy >= currentEnergySlots)
                    {
                        currentEnergy = currentEnergySlots;
                    }

                    int remaining = diffSeeconds - (replenished * energyGenTime);
                    nextEnergyTime = currentEnergy < currentEnergySlots ? energyGenTime - remaining : 0;
                    long timeStampToSave = ServerTimer.Instance.ServerTimeStamp;
                    if(remaining > 0)
                    {
                        timeStampToSave = timeStampToSave - remaining;
                    }
                    SetStartTime(timeStampToSave);
                }
            }
            GameManager.Instance.gameSessionHandler.UpdateScore(0, 0, 0, 0, false);
        }
        GameManager.Instance.gameSessionHandler.gameSession.currentEnergy = currentEnergy;
    }

    void Update()
    {
        // The countdown resets to a full second, so UpdateEnergy runs about once per second of
        // frame time.
        secondPulse -= Time.deltaTime;
        if (secondPulse <= 0)
        {
            secondPulse = 1f;
            UpdateEnergy();
        }
    }

    void SetStartTime(long time)
    {
        startTime = time;
        GameManager.Instance.gameSessionHandler.gameSession.energyStartTime = startTime;
    }

    public int CurrentEnergy
    {
        get
        {
            return currentEnergy;
        }

        set
        {
            if (value > currentEnergy && onEnergyUpdate != null)
            {
                onEnergyUpdate();
            }
            currentEnergy = value;
            GameManager.Instance.gameSessionHandler.gameSession.currentEnergy = currentEnergy;
        }
    }

    /// <summary>
    /// Runs each second: the same rule as RefineEnergyTimers (a full bar keeps the start time at
    /// now), and the time left to the next unit for the energy panel, 0 when full.
    /// </summary>
    void UpdateEnergy()
    {
        if (currentEnergy >= currentEnergySlots)
        {
            nextEnergyTime = 0;
            SetStartTime(ServerTimer.Instance.ServerTimeStamp);
            return;
        }
        int diffSeconds = (int)(ServerTimer.Instance.ServerTimeStamp - startTime);
        if (diffSeconds >= energyGenTime)
        {
            // Example with a 300-second interval and 650 seconds elapsed: two units are added
            // through CurrentEnergy, the 50 seconds left over keep startTime 50 seconds in the
            // past, and nextEnergyTime becomes 250.
            CurrentEnergy = Mathf.Min(currentEnergy + diffSeconds / energyGenTime, currentEnergySlots);
            diffSeconds = diffSeconds % energyGenTime;
            SetStartTime(ServerTimer.Instance.ServerTimeStamp - diffSeconds);
            GameManager.Instance.gameSessionHandler.UpdateHud();
        }
        nextEnergyTime = energyGenTime - diffSeconds;
    }

    /// <summary>
    /// Energy never goes below zero, where the menus' empty-energy checks stop the next play. From
    /// a full bar the next unit is counted from now.
    /// </summary>
    public void DeductEnergy(int energy)
    {
        if (currentEnergy >= currentEnergySlots)
        {
            SetStartTime(ServerTimer.Instance.ServerTimeStamp);
        }
        CurrentEnergy = Mathf.Max(currentEnergy - energy, 0);
        // Recomputes nextEnergyTime. From a full bar it becomes the whole interval, because the
        // start time was just reset to now.
        UpdateEnergy();
        GameManager.Instance.gameSessionHandler.UpdateHud();
    }

    /// <summary>
    /// Purchases and rewards are not capped at the slot count.
    /// </summary>
    public void AddEnergy(int energy)
    {
        // Going above currentEnergySlots makes UpdateEnergy hold the start time at now until
        // energy drops back below the cap.
        CurrentEnergy = currentEnergy + energy;
        GameManager.Instance.gameSessionHandler.UpdateHud();
    }

    public int GetFullEnergyTimeStamp()
    {
        // Returns a duration in seconds, not a timestamp: 3 missing units at 300 seconds each give
        // 900. Time already spent toward the next unit is not subtracted.
        int timeToReturn = 0;
        if (currentEnergy < currentEnergySlots)
        {
            int missingEnergy = currentEnergySlots - currentEnergy;
            timeToReturn = energyGenTime * missingEnergy;

        }
        return timeToReturn;
    }

    private void OnDestroy()
    {
        timerRunning = false;
        currentEnergy = 0;
        currentEnergySlots = 0;
        nextEnergyTime = 0;
    }
}
