/*
 * Moves the player on foot, checks whether sneak-walking is allowed, starts jumps, dashes and
 * roll-overs, and records damage for replays. UpdateWalk either sets Rigidbody2D velocity from
 * movementDirection or, when any blocking state flag is set, hands off to
 * CheckAndUpdatePlayerWhenFallingFromMidAir, which handles falls, hide moves and landings.
 * StartJump and StartMidAirPauseJumpAfterShooting run the SetJumpParameters coroutine, which
 * stores jumpVector, jumpFinalPosition and jumpStartPosition after a 0.1 s delay. The dash and
 * jump range raycasts aim at that stored jumpFinalPosition. The IsJumping setter informs the enemy
 * controller and, when cleared, completes the turn and resets those jump fields.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Casts one ray from the transform position to jumpFinalPosition that can hit only Enemy or
    /// Ground colliders, and only the first hit counts. Ground in front of an enemy therefore
    /// returns false. An enemy hit returns true only if its EnemyPatrol is alive, standing and not
    /// disabled.
    /// </summary>
    private bool IsEnemyInDashAttackRange()
    {
        // In dash attack state, generally we do not have grounded row. Hence we are checking layer mask "Ground" and "Enemy".

        Vector2 origin = new Vector2(transform.position.x, transform.position.y);
        // The direction is left unnormalised because its magnitude is reused as the ray length, so
        // the ray stops exactly at the dash target.
        Vector2 direction = new Vector2(jumpFinalPosition.x, jumpFinalPosition.y) - origin;

        int enemyLayerIndex = LayerMask.NameToLayer("Enemy");
        int groundLayerIndex = LayerMask.NameToLayer("Ground");
        // Each layer index becomes one bit, so the mask lets the ray stop on either layer.
        LayerMask layerMask = (1 << enemyLayerIndex) | (1 << groundLayerIndex);

        RaycastHit2D hit = Physics2D.Raycast(origin, direction, direction.magnitude, layerMask);

        if ((bool?)hit != null && hit.collider != null)
        {
            GameObject enemyObj = hit.collider.gameObject;

            if (enemyObj.layer == enemyLayerIndex)
            {
                // Uses GetComponentInParent so a child collider of an enemy still resolves to the
                // EnemyPatrol on that object or an ancestor.
                EnemyPatrol enemyPatrolObj = enemyObj.GetComponentInParent<EnemyPatrol>();
                if (enemyPatrolObj != null)
                {
                    return (!enemyPatrolObj.isEnemyDied && !enemyPatrolObj.IsEnemyFallDown && !enemyPatrolObj.IsEnemyDisabled());
                }
            }
        }

        return false;

    }

    /// <summary>
    /// Uses the same ray as the dash check but starts it at the box collider centre, and returns
    /// the enemy instead of a bool. The enemy must also be less than 4 units away horizontally and
    /// 5 vertically from the transform. Example: player at (0,0) and enemy at (3.5,4.9) passes,
    /// while an enemy at (4,0) fails because both comparisons are strict.
    /// </summary>
    private EnemyPatrol IsEnemyInJumpAttackRange()
    {
        Vector2 origin = new Vector2(PlayerBoxCollider.bounds.center.x, PlayerBoxCollider.bounds.center.y);
        Vector2 direction = new Vector2(jumpFinalPosition.x, jumpFinalPosition.y) - origin;

        int enemyLayerIndex = LayerMask.NameToLayer("Enemy");
        int groundLayerIndex = LayerMask.NameToLayer("Ground");
        LayerMask layerMask = (1 << enemyLayerIndex) | (1 << groundLayerIndex);

        RaycastHit2D hit = Physics2D.Raycast(origin, direction, direction.magnitude, layerMask);

        if ((bool?)hit != null && hit.collider != null)
        {
            GameObject enemyObj = hit.collider.gameObject;

            if (enemyObj.layer == enemyLayerIndex)
            {
                EnemyPatrol enemyPatrolObj = enemyObj.GetComponentInParent<EnemyPatrol>();
                if (enemyPatrolObj != null)
                {
                    float xPos = Mathf.Abs(transform.position.x - enemyPatrolObj.transform.position.x);
                    float yPos = Mathf.Abs(transform.position.y - enemyPatrolObj.transform.position.y);
                    if (xPos < 4 && yPos < 5 && !enemyPatrolObj.isEnemyDied && !enemyPatrolObj.IsEnemyFallDown && !enemyPatrolObj.IsEnemyDisabled())
                    {
                        return enemyPatrolObj;
                    }
                }
            }
        }

        return null;
    }

    public bool IsActive
    {
        get
        {
            return this.isActive;
        }
        set
        {
            isActive = value;
        }
    }

    void UpdateWalk()
    {
        // A dead player falling from a balcony is pushed straight down at 70 units per second
        // until grounded, and the flag is cleared on landing. Both branches return, so no walking
        // logic runs while this holds.
        if (isDead && canFallFromBalcony)
        {
            if (IsGrounded)
            {
                canFallFromBalcony = false;
            }
            else
            {
                rigidBody.velocity = new Vector2(0, -70f);
            }
            return;
        }

        // Any of these flags means the player is not walking, so velocity is left to the fall and
        // hide handler. Combat mode also zeroes the animator Speed so the walk animation stops.
        if (isDashing || IsPlayerHidden || !IsActive || IsPlayerFallDown || isPlayerHacking || IsPlayerInCombatMode || isShooting ||
            InLassoAttack || InDogAttack || isInMeleeAttack || InClingEffect || FallingFromHang || fallingFromAirAfterPause || fallingFromAir 
            || playerInHideAttack || !IsPlayerAccessible || isEnemyStabbed)
        {
            if(IsPlayerInCombatMode)
            {
                animator.SetFloat("Speed", 0);
            }
            CheckAndUpdatePlayerWhenFallingFromMidAir();
            return;
        }

        // While walking to a mine spot, the input is replaced by a full step in the facing
        // direction. The y of 0.2 is always smaller than the x of 1, so the horizontal velocity
        // branch below is chosen.
        if (isMovingToPlaceMine && !isCufflinkMinePlaced)
        {
            if(IsFacingRight)
            {
                movementDirection.x = 1f;
            }
            else
            {
                movementDirection.x = -1f;
            }
            movementDirection.y = 0.2f;
        }

        // On a ladder only vertical input is kept, otherwise only horizontal input. Example: input
        // (0,1) off a ladder becomes (0,0), which falls into the horizontal branch and gives zero
        // velocity.
        var movement = new Vector2(!isInLadder ? movementDirection.x : 0, !isInLadder ? 0 : movementDirection.y);

        CheckAndFlip(movement.x);

        if (!inRollState)
        {
            if (movementDirection.magnitude > 0f)
            {
                // Speed comes from the velocity field (x off a ladder, y on one) only while there
                // is input. In roll state Speed is left as it is.
                animator.SetFloat("Speed", Mathf.Abs(!isInLadder ? velocity.x : velocity.y));
            }
            else
            {
                animator.SetFloat("Speed", 0);
            }
        }

        if (Mathf.Abs(movement.x) > 0)
        {
            // Sneak state is re-checked only while moving horizontally. The animator bool, the
            // sound and the volume change only when that state flips, so the sneak sound is not
            // restarted on every call.
            isSneakWalking = CanSneakWalk();

            if (animator.GetBool("Sneakwalk") != isSneakWalking)
            {
                inRollState = false;
                animator.SetBool("Sneakwalk", isSneakWalking);

                // The SneakWalkState blend value is 1 when CanShowHandAction("o59") is true, and 0
                // otherwise.
                if (!CanShowHandAction("o59"))
                {
                    animator.SetFloat("SneakWalkState", 0);
                }
                else
                {
                    animator.SetFloat("SneakWalkState", 1);
                }

                //AudioSource_3
                SoundManager.Instance.PlayMusic(AudioSources.Instance.audioSources[3], "sfx_sneakwalk", false,1f);

                //AudioSource_0
                AudioSources.Instance.audioSources[0].volume = 0.3f;
            }
        }

        float xx;
        float yy;

        if (isOnStaircases)
        {
            // Builds a unit vector along the slope from groundElevation in degrees, signed by the
            // horizontal direction. Example: at 30 degrees moving right it is (0.866, 0.5). Moving
            // left flips both signs, so the player goes down the slope.
            xx = Mathf.Sign(movement.x) * Mathf.Cos((groundElevation * Mathf.PI / 180)); // in case of movement.y considering just movement.x
            yy = Mathf.Sign(movement.x) * Mathf.Sin((groundElevation * Mathf.PI / 180)); // in case of movement.y considering just movement.x

            // With maxSpeed 25 and no sneaking, the 30-degree example gives (32.5, 18.75).
            // Sneaking uses 0.5 here, compared with 0.7 on flat ground. The return also skips the
            // downward push at the end.
            rigidBody.velocity = new Vector2(movement.x == 0 ? 0 : xx, movement.x == 0 ? 0 : yy) * maxSpeed * (!isSneakWalking ? 1.5f : 0.5f);

            return;
        }

        if (Mathf.Abs(movement.x) >= Mathf.Abs(movement.y))
        {
            // Only the sign of the input is used, so ground speed is fixed at maxSpeed*1.5 (37.5
            // at 25) or maxSpeed*0.7 when sneaking, whatever the input size.
            rigidBody.velocity = new Vector2(movement.x == 0 ? 0 : Mathf.Sign(movement.x), 0) * maxSpeed * (!isSneakWalking ? 1.5f : 0.7f);
        }
        else
        {
            // Vertical ladder movement is allowed only while no enemy is targeting the player;
            // otherwise the player stops.
            if (!isPlayerTargeted && Mathf.Abs(movement.y) > 0)
            {
                rigidBody.velocity = new Vector2(0, movement.y == 0 ? 0 : Mathf.Sign(movement.y)) * maxSpeed * (!isSneakWalking ? 1.5f : 0.7f);
            }
            else
            {
                rigidBody.velocity = Vector2.zero;
            }
        }

        // With no ladder, staircase, ground, jump, dash or fall state, the vertical velocity is
        // replaced by -80 and the horizontal velocity is kept, so the player drops off ledges
        // while walking.
        if (!IsInLadder && !IsOnStaircases && !IsGrounded && !IsJumping && !isDashing && !fallingFromAir && !fallingFromAirAfterPause && !FallingFromHang)
        {
            rigidBody.velocity = new Vector2(rigidBody.velocity.x, -80f);
        }

    }

    /// <summary>
    /// Handles the non-walking states in a fixed order: air fall, then hide attack or hide (both
    /// return early and skip the rest), then fall after a pause, the knocked-down balcony probe,
    /// and the cling or hang fall.
    /// </summary>
    void CheckAndUpdatePlayerWhenFallingFromMidAir()
    {
        if (fallingFromAir)
        {
            if (IsGrounded)
            {
                fallingFromAir = false;
            }
            else
            {
                // While stabbing an enemy, the fall follows stabEndDirection instead of dropping
                // straight down.
                if (isEnemyStabbed)
                {
                    rigidBody.velocity = stabEndDirection;
                }
                else
                {
                    rigidBody.velocity = new Vector2(0, -70f);
                }
            }
        }

        if (playerInHideAttack && isEnemyStabbed)
        {
            // The attack fires once the player is within 0.2 units vertically of the hide attack
            // position and still hidden. Movement toward that position continues on every call.
            if (Math.Abs(transform.position.y - hideAttackPosition.y) < 0.2f && IsPlayerHidden)
            {
                AttackEnemyInHideState();
            }
            UpdateHideAttackMovement();
            return;
        }
        else if(IsPlayerHidden)
        {
            // The hideEndTriggered check makes TriggerHideEnd run only once after reaching within
            // 0.1 units of the hide position.
            if (Math.Abs(transform.position.y - hidePosition.y) < 0.1f && !hideEndTriggered)
            {
                TriggerHideEnd();
            }
            UpdateHideMovement();
            return;
        }

        if (fallingFromAirAfterPause)
        {
            if (IsGrounded)
            {
                fallingFromAirAfterPause = false;
                SetIdleState();
            }
            else
            {
                rigidBody.velocity = new Vector2(0, -80f);
            }
        }

        // A knocked-down player probes 0.5 units downward from a point offset away from the
        // kicking enemy, using the collider's height as the horizontal offset. Example: enemy on
        // the left and height 3 means the probe starts 3 units to the right. Finding ground there
        // clears the flag and starts the get-up.
        if(IsPlayerFallDown && canFallFromBalcony)
        {
            bool isEnemyOnLeft = enemyKicked.transform.position.x < transform.position.x;
            var startRay = transform.position + new Vector3(PlayerBoxCollider.bounds.size.y * (isEnemyOnLeft ? 1 : -1), 0);
            var endRay = startRay + new Vector3(0, -0.5f);
            RaycastHit2D hitay = Physics2D.Linecast(startRay, endRay, (1 << LayerMask.NameToLayer("Ground")));
            if ((bool?)hitay != null && hitay.collider != null)
            {
                if(PlayerCollider.enabled)
                {
                    canFallFromBalcony = false;
                    GetUpWithDelay();
                }
            }
        }

        // This block uses the isGrounded field, while the rest of the method uses the IsGrounded
        // property. The landing effect plays only when the balcony flag is set and no stab is in
        // progress. Otherwise the player falls at 50 units per second.
        if (InClingEffect || FallingFromHang)
        {
            if (isGrounded)
            {
                if (canFallFromBalcony)
                {
                    if (!isEnemyStabbed)
                        TriggerPlayerLandingEffect();
                }
            }
            else
            {
                if (canFallFromBalcony)
                {
                    if (isEnemyStabbed)
                    {
                        rigidBody.velocity = stabEndDirection;
                    }
                    else
                    {
                        rigidBody.velocity = new Vector2(0, -50f);
                    }
                }
            }
        }
    }
    /// <summary>
    /// MoveTowards caps each step at 150*deltaTime and never overshoots. Example: a deltaTime of
    /// 0.02 moves at most 3 units. x and y go through the Rigidbody2D, and z is written to the
    /// transform because Rigidbody2D ignores it.
    /// </summary>
    void UpdateHideAttackMovement()
    {
        float hideSpeed = 150f;

        // Move towards hide attack position
        Vector3 newPos = Vector3.MoveTowards(transform.position, hideAttackPosition, hideSpeed * Time.deltaTime);

        // Apply the position to the Rigidbody2D
        rigidBody.MovePosition(new Vector2(newPos.x, newPos.y));

        // Update z-axis separately
        transform.position = new Vector3(transform.position.x, transform.position.y, newPos.z);
    }

    void UpdateHideMovement()
    {
        // This works like the hide attack move but at 70 units per second, toward hidePosition.
        float hideSpeed = 70f; // Adjust speed as needed

        // Move towards hide position
        Vector3 newPos = Vector3.MoveTowards(transform.position, hidePosition, hideSpeed * Time.deltaTime);

        // Apply the position to the Rigidbody2D
        rigidBody.MovePosition(new Vector2(newPos.x, newPos.y));

        // Update z-axis separately
        transform.position = new Vector3(transform.position.x, transform.position.y, newPos.z);
    }


    /// <summary>
    /// Returns true only when grounded, standing, out of combat and not placing a mine. Two
    /// 12.5-unit rays are cast left and right from 2.5 units above the position. When an enemy is
    /// hit first on a side, that side allows sneaking only if the player is behind an unalerted,
    /// active enemy facing the same way. If both sides hit enemies, both must allow it. If no enemy
    /// is hit, the result is false.
    /// </summary>
    private bool CanSneakWalk()
    {
        if (isGrounded && !IsPlayerFallDown && !IsPlayerInCombatMode && !isMovingToPlaceMine && isCufflinkMinePlaced)
        {
            bool isRayTriggeredThroughEnemyInLeft = false;
            bool isRayTriggeredThroughEnemyInRight = false;
            bool isEnemyPositionLeftOfPlayer = false;
            bool isEnemyPositionRightOfPlayer = false;

            // Raycasts fired from eye height
            Vector2 originForSneakWalk = new Vector2(transform.position.x, transform.position.y + 2.5f);
            int enemyLayerIndex = LayerMask.NameToLayer("Enemy");
            int groundLayerIndex = LayerMask.NameToLayer("Ground");
            LayerMask layerMask = (1 << enemyLayerIndex) | (1 << groundLayerIndex);

            // For Left
            RaycastHit2D hit = Physics2D.Raycast(originForSneakWalk, Vector2.left, !isSneakWalking ? 12.5f : 12.5f, layerMask);
            if ((bool?)hit != null && hit.collider != null)
            {
                GameObject enemyObj = hit.collider.gameObject;
                if (enemyObj.layer == enemyLayerIndex)
                {
                    EnemyPatrol enemyPatrolObj = enemyObj.GetComponentInParent<EnemyPatrol>();
                    if (enemyPatrolObj != null)
                    {
                        isRayTriggeredThroughEnemyInLeft = true;

                        // Behind means both face right with the player further left, or both face
                        // left with the player further right. Example: player at x=0 facing right
                        // and enemy at x=5 facing right passes.
                        if((enemyPatrolObj.IsFacingRight && IsFacingRight && transform.position.x < enemyPatrolObj.transform.position.x) ||
                            (!enemyPatrolObj.IsFacingRight && !IsFacingRight && transform.position.x > enemyPatrolObj.transform.position.x))
                        {
                            isEnemyPositionLeftOfPlayer = true;
                        }

                        // Overwrites the facing result with an AND of all the enemy and player
                        // conditions, so the geometry alone never allows sneaking.
                        isEnemyPositionLeftOfPlayer = !enemyPatrolObj.playerDetected && !enemyPatrolObj.isEnemyDied && !enemyPatrolObj.inForceSusipiciousMode
                            && isEnemyPositionLeftOfPlayer && !IsInLadder && !IsPlayerHidden && !enemyPatrolObj.isEnemySpawnedAtLift
                            && !enemyPatrolObj.spawnEnemyWalking && !enemyPatrolObj.IsEnemyDisabled() && !IsPlayerInAttackState();
                    }
                }
            }

            // For Right
            RaycastHit2D hitt = Physics2D.Raycast(originForSneakWalk, Vector2.right, !isSneakWalking ? 12.5f : 12.5f, layerMask);
            if ((bool?)hitt != null && hitt.collider != null)
            {
                GameObject enemyObj = hitt.collider.gameObject;
                if (enemyObj.layer == enemyLayerIndex)
                {
                    EnemyPatrol enemyPatrolObj = enemyObj.GetComponentInParent<EnemyPatrol>();

                    // Here the hit flag is set before the EnemyPatrol null check, so an
                    // Enemy-layer collider without one makes the right side count as hit with
                    // sneaking disallowed.
                    isRayTriggeredThroughEnemyInRight = true;

                    if (enemyPatrolObj != null)
                    {
                        if ((enemyPatrolObj.IsFacingRight && IsFacingRight && transform.position.x < enemyPatrolObj.transform.position.x) ||
                            (!enemyPatrolObj.IsFacingRight && !IsFacingRight && transform.position.x > enemyPatrolObj.transform.position.x))
                        {
                            isEnemyPositionRightOfPlayer = true;
                        }

                        isEnemyPositionRightOfPlayer = !enemyPatrolObj.playerDetected && !enemyPatrolObj.isEnemyDied && !enemyPatrolObj.inForceSusipiciousMode
                            && isEnemyPositionRightOfPlayer && !IsInLadder && !IsPlayerHidden && !enemyPatrolObj.isEnemySpawnedAtLift
                            && !enemyPatrolObj.spawnEnemyWalking && !enemyPatrolObj.IsEnemyDisabled() && !IsPlayerInAttackState();
                    }
                }
            }

            //There are enemies in both left and right of player.
            if (isRayTriggeredThroughEnemyInLeft && isRayTriggeredThroughEnemyInRight)
            {
                return isEnemyPositionLeftOfPlayer && isEnemyPositionRightOfPlayer;
            }

            if (isRayTriggeredThroughEnemyInLeft)
            {
                return isEnemyPositionLeftOfPlayer;
            }

            if (isRayTriggeredThroughEnemyInRight)
            {
                return isEnemyPositionRightOfPlayer;
            }
        }
        return false;
    }

    public void StopSneakWalk()
    {
        isSneakWalking = false;
        animator.SetBool("Sneakwalk", isSneakWalking);
    }

    public void StartJump(Vector2 jumpDirection, Vector2 finalJumpPosition, Vector2? pausePoint, float totalMagnitude)
    {
        // A knocked-down player cannot jump. Otherwise the sneak sound stops and GoToIdle is
        // reset, so a pending idle transition cannot override JumpStart.
        if (IsPlayerFallDown)
        {
            return;
        }

        if (GameManager.Instance.replayManager.playReplay)
        {
            animator.SetFloat("Speed", 0);
        }
        SoundManager.Instance.Stop("sfx_sneakwalk");

        animator.ResetTrigger("GoToIdle");
        animator.SetTrigger("JumpStart");
        isInIdleState = false;

        StartCoroutine(SetJumpParameters(jumpDirection, finalJumpPosition, pausePoint, totalMagnitude));
    }


    /// <summary>
    /// Turns on the obstacle collider, then waits 0.1 s before setting IsJumping, which triggers
    /// the setter's enemy updates. If the player is clinging at that moment the coroutine stops,
    /// and the jump fields keep their previous values. Otherwise it ends the pause, hides the
    /// weapon panel and leaves any ladder, making its top collider solid again.
    /// </summary>
    IEnumerator SetJumpParameters(Vector2 jumpDirection, Vector2 finalJumpPosition, Vector2? pausePoint, float totalMagnitude)
    {
        PlayerObstacleCollider.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        IsJumping = true;
        MaximumJumpVector = Vector2.zero;

        if (InClingEffect)
        {
            yield break;
        }

        EndPauseState();
        LevelManager.Instance.mainDriver.EnableOrDisableWeaponSelectionPanel(false);
        fallingFromAirAfterPause = false;

        if (isInLadder)
        {
            if (currentLadderStop != null && currentLadderStop.topBaseCollider != null)
            {
                currentLadderStop.topBaseCollider.isTrigger = false;
            }
            IsInLadder = false;
        }

        isPaused = false;

        // Adds one push per axis from the direction's signs, 7 when y is below 15 and 2 otherwise.
        // Unity's Mathf.Sign returns 1 for 0. Example: (10,8) becomes (17,15), and (-5,20) becomes
        // (-7,22).
        Vector2 addedVector = new Vector2(Mathf.Sign(jumpDirection.x), Mathf.Sign(jumpDirection.y));
        if (jumpDirection.y < 15)
        {
            addedVector *= 7;
        }
        else
        {
            addedVector *= 2;
        }

        jumpVector = jumpDirection + addedVector;
        jumpFinalPosition = finalJumpPosition;
        jumpStartPosition = transform.position;
        jumpMagnitude = totalMagnitude;
        pausedPosition = pausePoint;

        // Skips turning for a mid-air shoot fall.
        if (!isFallingFromMidAirShoot)
        {
           CheckAndFlip(jumpVector.Value.x);
        }
        // Invoke finds the method by its name string, so a rename must update this text as well.
        Invoke("TriggerEnemyShoot", 0.2f);
        JumpStartPosition = transform.position;
        TurnIndicator.SetActive(false);
        //AudioSource_4
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_hero_jump", false);

        stopPlayerTween();
    }
    /// <summary>
    /// Picks a roll animation trigger by weapon type, and Lasso reuses the knife roll trigger.
    /// IsJumping is set at once here and again when SetJumpParameters ends its delay.
    /// </summary>
    void StartMidAirPauseJumpAfterShooting(Vector2 jumpDirection, Vector2 finalJumpPosition, Vector2? pausePoint, float totalMagnitude, string weaponCode)
    {
        WeaponType weaponType = GetWeaponType(weaponCode);
        if (weaponType == WeaponType.Gun)
        {
            animator.SetTrigger("MidAirShootRoll");
        }
        else if( weaponType == WeaponType.UmbrellaGun)
        {
            animator.SetTrigger("MidAirUmbrellaRoll");
        }
        else if (weaponType == WeaponType.AutomaticRiffle)
        {
            animator.SetTrigger("MidAirRiffleShootRoll");
        }
        else if (weaponType == WeaponType.PoisonDart)
        {
            animator.SetTrigger("MidAirDartShootRoll");
            Invoke("TriggerEnemyShoot", 0.2f);
        }
        else if (weaponType == WeaponType.Knife)
        {
            animator.SetTrigger("MidAirKnifeAttackRoll");
            Invoke("TriggerEnemyShoot", 0.2f);
        }
        else if (weaponType == WeaponType.Lasso)
        {
            animator.SetTrigger("MidAirKnifeAttackRoll");
        }

        IsJumping = true;
        StartCoroutine(SetJumpParameters(jumpDirection, finalJumpPosition, pausePoint, totalMagnitude));
    }

    IEnumerator setJump()
    {
        yield return new WaitForEndOfFrame();
        IsJumping = true;
    }

    private void disablePlayerObstacleCollider()
    {
        PlayerObstacleCollider.gameObject.SetActive(false);
    }

    /// <summary>
    /// After 2 seconds, re-enables every collider in the hit array tagged Obstacles. Entries
    /// without a collider are skipped.
    /// </summary>
    IEnumerator reEanableCollider(RaycastHit2D[] allHit)
    {
        yield return new WaitForSeconds(2);
        for (int i = 0; i < allHit.Length; i++)
        {
            if (allHit[i].collider != null && allHit[i].transform.tag == "Obstacles")
            {
                allHit[i].collider.enabled = true;
            }
        }
    }

    public void SetJumpStartTrigger()
    {
        // The anticipation plays only when not clinging, on a ladder or knocked down. Sneak
        // walking is stopped first so the two animations do not overlap.
        if (!InClingEffect && !IsInLadder && !IsPlayerFallDown)
        {
            StopSneakWalk();
            isInIdleState = false;
            animator.SetTrigger("JumpAnticipation");
        }
    }

    public void SetDashStartTrigger()
    {
        if (!InClingEffect)
        {
            // Checks base-layer state 0 so the trigger is not queued again while anticipation is
            // already playing.
            if(!animator.GetCurrentAnimatorStateInfo(0).IsName("DashAnticipation"))
            animator.SetTrigger("DashAnticipation");
        }
    }

    /// <summary>
    /// Unlike a jump, a dash takes effect at once. Velocity is zeroed and isDashing is set first,
    /// so UpdateWalk's blocking check stops walking right away.
    /// </summary>
    public void StartDash(Vector2 jumpDirection, Vector2 finalJumpPosition)
    {
        if (IsPlayerFallDown)
        {
            return;
        }
        SetVelocityZero();
        isDashing = true;
        if (GameManager.Instance.replayManager.playReplay)
        {
            animator.SetFloat("Speed", 0);
        }
        SoundManager.Instance.Stop("sfx_sneakwalk");
        MaximumJumpVector = Vector2.zero;

        if (IsInLadder)
        {
            if (currentLadderStop != null && currentLadderStop.topBaseCollider != null)
            {
                currentLadderStop.ExitFromLadderFromDash();
            }
            IsInLadder = false;
        }

        //AudioSource_4
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_herodash", false);

        jumpVector = jumpDirection;
        jumpFinalPosition = finalJumpPosition;
        jumpStartPosition = transform.position;
        LevelManager.Instance.mainDriver.EnableOrDisableWeaponSelectionPanel(false);
        Invoke("TriggerEnemyShoot", 0.05f);
        isInIdleState = false;
        // Dashing from a cling or hang becomes a fall. FallingFromHang hands the descent to the
        // mid-air fall handler, and the constraints are reduced to a rotation freeze only.
        if (InClingEffect)
        {
            InClingEffect = false;
            FallingFromHang = true;
            animator.SetTrigger("HangToFall");
            if (isHanging)
            {
                animator.SetFloat("ClingOrHangToFall", 1);
            }
            else if (isClinging)
            {
                animator.SetFloat("ClingOrHangToFall", 0);
            }
            rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
        }
        else
        {
            animator.SetTrigger("Dash");
            // Uses DashState 0 when the target is more than 2 units higher or lower, and 1
            // otherwise. Example: from y=0 to y=3 gives 0.
            if (Mathf.Abs(transform.position.y - finalJumpPosition.y) > 2)
            {
                animator.SetFloat("DashState", 0);
            }
            else
            {
                animator.SetFloat("DashState", 1);
            }
            CheckAndFlip(jumpVector.Value.x);
            EndPauseState();
        }
        JumpStartPosition = transform.position;
        // Resets depth to playerZvalue, since hide movement can change z.
        transform.position = new Vector3(transform.position.x, transform.position.y, playerZvalue);
        TurnIndicator.SetActive(false);
        // Re-arms the one-shot animation flags for this dash.
        jumpEndAnimationOnlyOnce = true;
        playerAttackAnimationOnlyOnce = true;
        enemyHitAnimationOnlyOnce = true;
    }

    /// <summary>
    /// Reads and writes inRollState and maxSpeed through LevelManager.Instance.playerController,
    /// while EndRollOver uses this instance. A round trip therefore needs that reference to be this
    /// player. The roll raises maxSpeed to 30 for 1.455 s, and RunState is 1 with the umbrella gun
    /// and -1 otherwise.
    /// </summary>
    public void StartRollOver()
    {
        if (!LevelManager.Instance.playerController.inRollState)
        {
            LevelManager.Instance.playerController.maxSpeed = 30;
            if (weaponType == WeaponType.UmbrellaGun)
            {
                animator.SetFloat("RunState", 1);
            }
            else
            {
                animator.SetFloat("RunState", -1);
            }
            inRollState = true;
            float totalDuration = 1.455f;
            Invoke("EndRollOver", totalDuration);
        }
    }

    public void EndRollOver()
    {
        // Restores the fixed value 25 rather than any speed saved before the roll.
        maxSpeed = 25;
        animator.SetFloat("RunState", 0);
        inRollState = false;
    }

    public bool IsJumping
    {
        get
        {
            return isJumping;
        }
        // Every assignment, even of the same value, makes the enemy controller re-check targeting.
        // Setting true disables the stab button and raises OnJumpStart. Setting false clears the
        // start position, then either only clears a forced full jump in combat, or completes the
        // turn and resets the jump target and start.
        set
        {
            isJumping = value;
            LevelManager.Instance.enemyController.CanEnemiesTargetPlayer();
            if (isJumping)
            {
                LevelManager.Instance.enemyController.DisableStealthKillStabButton();
                OnJumpStart?.Invoke();
            }
            else
            {
                JumpStartPosition = Vector3.zero;
                if (IsPlayerInCombatMode && isForceFullJump)
                {
                    isForceFullJump = false;
                    return;
                }
                HandlePlayersTurnCompletion();
                isForceFullJump = false;
                jumpFinalPosition = Vector3.zero;
                jumpStartPosition = Vector2.zero;
                playerKickedEnemy = false;
            }
        }
    }

    /// <summary>
    /// Writes the field directly, so none of the setter's enemy or turn updates run.
    /// </summary>
    public void Jump(bool jumping)
    {
        isJumping = jumping;
    }

    public Vector2 MaximumJumpVector
    {
        get
        {
            return maximumJumpVector;
        }
        set
        {
            maximumJumpVector = value;
        }
    }

    /// <summary>
    /// Does nothing in the tutorial or during replay playback. Otherwise it saves a health record
    /// for the replay, then applies the damage. Analytics run only for a positive enemy id in
    /// manual campaign levels, and the default id of 0 skips them.
    /// </summary>
    public void CheckAndDie(int livesToDeduct = 1, long enemyId = 0, bool isSentryGunHit = false, string triggerName = null, EnemyType enemyType = EnemyType.kNone,
         bool fallDownEffect = false)
    {
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
            return;
        }
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData playerData = new PlayerData();
            playerData.playerPosition = this.transform.position;
            playerData.actionType = PlayerData.ActionType.Movement;
            playerData.touchState = TouchState.None;
            playerData.movementType = PlayerData.MovementType.Health;
            playerData.lifes = livesToDeduct;
            playerData.sentryGunHit = isSentryGunHit;
            playerData.triggerName = triggerName;
            GameManager.Instance.replayManager.saveSlots(playerData);
            CheckAndUpdateHealth(livesToDeduct, enemyId, isSentryGunHit, triggerName, enemyType);
            if (enemyId > 0 && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
            {
                UpdateAnalytics(enemyId);
            }
            playerData.enemyType = enemyType;
        }
    }
}
