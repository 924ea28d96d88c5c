/*
 * Runs the attack and death side of one enemy, working alongside the EnemyPatrol, Animator and
 * EnemyProperties components on the same object and the shared LevelManager and GameManager
 * singletons. Attack handlers lower health through EnemyPatrol.UpdateHealth, then either branch
 * into Die or play a survival reaction such as standing back, falling down or jumping. Die marks
 * the enemy dead, chooses and fires a death animation trigger, and nudges the body away from
 * ground it overlaps. It also grants any carried keys after a delay, credits objectives, quests
 * and analytics, and records a replay entry. Start must run first, because every handler reads the
 * cached components and player it fills in.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;

/// <summary>
/// Components are cached once in Start; propertiesComponent is taken from EnemyPatrol rather than
/// looked up, so both scripts read the same enemy data.
/// </summary>
public class EnemyAttackBehaviour : MonoBehaviour {
	
	private EnemyPatrol enemyPatrol;
	private Animator animator;
	private PlayerControl player;
	private EnemyProperties propertiesComponent;
	/// <summary>
	/// When false, this death gives no weapon-type quest credit and no PvP kill quest credit.
	/// Objectives and all other effects of Die still apply.
	/// </summary>
	public bool playerKill = true;
	/// <summary>
	/// Runs before any handler below. EnemyPatrol must already have its propertiesComponent set, or
	/// later type checks dereference null.
	/// </summary>
	void Start () {
		enemyPatrol = gameObject.GetComponent<EnemyPatrol>();
		propertiesComponent = enemyPatrol.propertiesComponent;
		player = LevelManager.Instance.playerController;
		animator = gameObject.GetComponent<Animator>();
	}

	/// <summary>
	/// Either condition alerts the whole floor, so a non-stealth attack in combat mode with a gun
	/// calls the floor alert twice. The rest picks a reaction by enemy type. Non-normal types get a
	/// cinematic trigger on a stealth hit, or a knife impact for a stabbed Vincentius. Any other
	/// survivor is alerted directly, except during replay playback, when the replay supplies the
	/// enemy's actions.
	/// </summary>
	public void CheckAndAlertEnemyAfterAttack(bool stealthKill) {
		if(!stealthKill && player.IsPlayerInCombatMode) {
			LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheFloor(enemyPatrol);
		} 
		if(!stealthKill && enemyPatrol.attackedByGun) {
			LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheFloor(enemyPatrol);
		}
		if(propertiesComponent.currentEnemyType != EnemyType.kNormal1 && propertiesComponent.currentEnemyType != EnemyType.kNormal2 && propertiesComponent.currentEnemyType != EnemyType.kNormal3 && propertiesComponent.currentEnemyType != EnemyType.kNormal4) {
			// The animator is re-enabled before the trigger, since SetTrigger has no visible
			// effect while the component is disabled.
			if(stealthKill && !enemyPatrol.isEnemyDied) {
				animator.enabled = true;
				animator.SetTrigger(GetCinematicEffectTirggerName());
			} else {
				if(player.isEnemyStabbed && !enemyPatrol.isEnemyDied && (propertiesComponent.currentEnemyType == EnemyType.kVincentius || propertiesComponent.currentEnemyType == EnemyType.kVincentius2)) {
					// The stab flag is cleared here so one stab produces exactly one knife impact
					// reaction.
					player.isEnemyStabbed = false;
					enemyPatrol.MakeShootingFalse();
					enemyPatrol.TriggerKnifeImpactAnimation();
				} else if(!enemyPatrol.isEnemyDied) {
					if(!GameManager.Instance.replayManager.playReplay) {
						enemyPatrol.AlertCurrentEnemy();
					}
				}
			}
		} else {
			if(!enemyPatrol.isEnemyDied) {
				if(!GameManager.Instance.replayManager.playReplay) {
					enemyPatrol.AlertCurrentEnemy();
				}
			}
		}
	}
	
	/// <summary>
	/// Hands control back to the player after a stealth cinematic: input on, targeting and melee
	/// flags off, time resumed, turn order refreshed. A surviving enemy then detects and targets
	/// the player. Vincentius and Bartolo types also kick the player using the master kick damage,
	/// and return early. Other non-normal survivors are flagged for a melee kick instead.
	/// </summary>
	public void CheckAndTargetPlayerAfterStealthKill() {
		// Sorting order 2 is set before the turn logic, presumably to lift the enemy mesh back to
		// its normal draw layer once the cinematic ends.
		enemyPatrol.gameObject.GetComponent<MeshRenderer>().sortingOrder = 2;
		LevelManager.Instance.inputController.enabled = true;
		player.isPlayerTargeted = false;
		player.isInMeleeAttack = false;
		LevelManager.Instance.timeManager.Resume();
		LevelManager.Instance.enemyController.UpdateEnemiesTurn();
		if(!enemyPatrol.isEnemyDied) {
			enemyPatrol.playerDetected = true;
			enemyPatrol.TargetHeroCharcter();
		}
		
		if(propertiesComponent.currentEnemyType == EnemyType.kVincentius || propertiesComponent.currentEnemyType == EnemyType.kVincentius2) {
			player.CheckAndDie(GameManager.Instance.skDataHolder.masterValues.playerKickDamage, enemyPatrol.id, false, "VincentAttackFallDownEffect", propertiesComponent.currentEnemyType);
			if(!enemyPatrol.isEnemyDied) {
				enemyPatrol.MovePlayerWhenKicked();
			}
			// The return keeps Vincentius types out of the isMeleeKick branch below, since they
			// have already kicked.
			return;
		}
		
		if(propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || propertiesComponent.currentEnemyType == EnemyType.kBartolo2) {
			player.CheckAndDie(GameManager.Instance.skDataHolder.masterValues.playerKickDamage, enemyPatrol.id, false, "BazookaAttackFallDownEffect", propertiesComponent.currentEnemyType);
			if(!enemyPatrol.isEnemyDied) {
				enemyPatrol.MovePlayerWhenKicked();
			}
			return;
		}
		
		if(propertiesComponent.currentEnemyType != EnemyType.kNormal1 && propertiesComponent.currentEnemyType != EnemyType.kNormal2 && propertiesComponent.currentEnemyType != EnemyType.kNormal3 && propertiesComponent.currentEnemyType != EnemyType.kNormal4) {
			if(!enemyPatrol.isEnemyDied) {
				enemyPatrol.isMeleeKick = true;
			}
		}
	}
	
	/// <summary>
	/// Only acts while lives is above zero, so hits on a dead enemy are ignored. With the default
	/// damage of 0, UpdateHealth receives 0. A kill passes the player's stab damage on to
	/// CheckAndDie and refreshes turns. A survivor steps back and plays a random damage sound.
	/// ShootBullet runs in both branches.
	/// </summary>
	public void EnemyStabbed(string triggerName, int damage=0) {
		if(propertiesComponent.lives > 0) {
			player.isPlayerTargeted = false;
			LevelManager.Instance.timeManager.Resume();
			// The damage is passed through unchanged under a health-named local.
			int enemyHealth = damage;
			enemyPatrol.UpdateHealth(enemyHealth);
			if(propertiesComponent.lives <= 0) {
				enemyPatrol.clickedOnStabButton = true;
				enemyPatrol.CheckAndDie(triggerName, false, player.GetStabAttackDamage());
				LevelManager.Instance.enemyController.UpdateEnemiesTurn();
			} else {
				enemyPatrol.clickedOnStabButton = false;
				enemyPatrol.StandBack();
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], GetDamageSound());
			}
			LevelManager.Instance.enemyController.ShootBullet();
		}
	}
	
	/// <summary>
	/// Same flow as EnemyStabbed but with the fixed "DeadByStab" trigger. ShootBullet runs only on
	/// a kill, and a surviving enemy falls down instead of standing back.
	/// </summary>
	public void EnemyPunchedByPlayer(int damage) {
		if(propertiesComponent.lives > 0) {
			player.isPlayerTargeted = false;
			LevelManager.Instance.timeManager.Resume();
			enemyPatrol.UpdateHealth(damage);
			
			if(propertiesComponent.lives <= 0) {
				enemyPatrol.clickedOnStabButton = true;
				enemyPatrol.CheckAndDie("DeadByStab", false, player.GetStabAttackDamage());
				LevelManager.Instance.enemyController.UpdateEnemiesTurn();
				LevelManager.Instance.enemyController.ShootBullet();
			} else {
				enemyPatrol.FallDown();
			}
		}
	}
	
	/// <summary>
	/// Same kill path as EnemyStabbed, with the caller's trigger. A surviving dog or robot dog
	/// switches to its jump state; any other survivor falls down.
	/// </summary>
	public void StabEnemyFromBalcony(string triggerName, int damage) {
		if(propertiesComponent.lives > 0) {
			player.isPlayerTargeted = false;
			LevelManager.Instance.timeManager.Resume();
			enemyPatrol.UpdateHealth(damage);
			if(propertiesComponent.lives <= 0) {
				enemyPatrol.clickedOnStabButton = true;
				enemyPatrol.CheckAndDie(triggerName,false, player.GetStabAttackDamage());
				LevelManager.Instance.enemyController.UpdateEnemiesTurn();
			} else if(propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
				enemyPatrol.MoveToDogJumpState();
			} else {
				enemyPatrol.FallDown();
			}
		}
	}
	
	/// <summary>
	/// Resolves the turn of a cinematic attack. A living Bartolo kicks the player. Any other living
	/// enemy plays "CinematicTurn" and slides 5 units toward its facing. A dead enemy plays
	/// "CinematicDeath", and a dead Bartolo first returns the player to idle.
	/// </summary>
	public void TriggerBernalEnemyCinematicTurn() {
		if(!enemyPatrol.isEnemyDied) {
			if(enemyPatrol.propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || enemyPatrol.propertiesComponent.currentEnemyType == EnemyType.kBartolo2) {
				player.CheckAndDie(GameManager.Instance.skDataHolder.masterValues.playerKickDamage, enemyPatrol.id, false, "BazookaAttackFallDownEffect", propertiesComponent.currentEnemyType);
				if(!enemyPatrol.isEnemyDied) {
					enemyPatrol.MovePlayerWhenKicked();
				}
			} else {
				animator.SetTrigger("CinematicTurn");
				Bounds boxBounds = enemyPatrol.boxCollider.bounds;
				// The probe starts half a unit above the enemy's pivot and runs horizontally 5
				// units ahead; for an enemy at x=10 facing left, the end point is x=5.
				Vector3 rayOrigin = new Vector3(this.transform.position.x,this.transform.position.y + 0.5f,this.transform.position.z);
				Vector3 rayDirection = new Vector3(rayOrigin.x + (enemyPatrol.IsFacingRight ? 5f : -5f),rayOrigin.y,rayOrigin.z);
				int groundLayerIndex = LayerMask.NameToLayer("Ground");
				int balconyLayerIndex = LayerMask.NameToLayer("Clinging");
				bool groundLayerOnTop = enemyPatrol.CheckForGroundOrBalconyLayer(rayOrigin,rayDirection,groundLayerIndex);
				bool clingingLayerOnTop = enemyPatrol.CheckForGroundOrBalconyLayer(rayOrigin,rayDirection,balconyLayerIndex);
				// The slide runs only when neither a Ground nor a Clinging layer hit is reported
				// along the probe. The end point of the probe is reused as the tween target, and
				// the tween is destroyed once it completes.
				if(!groundLayerOnTop && !clingingLayerOnTop) {
					GoTween tween = Go.to(transform,0.5f,new GoTweenConfig().position(rayDirection));
					tween.setOnCompleteHandler((c)=>{
						tween.destroy();
					});
				}
			}
		} else {
			if(enemyPatrol.propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || enemyPatrol.propertiesComponent.currentEnemyType == EnemyType.kBartolo2) {
				player.isInMeleeAttack = false;
				player.SetIdleState();
			}
			animator.SetTrigger("CinematicDeath");
		}
	}
	
	/// <summary>
	/// Central death routine, reached from the attack handlers and EnemyPatrol. Button status is
	/// disabled before the isEnemyDied guard, so a repeated call still clears the buttons but does
	/// nothing else. The trigger chosen here is stored in the replay record so playback can
	/// reproduce the same death.
	/// </summary>
	public void Die(string triggerName, bool stealthKill, float direction) {
		enemyPatrol.DisableStatusForButtons();
		if(enemyPatrol.isEnemyDied) {
			return;
		}
		enemyPatrol.MakeShootingFalse();
		enemyPatrol.IsEnemyFallDown = false;
		enemyPatrol.playerDetected = false;
		player.UpdatePlayersTurn();
		enemyPatrol.EnableOrDisableTurnIndicator(false);
		enemyPatrol.DestoryTrajectoryPath();
		LevelManager.Instance.enemyController.CheckAndUpdatePlayerDetectedTextFlag();
		GameManager gameManager =  GameManager.Instance;
		if(gameManager != null) {
			// In PvP and level replays, the death is also reported to the damage controller and
			// the parent GridItem is marked damaged. This assumes the enemy has a parent
			// transform.
			if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ) {
				if( LevelManager.Instance.damageController != null ) {
					LevelManager.Instance.damageController.performDamage( "o17", "oc9" );
				}
				GridItem gridItem	=	transform.parent.GetComponent<GridItem>( );
				if( gridItem != null ) {
					gridItem.gridItemModel.isDamaged	=	true;
				}
			}
		}
		string deathTriggerName = null;
		if(!stealthKill) {
			LevelManager.Instance.enemyController.CanEnemiesTargetPlayer();
		}
		
		// Key, flash drive and retina rewards are granted 1.5 s later through Invoke by method
		// name. Renaming those private methods silently stops the rewards.
		if(propertiesComponent.hasKeyCard) {
			Invoke("addKeyRewards",1.5f);
		}
		
		if(propertiesComponent.hasFlashDrive) {
			Invoke("addFlashKeyRewards",1.5f);
		}
		
		if(propertiesComponent.hasRetinaKey) {
			Invoke("addRetinaKeyRewards",1.5f);
		}

		WeaponType usedWeaponType = player.GetWeaponType(player.usedWeapon);
		// Weapon-type quests are credited only when a weapon was used and playerKill is set, and
		// only in PvP or manual campaign levels.
		if( usedWeaponType != WeaponType.None && playerKill ) {
			if( GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ) {
				GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.KillEnemyUsingWeaponTypeInPvp, 1, usedWeaponType);
			}

			if( GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL ) {
				GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.KillEnemyUsingWeaponTypeInCampaign, 1, usedWeaponType);
			}
		}
			
		enemyPatrol.HealthPointsBg.SetActive(false);
		enemyPatrol.EnableOrDisableVisionCone(false);
		enemyPatrol.TurnCountSprite.SetActive(false);
		Bounds boxBounds = enemyPatrol.boxCollider.bounds;
		// The default probe runs behind the enemy: 0.4 above the pivot, out to 1.6 times the
		// collider height. For a collider 2 units high facing right, the end point is 3.2 units to
		// the left.
		Vector3 rayOrigin = new Vector3(transform.position.x,transform.position.y + 0.4f,transform.position.z);
		Vector3 rayDirection = new Vector3(rayOrigin.x + boxBounds.size.y * (enemyPatrol.IsFacingRight ? -1.6f : 1.6f),rayOrigin.y,rayOrigin.z);
		int groundLayerIndex = LayerMask.NameToLayer("Ground");
		int balconyLayerIndex = LayerMask.NameToLayer("Clinging");
		bool groundLayerOnTop = enemyPatrol.CheckForGroundOrBalconyLayer(rayOrigin,rayDirection,groundLayerIndex);
		bool clingingLayerOnTop = enemyPatrol.CheckForGroundOrBalconyLayer(rayOrigin,rayDirection,balconyLayerIndex);
		// Seconds handed to DisableEffects at the end. Each death branch below overrides this
		// default of 1 s.
		float delayTimeForReward = 1f;
		if(GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && (enemyPatrol.id == 2)) {
			AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_20", null);
		}
		if(stealthKill) {
			if(GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && (enemyPatrol.id == 1)) {
				AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_14", null);
			}
			LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.StealthKill,1);
			GameManager.Instance.questManager.UpdateQuest(QuesTypes.KillEnemyInStealth ,1);

			if(GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
				GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.StealthKillEnemyInPvp,1);
			}
			
			if(GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
				GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.StealthKillEnemyInCampaign,1);
			}
			// When player and enemy face the same way, the player struck from behind, so the probe
			// is redone on the enemy's facing side instead.
			if(Mathf.Sign(player.transform.localScale.x) == Mathf.Sign(enemyPatrol.transform.localScale.x)) {
				rayDirection = new Vector3(rayOrigin.x + boxBounds.size.y * (enemyPatrol.IsFacingRight ? 1.6f : -1.6f),rayOrigin.y,rayOrigin.z);
				groundLayerOnTop = enemyPatrol.CheckForGroundOrBalconyLayer(rayOrigin,rayDirection,groundLayerIndex);
				clingingLayerOnTop = enemyPatrol.CheckForGroundOrBalconyLayer(rayOrigin,rayDirection,balconyLayerIndex);
			}
			
			// On a ground hit, the body is snapped to the player's x and lifted by the 0.4 ray
			// offset, rather than being pushed away as in AdjustEnemyPosition.
			if(groundLayerOnTop) {
				this.transform.position = new Vector3(player.transform.position.x,rayOrigin.y,rayOrigin.z);
			}
			
			UpdateAnalytics("StealthKill");
			float playSoundTime = 0.5f;
			// These cases track GetCinematicEffectTirggerName. Index 3 waits 2 s for rewards with
			// the sound at 1.2 s, 4 waits 1.5 s with immediate sound, and 5 waits 2 s. Any other
			// index keeps 1 s and 0.5 s.
			switch(player.cinematicEffectIndex) {
				case 3:
						delayTimeForReward = 2f;
						playSoundTime = 1.2f;
						break;
				case 4:
						delayTimeForReward = 1.5f;
						playSoundTime = 0f;
						break;
				case 5:
						delayTimeForReward = 2f;
						break;
			}
			deathTriggerName = GetCinematicEffectTirggerName();
			animator.SetTrigger(deathTriggerName);
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[2],GetDeathSound(),false,playSoundTime);
		} else if(triggerName != null){
			if(groundLayerOnTop) {
				AdjustEnemyPosition(false);
			}
			deathTriggerName = triggerName;
			delayTimeForReward = 1.5f;
			if(propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
				if(!info.IsName("Die")) {
					enemyPatrol.SetEnemyAnimationState(AnimationState.Die);
					deathTriggerName = "Die";
				}
			} else {
				animator.SetTrigger(triggerName);
			}
			if(enemyPatrol.IsCufflinkMineExploded() == true) {
				UpdateAnalytics("CufflinkMine");
				animator.SetFloat("CufflinkMineDirection",direction);
			}
			// A punch kill arrives with "DeadByStab" and shortens the reward delay to 0.5 s. It is
			// logged as a punch instead of by weapon.
			if(player.playerPunchedEnemy && triggerName == "DeadByStab") {
				UpdateAnalytics("Punch");
				delayTimeForReward = 0.5f;
			} else {
				UpdateAnalytcisForWeaponType();
			}
			
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[2],GetDeathSound());
		} else {
			// No trigger and not stealth. If the enemy faces the same way as the player (a back
			// attack), it plays the behind-attack death, except for shoe knife kills. The animator
			// state checks keep each death effect and state from being replayed while that
			// animation is already running.
			if(Mathf.Sign(player.transform.localScale.x) == Mathf.Sign(this.transform.localScale.x) && player.weaponType != WeaponType.ShoeKnife) {
				rayDirection = new Vector3(rayOrigin.x + boxBounds.size.y * (enemyPatrol.IsFacingRight ? 1.6f : -1.6f),rayOrigin.y,rayOrigin.z);
				groundLayerOnTop = enemyPatrol.CheckForGroundOrBalconyLayer(rayOrigin,rayDirection,groundLayerIndex);
				clingingLayerOnTop = enemyPatrol.CheckForGroundOrBalconyLayer(rayOrigin,rayDirection,balconyLayerIndex);
				if(groundLayerOnTop) {
					// Passing true pushes the body toward the enemy's back; for a right-facing
					// enemy 2 units tall, x decreases by 3.2.
					AdjustEnemyPosition(true);
				}
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
				if(!info.IsName("DeadByBehindAttack")) {
					enemyPatrol.effectsManager.ShowEffect(EffectType.kBloodSpill);
					enemyPatrol.SetEnemyAnimationState(AnimationState.AttackFromBack);
					deathTriggerName = "DeadByBehindAttack";
				}
			} else {
				if(groundLayerOnTop) {
					AdjustEnemyPosition(false);
				}
				if(propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
					AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
					
					if(!info.IsName("Die")) {
						enemyPatrol.effectsManager.ShowEffect(EffectType.kGunDeath);
						enemyPatrol.SetEnemyAnimationState(AnimationState.Die);
						deathTriggerName = "Die";
					}
				} else if(usedWeaponType == WeaponType.Gun || usedWeaponType == WeaponType.AutomaticRiffle) {
					AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
					if(!info.IsName("DeadByGun")) {
						enemyPatrol.effectsManager.ShowEffect(EffectType.kGunDeath);
						enemyPatrol.SetEnemyAnimationState(AnimationState.GunDeath);
						deathTriggerName = "DeadByGun";
					}
				} else if(usedWeaponType == WeaponType.ShoeKnife) {
					AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
					if(!info.IsName("DeadByShoeKnife")) {
						enemyPatrol.effectsManager.ShowEffect(EffectType.kBHead);
						enemyPatrol.SetEnemyAnimationState(AnimationState.ShoeKnifeDeath);
					}
					LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.KillUsingShoeKnife,1);
					// Infinity gives DisableEffects an unbounded delay, so shoe knife effects are
					// left active by this call.
					delayTimeForReward = Mathf.Infinity;
					deathTriggerName = "DeadByShoeKnife";
				} else {
					AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
					if(!info.IsName("Die")) {
						enemyPatrol.effectsManager.ShowEffect(EffectType.kGunDeath);
						enemyPatrol.SetEnemyAnimationState(AnimationState.Die);
						deathTriggerName = "Die";
					}
				}
				
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[2],GetDeathSound());
			}
			UpdateAnalytcisForWeaponType();
		}
		
		// A Clinging hit frees the rigidbody and sets gravity to 4, so the body can drop off the
		// balcony.
		if(clingingLayerOnTop) {
			GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
			GetComponent<Rigidbody2D>().gravityScale = 4f;
			enemyPatrol.canFallFromBalcony = true;
		}
		// If this enemy's kick knocked the player down, killing it lets the player get up.
		if(player.IsPlayerFallDown && enemyPatrol.IsEnemyKickedPlayer() && player.enemyKicked == enemyPatrol) {
			player.GetUpWithDelay();
		}
		animator.enabled = true;
		enemyPatrol.DestoryTrajectoryPath();
		// Set only after the animation and position work, so the isEnemyDied checks above still
		// treat the enemy as alive.
		enemyPatrol.isEnemyDied = true;
		LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.KillEnemy,1);
		
		if(GameManager.Instance.levelStates != null && playerKill && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
			GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.KillEnemyInPvp,1);
		}

		if(GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
			GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.KillEnemyInCampaign,1);
		}

		if(enemyPatrol.HandSprite != null) {
			enemyPatrol.HandSprite.SetActive(false);
		}
		enemyPatrol.DisableStatusForButtons();
		if(GameManager.Instance.levelStates != null && (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)) {
			//don't check for level finish, as objectives need to completed to finish the level
		} else {
			if(enemyPatrol.canLevelFinish) {
				LevelManager.Instance.enemyController.CheckLevelFinishWhenEnemyDies();
			}
		}
		// The death is recorded only during live play. A replay reads these records back, so it
		// must not write new ones.
		if(!GameManager.Instance.replayManager.playReplay) {
			EnemyData actionData = new EnemyData();
			actionData.actionType = EnemyData.ActionType.Death;
			actionData.type = enemyPatrol.propertiesComponent.currentEnemyType;
			actionData.enemyIndex = enemyPatrol.id;
			actionData.enemyPosition = enemyPatrol.transform.position;
			actionData.triggerName = deathTriggerName;
			GameManager.Instance.replayManager.saveSlots(actionData);
		}
		LevelManager.Instance.enemyController.CheckIfObjectivesCompleted();
		StartCoroutine(enemyPatrol.effectsManager.DisableEffects(delayTimeForReward));
		if(usedWeaponType == WeaponType.UmbrellaGun) {
			player.EnemyKilledUseingUmbrellaGun();
		}
		// The blood pool is shown 0.7 s later, after the body has settled.
		if(enemyPatrol.effectsManager.BloodPoolEffect != null) {
			Invoke("AdjustBloodPoolEffectPosition",0.7f);
		}
	}
	
	private void AdjustBloodPoolEffectPosition() {
		enemyPatrol.effectsManager.ShowEffect(EffectType.kBloodPool);
	}
	
	/// <summary>
	/// Maps the player's current weapon to an analytics label. Any weapon not listed logs nothing.
	/// </summary>
	private void UpdateAnalytcisForWeaponType() {
		if(player.weaponType == WeaponType.UmbrellaGun) {
			UpdateAnalytics("UmbrellaGun");
		} else if(player.weaponType == WeaponType.Lasso) {
			UpdateAnalytics("Lasso");
		} else if(player.weaponType == WeaponType.Knife) {
			UpdateAnalytics("Knife");
		} else if(player.weaponType == WeaponType.ShoeKnife) {
			UpdateAnalytics("ShoeKnife");
		} else if(player.weaponType == WeaponType.Gun) {
			UpdateAnalytics("Gun");
		} else if(player.weaponType == WeaponType.AutomaticRiffle) {
			UpdateAnalytics("AutomaticRiffle");
		}
	}
	
	/// <summary>
	/// Moves the body by 1.6 times the collider height. It goes to the enemy's back when
	/// attackFromBack is set, and in front otherwise. The 0.4 vertical offset of the probe origin
	/// is kept in the new position, so the body also rises 0.4.
	/// </summary>
	private void AdjustEnemyPosition(bool attackFromBack) {
		Bounds boxBounds = enemyPatrol.boxCollider.bounds;
		Vector3 rayOrigin = new Vector3(this.transform.position.x,this.transform.position.y + 0.4f,this.transform.position.z);
		if(attackFromBack) {
			this.transform.position = new Vector3(rayOrigin.x + boxBounds.size.y * (enemyPatrol.IsFacingRight ? -1.6f : 1.6f),rayOrigin.y,rayOrigin.z);
		} else {
			this.transform.position = new Vector3(rayOrigin.x + boxBounds.size.y * (enemyPatrol.IsFacingRight ? 1.6f : -1.6f),rayOrigin.y,rayOrigin.z);
		}
	}
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, giving 0 to 4. Values 3 and 4 pick the
	/// second sound, so it plays 2 times in 5.
	/// </summary>
	public string GetDamageSound() {
		string damageSound = "sfx_enemy_damage1";
		if(Random.Range(0,5) > 2) {
			damageSound = "sfx_enemy_damage2";
		}
		return damageSound;
	}
	
	/// <summary>
	/// Values 0 to 7. Values 3 and 4 give die2, 6 and 7 give die3, and 0, 1, 2 and 5 give die1.
	/// That is half die1 and a quarter each for the others.
	/// </summary>
	private string GetDeathSound() {
		string deathSound = "sfx_enemy_die1";
		int randomNum = Random.Range(0,8);
		if(randomNum > 2 && randomNum < 5) {
			deathSound = "sfx_enemy_die2";
		} else if(randomNum > 5) {
			deathSound = "sfx_enemy_die3";
		}
		return deathSound;
	}
	
	/// <summary>
	/// Visual half of a stealth kill. A punch shows only a blood spill. Bernal and Dave always use
	/// the split effect, and other types choose by cinematicEffectIndex 3, 4 or 5; any other index
	/// shows nothing.
	/// </summary>
	public void ShowCinematicEffect() {
		if(player.playerPunchedEnemy) {
			enemyPatrol.effectsManager.ShowEffect(EffectType.kBloodSpill);
			return;
		}
		switch(propertiesComponent.currentEnemyType) {
		case EnemyType.kBernal:
		case EnemyType.kDave:
			enemyPatrol.effectsManager.ShowEffect(EffectType.kTwoSpilt);
			if(enemyPatrol.IsFacingRight) {
				// The split effect's x scale is forced negative when the enemy faces right and
				// positive otherwise, using Abs so repeated calls do not flip it back.
				enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale = new Vector3(-Mathf.Abs(enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.x),enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.y,enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.z);
			} else {
				enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale = new Vector3(Mathf.Abs(enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.x),enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.y,enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.z);
			}
			Invoke("PlayeCinematicSoundWithDelay",0.2f);
			break;
		default:
			switch(player.cinematicEffectIndex) {
			case 3:
				enemyPatrol.effectsManager.ShowEffect(EffectType.kTwoSpilt);
				if(enemyPatrol.IsFacingRight) {
					enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale = new Vector3(-Mathf.Abs(enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.x),enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.y,enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.z);
				} else {
					enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale = new Vector3(Mathf.Abs(enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.x),enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.y,enemyPatrol.effectsManager.TwoSplitEffect.transform.localScale.z);
				}
				Invoke("PlayeCinematicSoundWithDelay",0.2f);
				break;
			case 4:
				Invoke("PlayeCinematicSoundWithDelay",0.1f);
				break;
			case 5:
				enemyPatrol.effectsManager.ShowEffect(EffectType.kSlash);
				Invoke("PlayeCinematicSoundWithDelay",0.2f);
				break;
			}
			break;
		}
	}
	
	private void PlayeCinematicSoundWithDelay() {
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4],"sfx_stealth_flesh");
	}
	
	/// <summary>
	/// Normal enemies get one of three cinematic triggers by cinematicEffectIndex, and null for any
	/// other index. Every other type always uses "FirstCinematicEffect".
	/// </summary>
	public string GetCinematicEffectTirggerName() {
		string triggerName = null;
		if(propertiesComponent.currentEnemyType == EnemyType.kNormal1 || propertiesComponent.currentEnemyType == EnemyType.kNormal2 || propertiesComponent.currentEnemyType == EnemyType.kNormal3 || propertiesComponent.currentEnemyType == EnemyType.kNormal4) {
			switch(player.cinematicEffectIndex) {
			case 3:
				triggerName = "FirstCinematicEffect";
				break;
			case 4:
				triggerName = "SecondCinematicDeath";
				break;
			case 5:
				triggerName = "ThirdCinematicDeath";
				break;
			}
		} else {
			triggerName = "FirstCinematicEffect";
		}
		return triggerName;
	}
	
	/// <summary>
	/// Invoked by name from Die. The player's key count rises before the pickup animation starts.
	/// </summary>
	private void addKeyRewards() {
		player.AddKeys(1);
		List<string> rewardNames = new List<string>();
		rewardNames.Add("Key");
		
		List<long> rewards = new List<long>();
		rewards.Add(1);
		AnimateRewards(rewardNames,rewards,true);
	}
	
	private void addFlashKeyRewards() {
		player.AddFlashDrives(1);
		List<string> rewardNames = new List<string>();
		rewardNames.Add("Pendrive");
		
		List<long> rewards = new List<long>();
		rewards.Add(1);
		AnimateRewards(rewardNames,rewards,true);
	}
	
	/// <summary>
	/// The retina animation starts before the player's retina keys are incremented, the reverse of
	/// the other two reward methods.
	/// </summary>
	private void addRetinaKeyRewards() {
		List<string> rewardNames = new List<string>();
		rewardNames.Add("Retina");
		
		List<long> rewards = new List<long>();
		rewards.Add(1);
		AnimateRewards(rewardNames,rewards,true);
		player.AddRetinaKeys(1);
	}
	
	/// <summary>
	/// Places the pickup at the enemy's x and the top of the player's collider, converted to
	/// viewport space through the AR camera. A fresh CollectionAnimations prefab is instantiated
	/// under the UI canvas each time; SetParent with false keeps its local layout.
	/// </summary>
	private void AnimateRewards(List<string> rewardNames, List<long> rewards, bool lockable) {
		Vector3 posInViewSpace = LevelManager.Instance.mainDriver.arCamera.WorldToViewportPoint(new Vector3(transform.position.x,LevelManager.Instance.playerController.PlayerBoxCollider.bounds.max.y,0f));
		GameObject prefab = Instantiate(Resources.Load("Prefabs/Effects/CollectionAnimations")) as GameObject;
		prefab.transform.SetParent(LevelManager.Instance.mainDriver.canvas.transform,false);
		CollectionAnimations collectionManager = prefab.GetComponent<CollectionAnimations>();
		collectionManager.UpdateAnimationObjects(rewardNames,rewards,posInViewSpace,lockable);
	}


	private IEnumerator generatedIntelAnim(string prefebName,float delay, GameObject destination, ObjectAnimType animType,string rewardString)
	{
		yield return new WaitForSeconds(delay);
		string objPath = "Prefabs/DevPrefabs/"+prefebName;
		GameObject objAnim = Instantiate(Resources.Load(objPath),transform) as GameObject;
		Vector3 pos = new Vector3(3.5f, 5f, 0);
		objAnim.transform.localPosition = pos;
		objAnim.name = "Animmm";
		objAnim.transform.Find("IntelPoints").GetComponent<MoveObjectController>().AnimateInit(objAnim, animType,false);
		objPath = "Prefabs/DevPrefabs/RewardText";
		GameObject obj = Instantiate(Resources.Load(objPath)) as GameObject;
		obj.transform.SetParent(transform);
		obj.transform.localPosition = new Vector3(0f, 5f, 0);
		obj.GetComponent<RewardTextPopUp> ().updateRewardText (rewardString, 1f,7f);
	}

	private int GetEnemyIndex() {
		int totalEnemys = LevelManager.Instance.enemyController.enemiesList.Count;
		int currentIndex = 0;
		for(int i=0;i < totalEnemys;i++) {
			if(LevelManager.Instance.enemyController.enemiesList[i] == this) {
				currentIndex = i;
				break;
			}
		}
		return currentIndex;
	}

	/// <summary>
	/// Fires only in manual campaign levels, tagging how the action was driven and which weapon was
	/// used. Level L1 maps enemy id 1 to one event name and every other id to another.
	/// </summary>
	private void UpdateAnalytics(string weaponType) {
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
			Dictionary<string,object> customParams = new Dictionary<string,object>();
			if(LevelManager.Instance.singleActionController.isFromAllAction) {
				customParams.Add("drivenType","allAction");
			} else {
				customParams.Add("drivenType","Icon");
			}
			customParams.Add("weapon",weaponType);
			string analyticsEvent = null;
			if(GameManager.Instance.gameSessionHandler.currentLevel == "L1") {
				if(enemyPatrol.id == 1) {
					analyticsEvent = "L1_2A04";
				} else {
					analyticsEvent = "L1_2A07";
				}
			}
			AnalyticsManager.FireAnalyticsEvent(analyticsEvent,customParams);
		}
	}

	/// <summary>
	/// Marks the rewards as taken and disables the box collider in every level type. In manual
	/// campaign levels it also shows the Intel reward looked up by object code, disables the touch
	/// collider, records a replay entry during live play, and adds the reward to the score.
	/// </summary>
	public void CollectRewards() {
		enemyPatrol.rewardsCollected = true;
		enemyPatrol.boxCollider.enabled = false;
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
			List<string> rewardNames = new List<string>();
			rewardNames.Add("Intel");
			List<long> rewards = new List<long>();
			int reward = GameManager.Instance.skDataHolder.GetDeathRewardForEnemyWithObjectCode(enemyPatrol.propertiesComponent.objectCode);
			rewards.Add(reward);
			AnimateRewards(rewardNames,rewards,true);
			enemyPatrol.touchCollider.enabled = false;

			if(!GameManager.Instance.replayManager.playReplay) {
				EnemyData actionData = new EnemyData();
				actionData.actionType = EnemyData.ActionType.DeathRewardsCollected;
				actionData.type = enemyPatrol.propertiesComponent.currentEnemyType;
				actionData.enemyIndex = enemyPatrol.id;
				actionData.enemyPosition = enemyPatrol.transform.position;
				actionData.triggerName = null;
				GameManager.Instance.replayManager.saveSlots(actionData);
			}

			LevelManager.Instance.mainDriver.AddScore(reward,0,0);
		}
	}
}
