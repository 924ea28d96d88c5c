/*
 * Serializable record pairing a level name with its objective array; its load and save methods
 * have empty bodies.
 */
using UnityEngine;

[System.Serializable]
public class ObjectiveModal {

    public string levelName;
    public Objective[] AllObjectives;

    public ObjectiveModal()
    {
        
    }

    public void Init(string name)
    {
        levelName = name;
    }

    public void LoadObjectiveData()
    {
    }

    public void SaveObjectiveData()
    {
    }
}
