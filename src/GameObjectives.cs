/*
 * Holds the objective sets for all levels, loaded from the JSON text asset DataFiles/AllObjectives
 * through JsonUtility. Objectives are looked up by level name, with the BaseBuilder entry as the
 * fallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameObjectives
{
    public List<ObjectiveModal> AllLevelObjectives;

    public GameObjectives()
    {
        AllLevelObjectives = new List<ObjectiveModal>();
    }

    public void InitializeAllObjectives()
    {

    }

    public void LoadObjectives()
    {
        string filePath = "DataFiles/AllObjectives";
        TextAsset file = Resources.Load<TextAsset>(filePath);
        // If the asset is missing, the list stays as it was, which is empty after construction.
        if (file != null)
        {
            GameObjectives gameObjectives = JsonUtility.FromJson<GameObjectives>(file.text);
            AllLevelObjectives = gameObjectives.AllLevelObjectives;
        }
    }

    public ObjectiveModal GetObjectiveModalForLevel(string levelname)
    {
        ObjectiveModal returnObject = null;

        foreach (ObjectiveModal objective in AllLevelObjectives)
        {
            if (objective.levelName == levelname)
            {
                return objective;
            }
        }

        // With no exact match, the BaseBuilder entry is used instead. If several match, the last
        // one wins, and null comes back if there is none.
        levelname = "BaseBuilder";
        foreach (ObjectiveModal objective in AllLevelObjectives)
        {
            if (objective.levelName == levelname)
            {
                returnObject = objective;
            }
        }
        return returnObject;
    }
}
