/*
 * Creates, tracks and coordinates a level's enemies. It builds them from a per-level JSON
 * character file, or spawns extra ones at doors and lifts, and keeps them in enemiesList, with
 * sentry guns and wall turrets in lists of their own. Most public methods walk enemiesList, skip
 * dead or disabled members, and treat enemies as sharing a floor when their roomSizeCollider
 * objects match. Combat state flows outward: CanEnemiesTargetPlayer writes the player's combat
 * mode, and Update turns that into canPlayerHide every frame. Enemy voice lines go through
 * SoundManager with SoundCallBack, which Start wires so that isVOPlaying clears when a line ends.
 * Several steps run as coroutines or as Invoke calls by method name, so they finish on later
 * frames, and renaming an invoked method silently stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Passed to SoundManager.PlaySoundCallBack with every voice line. Start subscribes
    /// PlayingEnemyVOCompleted, so each finished line clears isVOPlaying.
    /// </summary>
    public event Action SoundCallBack;
    /// <summary>
    /// Holds the EnemyPatrol instances, living and dead, that every query walks. Awake replaces
    /// whatever the Inspector held with an empty list, and CreateEnemyCharacters clears it again
    /// before filling it. Narrative enemies never enter this list.
    /// </summary>
    public List<EnemyPatrol> enemiesList;
    [HideInInspector]
    public List<SentryGun> sentryGunsList;
    [HideInInspector]
    public List<WallTurret> wallTurretsList;
    /// <summary>
    /// When true, enemies get canLevelFinish so the level can end through the player's death.
    /// EnableLevelFinishTrigger sets it, and CreateEnemyCharacters reads it for each enemy it
    /// creates.
    /// </summary>
    public bool levelFinishedWithPlayerDeath;
    public float fieldOfView;
    /// <summary>
    /// Bounds only the hard-mode increment in CreateEnemyCharacters. Explicit hard levels taken
    /// from the data are not clamped.
    /// </summary>
    private const int ENEMEY_MAX_UPGRADE_LEVEL = 5;

    /// <summary>
    /// Parent transform for instantiated enemies: the "Characters" child of the MissionBaseLoader
    /// object. Start sets it for play test, PVP and replay, and CreateEnemyCharacters sets it
    /// otherwise. CreateEnemy needs it set before it runs.
    /// </summary>
    private GameObject levelAssets;

    [HideInInspector]
    public bool isVOPlaying;
    [HideInInspector]
    public bool canPlaySearchSound;
    [HideInInspector]
    public bool canPlayAwareSound;
    [HideInInspector]
    public bool canPlayForceAlertSound;
    [HideInInspector]
    public bool canPlayCameraAlertSound;
    [HideInInspector]
    public bool canPlayTargetSound = true;
    /// <summary>
    /// Cooldown gate for casual lines. It is cleared when one plays, and EnableCasualVOFlag
    /// restores it 25 seconds later.
    /// </summary>
    private bool canPlayCasualVO = true;

    /// <summary>
    /// Creating the lists here, before any Start runs, lets other components add to or query them
    /// without null checks. Any Inspector contents of enemiesList are discarded.
    /// </summary>
    void Awake()
    {
        sentryGunsList = new List<SentryGun>();
        enemiesList = new List<EnemyPatrol>();
        wallTurretsList = new List<WallTurret>();
    }

    // Use this for initialization
    void Start()
    {
        // levelStates may be null here. In that case levelAssets stays unset until
        // CreateEnemyCharacters assigns it.
        if (GameManager.Instance.levelStates != null)
        {
            // Play test and PVP never run CreateEnemyCharacters (see LoadEnemies), which is the
            // other place levelAssets is set, so these modes fetch the parent here for
            // CreateEnemy. Replay levels fetch it here as well.
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
                GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            {
                MissionBaseLoader loader = FindObjectOfType<MissionBaseLoader>();
                // Requires a MissionBaseLoader in the scene with a direct child named
                // "Characters". Otherwise the null from FindObjectOfType or Find makes this line
                // throw.
                levelAssets = loader.gameObject.transform.Find("Characters").gameObject;
            }
        }

        // Subscribed once per component lifetime; OnDestroy removes it again.
        SoundCallBack += PlayingEnemyVOCompleted;
    }

    /// <summary>
    /// Unsubscribes the handler added in Start. The null check skips the removal when the event has
    /// no subscribers.
    /// </summary>
    void OnDestroy()
    {
        if (SoundCallBack != null)
            SoundCallBack -= PlayingEnemyVOCompleted;
    }
    /// <summary>
    /// Entry point for populating the level. The coroutine only starts here and its enemies appear
    /// on a later frame, so the loop below reaches only enemies already in the list at call time.
    /// CreateEnemyCharacters flags its own enemies from levelFinishedWithPlayerDeath.
    /// </summary>
    public void LoadEnemies()
    {
        // Play test and PVP skip the character file entirely. LEVEL_REPLAY is not excluded, so it
        // loads the file as campaign levels do.
        if (GameManager.Instance.levelStates != null &&
            (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
             GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ))
        {
            //do not instantiate any characters in play test mode as this happens in play mode
        }
        else
        {
            // When the level editor is enabled, no characters are created here.
            if (!LevelManager.Instance.EditorEnabled)
            {
                //To create enemies in player finished with death trigger
                StartCoroutine(CreateEnemyCharacters());
            }
        }

        if (levelFinishedWithPlayerDeath)
        {
            for (int i = 0; i < enemiesList.Count; i++)
            {
                enemiesList[i].canLevelFinish = true;
            }
        }

        // Registers this controller with the replay's time-slot controller so playback can reach
        // the enemies. CreateEnemyCharacters registers it again after it finishes creating them.
        if (GameManager.Instance.replayManager.playReplay)
        {
            GameManager.Instance.replayManager.timeSlotDataController.enemyController.enemyController = this;
        }
    }
    /// <summary>
    /// Flags the current enemies and, through levelFinishedWithPlayerDeath, any enemies later built
    /// by CreateEnemyCharacters. Enemies spawned by CreateEnemy do not read the field.
    /// </summary>
    public void EnableLevelFinishTrigger()
    {
        levelFinishedWithPlayerDeath = true;
        for (int i = 0; i < enemiesList.Count; i++)
        {
            enemiesList[i].canLevelFinish = true;
        }
    }
    /// <summary>
    /// Builds the level's enemies from the JSON character file. It resolves the level name and
    /// loads the file from Resources. For each kEnemy entry it instantiates the prefab, from
    /// Resources in the level editor and from an asset bundle otherwise. It then places the enemy
    /// under levelAssets and applies the entry's patrol, item and level settings.
    /// </summary>
    IEnumerator CreateEnemyCharacters()
    {
        // Defers the work to the end of the current frame, so it never runs inside the LoadEnemies
        // call that started it.
        yield return new WaitForEndOfFrame();
        string selectedLevelName = string.Empty;
        MissionBaseLoader loader = FindObjectOfType<MissionBaseLoader>();
        // An empty CurrentBaseName means no base was chosen. The loader's levelname is used and
        // stored back, so later lookups such as CreateSentryGuns resolve the same file.
        if (GameManager.Instance.CurrentBaseName.Length <= 0)
        {
            selectedLevelName = loader.levelname;
            GameManager.Instance.CurrentBaseName = loader.levelname;
        }
        else
        {
            selectedLevelName = GameManager.Instance.CurrentBaseName;
        }

        levelAssets = loader.gameObject.transform.Find("Characters").gameObject;

        // Example: a level name "Base01" loads the TextAsset at
        // "DataFiles/LevelCharacters/Base01_Characters" from a Resources folder.
        string assetPath = "DataFiles/LevelCharacters/" + selectedLevelName + "_Characters";
        TextAsset charactersFile = Resources.Load<TextAsset>(assetPath);

        // If the file is missing, nothing is created and enemiesList keeps its earlier contents,
        // because the Clear below is never reached.
        if (charactersFile != null)
        {
            GameCharacterModal assetsdata = JsonUtility.FromJson<GameCharacterModal>(charactersFile.text);
            enemiesList.Clear();
            // A 1-based counter shared by ids and object names. It advances only for entries whose
            // prefab was instantiated, so a failed load leaves no gap in the numbering.
            int count = 1;
            foreach (GameCharacter asset in assetsdata.characters)
            {
                if (asset.objectType == CharacterType.kEnemy)
                {
                    string path = asset.path;
                    GameObject enemyObject = null;
                    if (GameConstants.LEVEL_EDITOR)
                    {
                        ResourceRequest request = Resources.LoadAsync(path);
                        if (request.isDone)
                        {
                            yield return null;
                        }
                        enemyObject = Instantiate(request.asset as GameObject);
                    }
                    else
                    {
                        // Example: path "Prefabs/Lvl_Prefabs/Enemies/Enemy" gives assetName
                        // "Enemy" and bundleName "Enemy_camp". A path without that prefix is left
                        // whole by Replace and gets "_camp" appended to the full path.
                        string assetName = path.Replace("Prefabs/Lvl_Prefabs/Enemies/", string.Empty);
                        string bundleName = assetName + "_camp";
                        // Each bundle loads once and is reused afterwards. This coroutine waits
                        // here until loading finishes before asking for the asset.
                        if (!GameManager.Instance.assetBundleManager.IsBundleLoaded(bundleName))
                        {
                            yield return StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme(
                                bundleName, false));
                        }

                        GameObject assetObj =
                           GameManager.Instance.assetBundleManager.GetAssetFromBundle(bundleName, assetName) as
                              GameObject;
                        // A missing asset leaves enemyObject null, so the entry is skipped without
                        // consuming a count.
                        if (assetObj != null)
                        {
                            enemyObject = Instantiate(assetObj);
                        }
                    }
                    if (enemyObject != null)
                    {
                        if (levelFinishedWithPlayerDeath)
                        {
                            enemyObject.GetComponent<EnemyPatrol>().canLevelFinish = true;
                        }
                        // Only x and y come from the data. z is fixed at 11.5, the same depth used
                        // for spawned enemies and door positions.
                        enemyObject.transform.position = new Vector3(asset.position.x,
                            asset.position.y, 11.5f);
                        // Only the sign of the saved x scale is used, to flip facing; magnitudes
                        // stay the prefab's. Example: prefab x 0.8 and saved x -1 give -0.8.
                        // Mathf.Sign treats 0 as positive.
                        enemyObject.transform.localScale = new Vector3(
                            Mathf.Sign(asset.scale.x) * Mathf.Abs(enemyObject.transform.localScale.x),
                            enemyObject.transform.localScale.y, enemyObject.transform.localScale.z);
                        enemyObject.transform.eulerAngles = asset.rotation;
                        // SetParent keeps the world position just assigned, because its default
                        // worldPositionStays is true.
                        enemyObject.transform.SetParent(levelAssets.transform);
                        // Patrolling enemies get the full setup and join enemiesList. Prefabs with
                        // NarrativeEnemyBehaviour are positioned and given an action instead, but
                        // are never tracked in the list.
                        if (enemyObject.GetComponent<EnemyPatrol>() != null)
                        {
                            enemyObject.GetComponent<EnemyPatrol>().CalculateBounds();
                            enemyObject.GetComponent<EnemyPatrol>().patrolDisable = asset.patrolDisabled;
                            // Item flags are copied straight from the entry to EnemyProperties.
                            enemyObject.GetComponent<EnemyProperties>().hasKeyCard = asset.hasKeyCard;
                            enemyObject.GetComponent<EnemyProperties>().hasFlashDrive = asset.hasFlashDrive;
                            enemyObject.GetComponent<EnemyProperties>().hasRetinaKey = asset.hasRetinaKey;
                            //Set enemyid for leap frog mission type to enemy
                            enemyObject.GetComponent<EnemyPatrol>().id = count;
                            // Level rules, traced. A saved enemyLevel of 0 gives level 1, or level
                            // 2 in hard mode when enemyHardLevel is also 0. A non-zero enemyLevel
                            // in hard mode uses enemyHardLevel when that is set; otherwise it
                            // takes the prefab's own enemyLevel plus one, capped at
                            // ENEMEY_MAX_UPGRADE_LEVEL (prefab 5 gives 6, clamped to 5). Outside
                            // hard mode it is simply the saved enemyLevel.
                            if (asset.enemyLevel == 0)
                            {
                                enemyObject.GetComponent<EnemyProperties>().enemyLevel = 1;
                                // With enemyLevel 0, a non-zero enemyHardLevel is not applied, and
                                // the enemy stays at level 1 even in hard mode.
                                if (GameManager.Instance.hardLevelSelected && asset.enemyHardLevel==0)
                                {
                                    enemyObject.GetComponent<EnemyProperties>().enemyLevel =
                                        enemyObject.GetComponent<EnemyProperties>().enemyLevel + 1;
                                }
                            }
                            else
                            {
                                if (GameManager.Instance.hardLevelSelected)
                                {
                                    if (asset.enemyHardLevel == 0)
                                    {
                                        // The increment starts from the level already on the
                                        // prefab's EnemyProperties, not from asset.enemyLevel.
                                        enemyObject.GetComponent<EnemyProperties>().enemyLevel =
                                            enemyObject.GetComponent<EnemyProperties>().enemyLevel + 1;
                                        if (enemyObject.GetComponent<EnemyProperties>().enemyLevel >
                                            ENEMEY_MAX_UPGRADE_LEVEL)
                                        {
                                            enemyObject.GetComponent<EnemyProperties>().enemyLevel =
                                                ENEMEY_MAX_UPGRADE_LEVEL;
                                        }
                                    }
                                    else
                                    {
                                        enemyObject.GetComponent<EnemyProperties>().enemyLevel = asset.enemyHardLevel;
                                    }
                                }
                                else
                                {
                                    enemyObject.GetComponent<EnemyProperties>().enemyLevel = asset.enemyLevel;
                                }
                            }
                            // The enemy joins the list only after its level is final. GetEnemyInfo
                            // is called last, once every property above is assigned.
                            enemiesList.Add(enemyObject.GetComponent<EnemyPatrol>());
                            enemyObject.GetComponent<EnemyProperties>().GetEnemyInfo();
                        }
                        else if (enemyObject.GetComponent<NarrativeEnemyBehaviour>() != null)
                        {
                            enemyObject.GetComponent<NarrativeEnemyBehaviour>().CalculateBounds();
                            // Entries saved without an action default to Death.
                            if (asset.actionType == ActionType.None)
                            {
                                enemyObject.GetComponent<NarrativeEnemyBehaviour>().CurrentType = ActionType.Death;
                            }
                            else
                            {
                                enemyObject.GetComponent<NarrativeEnemyBehaviour>().CurrentType = asset.actionType;
                            }
                        }

                        // Activation comes last, so entries saved as inactive still receive all
                        // setup and list membership.
                        enemyObject.gameObject.SetActive(asset.activeStatus);
                        // The object name is the same 1-based counter as the id; for example, the
                        // third created enemy is named "3".
                        enemyObject.name = string.Empty + count;
                        count++;
                    }
                }
            }
        }

        // Runs after every entry is processed, so replay playback sees the complete list.
        if (GameManager.Instance.replayManager.playReplay)
        {
            GameManager.Instance.replayManager.timeSlotDataController.enemyController.enemyController = this;
        }
    }

    /// <summary>
    /// Builds sentry guns from the same character file as CreateEnemyCharacters. Each kSentryGun
    /// entry is instantiated from Resources and parented under the loader's "Characters" child.
    /// Unlike enemies, sentries take their full saved position, including z, and their saved scale.
    /// </summary>
    IEnumerator CreateSentryGuns()
    {
        yield return new WaitForEndOfFrame();
        // An empty CurrentBaseName falls back to loader.levelname but, unlike
        // CreateEnemyCharacters, the name is not stored back.
        string selectedLevelName = GameManager.Instance.CurrentBaseName;
        MissionBaseLoader loader = FindObjectOfType<MissionBaseLoader>();
        if (selectedLevelName.Length == 0)
        {
            selectedLevelName = loader.levelname;
        }
        // A local that hides the levelAssets field; the field itself is not changed here.
        GameObject levelAssets = loader.transform.Find("Characters").gameObject;

        string assetPath = "DataFiles/LevelCharacters/" + selectedLevelName + "_Characters";
        TextAsset charactersFile = Resources.Load<TextAsset>(assetPath);

        if (charactersFile != null)
        {
            GameCharacterModal assetsdata = JsonUtility.FromJson<GameCharacterModal>(charactersFile.text);
            // This clears the sentry list, so enemies loaded by CreateEnemyCharacters are kept.
            sentryGunsList.Clear();
            // Numbers sentry names as "sentry1", "sentry2" and so on, in file order.
            int count = 1;
            foreach (GameCharacter asset in assetsdata.characters)
            {
                if (asset.objectType == CharacterType.kSentryGun)
                {
                    string path = asset.path;
                    GameObject sentryObject = null;
                    if (Resources.Load(path))
                    {
                        sentryObject = Instantiate(Resources.Load(path)) as GameObject;
                    }
                    else
                    {
                        path = asset.path;
                        if (Resources.Load(path))
                        {
                            sentryObject = Instantiate(Resources.Load(path)) as GameObject;
                        }
                    }
                    sentryGunsList.Add(sentryObject.GetComponent<SentryGun>());
                    if (sentryObject != null)
                    {
                        sentryObject.transform.position = asset.position;
                        sentryObject.transform.localScale = asset.scale;
                        sentryObject.transform.eulerAngles = asset.rotation;
                        sentryObject.transform.SetParent(levelAssets.transform);
                        sentryObject.name = "sentry" + count;
                        count++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-derives the player's hiding permission every frame.
    /// </summary>
    void Update() {
        UpdatePlayerHidingStatus();
    }
    /// <summary>
    /// Every listed enemy records replay data, including dead ones that are still in the list.
    /// </summary>
    public void RecordEnemiesReplayDataForWalk()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            enemiesList[i].RecordReplayData();
        }
    }

    /// <summary>
    /// Removes the first matching reference; the object stays in the scene. Afterwards, id lookups
    /// and IsEnemyDead no longer find this enemy, and CheckLevelFinishWhenEnemyDies counts over the
    /// shorter list.
    /// </summary>
    public void RemoveDeadEnemy(EnemyPatrol enemy)
    {
        enemiesList.Remove(enemy);
    }

    /// <summary>
    /// Pushes apart two shooting enemies that overlap in the alerted enemy's room. Living enemies
    /// sharing that room collider's GameObject are collected and each pair is tested. When a pair
    /// is under 3 units apart in x and under 2 in y, faces the same way and both are shooting, the
    /// first of the pair is tweened forward along its facing and then re-aims. Nothing happens when
    /// the alerted enemy has no room collider.
    /// </summary>
    public void CheckEnemiesAreAtSamePositionInFloor(EnemyPatrol currentAlertedEnemy)
    {
        if (currentAlertedEnemy.roomSizeCollider == null)
            return;
        List<EnemyPatrol> enemies = new List<EnemyPatrol>();
        //Create list of enemies in the same floor
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (!enemiesList[i].isEnemyDied && enemiesList[i].roomSizeCollider != null  &&

                currentAlertedEnemy.roomSizeCollider.gameObject ==
                enemiesList[i].roomSizeCollider.gameObject)
            {
                enemies.Add(enemiesList[i]);
            }
        }

        // Each pair with i<j is visited once. With zero or one collected enemies the body never
        // runs.
        for (int i = 0; i < enemies.Count && enemies.Count > 1; i++)
        {
            for (int j = (i + 1); j < enemies.Count; j++)
            {
                EnemyPatrol enemyOne = enemies[i];
                EnemyPatrol enemyTwo = enemies[j];
                if (!enemyOne.isEnemyDied && !enemyOne.isEnemyDied)
                {
                    if (enemyOne.IsShooting() || enemyTwo.IsShooting())
                    {
                        // Only horizontal and vertical gaps are measured; z plays no part.
                        float distanceFromEnemies = Mathf.Abs(enemyOne.transform.position.x - enemyTwo.transform.position.x);
                        float distanceFromEnemiesYAxis = Mathf.Abs(enemyOne.transform.position.y - enemyTwo.transform.position.y);
                        if (distanceFromEnemies <
                            3f && distanceFromEnemiesYAxis<2f)
                        {
                            // The sign of localScale.x is the facing: 1 for right and -1 for left,
                            // matching the flip applied in CreateEnemyCharacters.
                            float enemyOneScaleX = Mathf.Sign(enemyOne.transform.localScale.x);
                            float enemyTwoScaleX = Mathf.Sign(enemyTwo.transform.localScale.x);
                            if (enemyOneScaleX == enemyTwoScaleX && enemyOne.IsShooting() && enemyTwo.IsShooting())
                            {

                                GoTween moveEnemyTween = null;
                                float distanceFactor = 3f;
                                // x - 3*sign*(-1) equals x + 3*sign, a 3-unit step in the facing
                                // direction. An enemy at x 10 facing right targets x 13.
                                Vector3 newPosition = new Vector3(enemyOne.transform.position.x - (distanceFactor * enemyOneScaleX * -1),
                                  enemyOne.transform.position.y, enemyOne.transform.position.z);

                                // When the step passes the right patrol end it is shortened. With
                                // a right end of 12, extraoffset is 12 - 13 = -1, and the new x
                                // becomes 10 + 1 = 11 for a right-facing enemy.
                                if (newPosition.x > enemyOne.rightPatrolEndPosition.x)
                                       {
                                        if (!enemyOne.IsEnemyFallDown)
                                        {
                                            float extraoffset = enemyOne.rightPatrolEndPosition.x - newPosition.x;
                                            newPosition = new Vector3(enemyOne.transform.position.x + (extraoffset * enemyOneScaleX * -1),
                                               enemyOne.transform.position.y, enemyOne.transform.position.z);

                                            // The move happens only when this check returns false.
                                            bool isPath = enemyOne.CheckForGroundOrBalconyLayer(newPosition,
                                                    LevelManager.Instance.playerController.PlayerBoxCollider.bounds.center,
                                                    LayerMask.NameToLayer("Ground"));
                                            if (!isPath)
                                            {
                                                MoveEnemy(enemyOne, newPosition);
                                                
                                            }
                                        }
                                    }
                                else if (newPosition.x < enemyOne.leftPatrolEndPosition.x)
                                       {
                                        if (!enemyOne.IsEnemyFallDown)
                                        {
                                            float extraoffset = newPosition.x - enemyOne.leftPatrolEndPosition.x;
                                            newPosition = new Vector3(enemyOne.transform.position.x - (extraoffset * enemyOneScaleX * -1),
                                              enemyOne.transform.position.y, enemyOne.transform.position.z);

                                            bool isPath = enemyOne.CheckForGroundOrBalconyLayer(newPosition,
                                                    LevelManager.Instance.playerController.PlayerBoxCollider.bounds.center,
                                                    LayerMask.NameToLayer("Ground"));

                                            if (!isPath)
                                            {
                                                MoveEnemy(enemyOne, newPosition);
                                                 
                                            }
                                        }
                                    }
                                    else
                                    { 
                                        // Inside both patrol ends the full step is taken, provided
                                        // the enemy has not fallen.
                                        if (!enemyOne.IsEnemyFallDown)
                                        {
                                            MoveEnemy(enemyOne,newPosition);

                                        }
                                    }

                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tweens the enemy to the position over 0.1 seconds. Only on arrival is its trajectory path
    /// destroyed, retargeted and recreated, so aim follows the new spot. The tween is destroyed in
    /// its own completion handler through the captured variable, which is assigned before the
    /// handler is set.
    /// </summary>
    void MoveEnemy(EnemyPatrol enemy,Vector3 enemyPosition)
    {
        var moveEnemyTween = Go.to(enemy.gameObject.transform, 0.1f, new GoTweenConfig
            ().position(enemyPosition));
        
        moveEnemyTween.setOnCompleteHandler((ev) =>
        {
            //update enemy
            enemy.DestoryTrajectoryPath();
            enemy.TargetHeroCharcter();
            enemy.CreateTargetTrajectoryPath();
            moveEnemyTween.destroy();
        });

    }
    /// <summary>
    /// Hiding is allowed exactly when the player is out of combat mode, which
    /// CanEnemiesTargetPlayer maintains. With no player controller, the frame is skipped.
    /// </summary>
    void UpdatePlayerHidingStatus()
    {
        PlayerControl playerController = LevelManager.Instance.playerController;
        if (playerController == null)
            return;
        Vector3 playerTopRightPivot = playerController.PlayerBoxCollider.bounds.max;
        int enemyLayer = LayerMask.NameToLayer("Enemy");
        int groundLayer = LayerMask.NameToLayer("Ground");

        LayerMask layerMask = 1 << enemyLayer | 1 << groundLayer;
        if (playerController.IsPlayerInCombatMode)
        {
            playerController.canPlayerHide = false;
        }
        else
        {
            playerController.canPlayerHide = true;
        }
    }

    /// <summary>
    /// Alerts every other living, enabled enemy whose room collider shares the alerted enemy's
    /// GameObject. Enemies spawned walking and the alerting enemy itself are excluded. Returns
    /// early when the alerted enemy has no room.
    /// </summary>
    public void CheckAndAlertAllEnemiesInTheFloor(EnemyPatrol currentAlertedEnemy)
    {
        if (currentAlertedEnemy.roomSizeCollider == null)
            return;
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].isEnemyDied == false && !enemiesList[i].IsEnemyDisabled () && enemiesList[i].roomSizeCollider != null && enemiesList[i] != currentAlertedEnemy &&
                currentAlertedEnemy.roomSizeCollider.gameObject ==
                enemiesList[i].roomSizeCollider.gameObject &&
                enemiesList[i].spawnEnemyWalking == false)
            {
                enemiesList[i].AlertPlayer();
            }
        }
    }

    /// <summary>
    /// Uses the same room test against a room object passed in directly, so there is no alerting
    /// enemy to exclude. Enemies spawned walking are included here.
    /// </summary>
    public void CheckAndAlertAllEnemiesInTheCurrentFloor(GameObject currentRoom)
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].isEnemyDied == false && !enemiesList[i].IsEnemyDisabled() && enemiesList[i].roomSizeCollider != null &&
                currentRoom ==
                enemiesList[i].roomSizeCollider.gameObject)
            {
                enemiesList[i].AlertPlayer();
            }
        }
    }

    /// <summary>
    /// Matches CheckAndAlertAllEnemiesInTheCurrentFloor but calls AlertEnemyByCamera, so
    /// camera-triggered alerts take their own path in EnemyPatrol.
    /// </summary>
    public void CheckAndAlertAllEnemiesInTheCurrentFloorFromCamera(GameObject currentRoom)
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].isEnemyDied == false && !enemiesList[i].IsEnemyDisabled() && enemiesList[i].roomSizeCollider != null &&
                currentRoom ==
                enemiesList[i].roomSizeCollider.gameObject)
            {
                enemiesList[i].AlertEnemyByCamera();
            }
        }
    }

    //We Move Towards cufflink mine if it lies in the same room
    public void MoveEnemiesTowardsCufflinkMine(Vector3 minePosition,BoxCollider2D roomSizeMineCollider)
    {
        // A null collider means the mine has no room, and nobody moves. Disabled enemies are not
        // excluded here, unlike in the alert methods.
        if (roomSizeMineCollider != null)
        {
            for (int i = 0; i < enemiesList.Count; i++)
            {
                if (enemiesList[i].isEnemyDied == false && enemiesList[i].roomSizeCollider != null &&
                    roomSizeMineCollider.gameObject ==
                    enemiesList[i].roomSizeCollider.gameObject )
                {
                    enemiesList[i].MoveTowardsCufflinkMine(minePosition);
                }
            }
        }
    }

    /// <summary>
    /// Ends cufflink-mine mode for living, enabled enemies in the mine's room, all except hitEnemy.
    /// </summary>
    public void DisableCufflinkMode(GameObject mineRoomObject,EnemyPatrol hitEnemy)
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].isEnemyDied == false && !enemiesList[i].IsEnemyDisabled()  && enemiesList[i].roomSizeCollider != null && enemiesList[i] != hitEnemy &&
                mineRoomObject ==
                enemiesList[i].roomSizeCollider.gameObject)
            {
                enemiesList[i].DisableCufflinkMineMode();
            }
        }
    }

    //Here we alert all enemies in the floor within the tertiary scope of the alerted enemy
    public void CheckAndAlertAllEnemiesInteritaryScopeInTheCurrentFloor(EnemyPatrol currentAlertedEnemy)
    {
        // Alerts same-room enemies within the alerted enemy's tertiaryScope. With tertiaryScope 8,
        // an enemy 5 units away is alerted and one 9 units away is not; Vector3.Distance includes
        // z. AlertPlayer(false) is used here, unlike the room-wide alerts.
        if (currentAlertedEnemy.roomSizeCollider == null)
            return;
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].isEnemyDied == false && !enemiesList[i].IsEnemyDisabled() && enemiesList[i].roomSizeCollider != null && enemiesList[i] != currentAlertedEnemy &&
                currentAlertedEnemy.roomSizeCollider.gameObject ==
                enemiesList[i].roomSizeCollider.gameObject && Vector3.Distance(currentAlertedEnemy.transform.position,
                    enemiesList[i].transform.position) <= currentAlertedEnemy.propertiesComponent.tertiaryScope)
            {
                enemiesList[i].AlertPlayer(false);
            }
        }
    }

    /// <summary>
    /// Counts bodies in the alerted enemy's room that no enemy has seen yet (isSeenByEnemy false).
    /// Returns 0 when that enemy has no room collider.
    /// </summary>
    public int GetSameFloorDeadEnemiesCount(EnemyPatrol currentAlertedEnemy)
    {
        if (currentAlertedEnemy.roomSizeCollider == null)
            return 0;
        int deadCount = 0; 
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].isEnemyDied && !enemiesList[i].isSeenByEnemy && enemiesList[i].roomSizeCollider != null &&
                currentAlertedEnemy.roomSizeCollider.gameObject ==
                enemiesList[i].roomSizeCollider.gameObject)
            {
                deadCount++;
            }
        }
        return deadCount;
    }

    /// <summary>
    /// Reports whether any living, enabled enemy, or any living sentry gun or wall turret, has
    /// detected the player. As a side effect it sets the player's IsPlayerInCombatMode to match the
    /// result.
    /// </summary>
    public bool CanEnemiesTargetPlayer()
    {
        bool isPlayerDetected = false;
        // A dead player ends combat mode at once, and no enemy is consulted.
        if (LevelManager.Instance.playerController.isDead)
        {
            LevelManager.Instance.playerController.IsPlayerInCombatMode = false;
            return false;
        }
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];
            if (!enemy.isEnemyDied && !enemiesList[i].IsEnemyDisabled() && enemy.playerDetected)
            {
                LevelManager.Instance.playerController.IsPlayerInCombatMode = true;
                isPlayerDetected = true;
                // break leaves only the current loop. The sentry and turret loops still run, but
                // they can only set the same true value.
                break;
            }
        }
        for (int i = 0; i < sentryGunsList.Count; i++)
        {

            SentryGun sentryGun = sentryGunsList[i];
            if (!sentryGun.isSentryGunDied && sentryGun.playerDetected)
            {
                LevelManager.Instance.playerController.IsPlayerInCombatMode = true;
                isPlayerDetected = true;
                break;
            }
        }
        for (int i = 0; i < wallTurretsList.Count; i++)
        {
            WallTurret wallTurret = wallTurretsList[i];
            if (!wallTurret.isTurretDead && wallTurret.playerDetected)
            {
                LevelManager.Instance.playerController.IsPlayerInCombatMode = true;
                isPlayerDetected = true;
                break;
            }
        }

        // Combat mode is cleared only when none of the three lists reported a detection, so the
        // player's flag always equals the returned value.
        if (!isPlayerDetected)
        {
            LevelManager.Instance.playerController.IsPlayerInCombatMode = false;
        }
        return isPlayerDetected;
    }

    /// <summary>
    /// Advances the turn of each living enemy; dead ones are skipped but stay listed.
    /// </summary>
    public void UpdateEnemiesTurn()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];
            if (!enemy.isEnemyDied)
            {
                enemy.UpdateEnemyTurn();
            }
        }
    }
    /// <summary>
    /// Recomputes bounds for living enemies only; dead ones keep whatever bounds they had.
    /// </summary>
    public void CreateBoundsForEnemies()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (!enemiesList[i].isEnemyDied)
            {
                enemiesList[i].CalculateBounds();
            }
        }
    }
    /// <summary>
    /// When every listed enemy is dead and the level is not PVP, missionCompletd is scheduled 1.5
    /// seconds later. An empty list also passes, since 0 equals 0. levelStates must be non-null
    /// here, unlike in Start.
    /// </summary>
    public void CheckLevelFinishWhenEnemyDies()
    {
        int enemiesCount = 0;
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].isEnemyDied)
            {
                enemiesCount++;
            }
            
        }
        if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP)
        {
            if (enemiesCount == enemiesList.Count)
            {
                // Invoke finds the method by name, so renaming missionCompletd silently stops the
                // scheduled call.
                Invoke("missionCompletd", 1.5f);
            }
        }
    }

    /// <summary>
    /// Only enemies that are alive, enabled and detecting the player react to the player's weapon
    /// choice.
    /// </summary>
    public void CheckAndUpdateSelectedWeapon()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];
          
            if (!enemy.isEnemyDied && !enemiesList[i].IsEnemyDisabled() && enemy.playerDetected)
            {
                enemy.CheckAndEnablePlayerSelectedWeapon();
            }
            
        }
    }

    /// <summary>
    /// When the objective controller reports every objective done, the finish screen appears one
    /// second later, again through Invoke by method name.
    /// </summary>
    public void CheckIfObjectivesCompleted()
    {
        bool completed = LevelManager.Instance.objectiveController.CheckIfObjectivesDone();
        if (completed)
        {
            Invoke("ShowMissionFinishedScreen", 1f);
        }
    }

    /// <summary>
    /// Stops audio source 2 and plays "music_win" on source 1 before LevelManager decides whether
    /// the level is finished.
    /// </summary>
    void missionCompletd()
    {
        SoundManager.Instance.Stop(AudioSources.Instance.audioSources[2]);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "music_win", false, false, 1f);
        LevelManager.Instance.CheckIfLevelFinished();
    }
    void ShowMissionFinishedScreen()
    {
        LevelManager.Instance.ShowMissionFinishedScreen();
    }
    void alertDismissed(bool status)
    {

    }

    /// <summary>
    /// Advances the stored levelFinished counter by one and mirrors the new value into
    /// completedLevel, but only for stored values 0, 1 and 2; at 3 or above nothing changes.
    /// PlayerPrefs.GetInt returns 0 for an absent key, so the first call writes 1.
    /// </summary>
    void UnlockNextLevel()
    {
        switch (PlayerPrefs.GetInt("levelFinished"))
        {
            case 0:
                PlayerPrefs.SetInt("levelFinished", 1);
                PlayerPrefs.SetInt("completedLevel", 1);
                break;
            case 1:
                PlayerPrefs.SetInt("levelFinished", 2);
                PlayerPrefs.SetInt("completedLevel", 2);
                break;
            case 2:
                PlayerPrefs.SetInt("levelFinished", 3);
                PlayerPrefs.SetInt("completedLevel", 3);
                break;
        }

    }

    /// <summary>
    /// Hides the stealth-kill stab button on each living enemy that currently shows it.
    /// </summary>
    public void DisableStealthKillStabButton()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];

            if (!enemy.isEnemyDied && enemy.isStabButtonEnabled())
            {
                enemy.DisableStealthKillStabButton();
            }
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but the list is cleared immediately, so no
    /// later call this frame reaches these enemies. Narrative enemies, sentries and turrets are
    /// untouched.
    /// </summary>
    public void DeleteEnemies()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            // This destroys the enemy's GameObject, so the enemy bodies are removed from the scene.
            Destroy(enemiesList[i].gameObject);
        }
        enemiesList.Clear();
    }
    /// <summary>
    /// Spawns reinforcements in the room the camera follows. It first picks a vertical band from
    /// the room height and the player's height, then looks for unlocked doors to the left and right
    /// and for lifts along the room's floor. Enemies are spread over lifts and doors; if nothing is
    /// found, it retries the other bands for doors.
    /// </summary>
    public void SpawnEnemies(int numberOfEnemies, bool isRoboticDog = false)
    {
        // Door rays hit only the "WallwithDoor" layer.
        int doorLayer = LayerMask.NameToLayer("WallwithDoor");
        LayerMask layerMask = 1 << doorLayer;

        Bounds cameraBounds = LevelManager.Instance.cameraController.roomFollow.bounds;
        // The room height decides which bands exist: over 31 allows a middle band, over 61 a top
        // band.
        float spaceBetweenBounds = cameraBounds.size.y;

        float yFactor = 1f;
        Vector3 startRaycastPosition = new Vector3(cameraBounds.center.x, cameraBounds.min.y + 5f, 11.5f);
        float characterYPosition = LevelManager.Instance.playerController.transform.position.y;

        // Example: a room with min y 0 and height 90, with the player at y 50, rays at y 65 and
        // spawns at y 61. With the player at y 25 it uses the middle band, with rays at y 35 and
        // spawns at y 31.
        if (spaceBetweenBounds > 61f && characterYPosition > 40f)
        {
            yFactor = 61f;
            startRaycastPosition = new Vector3(cameraBounds.center.x, cameraBounds.min.y + 65f, 11.5f);
        }
        else if (spaceBetweenBounds > 31f && characterYPosition > 20f)
        {
            yFactor = 31f;
            startRaycastPosition = new Vector3(cameraBounds.center.x, cameraBounds.min.y + 35f, 11.5f);
        }
        // Spawn height sits yFactor above the room's floor, a few units below the ray.
        float yPos = cameraBounds.min.y + yFactor;
        bool canSpawnAtDoors = false;
        Vector3 leftDoorPosition = Vector3.zero;
        Vector3 rightDoorPosition = Vector3.zero;
        // The left ray uses xOffset -5 and the right ray +5, so spawns sit 5 units beyond each
        // door, further from the ray origin.
        leftDoorPosition = GetDoorPosition(startRaycastPosition, Vector3.left, cameraBounds.size.x, layerMask, -5f, yPos, -1);
        // A found door always has z 11.5, so its magnitude is non-zero, and zero reliably means no
        // door.
        if (leftDoorPosition.magnitude > 0f)
        {
            canSpawnAtDoors = true;
        }
        rightDoorPosition = GetDoorPosition(startRaycastPosition, Vector3.right, cameraBounds.size.x, layerMask, 5f, yPos, 1);
        if (rightDoorPosition.magnitude > 0f)
        {
            canSpawnAtDoors = true;
        }

        //check lift position
        RaycastHit2D[] hitResults = Physics2D.RaycastAll(new Vector3(cameraBounds.min.x, cameraBounds.min.y + 1.5f, cameraBounds.min.z), Vector2.right, cameraBounds.size.x);
        // Lifts come from a ray 1.5 units above the room's bottom across its full width. Each hit
        // carrying ElevatorStop contributes its BoxCollider2D's center x, the object's y and depth
        // 26.3. Only the lowest band is searched for lifts.
        bool isLift = false;
        List<Vector3> liftPositions = new List<Vector3>();

        for (int i = 0; i < hitResults.Length; i++)
        {
            GameObject hitObj = hitResults[i].collider.gameObject;
            if (hitObj.GetComponent<ElevatorStop>() != null)
            {
                liftPositions.Add(new Vector3(hitResults[i].collider.GetComponent<BoxCollider2D>().bounds.center.x,
                    hitObj.transform.position.y, 26.3f));
                isLift = true;
            }
        }

        // Both doors and lifts are available.
        if (canSpawnAtDoors && isLift)
        {
            // Random.Range with ints excludes the upper bound, giving 0 to 3, so index below 2
            // sends enemies to lifts first half the time.
            int index = UnityEngine.Random.Range(0, 4);
            if (index < 2)
            {
                // One enemy per lift while at least two remain, which leaves some for the doors.
                // Trace with 3 enemies and 2 lifts: lift 0 (2 left), lift 1 (1 left), and the loop
                // stops, leaving 1 for the doors.
                for (int j = 0; j < liftPositions.Count && numberOfEnemies >= 2; numberOfEnemies--, j++)
                {
                    StartCoroutine(CreateEnemy(liftPositions[j],false,true,EnemyType.kNormal1,isRoboticDog));
                }

                if (numberOfEnemies > 0)
                {
                    SpwanEnemiesForDoor(numberOfEnemies, rightDoorPosition, leftDoorPosition,isRoboticDog);
                }
            }
            else
            {
                // The other half of the time, every enemy goes to the doors.
                SpwanEnemiesForDoor(numberOfEnemies, rightDoorPosition, leftDoorPosition,isRoboticDog);
            }
        }
        else if (isLift)
        {
            //spawn one or two enemies at lift we have 3 lifts in main level. Have to hardcode left & right side
            if (liftPositions.Count == 1 && numberOfEnemies > 1)
            {
                // SpawnEnemiesAtLift passes isRoboticDog on to every enemy it creates.
                StartCoroutine(SpawnEnemiesAtLift(numberOfEnemies, liftPositions[0], isRoboticDog));
            }
            else
            {
                // Round-robin over the lifts until none remain: 5 enemies and 2 lifts give lift 0,
                // 1, 0, 1, 0. A single enemy with a single lift also lands here.
                while (numberOfEnemies > 0)
                {
                    for (int j = 0; j < liftPositions.Count && numberOfEnemies > 0; numberOfEnemies--, j++)
                    {
                        StartCoroutine(CreateEnemy(liftPositions[j],false,true,EnemyType.kNormal1,isRoboticDog));
                    }
                }
            }
        }
        else if (canSpawnAtDoors)
        {
            // As in the door and lift branch, these door spawns pass isRoboticDog on.
            SpwanEnemiesForDoor(numberOfEnemies, rightDoorPosition, leftDoorPosition, isRoboticDog);
        }
        else
        {
            // Fallback when the first band found neither doors nor lifts. It retries the middle
            // band if the room is taller than 31; otherwise the first band's values are reused.
            if (spaceBetweenBounds > 31f)
            {
                yFactor = 31f;
                startRaycastPosition = new Vector3(cameraBounds.center.x, cameraBounds.min.y + 35f, 11.5f);
            }

            yPos = cameraBounds.min.y + yFactor;
            leftDoorPosition = GetDoorPosition(startRaycastPosition, Vector3.left, cameraBounds.size.x, layerMask, -5f, yPos, -1);
            if (leftDoorPosition.magnitude > 0f)
            {
                canSpawnAtDoors = true;
            }
            rightDoorPosition = GetDoorPosition(startRaycastPosition, Vector3.right, cameraBounds.size.x, layerMask, 5f, yPos, 1);
            if (rightDoorPosition.magnitude > 0f)
            {
                canSpawnAtDoors = true;
            }

            if (canSpawnAtDoors)
            {
                SpwanEnemiesForDoor(numberOfEnemies, rightDoorPosition, leftDoorPosition, isRoboticDog);
            }
            else
            {
                // Last try: the top band when the room is taller than 60, otherwise the ground
                // band. If this finds no door either, nothing spawns.
                if (spaceBetweenBounds > 60f)
                {
                    yFactor = 61f;
                    startRaycastPosition = new Vector3(cameraBounds.center.x, cameraBounds.min.y + 65f, 11.5f);
                }
                else
                {
                    yFactor = 1f;
                    startRaycastPosition = new Vector3(cameraBounds.center.x, cameraBounds.min.y + 5f, 11.5f);
                }
                yPos = cameraBounds.min.y + yFactor;
                leftDoorPosition = GetDoorPosition(startRaycastPosition, Vector3.left, cameraBounds.size.x, layerMask, -5f, yPos, -1);
                if (leftDoorPosition.magnitude > 0f)
                {
                    canSpawnAtDoors = true;
                }
                rightDoorPosition = GetDoorPosition(startRaycastPosition, Vector3.right, cameraBounds.size.x, layerMask, 5f, yPos, 1);
                if (rightDoorPosition.magnitude > 0f)
                {
                    canSpawnAtDoors = true;
                }
                if (canSpawnAtDoors)
                {
                    SpwanEnemiesForDoor(numberOfEnemies, rightDoorPosition, leftDoorPosition, isRoboticDog);
                }
            }
        }
    }

    /// <summary>
    /// Casts one ray on the door mask. A hit on an unlocked door returns a point xOffset from the
    /// door's x, at height yPos and depth 11.5. Anything else returns Vector3.zero, which callers
    /// read as "no door". Every WallwithDoor collider is expected to carry a TwoPanelDoor among its
    /// children.
    /// </summary>
    Vector3 GetDoorPosition(Vector3 fromPosition, Vector3 direction, float distance,
                            LayerMask layerMask, float xOffset, float yPos, float screenSide)
    {
        RaycastHit2D rightHit = Physics2D.Raycast(fromPosition, direction, distance, layerMask);
        Vector3 doorPosition = Vector3.zero;
        if (rightHit != null && rightHit.collider != null && rightHit.collider.gameObject.layer == LayerMask.NameToLayer("WallwithDoor") && !rightHit.collider.gameObject.GetComponentInChildren<TwoPanelDoor>().isDoorLocked)
        {
            Vector3 rightScreenSidePos = Camera.main.WorldToViewportPoint(rightHit.collider.gameObject.transform.position);
            rightScreenSidePos = new Vector3(screenSide, rightScreenSidePos.y, rightScreenSidePos.z);
            doorPosition = Camera.main.ViewportToWorldPoint(rightScreenSidePos);
            doorPosition = new Vector3(rightHit.collider.gameObject.transform.position.x + xOffset, yPos, 11.5f);
        }
        return doorPosition;
    }

    /// <summary>
    /// Staggers lift spawns 0.25 seconds apart, so 3 enemies start at 0, 0.25 and 0.5 seconds. Each
    /// start is its own coroutine and may finish later if its bundle must load.
    /// </summary>
    IEnumerator SpawnEnemiesAtLift(int numberOfEnemies, Vector3 liftPosition, bool isRoboticDog)
    {
        for (int i = 0; i < numberOfEnemies; i++)
        {
            StartCoroutine(CreateEnemy(liftPosition,false,true, EnemyType.kNormal1,isRoboticDog));
            yield return new WaitForSeconds(.25f);
        }
    }

    /// <summary>
    /// Alternates spawns between doors, right first. It relies on at least one door position being
    /// non-zero, because only a spawn lowers the count.
    /// </summary>
    void SpwanEnemiesForDoor(int numberOfEnemies, Vector3 rightDoorPosition, Vector3 leftDoorPosition,bool isRoboticDog=false)
    {
        // Spacing counts down from the far end. Trace with 3 enemies and both doors: right +10,
        // left -10, then right +5. Later spawns stand closer to their door, 5 units per step.
        int spaceFactor = numberOfEnemies - 1;
        while (numberOfEnemies > 0) //spawn one enemy on right one enemy on left side of door. Extremely hardcoded
        {
            if (rightDoorPosition.magnitude > 0f)
            {
                StartCoroutine(CreateEnemy(rightDoorPosition + new Vector3(spaceFactor * 5, 0f, 0f), false,false,EnemyType.kNormal1,isRoboticDog));
                numberOfEnemies--;
            }
            if ((numberOfEnemies > 0) && (leftDoorPosition.magnitude>0f))
            {
                StartCoroutine(CreateEnemy(leftDoorPosition - new Vector3(spaceFactor * 5, 0f, 0f), false,false,EnemyType.kNormal1,isRoboticDog));
                numberOfEnemies--;
            }
            spaceFactor--; //decrement because enemies spawned one after another
        }
    }

    /// <summary>
    /// Random.Range(1, 10) yields 1 to 9. Values 7 to 9 pick NormalEnemy2, 4 to 6 pick SecondEnemy,
    /// and 1 to 3 pick Enemy, one third each.
    /// </summary>
    string GetEnemyName()
    {
        string prefabToCreate = "Enemy";
        int randomValue = UnityEngine.Random.Range(1, 10);
        if (randomValue > 6)
        {
            prefabToCreate = "NormalEnemy2";
        }
        else if (randomValue > 3)
        {
            prefabToCreate = "SecondEnemy";
        }
        else
        {
            prefabToCreate = "Enemy";
        }

        return prefabToCreate;
    }

    /// <summary>
    /// Inverse of GetEnemyName. Any other name, including the base-builder Agent names and
    /// "RoboticDog", maps to kNormal1.
    /// </summary>
    EnemyType GetEnemyType(string enemyName)
    {
        if (enemyName == "Enemy")
        {
            return EnemyType.kNormal1;
        }
        if (enemyName == "NormalEnemy2")
        {
            return EnemyType.kNormal3;
        }
        if (enemyName == "SecondEnemy")
        {
            return EnemyType.kNormal2;
        }
        return EnemyType.kNormal1;
    }

    /// <summary>
    /// Spawns one enemy at a position, loading its bundle first if needed. It records the spawn for
    /// replay unless a replay is playing, then adds the enemy to enemiesList under levelAssets with
    /// its facing and lift flags.
    /// </summary>
    IEnumerator CreateEnemy(Vector3 position,bool facing, bool patrolDisable = false, EnemyType type = EnemyType.kNormal1,bool isRoboticDog = false)
    {
        string name = GetEnemyName();
        // Robotic dogs override both the random name and the type argument.
        if (isRoboticDog)
        {
            name = "RoboticDog";
            type = EnemyType.kRobotDogs;
        }
        string path = "Prefabs/Lvl_Prefabs/Enemies/" + name;

        // Example: "Enemy" gives assetName "Enemy" and bundleName "Enemy_camp".
        string assetName = path.Replace("Prefabs/Lvl_Prefabs/Enemies/", string.Empty);
        string bundleName = assetName + "_camp";



        //For pvp & play test we use diffrent prefabs
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
        {
            // PVP and play test replace the campaign prefab with a random base-builder agent from
            // a "_base" bundle.
            name = GetBaseBuilderEnemyName();
            path = "Prefabs/Lvl_Prefabs/BBEnemies/" + name;

            assetName = path.Replace("Prefabs/Lvl_Prefabs/BBEnemies/", string.Empty);
            bundleName = assetName + "_base";
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
        {
            // Replay levels build the path from the type argument rather than from the random
            // name.
            path = GetBaseBuilderEnemyPathForEnemyType(type);

            assetName = path.Replace("Prefabs/Lvl_Prefabs/BBEnemies/", string.Empty);
            bundleName = assetName + "_base";

        }


        // The spawn is recorded for replay only when no replay is playing. enemyIndex is the list
        // size before this enemy is added, and data.type comes from GetEnemyType(name), not from
        // the type argument.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            SpawnEnemyData data = new SpawnEnemyData();
            data.enemyPosition = position;
            data.enemyIndex = enemiesList.Count;
            data.patrolDisable = patrolDisable;
            data.facingDirection = facing;
            data.type = GetEnemyType(name);
            GameManager.Instance.replayManager.saveSlots(data);
        }
       
        GameObject enemyObject = null;


        if (!GameManager.Instance.assetBundleManager.IsBundleLoaded(bundleName))
        {
            yield return StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme(bundleName,
                false));
        }

        GameObject assetObj =
            GameManager.Instance.assetBundleManager.GetAssetFromBundle(bundleName, assetName) as GameObject;
        if (assetObj != null)
        {
            enemyObject = Instantiate(assetObj);
        }

        // No yield separates adding from setup, so no other code observes the enemy half
        // configured.
        enemiesList.Add(enemyObject.GetComponent<EnemyPatrol>());
        enemyObject.transform.position = position;
        // levelAssets must already be set by Start or CreateEnemyCharacters.
        enemyObject.transform.SetParent(levelAssets.transform);
        enemyObject.GetComponent<EnemyPatrol>().patrolDisable = patrolDisable;
        enemyObject.GetComponent<EnemyPatrol>().IsFacingRight = facing;
        enemyObject.GetComponent<EnemyPatrol>().isEnemySpawned = true;
        // Enemies spawned at lifts are exactly those created with patrol disabled.
        if (patrolDisable)
        {
            enemyObject.GetComponent<EnemyPatrol>().isEnemySpawnedAtLift = true;
        }
        else
        {
            enemyObject.GetComponent<EnemyPatrol>().isEnemySpawnedAtLift = false;
        }
        // Outside manual campaign levels, the id is the list length after adding, so it is
        // 1-based. Ids follow the order in which coroutines reach this point, which can differ
        // from start order when a bundle must load first.
        if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            enemyObject.GetComponent<EnemyPatrol>().id = enemiesList.Count;
        }
        enemyObject.GetComponent<EnemyProperties>().GetEnemyInfo();
    }

    /// <summary>
    /// Recreates a recorded spawn during replay. isRoboticDog stays false, so in LEVEL_REPLAY the
    /// type alone chooses the prefab.
    /// </summary>
    public void CreateSpawnEnemInReplay(Vector3 position,bool facing,bool patrolDisable,EnemyType type)
    {
        StartCoroutine(CreateEnemy(position, facing, patrolDisable,type));
    }

    /// <summary>
    /// Allows the detected text only when every living enemy is in NormalWalk or Patrol. An empty
    /// list allows it.
    /// </summary>
    public void CheckAndUpdatePlayerDetectedTextFlag()
    {
        bool canShowText = true;
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];
            if (!enemy.isEnemyDied)
            {
                if (enemy.GetCurrentState() != EnemyState.NormalWalk && enemy.GetCurrentState() != EnemyState.Patrol)
                {
                    canShowText = false;
                    break;
                }
            }
        }

        if (canShowText == true)
        {
            LevelManager.Instance.playerController.CanShowDetectedText = true;
        }
        else
        {
            LevelManager.Instance.playerController.CanShowDetectedText = false;
        }

    }

    /// <summary>
    /// Removes each enemy's pending timers and ends its shooting, then clears the list. The objects
    /// stay in the scene, but later list-based calls see no enemies. Null entries are skipped.
    /// </summary>
    public void SetEnemiesToNormalModeAfterPlayerDeath()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];
            if (enemy != null)
            {
                LevelManager.Instance.timeManager.RemoveAllTimers(enemy.gameObject);
                enemy.ShootingFinished();
            }
        }

        enemiesList.Clear();
    }

    /// <summary>
    /// Fires for every enemy currently shooting. It also advances sentry guns and wall turrets that
    /// are alive, not hacked, and targeting the player.
    /// </summary>
    public void ShootBullet()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];
            if (enemy != null)
            {
                if (enemy.IsShooting())
                {
                    enemy.gameObject.GetComponent<EnemyAnimationEventDispatcher>().TriggerBullet();
                }
            }
        }
       
        for (int i = 0; i < sentryGunsList.Count; i++)
        {
            SentryGun sentryGun = sentryGunsList[i];
            if (!sentryGun.isSentryGunDied && !sentryGun.isSentryGunHacked && sentryGun.isPlayertargeted)
            {

                sentryGun.UpdateSentryGunTurn();
            }

        }
        for (int i = 0; i < wallTurretsList.Count; i++)
        {
            WallTurret wallTurret = wallTurretsList[i];
            if (!wallTurret.isTurretDead && !wallTurret.isTurretHacked && wallTurret.isPlayertargeted)
            {
                wallTurret.UpdateWallTurretTurn();
            }
        }
    }
    /// <summary>
    /// Like ShootBullet but for enemies only, skipping the enemy the player is stabbing. Sentries
    /// and turrets do not fire here.
    /// </summary>
    public void ShootBulletAfterStabAction()
    {
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];
            if (enemy != null)
            {
                //we should fire bullet for all enemies except enemy which has stab action running
                if (enemy.IsShooting() && LevelManager.Instance.playerController.enemyToBeStabbed!=enemy )
                {
                    enemy.gameObject.GetComponent<EnemyAnimationEventDispatcher>().TriggerBullet();
                }
            }
        }
    }

    /// <summary>
    /// Values 7 to 9 give Agent4, 4 to 6 give Agent3, and 1 to 3 give Agent2. The initial Agent1 is
    /// replaced on every path.
    /// </summary>
    string GetBaseBuilderEnemyName()
    {
        string prefabToCreate = "Agent1";
        int randomValue = UnityEngine.Random.Range(1, 10);
        if (randomValue > 6)
        {
            prefabToCreate = "Agent4";
        }
        else if (randomValue > 3)
        {
            prefabToCreate = "Agent3";
        }
        else
        {
            prefabToCreate = "Agent2";
        }

        return prefabToCreate;
    }

    /// <summary>
    /// Builds a replay enemy from its recorded type. It is added to the list with patrol disabled
    /// and bounds computed, but it is not parented and gets no id.
    /// </summary>
    IEnumerator CreateEnemyInReplay(Vector3 position, EnemyData enemyData)
    {
        string path = GetBaseBuilderEnemyPathForEnemyType(enemyData.type);

        string assetName = path.Replace("Prefabs/Lvl_Prefabs/BBEnemies/", string.Empty);
        string bundleName = assetName + "_base";

        GameObject enemyObject = null;
        if (!GameManager.Instance.assetBundleManager.IsBundleLoaded(bundleName))
        {
            yield return StartCoroutine(GameManager.Instance.assetBundleManager.LoadBundleOnRunTIme(
                bundleName, false));
        }

        GameObject assetObj =
            GameManager.Instance.assetBundleManager.GetAssetFromBundle(bundleName, assetName) as
                GameObject;
        if (assetObj != null)
        {
            enemyObject = Instantiate(assetObj);
        }


        enemiesList.Add(enemyObject.GetComponent<EnemyPatrol>());
        enemyObject.transform.position = position;
        enemyObject.GetComponent<EnemyPatrol>().patrolDisable = true;
        enemyObject.GetComponent<EnemyProperties>().currentEnemyType = enemyData.type;

        enemyObject.GetComponent<EnemyPatrol>().CalculateBounds();
    }


    /// <summary>
    /// Waits 0.1 seconds before handing the recorded data to the enemy's own replay movement.
    /// </summary>
    IEnumerator MovePlayerOnReplay(EnemyData enemyData, EnemyPatrol enemyPatrol)
    {
        yield return new WaitForSeconds(0.1f);
        enemyPatrol.MoveEnemyOnReplay(enemyData);
    }

    /// <summary>
    /// Maps an enemy type to its base-builder prefab path; unlisted types fall back to Agent1.
    /// Example: kDave gives "Prefabs/Lvl_Prefabs/BBEnemies/BernalEnemy2".
    /// </summary>
    string GetBaseBuilderEnemyPathForEnemyType(EnemyType type)
    {
        string path = "Prefabs/Lvl_Prefabs/BBEnemies/";
        string assetName = "Agent1";
        switch (type)
        {
            case EnemyType.kNormal1:
                assetName = "Agent1";
                break;
            case EnemyType.kNormal2:
                assetName = "Agent2";
                break;
            case EnemyType.kNormal3:
                assetName = "Agent3";
                break;
            case EnemyType.kNormal4:
                assetName = "Agent4";
                break;
            case EnemyType.kVincentius:
                assetName = "VincentniusSkin1";
                break;
            case EnemyType.kVincentius2:
                assetName = "VincentniusSkin2";
                break;
            case EnemyType.kBernal:
                assetName = "BernalEnemy";
                break;
            case EnemyType.kDave:
                assetName = "BernalEnemy2";
                break;
        }

        return path + assetName;
    }

    /// <summary>
    /// Returns the first listed enemy whose id matches, or null when none does, for example after
    /// RemoveDeadEnemy.
    /// </summary>
    public EnemyPatrol GetEnemyInReplay(long enemyId)
    {
        EnemyPatrol enemyPatrol = null;
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].id == enemyId)
            {
                enemyPatrol = enemiesList[i];
                break;
            }
        }
        return enemyPatrol;
    }

    /// <summary>
    /// Chooses and plays a voice line for an enemy's new state and clears that state's can-play
    /// flag. Dog types return before anything else. Search lines are held back when the room is
    /// already fighting.
    /// </summary>
    public void PlayDialogueForEnemyState(EnemyState currentState,EnemyPatrol enemy,bool isCameraAlert=false)
    {
        //USE camera alert sound effect for camera alert.
        if(enemy.propertiesComponent.currentEnemyType==EnemyType.kDogs ||
            enemy.propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
        {
            //Dogs do not have any sound. Hence we skip playing here
            return;
        }
        List<EnemyPatrol> enemiesListInSameFloor = new List<EnemyPatrol>();
        enemiesListInSameFloor.Add(enemy);
        if (enemy.roomSizeCollider != null)
        {
            for (int i = 0; i < enemiesList.Count; i++)
            {
                if (!enemiesList[i].isEnemyDied &&
                    enemiesList[i].roomSizeCollider == enemy.roomSizeCollider && enemiesList[i].GetCurrentState()==currentState)
                { 
                    enemiesListInSameFloor.Add(enemiesList[i]);
                }
            }
        }
        int countInTheSameFloor = enemiesListInSameFloor.Count;


        string soundTitle = null;
        // 1 to 9; values up to 5 pick the first variant, so it plays 5 times in 9.
        int randomValue = UnityEngine.Random.Range(1, 10);
        switch (currentState)
        {
            case EnemyState.Aware:
                if (randomValue <= 5)
                {
                    soundTitle = "vo_awarestate_1";
                }
                else
                {
                    soundTitle = "vo_awarestate_2";
                }
                canPlayAwareSound = false;
                break;
            case EnemyState.Alert:
                if (randomValue <= 5)
                {
                    soundTitle = "vo_alertstate_1";
                }
                else
                {
                    soundTitle = "vo_alertstate_2";
                }
                canPlayTargetSound = false;
                break;
            case EnemyState.ForceAlert:
                // A camera alert and an enemy-triggered force alert use different lines and
                // different flags.
                if (isCameraAlert)
                {
                    if (randomValue <= 5)
                    {
                        soundTitle = "vo_camera_alert1";
                    }
                    else
                    {
                        soundTitle = "vo_camera_alert2";
                    }
                    canPlayCameraAlertSound = false;
                }
                else
                {
                    if (randomValue <= 5)
                    {
                        soundTitle = "vo_enemyalert1";
                    }
                    else
                    {
                        soundTitle = "vo_enemyalert2";
                    }
                    canPlayForceAlertSound = false;
                }
                break;
            case EnemyState.Search:
                if (randomValue > 7)
                {
                    soundTitle = "vo_searchstate_4";
                }
                else if (randomValue > 4)
                {
                    soundTitle = "vo_searchstate_3";
                }
                else if (randomValue >= 2)
                {
                    soundTitle = "vo_searchstate_2";
                }
                else
                {
                    soundTitle = "vo_searchstate_1";
                }
                canPlaySearchSound = false;
                break;
        }

        //We should not play voice over for search state when an enemy is in firing state or same floor enemies are in alert state
        if (currentState == EnemyState.Search)
        {
            // Collects living enemies in the same room and suppresses the line if any is shooting
            // or in Alert. An enemy without a room collider has an empty list, so its line plays.
            bool enemyShooting = false;

            List<EnemyPatrol> enemies = new List<EnemyPatrol>();
            if (enemy.roomSizeCollider != null)
            {
                for (int i = 0; i < enemiesList.Count; i++)
                {
                    // Rooms are matched here by collider reference, not by the collider's
                    // GameObject as in the alert methods.
                    if (!enemiesList[i].isEnemyDied &&
                        enemiesList[i].roomSizeCollider == enemy.roomSizeCollider) 
                    { 
                            enemies.Add(enemiesList[i]); 
                    }
                }
            }
                for (int i = 0; i < enemies.Count; i++)
                {
                    if (enemies[i].IsShooting() || enemies[i].GetCurrentState() == EnemyState.Alert)
                    {
                        enemyShooting = true;
                        break;
                    }
                }

            if (!enemyShooting)
            {
                isVOPlaying = true;
                StartCoroutine(SoundManager.Instance.PlaySoundCallBack(AudioSources.Instance.audioSources[8], soundTitle, SoundCallBack));
            }
            else
            {
                // The search flag is given back so a later search can try again once the fighting
                // stops.
                isVOPlaying = false;
                canPlaySearchSound = true;
            }

        }
        else 
        {
            // States other than Search always play their chosen line.
            isVOPlaying = true;
            StartCoroutine(SoundManager.Instance.PlaySoundCallBack(AudioSources.Instance.audioSources[8], soundTitle, SoundCallBack));
        }
    }

    /// <summary>
    /// Plays a casual line at most once per 25-second cooldown. It plays only if nobody in the
    /// enemy's room is shooting and someone there is patrolling or walking.
    /// </summary>
    public void PlayCasualDialogue(EnemyPatrol enemy)
    {
        if (canPlayCasualVO)
        {

            List<EnemyPatrol> enemiesListInSameFloor = new List<EnemyPatrol>();
            enemiesListInSameFloor.Add(enemy);
            if (enemy.roomSizeCollider != null)
            {
                for (int i = 0; i < enemiesList.Count; i++)
                {
                    if (!enemiesList[i].isEnemyDied &&
                        enemiesList[i].roomSizeCollider == enemy.roomSizeCollider)
                    {
                        enemiesListInSameFloor.Add(enemiesList[i]);
                    }
                }
            }
          


            string soundTitle = null;
            int randomValue = UnityEngine.Random.Range(1, 10);

            if (randomValue <= 5)
            {
                soundTitle = "vo_causal_dailogue1";
            }
            else
            {
                soundTitle = "vo_causal_dailogue2";
            }


            //check if none are shooting
            bool enemyShooting = false;
            for (int i = 0; i < enemiesListInSameFloor.Count; i++)
            {
                if (enemiesListInSameFloor[i].IsShooting())
                {
                    enemyShooting = true;
                    break;
                }
            }

            if (enemyShooting == false)
            {
                // The calling enemy is always in the list, so one patrolling or walking member,
                // itself included, is enough.
                for (int i = 0; i < enemiesListInSameFloor.Count; i++)
                {
                    if (enemiesListInSameFloor[i].GetCurrentState() == EnemyState.Patrol || enemiesListInSameFloor[i].GetCurrentState() == EnemyState.NormalWalk)
                    {
                        StartCoroutine(SoundManager.Instance.PlaySoundCallBack(AudioSources.Instance.audioSources[8], soundTitle, SoundCallBack));
                        canPlayCasualVO = false;
                        // Invoke by name re-enables casual lines after 25 seconds, so renaming
                        // EnableCasualVOFlag silently stops them.
                        Invoke("EnableCasualVOFlag", 25f);
                        break;
                    }
                }
            }

        }

    }

    void EnableCasualVOFlag()
    {
        canPlayCasualVO = true;
    }

    /// <summary>
    /// Subscribed to SoundCallBack in Start; it runs when a voice line started with the callback
    /// finishes.
    /// </summary>
    void PlayingEnemyVOCompleted()
    {
        isVOPlaying = false;
    }

    /// <summary>
    /// Reopens the aware, camera alert, force alert and search lines after they were used.
    /// </summary>
    public void EnableAllVoiceOversFlags ()
    {
        canPlayAwareSound =true;
		canPlayCameraAlertSound = true;
		canPlayForceAlertSound = true;
		canPlaySearchSound = true;
    }

    /// <summary>
    /// True only when an enemy with this id is both listed and dead. An id not in the list returns
    /// false.
    /// </summary>
    public bool IsEnemyDead(int id)
    {
        bool state = false;
        for (int i = 0; i < enemiesList.Count; i++)
        {
            if (enemiesList[i].id == id && enemiesList[i].isEnemyDied)
            {
                state = true;
                break;
            }
        }
        return state;
    }
}
