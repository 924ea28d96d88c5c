/*
 * Drives an enemy's behaviour outside normal patrol, and its replay playback: leaving a lift,
 * showing or hiding the player's context buttons, reacting to cufflink mines and poison darts, the
 * dog run, attack and jump sequence, and a robotic-arm punch. During live play, UpdateReplayData
 * records EnemyData snapshots through the replay manager. During playback, MoveEnemyOnReplay reads
 * those snapshots back and rebuilds state and movement with GoTween tweens held in enemyTween. The
 * replay manager's playReplay flag is the shared switch: recording is skipped and button changes
 * are ignored while it is set. Several steps run later, through Invoke by method name or through
 * tween and coroutine completion, so their timing depends on those callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class EnemyPatrol : MonoBehaviour {
    /// <summary>
    /// Completion hook for GoToPosition; the calls in this file pass null, so replay tweens finish
    /// without a follow-up action.
    /// </summary>
    delegate void Callback();

    /// <summary>
    /// Hides the vision cone at once, then after PRIMARY_SCOPE_ALERT_TIME seconds starts the lift
    /// exit tween, which takes the same time again, so the cone stays hidden for two of those
    /// periods in total.
    /// </summary>
    public void MoveEnemyFromLiftWithDelay() {
        EnableOrDisableVisionCone(false);
        // Invoke finds the method by its string name, so renaming MoveEnemyFromLift without
        // updating this string stops the exit from running, with no compile error.
        this.Invoke("MoveEnemyFromLift", PRIMARY_SCOPE_ALERT_TIME);
    }

    /// <summary>
    /// Guarded so enemies without a vision scope sprite can call this freely.
    /// </summary>
    public void EnableOrDisableVisionCone(bool status) {
        if (VisionScopeSprite != null) {
            VisionScopeSprite.SetActive(status);
        }
    }

    private void MoveEnemyFromLift() {
        // Only z changes, to 11.5, while x and y are kept, so the enemy steps out in depth without
        // sliding sideways; the false argument makes the target absolute rather than relative.
        GoTween tween = Go.to(transform, PRIMARY_SCOPE_ALERT_TIME, new GoTweenConfig().position(new Vector3(transform.position.x, transform.position.y, 11.5f),false));
        // Targeting, flags and the cone are restored only once the tween finishes, so the enemy
        // neither targets nor walks while still emerging; the tween destroys itself at the end.
        tween.setOnCompleteHandler(e => {
            SetStateForSpawnedEnemy();
            TargetHeroCharcter();
            EnableOrDisableVisionCone(true);
            idleByDefault = false;
            inCombatMode = false;
            spawnEnemyWalking = false;
            // Walk is started only when the enemy is not shooting, its animator is on and Walk is
            // not already playing on layer 0, so a running walk cycle is not restarted.
            if (!shooting && animator.enabled) {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Walk")) {
                    SetEnemyAnimationState(AnimationState.Walk);
                }
            }
            isEnemySpawnedAtLift = false;
            tween.destroy();
        });
    }

    public EnemyState GetCurrentState() {
        return currentState;
    }

    /// <summary>
    /// Shows or hides one context button and keeps the single action controller's current clickable
    /// in step with it. Opening makes the button current. Closing plays its CloseAnim trigger and
    /// clears current only if it was this button, so closing one button does not drop another that
    /// is selected. Nothing changes during replay playback.
    /// </summary>
    void CheckAndSetButtonStatus(Clickable button, bool status) {
        if (GameManager.Instance.replayManager.playReplay) {
            return;
        }
        if (status == false) {
            if (button != null) {
                button.gameObject.GetComponent<Animator>().SetTrigger("CloseAnim");
            }
            if (LevelManager.Instance.singleActionController.CurrentClickableObject == button) {
                LevelManager.Instance.singleActionController.CurrentClickableObject = null;
            }
        } else {
            if (LevelManager.Instance.singleActionController.CurrentClickableObject != button) {
                LevelManager.Instance.singleActionController.CurrentClickableObject = button;
            }
        }
        // Each SetActive runs only when the active state differs, so repeated calls with the same
        // status leave the objects as they are; when opening, the parent is switched on first so
        // the button can become active in the hierarchy.
        if (status) {
            if (button != null && button.transform.parent.gameObject != null && !button.transform.parent.gameObject.activeInHierarchy) {
                button.transform.parent.gameObject.SetActive(status);
            }
            if (button != null && !button.gameObject.activeInHierarchy) {
                button.gameObject.SetActive(status);
            }
        }else {
            // When closing, the parent goes off first, which makes the button inactive in the
            // hierarchy, so the next check skips the button and its own active flag stays set;
            // switching the parent back on shows it again.
            if (button != null && button.transform.parent.gameObject != null && button.transform.parent.gameObject.activeInHierarchy) {
                button.transform.parent.gameObject.SetActive(status);
            }
            if (button != null && button.gameObject.activeInHierarchy) {
                button.gameObject.SetActive(status);
            }
        }          
    }
    /// <summary>
    /// Each of these wrappers skips an unassigned button field, so CheckAndSetButtonStatus only
    /// receives assigned buttons from them.
    /// </summary>
    void SetVisibilityStatusForStabButton(bool status) {
        if (stabButton != null)
            CheckAndSetButtonStatus(stabButton, status);
    }

    void SetVisibilityStatusForShootButton(bool status) {
        if (shootButton != null)
            CheckAndSetButtonStatus(shootButton, status);
    }
    void SetVisibilityStatusForPoisonDartButton(bool status) {
        if(poisonDartButton != null)
            CheckAndSetButtonStatus(poisonDartButton, status);
    }
    void SetVisibilityStatusForHandActionButton(bool status) {
        if (handActionButton != null)
            CheckAndSetButtonStatus(handActionButton, status);
    }
    void SetVisibilityStatusForLassoButton(bool status) {
        if (lassoButton != null)
            CheckAndSetButtonStatus(lassoButton, status);
    }

    public void SetVisibilityStatusForKnifeButton(bool status) {
        if (knifeButton != null)
            CheckAndSetButtonStatus(knifeButton, status);
    }

    public void SetVisibilityStatusForShoeKnifeButton(bool status) {
        if (shoeKnifeButton != null)
            CheckAndSetButtonStatus(shoeKnifeButton, status);
    }

    /// <summary>
    /// With no argument every assigned button is closed. With a button, each other button is closed
    /// only if it is assigned, differs from the given one and is currently showing, so the given
    /// button keeps its state. Ignored during replay playback.
    /// </summary>
    public void DisableStatusForButtons(Clickable button = null) {
        if (GameManager.Instance.replayManager.playReplay) {
            return;
        }
        // && binds tighter than ||, so each test reads: close when no button was given, or when
        // this one is assigned, differs from the given one and is active. Example: passing
        // stabButton while shoot and lasso are visible closes shoot and lasso and leaves stab
        // untouched.
        if (button == null || shoeKnifeButton != null && button != shoeKnifeButton && shoeKnifeButton.gameObject.activeInHierarchy) {
            SetVisibilityStatusForShoeKnifeButton(false);
        }
        if (button == null || stabButton != null && button != stabButton && stabButton.gameObject.activeInHierarchy) {
            SetVisibilityStatusForStabButton(false);
        }
        if (button == null || knifeButton != null && button != knifeButton && knifeButton.gameObject.activeInHierarchy) {
            SetVisibilityStatusForKnifeButton(false);
        }
        if (button == null || lassoButton != null && button != lassoButton && lassoButton.gameObject.activeInHierarchy) {
            SetVisibilityStatusForLassoButton(false);
        }
        if (button == null || shootButton != null && button != shootButton && shootButton.gameObject.activeInHierarchy) {
            SetVisibilityStatusForShootButton(false);
        }
        if (button == null || poisonDartButton != null && button != poisonDartButton && poisonDartButton.gameObject.activeInHierarchy) {
            SetVisibilityStatusForPoisonDartButton(false);
        }
        if(button == null || handActionButton != null && button != handActionButton && handActionButton.gameObject.activeInHierarchy) {
            SetVisibilityStatusForHandActionButton(false);
        }
    }

    /// <summary>
    /// The isCufflinkMineExploded guard makes repeated hits count once; DisableCufflinkMineMode
    /// clears it, and CheckAndDieByCufflinkMine clears it for one weapon code.
    /// </summary>
    public void HitByCufflinkMine(Vector3 minePosition, string weaponCOde) {
        if (!isCufflinkMineExploded) {
            DestoryTrajectoryPath();
            isCufflinkMineExploded = true;
            inCombatMode = false;
            spawnEnemyWalking = false;
            isEnemySpawnedAtLift = false;
            float kickDirection = 0;
            // kickDirection is 0 when the mine lies behind the way the enemy faces and 1 when it
            // is in front or at the same x. Example: enemy at x 10 facing right with the mine at x
            // 7 gives 0; the same mine with the enemy facing left gives 1.
            if ((minePosition.x < transform.position.x && IsFacingRight) || (minePosition.x > transform.position.x && !IsFacingRight)) {
                kickDirection = 0;
            } else {
                kickDirection = 1;
            }
            CheckAndDieByCufflinkMine(kickDirection, weaponCOde);
        }
    }

    /// <summary>
    /// Releases the player's lock on this enemy before applying damage, then picks the outcome from
    /// the remaining lives: death at zero or below, a dog jump for both dog types, otherwise a
    /// fall. The damage sound plays in each case.
    /// </summary>
    void CheckAndDieByCufflinkMine(float direction, string weaponCOde) {
        player.isPlayerTargeted = false;
        player.EnablePlayerTurnIndicator();
        player.TargtedEnemy = null;
        int cufflinkDamage = player.GetCufflinkMineDamage(weaponCOde);
        // For this weapon code the exploded flag is cleared straight away, so a further mine hit
        // is accepted again.
        if (weaponCOde == "o198") {
            isCufflinkMineExploded = false;
        }
        UpdateHealth(cufflinkDamage);
        if (propertiesComponent.lives <= 0) {
            TurnCountSprite.SetActive(false);
            Die("DeadByCufflinkMine", false, direction);
        } else if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
            // Damage was already applied above, so 0 is passed to keep MoveToDogJumpState from
            // applying it a second time.
            MoveToDogJumpState(0);
        } else {
            FallDown(0);
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], enemyBehaviour.GetDamageSound(), false, false, 1f);
    }

    /// <summary>
    /// The mine position and room flags are stored even when the enemy is collapsed or shooting; in
    /// those cases no movement starts.
    /// </summary>
    public void MoveTowardsCufflinkMine(Vector3 minePosition) {
        isMovingTowardscufflinkMine = true;
        cufflingMinePosition = minePosition;
        isCufflinkMineInRoom = true;
        if (!isCollapsed && !shooting) {
            DestoryTrajectoryPath();
            RemoveAllTimers();
            RemoveProgressBar();
            inCombatMode = false;
            spawnEnemyWalking = false;
            isEnemySpawnedAtLift = false;
            currentState = EnemyState.CufflinkForceMove;
            playerDetected = false;
            ValidAnglePosition = minePosition;
            // An infinite duration keeps the progress bar up until it is removed explicitly, as
            // DisableCufflinkMineMode does.
            CreateProgressBar(Mathf.Infinity);
            isEnemyPaused = false;
            animator.enabled = true;
            // Speed is walk speed times 1.2, or times 3 for dogs, signed toward the mine. Example:
            // walkSpeed 2 with the mine to the left gives -2.4, or -6 for a dog.
            float fastSpeed = 1.2f;
            if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
                fastSpeed = 3f;
            }
            if (minePosition.x < transform.position.x) {
                IsFacingRight = false;
                speed = -propertiesComponent.walkSpeed * fastSpeed;
            } else {
                IsFacingRight = true;
                speed = propertiesComponent.walkSpeed * fastSpeed;
            }
            patrolDisable = false;
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("FastWalk")) {
                SetEnemyAnimationState(AnimationState.FastWalk);
            }
        }
    }

    /// <summary>
    /// Undoes the state set by MoveTowardsCufflinkMine and HitByCufflinkMine, including the
    /// infinite progress bar, and returns the enemy to normal walking.
    /// </summary>
    public void DisableCufflinkMineMode() {
        isCufflinkMineExploded = false;
        isCufflinkMineInRoom = false;
        RemoveAllTimers();
        RemoveProgressBar();
        SetEnemyState(EnemyState.NormalWalk);
        playerDetected = false;
        isMovingTowardscufflinkMine = false;
    }

    public void InjectedByPoisonDart() {
        SetEnemyState(EnemyState.Collapse);
    }

    /// <summary>
    /// Puts the enemy down for a time. It clears combat, attack, suspicion and detection flags,
    /// removes timers and the trajectory path, lets the enemy controller recheck targeting, hides
    /// the turn indicator and poison dart button, and plays Collapse.
    /// </summary>
    void MoveEnemyToCollapseMode() {
        inCombatMode = false;
        spawnEnemyWalking = false;
        isEnemySpawnedAtLift = false;
        inAttack = false;
        DestoryTrajectoryPath();
        RemoveAllTimers();
        isCollapsed = true;
        playerDetected = false;
        inForceSusipiciousMode = false;
        forceWalkCompleted = true;
        LevelManager.Instance.enemyController.CanEnemiesTargetPlayer();
        EnableOrDisableTurnIndicator(false);                    
        SetVisibilityStatusForPoisonDartButton(false);
        MakeShootingFalse();
        DisableHandsWithDelay(false);
        // Triggers are reset first so that a pending trigger cannot fire after Collapse.
        ResetAnimationTriggers();
        animator.SetTrigger("Collapse");
        // Dogs get no collapse direction; other enemies get 0 when facing right and 1 when facing
        // left.
        if (propertiesComponent.currentEnemyType != EnemyType.kDogs) {
            if (IsFacingRight) {
                animator.SetFloat("CollapseDirection", 0f);
            } else {
                animator.SetFloat("CollapseDirection", 1f);
            }
        }
        // The recovery delay in seconds comes from the player's damage count for this enemy's
        // object code; ActivateEnemy is invoked by name, so the method name and this string must
        // match.
        this.Invoke("ActivateEnemy", player.GetDamageCount(propertiesComponent.objectCode));
    }

    /// <summary>
    /// Plays StandBack; non-dog enemies choose GetUpState 1 when facing right and 2 when facing
    /// left.
    /// </summary>
    void ActivateEnemy() {
        ResetAnimationTriggers();
        animator.SetTrigger("StandBack");
        if (propertiesComponent.currentEnemyType != EnemyType.kDogs) {
            if (IsFacingRight) {
                animator.SetFloat("GetUpState", 1f);
            } else {
                animator.SetFloat("GetUpState", 2f);
            }
        }
    }

    /// <summary>
    /// Reports the collapse flag set in MoveEnemyToCollapseMode.
    /// </summary>
    public bool IsEnemyDisabled() {
        return isCollapsed;
    }

    /// <summary>
    /// Runs only while the player is both visible and detected, otherwise falls back to Search. In
    /// both running branches the speed is six times walk speed.
    /// </summary>
    void MoveToDogRunAndAttackState() {
        if (isPlayerVisible && playerDetected) {
            isEnemyPaused = false;
            // When the player is paused or mid-jump, the dog runs toward the jump landing x
            // instead of the player's current spot. It flips when that point lies on the side
            // opposite to the sign of its x scale. Example: dog at x 4 with landing x 10 gets +6 ×
            // walkSpeed.
            if(player.isPaused || player.IsJumping) {
                Vector3 EP = transform.position;
                if(EP.x < player.jumpFinalPosition.x) {
                    speed = propertiesComponent.walkSpeed * 6f;
                }
                else {
                    speed = -propertiesComponent.walkSpeed * 6f;
                }
                if(Mathf.Sign((player.jumpFinalPosition.x - transform.position.x) * transform.localScale.x) < 0) {
                    Flip();
                }
            }
            else {
                // Otherwise the dog targets the hero and then runs in whatever direction it faces.
                TargetHeroCharcter();
                if (IsFacingRight) {
                    speed = propertiesComponent.walkSpeed * 6f;
                } else {
                    speed = -propertiesComponent.walkSpeed * 6f;
                }                       
            }
            SetEnemyAnimationState(AnimationState.Run);
            inAttack = true;
            ShootingFinished();
            patrolDisable = false;
            animator.enabled = true;
            // The DogRun record is replayed by MoveEnemyOnReplay calling this same method;
            // UpdateReplayData skips recording during playback.
            UpdateReplayData(EnemyData.ActionType.DogRun, null);
        } else {
            SetEnemyState(EnemyState.Search);
        }
    }

    /// <summary>
    /// Pauses the dog on its attack animation, pushes the player back and applies the configured
    /// kick damage through the player's own death check, tagged with this enemy's id and type.
    /// </summary>
    public void MoveToDogAttackState() {
        inAttack = false;
        player.InDogAttack = true;
        SetEnemyAnimationState(AnimationState.Attack);
        isEnemyPaused = true;
        MovePlayerWhenKicked();
        player.CheckAndDie(GameManager.Instance.skDataHolder.masterValues.playerKickDamage,id, false, null, propertiesComponent.currentEnemyType,false);
    }

    /// <summary>
    /// Clears the player's dog-attack flag and drops speed back to plain walk speed in the facing
    /// direction. With the player still visible the dog barks in place, with shooting set to true;
    /// otherwise it searches.
    /// </summary>
    public void DogAttackStateCompleted() {
        player.InDogAttack = false;
        if (IsFacingRight) {
            speed = propertiesComponent.walkSpeed * 1f;
        } else {
            speed = -propertiesComponent.walkSpeed * 1f;
        }
        if (isPlayerVisible) {
            SetEnemyAnimationState(AnimationState.Bark);
            isEnemyPaused = true;
            shooting = true;    
        } else {
            SetEnemyState(EnemyState.Search);
        }
    }

    /// <summary>
    /// Stops timers and the progress bar, pauses the enemy and jumps it 6 units forward. The move
    /// happens only when neither the Ground nor the Clinging check finds anything between the start
    /// and end points and the end x stays inside the patrol bounds; otherwise the Jump animation
    /// plays in place.
    /// </summary>
    public void MoveToDogJumpState(int damage = 0) {
        timeManager.RemoveAllTimers(gameObject);
        RemoveProgressBar();
        playerDetected = true;
        isEnemyPaused = true;
        inAttack = false;
        player.InDogAttack = false;
        SetEnemyAnimationState(AnimationState.Jump);
        Vector3 startPosition, endPosition;
        startPosition = transform.position;
        endPosition = new Vector3(transform.position.x + (IsFacingRight ? 6f : -6f), transform.position.y, transform.position.z);
        int groundMask = LayerMask.NameToLayer("Ground");
        int clingingMask = LayerMask.NameToLayer("Clinging");
        bool isInGroundLayer = CheckForGroundOrBalconyLayer(startPosition, endPosition, groundMask);
        bool isInClingingLayer = CheckForGroundOrBalconyLayer(startPosition, endPosition, clingingMask);
        if (!isInGroundLayer && !isInClingingLayer) {
            // Example: a dog at x 8 facing right with patrol bounds 0 to 12 would land at 14,
            // which is out of bounds, so it stays at 8.
            if (endPosition.x >= leftPatrolEndPosition.x && endPosition.x <= rightPatrolEndPosition.x) {
                transform.position = endPosition;
            }
        }
        // Only positive damage is applied here; the cufflink mine path passes 0 because it applied
        // its damage already.
        if (damage > 0) {
            UpdateHealth(damage);
            if (propertiesComponent.lives <= 0) {
                TurnCountSprite.SetActive(false);
                Die();
            }
        }
    }

    /// <summary>
    /// Does nothing once the enemy has died, so Idle is not set on a dead enemy.
    /// </summary>
    public void DogJumpFinished() {
        if (!isEnemyDied) {
            SetEnemyAnimationState(AnimationState.Idle);
            isEnemyPaused = false;
            TargetHeroCharcter();
        }
    }

    /// <summary>
    /// Stops the dog at the mine. Timers and the progress bar are removed, the move-toward flag is
    /// cleared, and the dog barks with BarkState 1 while paused; isDogNearCufflineMine marks its
    /// arrival.
    /// </summary>
    void MoveDogToCufflinkMineState() {
        timeManager.RemoveAllTimers(gameObject);
        RemoveProgressBar();
        isMovingTowardscufflinkMine = false;
        ResetAnimationTriggers();
        animator.SetTrigger("Bark");
        animator.SetFloat("BarkState", 1f);
        isEnemyPaused = true;
        isDogNearCufflineMine = true;
    }

    /// <summary>
    /// Casts a ray 5 units ahead from the collider centre along the facing direction, against the
    /// Weapon layer only. It returns true only when the first collider hit is tagged CufflinkMine,
    /// so another weapon in front hides a mine behind it.
    /// </summary>
    bool CheckForCufflinkMine() {
        bool returnStatus = false;
        Vector3 origin;
        origin = boxCollider.bounds.center;
        Vector3 LOS = new Vector3(origin.x + (IsFacingRight ? 5f : -5f), origin.y, origin.z);
        Vector3 directionToLOS = LOS - origin;
        RaycastHit2D hit = Physics2D.Raycast(origin, directionToLOS, directionToLOS.magnitude, 1 << LayerMask.NameToLayer("Weapon"));
        if (hit != null && hit.collider != null) {
            GameObject objectHit = hit.collider.gameObject;
            if (objectHit.layer == LayerMask.NameToLayer("Weapon") && objectHit.tag == "CufflinkMine") {
                returnStatus = true;
            }
        }
        return returnStatus;
    }

    /// <summary>
    /// Replays one recorded EnemyData entry. Movement entries look up this enemy's next movement
    /// slot, turn the enemy toward the next recorded position and tween there over the slot's time
    /// difference, so playback moves between recorded points instead of re-running the AI. State
    /// entries stop any tween, place the enemy and set the recorded state.
    /// </summary>
    public void MoveEnemyOnReplay(EnemyData data) {
        if (data.actionType == EnemyData.ActionType.Walk) {
            // Offset 0 gives this enemy's next movement slot; with no slot the Walk entry is
            // skipped entirely, without even snapping the position.
            TimeSlot slot = GameManager.Instance.replayManager.GetNextEnemyMovementSlotData(id, 0);
            if (slot != null) {
                EnemyData tempData = GameManager.Instance.replayManager.timeSlotDataController.getEnemyDataForSlot(id, slot);
                float timeDiff = 0f;
                StopEnemyMovementInReplay();
                transform.position = data.enemyPosition;
                timeDiff = GameManager.Instance.replayManager.GetSpecificSlotTimeDiff(slot.slotID);
                CheckAndFlip(tempData.enemyPosition.x - data.enemyPosition.x);
                // The tween starts only when the x gap exceeds PRIMARY_SCOPE_ALERT_TIME, so small
                // recorded steps leave the enemy at the snapped position.
                if (Mathf.Abs(tempData.enemyPosition.x - data.enemyPosition.x) > PRIMARY_SCOPE_ALERT_TIME) {
                    StartUpdateAgain();
                    // When the next entry is a ForceMove, the one after it (offset 1) is checked;
                    // if that is an Alert, the enemy walks straight to the alert position.
                    if (tempData.actionType == EnemyData.ActionType.ForceMove) {
                        TimeSlot slot2 = GameManager.Instance.replayManager.GetNextEnemyMovementSlotData(id, 1);
                        if (slot2 != null) {
                            EnemyData tempData1 = GameManager.Instance.replayManager.timeSlotDataController.getEnemyDataForSlot(id, slot2);
                            if (tempData1.actionType == EnemyData.ActionType.Alert) {
                                GoToPosition(tempData1.enemyPosition, null, timeDiff);
                            }
                            else {
                                GoToPosition(tempData.enemyPosition, null, timeDiff);
                            }
                        }
                        else {
                            GoToPosition(tempData.enemyPosition, null, timeDiff);
                        }                       
                    } else {
                        GoToPosition(tempData.enemyPosition, null, timeDiff);
                    }
                }
            }
        }
        // This starts a new if chain, separate from the Walk test above; since the action types
        // differ, at most one branch runs for an entry.
        if (data.actionType == EnemyData.ActionType.Run) {
            TimeSlot slot = GameManager.Instance.replayManager.GetNextEnemyMovementSlotData(id, 0);
            // Like the Walk branch, Run, FastWalk and ForceMove only use the next slot when a
            // later movement slot has been recorded.
            if (slot != null) {
                EnemyData tempData = GameManager.Instance.replayManager.timeSlotDataController.getEnemyDataForSlot(id, slot);
                float timeDiff = 0f;
                StopEnemyMovementInReplay();
                transform.position = data.enemyPosition;
                timeDiff = GameManager.Instance.replayManager.GetSpecificSlotTimeDiff(slot.slotID);
                CheckAndFlip(tempData.enemyPosition.x - data.enemyPosition.x);
                // Run uses a 0.5 threshold. randomType holds the attackType given to
                // UpdateReplayData; values up to 5 select RunState 0 and higher values RunState 1.
                if (Mathf.Abs(tempData.enemyPosition.x - data.enemyPosition.x) > 0.5f) {
                    animator.SetTrigger("Run");
                    if (data.randomType <= 5) {
                        animator.SetFloat("RunState", 0f);
                    } else {
                        animator.SetFloat("RunState", 1f);
                    }
                    GoToPosition(tempData.enemyPosition, null, timeDiff);
                }
            }
        } else if (data.actionType == EnemyData.ActionType.Alert || data.actionType == EnemyData.ActionType.Kick) {
            // Alert and Kick both restore the recorded shoot position and facing and re-enter
            // Alert, with detection forced on and the surprise animation flag cleared.
            TargetHeroCharcter();
            transform.position = data.enemyPosition;
            StopEnemyMovementInReplay();
            surprisedAnimationPlaying = false;
            playerDetected = true;
            playerShootPosition = data.shootPosition;
            IsFacingRight = data.facing;            
            SetEnemyState(EnemyState.Alert);
        } else if (data.actionType == EnemyData.ActionType.Aware) {
            StopEnemyMovementInReplay();
            transform.position = data.enemyPosition;
            SetEnemyState(EnemyState.Aware);
        } else if (data.actionType == EnemyData.ActionType.Search) {
            StopEnemyMovementInReplay();
            transform.position = data.enemyPosition;
            SetEnemyState(EnemyState.Search);
        } else if (data.actionType == EnemyData.ActionType.SearchAware) {
            StopEnemyMovementInReplay();
            transform.position = data.enemyPosition;
            SetEnemyState(EnemyState.SearchAware);
        } else if (data.actionType == EnemyData.ActionType.ForceAlert) {
            StopEnemyMovementInReplay();
            transform.position = data.enemyPosition;
            SetEnemyState(EnemyState.ForceAlert);
        } else if (data.actionType == EnemyData.ActionType.PatrolIdle) {
            StopEnemyMovementInReplay();
            transform.position = data.enemyPosition;
            SetEnemyState(EnemyState.Patrol);
        } else if (data.actionType == EnemyData.ActionType.Death) {
            StopEnemyMovementInReplay();
            transform.position = data.enemyPosition;
            Die(data.triggerName);
        } else if (data.actionType == EnemyData.ActionType.SuspiciousIdle) {
            StopEnemyMovementInReplay();
            transform.position = data.enemyPosition;
            MoveEnemyToPatrolIdleInSearchState();
        } else if (data.actionType == EnemyData.ActionType.FastWalk) {
            TimeSlot slot = GameManager.Instance.replayManager.GetNextEnemyMovementSlotData(id, 0);
            if (slot != null) {
                EnemyData tempData = GameManager.Instance.replayManager.timeSlotDataController.getEnemyDataForSlot(id, slot);
                float timeDiff = 0f;
                StopEnemyMovementInReplay();
                timeDiff = GameManager.Instance.replayManager.GetSpecificSlotTimeDiff(slot.slotID);
                CheckAndFlip(tempData.enemyPosition.x - data.enemyPosition.x);
                // Unlike Walk and Run, FastWalk does not snap to the recorded position before
                // tweening; it resumes the search walk and moves only for a gap over 1.5.
                if (Mathf.Abs(tempData.enemyPosition.x - data.enemyPosition.x) > 1.5f) {
                    ResumeWalkFromPatrolIdleInSearchState();
                    GoToPosition(tempData.enemyPosition, null, timeDiff);
                }
            }
        } else if (data.actionType == EnemyData.ActionType.ForceMove) {
            // ForceMove entries hold ValidAnglePosition rather than the enemy's position, and that
            // point is passed on here. The enemy then tweens to the next entry's position if that
            // entry is an Alert, otherwise to this entry's recorded point.
            StopEnemyMovementInReplay();
            playerDetected = true;
            MoveEnemyPositionToTargetPlayerForValidAngle(data.enemyPosition);
            TimeSlot slot = GameManager.Instance.replayManager.GetNextEnemyMovementSlotData(id, 0);
            if (slot != null) {
                EnemyData tempData = GameManager.Instance.replayManager.timeSlotDataController.getEnemyDataForSlot(id, slot);
                float timeDiff = 0f;
                timeDiff = GameManager.Instance.replayManager.GetSpecificSlotTimeDiff(slot.slotID);
                if (Mathf.Abs(tempData.enemyPosition.x - data.enemyPosition.x) > 1.5f) {
                    if (tempData.actionType == EnemyData.ActionType.Alert) {
                        GoToPosition(tempData.enemyPosition, null, timeDiff);
                    }else {
                        GoToPosition(data.enemyPosition, null, timeDiff);
                    }
                }
            }
        } else if (data.actionType == EnemyData.ActionType.DeathRewardsCollected) {
            StopEnemyMovementInReplay();
            CollectRewards();
        }else if (data.actionType == EnemyData.ActionType.DogRun) {
            MoveToDogRunAndAttackState();
        } 
    }

    /// <summary>
    /// Sets facing from the sign of an x difference; zero keeps the current facing, so an enemy
    /// that did not move keeps its last direction.
    /// </summary>
    void CheckAndFlip(float sign){
        if (sign != 0){
            if (sign > 0) {
               IsFacingRight = true;
            }else{
                IsFacingRight = false;
            }
        }
    }

    /// <summary>
    /// Destroying and nulling enemyTween keeps at most one replay tween alive; each replay branch
    /// that moves the enemy calls this before starting a new tween.
    /// </summary>
    public void StopEnemyMovementInReplay() {
        if (enemyTween != null) {
            enemyTween.destroy();
            enemyTween = null;
        }
    }

    /// <summary>
    /// Builds an absolute position tween and stores it in enemyTween so StopEnemyMovementInReplay
    /// can cancel it; OnTargetReached, if given, runs on completion. Example: a timeDuration of 0.8
    /// moves the transform to target over 0.8 seconds, and the replay callers pass the slot's time
    /// difference here.
    /// </summary>
    void GoToPosition(Vector3 target, Callback OnTargetReached, float timeDuration = 0.5f) {
        GoTweenConfig tween = new GoTweenConfig();
        tween.position(target, false);
        tween.onBegin(tween1 => {});
        tween.onUpdate(tween1 => {});
        tween.onComplete(tween1 => {
            if (OnTargetReached != null)
                OnTargetReached();
        });
        enemyTween = Go.to(transform, timeDuration, tween);
    }

    /// <summary>
    /// Records only during live play, with the player object active, a main driver present and the
    /// battle not finished, so playback does not record its own actions.
    /// </summary>
    void UpdateReplayData(EnemyData.ActionType actionType, string animationTrigger = null, int attackType = 0) {
        if (!GameManager.Instance.replayManager.playReplay && LevelManager.Instance.playerController.gameObject.activeInHierarchy && LevelManager.Instance.mainDriver != null && !LevelManager.Instance.mainDriver.battelFinished) {
            EnemyData data = new EnemyData();
            data.actionType = actionType;
            data.type = propertiesComponent.currentEnemyType;
            data.enemyIndex = id;
            data.enemyPosition = transform.position;
            // ForceMove stores ValidAnglePosition, the point the enemy heads to, instead of its
            // current position; the ForceMove branch of MoveEnemyOnReplay depends on this.
            if (actionType == EnemyData.ActionType.ForceMove) {
                data.enemyPosition = ValidAnglePosition;
            }
            data.shootPosition = playerShootPosition;
            data.facing = IsFacingRight;            
            data.triggerName = animationTrigger;
            // attackType is stored as randomType, which the Run branch of MoveEnemyOnReplay reads
            // to choose RunState.
            data.randomType = attackType;
            GameManager.Instance.replayManager.saveSlots(data);
        }
    }

    /// <summary>
    /// Sends an analytics event with the selected weapon's name; the event id is set for one level
    /// and enemy id pair only and stays null otherwise.
    /// </summary>
    void UpdateAnalytics() {
        Dictionary<string, object> dictParams = new Dictionary<string, object>();
        string weapon = player.GetWeaponNameForWeapnType(player.selectedWeapon);
        dictParams.Add("weapon", weapon);
        string levelId = null;
        if (GameManager.Instance.gameSessionHandler.currentLevel == "L1" && id == 2) {
            levelId = "L1_2A08";
        }

        AnalyticsManager.FireAnalyticsEvent(levelId, dictParams);
    }

    public void CollectRewards() {
        enemyBehaviour.CollectRewards();
    }

    /// <summary>
    /// Charlie-type enemies cannot shoot while the player is in their primary scope; in every other
    /// case this returns true.
    /// </summary>
    public bool CanEnemyShoot() {
        if (propertiesComponent.currentEnemyType == EnemyType.kCharlie && CanSeePlayerInPrimaryScope()) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Records the wrist's start position, shows the arm and grows it toward the player. Reach is
    /// the x distance from the enemy to a point 2 units short of the player's collider centre.
    /// Example: enemy at x 2 facing right with the player centre at x 14 gives |14 − 2 − 2| = 10.
    /// </summary>
    public void PunchPlayerByCharlieRoboticArm() {
        wristPosition = Wrist.transform.position;
        Wrist.SetActive(true);
        float punchRange;
        punchRange = Mathf.Abs(player.PlayerBoxCollider.bounds.center.x - (IsFacingRight ? 2f : -2f) - transform.position.x);
        StartCoroutine(ScaleWrist(punchRange));
    }

    /// <summary>
    /// Grows the wrist sprite's width from 8 toward scaleVal and back, in steps of 0.8, since i
    /// moves by 0.1 and width is i × 8. Each near-zero WaitForSeconds makes a step wait about one
    /// frame. Example: scaleVal 10 gives widths 8, 8.8, 9.6. Below 8, neither loop runs, though the
    /// knock-down check still does.
    /// </summary>
    IEnumerator ScaleWrist(float scaleVal) {
        for (float i = 1f; i <= scaleVal / 8f; i += 0.1f) {
            Wrist.transform.GetComponent<SpriteRenderer>().size = new Vector2(i * 8f, Wrist.transform.GetComponent<SpriteRenderer>().size.y);
            float diff = Time.fixedDeltaTime;
            yield return new WaitForSeconds(diff * 0.000001f);
        }
        // At full extension the player is knocked down, but only when grounded and able to move
        // with the joystick.
        yield return new WaitForEndOfFrame();
        if (player.CanPlayerMoveUsingJoystick() && player.IsGrounded) {
            player.FallDown(this, player.transform.position);
        }
        for (float i = scaleVal / 8f; i >= 1f; i -= 0.1f) {
            Wrist.transform.GetComponent<SpriteRenderer>().size = new Vector2(i * 8f, Wrist.transform.GetComponent<SpriteRenderer>().size.y);
            float diff = Time.fixedDeltaTime;
            yield return new WaitForSeconds(diff * 0.000001f);
        }
        // After retracting, the arm is hidden, the shooting turn ends, and a player who is down
        // but alive is set to get up after a delay.
        Wrist.SetActive(false);
        ShootingFinished();
        if (player.IsPlayerFallDown && !player.isDead) {
            player.GetUpWithDelay();
        }
    }
}
