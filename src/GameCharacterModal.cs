/*
 * Takes a snapshot of the characters placed under the level's Characters object as GameCharacter
 * data. LoadCharactersData picks the level name and walks the direct children of
 * "<level>/Characters" under the MissionBaseLoader. It sorts each child by its components and
 * records its transform, enemy settings and active state. Its prefab path comes from
 * GetPathForCharacterType and GetEnemyPathForEnemyType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCharacterModal
{
    public GameCharacter[] characters;
    string selectedLevelName;
    /// <summary>
    /// The levelName argument wins over CurrentBaseName, and an empty result falls back to the
    /// MissionBaseLoader's levelname; the loader must exist, because the Characters object is
    /// looked up beneath it.
    /// </summary>
    public void LoadCharactersData(string levelName = null)
    {
        if(GameManager.Instance != null) {
            selectedLevelName = GameManager.Instance.CurrentBaseName;
        }

        if (levelName != null) {
            selectedLevelName = levelName;
        }

        MissionBaseLoader missionLoader = GameObject.FindObjectOfType<MissionBaseLoader>();
        if (selectedLevelName.Length == 0)
        {
            selectedLevelName = missionLoader.levelname;
        }

        string levelPath = selectedLevelName + "/Characters";
        GameObject assetsHandler = missionLoader.transform.Find(levelPath).gameObject;
        List<GameObject> characterssCollection = new List<GameObject>();
        foreach (Transform transform in assetsHandler.transform)
        {
            characterssCollection.Add(transform.gameObject);
        }

        characters = new GameCharacter[characterssCollection.Count];

        int index = 0;
        foreach (GameObject characterObject in characterssCollection)
        {
            GameCharacter character = new GameCharacter();
            character.patrolDisabled = false;
            string propName = GetProperAssetName(characterObject.name);
            // The type comes from the first match in the order EnemyPatrol, PlayerControl,
            // NarrativeEnemyBehaviour; an object with none of these becomes kNone.
            if (characterObject.GetComponent<EnemyPatrol>() != null)
            {
                character.objectType = CharacterType.kEnemy;
                // Patrol enemies also copy their patrol flag, level, hard level and carried key
                // items, while narrative enemies copy only their enemy type and action type.
                character.patrolDisabled = characterObject.GetComponent<EnemyPatrol>().patrolDisable;
                character.enemyType = characterObject.GetComponent<EnemyProperties>().currentEnemyType;
                character.enemyLevel = characterObject.GetComponent<EnemyPatrol>().propertiesComponent.enemyLevel;
                character.enemyHardLevel = characterObject.GetComponent<EnemyPatrol>().propertiesComponent.enemyHardLevel;
                character.hasKeyCard = characterObject.GetComponent<EnemyProperties>().hasKeyCard;
                character.hasFlashDrive = characterObject.GetComponent<EnemyProperties>().hasFlashDrive;
                character.hasRetinaKey = characterObject.GetComponent<EnemyProperties>().hasRetinaKey;
            }
            else if (characterObject.GetComponent<PlayerControl>() != null)
            {
                character.objectType = CharacterType.kHero;
            }
            else if (characterObject.GetComponent<NarrativeEnemyBehaviour>() != null)
            {
                character.objectType = CharacterType.kEnemy;
                character.enemyType = characterObject.GetComponent<NarrativeEnemyBehaviour>().currentEnemyType;
                character.actionType = characterObject.GetComponent<NarrativeEnemyBehaviour>().CurrentType;
            }

            else
            {
                character.objectType = CharacterType.kNone;
            }



            // Position is taken in world space, while rotation and scale are local.
            character.position = characterObject.transform.position;
            character.rotation = characterObject.transform.localEulerAngles;
            character.scale = characterObject.transform.localScale;
            character.path = GetPathForCharacterType(character.objectType, character.enemyType);

            characters[index] = character;
            character.name = characterObject.name;
            index = index + 1;
            // activeStatus is false for a character that is inactive in the hierarchy, including
            // one hidden by an inactive parent.
            character.activeStatus = true;
            if (!characterObject.activeInHierarchy)
            {
                character.activeStatus = false;
            }
        }
    }

    /// <summary>
    /// Strips the copy suffixes " (1)" through " (29)" from a name, e.g. "Guard (2)" becomes
    /// "Guard".
    /// </summary>
    string GetProperAssetName(string assetname)
    {
        for (int i = 1; i < 30; i++)
        {
            string itypename = " (" + i + ")";
            assetname = assetname.Replace(itypename, string.Empty);
        }
        return assetname;
    }

    /// <summary>
    /// Enemies get a path from their enemy type. Heroes, and every other type including kNone, get
    /// Hero_Replay while a replay plays or VIDEO_RECORD is set, and Hero otherwise.
    /// </summary>
    string GetPathForCharacterType(CharacterType type, EnemyType enemyType)
    {
        string path = string.Empty;
        if (type == CharacterType.kEnemy)
        {
            path = GetEnemyPathForEnemyType(enemyType);

        }
        else if (type == CharacterType.kHero)
        {
            if(GameManager.Instance.replayManager != null && GameManager.Instance.replayManager.playReplay) {
                path = "Prefabs/Lvl_Prefabs/Hero_Replay";
            } else if(GameConstants.VIDEO_RECORD) {
                path = "Prefabs/Lvl_Prefabs/Hero_Replay";
            } else {
                path = "Prefabs/Lvl_Prefabs/Hero";
            }
            
        }
        else if(GameManager.Instance.replayManager != null && GameManager.Instance.replayManager.playReplay) {
            path = "Prefabs/Lvl_Prefabs/Hero_Replay";
        } else if(GameConstants.VIDEO_RECORD) {
            path = "Prefabs/Lvl_Prefabs/Hero_Replay";
        } else {
            path = "Prefabs/Lvl_Prefabs/Hero";
        }
        
        return path;
    }

    /// <summary>
    /// Maps an enemy type to its prefab path; kDave and kMeetGazelle return null, and any type not
    /// listed falls back to the basic Enemy prefab.
    /// </summary>
    string GetEnemyPathForEnemyType(EnemyType enemyType)
    {
        string path = null;
        switch (enemyType)
        {
            case EnemyType.kNormal1:
                path = "Prefabs/Lvl_Prefabs/Enemies/Enemy";
                break;
            case EnemyType.kNormal2:
                path = "Prefabs/Lvl_Prefabs/Enemies/SecondEnemy";
                break;
            case EnemyType.kNormal3:
                path = "Prefabs/Lvl_Prefabs/Enemies/NormalEnemy2";
                break;
            case EnemyType.kNormal4:
                path = "Prefabs/Lvl_Prefabs/Enemies/NormalEnemy3";
                break;
            case EnemyType.kBernal:
                path = "Prefabs/Lvl_Prefabs/Enemies/BernalEnemy";
                break;

            //narrative enemies
            case EnemyType.kVincentius:
                path = "Prefabs/Lvl_Prefabs/Enemies/VincentniusSkin1";
                break;
            case EnemyType.kVincentius2:
                path = "Prefabs/Lvl_Prefabs/Enemies/VincentniusSkin2";
                break;
            case EnemyType.kBartolo1:
                path = "Prefabs/Lvl_Prefabs/Enemies/BazookaSkin1";
                break;
            case EnemyType.kBartolo2:
                path = "Prefabs/Lvl_Prefabs/Enemies/BazookaSkin2";
                break;
            case EnemyType.kCharlie:
                path = "Prefabs/Lvl_Prefabs/Enemies/Charlie";
                break;
            case EnemyType.kDave:
                break;
            case EnemyType.kMeetGazelle:
                break;


            case EnemyType.kRobotDogs:
                path = "Prefabs/Lvl_Prefabs/Enemies/RoboticDog";
                break;
            case EnemyType.kDogs:
                path = "Prefabs/Lvl_Prefabs/Enemies/dogs";
                break;
				
			case EnemyType.kPoppy:
                path = "Prefabs/Lvl_Prefabs/Enemies/Poppy";
                break;
			case EnemyType.kSceintist:
                path = "Prefabs/Lvl_Prefabs/Enemies/Scientist";
                break;

				

            default:
                path = "Prefabs/Lvl_Prefabs/Enemies/Enemy";
                break;
        }
        return path;


    }

}
