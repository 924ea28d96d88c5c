/*
 * Tracks the current level's objectives and the stars earned for them during a mission. Init picks
 * the objective array from the level data holder using the session's level code, with base builder
 * and PVP sessions using the BaseBuilder entry, resets every count and schedules a random unmet
 * objective to be shown. Gameplay calls UpdateObjective to advance counts and award stars, while
 * CheckIfObjectivesDone and CanFinishObjective decide whether the mission can end. Coroutines run
 * on LevelManager because this class is not a component, and display goes through the main driver.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;


public class ObjectiveController {

    ObjectiveView objectiveView;

    /// <summary>
    /// Objective set for every level, loaded in Init and written to disk by SaveObjectives.
    /// </summary>
    public GameObjectives ingameObjs;

    /// <summary>
    /// Stars earned this play, one for each objective that reaches its target in UpdateObjective.
    /// </summary>
    public int levelStars;

    /// <summary>
    /// The same array as the level data's AllObjectives, not a copy; the first entry is treated as
    /// the primary objective.
    /// </summary>
    public Objective[] levelObjectives;

    public ObjectiveController()
    {
        
    }

    public void Init(string LevelName)
    {

        ingameObjs = new GameObjectives();
        ingameObjs.LoadObjectives();

        levelStars = 0;
        // LevelStars
        if(GameManager.Instance.levelStates != null)
        {
            if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
               GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
            {
                LevelName = "BaseBuilder";
            }
        }

        if (GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
        {
            LevelName = "BaseBuilder";
        }
        else if(LevelName == "Combat_Level1" || LevelName == "Combat_Level2" || LevelName == "Combat_Level3" ||
           LevelName == "Combat_Level4" || LevelName == "Combat_Level5" || LevelName == "Stealth_Level1")
        {
            LevelName = "Combat_Level";
        }

        string currentLvlCode = GameManager.Instance.gameSessionHandler.currentLevel;
		// The level is looked up by the code MissionBaseLoader.SetCode stored in the session, for
		// example L4, not by LevelName.
		if(GameManager.Instance.skDataHolder.GetLevel(currentLvlCode)!=null){
			levelObjectives = GameManager.Instance.skDataHolder.GetLevel(currentLvlCode).AllObjectives;
		}

        // Combat and stealth names are folded into Combat_Level above, but only the BaseBuilder
        // name changes which objectives are used. If neither lookup finds a level, levelObjectives
        // keeps its earlier value.
        if (LevelName == "BaseBuilder")
        {
            levelObjectives = GameManager.Instance.skDataHolder.GetLevel("BaseBuilder").AllObjectives;
        }

        // The objectives belong to the level data, which outlives the mission, so each play
        // starts them unmet.
        if (levelObjectives != null)
        {
            foreach (Objective objective in levelObjectives)
            {
                objective.completedCount = 0;
            }
        }

        LevelManager.Instance.StartCoroutine(showRandomObjective());
    }

    /// <summary>
    /// Writes obj into the slot after the non-null entries, for example index 2 when two entries
    /// are filled. Needs the filled entries packed at the front and at least one null slot after
    /// them.
    /// </summary>
    public void AddObjectiveData(Objective obj)
    {
        int index = 0;

		foreach (Objective subobj in levelObjectives)
        {
            if(subobj != null)
            {
                index++;
            }
        }

		levelObjectives[index] = obj;
    }

    // Call for updating the objective changes
	public void UpdateObjective(ObjectiveType type, int count)
    {
        if (levelObjectives == null)
        {
            return;
        }

		// Only the first objective of the given type is advanced.
		Objective objective = levelObjectives.Where(temp => temp.objectiveType == type).FirstOrDefault();
        if (objective != null)
        {
            int expectedCount = objective.totalCount;

            // Until the kill objective reaches its own total, its target is the number of enemies
            // in the enemy list rather than totalCount.
            if (type == ObjectiveType.KillEnemy)
            {
                if(!IsKillEnemyObjectiveCompleted())
                {
                    expectedCount = LevelManager.Instance.enemyController.enemiesList.Count;
                }
            }         

            // Counts stop at the target, so a star is added only on the update that reaches it:
            // with totalCount 3 and two done, the next call makes it 3 and adds a star, and later
            // calls change nothing.
            if (objective.completedCount < expectedCount)
            {
                objective.completedCount++;
                if (objective.completedCount >= expectedCount)
                {
                    levelStars++;
                }

                // Add code to show the Objective Complete UI
                showObjective(objective);
            }
        }
    }

    /// <summary>
    /// Nulls every slot but keeps the length, so AddObjectiveData refills from index 0.
    /// </summary>
    public void ClearAllObjective()
    {
        System.Array.Clear(levelObjectives, 0, levelObjectives.Length);
    }

    /// <summary>
    /// Waits one second, then shows one objective picked at random from those whose count is below
    /// their total; every index can be picked, and nothing is shown when all are met.
    /// </summary>
    IEnumerator showRandomObjective()
    {
        yield return new WaitForSeconds(1.0f);

        if(levelObjectives == null || levelObjectives.Length == 0)
        {
            yield break;
        }

        List<Objective> offlist = levelObjectives.Where(temp => temp.completedCount < temp.totalCount).ToList();
        if (offlist != null && offlist.Count > 0)
        {            
            // return  any one out of the list
            Objective randomObjective= offlist[UnityEngine.Random.Range(0, offlist.Count)];
            // show objective
            showObjective(randomObjective);

        }
    }

    /// <summary>
    /// Public entry point to show a random unmet objective again.
    /// </summary>
    public void ShowObjective()
    {
        LevelManager.Instance.StartCoroutine(showRandomObjective());
    }

    void showObjective(Objective objective)
    {
        LevelManager.Instance.mainDriver.UpdateObjective(objective);
    }
    /// <summary>
    /// Builds an objective and appends it through AddObjectiveData; a total of 0 is raised to 1, so
    /// every objective needs at least one step.
    /// </summary>
    void addObjective(string name,int totalCount, ObjectiveType type, string desc,string brief =null)
    {
        Objective objective = new Objective();

        objective.name = name;

        if (totalCount == 0)
            totalCount = 1;

        objective.totalCount = totalCount;
        objective.objectiveType = type;
        objective.description = desc;
        objective.brief = brief;

        AddObjectiveData(objective);
    }

   /// <summary>
   /// Exit objectives count as done at any time; others need completedCount exactly equal to
   /// totalCount. Expects a non-null, non-empty array.
   /// </summary>
   public bool IsPrimaryObjectiveCompleted()
    {
        Objective[] objArray = levelObjectives;
        Objective primaryObjective = objArray[0];

        if(primaryObjective.objectiveType == ObjectiveType.ExitBase || primaryObjective.objectiveType == ObjectiveType.ExitBaseWithoutdamage)
        {
            return true;
        }

        if (primaryObjective.completedCount == primaryObjective.totalCount)
            return true;

        return false;
    }


    /// <summary>
    /// Returns kNone when no objectives are loaded; with a loaded array the first entry must exist.
    /// </summary>
    public ObjectiveType GetPrimaryObjectiveType()
    {
        if (levelObjectives == null)
        {
            return ObjectiveType.kNone;
        }
        Objective[] objArray = levelObjectives;

        Objective primaryObjective = objArray[0];

        return primaryObjective.objectiveType;
    }

    /// <summary>
    /// True only when there is at least one objective and each one is either met or can no longer
    /// be met. PVP or a missing array gives false, and the campaign tutorial gives true;
    /// levelStates must not be null. With three objectives, one met, one out of reach and one still
    /// open, count is 2 and the result is false.
    /// </summary>
    public bool CheckIfObjectivesDone()
    {
        if (levelObjectives == null || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
        {
            return false;
        }

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
            return true;
        }

        // The array is read through LevelManager's controller, not through this instance's field.
        Objective[] objArray = LevelManager.Instance.objectiveController.levelObjectives;
        int noOfObjectives = objArray.Length;

        int count = 0;

        foreach(Objective obj in objArray)
        {
            // For kill objectives the target is the enemy count, matching UpdateObjective's target
            // before the kill total is reached.
            int completedCount = obj.totalCount;

            if (obj.objectiveType == ObjectiveType.KillEnemy)
            {
                completedCount = LevelManager.Instance.enemyController.enemiesList.Count;
            }
            
            bool canFinish = CanFinishObjective(obj);
            if (completedCount == obj.completedCount)
            {
                count++;
            }
            else if(!canFinish)
            {
                count++;
            }
        }

        if(count>0 && count == noOfObjectives)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Returns false when an objective can no longer be met. For kills it compares living enemies
    /// with the kills still needed: with 6 enemies, 4 dead and 3 kills recorded, 3 are still needed
    /// but only 2 are alive, so the result is false.
    /// </summary>
    bool CanFinishObjective(Objective ob)
    {
        ObjectiveType type = ob.objectiveType;


        if(type == ObjectiveType.KillEnemy)
        {

            int deadCount = 0;

            // Kill count check
            int eTotalCount = LevelManager.Instance.enemyController.enemiesList.Count;
                
            foreach(EnemyPatrol eObj in LevelManager.Instance.enemyController.enemiesList)
            {
                if(eObj.isEnemyDied)
                    deadCount += 1;
            }

            int expectedCount = LevelManager.Instance.enemyController.enemiesList.Count;

            int remainingObjectives = expectedCount - ob.completedCount;
            int enemiesAlive = eTotalCount - deadCount;
            if (enemiesAlive < remainingObjectives)
            {
                return false;
            }
        }
        else
        {

            // Kill count check
            if (type == ObjectiveType.KillUseingUmbrellaGun ||
                type == ObjectiveType.KillUsingShoeKnife ||
                type == ObjectiveType.KillUsingSentryGun ||
                type == ObjectiveType.StealthKill ||
                type == ObjectiveType.KillUsingBarrelExplosion )
            {
                // Weapon and stealth kill objectives use the same check, but against their own
                // totalCount instead of the enemy count.
                int deadCount = 0;

                // Kill count check
                int eTotalCount = LevelManager.Instance.enemyController.enemiesList.Count;

                foreach (EnemyPatrol eObj in LevelManager.Instance.enemyController.enemiesList)
                {
                    if (eObj.isEnemyDied)
                        deadCount += 1;
                }

                int enemiesAlive = eTotalCount - deadCount;
                int remainingObjectives = ob.totalCount - ob.completedCount;
                if (enemiesAlive < remainingObjectives)
                {
                    return false;
                }
            }
            else if(type == ObjectiveType.CollectAllSafes)
            {
                // Safes, cameras and the alarm objective always report false, so
                // CheckIfObjectivesDone counts them once they are unmet.
                return false;
            }
            else if(type == ObjectiveType.HackSentryGun) // Sentry gun count check
            {

            }
            else if (type == ObjectiveType.ExitUndetected)
            {

            }
            else if (type == ObjectiveType.IntelReceived)
            {
                ObjectiveType primaryType = GetPrimaryObjectiveType();
                if(primaryType == type)
                {
                    return true;
                }
            }
            else if(type == ObjectiveType.DestroyCamera)
            {
                return false;
            }
            else if (type == ObjectiveType.KillUsingBarrelExplosion)
            {
                return false;
            }
            else if (type == ObjectiveType.DonotTriggerAlarm)
            {
                return false;
            }
        }
        // Types not handled above, and kills with enough enemies still alive, can still be
        // finished.
        return true;
    }

    /// <summary>
    /// Writes ingameObjs as compact JSON, replacing AllLevelObjectives.json in the LocalDB
    /// directory.
    /// </summary>
    public void SaveObjectives()
    {
        bool jsonFormat = false;
        Debug.Log("************************");
        string strs = JsonUtility.ToJson(ingameObjs, jsonFormat);
        Debug.Log("str:"+ strs);
        File.WriteAllText(Utility.DataPathWithDirectory("LocalDB/") + "AllLevelObjectives.json", strs);
    }

    // One Shot Kill
    public bool IsKillEnemyObjectiveCompleted()
    {
        Objective[] objArray = levelObjectives;
        bool isInOneShot = false;

        // True if any kill objective has exactly reached its total; the array must not be null.
        foreach (Objective obj in objArray)
        {
            if(obj.objectiveType == ObjectiveType.KillEnemy)
            {
                if(obj.completedCount == obj.totalCount)
                {
                    isInOneShot = true;
                }
            }
        }
        return isInOneShot;
    }


}
