/*
 * Runs one interaction zone in a level. A 2D trigger collider shows or hides a clickable action
 * icon for the player, tracks lock requirements (keys, retina keys, documents, flash drives) for
 * an attached door or security room, and opens doors for enemies passing through. Start connects
 * the component to the LevelManager's player, camera and time manager, so combat mode, AR mode and
 * pause/resume can hide or re-show the icon, and Update keeps re-showing it while the player
 * stands in the zone. Sources named in triggersList keep the zone locked until each one reports
 * through OnTriggerRecieved, and then normal icon behaviour resumes. Entering, staying in and
 * leaving the collider compete for the shared singleActionController.CurrentClickableObject, and
 * several tutorial steps override these rules; a click on the icon resumes time and raises
 * OnEventTriggered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventSource : MonoBehaviour
{
    // -------------------------------------------------------------------------
    // Public + Serializable members
    // -------------------------------------------------------------------------
    public string[] triggersList;
    /// <summary>
    /// False means the zone is locked. EnabledTrigger clears it, and then entry runs the
    /// lock-colour branches while the ordinary icon logic in the trigger callbacks is skipped.
    /// DisableTrigger, the remove*Lock methods and the last required trigger arriving in
    /// OnTriggerRecieved set it back to true.
    /// </summary>
    public bool collisionsNeeded = true;
    /// <summary>
    /// Name this source announces: another EventSource that receives this object as a sender
    /// removes the matching entry from its own triggersList.
    /// </summary>
    public string triggerName;
    /// <summary>
    /// Tutorial pointer shown during several tutorial steps and bobbed by the arrow tween methods;
    /// some paths set it to null after hiding it, so no later code can show it again.
    /// </summary>
    public GameObject hackPadArrow;
    /// <summary>
    /// Needs a TextPopUp component. Its pop-up is shown on player entry and hidden on exit only
    /// while the zone is locked, and EnabledTrigger activates the object.
    /// </summary>
    public GameObject doorLockedText;
    /// <summary>
    /// Activated on unlock only when lockIndicationColorObject is unset; with a colour object the
    /// unlock is shown by tinting instead.
    /// </summary>
    public GameObject lockIdentifier;
    /// <summary>
    /// Shown while the player is inside the collider and hidden on exit, whatever the lock state.
    /// </summary>
    public GameObject border;
    /// <summary>
    /// The clickable the player taps. Awake hides it and hooks HandleTriggerClick. SetAnimTriggers
    /// can replace it with a freshly built icon, so a reference taken earlier may point at a
    /// different object.
    /// </summary>
    public Clickable triggerIcon;
    /// <summary>
    /// True while the player counts as inside the zone. Update, HandleResume, ExitCombatMode and
    /// ExitARMode re-show the icon only when it is set, and the ComputerHack tutorial branch sets
    /// it even on exit.
    /// </summary>
    public bool playerOnCol;
    /// <summary>
    /// Start replaces all four lock lists with empty lists, so only entries added after Start
    /// count. Every check reads only the first entry's keyCount.
    /// </summary>
    public List<ECEnemyWithKeysModal> keyLocksList;
    public List<ECEnemyWithDocsModal> docLocksList;
    public List<ECEnemyWithRetinaKeyModal> retinaLocksList;
    public List<ECEnemyWithFlashDriveModal> flashLocksList;
    /// <summary>
    /// Hidden on every physics step in which the player overlaps a locked zone.
    /// </summary>
    public GameObject iconAnim;
    /// <summary>
    /// Needs a SpriteRenderer. It is tinted with only the red channel set when locked and only the
    /// green channel set when unlocked, and its presence keeps lockIdentifier from being shown.
    /// </summary>
    public GameObject lockIndicationColorObject;
    /// <summary>
    /// Door this zone belongs to, normally assigned through the PanelInstance property so the icon
    /// is rebuilt as a door icon. Non-null selects the door branches; roomInstance selects the
    /// security-room branches.
    /// </summary>
    [HideInInspector]
    public TwoPanelDoor panelInstance;
    /// <summary>
    /// Security room this zone guards; flash-drive locks and the ComputerHack tutorial prompt apply
    /// only when it is set.
    /// </summary>
    [HideInInspector]
    public SecurityRoom roomInstance;

    /// <summary>
    /// Raised with this zone's own GameObject, not the clicked icon, whenever the icon is clicked.
    /// </summary>
    public event Action<GameObject> OnEventTriggered;
    /// <summary>
    /// Raised with the parent GameObject on player entry, only while replay playback is on.
    /// </summary>
    public event Action<GameObject> OnTriggeredEnter;

    // -------------------------------------------------------------------------
    // Private members
    // -------------------------------------------------------------------------
    private bool canEnableTriggerIcon = true;
    /// <summary>
    /// Current tween of the animateTutorialArrow loop; each step destroys it before creating the
    /// next, so only one of these runs at a time.
    /// </summary>
    private GoTween arrowTween;
    /// <summary>
    /// Cached from LevelManager in Start; many handlers dereference it, so the callbacks assume
    /// Start ran with a LevelManager present.
    /// </summary>
    private PlayerControl player;
    private CameraController cameraController;
    /// <summary>
    /// Set in Start only when triggersList had entries. OnTriggerRecieved unlocks the zone only
    /// when this is true, so a zone that started with no triggers is never unlocked by that path.
    /// </summary>
    private bool directTriggers;
    /// <summary>
    /// Icon sprite captured in Start and again after SetAnimTriggers; the remove*Lock methods put
    /// it back after the green or red key sprites.
    /// </summary>
    private Sprite resetSprite;

    // -------------------------------------------------------------------------
    // Mono Behaviour Methods
    // -------------------------------------------------------------------------
    private void Start()
    {
        // Without a LevelManager the whole setup is skipped: no collider is added, no lists are
        // created and no events are subscribed.
        if (LevelManager.Instance == null) { return; }

        // Check and add BoxCollider2D
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        if (collider == null)
        {
            // The OnTriggerEnter2D, Stay and Exit callbacks need a 2D collider on this object, so
            // one is added when the object has none.
            gameObject.AddComponent<BoxCollider2D>();
        }

        // Initialize lists
        keyLocksList = new List<ECEnemyWithKeysModal>();
        docLocksList = new List<ECEnemyWithDocsModal>();
        retinaLocksList = new List<ECEnemyWithRetinaKeyModal>();
        flashLocksList = new List<ECEnemyWithFlashDriveModal>();

        // Enable triggers if present
        if (triggersList.Length > 0)
        {
            // A zone with triggers waits on other sources: EnabledTrigger locks it and subscribes
            // to trigger notifications.
            directTriggers = true;
            EnabledTrigger();
        }

        // Adjust trigger icon position and scale
        if (triggerIcon)
        {
            Vector3 localPos = triggerIcon.transform.localPosition;
            localPos.z = -2;
            Vector3 localScale = triggerIcon.gameObject.transform.localScale;
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            float aspectRatio = screenWidth / screenHeight;

            // Adjust scale for ratios wider than 15:10
            if (aspectRatio > 1.5f)
            {
                localScale.x = 0.8f;
                localScale.y = 0.8f;
            }
        }

        // Handle resetting the sprite
        if (triggerIcon != null && triggerIcon.iconSprite != null)
        {
            // A built icon carries its picture on the iconSprite child, while a plain icon carries
            // its own SpriteRenderer. The sprite captured here is what lock removal restores.
            resetSprite = triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite;
        }
        else if (triggerIcon != null && triggerIcon.GetComponent<SpriteRenderer>() != null)
        {
            resetSprite = triggerIcon.GetComponent<SpriteRenderer>().sprite;
        }

        // Subscribe to levelManager events
        if (LevelManager.Instance != null)
        {
            // Kept in fields so OnDestroy can unsubscribe from the same objects later.
            player = LevelManager.Instance.playerController;
            if (player != null)
            {
                // Entering combat hides the icon; leaving combat re-shows it for a player still in
                // the zone.
                player.OnEnterCombatMode += EnterCombatMode;
                player.OnExitCombatMode += ExitCombatMode;
            }

            cameraController = LevelManager.Instance.cameraController;
            // AR mode hides the icon; leaving AR re-shows it only for a player in the zone and out
            // of combat.
            cameraController.OnEnterARMode += EnterARMode;
            cameraController.OnExitARMode += ExitARMode;

            // Pause runs the tutorial-aware HandlePause; resume re-shows the icon for a player
            // still in the zone.
            LevelManager.Instance.timeManager.OnPause += HandlePause;
            LevelManager.Instance.timeManager.OnResume += HandleResume;
        }
    }

    /// <summary>
    /// Assigning a door also rebuilds the icon as a door icon through SetAnimTriggers, which reads
    /// triggerIcon, so the icon must be set before this property is assigned.
    /// </summary>
    public TwoPanelDoor PanelInstance
    {
        get
        { return panelInstance; }
        set
        {
            // The field is set before the rebuild so later code that tests panelInstance already
            // sees the door.
            panelInstance = value;
            SetAnimTriggers(ClickableType.kActionDoor);
        }
    }

    /// <summary>
    /// Replaces triggerIcon with a new icon built from a Resources prefab, chosen by action type.
    /// Door, safe, hider and hack use the selection prefab at scale 2; enemy stab uses the action
    /// prefab at scale 1; ladder and unlisted types keep the current icon. The new icon copies
    /// CanClickableInTrigger, gets the type's sprite, sits at the old icon's local position under
    /// the same parent and is hooked to HandleTriggerClick.
    /// </summary>
    public void SetAnimTriggers(ClickableType type)
    {
        // Read before triggerIcon is replaced so the new icon inherits the old one's setting.
        bool CanClickableInTrigDefValue = triggerIcon.CanClickableInTrigger;
        if (type == ClickableType.kActionDoor)
        {
            GameObject parent = triggerIcon.transform.parent.gameObject;
            string normaltriggerPath = "Prefabs/DevPrefabs/SelectionIcon_Anim";
            GameObject normalTrigger = (UnityEngine.Object.Instantiate(Resources.Load(normaltriggerPath)) as GameObject);
            // The Clickable lives on the AnimObject child, so that child becomes triggerIcon and
            // the prefab root becomes its parent; resetAnimationTrigger later activates that
            // parent.
            GameObject actionTrigger = normalTrigger.transform.Find("AnimObject").gameObject;
            Sprite newSprite = Resources.Load<Sprite>("Sprites/sp_icons/SP_door");
            normalTrigger.transform.localScale = new Vector3(2, 2, 4);
            normalTrigger.name = "newTriggerIcon";
            // The root starts inactive, so the new icon stays hidden until an entry or a tutorial
            // step activates it and its parent.
            normalTrigger.SetActive(false);
            // The old icon's parent is activated because the new root is attached under it.
            parent.SetActive(true);
            Clickable clickable = actionTrigger.GetComponent<Clickable>();
            clickable.clickType = ClickableType.kActionDoor;
            // SetParent keeps world position, rotation and scale by default, so the scale set
            // above holds in world space, and the local position is then copied from the old icon.
            normalTrigger.transform.SetParent(triggerIcon.transform.parent);
            normalTrigger.transform.localPosition = triggerIcon.transform.localPosition;
            clickable.iconSprite.GetComponent<SpriteRenderer>().sprite = newSprite;
            triggerIcon = clickable;
            triggerIcon.CanClickableInTrigger = CanClickableInTrigDefValue;
            // The click handler must be attached to the new Clickable, because the Awake
            // subscription covers only the icon present at that time.
            triggerIcon.OnClick += HandleTriggerClick;
        }
        else if (type == ClickableType.kActionCollectSafe)
        {
            // Same construction as the door branch, differing only in the treasure sprite and the
            // safe click type.
            GameObject parent = triggerIcon.transform.parent.gameObject;
            string normaltriggerPath = "Prefabs/DevPrefabs/SelectionIcon_Anim";
            GameObject normalTrigger = (UnityEngine.Object.Instantiate(Resources.Load(normaltriggerPath)) as GameObject);
            GameObject actionTrigger = normalTrigger.transform.Find("AnimObject").gameObject;
            Sprite newSprite = Resources.Load<Sprite>("Sprites/sp_icons/SP_treasure");
            normalTrigger.transform.localScale = new Vector3(2, 2, 4);
            normalTrigger.name = "newTriggerIcon";
            normalTrigger.SetActive(false);
            parent.SetActive(true);
            Clickable clickable = actionTrigger.GetComponent<Clickable>();
            clickable.clickType = ClickableType.kActionCollectSafe;
            normalTrigger.transform.SetParent(triggerIcon.transform.parent);
            normalTrigger.transform.localPosition = triggerIcon.transform.localPosition;
            clickable.iconSprite.GetComponent<SpriteRenderer>().sprite = newSprite;
            triggerIcon = clickable;
            triggerIcon.OnClick += HandleTriggerClick;
            triggerIcon.CanClickableInTrigger = CanClickableInTrigDefValue;
        }
        else if (type == ClickableType.kActionHider)
        {
            // Same construction as the door branch, with the hide-in sprite and the hider click
            // type.
            GameObject parent = triggerIcon.transform.parent.gameObject;
            string normaltriggerPath = "Prefabs/DevPrefabs/SelectionIcon_Anim";
            GameObject normalTrigger = (UnityEngine.Object.Instantiate(Resources.Load(normaltriggerPath)) as GameObject);
            GameObject actionTrigger = normalTrigger.transform.Find("AnimObject").gameObject;
            Sprite newSprite = Resources.Load<Sprite>("Sprites/sp_icons/SP_hideIn");
            normalTrigger.transform.localScale = new Vector3(2, 2, 4);
            normalTrigger.name = "newTriggerIcon";
            normalTrigger.SetActive(false);
            parent.SetActive(true);
            Clickable clickable = actionTrigger.GetComponent<Clickable>();
            clickable.clickType = ClickableType.kActionHider;
            normalTrigger.transform.SetParent(triggerIcon.transform.parent);
            normalTrigger.transform.localPosition = triggerIcon.transform.localPosition;
            clickable.iconSprite.GetComponent<SpriteRenderer>().sprite = newSprite;
            triggerIcon = clickable;
            triggerIcon.OnClick += HandleTriggerClick;
            triggerIcon.CanClickableInTrigger = CanClickableInTrigDefValue;
        }
        else if (type == ClickableType.kActionHackSystem)
        {
            // Same construction as the door branch, with the hack sprite and the hack-system click
            // type.
            GameObject parent = triggerIcon.transform.parent.gameObject;
            string normaltriggerPath = "Prefabs/DevPrefabs/SelectionIcon_Anim";
            GameObject normalTrigger = (UnityEngine.Object.Instantiate(Resources.Load(normaltriggerPath)) as GameObject);
            GameObject actionTrigger = normalTrigger.transform.Find("AnimObject").gameObject;
            Sprite newSprite = Resources.Load<Sprite>("Sprites/sp_icons/SP_hack");
            normalTrigger.transform.localScale = new Vector3(2, 2, 4);
            normalTrigger.name = "newTriggerIcon";
            normalTrigger.SetActive(false);
            parent.SetActive(true);
            Clickable clickable = actionTrigger.GetComponent<Clickable>();
            clickable.clickType = ClickableType.kActionHackSystem;
            normalTrigger.transform.SetParent(triggerIcon.transform.parent);
            normalTrigger.transform.localPosition = triggerIcon.transform.localPosition;
            clickable.iconSprite.GetComponent<SpriteRenderer>().sprite = newSprite;
            triggerIcon = clickable;
            triggerIcon.OnClick += HandleTriggerClick;
            triggerIcon.CanClickableInTrigger = CanClickableInTrigDefValue;
        }
        else if (type == ClickableType.kActionLadder)
        {

        }
        else if (type == ClickableType.kActionEnemyStab)
        {
            // Uses the action prefab instead of the selection prefab, at half the scale (1,1,4) of
            // the other icons, with the knife sprite.
            GameObject parent = triggerIcon.transform.parent.gameObject;
            string normaltriggerPath = "Prefabs/DevPrefabs/ActionIcon_Anim";
            GameObject normalTrigger = (UnityEngine.Object.Instantiate(Resources.Load(normaltriggerPath)) as GameObject);
            GameObject actionTrigger = normalTrigger.transform.Find("AnimObject").gameObject;
            Sprite newSprite = Resources.Load<Sprite>("Sprites/sp_icons/SP_knife");
            normalTrigger.transform.localScale = new Vector3(1, 1, 4);
            normalTrigger.name = "newTriggerIcon";
            normalTrigger.SetActive(false);
            parent.SetActive(true);
            Clickable clickable = actionTrigger.GetComponent<Clickable>();
            clickable.clickType = ClickableType.kActionEnemyStab;
            normalTrigger.transform.SetParent(triggerIcon.transform.parent);
            normalTrigger.transform.localPosition = triggerIcon.transform.localPosition;
            clickable.iconSprite.GetComponent<SpriteRenderer>().sprite = newSprite;
            triggerIcon = clickable;
            triggerIcon.OnClick += HandleTriggerClick;
            triggerIcon.CanClickableInTrigger = CanClickableInTrigDefValue;
        }

        // Refreshes the restore sprite from whichever icon is now current, including the unchanged
        // icon for types with no branch.
        if (triggerIcon.iconSprite != null)
        {
            resetSprite = triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite;
        }
    }

    public void SetIconAnim()
    {

    }

    // -------------------------------------------------------------------------
    // Public functions
    // -------------------------------------------------------------------------
    public void EnabledTrigger()
    {
        // Locks the zone: with collisionsNeeded false, the entry handler takes the lock branches
        // instead of the normal icon logic.
        collisionsNeeded = false;
        // Both the scene's LevelControl and the unlock-triggers controller can report triggers,
        // and each call adds another subscription to both.
        LevelControl monitorController = FindObjectOfType<LevelControl>();
        if (monitorController)
        {
            monitorController.OnTriggerRecieved += OnTriggerRecieved;
        }

        TriggersController unlockController = LevelManager.Instance.unlockTriggersController;
        if (unlockController)
        {
            unlockController.OnTriggerRecieved += OnTriggerRecieved;
        }

        if (lockIndicationColorObject != null)
        {
            // Only the red channel is non-zero, marking the locked state; DisableTrigger and
            // showLockIndicatorChangeEffect switch it to green.
            lockIndicationColorObject.GetComponent<SpriteRenderer>().color = new Color(255, 0, 0);
        }

        if (doorLockedText != null)
        {
            // The locked message object is activated; its pop-up is then shown and hidden by
            // player entry and exit.
            doorLockedText.SetActive(true);
        }

        if (panelInstance != null)
        {
            // The door is flagged as locked; DisableTrigger clears the flag again.
            panelInstance.isDoorLocked = true;
        }
    }

    // -------------------------------------------------------------------------
    // Private methods
    // -------------------------------------------------------------------------
    private void HandlePause()
    {
        // Branches are tested in order and only the first match runs: UnlockWeapon, AllAction on a
        // door, ComputerHack, then the plain pause case. In the first three the icon is kept or
        // made visible so the tutorial can point at it while time is stopped.
        if (triggerIcon != null)
        {
            // UnlockWeapon step: a player in the zone keeps the icon visible, and it claims the
            // shared clickable only if no other object holds it.
            if (LevelManager.Instance.tutorialController.isTutorialShowing && triggerIcon.CanClickableInTrigger && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("UnlockWeapon"))
            {
                if (playerOnCol == true)
                {
                    triggerIcon.gameObject.SetActive(true);
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                    }
                }
            }
            else if (roomInstance == null && panelInstance != null && LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("AllAction"))
            {
                // AllAction step on a door: the icon takes the shared clickable outright,
                // replacing any holder, and the arrow is shown.
                if (playerOnCol == true)
                {
                    triggerIcon.gameObject.SetActive(true);
                    LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                    if (hackPadArrow != null)
                    {
                        hackPadArrow.SetActive(true);
                    }
                }
            }
            else if (LevelManager.Instance.tutorialController.isTutorialShowing && triggerIcon.CanClickableInTrigger && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ComputerHack"))
            {
                // ComputerHack step: a grounded player gets the icon and its parent shown, while a
                // jumping or dashing player gets it hidden and released.
                if (!LevelManager.Instance.playerController.IsJumping && !LevelManager.Instance.playerController.isDashing)
                {
                    if (playerOnCol == true)
                    {
                        hackPadArrow.SetActive(true);
                        triggerIcon.transform.parent.gameObject.SetActive(true);
                        triggerIcon.gameObject.SetActive(true);
                        if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                        {
                            LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                        }
                    }
                }
                else
                {
                    triggerIcon.gameObject.SetActive(false);
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject == triggerIcon)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                    }
                }
            }
            else if (playerOnCol == true)
            {
                // Plain pause: a player standing in the zone loses the icon and, if this icon held
                // it, the shared clickable. Update does not re-show it while IsPaused is true.
                triggerIcon.gameObject.SetActive(false);
                if (LevelManager.Instance.singleActionController.CurrentClickableObject == triggerIcon)
                {
                    LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                }
            }
        }
    }

    private void HandleResume()
    {
        // Brings the icon back only for a player still in the zone and out of combat. The shared
        // clickable is not re-claimed here; OnTriggerStay2D does that once the slot is free.
        if (playerOnCol == true && triggerIcon != null && !player.IsPlayerInCombatMode)
        {
            triggerIcon.gameObject.SetActive(true);
        }
    }

    private void EnterCombatMode()
    {
        // The icon is hidden on entering combat. During the UnlockWeapon tutorial step, an icon
        // marked CanClickableInTrigger is switched straight back on.
        if (triggerIcon != null)
        {
            triggerIcon.gameObject.SetActive(false);
        }
        if (LevelManager.Instance.tutorialController.isTutorialShowing && triggerIcon != null && triggerIcon.CanClickableInTrigger && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("UnlockWeapon"))
        {
            triggerIcon.gameObject.SetActive(true);
        }
    }

    private void ExitCombatMode()
    {
        // Leaving combat re-shows the icon for a player in the zone, with no AR-mode check.
        if (playerOnCol == true && triggerIcon != null)
        {
            triggerIcon.gameObject.SetActive(true);
        }
    }

    private void EnterARMode()
    {
        // AR mode hides the icon unconditionally; Update also refuses to show it while the camera
        // is in AR mode.
        if (triggerIcon != null)
        {
            triggerIcon.gameObject.SetActive(false);
        }
    }

    private void ExitARMode()
    {
        // A player still in combat keeps the icon hidden; ExitCombatMode shows it later.
        if (playerOnCol == true && player.IsPlayerInCombatMode == false && triggerIcon != null)
        {
            triggerIcon.gameObject.SetActive(true);
        }
    }

    private void Awake()
    {
        // Runs before Start, so the inspector-assigned icon is hidden and hooked before any
        // trigger callback. Icons built later by SetAnimTriggers hook themselves.
        if (triggerIcon != null)
        {
            triggerIcon.gameObject.SetActive(false);
            triggerIcon.OnClick += HandleTriggerClick;
        }
    }

    private void HandleTriggerClick(GameObject trigger)
    {
        // Time is resumed first, so OnEventTriggered listeners run with the game unpaused. The
        // clicked object passed in is ignored, and this zone's GameObject is sent instead.
        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.timeManager.Resume();
        }
        OnEventTriggered?.Invoke(gameObject);
    }

    private void OnTriggerRecieved(GameObject sender)
    {
        // First check whether the trigger matches any of the triggers present in the trigger array
        if (sender.transform.GetComponent<EventSource>())
        {
            EventSource source = sender.transform.GetComponent<EventSource>();
            string val = source.triggerName;
            string item = Array.Find(triggersList, entry => entry == val);
            if (string.IsNullOrEmpty(item))
            {
                return;
            }
            RemoveFromArray(ref triggersList, val);
        }
        if (sender.transform.Find("SecurityRoomEventSource") != null)
        {

        }
        // The zone unlocks once every listed trigger has arrived, and only for zones that started
        // with triggers. A sender that is not an EventSource skips the matching step but still
        // reaches this check.
        if (triggersList.Length <= 0 && directTriggers)
        {
            if (lockIdentifier != null && lockIndicationColorObject == null)
            {
                lockIdentifier.SetActive(true);
            }
            collisionsNeeded = true;

            // Only the zone with this exact object name shows the BothRoomsCompleted panel when
            // its last required trigger arrives.
            if (gameObject.name == "EventSourceMainLeft")
            {
                FindObjectOfType<TutorialController>().ShowTutorialStep("BothRoomsCompleted", ViewType.Panel);
            }
        }
    }

    private void RemoveFromArray(ref string[] arr, string str)
    {
        // Removes the first matching entry: the tail shifts left one place and the array shrinks
        // by one. Array.Resize allocates a new array, and the ref parameter stores it back into
        // the caller's field. Example: removing B from [A, B, C] finds index 1, C moves into slot
        // 1, and the result is [A, C]. The only caller confirms the name exists first.
        int index = Array.FindIndex(arr, item => item == str);
        for (int i = index; i < arr.Length - 1; i++)
        {
            arr[i] = arr[i + 1];
        }
        Array.Resize(ref arr, arr.Length - 1);
    }

    public void removeLockForDoor()
    {
        // Nothing happens without a key lock, or when the first lock needs zero or fewer keys.
        // Otherwise the normal icon sprite is restored, the zone is unlocked through
        // DisableTrigger, and then the door's own lock is released.
        if (keyLocksList.Count == 0)
        {
            return;
        }
        int playerKeys = player.keysCount;
        int doorKeys = keyLocksList[0].keyCount;
        if (doorKeys <= 0)
        { return; }
        if (triggerIcon.GetComponent<SpriteRenderer>() != null)
        {
            // Plain icons hold the sprite on themselves; built icons hold it on the iconSprite
            // child.
            triggerIcon.GetComponent<SpriteRenderer>().sprite = resetSprite;
        }
        else
        {
            triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = resetSprite;
        }
        collisionsNeeded = true;
        DisableTrigger();
        panelInstance.DisableLock();
    }

    public void removeRetinaLockForDoor()
    {
        // Same sequence as removeLockForDoor, checked against the first retina lock's keyCount.
        if (retinaLocksList.Count == 0)
        {
            return;
        }
        int playerKeys = player.retinakeysCount;
        int doorKeys = retinaLocksList[0].keyCount;
        if (doorKeys <= 0)
        { return; }
        if (triggerIcon.GetComponent<SpriteRenderer>() != null)
        {
            triggerIcon.GetComponent<SpriteRenderer>().sprite = resetSprite;
        }
        else
        {
            triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = resetSprite;
        }
        collisionsNeeded = true;
        DisableTrigger();
        panelInstance.DisableLock();
    }

    public void removeFlashLockForDoor()
    {
        // The sprite is restored before keyCount is checked, so the icon is reset even when the
        // first flash lock needs zero keys and the method then returns. Unlocking releases the
        // security room rather than a door.
        if (flashLocksList.Count == 0)
        {
            return;
        }
        if (triggerIcon.GetComponent<SpriteRenderer>() != null)
        {
            triggerIcon.GetComponent<SpriteRenderer>().sprite = resetSprite;
        }
        else
        {
            triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = resetSprite;
        }
        int playerKeys = player.flashDrivesCount;
        int doorKeys = flashLocksList[0].keyCount;
        if (doorKeys <= 0)
        { return; }
        collisionsNeeded = true;
        DisableTrigger();
        roomInstance.DisableLock();
    }

    public void removeDocumentLockForDoor()
    {
        // Same order as the flash version: sprite first, then the keyCount check, then
        // DisableTrigger and the door's lock release.
        if (docLocksList.Count == 0)
        {
            return;
        }
        if (triggerIcon.GetComponent<SpriteRenderer>() != null)
        {
            triggerIcon.GetComponent<SpriteRenderer>().sprite = resetSprite;
        }
        else
        {
            triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = resetSprite;
        }
        int playerKeys = player.docKeysCount;
        int doorKeys = docLocksList[0].keyCount;
        if (doorKeys <= 0)
        { return; }
        collisionsNeeded = true;
        DisableTrigger();
        panelInstance.DisableLock();
    }

    private bool canShowIcon(ClickableType type)
    {
        // Returns true for the enemy attack, camera, sentry-gun and barrel-gun action types.
        // OnTriggerEnter2D lets this zone continue only when the current clickable is one of
        // these; any other type ends the entry handling.
        if (type == ClickableType.kActionEnemyStab || type == ClickableType.kActionEnemyShoot
             || type == ClickableType.kActionEnemyKnife || type == ClickableType.kActionEnemyMelee
             || type == ClickableType.kActionEnemyShoeKnife || type == ClickableType.kActionEnemyLasso
             || type == ClickableType.kActionEnemyPoisonDart || type == ClickableType.kActionEnemyHandActionIcon
             || type == ClickableType.kActionCameraShoot || type == ClickableType.kActionSentryGunShoot
             || type == ClickableType.kActionBarrelGunShoot || type == ClickableType.kActionCameraHack)
        {
            return true;
        }
        return false; 
    }

    private bool IsPopupAllowed(ClickableType type)
    {
        // The result depends on triggerIcon's own click type, and the single caller passes that
        // same value. Hider, hack and safe icons may proceed while another clickable is current;
        // all others stop.
        if (triggerIcon.clickType == ClickableType.kActionHider || triggerIcon.clickType == ClickableType.kActionHackSystem || triggerIcon.clickType == ClickableType.kActionCollectSafe)
        {
            return true;
        }
        return false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Player-only checks run first. Any return here ends the whole entry, including the lock,
        // icon and enemy handling below.
        if (other.GetComponentInParent<PlayerControl>() != null)
        {
            // ComputerHack prompt for a security room: shown once in the campaign manual level
            // after tutorial stage I, to a player who is neither jumping nor dashing. The icon and
            // its parent are forced visible, and the icon claims the shared clickable when it is
            // free.
            if (roomInstance != null && !LevelManager.Instance.playerController.IsJumping 
                && !LevelManager.Instance.playerController.isDashing && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL
                && GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ComputerHack"))
            {
                LevelManager.Instance.tutorialController.ShowTutorialStep("ComputerHack", ViewType.Dailouge);
                if (hackPadArrow != null)
                {
                    hackPadArrow.SetActive(true);
                }
                triggerIcon.transform.parent.gameObject.SetActive(true);
                triggerIcon.gameObject.SetActive(true);
                if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                {
                    LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                }
            }

            if (GameManager.Instance.replayManager.playReplay)
            {
                // During replay playback, the entry is reported to listeners with the parent
                // object.
                OnTriggeredEnter?.Invoke(transform.parent.gameObject);
            }
            
            // Security rooms ignore entry while joystick movement is disabled for the player.
            if (LevelManager.Instance.playerController.CanPlayerMoveUsingJoystick() == false && roomInstance != null)
            {
                return;
            }

            // For a door zone, a current clickable of another kind blocks entry. For other zones,
            // the holder must be an attack or turret type and this icon must be a hider, hack or
            // safe icon. With no holder, both cases continue.
            if (panelInstance != null)
            {
                if (LevelManager.Instance.singleActionController.CurrentClickableObject != null)
                {
                    ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                    if (!canShowIcon(type))
                    {
                        return;
                    }
                }
            }
            else if (LevelManager.Instance.singleActionController.CurrentClickableObject != null)
            {
                ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                if (!canShowIcon(type))
                {
                    return;
                }
                if (triggerIcon != null && IsPopupAllowed(triggerIcon.clickType) == false)
                {
                    return;
                }
            }
        }

        // Safe zones shake the safe on player entry outside tutorials. In the campaign manual
        // level after stage I, only safe id 1 keeps its arrow; for any other safe the arrow is
        // hidden and the reference dropped, so later calls cannot show it.
        if (triggerIcon != null && triggerIcon.clickType == ClickableType.kActionCollectSafe && other.GetComponentInParent<PlayerControl>() != null && LevelManager.Instance.tutorialController.isTutorialShowing == false)
        {
            if (GetComponentInParent<CollectibleSafe>() != null)
            {
                GetComponentInParent<CollectibleSafe>().showJerkEffect();
            }
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL && GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI)
            {
                if (GetComponentInParent<CollectibleSafe>().id == 1)
                {
                    if (hackPadArrow != null)
                    {
                        hackPadArrow.SetActive(true);
                    }
                }
                else
                {
                    if (hackPadArrow != null)
                    {
                        hackPadArrow.SetActive(false);
                        hackPadArrow = null;
                    }
                }
            }
        }

        // Locked door entry. Lock types are checked in the order key, retina, document. The first
        // requirement the player meets turns the icon green, flags the door, claims the clickable,
        // opens the collectible panel and returns. A requirement not met turns the icon red and
        // falls through, so a later type may overwrite it.
        if (other.GetComponentInParent<PlayerControl>() != null && collisionsNeeded == false && panelInstance != null)
        {
            if (keyLocksList.Count > 0)
            {
                    int playerKeys = player.keysCount;
                    int doorKeys = keyLocksList[0].keyCount;
                    // The requirement is met when the first lock needs at least one key and the
                    // player has at least that many. Example: doorKeys 2 with playerKeys 3 gives
                    // green; playerKeys 1, or doorKeys 0, gives red.
                    if (doorKeys > 0 && playerKeys >= doorKeys)
                    {
                        // Both activated and deactivated sprites get the same image, so a later
                        // open/closed update keeps the colour.
                        Sprite greenKeySprite = Resources.Load<Sprite>("Sprites/new Icons/green_key");
                        resetAnimationTrigger();
                        triggerIcon.activatedSprite = greenKeySprite;
                        triggerIcon.deactivatedSprite = greenKeySprite;
                        if (triggerIcon.GetComponent<SpriteRenderer>() != null)
                        {
                            triggerIcon.GetComponent<SpriteRenderer>().sprite = greenKeySprite;
                        }
                        else
                        {
                            triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = greenKeySprite;
                        }
                        panelInstance.keyRecieved = true;
                        // The AllAction tutorial appears after the Key step is done and before
                        // AllAction is. The icon is forced visible, the player counts as in the
                        // zone, and the icon takes the clickable outright.
                        if (panelInstance != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL 
                            && GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI
                            && LevelManager.Instance.tutorialController.IsTutorialStepCompleted("Key") && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("AllAction"))
                        {
                            LevelManager.Instance.tutorialController.ShowTutorialStep("AllAction", ViewType.Dailouge);
                            triggerIcon.gameObject.SetActive(true);
                            playerOnCol = true;
                            LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                            if (hackPadArrow != null)
                            {
                                hackPadArrow.SetActive(true);
                            }
                        }
                        // A free clickable slot is taken. A slot held by a camera-shoot,
                        // sentry-gun, barrel-gun or camera-hack action is overridden; any other
                        // holder keeps it.
                        if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                        {
                            LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                        }
                        else
                        {
                            ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                            if (type == ClickableType.kActionCameraShoot || type == ClickableType.kActionSentryGunShoot || type == ClickableType.kActionBarrelGunShoot || type == ClickableType.kActionCameraHack)
                            {
                                LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                            }
                        }
                        LevelManager.Instance.mainDriver.OpenCollectiblePanel();
                        return;
                    }
                    // Requirement not met: the icon shows red, and checking continues with the
                    // next lock type.
                    resetAnimationTrigger();
                    Sprite redKeySprite = Resources.Load<Sprite>("Sprites/new Icons/red_key");
                    triggerIcon.activatedSprite = redKeySprite;
                    triggerIcon.deactivatedSprite = redKeySprite;
                    if (triggerIcon.GetComponent<SpriteRenderer>() != null)
                    {
                        triggerIcon.GetComponent<SpriteRenderer>().sprite = redKeySprite;
                    }
                    else
                    {
                        triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = redKeySprite;
                    }
                }
            

            // Same as the key check but against retina keys, setting the door's retina flag on
            // success; no tutorial step here.
            if (retinaLocksList.Count > 0)
            {

                    int playerKeys = player.retinakeysCount;
                    int doorKeys = retinaLocksList[0].keyCount;
                    if (doorKeys > 0 && playerKeys >= doorKeys)
                    {
                        Sprite greenKeySprite = Resources.Load<Sprite>("Sprites/new Icons/green_retina");
                        resetAnimationTrigger();
                        triggerIcon.activatedSprite = greenKeySprite;
                        triggerIcon.deactivatedSprite = greenKeySprite;
                        if (triggerIcon.GetComponent<SpriteRenderer>() != null)
                        {
                            triggerIcon.GetComponent<SpriteRenderer>().sprite = greenKeySprite;
                        }
                        else
                        {
                            triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = greenKeySprite;
                        }
                        panelInstance.retinakeyRecieved = true;
                        if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                        {
                            LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                        }
                        else
                        {
                            ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                            if (type == ClickableType.kActionCameraShoot || type == ClickableType.kActionSentryGunShoot || type == ClickableType.kActionBarrelGunShoot || type == ClickableType.kActionCameraHack)
                            {
                                LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                            }
                        }
                        LevelManager.Instance.mainDriver.OpenCollectiblePanel();
                        return;
                    }
                    resetAnimationTrigger();
                    Sprite redKeySprite = Resources.Load<Sprite>("Sprites/new Icons/red_retina");
                    triggerIcon.activatedSprite = redKeySprite;
                    triggerIcon.deactivatedSprite = redKeySprite;
                    if (triggerIcon.GetComponent<SpriteRenderer>() != null)
                    {
                        triggerIcon.GetComponent<SpriteRenderer>().sprite = redKeySprite;
                    }
                    else
                    {
                        triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = redKeySprite;
                    }
                }
            

            // Same pattern for documents, setting the door's document flag on success.
            if (docLocksList.Count > 0)
            {
                    int playerKeys = player.docKeysCount;
                    int doorKeys = docLocksList[0].keyCount;
                    if (doorKeys > 0 && playerKeys >= doorKeys)
                    {
                        Sprite greenKeySprite = Resources.Load<Sprite>("Sprites/new Icons/green_document");
                        resetAnimationTrigger();
                        triggerIcon.activatedSprite = greenKeySprite;
                        triggerIcon.deactivatedSprite = greenKeySprite;
                        if (triggerIcon.GetComponent<SpriteRenderer>() != null)
                        {
                            triggerIcon.GetComponent<SpriteRenderer>().sprite = greenKeySprite;
                        }
                        else
                        {
                            triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = greenKeySprite;
                        }
                        panelInstance.docKeyRecieved = true;
                        if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                        {
                            LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                        }
                        else
                        {
                            ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                            if (type == ClickableType.kActionCameraShoot || type == ClickableType.kActionSentryGunShoot || type == ClickableType.kActionBarrelGunShoot || type == ClickableType.kActionCameraHack)
                            {
                                LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                            }
                        }
                        LevelManager.Instance.mainDriver.OpenCollectiblePanel();
                        return;
                    }
                    resetAnimationTrigger();
                    Sprite redKeySprite = Resources.Load<Sprite>("Sprites/new Icons/red_document");
                    triggerIcon.activatedSprite = redKeySprite;
                    triggerIcon.deactivatedSprite = redKeySprite;
                    if (triggerIcon.GetComponent<SpriteRenderer>() != null)
                    {
                        triggerIcon.GetComponent<SpriteRenderer>().sprite = redKeySprite;
                    }
                    else
                    {
                        triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = redKeySprite;
                    }
                }
            
        }

        // Locked security room entry: the lightning border shows while the room is not hacked, and
        // flash-drive locks colour the icon the same way as door locks. Success claims the
        // clickable but does not open the collectible panel.
        if (other.GetComponentInParent<PlayerControl>() != null && collisionsNeeded == false && roomInstance != null)
        {
            if (roomInstance.lightningBorder != null && roomInstance.isHacked == false)
            {
                roomInstance.lightningBorder.SetActive(true);
            }
            if (flashLocksList.Count > 0)
            {
                int playerKeys = player.flashDrivesCount;
                int doorKeys = flashLocksList[0].keyCount;
                if (doorKeys > 0 && playerKeys >= doorKeys)
                {
                    Sprite greenKeySprite = Resources.Load<Sprite>("Sprites/new Icons/green_drive");
                    resetAnimationTrigger();
                    triggerIcon.activatedSprite = greenKeySprite;
                    triggerIcon.deactivatedSprite = greenKeySprite;
                    if (triggerIcon.GetComponent<SpriteRenderer>() != null)
                    {
                        triggerIcon.GetComponent<SpriteRenderer>().sprite = greenKeySprite;
                    }
                    else
                    {
                        triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = greenKeySprite;
                    }
                    roomInstance.keyRecieved = true;
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                    }
                    else
                    {
                        ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                        if (type == ClickableType.kActionCameraShoot || type == ClickableType.kActionSentryGunShoot || type == ClickableType.kActionBarrelGunShoot || type == ClickableType.kActionCameraHack)
                        {
                            LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                        }
                    }
                    return;
                }
                resetAnimationTrigger();
                Sprite redKeySprite = Resources.Load<Sprite>("Sprites/new Icons/red_drive");
                triggerIcon.activatedSprite = redKeySprite;
                triggerIcon.deactivatedSprite = redKeySprite;
                if (triggerIcon.GetComponent<SpriteRenderer>() != null)
                {
                    triggerIcon.GetComponent<SpriteRenderer>().sprite = redKeySprite;
                }
                else
                {
                    triggerIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = redKeySprite;
                }
            }
        }

        // Unlocked zone with the game running: normal interaction for the player.
        if (other.GetComponentInParent<PlayerControl>() != null && collisionsNeeded && !LevelManager.Instance.timeManager.IsPaused)
        {
            // A player inside an elevator is ignored by this branch entirely.
            if (other.GetComponentInParent<PlayerControl>().playerInsiderElevator == false)
            {
                bool arMode = false;
                if (LevelManager.Instance && LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode)
                {
                    arMode = true;
                }

                // The icon stays hidden in AR mode or combat, but playerOnCol is still set, so
                // ExitARMode, ExitCombatMode and Update can show it later.
                if (triggerIcon != null && player != null && arMode == false && player.IsPlayerInCombatMode == false)
                {
                    resetAnimationTrigger();
                    isAtDoor(true);
                }

                // Always set this so character has the correct interaction                
                playerOnCol = true;
                if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                {
                    LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                }
                else
                {
                    ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                    if (type == ClickableType.kActionCameraShoot || type == ClickableType.kActionSentryGunShoot || type == ClickableType.kActionBarrelGunShoot || type == ClickableType.kActionCameraHack)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                    }
                }
            }

            // An icon with both activated and deactivated sprites shows whether the door is
            // currently open.
            if (triggerIcon != null && triggerIcon.activatedSprite && triggerIcon.deactivatedSprite && panelInstance)
            {
                triggerIcon.UpdateActivatedSprite(panelInstance.isOpen);
            }

            // The bottom ladder collider tells the ladder controller the player has reached the
            // bottom, only while the player is on the ladder.
            if (tag == "LadderBottomCollider")
            {
                LadderController ladderController = FindObjectOfType<LadderController>();
                if (ladderController != null && FindObjectOfType<PlayerControl>().IsInLadder)
                {
                    ladderController.PlayerReachedBottomOfLadder();
                }
            }
        }

        if (other.GetComponentInParent<PlayerControl>() != null)
        {
            // The locked message pops up only for locked zones, while the border shows on any
            // player entry.
            if (doorLockedText != null && collisionsNeeded == false)
            {
                doorLockedText.GetComponent<TextPopUp>().ShowPopUp();
            }

            if (border != null)
            {
                border.SetActive(true);
            }
        }

        // Check if the colliding object is on the enemy layer
        if (other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            // A closed door opens for a spawned patrol enemy or for a narrative enemy. A patrol
            // enemy that is not yet spawned opens it only if it also carries
            // NarrativeEnemyBehaviour.
            if (other.gameObject.GetComponentInParent<EnemyPatrol>() != null && other.gameObject.GetComponentInParent<EnemyPatrol>().isEnemySpawned)
            {
                if (panelInstance != null && !panelInstance.isOpen)
                {
                    panelInstance.TriggerDoor(other.gameObject);
                }
            }
            else if (other.gameObject.GetComponentInParent<NarrativeEnemyBehaviour>() != null && panelInstance != null && !panelInstance.isOpen)
            {
                panelInstance.TriggerDoor(other.gameObject);
            }

            // An enemy reaching the hider the player is hiding in hides that hider's icon.
            // canEnableTriggerIcon then stops Update and OnTriggerStay2D from showing it until the
            // enemy leaves.
            if (LevelManager.Instance.playerController.IsPlayerHidden == true &&
                LevelManager.Instance.playerController.playerHiderInstance.eventSource.gameObject == gameObject)
            {
                LevelManager.Instance.playerController.playerHiderInstance.eventSource.triggerIcon.gameObject.SetActive(false);
                canEnableTriggerIcon = false;
            }
        }

        // During the ComputerHack step, any grounded player entry forces the icon visible,
        // whatever the lock state.
        if (LevelManager.Instance.tutorialController.isTutorialShowing && triggerIcon != null
            && triggerIcon.CanClickableInTrigger && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ComputerHack") 
            && other.GetComponentInParent<PlayerControl>() != null && !LevelManager.Instance.playerController.IsJumping 
            && !LevelManager.Instance.playerController.isDashing)
        {
            playerOnCol = true;
            triggerIcon.transform.parent.gameObject.SetActive(true);
            triggerIcon.gameObject.SetActive(true);
            if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
            {
                LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
            }
            else
            {
                ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                if (type == ClickableType.kActionCameraShoot || type == ClickableType.kActionSentryGunShoot || type == ClickableType.kActionBarrelGunShoot || type == ClickableType.kActionCameraHack)
                {
                    LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                }
            }
        }
    }

    private void resetAnimationTrigger()
    {
        // Both animator triggers are cleared before StartAnim is set, so a pending CloseAnim from
        // a recent exit does not play after it. Scale is reset to one, and the icon and its parent
        // are activated; a built icon needs this because its prefab root starts inactive.
        if (triggerIcon == null)
        {
            return;
        }
        triggerIcon.GetComponent<Animator>().ResetTrigger("CloseAnim");
        triggerIcon.GetComponent<Animator>().ResetTrigger("StartAnim");
        triggerIcon.GetComponent<Animator>().SetTrigger("StartAnim");
        triggerIcon.transform.localScale = Vector3.one;
        triggerIcon.gameObject.SetActive(true);
        if (triggerIcon.transform.parent.gameObject != null || triggerIcon.clickType == ClickableType.kActionDoor)
        {
            triggerIcon.transform.parent.gameObject.SetActive(true);
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Runs on each physics step while a collider overlaps. Security rooms do nothing while
        // joystick movement is off.
        if (LevelManager.Instance.playerController.CanPlayerMoveUsingJoystick() == false && roomInstance != null)
        {
            return;
        }

        // Locked zones only hide iconAnim here; their icon is handled on entry and exit.
        if (!collisionsNeeded)
        {
            if (iconAnim != null)
            {
                iconAnim.SetActive(false);
            }
            return;
        }

        if (other.GetComponentInParent<PlayerControl>() != null && collisionsNeeded && !LevelManager.Instance.timeManager.IsPaused && canEnableTriggerIcon == true)
        {
            // Once any clickable is current, this step does nothing. Stay therefore only re-claims
            // the slot after another source releases it.
            if (LevelManager.Instance.singleActionController.CurrentClickableObject != null)
            {
                return;
            }

            // Only an active player gets the icon; combat keeps it hidden but still marks the
            // player as in the zone.
            if (player != null && player.IsActive == true)
            {
                if (triggerIcon != null && player.IsPlayerInCombatMode == false)
                {
                    triggerIcon.gameObject.SetActive(true);
                    isAtDoor(true);
                }
                // Always set this so character has the correct interaction
                playerOnCol = true;
                if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                {
                    LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
                }
            }

            // The safe shake and the campaign arrow repeat on every step the player stays, outside
            // tutorials.
            if (triggerIcon != null && triggerIcon.clickType == ClickableType.kActionCollectSafe && other.GetComponentInParent<PlayerControl>() != null && LevelManager.Instance.tutorialController.isTutorialShowing == false)
            {
                if (GetComponentInParent<CollectibleSafe>() != null)
                {
                    GetComponentInParent<CollectibleSafe>().showJerkEffect();
                }
                if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL && GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI)
                {
                    if (hackPadArrow != null)
                    {
                        hackPadArrow.SetActive(true);
                    }
                }
            }

            // Keeps the icon image in step with the door opening or closing while the player
            // stands in the zone.
            if (triggerIcon != null && triggerIcon.activatedSprite && triggerIcon.deactivatedSprite && panelInstance)
            {
                triggerIcon.UpdateActivatedSprite(panelInstance.isOpen);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Any collider leaving hides the arrow, enemies included.
        if (hackPadArrow != null)
        {
            hackPadArrow.SetActive(false);
        }
        // Locked door: for each lock type present, the icon is hidden, and the shared clickable is
        // released if this icon held it.
        if (other.GetComponentInParent<PlayerControl>() != null && collisionsNeeded == false && panelInstance != null)
        {
            if (keyLocksList.Count > 0)
            {
                int playerKeys = player.keysCount;
                int doorKeys = keyLocksList[0].keyCount;
                if (triggerIcon != null)
                {
                    triggerIcon.gameObject.SetActive(false);
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject == triggerIcon)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                    }
                }
            }
            if (retinaLocksList.Count > 0)
            {
                int playerKeys = player.retinakeysCount;
                int doorKeys = retinaLocksList[0].keyCount;
                if (triggerIcon != null)
                {
                    triggerIcon.gameObject.SetActive(false);
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject == triggerIcon)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                    }
                }
            }
            if (flashLocksList.Count > 0)
            {
                int playerKeys = player.flashDrivesCount;
                int doorKeys = flashLocksList[0].keyCount;
                if (triggerIcon != null)
                {
                    triggerIcon.gameObject.SetActive(false);
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject == triggerIcon)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                    }
                }
            }
            if (docLocksList.Count > 0)
            {
                int playerKeys = player.docKeysCount;
                int doorKeys = docLocksList[0].keyCount;
                if (triggerIcon != null)
                {
                    triggerIcon.gameObject.SetActive(false);
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject == triggerIcon)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                    }
                }
            }
        }

        // Locked room: the lightning border turns off whatever the hacked state, and the
        // flash-lock icon is hidden and released.
        if (other.GetComponentInParent<PlayerControl>() != null && collisionsNeeded == false && roomInstance != null)
        {
            if (roomInstance.lightningBorder != null)
            {
                roomInstance.lightningBorder.SetActive(false);
            }
            if (flashLocksList.Count > 0 && triggerIcon != null)
            {
                triggerIcon.gameObject.SetActive(false);
                if (LevelManager.Instance.singleActionController.CurrentClickableObject == triggerIcon)
                {
                    LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                }
            }
        }

        // Unlocked zone: CloseAnim plays, the player's door flag and playerOnCol clear, and the
        // clickable is released so another source's Stay step can claim it.
        if (other.GetComponentInParent<PlayerControl>() != null && collisionsNeeded && triggerIcon != null)
        {
            triggerIcon.GetComponent<Animator>().SetTrigger("CloseAnim");
            isAtDoor(false);
            playerOnCol = false;
            if (LevelManager.Instance.singleActionController.CurrentClickableObject == triggerIcon)
            {
                LevelManager.Instance.singleActionController.CurrentClickableObject = null;
            }
        }

        // The ComputerHack tutorial undoes the exit: the player still counts as in the zone, and
        // the icon stays visible and may claim a free clickable, keeping the hack prompt on
        // screen.
        if (LevelManager.Instance.tutorialController.isTutorialShowing && triggerIcon != null
            && triggerIcon.CanClickableInTrigger && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ComputerHack")
            && other.GetComponentInParent<PlayerControl>() != null && !LevelManager.Instance.playerController.IsJumping
            && !LevelManager.Instance.playerController.isDashing)
        {
            playerOnCol = true;
            hackPadArrow.SetActive(true);
            triggerIcon.transform.parent.gameObject.SetActive(true);
            triggerIcon.gameObject.SetActive(true);
            if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
            {
                LevelManager.Instance.singleActionController.CurrentClickableObject = triggerIcon;
            }
        }

        if (other.GetComponentInParent<PlayerControl>() != null)
        {
            if (doorLockedText != null && collisionsNeeded == false)
            {
                // The locked message is hidden on exit only for locked zones, matching where entry
                // showed it.
                doorLockedText.GetComponent<TextPopUp>().hidePopUp();
            }

            if (border != null)
            {
                border.SetActive(false);
            }
        }

        // A safe zone shakes its safe again when the player leaves, outside tutorials.
        if (triggerIcon != null && triggerIcon.clickType == ClickableType.kActionCollectSafe && other.GetComponentInParent<PlayerControl>() != null && LevelManager.Instance.tutorialController.isTutorialShowing == false)
        {
            if (GetComponentInParent<CollectibleSafe>() != null)
            {
                GetComponentInParent<CollectibleSafe>().showJerkEffect();
            }
        }

        // Check if the colliding object is on the enemy layer
        if (other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            EnemyPatrol enemyPatrolRef = other.gameObject.GetComponentInParent<EnemyPatrol>();
            // A patrol enemy counts only when it leaves through the side it faces: facing right
            // through EventSourceRight, or facing left through EventSourceLeft. If spawned, it
            // opens a closed door, and CheckEnemyIsInPlayerRoom is called with false.
            if (enemyPatrolRef != null
                && ((enemyPatrolRef.IsFacingRight == true && gameObject.name == "EventSourceRight") || (enemyPatrolRef.IsFacingRight == false && gameObject.name == "EventSourceLeft")))
            {
                if (enemyPatrolRef.isEnemySpawned)
                {
                    if (panelInstance != null && !panelInstance.isOpen)
                    {
                        panelInstance.TriggerDoor(other.gameObject);
                    }
                    enemyPatrolRef.CheckEnemyIsInPlayerRoom(false);
                }
            }
            else if (other.gameObject.GetComponentInParent<NarrativeEnemyBehaviour>() != null && panelInstance != null && !panelInstance.isOpen)
            {
                // A narrative enemy opens a closed door on exit with no direction check.
                panelInstance.TriggerDoor(other.gameObject);
            }

            // An enemy leaving the player's hider restores that hider's icon and lets Update show
            // it again.
            if (LevelManager.Instance.playerController.IsPlayerHidden == true &&
                LevelManager.Instance.playerController.playerHiderInstance.eventSource.gameObject == gameObject)
            {
                LevelManager.Instance.playerController.playerHiderInstance.eventSource.triggerIcon.gameObject.SetActive(true);
                canEnableTriggerIcon = true;
            }
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes from the player and camera cached in Start, guarded by the LevelManager's
        // current references.
        if (LevelManager.Instance != null && LevelManager.Instance.playerController != null)
        {
            player.OnEnterCombatMode -= EnterCombatMode;
            player.OnExitCombatMode -= ExitCombatMode;
        }

        if (LevelManager.Instance != null && LevelManager.Instance.cameraController != null)
        {
            cameraController.OnEnterARMode -= EnterARMode;
            cameraController.OnExitARMode -= ExitARMode;
        }

        if (LevelManager.Instance != null && LevelManager.Instance.timeManager != null)
        {
            LevelManager.Instance.timeManager.OnPause -= HandlePause;
            LevelManager.Instance.timeManager.OnResume -= HandleResume;
        }

        // The click handler is removed, and the icon's object is destroyed along with this zone.
        if (triggerIcon != null)
        {
            triggerIcon.OnClick -= HandleTriggerClick;
            Destroy(triggerIcon.gameObject);
        }
    }

    private void Update()
    {
        // Each frame the icon is re-activated while the player is in the zone, out of combat,
        // outside AR mode, unpaused and not blocked by a hidden-player enemy. Hiding done
        // elsewhere only lasts while one of these conditions fails.
        if (player != null && canEnableTriggerIcon == true && triggerIcon != null && !player.IsPlayerInCombatMode && playerOnCol == true
            && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode
            && !LevelManager.Instance.timeManager.IsPaused)
        {
            triggerIcon.gameObject.SetActive(true);
        }
    }

    public void animateTutorialArrow()
    {
        // Starts a ping-pong in which the arrow moves 0.2 units down over 0.4 seconds, then
        // reverseAnimateTutorialArrow moves it back up, each completed tween starting the other.
        // The loop ends at the first step that finds the arrow null or inactive.
        if (arrowTween != null)
        {
            // The finished tween is destroyed first, so arrowTween holds the only live tween of
            // this loop.
            arrowTween.destroy();
        }
        if (hackPadArrow != null && hackPadArrow.gameObject.activeInHierarchy)
        {
            Vector3 endPoint;
            // The target is relative to the arrow's position at this moment, not to a stored rest
            // point.
            endPoint = new Vector3(hackPadArrow.transform.localPosition.x, hackPadArrow.transform.localPosition.y - 0.2f, hackPadArrow.transform.localPosition.z);
            arrowTween = Go.to(hackPadArrow.transform, 0.4f, new GoTweenConfig().localPosition(endPoint));
            arrowTween.setOnCompleteHandler((ev) =>
            {
                reverseAnimateTutorialArrow();
            });
        }
    }

    public void reverseAnimateTutorialArrow()
    {
        // Mirror of animateTutorialArrow: 0.2 units up over 0.4 seconds, then control passes back.
        if (arrowTween != null)
        {
            arrowTween.destroy();
        }
        if (hackPadArrow != null && hackPadArrow.gameObject.activeInHierarchy)
        {
            Vector3 endPoint;
            endPoint = new Vector3(hackPadArrow.transform.localPosition.x, hackPadArrow.transform.localPosition.y + 0.2f, hackPadArrow.transform.localPosition.z);
            arrowTween = Go.to(hackPadArrow.transform, 0.4f, new GoTweenConfig().localPosition(endPoint));
            arrowTween.setOnCompleteHandler((ev) =>
            {
                animateTutorialArrow();
            });
        }
    }

    private void ShowTutorialStep()
    {
        // Picks a tutorial step from this object's name; names not listed show nothing. Three
        // first-level and three second-level names each map to one step. SecurityRoomEventSource2
        // uses a panel and the rest use dialogues.
        TutorialController tutorialController = null;
        if (LevelManager.Instance)
        {
            tutorialController = LevelManager.Instance.tutorialController;
        }
        //First Level
        if (gameObject.name == "LaserDoorEventSource")
        {
            tutorialController.ShowTutorialStep("LaserDoor", ViewType.Dailouge);
        }
        else if (gameObject.name == "SecurityRoomEventSource")
        {
            tutorialController.ShowTutorialStep("KeyPad", ViewType.Dailouge);
        }
        else if (gameObject.name == "SecurityRoomEventSource2")
        {
            tutorialController.ShowTutorialStep("SecurityRoom", ViewType.Panel);
        }
        //Second Level
        else if (gameObject.name == "SecurityRoomEventSource3")
        {
            tutorialController.ShowTutorialStep("ServerRoom1", ViewType.Dailouge);
        }
        else if (gameObject.name == "SecurityRoomEventSource4")
        {
            tutorialController.ShowTutorialStep("ServerRoom2", ViewType.Dailouge);
        }
        else if (gameObject.name == "HackRoomEventSource")
        {
            tutorialController.ShowTutorialStep("LaserHack", ViewType.Dailouge);
        }
        else if (gameObject.name == "LevelTwoHiderEventSource")
        {
            
        }
        else if (gameObject.name == "LevelOneHiderEventSource")
        {

        }


    }

    public void showLockIndicatorChangeEffect()
    {
        // Switches the tint to green only; unlike DisableTrigger, it leaves collisionsNeeded and
        // the door untouched.
        if (lockIndicationColorObject != null)
        {
            lockIndicationColorObject.GetComponent<SpriteRenderer>().color = new Color(0, 255, 0);
        }
    }

    public void DisableTrigger()
    {
        // Unlocks the zone. It first removes itself from the time manager's timers, so a pending
        // timed call to this method does not run again after this call.
        LevelManager.Instance.timeManager.RemoveTimer(DisableTrigger);
        // Mirrors the unlock in OnTriggerRecieved: the identifier is shown only without a colour
        // object, and EventSourceMainLeft shows the BothRoomsCompleted panel.
        if (lockIdentifier != null && lockIndicationColorObject == null)
        {
            lockIdentifier.SetActive(true);
        }
        collisionsNeeded = true;

        if (lockIndicationColorObject != null)
        {
            lockIndicationColorObject.GetComponent<SpriteRenderer>().color = new Color(0, 255, 0);
        }

        if (gameObject.name == "EventSourceMainLeft")
        {
            FindObjectOfType<TutorialController>().ShowTutorialStep("BothRoomsCompleted", ViewType.Panel);
        }

        // Handling the door for the violation of single action
        if (panelInstance != null)
        {
            // Clears the lock flag that EnabledTrigger set on the door.
            panelInstance.isDoorLocked = false;
        }
    }
    
    private void AnimateArrow()
    {
        // A faster bob of 10 units over 0.2 seconds. It uses a local tween that starts
        // ReverseArrow and then destroys itself in its completion handler, so it runs apart from
        // the arrowTween loop.
        if (hackPadArrow != null && hackPadArrow.activeInHierarchy)
        {
            GoTween arrowTween = null;
            Vector3 endPoint;
            endPoint = new Vector3(hackPadArrow.transform.localPosition.x, hackPadArrow.transform.localPosition.y - 10f, hackPadArrow.transform.localPosition.z);
            arrowTween = Go.to(hackPadArrow.transform, 0.2f, new GoTweenConfig().localPosition(endPoint));
            arrowTween.setOnCompleteHandler((ev) =>
            {
                ReverseArrow();
                arrowTween.destroy();
            });
        }
    }

    private void ReverseArrow()
    {
        // Upward half of AnimateArrow's loop, handing back to AnimateArrow on completion.
        if (hackPadArrow != null && hackPadArrow.activeInHierarchy)
        {
            GoTween arrowTween = null;
            Vector3 endPoint;
            endPoint = new Vector3(hackPadArrow.transform.localPosition.x, hackPadArrow.transform.localPosition.y + 10f, hackPadArrow.transform.localPosition.z);
            arrowTween = Go.to(hackPadArrow.transform, 0.2f, new GoTweenConfig().localPosition(endPoint));
            arrowTween.setOnCompleteHandler((ev) =>
            {
                AnimateArrow();
                arrowTween.destroy();
            });
        }
    }

    public void disbaleArrowForWeaponUnlockTutorial()
    {
        // Clearing playerOnCol stops Update and the re-show handlers from bringing the icon back.
        // The arrow is hidden and dropped only for icons marked CanClickableInTrigger, so later
        // arrow code skips it.
        playerOnCol = false;
        if (hackPadArrow != null && hackPadArrow.activeInHierarchy && triggerIcon.CanClickableInTrigger)
        {
            hackPadArrow.SetActive(false);
            hackPadArrow = null;
        }
    }

    private void isAtDoor(bool value)
    {
        // The player's door flag changes only for door zones; rooms, safes and hiders leave it
        // alone.
        if (panelInstance != null)
        {
            LevelManager.Instance.playerController.isAtDoor = value;
        }
    }
}
