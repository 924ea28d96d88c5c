/*
 * Turns a single screen tap into a player action: a raycast from the tap picks a target, and the
 * code then shoots it, collects rewards, throws a mine or grenade, or walks the player to a
 * computer to hack it. Every shot funnels through SetShootParameters, which checks ammo first,
 * then sets isShooting and aims by weapon type; isShooting then blocks later taps and the other
 * Shoot methods. Throws are split in two: CheckAndPlaceCufflinkMine or CheckAndPlaceGranade stores
 * the tap and clears isCufflinkMinePlaced, and throwCufflinkMine later spawns and launches the
 * object and sets the flag again. Live actions are saved to the replay manager, while replay
 * playback feeds recorded positions back in.
 */
using UnityEngine;

public partial class PlayerControl : MonoBehaviour
{
    void OnSingleTap(Vector2 tappedPosition)
    {

        // Taps are ignored while the player is in the air, unless the game is paused.
        if (!isGrounded && !isPaused)
        {
            return;
        }

        // A pending throw leaves isCufflinkMinePlaced false, so all taps are dropped until
        // throwCufflinkMine or ExitCufflinkMineMode sets it true again.
        if (isShooting || isMovingToPlaceMine || !isCufflinkMinePlaced)
        {
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(tappedPosition);
        int EnemyTouch = LayerMask.NameToLayer("EnemyTouch");
        int AREffectedLayer = LayerMask.NameToLayer("AREffected");
        int sentryGunLayer = LayerMask.NameToLayer("SentryGun");
        int wallTurretLayer = LayerMask.NameToLayer("WallTurret");
        int explosionLayer = LayerMask.NameToLayer("Explosives");
        int groundLayer = LayerMask.NameToLayer("Ground");

        // Only these five layers can be picked by the tap ray.
        LayerMask mask = (1 << AREffectedLayer | 1 << sentryGunLayer | 1 << explosionLayer | 1 << EnemyTouch | 1 << wallTurretLayer);
        // Ground is not one of the five layers above, so the XOR adds its bit, and the ray can
        // also stop on a ground collider in front of a target.
        mask ^= 1 << groundLayer;
        RaycastHit2D hitInfo = Physics2D.GetRayIntersection(ray, Mathf.Infinity, mask);
        // RaycastHit2D converts to false when nothing was hit, so this branch runs only on a real
        // hit.
        if (hitInfo != false && hitInfo.collider != null)
        {
            EnemyPatrol enemy = null;
            if (hitInfo.collider.gameObject.layer == EnemyTouch)
            {
                // The touch collider sits on a child object, and EnemyPatrol is read from its
                // parent; hits on other layers leave enemy null and fall through to the layer
                // checks below.
                enemy = hitInfo.collider.gameObject.transform.parent.GetComponent<EnemyPatrol>();
            }
            if (enemy != null)
            {
                // A live enemy in line of sight is attacked; a dead one in sight gives up its
                // rewards once, guarded by rewardsCollected.
                if (!enemy.isEnemyDied)
                {
                    if (CanSeeEnemy(enemy))
                    {
                        TappedOnEnemy(enemy);
                    }
                }
                else
                {
                    if (!enemy.rewardsCollected)
                    {
                        if (CanSeeEnemy(enemy))
                        {
                            enemy.CollectRewards();
                        }
                    }
                }

            }
            else if (hitInfo.collider.gameObject.layer == explosionLayer)
            {
                GameObject explosiveObject = hitInfo.collider.gameObject;
                // Only the three firearm types can set off explosives; other weapons end the tap
                // here.
                if (weaponType != WeaponType.Gun && weaponType != WeaponType.UmbrellaGun && weaponType != WeaponType.AutomaticRiffle)
                {
                    return;
                }

                // CanSeeSentryGun also serves as the line-of-sight test for explosives.
                if (explosiveObject != null && CanSeeSentryGun(explosiveObject))
                {

                    // A barrel and a shootable box are checked separately; if the first
                    // ShootExplosive succeeds it sets isShooting, so the second call returns at
                    // its guard.
                    ExplosiveBarrel explosiveBarrel = explosiveObject.GetComponentInChildren<ExplosiveBarrel>();
                    if (explosiveBarrel != null && explosiveBarrel.canShoot)
                    {
                        ShootExplosive(explosiveObject);
                    }
                    ShootableBox shootableBox = explosiveObject.GetComponentInChildren<ShootableBox>();
                    if (shootableBox != null && shootableBox.canShoot)
                    {
                        ShootExplosive(shootableBox.gameObject);
                    }
                }
            }
            else if (hitInfo.collider.gameObject.layer == sentryGunLayer)
            {
                GameObject sentryGun = hitInfo.collider.gameObject;
                if (sentryGun != null && CanSeeSentryGun(sentryGun))
                {
                    SentryGun enemySentryGun = sentryGun.GetComponent<SentryGun>();
                    // Destroyed sentry guns are skipped.
                    if (!enemySentryGun.isSentryGunDied)
                    {
                        ShootSentryGun(enemySentryGun);
                    }
                }
            }
            else if (hitInfo.collider.gameObject.layer == wallTurretLayer)
            {
                GameObject wallTurret = hitInfo.collider.gameObject;
                if (wallTurret != null && CanSeeSentryGun(wallTurret))
                {
                    WallTurret enemyWallTurret = wallTurret.GetComponent<WallTurret>();
                    // Hacked turrets are no longer shot.
                    if (!enemyWallTurret.isTurretHacked)
                    {
                        ShootWallTurret(enemyWallTurret);
                    }
                }
            }
            else if (LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ShootCamera") && IsGrounded &&
                     LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode)
            {
                // Any other hit reaches this branch only after the camera-shooting tutorial step
                // is done, with the player grounded and the camera not in AR mode.
                if (weaponType != WeaponType.Gun && weaponType != WeaponType.UmbrellaGun && weaponType != WeaponType.AutomaticRiffle)
                {
                    return;
                }

                CCCameraHolder cameraHolder = hitInfo.collider.gameObject.GetComponent<CCCameraHolder>();

                if (cameraHolder != null)
                {
                    CCCameraController camera = cameraHolder.targetCameraController;
                    // The camera must still track the player, must not be AR-hacked, and must be
                    // shootable from where the player stands.
                    if (cameraHolder != null && camera.canTrackPlayer && !camera.arHacked &&
                        CanShootCamera(hitInfo.collider.gameObject))
                    {
                        // Ammo is checked as a non-enemy shot, so the refused weapon code in
                        // CheckForAvailableAmmo applies here.
                        if (!CanPlayerShootCamera(hitInfo.collider.gameObject) || !CheckForAvailableAmmo(false, selectedWeapon))
                        {
                            return;
                        }
                        // The camera takes the damage before ShootCamera sets up the shot, and
                        // ShootCamera runs CanPlayerShootCamera once more.
                        camera.HandleCameraShoot(GetDamageCount(null));
                        ShootCamera(cameraHolder, hitInfo.collider.gameObject);

                        // Shots are recorded only during live play; during replay playback the
                        // recorded data drives the action.
                        if (!GameManager.Instance.replayManager.playReplay)
                        {
                            CameraData camData = new CameraData();
                            camData.cameraIndex = camera.cameraId;
                            camData.actionType = CameraData.ActionType.Shoot;
                            GameManager.Instance.replayManager.saveSlots(camData);
                        }

                    }
                }
            }
        }
        /*throw CufflinkMine*/
        else if (weaponType == WeaponType.CufflinkMine && !IsPlayerInCombatMode && IsGrounded && !isInMeleeAttack && !InLassoAttack && !isDashing &&
                 IsActive && !playerInsiderElevator && !IsPlayerHidden && !isPlayerHacking && !InDogAttack)
        {
            // This branch runs only when the ray hit nothing, so a tap on empty space throws a
            // mine if the player is free to act.
            if (!CheckForAvailableAmmo(true, selectedWeapon))
            {
                return;
            }
            // The zero tap position is not used in live play, where the throw reads
            // Input.mousePosition; only replay passes a recorded position.
            CheckAndPlaceCufflinkMine(Vector2.zero);
        }
        else if (weaponType == WeaponType.Granade && IsGrounded && !isInMeleeAttack && !InLassoAttack && !IsJumping && !isDashing && IsActive &&
                 !playerInsiderElevator && !IsPlayerHidden && !isPlayerHacking && !InDogAttack)
        {
            // Unlike the mine, a grenade also needs the player not to be jumping, but does not
            // check combat mode.
            if (!CheckForAvailableAmmo(true, selectedWeapon))
            {
                return;
            }
            // Throws the grenade under the same ammo rule as the mine.
            CheckAndPlaceGranade(Vector2.zero);
        }
        else if (CanPlayerMoveUsingJoystick() && !IsPlayerInCombatMode && !InClingEffect && !IsInLadder && IsPlayerAccessible &&
                 IsActive && !playerInsiderElevator && !IsPlayerHidden && !playerCollectingSafe)
        {
            // This second ray has no layer mask, so it returns colliders on every layer under the
            // tap.
            RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(ray);
            if (hits != null)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    // Only colliders tagged as computers are considered; the first one that
                    // qualifies is hacked.
                    if (hits[i].collider.gameObject.tag == "Computer")
                    {
                        Vector2 rayFirstPoint = new Vector2(
                            PlayerBoxCollider.bounds.center.x,
                            PlayerBoxCollider.bounds.center.y);
                        Vector2 rayLastPoint = new Vector2(
                            hits[i].collider.gameObject.GetComponent<BoxCollider2D>().bounds.center.x,
                            hits[i].collider.gameObject.GetComponent<BoxCollider2D>().bounds.center.y);
                        Vector2 rayHitVector = rayLastPoint - rayFirstPoint;
                        // Line of sight runs from the player's box center to the computer's box
                        // center and is blocked by ground or enemy-touch colliders.
                        RaycastHit2D hitInfoForGround = Physics2D.Raycast(rayFirstPoint, rayHitVector, rayHitVector.magnitude, (1 << groundLayer | 1 << EnemyTouch));
                        if (hitInfoForGround == false || hitInfoForGround.collider == null)
                        {
                            // With a clear path, the SecurityRoom is looked up on the computer or
                            // its children.
                            currentHackingComputer = hits[i].collider.gameObject.GetComponentInChildren<SecurityRoom>();
                            if (currentHackingComputer != null && !currentHackingComputer.isHacked)
                            {
                                // A locked door without its key stops the whole search, not just
                                // this hit.
                                if (currentHackingComputer.isDoorLocked && !currentHackingComputer.keyRecieved)
                                {
                                    break;
                                }
                                // The player walks to the horizontal center and bottom edge of the
                                // room's event-source collider and keeps their own z.
                                Vector3 targetPosition = new Vector3(currentHackingComputer.eventSource.gameObject.GetComponent<BoxCollider2D>().bounds.center.x, currentHackingComputer.eventSource.gameObject.GetComponent<BoxCollider2D>().bounds.min.y, transform.position.z);
                                HackComputer(targetPosition);
                                break;
                            }
                            else
                            {
                                // A missing or already hacked room moves on to the next hit.
                                continue;
                            }
                        }

                        // A blocked path still counts when the blocker belongs to a dead enemy; a
                        // ground blocker lets the loop move on to the next hit.
                        if (hitInfoForGround != false && hitInfoForGround.collider != null && hitInfoForGround.collider.gameObject.GetComponentInParent<EnemyPatrol>() != null && hitInfoForGround.collider.gameObject.GetComponentInParent<EnemyPatrol>().isEnemyDied)
                        {
                            currentHackingComputer = hits[i].collider.gameObject.GetComponentInChildren<SecurityRoom>();
                            if (currentHackingComputer != null && !currentHackingComputer.isHacked)
                            {
                                if (currentHackingComputer.isDoorLocked && !currentHackingComputer.keyRecieved)
                                {
                                    break;
                                }
                                Vector3 targetPosition = new Vector3((currentHackingComputer.eventSource.gameObject.GetComponent<BoxCollider2D>().bounds.center.x), (currentHackingComputer.eventSource.gameObject.GetComponent<BoxCollider2D>().bounds.min.y), transform.position.z);
                                HackComputer(targetPosition);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Starts the walk to a computer: it clears a pause unless a tutorial is showing, marks the
    /// player as hacking and records the move for replay.
    /// </summary>
    void HackComputer(Vector3 targetPosition)
    {
        if (timeManager.IsPaused && !LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            timeManager.Resume();
        }
        // Half speed selects the walking animation for the approach.
        animator.SetFloat("Speed", 0.5f);
        // isPlayerHacking blocks shooting and throwing until it is cleared.
        isPlayerHacking = true;
        // At the stage-one campaign point, the computer-hack tutorial step is skipped rather than
        // shown.
        if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ComputerHack"))
        {
            LevelManager.Instance.tutorialController.SkipTutorial("ComputerHack");
        }
        // Walk time grows with horizontal distance: a target 8 units away gives 8 × 0.05 = 0.4
        // seconds.
        float time = Mathf.Abs(targetPosition.x - transform.position.x) * 0.05f;
        // The replay records only the sign of the horizontal direction, so the recorded vector is
        // (1, 0) or (-1, 0).
        UpdatePlayerReplayData(TouchState.Began, transform.position, PlayerData.ActionType.Movement, PlayerData.MovementType.None, new Vector2(Mathf.Sign(targetPosition.x - transform.position.x), 0), 0, 0);
        // HackComputerOnTap is passed to GoToPosition as the callback for the walk.
        GoToPosition(targetPosition, HackComputerOnTap, time);
    }

    void HackComputerOnTap()
    {
        // The room is checked again because it may have been hacked or cleared during the walk.
        if (currentHackingComputer != null && !currentHackingComputer.isHacked)
        {
            // Closes the movement record opened in HackComputer, then starts the interaction.
            UpdatePlayerReplayData(TouchState.Ended, transform.position, PlayerData.ActionType.Movement, PlayerData.MovementType.None, Vector2.zero, 0, 0);
            currentHackingComputer.HandleInteractionInReplay(gameObject);
        }
    }

    /// <summary>
    /// Picks the attack for a tapped enemy by weapon; any other weapon type does nothing.
    /// </summary>
    void TappedOnEnemy(EnemyPatrol enemy)
    {
        if (weaponType == WeaponType.Gun || weaponType == WeaponType.UmbrellaGun || weaponType == WeaponType.AutomaticRiffle)
        {
            ShootEnemy(enemy);
        }
        else if (weaponType == WeaponType.PoisonDart)
        {
            // Poison darts are never fired at robot dogs.
            if (enemy.propertiesComponent.currentEnemyType != EnemyType.kRobotDogs)
            {
                ShootEnemy(enemy);
            }
        }
        else if (weaponType == WeaponType.Lasso)
        {
            enemy.OnClickedLassoButton(enemy.gameObject);
        }
    }

    /// <summary>
    /// Starts a mine throw: it spends one ammo, starts the throw animation and stores the throw
    /// target for throwCufflinkMine.
    /// </summary>
    void CheckAndPlaceCufflinkMine(Vector2 tapPos)
    {
        usedWeapon = selectedWeapon;
        // Spends one unit under a fixed code string.
        UpdateAmmoCount(1, "o92");
        animator.SetTrigger("CufflinkMineThrow");
        // The mine and the grenade share one throw trigger; MineThrowingState 0 picks the mine
        // variant and 1 the grenade.
        animator.SetFloat("MineThrowingState", 0);
        isInIdleState = false;
        // This is a screen position; throwCufflinkMine converts it to world space.
        positionCufflinkGranade = Input.mousePosition;
        // Clearing the flag makes OnSingleTap ignore taps until the throw finishes.
        isCufflinkMinePlaced = false;
        // Live play records the screen tap; replay replaces it with the recorded tapPos.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData playerData = new PlayerData();
            playerData.movementDirection = movementDirection;
            playerData.playerPosition = transform.position;
            playerData.actionType = PlayerData.ActionType.Attack;
            playerData.touchState = TouchState.None;
            playerData.movementType = PlayerData.MovementType.CufflinkMine;
            playerData.attackedEnemyIndex = 0;
            playerData.attackType = 0;
            playerData.cufflinkMinePosition = positionCufflinkGranade;
            GameManager.Instance.replayManager.saveSlots(playerData);
        }
        else
        {
            positionCufflinkGranade = tapPos;
        }
    }
    /// <summary>
    /// Works like the mine throw, but it also ends the player's turn and triggers enemy fire as
    /// soon as the throw starts.
    /// </summary>
    void CheckAndPlaceGranade(Vector2 tapPos)
    {
        usedWeapon = selectedWeapon;
        UpdateAmmoCount(1, "o198");
        animator.SetTrigger("CufflinkMineThrow");
        animator.SetFloat("MineThrowingState", 1);
        isInIdleState = false;
        isCufflinkMinePlaced = false;
        positionCufflinkGranade = Input.mousePosition;
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData playerData = new PlayerData();
            playerData.movementDirection = movementDirection;
            playerData.playerPosition = transform.position;
            playerData.actionType = PlayerData.ActionType.Attack;
            playerData.touchState = TouchState.None;
            playerData.movementType = PlayerData.MovementType.Granade;
            playerData.attackedEnemyIndex = 0;
            playerData.attackType = 0;
            playerData.cufflinkMinePosition = positionCufflinkGranade;
            GameManager.Instance.replayManager.saveSlots(playerData);
        }
        else
        {
            positionCufflinkGranade = tapPos;
        }
        // The mine path does not make these two calls.
        HandlePlayersTurnCompletion();
        TriggerEnemyShoot();
    }
    /// <summary>
    /// Spawns the prefab named objectName and launches it at the stored tap point along a ballistic
    /// arc, then clears the throw lock.
    /// </summary>
    public void throwCufflinkMine(string objectName)
    {
        Vector3 touchedPoint = positionCufflinkGranade;
        // Using the player's screen depth as z makes ScreenToWorldPoint land on the player's
        // plane.
        touchedPoint.z = Camera.main.WorldToScreenPoint(this.transform.position).z;
        touchedPoint = Camera.main.ScreenToWorldPoint(touchedPoint);
        cufflinkMinePosition = this.transform.position;

        if (objectName.Equals("Granade"))
        {
            // A grenade spawns 1.85 units behind the facing direction and 6.8 up; a player facing
            // right at x = 10 gives x = 8.15.
            cufflinkMinePosition.x = transform.position.x + (!IsFacingRight ? 1.85f : -1.85f);
            cufflinkMinePosition.y = cufflinkMinePosition.y + 6.8f;
        }
        else
        {
            // A mine spawns 1.5 units ahead and 5.55 up; a player facing right at x = 10 gives x =
            // 11.5.
            cufflinkMinePosition.x = transform.position.x + (!IsFacingRight ? -1.5f : 1.5f);
            cufflinkMinePosition.y = cufflinkMinePosition.y + 5.55f;
        }

        // The prefab is loaded by the same name that was passed in, and renaming drops Unity's
        // "(Clone)" suffix.
        GameObject obj = Instantiate(Resources.Load("Prefabs/DevPrefabs/" + objectName), cufflinkMinePosition, Quaternion.identity) as GameObject;
        obj.name = objectName;

        Vector2 direction = touchedPoint - cufflinkMinePosition;
        // Turns the player toward the landing point before the launch.
        CheckAndFlip(direction.x);

        Rigidbody2D bomb = obj.GetComponent<Rigidbody2D>();

        var target = (Vector2)touchedPoint;
        float maxVelocity = 30.0f; // things that go faster than this won't be able to be thrown.
        float throwerMass = bomb.mass;
        Vector3 p = cufflinkMinePosition;
        float gravity;

        float sY = target.y - p.y;
        float sX = target.x - p.x;
        Vector2 velocity;
        gravity = -Physics2D.gravity.y;

        // The two flight times that reach the target at exactly maxVelocity come from t² = 2(v² −
        // g·sY ± √((v² − g·sY)² − g²(sX² + sY²))) / g².
        float VxSq = maxVelocity * maxVelocity - sY * gravity;
        float feasibilitySQ = VxSq * VxSq - gravity * gravity * (sX * sX + sY * sY);
        // When the target is out of reach the root is clamped to zero, the two times match, and
        // the clamp below then shortens the throw.
        feasibilitySQ = Mathf.Max(0.0f, feasibilitySQ);
        float feasibility = Mathf.Sqrt(feasibilitySQ);

        // tImpact1 is the low, fast arc and tImpact2 the high, slow one.
        float tImpact1 = Mathf.Sqrt((VxSq - feasibility) * 2f) / Mathf.Abs(gravity);
        float tImpact2 = Mathf.Sqrt((VxSq + feasibility) * 2f) / Mathf.Abs(gravity);

        float t = 0.0f;

        // The midpoint between the two times always lands on target at a speed no higher than
        // maxVelocity. With g = 9.81, sX = 10 and sY = 0, the times are about 0.33 s and 6.11 s,
        // so t ≈ 3.22 s.
        t = (tImpact2 - tImpact1) * .5f + tImpact1;

        float vx = sX / t;
        // These speeds reach (sX, sY) at time t under gravity; the example gives vx ≈ 3.11 and vy
        // ≈ 15.8.
        float vy = sY / t + t * gravity / 2;

        velocity = new Vector2(vx, vy);
        velocity = Vector2.ClampMagnitude(velocity, maxVelocity);
        // Scaling by mass makes the impulse produce exactly this change in velocity.
        velocity *= throwerMass;
        bomb.AddForce(velocity, ForceMode2D.Impulse);
        // Init receives the same mass-scaled vector that was applied as the impulse.
        obj.GetComponent<CufflinkMine>().Init(velocity);
        if (objectName.Equals("Granade"))
        {
            // A backward spin is added only to grenades.
            bomb.AddTorque(-5, ForceMode2D.Impulse);
        }

        // The throw is done, so taps are accepted again.
        isCufflinkMinePlaced = true;
        SetIdleState();
    }

    void PlaceCufflinkMine()
    {
    }

    void CreateCufflinkMine()
    {
    }

    /// <summary>
    /// Ends mine placement: it releases the tap lock, stops movement and clears the joystick
    /// direction.
    /// </summary>
    void ExitCufflinkMineMode()
    {
        isCufflinkMinePlaced = true;
        isMovingToPlaceMine = false;
        rigidBody.velocity = Vector2.zero;
        movementDirection = Vector2.zero;
    }

    /// <summary>
    /// Returns whether a shot may be fired, and shows the out-of-ammo popup when the stock is
    /// empty.
    /// </summary>
    public bool CheckForAvailableAmmo(bool isEnemy, string weaponCode)
    {
        // For non-enemy targets this one weapon code is always refused.
        if (!isEnemy && weaponCode == "o93")
        {
            return false;
        }

        // Ammo is only checked when armories were selected for the session; otherwise the shot is
        // allowed.
        if (GameManager.Instance.gameSessionHandler.selectedArmories != null)
        {
            ArmoryModel weaponHolder = GameManager.Instance.skDataHolder.GetArmory(weaponCode);
            int targetAmmoCount;
            targetAmmoCount = weaponHolder.ammoCount;
            // Zero or negative ammo blocks the shot.
            if (targetAmmoCount <= 0)
            {
                EnableOutOfAmmoPopUp();
                return false;
            }

        }

        return true;
    }

    /// <summary>
    /// Shared setup for every gun shot; it returns before changing any state if the ammo check
    /// fails.
    /// </summary>
    void SetShootParameters(GameObject targetObject, float sign, string collisionLayer, Vector3 endPosition, bool isEnemy)
    {
        if (!CheckForAvailableAmmo(isEnemy, selectedWeapon))
        {
            return;
        }

        TargtedEnemy = targetObject;
        // sign is the target x minus the player x, so its sign chooses the facing.
        CheckAndFlip(sign);
        // isShooting blocks OnSingleTap and every Shoot guard until it is reset.
        isShooting = true;
        gunPosition = GunPointObject.transform.position;
        shootObject = collisionLayer;
        isInIdleState = false;
        usedWeapon = selectedWeapon;

        // Each firearm has a separate aim routine for a mid-air pause.
        if (weaponType == WeaponType.Gun)
        {
            if (isPaused)
            {
                SetGunShootDirectionForMidAirPause(endPosition);
            }
            else
            {
                SetGunShootDirection(endPosition, isEnemy);
            }
        }
        else if (weaponType == WeaponType.UmbrellaGun)
        {
            if (isPaused)
            {
                // The umbrella gun aims at the target's transform position instead of endPosition.
                SetUmbrellaGunShootDirectionForMidAirPause(targetObject.transform.position);
            }
            else
            {
                SetUmbrellaShootDirection(targetObject, false);
            }
        }
        else if (weaponType == WeaponType.AutomaticRiffle)
        {
            if (isPaused)
            {
                SetRiffleShootDirectionForMidAirPause(endPosition);
            }
            else
            {
                SetRiffleShootDirection(endPosition);
            }
        }
        else if (weaponType == WeaponType.PoisonDart)
        {
            // Poison darts aim only at enemies; for other targets the shooting state is set
            // without an aim.
            if (isEnemy)
            {
                if (isPaused)
                {
                    SetPoisonDartShootDirectionForMidAirPause(endPosition);
                }
                else
                {
                    SetPoisonDartShootDirection(endPosition);
                }
            }
        }

        DisablePlayerTurnIndicator();
        isPlayerTargeted = false;
        // Each successful setup ends the player's turn.
        HandlePlayersTurnCompletion();
    }
    public void ShootExplosive(GameObject exp)
    {
        // dont explode barrel/stone when we are trying to attack using knife, lasso, cufflink or granade
        if (weaponType == WeaponType.Knife || weaponType == WeaponType.ShoeKnife || weaponType == WeaponType.Lasso ||
            weaponType == WeaponType.CufflinkMine || weaponType == WeaponType.Granade || weaponType == WeaponType.HandAction ||
            weaponType == WeaponType.PoisonDart || inIdleAttack || !IsPlayerAccessible || isInMeleeAttack ||
            IsPlayerFallDown || isPlayerHacking || LevelManager.Instance.tutorialController.isTutorialShowing ||
            IsJumping || isDashing || !IsActive || InClingEffect || isShooting || inBulletImpact || IsPlayerHidden ||
            InLassoAttack || IsPlayerHidden || InDogAttack)
        {
            return;
        }

        // Aims at the center of the object's box collider.
        SetShootParameters(exp, exp.GetComponent<BoxCollider2D>().bounds.center.x - transform.position.x, "Explosive",
            exp.GetComponent<BoxCollider2D>().bounds.center, false);
    }
    /// <summary>
    /// Runs CanPlayerShootCamera again, then aims at the camera object's transform position.
    /// </summary>
    public void ShootCamera(CCCameraHolder camera, GameObject camSizeCOl)
    {
        if (CanPlayerShootCamera(camSizeCOl))
        {
            SetShootParameters(camSizeCOl, camSizeCOl.transform.position.x - transform.position.x, "Camera", camSizeCOl.transform.position, false);
        }
    }
    /// <summary>
    /// Answers in a fixed order: fallen or tutorial showing, the tutorial step not done, a blocking
    /// weapon or state, then CanShootCamera.
    /// </summary>
    public bool CanPlayerShootCamera(GameObject camSizeCOl)
    {
        // dont shoot if player is fell down
        // player should not be in tutorial mode
        if (IsPlayerFallDown || LevelManager.Instance.tutorialController.isTutorialShowing)
        {
            return false;
        }

        // Shoot camera only when tutorial is completed
        if (!LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ShootCamera"))
        {
            return false;
        }

        // dont shoot in following cases
        // 1. we are trying to attack using knife, lasso, cufflink or granade
        // 2. player is not accessible
        if (weaponType == WeaponType.Knife || weaponType == WeaponType.ShoeKnife || weaponType == WeaponType.Lasso ||
            weaponType == WeaponType.CufflinkMine || weaponType == WeaponType.Granade || weaponType == WeaponType.HandAction ||
            weaponType == WeaponType.PoisonDart || inIdleAttack || InLassoAttack || isInMeleeAttack || isPlayerHacking || IsPlayerFallDown ||
            !IsPlayerAccessible || LevelManager.Instance.tutorialController.isTutorialShowing || IsJumping ||
            isDashing || !IsActive || InDogAttack || InClingEffect || FallingFromHang || ClimbingUp || isShooting || inBulletImpact || IsPlayerHidden)
        {
            return false;
        }

        if (!CanShootCamera(camSizeCOl))
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Shoots a patrol enemy, steps back first if there is glass in the way, and records the shot
    /// for replay.
    /// </summary>
    public void ShootEnemy(EnemyPatrol enemy)
    {
        // The weapon panel is hidden even when a guard below then returns.
        LevelManager.Instance.mainDriver.EnableOrDisableWeaponSelectionPanel(false);
        // A visible knife button turns the tap into a knife attack instead of a shot.
        if (enemy.knifeButton != null && enemy.knifeButton.gameObject.activeInHierarchy)
        {
            enemy.OnClickedKnifeButton(enemy.gameObject);
            return;
        }
        // While a stab button is up, the tap does nothing.
        if (enemy.isStabButtonEnabled())
        {
            return;
        }

        if (LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode || !IsPlayerAccessible || isPlayerHacking ||
             isMovingToPlaceMine || InLassoAttack || inIdleAttack || isInMeleeAttack || InDogAttack ||
             IsPlayerFallDown || enemy.IsEnemyFallDown || enemy.meleeAttackMode || enemy.clickedOnStabButton ||
             enemy.IsEnemyDisabled() || LevelManager.Instance.tutorialController.isTutorialShowing || IsJumping ||
             isDashing || !IsActive || InClingEffect || isShooting || inBulletImpact || IsPlayerHidden || FallingFromHang || ClimbingUp)
        {
            return;
        }
        TargtedEnemy = enemy.gameObject;
        Vector3 rayOrigin = new Vector3(transform.position.x, PlayerBoxCollider.bounds.center.y, transform.position.z);
        // The probe runs 6 units in the facing direction at the height of the player's collider
        // center; a player at x = 3 facing right checks x = 3 to 9.
        Vector3 rayEnd = new Vector3(rayOrigin.x + (!IsFacingRight ? -6 : 6), rayOrigin.y, rayOrigin.z);

        int groundLayer = LayerMask.NameToLayer("Ground");
        LayerMask mask = (1 << groundLayer);
        Vector3 targetDirection = rayEnd - rayOrigin;
        bool CanShoot = true;
        RaycastHit2D[] allObstacles = Physics2D.RaycastAll(rayOrigin, targetDirection, targetDirection.magnitude, mask);
        for (int i = 0; i < allObstacles.Length; i++)
        {
            if (allObstacles[i] != false && allObstacles[i].collider != null)
            {
                GameObject hitObject = allObstacles[i].collider.gameObject;
                // Glass on the ground layer makes the player walk 6 units the other way, to x = -3
                // in that example, and shoot on arrival through ShootEnemyWithDelay.
                if (hitObject.layer == groundLayer && hitObject.GetComponentInParent<GlassScattering>() != null)
                {
                    CanShoot = false;
                    Vector3 targetPosition = new Vector3(rayOrigin.x + (!IsFacingRight ? 6 : -6), transform.position.y, rayOrigin.z);
                    GoToPosition(targetPosition, ShootEnemyWithDelay, 0.5f);
                    break;
                }
            }
        }
        if (CanShoot)
        {
            // The shot is recorded for replay and the enemy is marked as hit by a gun.
            SetShootParameters(enemy.gameObject, enemy.transform.position.x - transform.position.x, "Enemy", enemy.boxCollider.bounds.center, true);
            UpdateReplayDataForShoot(enemy);
            enemy.attackedByGun = true;
        }
    }

    /// <summary>
    /// Same as ShootEnemy, but with fewer guards, no glass probe and no replay record.
    /// </summary>
    public void ShootNarrativeEnemy(NarrativeEnemyBehaviour enemy)
    {
        LevelManager.Instance.mainDriver.EnableOrDisableWeaponSelectionPanel(false);
        if (LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode || !IsPlayerAccessible || isPlayerHacking ||
             isMovingToPlaceMine || InLassoAttack || inIdleAttack || isInMeleeAttack || InDogAttack ||
             IsPlayerFallDown ||
             LevelManager.Instance.tutorialController.isTutorialShowing || IsJumping ||
             isDashing || !IsActive || InClingEffect || isShooting || inBulletImpact || IsPlayerHidden || FallingFromHang || ClimbingUp)
        {
            return;
        }
        TargtedEnemy = enemy.gameObject;
        SetShootParameters(enemy.gameObject, enemy.transform.position.x - transform.position.x, "NarrativeEnemy", enemy.boxCollider.bounds.center, true);
    }

    /// <summary>
    /// Relies on TargtedEnemy still being the EnemyPatrol set in ShootEnemy; ammo is checked again
    /// in SetShootParameters.
    /// </summary>
    void ShootEnemyWithDelay()
    {
        EnemyPatrol enemy = TargtedEnemy.GetComponent<EnemyPatrol>();
        SetShootParameters(TargtedEnemy.gameObject, enemy.transform.position.x - transform.position.x, "Enemy", enemy.boxCollider.bounds.center, true);
        UpdateReplayDataForShoot(enemy);
        enemy.attackedByGun = true;
    }

    void UpdateReplayDataForShoot(EnemyPatrol enemy)
    {
        // While the joystick is moving the player, the movement record is closed first so the
        // replay shows the stop before the attack.
        if (IsPlayerMovingUsingJoystick())
        {
            UpdatePlayerReplayData(TouchState.Ended, transform.position, PlayerData.ActionType.Movement, PlayerData.MovementType.None, movementDirection, 0, 0);
            UpdatePlayerReplayData(TouchState.None, transform.position, PlayerData.ActionType.Attack, PlayerData.MovementType.EnemyShoot, movementDirection, enemy.id, 0);
        }
        else
        {
            UpdatePlayerReplayData(TouchState.None, transform.position, PlayerData.ActionType.Attack, PlayerData.MovementType.EnemyShoot, movementDirection, enemy.id, 0);
        }
    }

    /// <summary>
    /// Guards against the same blocking weapons and states as the other shots, then records the
    /// shot and sets it up as a non-enemy shot.
    /// </summary>
    public void ShootSentryGun(SentryGun enemy)
    {
        if (weaponType == WeaponType.Knife || weaponType == WeaponType.ShoeKnife || weaponType == WeaponType.Lasso ||
            weaponType == WeaponType.CufflinkMine || weaponType == WeaponType.Granade || weaponType == WeaponType.PoisonDart ||
            weaponType == WeaponType.HandAction || isPlayerHacking || inIdleAttack || InDogAttack ||
            isInMeleeAttack || InLassoAttack || IsPlayerFallDown ||
            LevelManager.Instance.tutorialController.isTutorialShowing || IsJumping ||
            isDashing || !IsActive || InClingEffect || isShooting || !IsPlayerAccessible || inBulletImpact || IsPlayerHidden)
        {
            return;
        }

        // The sentry id lets replay playback find the same gun.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            SentryGunData sentryGunData = new SentryGunData();
            sentryGunData.sentryGunIndex = enemy.sentryId;
            sentryGunData.actionType = SentryGunData.ActionType.TurretShoot;
            GameManager.Instance.replayManager.saveSlots(sentryGunData);
        }

        // Aims at the center of the gun's own box collider.
        SetShootParameters(enemy.gameObject, enemy.transform.position.x - transform.position.x, "SentryGun", enemy.GunBoxCollider.bounds.center, false);
    }
}
