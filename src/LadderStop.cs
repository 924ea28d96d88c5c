/*
 * Drives one stop on a ladder. It shows a ladder action icon while the player overlaps the stop,
 * and it moves the player on to, along and off the ladder when the icon is clicked or the joystick
 * points a direction inside the trigger callbacks. Stops are ordered by the parent's
 * ladderStopsList: index 0 acts as the bottom, which the player leaves by moving down, and the
 * last index acts as the top, which the player leaves by pressing Up. While the player is on the
 * ladder, the topBaseCollider of neighbouring stops becomes a trigger so the player can pass
 * through it, and each exit path makes it solid again. Each move goes through player.GoToPosition
 * with a completion callback, and ladder entries and exits are written to the replay manager
 * unless a replay is playing.
 */
using System;
using UnityEngine;

public class LadderStop : MonoBehaviour
{
    /// <summary>
    /// Supplies ladderStopsList, whose order sets this stop's index and its neighbours, and the
    /// isjoyStickDown flag read at the bottom stop.
    /// </summary>
    public LadderController parentLadderController;
    /// <summary>
    /// Start replaces this scene icon with an instantiated animated icon, so after Start this
    /// points at the Clickable inside the new prefab's AnimObject.
    /// </summary>
    public Clickable openIcon;
    /// <summary>
    /// SetLadderProperties overwrites this with the stop's position in the parent list when a
    /// parent is assigned; 0 means bottom and Count - 1 means top.
    /// </summary>
    public int ladderStopIndex;

    /// <summary>
    /// Solid (isTrigger false) it works as a floor at this stop; as a trigger or deactivated it
    /// lets the player move through while on the ladder.
    /// </summary>
    public BoxCollider2D topBaseCollider;
    /// <summary>
    /// playerOnCol is true between OnTriggerEnter2D and OnTriggerExit2D for the player, and it
    /// decides whether leaving combat or AR mode shows the icon again.
    /// </summary>
    bool playerMoving,playerOnCol;
    CameraController cameraController;
    /// <summary>
    /// Nothing in this class changes it, so the joystick branches in both trigger callbacks always
    /// run.
    /// </summary>
    private bool CONTROL_SYSTEM = true; //Joystick control

    // Use this for initialization
    void Start()
    { //Put thing in Start instead of Awake since it needs to access singleton object(singleActionController) to execute
        // Without a LevelManager, nothing is subscribed and SetLadderProperties is skipped, so the
        // stop stays inert.
        if (!LevelManager.Instance) { return; }
        if (openIcon)
        {
            // Builds a ladder icon from the animated selection prefab and puts it where the scene
            // icon was, under the same parent and at the same local position.
            GameObject parentimages = openIcon.transform.parent.gameObject;
            string newTriggerIconPath = "Prefabs/DevPrefabs/SelectionIcon_Anim";
            GameObject newTriggerIcon = Instantiate(Resources.Load(newTriggerIconPath)) as GameObject;
            GameObject findoutanim = newTriggerIcon.transform.Find("AnimObject").gameObject;
            Sprite ladderSprite = Resources.Load<Sprite>("Sprites/sp_icons/SP_ladder_up");
            // Clears any pending close trigger so the new icon doesn't play its close animation
            // when first shown.
            findoutanim.GetComponent<Animator>().ResetTrigger("CloseAnim");
            newTriggerIcon.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
            newTriggerIcon.name = "newTriggerIcon";
            newTriggerIcon.SetActive(false);
            // The scene icon is hidden and never used again; every later reference goes to the
            // prefab's Clickable.
            openIcon.transform.gameObject.SetActive(false);
            Clickable comp = findoutanim.GetComponent<Clickable>();
            comp.clickType = ClickableType.kActionLadder;
            newTriggerIcon.transform.SetParent(openIcon.transform.parent);
            newTriggerIcon.transform.localPosition = openIcon.transform.localPosition;
            comp.iconSprite.GetComponent<SpriteRenderer>().sprite = ladderSprite;
            // The icon starts hidden and appears only once the player enters the trigger.
            openIcon = comp;
            openIcon.transform.gameObject.SetActive(false);
            // Clicks on the new icon go to OnEventTriggered; OnEnable has already run against the
            // old icon, so the handler is added to this one here.
            openIcon.OnClick += new Action<GameObject>(OnEventTriggered);
        }
        SetLadderProperties();
    }
    public void SetLadderProperties()
    {
        PlayerControl player = LevelManager.Instance.playerController;
        if (parentLadderController)
        {
            // List.IndexOf returns -1 if this stop isn't in the parent's list, which would make
            // the neighbour lookups treat it as having no lower stop.
            ladderStopIndex = parentLadderController.ladderStopsList.IndexOf(this);
        }
        player.playerMovingInLadder = false;
        if (openIcon!=null) {
            openIcon.gameObject.SetActive(false);
        }
        if (player!=null)
        {
            player = LevelManager.Instance.playerController;
            // Combat mode hides the icon and leaving it shows the icon again; OnDestroy removes
            // these handlers.
            player.OnEnterCombatMode += EnterCombatMode;
            player.OnExitCombatMode += ExitCombatMode;
        }
        // Cached because OnDestroy removes the AR handlers through this field.
        cameraController = LevelManager.Instance.cameraController;
        cameraController.OnEnterARMode += EnterARMode;
        cameraController.OnExitARMode += ExitARMode;
        SetPopUpScale();
    }
   
