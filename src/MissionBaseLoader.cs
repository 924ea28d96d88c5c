/*
 * Builds the playable scene for a mission, a base builder session or a replay, chosen in Start
 * from the game manager's level type and names. For a mission, coroutines run in a fixed chain:
 * the hero is created from a per-level JSON file under the Characters child, then the level prefab
 * is instantiated under this object, then the camera, main driver, components and enemies are set
 * up against it. Assets come from Resources when the level editor constant is set and from the
 * asset bundle manager otherwise. Each stage waits for the end of a frame before acting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class MissionBaseLoader : MonoBehaviour {

	public string levelname;

    public BaseBuilderLoader gameManger;

    // Use this for initialization
    void Start ()
    {
        // Runs before every branch, so the level code lookup and the asset loads below see the KM_
        // name.
        if(levelname == "New_Level1") {
            levelname = "KM_Level1";
        }

        if(GameManager.Instance.levelStates != null)
        {
            // Play test, PVP and profile viewing build the base builder layout instead of a
            // mission prefab and skip the rest of Start.
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
            {
                StartCoroutine(CreateBaseBuilderLevel());
                return;
            }
        }

        if (GameManager.Instance.levelStates != null)
        {
            // Replays take the same base builder route through CreateLevelReplay.
            if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            {
                StartCoroutine(CreateLevelReplay());
                return;
            }
        }


        // A base name already set on the game manager takes priority over levelname, and in that
        // case no level code is stored. If both are empty nothing is loaded.
        if (GameManager.Instance.CurrentBaseName.Length > 0)
        {
            StartCoroutine(loadLevelWithName(GameManager.Instance.CurrentBaseName));
        }
        else if(levelname.Length > 0)
        {
            LoadLevelDirectlyFromMissionScene();
        }
    }


    /// <summary>
    /// Maps KM_Level1 to KM_Level19 onto L1 to L19, for example KM_Level12 gives L12; null or any
    /// other name gives an empty string.
    /// </summary>
    private string GetCodeWithPrefabName(string levelname)
    {
        string code = string.Empty;

        if (levelname != null)
        {
            switch(levelname)
            {
                case "KM_Level1":
                    code = "L1";
                    break;
                case "KM_Level2":
                    code = "L2";
                    break;
                case "KM_Level3":
                    code = "L3";
                    break;
                case "KM_Level4":
                    code = "L4";
                    break;
                case "KM_Level5":
                    code = "L5";
                    break;
                case "KM_Level6":
                    code = "L6";
                    break;
                case "KM_Level7":
                    code = "L7";
                    break;
                case "KM_Level8":
                    code = "L8";
                    break;
                case "KM_Level9":
                    code = "L9";
                    break;
                case "KM_Level10":
                    code = "L10";
                    break;
                case "KM_Level11":
                    code = "L11";
                    break;
                case "KM_Level12":
                    code = "L12";
                    break;
                case "KM_Level13":
                    code = "L13";
                    break;
                case "KM_Level14":
                    code = "L14";
                    break;
                case "KM_Level15":
                    code = "L15";
                    break;
                case "KM_Level16":
                    code = "L16";
                    break;
                case "KM_Level17":
                    code = "L17";
                    break;
                case "KM_Level18":
                    code = "L18";
                    break;
                case "KM_Level19":
                    code = "L19";
                    break;
            }
        }
        return code;
    }


    private void LoadLevelDirectlyFromMissionScene()
    {
        // The code is worked out before the load starts; the load and SetCode then run as two
        // separate coroutines, so neither waits for the other.
        string code = GetCodeWithPrefabName(levelname);

        // trigger level load
        StartCoroutine(loadLevelWithName(levelname));

        // set up game session properties
        StartCoroutine(SetCode(code));
    }


    /// <summary>
    /// After 0.6 seconds stores the level code as the session's current level and levelname as the
    /// base name. ObjectiveController.Init reads this code to pick the level's objectives.
    /// </summary>
    IEnumerator SetCode(string code)
    {
        // wait for short seconds
        yield return new WaitForSeconds(0.6f);

        GameManager.Instance.gameSessionHandler.currentLevel = code;
        GameManager.Instance.CurrentBaseName = levelname;
    }

    /// <summary>
    /// The hero is created first, and LoadCharactersAndOtherDrivers later activates the player
    /// controller that CreatePlayerCharacter assigns. When the level manager's editor flag is set,
    /// no hero is made.
    /// </summary>
    IEnumerator loadLevelWithName(string levelname)
    {
        yield return new WaitForEndOfFrame();

        if (!LevelManager.Instance.EditorEnabled)
        {
            yield return StartCoroutine(CreatePlayerCharacter());           
        }
        // Load the rest of the levelAssets
        yield return StartCoroutine(LoadLevelAssets(levelname));
    }

    IEnumerator LoadLevelAssets(string levelname)
    {
        // wait for a frame
        yield return new WaitForEndOfFrame();

        GameObject obj = null;

        // Restart the music again
        SoundManager.Instance.PlayMusic(AudioSources.Instance.audioSources[0],"sfx_music_exploration",false,1f);

        // With the level editor constant set, the prefab is read from Resources under
        // Prefabs/Lvl_Prefabs; otherwise it comes from the asset bundle whose bundle name and
        // asset name both equal levelname.
        if (GameConstants.LEVEL_EDITOR)
        {
            // Editor mode load from res
            string levelPath = "Prefabs/Lvl_Prefabs/" + levelname;

            ResourceRequest request = Resources.LoadAsync( levelPath);
            if (request.isDone)
            {
                yield return null;
            }

            // Instantiate entire level
            obj = Instantiate(request.asset as GameObject);
        }
        else
        {
            GameObject levelAsss = GameManager.Instance.assetBundleManager.GetAssetFromBundle(levelname, levelname) as GameObject;
            if(levelAsss != null)
            {
                obj = Instantiate(levelAsss);
            }
        }

        // The clone is renamed to levelname, dropping the (Clone) suffix Unity adds, then placed
        // at the origin of this loader's local space.
        obj.name = levelname;

        // Set the transform of the level Assets
        obj.transform.SetParent(this.transform);
        Vector3 pos = new Vector3(0, 0, 0f);
        obj.transform.localPosition = pos;

        yield return StartCoroutine(LoadCharactersAndOtherDrivers(obj));
    }

    /// <summary>
    /// Expects the level prefab to have a child named Extents with a BoxCollider2D that bounds the
    /// camera. A ComponentsLoader child, when present, replaces the level manager's component
    /// loader; otherwise the one already on LevelManager is used.
    /// </summary>
    IEnumerator LoadCharactersAndOtherDrivers(GameObject obj)
    {

        yield return new WaitForEndOfFrame();

        // init camera controller
        CameraController cameraController = LevelManager.Instance.cameraController;
        // Extents must be assigned before InitCameraController runs below.
        cameraController.extents = obj.transform.Find("Extents").GetComponent<BoxCollider2D>();

		// Init level components
        if (obj.transform.Find("ComponentsLoader") != null)
        {
            var compList = obj.transform.Find("ComponentsLoader").GetComponent<ComponentsLoader>();
            LevelManager.Instance.componentLoader = compList;
        }

        // init camera controller
        cameraController.InitCameraController();

		LevelManager.Instance.mainDriver.InitMainDriver ();

        // Assign properties of the components
        StartCoroutine(LevelManager.Instance.componentLoader.AssignComponentsOnDelay());

        // Outside play tests the hero was created inactive by CreatePlayerCharacter; it is
        // switched on here once the level exists.
        LevelManager.Instance.playerController.gameObject.SetActive(true);

        // Load the enemies
        LevelManager.Instance.enemyController.LoadEnemies();

        // Desable the Level Scene drivers
        if (GameManager.Instance.levelStates == null || GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
        {
            // Outside base builder play tests the loading panel is told the Mission scene has
            // finished; play tests skip this.
            GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().OnSceneLoadDidFinishedTemp("Mission");
        }

        // Called by name after one second, so renaming ReloadAllShaders breaks this call without a
        // compile error.
        Invoke("ReloadAllShaders", 1.0f);
    }

    /// <summary>
    /// Builds the base builder layout through LevelManager and bounds the camera by the
    /// BoxCollider2D on the scene object named MissionBase, which must exist. CreateLevelReplay
    /// runs the same steps.
    /// </summary>
    IEnumerator CreateBaseBuilderLevel()
    {
        yield return new WaitForEndOfFrame();


        LevelManager.Instance.LoadBaseBuilder();

        // init camera controller
        CameraController cameraController = LevelManager.Instance.cameraController;
        cameraController.extents = GameObject.Find("MissionBase").GetComponent<BoxCollider2D>();

        // init camera controller
        cameraController.InitCameraController();

        LevelManager.Instance.mainDriver.InitMainDriver();
    }

    /// <summary>
    /// Reads the level's character list and instantiates each hero entry; other character types in
    /// the file are skipped.
    /// </summary>
    IEnumerator CreatePlayerCharacter()
    {
        // if baseName is not set, use load level name as level name to load characters
        if (GameManager.Instance.CurrentBaseName.Length <= 0)
        {
            // Falls back to levelname, so the character file name and the later base name match
            // the mission prefab.
            GameManager.Instance.CurrentBaseName = levelname;
        }

        // Get the object starter position to load the character
        string selectedLevelName = GameManager.Instance.CurrentBaseName;


        // the serialized components prefab for loading the components
        GameObject levelAssets = (this.transform.Find("Characters")).gameObject;

        //load Characters Data

        string assetPath = "DataFiles/LevelCharacters/" + selectedLevelName + "_Characters";
        // Loads DataFiles/LevelCharacters/<base name>_Characters from Resources, for example
        // KM_Level3_Characters for KM_Level3.
        var txt = Resources.Load<TextAsset>(assetPath);
        Debug.Log("laodingCharactersfrom: " + assetPath);

        if (txt == null)
        {
            yield return null;
        }

        // Parse the characters data from JSON
        GameCharacterModal assetsdata = JsonUtility.FromJson<GameCharacterModal>(txt.text);

        foreach (var asset in assetsdata.characters)
        {
            if (asset.objectType == CharacterType.kHero)
            {
                string assetName = "Hero";
                // Video recording swaps in the Hero_Replay prefab, both for the bundle and for the
                // Resources path.
                if(GameConstants.VIDEO_RECORD)
                {
                    assetName = "Hero_Replay";
                }

                GameObject characterObj = null;

                // Name of the platform = Character name
                // Platform needs to be Instantiated properly
                if (!GameConstants.LEVEL_EDITOR)
                {
                    // The bundle name and the asset name are both the prefab name.
                    GameObject levelAsss = GameManager.Instance.assetBundleManager.GetAssetFromBundle(assetName, assetName) as GameObject;
                    if (levelAsss != null)
                    {
                        characterObj = Instantiate(levelAsss);
                    }
                    
                }
                else
                {
                    string path = string.Empty;

                    if (GameConstants.VIDEO_RECORD)
                    {
                        path = "Prefabs/Lvl_Prefabs/Hero_Replay";
                    }
                    else
                    {
                        path = "Prefabs/Lvl_Prefabs/Hero";
                    }

                    // Editor mode load from res
                    ResourceRequest request = Resources.LoadAsync(path);
                    if (request.isDone)
                    {
                        yield return null;
                    }
                    characterObj = Instantiate(request.asset as GameObject);
                    
                }

                if(characterObj != null)
                {
                    // Only x and y come from the data; z is fixed at 11, and the rotation is taken
                    // from the data as Euler angles.
                    characterObj.transform.position = new Vector3(asset.position.x, asset.position.y, 11f);
                    characterObj.transform.localScale = new Vector3(characterObj.transform.localScale.x, characterObj.transform.localScale.y, characterObj.transform.localScale.z);
                    characterObj.transform.eulerAngles = asset.rotation;

                    // Kept inactive except in base builder play tests;
                    // LoadCharactersAndOtherDrivers activates the player later.
                    if (GameManager.Instance.levelStates == null || GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
                    {
                        characterObj.SetActive(false);
                    }
                    // Set the object as child of this level object
                    characterObj.transform.SetParent(levelAssets.transform);
                    // Each hero found overwrites the player controller, so with several heroes the
                    // last one is used.
                    LevelManager.Instance.playerController = characterObj.GetComponent<PlayerControl>();
                }
            }
        }
    }

    IEnumerator CreateLevelReplay()
    {
        yield return new WaitForEndOfFrame();


        LevelManager.Instance.LoadBaseBuilder();

        // init camera controller
        CameraController cameraController = LevelManager.Instance.cameraController;
        cameraController.extents = GameObject.Find("MissionBase").GetComponent<BoxCollider2D>();

        // init camera controller
        cameraController.InitCameraController();

        LevelManager.Instance.mainDriver.InitMainDriver();
    }

    /// <summary>
    /// Drops the references to the base builder loader and the level name when the object is
    /// destroyed.
    /// </summary>
    public void OnDestroy()
    {
        gameManger = null;
        levelname = null;
    }

    private void Awake()
    {
    }


    /// <summary>
    /// Target of the delayed Invoke in LoadCharactersAndOtherDrivers; it does nothing.
    /// </summary>
    void ReloadAllShaders()
    {
    }

    // Utility Functions

    private T AddComponent<T>() where T : MonoBehaviour
    {
        // Returns the existing component of type T when there is one, so repeated calls never add
        // a second copy.
        T component = GetComponent<T>();
        if (component == null)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }
}
