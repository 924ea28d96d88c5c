/*
 * Serializable data for one character placed in a level: its type and enemy or action kind,
 * transform values, resource path, name, and flags for patrol, activity, carried keys and enemy
 * levels.
 */
using UnityEngine;

[System.Serializable]
public class GameCharacter { 
    public CharacterType objectType;
     public EnemyType enemyType;
     public ActionType actionType;
     public Vector3 position;
     public Vector3 scale;
     public Vector3 rotation;
     public string path;
        public string name;
        public bool patrolDisabled;
     public bool activeStatus;
        public bool hasKeyCard;
        public bool hasFlashDrive;
        public bool hasRetinaKey;
        public int enemyLevel;
    public int enemyHardLevel;
}