    void OnDestroy()
    {
        // The null checks let the object be destroyed after LevelManager or its controllers are
        // gone, without touching missing objects.
        if(LevelManager.Instance != null && LevelManager.Instance.playerController != null)
        {
            LevelManager.Instance.playerController.OnEnterCombatMode -= EnterCombatMode;
            LevelManager.Instance.playerController.OnExitCombatMode -= ExitCombatMode;
        }
        if (LevelManager.Instance != null && LevelManager.Instance.cameraController != null)
        {
            cameraController.OnEnterARMode -= EnterARMode;
            cameraController.OnExitARMode -= ExitARMode;
        }
    }

    void SetPopUpScale() {
        Vector3 sacaleAmount = openIcon.gameObject.transform.localScale;
        float screenWidth = (float)Screen.width;
        float screenHeight = (float)Screen.height;
        float aspectRatioInScreen = screenWidth / screenHeight;
        if (aspectRatioInScreen > 1.5f)
        {
            sacaleAmount.x = sacaleAmount.x + 0.3f;
            sacaleAmount.y = sacaleAmount.y + 0.3f;
        }
        else
        {
            sacaleAmount.x = sacaleAmount.x + 0.15f;
            sacaleAmount.y = sacaleAmount.y + 0.15f;
        }
    }
    void SetIconAnim() {
        string iconAnimPath = "Prefabs/DevPrefabs/icon_anim";
        GameObject iconAnim = Instantiate(Resources.Load(iconAnimPath)) as GameObject;
        iconAnim.transform.SetParent(openIcon.transform);
        iconAnim.transform.localPosition = new Vector3(0, 0, 0);
        iconAnim.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
    }

