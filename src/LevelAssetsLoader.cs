/*
 * Saves and restores a level's placed assets and its characters as JSON files in LocalDB/Levels,
 * named after the current base. The level name is GameManager.CurrentBaseName, or the scene's
 * MissionBaseLoader levelname when that is empty. Reloading first destroys the existing children
 * of the relevant parent, then instantiates each stored prefab from Resources by its path and
 * reapplies position, scale and rotation. File.ReadAllText throws when the file is missing, so a
 * save must exist before a reload.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class LevelAssetsLoader : MonoBehaviour
{
    public string RequiredLevelName;

    void Start()
    {
    }

    void SaveGameObjects()
    {
        bool prettyPrint = false;

        GameAssetModal gameAssetModal = new GameAssetModal();
        gameAssetModal.LoadAssetsData();

        // prettyPrint false makes JsonUtility write compact single-line JSON.
        string levelAssetDataStr = JsonUtility.ToJson(gameAssetModal, prettyPrint);
        string levelName = GameManager.Instance.CurrentBaseName;

        // The fallback needs a MissionBaseLoader in the scene; FindObjectOfType returns null when
        // there is none and the next line then throws.
        if (levelName.Length == 0)
        {
            MissionBaseLoader levelLoader = GameObject.FindObjectOfType<MissionBaseLoader>();
            levelName = levelLoader.levelname;
        }

        // For a level named Base1 this writes Base1_LevelAssets.json in that directory.
        File.WriteAllText(Utility.DataPathWithDirectory("LocalDB/Levels/") + levelName + "_LevelAssets.json", levelAssetDataStr);
    }

    void ReloadGameObjects()
    {
        // Destroy takes effect at the end of the frame, so the old children still exist while the
        // new ones are created but are gone afterwards.
        RemoveAllGameObjects();
        CreateObjectsFromSession();
    }

    void RemoveAllGameObjects()
    {
        string levelName = GameManager.Instance.CurrentBaseName;

        if (levelName.Length == 0)
        {
            MissionBaseLoader levelLoader = GameObject.FindObjectOfType<MissionBaseLoader>();
            levelName = levelLoader.levelname;
        }
        // Instantiated objects get the suffix "(Clone)", so a base named Base1 may appear in the
        // scene as Base1(Clone).
        var parentObj = GameObject.Find(levelName);

        if (parentObj == null)
        {
            levelName = string.Concat(levelName, "(Clone)");
            parentObj = GameObject.Find(levelName);
        }

        var LevelAssetsObj = parentObj.transform.Find("LevelAssets").gameObject;

        var allChildren = new List<GameObject>();

        // Children are gathered into a list first and then destroyed one by one.
        foreach (Transform child in LevelAssetsObj.transform)
        {
            allChildren.Add(child.gameObject);
        }

        foreach (GameObject member in allChildren)
        {
            GameObject.Destroy(member);
        }
    }

    void CreateObjectsFromSession()
    {
        string levelName = GameManager.Instance.CurrentBaseName;

        if (levelName.Length == 0)
        {
            MissionBaseLoader levelLoader = GameObject.FindObjectOfType<MissionBaseLoader>();
            levelName = levelLoader.levelname;
        }

        var parentObj = GameObject.Find(levelName);

        if (parentObj == null)
        {
            // levelName itself keeps no suffix here, so the file path below still uses the plain
            // base name.
            parentObj = GameObject.Find(string.Concat(levelName, "(Clone)"));
        }

        var LevelAssetsObj = parentObj.transform.Find("LevelAssets").gameObject;

        string levelAssetDataStr = System.IO.File.ReadAllText(Utility.DataPathWithDirectory("LocalDB/Levels/") + levelName + "_LevelAssets.json");

        var levelAssetData = JsonUtility.FromJson<GameAssetModal>(levelAssetDataStr);
        foreach (var assetData in levelAssetData.LevelAssets)
        {
            string path = assetData.path;

            GameObject newObj = null;

            if (Resources.Load(path))
            {
                newObj = Instantiate(Resources.Load(path)) as GameObject;
            }
            else if (Resources.Load(path))
            {
                newObj = Instantiate(Resources.Load(path)) as GameObject;
            }

            // Paths that Resources cannot load produce no object and are skipped.
            if (newObj != null)
            {
                // The new object has no parent yet, so these values are set in world space;
                // SetParent with its default keeps the world pose, so the stored position is not
                // reinterpreted relative to LevelAssets.
                newObj.transform.localPosition = assetData.position;
                newObj.transform.localScale = assetData.scale;
                newObj.transform.eulerAngles = assetData.rotation;
                newObj.transform.SetParent(LevelAssetsObj.transform);
            }
        }
    }

    void SaveCharacterProperties()
    {

        bool prettyPrint = false;

        GameCharacterModal gameCharacterModal = new GameCharacterModal();
        gameCharacterModal.LoadCharactersData(null);

        string levelCharacterDataStr = JsonUtility.ToJson(gameCharacterModal, prettyPrint);
       string levelName = GameManager.Instance.CurrentBaseName;

        if (levelName.Length == 0)
        {
            MissionBaseLoader levelLoader = GameObject.FindObjectOfType<MissionBaseLoader>();
            levelName = levelLoader.levelname;
        }

        // Characters go to a separate file, e.g. Base1_Characters.json, next to the assets file.
        File.WriteAllText(Utility.DataPathWithDirectory("LocalDB/Levels/") + levelName + "_Characters.json",levelCharacterDataStr);

    }

    void ReloadCharacters()
    {
        RemoveGameCharacters();

        string levelName = GameManager.Instance.CurrentBaseName;

        // The loader is always looked up here because characters are parented under its Characters
        // child.
        MissionBaseLoader levelLoader = GameObject.FindObjectOfType<MissionBaseLoader>();
        if (levelName.Length == 0)
        {
            levelName = levelLoader.levelname;
        }

        var parentObj = levelLoader.transform.Find("Characters").gameObject;

        string levelCharacterDataStr = System.IO.File.ReadAllText(Utility.DataPathWithDirectory("LocalDB/Levels/") + levelName + "_Characters.json");
        var levelAssetData = JsonUtility.FromJson<GameCharacterModal>(levelCharacterDataStr);

        // The enemy list is emptied so that it holds only the enemies created from this file.
        LevelManager.Instance.enemyController.enemiesList.Clear();

        foreach (var assetData in levelAssetData.characters)
        {
            string path = assetData.path;

            GameObject instance = null;
            if (Resources.Load(path))
            {
                instance = Instantiate(Resources.Load(path)) as GameObject;
            }
            else
            {
                path = assetData.path;
                if (Resources.Load(path))
                {
                    instance = Instantiate(Resources.Load(path)) as GameObject;
                }
            }

            // Enemy entries register their EnemyPatrol with the enemy controller and copy the
            // saved patrol flag and enemy level onto it.
            if (assetData.objectType == CharacterType.kEnemy)
            {
                LevelManager.Instance.enemyController.enemiesList.Add(instance.GetComponent<EnemyPatrol>());
                instance.GetComponent<EnemyPatrol>().patrolDisable = assetData.patrolDisabled;
                instance.GetComponent<EnemyPatrol>().propertiesComponent.enemyLevel = assetData.enemyLevel;
            }

            if (instance != null)
            {
                instance.transform.localPosition = assetData.position;
                instance.transform.localScale = assetData.scale;
                instance.transform.eulerAngles = assetData.rotation;
                instance.transform.SetParent(parentObj.transform);

                // The hero instance becomes LevelManager's player controller, which the camera is
                // pointed at after the loop.
                if (assetData.objectType == CharacterType.kHero)
                {
                    LevelManager.Instance.playerController = instance.GetComponent<PlayerControl>();
                }
            }
        }

        LevelManager.Instance.cameraController.playerTransform = LevelManager.Instance.playerController.transform;
    }

    void RemoveGameCharacters()
    {
        string levelName = GameManager.Instance.CurrentBaseName;

        MissionBaseLoader levelLoader = GameObject.FindObjectOfType<MissionBaseLoader>();
        if (levelName.Length == 0)
        {
            levelName = levelLoader.levelname;
        }

        var parentObj = levelLoader.transform.Find("Characters").gameObject;

        var allChildren = new List<GameObject>();

        foreach (Transform child in parentObj.transform)
        {
            allChildren.Add(child.gameObject);
        }

        foreach (GameObject member in allChildren)
        {
            GameObject.Destroy(member);
        }
    }

}
