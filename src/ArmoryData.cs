using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the player's unlocked armories and blueprint counts. Each list is expected to keep at most
/// one entry per object code or blueprint type, because every lookup uses Find and stops at the
/// first match.
/// </summary>
[Serializable]
public class ArmoryData
{

    /// <summary>
    /// store all armories unlocked by player
    /// </summary>
    public List<ArmoryModel> allArmories;

    /// <summary>
    /// store all blue prints acquired by the player
    /// </summary>
    public List<BluePrintModel> allBluePrints;

    #region Constructors
    /// <summary>
    /// constructor
    /// </summary>
    public ArmoryData()
    {
        allArmories = new List<ArmoryModel>();
        allBluePrints = new List<BluePrintModel>();
    }
    #endregion

    #region AddSessionArmory
    /// <summary>
    /// replaces all armories with the session armories
    /// </summary>
    public void AddSessionArmory(List<ArmoryModel> allData)
    {
        // This keeps the passed list itself, so later changes through this class also reach the
        // caller's list.
        allArmories = allData;
    }
    #endregion

    #region UnlockArmory

    /// <summary>
    /// unlocks the armory
    /// </summary>
    public ArmoryModel UnlockArmory(string objectCode)
    {
        // Only codes that the data holder resolves can be unlocked; an unknown code returns null
        // and nothing is added.
        ArmoryModel data = GameManager.Instance.skDataHolder.GetArmory(objectCode);

        if (data != null)
        {
            // Duplicates are refused: an already unlocked code logs a message and returns null,
            // the same result as an unknown code.
            if (allArmories.Find(item => item.objectCode == objectCode) == null)
            {
                ArmoryModel unlockedItem = data;
                allArmories.Add(unlockedItem);

                return unlockedItem;
            }
            else
            {
                Debug.Log("Armroy already unlocked");
            }
        }
        return null;
    }
    #endregion

    #region UnLockBluePrint

    /// <summary>
    /// unlocks a new blue print
    /// </summary>
    void UnlockBluePrint(BluePrintModel.BluePrintType bPrintType, int count = 0)
    {
        BluePrintModel blPrint = new BluePrintModel();
        // The count defaults to zero, so a type can be present in the list with no blueprints.
        blPrint.count = count;
        blPrint.type = bPrintType;

        allBluePrints.Add(blPrint);
    }
    #endregion

    #region RemovedArmory

    /// <summary>
    /// removes Armory(WeaopnArmory/UtilityArmory)
    /// </summary>
    public void RemoveArmory(string objecCode)
    {
        ArmoryModel armorytoBeRemoved = allArmories.Find(item => item.objectCode == objecCode);
        if (armorytoBeRemoved != null)
            allArmories.Remove(armorytoBeRemoved);
    }
    #endregion

    #region UpdateArmoryLevel

