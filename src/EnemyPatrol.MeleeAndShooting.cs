/*
 * Drives one enemy's side of turn-based close combat and shooting: offering and running the stab,
 * knocking the enemy down and letting it stand again, passing turns between enemy and player,
 * kicking the player, and aiming and firing at the player. The methods share state through fields
 * such as stabIndex, IsEnemyFallDown, enemyFalldownTurns, shooting/shooted and
 * kickingAnimationFinished, and through the time manager's pause state. The stab flow runs in
 * order: EnableStabButton stores stabIndex and pauses time, OnStabButtonAction reads it, and index
 * 2 goes through a camera zoom, StartMeleeAttack and StartMeleeAttackWithDelay. Shoot builds its
 * target with CalculatePlayerShootPosition, then rotates the hand sprite by tween before alerting
 * other enemies.
 */
using System;
using UnityEngine;

public partial class EnemyPatrol : MonoBehaviour {  

      public void OnStabButtonAction(GameObject obj) {
		// Ignores the click while a tutorial shows, while the camera is in AR mode, or while the
		// player is in any state that conflicts with a stab; a jump blocks the click only when the
		// player is not paused.
		if(LevelManager.Instance.tutorialController.isTutorialShowing ||
            player.IsInLadder || player.InLassoAttack || player.InDogAttack || player.isInMeleeAttack || player.isEnemyStabbed || 
            player.isPlayerHacking || !player.IsActive || player.isDashing || player.IsPlayerFallDown || 
            (player.IsJumping && !player.isPaused) || player.isShooting || LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode) {
            return;
		}
        // The button is hidden and the click recorded before the stab starts; StandBack checks
        // clickedOnStabButton, so an enemy whose stab was clicked does not get up.
        SetVisibilityStatusForStabButton(false);
		clickedOnStabButton = true;
		// Index 2 is the stealth-kill offer and runs through a camera zoom and an approach first;
		// any other index makes the player stab at once.
		if(stabIndex == 2) {
            SoundManager.Instance.Stop("sfx_sneakwalk");
			// The camera position before the zoom is kept in a field.
			cameraStartPosition = LevelManager.Instance.cameraController.GetCameraPosition();
			Vector3 position;
			// The zoom point lies 0.5 units ahead of the enemy on the side it faces, at the height
			// of the player's collider centre; for an enemy at x = 10 facing right it is x = 10.5,
			// z = -20.
			if(IsFacingRight) {
				position = new Vector3(transform.position.x + 0.5f, player.PlayerBoxCollider.bounds.center.y, -20);
			} else {
				position = new Vector3(transform.position.x - 0.5f, player.PlayerBoxCollider.bounds.center.y, -20);
			}
			// StartMeleeAttack is passed to the camera controller as a callback, so the approach
			// starts from there and not here.
			LevelManager.Instance.cameraController.SetMaxZoomDistance(position, StartMeleeAttack);
		} else {
			LevelManager.Instance.playerController.StabEnemy(this, stabIndex);
		}
	}

	/// <summary>
	/// This method and the next two forward to enemyBehaviour, passing the trigger name and damage
	/// through unchanged.
	/// </summary>
	public void EnemyStabbed(string triggerName, int damage = 0) {
        enemyBehaviour.EnemyStabbed(triggerName, damage);
	}

    public void EnemyPunchedByPlayer(int damage) {
        enemyBehaviour.EnemyPunchedByPlayer(damage);
    }

    public void StabEnemyFromBalcony(string triggerName, int damage) {
        enemyBehaviour.StabEnemyFromBalcony(triggerName, damage);
    }

    /// <summary>
    /// Does nothing once lives are at zero or below. UpdateHealth runs with zero damage, then lives
    /// are checked again: with none left the enemy dies by grapple hook, otherwise it is knocked
    /// down without extra damage.
    /// </summary>
    public void EnemyAttackedByLasso() {
        if (propertiesComponent.lives > 0) {
            player.isPlayerTargeted = false;
            UpdateHealth(0);
            if (propertiesComponent.lives <= 0) {
                Die("DeadByGrappleHook", false, 0);
            }
            else {
                FallDown(0);
            }
        }
    }

    private void StartMeleeAttack() {
		// Input stays off for the whole approach and stab.
		LevelManager.Instance.inputController.enabled = false;
        // The standoff distance is 1.5 units, or 2.5 for the listed Bartolo and Vincentius types.
        float distance = 1.5f;
        if (propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || propertiesComponent.currentEnemyType == EnemyType.kBartolo2
            || propertiesComponent.currentEnemyType == EnemyType.kVincentius || propertiesComponent.currentEnemyType == EnemyType.kVincentius2) {
            distance = 2.5f;
        }
		Vector3 position;
		// The player is placed behind the enemy: for an enemy at x = 10 facing right with distance
		// 2.5, the player goes to x = 7.5 and keeps its own y and z.
		if(IsFacingRight) {
			position = new Vector3(transform.position.x - distance, player.transform.position.y, player.transform.position.z);
		} else {
			position = new Vector3(transform.position.x + distance, player.transform.position.y, player.transform.position.z);
		}
		// Facing the same way as the enemy makes the player face the enemy's back when it arrives.
		player.IsFacingRight = IsFacingRight;
        player.isInMeleeAttack = true;
        // StartMeleeAttackWithDelay is given to GoToPosition as its callback, so the stab waits on
        // the player's move.
        player.GoToPosition(position, StartMeleeAttackWithDelay, 0.2f);
    }

