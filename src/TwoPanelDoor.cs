/*
 * Animates a door whose panels either slide between precomputed open and closed positions or, for
 * a single door, rotate about Y away from whoever opened it. Start wires the door to its event
 * sources, hack rooms and door collider, and takes each panel's starting position as closed.
 * TriggerDoor, openDoorOnDelay, Close and CloseDoorOnDelay all end in TransitionState.
 * TransitionState records replay slots, replaces any running tweens and starts new ones. When a
 * tween completes, UpdateState sets the final pose and isOpen, and completion handlers fire. The
 * Enable*KeyLock methods lock the door. TriggerDoor then spends the player's keys against those
 * locks, and DisableLock unlocks the door.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TwoPanelDoor : MonoBehaviour {
	/// <summary>
	/// Start subscribes TriggerDoor and OnDoorEnter to each source, and OnDestroy unsubscribes
	/// them. Array.ForEach throws on a null array, so this must be at least empty.
	/// </summary>
	public EventSource[] eventSources = null; //Required for two panel swings
	/// <summary>
	/// Tween length in seconds. TriggerDoor sets it to 0.3 for the player and 0.2 for enemies on
	/// two-panel doors. openDoorOnDelay leaves it at 0.75, so a transition that does not reset it,
	/// such as an enemy opening a single door, runs for 0.75 seconds.
	/// </summary>
	public float duration = 0.3f;

	/// <summary>
	/// Start fills index i of openState and closedState for every panel, so both arrays need at
	/// least doorPanels.Length slots.
	/// </summary>
	public Vector3[] openState = null;
	public Vector3[] closedState = null;
	/// <summary>
	/// Per-panel open offset from the closed position; only x is scaled or replaced, while y and z
	/// are added as given.
	/// </summary>
	public Vector3[] distance = null;
	/// <summary>
	/// Panel 0 is the reference panel: only its tween drives UpdateState, and its position is used
	/// by DoorEnter and CheckAndHitEnemy.
	/// </summary>
	public GameObject[] doorPanels = null;

	/// <summary>
	/// Disabled while the door is open. The name of its parent picks the sound in UpdateState, and
	/// any DoorCollider on it drives DoorEnter.
	/// </summary>
	public BoxCollider2D doorCollider = null;
	public bool isOpen = false;
	public bool isSingleDoor = false; // For single door rotation.

	public SecurityRoom[] directHackSources = null;
	/// <summary>
	/// The four flags start true, and each Enable*KeyLock clears one of them. TriggerDoor stops at
	/// once only when the door is locked and all four are false.
	/// </summary>
	[HideInInspector]public bool keyRecieved = true;
	[HideInInspector]public bool flashkeyRecieved = true;
	[HideInInspector]public bool retinakeyRecieved = true;
	[HideInInspector]public bool docKeyRecieved = true;

	public event Action<TwoPanelDoor> OnDoorOpenComplete;
	/// <summary>
	/// Tweens started by the last transition, kept so the next transition can destroy them before
	/// starting its own.
	/// </summary>
	List<GoTween> tweens = new List<GoTween>();


	/// <summary>
	/// True only when the base level name is "ChineseLevel". It switches the open offset to a fixed
	/// 6 units and the single-door angles to ±60 open and ±180 closed.
	/// </summary>
	private bool isOlderLevel;
	/// <summary>
	/// Set only when a single door opens outside the older level. It chooses the side
	/// CheckAndHitEnemy casts toward.
	/// </summary>
	private bool isOpenedLeftSide;

	/// <summary>
	/// Its unlockRoom runs in DoorOpenComplete.
	/// </summary>
	public ComponentUnhider effectedObject;

	/// <summary>
	/// Together with entryDoor, used only for analytics in level L1; an entry door also hides hack
	/// pad arrows at one tutorial stage.
	/// </summary>
	public bool exitDoor = false;
	public bool entryDoor = false;

	/** playerController.PlayerPosition is taken into account for door while opening the Door.
	 *   As playerController.PlayerPosition has snap applied which can affect the Rotation of door sometimes,
	 *   we need to make this flag true when door is opened by script.
	 *   This flag will not be required when snap is not applied on playerController.PlayerPosition. **/
	private bool isPlayerOpenedDoor = false;
	/// <summary>
	/// Set by openDoorOnDelay. It makes UpdateReplayData store an Ended slot before the door slot,
	/// and is cleared there.
	/// </summary>
	private bool playerEnteredByJoystick = false;

	public bool isDoorLocked = false;
	// Use this for initialization
	void Awake () {
	}

	void Start () {
		// PanelInstance lets each source reach this door.
		Array.ForEach(eventSources, eventSource => {
			eventSource.OnEventTriggered += TriggerDoor;
			eventSource.OnTriggeredEnter += OnDoorEnter;
			eventSource.PanelInstance = this;
		});

		Array.ForEach(directHackSources, hackSource => {
			// Registers this door with each hack room's unlocked objects.
			hackSource.unlockedObjects.Add(this.gameObject);
		});

		string levelName = GameManager.Instance.CurrentBaseName;
		if(levelName == "ChineseLevel"){
			isOlderLevel = true;
		}

		if(doorCollider != null && doorCollider.GetComponent<DoorCollider>()){
			doorCollider.GetComponent<DoorCollider>().OnDoorEnter += DoorEnter;
			doorCollider.GetComponent<DoorCollider>().OnDoorExit += DoorExit;
		}

		// Example: closed x is 10 and distance.x is -5. The older level gives xShift -6, so open x
		// is 4; otherwise open x is 10 + (-5 * 0.8) = 6.
		for(int i = 0; i< doorPanels.Length; i++) {
			Vector3 closePos = doorPanels[i].transform.position;  
			if(isOlderLevel){
				float xShift = 6.0f;
				if(distance[i].x < 0.0f)
					xShift = -6.0f; 
				openState[i] = new Vector3(closePos.x + xShift, closePos.y+distance[i].y, closePos.z+distance[i].z);
			}
			else{
				openState[i] = new Vector3(closePos.x + distance[i].x  * 0.8f, closePos.y+distance[i].y, closePos.z+distance[i].z);
			}
			closedState[i] = new Vector3(closePos.x, closePos.y, closePos.z); 
		}
	}

	/// <summary>
	/// Sets the final pose without tweening. Two-panel doors jump to the stored positions, and a
	/// single door gets the rotation (0, angle, 0). It runs from tween completion handlers.
	/// </summary>
	void UpdateState(bool newIsOpen, float angle){
		Vector3[] newStates = newIsOpen ? openState : closedState;

		for(int i = 0; i < doorPanels.Length; i++) {
			if(!isSingleDoor){
				doorPanels[i].transform.position = newStates[i];
			} else {
				doorPanels[i].transform.rotation = Quaternion.Euler(0.0f, angle, 0.0f);
			}
		}

		if (doorCollider != null) {
			if(doorCollider.transform.parent.name == "LaserDoor"){
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_disable_laser", false, false, 1f);
			}else if(doorCollider.transform.parent.name == "UpperDoorCollider") {
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_door_open", false, false, 1f);
			}
		}

		// isOpen changes only here, after a tween completes. A trigger during a tween therefore
		// still sees the old value and aims at the same target again instead of reversing.
		isOpen = newIsOpen;
	}

	void OnDoorEnter(GameObject eventObject){
		LevelManager.Instance.playerController.doorInstance = eventObject;
	}

	/// <summary>
	/// Builds a replay movement record at the player's current position. For TouchState.None, the
	/// type reflects the coming change: DoorClose when the door is open now, DoorOpen otherwise.
	/// </summary>
	private void saveDoorSlots(TouchState state){
		PlayerData playerData = new PlayerData ();
		playerData.movementDirection = Vector2.zero;
		playerData.playerPosition = LevelManager.Instance.playerController.transform.position;
		playerData.actionType = PlayerData.ActionType.Movement;
		playerData.touchState = state;

		if (state == TouchState.None) {
			if (isOpen)
				playerData.movementType = PlayerData.MovementType.DoorClose;
			else 
				playerData.movementType = PlayerData.MovementType.DoorOpen;				
		}

		GameManager.Instance.replayManager.saveSlots (playerData);
	}

	private void TransitionState(bool newIsOpen, float xPos, bool isLift = false){
		// Replay playback and elevator-driven calls are not recorded.
		if(!GameManager.Instance.replayManager.playReplay && !isLift)
			UpdateReplayData();

		// Kill current setup tween sequences
		foreach(GoTween tween in tweens){
			if(tween != null){
				tween.destroy();
			}
		}
		tweens.Clear();

		if (newIsOpen) {
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_pivot door_open", false, false, 1f);
		} else {
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_pivot door_close_2", false, false, 1f);
		}
		Vector3[] newStates = newIsOpen ? openState : closedState;
		// Declared outside the loop and captured by the completion handlers, so they read the
		// value set for the last panel.
		float angle = 0.0f;
		for(int i = 0; i < doorPanels.Length; i++) {
			GoTween tween = null;
			if(isSingleDoor){
				float direction = 0.0f;

				// Opener x minus panel x. Example: opener at 3 and panel at 5 gives -2, so outside
				// the older level the door turns to -90 and isOpenedLeftSide becomes false.
				direction = xPos - doorPanels[i].transform.position.x;

				if(newIsOpen){
					if(isOlderLevel){
						if(direction < 0.0f){
							angle = 60.0f;
							tween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0.0f, 60.0f, 0.0f))));
						} else {
							angle = -60.0f;
							tween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0.0f, -60.0f, 0.0f))));
						}
					} else {
						if(direction < 0.0f){
							angle = -90.0f;
							isOpenedLeftSide = false;
							tween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0.0f, -90.0f, 0.0f))));
						} else {
							angle = 90.0f;
							isOpenedLeftSide = true;
							tween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0.0f, 90.0f, 0.0f))));
						}
					}

					// Checks for an enemy in the swing halfway through, for example after 0.15 s
					// at duration 0.3, and only when the player opened the door.
					if(isPlayerOpenedDoor)
						Invoke("CheckAndHitEnemy", duration/2.0f);
				} else {
					if(isOlderLevel){
						if(direction < 0.0f){
							angle = 180.0f;
							tween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f))));
						} else {
							angle = -180.0f;
							tween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0.0f, -180.0f, 0.0f))));
						}
					} else {
						angle = 0.0f;
						// This close tween has its own handler and leaves tween null. The handler
						// for panel 0 below is then skipped, and this handler runs UpdateState and
						// DoorCloseComplete instead.
						GoTween closeTween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f))));
						closeTween.setOnCompleteHandler((AbstractGoTween abstractGoTween) => {
							Debug.Log("tween finished");
							UpdateState(newIsOpen, angle);
							DoorCloseComplete();
						});
						tweens.Add(closeTween);
					}
				}
			} else {
				tween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().position(newStates[i]));
			}

			if(tween != null){
				tweens.Add(tween);
			}

			if(doorCollider != null){
				// The collider blocks only while closed.
				doorCollider.enabled = !newIsOpen; // All tween is from closed state to open state, except 1-2 ones in replay.
			}

			// Only the first panel's tween gets this handler, so UpdateState runs once for all
			// panels. DoorOpenComplete fires when the door ended open, or when there are no event
			// sources.
			if(i == 0 && tween != null) {
				tween.setOnCompleteHandler((AbstractGoTween abstractGoTween) => {
					UpdateState(newIsOpen, angle);
					if(isOpen || eventSources.Length <= 0){	// Show Key Indication Status after Open State is set properly
						DoorOpenComplete();
					}
				});
			}

			bool showDoorInditor = true;
			if(newIsOpen){
				showDoorInditor = false;
			}
			// Opening hides every lock indicator; only DoorCloseComplete shows them again.
			if(!showDoorInditor){
				Array.ForEach(eventSources, eventSource => {
					if(eventSource.lockIndicationColorObject){
						eventSource.lockIndicationColorObject.gameObject.SetActive(showDoorInditor);
					}
				});
			}
		}
	}

	/// <summary>
	/// Slot order: a joystick move or a joystick entry writes Ended then None; otherwise only None
	/// is written. A joystick still held then adds Began, for example Ended, None, Began.
	/// </summary>
	private void UpdateReplayData(){
		if (LevelManager.Instance.playerController.IsPlayerMovingUsingJoystick () || playerEnteredByJoystick) {
			saveDoorSlots (TouchState.Ended);
			saveDoorSlots (TouchState.None);
		} else {
			saveDoorSlots (TouchState.None);
		}
			
		if (LevelManager.Instance.playerController.IsPlayerMovingUsingJoystick ()) {
			saveDoorSlots (TouchState.Began);
		}
		playerEnteredByJoystick = false;
	}

	public void TriggerDoor(GameObject sender){
		
		// A locked door proceeds only if some flag is true; it then pays with that key type below.
		if (isDoorLocked && !keyRecieved && !retinakeyRecieved && !flashkeyRecieved && !docKeyRecieved) {
			return;
		}

		if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && entryDoor) {
			AnalyticsManager.FireAnalyticsEvent ("tutorial_v2Step_11");
			Array.ForEach(eventSources, eventSource => {
				if(eventSource.hackPadArrow != null) {eventSource.hackPadArrow.SetActive(false);}
			});
		}
		if (LevelManager.Instance.singleActionController.isFromAllAction) {
			UpdateAnalytics ("allAction");
		} else {
			if(sender.name.Contains("EventSource")){
				UpdateAnalytics ("Icon");
			} else {
				UpdateAnalytics ("Joystick");
			}
		}

		// For each paying key type, every source drops that lock. reqKeys ends as the keyCount of
		// the last source's first lock, or 0 if it has none. For example, a last source whose
		// first lock needs 2 gives AddKeys(-2). The initial 1 is spent only when there are no
		// sources.
		if(keyRecieved && isDoorLocked){
			int reqKeys = 1;
			Array.ForEach(eventSources, eventSource => {
				eventSource.removeLockForDoor();
				if(eventSource.keyLocksList.Count > 0){
					reqKeys = eventSource.keyLocksList[0].keyCount;
				}else{
					reqKeys = 0;
				}
			});
			LevelManager.Instance.playerController.AddKeys(-reqKeys);

		}
		//changes for flash drive key
		if (flashkeyRecieved && isDoorLocked) {
			int reqKeys = 1;
			Array.ForEach(eventSources, eventSource => {
				eventSource.removeFlashLockForDoor();
				if(eventSource.flashLocksList.Count > 0){
					reqKeys = eventSource.flashLocksList[0].keyCount;
				}else{
					reqKeys = 0;
				}
			});
			LevelManager.Instance.playerController.AddFlashDrives(-reqKeys);
		}
		if (retinakeyRecieved && isDoorLocked) {
			int reqKeys = 1;
			Array.ForEach(eventSources, eventSource => {
				eventSource.removeRetinaLockForDoor();
				if(eventSource.retinaLocksList.Count > 0){
					reqKeys = eventSource.retinaLocksList[0].keyCount;
				}else{
					reqKeys = 0;
				}
			});
			LevelManager.Instance.playerController.AddRetinaKeys(-reqKeys);

		}

		if (docKeyRecieved && isDoorLocked) {
			int reqKeys = 1;
			Array.ForEach(eventSources, eventSource => {
				eventSource.removeDocumentLockForDoor();
				if(eventSource.docLocksList.Count > 0){
					reqKeys = eventSource.docLocksList[0].keyCount;
				}else{
					reqKeys = 0;
				}
			});
			LevelManager.Instance.playerController.AddDocumentKeys(-reqKeys);

		}
		// Nothing above clears isDoorLocked, so the door moves only once it is already false.
		if(isDoorLocked)
			return;

		float openerX = 0.0f;
		// Enemy openers move two-panel doors faster and never trigger the enemy hit check.
		if (sender.layer == LayerMask.NameToLayer ("Enemy")) {
			openerX = sender.transform.position.x;
			if (!isSingleDoor) {
				duration = 0.2f;
			}
			isPlayerOpenedDoor = false;
		} else {
			isPlayerOpenedDoor = true;
			duration = 0.3f;
			if (LevelManager.Instance != null) {
				openerX = LevelManager.Instance.playerController.transform.position.x;	// Called for player controller hide unhide check against door angle.
			}
		}

		// An ElevatorStop sender is passed as isLift, which skips replay recording.
		if (sender.GetComponent<ElevatorStop>() != null) {
			TransitionState (!isOpen, openerX, true);
		} else {
			TransitionState (!isOpen, openerX, false);
		}
	}

	private void DoorOpenComplete(){
		if(OnDoorOpenComplete != null){
			OnDoorOpenComplete(this);
		}
		if(effectedObject != null){
			effectedObject.unlockRoom();
		}
	}
	
	/// <summary>
	/// Shows the lock indicators again after a single door finishes closing.
	/// </summary>
	private void DoorCloseComplete(){
		Array.ForEach(eventSources, eventSource => {
			if(eventSource.lockIndicationColorObject){
				eventSource.lockIndicationColorObject.gameObject.SetActive(true);
			}
		});
	}

	/// <summary>
	/// Always targets closed, with the swing direction taken from the player's x.
	/// </summary>
	private void Close(){
		float openerX = 0.0f;
		if (LevelManager.Instance != null) {
			openerX = LevelManager.Instance.playerController.transform.position.x;	// Called for player controller hide unhide check against door angle.
		}

		TransitionState (false, openerX);
	}

	/// <summary>
	/// Runs when something enters the door collider. It needs an unlocked door and every source's
	/// collisionsNeeded, and it opens only when the joystick pushes toward the door. Example: a
	/// player 2 units right of panel 0 holding Left opens it. Replay playback ignores it.
	/// </summary>
	public void DoorEnter(GameObject obj){
		if (isDoorLocked) {
			return;
		}
		bool canOpen = true;
		Array.ForEach (eventSources, eventSource => {
			if (!eventSource.collisionsNeeded)
				canOpen = false;
		});
		if (isDoorLocked) {
			canOpen = false;
		}

		if (canOpen == false) {
			return;
		}

		// Get the direction of players pos and triggered door whether IN or OUT
		float xPos = 0f;
		if (LevelManager.Instance != null) {
			xPos = LevelManager.Instance.playerController.transform.position.x - doorPanels [0].transform.position.x;
		}

		if (!GameManager.Instance.replayManager.playReplay) {
			JoyStickDirection joyStickdirection = LevelManager.Instance.inputController.GetJoyStickCurrentDirection ();
			if (xPos > 0) {
				if (joyStickdirection == JoyStickDirection.Left) {
					openDoorOnDelay ();
				}
			} else {
				if (joyStickdirection == JoyStickDirection.Right) {
					openDoorOnDelay ();
				}
			}
		}
	}

	/// <summary>
	/// Opens at 0.3 s, dismisses the TaptoInteract tutorial when the joystick is enabled in it, and
	/// marks the move as a joystick entry. Setting duration to 0.75 afterwards does not change the
	/// tweens already started.
	/// </summary>
	private void openDoorOnDelay(){
		duration = 0.3f;
		TutorialController tutorialController = LevelManager.Instance.tutorialController;
		if(tutorialController.isTutorialShowing){
			if(tutorialController.enableJoystickInTutorial && tutorialController.CheckCurrentTutorialStep("TaptoInteract")){
				LevelManager.Instance.tutorialController.DismissTutorialView();
			}
		}

		float openerX = 0.0f;
		if (LevelManager.Instance != null) {
			openerX = LevelManager.Instance.playerController.transform.position.x;	// Called for player controller hide unhide check against door angle.
		}
		isPlayerOpenedDoor = true;
		playerEnteredByJoystick = true;
		UpdateAnalytics ("Joystick");

		TransitionState (!isOpen, openerX, false);
		duration = 0.75f;
	}

	/// <summary>
	/// Toggles the door after a 0.4 s wait.
	/// </summary>
	IEnumerator CloseDoorOnDelay(float xPos){
		yield return new WaitForSeconds(0.4f);

		TransitionState (!isOpen, xPos, false);
	}

	public void DoorExit(GameObject obj) {
	}

	/// <summary>
	/// Casts from panel 0 up to 6 units toward the swing side, against the Enemy layer only. It
	/// hits only an enemy that is neither dead nor spawned.
	/// </summary>
	private void CheckAndHitEnemy(){
		Vector2 doorPosition = new Vector2 (doorPanels[0].transform.position.x, doorPanels[0].transform.position.y);
		int colliderLayer = LayerMask.NameToLayer ("Enemy");
		LayerMask colliderMask = 1 << colliderLayer;

		RaycastHit2D hit;

		if (isOpenedLeftSide) { // Door is opened to the left side
			hit = Physics2D.Raycast(doorPosition, Vector3.left, 6.0f, colliderMask);	// 6 is the maxDistance, Doors opens with 90
		} else {	// Door is opened to the Right side
			hit = Physics2D.Raycast(doorPosition, Vector3.right, 6.0f, colliderMask);	// 6 is the maxDistance, Doors opens with 90
		}
		if (hit != false && hit.collider != null) {
			GameObject otherObject = hit.collider.gameObject;
			if (otherObject.layer == colliderLayer) {
				EnemyPatrol enemy = otherObject.GetComponentInParent<EnemyPatrol> ();
				if (enemy != null && !enemy.isEnemyDied && !enemy.isEnemySpawned) {
					enemy.EnemyHitByDoor();
				}
			}
		}
	}


	//replenish support key
	public void EnableFlashKeyLock(ECEnemyWithFlashDriveModal modal) {
		// Each lock method marks the door locked, clears one flag, enables each source's trigger
		// and appends the modal, creating the list if needed. Repeated calls keep appending, while
		// TriggerDoor reads only index 0.
		isDoorLocked = true;
		flashkeyRecieved = false;
        Array.ForEach(eventSources, eventSource => {
			eventSource.EnabledTrigger();
			 if(eventSource.flashLocksList == null) { eventSource.flashLocksList = new List<ECEnemyWithFlashDriveModal>(); }
			eventSource.flashLocksList.Add(modal);
        });
	}

	public void EnableRetinaKeyLock(ECEnemyWithRetinaKeyModal modal) {
		isDoorLocked = true;
		retinakeyRecieved = false;
		Array.ForEach(eventSources, eventSource => {
			eventSource.EnabledTrigger();
			if(eventSource.retinaLocksList == null) { eventSource.retinaLocksList = new List<ECEnemyWithRetinaKeyModal>(); }
			eventSource.retinaLocksList.Add(modal);
		});
	}

	public void EnableDocKeyLock(ECEnemyWithDocsModal modal){
		isDoorLocked = true;
		docKeyRecieved = false;
		Array.ForEach(eventSources, eventSource => {
			eventSource.EnabledTrigger();
			if(eventSource.docLocksList == null) { eventSource.docLocksList = new List<ECEnemyWithDocsModal>(); }
			eventSource.docLocksList.Add(modal);
		});
	}

	public void EnableKeyLock(ECEnemyWithKeysModal modal){
		isDoorLocked = true;
		keyRecieved = false;
		Array.ForEach(eventSources, eventSource => {
			eventSource.EnabledTrigger();
			if(eventSource.keyLocksList == null) { eventSource.keyLocksList = new List<ECEnemyWithKeysModal>(); }
			eventSource.keyLocksList.Add(modal);
		});
	}

	/// <summary>
	/// Unlocks the door and disables each trigger but leaves the key flags as they are.
	/// </summary>
	public void DisableLock(){
		isDoorLocked = false;
		Array.ForEach(eventSources, eventSource => {
			eventSource.DisableTrigger();
		});
	}

	/// <summary>
	/// Fires only in level L1, with exitDoor checked before entryDoor. drivenType is "allAction",
	/// "Icon" or "Joystick".
	/// </summary>
	void UpdateAnalytics(string drivenType){
		if (GameManager.Instance.gameSessionHandler.currentLevel == "L1"){
			if(exitDoor){
				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				parameters.Add ("drivenType", drivenType);
				AnalyticsManager.FireAnalyticsEvent ("L1_2A18", parameters);
			}else if(entryDoor){
				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				parameters.Add ("drivenType", drivenType);
				AnalyticsManager.FireAnalyticsEvent ("L1_2A02", parameters);
			}
		}
	}

	/// <summary>
	/// Undoes the subscriptions made in Start.
	/// </summary>
	void OnDestroy(){
		Array.ForEach(eventSources, eventSource => {
			eventSource.OnEventTriggered -= TriggerDoor;
			eventSource.OnTriggeredEnter -= OnDoorEnter;
		});
		if(doorCollider != null) {
			if(doorCollider.GetComponent<DoorCollider>() != null){
				doorCollider.GetComponent<DoorCollider>().OnDoorEnter -= DoorEnter;
				doorCollider.GetComponent<DoorCollider>().OnDoorExit -= DoorExit;
			}
		}
	}
}
