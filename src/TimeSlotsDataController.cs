/*
 * Stores recorded replay events grouped by time and feeds them back to the replay handlers.
 * TimeSlot bundles everything captured at one rounded time: lists of player and enemy entries plus
 * single camera, sentry gun and spawn entries. It also converts itself to and from short-key JSON.
 * TimeSlotsDataController appends events through SaveSlot, merging events that share the last
 * slot's time, and ProcesSlot dispatches a slot's entries to the player, enemy, camera and sentry
 * gun replay objects it owns. The lookup methods scan forward from a slot index to find the next
 * player or enemy entries that match a condition.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using WyrmTale;

public class TimeSlot
{
    /// <summary>
    /// Position of the slot in allTimeSlots when it was saved, which the lookups compare against
    /// indexes.
    /// </summary>
    public int slotID;
    /// <summary>
    /// Seconds since recording began, rounded to three decimals.
    /// </summary>
    public float time;
    
    public List<PlayerData> slotsPlayerData;
    public List<EnemyData> slotEnemiesData;
    public CameraData slotCameraData;
    public SentryGunData slotSentryGunData;
    public SpawnEnemyData slotSpawnEnemyData;

    public TimeSlot()
    {
        slotCameraData = null;
        slotSentryGunData = null;
        slotSpawnEnemyData = null;
    }

    #region Json
    /// <summary>
    /// Lists are written only when non-empty and single entries only when set, so a missing key
    /// means that kind of data was absent.
    /// </summary>
    public static JSON GetBaseJson(TimeSlot Rhs)
    {
        JSON jsondata = new JSON();
        jsondata["id"] = Rhs.slotID;
        jsondata["t"] = Rhs.time;

        if (Rhs.slotsPlayerData != null && Rhs.slotsPlayerData.Count > 0)
        {
            jsondata["pd"] = new JSON[Rhs.slotsPlayerData.Count];
            for (int i = 0; i < Rhs.slotsPlayerData.Count; i++)
            {
                (jsondata["pd"] as JSON[])[i] = PlayerData.GetBaseJson(Rhs.slotsPlayerData[i]);
            }
        }

        if (Rhs.slotEnemiesData != null && Rhs.slotEnemiesData.Count > 0)
        {
            jsondata["ed"] = new JSON[Rhs.slotEnemiesData.Count];
            for (int i = 0; i < Rhs.slotEnemiesData.Count; i++)
            {
                (jsondata["ed"] as JSON[])[i] = EnemyData.GetBaseJson(Rhs.slotEnemiesData[i]);
            }
        }

        if (Rhs.slotCameraData != null)
        {
            jsondata["cd"] = CameraData.GetBaseJson(Rhs.slotCameraData);
        }

        if (Rhs.slotSentryGunData != null)
        {
            jsondata["sgd"] = SentryGunData.GetBaseJson(Rhs.slotSentryGunData);
        }
        
        if (Rhs.slotSpawnEnemyData != null)
        {
            jsondata["sed"] = SpawnEnemyData.GetBaseJson(Rhs.slotSpawnEnemyData);
        }

        return jsondata;
    }

    /// <summary>
    /// Rebuilds a slot into the caller's instance. The player and enemy lists are always replaced
    /// with new lists, while camera, sentry gun and spawn entries are set only when their JSON
    /// object has fields.
    /// </summary>
    public static void GetBaseModel<T>(JSON jsonData, ref T result) where T : TimeSlot
    {
        string jsonDataType = jsonData.ToString("type");

        result.slotID = jsonData.ToInt("id");
        result.time = jsonData.ToFloat("t");
        
        result.slotsPlayerData = new List<PlayerData>();
        for (int i = 0; i < jsonData.ToArray<JSON>("pd").Length; i++)
        {
            PlayerData model = new PlayerData();
            PlayerData.GetBaseModal(jsonData.ToArray<JSON>("pd")[i], ref model);
            result.slotsPlayerData.Add(model);
        }

        result.slotEnemiesData = new List<EnemyData>();
        for (int i = 0; i < jsonData.ToArray<JSON>("ed").Length; i++)
        {
            EnemyData model = new EnemyData();
            EnemyData.GetBaseModal(jsonData.ToArray<JSON>("ed")[i], ref model);
            result.slotEnemiesData.Add(model);
        }

        // An empty object counts as no camera data and leaves the field unchanged.
        if (jsonData.ToJSON("cd").fields.Count > 0)
        {
            CameraData model = new CameraData();
            CameraData.GetBaseModal(jsonData.ToJSON("cd"), ref model);
            result.slotCameraData = model;
        }

        if (jsonData.ToJSON("sgd").fields.Count > 0)
        {
            SentryGunData model = new SentryGunData();
            SentryGunData.GetBaseModal(jsonData.ToJSON("sgd"), ref model);
            result.slotSentryGunData = model;
        }

        if (jsonData.ToJSON("sed").fields.Count > 0)
        {
            SpawnEnemyData model = new SpawnEnemyData();
            SpawnEnemyData.GetBaseModal(jsonData.ToJSON("sed"), ref model);
            result.slotSpawnEnemyData = model;
        }
    }
    #endregion
}

public class TimeSlotsDataController
{
    /// <summary>
    /// Slots in recording order; each new slot's slotID equals its position at the time it was
    /// added.
    /// </summary>
    public List<TimeSlot> allTimeSlots;

    public IM_PlayerReplay playerController;
    public IM_EnemyReplay enemyController;
    public IM_CameraReplay cameraController;
    public IM_SentryGunReplay sentryGunController;

    public TimeSlotsDataController()
    {
        allTimeSlots = new List<TimeSlot>();
        playerController = new IM_PlayerReplay();
        enemyController = new IM_EnemyReplay();
        cameraController = new IM_CameraReplay();
        sentryGunController = new IM_SentryGunReplay();
    }

    /// <summary>
    /// Merges data into the last slot when that slot's rounded time equals slotTime, and otherwise
    /// builds a new slot; data of an unrecognised type adds nothing. Example: events at 1.0004 and
    /// 1.0001 both round to 1.0 and share a slot, while 1.0006 rounds to 1.001 and starts another.
    /// </summary>
    public void SaveSlot(object data, float slotTime)
    {
        TimeSlot matchedTimeSlot = null;
        bool isNewSlot = false;
        bool isEmptySlot = true;
        int currentSlotCount = allTimeSlots.Count;

        slotTime = (float)System.Math.Round(slotTime, 3);

        if(currentSlotCount == 0)
        {
            isNewSlot = true;
        }
        else
        {
            // Only the last slot is checked, so an event whose time differs from it forms a new
            // slot even if an earlier slot has the same time.
            if(allTimeSlots[currentSlotCount - 1].time == slotTime)
            {
                matchedTimeSlot = allTimeSlots[currentSlotCount - 1];
            }
            else
            {
                isNewSlot = true;
            }
        }
        
        if(isNewSlot || matchedTimeSlot == null)
        {
            matchedTimeSlot = new TimeSlot();
        }

        if (data is PlayerData)
        {
            if (matchedTimeSlot.slotsPlayerData == null)
            {
                matchedTimeSlot.slotsPlayerData = new List<PlayerData>();
            }
            matchedTimeSlot.slotsPlayerData.Add((PlayerData)data);
            isEmptySlot = false;
        }

        if (data is EnemyData)
        {
            if (matchedTimeSlot.slotEnemiesData == null)
            {
                matchedTimeSlot.slotEnemiesData = new List<EnemyData>();
            }
            matchedTimeSlot.slotEnemiesData.Add((EnemyData)data);
            isEmptySlot = false;
        }

        if (data is CameraData)
        {
            // Camera, sentry gun and spawn entries keep the first one saved for a time; later ones
            // at that time are dropped.
            if (matchedTimeSlot.slotCameraData == null)
            {
                matchedTimeSlot.slotCameraData = (CameraData)data;
            }
            isEmptySlot = false;
        }

        if (data is SentryGunData)
        {
            if (matchedTimeSlot.slotSentryGunData == null)
            {
                matchedTimeSlot.slotSentryGunData = (SentryGunData)data;
            }
            isEmptySlot = false;
        }

        if (data is SpawnEnemyData)
        {
            if (matchedTimeSlot.slotSpawnEnemyData == null)
            {
                matchedTimeSlot.slotSpawnEnemyData = (SpawnEnemyData)data;
            }
            isEmptySlot = false;
        }



        // A merged slot is already in the list, so only new slots are stamped and appended; slotID
        // uses the count before adding, so the fourth slot gets 3.
        if (isEmptySlot == false)
        {
            if (isNewSlot)
            {
                matchedTimeSlot.time = slotTime;
                matchedTimeSlot.slotID = currentSlotCount;

                allTimeSlots.Add(matchedTimeSlot);
            }
        }
    }

    /// <summary>
    /// Handlers run in this order within a slot: players, enemies, spawns, camera, then sentry
    /// guns.
    /// </summary>
    public void ProcesSlot(TimeSlot slot)
    {
        if (slot != null)
        {
            if (slot.slotsPlayerData != null && slot.slotsPlayerData.Count > 0)
            {
                for (int i = 0; i < slot.slotsPlayerData.Count; i++)
                {
                    playerController.ProcessPlayerReplay(slot.slotsPlayerData[i]);
                }
            }

            if (slot.slotEnemiesData != null && slot.slotEnemiesData.Count > 0)
            {
                for (int i = 0; i < slot.slotEnemiesData.Count; i++)
                {
                    enemyController.ProcessEnemyReplay(slot.slotEnemiesData[i]);
                }
            }

            if(slot.slotSpawnEnemyData != null)
            {
                enemyController.ProcessSpawnEnemyReplay(slot.slotSpawnEnemyData);
            }

            if (slot.slotCameraData != null)
            {
                cameraController.ProcessCameraReplay(slot.slotCameraData);
            }

            if (slot.slotSentryGunData != null)
            {
                sentryGunController.ProcessSentryGunReplay(slot.slotSentryGunData);
            }
        }
    }

    /// <summary>
    /// Returns the first player entry with MovementType.None in any slot from index onward, or null
    /// when index is 0 or out of range; First throws if no such entry exists.
    /// </summary>
    public PlayerData getSlotPlayerData(int index)
    {
        if(index > 0 && allTimeSlots.Count > index)
        {
            return
                allTimeSlots
                .Where(parent => parent.slotID >= index && parent.slotsPlayerData != null)
                .SelectMany(p => p.slotsPlayerData, (p, child) => new { p, child })
                .Where(a => a.child.movementType == PlayerData.MovementType.None)
                .Select(a => a.child)
                .First();
        }

        return null;
    }

    /// <summary>
    /// Same search as getSlotPlayerData, but returns the slot holding the matching entry instead of
    /// the entry itself.
    /// </summary>
    public TimeSlot getPlayerMovementSlotData(int index)
    {
        if (index > 0 && allTimeSlots.Count > index)
        {
            return
                allTimeSlots
                .Where(parent => parent.slotID >= index && parent.slotsPlayerData != null)
                .SelectMany(entity => entity.slotsPlayerData, (entity, child) => new { entity, child })
                .Where(a => a.child.movementType == PlayerData.MovementType.None)
                .Select(a => a.entity)
                .First();
        }

        return null;
    }

    /// <summary>
    /// Returns the first slot from index onward that holds an action for the given enemy, or null
    /// when none does; the loop visits only existing slots, so no range check is needed.
    /// </summary>
    public TimeSlot getEnemyMovementSlotData(int index, long enemyIndex)
    {
        TimeSlot matchedSlot = null;
        for(int i = 0; i < allTimeSlots.Count; i++)
        {
            // Compares slotID rather than list position; the two match because slotID is set from
            // the list count.
            if(allTimeSlots[i].slotID >= index)
            {
                EnemyData compareResult = getEnemyDataForSlot(enemyIndex, allTimeSlots[i]);

                if(compareResult != null)
                {
                    matchedSlot = allTimeSlots[i];
                    break;
                }
            }
        }
        return matchedSlot;
    }

    /// <summary>
    /// Scans every slot and keeps the last Death entry found for the enemy, because the break
    /// leaves only the inner loop.
    /// </summary>
    public EnemyData getEnemyDeathSlot(long enemyId)
    {
        EnemyData result = null;
        for(int i = 0; i < allTimeSlots.Count; i++)
        {
            TimeSlot timeSlot = allTimeSlots[i];

            for(int j = 0; timeSlot.slotEnemiesData != null && j < timeSlot.slotEnemiesData.Count; j++)
            {
                EnemyData enemyData = timeSlot.slotEnemiesData[j];
                if(enemyData != null && enemyData.enemyIndex == enemyId && enemyData.actionType == EnemyData.ActionType.Death)
                {
                    result = enemyData;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first entry in the slot for this enemy whose action is not None, or null.
    /// </summary>
    public EnemyData getEnemyDataForSlot(long enemyId, TimeSlot timeSlot)
    {
        EnemyData result = null;
        for (int j = 0; timeSlot.slotEnemiesData != null && j < timeSlot.slotEnemiesData.Count; j++)
        {
            EnemyData enemyData = timeSlot.slotEnemiesData[j];
            if (enemyData != null && enemyData.enemyIndex == enemyId && enemyData.actionType != EnemyData.ActionType.None)
            {
                result = enemyData;
                break;
            }
        }

        return result;
    }

    bool AlmostEquals(float double1, float double2, float precision)
    {
        return Mathf.Abs(double1 - double2) <= precision;
    }
}