    void Awake()
    {
    }
    /// <summary>
    /// A delegate built from the same instance method compares equal to the one added, so the
    /// matching removal in OnDisable finds it.
    /// </summary>
    void OnEnable()
    {
        if (openIcon!=null)
        {
            openIcon.OnClick += new Action<GameObject>(OnEventTriggered);
        }
    }
    void OnDisable()
    {
        if (openIcon != null)
        {
            openIcon.OnClick -= new Action<GameObject>(OnEventTriggered);
        }
    }
    /// <summary>
    /// Hides the icon during combat and gives up the shared selection only if it still belongs to
    /// this ladder, so another object's selection is left alone.
    /// </summary>
    void EnterCombatMode()
    {
        if (openIcon!=null)
        {
            openIcon.gameObject.SetActive(false);

            if (LevelManager.Instance.singleActionController.CurrentClickableObject == openIcon)
            {
                LevelManager.Instance.singleActionController.CurrentClickableObject = null;
            }
        }
    }
    /// <summary>
    /// The icon comes back and is selected again only if the player is still standing in this
    /// stop's trigger.
    /// </summary>
    void ExitCombatMode()
    {
        if (playerOnCol && openIcon!=null)
        {
            openIcon.gameObject.SetActive(true);
            LevelManager.Instance.singleActionController.CurrentClickableObject = openIcon;
        }
    }
    void EnterARMode()
    {
        if (openIcon != null)
        {
            openIcon.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Unlike ExitCombatMode, this leaves CurrentClickableObject alone and also stays hidden while
    /// the player is in combat.
    /// </summary>
    void ExitARMode()
    {
        PlayerControl player = LevelManager.Instance.playerController;
        if ( playerOnCol && !player.IsPlayerInCombatMode && openIcon != null)
        {
            openIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Replay playback runs the same path as a real icon click.
    /// </summary>
    public void HandleInteractionInReplay(GameObject sender)
    {
        OnEventTriggered(sender);
    }
    /// <summary>
    /// Icon click handler, which toggles the player's ladder state at this stop: if the player is
    /// on the ladder, it steps them off here; otherwise it puts them on the ladder.
    /// </summary>
    void OnEventTriggered(GameObject sender)
    {
        PlayerControl player = LevelManager.Instance.playerController;
        if (player.IsInLadder)
        {
            // Stays true until the move finishes, so OnTriggerStay2D's checks on
            // playerMovingInLadder don't start a second ladder move during this one.
            player.playerMovingInLadder = true;
            // The player leaves the ladder at the stop's own x and y, back at the normal
            // playerZvalue depth.
            Vector3 playerPos = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, player.playerZvalue);           
            player.GoToPosition(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, player.playerZvalue), () =>
            {
                
                UpdateReplayData(playerPos, PlayerData.MovementType.LadderOut , TouchState.None);
                player.IsInLadder = false;
                player.currentLadderStop = null;
                player.playerMovingInLadder = false;
            },0.5f);
            // The floors are made solid again as soon as the exit starts: this stop's and both
            // neighbours', while the move is still running.
            if (topBaseCollider) {
                topBaseCollider.gameObject.SetActive(true);
                topBaseCollider.isTrigger = false;
            }
            if (parentLadderController.ladderStopsList.Count > ladderStopIndex + 1)
            {
                LadderStop basetop = parentLadderController.ladderStopsList[ladderStopIndex + 1];
                if (basetop.topBaseCollider)
                {
                    basetop.topBaseCollider.gameObject.SetActive(true);
                    basetop.topBaseCollider.isTrigger = false;
                }
            }
            if (ladderStopIndex - 1 >= 0)
            {
                LadderStop basebottom = parentLadderController.ladderStopsList[ladderStopIndex - 1];
                if (basebottom.topBaseCollider)
                {
                    basebottom.topBaseCollider.gameObject.SetActive(true);
                    basebottom.topBaseCollider.isTrigger = false;
                }
            }
        }
        else
        {
            // The neighbouring floors become triggers so the player can pass through them. When
            // both neighbours exist, the lower one wins currentLadderStop because it is assigned
            // last: at index 2 of 4 stops, stop 3 is set first, then stop 1.
            if (parentLadderController.ladderStopsList.Count > ladderStopIndex + 1)
            {
                LadderStop topbase = parentLadderController.ladderStopsList[ladderStopIndex + 1];
                if (topbase.topBaseCollider)
                {
                    topbase.topBaseCollider.isTrigger = true;
                    player.currentLadderStop = topbase;
                }                
            } if (ladderStopIndex - 1 >= 0)
            {
                LadderStop bottombase = parentLadderController.ladderStopsList[ladderStopIndex - 1];
                if (bottombase.topBaseCollider)
                {
                    bottombase.topBaseCollider.isTrigger = true;
                    player.currentLadderStop = bottombase;
                }
            }
            // Input stays off until the player reaches the ladder; in the top-stop branch it
            // returns only after the second, downward move.
            LevelManager.Instance.inputController.IsEnabled = false;
            // With an offset of 0, dropingYval equals the stop's y.
            float downloction = 0f;
            float dropingYval = this.gameObject.transform.position.y - downloction;
            // At the top stop, the player first slides horizontally to the ladder's x at their
            // current height, then moves 7 units below the stop. For a stop at y = 10 the target
            // is y = 3.
            if (ladderStopIndex == parentLadderController.ladderStopsList.Count - 1)
            {
                player.GoToPosition(new Vector3(this.gameObject.transform.position.x, player.transform.position.y, this.gameObject.transform.position.z), () =>
                {
                    UpdateReplayData(new Vector3(this.gameObject.transform.position.x, dropingYval - 7, player.transform.position.z),PlayerData.MovementType.LadderIn , TouchState.None);
                    player.playerPosInLadder = new Vector3(this.gameObject.transform.position.x, dropingYval - 7, player.transform.position.z);
                    player.IsInLadder = true;
                    player.playerMovingInLadder = true;
                    player.GoToPosition(new Vector3(this.gameObject.transform.position.x, dropingYval - 7, player.transform.position.z), () =>
                    {
                        LevelManager.Instance.inputController.IsEnabled = true;
                        player.playerMovingInLadder = false;
                        Debug.Log("OnEventTriggered if");
                    },0.5f);

                },0.2f);
            }
            else
            {
                // Any other stop only aligns the player horizontally with the ladder, at their
                // current height and the stop's z, and hides this stop's floor once they are in
                // place.
                player.playerMovingInLadder = true;
                player.GoToPosition(new Vector3(this.gameObject.transform.position.x, player.transform.position.y, this.gameObject.transform.position.z), () =>
                {
                    UpdateReplayData(new Vector3(this.gameObject.transform.position.x, player.transform.position.y, this.gameObject.transform.position.z),PlayerData.MovementType.LadderIn , TouchState.None);
                    player.playerPosInLadder = new Vector3(this.gameObject.transform.position.x, player.transform.position.y, this.gameObject.transform.position.z);
                    player.IsInLadder = true;
                    player.playerMovingInLadder = false;
                    LevelManager.Instance.inputController.IsEnabled = true;
                    if (topBaseCollider)
                    {
                        topBaseCollider.gameObject.SetActive(false);
                    }
                },0.5f);
            }          

        }
    }

    /// <summary>
    /// Writes one movement sample to the replay slots while recording; during playback it writes
    /// nothing, so replayed ladder moves aren't recorded again.
    /// </summary>
    private void UpdateReplayData(Vector3 playerPos , PlayerData.MovementType type,TouchState touchState)
    {
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData data = new PlayerData();
            // Ladder samples carry a fixed (1, 1) direction, not the joystick's.
            data.movementDirection = Vector2.one;
            data.playerPosition = playerPos;
            data.actionType = PlayerData.ActionType.Movement;
            data.touchState = touchState;
            data.movementType = type;
            GameManager.Instance.replayManager.saveSlots(data);
        }
    }
    /// <summary>
    /// Runs every frame while something overlaps the stop. It reacts only to the player outside
    /// combat, and only while recording, not during playback.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        PlayerControl player = LevelManager.Instance.playerController;
        if (other.gameObject.GetComponent<PlayerControl>() != null && !player.IsPlayerInCombatMode)
        {
            if (GameManager.Instance.replayManager.playReplay)
            {
                return;
            }
            JoyStickDirection JoyStickDir = LevelManager.Instance.inputController.GetJoyStickCurrentDirection();
            if (CONTROL_SYSTEM)
            {
                // Up at any stop below the top starts a climb; the checks on playerMovingInLadder
                // keep it from firing again on the following frames of the move.
                if (ladderStopIndex != parentLadderController.ladderStopsList.Count - 1 && JoyStickDir == JoyStickDirection.Up && !player.IsInLadder && !player.playerMovingInLadder)
                {
                    ClimbLadder();
                }

                // Down at any stop above the bottom puts the player on the ladder going downward.
                if (ladderStopIndex != 0 && JoyStickDir == JoyStickDirection.Down && !player.IsInLadder && !player.playerMovingInLadder)
                {
                    GetDownToLadder();
                }
                // Pressing Left or Right while on the ladder at a middle or top stop steps the
                // player off here.
                if (ladderStopIndex != 0 && player.IsInLadder && !player.playerMovingInLadder)
                {
                    if (JoyStickDir == JoyStickDirection.Left || JoyStickDir == JoyStickDirection.Right)
                    {
                        ComeOutFromLadderInMiddle();
                    }
                }
                // Pressing Up on the ladder at the top stop moves the player to the stop's
                // position and ends the ladder state there.
                if (ladderStopIndex == parentLadderController.ladderStopsList.Count - 1 && !player.playerMovingInLadder && player.IsInLadder && JoyStickDir == JoyStickDirection.Up)
                {
                    player.playerMovingInLadder = true;
                    // The replay gets the exit recorded at playerZvalue depth even though the live
                    // move keeps the current z; the callback then restores z.
                    UpdateReplayDataForLadderOut(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, player.playerZvalue), player.transform.position);
                    player.GoToPosition(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y , player.transform.position.z), () =>
                    {
                        player.IsInLadder = false;
                        player.currentLadderStop = null;
                        player.playerMovingInLadder = false;
                        if (topBaseCollider)
                        {
                            topBaseCollider.gameObject.SetActive(true);
                            topBaseCollider.isTrigger = false;
                        }
                        // While on the ladder the player sits at the stop's z (see ClimbLadder),
                        // so the normal walking depth is put back after leaving.
                        Vector3 local = player.transform.position;
                        local.z = player.playerZvalue;
                        player.transform.position = local;
                    },0.75f);
                    
                } 
            }