    private void StartMeleeAttackWithDelay() {
        // Performs the stab with the stored stabIndex and then marks meleeAttackMode.
        LevelManager.Instance.playerController.StabEnemy(this, stabIndex);
        meleeAttackMode = true;
    }

    private void DisableStabButton() {
		// Resetting stabIndex to 0 means no stab is offered any more, which StandBack and
		// KickPlayer rely on.
		stabIndex = 0;
		SetVisibilityStatusForStabButton(false);
	}

    public void DisableStealthKillStabButton() {
        // Only a stealth-kill offer (index 2) is withdrawn; an index 1 offer on a fallen enemy
        // stays.
        if (stabIndex == 2) { 
            DisableStabButton();
        }
    }

	public void EnableStabButton(int index) {
        // No offer is made while the button is already showing, while the enemy is dead, collapsed
        // or able to fall from a balcony, or while the player is hidden, inactive, on a ladder or
        // has just punched this enemy.
        if (player.IsPlayerHidden || !player.IsActive || 
            stabButton.gameObject.activeInHierarchy || canFallFromBalcony || isEnemyDied || 
            player.playerPunchedEnemy || isCollapsed || player.IsInLadder) {
            return;
        }
        // pause a stand up anim
        if (index == 1 && IsEnemyFallDown && timeManager.IsPaused) {
            // isEnemyPaused records that the animator was switched off here, so the get-up
            // animation is frozen while the button is offered.
            isEnemyPaused = true;
            animator.enabled = false;
        }
		// stabIndex is stored before either branch, so OnStabButtonAction reads the index of the
		// latest offer.
		stabIndex = index;
        // check the status of pickup weapon
        if (player.CanShowHandAction("o59")) {
            // When the player's hand-action check passes, the near-attack weapon choice is used
            // and the stab button is not shown in this call.
            ShowNearAttackWeapons(false);
        } else {
            stabButton.gameObject.GetComponent<Clickable>().UpdateActivatedSprite(false);
            // Time stays paused while the stab button is offered.
            timeManager.Pause();
            // stealth kill animation
            if (stabIndex == 2 && !stabButton.gameObject.activeInHierarchy) {
                player.TriggerStealthAttackPose();
            }
            SetVisibilityStatusForStabButton(true);
            DisableStatusForButtons(stabButton);
            // A mode indicator among the children has its progress bar hidden while the button
            // shows.
            if (GetComponentInChildren<EnemyModeIndicator>() != null) {
                GameObject go = GetComponentInChildren<EnemyModeIndicator>().gameObject;
                go.GetComponent<EnemyModeIndicator>().HideProgressBar(true);
            } 
        }
        // Runs on both branches, so game icons are disabled whichever offer was made.
        player.DisbaleGameIconsInMeleeAttack();
    }

    public void EnemyHalfStandAnimationCompleted() {
        // Called when the half-stand animation completes, this hands the turn back to the player.
        UpdatePlayersTurn();
    }

	public void StandBack() {
        // The enemy stands only when no stab was clicked, time is running, the fall has completed
        // and enemyFallDown is set; otherwise the call does nothing.
        if (!clickedOnStabButton && !timeManager.IsPaused && falldownCompleted && enemyFallDown) {
            stabIndex = 0;
            SetVisibilityStatusForStabButton(false);
            // Pending triggers are cleared so an old trigger cannot cut into the stand-back
            // animation.
            ResetAnimationTriggers();
            if(!animator.GetCurrentAnimatorStateInfo(0).IsName("StandBack")) {
                SetEnemyAnimationState(AnimationState.StandBack);
            }
            EnableOrDisableVisionCone(true);
            falldownCompleted = false;
            // Puts the health bar back at healthBarPosition, undoing the move FallDown makes.
            HealthPointsBg.transform.localPosition = healthBarPosition;
		}
	}

