/*
 * Runs one stop of an elevator or staircase. It shows an open icon while the player stands in the
 * stop's trigger, and on an "open", "up" or "down" action it moves the player into the car, to the
 * neighbouring entry of elevator.stops, and back out. HandleInteraction is the single entry point
 * for icon clicks, joystick moves and replay playback. An "open" sets stateChanging and triggers
 * the door, and the door's open-complete callback (called directly when there is no door) walks
 * the player in or out depending on playerInside. After each move, UpdateIcons waits a frame and
 * shows the up, down and open icons according to the stop's index. A stop with triggersList
 * entries stays locked until every listed trigger has been received, and replay records and
 * analytics events are emitted along the way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorStop : MonoBehaviour
{
    /// <summary>
    /// upIcon, downIcon and openIcon are reassigned in Start to clickables inside the spawned icon
    /// prefab; the inspector-assigned objects are only hidden.
    /// </summary>
    public Clickable upIcon;
    public Clickable downIcon;
    public Clickable openIcon;
    /// <summary>
    /// Activated with a popup when the player enters the trigger while the stop is still locked.
    /// </summary>
    public GameObject doorLockText;
    public GameObject doorLockImage;
    public GameObject doorUnlockImage;
    /// <summary>
    /// When null, Start forces isStaircase to true, and TriggerDoor calls HandleDoorOpenComplete
    /// itself instead of waiting for the door's completion event.
    /// </summary>
    public TwoPanelDoor door;
    /// <summary>
    /// Names that must all arrive through OnTriggerRecieved before canOpenDoor becomes true; each
    /// received name removes one matching entry.
    /// </summary>
    public string[] triggersList;
    public bool isStaircase = false;
    [HideInInspector]
    public Elevator elevator;
    private PlayerControl player;
    /// <summary>
    /// Captured once in Start; only its z is reused, so walking out returns the player to the
    /// original depth.
    /// </summary>
    private Vector3 playerStartPos;
    private CameraController cameraController;
    /// <summary>
    /// True while the player is in the car at this stop; it selects the branch in
    /// HandleDoorOpenComplete and which icons UpdateIcons shows.
    /// </summary>
    private bool playerInside;
    /// <summary>
    /// Set by an "open" and cleared by HandlePlayerStateChange. While it is false, a finished door
    /// opening does not move the player; while it is true, non-replay interactions are ignored.
    /// </summary>
    private bool stateChanging;
    /// <summary>
    /// True while the player overlaps this stop's trigger; it gates re-showing the icon after
    /// pause, AR mode or combat, and Update clears it whenever the player object is inactive.
    /// </summary>
    private bool playerOnCol = false;
    /// <summary>
    /// Starts false when triggersList is non-empty; the trigger handlers refuse to show the icon
    /// until it turns true.
    /// </summary>
    private bool canOpenDoor = true;

    /// <summary>
    /// Seconds for the walk-in and walk-out tweens.
    /// </summary>
    public float duration = 0.25f;
	/// <summary>
	/// Marks that the current open came from the joystick; it changes the replay entry record and
	/// the analytics drivenType, and is reset on exit.
	/// </summary>
	private bool movedUsingJoystick;

	//to just move the player in the lift automatically to the first stop
	public bool LevelEntryStop = false;

	void Start()
	{
		// Getting the cached reference
		if (LevelManager.Instance != null)
		{
			player = LevelManager.Instance.playerController;
		}
		else
		{
			// Without a LevelManager nothing is subscribed and the icons are never replaced.
			return;
		}
        // If player is null, playerStartPos keeps its default of zero.
        if(player !=null)
		playerStartPos = player.transform.position;
		InputController.OnMoving += OnMoving;

		// A locked stop listens to both the level's and the unlock controller's trigger events and
		// shows the lock image until all names are received.
		if (triggersList.Length > 0)
		{
			LevelControl levelControl = FindObjectOfType<LevelControl>();
			levelControl.OnTriggerRecieved += OnTriggerRecieved;
			TriggersController triggers = LevelManager.Instance.unlockTriggersController;
			if (triggers) 
				triggers.OnTriggerRecieved += OnTriggerRecieved;
			canOpenDoor = false;
			doorLockImage.SetActive(true);
		}
		// The door's completion event is what drives HandleDoorOpenComplete for a door stop; a
		// stop without a door is treated as a staircase.
		if (door != null)
		{
			door.OnDoorOpenComplete += HandleDoorOpenComplete;
		}
		else
		{
			isStaircase = true;
		}

		// changing trigger icon
		GameObject openIconParent = openIcon.transform.parent.gameObject;
		// Loads and instantiates the icon prefab; its AnimObject child provides the new open
		// clickable, and that child's children provide the up and down clickables.
		var prefabPath = "Prefabs/DevPrefabs/Lift_SelectionIcon_Anim";
		var prefabObj = Instantiate(Resources.Load(prefabPath)) as GameObject;
		//new trigger animation prefab
		var newTrigger = prefabObj.transform.Find("AnimObject").gameObject;
		//new trigger prefab image
		var newTriggerIcon = Resources.Load<Sprite>("Sprites/sp_icons/SP_elevator");

		prefabObj.transform.localScale = new Vector3(2, 2, 4);
		prefabObj.name = "newTriggerIcon";
		prefabObj.SetActive(false);

		var clickable = newTrigger.GetComponent<Clickable>();
		clickable.clickType = ClickableType.kActionElevator;

		prefabObj.transform.SetParent(openIcon.transform.parent);

		// The old icon's local position is taken and then overwritten: y 3.15, z 0, and x 1.3 for
		// a staircase or 1.0 for an elevator.
		Vector3 prefabObjPos = openIcon.transform.localPosition;
		prefabObjPos.y = 3.15f;
		prefabObjPos.x = 1.3f;
		if(!isStaircase)
		{
			prefabObjPos.x = 1.0f;
		}
		prefabObjPos.z = 0;
		prefabObj.transform.localPosition = prefabObjPos;

		openIconParent.transform.gameObject.SetActive(true);
		clickable.iconSprite.GetComponent<SpriteRenderer>().sprite = newTriggerIcon;
		openIcon.gameObject.SetActive(false);
		// From here openIcon refers to the new clickable, and elevatorStopSource points that
		// clickable back at this stop.
		openIcon = clickable;
		openIcon.elevatorStopSource = this;

		// The child names are looked up exactly as they stand in the prefab.
		var img = newTrigger.transform.Find("SP_Sqare_bg2 (1)");
		var newUpIcon = img.GetComponent<Clickable>();

		var img2 = newTrigger.transform.Find("SP_Sqare_bg2 (2)");
		var newDownIcon = img2.GetComponent<Clickable>();

		// Each old icon is hidden before its field is replaced, so only the prefab icons remain
		// visible.
		upIcon.gameObject.SetActive(false);
		upIcon = newUpIcon;

		Vector3 upIconPos = upIcon.transform.localPosition;
		upIconPos.z = 0;
		upIcon.transform.localPosition = upIconPos;

		downIcon.gameObject.SetActive(false);
		downIcon = newDownIcon;

		Vector3 downIconPos = downIcon.transform.localPosition;
		downIconPos.z = 0;
		downIcon.transform.localPosition = downIconPos;

		// changing trigger icon ends

		downIcon.OnClick += ev =>
		{
			HandleInteraction("down");
		};

		upIcon.OnClick += ev =>
		{
			HandleInteraction("up");
		};

		openIcon.OnClick += ev =>
		{
			HandleInteraction("open");
		};

		// UpdateIcons waits for the end of the frame, so the deactivations below run first and the
		// coroutine then sets the real initial visibility.
		StartCoroutine(UpdateIcons());


		// Disable anyway at the start
		if (openIcon != null)
		{
			changeOpenIconState(false);
		}
		if (downIcon != null)
		{
			downIcon.gameObject.SetActive(false);
		}
		if (upIcon != null)
		{
			upIcon.gameObject.SetActive(false);
		}

        // Getting the cached reference
        if (LevelManager.Instance != null)
        {
            // player is fetched again here before the combat, AR-mode and pause handlers are
            // subscribed.
            player = LevelManager.Instance.playerController;
        }
        if (LevelManager.Instance != null && player != null) {
			player.OnEnterCombatMode += EnterCombatMode;
			player.OnExitCombatMode += ExitCombatMode;
			cameraController = LevelManager.Instance.cameraController;
			cameraController.OnEnterARMode += EnterARMode;
			cameraController.OnExitARMode += ExitARMode;
			LevelManager.Instance.timeManager.OnPause += HandlePause;
			LevelManager.Instance.timeManager.OnResume += HandleResume;
		}
	}

	/// <summary>
	/// Resets the local z of the up and down icons to 0 and keeps their x and y.
	/// </summary>
	public  void  SetIconPositions()
	{
		if(openIcon != null)
		{
			Vector3 prefabObjPos = openIcon.transform.parent.transform.localPosition;
			prefabObjPos.y = 3.15f;
			prefabObjPos.x = 1.3f;
			if(!isStaircase)
			{
				prefabObjPos.x = 1.0f;
			}
			prefabObjPos.z = 0;
		}
		
		if(upIcon != null)
		{
            Vector3 upIconPos = upIcon.transform.localPosition;
		    upIconPos.z = 0;
		    upIcon.transform.localPosition = upIconPos;	
		}
		
		if(downIcon != null)
		{
            Vector3 downIconPos = downIcon.transform.localPosition;
		    downIconPos.z = 0;
		    downIcon.transform.localPosition = downIconPos;		
		}
	}

    /// <summary>
    /// Removes the subscriptions made in Start; each group is guarded by LevelManager and its
    /// controller still existing.
    /// </summary>
    void OnDestroy()
    {
        // Getting the cached reference
        if (LevelManager.Instance != null && LevelManager.Instance.playerController != null) {
            player.OnEnterCombatMode -= EnterCombatMode;
            player.OnExitCombatMode -= ExitCombatMode;
        }

        // Getting the cached reference
        if (LevelManager.Instance != null && LevelManager.Instance.cameraController != null) {
            cameraController.OnEnterARMode -= EnterARMode;
            cameraController.OnExitARMode -= ExitARMode;
        }

		if (LevelManager.Instance != null && LevelManager.Instance.timeManager != null) {
			LevelManager.Instance.timeManager.OnPause -= HandlePause;
			LevelManager.Instance.timeManager.OnResume -= HandleResume;
		}

		InputController.OnMoving -= OnMoving;

		if (downIcon != null)
        {
            downIcon.OnClick -= ev =>
            {
                HandleInteraction("down");
            };
        }
        if (upIcon != null)
        {
            upIcon.OnClick -= ev =>
            {
                HandleInteraction("up");
            };
        }
        if (openIcon != null)
        {
            openIcon.OnClick -= ev =>
            {
                HandleInteraction("open");
            };
        }
    }

	/// <summary>
	/// Combat always hides the icon, and leaving combat re-shows it only if the player still
	/// overlaps the stop.
	/// </summary>
	void EnterCombatMode() {
		EnableIcons(false);
	}

	void ExitCombatMode() {
		if (playerOnCol)
		{
			EnableIcons(true);
		}
    }

    /// <summary>
    /// Showing the icon claims the single action slot. Hiding it clears the slot only when this
    /// icon holds it, so another object's target is left in place.
    /// </summary>
    private void EnableIcons(bool status)
    {
		if (openIcon != null) {
			changeOpenIconState(status);
			if (status)
			{
				LevelManager.Instance.singleActionController.CurrentClickableObject = openIcon;
			}
			else
			{
				if (LevelManager.Instance.singleActionController.CurrentClickableObject == openIcon)
				{
					LevelManager.Instance.singleActionController.CurrentClickableObject = null;
				}
			}
		}
	}

	/// <summary>
	/// Hides the icon if the player overlaps or the icon is visible; HandleResume later re-shows it
	/// only when the player is overlapping and not in combat.
	/// </summary>
	void HandlePause()
	{
		if (openIcon != null)
		{
			if (playerOnCol || openIcon.gameObject.activeInHierarchy) 
			{
				EnableIcons(false);
			}
		}
    }

    void HandleResume()
    {
        // Both resume and AR exit require the player to be overlapping and out of combat before
        // showing the icon.
        if (playerOnCol && !player.IsPlayerInCombatMode)
        {
            EnableIcons(true);
        }
    }

    void EnterARMode()
	{
		EnableIcons(false);
	}

	void ExitARMode()
	{
		if (playerOnCol && !player.IsPlayerInCombatMode)
		{
			EnableIcons(true);
		}
	}

	/// <summary>
	/// Every frame the icon is shown again while the player overlaps and is not in combat, in AR
	/// mode or paused.
	/// </summary>
	private void Update()
	{
		// HandleInteraction deactivates the player during a ride, so the stop the player left
		// stops counting as overlapped.
		if (player != null && !player.gameObject.activeInHierarchy)
		{
			playerOnCol = false;
		}
		if (player != null && !player.IsPlayerInCombatMode && playerOnCol && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && !LevelManager.Instance.timeManager.IsPaused)
        {
            if (openIcon != null)
				changeOpenIconState(true);
        }
	}

	/// <summary>
	/// Runs when the door finishes opening, or is called directly by TriggerDoor when there is no
	/// door; the joystick is re-enabled before anything else.
	/// </summary>
	private void HandleDoorOpenComplete(TwoPanelDoor door)
	{
        LevelManager.Instance.inputController.joyStickController.enabled = true;
		// With no open pending, the player is not walked in or out; only the auto-travel case
		// below can continue.
		if (!stateChanging)
		{
			//Check for the condition if the player is already inside the elevator and picked first stop earlier.
			//Issue: When the player is trying to press the door_open button for the other stop, it is not doing so because,
			//playerInside = false and checks for the coniditon mentioned earlier(if),
			//so none of these conditions are satisfied and it does not continue to open door
            if (playerInside && upIcon == null && downIcon == null)
            {
                // For a stop without up and down icons, the index picks the only direction: index
                // 0 goes up and the last index goes down.
                if (System.Array.IndexOf<ElevatorStop>(elevator.stops, this) == 0)
                {
                    HandleInteraction("up");
                }

                if (System.Array.IndexOf<ElevatorStop>(elevator.stops, this) == elevator.stops.Length - 1)
                {
                    HandleInteraction("down");
                }
            }
			return;
		}

		GoTween goTween = null;

		// Walking in: the player moves to the collider's centre x in duration seconds, and
		// MovePlayerToInsideLift then pushes the player to depth 30.
		if (!playerInside)
		{
			player.TriggerLiftPose();
			
			goTween = Go.to(player.transform, duration,
				new GoTweenConfig()
				.position(new Vector3(GetComponent<BoxCollider2D>().bounds.center.x, player.transform.position.y, player.transform.position.z))
			);

			// playerInside flips from false to true here, and player control is turned off for the
			// ride.
			playerInside = !playerInside;
            player.IsActive = !playerInside;

            player.playerInsiderElevator = playerInside;

			// The open icon gives up the single action slot once the player is inside.
			if (LevelManager.Instance.singleActionController.CurrentClickableObject == openIcon)
			{
				LevelManager.Instance.singleActionController.CurrentClickableObject = null;
			}

			if (isStaircase)
			{
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_staircase");
			}

			goTween.setOnCompleteHandler((ev) => {
				// Play animation upwards/downwards
				MovePlayerToInsideLift();
			});
		}
		else
		{
			// Walking out: the player moves to the stop's x at the starting depth, then replay,
			// analytics and flags are updated before the state change finishes.
			goTween = Go.to(player.transform, duration,
            new GoTweenConfig()
            .position(new Vector3(transform.position.x, player.transform.position.y, playerStartPos.z))
            );

			goTween.setOnCompleteHandler((ev) => {

				// The exit is recorded only while recording, not during playback.
				if (!GameManager.Instance.replayManager.playReplay)
				{
					UpdateReplayDataForElevatorOut();
				}

				// Analytics CT
				if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && elevator.id == 2 &&
					player.playerInsiderElevator && !isStaircase)
				{
					AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_23",null);
				}
				// Analytics CT

				UpdateAnalytics("exit", false);
				movedUsingJoystick = false;
				playerInside = false;
				player.playerInsiderElevator = playerInside;
				// During a staircase replay, the variant without TriggerDoor finishes the exit.
				if (GameManager.Instance.replayManager.playReplay && isStaircase)
				{
					HandlePlayerStateChangeInReplay();
				}
				else
				{
					HandlePlayerStateChange();
				}
				if (isStaircase)
				{
					SoundManager.Instance.Stop("sfx_staircase");
				}
			});
		}
	}

	/// <summary>
	/// A short 0.1 second tween sets the inside depth, then HandlePlayerStateChange finishes the
	/// entry and shows the up and down icons.
	/// </summary>
	void MovePlayerToInsideLift()
	{
		var goTween = Go.to(player.transform, 0.1f,
            new GoTweenConfig()
            .position(new Vector3(transform.position.x, player.transform.position.y, 30f))
        );

		goTween.setOnCompleteHandler((ev) => {	
			HandlePlayerStateChange();
		});
	}

    /// <summary>
    /// Shared end of walking in and walking out.
    /// </summary>
    void HandlePlayerStateChange()
    {
        // stateChanging is cleared before TriggerDoor below, so the next door completion, or the
        // direct call when there is no door, takes the early branch of HandleDoorOpenComplete and
        // does not walk the player again.
        stateChanging = false;
		if (!playerInside)
		{
			player.IsActive = !playerInside;
		}
		else
		{
			LevelManager.Instance.playerController.SetIdleState();
		}
        player.playerInsiderElevator = playerInside;

        if (!LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            LevelManager.Instance.timeManager.Resume();
        }

        // Calls TriggerDoor again after the player has moved.
        TriggerDoor();

        // Enable joystick controller again after done with the operations
        LevelManager.Instance.inputController.joyStickController.enabled = true;

        StartCoroutine(UpdateIcons());
    }

    /// <summary>
    /// Same as HandlePlayerStateChange but without calling TriggerDoor.
    /// </summary>
    void HandlePlayerStateChangeInReplay()
    {
        stateChanging = false;
        if (!playerInside) 
        {
            player.IsActive = !playerInside;
        }
        else
        {
            LevelManager.Instance.playerController.SetIdleState();
        }
        player.playerInsiderElevator = playerInside;

        if (!LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            LevelManager.Instance.timeManager.Resume();
        }

        // Enable joystick controller again after done with the operations
        LevelManager.Instance.inputController.joyStickController.enabled = true;

        StartCoroutine(UpdateIcons());
    }

    IEnumerator UpdateIcons()
    {
      
        // Waiting for the end of the frame lets playerInside changes made in the same frame,
        // including on another stop, settle before the icons are set.
        yield return new WaitForEndOfFrame();
        
        if (downIcon != null && upIcon != null && elevator != null)
        {
            // Up and down are visible only while the player is inside. With three stops, index 0
            // shows only up, index 1 shows both, and index 2 shows only down.
            downIcon.gameObject.SetActive(playerInside);
            upIcon.gameObject.SetActive(playerInside);

            if (System.Array.IndexOf<ElevatorStop>(elevator.stops, this) == 0)
            {
                downIcon.gameObject.SetActive(false);
            }
            if (System.Array.IndexOf<ElevatorStop>(elevator.stops, this) == elevator.stops.Length - 1)
            {
                upIcon.gameObject.SetActive(false);
            }

        }


        if (openIcon != null && elevator != null)
        {
            // For a staircase the icon is only turned on here, and only while the player is
            // inside; hiding is left to changeOpenIconState.
            if (isStaircase)
            {
                //Door closing checking done to fix the issue with the staircase. When door is opened at the last stop,
                //it was able to open again from the first stop when clicked on the icon.
                //Since staircase has no animation to close the doors, using different condition for setting isActive property for
                //which this function was earlier
                if (playerInside)
                {
                    openIcon.gameObject.SetActive(playerInside);
                    openIcon.interactionEnabled = true;
					if(openIcon.transform.parent.gameObject != null)
                    openIcon.transform.parent.gameObject.SetActive(true);
                    if (playerInside && LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = openIcon;
                    }
                }
            }
            else
            {
                // An elevator outside the car plays the close animation after clearing any pending
                // open trigger, and keeps the icon clickable.
                if (playerInside)
                {
                    openIcon.gameObject.SetActive(playerInside);
                }
                else
                {
                    // Ensure animation has started properly
                    openIcon.GetComponent<Animator>().ResetTrigger("LiftOpenAnim");
                    openIcon.GetComponent<Animator>().SetTrigger("LiftCloseAnim");
                    openIcon.interactionEnabled = true;
                }
            }
            // The open icon takes the single action slot only when no other object holds it.
            if (playerInside)
            {
                if (LevelManager.Instance.singleActionController.CurrentClickableObject == null)
                {
                    LevelManager.Instance.singleActionController.CurrentClickableObject = openIcon;
                }
            }
        }
    }

    /// <summary>
    /// With a door, it toggles the door, plays the slide sound and starts the icon animation for
    /// inside or outside; HandleDoorOpenComplete then follows from the door's event.
    /// </summary>
    void TriggerDoor()
    {
        if (door != null)
        {
            door.TriggerDoor(gameObject);

            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_slide_door_open");

            // doors are opened. Play lift selection open animation.
            if (playerInside)
            {
                openIcon.GetComponent<Animator>().SetTrigger("LiftIdleToSelectionIdle");
            }
            else
            {
                Vector3 prefabObjPos = openIcon.transform.parent.transform.localPosition;
                prefabObjPos.x = 1.3f;
                openIcon.GetComponent<Animator>().SetTrigger("LiftOpenAnim");
            }
        }
        else
        {
            // A door-less stop continues at once with a null door.
            HandleDoorOpenComplete(null);
        }
    }

    /// <summary>
    /// During playback playReplay is true, so HandleInteraction skips the joystick, hidden and
    /// stateChanging checks.
    /// </summary>
    public void HandleInteractionInReplay(string action)
    {
        HandleInteraction(action);
    }

    /// <summary>
    /// Accepts "open", "up" and "down"; both "open" and "up" or "down" checks run in sequence, but
    /// a single call carries only one action.
    /// </summary>
    void HandleInteraction(string action)
    {

        // The joystick, hidden and stateChanging guards apply only outside replay playback.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            if (!player.CanPlayerMoveUsingJoystick() || player.IsPlayerHidden)
            {
                return;
            }
            // Prevent any issues if stateChanging is true somehow
            if (stateChanging)
            {
                return;
            }
        }

        // Prevent any issue during tutorial
        if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI)
        {
            if (!LevelManager.Instance.tutorialController.IsTutorialStepCompleted("StairCaseUp"))
            {
                return;
            }
        }

        // The level entry stop also moves the player 5 units right and 25 up over one second and
        // records an entry; the normal open path below still runs afterwards.
        if (LevelEntryStop && action == "open") {
			//open door with the power but we need to open the door from the guards so that the stare role play plays
			if(BaseBuilderLoader.Instance != null && BaseBuilderLoader.Instance.gameObject.activeInHierarchy)
                BaseBuilderLoader.Instance.LevelEntryDoorOpened();
			Go.to(player.transform, 1f,
			            new GoTweenConfig()
			            .position(new Vector3(transform.position.x+5f, player.transform.position.y+25f, player.transform.position.z))
        				);
			UpdateReplayDataForElevatorIn();
		}

        // An open marks a pending state change; entry replay and analytics are recorded only when
        // the player was not already flagged as inside.
        if (action == "open")
        {
            stateChanging = true;
            if (!player.playerInsiderElevator)
            {
                player.playerInsiderElevator = true;

                // Record elevator inside
                UpdateReplayDataForElevatorIn();

                // Analytics CT
                if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && elevator.id == 1)
                {
                    AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_21", null);
                }
                // Analytics CT

                UpdateAnalytics("enter", true);
            }

			TriggerDoor();
        }

		ElevatorStop nextStop = null;

		if (action == "up") 
		{
			// The up icon is hidden at the last stop and the down icon at the first, so the icon
			// and joystick routes keep curInd ± 1 within stops.
			int curInd = System.Array.IndexOf<ElevatorStop>(elevator.stops, this);
			nextStop = elevator.stops[curInd+1];
            if (!isStaircase)
            {
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_door_open");
            }
            else
            {
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_staircase");
            }

			// Record moving using lift
			player.isGoingUp = true;
            if (openIcon != null) {
                changeOpenIconState(false);
            }
			// The ride is recorded as its own movement type so a replay can repeat it.
			UpdateReplayData(Vector2.zero, PlayerData.MovementType.ElevatorUp, TouchState.None);
			UpdateAnalytics("up", false);
        }

		if (action == "down") 
		{
			int curInd = System.Array.IndexOf<ElevatorStop>(elevator.stops, this);
			nextStop = elevator.stops[curInd-1];
            
            if (!isStaircase)
            {
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_door_open");
            }
            else
            {
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_staircase");
            }

            // Record moving using lift
            player.isGoingUp = false;
			if (openIcon != null) {
                changeOpenIconState(false);
            }
			UpdateReplayData(Vector2.zero, PlayerData.MovementType.ElevatorDown, TouchState.None);
			UpdateAnalytics("down", false);
        }

		// Starts the ride to nextStop; this stop stops treating the player as inside before the
		// next stop takes over.
		if (nextStop != null)
		{
			playerInside = false;
			StartCoroutine(UpdateIcons());

			//open Close animation for door
			openIcon.GetComponent<Animator>().ResetTrigger("LiftOpenAnim");
			openIcon.GetComponent<Animator>().SetTrigger("SelectIconClose");


			float distance = 0;
	
			// Ride time scales with vertical distance at 20 units per second; a 60 unit gap gives
			// 3 seconds.
			distance = System.Math.Abs (player.transform.position.y - nextStop.transform.position.y);
			float time = 2F;
			time = distance/20F;

			// The player is moved to nextStop's x, the bottom of its collider, and 50 units deeper
			// than it.
			var goTween = Go.to(player.transform, time,
            new GoTweenConfig()
            .position(new Vector3(nextStop.transform.position.x, nextStop.GetComponent<BoxCollider2D>().bounds.min.y , nextStop.transform.position.z+50))
			);

			if (elevator.ElevatorBox != null)
			{
				elevator.ElevatorBox.SetActive(true);
				// The visible car box starts at the player and travels to nextStop over the same
				// time.
				elevator.ElevatorBox.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, elevator.ElevatorBox.transform.position.z);

				Go.to(elevator.ElevatorBox.transform, time,
					new GoTweenConfig()
					.position(new Vector3(nextStop.transform.position.x, nextStop.transform.position.y, elevator.ElevatorBox.transform.position.z))
				);
			}
			if (!isStaircase)
			{
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_elevator_move", false, true);
			}

			player.elevatorNextInstance = nextStop.gameObject;
			// The player is hidden during the ride; elevatorNextInstance records the destination.
			player.gameObject.SetActive(false);
			player.ResetPlayerDirection();

			goTween.setOnCompleteHandler((e) => {

				// On arrival the destination stop owns the player and shows its icons; a stop
				// without up and down icons opens by itself.
				nextStop.playerInside = true;
				StartCoroutine(nextStop.UpdateIcons());
				if (nextStop.upIcon == null && nextStop.downIcon == null)
				{
					nextStop.HandleInteraction("open");
				}

				player.gameObject.SetActive(true);
				player.ResetPlayerDirection();

				if (elevator.ElevatorBox != null)
				{
					elevator.ElevatorBox.SetActive(false);
				}
				if (!isStaircase)
				{
					SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_elevator_stop");
				}
			});
		}
	}

	/// <summary>
	/// If a joystick move is still in progress, a touch-end record is written first so playback
	/// stops that move before the entry.
	/// </summary>
	void UpdateReplayDataForElevatorIn()
	{
		if (LevelManager.Instance.playerController.IsPlayerMovingUsingJoystick() || movedUsingJoystick)
		{
			UpdateReplayData(Vector2.zero, PlayerData.MovementType.None, TouchState.Ended);
			UpdateReplayData(Vector2.zero, PlayerData.MovementType.ElevatorIn, TouchState.None);
		}
		else
		{
			UpdateReplayData(Vector2.zero, PlayerData.MovementType.ElevatorIn, TouchState.None);
		}
	}

	/// <summary>
	/// A staircase exit is recorded as a plain touch end; an elevator exit is recorded as
	/// ElevatorOut at the stop's x and the starting depth.
	/// </summary>
	void UpdateReplayDataForElevatorOut()
	{
		PlayerData pData = new PlayerData();
		pData.movementDirection = Vector2.zero;
		pData.playerPosition = new Vector3(transform.position.x, player.transform.position.y, playerStartPos.z);
		pData.actionType = PlayerData.ActionType.Movement;
		if (isStaircase)
		{
			pData.touchState = TouchState.Ended;
			pData.movementType = PlayerData.MovementType.None;
		}
		else
		{
			pData.touchState = TouchState.None;
			pData.movementType = PlayerData.MovementType.ElevatorOut;
		}
		GameManager.Instance.replayManager.saveSlots(pData);

		// A held joystick gets a fresh Began record at the exit position, so playback resumes
		// walking from there.
		if (player.IsPlayerMovingUsingJoystick())
		{
			player.UpdatePlayerReplayData(TouchState.Began, new UnityEngine.Vector3(transform.position.x, player.transform.position.y, playerStartPos.z), PlayerData.ActionType.Movement, PlayerData.MovementType.None, Vector2.zero);
		}
	}

	/// <summary>
	/// Returns true only for the listed enemy, camera and gun target types. Any other current
	/// target, including an elevator icon whose type is kActionElevator, makes the trigger handlers
	/// return early.
	/// </summary>
	bool canShowIcon(ClickableType type)
	{
		// Wait for current icon animation to complete
		if (type == ClickableType.kActionEnemyStab ||
			type == ClickableType.kActionEnemyShoot ||
			type == ClickableType.kActionEnemyKnife ||
			type == ClickableType.kActionEnemyMelee ||
			type == ClickableType.kActionEnemyShoeKnife ||
            type == ClickableType.kActionEnemyLasso ||
            type == ClickableType.kActionEnemyPoisonDart ||
            type == ClickableType.kActionEnemyHandActionIcon ||
            type == ClickableType.kActionCameraShoot ||
            type == ClickableType.kActionSentryGunShoot ||
            type == ClickableType.kActionBarrelGunShoot ||
			type == ClickableType.kActionCameraHack)
		{
			return true;
		}
		return false;
	}

    /// <summary>
    /// Runs every physics step while something overlaps. For the player's box collider on an
    /// unlocked, unpaused stop, it keeps the icon and the overlap flag up to date.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
		// If elevator is door elevator and door is not unlocked, return
		if (other.GetComponentInParent<PlayerControl>() != null && other.GetComponent<BoxCollider2D>() != null && canOpenDoor && !LevelManager.Instance.timeManager.IsPaused)
		{
            if (LevelManager.Instance.singleActionController.CurrentClickableObject != null)
			{
				var clickType = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
				if (!canShowIcon(clickType))
				{
					return;
				}
			}

			// Check if it is not lowest floor of lift
			if (gameObject.name != "DoorLowerStop")
			{
				if (openIcon != null && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && !player.IsPlayerInCombatMode)
				{
                    changeOpenIconState(true);
                }
				playerOnCol = true;

				// The open icon claims the slot only when the slot is empty, this is not the level
				// entry stop, and the player is not already inside.
				if (!LevelEntryStop && openIcon != null && !playerInside)
				{
					//&& !playerInside - If lift has only 1 floor for player to land, then this will fire when player tries to go back to Lift
					if (!playerInside && LevelManager.Instance.singleActionController.CurrentClickableObject == null && !playerInside)
					{
						LevelManager.Instance.singleActionController.CurrentClickableObject = openIcon;
                    }
				}
			}
            // The object named UpperStop shows the DoorButton tutorial step on every call.
            if (gameObject.name == "UpperStop")
            {
                FindObjectOfType<TutorialController>().ShowTutorialStep("DoorButton");
            }
        }
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// During playback, an object on the Hero layer entering marks this stop as the player's
		// current elevator.
		if (other.gameObject.layer == LayerMask.NameToLayer("Hero") && other.GetComponentInParent<PlayerControl>() != null && canOpenDoor && !LevelManager.Instance.timeManager.IsPaused)
		{
            if (GameManager.Instance.replayManager.playReplay)
            {
				LevelManager.Instance.playerController.elevatorCurrentInstance = gameObject;
            }
        }

        if (other.GetComponentInParent<PlayerControl>() != null && other.GetComponent<BoxCollider2D>() != null && canOpenDoor && !LevelManager.Instance.timeManager.IsPaused)
        {
            if (GameManager.Instance.replayManager.playReplay)
            {
                LevelManager.Instance.playerController.elevatorCurrentInstance = gameObject;
            }

            if (LevelManager.Instance.singleActionController.CurrentClickableObject != null)
            {
                var clickType = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                if (!canShowIcon(clickType))
                {
                    return;
                }
            }

            // Also returns when singleActionController.currClickableObject is set.
            if (LevelManager.Instance.singleActionController.currClickableObject != null)
                return;
            // Check if it is not lowest floor of lift
            if (gameObject.name != "DoorLowerStop")
            {
                if (openIcon != null && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && !player.IsPlayerInCombatMode)
                {
                    changeOpenIconState(true);
                }
                playerOnCol = true;

                if (!LevelEntryStop && openIcon != null && !playerInside)
                {
                    //&& !playerInside - If lift has only 1 floor for player to land, then this will fire when player tries to go back to Lift
                    if (!playerInside && LevelManager.Instance.singleActionController.CurrentClickableObject == null && !playerInside)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = openIcon;
                    }
                    else
                    {
                        var clickType = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
                        if (clickType == ClickableType.kActionCameraShoot || clickType == ClickableType.kActionSentryGunShoot || clickType == ClickableType.kActionBarrelGunShoot || clickType == ClickableType.kActionCameraHack)
                        {
                            LevelManager.Instance.singleActionController.CurrentClickableObject = openIcon;
                        }
                    }
                }
            }
            if (gameObject.name == "UpperStop")
            {
                FindObjectOfType<TutorialController>().ShowTutorialStep("DoorButton");
            }
        }

		// Entering a locked stop shows the lock popup.
		if (other.GetComponentInParent<PlayerControl>() != null && doorLockText != null && !canOpenDoor)
		{
			doorLockText.gameObject.SetActive(true);
			doorLockText.GetComponent<TextPopUp>().ShowPopUp();
		}

		// An enemy spawned at the lift gets the door toggled for it, is sent off the lift, and the
		// door is toggled again after 0.4 seconds if it is still open.
		if (other.gameObject.layer == LayerMask.NameToLayer("EnemyTouch") && other.gameObject.GetComponentInParent<EnemyPatrol>().isEnemySpawned && other.gameObject.GetComponentInParent<EnemyPatrol>().isEnemySpawnedAtLift)
		{
			if (door != null)
			{
				door.TriggerDoor(other.gameObject);
			}
			other.gameObject.GetComponentInParent<EnemyPatrol>().MoveEnemyFromLiftWithDelay();
			StartCoroutine(CloseLiftAfterEnemySpawning(other.gameObject));
		}
    }

	IEnumerator CloseLiftAfterEnemySpawning(GameObject other)
	{
		yield return new WaitForSeconds(0.4f);
		if (door != null)
		{
			if (door.isOpen)
				door.TriggerDoor(other);
		}
	}

	void OnTriggerExit2D(Collider2D other)
    {
		if (other.GetComponentInParent<PlayerControl>() != null && openIcon != null)
        {
			changeOpenIconState(false);
			playerOnCol = false;
			if (LevelManager.Instance.singleActionController.CurrentClickableObject == openIcon)
			{
				LevelManager.Instance.singleActionController.CurrentClickableObject = null;
			}
		}
    }

    /// <summary>
    /// Ignores trigger names that are not listed. Each match removes one entry, so a name listed
    /// twice needs two triggers; the stop unlocks when the list is empty.
    /// </summary>
    void OnTriggerRecieved(GameObject sender)
    {
        string currentTrigger = sender.transform.GetComponent<EventSource>().triggerName;
        string cacheString = System.Array.Find(triggersList, item => item == currentTrigger);
        if (string.IsNullOrEmpty(cacheString))
        {
            return;
        }
        RemoveFromArray(ref triggersList, currentTrigger);
        if (triggersList.Length <= 0)
        {
            if (doorLockText != null)
			{
				// This checks doorLockText but hides doorLockImage.
				doorLockImage.SetActive(false);
			}
			doorUnlockImage.SetActive(true);
			canOpenDoor = true;
		}
    }

    /// <summary>
    /// Shifts the later entries left over the first match and shrinks the array by one: removing
    /// "b" from ["a","b","c"] gives ["a","c"]. The caller checks that the name is present first.
    /// </summary>
    void RemoveFromArray(ref string[] arr, string str)
    {
        int foundIndex = System.Array.FindIndex(arr, item => item == str);
        for (int i = foundIndex; i < arr.Length - 1; i++)
        {
            arr[i] = arr[i + 1];
        }
        System.Array.Resize(ref arr, arr.Length - 1);
    }

	/// <summary>
	/// Only the Touching phase acts; input is ignored while paused, when the player cannot move
	/// with the joystick, or during replay playback.
	/// </summary>
	void OnMoving(Vector2 moveDirection, TouchState touchState, Vector2 deltaPos, JoyStickDirection dir) {

		if (player == null) {
			player = LevelManager.Instance.playerController;
		}

		//Listening for joystick during replay is triggering lift to functions, s0 this special condition added
        if (LevelManager.Instance.timeManager.IsPaused || !player.CanPlayerMoveUsingJoystick() || GameManager.Instance.replayManager.playReplay)
		{
			return;
		}

		if (touchState == TouchState.Began) {
		} else if (touchState == TouchState.Touching) {
			MovePlayer (dir);
		} else if (touchState == TouchState.Ended) {

		}

	}

	/// <summary>
	/// Maps a joystick direction to an action. A staircase outside uses up or down to open; inside,
	/// up and down ride and left or right exit an elevator; outside an elevator, up or down opens.
	/// </summary>
	void MovePlayer(JoyStickDirection dir){

		if (!player.gameObject.activeInHierarchy) {
			return;
		}
        //Staircase for player to move on it with joystick same as to elevator
        if (isStaircase && !playerInside)
        {
            int curInd = System.Array.IndexOf<ElevatorStop>(elevator.stops, this);
            if (dir == JoyStickDirection.Up && playerOnCol && player.CanPlayerMoveUsingJoystick())
            {
                if (openIcon != null && openIcon.gameObject.activeInHierarchy)
                {
                    movedUsingJoystick = true;
                    HandleInteraction("open");
                }
            }
            else if (dir == JoyStickDirection.Down && playerOnCol && player.CanPlayerMoveUsingJoystick())
            {
                if (openIcon != null && openIcon.gameObject.activeInHierarchy)
                {
                    movedUsingJoystick = true;
                    HandleInteraction("open");
                }
            }
        }
        else if (playerInside)
        {
            if (dir == JoyStickDirection.Up)
            {
                if (upIcon != null && upIcon.gameObject.activeInHierarchy)
                {
                    HandleInteraction("up");
                }
            }
            else if (dir == JoyStickDirection.Down)
            {
                if (downIcon != null && downIcon.gameObject.activeInHierarchy)
                {
                    HandleInteraction("down");
                }
            }
            else if (dir == JoyStickDirection.Left || dir == JoyStickDirection.Right)
            {
                if (openIcon != null && openIcon.gameObject.activeInHierarchy && !isStaircase && player.playerInsiderElevator)
                {
                    movedUsingJoystick = true;
                    HandleInteraction("open");
                }
            }
        }
        else
        {
            if (dir == JoyStickDirection.Up || dir == JoyStickDirection.Down)
            {
                if (openIcon != null && openIcon.gameObject.activeInHierarchy && playerOnCol && player.CanPlayerMoveUsingJoystick())
                {
                    movedUsingJoystick = true;
                    HandleInteraction("open");
                }
            }
        }
	}

    /// <summary>
    /// Records the player's current position with the given movement type and touch state, but only
    /// while recording.
    /// </summary>
    void UpdateReplayData(Vector2 direction, PlayerData.MovementType type, TouchState touchState)
    {
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData pData = new PlayerData();
            pData.movementDirection = Vector2.zero;
            pData.playerPosition = LevelManager.Instance.playerController.transform.position;
            pData.actionType = PlayerData.ActionType.Movement;
            pData.touchState = touchState;
            pData.movementType = type;
            GameManager.Instance.replayManager.saveSlots(pData);
        }
    }

    /// <summary>
    /// Showing activates the icon and makes it clickable. Hiding makes it unclickable and plays
    /// LiftCloseAnim for an elevator with the player inside, or otherwise SelectIconClose while
    /// clearing LiftOpenAnim.
    /// </summary>
    void changeOpenIconState(bool status)
    {
        if (status)
        {
            openIcon.gameObject.SetActive(status);
            openIcon.interactionEnabled = true;
        }
        else
        {
            openIcon.interactionEnabled = false;
            if (isStaircase)
            {
                openIcon.GetComponent<Animator>().SetTrigger("SelectIconClose");
                openIcon.GetComponent<Animator>().ResetTrigger("LiftOpenAnim");
            }
            else
            {
                if (playerInside)
                {
                    openIcon.GetComponent<Animator>().SetTrigger("LiftCloseAnim");
                }
                else
                {
                    openIcon.GetComponent<Animator>().SetTrigger("SelectIconClose");
                    openIcon.GetComponent<Animator>().ResetTrigger("LiftOpenAnim");
                }
            }
        }

        // Hiding also releases the single action slot if this icon held it.
        if (LevelManager.Instance != null)
        {
            if (!status && LevelManager.Instance.singleActionController.CurrentClickableObject == openIcon)
            {
                LevelManager.Instance.singleActionController.CurrentClickableObject = null;
            }
        }
    }

    /// <summary>
    /// Public so the icon's animation can report that opening has finished. A staircase moves
    /// straight to its opened state, and an elevator plays the inside or outside follow-up.
    /// </summary>
    public void OpenIconAnimCompleted()
    {
        if (isStaircase)
        {
            //set Staircase selection to opened state
            openIcon.GetComponent<Animator>().SetTrigger("SelectIconOpened");
            return;
        }

        // Stops without both up and down icons, or without an elevator, always go to the opened
        // selection state.
        if (downIcon != null && upIcon != null && elevator != null)
        {
            if (playerInside)
            {
                Vector3 prefabObjPos = openIcon.transform.parent.transform.localPosition;
                prefabObjPos.x = 1.4f;
                openIcon.GetComponent<Animator>().SetTrigger("LiftOpenAnim");
            }
            else
            {
                Vector3 prefabObjPos = openIcon.transform.parent.transform.localPosition;
                prefabObjPos.x = 1.0f;
                openIcon.GetComponent<Animator>().SetTrigger("SelectIconOpened");
            }
        }
        else
        {
            // Elevator is done opening. Play selection continue opened animation
            openIcon.GetComponent<Animator>().SetTrigger("SelectIconOpened");
        }
    }

    /// <summary>
    /// Fires only on campaign manual levels. drivenType is "allAction" first, then "joystick", then
    /// "Icon".
    /// </summary>
    void UpdateAnalytics(string action,bool isPlayerInside)
    {
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
		{
			Dictionary<string, object> customParams = new Dictionary<string, object>();

			if (LevelManager.Instance.singleActionController.isFromAllAction) {
				customParams.Add("drivenType", "allAction");
			} else if(movedUsingJoystick) {
				customParams.Add("drivenType", "joystick");
			} else {
				customParams.Add("drivenType", "Icon");
			}
				
			customParams.Add("action", action);

			string methodName = null;
			// The event name depends on the current level. On L1, elevator id 1 maps to one name
			// whatever the action; other elevators use separate names for an enter from inside, an
			// exit from outside, and everything else.
			switch (GameManager.Instance.gameSessionHandler.currentLevel)
			{
				case "L1":
					if (elevator.id == 1)
					{
						methodName = "L1_2A11";
					}
					else if (isPlayerInside && action == "enter") {
						methodName = "L1_2A15";
					} else if (!isPlayerInside && action == "exit") {
						methodName = "L1_2A17";
					}
					else
					{
						//Stairs
						methodName = "L1_2A16";
					}
					break;
				case "L2":
					if (elevator.id == 1)
					{
						methodName = "L2_A07";
					}
					break;
				case "L3":
					if (isPlayerInside && action == "enter") {
						methodName = "L3_A23";
					} else if (!isPlayerInside && action == "exit") {
						methodName = "L3_A25";
					}
					else
					{
						//Stairs
						methodName = "L3_A24";
					}
					break;
					
				default:
					break;
			}
				AnalyticsManager.FireAnalyticsEvent(methodName, customParams);
		}
	}
}
