/*
 * Scene-level loader for the base builder. On Awake it picks the game session that matches the
 * loaded level type, creating a replay session from file when needed, and spawns the MissionBase
 * prefab with its music. Start shows a pending level-up alert and, after a short delay, spawns the
 * loading animation panel, to which the door animation methods forward. The static Instance
 * property finds the loader by scene and level type, and OnDestroy clears it along with the cached
 * references.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;


#region Old Base Builder Loader

public class BaseBuilderLoader : MonoBehaviour
{
    [HideInInspector]
    public GameObject mobilityArrows;
    public GameObject roomBase;
    private RoomLayoutHandler _roomLayoutHandler = null;
    private GameSession gameSession = null;
    private static BaseBuilderLoader m_Instance;
    private bool alreadyloaded = false;

    public GameObject baseLoadingPanel = null;



    private GameObject doorGlow;
    private Animator mainDoorOpenAnim;
    private int openDoorAnimHash = Animator.StringToHash("Opening");
    private int closeDoorAnimHash = Animator.StringToHash("Closing");


    /// <summary>
    /// Resolves the loader lazily: in the base builder scene or editor it looks up the GameObject
    /// named BaseBuilderLoader, while replay and play-test levels take it from LevelManager.
    /// Whenever a LevelManager exists, its basebuilder replaces whatever was found, even when
    /// m_Instance was already set. The setter ignores its value and only clears the cache.
    /// </summary>
    public static BaseBuilderLoader Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject baseBuilderLoader = null;
                GameManager gm = GameManager.Instance;


                if (SceneManager.GetActiveScene().name == "BaseBuilder" ||
                    (gm.levelStates != null && (gm.levelStates.LevelType == LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR ||
                   GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "BaseBuilder")))
                {

                    baseBuilderLoader = GameObject.Find("BaseBuilderLoader");

                    if (baseBuilderLoader != null)
                    {
                        m_Instance = baseBuilderLoader.GetComponent<BaseBuilderLoader>();
                    }
                }
                else
                {
                    if (gm.levelStates != null && (gm.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                         gm.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gm.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE))
                    {
                    }
                    else
                    {
                        if (gm.levelStates != null && (
                            gm.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                            gm.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
                            gm.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY
                            ))
                        {
                            if (LevelManager.Instance != null)
                            {
                                m_Instance = LevelManager.Instance.basebuilder;
                            }
                        }
                    }
                }




               
                if (gm.levelStates != null && gm.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
                {
                    m_Instance = LevelManager.Instance.basebuilder;
                }

                if (gm.levelStates != null && gm.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
                {
                    m_Instance = LevelManager.Instance.basebuilder;
                }
            }

            if (LevelManager.Instance != null)
            {
                m_Instance = LevelManager.Instance.basebuilder;
            }
            
            return m_Instance;
        }
        set
        {
            m_Instance = null;
        }
    }

    public RoomLayoutHandler roomLayoutHandler
    {
        get
        {
            return _roomLayoutHandler;
        }
        set
        {
            _roomLayoutHandler = value;
        }

    }

    public GameSession GameSession
    {
        get
        {
            return gameSession;
        }
    }

    /// <summary>
    /// The alreadyloaded flag makes this setup run once per component. PVP and profile viewing use
    /// the pvp session, while editor and play test use the player's own session. Replay also uses
    /// the pvp session, creating it and loading its mission base on first use; any other level type
    /// leaves gameSession null.
    /// </summary>
    void Awake()
    {
        if (!alreadyloaded)
        {
            alreadyloaded = true;

            GameManager gm = GameManager.Instance;


            if (gm != null && gm.levelStates != null)
            {

                if (gm.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gm.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
                {
                    gameSession = GameManager.Instance.gameSessionHandler.pvpGameSession;

                }
                else if (gm.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                         gm.levelStates.LevelType == LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR)
                {
                    gameSession = GameManager.Instance.gameSessionHandler.gameSession;
                }

                if (gm.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
                {

                    if (GameManager.Instance.gameSessionHandler.pvpGameSession == null)
                    {
                        GameManager.Instance.gameSessionHandler.pvpGameSession = new GameSession();

                        // The cheat flag loads the mission base from the local file instead of the
                        // replay file.
                        if (GameConstants.REPLAY_CHEAT)
                        {
                            GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase = MissionBaseModel.LoadFromFile(true);
                        }
                        else
                        {
                            GameManager.Instance.gameSessionHandler.pvpGameSession.missionbase = MissionBaseModel.LoadFromReplayFile();
                        }
                    }

                    gameSession = GameManager.Instance.gameSessionHandler.pvpGameSession;

                }



            }
            


            // Runs even when GameManager or its level states are missing.
            LoadBaseBuilder();

        }
    }


    /// <summary>
    /// The level-up flag is cleared before the alert is shown, so the alert appears only once.
    /// </summary>
    void Start()
    {

        // Show Level Up
        if (GameManager.Instance.gameSessionHandler.levelValidator.canShowLevelUp)
        {
            GameManager.Instance.gameSessionHandler.levelValidator.canShowLevelUp = false;
            GameManager.Instance.ShowLevelUpAlertWithInfo();
        }


        StartCoroutine(LoadSceneLoadingAnimPanel());


    }

   


   



    void LoadBaseBuilder()
    {

        // Spawns the mission base from Resources, names it MissionBase, places it first among its
        // siblings and starts the base builder music on the first audio source.
        roomBase = Instantiate(Resources.Load("Prefabs/BaseBuilder/MissionBase")) as GameObject;
        roomBase.name = "MissionBase";
        roomBase.transform.SetAsFirstSibling();
        SoundManager.Instance.PlayMusic(AudioSources.Instance.audioSources[0], "music_basebuilder", false, 1.0f);

    }

    IEnumerator LoadSceneLoadingAnimPanel()
    {
        // Until this 0.1 s delay ends, baseLoadingPanel is null and both door animation methods do
        // nothing.
        yield return new WaitForSeconds(0.1f);
        baseLoadingPanel = Instantiate(Resources.Load("Prefabs/DevPrefabs/EditorLoadingAnimation")) as GameObject;
    }


    public void PlayOpenDoorAnimation()
    {
        if (baseLoadingPanel != null)
            baseLoadingPanel.GetComponent<BaseLoadingAnim>().PlayOpenDoorAnimation();
    }

    public void PlayCloseDoorAnimation()
    {
        if (baseLoadingPanel != null)
            baseLoadingPanel.GetComponent<BaseLoadingAnim>().PlayCloseDoorAnimation();
    }



    public void SaveGameSeesion()
    {
        GameManager.Instance.gameSessionHandler.SaveAndUploadSession(true, false);
    }


    /// <summary>
    /// Returns the component of type T already on this GameObject, or adds one when none is there.
    /// </summary>
    T AddComponent<T>() where T : MonoBehaviour
    {
        T component = base.GetComponent<T>();

        if (component == null)
        {
            component = base.gameObject.AddComponent<T>();
        }

        return component;
    }


    /// <summary>
    /// Hides only the Arrows child; the mobilityArrows object itself stays active.
    /// </summary>
    public void DisableMobiliityArrows()
    {
        if (mobilityArrows != null)
        {
            mobilityArrows.transform.Find("Arrows").gameObject.SetActive(false);
        }
    }



    /// <summary>
    /// Schedules CloseDoor by name half a second later through Invoke.
    /// </summary>
    public void LevelEntryDoorOpened()
    {
        Invoke("CloseDoor", 0.5f);
    }

    private void CloseDoor()
    {

    }


    public void OnDestroy()
    {
        // Assigning Instance runs its setter, which clears the static cache so the next access
        // searches again.
        Instance = null;
        mobilityArrows = null;
        roomBase = null;
        _roomLayoutHandler = null;
        gameSession = null;

        doorGlow = null;
        mainDoorOpenAnim = null;

    }

}
#endregion