    /// <summary>
    /// update the level of an armory
    /// </summary>
    public void UpdateArmoryLevel(string objectCode, int level = 1)
    {
        ArmoryModel data = allArmories.Find(item => item.objectCode == objectCode);
        if (data != null)
            data.objectLevel += level;

        // The max upgrade quest fires only when the level lands exactly on 10. The check runs
        // after the increment, so a step from 9 to 10 fires it, while a step from 8 to 11 never
        // does.
        if (data != null && data.objectLevel == 10)
        {
            // This needs a live LevelManager with a player controller at the moment level 10 is
            // reached.
            WeaponType weapontype = LevelManager.Instance.playerController.GetWeaponType(objectCode);
            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.UpgradeWeaponTypeToMax, 1, weapontype, BluePrintModel.BluePrintType.None, null);
        }
    }
    #endregion

    #region UpdateAmmoCounter
    /// <summary>
    /// update ammo count
    /// </summary>
    public void UpdateAmmoCount(string objectCode, int count)
    {
        //find the armory and update the ammo count
        ArmoryModel data = allArmories.Find(item => item.objectCode == objectCode);
        if (data != null)
        {
            // The count is a signed delta, so a negative value spends ammo. The result is not
            // clamped at zero.
            data.ammoCount += count;
        }
    }
    #endregion

    #region UpdateLastAmmoCost
    /// <summary>
    /// update last ammo cost used
    /// </summary>
    public void UpdateLastAmmoCost(string objectCode, int amount, bool setTime = true)
    {
        //find the armory and update the last ammo cost
        ArmoryModel data = allArmories.Find(item => item.objectCode == objectCode);
        if (data != null)
        {
            // The price window starts only with the first cost after a reset. Later updates change
            // the cost but keep the original timestamp, so the window is not extended.
            if (data.lastAmmoCost == 0)
            {
                if (setTime)
                    data.ammoTimeStamp = ServerTimer.Instance.ServerTimeStamp;
            }
            // The cast truncates toward zero after the multiplier is applied, which drops any
            // fraction of the stored cost.
            data.lastAmmoCost = (int)(amount * GameConstants.AMMO_MULTIPLAYER);
        }
    }
    #endregion

    #region UpdateBluePrintCount
    /// <summary>
    /// update bluePrint count
    /// </summary>
    public void UpdateBluePrintCount(BluePrintModel.BluePrintType type, int count, string source = null)
    {
        // Quest progress is reported before the list is touched, so it counts even when this call
        // creates the blueprint entry.
        GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.CollectBluePrintsOfType, count, WeaponType.None, type, null);

        //find the bluep print and update the count
        BluePrintModel data = allBluePrints.Find(item => item.type == type);
        if (data != null)
        {
            data.count += count;
            if (GameManager.Instance.gameSessionHandler.OnUpdateBluePrint != null)
            {
                GameManager.Instance.gameSessionHandler.OnUpdateBluePrint(type, data.count);
            }
        }
        else
        {
            // A first-time type is added with the given count, and OnUpdateBluePrint is not raised
            // for it.
            UnlockBluePrint(type, count);
        }
    }
    #endregion

    #region GetArmory
    /// <summary>
    /// finds the specified armory 
    /// </summary>
    public ArmoryModel GetArmory(string objecCode)
    {
        ArmoryModel armory = allArmories.Find(item => item.objectCode == objecCode);
        if (armory != null)
        {
            // Returns the live list entry, so changes to it persist in this data.
            return armory;
        }
        else
        {
            return null;
        }

    }
    #endregion

    #region IsArmoryUnlocked

    /// <summary>
    /// returns true when the armory is not in the unlocked list
    /// </summary>
    public bool IsArmoryUnlocked(string objecCode)
    {
        ArmoryModel data = allArmories.Find(item => item.objectCode == objecCode);
        if (data == null)
            return true;
        return false;
    }
    #endregion

    #region GetArmoryLevel
    /// <summary>
    /// returns the level of the armory
    /// </summary>
    public int GetArmoryLevel(string objectCode)
    {
        ArmoryModel item = allArmories.Find(x => x.objectCode == objectCode);
        if (item != null)
        {
            return item.objectLevel;
        }
        // Unknown codes report level 1, which matches a fresh unlock, rather than 0.
        return 1;
    }
    #endregion

    #region GetArmoryAmmoCount
    /// <summary>
    /// returns the ammo count for an armory
    /// </summary>
    public int GetArmoryAmmoCount(string objectCode)
    {
        ArmoryModel item = allArmories.Find(x => x.objectCode == objectCode);
        if (item != null)
        {
            return item.ammoCount;
        }
        return 0;
    }
    #endregion

    #region GetLastAmmoCost

    /// <summary>
    /// Returns the last stored ammo cost while it is still inside AMMO_BUY_TIMEOUT of the window
    /// start, and 0 otherwise. Reading an expired entry also clears it.
    /// </summary>
    public int GetLastAmmoCost(string objectCode)
    {
        ArmoryModel item = allArmories.Find(x => x.objectCode == objectCode);

        if (item != null)
        {
            //check the time stamp for last ammo use
            if (ServerTimer.Instance.ServerTimeStamp - item.ammoTimeStamp < GameConstants.AMMO_BUY_TIMEOUT)
            {
                return item.lastAmmoCost;
            }
            else
            {
                // Clearing both fields makes the next UpdateLastAmmoCost restart the window with a
                // new timestamp, because its lastAmmoCost == 0 check now passes.
                item.ammoTimeStamp = 0;
                item.lastAmmoCost = 0;
            }
        }
        return 0;
    }
    #endregion

    #region GetBluePrintCount
    /// <summary>
    /// returns blueprint count for specified type
    /// </summary>
    /// <param name="type">type of bluePrint</param>
    public int GetBluePrintCount(BluePrintModel.BluePrintType type)
    {
        BluePrintModel item = allBluePrints.Find(x => x.type == type);
        if (item != null)
        {
            return item.count;
        }
        return 0;
    }

    /// <summary>
    /// return unlocked Weapon Codes  
    /// </summary>
    public string[] GetUnlockArmoriesWeaponsCodes()
    {
        // Armories with codes "o94" and "o242" are excluded from the weapon code list. The order
        // of the remaining codes follows the unlock list.
        string[] unlockedWeaponCodes = allArmories.Where(entity=>entity.objectCode!= "o94" && entity.objectCode != "o242")
                                           .Select(entity => entity.objectCode )
                                           .ToArray();
        return unlockedWeaponCodes;
    }

    #endregion

}
