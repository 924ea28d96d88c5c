/*
 * Runs an enemy's side of kicks, damage, death and the game's pause and resume, as one part of a
 * partial MonoBehaviour whose fields live elsewhere. Damage enters through KickEnemyWithShoeKnife
 * or CheckAndDie and goes to UpdateHealth. UpdateHealth falls back to GetHealthDamageCount when
 * given zero, then UpdateHealthProgress redraws the bar and text, and lives at or below zero lead
 * to Die. MovePlayerWhenKicked casts rays through CheckForGroundOrBalconyLayer to decide whether
 * the player, the enemy or both are tweened apart. HandlePause freezes the animator and may draw
 * red aim lines kept in trajectoryLines, which HandleResume removes through DestoryTrajectoryPath.
 * ResumeEnemy and UpdateEnemyState then choose the next state from playerDetected, isPlayerVisible
 * and patrolDisable.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public partial class EnemyPatrol : MonoBehaviour {
	/// <summary>
	/// Pushes player and enemy apart after a kick with 0.5 second tweens and returns where the
	/// player will end up, not where it is now; if no player tween starts, that is the current
	/// position.
	/// </summary>
	public Vector3 MovePlayerWhenKicked(){
        // Each sign of localScale.x is +1 or -1 and stands for a facing; enemyDir later sets the
        // push direction.
        float enemyDir = Mathf.Sign(transform.localScale.x);
        float playerDir = Mathf.Sign(player.transform.localScale.x);
        // Unless the enemy is a Bartolo or the player is mid melee attack, a player facing the
        // same way as the enemy is turned round; in the other case enemyDir is flipped so the push
        // runs the opposite way.
        if((propertiesComponent.currentEnemyType != EnemyType.kBartolo1 &&
            propertiesComponent.currentEnemyType != EnemyType.kBartolo2) && !player.isInMeleeAttack){
            if(enemyDir == playerDir){
                player.IsFacingRight = !player.IsFacingRight;
            }
           
        }else{
            enemyDir = -enemyDir;
        }
        // Push distance by type: 8 for Vincentius and Bartolo variants, 3 for dogs, 5 for the
        // rest.
        float distance = 5f;
        if(propertiesComponent.currentEnemyType == EnemyType.kVincentius ||
            propertiesComponent.currentEnemyType == EnemyType.kVincentius2 ||
            propertiesComponent.currentEnemyType == EnemyType.kBartolo1 ||
            propertiesComponent.currentEnemyType == EnemyType.kBartolo2
        ){
            distance = 8f;
        }else if(propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs){
            distance = 3f;
        }
        // The enemy target lies distance against enemyDir and the player target distance along it;
        // with enemyDir 1, distance 5, enemy x 10 and player x 11 they become 5 and 16.
        Vector3 enemyStartPos = new Vector3(transform.position.x + (distance * enemyDir) * -1 ,transform.position.y,transform.position.z);
        Vector3 playerStartPos =  new Vector3(player.transform.position.x + (distance*enemyDir) ,player.transform.position.y,player.transform.position.z);
         int layer = LayerMask.NameToLayer("Ground");
         int layerForBalcony = LayerMask.NameToLayer("Clinging");
        // Both rays run at y+0.4 from the player to past playerStartPos, extended by the player
        // collider's height; each is true only when it hits its own layer, Ground or Clinging.
        bool canMove = CheckForGroundOrBalconyLayer(
            new Vector3(player.transform.position.x,player.transform.position.y+0.4f,enemyStartPos.z),
            new Vector3(playerStartPos.x+player.PlayerBoxCollider.bounds.size.y*enemyDir,player.transform.position.y+0.4f,enemyStartPos.z),
            layer
            );

         bool canMoveForBalcony = CheckForGroundOrBalconyLayer(
            new Vector3(player.transform.position.x,player.transform.position.y+0.4f,enemyStartPos.z),
            new Vector3(playerStartPos.x+player.PlayerBoxCollider.bounds.size.y*enemyDir,player.transform.position.y+0.4f,enemyStartPos.z),
            layerForBalcony
            );
        GoTween tween = null;
        Vector3 playerFinalPos = player.transform.position;
        
        // When Ground lies on the player's path, the same two layers are tested behind the enemy
        // and the results overwrite both flags.
        if(canMove){
            Vector3 enemyCanMoveRaycastPos = new Vector3(transform.position.x,transform.position.y+0.4f,enemyStartPos.z);
             // This ray is 1.6 enemy collider heights long and points to +x when the enemy is not
             // facing right.
             Vector3 enemyCanMoveRaycastEndPos = new Vector3( transform.position.x+boxCollider.bounds.size.y*1.6f* (!IsFacingRight? 1f : -1f), transform.position.y+0.4f,enemyStartPos.z);
            canMove = CheckForGroundOrBalconyLayer(
            enemyCanMoveRaycastPos,
            enemyCanMoveRaycastEndPos,
            layer
            );
            canMoveForBalcony = CheckForGroundOrBalconyLayer(
            enemyCanMoveRaycastPos,
            enemyCanMoveRaycastEndPos,
            layerForBalcony
            );
            // Nothing behind the enemy: it slides two distances against enemyDir and the player
            // takes enemyStartPos.x; from enemy x 10, distance 5 and enemyDir 1, the enemy goes to
            // 0 and the player to 5.
            if(!canMove && !canMoveForBalcony){
                tween = Go.to(transform, 0.5f, new GoTweenConfig().position(enemyStartPos + new Vector3((distance * enemyDir) * -1, 0f, 0f)));
                // Each tween destroys itself in its completion handler, which captures the local
                // variable.
                tween.setOnCompleteHandler((e) => {
                    tween.destroy();
                });
                  playerFinalPos  = new Vector3(enemyStartPos.x,player.transform.position.y,player.transform.position.z);
                GoTween tween1 = Go.to(player.transform, 0.5f, new GoTweenConfig().position(playerFinalPos));
                tween1.setOnCompleteHandler((e) => {
                    tween1.destroy();
                });
            }else{
                // Checks for Clinging within 4 units behind the enemy on its own, with a fixed
                // length instead of the collider based one.
                bool enemyCanMoveForCling = CheckForGroundOrBalconyLayer(
                new Vector3(transform.position.x,transform.position.y+0.4f,enemyStartPos.z),
                new Vector3(transform.position.x+4f * enemyDir * -1f,transform.position.y+0.4f,enemyStartPos.z),
                layerForBalcony
                );
                // Clinging within 4 units but not on the 1.6 collider ray: only the player moves,
                // 3 units along enemyDir.
                if(enemyCanMoveForCling && !canMoveForBalcony){
                    //move player to end
                    playerFinalPos = new Vector3(player.transform.position.x+3f*enemyDir,playerStartPos.y,playerStartPos.z);
                    GoTween tween1 = Go.to(player.transform, 0.5f, new GoTweenConfig().position(playerFinalPos));
                        tween1.setOnCompleteHandler((e) => {
                            tween1.destroy();
                        });
                }else{
                    //relocate enemy
                    enemyStartPos = new Vector3(transform.position.x+boxCollider.bounds.size.y*1.6f*enemyDir, 
                     enemyStartPos.y,enemyStartPos.z);
                    // Past the left patrol end, enemy and player both shift 2 units to +x.
                    if(enemyStartPos.x < leftPatrolEndPosition.x){ //left direction
                        enemyStartPos = new Vector3(transform.position.x + 2f,
                        enemyStartPos.y, enemyStartPos.z);
                        playerFinalPos = new  Vector3(player.transform.position.x + (2f), playerStartPos.y, playerStartPos.z);
                         
                        GoTween tween1 = Go.to(transform, 0.5f, new GoTweenConfig().position(enemyStartPos));
                        tween1.setOnCompleteHandler((e) => {
                            tween1.destroy();
                        });
                        GoTween tween2 = Go.to(player.transform, 0.5f, new GoTweenConfig().position(playerFinalPos));
                        tween2.setOnCompleteHandler((e) => {
                            tween2.destroy();
                        });
                    }else if(enemyStartPos.x > rightPatrolEndPosition.x){
                        // Past the right end, the enemy shifts 6 units and the player 3 units to
                        // -x.
                        enemyStartPos = new Vector3(transform.position.x - 6f,
                        enemyStartPos.y, enemyStartPos.z );
                        playerFinalPos = new  Vector3(player.transform.position.x - 3f, playerStartPos.y, playerStartPos.z);
                        GoTween tween1 = Go.to(transform, 0.5f, new GoTweenConfig().position(enemyStartPos));
                        tween1.setOnCompleteHandler((e) => {
                            tween1.destroy();
                        });
                        GoTween tween2 = Go.to(player.transform, 0.5f, new GoTweenConfig().position(playerFinalPos));
                        tween2.setOnCompleteHandler((e) => {
                            tween2.destroy();
                        });
                    }
                }
            }
        }else{
            // Ground ray clear: only the player is tweened the full distance.
            playerFinalPos = playerStartPos;
            tween = Go.to(player.transform, 0.5f, new GoTweenConfig().position(playerStartPos));
            tween.setOnCompleteHandler((e) => {
                tween.destroy();
            });
        }
        return playerFinalPos;
    }
	/// <summary>
	/// Re-enables the vision cone and marks the kick done. If the enemy sees the player, is not
	/// searching and is not a walking spawn, Charlie jumps at the player and other types go Alert;
	/// all of this is skipped during replay playback. Otherwise non-dog types fall back to
	/// IdleWithGun, and dogs go Idle in either case.
	/// </summary>
	public void EnemyKickFinished() {
		EnableOrDisableVisionCone(true);
		kickingAnimationFinished = true;
		TargetHeroCharcter ();
        if(propertiesComponent.currentEnemyType == EnemyType.kDogs || 
        propertiesComponent.currentEnemyType == EnemyType.kRobotDogs){
            SetEnemyAnimationState(AnimationState.Idle);
        }
		if (CanSeePlayer() && currentState != EnemyState.Search && currentState != EnemyState.SearchAware && !spawnEnemyWalking) {
			if (!GameManager.Instance.replayManager.playReplay) {
                if(propertiesComponent.currentEnemyType == EnemyType.kCharlie){
                    PerformCharlieJumpMeleeAttackOnPlayer();
				} else {
					
					SetEnemyState(EnemyState.Alert);
				}
				playerDetected = true;
			}
		} else {
            if (propertiesComponent.currentEnemyType != EnemyType.kDogs && 
            propertiesComponent.currentEnemyType != EnemyType.kRobotDogs){
                 SetEnemyAnimationState (AnimationState.IdleWithGun);
            }          

		}
       
	}
    /// <summary>
    /// Clears timers, combat delay and triggers, turns off player input and the vision cone, and
    /// deals twice the kick damage before the jump. The landing point is 3 units past the player in
    /// the enemy's facing, reached over 0.5 seconds.
    /// </summary>
    private void PerformCharlieJumpMeleeAttackOnPlayer(){
        SetEnemyAnimationState(AnimationState.MeleeJump);
        timeManager.RemoveAllTimers (this.gameObject);
        combatDelayTimer = 0;
			ResetAnimationTriggers();
			DisableHandsWithDelay(false);
			surprisedAnimationPlaying = false;
				playerDetected = true;
				player.IsPlayerInCombatMode = true;
        enemykickedPlayer = true;
        EnableOrDisableVisionCone(false);
        LevelManager.Instance.inputController.IsEnabled = false;
        kickingAnimationFinished = false;
        DisableStatusForButtons(stabButton);
        player.CheckAndDie(2 * GameManager.Instance.skDataHolder.masterValues.playerKickDamage, 0L, false, null, EnemyType.kNone, false);
        Vector3 jumpPosition = new Vector3(player.transform.position.x + (IsFacingRight ? 3 : -3), transform.position.y, transform.position.z);
        GoToPosition(jumpPosition, null, 0.5f);
    }
    /// <summary>
    /// Undoes the jump's kick flags and restores the player's weapon; a dead player sends the enemy
    /// to Search, a living one gets up while the enemy goes Alert.
    /// </summary>
    private void MeleeJumpFinished(){
        enemykickedPlayer = false;
        kickingAnimationFinished = true;
        CheckAndEnablePlayerSelectedWeapon();
        if(player.isDead){
            SetEnemyState(EnemyState.Search);
        }else{
            player.GetUpWithDelay();
            SetEnemyState(EnemyState.Alert);
        }
    }
	public void MeleeKickFinished() {
        enemykickedPlayer = false;
       CheckAndEnablePlayerSelectedWeapon();
     
	}
    /// <summary>
    /// Casts a 2D ray from fromPosition toward toPosition for exactly their distance, masked to the
    /// one layer; true only when the hit collider sits on that layer. The callers pass Ground or
    /// Clinging.
    /// </summary>
    public bool CheckForGroundOrBalconyLayer(Vector3 fromPosition, Vector3 toPosition, int layer){
        bool res = false;
        Vector3 direction = toPosition - fromPosition;
        RaycastHit2D ray = Physics2D.Raycast(fromPosition,direction,direction.magnitude,1<<layer);
        if(ray && null != ray.collider){
            GameObject obj = ray.collider.gameObject;
            if(obj.layer == layer){
                res = true;
            }
        }
        return res;
         
    }
    /// <summary>
    /// Freezes X, Y and rotation and hides the turn counter. An enemy that fell and is still alive
    /// is killed as "DeadByStab", after alerting its floor if the player is in combat or the enemy
    /// was shot.
    /// </summary>
    private void StopEnemyFallingAtGround(){
        GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        GetComponent<Rigidbody2D>().gravityScale = 1.0f;
        TurnCountSprite.SetActive (false);
        canFallFromBalcony = false;
        if(IsEnemyFallDown && !isEnemyDied){
            if(player.IsPlayerInCombatMode || attackedByGun){
                enemyController.CheckAndAlertAllEnemiesInTheFloor (this);
            }
            Die("DeadByStab", false,0);
        }
    }
    /// <summary>
    /// Casts 1.3 units straight down from a point 1.8 collider heights ahead (+x when not facing
    /// right); true when Ground is hit there and the hit is not tagged Obstacles.
    /// </summary>
    private bool CheckForGround(){
        float dir = !IsFacingRight? 1.8f : -1.8f;
        Vector3 enemyEnemyPos =  new Vector3(transform.position.x+boxCollider.bounds.size.y * dir, transform.position.y,transform.position.z);
        Vector3 finalPos=  enemyEnemyPos+  new Vector3(0f,-1.3f,0f);
        int layer = LayerMask.NameToLayer("Ground");
        RaycastHit2D ray = Physics2D.Linecast(enemyEnemyPos, finalPos, 1<<layer);
        if(ray && null != ray.collider && ray.collider.gameObject.tag != "Obstacles"){
            return true;
        }
        return false;
    }
    /// <summary>
    /// Clears both shooting flags; HandleResume only unpauses the enemy while shooted is false.
    /// </summary>
    public void MakeShootingFalse(){
        shooting = false;
        shooted = false;
    }
    public bool IsShooting() {
        return shooting;
    }
    /// <summary>
    /// Ignored during a tutorial, a player melee or stab, or AR camera mode; the shoot button is
    /// hidden before the player fires at this enemy.
    /// </summary>
    public void OnShootButtonAction(GameObject obj) {
        if (!LevelManager.Instance.tutorialController.isTutorialShowing &&  !player.isInMeleeAttack && !player.isEnemyStabbed &&
						LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode) {
            SetVisibilityStatusForShootButton(false);
             player.ShootEnemy (this);
		}
    }
    /// <summary>
    /// Passing 0 to UpdateHealth lets GetHealthDamageCount choose the damage. Then the enemy dies,
    /// a dog jumps, or another type falls down for 2 turns, and in combat mode the whole floor is
    /// alerted.
    /// </summary>
    public void KickEnemyWithShoeKnife(string triggerName = null) {
        LevelManager.Instance.playerController.isPlayerTargeted = false;
        UpdateHealth (0);
        if(propertiesComponent.lives <= 0){
             player.playerKickedEnemy = true;
            CheckAndDie (triggerName);
        }else if(propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs){
             MoveToDogJumpState(0);
        }else{
            FallDown (0);
            enemyFalldownTurns = 2;
        }
         if (player.IsPlayerInCombatMode) {
            LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheFloor (this);
         }
    }
    
    /// <summary>
    /// Does nothing once lives are at zero or below, and a damageCount of 0 means "compute it", so
    /// 0 can't be used for no damage. Lives may go below zero: 2 lives hit for 5 leave -3.
    /// </summary>
    public void UpdateHealth(int damageCount = 0) {
        if (propertiesComponent.lives > 0) {
            if (damageCount == 0) {
                damageCount = GetHealthDamageCount();
            }
            propertiesComponent.lives -= damageCount;
            UpdateHealthProgress ();
        }
    }

    /// <summary>
    /// Bar width is lives times healthOffset, red below 0.4 and green otherwise; with a
    /// healthOffset of 0.1, 3 lives give width 0.3 and a red bar.
    /// </summary>
    private void UpdateHealthProgress() {
        Vector3 scale = HealthProgressBar.transform.localScale;
        scale.x = propertiesComponent.lives * healthOffset;
        if (scale.x < 0.4f) {
            HealthProgressBar.GetComponent<SpriteRenderer>().color = Color.red;
        } else {
            HealthProgressBar.GetComponent<SpriteRenderer>().color = Color.green;
        }
        HealthProgressBar.transform.localScale = scale;
        HealthText.text = string.Empty + propertiesComponent.lives;
    }
    /// <summary>
    /// Clears player targeting before damage. A stealth kill on kNormal1 to kNormal4 passes all
    /// remaining lives and so always ends at 0; other cases pass damageCount. Survivors hit by a
    /// gun weapon show blood for 1 second, the damage sound plays every time, and the enemy is
    /// alerted after the attack unless it was a door hit.
    /// </summary>
    public void CheckAndDie(string triggerName = null, bool stealthKill = false,int damageCount = 0,float direction = 0f){

        Debug.Log("combat mode " + player.IsPlayerInCombatMode);
        player.isPlayerTargeted = false;
        player.EnablePlayerTurnIndicator();
        player.TargtedEnemy = null;
        if (stealthKill) {
            if(propertiesComponent.currentEnemyType == EnemyType.kNormal1 ||
               propertiesComponent.currentEnemyType == EnemyType.kNormal2 ||
               propertiesComponent.currentEnemyType == EnemyType.kNormal3 ||
               propertiesComponent.currentEnemyType == EnemyType.kNormal4
               ){
                UpdateHealth (propertiesComponent.lives);
            }else{
                UpdateHealth (damageCount);
            }
        }else{
            UpdateHealth (damageCount);
        }
        player.InDogAttack = false;
        if (propertiesComponent.lives <= 0) {
             TurnCountSprite.SetActive(false);
            Die(triggerName,stealthKill,direction);
        }else if(player.weaponType == WeaponType.Gun || player.weaponType == WeaponType.UmbrellaGun || player.weaponType == WeaponType.AutomaticRiffle){
            effectsManager.ShowEffect(EffectType.kHitBlood, true);
            StartCoroutine(effectsManager.DisableEffects(1.0f));
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], enemyBehaviour.GetDamageSound(), false, false, 1.0f);
        if (player.CanPlayerTargeted() && !isDoorHit) {
                    isBulletShooted = false;
                    enemyBehaviour.CheckAndAlertEnemyAfterAttack(stealthKill);
            
		}
        attackedByGun = false;
    }

    public void TriggerBernalEnemyCinematicTurn() {
        enemyBehaviour.TriggerBernalEnemyCinematicTurn();
    }

    public void TriggerStandToIdleSitAnimation() {
        SetEnemyAnimationState(AnimationState.IdleSit);
    }
    public Animator GetAnimator(){
        return animator;
    }

    public void SetRunAndAttackStateForDog() {
        SetEnemyState(EnemyState.Attack);
    }

	/// <summary>
	/// The first matching case wins: door hit, punch, stab index 1, stab index 2, a stab with the
	/// shoe knife or another weapon, then damage by objectCode. Both stab index cases apply only
	/// when the player is not shooting.
	/// </summary>
	private int GetHealthDamageCount() {
		int damageCount = 1;
        if(isDoorHit){
            damageCount = propertiesComponent.doorHitDamage;
        }
		else if (player.playerPunchedEnemy) {
			damageCount = player.GetHandAttackDamage ();
		} else if (stabIndex == 1 && !player.isShooting) {
			damageCount = player.GetStabAttackDamage ();
		}  else if (stabIndex == 2 && !player.isShooting) {
			damageCount = player.GetStealthAttackDamage ();
           // Stealth stabs on kNormal1 to kNormal4 always deal 5, overriding the player's stealth
           // damage.
           if(propertiesComponent.currentEnemyType == EnemyType.kNormal1 ||
               propertiesComponent.currentEnemyType == EnemyType.kNormal2 ||
               propertiesComponent.currentEnemyType == EnemyType.kNormal3 ||
               propertiesComponent.currentEnemyType == EnemyType.kNormal4){
                damageCount = 5;
            }
		}else if (player.isEnemyStabbed) {
			if (player.GetWeaponType (player.usedWeapon) == WeaponType.ShoeKnife) {
				damageCount = player.GetDamageCount (propertiesComponent.objectCode);
			} else {
				damageCount = player.GetStabAttackDamage ();
			}
		} else {
			damageCount = player.GetDamageCount (propertiesComponent.objectCode);
		}
		return damageCount;
	}
    /// <summary>
    /// Resets the stab index, timers and progress bar, and re-enables the animator, which
    /// HandlePause can leave disabled, before the behaviour plays the death.
    /// </summary>
    public void Die(string triggerName = null,bool stealthKill = false,float direction = 0) {
		stabIndex = 0;
		RemoveAllTimers ();
        RemoveProgressBar ();
        animator.enabled = true;
        enemyBehaviour.Die(triggerName,stealthKill,direction);
       
        // Once CombatTutorial2 is complete, killing an enemy skips combat tutorials 3 and 4.
        if (LevelManager.Instance.tutorialController.IsTutorialStepCompleted ("CombatTutorial2")) {
					LevelManager.Instance.tutorialController.SkipTutorial ("CombatTutorial3");
					LevelManager.Instance.tutorialController.SkipTutorial ("CombatTutorial4");
		}
    }

    public bool IsCufflinkMineExploded() {
        return isCufflinkMineExploded;
    }

    public bool IsEnemyKickedPlayer() {
        return enemykickedPlayer;
    }

    public void ShowCinematicEffect() {
        enemyBehaviour.ShowCinematicEffect();
    }

	/// <summary>
	/// Only acts in melee attack mode: restores camera zoom, clears the melee flags and lets the
	/// behaviour retarget the player.
	/// </summary>
	public void MeleeAttackFinished() {
		if (meleeAttackMode) {
			LevelManager.Instance.cameraController.SetMaxZoomDistance (cameraStartPosition, null);
			meleeAttackMode = false;
			clickedOnStabButton = false;
			enemyBehaviour.CheckAndTargetPlayerAfterStealthKill ();
		}
	}

    /// <summary>
    /// A dead, walking-spawn, lift-spawned or collapsed enemy ignores the pause except in AR camera
    /// mode.
    /// </summary>
    private void HandlePause() {
        if (isEnemyDied || spawnEnemyWalking || isEnemySpawnedAtLift || isCollapsed ) {
            if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode) {
                return;
            }
        }
				// Input is turned on again before the remaining checks. Outside AR mode, a showing
				// tutorial freezes the animator and stops here, and a detected enemy not in combat
				// mode is left alone.
				LevelManager.Instance.inputController.IsEnabled = true;
				if (LevelManager.Instance.cameraController.GetState () != CameraController.CameraState.ARMode) {
					if (LevelManager.Instance.tutorialController.isTutorialShowing) {
						animator.enabled = false;
						return;
					} else if (playerDetected && !inCombatMode) {
						return;
					}
				}
        // A fallen or hand-animating enemy is skipped, and so is one whose animator is already
        // off, so a second call does nothing.
        if (IsEnemyFallDown || handsAnimating || !animator.enabled) {
            return;
        }

        // A ForceAlert enemy still on its forced walk is not paused outside AR mode.
        if(LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && 
        currentState == EnemyState.ForceAlert && !forceWalkCompleted){
            return;
        }
        isEnemyPaused = true;
        if (GameManager.Instance.replayManager.playReplay && enemyTween != null) {
            enemyTween.pause();
        }
		// During CombatTutorial2 the animator keeps running while the enemy is marked paused.
		if (LevelManager.Instance.tutorialController.isTutorialShowing &&
				LevelManager.Instance.tutorialController.CheckCurrentTutorialStep ("CombatTutorial2")) {
			animator.enabled = true;
		} else {
					animator.enabled = false;
				}
        // A shooting Vincentius or Bartolo variant draws its aim line only when the player is more
        // than 5 units away on either axis and active.
        if (propertiesComponent.currentEnemyType == EnemyType.kVincentius ||
            propertiesComponent.currentEnemyType == EnemyType.kVincentius2 ||
            propertiesComponent.currentEnemyType == EnemyType.kBartolo1 ||
            propertiesComponent.currentEnemyType == EnemyType.kBartolo2
        ) {
              if(shooting){
                if(Mathf.Abs(player.transform.position.x - transform.position.x) > 5f ||
                Mathf.Abs(player.transform.position.y - transform.position.y) > 5f ){ 
                if (player.IsActive){ 
                    CreateTargetTrajectoryPath();
                    }
                }          
			}
        }

        // Dogs and Charlie follow the same 5 unit rule but also need the player unpaused and not
        // clinging, and Charlie must see the player in its primary scope.
        if( propertiesComponent.currentEnemyType == EnemyType.kDogs ||
         propertiesComponent.currentEnemyType ==EnemyType.kRobotDogs){
            if (!player.isPaused && !player.InClingEffect && shooting) {
                 if(Mathf.Abs(player.transform.position.x - transform.position.x) > 5f ||
                Mathf.Abs(player.transform.position.y - transform.position.y) > 5f ){
                if (player.IsActive) { 
                    CreateTargetTrajectoryPath();
                    }
                }        
            }
        }
        if (propertiesComponent.currentEnemyType == EnemyType.kCharlie) {
            if(CanSeePlayerInPrimaryScope() && !player.isPaused && !player.InClingEffect && shooting){
                 if(Mathf.Abs(player.transform.position.x - transform.position.x) > 5f ||
                Mathf.Abs(player.transform.position.y - transform.position.y) > 5f ){
                if ( player.IsActive) {
                    CreateTargetTrajectoryPath();
                    }
                }          
            }
        }
    }

    /// <summary>
    /// Restarts the animator, then stops here during CombatTutorial2. Enemies other than walking
    /// spawns leave combat mode, unpause unless already shot, drop their aim lines, restore the
    /// progress bar for stab index 2 and resume a replay tween.
    /// </summary>
    private void HandleResume() {
        if (animator != null) {
            animator.enabled = true;
        }
        if (LevelManager.Instance.tutorialController.isTutorialShowing &&
            LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("CombatTutorial2")) {
            return;
        }
        if (!spawnEnemyWalking) {
            inCombatMode = false;
            if (!shooted) {
                isEnemyPaused = false;
                if (shooting ) {
                    shooting = false;
                }
            }
            DestoryTrajectoryPath();
            if (stabIndex == 2) {
                if (progressBar != null) {
                    progressBar.SetActive(true);
                }
                DisableStabButton();
            }
            if (GameManager.Instance.replayManager.playReplay && enemyTween != null) {
                enemyTween.play();
            }
        }
    }
    /// <summary>
    /// Draws nothing for a dead or non-shooting enemy; with more than one gun point, GetGunPoint
    /// picks the muzzle, else index 0 is used.
    /// </summary>
    public void CreateTargetTrajectoryPath() {
        if (isEnemyDied) {
            return;
        }
        if (shooting ) {
            if (GunPointObjects.Length > 1) {
                Vector3 gunPoint = GetGunPoint();
                DrawLine(gunPoint, playerShootPosition, Color.red, 10f);
            } else {
                DrawLine(GunPointObjects[0].transform.position, playerShootPosition, Color.red, 10f);
            }

        }

    }
    /// <summary>
    /// Compares playerShootPosition.y with the collider's top centre. More than 2 below picks index
    /// 0, more than 2 above picks index 2, and within 2 picks index 1, so three or more gun points
    /// must be set when there is more than one; a target 3 units above uses index 2.
    /// </summary>
    public Vector3 GetGunPoint(){
        Vector3 enemyShootPos = new Vector3(boxCollider.bounds.center.x,boxCollider.bounds.center.y+boxCollider.size.y/2f,transform.position.z);
        if(GunPointObjects.Length > 1){
            float verticalDistanceFromEnemyPos = playerShootPosition.y - enemyShootPos.y;
            if(Mathf.Abs(verticalDistanceFromEnemyPos) > 2f){
                if(verticalDistanceFromEnemyPos < 0f){
                    return GunPointObjects[0].transform.position;
                }else{
                    return GunPointObjects[2].transform.position;
                }
            }else{
                return GunPointObjects[1].transform.position;
            }
        }else{
            return GunPointObjects[0].transform.position;
        }
      
    }
    /// <summary>
    /// Stops during CombatTutorial2; a fallen enemy only gets its animator back and stays paused.
    /// Otherwise patrolling resets to idleByDefault, and non-dog types choose their next state.
    /// </summary>
    private void ResumeEnemy() {
		if (LevelManager.Instance.tutorialController.isTutorialShowing &&
				LevelManager.Instance.tutorialController.CheckCurrentTutorialStep ("CombatTutorial2")) {
				return;
		}
				animator.enabled = true;
        
        if(!IsEnemyFallDown){
            isEnemyPaused = false;
            patrolDisable = idleByDefault;
            if( propertiesComponent.currentEnemyType != EnemyType.kDogs &&
            propertiesComponent.currentEnemyType != EnemyType.kRobotDogs){
                UpdateEnemyState();
            }
        }
    }
    /// <summary>
    /// Branch order matters: patrolDisable is tested before the hidden-player Search branch, so an
    /// idle enemy never starts searching here. Idle branches set currentState directly, bypassing
    /// SetEnemyState.
    /// </summary>
    private void UpdateEnemyState(){
         if (!playerDetected) {
                if (patrolDisable) {
                    AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    if(!stateInfo.IsName("IdleWithGun")){
                        SetEnemyAnimationState(AnimationState.IdleWithGun);
                    }
                    currentState = EnemyState.NormalWalk;
                } else {
                    SetEnemyState(EnemyState.NormalWalk);
                }
            } else if (playerDetected && isPlayerVisible) {
                // A visible player within 5 units across and 2 vertically, standing and not
                // clinging, is targeted and turns the enemy Alert; farther away the enemy stands
                // idle.
                if ((Mathf.Abs(player.transform.position.x - transform.position.x) < 5) &&
                    (Mathf.Abs(player.transform.position.y - transform.position.y) < 2) && !player.IsPlayerFallDown && !player.InClingEffect) {
                    TargetHeroCharcter();
                     SetEnemyState(EnemyState.Alert);
                } else {
                    AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                    if(!stateInfo.IsName("IdleWithGun")){
                        SetEnemyAnimationState(AnimationState.IdleWithGun);
                    }
                    patrolDisable = true;
                    currentState = EnemyState.NormalWalk;
                }
                IsEnemyFallDown = false;
                if (HandSprite != null && HandSprite.activeInHierarchy) {
                    DisableHandsWithDelay(false);
                }
            } else if (patrolDisable) {
                if(!animator.GetCurrentAnimatorStateInfo(0).IsName("IdleWithGun")){
                    SetEnemyAnimationState(AnimationState.IdleWithGun);
                }
                                currentState = EnemyState.NormalWalk;
            } else if (playerDetected && !isPlayerVisible && forceWalkCompleted && 
                (currentState != EnemyState.Search && currentState !=EnemyState.SearchAware)) {
                SetEnemyState(EnemyState.Search);
            } else {
                SetEnemyState(EnemyState.NormalWalk);
            }
    }
    /// <summary>
    /// Unpauses, clears the fall and restores speed and hands. The IsName checks keep an animation
    /// already playing from being set again.
    /// </summary>
    private void StartUpdateAgain() {
        isEnemyPaused = false;
			patrolDisable = idleByDefault;
        IsEnemyFallDown = false;
        UpdateTargetSpeed();
        DisableHandsWithDelay(true);
        if (!idleByDefault) {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            if(!stateInfo.IsName("Walk")){
                SetEnemyAnimationState (AnimationState.Walk);
            }
        } else {
            if(propertiesComponent.currentEnemyType == EnemyType.kDogs ||
          propertiesComponent.currentEnemyType == EnemyType.kRobotDogs){
                SetEnemyAnimationState(AnimationState.Idle);
          }else{
              if(!animator.GetCurrentAnimatorStateInfo(0).IsName("IdleWithGun")){
                    SetEnemyAnimationState(AnimationState.IdleWithGun);
                }
          }
			
        }
    }
    /// <summary>
    /// Builds a new 0.2 wide red LineRenderer object on the UI sorting layer and adds it to
    /// trajectoryLines so DestoryTrajectoryPath can remove it.
    /// </summary>
    private void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.2f) {
        GameObject myLine = new GameObject();
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.material = lineMaterial;
        lr.sortingLayerName = "UI";
        lr.startWidth = 0.2f;
        lr.endWidth = 0.2f;
        lr.startColor = Color.red;
        lr.endColor = Color.red;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
        trajectoryLines.Add(myLine);
        myLine.AddComponent<ReApplyShaders>();
    }
    /// <summary>
    /// Destroys every tracked line object, then empties the list.
    /// </summary>
    public void DestoryTrajectoryPath() {
        for (int i = 0; i < trajectoryLines.Count; i++) {
            Destroy(trajectoryLines[i]);
        }
        trajectoryLines.RemoveRange(0, trajectoryLines.Count);
    }
    /// <summary>
    /// Plays the fall sound on audio source slot 4.
    /// </summary>
    private void PlayEnemyFallDownSound() {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_enemy_fall", false, false, 1.0f);
    }

    /// <summary>
    /// Uses the passed visibility, which shadows the field, and enters Search only once, since
    /// Search and SearchAware are excluded.
    /// </summary>
    private void CheckAndSetSearchState(bool isPlayerVisible) {
        if (playerDetected && !isPlayerVisible && forceWalkCompleted && 
       (currentState != EnemyState.Search && currentState !=EnemyState.SearchAware)) {
            SetEnemyState(EnemyState.Search);
        }
    }
}