    public void FallDown(int damageCount = 0) {
        //while spawning no need fall down
        if (!kickingAnimationFinished || isEnemySpawned) {
            return;
        }
        // A shot that was set up by PausePreShoot is finished first: time resumes, the bullet is
        // fired and the shooting flags are cleared before any knockdown.
        if (shooted && timeManager.IsPaused) {
            timeManager.Resume();
            LevelManager.Instance.enemyController.ShootBullet();
            ShootingFinished();
            MakeShootingFalse();
        }
        // The knockdown runs only once, while the enemy is standing and time runs; a second call
        // on a fallen enemy changes nothing.
        if (!IsEnemyFallDown && !timeManager.IsPaused) {
            //when already in alert mode need to remove the dialogue playing
            surprisedAnimationPlaying = false;
            MakeShootingFalse();
            RemoveProgressBar();
            // All timers on this object go, so a pending action cannot fire while the enemy lies
            // down.
            timeManager.RemoveAllTimers(gameObject);
            combatDelayTimer = 0;
            ResetAnimationTriggers();
            player.DisablePlayerTurnIndicator();
            player.playerKickedEnemy = true;
            // flip if hero scaled -> x is -1
            if (Mathf.Sign(player.transform.localScale.x) == Mathf.Sign(transform.localScale.x)) {
                Flip();
            }
            IsEnemyFallDown = true;
            // Runs after the flip, since its rays are cast by the facing it finds.
            CheckAndFlipEnemyAtEdges();
            AnimatorStateInfo currentAnimationState = animator.GetCurrentAnimatorStateInfo(0);
            if (!currentAnimationState.IsName("FallDown")) {
                SetEnemyAnimationState(AnimationState.FallDown);
            }
            timeManager.RemoveAllTimers(gameObject);
            DisableHandsWithDelay(false);
            EnableOrDisableVisionCone(false);
            // A knocked-down enemy gives the turn straight back to the player.
            UpdatePlayersTurn();
            DisableStatusForButtons(stabButton);
            // play fall down sound
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_enemy_fall", false);
            Bounds characterBounds = boxCollider.bounds;
            // The health bar moves beside the body by 1.35 times the collider height, on the side
            // opposite the facing, at the collider's top; for x = 10, height 2, facing left, it
            // goes to x = 12.7.
            HealthPointsBg.transform.position = new Vector3((transform.position.x + (characterBounds.size.y) * (!IsFacingRight ? 1.35f : -1.35f)), characterBounds.max.y, transform.position.z);             
            // get up count
            if (!player.playerPunchedEnemy) {
                // Three fallen turns before standing; after a punch the count is not reset and
                // keeps its old value. UpdateEnemyTurn counts it down.
                enemyFalldownTurns = 3;
            }
            // Damage is applied after the knockdown, and the enemy dies on the ground if lives
            // reach zero.
            if (damageCount > 0) {
                UpdateHealth(damageCount);
                if (propertiesComponent.lives <= 0) {
                    TurnCountSprite.SetActive(false);
                    Die();
                }
            }
        }
    }

