/*
 * Handles the player's combat-mode switch, hiding behind cover, hanging or clinging on ledges,
 * knife stabs and throws, and health pickups. Most actions set animator triggers and then move the
 * player through chained GoToPosition calls, where each step's callback starts the next one. The
 * cling methods share a set of flags (InClingEffect, FallingFromHang, isHanging, isClinging,
 * ClimbingUp) that later steps read and reset. Stab actions pause timeManager and store their
 * target in enemyToBeStabbed; StabbedEnemyWithKnife later resumes time, kills that target and
 * clears the flags. Most actions also write replay entries, and those writes are skipped while a
 * replay is playing back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerControl : MonoBehaviour
{
    public bool IsPlayerInCombatMode
    {
        // The entry steps (weapon panel, detected text, combat music) run only on a switch from
        // false to true, because inCombatMode is read before it is assigned. Setting true again
        // repeats only the OnEnterCombatMode call. Every set to false runs the exit steps, even
        // when the player is already out of combat.
        get => inCombatMode; set
        {
            if (!inCombatMode)
            {
                if (value)
                {
                    LevelManager.Instance.mainDriver.EnableOrDisableWeaponSelectionPanel(true);
                    LevelManager.Instance.mainDriver.ShowPlayerDetectedText();
                    SoundManager.Instance.PlayMusic(AudioSources.Instance.audioSources[7], "sfx_music_combat");
                    SoundManager.Instance.Stop("sfx_sneakwalk");
                    SoundManager.Instance.Stop("sfx_music_exploration");
                }
            }
            // This assignment has to come after the transition check above. If it ran first, that
            // check could never see the false-to-true switch.
            inCombatMode = value;
            // Entering combat marks the player as detected for the rest of the level.
            if (value)
                isPlayerDetectedAtleaseOnce = true;

            if (!inCombatMode)
            {
                isPlayerTargeted = false;
                // The pause state is ended here only when no shot, lasso or melee attack is still
                // running, so an action that is in progress keeps its paused pose.
                if (isPaused && !isShooting && !InLassoAttack && !isInMeleeAttack)
                {
                    EndPauseState(false, selectedWeapon);
                }
                // If a tutorial is showing, time stays paused when combat ends.
                if (timeManager.IsPaused && !LevelManager.Instance.tutorialController.isTutorialShowing)
                {
                    timeManager.Resume();
                }
                DisablePlayerTurnIndicator();
                LevelManager.Instance.mainDriver.DisableRedAlertAndDetectedText();
                LevelManager.Instance.enemyController.canPlayTargetSound = true;
            }

            if (inCombatMode)
            {
                OnEnterCombatMode?.Invoke();
                ExitCufflinkMineMode();
            }
            else
            {
                // While a melee attack is running, the turn indicator and the OnExitCombatMode
                // event are skipped here. Music still switches back to exploration.
                if (!isInMeleeAttack)
                {
                    DisablePlayerTurnIndicator();
                    OnExitCombatMode?.Invoke();
                }
                pauseCamPosition = null;
                SoundManager.Instance.Stop("sfx_music_combat");
                SoundManager.Instance.PlayMusic(AudioSources.Instance.audioSources[0], "sfx_music_exploration");
            }
        }
    }

    //This function is used when enemies shots player in an midair animation while player is performing  melee attack
    public void DisbaleGameIconsInMeleeAttack()
    {
        // Raises OnEnterCombatMode without changing inCombatMode or any of the combat UI and
        // music.
        OnEnterCombatMode?.Invoke();
    }

    private void ShowTutorial(string location)
    {
        // Only runs for a tutorial step that is not yet completed. If an enemy is targeted,
        // DisableHandsWithDelay(false) is called on it before the step is shown.
        if (!LevelManager.Instance.tutorialController.IsTutorialStepCompleted(location))
        {
            if (TargtedEnemy != null)
            {
                TargtedEnemy.GetComponent<EnemyPatrol>().DisableHandsWithDelay(false);
            }

            LevelManager.Instance.tutorialController.ShowTutorialStep(location, ViewType.Dailouge);
        }
    }

    public void SetARGlassesTrigger()
    {
        // Clearing isInIdleState means the next SetIdleState call is not dropped by its repeat
        // guard.
        isInIdleState = false;
        ExitCufflinkMineMode();
        animator.SetTrigger("ARGlassesEffect");
    }

    public void SetHideState(bool start, Vector3 endPosition)
    {
        hideEndTriggered = false;
        animator.SetTrigger("HideStart");
        // The hide offsets scale with the height of the hiding spot's BoxCollider2D. For example,
        // a height of 2 puts hidePosition 2.4 units above the player when starting, and 2 units
        // above when ending.
        float playerSize = playerHiderInstance.eventSource.GetComponent<BoxCollider2D>().bounds.size.y;
        // start picks the HideStartState blend and the z depth of hideEndPosition. TriggerHideEnd
        // later compares that z with playerZvalue to choose the HideEndState blend.
        if (start)
        {
            animator.SetFloat("HideStartState", 0.0f);
            hideEndPosition = new Vector3(endPosition.x, this.transform.position.y, 20f);
            hidePosition = this.transform.position + new Vector3(0, 1.2f * playerSize, 0);
        }
        else
        {
            animator.SetFloat("HideStartState", 1.0f);
            hideEndPosition = new Vector3(endPosition.x, this.transform.position.y, -4.5f + 16f);
            hidePosition = this.transform.position + new Vector3(0, 1f * playerSize, 0);
        }
        isInIdleState = false;
        StopSneakWalk();
        // movingInHide stays true until MakeHideFlagFalse clears it, either right away or 0.3 s
        // later from HideCompleted.
        movingInHide = true;
    }

    public void HideCompleted()
    {
        // The hider updates IsPlayerHidden first, so the check below sees the state after the hide
        // move.
        playerHiderInstance.HandlePlayerStateChange();
        if (!IsPlayerHidden)
        {
            SetIdleState();
            // Invoke finds the method by its name string, so renaming MakeHideFlagFalse would
            // silently stop the flag from being cleared.
            Invoke("MakeHideFlagFalse", 0.3f);
        }
        else
        {
            MakeHideFlagFalse();
        }
    }

    private void MakeHideFlagFalse()
    {
        movingInHide = false;
        // If the joystick is still held as the player leaves hiding, a movement Began entry is
        // recorded, so the replay resumes walking from this point.
        if (IsPlayerMovingUsingJoystick() && !IsPlayerHidden)
        {
            UpdatePlayerReplayData(TouchState.Began, transform.position, PlayerData.ActionType.Movement, PlayerData.MovementType.None, movementDirection, 0);
        }
    }

    public void SetIdleState()
    {
        // Many actions set isInIdleState to false before they start, and that is what lets this
        // method run again afterwards.
        if (isInIdleState) //Removing multiple calls
            return;

        // During replay playback the Speed parameter is zeroed, so the idle transition is not
        // blended with a walk.
        if(GameManager.Instance.replayManager.playReplay)
        {
            animator.SetFloat("Speed", 0.0f);                
        }
        isInIdleState = true;
        inBulletImpact = false;
        playerPunchedEnemy = false;
        // The pending GoToIdle trigger is reset before it is set again, so only one idle
        // transition is queued.
        animator.ResetTrigger("GoToIdle");
        animator.SetTrigger("GoToIdle");
        switch (UnityEngine.Random.Range(1, 2))
        {
            case 1: animator.SetFloat("IdleState", 0.0f); break;
            case 2: animator.SetFloat("IdleState", 1.0f); break;
            default: animator.SetFloat("IdleState", 0.0f); break;
        }
    }

    public void SetSitAnimation()
    {
        animator.SetTrigger("SitAnim");
    }

    public void MovePlayerToHangingOrClingingEffect(Vector3 hangPosition, Vector3 endPosition, bool clinging, bool flip)
    {
        // The call is ignored while already clinging or climbing up, but input is enabled again at
        // the end either way.
        if (!InClingEffect && !ClimbingUp)
        {
            climbUpPosition = endPosition;
            // Catching a ledge while knocked down ends the kick: the fall-down and balcony-fall
            // flags are cleared and enemyKicked is told the kick has finished.
            if (IsPlayerFallDown)
            {
                IsPlayerFallDown = false;
                canFallFromBalcony = false;
                enemyKicked.MeleeKickFinished();
            }
            // The blend value is 1 for hanging and 0 for clinging. SetHangTrigger and the animator
            // floats below use the same convention.
            float clingOrHangState = 1.0f;
            isHanging = true;
            isClinging = false;
            canFlipInHang = flip;
            if (clinging)
            {
                clingOrHangState = 0.0f;
                isHanging = false;
                isClinging = true;
            }
            InClingEffect = true;

            if (isFallingFromMidAirShoot)
            {
                isFallingFromMidAirShoot = false;
            }
            if (isFallingFromMidAirAttack)
            {
                isFallingFromMidAirAttack = false;
            }

            // An airborne player moves straight to hangPosition in 0.3 s. A grounded player first
            // slides horizontally, then MoveVerticallyToHang lifts them. Both paths end in
            // SetHangTrigger.
            if (IsJumping || isDashing || fallingFromAirAfterPause)
            {
                animator.SetTrigger("JumpToHang");
                animator.SetFloat("JumpToClingOrHang", clingOrHangState);
                SetClingOrHangEffectVariablesInJumping();
                hangOrClingPosition = hangPosition;
                GoToPosition(hangPosition, SetHangTrigger, 0.3f);
                IsFacingRight = canFlipInHang;
            }
            else
            {
                animator.SetTrigger("IdleToHangOrCling");
                animator.SetFloat("IdleToHangOrClingState", clingOrHangState);
                hangOrClingPosition = hangPosition;
                Vector3 endPos = new Vector3(hangOrClingPosition.x, this.transform.position.y, this.transform.position.z);
                GoToPosition(endPos, MoveVerticallyToHang, 0.25f);
                // Freezing X and Y keeps gravity and collisions from moving the body while it is
                // placed on the ledge. ClimbPlayerUp and ClimbPlayerDown later release this back
                // to rotation-only.
                rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX|RigidbodyConstraints2D.FreezePositionY;
            }
            fallingFromAirAfterPause = false;
            isInIdleState = false;
            // Clearing FallingFromHang here is what lets OnMovingInClingingEffect accept climb
            // input once the player is on the ledge.
            FallingFromHang = false; //corrected jump to hang state
        }
        LevelManager.Instance.inputController.IsEnabled = true;
    }

    private void MoveVerticallyToHang()
    {
        // Facing is applied only now, after the horizontal slide, using the flip value stored by
        // MovePlayerToHangingOrClingingEffect.
        IsFacingRight = canFlipInHang;        
        // Only the y value comes from hangOrClingPosition, because the horizontal step has already
        // lined up x.
        Vector3 endPos = new Vector3(transform.position.x, hangOrClingPosition.y, transform.position.z);
        GoToPosition(endPos, SetHangTrigger, 0.25f);        
    }

    private void SetHangTrigger()  {
        animator.SetTrigger("Hang");
        float clingOrHangState = 1.0f;
        if (isClinging)
        {
            clingOrHangState = 0.0f;
        }
        // Uses isClinging rather than a parameter, so it relies on
        // MovePlayerToHangingOrClingingEffect having set the flags first.
        animator.SetFloat("ClingOrHangPose", clingOrHangState);
    }

    private void SetClingOrHangEffectVariablesInJumping()
    {
        disablePlayerObstacleCollider();
        rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;
        if (IsJumping)
        {
            IsJumping = false;
            OnJumpEnd?.Invoke();
            // jumpEndAnimationOnlyOnce gates the reset of the JumpAnticipation and JumpStart
            // triggers. The reset happens only while that flag is true, and then the flag is
            // cleared.
            if (jumpEndAnimationOnlyOnce)
            {
                jumpEndAnimationOnlyOnce = false;
                animator.ResetTrigger("JumpAnticipation");
                animator.ResetTrigger("JumpStart");
            }
        }
        // A dash that ends on a ledge also clears the stored jump vector and the jump start and
        // end points.
        if (isDashing)
        {
            isDashing = false;
            IsJumping = false;
            jumpVector = null;
            jumpFinalPosition = Vector2.zero;
            jumpStartPosition = Vector2.zero;
        }
    }

    private void OnMovingInClingingEffect(Vector2 moveDirection, TouchState touchState, Vector2 deltaPos, JoyStickDirection direction)
    {
        if (InClingEffect & !FallingFromHang)
        {
            Vector2 move = Vector2.zero;
            Vector3 playerPosition = Vector3.zero;
            // Direction is relative to facing. Up, or the direction the player faces, climbs up;
            // Down, or the opposite direction, drops. For example, when facing right, Right climbs
            // up and Left drops. Any other direction is ignored.
            if ((direction == JoyStickDirection.Up || (IsFacingRight && direction == JoyStickDirection.Right) || (!IsFacingRight && direction == JoyStickDirection.Left)) && !FallingFromHang)
            {
                ClimbPlayerUp();
            }
            else if ((direction == JoyStickDirection.Down || (!IsFacingRight && direction == JoyStickDirection.Right) || (IsFacingRight && direction == JoyStickDirection.Left)) && !FallingFromHang)
            {
                ClimbPlayerDown();
            }
        }
    }
    private void ClimbPlayerUp()
    {
        InClingEffect = false;
        // FallingFromHang is set at once, so further joystick input is ignored while the climb
        // runs.
        FallingFromHang = true;

        if(isHanging)
        {
            animator.SetTrigger("ClimbUp");
        }else if(isClinging)
        {
            animator.SetTrigger("ClingToClimbUp");
        }

        ClimbingUp = true;
        // The climb first rises to the stored ledge height at the current x. MoveHorizontal then
        // steps onto the ledge, and MakeClingEffectFlagFalse finishes the climb.
        Vector3 climbUpToPos = new Vector3(transform.position.x, climbUpPosition.y, transform.position.z);

        GoToPosition(climbUpToPos, MoveHorizontal, .2f);


        rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
        TriggerEnemyShoot();
        HandlePlayersTurnCompletion();
        // Two replay entries are written: a Began with no movement, then a Touching ClimbUp with
        // direction (0,1).
        UpdateReplayDataForCling(climbUpToPos, PlayerData.MovementType.None, PlayerData.MovementType.ClimbUp, TouchState.Began, TouchState.Touching, Vector2.zero, new Vector2(0, 1));
    }

    private void UpdateReplayDataForCling(Vector3 position, PlayerData.MovementType type1, PlayerData.MovementType type2, TouchState touchState1, TouchState touchState2, Vector2 direction1, Vector2 direction2)
    {
        // Both entries are written only while recording, so replay playback does not add new
        // entries.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            UpdatePlayerReplayData(touchState1, position, PlayerData.ActionType.Movement, type1, direction1);
            UpdatePlayerReplayData(touchState2, position, PlayerData.ActionType.Movement, type2, direction2);
        }
    }

    private void ClimbPlayerDown()
    {
        InClingEffect = false;        
        // ClingOrHangToFall is 1 from a hang and 0 from a cling. No position is set here;
        // releasing the position freeze lets gravity drop the player.
        animator.SetTrigger("HangToFall");
        if (isHanging)
        {
            animator.SetFloat("ClingOrHangToFall", 1);
        }
        else if (isClinging)
        {
            animator.SetFloat("ClingOrHangToFall", 0);
        }
        canFallFromBalcony = true;
        rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;                
        FallingFromHang = true;
        TriggerEnemyShoot();
        HandlePlayersTurnCompletion();
        UpdateReplayDataForCling(transform.position, PlayerData.MovementType.None, PlayerData.MovementType.FallFromHang, TouchState.Began, TouchState.Touching, Vector2.zero, new Vector2(0, -1));

    }

    private void MoveHorizontal()
    {        
        // Steps 2 units in the facing direction from the stored ledge point. For example,
        // climbUpPosition (10,5) facing right goes to (12,5). The change is written into
        // climbUpPosition itself, and the next ledge catch overwrites it.
        climbUpPosition.x += IsFacingRight ? 2 : -2;
        GoToPosition(climbUpPosition, MakeClingEffectFlagFalse, .2f);
    }

    private void TriggerPlayerLandingEffect()
    {
        // A dash landing clears all cling and hang flags through onDashEnd. Otherwise only the
        // balcony-fall flag is cleared and HangToLanding plays.
        if (isDashing)
        {
            onDashEnd();
            InClingEffect = false;
            canFallFromBalcony = false;
            FallingFromHang = false;
            isClinging = false;
            isHanging = false;            
        }
        else
        {
            canFallFromBalcony = false;
            animator.SetTrigger("HangToLanding");
        }
        
        // An Ended touch with zero direction is recorded, so the replay stops moving the player on
        // landing.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData player = new PlayerData();
            player.movementDirection = Vector2.zero;
            player.playerPosition = transform.position;
            player.actionType = PlayerData.ActionType.Movement;
            player.touchState = TouchState.Ended;
            player.movementType = PlayerData.MovementType.None;
            GameManager.Instance.replayManager.saveSlots(player);
        }
    }

    private void MakeClingEffectFlagFalse()
    {
        // SetIdleState runs before the flags are cleared. The replay pair written below is an
        // Ended followed by a Began, both with no movement.
        SetIdleState();
        InClingEffect = false;
        FallingFromHang = false;
        isClinging = false;
        isHanging = false;
        ClimbingUp = false;
        if(!GameManager.Instance.replayManager.playReplay)
        {
            UpdateReplayDataForCling(transform.position, PlayerData.MovementType.None, PlayerData.MovementType.None, TouchState.Ended, TouchState.Began, Vector2.zero, Vector2.zero);
        }        
    }


    public void AddLife(int life)
    {
        // A pickup when already at full health changes nothing except the UpdateHealth call. The
        // analytics count goes up by 1 per pickup, whatever the amount.
        if (lifes < totalLives)
        {
            LevelManager.Instance.UpdateAnalyticsData("HealthCollected", 1);
            lifes += life;
            // The total is clamped to the maximum. For example, with totalLives 3 and lifes 2,
            // adding 2 gives 4, which becomes 3.
            if (lifes > totalLives)
            {
                lifes = totalLives;
            }
            Lives lives = LevelManager.Instance.mainDriver.lives;
            if (lives != null)
            {
                lives.UpdatePlayerLife(lifes);
            }            
        }
        UpdateHealth(false);
    }

    public bool CanCollectLives()
    {
        bool isLifesCollectable = false;
        if (lifes < totalLives)
        {
            isLifesCollectable = true;
        }
        return isLifesCollectable;
    }


    public bool InClingEffect
    {
        get => inClingEffect;
        set => inClingEffect = value;
    }

    /// <summary>
    /// Spawns A health Animation
    /// </summary>
    public void ShowHealthAnimation()
    {
        effectsManager.ShowEffect(EffectType.kHealth, true);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_collect_medical");
        // The prefab is loaded from Resources on every call. It is parented 6 units above the
        // player and destroyed after 1.6 s.
        GameObject healthUpObject = Instantiate(Resources.Load("Prefabs/DevPrefabs/HealthUp")) as GameObject;
        healthUpObject.name = "HealthGlow";
        healthUpObject.transform.SetParent(transform);
        healthUpObject.transform.localPosition = new Vector3(0, 6.0f, 0);
        Destroy(healthUpObject, 1.6f);
    }

    public void ResetPlayerDirection()
    {
        movementDirection = Vector3.zero;
    }

    public bool CanPlayerTargeted()
    {
        // Because && binds tighter than ||, this reads as IsInLadder, or (grounded and not
        // climbing up), or paused, or clinging.
        return IsInLadder || IsGrounded && !ClimbingUp || isPaused || InClingEffect;
    }

    public bool IsPlayerClimbing()
    {
        return ClimbingUp;
    }

    public bool IsPlayerFallDown
    {
        get => fallDown; set => fallDown = value;
    }

    /// <summary>
    /// Called when player stabs an enemy from reaching down to stab from Hang , cling effect
    /// </summary>
    /// <param name="enemy"></param>
    /// <param name="isEnemyAbove"></param>
    public void StabEnemyWithKnife(EnemyPatrol enemy, bool isEnemyAbove)
    {
        // usedWeapon is recorded even when one of the early returns below drops the stab.
        usedWeapon = selectedWeapon;

        // With weapon "o61" the stab needs available ammo. The other early returns block a stab
        // during an idle attack, mine placement or bullet impact.
        if (selectedWeapon == "o61" && !CheckForAvailableAmmo(true, selectedWeapon))
        {
            return;
        }
        if (inIdleAttack || isMovingToPlaceMine || inBulletImpact)
        {
            return;
        }

        // Three cases follow: stabbing from a cling or hang, stabbing from hiding, and stabbing on
        // the ground or from a mid-air pause. Each one pauses timeManager, and
        // StabbedEnemyWithKnife resumes it.
        if (InClingEffect)
        {
            timeManager.Pause();
            enemyToBeStabbed = enemy;
            isInIdleState = false;
            inBulletImpact = false;
            // If the player is already falling from the hang, only the target and time pause are
            // set. The replay entry and turn completion below still run.
            if (!FallingFromHang)
            {
                InClingEffect = false;
                FallingFromHang = true;
                rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
                if (isEnemyAbove)
                {
                    TriggerStabAnimation();
                    ClimbingUp = true;
                    isEnemyStabbed = true;
                    Vector3 climbUpToPos = new Vector3(transform.position.x, climbUpPosition.y, transform.position.z);
                    // The enemy is pushed 4 units further along the player's facing, while
                    // climbUpPosition takes the enemy's position from before the push. For
                    // example, a player facing right with the enemy at x 3 sends the enemy to 7,
                    // and the player climbs and then moves to 3.
                    Vector3 finalTarget = new Vector3(enemy.transform.position.x + (!IsFacingRight ? -4 : 4), enemy.transform.position.y, enemy.transform.position.z);
                    climbUpPosition = enemy.transform.position;
                    CheckAndFlip(finalTarget.x - this.transform.position.x);
                    var tween = Go.to(enemy.transform, 0.2f, new GoTweenConfig().position(finalTarget));
                    tween.setOnCompleteHandler((e) =>
                    {
                        tween.destroy();
                    });

                    // The player rises to ledge height first, then MoveHorizontalToNearEnemy moves
                    // them to the enemy's old spot.
                    GoToPosition(climbUpToPos, MoveHorizontalToNearEnemy, .2f);
                }
                else
                {
                    isEnemyStabbed = true;
                    InClingEffect = false;
                    animator.SetTrigger("HangToFall");
                    if (isHanging)
                    {
                        animator.SetFloat("ClingOrHangToFall", 1);
                    }
                    else if (isClinging)
                    {
                        animator.SetFloat("ClingOrHangToFall", 0);
                    }
                    canFallFromBalcony = true;
                    rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
                    FallingFromHang = true;
                    // Stabbing an enemy below drops the player like ClimbPlayerDown.
                    // stabEndDirection is the unit vector to the enemy scaled to 70, so an enemy
                    // straight below gives (0,-70).
                    Vector3 direction = enemy.transform.position - transform.position;
                    Vector3 normalisedDirection = direction.normalized * 70;
                    stabEndDirection = new Vector2(normalisedDirection.x, normalisedDirection.y);
                }
            }
        }
        else if (IsPlayerHidden)
        {
            // With the ShoeKnife, a stab from hiding does nothing in this branch, but it is still
            // recorded and the turn still completes.
            if (weaponType != WeaponType.ShoeKnife)
            {
                timeManager.Pause();
                enemyToBeStabbed = enemy;
                isEnemyStabbed = true;
                isInIdleState = false;
                inBulletImpact = false;
                animator.SetTrigger("HideAttackStart");
                CheckAndFlip(enemy.transform.position.x - this.transform.position.x);
                playerInHideAttack = true;
                // z is set to 20 and the attack point is placed 1.2 hider heights above the
                // player, the same offsets SetHideState uses when starting a hide.
                // AttackEnemyInHideState later moves the attack point next to the enemy.
                transform.position = new Vector3(transform.position.x, transform.position.y, 20f);
                float playerSize = playerHiderInstance.eventSource.GetComponent<BoxCollider2D>().bounds.size.y;
                hideAttackPosition = this.transform.position + new Vector3(0, 1.2f * playerSize, 0);
                playerHiderInstance.EndHide();
            }
        }
        else
        {
            timeManager.Pause();
            enemyToBeStabbed = enemy;
            inBulletImpact = false;
            isInIdleState = false;
            if (weaponType == WeaponType.ShoeKnife)
            {
                // From a mid-air pause, the stab ends the pause and falls toward the enemy instead
                // of walking to it.
                if (isPaused)
                {
                    EndPauseStateInStabAttack(enemy);
                }
                else
                {
                    isEnemyStabbed = true;
                    animator.SetTrigger("ShoeKnifeKick");
                    // The destination is 2 units short of the enemy on the player's side. For
                    // example, facing right with the enemy at x 10 gives x 8.
                    Vector3 destination = new Vector3(enemy.transform.position.x + (!IsFacingRight ? 2 : -2), this.transform.position.y, this.transform.position.z);
                    CheckAndFlip(destination.x - this.transform.position.x);
                    GoToPosition(destination, null, .3f);
                    SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_kill");
                }
            }
            else
            {
                if (isPaused)
                {
                    EndPauseStateInStabAttack(enemy);
                }
                else
                {
                    isEnemyStabbed = true;
                    animator.SetTrigger("KnifeThrowAttack");
                    // KnifeAttackState 2 selects the close stab. ThrowKnifeAtEnemy uses -1, 0 and
                    // 1 for throws.
                    animator.SetFloat("KnifeAttackState", 2);
                    Vector3 destination = new Vector3(enemy.transform.position.x + (!IsFacingRight ? 2 : -2), this.transform.position.y, this.transform.position.z);
                    CheckAndFlip(destination.x - this.transform.position.x);
                    GoToPosition(destination, null, 0.3f);
                    SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_kill");
                }
            }
        }

        if (weaponType == WeaponType.ShoeKnife)
        {
            // The enemy id goes into the replay entry together with the stab type.
            UpdatePlayerReplayData(TouchState.None, transform.position, PlayerData.ActionType.Attack, PlayerData.MovementType.ShoeKnifeStab, movementDirection, enemy.id);
        }
        else
        {
            UpdatePlayerReplayData(TouchState.None, transform.position, PlayerData.ActionType.Attack, PlayerData.MovementType.KnifeStab, movementDirection, enemy.id);
        }
        HandlePlayersTurnCompletion();
    }

    public void StabNarrativeEnemyWithKnife(NarrativeEnemyBehaviour enemy)
    {
        usedWeapon = selectedWeapon;

        timeManager.Pause();
        // enemyToBeStabbed is cleared, so StabbedEnemyWithKnife kills only the narrative enemy. No
        // ammo or state checks are made on this path.
        enemyToBeStabbed = null;
        narrativeEnemyToBeStabbed = enemy;
        inBulletImpact = false;
        isInIdleState = false;
        isEnemyStabbed = true;
        animator.SetTrigger("KnifeThrowAttack");
        animator.SetFloat("KnifeAttackState", 2);
        Vector3 destination = new Vector3(enemy.transform.position.x + (!IsFacingRight ? 2 : -2), this.transform.position.y, this.transform.position.z);
        CheckAndFlip(destination.x - this.transform.position.x);
        GoToPosition(destination, null, 0.3f);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_kill");

        HandlePlayersTurnCompletion();
    }


    public void ThrowKnifeAtEnemy(EnemyPatrol enemy)
    {
        if (isMovingToPlaceMine)
        {
            return;
        }

        // Ammo for the selected weapon must be available, and one unit of "o59" is spent after the
        // flip below.
        if (!CheckForAvailableAmmo(true, selectedWeapon))
        {
            return;
        }
        // With no stab target stored, StabbedEnemyWithKnife does not kill anyone here; the kill
        // happens when the thrown knife's tween completes.
        enemyToBeStabbed = null;
        // isInMeleeAttack stays true until the knife tween completes. While it is true, leaving
        // combat mode skips the turn indicator and exit event.
        isInMeleeAttack = true;
        timeManager.Pause();
        isInIdleState = false;
        if (isPaused)
        {
            animator.SetTrigger("MidAirKnifeThrowAttack");
            Vector3 knifePosition = PlayerCollider.bounds.center;
            Vector3 enemyPosition = enemy.boxCollider.bounds.center;
            float yDiff = enemyPosition.y - knifePosition.y;
            // Height differences over 4 units pick an up or down throw. For example, an enemy
            // centre 6 units above gives 1, while 2 units above gives 0.
            if (Mathf.Abs(yDiff) > 4)
            {
                if (yDiff < 0)
                {
                    animator.SetFloat("MidAirKnifeAttackState", -1);
                }
                else
                {
                    animator.SetFloat("MidAirKnifeAttackState", 1);
                }
            }
            else
            {
                animator.SetFloat("MidAirKnifeAttackState", 0);
            }
        }
        else
        {
            animator.SetTrigger("KnifeThrowAttack");
            Vector3 knifePosition = PlayerCollider.bounds.center;
            Vector3 enemyPosition = enemy.boxCollider.bounds.center;
            float yDiff = enemyPosition.y - knifePosition.y;
            if (Mathf.Abs(yDiff) > 4)
            {
                if (yDiff < 0)
                {
                    animator.SetFloat("KnifeAttackState", -1);
                }
                else
                {
                    animator.SetFloat("KnifeAttackState", 1);
                }
            }
            else
            {
                animator.SetFloat("KnifeAttackState", 0);
            }
        }
        CheckAndFlip(enemy.transform.position.x - this.transform.position.x); UpdateAmmoCount(1, "o59");
        StartCoroutine(ThrowKnife(enemy));
    }

    IEnumerator ThrowKnife(EnemyPatrol enemy)
    {
        // The knife appears 0.7 s after the throw animation starts.
        yield return new WaitForSeconds(0.7f);
        // The knife starts 1.1 collider widths beyond the front edge and 0.45 above the centre.
        // For example, with min.x 0, max.x 2 and facing right, it starts at x 4.2.
        knifeWeapon.transform.position = new Vector3(!IsFacingRight ? PlayerBoxCollider.bounds.min.x - (1.1f * PlayerBoxCollider.bounds.size.x) : PlayerBoxCollider.bounds.max.x + (1.1f * PlayerBoxCollider.bounds.size.x), PlayerBoxCollider.bounds.center.y + 0.45f, transform.position.z);
        knifeWeapon.SetActive(true);
        // A thrown knife from a mid-air pause ends the pause and flags a fall. From the ground,
        // the player returns to idle.
        if (isPaused)
        {
            isFallingFromMidAirAttack = true;
            EndPauseState(false, "o59");
        }
        else
        {
            SetIdleState();
        }
        var weaponMove = Go.to(knifeWeapon.transform, 0.3f, new GoTweenConfig().position(enemy.boxCollider.bounds.center));
        weaponMove.setOnCompleteHandler((e) =>
        {
            // The enemy is killed and alerts are raised only if the player is not paused when the
            // knife arrives. The knife is hidden and the melee flag is cleared either way.
            if (!isPaused)
            {
                TriggerEnemyShoot();
                LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheFloor(enemy);
                enemy.effectsManager.ShowEffect(EffectType.kBloodSpill, true);
                enemy.CheckAndDie("KnifeDeathFromHang", false);
                HandlePlayersTurnCompletion();
            }
            isInMeleeAttack = false;
            knifeWeapon.SetActive(false);
        });


    }

    public void AttackEnemyInHideState()
    {
        IsPlayerHidden = false;
        // This needs enemyToBeStabbed set by the hiding branch of StabEnemyWithKnife. The player
        // ends up 3 units behind the enemy's facing: x-3 if the enemy faces right, x+3 if it faces
        // left.
        hideAttackPosition = new Vector3(enemyToBeStabbed.transform.position.x + (!enemyToBeStabbed.IsFacingRight ? 3 : -3), enemyToBeStabbed.transform.position.y, playerZvalue);
    }

    public void TriggerHideEnd()
    {
        hideEndTriggered = true;
        hidePosition = hideEndPosition;
        animator.SetTrigger("HideEnd");
        // HideEndState is 1 when the end depth set by SetHideState equals playerZvalue, and 0
        // otherwise.
        if (hideEndPosition.z == playerZvalue)
        {
            animator.SetFloat("HideEndState", 1);
        }
        else
        {
            animator.SetFloat("HideEndState", 0);
        }
    }

    private void EndPauseStateInStabAttack(EnemyPatrol enemy)
    {
        if (isPaused)
        {
            // The forward button is disabled and the pause is ended. The position freeze is
            // released so the player falls, with stabEndDirection set to the unit vector toward
            // the enemy scaled to 40.
            LevelManager.Instance.mainDriver.DisableForwardButton();
            isEnemyStabbed = true;
            isInIdleState = false;
            isPaused = false;
            pausedPosition = null;
            rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
            fallingFromAir = true;
            Vector3 direction = enemy.transform.position - transform.position;
            Vector3 normalisedDirection = direction.normalized * 40;
            CheckAndFlip(enemy.transform.position.x - this.transform.position.x);
            stabEndDirection = new Vector2(normalisedDirection.x, normalisedDirection.y);
        }
    }

    private void MoveHorizontalToNearEnemy()
    {
        // Uses the climbUpPosition set just before in StabEnemyWithKnife, which is the enemy's
        // position before the push.
        GoToPosition(climbUpPosition, null, .2f);
    }

    private void TriggerStabAnimation()
    {
        if (weaponType == WeaponType.ShoeKnife)
        {
            animator.SetTrigger("HangToClimbUpWithShoe");
        }
        else
        {
            animator.SetTrigger("HangToClimbUpAndStab");
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_stealth_kill");
    }

    public void TriggerKnifeImpactForEnemy()
    {
        // The target is null for thrown-knife and narrative stabs, so no impact animation plays
        // for those.
        if (enemyToBeStabbed != null)
        {
            enemyToBeStabbed.TriggerKnifeImpactAnimation();
        }
    }

    public void StabbedEnemyWithKnife()
    {
        // This helper's return only leaves the helper, so an idle attack also goes on to the
        // isEnemyStabbed block below.
        ResetIdleKnifeAttackParameters();
        if (isEnemyStabbed)
        {
            // Resumes the time pause started by the stab methods.
            timeManager.Resume();
            if (enemyToBeStabbed != null)
            {
                LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheFloor(enemyToBeStabbed);

                if (weaponType == WeaponType.ShoeKnife)
                {
                    // With the ShoeKnife, the listed enemy types get "DeadByShoeKnife" and every
                    // other type gets "SecondCinematicDeath". The head effect is turned off again
                    // after 1 s.
                    if (enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kBernal || enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kDave || enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kVincentius || 
                       enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kVincentius2 || enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kBartolo2)
                    {
                        enemyToBeStabbed.KickEnemyWithShoeKnife("DeadByShoeKnife");
                    }
                    else
                    {
                        enemyToBeStabbed.KickEnemyWithShoeKnife("SecondCinematicDeath");
                    }
                    enemyToBeStabbed.effectsManager.ShowEffect(EffectType.kHeadBlownOff, true);
                    StartCoroutine(enemyToBeStabbed.effectsManager.DisableEffects(1.0f));
                }
                else
                {
                    enemyToBeStabbed.CheckAndDie("DeadByKnife");
                }
            }

            if (narrativeEnemyToBeStabbed != null)
            {
                narrativeEnemyToBeStabbed.Die();
            }
            
            LevelManager.Instance.enemyController.ShootBulletAfterStabAction();
            // After a stab from hiding, idle is left to HideAttackCompleted.
            if (!playerInHideAttack)
            {
                SetIdleState();
            }
            ResetAttackParameters();
        }
    }

    private void ResetIdleKnifeAttackParameters()
    {
        if (inIdleAttack)
        {
            inIdleAttack = false;
            SetIdleState();
            timeManager.Resume();
            HandlePlayersTurnCompletion();
            return;
        }
    }

    private void ResetAttackParameters()
    {
        // Clears every cling, climb and stab flag and stops the body, so the next ledge catch or
        // stab starts from a clean state.
        InClingEffect = false;
        FallingFromHang = false;
        isClinging = false;
        isHanging = false;
        ClimbingUp = false;
        isEnemyStabbed = false;
        rigidBody.velocity = Vector2.zero;
        fallingFromAir = false;
        canFallFromBalcony = false;
    }

    public void HideAttackCompleted()
    {
        // Runs only once after a stab from hiding, because it clears playerInHideAttack.
        if (playerInHideAttack)
        {
            animator.ResetTrigger("HideAttack");
            SetIdleState();
            playerInHideAttack = false;
            hideAttackAnimationPlaying = false;
        }
    }
}