            // This bottom exit lies outside the CONTROL_SYSTEM check. It accepts a live Down or
            // the parent's isjoyStickDown flag, and drops the player 1 unit below the stop.
            if (ladderStopIndex == 0 && player.IsInLadder)
            {
                if ((JoyStickDir == JoyStickDirection.Down || parentLadderController.isjoyStickDown) && !player.playerMovingInLadder)
                {
                    player.playerMovingInLadder = true;
                    UpdateReplayDataForLadderOut(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y - 1f, player.transform.position.z), player.transform.position);
                    player.GoToPosition(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y - 1f, player.transform.position.z), () =>
                    {
                        player.IsInLadder = false;
                        player.currentLadderStop = null;
                        player.playerMovingInLadder = false;
                        // After a bottom exit, the stop above and any lower stop become solid
                        // floors again.
                        if (parentLadderController.ladderStopsList.Count > ladderStopIndex + 1)
                    {
                        LadderStop topbase = parentLadderController.ladderStopsList[ladderStopIndex + 1];
                        if (topbase.topBaseCollider)
                        {
                            topbase.topBaseCollider.gameObject.SetActive(true);
                            topbase.topBaseCollider.isTrigger = false;
                        }
                    }
                        if (ladderStopIndex - 1 >= 0)
                        {
                            LadderStop topbase = parentLadderController.ladderStopsList[ladderStopIndex - 1];
                            if (topbase.topBaseCollider)
                            {
                                topbase.topBaseCollider.gameObject.SetActive(true);
                                topbase.topBaseCollider.isTrigger = false;
                            }
                        }
                        Vector3 local = player.transform.position;
                        local.z = player.playerZvalue;
                        player.transform.position = local;
                    },0.2f);
                    
                }
            }
        }
    }
    /// <summary>
    /// Steps off at this stop's position; the floors of this stop and its neighbours are made solid
    /// right away, not in the move callback.
    /// </summary>
    void ComeOutFromLadderInMiddle()
    {
        PlayerControl player = LevelManager.Instance.playerController;
         player.playerMovingInLadder = true;
        player.GoToPosition(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, player.playerZvalue), () =>
        {
            player.IsInLadder = false;
            // Recorded after arrival, so the replay sample marks where the player actually left
            // the ladder.
            UpdateReplayData(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, player.playerZvalue), PlayerData.MovementType.LadderOut, TouchState.None);
            player.currentLadderStop = null;
            player.playerMovingInLadder = false;
        },0.5f);
        if (topBaseCollider)
        {
            topBaseCollider.gameObject.SetActive(true);
            topBaseCollider.isTrigger = false;
        }
        if (parentLadderController.ladderStopsList.Count > ladderStopIndex + 1)
        {
            LadderStop basetop = parentLadderController.ladderStopsList[ladderStopIndex + 1];
            if (basetop.topBaseCollider)
            {
                basetop.topBaseCollider.gameObject.SetActive(true);
                basetop.topBaseCollider.isTrigger = false;
            }
        }
        if (ladderStopIndex - 1 >= 0)
        {
            LadderStop basebottom = parentLadderController.ladderStopsList[ladderStopIndex - 1];
            if (basebottom.topBaseCollider)
            {
                basebottom.topBaseCollider.gameObject.SetActive(true);
                basebottom.topBaseCollider.isTrigger = false;
            }
        }
    }

    /// <summary>
    /// Only makes this stop's and its neighbours' floors solid; the caller is left to change the
    /// player's ladder flags.
    /// </summary>
    public void ExitFromLadderFromDash() {
        PlayerControl player = LevelManager.Instance.playerController;
        if (topBaseCollider)
        {
            topBaseCollider.gameObject.SetActive(true);
            topBaseCollider.isTrigger = false;
        }
        if (parentLadderController.ladderStopsList.Count > ladderStopIndex + 1)
        {
            LadderStop basetop = parentLadderController.ladderStopsList[ladderStopIndex + 1];
            if (basetop.topBaseCollider)
            {
                basetop.topBaseCollider.gameObject.SetActive(true);
                basetop.topBaseCollider.isTrigger = false;
            }
        }
        if (ladderStopIndex - 1 >= 0)
        {
            LadderStop basebottom = parentLadderController.ladderStopsList[ladderStopIndex - 1];
            if (basebottom.topBaseCollider)
            {
                basebottom.topBaseCollider.gameObject.SetActive(true);
                basebottom.topBaseCollider.isTrigger = false;
            }
        }
    }
    /// <summary>
    /// True for the enemy attack, camera and gun action types. OnTriggerEnter2D goes on with the
    /// ladder only when the current selection is one of these or there is no selection.
    /// </summary>
    bool canShowIcon(ClickableType type)
    {
        if (type == ClickableType.kActionEnemyStab || type == ClickableType.kActionEnemyShoot || type == ClickableType.kActionEnemyKnife ||
              type == ClickableType.kActionEnemyMelee || type == ClickableType.kActionEnemyShoeKnife || type == ClickableType.kActionEnemyLasso ||
              type == ClickableType.kActionEnemyPoisonDart || type == ClickableType.kActionEnemyHandActionIcon || type == ClickableType.kActionCameraShoot ||
              type == ClickableType.kActionSentryGunShoot || type == ClickableType.kActionBarrelGunShoot || type == ClickableType.kActionCameraHack)
        {
            return true;
        }
        return false;
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        JoyStickDirection JoyStickDir = LevelManager.Instance.inputController.GetJoyStickCurrentDirection();
        PlayerControl player = LevelManager.Instance.playerController;

        // GetComponentInParent also matches the player's child colliders, while the later blocks
        // need PlayerControl on the colliding object itself.
        if (other.gameObject.GetComponentInParent<PlayerControl>() != null)
        {

            if (GameManager.Instance.replayManager.playReplay)
            {
                // During playback the replayed input drives the ladder, so only the ladder object
                // is handed to the player.
                LevelManager.Instance.playerController.ladderInstance = this.transform.gameObject;
                return;
            }
            if (LevelManager.Instance.singleActionController.CurrentClickableObject !=null)
            {
                ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                // Any other active selection, such as a different interactable, makes the whole
                // entry be ignored, including the auto-exit checks below.
                if (!canShowIcon(type))
                {
                    return;
                }
            }
            if (CONTROL_SYSTEM)
            {
                // Entering the bottom stop while holding Up starts a climb at once; entering a
                // higher stop while holding Down starts a descent.
                if (ladderStopIndex == 0 && JoyStickDir == JoyStickDirection.Up && !player.IsInLadder && !player.IsPlayerInCombatMode)
                {
                    ClimbLadder();
                }

                if (ladderStopIndex != 0 && JoyStickDir == JoyStickDirection.Down && !player.IsInLadder && !player.IsPlayerInCombatMode)
                {
                    GetDownToLadder();
                }
            }
        }

        if (other.gameObject.GetComponent<PlayerControl>() != null)
        {

            // An existing selection, for example an enemy action allowed by canShowIcon, keeps
            // priority and the ladder icon isn't offered.
            if (LevelManager.Instance.singleActionController.CurrentClickableObject != null)
            {
                return;
            }
			// Check if another PlayerControl icon exist in this level 
			//For example r04, have 3 level ladders, two are clickable
			//for some reason clicking one activates both open icon
			//If another ladder icon is active and the player is 
			//using the ladder, using isInLadder check dies not work
			//because it is delayed 
			//So IF this condition is added or else the icon is active when he is inside ladder
			//Any Logic fail will be cause double icon popping up again
			if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && !player.IsPlayerInCombatMode)
            {
                openIcon.GetComponent<Animator>().ResetTrigger("CloseAnim");
                if ((GameObject)openIcon.transform.parent.gameObject != null)
                {
                    // The parent is switched on as well, because the icon cannot appear while its
                    // parent object is inactive.
                    openIcon.transform.parent.gameObject.SetActive(true);
                }
                openIcon.gameObject.SetActive(true);
            }
            // The ladder takes the selection even in AR or combat mode, so the exit handlers for
            // those modes can show it later.
            LevelManager.Instance.singleActionController.CurrentClickableObject = openIcon;
            playerOnCol = true;

        }

        float downloction = 1f;
        bool joyStickdCheck = false;
        // Any direction except Up counts as a request to leave at the bottom stop.
        if (JoyStickDir == JoyStickDirection.Left || JoyStickDir == JoyStickDirection.Right || JoyStickDir == JoyStickDirection.Down) { 
            joyStickdCheck = true;
        }
        if (other.gameObject.GetComponent<PlayerControl>() != null && player.IsInLadder)
        {
             // Reaching the top stop on the ladder ends the climb with no further input needed.
             if (ladderStopIndex == parentLadderController.ladderStopsList.Count - 1 && !player.playerMovingInLadder && player.IsInLadder )
            {
                player.playerMovingInLadder = true; 
                Vector3 playerPos = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y , player.playerZvalue);
                UpdateReplayDataForLadderOut(playerPos, player.transform.position);
                player.GoToPosition(playerPos, () =>
                {
                    player.IsInLadder = false;
                    player.currentLadderStop = null;
                    if (topBaseCollider)
                    {
                        topBaseCollider.gameObject.SetActive(true);
                        topBaseCollider.isTrigger = false;
                    }
                    player.playerMovingInLadder = false;
                    // After a top exit, the stop just below also becomes a solid floor.
                    LadderStop baseStop = parentLadderController.ladderStopsList[ladderStopIndex - 1];
                    if (baseStop != null && baseStop.topBaseCollider)
                    {
                        baseStop.topBaseCollider.gameObject.SetActive(true);
                        baseStop.topBaseCollider.isTrigger = false;
                    }
                    // If the player is still holding a direction, a new Began touch is recorded so
                    // the replay resumes walking after the ladder exit.
                    if (player.IsPlayerMovingUsingJoystick())
                    {
                        player.UpdatePlayerReplayData(TouchState.Began, playerPos, PlayerData.ActionType.Movement, PlayerData.MovementType.None, player.GetMovementDirection(), 0, 0);
                    }
                },0.75f);
            }else if (ladderStopIndex == 0 && player.IsInLadder)
            {
                if (joyStickdCheck || parentLadderController.isjoyStickDown)
                {
                    // The bottom exit puts the player 1 unit below the stop, using downloction.
                    Vector3 playerPos = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y - downloction, player.transform.position.z);
                    player.playerMovingInLadder = true;
                    UpdateReplayDataForLadderOut(playerPos, player.transform.position);
                    player.GoToPosition(playerPos, () =>
                    {
                        player.IsInLadder = false;
                        player.currentLadderStop = null;
                        player.playerMovingInLadder = false;
                        if (parentLadderController.ladderStopsList.Count > ladderStopIndex + 1)
                        {
                            LadderStop topbase = parentLadderController.ladderStopsList[ladderStopIndex + 1];
                            if (topbase.topBaseCollider)
                            {
                                topbase.topBaseCollider.gameObject.SetActive(true);
                                topbase.topBaseCollider.isTrigger = false;
                            }
                        }
                        if (ladderStopIndex - 1 >= 0)
                        {
                            LadderStop basebottom = parentLadderController.ladderStopsList[ladderStopIndex - 1];
                            if (basebottom.topBaseCollider)
                            {
                                basebottom.topBaseCollider.gameObject.SetActive(true);
                                basebottom.topBaseCollider.isTrigger = false;
                            }
                        }
                        Vector3 local = player.transform.position;
                        local.z = player.playerZvalue;
                        player.transform.position = local;
                        if (player.IsPlayerMovingUsingJoystick()) {
                            player.UpdatePlayerReplayData(TouchState.Began, playerPos , PlayerData.ActionType.Movement, PlayerData.MovementType.None, player.GetMovementDirection(), 0, 0);
                        }
                    },0.2f);
                }

            }
        }
    }

    /// <summary>
    /// Records two samples in order: first an Ended touch at the current position, closing the walk
    /// input, then the LadderOut target the player moves to.
    /// </summary>
    private void UpdateReplayDataForLadderOut(Vector3 endPos , Vector3 playerPosition)
    {
        UpdateReplayData(playerPosition, PlayerData.MovementType.None, TouchState.Ended);
        UpdateReplayData(endPos, PlayerData.MovementType.LadderOut , TouchState.None);
    }

    /// <summary>
    /// The first argument is recorded as the Ended touch and the second as the LadderIn target;
    /// callers pass the player's current position first.
    /// </summary>
    private void UpdateReplayDataForLadderIn(Vector3 endPos, Vector3 playerPosition)
    {
        UpdateReplayData(endPos, PlayerData.MovementType.None, TouchState.Ended);
        UpdateReplayData(playerPosition, PlayerData.MovementType.LadderIn, TouchState.None);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        PlayerControl player = LevelManager.Instance.playerController;
        if (other.gameObject.GetComponent<PlayerControl>() != null)
        {
            // The selection is cleared only if it is still this ladder's icon, so a selection made
            // by something else survives.
            if (LevelManager.Instance.singleActionController.CurrentClickableObject == openIcon)
            {
                LevelManager.Instance.singleActionController.CurrentClickableObject = null; // Clear current chosen object if the player leaves
            }
            // Hides the icon through its close animation rather than deactivating it directly.
            openIcon.GetComponent<Animator>().SetTrigger("CloseAnim");
            playerOnCol = false;
        }
    }
    /// <summary>
    /// Climbing starts from the ground only: it does nothing if the player is already on the ladder
    /// or jumping.
    /// </summary>
    void ClimbLadder()
    {
        PlayerControl player = LevelManager.Instance.playerController;
        if (player.IsInLadder || player.IsJumping)
        {
            return;
        }
        if (parentLadderController.ladderStopsList.Count > ladderStopIndex + 1)
        {
            LadderStop topbase = parentLadderController.ladderStopsList[ladderStopIndex + 1];
            if (topbase.topBaseCollider)
            {
                topbase.topBaseCollider.isTrigger = true;
                player.currentLadderStop = topbase;
            }
        }
        if (ladderStopIndex - 1 >= 0)
        {
            LadderStop basebottom = parentLadderController.ladderStopsList[ladderStopIndex - 1];
            if (basebottom.topBaseCollider)
            {
                basebottom.topBaseCollider.isTrigger = true;
                player.currentLadderStop = basebottom;
            }
        }
        player.playerMovingInLadder = true;
        // The player keeps their current height and snaps to the ladder's x and the stop's z; the
        // climb itself then runs outside this class.
        UpdateReplayDataForLadderIn(player.transform.position, new Vector3(this.gameObject.transform.position.x, player.transform.position.y, this.gameObject.transform.position.z));
        player.GoToPosition(new Vector3(this.gameObject.transform.position.x, player.transform.position.y, this.gameObject.transform.position.z), () =>
        {
            player.playerPosInLadder = new Vector3(this.gameObject.transform.position.x, player.transform.position.y, this.gameObject.transform.position.z);
            player.IsInLadder = true;
            player.playerMovingInLadder = false;
            if (topBaseCollider)
            {
                // This stop's own floor is switched off so it doesn't block the player going up
                // from it.
                topBaseCollider.gameObject.SetActive(false);
            }
        },0.5f);
    }
    /// <summary>
    /// Has no IsInLadder check of its own; both callers check first. It moves the player in two
    /// stages: a horizontal snap to the ladder, then 8 units below the stop.
    /// </summary>
    void GetDownToLadder()
    {
        PlayerControl player = LevelManager.Instance.playerController;
        player.playerMovingInLadder = true;
        if (parentLadderController.ladderStopsList.Count > ladderStopIndex + 1)
        {
            LadderStop topbase = parentLadderController.ladderStopsList[ladderStopIndex + 1];
            if (topbase.topBaseCollider)
            {
                topbase.topBaseCollider.isTrigger = true;
                player.currentLadderStop = topbase;
            }
        }
        if (ladderStopIndex - 1 >= 0)
        {
            LadderStop basebottom = parentLadderController.ladderStopsList[ladderStopIndex - 1];
            if (basebottom.topBaseCollider)
            {
                basebottom.topBaseCollider.isTrigger = true;
                player.currentLadderStop = basebottom;
            }
        }
        // For a stop at y = 12 the recorded and final target is y = 4.
        UpdateReplayDataForLadderIn(player.transform.position, new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y- 8f, this.gameObject.transform.position.z));

        player.GoToPosition(new Vector3(this.gameObject.transform.position.x, (player.transform.position.y), this.gameObject.transform.position.z), () =>
        {
            player.playerPosInLadder = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y - 8f, this.gameObject.transform.position.z);
            player.IsInLadder = true;
            if (topBaseCollider)
            {
                // This stop's floor becomes passable so the player can go down through it.
                topBaseCollider.isTrigger = true;
            }
            // Overrides the neighbour assigned above, so after a descent the current stop is this
            // one.
            player.currentLadderStop = parentLadderController.ladderStopsList[ladderStopIndex];
            // Stays true between the two moves, so per-frame trigger handling doesn't act until
            // the player reaches the lower point.
            player.playerMovingInLadder = true;
            player.GoToPosition(new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y - 8f, this.gameObject.transform.position.z), () =>
            {
                Debug.Log("GetDownToLadder state began");
                player.playerMovingInLadder = false;
            },0.5f);
        },0.5f);
    }
}
