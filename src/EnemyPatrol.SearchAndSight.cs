/*
 * Runs one enemy's reaction after it is disturbed: a force-suspicious reaction (bark or bullet
 * impact), a forced walk toward the player, a timed search around its current spot, and a return
 * to patrol or idle, plus the sight tests that choose between these branches. Control moves by
 * SetEnemyState calls, animator state checks and timeManager timers keyed to this gameObject, so
 * RemoveAllTimers(gameObject) cancels any pending step. The flags patrolDisable, isEnemyPaused,
 * shooting, forceWalkCompleted and inForceSusipiciousMode are shared by every method here and act
 * as guards that stop a step from running twice or out of order. The normal order is the
 * suspicious reaction, then MoveEnemyToForceAlertedState, a walk toward the player's side, then
 * either the shooting approach or search, then SearchAware, and finally
 * ResumeEnemyFromSearchState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Firebase.Messaging;

public partial class EnemyPatrol : MonoBehaviour
{
    /// <summary>
    /// Refreshes the player reference and, if the stab prompt (stabIndex 2) is visible while time
    /// is paused, restores movement and hides the prompt. It then clears timers and the progress
    /// bar before any early return, so nothing pending from an earlier state can fire. Dead or
    /// collapsed enemies stop after that cleanup, and a hidden or inactive player sends the enemy
    /// back to NormalWalk. Otherwise the current enemy plays its hit reaction at once, and any
    /// other enemy idles and is force-alerted two seconds later.
    /// </summary>
    private void MoveEnemyToForceAlertSuspiciousMode(bool isCurrentEnemy)
    {
        player = LevelManager.Instance.playerController;

        if (stabIndex == 2 && stabButton.gameObject.activeInHierarchy && timeManager.IsPaused)
        {
            isEnemyPaused = false;
            patrolDisable = idleByDefault;
            animator.enabled = true;
            DisableStabButton();
        }
        spawnEnemyWalking = false;
        // Cleared before the early returns below so that even a dead or reset enemy keeps no live
        // timer owned by this gameObject.
        timeManager.RemoveAllTimers(gameObject);

        RemoveProgressBar();

        if (isEnemyDied || isCollapsed)
            return;

        if (!player.IsActive || player.IsPlayerHidden)
        {
            SetEnemyState(EnemyState.NormalWalk);
            return;
        }


        // MoveEnemyToForceAlertedState returns immediately while forceWalkCompleted is true, so it
        // must be reset here or the follow-up alert would do nothing.
        forceWalkCompleted = false;
        patrolDisable = true;
        isEnemyPaused = false;
        animator.ResetTrigger("Walk");

        player.InDogAttack = false;

        if (isCurrentEnemy)
        {
            if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
            {
                AnimatorStateInfo barkStateInfo = animator.GetCurrentAnimatorStateInfo(0);
                // Bark is triggered only when the Bark state is not already playing, so repeated
                // hits do not restart the animation.
                if (!barkStateInfo.IsName("Bark"))
                {
                    inForceSusipiciousMode = true;
                    animator.SetTrigger("Bark");
                    animator.SetFloat("BarkState", 1);
                }
            }
            else
            {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("BulletImpact"))
                {
                    inForceSusipiciousMode = true;
                    SetEnemyAnimationState(AnimationState.BulletImpact);
                    Vector3 playerScale = player.transform.localScale;
                    // ImpactDirection is 0 when player and enemy x scales share a sign and 1 when
                    // they differ; for example, player scale 1 and enemy scale -1 gives 1.
                    if (Mathf.Sign(playerScale.x) == Mathf.Sign(transform.localScale.x))
                    {
                        animator.SetFloat("ImpactDirection", 0);
                    }
                    else
                    {
                        animator.SetFloat("ImpactDirection", 1);
                    }
                }
            }

            effectsManager.ShowEffect(EffectType.kHitBlood, true);
            // DisableEffects is started as a coroutine with 1 second as its argument.
            StartCoroutine(effectsManager.DisableEffects(1f));
        }
        else
        {
            // A kick still in progress is finished first so the idle animation below is not
            // overridden by the kick state.
            if (!kickingAnimationFinished)
                EnemyKickFinished();
            inForceSusipiciousMode = true;

            SetPatrolIdleAnimation(0f);
            // Invoke looks the method up by its string name, so renaming
            // MoveEnemyToForceAlertedState makes this call fail silently.
            Invoke("MoveEnemyToForceAlertedState", 2f);

            //Update Replay Data
            UpdateReplayData(EnemyData.ActionType.ForceAlert);
        }

    }

    /// <summary>
    /// Works only when enemy and player are on the same level, within 1.5 units vertically.
    /// Otherwise, or when the player is already within secondary scope, the enemy goes straight to
    /// Alert. If not, it tries a point 12 units ahead at double walk speed. That point is used only
    /// if it is still farther than secondaryScopeRange from the player and lies inside the patrol
    /// bounds. Example: an enemy at x 3 facing right targets x 15, and with a right patrol end of
    /// 14 it falls back to Alert.
    /// </summary>
    private void MoveEnemyToNearPlayerForShooting()
    {
        Vector3 playerPosition = player.transform.position;
        if (Mathf.Abs(playerPosition.y - transform.position.y) < 1.5f)
        {
            if (CanSeePlayerInSecondaryScope())
            {
                SetEnemyState(EnemyState.Alert);
            }
            else
            {
                if (IsFacingRight)
                {
                    speed = propertiesComponent.walkSpeed * 2;
                }
                else
                {
                    speed = -propertiesComponent.walkSpeed * 2;
                }
                Vector3 endPosition = new Vector3(transform.position.x + (IsFacingRight ? 12 : -12), transform.position.y, transform.position.z);

                if (Vector3.Distance(endPosition, player.transform.position) > propertiesComponent.secondaryScopeRange && endPosition.x >= leftPatrolEndPosition.x && endPosition.x <= rightPatrolEndPosition.x)
                {
                    MoveEnemyPositionToTargetPlayerForValidAngle(endPosition);
                }
                else
                {
                    SetEnemyState(EnemyState.Alert);
                }
            }
        }
        else
        {
            SetEnemyState(EnemyState.Alert);
        }
    }

    /// <summary>
    /// Puts the enemy in ForceMove toward ValidAnglePosition. Shooting flags and combatDelayTimer
    /// are cleared so it walks there instead of firing. While in ForceMove, RaycastToPlayer reports
    /// the player as seen. The animator and hands are re-enabled only when no tutorial is showing.
    /// </summary>
    private void MoveEnemyPositionToTargetPlayerForValidAngle(Vector3 endPosition)
    {
        animator.ResetTrigger("IdleWithGun");
        if (!LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            animator.enabled = true;
            DisableHandsWithDelay(false);
        }
        currentState = EnemyState.ForceMove;
        ValidAnglePosition = endPosition;

        SetEnemyAnimationState(AnimationState.Walk);

        isEnemyPaused = false;
        patrolDisable = false;
        shooting = false;
        shooted = false;
        combatDelayTimer = 0;

        //Update Replay Data
        UpdateReplayData(EnemyData.ActionType.ForceMove);
    }

    public void BulletImpactFinished()
    {
        // Dogs run the force-alert only when not shooting. A dog near a cufflink mine also starts
        // its jump, and both can happen in the same call.
        if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
        {
            if (!shooting)
            {
                SetEnemyAnimationState(AnimationState.Idle);
                MoveEnemyToForceAlertedState();
            }

            if (isDogNearCufflineMine)
            {
                MoveToDogJumpState(0);
            }
        }
        else
        {
            MoveEnemyToForceAlertedState();
        }

    }

    /// <summary>
    /// Leaves surprisedAnimationPlaying set while the enemy is in Aware, so the surprised state
    /// survives the end of the clip.
    /// </summary>
    public void IdleSurprisedFinished()
    {
        if (currentState != EnemyState.Aware)
        {
            surprisedAnimationPlaying = false;
        }
    }

    /// <summary>
    /// Second half of the force-alert, reached by Invoke or by BulletImpactFinished. Timers and the
    /// progress bar are cleared first. The call is a no-op once the walk is complete, paused or
    /// collapsed. A dead, shooting or fallen enemy only marks the walk complete, and a hidden
    /// player sends it back to NormalWalk. Otherwise it faces the player and either walks toward
    /// the player's side or, when the player is seen within tertiary scope, starts the shooting
    /// approach. That approach is skipped during replay playback.
    /// </summary>
    private void MoveEnemyToForceAlertedState()
    {
        timeManager.RemoveAllTimers(gameObject);

        RemoveProgressBar();

        if (forceWalkCompleted || isEnemyPaused || isCollapsed)
            return;

        inForceSusipiciousMode = false;

        if (isEnemyDied || shooting || enemyFallDown)
        {
            forceWalkCompleted = true;
            return;
        }

        if (!player.IsActive || player.IsPlayerHidden)
        {
            forceWalkCompleted = true;
            SetEnemyState(EnemyState.NormalWalk);
            return;
        }

        // isBulletShooted is cleared before alerting the floor so the floor-wide alert happens
        // once per shot.
        if (isBulletShooted)
        {
            isBulletShooted = false;
            enemyController.CheckAndAlertAllEnemiesInTheFloor(this);
        }

        patrolDisable = false;
        isEnemyPaused = false;
        animator.enabled = true;
        TargetHeroCharcter();
        if (!canSeePlayer)
        {
            UpdateEnemyPositionToEnd();
        }
        else
        {
            if (CanSeePlayerInTertiaryScope())
            {
                if (!GameManager.Instance.replayManager.playReplay)
                {
                    forceWalkCompleted = true;
                    playerDetected = true;
                    MoveEnemyToNearPlayerForShooting();
                }
            }
            else
            {
                UpdateEnemyPositionToEnd();
            }
        }
    }

    /// <summary>
    /// Applies only when the camera's followed room is this enemy's room collider; in any other
    /// room the forced walk completes at once. The target is the player's jump landing point when
    /// it is non-zero, else the player's current x, and the enemy walks at 1.5 times walk speed.
    /// Positions are truncated to ints, so an enemy at 4.9 and a player at 4.2 both become 4, the
    /// &lt;= test passes, and the enemy faces right.
    /// </summary>
    private void UpdateEnemyPositionToEnd()
    {
        patrolDisable = false;
        if (LevelManager.Instance.cameraController.roomFollow != null && roomSizeCollider != null && LevelManager.Instance.cameraController.roomFollow.gameObject == roomSizeCollider.gameObject)
        {
            if (player.jumpFinalPosition.magnitude > 0)
            {
                int currentEnemyPosition = (int)transform.position.x;
                int playerPosition = (int)(player.jumpFinalPosition.x);

                if (currentEnemyPosition <= playerPosition)
                {
                    IsFacingRight = true;
                    speed = propertiesComponent.walkSpeed * 1.5f;
                }
                else
                {
                    IsFacingRight = false;
                    speed = -propertiesComponent.walkSpeed * 1.5f;
                }
            }
            else
            {
                int currentEnemyPosition = (int)transform.position.x;
                int playerPosition = (int)(player.transform.position.x);

                if (currentEnemyPosition <= playerPosition)
                {
                    IsFacingRight = true;
                    speed = propertiesComponent.walkSpeed * 1.5f;
                }
                else
                {
                    IsFacingRight = false;
                    speed = -propertiesComponent.walkSpeed * 1.5f;
                }
            }

            // Reaching or passing the patrol end in the facing direction ends the walk; otherwise
            // the Walk animation is started only if it is not already playing.
            int currentPosition = (int)transform.position.x;
            int rightEndPosition = (int)rightPatrolEndPosition.x;
            int leftEndPosition = (int)leftPatrolEndPosition.x;

            if (currentPosition >= rightEndPosition && IsFacingRight)
            {
                OnForceWalkCompletion();
            }
            else if (currentPosition <= leftEndPosition && !IsFacingRight)
            {
                OnForceWalkCompletion();
            }
            else
            {
                ResetAnimationTriggers();
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
                {
                    SetEnemyAnimationState(AnimationState.Walk);
                }

                //Update Replay Data
                UpdateReplayData(EnemyData.ActionType.Walk);
            }

            // The force-alert line plays only when audio source 8 is idle, no voice-over is
            // playing, the controller allows it, and the alert came from a sound.
            if (!AudioSources.Instance.audioSources[8].isPlaying && !enemyController.isVOPlaying && enemyController.canPlayForceAlertSound && alertedFromSound)
            {
                enemyController.PlayDialogueForEnemyState(EnemyState.ForceAlert, this, false);
            }
        }
        else
        {
            OnForceWalkCompletion();
        }
    }

    /// <summary>
    /// Marks the forced walk done and leaves suspicious mode. A shooting enemy stays as is. If the
    /// player is seen, targetable and within tertiary scope, the enemy turns to the player and
    /// starts the shooting approach; otherwise it enters Search.
    /// </summary>
    private void OnForceWalkCompletion()
    {
        forceWalkCompleted = true;
        inForceSusipiciousMode = false;
        if (shooting)
            return;

        if (canSeePlayer && !shooting && player.CanPlayerTargeted() && CanSeePlayerInTertiaryScope())
        {
            playerDetected = true;
            TargetHeroCharcter();
            MoveEnemyToNearPlayerForShooting();
        }
        else
        {
            SetEnemyState(EnemyState.Search);
        }
    }


    /// <summary>
    /// Resets detection and combat flags, lets a kicked-down player get up, and clears timers. An
    /// enemy heading for a cufflink mine goes there instead of searching. Otherwise the search
    /// window is 6 units either side of the current x; if either side crosses the patrol bounds,
    /// the whole window becomes the patrol range. Example: with patrol -10..10, an enemy at 0
    /// searches -6..6, while one at 7 gets 1..13, which crosses, so it uses -10..10.
    /// </summary>
    private void MoveEnemyToSearchState()
    {
        surprisedAnimationPlaying = false;
        spawnEnemyWalking = false;
        isDogNearCufflineMine = false;

        if (player.IsPlayerFallDown && enemykickedPlayer)
        {
            player.GetUpWithDelay();
        }

        EnableOrDisableTurnIndicator(false);
        animator.ResetTrigger("ShootNew");
        animator.ResetTrigger("Walk");
        DisableHandsWithDelay(false);
        playerDetected = false;

        LevelManager.Instance.enemyController.CanEnemiesTargetPlayer();

        shooting = false;
        patrolDisable = false;
        isEnemyPaused = false;

        RemoveProgressBar();

        RemoveAllTimers();

        if (isMovingTowardscufflinkMine)
        {
            MoveTowardsCufflinkMine(cufflingMinePosition);
            return;
        }
        else
        {
            patrolRightEndPosition = transform.position;
            patrolLeftEndPosition = transform.position;

            patrolRightEndPosition.x += 6f;
            patrolLeftEndPosition.x -= 6f;

            if (patrolLeftEndPosition.x < leftPatrolEndPosition.x || patrolRightEndPosition.x > rightPatrolEndPosition.x)
            {
                patrolLeftEndPosition.x = leftPatrolEndPosition.x;
                patrolRightEndPosition.x = rightPatrolEndPosition.x;
            }
        }

        int enemyPosition = (int)(transform.position.x);
        int rightPatrolPosition = (int)(patrolRightEndPosition.x);
        int leftPatrolPosition = (int)(patrolLeftEndPosition.x);
        int leftEndPosition = (int)(leftPatrolEndPosition.x);
        int rightEndPosition = (int)(rightPatrolEndPosition.x);
        // An enemy already at or past a patrol end has that side of the window pinned to the end.
        if (enemyPosition <= leftEndPosition)
        {
            patrolLeftEndPosition.x = leftPatrolEndPosition.x;
        }
        if (enemyPosition >= rightEndPosition)
        {
            patrolRightEndPosition.x = rightPatrolEndPosition.x;
        }


        // The 10 second bar and the timer share a length, so the bar empties as search turns to
        // SearchAware; the timer is owned by this gameObject, so clearing its timers cancels it.
        CreateProgressBar(10f);
        timeManager.AddTimer(10f, MoveEnemyToAwareModeInSearchState, gameObject);


        //Update Replay Data
        UpdateReplayData(EnemyData.ActionType.Search);

        // At a window edge where the enemy cannot go forward, it stands idle instead.
        // patrolDisable was cleared above, so the idle method's guard does not skip it.
        if (enemyPosition >= rightPatrolPosition)
        {
            if (!CanEnemyMoveInForwardDirection())
            {
                IsFacingRight = true;
                MoveEnemyToPatrolIdleInSearchState();
                return;
            }
        }
        else if (enemyPosition <= leftPatrolPosition)
        {
            if (!CanEnemyMoveInForwardDirection())
            {
                IsFacingRight = false;
                MoveEnemyToPatrolIdleInSearchState();
                return;
            }
        }

        if (!AudioSources.Instance.audioSources[8].isPlaying && !enemyController.isVOPlaying && enemyController.canPlaySearchSound)
        {
            enemyController.PlayDialogueForEnemyState(EnemyState.Search, this, false);
        }

        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("FastWalk"))
        {
            SetEnemyAnimationState(AnimationState.FastWalk);
        }

        // The FastWalk replay entry is written through a coroutine so it lands after the Search
        // entry above.
        UpdateWalkSpeed(1f);

        StartCoroutine(UpdateReplayDataWithDelay(EnemyData.ActionType.FastWalk));
    }

    /// <summary>
    /// Waits Time.deltaTime seconds, about one frame at the current frame rate, before recording.
    /// </summary>
    IEnumerator UpdateReplayDataWithDelay(EnemyData.ActionType type, int attackType = 0)
    {
        yield return new WaitForSeconds(Time.deltaTime);

        //Update Replay Data
        UpdateReplayData(type, null, attackType);

    }

    /// <summary>
    /// Fires when the 10 second search ends. It cancels both search timers, enters SearchAware with
    /// a 3 second bar, stops patrol and plays an idle suited to the enemy type.
    /// ResumeEnemyFromSearchState is scheduled for 3 seconds later.
    /// </summary>
    private void MoveEnemyToAwareModeInSearchState()
    {
        timeManager.RemoveTimer(MoveEnemyToAwareModeInSearchState);
        timeManager.RemoveTimer(ResumeWalkFromPatrolIdleInSearchState);

        SetEnemyState(EnemyState.SearchAware);

        RemoveProgressBar();
        CreateProgressBar(3f);

        patrolDisable = true;
        if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
        {
            AnimatorStateInfo idle = animator.GetCurrentAnimatorStateInfo(0);
            if (!idle.IsName("Idle"))
            {
                SetEnemyAnimationState(AnimationState.Idle);
            }
        }
        else
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("SuspiciousIdle"))
            {
                SetEnemyAnimationState(AnimationState.SuspiciousIdle);
            }
        }

        UpdateWalkSpeed(1f);

        //Update Replay Data
        UpdateReplayData(EnemyData.ActionType.SearchAware);

        timeManager.AddTimer(3f, ResumeEnemyFromSearchState, gameObject);
    }

    /// <summary>
    /// Ends the search. Combat music is stopped if audio source 5 is playing. Idle-by-default
    /// enemies stand idle, with currentState set to NormalWalk directly instead of through
    /// SetEnemyState as in the other branch. Patrolling enemies turn back when at or past a patrol
    /// end and keep their facing anywhere in between.
    /// </summary>
    private void ResumeEnemyFromSearchState()
    {
        timeManager.RemoveTimer(ResumeEnemyFromSearchState);
        RemoveAllTimers();
        RemoveProgressBar();
        ResetAnimationTriggers();

        if (AudioSources.Instance.audioSources[5].isPlaying)
        {
            SoundManager.Instance.Stop("sfx_music_combat");

        }

        if (idleByDefault)
        {
            patrolDisable = idleByDefault;
            if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
            {
                SetEnemyAnimationState(AnimationState.Idle);
            }
            else
            {
                SetEnemyAnimationState(AnimationState.IdleWithGun);
            }

            this.currentState = EnemyState.NormalWalk;
            LevelManager.Instance.enemyController.CheckAndUpdatePlayerDetectedTextFlag();

            //Update Replay Data
            UpdateReplayData(EnemyData.ActionType.PatrolIdle);
        }
        else
        {
            patrolDisable = false;
            if (transform.position.x >= rightPatrolEndPosition.x)
            {
                IsFacingRight = false;
                speed = -propertiesComponent.walkSpeed;
            }
            else if (transform.position.x <= leftPatrolEndPosition.x)
            {
                IsFacingRight = true;
                speed = propertiesComponent.walkSpeed;
            }

            SetEnemyState(EnemyState.NormalWalk);
            LevelManager.Instance.enemyController.CheckAndUpdatePlayerDetectedTextFlag();

            //Update Replay Data
            UpdateReplayData(EnemyData.ActionType.Walk);

        }


    }

    /// <summary>
    /// Skipped while patrol is already disabled or the enemy is shooting, which keeps repeated
    /// calls from UpdateEnemyMovement from stacking timers. Random.Range(1, 9) returns an int from
    /// 1 to 8, so dogs sit on 1 to 4, half the time. Dogs rest 4 seconds and others 2 before
    /// resuming.
    /// </summary>
    private void MoveEnemyToPatrolIdleInSearchState()
    {
        if (patrolDisable || shooting)
            return;

        MakeShootingFalse();

        patrolDisable = true;
        if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
        {
            if (UnityEngine.Random.Range(1, 9) < 5)
            {
                SetEnemyAnimationState(AnimationState.StandToSit);
            }
            else
            {
                SetEnemyAnimationState(AnimationState.Idle);
            }
            timeManager.AddTimer(4f, ResumeWalkFromPatrolIdleInSearchState, gameObject);
        }
        else
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("SuspiciousIdle"))
            {
                SetEnemyAnimationState(AnimationState.SuspiciousIdle);
            }
            timeManager.AddTimer(2f, ResumeWalkFromPatrolIdleInSearchState, gameObject);

        }
        //Update Replay Data
        UpdateReplayData(EnemyData.ActionType.SuspiciousIdle);

    }

    /// <summary>
    /// Before the forced walk has completed, this only drops its timer and leaves the enemy idle.
    /// Afterward it turns the enemy at the search window edges, unlike
    /// ResumeWalkFromPatrolIdleState, which uses the full patrol ends.
    /// </summary>
    private void ResumeWalkFromPatrolIdleInSearchState()
    {
        if (!forceWalkCompleted)
        {
            timeManager.RemoveTimer(ResumeWalkFromPatrolIdleInSearchState);
            return;
        }

        //if playing replay dont update the bool and speed because it will be updated from flip function
        int enemyPosition = (int)(transform.position.x);
        int patrolLeftPosition = (int)(patrolLeftEndPosition.x);
        int patrolRightPosition = (int)(patrolRightEndPosition.x);

        if (!GameManager.Instance.replayManager.playReplay)
        {
            if (enemyPosition >= patrolRightPosition)
            {
                IsFacingRight = false;
                speed = -propertiesComponent.walkSpeed;
            }
            else if (enemyPosition <= patrolLeftPosition)
            {
                IsFacingRight = true;
                speed = propertiesComponent.walkSpeed;
            }

            patrolDisable = false;
        }

        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("FastWalk"))
        {
            SetEnemyAnimationState(AnimationState.FastWalk);
        }


        timeManager.RemoveTimer(ResumeWalkFromPatrolIdleInSearchState);

        //Update Replay Data
        UpdateReplayData(EnemyData.ActionType.FastWalk);

    }

    /// <summary>
    /// Cancels every pending search timer and the bar, turns toward the player if needed, and
    /// escalates straight to Alert.
    /// </summary>
    private void TargetPlayerInSearchState()
    {
        timeManager.RemoveAllTimers(gameObject);
        RemoveProgressBar();
        if (!CheckPlayerAndEnemyAreInSameDirection())
        {
            Flip();
        }
        playerDetected = true;
        SetEnemyState(EnemyState.Alert);

    }

    /// <summary>
    /// Nothing happens while shooting or while hands animate. Aware enemies stop in place, and
    /// searching enemies take the search idle. Otherwise, with patrol enabled, randNumber is 1 to 9
    /// and t is 1 or 2 because integer Random.Range excludes its upper bound, so randTimer is t
    /// plus a roll between the min and max timers; for example, t 2 and a roll of 3 give 5.
    /// </summary>
    private void UpdateEnemyMovement()
    {
        if (shooting || handsAnimating)
        {
            return;
        }

        if (currentState == EnemyState.Aware)
        {
            patrolDisable = true;
            SetPatrolIdleAnimation(0f);
            isEnemyPaused = true;
        }
        else if (currentState == EnemyState.Search || currentState == EnemyState.SearchAware)
        {
            MoveEnemyToPatrolIdleInSearchState();
        }
        else
        {
            if (!patrolDisable)
            {
                randNumber = UnityEngine.Random.Range(1, 10);
                int t = UnityEngine.Random.Range(1, 3);
                randTimer = t + UnityEngine.Random.Range(minRandomTimer, maxRandomTimer);
                SetEnemyState(EnemyState.Patrol);
            }
        }
    }

    /// <summary>
    /// Both patrol timers are removed first so a repeated call cannot queue a second resume or
    /// pause. During replay playback no resume timer is added. Casual dialogue plays only in the
    /// gameplay camera state, with audio source 8 and voice-over idle and the enemy visible.
    /// </summary>
    private void MoveEnemyToPatrolIdleState()
    {
        timeManager.RemoveTimer(ResumeWalkFromPatrolIdleState);
        timeManager.RemoveTimer(PauseEnemyOnSearchState);

        if (shooting)
        {
            return;
        }
        MakeShootingFalse();

        patrolDisable = true;
        if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
        {
            if (UnityEngine.Random.Range(1, 9) < 5)
            {
                SetEnemyAnimationState(AnimationState.StandToSit);
            }
            else
            {
                SetEnemyAnimationState(AnimationState.Idle);
            }

            if(!GameManager.Instance.replayManager.playReplay)
                timeManager.AddTimer(4f, ResumeWalkFromPatrolIdleState, gameObject);
        }
        else
        {
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("PatrolIdle"))
            {
                SetEnemyAnimationState(AnimationState.PatrolIdle);
            }

            if (!GameManager.Instance.replayManager.playReplay)
                timeManager.AddTimer(2f, ResumeWalkFromPatrolIdleState, gameObject);
        }
        //Update Replay Data
        UpdateReplayData(EnemyData.ActionType.PatrolIdle);

        if (LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.Gameplay && !AudioSources.Instance.audioSources[8].isPlaying && !enemyController.isVOPlaying && isVisible)
        {
            enemyController.PlayCasualDialogue(this);
        }
    }

    /// <summary>
    /// Turns at patrol ends and, only when it turns, schedules PauseEnemyOnSearchState after
    /// randTimer seconds; randTimer is 0 if a previous pause already reset it.
    /// </summary>
    private void ResumeWalkFromPatrolIdleState()
    {
        timeManager.RemoveTimer(ResumeWalkFromPatrolIdleState);

        if (transform.position.x >= rightPatrolEndPosition.x)
        {
            IsFacingRight = false;
            speed = -propertiesComponent.walkSpeed;
            timeManager.AddTimer(randTimer, PauseEnemyOnSearchState, gameObject);
        }
        else if (transform.position.x <= leftPatrolEndPosition.x)
        {
            IsFacingRight = true;
            speed = propertiesComponent.walkSpeed;
            timeManager.AddTimer(randTimer, PauseEnemyOnSearchState, gameObject);
        }

        SetEnemyState(EnemyState.NormalWalk);
        UpdateReplayData(EnemyData.ActionType.Walk);
    }

    /// <summary>
    /// Re-enters Patrol only when the enemy is free to move and randNumber lies in the range above
    /// minRandomNumber and up to maxRandomNumber. Both rolls are then reset to 0, so one roll
    /// yields at most one pause.
    /// </summary>
    private void PauseEnemyOnSearchState()
    {
        timeManager.RemoveTimer(PauseEnemyOnSearchState);

        if (!IsEnemyFallDown && !IsOnStairCases && !isEnemyPaused && !enemykickedPlayer && forceWalkCompleted && !shooting && randNumber > minRandomNumber && randNumber <= maxRandomNumber)
        {
            SetEnemyState(EnemyState.Patrol);
        }
        randNumber = 0;
        randTimer = 0;
    }

    void Flip()
    {
        IsFacingRight = !IsFacingRight;
    }

    /// <summary>
    /// Facing comes from the sign of localScale.x, and Mathf.Sign returns 1 for 0, so a zero scale
    /// counts as facing right. The setter keeps the scale's magnitude and changes only its sign. It
    /// gives the health bar background the same sign and then updates the search progress bar
    /// direction.
    /// </summary>
    public bool IsFacingRight
    {
        get
        {
            return (Mathf.Sign(transform.localScale.x) >= 0);
        }

        set
        {
            Vector3 theScale = transform.localScale;
            theScale.x = Mathf.Abs(theScale.x) * (!value ? -1 : 1);
            transform.localScale = theScale;

            Vector3 healthPointsTempScale = HealthPointsBg.transform.localScale;
            healthPointsTempScale.x = Mathf.Abs(healthPointsTempScale.x);
            if (theScale.x < 0)
            {
                healthPointsTempScale.x = -Mathf.Abs(healthPointsTempScale.x);
            }
            HealthPointsBg.transform.localScale = healthPointsTempScale;
            CheckAndUpdateEnemyProgressBarDirectionInSearchState();
        }
    }

    /// <summary>
    /// During replay, visibility is only a Ground-layer line check between the two collider
    /// centers. Otherwise the raycast result is stored in canSeePlayer. The player is visible only
    /// if alive, active, not hidden, not in an elevator and accessible; for dogs, a player in the
    /// cling effect counts as accessible. A hacking player is visible whenever the ray reaches
    /// them, regardless of the other checks.
    /// </summary>
    private bool IsPlayerVisible()
    {
        if (GameManager.Instance.replayManager.playReplay)
        {
            Bounds bounds = boxCollider.bounds;
            Vector3 origin = bounds.center;
            Vector3 target = LevelManager.Instance.playerController.PlayerBoxCollider.bounds.center;


            if (CheckForGroundOrBalconyLayer(origin, target, LayerMask.NameToLayer("Ground")))
            {
                canSeePlayer = false;
                return false;
            }
            else
            {
                canSeePlayer = true;
                return true;
            }
        }
        canSeePlayer = RaycastToPlayer();

        bool hasPlayerJumpedInEnemyPosition = player.IsPlayerAccessible;

        //condition for cling NPC Dog Attacks
        if (player.InClingEffect)
        {
            if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
            {
                hasPlayerJumpedInEnemyPosition = true;
            }
        }

        if (player != null && !player.isDead && player.IsActive && canSeePlayer && !player.IsPlayerHidden && !player.playerInsiderElevator)
        {
            if (hasPlayerJumpedInEnemyPosition)
            {
                return true;
            }
        }

        if (player.isPlayerHacking && canSeePlayer)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The player is behind when (player x minus enemy x) times scale x is negative. Example:
    /// player at 2, enemy at 5 with scale 1 gives -3, so the enemy flips to face left; a difference
    /// of 0 gives Sign 1 and no flip.
    /// </summary>
    public void TargetHeroCharcter()
    {
        Vector3 playerTemp = player.transform.position;

        if (Mathf.Sign((playerTemp.x - transform.position.x) * transform.localScale.x) < 0)
        {
            Flip();
        }
    }

    /// <summary>
    /// ForceMove counts as seeing the player. Otherwise a ray is cast from the top of the enemy
    /// collider to the player collider's center, limited to that distance and to the Hero and
    /// Ground layers. Hitting the player first passes only if the angle is valid, which may start a
    /// repositioning move, or if the player is hacking. Hitting ground that belongs to
    /// GlassScattering passes only within secondary scope, and any other ground blocks sight.
    /// canSeePlayerFromGlass is set on every path.
    /// </summary>
    private bool RaycastToPlayer()
    {
        if (player == null)
            return false;

        if (currentState == EnemyState.ForceMove)
            return true;

        if (!isEnemyDied)
        {
            Vector3 fromPosition = new Vector3(boxCollider.bounds.center.x, boxCollider.bounds.center.y + boxCollider.size.y / 2, transform.position.z);
            Vector3 toPosition = new Vector3(player.PlayerBoxCollider.bounds.center.x, player.PlayerBoxCollider.bounds.center.y, player.transform.position.z);

            int heroLayerIndex = LayerMask.NameToLayer("Hero");
            // enemyLayerIndex holds the Ground layer index, so the mask covers Hero and Ground
            // only.
            int enemyLayerIndex = LayerMask.NameToLayer("Ground");

            LayerMask mask = (1 << heroLayerIndex) | (1 << enemyLayerIndex);
            RaycastHit2D hitRight = Physics2D.Raycast(fromPosition, toPosition - fromPosition, (toPosition - fromPosition).magnitude, (int)mask);

            if (hitRight && hitRight.collider != null)
            {
                GameObject objectDetected = hitRight.collider.gameObject;
                if (objectDetected.layer == heroLayerIndex)
                {
                    canSeePlayerFromGlass = false;
                   
                    if (CheckAndAdjustEnemyPositionIfNotAtValidAngleWithPlayer(fromPosition, toPosition) || player.isPlayerHacking)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (objectDetected.layer == enemyLayerIndex)
                {
                    //Check if player is breaking objects running, then check if player is in secondary scope range of enemy
                    if (objectDetected.GetComponentInParent<GlassScattering>() != null)
                    {
                        if (CanSeePlayerInSecondaryScope())
                        {
                            canSeePlayerFromGlass = true;
                        }
                        else
                        {
                            canSeePlayerFromGlass = false;
                        }
                        return canSeePlayerFromGlass;
                    }
                    else
                    {
                        canSeePlayerFromGlass = false;
                        return false;
                    }

                }
            }
        }
        canSeePlayerFromGlass = false;
        return false;
    }

    /// <summary>
    /// Valid angle, a fallen enemy or a dog passes at once. Otherwise, only when the player is
    /// paused and the enemy is not shooting, it steps walkSpeed times a random 1.2 to 2.0; for
    /// example, speed 2 times 1.5 gives 3. isPlayerOnRightSide is true when the enemy's x exceeds
    /// the player's. If false the enemy tries left, then right, then the left patrol end; if true
    /// it tries right, then left, then the right end. Returns true once a move starts and false
    /// while the player is not paused.
    /// </summary>
    private bool CheckAndAdjustEnemyPositionIfNotAtValidAngleWithPlayer(Vector3 fromPosition, Vector3 toPosition)
    {
        if (CheckEnemyAndPlayerAreAtValidAngle(fromPosition, toPosition) || enemyFallDown || propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs)
        {
            return true;
        }
        else
        {
            //Code to find the sorrounding position
            float randomOffset = UnityEngine.Random.Range(1.2f, 2.0f);
            float walkOffset = propertiesComponent.walkSpeed * randomOffset;


            if (player.isPaused && !shooting)
            {
                bool isPlayerOnRightSide = ((transform.position.x - player.transform.position.x) > 0) ? true : false;

                if (!isPlayerOnRightSide)
                {
                    if (transform.position.x - walkOffset > leftPatrolEndPosition.x)
                    {
                        Vector3 endPosition = new Vector3(transform.position.x - walkOffset, transform.position.y, transform.position.z);
                        speed = -propertiesComponent.walkSpeed * randomOffset;

                        MoveEnemyPositionToTargetPlayerForValidAngle(endPosition);
                    }
                    else if (transform.position.x + walkOffset < rightPatrolEndPosition.x)
                    {
                        speed = propertiesComponent.walkSpeed * randomOffset;
                        Vector3 endPosition = new Vector3(transform.position.x + walkOffset, transform.position.y, transform.position.z);
                        MoveEnemyPositionToTargetPlayerForValidAngle(endPosition);
                    }
                    else
                    {
                        speed = -propertiesComponent.walkSpeed * randomOffset;
                        Vector3 endPosition = leftPatrolEndPosition;
                        targetInForceState = true;
                        MoveEnemyPositionToTargetPlayerForValidAngle(endPosition);
                    }
                }
                else
                {
                    if (transform.position.x + walkOffset < rightPatrolEndPosition.x)
                    {
                        Vector3 endPosition = new Vector3(transform.position.x + walkOffset, transform.position.y, transform.position.z);
                        speed = propertiesComponent.walkSpeed * randomOffset;

                        MoveEnemyPositionToTargetPlayerForValidAngle(endPosition);
                    }
                    else if (transform.position.x - walkOffset > leftPatrolEndPosition.x)
                    {
                        speed = -propertiesComponent.walkSpeed * randomOffset;
                        Vector3 endPosition = new Vector3(transform.position.x - walkOffset, transform.position.y, transform.position.z);
                        MoveEnemyPositionToTargetPlayerForValidAngle(endPosition);
                    }
                    else
                    {
                        speed = propertiesComponent.walkSpeed * randomOffset;
                        Vector3 endPosition = rightPatrolEndPosition;
                        targetInForceState = true;
                        MoveEnemyPositionToTargetPlayerForValidAngle(endPosition);
                    }
                }

                return true;

            }

            return false;
        }
    }

    /// <summary>
    /// Only a vertical gap above 2 with a non-jumping player is tested. The two x conditions
    /// together accept any x, so the result depends only on the normalized y lying in -0.93..1.0.
    /// Example: the enemy 3 above and 1 aside gives y 0.949 and passes, while 3 below gives -0.949
    /// and fails.
    /// </summary>
    private bool CheckEnemyAndPlayerAreAtValidAngle(Vector3 enemyPosition, Vector3 playerPosition)
    {
        Vector3 vector = enemyPosition - playerPosition;
        double diff_hight = Mathf.Abs(vector.y);
        bool result = false;
        if (diff_hight > 2 && !player.IsJumping)
        {
            Vector3 diff_attack = (enemyPosition - playerPosition).normalized;
            if (diff_attack.x <= 0 && diff_attack.y >= -0.93f && diff_attack.y <= 1.0f)
            {
                result = true;
            }
            if (diff_attack.x >= 0 && diff_attack.y >= -0.93f && diff_attack.y <= 1.0f)
            {
                result = true;
            }
        }
        else
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Combines the secondary scope distance with CanDetectPlayer; both must pass.
    /// </summary>
    private bool CanSeePlayer()
    {
        return CanSeePlayerInSecondaryScope() && CanDetectPlayer();
    }

    /// <summary>
    /// Uses a strict less-than on the primary range and has no null check on player, unlike the two
    /// checks below.
    /// </summary>
    private bool CanSeePlayerInPrimaryScope()
    {
        return Vector3.Distance(player.transform.position, transform.position) < propertiesComponent.primaryScopeRange;
    }

    /// <summary>
    /// Strict less-than, so a player exactly at secondaryScopeRange is out of scope; a null player
    /// counts as out of scope.
    /// </summary>
    private bool CanSeePlayerInSecondaryScope()
    {
        if (player == null)
            return false;

        return Vector3.Distance(player.transform.position, transform.position) < propertiesComponent.secondaryScopeRange;
    }

    /// <summary>
    /// Same rule as the secondary check, using tertiaryScope as the limit.
    /// </summary>
    private bool CanSeePlayerInTertiaryScope()
    {
        if (player == null)
            return false;

        return Vector3.Distance(player.transform.position, transform.position) < propertiesComponent.tertiaryScope;
    }
}
