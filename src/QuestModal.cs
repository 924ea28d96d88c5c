/*
 * A quest's definition together with its progress. The JSON operators carry only progress: the
 * quest code, the integer questType, the current count and the completed and rewards-collected
 * flags. Description, name, reward, order key, total count, bonus points and the required types
 * stay at their defaults after reading. So a quest read from JSON holds progress only, keyed by
 * its code and type.
 */
using System;
using WyrmTale;

[System.Serializable]
public class QuestModal {
    /// <summary>
    /// A plain int, unlike genericQuestType; it is the only type field that is saved.
    /// </summary>
    public int questType;
    public string questCode;
    public string questDescription;
    public string questName;
    public Cost reward;
    public int orderKey;
    public int currentCount;
    public int totalCount;
    public bool isCompleted;
    public bool rewardsCollected;
    public int bonusPoints;
    public GenericQuestType genericQuestType;
    public BluePrintModel.BluePrintType reqdBluePrintType;
    public WeaponType reqdWeaponType;
    public string reqdObjectCode;

    #region Overloaded Methods
    public static implicit operator JSON(QuestModal Rhs) {
        JSON jsonData = new JSON();
        jsonData["questCode"] = Rhs.questCode;
        jsonData["questType"] = Rhs.questType;
        jsonData["currentCount"] = Rhs.currentCount;
        jsonData["isCompleted"] = Rhs.isCompleted;
        jsonData["rewardsCollected"] = Rhs.rewardsCollected;
        return jsonData;
    }

    /// <summary>
    /// Keys are read in a different order than they are written; each key is independent, so the
    /// result is the same.
    /// </summary>
    public static explicit operator QuestModal(JSON Rhs) {
        QuestModal result = new QuestModal();
        result.isCompleted = Rhs.ToBoolean("isCompleted");
        result.currentCount = Rhs.ToInt("currentCount");
        result.questCode = Rhs.ToString("questCode");
        result.questType = Rhs.ToInt("questType");
        result.rewardsCollected = Rhs.ToBoolean("rewardsCollected");
        return result;
    }
    #endregion
}
