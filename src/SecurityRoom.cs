/*
 * Drives one hackable computer or server that sits under a parent grid object. Start finds the
 * parent's level mesh and intel charger, sizes the parent's trigger collider, and subscribes to
 * the eventSource and joystick input. A hack begins in OnEventTriggered, which walks the player to
 * the terminal and runs the health bar's loading bar for GetHackTime seconds. When that bar
 * finishes, OnHackAnimCompleted calls OnHackDidComplted, which plays effects, updates objectives,
 * quests and damage, pays out intel, and moves the camera through unlockedObjects. The camera tour
 * chains MoveCamToUnlockedObjPosition and checkAndProceedCameraMovement through camToMoveIndex,
 * and camDefaultPos is captured before the tour so the camera can return afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class SecurityRoom : MonoBehaviour
{
    /// <summary>
    /// Trigger area the player enters; Start subscribes to its events, and its triggerIcon is taken
    /// away while a hack runs and restored by InterruptHack.
    /// </summary>
    public EventSource eventSource;
    public Material[] effectedMaterials;
    public GameObject[] effectedObjects;
    public GameObject healthBar;
    public event Action<GameObject> OnHackCompleted;
    public event Action<GameObject> OnHackStart;
    public event Action<GameObject> OnTriggerPublished;
    public int upgradeLevel = 1;


    bool toggleColor;
    public GameObject hackPad;
    public GameObject ComputerBase;
    float growthFactor = 0.1f,
      minSize = 0.8f,
      maxSize = 1.0f;
    /// <summary>
    /// Camera position recorded in OnHackDidComplted before the unlocked-object tour starts, and
    /// handed back to the camera when the tour ends.
    /// </summary>
    Vector3 camDefaultPos = new Vector3(0, 0, 0);
    public GameObject[] moveCamTo;
    public GameObject MainSystemAnimation;
    public SpriteRenderer HackIndicator;
    /// <summary>
    /// Player z and collider-centre x saved when a hack starts; z is restored through EndHacking,
    /// and x anchors the reward popup above the player.
    /// </summary>
    float playerZValue, playerXValue;
    /// <summary>
    /// Current hint tween; each new tween destroys the previous one so only one scale tween runs on
    /// HackIndicator at a time.
    /// </summary>
    GoTween growTween;
    public List<GameObject> unlockedObjects;
    /// <summary>
    /// A locked terminal ignores triggers until keyRecieved is set; the first trigger after that
    /// unlocks it and uses up the flash drives.
    /// </summary>
    public bool isDoorLocked,keyRecieved;
    public int hackSourceIndex;
    public int intelReward;
    public int xpReward;
    public int id;
    public bool isLevelFinishedTrigger;
    public bool levelDestructTrigger;
    public bool isMainSystem;
    public bool isServer;
    public GameObject lightningBorder;

    /// <summary>
    /// Trigger icon stashed by OnEventTriggered while the hack runs, so InterruptHack can hand it
    /// back to eventSource.
    /// </summary>
    Clickable triggerIcon;
    public GameObject intelReceivedtext;
    /// <summary>
    /// When false, hack completion still pays out but skips every questManager update.
    /// </summary>
    public bool canUpdateQuest =true;
    /// <summary>
    /// Set in ShowHackAnimation; hackComputerOnSecurityRoomHacked checks it so a terminal is never
    /// completed twice through that path.
    /// </summary>
    public bool isHacked;
    /// <summary>
    /// Set when the hack was started by pushing the joystick up; chooses the analytics label and is
    /// cleared in RecordTimeSlotAfterHackCompletion.
    /// </summary>
    bool hackedUsingJoystick = false;
    /// <summary>
    /// First active child of the parent whose name contains the computer or server mesh tag and
    /// that has a BoxCollider2D; null if none matches.
    /// </summary>
    private GameObject LevelcomputerMeshReference;
    private GameObject intelChargerRef;
    /// <summary>
    /// Hacked-effect instance created in ShowHackAnimation; InterruptHack destroys it and clears
    /// the reference so stopHackAnimation skips it.
    /// </summary>
    GameObject ComputerHackEffect;

    /// <summary>
    /// Position in unlockedObjects of the next camera target; it is advanced as soon as a move is
    /// issued, so after a move it points one past the current target.
    /// </summary>
    int camToMoveIndex;

    void Awake()
    {
        // Any list assigned in the Inspector is replaced by an empty one here, so entries have to
        // be added at runtime before the hack completes.
        unlockedObjects = new List<GameObject>();
    }

    void Start()
    {
        // The mesh search runs before the LevelManager check below, so intelChargerRef is set even
        // in scenes that have no LevelManager.
        GameObject parentGO = this.gameObject.transform.parent.gameObject;
        int childCount = parentGO.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GameObject childGO = parentGO.transform.GetChild(i).gameObject;
            string tagOfChildObject = "SM_Computer_LVL";
            if (isServer)
            {
                tagOfChildObject = "SM_Server_LVL";
            }
            if (childGO.activeSelf == true && childGO.name.Contains(tagOfChildObject) && childGO.GetComponent<BoxCollider2D>())
            {
                LevelcomputerMeshReference = childGO;
                break;
            }
        }
        if(LevelcomputerMeshReference != null)
        {
            Transform intelChargerTransform = LevelcomputerMeshReference.transform.Find("SM_IntelCharger");
            if(intelChargerTransform!=null)
                intelChargerRef = intelChargerTransform.gameObject;
            // In a manual campaign level the charger always shows the full Level3 state; in PVP
            // the real fill is applied two seconds later by UpdateIntelIndicatorsOnDelay.
            if(intelChargerRef != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
            {
                intelChargerRef.transform.Find("Level0").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level1").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level2").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level3").gameObject.SetActive(true);
                intelChargerRef.transform.Find("Level_Hack").gameObject.SetActive(false);
            }
            if(intelChargerRef != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
            {
                Invoke("UpdateIntelIndicatorsOnDelay",2);
            }
        }
        // Without a LevelManager nothing below runs: there are no event or joystick subscriptions,
        // and the collider and rewards are left unset.
        if (LevelManager.Instance == null)
            return;
        if (this.eventSource != null)
        {
            this.eventSource.OnEventTriggered += OnEventTriggered;
            this.eventSource.OnTriggeredEnter += OnSecurityRoomEnter;
            this.eventSource.roomInstance = this;
            eventSource.SetAnimTriggers(ClickableType.kActionHackSystem);
        }

        if (this.healthBar != null)
            this.healthBar.SetActive(false);

        ResetMaterialColors();
        // These assignments override Inspector values, so a campaign hack pays 50 intel and no XP
        // unless something changes the fields after Start.
        xpReward = 0;
        intelReward = 50;
        InputController.OnMoving += OnMoving;
        Invoke("SetPopUpScale", 0.1f);

        // The offset is half the size, so the collider's lower-left corner sits at the parent's
        // origin; for example 12x8 gives an offset of (6,4), and a main system's 15x12 gives
        // (7.5,6).
        Vector2 colliderSize = new Vector2(12, 8);
        if (isMainSystem)
        {
            colliderSize = new Vector2(15, 12);
        }
        BoxCollider2D parentCollider = parentGO.GetComponent<BoxCollider2D>();
        if (parentCollider != null)
        {
            parentCollider.enabled = true;
        }
        else
        {
            parentCollider = parentGO.AddComponent<BoxCollider2D>();
        }
        parentCollider.size = colliderSize;
        parentCollider.offset = new Vector2(colliderSize.x / 2, colliderSize.y / 2);
        parentGO.tag = "Computer";

        GridItem parentGridItem = this.transform.parent.GetComponent<GridItem>();
        // A grid item whose model ID is -2 gets a much larger 90x30 collider with offset (45,15),
        // which replaces the size chosen above.
        if (parentGridItem != null && parentGridItem.gridItemModel.ID == -2)
        {
            colliderSize = new Vector2(90, 30);
            parentCollider.size = colliderSize;
            parentCollider.offset = new Vector2(colliderSize.x / 2, colliderSize.y / 2);
        }
    }

    /// <summary>
    /// Fill is the sum of collectible and noncollectible PVP reward against the storage cap for the
    /// grid item's level; for example 300+150 against a cap of 1000 gives 0.45, which lights
    /// Level1.
    /// </summary>
    void UpdateIntelIndicatorsOnDelay()
    {
        if(intelChargerRef != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
        {
            GridItem gridItem = this.transform.parent.GetComponent<GridItem>();
            long currentIntel = gridItem.gridItemModel.collectiblePvpReward + gridItem.gridItemModel.noncollectiblePvpReward;

            // All five charger states are switched off first, so if the percentage falls outside
            // every band in UpdateIntelIndicators (zero, for example) no charger state is shown.
            intelChargerRef.transform.Find("Level0").gameObject.SetActive(false);
            intelChargerRef.transform.Find("Level1").gameObject.SetActive(false);
            intelChargerRef.transform.Find("Level2").gameObject.SetActive(false);
            intelChargerRef.transform.Find("Level3").gameObject.SetActive(false);
            intelChargerRef.transform.Find("Level_Hack").gameObject.SetActive(false);

            string entity = "o13";
            if (isServer)
            {
                entity = "o14";
            }
            int level = this.gameObject.transform.parent.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc6", entity, level);
            long maxIntel = upgradeInfoModal.maxStorage.intel;


            UpdateIntelIndicators(currentIntel,maxIntel);
            
        }
    }

    void OnDestroy()
    {
        InputController.OnMoving -= OnMoving;
    }

    void OnSecurityRoomEnter(GameObject eventObject)
    {
        // Records which terminal the player is standing at on the player controller, before any
        // hack starts.
        LevelManager.Instance.playerController.securityRoomInstance = eventObject;
    }

    /// <summary>
    /// Runs 0.1 s after Start through Invoke; it ends by starting the trigger icon's animation on
    /// eventSource.
    /// </summary>
    void SetPopUpScale()
    {
        {
            Vector3 popupIconScale = eventSource.triggerIcon.gameObject.transform.localScale;
            float width = Screen.width;
            float height = Screen.height;
            float minScaleRatio = (width / height);
            if (minScaleRatio > 1.5f)
            {
                popupIconScale.x = 1.8f;
                popupIconScale.y = 1.8f;
            }
            else if (popupIconScale.x < 1)
            {
                popupIconScale.x = 1;
                popupIconScale.y = 1;
            }
            eventSource.SetIconAnim();
        }
    }

    /// <summary>
    /// Replays reach the same start path as a live tap by calling the trigger handler directly.
    /// </summary>
    public void HandleInteractionInReplay(GameObject sender)
    {
        OnEventTriggered(sender);
    }

    /// <summary>
    /// Entry point for a hack, whether from the trigger icon, joystick input or a replay. A health
    /// bar that is already showing means a hack is in progress, so a repeat trigger does nothing,
    /// and a terminal with no health bar completes at once.
    /// </summary>
    void OnEventTriggered(GameObject sender)
    {
        if (isDoorLocked && !keyRecieved)
        {
            return;
        }
        {
            PlayerControl playerControl = GameObject.FindObjectOfType<PlayerControl>();
            // Unlocking uses up as many flash drives as the first lock entry's keyCount, which
            // means EnableFlashKeyLock must have added at least one entry beforehand.
            if (keyRecieved && isDoorLocked)
            {
                DisableLock();
                eventSource.removeFlashLockForDoor();
                int flashDriveCount = eventSource.flashLocksList[0].keyCount;
                playerControl.AddFlashDrives(-flashDriveCount);
            }

            if (this.healthBar != null)
            {
                if (!this.healthBar.activeInHierarchy)
                {
                    this.healthBar.SetActive(true);
                    GameObject childGO1 = null;
                    GameObject parentGO = this.gameObject.transform.parent.gameObject;
                    int childCount = parentGO.transform.childCount;
                    for (int i = 0; i < childCount; i++)
                    {
                        GameObject childGO = parentGO.transform.GetChild(i).gameObject;
                        string tagOfChildObject = "SM_Computer_LVL";
                        if (isServer)
                        {
                            tagOfChildObject = "SM_Server_LVL";
                        }
                        if (childGO.activeSelf == true && childGO.name.Contains(tagOfChildObject) && childGO.GetComponent<BoxCollider2D>())
                        {
                            childGO1 = childGO;
                            break;
                        }
                    }
                    if (childGO1 != null)
                    {
                        // Places the bar's left edge so it is centred horizontally on the mesh
                        // collider and sits at the collider's top edge; ShowHackAnimation later
                        // reads this y.
                        float xPos = childGO1.GetComponent<BoxCollider2D>().bounds.center.x - this.healthBar.GetComponent<SpriteRenderer>().bounds.size.x/2;
                        float yPos = childGO1.GetComponent<BoxCollider2D>().bounds.center.y + childGO1.GetComponent<BoxCollider2D>().bounds.size.y / 2;
                        Vector3 healthBarPos = new Vector3(xPos, yPos, base.transform.position.z);
                        this.healthBar.transform.position = healthBarPos;
                    }

                    this.healthBar.GetComponent<HealthBar>().ShowLoadingBar(GetHackTime());
                    // The loading bar reports completion through this event, which leads to
                    // OnHackAnimCompleted and on to OnHackDidComplted.
                    this.healthBar.GetComponent<HealthBar>().OnEventTriggered += OnHackAnimCompleted;
                    if (OnHackStart != null)
                        OnHackStart(base.gameObject);

                    LevelManager.Instance.tutorialController.DismissTutorialView();
                    if (this.eventSource != null)
                    {
                        playerZValue = playerControl.transform.position.z;
                        playerXValue = playerControl.PlayerBoxCollider.bounds.center.x;

                        // The player is sent to the terminal collider's centre x, at a fixed z of
                        // 18, with y unchanged; the previous z is kept so EndHacking can restore
                        // it.
                        float hackingStartPlayerZPosition = 18;
                        Vector3 playerPosition = new Vector3(eventSource.GetComponent<BoxCollider2D>().bounds.center.x, playerControl.transform.position.y, hackingStartPlayerZPosition);
                        playerControl.currentHackingComputer = this;
                        playerControl.isPlayerHacking = true;
                        // Hacking needs the clock running, so a pause is lifted unless a tutorial
                        // is showing.
                        if (LevelManager.Instance.timeManager.IsPaused && !LevelManager.Instance.tutorialController.isTutorialShowing)
                            LevelManager.Instance.timeManager.Resume();
                        playerControl.TriggerLiftPose();
                        // The replay slot is written before the move starts, so a recorded run
                        // holds the exact hack position.
                        UpdateReplayData(playerPosition);
                        playerControl.GoToPosition(playerPosition, playerControl.StartHacking, 0.5f);

                        if(eventSource.hackPadArrow != null)
                        {
                            eventSource.hackPadArrow.SetActive(false);
                        }

                        if (LevelManager.Instance.singleActionController.CurrentClickableObject == eventSource.triggerIcon)
                        {
                            LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                        }
                        // The icon is hidden and detached from eventSource, and collisions are
                        // switched off, so the terminal can't be triggered again while the bar
                        // fills.
                        triggerIcon = eventSource.triggerIcon;
                        if (triggerIcon != null)
                        {
                            eventSource.triggerIcon.gameObject.SetActive(false);
                            eventSource.triggerIcon = null;
                        }
                        eventSource.collisionsNeeded = false;
                    }
                }
            }
            else
            {
                OnHackDidComplted(true);
            }
        }
    }
    /// <summary>
    /// Only records while a replay is not playing. A joystick move is closed with an Ended slot at
    /// the player's current position, followed by a ComputerHack slot at the hack position.
    /// </summary>
    void UpdateReplayData(Vector3 position)
    {
        if (!GameManager.Instance.replayManager.playReplay)
        {
            if (LevelManager.Instance.playerController.IsPlayerMovingUsingJoystick())
            {
                saveSlots(TouchState.Ended, LevelManager.Instance.playerController.transform.position);
                saveSlots(TouchState.None, position);
            }
            else
            {
                saveSlots(TouchState.None, position);
            }
        }
    }

    /// <summary>
    /// Undoes the start of a hack: it removes the effect, gives eventSource back its icon (left
    /// hidden), re-enables collisions, clears playerOnCol and hides the loading bar.
    /// </summary>
    public void InterruptHack()
    {
        Destroy(ComputerHackEffect);
        ComputerHackEffect = null;
        eventSource.triggerIcon = triggerIcon;
        eventSource.collisionsNeeded = true;
        eventSource.triggerIcon.gameObject.SetActive(false);
        eventSource.playerOnCol = false;
        healthBar.GetComponent<HealthBar>().HideLoadingBar();
    }

    /// <summary>
    /// Builds one replay entry with zero direction. Only entries in the None state are tagged as
    /// ComputerHack movement.
    /// </summary>
    void saveSlots(TouchState state, Vector3 pos)
    {
        PlayerData playerData = new PlayerData();

        playerData.movementDirection = Vector2.zero;
        playerData.playerPosition = pos;
        playerData.actionType = PlayerData.ActionType.Movement;
        playerData.touchState = state;
        if (state == TouchState.None)
        {
            playerData.movementType = PlayerData.MovementType.ComputerHack;
        }
        GameManager.Instance.replayManager.saveSlots(playerData);
    }

    void ShowHackAnimation()
    {
        // The default effect position is one collider height above the trigger collider's top; for
        // example, bounds with y from 0 to 4 give y = 8. It is replaced below when the mesh is
        // found.
        Vector3 hackPosition = new Vector3(eventSource.GetComponent<BoxCollider2D>().bounds.center.x, eventSource.GetComponent<BoxCollider2D>().bounds.max.y + eventSource.GetComponent<BoxCollider2D>().bounds.size.y, base.transform.position.z);
        if (this.ComputerBase != null)
        {
            ComputerBase.gameObject.GetComponent<Animator>().SetTrigger("HackAnimation");
        }

        GameObject childGO1 = null;
        GameObject parentGO = this.gameObject.transform.parent.gameObject;
        int childCount = parentGO.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            GameObject childGO = parentGO.transform.GetChild(i).gameObject;
            string tagOfChildObject = "SM_Computer_LVL";
            if (isServer)
            {
                tagOfChildObject = "SM_Server_LVL";
            }
            if (childGO.activeSelf == true && childGO.name.Contains(tagOfChildObject) && childGO.GetComponent<BoxCollider2D>())
            {
                childGO1 = childGO;
                break;
            }
        }
        if (childGO1 != null)
        {
            float xPos = childGO1.GetComponent<BoxCollider2D>().bounds.center.x;
            float yPos = childGO1.GetComponent<BoxCollider2D>().bounds.center.y + childGO1.GetComponent<BoxCollider2D>().bounds.size.y / 2 + 0.5f;
            // Uses the health bar's y, which OnEventTriggered or hackComputerOnSecurityRoomHacked
            // has already placed at the mesh top.
            hackPosition = new Vector3(xPos, healthBar.transform.position.y, base.transform.position.z);
        }

        string effectFileName = "Prefabs/DevPrefabs/FX_Hacked";
        
        // The effect is parented to this object, so it is removed along with the room; it is also
        // the object InterruptHack destroys.
        ComputerHackEffect = Instantiate(Resources.Load(effectFileName), base.transform) as GameObject;
        ComputerHackEffect.transform.position = hackPosition;
        isHacked = true;

        if (this.lightningBorder != null)
        {
            lightningBorder.SetActive(false);
        }
        // After four seconds the effect's screen animation is frozen and hidden, but the effect
        // object itself stays.
        Invoke("stopHackAnimation", 4);
    }

    void stopHackAnimation()
    {
        if(ComputerHackEffect!=null && ComputerHackEffect.transform.Find("ui_hacked_animation") != null)
        {
            ComputerHackEffect.transform.Find("ui_hacked_animation").GetComponent<Animator>().enabled = false;
            ComputerHackEffect.transform.Find("ui_hacked_animation/ui_screen").gameObject.SetActive(false);
        }
    }
    

    /// <summary>
    /// Removes itself from the timer first so the shutdown timer is shown only once.
    /// </summary>
    void showCountDown()
    {
        LevelManager.Instance.timeManager.RemoveTimer(showCountDown);
        MainDriver mainDriver = GameObject.FindObjectOfType<MainDriver>();
        mainDriver.ShowLevelShutDownTimer();
    }

    /// <summary>
    /// Applies all hack results. Effects and objectives come first; then damage is applied by type,
    /// with main system taking precedence over server; then rewards: PVP and replay levels pay out
    /// from grid-item data straight away, and other level types check for mission end one second
    /// later.
    /// </summary>
    void OnHackDidComplted(bool withAnimation = true)
    {
        ShowHackAnimation();
        if (this.transform.parent.GetComponent<PartitionHandler>() != null)
        {
            this.transform.parent.GetComponent<PartitionHandler>().SecurityRoomHackAnimation();
        }
        if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI)
        {
            AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_22", null);
        }

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            if (LevelManager.Instance.singleActionController.isFromAllAction)
            {
                UpdateAnalytics("allAction");
            }
            else if (hackedUsingJoystick == true)
            {
                UpdateAnalytics("joystick");
            }
            else
            {
                UpdateAnalytics("Icon");
            }
        }

        if (hackPad != null)
        {
            hackPad.GetComponent<Animator>().enabled = true;
        }

        UpdateColor();
        UpdateObjects();
        // Only passes the saved z back to the player; the rest of the completion runs the same
        // either way.
        if (withAnimation)
        {
            PlayerControl playerController = GameObject.FindObjectOfType<PlayerControl>();
            playerController.EndHacking(playerZValue);
        }
        // Restarts the camera tour from the first unlocked object; with an empty list the index
        // keeps its old value and no tour is run.
        if (unlockedObjects.Count > 0)
        {
            camToMoveIndex = 0;
        }

        CameraController cameraController = GameObject.FindObjectOfType<CameraController>();
        camDefaultPos = cameraController.transform.position;

        if (MainSystemAnimation != null)
        {
            MainSystemAnimation.GetComponent<Animator>().enabled = false;
            MainSystemAnimation.SetActive(false);
            LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
        }

        else if (isMainSystem || isLevelFinishedTrigger)
        {
            LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.HackMainSystem, 1);
        }

        // A self-destruct trigger shows the level shutdown timer two seconds later, through
        // showCountDown.
        if (levelDestructTrigger)
        {
            LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.MissionSelfExplossion, 1);
            LevelManager.Instance.timeManager.AddTimer(2, showCountDown, this.gameObject, TIMER_TYPE.Normal);
        }

        MoveCamToUnlockedObjPosition();

        // Outside PVP the fixed intelReward is paid here; PVP pays from the grid item's rewards
        // further down instead.
        if (intelReward > 0 && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP)
        {
            performIntelAction();
        }
        
        
        if (this.healthBar != null)
        {
            // The trigger area is switched off for good, so a hacked terminal can't be triggered
            // again.
            eventSource.gameObject.SetActive(false);
            GameObject childGO1 = null;
            GameObject parentGO = this.gameObject.transform.parent.gameObject;
            int childCount = parentGO.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject childGO = parentGO.transform.GetChild(i).gameObject;
                string tagOfChildObject = "SM_Computer_LVL";
                if (isServer)
                {
                    tagOfChildObject = "SM_Server_LVL";
                }
                if (childGO.activeSelf == true && childGO.name.Contains(tagOfChildObject) && childGO.GetComponent<BoxCollider2D>())
                {
                    childGO1 = childGO;
                    break;
                }
            }
            if (childGO1 != null)
            {
                string nameOfMainDeviceMesh = childGO1.name;
                Animator childGO1Animator = childGO1.GetComponent<Animator>();
                if(childGO1Animator != null)
                {
                    childGO1Animator.enabled = true;
                    childGO1Animator.SetBool("HackAnimation", true);
                }
            }
            // In campaign and PVP levels the charger switches to its hacked state, replacing
            // whichever fill level was showing.
            if(intelChargerRef != null)
            {
                if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
                {
                    intelChargerRef.transform.Find("Level0").gameObject.SetActive(false);
                    intelChargerRef.transform.Find("Level1").gameObject.SetActive(false);
                    intelChargerRef.transform.Find("Level2").gameObject.SetActive(false);
                    intelChargerRef.transform.Find("Level3").gameObject.SetActive(false);
                    intelChargerRef.transform.Find("Level_Hack").gameObject.SetActive(true);
                }
            }

        }

        if (isMainSystem || MainSystemAnimation != null)
        {
            if(LevelManager.Instance.damageController != null)
            {
                LevelManager.Instance.damageController.performDamage("o1", "oc3");
            }
        }
        else if (isServer)
        {
            if(LevelManager.Instance.damageController != null)
            {
                LevelManager.Instance.damageController.performDamage("o14", "oc6");
            }
        }
        else
        {
            if (LevelManager.Instance.damageController != null)
            {
                LevelManager.Instance.damageController.performDamage("o13", "oc6");
            }
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
            {
                if (canUpdateQuest == true)
                    GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.HackComputerInPvp, 1);
            }
            else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
            {
                if (canUpdateQuest == true)
                    GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.HackComputerInCampaign, 1);
            }
        }

        GameManager gameManager = GameManager.Instance;
        if (gameManager != null)
        {
            if (gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            {
                GridItem gridItem = this.transform.parent.GetComponent<GridItem>();
                // Servers and main systems also deduct their collectible reward from the PVP intel
                // pool; every terminal type adds the full collectible plus noncollectible total to
                // the score.
                if (isServer || isMainSystem)
                {
                    GameManager.Instance.pvpController.updateIntel(-gridItem.gridItemModel.collectiblePvpReward);
                    LevelManager.Instance.mainDriver.AddScore(gridItem.gridItemModel.collectiblePvpReward + gridItem.gridItemModel.noncollectiblePvpReward, 0, 0);
                    if (canUpdateQuest == true)
                    {
                        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
                        {
                            int rewardAmount = (int)(gridItem.gridItemModel.collectiblePvpReward + gridItem.gridItemModel.noncollectiblePvpReward);
                            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.CollectIntelInPvp, rewardAmount);
                        }
                        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
                        {
                            int rewardAmount = (int)(gridItem.gridItemModel.collectiblePvpReward + gridItem.gridItemModel.noncollectiblePvpReward);
                            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.CollectIntelInCampaign, rewardAmount);
                        }
                    }

                }
                if (!isServer && !isMainSystem)
                {
                    LevelManager.Instance.mainDriver.AddScore(gridItem.gridItemModel.collectiblePvpReward + gridItem.gridItemModel.noncollectiblePvpReward, 0, 0);

                    if (canUpdateQuest == true)
                    {
                        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
                        {
                            int rewardAmount = (int)(gridItem.gridItemModel.collectiblePvpReward + gridItem.gridItemModel.noncollectiblePvpReward);
                            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.CollectIntelInPvp, rewardAmount);
                        }
                        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
                        {
                            int rewardAmount = (int)(gridItem.gridItemModel.collectiblePvpReward + gridItem.gridItemModel.noncollectiblePvpReward);
                            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.CollectIntelInCampaign, rewardAmount);
                        }
                    }


                    if (gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
                    {
                        // In PVP, a hacked plain computer has its grid timestamp set to the
                        // current server time.
                        gridItem.gridItemModel.timestamp = ServerTimer.Instance.ServerTimeStamp;
                    }
                }

                List<string> kItems = new List<string>();
                kItems.Add("Intel");

                List<long> kValues = new List<long>();
                kValues.Add(gridItem.gridItemModel.collectiblePvpReward + gridItem.gridItemModel.noncollectiblePvpReward);

                // The popup is placed by converting a world point 10 units above the player's
                // collider top, at the x saved when the hack started, into viewport space.
                Vector3 position = LevelManager.Instance.mainDriver.arCamera.WorldToViewportPoint(new Vector3(playerXValue, LevelManager.Instance.playerController.PlayerBoxCollider.bounds.max.y + 10, 0));
                GameObject animationObject = Instantiate(Resources.Load("Prefabs/Effects/CollectionAnimations")) as GameObject;
                animationObject.transform.SetParent(LevelManager.Instance.mainDriver.canvas.transform, false);
                animationObject.GetComponent<CollectionAnimations>().UpdateAnimationObjects(kItems, kValues, position);
            }
            else
            {
                Invoke("missionFinishedAction", 1);
            }
        }
    }

    /// <summary>
    /// Writes a Began slot at the player's position when the joystick is still moving, which pairs
    /// with the Ended slot from UpdateReplayData; it then clears the joystick flag.
    /// </summary>
    public void RecordTimeSlotAfterHackCompletion()
    {
        if (!GameManager.Instance.replayManager.playReplay)
        {
            if (LevelManager.Instance.playerController.IsPlayerMovingUsingJoystick())
            {
                saveSlots(TouchState.Began, LevelManager.Instance.playerController.transform.position);
            }
        }
        hackedUsingJoystick = false;
    }
    /// <summary>
    /// Start callback for each camera move. It reads the entry at camToMoveIndex - 1, which is the
    /// object just passed to GoToPosition, because the index is advanced right after the move is
    /// issued.
    /// </summary>
    void OnCameMoveAnimStart()
    {
        if (unlockedObjects[camToMoveIndex - 1].GetComponent<TwoPanelDoor>())
        {
            Array.ForEach(unlockedObjects[camToMoveIndex - 1].GetComponent<TwoPanelDoor>().eventSources, (source) => { source.Invoke("showLockIndicatorChangeEffect", 0.5f); });
        }

        // When OnHackCompleted has listeners, a camera target is told the hack finished; when it
        // has none, only the tap sound plays.
        if (OnHackCompleted != null)
        {
            if (unlockedObjects[camToMoveIndex - 1].GetComponent<CCCameraController>())
            {
                unlockedObjects[camToMoveIndex - 1].GetComponent<CCCameraController>().hackCompleted(null);
            }
        }
        else
        {
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_tap_computer");
        }
    }

    /// <summary>
    /// Issues one camera move to the current unlocked object and advances the index; the move's end
    /// callback continues the chain.
    /// </summary>
    void MoveCamToUnlockedObjPosition()
    {
        if (unlockedObjects != null && unlockedObjects.Count > 0 && camToMoveIndex < unlockedObjects.Count)
        {
            CameraController cameraController = GameObject.FindObjectOfType<CameraController>();
            cameraController.GoToPosition(unlockedObjects[camToMoveIndex].transform.position, OnCameMoveAnimStart, checkAndProceedCameraMovement, false, false);
            camToMoveIndex += 1;
        }
    }

    /// <summary>
    /// Chains the tour. With two unlocked objects: object 0 is visited (index becomes 1), then
    /// object 1 (index becomes 2), and since 2 is not less than 2 the camera returns to
    /// camDefaultPos.
    /// </summary>
    void checkAndProceedCameraMovement()
    {
        if (unlockedObjects != null && unlockedObjects.Count > 0 && camToMoveIndex < unlockedObjects.Count)
        {
            MoveCamToUnlockedObjPosition();
        }
        else
        {
            CameraController cameraController = GameObject.FindObjectOfType<CameraController>();
            cameraController.resetCameraToDefaultPosition(camDefaultPos);
        }
    }

    /// <summary>
    /// Handler for the health bar's completion event; OnTriggerPublished fires after every
    /// completion step has run.
    /// </summary>
    void OnHackAnimCompleted(GameObject sender)
    {
        OnHackDidComplted(true);
        if (OnTriggerPublished != null)
            OnTriggerPublished(base.gameObject);
    }

    void UpdateObjects()
    {
        // Turns on every linked object once the hack completes; each entry must be non-null.
        Array.ForEach(effectedObjects, (obj) => { obj.SetActive(true); });

    }

    /// <summary>
    /// Sets every linked material back to white at Start, so the flashing in UpdateColor starts
    /// from white.
    /// </summary>
    void ResetMaterialColors()
    {
        if (effectedMaterials.Length >= 0)
        {
            for (int i = 0; i < effectedMaterials.Length; i++)
            {
                effectedMaterials[i].color = Color.white;
            }
        }
    }

    /// <summary>
    /// Paints blue when toggleColor is false and white when it is true, then flips the flag and
    /// schedules itself again. Once started, the materials alternate every 0.7 s for as long as
    /// this behaviour runs coroutines.
    /// </summary>
    void UpdateColor()
    {
        if (effectedMaterials.Length >= 0)
        {
            for (int i = 0; i < effectedMaterials.Length; i++)
            {
                if (toggleColor)
                {
                    effectedMaterials[i].color = Color.white;
                }
                else
                {
                    effectedMaterials[i].color = Color.blue;
                }
            }
        }
        toggleColor = !toggleColor;
        StartCoroutine(AddMiscEffectOnSystem());
    }

    IEnumerator AddMiscEffectOnSystem() {
        yield return new WaitForSeconds(0.7f);
        UpdateColor();
    }
    
    /// <summary>
    /// Shows the indicator and starts a ping-pong tween that keeps going until stopHintAnimations
    /// destroys it.
    /// </summary>
    public void showHintAnimations()
    {
        HackIndicator.gameObject.SetActive(true);
        AnimateHints();
    }

    public void stopHintAnimations()
    {
        if (growTween != null)
        {
            growTween.destroy();
        }
        HackIndicator.gameObject.SetActive(false);
    }
    /// <summary>
    /// Widens the indicator by 0.05 on x over 0.2 s, measured from its current scale; on completion
    /// it hands off to ReverseAnimateHints.
    /// </summary>
    public void AnimateHints()
    {
        if(growTween != null)
        {
            growTween.destroy();
        }
        growTween = Go.to(HackIndicator.transform,0.2f,new GoTweenConfig() 
            .scale(new Vector3(HackIndicator.transform.localScale.x+0.05f, HackIndicator.transform.localScale.y, HackIndicator.transform.localScale.z))); 
        growTween.setOnCompleteHandler((ev) => {
            ReverseAnimateHints();
        });  
        
    }
    /// <summary>
    /// Narrows x by 0.05 over 0.2 s and then calls AnimateHints again, so the pair loops without
    /// end.
    /// </summary>
    public void ReverseAnimateHints()
    {
        if (growTween != null)
        {
            growTween.destroy();
        }
        growTween = Go.to(HackIndicator.transform, 0.2f, new GoTweenConfig()
            .scale(new Vector3(HackIndicator.transform.localScale.x-0.05f, HackIndicator.transform.localScale.y, HackIndicator.transform.localScale.z)));
        growTween.setOnCompleteHandler((ev) =>
        {
          AnimateHints();
        });

    }

    /// <summary>
    /// Copies only the sign of this object's x scale onto the text and fixes its size at 1; for
    /// example, an x scale of -2 gives the text an x scale of -1.
    /// </summary>
    public void EnableIntelReceivedtext()
    {
        intelReceivedtext.SetActive(true);
        float scale = Mathf.Sign(transform.localScale.x);
        intelReceivedtext.transform.localScale = new Vector3(scale*1.0f, 1.0f, 1.0f);
        Invoke("DisableIntelReceivedtext", 2);
    }

    /// <summary>
    /// Runs two seconds after the text is shown; when a health bar exists, it also deactivates this
    /// whole object.
    /// </summary>
    public void DisableIntelReceivedtext()
    {
        intelReceivedtext.SetActive(false);
        if (healthBar != null)
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pays the fixed intel and XP rewards and updates the intel objective; it does nothing in
    /// replays, and play tests get no popup animation.
    /// </summary>
    void performIntelAction()
    {

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            return;

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_reward");
        LevelManager.Instance.mainDriver.AddScore(intelReward, xpReward, 0);
        LevelManager.Instance.UpdateIntelObjectiveCount();

        List<string> kItems = new List<string>();
        kItems.Add("Intel");

        List<long> kValues = new List<long>();
        kValues.Add(intelReward);

        // XP only appears in the popup when xpReward is positive, and Start sets it to 0.
        if (xpReward > 0)
        {
            kItems.Add("XP");
            kValues.Add(xpReward);
        }

        Vector3 position = LevelManager.Instance.mainDriver.arCamera.WorldToViewportPoint(new Vector3(playerXValue, LevelManager.Instance.playerController.PlayerBoxCollider.bounds.max.y + 10, 0));
        if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
        {
            GameObject animationObject = Instantiate(Resources.Load("Prefabs/Effects/CollectionAnimations")) as GameObject;
            animationObject.transform.SetParent(LevelManager.Instance.mainDriver.canvas.transform, false);
            animationObject.GetComponent<CollectionAnimations>().UpdateAnimationObjects(kItems, kValues, position);
        }
    }

    /// <summary>
    /// Runs one second after a non-PVP, non-replay hack. A level-finished trigger ends the mission
    /// directly, a main system defers to the LevelManager's level check, and any other terminal
    /// ends the mission only once every objective is done.
    /// </summary>
    void missionFinishedAction()
    {

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            return;

        if (this.isLevelFinishedTrigger)
        {
            // Progress moves forward only while the current GameLevel is above the recorded
            // finish; for example, GameLevel 2 with levelFinished 1 moves levelFinished to 2.
            if (PlayerPrefs.GetInt("GameLevel") >= 1 && PlayerPrefs.GetInt("GameLevel") > PlayerPrefs.GetInt("levelFinished"))
            {
                UnlockNextLevel();
            }

            //sound
            SoundManager.Instance.Stop(AudioSources.Instance.audioSources[2]);
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "music_win");

            LevelManager.Instance.ShowMissionFinishedScreen();

            return;
        }
        if (this.isMainSystem || this.MainSystemAnimation != null)
        {
            LevelManager.Instance.CheckIfLevelFinished();
            return;

        }

        CheckIfObjectivesCompleted();
    }

    void CheckIfObjectivesCompleted()
    {
        bool isDone = LevelManager.Instance.objectiveController.CheckIfObjectivesDone();
        if (isDone == true)
        {
            ShowMissionFinishedScreen();
        }
        return;



    }

    void ShowMissionFinishedScreen()
    {

        LevelManager.Instance.ShowMissionFinishedScreen();

    }

    /// <summary>
    /// A true status does nothing; false goes straight to the mission finished screen.
    /// </summary>
    void alertDismissed(bool status)
    {

        if (status == true)
        {
            return;
        }
        else
        {
            //Check for other objectives
            {
                ShowMissionFinishedScreen();
            }
        }

    }

    /// <summary>
    /// Moves both progress keys one step forward for recorded values 0 to 2; a recorded value of 3
    /// or more leaves them unchanged.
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
    /// Pushing the joystick up starts a hack only when the player stands on the trigger, is out of
    /// combat, can move by joystick, and the trigger icon is visible. The visible-icon check keeps
    /// a hack already in progress from being triggered again.
    /// </summary>
    void OnMoving(Vector2 moveDirection, TouchState touchState, Vector2 deltaPos, JoyStickDirection dir)
    {

        if (touchState == TouchState.Began)
        {
           
        }
        else if (touchState == TouchState.Touching)
        {
            if (dir == JoyStickDirection.Up)
            {
                if (eventSource.playerOnCol == true)
                {
                    if (LevelManager.Instance.playerController.IsPlayerInCombatMode == false && LevelManager.Instance.playerController.CanPlayerMoveUsingJoystick() && eventSource.triggerIcon != null && eventSource.triggerIcon.gameObject.activeInHierarchy == true)
                    {
                        hackedUsingJoystick = true;
                        LevelManager.Instance.playerController.SetVelocityZero();
                        OnEventTriggered(null);
                    }
                }
            }
        }
        else if (touchState == TouchState.Ended)
        {
     
        }
    }

    /// <summary>
    /// Locks the terminal and queues the lock entry; the list is created on first use, and
    /// OnEventTriggered reads the keyCount of the first entry.
    /// </summary>
    public void EnableFlashKeyLock(ECEnemyWithFlashDriveModal modal)
    {
        isDoorLocked = true;
        eventSource.EnabledTrigger();
        if(eventSource.flashLocksList == null)
        {
            eventSource.flashLocksList = new List<ECEnemyWithFlashDriveModal>();
        }
        eventSource.flashLocksList.Add(modal);
    }
    /// <summary>
    /// Clears the lock flag and switches off the trigger on eventSource.
    /// </summary>
    public void DisableLock()
    {
        isDoorLocked = false;
        eventSource.DisableTrigger();
    }

    /// <summary>
    /// Looks up the hack duration from upgrade data, using a different entity key for servers. The
    /// level comes from upgradeLevel in manual campaign levels, from the grid item's objectLevel in
    /// PVP, play test, replay and profile views, and is 1 everywhere else.
    /// </summary>
    float GetHackTime()
    {
        float hackTime = 0f;
        string entity = "o13";
        if (isServer)
        {
            entity = "o14";
        }
        if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc6", entity, upgradeLevel);
            hackTime = upgradeInfoModal.hackTime;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
        {
            int level = this.gameObject.transform.parent.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc6", entity, level);
            hackTime = upgradeInfoModal.hackTime;
        }
        else
        {
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc6", entity, 1);
            hackTime = upgradeInfoModal.hackTime;
        }
        return hackTime;
    }

    /// <summary>
    /// The event name is set only for terminal id 1 in level L1; in every other case the call is
    /// made with a null event name and the drivenType parameter.
    /// </summary>
    void UpdateAnalytics(string drivenType)
    {
        Dictionary<string,object> eventParameters = new Dictionary<string,object>();
        eventParameters.Add("drivenType", drivenType);
        string eventToSend = null;
        if (GameManager.Instance.gameSessionHandler.currentLevel == "L1" && this.id == 1)
        {
            eventToSend = "L1_2A13";
        }
        AnalyticsManager.FireAnalyticsEvent(eventToSend, eventParameters);
    }


    /// <summary>
    /// Completes a not-yet-hacked terminal directly, with no loading bar. The health bar is
    /// positioned first because ShowHackAnimation takes the effect's height from it.
    /// </summary>
    public void hackComputerOnSecurityRoomHacked(GameObject sender)
    {
        if(this.isHacked == false)
        {
            if (this.healthBar != null)
            {
                GameObject childGO1 = null;
                GameObject parentGO = this.gameObject.transform.parent.gameObject;
                int childCount = parentGO.transform.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    GameObject childGO = parentGO.transform.GetChild(i).gameObject;
                    string tagOfChildObject = "SM_Computer_LVL";
                    if (isServer)
                    {
                        tagOfChildObject = "SM_Server_LVL";
                    }
                    if (childGO.activeSelf == true && childGO.name.Contains(tagOfChildObject) && childGO.GetComponent<BoxCollider2D>())
                    {
                        childGO1 = childGO;
                        break;
                    }
                }
                if (childGO1 != null)
                {
                    float xPos = childGO1.GetComponent<BoxCollider2D>().bounds.center.x - this.healthBar.GetComponent<SpriteRenderer>().bounds.size.x/2;
                    float yPos = childGO1.GetComponent<BoxCollider2D>().bounds.center.y + childGO1.GetComponent<BoxCollider2D>().bounds.size.y / 2;
                    Vector3 healthBarPos = new Vector3(xPos, yPos, base.transform.position.z);
                    this.healthBar.transform.position = healthBarPos;
                }
            }
            OnHackDidComplted(true);
        }
    }

    /// <summary>
    /// Chooses one of four fill states from currentIntel divided by maxIntel, with bands up to 0.3,
    /// 0.6, 0.9 and above. For example, 0.45 lights Level1. A ratio of zero or below, or NaN,
    /// changes none of the four states.
    /// </summary>
    public void UpdateIntelIndicators(long currentIntel,long maxIntel)
    {
        
        float percentage = ((float)currentIntel)/((float)maxIntel);
        if (intelChargerRef != null)
        {
            intelChargerRef.transform.Find("Level_Hack").gameObject.SetActive(false);
            if (percentage > 0 && percentage <= 0.3f)
            {
                intelChargerRef.transform.Find("Level0").gameObject.SetActive(true);
                intelChargerRef.transform.Find("Level1").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level2").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level3").gameObject.SetActive(false);
            }
            else if (percentage > 0.3f && percentage <= 0.6f)
            {
                intelChargerRef.transform.Find("Level0").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level1").gameObject.SetActive(true);
                intelChargerRef.transform.Find("Level2").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level3").gameObject.SetActive(false);
            }
            else if (percentage > 0.6f && percentage <= 0.9f)
            {
                intelChargerRef.transform.Find("Level0").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level1").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level2").gameObject.SetActive(true);
                intelChargerRef.transform.Find("Level3").gameObject.SetActive(false);
            }
            else if (percentage > 0.9f)
            {
                intelChargerRef.transform.Find("Level0").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level1").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level2").gameObject.SetActive(false);
                intelChargerRef.transform.Find("Level3").gameObject.SetActive(true);
            }
        }
    }
}