    private void CheckAndFlipEnemyAtEdges() {
        Bounds characterBounds = boxCollider.bounds;
        // Both rays are cast along a horizontal segment 0.4 units above the enemy's origin, 1.6
        // times the collider height long; a height of 2 gives 3.2 units.
        Vector3 leftRayPoint = new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z);
        Vector3 rightRayPoint = new Vector3(leftRayPoint.x + characterBounds.size.y * (!IsFacingRight ? 1.6f : -1.6f), leftRayPoint.y, leftRayPoint.z);
        // With matching scale signs the segment is reversed, so it points to the other side of the
        // enemy.
        if (Mathf.Sign(player.transform.localScale.x) == Mathf.Sign(transform.localScale.x)) {
            rightRayPoint = new Vector3(leftRayPoint.x + characterBounds.size.y * (!IsFacingRight ? -1.6f : 1.6f), leftRayPoint.y, leftRayPoint.z);
        }
        int groundLayer = LayerMask.NameToLayer("Ground");
        int clingLayer = LayerMask.NameToLayer("Clinging");
        bool groundToTheRight = CheckForGroundOrBalconyLayer(leftRayPoint, rightRayPoint, groundLayer);
        bool isBalconyPresentToTheRight = CheckForGroundOrBalconyLayer(leftRayPoint, rightRayPoint, clingLayer);
        // A balcony edge on that side, with balconyScale differing from the current scale sign,
        // frees the rigidbody and sets gravity to 1.8 so the enemy can drop; canFallFromBalcony
        // then blocks stab offers and standing up.
        if (isBalconyPresentToTheRight && balconyScale != Mathf.Sign(transform.localScale.x)) {
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            GetComponent<Rigidbody2D>().gravityScale = 1.8f;
            canFallFromBalcony = true;
            TurnCountSprite.SetActive(false);
        }
        else {
            // Without such a drop the enemy is treated as having seen the player, and combat mode
            // starts.
            playerDetected = true;
            player.IsPlayerInCombatMode = true;
        }
        // Ground found on that side flips the enemy, whether or not a balcony was found.
        if (groundToTheRight) {
            Flip();
        }
    }

    public void OnEnemyStanding() {
        // Moves the enemy 5 units by the sign of the player's offset times the scale: player at x
        // = 20, enemy at x = 10, scale 1 gives x = 15; with scale -1 it gives x = 5.
        float direction = Mathf.Sign((player.transform.position.x - transform.position.x) * transform.localScale.x);
        float movement = 5 * direction;
        transform.position = new Vector3(transform.position.x + movement, transform.position.y, transform.position.z);
    }

    public void OnEnemyStand() {
        // An enemy that can fall from a balcony does not stand here, so its fall is left alone.
        if (!canFallFromBalcony) {
            IsEnemyFallDown = false;
            // falldownCompleted set here is one of the conditions StandBack needs on a later
            // knockdown.
            falldownCompleted = true;
            MakeShootingFalse();
            UpdateEnemyTurn();
            // A pending walk to a cufflink mine takes priority over normal patrol.
            if (isMovingTowardscufflinkMine) {
                MoveTowardsCufflinkMine(cufflingMinePosition);
            } else {
                ResumeEnemy();
            }
        }
    }

    public void OnEnemyStandAfterPoisonDartAttack() {
        // Same balcony rule as OnEnemyStand; clearing isCollapsed lets UpdateEnemyTurn and
        // EnableStabButton treat the enemy as active again.
        if (!canFallFromBalcony) {
            isCollapsed = false;
            UpdateEnemyTurn();
            if (isMovingTowardscufflinkMine) {
                MoveTowardsCufflinkMine(cufflingMinePosition);
            } else {
                // Detection comes back only if the player is still visible, in sight and in combat
                // mode.
                if (isPlayerVisible && CanSeePlayer() && player.IsPlayerInCombatMode) {
                    playerDetected = true;
                }
                // Dogs restart their update loop instead of resuming patrol.
                if (propertiesComponent.currentEnemyType == EnemyType.kDogs) {
                    StartUpdateAgain();
                } else {
                    ResumeEnemy();
                }
            }
        }
    }

    public void ShootingFinished() {         
        MakeShootingFalse();
        ResumeEnemy();
        // isBulletShooted stays true only when the player cannot be targeted; otherwise the whole
        // floor is alerted and the flag is cleared.
        isBulletShooted = true;
        if (player.CanPlayerTargeted()) {
            enemyController.CheckAndAlertAllEnemiesInTheFloor(this);
            isBulletShooted = false;
        }
        // show after animation finish
        if (playerDetected && isPlayerVisible) {
            // A half-second combat delay is set only when the player is both detected and visible.
            combatDelayTimer = 0.5f;
        }
        targetedToBarrel = false;
    }

	public void PausePreShoot() {
        // A shot is prepared when the player is grounded, not climbing and visible, or on a
        // ladder, paused or clinging; in every other case the flags are cleared and time resumes.
        if ((player.IsGrounded && !player.IsPlayerClimbing() && isPlayerVisible) || player.IsInLadder || player.isPaused || player.InClingEffect) {
            // While the enemy is in an attack no shot is prepared, and the flags are cleared the
            // same way.
            if (!inAttack) {
                shooting = true;
                shooted = true;
                enemyController.CheckEnemiesAreAtSamePositionInFloor(this);
                inCombatMode = true;
                // Time pauses with the shot armed; FallDown and later code read shooted to finish
                // it.
                timeManager.Pause();
                // recall after resume
                if (timeManager.IsPaused && animator.enabled) {
                    HandlePause();
                }
            }
            else {
                shooting = false;
                shooted = false;
                isEnemyPaused = false;
                timeManager.Resume();
            }
        } else {
            shooting = false;
            shooted = false;
            isEnemyPaused = false;
            // sometimes in hands it fails to resume if the player in other roof
            timeManager.Resume();
        }
    }

    public void UpdateEnemyTurn() {
        // The player reference is fetched here if it has not been set.
        if (player == null) {
            player = LevelManager.Instance.playerController;
        }
        // A collapsed enemy takes no turn and uses no turn count.
        if (isCollapsed) {
            EnableOrDisableTurnIndicator(false);
            return;
        }
        if (!IsEnemyFallDown) {
            // A standing enemy takes a turn only when the player is in combat mode, visible and
            // within the tertiary scope.
            if (player.IsPlayerInCombatMode && isPlayerVisible && CanSeePlayerInTertiaryScope()) {
                isEnemyTurn = true;
                turns--;
                EnableOrDisableTurnIndicator(true);
                if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {                   
                    if (inAttack) {
                        TargetHeroCharcter();
                        // Dogs already in an attack target the hero and run at three times walk
                        // speed, signed by facing.
                        if (IsFacingRight) speed = propertiesComponent.walkSpeed * 3;
                        else speed = -propertiesComponent.walkSpeed * 3;
                    }
                }
            }
        }
        else {
            // A fallen enemy always uses a fallen turn. From 3 with the player in combat and
            // visible: 2 does nothing, 1 makes the normal types half-stand, and 0 stands up.
            // Otherwise it stands at 1, one turn sooner.
            enemyFalldownTurns--;
            isEnemyTurn = true;
            turns--;
            if (player.IsPlayerInCombatMode && isPlayerVisible) {
                if (enemyFalldownTurns <= 0) {
                    // StandBack keeps its own conditions, so the enemy may still stay down here.
                    StandBack();
                }
                else if (enemyFalldownTurns <= 1) {
                    if (propertiesComponent.currentEnemyType == EnemyType.kNormal1 || 
                        propertiesComponent.currentEnemyType == EnemyType.kNormal2 ||
                        propertiesComponent.currentEnemyType == EnemyType.kNormal3 || 
                        propertiesComponent.currentEnemyType == EnemyType.kNormal4) {
                        EnableOrDisableTurnIndicator(true);
                        animator.SetTrigger("HalfStand");
                    }
                }
            }
            else if (enemyFalldownTurns <= 1) {
                StandBack();
            }
        }
    }

    public void UpdatePlayersTurn() {
        // Ends the enemy's turn and switches the turn indicators over to the player.
        isEnemyTurn = false;
        player.EnablePlayerTurnIndicator();
        player.UpdatePlayersTurn();
        EnableOrDisableTurnIndicator(false);
        // In alert state the paused camera is moved to this enemy.
        if (currentState == EnemyState.Alert) {
            player.SetCamPositionInPause(transform.position);
        }
    }

    public void EnableOrDisableTurnIndicator(bool status) {
        if (status) {
            TurnIndicator.SetActive(true);
        }
        else {
            TurnIndicator.SetActive(false);
        }
    }

    private void Shoot() {
        AnimatorStateInfo enemyCurrentAnimationState = animator.GetCurrentAnimatorStateInfo(0);
        // No new shot while the shoot animation plays, a shot is in progress, the kick animation
        // has not finished, or forced suspicious mode is on.
        if (!enemyCurrentAnimationState.IsName("ShootNew") && !shooting && kickingAnimationFinished && !inForceSusipiciousMode) {
            DestoryTrajectoryPath();
            bool recordShootAction = true;
            // A shot that interrupts the surprised animation is not recorded as an alert action in
            // the replay data.
            if (surprisedAnimationPlaying) {
                recordShootAction = false;
            }
            surprisedAnimationPlaying = false;
            timeManager.RemoveAllTimers(gameObject);
            spawnEnemyWalking = false;
            DisableHandsWithDelay(false);
            RemoveProgressBar();
            isEnemyPaused = true;
            patrolDisable = true;
            shooting = true;
            ResetAnimationTriggers();
            animator.enabled = true;            
            inAttack = false;
            if (enemyController.canPlayTargetSound) {
                enemyController.PlayDialogueForEnemyState(EnemyState.Alert, this);
            }
            Vector3 shootPosition;
            Bounds characterBounds = boxCollider.bounds;
            shootPosition = new Vector3(characterBounds.center.x, boxCollider.bounds.center.y + boxCollider.size.y / 2, transform.position.z);
            // get target position only if it is not a replay
            if (!GameManager.Instance.replayManager.playReplay) {
                if (player.isNearToExplosiveBarrel) {
                    targetedToBarrel = true;
                    // Near an explosive barrel, the centre of the barrel's parent collider is the
                    // target instead of the player.
                    playerShootPosition = player.nearExplosiveBarrel.transform.parent.GetComponent<BoxCollider2D>().bounds.center;
                } else {
                    CalculatePlayerShootPosition();
                }
            }
            // Dogs bark instead of shooting: against a paused player, or a clinging player within
            // 1 unit, the shot is armed at once; a clinging player farther away is chased;
            // otherwise PausePreShoot runs after 1 second.
            if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
                if (player.isPaused) {
                    PausePreShoot();
                    animator.enabled = true;
                    AnimatorStateInfo currentAnimationState = animator.GetCurrentAnimatorStateInfo(0);
                    if (!currentAnimationState.IsName("Bark")) {
                        SetEnemyAnimationState(AnimationState.Bark);
                    }
                }
                else {
                    if (player.InClingEffect) {
                        if (Mathf.Abs(transform.position.x - player.transform.position.x) < 1) {
                            PausePreShoot();
                            animator.enabled = true;
                            AnimatorStateInfo currentAnimationState = animator.GetCurrentAnimatorStateInfo(0);
                            if (!currentAnimationState.IsName("Bark")) {
                                SetEnemyAnimationState(AnimationState.Bark);
                            }
                        }
                        else {
                            MoveToDogRunAndAttackState();
                        }
                    }
                    else {
                        AnimatorStateInfo currentAnimationState = animator.GetCurrentAnimatorStateInfo(0);
                        if (!currentAnimationState.IsName("Bark")) {
                            animator.SetTrigger("Bark");
                            animator.SetFloat("BarkState", 0);
                        }
                        Invoke("PausePreShoot", 1f);
                    }
                }
                enemyController.CheckAndAlertAllEnemiesInTheFloor(this);
            } else if (propertiesComponent.currentEnemyType == EnemyType.kCharlie && CanSeePlayerInPrimaryScope() && !player.isPaused) {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("MeleeHandAttack")) { 
                    animator.SetTrigger("MeleeHandAttack");
                }
            } else {
                animator.SetTrigger("ShootNew");
                Vector3 targetPosition = playerShootPosition;
                // inclinedAngle is the height difference to the target; only above 2 units is the
                // arm tilted. Otherwise it is level.
                float inclinedAngle = targetPosition.y - shootPosition.y;
                float inclinedRotation = 90;
                Vector3 direction = targetPosition - shootPosition;
                if (Mathf.Abs(inclinedAngle) > 2) {
                    // Atan2 gives the aim angle in degrees, from -180 to 180.
                    inclinedRotation = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    if (propertiesComponent.currentEnemyType == EnemyType.kNormal1 || propertiesComponent.currentEnemyType == EnemyType.kNormal2 ||
                        propertiesComponent.currentEnemyType == EnemyType.kNormal3 || propertiesComponent.currentEnemyType == EnemyType.kNormal4 || propertiesComponent.currentEnemyType == EnemyType.kCharlie) {
                        // For the normal types and Charlie, a target below gives 90 plus the
                        // angle: direction (4, -3) is -36.87 degrees, giving 53.13.
                        if (inclinedAngle < 0) {
                            inclinedRotation = 90 + inclinedRotation;
                            animator.SetFloat("ShootState", -1);
                        }
                        else {
                            // Above and facing right: direction (3, 4) is 53.13 degrees, giving
                            // 143.13, capped at 160.
                            if (IsFacingRight) {
                                inclinedRotation = 90 + inclinedRotation;
                                if (inclinedRotation > 160) {
                                    inclinedRotation = 160;
                                }
                            }
                            else {
                                // Above and facing left: direction (-3, 4) is 126.87 degrees,
                                // giving -(90 + 53.13) = -143.13, clamped to -135.
                                inclinedRotation = -(90 + Mathf.Abs(180 - inclinedRotation));
                                if (inclinedRotation < -135) {
                                    inclinedRotation = -135;
                                }
                            }
                            animator.SetFloat("ShootState", 1);
                        }
                    }
                    else {
                        // Other types aim below with ShootState -1; facing left, direction (-4,
                        // -3) is -143.13 degrees, giving -(180 - 143.13) = -36.87; the result is
                        // never below -60.
                        if (inclinedAngle < 0) {
                            animator.SetFloat("ShootState", -1);
                            if (!IsFacingRight) {
                                inclinedRotation = -(180 - Mathf.Abs(inclinedRotation));
                            }
                            if (inclinedRotation < -60) {
                                inclinedRotation = -60;
                            }
                        }
                        else {
                            // Above and facing left, direction (-3, 4) gives -53.13, floored at
                            // -60; facing right it is capped at 60.
                            if (!IsFacingRight) {
                                inclinedRotation = -(180 - Mathf.Abs(inclinedRotation));
                                if (inclinedRotation < -60) {
                                    inclinedRotation = -60;
                                }
                            }
                            else if (inclinedRotation > 60) {
                                inclinedRotation = 60;
                            }
                            animator.SetFloat("ShootState", 1);
                        }
                    }
                }
                else {
                    animator.SetFloat("ShootState", 0);
                    // A level shot points the arm at 0 for Bernal and Dave, and at -90 or 90 by
                    // facing for the others.
                    if (propertiesComponent.currentEnemyType == EnemyType.kBernal || propertiesComponent.currentEnemyType == EnemyType.kDave) {
                        inclinedRotation = 0;
                    } else {
                        inclinedRotation = 0;
                        inclinedRotation = !IsFacingRight ? -90 : 90;
                    }
                }
                if (HandSprite != null) {
                    HandSprite.SetActive(true);
                    handsAnimating = true;
                    // The hand turns to the aim angle over 0.02 seconds; replay recording, the
                    // trajectory path, tutorials and the alert all wait for the tween to finish
                    // and run only when a hand sprite exists.
                    GoTween tween = Go.to(HandSprite.transform, 0.02f, 
                                new GoTweenConfig()
                                .rotation(Quaternion.Euler(new Vector3(0, 0, inclinedRotation))));
                    tween.setOnCompleteHandler((c) => {
                                    handsAnimating = false;
                                    if (recordShootAction) {
                                        UpdateReplayData(EnemyData.ActionType.Alert);
                                    }
                                    // The trajectory path and combat tutorial appear only when the
                                    // player is more than 5 units away on either axis.
                                    if ((Mathf.Abs(player.transform.position.x - transform.position.x) > 5) ||
                                        (Mathf.Abs(player.transform.position.y - transform.position.y) > 5)) {
                                        Invoke("CreateTargetTrajectoryPath", 0.15f);
                                        ShowTutorial("CombatTutorial2", ViewType.Panel);
                                        if (player.IsPlayerInCombatMode && !LevelManager.Instance.tutorialController.isTutorialShowing &&
                                            LevelManager.Instance.tutorialController.IsTutorialStepCompleted("CombatTutorial3")) {
                                            ShowTutorial("CombatTutorial4", ViewType.Dailouge);
                                        }
                                    }
                                    enemyController.CheckAndAlertAllEnemiesInteritaryScopeInTheCurrentFloor(this);
                                    tween.destroy();
                                });
                }
            }
            // Whichever branch ran, the player counts as detected and targeted, and the turn
            // passes to the player.
            playerDetected = true;
            player.IsPlayerInCombatMode = true;
            player.PlayerTargeted();
            UpdatePlayersTurn();
            // A player knocked down by this enemy's kick gets up after a delay.
            if (player.IsPlayerFallDown && enemykickedPlayer) {
                player.GetUpWithDelay();
            }
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
                UpdateAnalytics();
            }
        }        
    }

    public void DisableHandsWithDelay(bool status) {
        if (status) {
            // Lowering is animated only when the hand is visible, time runs and no hand tween is
            // running; the hand is hidden at the end only if no shot has started meanwhile.
            if (HandSprite != null && HandSprite.activeInHierarchy && !timeManager.IsPaused && !handsAnimating) {
                handsAnimating = true;
                GoTween tween = Go.to(HandSprite.transform, 0.43f, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0f, 0f, !IsFacingRight ? -20 : 20))));
                tween.setOnCompleteHandler((c) => {
                    if (!shooting) {
                        HandSprite.SetActive(false);
                    }
                    effectsManager.ShowEffect(EffectType.kGun, false);
                    handsAnimating = false;
                    tween.destroy();
                });
            }
        } else {
            // Without animation the hand snaps to the lowered angle and hides at once, and
            // handsAnimating is cleared so a later tween can start.
            if (HandSprite != null && HandSprite.activeInHierarchy) {
                handsAnimating = false;
                HandSprite.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, !IsFacingRight ? -20 : 20));
                HandSprite.SetActive(false);
                effectsManager.ShowEffect(EffectType.kGun, false);
            }
        }
    }

    private void CalculatePlayerShootPosition() {
        Bounds characterBounds = player.PlayerBoxCollider.bounds;
        // In primary scope the shot aims at the cling point plus the collider height, or else 2 or
        // 3 units above the player's feet (the integer Range excludes its maximum).
        if (CanSeePlayerInPrimaryScope()) {
            if (player.InClingEffect) {
                playerShootPosition = new Vector3(player.hangOrClingPosition.x, player.hangOrClingPosition.y + characterBounds.size.y, player.transform.position.z);
            }
            else {
                playerShootPosition = new Vector3(characterBounds.center.x, player.transform.position.y + UnityEngine.Random.Range(2, 4), player.transform.position.z);
            }
        }
        else {
            // The roll is 1 to 9; rolls below shootMissPrecision aim off the body. With a
            // precision of 4, rolls 1 to 3 miss, a 3 in 9 chance.
            int missPrecision = UnityEngine.Random.Range(1, 10);
            if (missPrecision < propertiesComponent.shootMissPrecision) {
                if (player.IsGrounded) {
                    // A grounded player is aimed at 0 to 2 units above the collider top.
                    playerShootPosition = new Vector3(characterBounds.center.x, characterBounds.max.y + UnityEngine.Random.Range(0, 3), player.transform.position.z);
                }
                else {
                    // In the air, rolls 5 to 7 out of 1 to 7 aim 0 or 1 unit above the top, and
                    // the rest aim near the feet.
                    if (UnityEngine.Random.Range(1, 8) > 4) {
                        playerShootPosition = new Vector3(characterBounds.center.x, characterBounds.max.y + UnityEngine.Random.Range(0, 2), player.transform.position.z);
                    }
                    else {
                        playerShootPosition = new Vector3(characterBounds.center.x, characterBounds.min.y + UnityEngine.Random.Range(0, 2), player.transform.position.z);
                    }
                }
            }
            else {
                playerShootPosition = new Vector3(characterBounds.center.x, player.transform.position.y + UnityEngine.Random.Range(2, 4), player.transform.position.z);
            }
            // The player's maximum jump vector is zeroed whenever the player is outside primary
            // scope.
            player.MaximumJumpVector = Vector2.zero;
        }
        // Dogs, and Charlie in primary scope, always aim 2 or 3 units above the player's feet,
        // whatever was chosen above.
        if (propertiesComponent.currentEnemyType == EnemyType.kDogs) {
            playerShootPosition = new Vector3(characterBounds.center.x, player.transform.position.y + UnityEngine.Random.Range(2, 4), player.transform.position.z);
        }
        if (propertiesComponent.currentEnemyType == EnemyType.kCharlie && CanSeePlayerInPrimaryScope()) {
            playerShootPosition = new Vector3(characterBounds.center.x, player.transform.position.y + UnityEngine.Random.Range(2, 4), player.transform.position.z);
        }
        Vector3 shootPosition;
        Bounds characterBr = boxCollider.bounds;
        // The origin matches the shoot position in Shoot: the collider centre, raised by half the
        // collider height.
        shootPosition = new Vector3(characterBr.center.x, boxCollider.bounds.center.y + boxCollider.size.y / 2, transform.position.z);
        Vector3 tp = playerShootPosition;
        int layerInt = LayerMask.NameToLayer("Ground");
        LayerMask layerMask = 1 << layerInt;
        Vector3 p = tp - shootPosition;
        // A ray on the Ground layer from the origin toward the target moves the target to the
        // first hit point.
        RaycastHit2D clingHit = Physics2D.Raycast(shootPosition, p, Mathf.Infinity, layerMask);
        if (clingHit.collider != null) { 
            if (clingHit.collider != null && clingHit.collider.gameObject.layer == layerInt) {
                // A hit on a GlassScattering part moves the origin 4 units past the hit on the
                // facing side and casts again; the target changes only if the second ray also hits
                // ground.
                if (clingHit.collider.gameObject.GetComponentInParent<GlassScattering>() != null) {
                    shootPosition = new Vector2(clingHit.point.x + (!IsFacingRight ? -4 : 4), shootPosition.y);
                    p = tp - shootPosition;
                    clingHit = Physics2D.Raycast(shootPosition, p, Mathf.Infinity, layerMask);
                    if (clingHit.collider != null && clingHit.collider.gameObject.layer == layerInt) {
                        playerShootPosition = new Vector3(clingHit.point.x, clingHit.point.y, playerShootPosition.z);
                    }
                }
                else {
                    playerShootPosition = new Vector3(clingHit.point.x, clingHit.point.y, playerShootPosition.z);
                }
            }
        }
    }

    public void KickPlayer(bool pushPlayer) {
        // A kick needs a visible, grounded player who is not falling or busy with another action,
        // an enemy that is not spawning, down, shooting, attacking or offering a stealth kill, and
        // no earlier kick by this enemy.
        if (!isEnemySpawned && !enemykickedPlayer && isPlayerVisible && !player.IsInLadder 
            && !player.IsPlayerFallDown && !shooting && stabIndex != 2 && !player.isPaused
            && !player.isShooting && !player.InDogAttack && !player.isDashing && !player.IsJumping &&
            !player.isInMeleeAttack && !player.isEnemyStabbed && !enemyFallDown && player.IsGrounded && !player.IsPlayerFalling() && !inAttack) {
            // Timers, combat delay, triggers and the raised hand are cleared so nothing pending
            // interrupts the kick.
            timeManager.RemoveAllTimers(gameObject);
            combatDelayTimer = 0;
            ResetAnimationTriggers();
            DisableHandsWithDelay(false);
            if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
                SetEnemyAnimationState(AnimationState.JumpAndAttack);
            }
            else if (propertiesComponent.currentEnemyType == EnemyType.kBernal || propertiesComponent.currentEnemyType == EnemyType.kDave) {
                // Bernal and Dave pick the kick variant by KickState: 0 when the player is to be
                // pushed, 1 when not.
                animator.SetTrigger("MeleeKick");
                if (pushPlayer) { 
                    animator.SetFloat("KickState", 0);
                } else {
                    animator.SetFloat("KickState", 1);
                }
            } else {
                SetEnemyAnimationState(AnimationState.Kick);
            }

            surprisedAnimationPlaying = false;
            player.IsPlayerFallDown = true;
            playerDetected = true;
            player.IsPlayerInCombatMode = true;
            // enemykickedPlayer blocks a second kick, and Shoot reads it to make the player get up
            // after a delay.
            enemykickedPlayer = true;
            // hide vision cone
            EnableOrDisableVisionCone(false);
            LevelManager.Instance.inputController.IsEnabled = false;
            // While kickingAnimationFinished is false, FallDown and Shoot do nothing for this
            // enemy.
            kickingAnimationFinished = false;
            DisableStatusForButtons(stabButton);
        }
    }

    private void OnEnemyKicked() {
        // The player is knocked down at the position MovePlayerWhenKicked returns, taking the kick
        // damage from the master values.
        Vector3 playerPosition = MovePlayerWhenKicked();
        player.FallDown(this, playerPosition, GameManager.Instance.skDataHolder.masterValues.playerKickDamage);
        isMeleeKick = false;
    }
}
