/*
 * A campaign level, as an SKBaseModal, with layout data, objectives, star rewards and progress
 * flags. The JSON covers only progress: the unlock and recent-unlock flags, stars, the two reward
 * flags and the completed difficulty. Difficulty type, region, episode name, position, objectives,
 * star rewards and recommended weapons stay at their defaults after reading.
 */
using WyrmTale;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] 
public class LevelModel : SKBaseModal{
    public string difficultyType;
    public string region;
    public string episodeName;
    public Vector2 position;
    public Objective[] AllObjectives;
	public bool levelUnlocked;
	public bool isRecentlyunlocked;
	public bool badgesRewarded;
	public bool bluePrintsRewarded;
	public int stars;
    public CampaignLevelReward[] starRewards;
    public List<RecomedWeapons> recomedWeapons;
	public DifficultyType completedLevelType;

    public LevelModel() {

    }

    #region Overloaded Methods
    public static implicit operator JSON(LevelModel Rhs){
        JSON jsonData = SKBaseModal.GetBaseJson(Rhs);
		// levelUnlocked is stored under the key "levelCompleted"; the reader uses that same key.
		jsonData["levelCompleted"] = Rhs.levelUnlocked;
		jsonData["isRecentlyunlocked"] = Rhs.isRecentlyunlocked;
		jsonData["stars"] = Rhs.stars;
		jsonData["badgesRewarded"] = Rhs.badgesRewarded;
		jsonData["bluePrintsRewarded"] = Rhs.bluePrintsRewarded;
		// The difficulty is stored as its integer value and cast back on read. Reordering the
		// DifficultyType members would change what saved numbers mean.
		jsonData["completedLevel"] = (int)Rhs.completedLevelType;
        return jsonData;
    }

    public static explicit operator LevelModel(JSON Rhs){
        LevelModel result = new LevelModel();
        SKBaseModal.GetBaseModel<LevelModel>(Rhs, ref result);
		result.levelUnlocked = Rhs.ToBoolean("levelCompleted");
		result.isRecentlyunlocked = Rhs.ToBoolean("isRecentlyunlocked");
		result.stars = Rhs.ToInt("stars");

		result.badgesRewarded = Rhs.ToBoolean("badgesRewarded");
		result.bluePrintsRewarded = Rhs.ToBoolean("bluePrintsRewarded");
		result.completedLevelType = (DifficultyType)Rhs.ToInt("completedLevel");
        return result;
    }

    #endregion
}
