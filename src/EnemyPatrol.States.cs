/*
 * Runs a patrolling enemy's per-frame behaviour as a state machine kept in currentState. Update
 * drives each frame through early exits (editor mode, collapse, death, AR camera, replay playback,
 * a combat delay, blocking conditions) and two forced-move states, then patrol movement and
 * detection. Detection escalates NormalWalk to Aware to Alert, and losing sight leads to Search or
 * back to NormalWalk. SetEnemyState sets currentState first and then runs that state's entry
 * method, which may itself switch state again. Entry methods share the flags patrolDisable,
 * playerDetected, forceWalkCompleted and surprisedAnimationPlaying, and schedule follow-ups on
 * timeManager timers owned by gameObject, usually clearing that object's timers first.
 */
using UnityEngine;

public partial class EnemyPatrol : MonoBehaviour
{
    /// <summary>
    /// Returns true only after targeting the player from Search or SearchAware, which ends Update's
    /// frame. The player must be visible, standing, targetable, in front of the enemy and inside
    /// the tertiary scope. The front test multiplies the x offset by localScale.x; Unity's
    /// Mathf.Sign returns 1 for zero, so a player at exactly the enemy's x also counts as in front.
    /// </summary>
    bool CheckAndTargetPlayerInSearchState(bool isPlayerVisible)
    {
        if (currentState == EnemyState.Search || currentState == EnemyState.SearchAware) {

            if (isPlayerVisible && !player.IsPlayerFallDown && player.CanPlayerTargeted() && Mathf.Sign((player.transform.position.x - transform.position.x) * transform.localScale.x) > 0 && CanSeePlayerInTertiaryScope()) {
                TargetPlayerInSearchState();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Moves the enemy by speed along x, keeps it inside the patrol ends while attacking, and
    /// reverses speed at the turning ends when not attacking. In Search the turning ends come from
    /// patrolRight/LeftEndPosition, but the attack clamp always uses right/leftPatrolEndPosition.
    /// </summary>
    void UpdateEnemyPatrolPosition()
    {
        var rightPos = rightPatrolEndPosition;
        var leftPos = leftPatrolEndPosition;
        if (currentState == EnemyState.Search) {
            rightPos = patrolRightEndPosition;
            leftPos = patrolLeftEndPosition;
        }

        if (IsOnStairCases == true) {
            // Staircase sets the step height for the walk direction on entry, so walking the other
            // way reverses the vertical step.
            var y = Mathf.Sign(speed) * stairEntryDirection * Mathf.Sin(groundElevation * Mathf.Deg2Rad) * 0.13f;
            // Horizontal step is speed times frame time, e.g. speed 2 at 0.02 s moves 0.04 units,
            // plus the stair rise computed above.
            Vector3 newPos = new Vector3((transform.position.x + Vector3.right.x * speed * Time.deltaTime), transform.position.y + y, transform.position.z);
            // While attacking, a step that would leave the patrol range is refused and the enemy
            // snaps to the end it faces; the snap copies that end's full position, y and z
            // included.
            if (inAttack) {
                if (newPos.x >= leftPatrolEndPosition.x && newPos.x <= rightPatrolEndPosition.x) {
                    transform.position = newPos;
                }
                else {
                    if (IsFacingRight) {
                        transform.position = rightPatrolEndPosition;
                    }
                    else {
                        transform.position = leftPatrolEndPosition;
                    }
                }
            }
            else
            {
                transform.position = newPos;
            }
        }
        else
        {
            // Off stairs only x changes, so y and z stay as they were.
            var pos = transform.position;
            pos.x = pos.x + Vector3.right.x * speed * Time.deltaTime;
            if (inAttack) {
                if (pos.x >= leftPatrolEndPosition.x && pos.x <= rightPatrolEndPosition.x) {
                    transform.position = pos;
                }
                else {
                    if (IsFacingRight) {
                        transform.position = rightPatrolEndPosition;
                    }
                    else {
                        transform.position = leftPatrolEndPosition;
                    }
                }
            }
            else
            {
                transform.position = pos;
            }
        }


        // Turning happens only outside an attack. Requiring the facing direction keeps an enemy
        // that has already turned back from being flipped again on the next frame while it is
        // still past the end.
        if (!inAttack) {
            if (transform.position.x >= (rightPos.x) && IsFacingRight) {

                // A ForceAlert walk ends on reaching an end even when the flip below is
                // suppressed.
                if(currentState == EnemyState.ForceAlert) {
                    OnForceWalkCompletion();
                }

                // On stairs or with patrol disabled the enemy keeps its speed and does not turn at
                // the end.
                if (!IsOnStairCases && !patrolDisable) {
                    if (currentState == EnemyState.NormalWalk && TurnIndicator.activeInHierarchy) {
                        TurnIndicator.SetActive(false);
                    }
                    speed *= -1;
                    // Called after speed changes sign, so it sees the new direction.
                    UpdateEnemyMovement();
                }
            }
            else if (transform.position.x <= (leftPos.x) && !IsFacingRight) {
                if (currentState == EnemyState.ForceAlert) {
                    OnForceWalkCompletion();
                }

                if (!IsOnStairCases && !patrolDisable) {
                    speed *= -1;
                    if (currentState == EnemyState.NormalWalk && TurnIndicator.activeInHierarchy) {
                        TurnIndicator.SetActive(false);
                    }
                    UpdateEnemyMovement();
                }
            }
        }

        // Runs after any turn above, so the search progress bar follows the direction of this
        // frame.
        if (currentState == EnemyState.Search) {
            CheckAndUpdateEnemyProgressBarDirectionInSearchState();
        }
    }
    /// <summary>
    /// Offers a stealth kill only while the enemy is unalerted (no forced suspicion, not spawned at
    /// a lift, player not detected) and the player sneak-walks, visible and on the ground. The
    /// player must be within 6 units horizontally and 2 vertically, e.g. 5.5 and 1.2 qualifies.
    /// Facing is not checked.
    /// </summary>
    void CheckAndEnableStealthKillStabButton(bool isPlayerVisible)
    {
        if (stabIndex == 0) {

            if (!inForceSusipiciousMode && !isEnemySpawnedAtLift && !playerDetected) {

                if (isPlayerVisible && !player.IsJumping && !player.isDashing) {
                    if (player.isSneakWalking) {

                        if (Mathf.Abs(player.transform.position.x - transform.position.x) < 6) {

                            if (Mathf.Abs(player.transform.position.y - transform.position.y) < 2 && !isEnemySpawned) {

                                // Dog types do not get the stab button and go straight to the dog
                                // jump state instead.
                                if (propertiesComponent.currentEnemyType != EnemyType.kDogs && propertiesComponent.currentEnemyType != EnemyType.kRobotDogs) {
                                    EnableStabButton(2);
                                }
                                else {
                                    MoveToDogJumpState(0);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    void CheckAndAlertEnemyIfEncounteredWithDeadBody()
    {
        // Only casts when the controller reports a dead enemy on this enemy's floor.
        if (enemyController.GetSameFloorDeadEnemiesCount(this) > 0) {
            Vector2 rayOrigin = new Vector2(transform.position.x, transform.position.y + 0.4f);
            // The ray starts 0.4 above the enemy's position and runs 8 units level toward the side
            // it faces.
            Vector2 rayDirection = new Vector2(transform.position.x + (!IsFacingRight ? -8 : 8), rayOrigin.y);
            Vector2 directionVectors = rayDirection - rayOrigin;
            float magnitude = directionVectors.magnitude;
            int enemyLayer = LayerMask.NameToLayer("Enemy");
            int groundLayer = LayerMask.NameToLayer("Ground");
            LayerMask viewMask = (1 << enemyLayer) | (1 << groundLayer);

            // RaycastAll returns every collider along the ray, ground included. The layer test
            // below skips ground hits, so only enemy colliders within the 8 units are examined.
            RaycastHit2D[] hit2Ds = Physics2D.RaycastAll(rayOrigin, directionVectors, directionVectors.magnitude, viewMask);
            if (hit2Ds != null && hit2Ds.Length > 0) {
                for (int i = 0; i < hit2Ds.Length; i++) {
                    if (hit2Ds[i]) {
                        if (hit2Ds[i].collider != null) { 

                            GameObject hitObject = hit2Ds[i].collider.gameObject;
                            if (hitObject.layer == enemyLayer) {

                                EnemyPatrol enemyPatrol = hitObject.GetComponentInParent<EnemyPatrol>();

                                // A dead body reacts once: isSeenByEnemy is set and its collider
                                // disabled, so later rays from this or any other enemy no longer
                                // find it. The id test keeps an enemy from reacting to its own
                                // collider.
                                if (enemyPatrol != null && enemyPatrol.isEnemyDied && enemyPatrol.id != id && !enemyPatrol.isSeenByEnemy) {
                                    enemyPatrol.isSeenByEnemy = true;
                                    AlertCurrentEnemy();
                                    enemyPatrol.boxCollider.enabled = false;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Frame logic; the order of the early returns decides which systems still run in each
    /// situation.
    /// </summary>
    void Update()
    {
        if (LevelManager.Instance.EditorEnabled) {
            return;
        }

        // A collapsed enemy skips everything, including the landing check below.
        if (isCollapsed) {
            return;
        }

        // The landing check runs before the death test, so a dead enemy falling from a balcony
        // still stops at the ground.
        if (canFallFromBalcony && CheckForGround()) {
            StopEnemyFallingAtGround();
        }

        if (isEnemyDied || LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode) {
            return;
        }

        // In NormalWalk and Patrol, visibility is computed only when the player is inside the
        // tertiary scope; otherwise both visibility flags are cleared. In other states it is
        // computed every frame.
        if (currentState == EnemyState.NormalWalk || currentState == EnemyState.Patrol) {
            if (!CanSeePlayerInTertiaryScope()) {
                isPlayerVisible = false;
                canSeePlayer = false;
            }
            else {
                isPlayerVisible = IsPlayerVisible();
            }
        }
        else {
            isPlayerVisible = IsPlayerVisible();
        }

        // During replay playback, only the scope visual and the room check run, and no movement or
        // state logic follows.
        if (GameManager.Instance.replayManager.playReplay) {

            if (!patrolDisable) {
                ScopeControls();
            }

            if (spawnEnemyWalking && isPlayerVisible && Vector2.Distance(player.transform.position, transform.position) < 11.0f && IsEnemyAndPlayerAreInSameRoom()) {
                CheckEnemyIsInPlayerRoom(true);
            }
            return;
        }


        // An enemy walking in from its spawn moves by speed with no patrol-end limits. This runs
        // before the combat delay below, so it keeps walking while the delay counts down.
        if (spawnEnemyWalking == true) {
            Vector3 pos = transform.position;
            pos.x = pos.x + Vector3.right.x * speed * Time.deltaTime;
            transform.position = pos;

            if (isPlayerVisible && Vector2.Distance(player.transform.position, transform.position) < 11.0f && IsEnemyAndPlayerAreInSameRoom()) {
                CheckEnemyIsInPlayerRoom(true);
            }
        }



        // Skips the rest of each frame until the delay runs out, e.g. 0.5 s is about 30 frames at
        // 60 fps.
        if (combatDelayTimer > 0) {
            combatDelayTimer -= Time.deltaTime;
            return;
        }

        CheckAndEnablePlayerSelectedWeapon();

        // While any of these blocking conditions holds, the only possible outcomes are a dog near
        // a cufflink mine alerting on sight, or the stab button being hidden once the player is
        // over 25 units away.
        if (isEnemyPaused || IsEnemyFallDown || handsAnimating || LevelManager.Instance.tutorialController.isTutorialShowing || !kickingAnimationFinished || player.InDogAttack || player.isInMeleeAttack || inForceSusipiciousMode || player.InLassoAttack || isEnemySpawnedAtLift) {
            if (isDogNearCufflineMine && isPlayerVisible && CanSeePlayerInTertiaryScope()) {
                SetEnemyState(EnemyState.Alert);
                return;
            }

            if (IsEnemyFallDown && Vector3.Distance(player.transform.position, transform.position) > 25.0f) {
                SetVisibilityStatusForStabButton(false);
            }
            return;
        }

        if (propertiesComponent.currentEnemyType != EnemyType.kDogs && propertiesComponent.currentEnemyType != EnemyType.kRobotDogs && !patrolDisable) {
            ScopeControls();
        }

        // In NormalWalk the skeleton animator is switched off while isVisible is false.
        if (isVisible == false && currentState == EnemyState.NormalWalk && skeletonAnimator.enabled) {
            skeletonAnimator.enabled = false;
        }

        // Cufflink approach: the enemy walks by speed until it sees the player (then shoots) or
        // leaves the patrol range (then searches). A dog that finds the mine switches to its mine
        // state. This state always ends the frame.
        if (currentState == EnemyState.CufflinkForceMove) {
            if (isMovingTowardscufflinkMine) {
                if (isPlayerVisible && CanSeePlayer()) {
                    TargetHeroCharcter();
                    MoveEnemyToTargetedStateInForceMoveState();
                }
                else {

                    if (propertiesComponent.currentEnemyType == EnemyType.kDogs && CheckForCufflinkMine()) {
                        MoveDogToCufflinkMineState();
                        return;
                    }

                    Vector3 pos = transform.position;
                    pos.x = pos.x + Vector3.right.x * speed * Time.deltaTime;
                    transform.position = pos;

                    if (transform.position.x < leftPatrolEndPosition.x || transform.position.x > rightPatrolEndPosition.x) {
                        isMovingTowardscufflinkMine = false;
                        SetEnemyState(EnemyState.Search);
                    }
                }
            }
            return;
        }

        // Forced move: the enemy targets and shoots at once if flagged or at a valid angle to the
        // centre of the player's collider. Otherwise it walks, and a step that would reach or pass
        // a patrol end triggers the shot instead, so the enemy never steps past the end.
        if (currentState == EnemyState.ForceMove) {
            if (targetInForceState || CheckEnemyAndPlayerAreAtValidAngle(transform.position, new Vector3(player.PlayerBoxCollider.bounds.center.x, player.PlayerBoxCollider.bounds.center.y, player.transform.position.z))) {
                targetInForceState = false;
                TargetHeroCharcter();
                MoveEnemyToTargetedStateInForceMoveState();
            }
            else {
                Vector3 pos = transform.position;
                float newXPos = pos.x + Vector3.right.x * speed * Time.deltaTime;
                if (newXPos <= leftPatrolEndPosition.x || newXPos >= rightPatrolEndPosition.x) {
                    targetInForceState = false;
                    TargetHeroCharcter();
                    MoveEnemyToTargetedStateInForceMoveState();
                }
                else {
                    pos.x = newXPos;
                    transform.position = pos;
                }
            }
            return;
        }

        CheckAndSetSearchState(isPlayerVisible);

        // A successful search-state targeting ends the frame so the detection steps below do not
        // also run.
        if (CheckAndTargetPlayerInSearchState(isPlayerVisible)) {
            return;
        }

        if (!patrolDisable && !shooting && !spawnEnemyWalking) {
            UpdateEnemyPatrolPosition();

            if (inAttack) {

                // The casts to int truncate toward zero. With x 4.9 and a right end of 5.2, both
                // values become 4 and 5, so the right end is not yet reached. With x -3.2 and a
                // left end of -3.9, both become -3, so the left test already passes.
                int posInt = (int)transform.position.x;
                int rightPos = (int)(rightPatrolEndPosition.x);
                int leftPos = (int)(leftPatrolEndPosition.x);

                // At an end of the range the attack stops: the enemy goes to Alert if the player
                // is in the secondary scope, otherwise leaves attack mode and searches.
                if (posInt <= leftPos || posInt >= rightPos) {
                    if (CanSeePlayerInSecondaryScope()) {
                        SetEnemyState(EnemyState.Alert);
                    }
                    else {
                        inAttack = false;
                        SetEnemyState(EnemyState.Search);
                    }
                    return;
                }
                else {
                    // Inside the range, a paused or clinging player within 1 unit horizontally
                    // triggers Alert.
                    if (player.isPaused || player.InClingEffect) {
                        if(Mathf.Abs(transform.position.x - player.transform.position.x) < 1) {
                            SetEnemyState(EnemyState.Alert);
                            return;
                        }
                    }
                }
            }
        }
        else
        {
            // Patrol turns back on once a NormalWalk enemy that is not idle by default loses sight
            // of the player.
            if (!isPlayerVisible && currentState == EnemyState.NormalWalk && !idleByDefault) {
                patrolDisable = false;
            }
        }


        // While attacking, none of the detection, targeting, dead-body or stab checks below run.
        if (inAttack) {
            return;
        }

        // From Aware, only a sighting in the primary scope escalates to Alert.
        if (currentState == EnemyState.Aware) {
            if (CanSeePlayerInPrimaryScope()) {
                SetEnemyState(EnemyState.Alert);
                return;
            }
        }
        else
        {
            // The first sighting goes to Aware and later sightings go straight to Alert; search
            // states and spawn walking are excluded here.
            if (CanSeePlayer() && currentState != EnemyState.Search && currentState != EnemyState.SearchAware && !spawnEnemyWalking) {
                if (!playerDetected) {
                    playerDetected = true;
                    SetEnemyState(EnemyState.Aware);
                }
                else {
                    SetEnemyState(EnemyState.Alert);
                    playerDetected = true;
                }
                return;
            }

            // A detected player who is still in the tertiary scope draws the enemy toward shooting
            // range. Once out of that scope, Search starts only after the force walk has
            // completed. An undetected player ends the force walk by coming within 11 units (spawn
            // walkers) or entering the tertiary scope.
            if (CanDetectPlayer()) {
                if (playerDetected) {

                    if (CanSeePlayerInTertiaryScope()) {
                        MoveEnemyToNearPlayerForShooting();
                        return;
                    }
                    else {
                        if (forceWalkCompleted) {
                            SetEnemyState(EnemyState.Search);
                            return;
                        }
                    }
                }
                else {
                    if (!forceWalkCompleted && !inForceSusipiciousMode) {
                        if (spawnEnemyWalking) {
                            if (Vector2.Distance(player.transform.position, transform.position) < 11) {
                                OnForceWalkCompletion();
                            }
                        }
                        else if (CanSeePlayerInTertiaryScope()) {
                            OnForceWalkCompletion();
                        }
                    }
                }
            }
        }

        // && binds tighter than ||, so this reads CanTargetPlayer() || (playerDetected &&
        // isPlayerVisible && player.CanPlayerTargeted()).
        if (CanTargetPlayer() || playerDetected && isPlayerVisible && player.CanPlayerTargeted()) {
            TargetHeroCharcter();
        }

        // Enemies that are idle by default never look for dead bodies.
        if (idleByDefault == false) {
            CheckAndAlertEnemyIfEncounteredWithDeadBody();
        }

        CheckAndEnableStealthKillStabButton(isPlayerVisible);
    }

    /// <summary>
    /// Sets the scope shader's _Fill to 1 unless the scope sprite reaches past the handle end on
    /// the facing side, in which case the overrun lowers the fill. An open door on that side forces
    /// a full fill. The result is not clamped, so an overrun wider than the sprite gives zero or a
    /// negative fill.
    /// </summary>
    void ScopeControls()
    {
        if (scopeMaterial == null) {
            return;
        }

        float thisEnemyPosition = thisEnemyTransform.position.x;

        if (IsFacingRight) {
            // E.g. enemy x 10, width 4, right end 12 gives an overrun of 2 and a fill of 1 - 2/4 =
            // 0.5.
            float value = thisEnemyPosition + widthOfScopeSpriteRend - rightEndPoint_ScopeHandle;
            if (rightDoor != null && rightDoor.isOpen) {
                scopeMaterial.SetFloat("_Fill", 1f);
            }
            else if (value > 0) {
                float fill = 1 - (value / widthOfScopeSpriteRend);
                scopeMaterial.SetFloat("_Fill", fill);
            }
            else {
                scopeMaterial.SetFloat("_Fill", 1f);
            }
        }
        else
        {
            float value;
            // Both branches give the overrun past the handle to the left.
            if (leftEndPoint_ScopeHandle < 0) {
                // E.g. left end 2, enemy x 5, width 4 gives 2 - 1 = 1, a fill of 0.75.
                value = leftEndPoint_ScopeHandle - (thisEnemyPosition - widthOfScopeSpriteRend);
            }
            else {
                value = leftEndPoint_ScopeHandle - (thisEnemyPosition - widthOfScopeSpriteRend);
            }

            if (leftDoor != null && leftDoor.isOpen) {
                scopeMaterial.SetFloat("_Fill", 1f);
            }
            else if (value > 0) {
                float fill = 1 - (value / widthOfScopeSpriteRend);
                scopeMaterial.SetFloat("_Fill", fill);
            }
            else {
                scopeMaterial.SetFloat("_Fill", 1f);
            }
        }
    }

    /// <summary>
    /// currentState is written before the entry method runs, so an entry method that calls
    /// SetEnemyState again overwrites it; for example, Aware becomes Alert when the force walk is
    /// unfinished. SearchAware only records the state. Values not listed, such as ForceMove and
    /// CufflinkForceMove, leave currentState unchanged.
    /// </summary>
    public void SetEnemyState(EnemyState state)
    {
        switch (state) {
            case EnemyState.NormalWalk:
                currentState = EnemyState.NormalWalk;
                MoveEnemyToNormalWalkState();
                break;
            case EnemyState.Aware:
                currentState = EnemyState.Aware;
                MoveEnemyToAwareState();
                break;
            case EnemyState.Alert:
                currentState = EnemyState.Alert;
                MoveEnemyToTargetedState();
                break;
            case EnemyState.Search:
                currentState = EnemyState.Search;
                MoveEnemyToSearchState();
                break;
            case EnemyState.SearchAware:
                currentState = EnemyState.SearchAware;
                break;
            case EnemyState.Patrol:
                currentState = EnemyState.Patrol;
                MoveEnemyToPatrolIdleState();
                break;
            case EnemyState.ForceAlert:
                currentState = EnemyState.ForceAlert;
                MoveEnemyToForceAlertSuspiciousMode(false);
                break;
            case EnemyState.Collapse:
                currentState = EnemyState.Collapse;
                MoveEnemyToCollapseMode();
                break;
            case EnemyState.Attack:
                currentState = EnemyState.Attack;
                MoveToDogRunAndAttackState();
                break;
        }
    }

    public void SetEnemyAnimationState(AnimationState state)
    {
        // Random.Range with ints excludes the maximum, so it draws 1 to 8. Only 1, 2 and 3 pass,
        // giving BarkState 1 on 3 of 8 calls. The draw happens on every call, but only Bark uses
        // it.
        float barkAnimationState = 0.0f;
        if (UnityEngine.Random.Range(1, 9) < 4) {
            barkAnimationState = 1.0f;
        }

        // Each state fires a single animator trigger, and a few also set a blend float. Some
        // trigger names differ from the enum names, e.g. Shoot fires "ShootNew". Values not listed
        // do nothing.
        switch (state)
        {
            case AnimationState.IdleWithGun:
                animator.SetTrigger("IdleWithGun");
                break;
            case AnimationState.PatrolIdle:
                animator.SetTrigger("PatrolIdle");
                animator.SetFloat("PatrolState", 0);
                break;
            case AnimationState.FallDown:
                animator.SetTrigger("FallDown");
                break;
            case AnimationState.FastWalk:
                animator.SetTrigger("FastWalk");
                break;
            case AnimationState.Shoot:
                animator.SetTrigger("ShootNew");
                break;
            case AnimationState.Walk:
                animator.SetTrigger("Walk");
                break;
            case AnimationState.StandBack:
                animator.SetTrigger("StandBack");
                animator.SetFloat("GetUpState", 0f);
                break;
            case AnimationState.Die:
                animator.SetTrigger("Die");
                break;
            case AnimationState.GunDeath:
                animator.SetTrigger("DeadByGun");
                break;
            case AnimationState.ShoeKnifeDeath:
                animator.SetTrigger("DeadByShoeKnife");
                break;
            case AnimationState.AttackFromBack:
                animator.SetTrigger("DeadByBehindAttack");
                break;
            case AnimationState.Kick:
                animator.SetTrigger("MeleeKick");
                break;
            case AnimationState.SuspiciousIdle:
                animator.SetTrigger("SuspiciousIdle");
                break;
            case AnimationState.BulletImpact:
                animator.SetTrigger("BulletImpact");
                break;
            case AnimationState.LiftPose:
                animator.SetTrigger("LiftPose");
                break;
            case AnimationState.Collapse:
                animator.SetTrigger("Collapse");
                break;
            case AnimationState.Bark:
                animator.SetTrigger("Bark");
                animator.SetFloat("BarkState", barkAnimationState);
                break;
            case AnimationState.IdleSit:
                animator.SetTrigger("IdleSit");
                break;
            case AnimationState.Idle:
                animator.SetTrigger("Idle");
                break;
            case AnimationState.Attack:
                animator.SetTrigger("Attack");
                break;
            case AnimationState.Jump:
                animator.SetTrigger("Jump");
                break;
            case AnimationState.Run:
                animator.SetTrigger("Run");
                break;
            case AnimationState.StandToSit:
                animator.SetTrigger("StandToSit");
                break;
            case AnimationState.JumpAndAttack:
                animator.SetTrigger("JumpAndAttack");
                break;
            case AnimationState.MeleeJump:
                animator.SetTrigger("MeleeJump");
                break;

        }
    }

    private void MoveEnemyToNormalWalkState()
    {
        StartUpdateAgain();
    }

    /// <summary>
    /// Timer callback that ends the aware pause: a visible player escalates to Alert, otherwise
    /// detection is reset and the enemy walks normally.
    /// </summary>
    private void OnAwareStateCompletion()
    {
        if (surprisedAnimationPlaying) {
            surprisedAnimationPlaying = false;
        }

        if (isPlayerVisible) {
            SetEnemyState(EnemyState.Alert);
        }
        else {
            playerDetected = false;
            SetEnemyState(EnemyState.NormalWalk);
        }

        // Runs after the state change and removes only timers for this callback, unlike the
        // RemoveAllTimers calls elsewhere.
        timeManager.RemoveTimer(OnAwareStateCompletion);
    }

    private void MoveEnemyToAwareState()
    {
        // Charlie enemies target the hero as soon as they become aware.
        if (propertiesComponent.currentEnemyType == EnemyType.kCharlie) {
            TargetHeroCharcter();
        }

        // Before the force walk has completed, awareness skips straight to Alert.
        if (!forceWalkCompleted) {
            SetEnemyState(EnemyState.Alert);
            return;
        }

        // Clears pending timers and any progress bar so earlier callbacks cannot fire into the new
        // state.
        timeManager.RemoveAllTimers(gameObject);
        RemoveProgressBar();

        animator.enabled = true;
        ResetAnimationTriggers();
        ShowTutorial("CombatTutorial1", ViewType.Dailouge);

        // Player in the primary scope: the enemy stops and plays its surprised idle, and after 1 s
        // OnAwareStateCompletion picks Alert or NormalWalk. If the surprised animation is already
        // flagged, no timer is scheduled here.
        if (CanSeePlayerInPrimaryScope()) {
            patrolDisable = true;
            if (!surprisedAnimationPlaying) {
                SetPatrolIdleAnimation(1.0f);
                // Dogs never set the surprised flag, so for them the Alert path is not held back
                // by it.
                if (propertiesComponent.currentEnemyType != EnemyType.kDogs && propertiesComponent.currentEnemyType != EnemyType.kRobotDogs) {
                    surprisedAnimationPlaying = true;
                }

                timeManager.AddTimer(1.0f, OnAwareStateCompletion, gameObject, TIMER_TYPE.Normal);
                UpdateReplayData(EnemyData.ActionType.Aware);
            }
        }
        else {
            // The aware voice line plays only when the audio source at index 8 is silent, no enemy
            // voice is playing and the controller allows aware sounds.
            if (!AudioSources.Instance.audioSources[8].isPlaying && !enemyController.isVOPlaying && enemyController.canPlayAwareSound) {
                enemyController.PlayDialogueForEnemyState(EnemyState.Aware, this);
            }

            float speedValue = 1.0f;
            SetPatrolIdleAnimation(1.0f);
            if (propertiesComponent.currentEnemyType != EnemyType.kDogs && propertiesComponent.currentEnemyType != EnemyType.kRobotDogs) {
                surprisedAnimationPlaying = true;
            }
            UpdateReplayData(EnemyData.ActionType.Aware);

            patrolDisable = true;
            // After a 1 s pause, enemies that are idle by default settle the state directly, while
            // the others walk toward the player first.
            if (idleByDefault) {
                timeManager.AddTimer(1f, OnAwareStateCompletion, gameObject, TIMER_TYPE.Normal);
            }
            else {
                timeManager.AddTimer(1f, MoveEnemyToAwareWalkMode, gameObject, TIMER_TYPE.Normal);
            }

            CreateProgressBar(speedValue);
        }
    }

    /// <summary>
    /// Timer step after the aware pause. It searches if the player was lost or is airborne (not
    /// grounded, not clinging, not on a ladder). Otherwise it walks toward the player at 1.5 times
    /// walk speed for 2 s, or waits 1 s at a patrol end blocked ahead. An already close player
    /// (primary scope) settles the state at once.
    /// </summary>
    private void MoveEnemyToAwareWalkMode()
    {
        timeManager.RemoveAllTimers(gameObject);
        if (surprisedAnimationPlaying) {
            surprisedAnimationPlaying = false;
        }

        if (!canSeePlayer || (!player.IsGrounded && !player.InClingEffect && !player.IsInLadder)) {
            SetEnemyState(EnemyState.Search);
            return;
        }

        if (!CanSeePlayerInPrimaryScope()) {

            int posInt = (int)transform.position.x;
            int rightPos = (int)(rightPatrolEndPosition.x);
            int leftPos = (int)(leftPatrolEndPosition.x);

            // Only at a patrol end (using the same int truncation as Update) does a blocked path
            // force a 1 s idle pause; between the ends the walk goes ahead without the raycast.
            if (posInt >= rightPos) {
                if (!CanEnemyMoveInForwardDirection()) {
                    SetPatrolIdleAnimation(0);
                    patrolDisable = true;
                    isEnemyPaused = true;
                    timeManager.AddTimer(1f, OnAwareStateCompletion, gameObject, TIMER_TYPE.Normal);
                    return;
                }
            }
            else if (posInt <= leftPos) {
                if (!CanEnemyMoveInForwardDirection()) {
                    SetPatrolIdleAnimation(0);
                    patrolDisable = true;
                    isEnemyPaused = true;
                    timeManager.AddTimer(1f, OnAwareStateCompletion, gameObject, TIMER_TYPE.Normal);
                    return;
                }
            }

            // Patrol movement resumes unless the enemy is idle by default.
            patrolDisable = idleByDefault;
            isEnemyPaused = false;
            // During replay playback the walk animation and speed change are not applied here.
            if (!GameManager.Instance.replayManager.playReplay) {
                UpdateReplayData(EnemyData.ActionType.Walk);

                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Walk")) {
                    SetEnemyAnimationState(AnimationState.Walk);
                }

                UpdateWalkSpeed(1.5f);
            }
            timeManager.AddTimer(2f, OnAwareStateCompletion, gameObject, TIMER_TYPE.Normal);

            player.IsPlayerInCombatMode = true;
        }
        else {
            OnAwareStateCompletion();
        }
    }

    /// <summary>
    /// Dogs use their own Idle state and are only triggered when not already in it. For others, a
    /// positive triggerState always refires PatrolIdle with PatrolState 1, while zero fires
    /// PatrolIdle (PatrolState 0) only if the animator is not already there.
    /// </summary>
    void SetPatrolIdleAnimation(float triggerState = 0)
    {
        if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
            AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);
            if (!animatorState.IsName("Idle")) {
                SetEnemyAnimationState(AnimationState.Idle);
            }
        }
        else {
            if (triggerState > 0) {
                animator.SetTrigger("PatrolIdle");
                animator.SetFloat("PatrolState", 1);
            }
            else {
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("PatrolIdle")) {
                    SetEnemyAnimationState(AnimationState.PatrolIdle);
                }
            }
        }
    }

    /// <summary>
    /// The sign of speed follows the facing taken from localScale.x, and zero scale counts as left;
    /// e.g. walkSpeed 2 and factor 1.5 give 3 or -3. On staircases speed is left as it is.
    /// </summary>
    void UpdateWalkSpeed(float speedValue)
    {
        if (IsOnStairCases != true) {
            if (transform.localScale.x > 0) {
                speed = propertiesComponent.walkSpeed * speedValue;
            }
            else {
                speed = -propertiesComponent.walkSpeed * speedValue;
            }
        }
    }

    /// <summary>
    /// Casts from 0.2 above the enemy toward its facing side against Ground and Clinging layers,
    /// and returns false on any hit. The ray runs level but its length is the full enemy-to-player
    /// distance, e.g. a player 6 units ahead and 8 up gives a 10-unit ray.
    /// </summary>
    bool CanEnemyMoveInForwardDirection()
    {
        int mLayerMask_Ground = LayerMask.NameToLayer("Ground");
        int mLayerMask_Clinging = LayerMask.NameToLayer("Clinging");
        LayerMask viewMask = ((1 << mLayerMask_Ground) | (1 << mLayerMask_Clinging));
        Vector3 enemyPosition = new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z);

        bool canMove = true;

        if (IsFacingRight) {
            
            RaycastHit2D hit2Ds = Physics2D.Raycast(enemyPosition, Vector3.right, Vector3.Distance(transform.position, player.transform.position), viewMask);
            if (hit2Ds) {
                if (hit2Ds.collider != null) {
                    GameObject hitObject = hit2Ds.collider.gameObject;
                    if (hitObject.layer == mLayerMask_Ground) {
                        canMove = false;
                    }
                    if (hitObject.layer == mLayerMask_Clinging) {
                        canMove = false;
                    }
                }
            }
        }
        else
        {
            RaycastHit2D hit2Ds = Physics2D.Raycast(enemyPosition, Vector3.left, Vector3.Distance(transform.position, player.transform.position), viewMask);
            if (hit2Ds) {
                if (hit2Ds.collider != null) {
                    GameObject hitObject = hit2Ds.collider.gameObject;
                    if (hitObject.layer == mLayerMask_Ground) {
                        canMove = false;
                    }
                    if (hitObject.layer == mLayerMask_Clinging) {
                        canMove = false;
                    }
                }
            }
        }

        return canMove;
    }

    /// <summary>
    /// Alert entry. It marks the force walk done and drops the progress bar and the dog-mine flag.
    /// It stops if the enemy is dead or the player is jumping, and falls back to NormalWalk if the
    /// player is unseen outside replay. Otherwise it kicks a close player or shoots.
    /// </summary>
    void MoveEnemyToTargetedState()
    {
        forceWalkCompleted = true;
        inForceSusipiciousMode = false;

        RemoveProgressBar();

        isDogNearCufflineMine = false;

        if (spawnEnemyWalking) {
            CheckEnemyIsInPlayerRoom(true);
        }

        if (isEnemyDied || player.IsJumping) {
            timeManager.RemoveAllTimers(gameObject);
            return;
        }

        if (!isPlayerVisible && !GameManager.Instance.replayManager.playReplay) {
            timeManager.RemoveAllTimers(gameObject);
            SetEnemyState(EnemyState.NormalWalk);
            return;
        }

        // Every type uses 5 here, since the Bartolo branch assigns the same value.
        float distanceToBeat = 5;

        if (propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || propertiesComponent.currentEnemyType == EnemyType.kBartolo2) {
            distanceToBeat = 5;
        }

        // Kick range is under 5 units horizontally and under 2 vertically, with the player
        // standing and not clinging or on a ladder; e.g. 4 and 1.5 kicks, 6 and 0 shoots.
        if (Mathf.Abs(player.transform.position.x - transform.position.x) < distanceToBeat && Mathf.Abs(player.transform.position.y - transform.position.y) < 2 && !player.IsPlayerFallDown && !player.InClingEffect && !player.IsInLadder) {
            KickPlayerInTargetedState();
        }
        else {

            // An enemy still in its surprised animation waits and neither shoots nor resets
            // timers.
            if (surprisedAnimationPlaying) {
                return;
            }

            if (currentState != EnemyState.ForceMove) {
                timeManager.RemoveAllTimers(gameObject);
                // On first detection the enemy plays a short idle, marks itself surprised and
                // shoots after 0.5 s; once the player is detected it shoots immediately.
                if (!surprisedAnimationPlaying && !playerDetected) {
                    SetPatrolIdleAnimation();
                    surprisedAnimationPlaying = true;
                    timeManager.AddTimer(0.5f, Shoot, gameObject, TIMER_TYPE.Normal);
                    UpdateReplayData(EnemyData.ActionType.Alert);
                }
                else {
                    timeManager.RemoveAllTimers(gameObject);
                    Shoot();
                }
            }
        }
    }

    /// <summary>
    /// Kicking cancels pending timers and disables patrol so the enemy stays in place during the
    /// kick.
    /// </summary>
    void KickPlayerInTargetedState()
    {
        timeManager.RemoveAllTimers(gameObject);
        isEnemyPaused = false;
        patrolDisable = true;
        ResetAnimationTriggers();
        KickPlayer(false);
        player.IsPlayerInCombatMode = true;
        UpdateReplayData(EnemyData.ActionType.Kick);
    }

    /// <summary>
    /// Sets Alert directly instead of calling SetEnemyState, so the visibility, kick-range and
    /// surprise checks of MoveEnemyToTargetedState are skipped and the enemy shoots at once.
    /// </summary>
    void MoveEnemyToTargetedStateInForceMoveState()
    {
        currentState = EnemyState.Alert;
        forceWalkCompleted = true;
        inForceSusipiciousMode = false;
        timeManager.RemoveAllTimers(gameObject);
        RemoveProgressBar();
        Shoot();
    }
}
