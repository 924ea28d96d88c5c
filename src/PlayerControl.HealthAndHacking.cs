/*
 * Handles the 2D player's damage, armor and lives, facing, drag eligibility, contact attacks on
 * enemies, tweened moves, hacking, stabbing, knockdown and recovery. Damage comes in through
 * CheckAndUpdateHealth. It spends armor and then lives via LifesAvailable and refreshes the HUD
 * bar. On the last life it either offers one revive or runs the death sequence, which notifies
 * listeners, audio, enemies, the replay recorder and the PvP session. Moves to a point go through
 * GoToPosition, a Go tween that keeps the player inaccessible until half a second after arrival;
 * hacking, stabbing and jump attacks all reuse it. The many shared action flags (isJumping,
 * isDashing, inBulletImpact, isInMeleeAttack and others) are set when animations are triggered and
 * cleared by public completion methods such as BulletImpactAnimationCompleted and StoodBack, so
 * each trigger and its flag reset must stay paired.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using UnityEngine.UI;

public partial class PlayerControl : MonoBehaviour {

    // MARK: Player Attributes
    void CheckAndUpdateHealth(int livesToDeduct = 1, long enemyId = 0,  bool isSentryGunHit = false, string triggerName = null, EnemyType enemyType = EnemyType.kNone, bool fallDownEffect = false) {

        // Once dead, further hits are ignored, so the death sequence below runs at most once while
        // isDead stays true.
        if (isDead) {
            return;
        }
        // Except against the two Bartolo types, a shooting umbrella-gun player takes no hit at all
        // while the "o89" armory entry's used count is within its level limit or it still has
        // ammo. For example, used 2 with a limit of 3 blocks the hit, and so does used 5 with 1
        // ammo left. A blocked hit shows no blood and costs no life.
        if (enemyType != EnemyType.kBartolo1 && enemyType != EnemyType.kBartolo2) {
            if (weaponType == WeaponType.UmbrellaGun && isShooting) {
                ArmoryModel umbrellaWeaponData = GameManager.Instance.skDataHolder.GetArmory("o89");
                int currentUmbrellaUsedAmmoCount = umbrellaWeaponData.usedAmmoCount;
                ArmoryLevelData umbrellaLevelData = GameManager.Instance.skDataHolder.GetArmoryLevelData("o89");
                if (currentUmbrellaUsedAmmoCount <= umbrellaLevelData.ammoUseLimit || umbrellaWeaponData.ammoCount > 0) {
                    return;
                }
            }
        }
        // Sentry gun hits skip the blood overlay, but every hit that gets this far still starts
        // the coroutine that clears effects after one second.
        if (!isSentryGunHit) {
            effectsManager.ShowEffect(EffectType.kHitBlood, true);
        }
        StartCoroutine(effectsManager.DisableEffects(1f));
        // LifesAvailable deducts first (armor, then lives) and reports whether any life remains,
        // so the deduction happens even when the death branch is taken.
        if (LifesAvailable(livesToDeduct))
        {
            // The recoil animation plays only for gun wielders or dog hits, and only when the
            // player is grounded and in no other action, so it never cuts into a jump, shot or
            // melee. inBulletImpact stays true until BulletImpactAnimationCompleted clears it.
            if (weaponType == WeaponType.Gun || enemyType == EnemyType.kDogs || enemyType == EnemyType.kRobotDogs) {
                if(!isJumping && !inBulletImpact && !isGroundShoot && IsGrounded && !isShooting && !InLassoAttack && !isEnemyStabbed && !isInMeleeAttack) {
                    isInIdleState = false;
                    animator.SetTrigger("BulletImpact");
                    inBulletImpact = true;
                    EndPlayerShoot();
                }
            }
            UpdateHealth(true);
            // A recoil started just above sets inBulletImpact, which blocks this branch. The
            // caller's knock-down trigger therefore plays only for fallDownEffect hits from
            // Bartolo or Vincentius types when no recoil began.
            if (!isJumping && !inBulletImpact && !InClingEffect && !isGroundShoot && IsGrounded && !isShooting && !InLassoAttack && !isEnemyStabbed) {
                if (fallDownEffect) {
                    if (enemyType == EnemyType.kBartolo1 || enemyType == EnemyType.kBartolo2 || enemyType == EnemyType.kVincentius || enemyType == EnemyType.kVincentius2) {
                        if (triggerName != null) {
                            animator.SetTrigger(triggerName);
                        }
                    }
                }
            }
        }
        else
        {
            // No lives remain: the player is deactivated before choosing between revive and death.
            IsActive = false;
            if (lifes <= 1) {
                UpdateHealth(true);
                // A revive is offered only in manual campaign levels. The flag is cleared before
                // GameManager is asked, so the next lethal hit takes the death path unless
                // something sets reviveAvailable again.
                if (reviveAvailable && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
                    reviveAvailable = false;
                    GameManager.Instance.CheckForPlayerRevive();
                } else {
                    HealthPointsBg.SetActive(false);
                    // A caller-supplied trigger replaces the generic Die animation.
                    if (triggerName == null) {
                        animator.SetTrigger("Die");
                    } else {
                        animator.SetTrigger(triggerName);
                    }
                    isDead = true;
                    // Analytics are sent only for a positive enemy id, so the default enemyId of 0
                    // skips them.
                    if (enemyId > 0 && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
                        UpdateAnalytics(enemyId);
                    }
                    // When the player dies in mid-air, assigning FreezeRotation alone lifts any
                    // position lock. Jump, dash and velocity state is then cleared and
                    // canFallFromBalcony is set so the body drops. The once-only animation flags
                    // are reset so they can fire again later.
                    if (!IsGrounded && !InClingEffect) {
                        rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
                        canFallFromBalcony = true;
                        isPaused = false;
                        IsJumping = false;
                        if (isDashing) {
                            onDashEnd();
                        }
                        rigidBody.velocity = new Vector2(0, 0);
                        jumpVector = null;
                        jumpEndAnimationOnlyOnce = false;
                        playerAttackAnimationOnlyOnce = false;
                        enemyHitAnimationOnlyOnce = false;
                        
                    }
                    // The death sequence runs in this order: turn completion, OnDied listeners, a
                    // music swap, combat mode off, then enemies back to normal mode.
                    HandlePlayersTurnCompletion();
                    if (OnDied != null) {
                        OnDied();
                    }
                    SoundManager.Instance.Stop(AudioSources.Instance.audioSources[4]);
                    SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "music_lose");
                    IsPlayerInCombatMode = false;
                    SoundManager.Instance.Stop("sfx_alarm");
                    LevelManager.Instance.enemyController.SetEnemiesToNormalModeAfterPlayerDeath();
                    if (!AudioSources.Instance.audioSources[8].isPlaying) {
                        if(UnityEngine.Random.Range(1, 10) < 5) {
                            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[8], "vo_herodead1");
                        }
                        else {
                            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[8], "vo_herodead1");
                        }
                    }
                    LevelManager.Instance.mainDriver.ShowPlayerSpottedText();

                    SoundManager.Instance.Stop("CufflinkMineBeep");
                    // The death is stored as a Movement/Death slot only while recording, so
                    // playing a replay does not append to it.
                    if (!GameManager.Instance.replayManager.playReplay) {
                        PlayerData playerData = new PlayerData();
                        playerData.playerPosition = transform.position;
                        playerData.actionType = PlayerData.ActionType.Movement;
                        playerData.movementType = PlayerData.MovementType.Death;
                        playerData.touchState = TouchState.None;
                        GameManager.Instance.replayManager.saveSlots(playerData);
                    }
                    // In PvP, the current level and the death position are appended to the
                    // session's info list.
                    if (GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
                        EnemyPVPInfo pvpInfo = new EnemyPVPInfo();
                        pvpInfo.secRoomLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
                        pvpInfo.position = transform.position;
                        GameManager.Instance.gameSessionHandler.pvpGameSession.pvpSessionInfo.Add(pvpInfo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Armor absorbs damage first, and any overflow carries into lives. For example, armor 3 with a
    /// deduction of 1 leaves armor 2 and returns true with lives untouched. Armor 1 with a
    /// deduction of 3 gives armor -2, a bar fill of armoryProgressOffset * -2, and lifesToDeduct of
    /// 2 taken from lives. Armor 2 with a deduction of 2 leaves an overflow of 0, so lives are
    /// unchanged but the result then depends on lifes.
    /// </summary>
    bool LifesAvailable(int lifesToDeduct = 1) {

		if (armorPoints > 0) {
			armorPoints -= lifesToDeduct;
			float fillPercentage = armoryProgressOffset * armorPoints;
            LevelManager.Instance.mainDriver.armorLifeProgress.fillAmount = fillPercentage;
            if (armorPoints > 0)
            {
                return true;
            }
            else
            {
                lifesToDeduct = Mathf.Abs(armorPoints);
            }
		}
		// Lives change only when the HUD lives widget exists. Without it, lifes keeps its value
		// and the result depends only on what it already holds.
		Lives lives = LevelManager.Instance.mainDriver.lives;
        if (lives != null) {
            lifes -= lifesToDeduct;
            lives.UpdatePlayerLife(lifes);
        }

        // Clamping keeps the HUD bar and the death check from ever seeing a negative count.
        if (lifes < 0) { lifes = 0; }

        if (lifes > 0)
        {
            return true;
        }
		return false;
    }

    /// <summary>
    /// Adds life to lifes (a negative value subtracts) and updates the widget, but only when the
    /// widget exists. There is no clamping, and the health bar is not refreshed here.
    /// </summary>
    void UpdateLifes(int life)
    {
        Lives lives = LevelManager.Instance.mainDriver.lives;
        if (lives != null)
        {
            lifes = lifes + life;
            lives.UpdatePlayerLife(lifes);
        }
    }

    public int GetPlayerLifes() {
        return lifes;
    }

    /// <summary>
    /// Refreshes the bar and label from the current lifes value; both health updates in
    /// CheckAndUpdateHealth go through here.
    /// </summary>
    private void UpdateHealth(bool deductHealth) {
        UpdateHealthProgress();
    }

    /// <summary>
    /// Bar width scales linearly with lives: lifes 3 with a healthOffset of 0.25 gives an x scale
    /// of 0.75. The label shows the integer count.
    /// </summary>
    void UpdateHealthProgress() {
        Vector3 tempVector = HealthProgressBar.transform.localScale;
        tempVector.x = lifes * healthOffset;
        HealthProgressBar.transform.localScale = tempVector;
        HealthText.text = string.Empty + lifes;
    }

    /// <summary>
    /// Clears the recoil flag, then resumes the paused aim with the selected weapon if paused, or
    /// returns to idle unless a shot is still in progress.
    /// </summary>
    public void BulletImpactAnimationCompleted() {
        inBulletImpact = false;
        if (isPaused) {
            EndPauseState(false, selectedWeapon);
        } else if(!isShooting) {
            SetIdleState();
        }
    }

    public Animator Animator { get { return animator; } }

    /// <summary>
    /// A sign of zero means no horizontal intent and keeps the current facing. Clinging or falling
    /// from a hang locks facing.
    /// </summary>
    public void CheckAndFlip(float sign) {
        if (!InClingEffect && !FallingFromHang && sign != 0f) {
            IsFacingRight = sign > 0f;
        }
    }

    /// <summary>
    /// Facing is stored as the sign of localScale.x, with 0 or more counting as right. The setter
    /// flips only that sign and gives HealthPointsBg the same sign. For example, a scale of 2 set
    /// to false becomes -2, and a background scale of 1.5 becomes -1.5.
    /// </summary>
    public bool IsFacingRight {
        get {
            return transform.localScale.x >= 0;
        }
        set {
            var scale = transform.localScale;
            scale.x = Mathf.Abs (scale.x) * (value ? 1 : -1);
            transform.localScale = scale;
            var hBGscale = HealthPointsBg.transform.localScale;
            hBGscale.x = Mathf.Abs (hBGscale.x);
            if (scale.x < 0)
            {
                hBGscale.x = -Mathf.Abs (hBGscale.x);
            }
            HealthPointsBg.transform.localScale = hBGscale;
        }
    }

    // MARK: Player Movement
    public bool CanDrag {
        // During tutorial stage I, until JumpControls is completed, dragging is allowed only when
        // no step is current or the current step is JumpControls; any other step blocks it.
        get {
            if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("JumpControls"))
            {
                if (LevelManager.Instance.tutorialController.currentTutorialStep!=null && LevelManager.Instance.tutorialController.currentTutorialStep.location != "JumpControls")
                    {
                        return false;
                }
                else
                    return true;
            }

            // The trajectory tutorial overrides every check below.
            if (LevelManager.Instance.tutorialController.IsShowingTrajectoryTutorial()) {
                return true;
            }

            // Otherwise the player must be fully at rest: zero velocity, every action flag off, no
            // tutorial overlay, the joystick hidden, and the camera in neither AR mode nor None.
            return rigidBody.velocity == Vector2.zero && !isJumping && !IsPlayerHidden &&
                     IsActive && !InLassoAttack && IsPlayerAccessible && !playerInsiderElevator && !isDashing && !IsPlayerFallDown &&
                     !playerPunchedEnemy && !isPlayerHacking && !isInMeleeAttack && !InDogAttack && !isEnemyStabbed &&
                     !isShooting && !isSentryGunTargeting && !LevelManager.Instance.tutorialController.isTutorialShowing && !inIdleAttack &&
                     !isMovingToPlaceMine && !ClimbingUp && !PausedByNarratveEnemy && !FallingFromHang && !inBulletImpact &&
                     LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && !LevelManager.Instance.JoyStickController.IsVisible &&
                     LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.None;
        }
    }

    /// <summary>
    /// The branches are tried in priority order: hide attack, drop from a hang, landing from the
    /// air, walking into a dog, then contact during a jump or dash. Only the first match runs.
    /// </summary>
    public void CheckForEnemyHit(Collider2D other) {
        var currentEnemy = other.GetComponentInParent<EnemyPatrol>();

        // The HideAttack trigger is reset before it is set so a stale pending trigger cannot fire
        // twice. hideAttackAnimationPlaying then stops repeated contacts from restarting the
        // attack.
        if (playerInHideAttack && isEnemyStabbed && !IsPlayerHidden && !hideAttackAnimationPlaying && !currentEnemy.isEnemyDied && weaponType != WeaponType.ShoeKnife) {
            animator.ResetTrigger("HideAttack");
            animator.SetTrigger("HideAttack");
            hideAttackAnimationPlaying = true;
        }
        else if(FallingFromHang && isEnemyStabbed && !ClimbingUp && IsPlayerAccessible) {
            // From a hang, a punch tweens onto the enemy in 0.2 s and then runs
            // TriggerPunchAnimationfromHang. Otherwise a climb-down animation chosen by weapon
            // plays while the player tweens over with no callback.
            if (playerPunchedEnemy) {
                FallingFromHang = false;
                GoToPosition(other.GetComponentInParent<EnemyPatrol>().transform.position, TriggerPunchAnimationfromHang, 0.2f);
            }
            else {
                if (weaponType == WeaponType.ShoeKnife) {
                    animator.SetTrigger("HangToClimbDownWithShoe");
                }
                else {
                    animator.SetTrigger("HangToClimbDownAndStab");
                }
                GoToPosition(other.GetComponentInParent<EnemyPatrol>().transform.position, null, 0.2f);
            }
        }
        else if (fallingFromAir && isEnemyStabbed) {
            // Landing from the air onto a stab target plays the weapon's attack. Clearing
            // fallingFromAir lets it fire only once per fall; onDashEnd sets it again.
            if (weaponType == WeaponType.ShoeKnife) {
                animator.SetTrigger("ShoeKnifeAttack");
            }
            else {
                animator.SetTrigger("MidAirKnifeThrowAttack");
                animator.SetFloat("MidAirKnifeAttackState", 2f);
            }
            fallingFromAir = false;
        }
        else if(!isDashing && !IsJumping && CanPlayerMoveUsingJoystick() && currentEnemy != null && !currentEnemy.isEnemyDied) {
            if (currentEnemy.propertiesComponent.currentEnemyType == EnemyType.kDogs || currentEnemy.propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
                if (currentEnemy.inAttack) {
                    currentEnemy.MoveToDogAttackState();
                }
            }
        }
        else if (isJumping || isDashing) {
            // enemyHitAnimationOnlyOnce lets one contact count per jump or dash. It is cleared at
            // once so later overlap frames do nothing, and the death path also resets it.
            if (enemyHitAnimationOnlyOnce) {
                enemyHitAnimationOnlyOnce = false;
                if (currentEnemy != null && !currentEnemy.isEnemyDied) {
                    // Against dogs, the player stops and the jump ends. An ordinary dog hit while
                    // dashing with shoe-knife ammo is kicked; every other case puts the dog into
                    // its jump state with the punch damage value.
                    if(currentEnemy.propertiesComponent.currentEnemyType == EnemyType.kDogs || currentEnemy.propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
                        rigidBody.velocity = Vector2.zero;
                        callJumpEnd();
                        if (weaponType == WeaponType.ShoeKnife && CheckForAvailableAmmo(true, selectedWeapon) && isDashing && currentEnemy.propertiesComponent.currentEnemyType != EnemyType.kRobotDogs) {
                            currentEnemy.KickEnemyWithShoeKnife();
                        }
                        else {
                            currentEnemy.MoveToDogJumpState(GameManager.Instance.skDataHolder.masterValues.enemyPunchDamage);
                        }
                    }
                    else if (weaponType == WeaponType.ShoeKnife && CheckForAvailableAmmo(true, selectedWeapon)) {
                        usedWeapon = "o61";
                        currentEnemy.KickEnemyWithShoeKnife();
                        UpdateAmmoCount(1, "o61");
                        rigidBody.velocity = Vector2.zero;
                        transform.position = new Vector3(currentEnemy.transform.position.x, transform.position.y, transform.position.z);
                    }
                    else {
                        // A bare attack is recorded as "o59". Enemies that are already down are
                        // skipped.
                        usedWeapon = "o59";
                        if (!currentEnemy.IsEnemyFallDown) {
                            if (timeManager.IsPaused) {
                                TriggerEnemyShoot();
                            }
                            if (playerPunchedEnemy) {
                                IsJumping = false;
                                animator.SetTrigger ("JumpAttackWithoutShoeKnife");
                                animator.SetFloat ("JumpAttackState", 1f);
                                currentEnemy.FallDown(0);
                                isInMeleeAttack = true;
                                // Flipping only when both face the same way guarantees the player
                                // ends up facing opposite to the enemy.
                                if ((currentEnemy.IsFacingRight && IsFacingRight) || (!currentEnemy.IsFacingRight && !IsFacingRight)) {
                                    IsFacingRight = !currentEnemy.IsFacingRight;
                                }
                                // The offset is 1, or -2 for the four normal types, and is applied
                                // behind the player's facing. For example, with a normal enemy at
                                // x 10 and the player facing right, the player lands at 10 - (-2)
                                // = 12; any other type puts it at 9.
                                float adjustableFactor = 1f;
                                if (currentEnemy.propertiesComponent.currentEnemyType == EnemyType.kNormal1 || currentEnemy.propertiesComponent.currentEnemyType == EnemyType.kNormal2 || currentEnemy.propertiesComponent.currentEnemyType == EnemyType.kNormal3 || currentEnemy.propertiesComponent.currentEnemyType == EnemyType.kNormal4) {
                                    adjustableFactor -= 3f;
                                }
                                transform.position = new Vector3(currentEnemy.transform.position.x + (!IsFacingRight ? adjustableFactor : -adjustableFactor), transform.position.y, transform.position.z);
                                enemyToBeStabbed = currentEnemy;
                                rigidBody.velocity = Vector2.zero;
                                // Raises the player's mesh one sorting step above its previous
                                // order, so it draws over the enemy during the jump attack.
                                GetComponentInChildren<MeshRenderer>().sortingOrder += 1;
                            }
                            else {
                                currentEnemy.FallDown(GameManager.Instance.skDataHolder.masterValues.enemyPunchDamage);
                                rigidBody.velocity = Vector2.zero;
                            }
                        }
                    }
                    // Contact during a dash ends the dash once the hit has been handled.
                    if (isDashing) { onDashEnd(); }
                }
            }
        }
    }

    /// <summary>
    /// Sets fallingFromAir so a stab contact right after the dash takes the air-attack branch. A
    /// clinging or hanging player plays HangToLanding instead. Otherwise all jump state is cleared
    /// and the queued JumpAnticipation and Dash triggers are reset so they don't fire after idle.
    /// </summary>
    void onDashEnd() {
        disablePlayerObstacleCollider();
        if (IsPlayerFallDown) {
            IsPlayerFallDown = false;
        }
        fallingFromAir = true;
        if (InClingEffect || FallingFromHang) {
            animator.SetTrigger ("HangToLanding");
            InClingEffect = false;
            FallingFromHang = false;
        }
        else {
            isDashing = false;
            IsJumping = false;
            jumpFinalPosition = Vector2.zero;
            jumpStartPosition = Vector2.zero;
            jumpVector = null;
            animator.ResetTrigger ("JumpAnticipation");
            animator.ResetTrigger ("Dash");
            SetIdleState ();
        }
    }

    /// <summary>
    /// Tweens the whole position, z included (EndHacking relies on this), over timeDuration, which
    /// defaults to 0.5 s. When the tween starts, the player becomes inaccessible and turns toward
    /// the target, unless in melee, hidden or playing a replay. On completion, accessibility is
    /// restored 0.5 s later through Invoke, and then the callback runs.
    /// </summary>
    public void GoToPosition(Vector3 target, Callback OnTargetReached, float timeDuration = 0.5f) {
        GoTweenConfig config = new GoTweenConfig();
        config.position(target);

        config.onBegin(tween => {
            IsPlayerAccessible = false;
            if (!isInMeleeAttack && !IsPlayerHidden && !GameManager.Instance.replayManager.playReplay) {
                CheckAndFlip(target.x - transform.position.x);
            }
        });

        config.onUpdate(tween => {
        });

        config.onComplete((tween) => {
            Invoke("makePlayerAccesssible", .5f);
            if (OnTargetReached != null) { OnTargetReached(); }
        });
        playerTween = Go.to(transform, timeDuration, config);
    }

    /// <summary>
    /// Accessibility stays off while a safe is being collected.
    /// </summary>
    void makePlayerAccesssible() {
        if (!playerCollectingSafe) {
            IsPlayerAccessible = true;
        }
    }

    void stopPlayerTween() {
        if(playerTween != null) {
            playerTween.destroy();
            playerTween = null;
        }
    }

    // MARK: Player Mechanics
    public bool IsInLadder {
        get { return isInLadder; }
        set {
            if (isInLadder == value) { return; }
            isInLadder = value;
            if (!isInLadder) {
                currentLadderStop = null;
            }
            if (isInLadder && IsPlayerMovingUsingJoystick()) {
                UpdatePlayerReplayData(TouchState.Began, playerPosInLadder, PlayerData.ActionType.Movement, PlayerData.MovementType.None, movementDirection);
            }
            animator.SetBool("Climbing", isInLadder);
            rigidBody.gravityScale = value ? 0f : 12f;
        }
    }

    /// <summary>
    /// Stops the sneak walk and all motion, leaves idle, and plays the lift pose.
    /// </summary>
    public void TriggerLiftPose() {
        StopSneakWalk();
        SetVelocityZero();
        isInIdleState = false;
        animator.SetTrigger("LiftPose");
    }

    //start hack
    public void StartHacking() {
        isInIdleState = false;
        isHackStarted = true;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_tap_computer");
        LevelManager.Instance.inputController.IsEnabled = false;
        animator.SetBool("Hacking", true);
    }

    //end hack
    public void EndHacking(float zValue) {
        animator.SetBool("Hacking", false);
        isInIdleState = true;
        isPlayerHacking = false;
        LevelManager.Instance.inputController.IsEnabled = true;
        isHackStarted = false;
        GoToPosition(new Vector3(transform.position.x, transform.position.y, zValue), HackCompleted);
        
    }

    /// <summary>
    /// Acts only when a computer is set: records its time slot, forgets it, and has timeManager
    /// turn off the level's hack effect one second later, tied to this game object.
    /// </summary>
    void HackCompleted() {
        if(currentHackingComputer != null) {
            currentHackingComputer.RecordTimeSlotAfterHackCompletion();
            currentHackingComputer = null;
            isPlayerHacking = false;
            timeManager.AddTimer(1f, LevelManager.Instance.DisableComputerHackEffect, gameObject);
        }
    }

    /// <summary>
    /// Triggers the pose only when base layer 0 is not already playing it, so repeated calls don't
    /// queue the animation again.
    /// </summary>
    public void TriggerStealthAttackPose() {
        StopSneakWalk();
        if(!animator.GetCurrentAnimatorStateInfo(0).IsName("StealthAttackPose")) {
            animator.SetTrigger("StealthAttackPose");
        }
    }

    /// <summary>
    /// stabID 1 is a positioned melee stab and 2 is a cinematic stealth kill. Any other value only
    /// stores the target and the "o59" weapon id.
    /// </summary>
    public void StabEnemy(EnemyPatrol enemy, int stabID) {
        enemyToBeStabbed = enemy;
        usedWeapon = "o59";
        if (stabID == 1) {
            isInMeleeAttack = true;
            // The stand-off distance is a quarter of the enemy collider's height, plus 3 for the
            // normal types. For example, a height of 8 gives 2, or 5 for a normal enemy.
            float adjustableFactor;
            if(enemy.propertiesComponent.currentEnemyType == EnemyType.kNormal1 || enemy.propertiesComponent.currentEnemyType == EnemyType.kNormal2 ||enemy.propertiesComponent.currentEnemyType == EnemyType.kNormal3 || enemy.propertiesComponent.currentEnemyType == EnemyType.kNormal4) {
                adjustableFactor = (enemy.boxCollider.bounds.size.y / 4) + 3f;
            }
            else {
                adjustableFactor = enemy.boxCollider.bounds.size.y / 4;
            }
            Vector3 enemyStabPosition;
            // When paused, the pause ends, the player faces the enemy and always tweens in
            // (StabJump 1), then returns early without recording a replay entry.
            if (isPaused) {
                EndPauseState(true);
                if ((enemy.IsFacingRight && IsFacingRight) || (!enemy.IsFacingRight && !IsFacingRight)) {
                    IsFacingRight = !enemy.IsFacingRight;
                }
                Animator.SetTrigger("StabAfterJump");
                Animator.SetFloat("StabJump", 1f);
                // The stab spot sits in front of the player's facing. For example, an enemy at x
                // 10 with a factor of 5 and the player facing right gives 15.
                enemyStabPosition = new Vector3(enemy.transform.position.x + (!IsFacingRight ? -adjustableFactor : adjustableFactor),enemy.transform.position.y, enemy.transform.position.z);
                GoToPosition(enemyStabPosition, null);
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_flesh", false, 0.7f, false, 1f);
                return;
            }
            else {
                // Drops any cling or hang state so the stab starts from normal physics, freezing
                // rotation only.
                if (InClingEffect) {
                    InClingEffect = false;
                    canFallFromBalcony = false;
                    FallingFromHang = false;
                    isClinging = false;
                    isHanging = false;
                    rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
                }
                if ((enemy.IsFacingRight && IsFacingRight) || (!enemy.IsFacingRight && !IsFacingRight)) {
                    IsFacingRight = !enemy.IsFacingRight;
                }
                enemyStabPosition = new Vector3(enemy.transform.position.x + (!IsFacingRight ? -adjustableFactor : adjustableFactor), enemy.transform.position.y, enemy.transform.position.z);
                // Vincentius types always tween in. Other enemies are stabbed in place (StabJump
                // 0) when the player is within 2 units of the spot, and tweened to otherwise. For
                // example, a player at 13.5 with the spot at 15 is 1.5 away, so the stab plays in
                // place.
                float diffFactor = transform.position.x - enemyStabPosition.x;
                isInIdleState = false;
                if (enemy.propertiesComponent.currentEnemyType == EnemyType.kVincentius || enemy.propertiesComponent.currentEnemyType == EnemyType.kVincentius2) {
                    if ((enemy.IsFacingRight && IsFacingRight) || (!enemy.IsFacingRight && !IsFacingRight)) {
                        IsFacingRight = !enemy.IsFacingRight;
                    }
                    animator.SetTrigger("StabAfterJump");
                    animator.SetFloat("StabJump", 1f);
                    GoToPosition(enemyStabPosition, null);
                    SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_flesh", false, 0.7f, false, 1f);
                }
                else {
                    if (Mathf.Abs(diffFactor) < 2f) {
                        animator.SetTrigger("StabAfterJump");
                        animator.SetFloat("StabJump", 0f);
                        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_flesh", false, 0.7f, false, 1f);
                    }
                    else {
                        if ((enemy.IsFacingRight && IsFacingRight) || (!enemy.IsFacingRight && !IsFacingRight)) {
                            IsFacingRight = !enemy.IsFacingRight;
                        }
                        animator.SetTrigger("StabAfterJump");
                        animator.SetFloat("StabJump", 1f);
                        GoToPosition(enemyStabPosition, null);
                        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_flesh", false, 0.7f, false, 1f);
                    }
                }
            }
            UpdatePlayerReplayData(TouchState.None, transform.position, PlayerData.ActionType.Attack, PlayerData.MovementType.MeleeStab, movementDirection, enemy.id);
        }
        else if (stabID == 2) {
            enemyToBeStabbed = enemy;
            StopSneakWalk();
            isInIdleState = false;
            // While recording, the cinematic index is a random int from 3 to 5 (the int
            // Random.Range excludes its max) and is stored in the replay entry below. During
            // replay, the current cinematicEffectIndex is used.
            if (!GameManager.Instance.replayManager.playReplay) {
                cinematicEffectIndex = UnityEngine.Random.Range(3, 6);// For no jump stealth kills
            }
            SetCinematicEffect(enemy);
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_kill");
            UpdatePlayerReplayData(TouchState.None, transform.position, PlayerData.ActionType.Attack, PlayerData.MovementType.Stealth, movementDirection, enemy.id, cinematicEffectIndex);
        }
    }
    public void HackObject (GameObject detectedObject)
    {
        // Acts only on objects carrying a CCCameraHolder, running the AR hack on the camera
        // controller that holder targets.
        if (detectedObject != null && detectedObject.GetComponent<CCCameraHolder>()) {
            detectedObject.GetComponent<CCCameraHolder>().targetCameraController.GetComponent<CCCameraController>().PerformArHack();
        }
    }

    void SetCinematicEffect(EnemyPatrol enemy) {
        // For normal types, index 3 maps to First, 4 to Second, and anything else to Third.
        // Vincentius types and Bartolo types get their own triggers, and every other type gets
        // First.
        if (enemy.propertiesComponent.currentEnemyType == EnemyType.kNormal1 || enemy.propertiesComponent.currentEnemyType == EnemyType.kNormal2 || enemy.propertiesComponent.currentEnemyType == EnemyType.kNormal3 || enemy.propertiesComponent.currentEnemyType == EnemyType.kNormal4) {
            switch (cinematicEffectIndex) {
            case 3: {
                    Animator.SetTrigger("FirstCinematicEffect");
                    break;
                }
            case 4: {
                    Animator.SetTrigger("SecondCinematicEffect");
                    break;
                }
            case 5: {
                    Animator.SetTrigger("ThirdCinematicEffect");
                    break;
                }
            case 6: {
                    Animator.SetTrigger ("ThirdCinematicEffect");
                    break;
                }
            default: {
                    Animator.SetTrigger ("ThirdCinematicEffect");
                    break;
                }
            }
        }
        else if (enemy.propertiesComponent.currentEnemyType == EnemyType.kVincentius || enemy.propertiesComponent.currentEnemyType == EnemyType.kVincentius2) {
            Animator.SetTrigger("VincentCinematicEffect");
        }
        else if (enemy.propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || enemy.propertiesComponent.currentEnemyType == EnemyType.kBartolo2) {
            Animator.SetTrigger("BazookaCinematicEffect");
        }
        else {
            Animator.SetTrigger("FirstCinematicEffect");
        }
    }

    /// <summary>
    /// Turns the unsigned angle from Vector3.Angle (0 to 180) into 0 to 360 using the z sign of the
    /// cross product. For example, a = (1,0,0) and b = (0,-1,0) give 90, a cross z of -1, so -90,
    /// which maps to 270. Equal vectors give 0, because Mathf.Sign(0) is 1.
    /// </summary>
    float CalculateAngleIn360(Vector3 a, Vector3 b) {
        float angle = Vector3.Angle(a, b);// calculate angle
        float sign = Mathf.Sign(Vector3.Dot(Vector3.forward, Vector3.Cross(a, b)));// calculate whether the vector is left or  right    
        float finalAngle = angle * sign;// final angle
        float positiveAngleFrom0 = (finalAngle + 360) % 360;// map the vector from 0 to 360        
        return positiveAngleFrom0;
    }
    public bool IsOnStaircases
    {
        get
        {
            return isOnStaircases;
        }
        set
        {
            // There is no change check. Entering the stairs stops velocity only mid-jump and
            // switches gravity off; leaving restores the scale of 12.
            isOnStaircases = value;
            if (isOnStaircases)
            {
                if (isJumping)
                {
                    rigidBody.velocity = Vector2.zero;
                }
                rigidBody.gravityScale = 0;
            }
            else
            {
                rigidBody.gravityScale = 12;
            }
        }
    }

    // MARK: Player animation
    public void SetJumpEndTrigger() {
        jumpEndAnimationOnlyOnce = false;
        animator.SetTrigger ("JumpEnd");
        // JumpEndState is 1 after a kick, 2 for jumps spanning more than 30 units, and 0
        // otherwise. The kick is checked first, so it wins over distance.
        if (playerKickedEnemy)
        {
            animator.SetFloat("JumpEndState", 1f);
        }
        else if (Vector2.Distance(jumpStartPosition, jumpFinalPosition) > 30f)
        {
            animator.SetFloat("JumpEndState", 2f);
        }
        else
        {
            animator.SetFloat("JumpEndState", 0f);
        }
        isForceFullJump = true;
        IsJumping = false;
        if (callToSetJumpStateCompletion != null) {
            callToSetJumpStateCompletion();
        }
    }

    #region targetMissedTextPopUp
    public void EnableTargetMissedTextPopUp()
    {
        TargetMissedTextPopUp.SetActive(true);
        // The popup's x scale takes the sign of the player's, 1 or -1 (Mathf.Sign treats 0 as
        // positive). It hides itself after 0.5 s.
        float tempXValue = Mathf.Sign(transform.localScale.x);
        TargetMissedTextPopUp.transform.localScale = new Vector3(tempXValue*1, 1, 1);
        Invoke("DisableTargetMissedTextPopUp", 0.5f);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_gunshot_target_miss");
    }

    public void DisableTargetMissedTextPopUp()
    {
        TargetMissedTextPopUp.SetActive(false);
    }
    #endregion

    // MARK: Player falldown
    public void FallDown(EnemyPatrol enemy, Vector3 endPosition, int damage = 0) {
        // During replay, a running tween is destroyed and accessibility restored at once, so the
        // knockdown isn't pulled along by movement.
        if (GameManager.Instance.replayManager.playReplay && playerTween != null) {
            playerTween.destroy();
            makePlayerAccesssible();
        }
        IsPlayerFallDown = true;
        isInIdleState = false;
        enemyKicked = enemy;
        gameObject.GetComponent<Trajectory>().DestroyTrajectory();
        animator.SetFloat("Speed", 0f);
        animator.SetTrigger("FallDown");
        animator.SetBool("Sneakwalk", false);
        DisablePlayerTurnIndicator();
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_body_hit_floor");
        // Moves the health background beside the body at the collider's top. It is offset by the
        // collider height: to the right when facing left, to the left when facing right. StoodBack
        // restores its local position.
        HealthPointsBg.transform.position = new Vector3(transform.position.x + (PlayerBoxCollider.bounds.size.y*(!IsFacingRight ? 1 : -1)), PlayerBoxCollider.bounds.max.y, transform.position.z);
        if (damage > 0)
        {
            CheckAndDie(damage, enemy.id);
        }
        // The landing spot is endPosition shifted one collider height away from the enemy. A
        // 0.5-unit downward cast that finds no Ground starts a balcony fall with the collider off.
        // The player is moved to the spot only if a 1-unit upward cast from it hits Ground. The
        // collider is re-enabled after 0.25 s either way.
        if (!IsOnStaircases) {
            bool facingRight = enemy.transform.position.x < transform.position.x;
            Vector3 playerFinalPos = endPosition + new Vector3(PlayerBoxCollider.bounds.size.y * (!facingRight ? -1f : 1f), 0f, 0f);
            Vector3 targetEndPosition = playerFinalPos + new Vector3(0, -0.5f, 0);
            RaycastHit2D hit = Physics2D.Linecast(playerFinalPos, targetEndPosition, 1 << LayerMask.NameToLayer("Ground"));
            if (hit.collider == null){//player has no ground to land on,make him fall down
                if (!IsOnStaircases) {
                    canFallFromBalcony = true;
                    PlayerCollider.enabled = false;
                }
            }
            targetEndPosition = playerFinalPos + new Vector3(0, 1f, 0);
            hit = Physics2D.Linecast(playerFinalPos, targetEndPosition, 1 << LayerMask.NameToLayer("Ground"));
            if (hit.collider != null) {
                transform.position = playerFinalPos;
            }
        }
        Invoke("EnableCapsuleCollider", .25f);
    }

    public void EnableCapsuleCollider() {
        PlayerCollider.enabled = true;
    }

    public void GetUpWithDelay() {
        Invoke("GetUp", 1f);
    }

    /// <summary>
    /// Runs one second after GetUpWithDelay and does nothing if the player has already recovered.
    /// </summary>
    void GetUp() {
        if (IsPlayerFallDown) {
            animator.SetTrigger("GetUp");
        }
    }

    /// <summary>
    /// Ends the knockdown: resets the pending GetUp trigger, returns to idle with input and the
    /// turn indicator on, notifies the kicking enemy, and restores the health bar's local position.
    /// </summary>
    public void StoodBack() {
        animator.ResetTrigger("GetUp");
        IsPlayerFallDown = false;
        SetIdleState();
        EnablePlayerTurnIndicator();
        LevelManager.Instance.inputController.IsEnabled = true;
        if (enemyKicked != null) { enemyKicked.MeleeKickFinished(); }
        HealthPointsBg.transform.localPosition = healthBarPosition;
    }

    public bool isPlayerEnabled() {
        // Returns true only when all four conditions are false: not IsActive, not active in the
        // hierarchy, not in an elevator, and not hidden.
        if (IsActive||gameObject.activeInHierarchy || playerInsiderElevator||IsPlayerHidden == true)
        {
            return false;
        }
        else
        {
            return true;
        }

    }
}
