/*
 * Drives the player from live joystick input and from recorded replay data, and runs the per-frame
 * ground probe plus the physics-step dash, jump and walk updates. During replay,
 * MovePlayerOnReplay and AttackOnEnemyInReplay read recorded PlayerData entries and re-trigger
 * tweens, interactions, health changes and attacks. Live OnMoving saves a movement slot to the
 * replay manager when the stick's sign flips or a touch begins or ends. Update keeps isGrounded
 * current, and UpdateJump reads it to call callJumpEnd. A combat jump can be frozen by
 * pausePlayer, which stores the velocity in jumpVector so EndPauseState can relaunch it;
 * ApplyJumpVelocity applies that vector once and clears it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase;
using UnityEngine.EventSystems;
using FyberPlugin;
using UnityEngine.Purchasing;

public partial class PlayerControl : MonoBehaviour {

#region Replay Functions
	/// <summary>
	/// For Began or Touching entries with no special movement, while not jumping or dashing, the
	/// player snaps to the recorded position and tweens toward the next movement slot's position
	/// over that slot's recorded time gap. All other entries fall through to the touch-state
	/// dispatch below.
	/// </summary>
	public void MovePlayerOnReplay(PlayerData data){
		if(data.touchState == TouchState.Began || data.touchState == TouchState.Touching){
			if(data.movementType == PlayerData.MovementType.None && !IsJumping && !isDashing){
				TimeSlot nextSlot = GameManager.Instance.replayManager.GetNextPlayerMovementSlotData();
				// Only the first entry of the next slot gives the target. If it is null, nothing
				// moves, but the early return below still happens.
				PlayerData slotData = nextSlot.slotsPlayerData[0];
				if(slotData != null){
					startSlotPosition = data.playerPosition;
					nextSlotPosition = slotData.playerPosition;
					transform.position = data.playerPosition;
					CheckAndFlip(data.movementDirection.x);
					elapsedTime = 0f;
					moveTime = GameManager.Instance.replayManager.GetSpecificSlotTimeDiff(nextSlot.slotID);
					inIdleAttack = false;
					// A tween runs only when either axis differs by more than 0.5. For example,
					// start (2,0) and next (2.3,0.2) differ by 0.3 and 0.2, so the player stays at
					// the snapped start and Speed is not set.
					if((Mathf.Abs(startSlotPosition.Value.x - nextSlotPosition.Value.x) > 0.5f) || (Mathf.Abs(startSlotPosition.Value.y - nextSlotPosition.Value.y) > 0.5f)){
						animator.SetFloat("Speed",0.5f);
						GoToPosition(nextSlotPosition.Value,null,moveTime);
					}
				}
				return;
			}
		}
		// Touching entries reach here only with a non-None movement type or while jumping or
		// dashing. Cling moves are replayed only when no fall or climb is already in progress.
		if(data.touchState == TouchState.Touching){
			animator.SetFloat("Speed",0f);
			if(!FallingFromHang && !ClimbingUp){
				if(data.movementType == PlayerData.MovementType.FallFromHang || data.movementType == PlayerData.MovementType.ClimbUp){
					OnMovingInClingingEffect(data.movementDirection,data.touchState,(Vector2)data.playerPosition,GetJoyStickDirectionInReplay(data.movementDirection));
				}
			}
		}
		else if(data.touchState == TouchState.Ended){
			animator.SetFloat("Speed",0f);
			// A plain release clears both tween endpoints and moveTime, so no stale target carries
			// into the next touch.
			if(data.movementType == PlayerData.MovementType.None){
				this.nextSlotPosition = null;
				this.startSlotPosition = null;
				moveTime = 0f;
			}
		}
		else if(data.touchState == TouchState.None){
			// The walk speed is left untouched while jumping or dashing.
			if(!IsJumping && !isDashing){
				animator.SetFloat("Speed",0f);
			}
			// Entries with no touch carry discrete interaction events. Each branch acts on the
			// interactable instance the player currently references and does nothing when that
			// reference or its component is missing.
			if((data.movementType == PlayerData.MovementType.DoorOpen) || (data.movementType == PlayerData.MovementType.DoorClose)){
				if((doorInstance != null) && (doorInstance.GetComponent<TwoPanelDoor>() != null)){
					doorInstance.GetComponent<TwoPanelDoor>().TriggerDoor(this.gameObject);
				}
			}
			else if(data.movementType == PlayerData.MovementType.ElevatorIn){
				if((elevatorCurrentInstance != null) && (elevatorCurrentInstance.GetComponent<ElevatorStop>() != null)){
					elevatorCurrentInstance.GetComponent<ElevatorStop>().HandleInteractionInReplay("open");
				}
			}
			else if(data.movementType == PlayerData.MovementType.ElevatorOut){
				if((elevatorNextInstance != null) && (elevatorNextInstance.GetComponent<ElevatorStop>() != null)){
					elevatorNextInstance.GetComponent<ElevatorStop>().HandleInteractionInReplay("open");
				}
			}
			else if(data.movementType == PlayerData.MovementType.ElevatorDown){
				if(elevatorCurrentInstance != null){
					ElevatorStop stop = elevatorCurrentInstance.GetComponent<ElevatorStop>();
					if(stop != null){
						stop.HandleInteractionInReplay("down");
						// Clearing the reference after going down means later ElevatorUp or
						// ElevatorIn events have no current stop until the field is assigned
						// again.
						elevatorCurrentInstance = null;
					}
				}
			}
			else if(data.movementType == PlayerData.MovementType.ElevatorUp){
				if(elevatorCurrentInstance != null)
					elevatorCurrentInstance.GetComponent<ElevatorStop>().HandleInteractionInReplay("up");
			}
			else if((data.movementType == PlayerData.MovementType.LadderOut) || (data.movementType == PlayerData.MovementType.LadderIn)  ){
				if (ladderInstance != null)
					ladderInstance.GetComponent<LadderStop>().HandleInteractionInReplay(this.gameObject);
			}
			else if(data.movementType == PlayerData.MovementType.ComputerHack){
				if(securityRoomInstance != null){
					SecurityRoom room = securityRoomInstance.GetComponent<SecurityRoom>();
					if(room != null){
						room.HandleInteractionInReplay(this.gameObject);
					}
				}

			}else if((data.movementType == PlayerData.MovementType.HideIn) || (data.movementType == PlayerData.MovementType.HideOut)){
				if(hiderInstance != null){
					PlayerHider hider = hiderInstance.GetComponent<PlayerHider>();
					if(hider != null){
						// Hiding in and hiding out both replay through the same button handler,
						// which receives the player object.
						hider.HandleButtonClick(this.gameObject);
					}
				}
			}
			else if (data.movementType == PlayerData.MovementType.SafeCollection) {
				if (collectibleSafeInstance != null) {
					CollectibleSafe safe = collectibleSafeInstance.GetComponent<CollectibleSafe> ();
					if (safe != null) {
						safe.HandleButtonClick (this.gameObject);
					}
				}
			}
			else if((data.movementType == PlayerData.MovementType.ArIn) || (data.movementType == PlayerData.MovementType.ArOut)){
				// Entering and leaving AR both replay as the same OnARClicked(false) call.
				LevelManager.Instance.mainDriver.OnARClicked(false);
			}
			else if(data.movementType == PlayerData.MovementType.WeaponSelection){
				// The weapon is switched first. The ammo HUD call then takes a flag chosen by
				// comparing the recorded code, and finally the HUD's weapon selection is updated.
				UpdateSelectedWeapon(data.weaponObjectCode);
				if(data.weaponObjectCode == "o59"){
					LevelManager.Instance.mainDriver.UpdateAmmoInHud(false,false);
				}
				else{
					LevelManager.Instance.mainDriver.UpdateAmmoInHud(true,false);
				}
				LevelManager.Instance.mainDriver.UpdateSelectedWeaponInReplay(data.weaponObjectCode);
			}
			else if(data.movementType == PlayerData.MovementType.Death){
				// Death replays as a health update with the current lifes value and 0.
				CheckAndUpdateHealth(lifes,0,false);
			}
			else if(data.movementType == PlayerData.MovementType.JumpAttack){
				// This arms the next jump attack. CheckForJumpAttack refuses attacks during replay
				// until canDoJumpAttack is set, and AttackEnemyDuringTrajectory consumes
				// jumpAttackType and clears the flag.
				this.jumpAttackType = data.attackType;
				this.canDoJumpAttack = true;
			}
			else if(data.movementType == PlayerData.MovementType.Health){
				// The recorded lives, sentry-gun hit, trigger name and enemy type are replayed
				// exactly as they were saved.
				CheckAndUpdateHealth(data.lifes,0,data.sentryGunHit,data.triggerName,data.enemyType);
			}
		}
	}

	/// <summary>
	/// The enemy is looked up by its recorded index and its replay movement is stopped before the
	/// recorded attack is triggered. Stealth uses stabIndex 2, melee uses 1, and a hand action uses
	/// the recorded attackType.
	/// </summary>
	public void AttackOnEnemyInReplay(PlayerData data){
		EnemyPatrol enemy = LevelManager.Instance.enemyController.GetEnemyInReplay(data.attackedEnemyIndex);
		makePlayerAccesssible();
		if(enemy != null){
			enemy.StopEnemyMovementInReplay();
			if(data.movementType == PlayerData.MovementType.EnemyShoot){
				ShootEnemy(enemy);
			}
			else if(data.movementType == PlayerData.MovementType.Stealth){
				// The cinematic index comes from the recorded attackType and is set before the
				// stab starts.
				this.cinematicEffectIndex = data.attackType;
				enemy.stabIndex = 2;
				enemy.OnStabButtonAction(enemy.gameObject);
			}
			else if(data.movementType == PlayerData.MovementType.MeleeStab){
				enemy.stabIndex = 1;
				enemy.OnStabButtonAction(enemy.gameObject);
			}
			else if(data.movementType == PlayerData.MovementType.Lasso){
				enemy.OnClickedLassoButton(enemy.gameObject);
			}
			else if(data.movementType == PlayerData.MovementType.ShoeKnifeStab){
				enemy.OnClickedShoeKnifeButton(enemy.gameObject);
			}
			else if(data.movementType == PlayerData.MovementType.KnifeStab){
				enemy.OnClickedKnifeButton(enemy.gameObject);
			}
			else if(data.movementType == PlayerData.MovementType.HandAction){
				enemy.stabIndex = data.attackType;
				enemy.OnClickedHandActionButton(enemy.gameObject);
			}
		}
		// Mine and grenade placement sit outside the enemy null check, so they replay even when no
		// enemy matches the index. Each snaps the player to the recorded position and sets
		// moveTime to the gap before the next movement slot.
		if(data.movementType == PlayerData.MovementType.CufflinkMine){
			TimeSlot nextSlot = GameManager.Instance.replayManager.GetNextPlayerMovementSlotData();
			moveTime = GameManager.Instance.replayManager.GetSpecificSlotTimeDiff(nextSlot.slotID);
			transform.position = data.playerPosition;
			this.CheckAndPlaceCufflinkMine(data.cufflinkMinePosition);
		}
		if(data.movementType == PlayerData.MovementType.Granade){
			TimeSlot nextSlot = GameManager.Instance.replayManager.GetNextPlayerMovementSlotData();
			moveTime = GameManager.Instance.replayManager.GetSpecificSlotTimeDiff(nextSlot.slotID);
			transform.position = data.playerPosition;
			// Grenades are placed at the same recorded cufflinkMinePosition field that mines use.
			this.CheckAndPlaceGranade(data.cufflinkMinePosition);
		}


	}

	/// <summary>
	/// Failing and completing a replayed level both end with the same endBattleAction call.
	/// </summary>
	public void OnReplayLevelFail(){
		LevelManager.Instance.mainDriver.endBattleAction();
	}

	public void OnReplayLevelComplete(){
		LevelManager.Instance.mainDriver.endBattleAction();
	}

	/// <summary>
	/// Pausing freezes the movement tween and the animator together. When playerTween is null, the
	/// animator is not toggled either way.
	/// </summary>
	public void OnReplayPause(bool isReplayPause){
		if(isReplayPause){
			if(playerTween != null){
				playerTween.pause();
				animator.enabled = false;
			}
		}
		else{
			if(playerTween != null){
				playerTween.play();
				animator.enabled = true;
			}
		}
	}
#endregion
	/// <summary>
	/// Live joystick handler; all input is ignored while the player is moving to place a mine.
	/// </summary>
	public void OnMoving(Vector2 moveDirection,TouchState touchState,Vector2 deltaPos,JoyStickDirection dir){
		if((isMovingToPlaceMine == true)){
			return;
		}
		// Movement is recorded only outside replay and only while the player is free to walk: not
		// hidden, hacking, jumping, dashing, clinging, or using a ladder or elevator.
		if((GameManager.Instance.replayManager.playReplay == false)
			&&(this.IsActive == true)
			&& (this.playerInsiderElevator == false)
			&& (this.playerMovingInLadder == false)
			&& (this.FallingFromHang == false)
			&& (this.ClimbingUp == false)
			&& (this.InClingEffect == false)
			&& (this.IsPlayerAccessible == true)
			&& (this.isPlayerHacking == false)
			&& (this.IsJumping == false)
			&& (this.isDashing == false)  && (IsPlayerHidden == false)){

			playerTouchState = touchState;
			// The sign comes from the x axis, or from y while on a ladder. Unity's Mathf.Sign
			// returns 1 for zero. For example, the stick going from (0.7,0.1) to (-0.3,0.2) flips
			// the sign from 1 to -1 and saves a slot, while steady motion in one direction saves
			// nothing between Began and Ended.
			currentSign = (IsInLadder == false) ? Mathf.Sign(moveDirection.x) : Mathf.Sign(moveDirection.y);
			if((previousSign != currentSign) || (touchState == TouchState.Began) || (touchState == TouchState.Ended)){
				PlayerData data = new PlayerData();
				data.movementDirection = moveDirection;
				data.playerPosition = transform.position;
				data.actionType = PlayerData.ActionType.Movement;
				data.touchState = touchState;
				GameManager.Instance.replayManager.saveSlots(data);
			}
			// previousSign is updated after the comparison and only inside this gate, so while
			// gated it keeps the last recorded sign.
			previousSign = (IsInLadder == false) ? Mathf.Sign(moveDirection.x) : Mathf.Sign(moveDirection.y);

		}

		if(touchState == TouchState.Began)
		{
			movementDirection = Vector2.zero;
			// Touching input is applied only between a Began and the next Ended, as tracked by
			// isValidMove.
			isValidMove = true;
		}
		else if(touchState == TouchState.Touching)
		{
			if (isValidMove == false) {
				
				return;
			}
			// While game time is paused, the stick moves the player only if a tutorial is showing
			// with the joystick enabled.
			if(timeManager.IsPaused)
			{
				if(LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.tutorialController.enableJoystickInTutorial)
				{
					movementDirection = moveDirection;
				}else
				{
					movementDirection = Vector2.zero;
				}
			}
			else
			{
				// While a trajectory is shown on screen, the player stands still.
				if(trajectory.isTrajectoryOnScreen == true){
					movementDirection = Vector2.zero;
				}
				else{
					movementDirection.x = moveDirection.x;
					movementDirection.y = moveDirection.y;
					// A tutorial that disables the joystick overrides any stick input with zero
					// movement.
					if(LevelManager.Instance.tutorialController.isTutorialShowing && !LevelManager.Instance.tutorialController.enableJoystickInTutorial){
						movementDirection = Vector2.zero;
					}
				}
			}
		}
		else if(touchState == TouchState.Ended)
		{
			isValidMove = false;
			movementDirection = Vector2.zero;
			// On release, audio source 2 is stopped, and on a ladder source 1 is stopped as well;
			// FixedUpdate plays the ladder and footstep loops on source 1.
			SoundManager.Instance.Stop(AudioSources.Instance.audioSources[2]);
			if (isInLadder == true) {
				SoundManager.Instance.Stop(AudioSources.Instance.audioSources[1]);
			}
		}
	}

	/**
	 * Function to do on Swipe Right in one position 
	 */
	private void OnSwipeRight(Vector2 startPoint,Vector2 endPoint){
	}

	/**
	 * Function to do on Swipe Left in one position 
	 */
	private void OnSwipeLeft(Vector2 startPoint,Vector2 endPoint){
	}

	/**
	 * Function to do on Swipe Up in one position 
	 */
	private void OnSwipeUp(Vector2 startPoint,Vector2 endPoint){
	}

	/**
	 * Function to do on Swipe down in one position 
	 */
	private void OnSwipeDown(Vector2 startPoint,Vector2 endPoint){
	}

	private void Update()
	{
		// Velocity is measured as the position change per frame, independent of the rigidbody.
		velocity = (transform.position - lastPosition) / Time.deltaTime;
		lastPosition = transform.position;
		RaycastHit2D contactPointForward;
		if(isOnStaircases == false)
		{
			#region Raycast hitting in Normal State
			// Two short probes start at the left and right body edges and reach down
			// characterHeight/8. For example, width 1 and height 2 give rays at x±0.5, each 0.25
			// long, and a Ground hit on either one counts as grounded.
			Vector3 raycastForwardStartPoint = transform.position + new Vector3(characterWidth/2,0f,0);
			Vector3 raycastForwardEndPoint = raycastForwardStartPoint + new Vector3(0, -characterHeight/8, 0);
			Vector3 raycastBackwardsStartPoint = transform.position + new Vector3(-characterWidth/2,0f,0);
			Vector3 raycastBackwardsEndPoint = raycastBackwardsStartPoint + new Vector3(0, -characterHeight/8, 0);


			contactPointForward = Physics2D.Linecast((Vector2)raycastForwardStartPoint,(Vector2)raycastForwardEndPoint,1 << LayerMask.NameToLayer("Ground"));
			RaycastHit2D contactPointBackward = Physics2D.Linecast((Vector2)raycastBackwardsStartPoint ,(Vector2)raycastBackwardsEndPoint, 1 << LayerMask.NameToLayer("Ground"));

			//Updating Grounding check raycast
			if((contactPointForward.collider != null) || (contactPointBackward.collider != null)){
				isGrounded = true;
			}
			else{
				isGrounded = false;
			}
			#endregion

		}
		else{
			#region Raycast hitting in Stairs
			// On stairs, a single centre ray half the character height long replaces the edge
			// probes.
			Vector3 raycastForwardStartPoint = transform.position;
			Vector3 raycastForwardEndPoint = raycastForwardStartPoint +  new Vector3(0, -characterHeight/2, 0);

			contactPointForward = Physics2D.Linecast((Vector2)raycastForwardStartPoint,(Vector2)raycastForwardEndPoint,1 << LayerMask.NameToLayer("Ground"));
			isGrounded = ((contactPointForward.collider != null));
			#endregion
		}


		if(IsOnStaircases){
			// groundElevation is the angle between world up and the stair surface normal, or 0
			// when nothing was hit.
			groundElevation = (isGrounded == false) ? 0.0f : CalculateAngleIn360(Vector2.up, contactPointForward.normal);

		}
	}

	public bool IsGrounded{
		get{
			return isGrounded;
		}
	}




	/// <summary>
	/// Returns a mask with both the Ground and Clinging layer bits set.
	/// </summary>
	private LayerMask GetGroundLayers() {
		int clingingLayer = LayerMask.NameToLayer ("Clinging");
		int groundLayer = LayerMask.NameToLayer ("Ground");
		LayerMask groundLayers = 1 << groundLayer | 1 << clingingLayer;
		return groundLayers;
	}


	/// <summary>
	/// Priority is dash, then jump, then walking, and walking runs only outside replay. In replay,
	/// any blocking state runs only the mid-air fall check and returns before the step sounds.
	/// </summary>
	private void FixedUpdate(){
		if(isDashing){
			UpdateDash();
		}
		else if(isJumping){
			UpdateJump();
		}
		else if(GameManager.Instance.replayManager.playReplay == false){
			UpdateWalk();
		}
		else{
			if ((isDashing == true) ||(IsPlayerHidden == true)
				|| (IsActive == false) || (IsPlayerFallDown == true) || (isPlayerHacking == true)
				|| (isPlayerTargeted == true) || (isShooting == true) || (InLassoAttack == true)
				|| (InDogAttack == true) || (isInMeleeAttack == true) || (InClingEffect == true)
				|| (FallingFromHang == true) || (fallingFromAirAfterPause == true) || (fallingFromAir == true)
				|| (playerInHideAttack == true) || (IsPlayerAccessible == false) ||(isEnemyStabbed == true)){
				CheckAndUpdatePlayerWhenFallingFromMidAir();
				return;
			}
		}

		// Loop sounds stop when the player has no horizontal speed off a ladder, or no vertical
		// speed on one. Otherwise a loop starts on source 1 when it is silent and the player moves
		// along the relevant axis; stepsSoundPlaying records that a loop was started.
		if ((rigidBody.velocity.x == 0) && (IsInLadder == false) && (stepsSoundPlaying == true)) {
			stepsSoundPlaying = false;
			SoundManager.Instance.Stop ("sfx_footsteps_loop_inside");
		} else if ((IsInLadder == true) && (rigidBody.velocity.y == 0) && (stepsSoundPlaying == true)) {
			stepsSoundPlaying = false;
			SoundManager.Instance.Stop ("sfx_ladder_loop");
		} else if((IsJumping == false) && (isSneakWalking == false)) {
			// The sneak-walk sound is stopped on every physics step while not jumping or sneaking.
			SoundManager.Instance.Stop ("sfx_sneakwalk");
			if(IsInLadder == true){
				if(AudioSources.Instance.audioSources[1].isPlaying == false){
					if(rigidBody.velocity.y != 0){
						stepsSoundPlaying = true;
						SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources[1],"sfx_ladder_loop",false,false,1f);
					}
				}
			}
			else{
				if(AudioSources.Instance.audioSources[1].isPlaying == false){
					if(rigidBody.velocity.x != 0){
						stepsSoundPlaying = true;
						SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources[1],"sfx_footsteps_loop_inside",false,false,1f);
					}
				}
			}
		}
		// Source 0 is set back to full volume on every step that is not sneak walking.
		if(isSneakWalking == false)
			AudioSources.Instance.audioSources [0].volume = 1.0f;

	}

	/// <summary>
	/// Runs each physics step while jumping. It applies a pending launch velocity once, feeds
	/// vertical speed to the animator, may freeze a combat jump on descent, ends the jump on
	/// landing, and finally tests for a jump attack.
	/// </summary>
	private void UpdateJump(){
		if (jumpVector != null) {
			ApplyJumpVelocity ();

		}

		if(isFallingFromMidAirShoot == false){
			animator.SetFloat("JumpVelocity",this.rigidBody.velocity.y);
		}

		if(inCombatMode == true){
			if((pausedPosition != null) && (playerKickedEnemy == false)){
				if(this.rigidBody.velocity.y < 0){
					pausePlayer();
				}
			}
		}


		if(this.rigidBody.velocity.y <= 0){
			// A zero vector means no apex has been recorded yet, so the first descending position
			// is stored once.
			if(MaximumJumpVector.magnitude == 0){
				MaximumJumpVector = new Vector2(this.transform.position.x,this.transform.position.y);
			}
			if(isGrounded == true){
				callJumpEnd();
			}
		}

		CheckForJumpAttack();
	}


	/// <summary>
	/// The jump freezes only within 4 units of pausedPosition: 3.5 units away freezes, 4.0 does
	/// not. OnJumpEnd fires and IsJumping is cleared.
	/// </summary>
	private void pausePlayer(){
		if(Vector2.Distance(this.transform.position,pausedPosition.Value) < 4){
			if(OnJumpEnd != null){
				OnJumpEnd();
			}

			isPaused = true;
			// The frozen velocity is stored here; EndPauseState relaunches the jump with it toward
			// pausedFinalPosition.
			jumpVector = new Vector2(rigidBody.velocity.x,rigidBody.velocity.y);
			rigidBody.constraints = RigidbodyConstraints2D.FreezeAll;
			pausedFinalPosition = jumpFinalPosition;
			if(jumpEndAnimationOnlyOnce == true){
				jumpEndAnimationOnlyOnce = false;
				animator.ResetTrigger("JumpAnticipation");
				animator.ResetTrigger("JumpStart");
			}

			IsJumping = false;
		}
	}

	/// <summary>
	/// Works only while paused. It unfreezes everything except rotation and clears pausedPosition.
	/// When jumpCall is false, it restarts the stored jump, using the after-shooting variant with
	/// weaponCode if the player was falling from a mid-air shot or attack; when true, no jump is
	/// restarted here.
	/// </summary>
	private void EndPauseState(bool jumpCall = false,string weaponCode = null){
		if(isPaused == true){
			LevelManager.Instance.mainDriver.DisableForwardButton();
			isPaused = false;
			pausedPosition = null;
			rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
			if(jumpCall == false){
				if((isFallingFromMidAirShoot == true) || (isFallingFromMidAirAttack == true)){
					StartMidAirPauseJumpAfterShooting(new Vector2(jumpVector.Value.x,jumpVector.Value.y),pausedFinalPosition,null,0f,weaponCode);
				}
				else{
					StartJump(new Vector2(jumpVector.Value.x,jumpVector.Value.y),pausedFinalPosition,null,0f);
				}
			}
		}
	}

	/// <summary>
	/// The camera goes halfway between player and enemy, raised 5 units, and is computed only when
	/// no position is stored yet or the player is off-screen. For example, player (0,0) and enemy
	/// (10,2) give (5,1), then (5,6).
	/// </summary>
	public void SetCamPositionInPause(Vector3 enemyPos){
		if((pauseCamPosition == null) || (animator.GetComponent<Renderer>().isVisible == false)){
			Vector2 pausedCamPos =  transform.position + ((enemyPos - transform.position)*0.5f);
			pausedCamPos.y = pausedCamPos.y + 5.0f;
			pauseCamPosition = pausedCamPos;
		}
	}

	/// <summary>
	/// Moves toward jumpFinalPosition at 150 units per second; with a 0.02 s step that is 3 units.
	/// The dash ends within 1.5 units of the target (1.0 on stairs) or when the remaining distance
	/// did not change since the previous step, as happens when the player is blocked.
	/// </summary>
	private void UpdateDash(){
		Vector2 newPosition;
		float moveSpeed = 150;
		newPosition = Vector2.MoveTowards(transform.position, jumpFinalPosition, moveSpeed * Time.deltaTime);
		rigidBody.MovePosition(newPosition);
		float distanceRemaining = Vector2.Distance(this.jumpFinalPosition,newPosition);
		if(IsOnStaircases == false){
			if((distanceRemaining < 1.5f) || ((previousDashDist - distanceRemaining) == 0)){
				onDashEnd();
			}
		}
		else{
			if((distanceRemaining < 1.0f) || ((previousDashDist - distanceRemaining) == 0)){
				onDashEnd();
			}
		}
		previousDashDist = distanceRemaining;
	}

	/// <summary>
	/// The stored vector is applied and cleared, so each launch happens once. This also re-arms the
	/// landing and attack-once flags for the new jump.
	/// </summary>
	private void ApplyJumpVelocity(){
		rigidBody.velocity = new Vector2(jumpVector.Value.x,jumpVector.Value.y);
		jumpVector = null;
		jumpEndAnimationOnlyOnce = true;
		playerAttackAnimationOnlyOnce = true;
		enemyHitAnimationOnlyOnce = false;
	}

	/// <summary>
	/// Handles a grounded step during a jump. A fall after a mid-air attack only clears flags, and
	/// a fall after a mid-air shot finishes the jump at once. The first normal landing plays the
	/// sound and sets JumpEndState to 2 above RollHeight, 1 after a kick, otherwise 0.
	/// </summary>
	private void callJumpEnd(){
		disablePlayerObstacleCollider();
		if(isFallingFromMidAirAttack == true){
			isFallingFromMidAirAttack = false;
			jumpEndAnimationOnlyOnce = false;
		}
		else if(isFallingFromMidAirShoot == true){
			isFallingFromMidAirShoot = false;
			jumpEndAnimationOnlyOnce = false;
			this.JumpEndAnimationFinished();
		}
		else if(jumpEndAnimationOnlyOnce == true ){
			jumpEndAnimationOnlyOnce = false;
			SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources[4],"sfx_footsteps_loop",false,false,1f);
			animator.SetTrigger("JumpEnd");
			if(jumpMagnitude > RollHeight){
				animator.SetFloat("JumpEndState",2.0f);
			}
			else{
				if(playerKickedEnemy == true){
					animator.SetFloat("JumpEndState",1.0f);
				}
				else{
					animator.SetFloat("JumpEndState",0.0f);
				}
			}
			rigidBody.velocity = Vector2.zero;
		}
		else if(jumpMagnitude > RollHeight){
			Vector2 newPosition;
			Vector2 playerPos = new Vector2(transform.position.x,transform.position.y);
			Vector2 rayEndPos = playerPos + new Vector2((IsFacingRight == false) ? -0.25f : 0.25f,0f);
			RaycastHit2D contactPointBelow = Physics2D.Linecast((Vector2)playerPos,rayEndPos + new Vector2(0,-0.5f),1 << LayerMask.NameToLayer("Ground"));
			if ((contactPointBelow.collider != null)) {
				newPosition = Vector2.MoveTowards (playerPos, playerPos + new Vector2 ((IsFacingRight == false) ? -0.25f : 0.25f, 0f), 150f * Time.deltaTime);
				rigidBody.MovePosition (newPosition);
				rigidBody.velocity = Vector2.zero;
			}
		}
	}
	/// <summary>
	/// Clears the jump state and animator triggers and then notifies OnJumpEnd listeners.
	/// </summary>
	private void ResetJumpParameters(){
		rigidBody.velocity = Vector2.zero;
		IsJumping = false;
		if(isFallingFromMidAirShoot == true){
			isFallingFromMidAirShoot = false;
		}
		animator.ResetTrigger("JumpAnticipation");
		animator.ResetTrigger("JumpStart");
		if(OnJumpEnd != null){
			OnJumpEnd();
		}
	}

	/// <summary>
	/// Ending a dash clears the dash state and jump positions. Otherwise an active jump is reset,
	/// the player idles unless clinging or fallen down, and every cling and hang flag is cleared.
	/// </summary>
	public void JumpEndAnimationFinished() {

		if (isDashing) {
			isDashing = false;
			IsJumping = false;
			jumpFinalPosition = Vector2.zero;
			jumpStartPosition = Vector2.zero;
			jumpVector = null;
		}else{
			if (IsJumping) {
				ResetJumpParameters ();
			}

			if ((InClingEffect == false) && (IsPlayerFallDown == false)) {
				SetIdleState ();
			}
			InClingEffect = false;
			canFallFromBalcony = false;
			FallingFromHang = false;
			isClinging = false;
			isHanging = false;
		}
	}

	/// <summary>
	/// Does nothing while the player is falling after a mid-air shot; that path is finished by
	/// callJumpEnd instead.
	/// </summary>
	public void JumpRollingAnimationFinished(){
		if(isFallingFromMidAirShoot == false){
			ResetJumpParameters();
			SetIdleState();
		}
	}

	/// <summary>
	/// Fires once per jump, while not frozen; playerAttackAnimationOnlyOnce is re-armed by
	/// ApplyJumpVelocity. Dashing uses the dash range test instead of the found enemy. During
	/// replay an attack is refused until a recorded JumpAttack sets canDoJumpAttack, and the
	/// once-flag stays armed so later steps retry.
	/// </summary>
	private bool CheckForJumpAttack(){
		if((playerAttackAnimationOnlyOnce == true) && (isPaused == false)){
			bool canAttack = false;
			EnemyPatrol enemy = IsEnemyInJumpAttackRange();
			canAttack = (enemy != null) ? true : false;
			if(isDashing == true){
				canAttack = IsEnemyInDashAttackRange();
			}
			if(canAttack == true){
				if((GameManager.Instance.replayManager.playReplay == true) && (canDoJumpAttack == false)){
					return false;
				}
				playerAttackAnimationOnlyOnce = false;
				enemyHitAnimationOnlyOnce = true;
				// The attack runs only in a jump that is not a dash, so a dash hit never passes a
				// possibly null enemy here.
				if((isDashing == false) && (IsJumping == true)){
					this.AttackEnemyDuringTrajectory(enemy);
				}
				LevelManager.Instance.tutorialController.SkipTutorial("JumpOnEnemy");
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A shoe-knife attack always records index 1. Otherwise the index is random live and recorded
	/// in replay. A high jump always kicks and records 3. A low jump kicks for index 1–3, while 4–5
	/// kick only when the space behind the enemy passes the ground check, and punch otherwise.
	/// </summary>
	private void AttackEnemyDuringTrajectory(EnemyPatrol enemy){
		playerAttackAnimationOnlyOnce = false;
		enemyHitAnimationOnlyOnce = true;
		if(weaponType == WeaponType.ShoeKnife){
			animator.SetTrigger("JumpAttackWithShoeKnife");
			canDoJumpAttack = false;
			jumpEndAnimationOnlyOnce = true;
			UpdatePlayerReplayData(TouchState.None,transform.position,PlayerData.ActionType.Movement,PlayerData.MovementType.JumpAttack,Vector2.zero,0,1);
		}
		else{
			// Unity's integer Random.Range excludes its maximum, so the index is 1 to 5.
			int index = UnityEngine.Random.Range(1,6);
			if(GameManager.Instance.replayManager.playReplay == true){
				index = jumpAttackType;
				jumpAttackType = 0;
				canDoJumpAttack = false;
			}
			if(jumpMagnitude < RollHeight){
				if(index <= 3){
					playerKickedEnemy = true;
					animator.SetTrigger("JumpAttackWithoutShoeKnife");
					animator.SetFloat("JumpAttackState",0f);
				}
				else{
					Bounds enemyBounds = enemy.boxCollider.bounds;
					Vector3 posForCollision = enemy.transform.position;
					posForCollision = new Vector3(posForCollision.x,posForCollision.y+0.4f,posForCollision.z);
					// The test point lies 0.4 above the enemy and 1.6 collider heights to one
					// side. With height 2, enemy at x=10 and facing left, it is 13.2; it flips to
					// 6.8 when player and enemy face the same scale direction.
					Vector3 backPos = new Vector3(posForCollision.x + enemyBounds.size.y * ((enemy.IsFacingRight == false) ? 1.6f : -1.6f),posForCollision.y,posForCollision.z);
					if(Mathf.Sign(enemy.transform.localScale.x) == Mathf.Sign(transform.localScale.x)){
						backPos = new Vector3(posForCollision.x + enemyBounds.size.y * ((enemy.IsFacingRight == false) ? -1.6f : 1.6f),posForCollision.y,posForCollision.z);
					}
					int clingingLayer = LayerMask.NameToLayer("Clinging");
					bool walkable  = enemy.CheckForGroundOrBalconyLayer(posForCollision,backPos,clingingLayer);
					if(walkable){
						playerKickedEnemy = true;
						animator.SetTrigger("JumpAttackWithoutShoeKnife");
						animator.SetFloat("JumpAttackState",0f);
					}
					else{
						// A punch only sets the flag; no animator trigger is fired in this path.
						playerPunchedEnemy = true;
					}
				}
				// Only the index is recorded. A replay of index 4 or 5 repeats the ground check
				// rather than replaying its result.
				UpdatePlayerReplayData(TouchState.None,transform.position,PlayerData.ActionType.Movement,PlayerData.MovementType.JumpAttack,Vector2.zero,0,index);
			}
			else{
				playerKickedEnemy = true;
				animator.SetTrigger("JumpAttackWithoutShoeKnife");
				animator.SetFloat("JumpAttackState",0f);
				UpdatePlayerReplayData(TouchState.None,transform.position,PlayerData.ActionType.Movement,PlayerData.MovementType.JumpAttack,Vector2.zero,0,3);
			}
		}
	}

}
