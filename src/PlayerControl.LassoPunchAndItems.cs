/*
 * Runs the player's lasso and punch attacks, the weapon button handler, and item and ammo
 * counters, plus checks for whether the player may move or enter AR mode. A lasso attack runs in a
 * fixed order: StartLassoAttack pauses time, spends one ammo and starts the animation.
 * TriggerLassoLoopState then extends the thread toward lassoAttackedEnemy, DisableLassoThread
 * retracts it, and LassoAttackCompleted clears the state. A punch works the same way:
 * StartPunchAttack pauses time and stores enemyToBeStabbed, and later PunchEnemy, SetJumpEnd or
 * StabbedEnemyWithKnifeFromHang act on that stored enemy and clear it. Most ends of these chains
 * resume time, let enemies shoot and call HandlePlayersTurnCompletion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class PlayerControl : MonoBehaviour
{
	/// <summary>
	/// Finishes a stab made while hanging or clinging. It acts only when isEnemyStabbed is set,
	/// which StartPunchAttack's cling branch does, and it resumes the time that branch paused.
	/// </summary>
	public void StabbedEnemyWithKnifeFromHang()
	{
		ResetIdleKnifeAttackParameters ();
		if (isEnemyStabbed) { 
			timeManager.Resume ();
			if (IsPlayerInCombatMode) {
				LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheFloor (enemyToBeStabbed);
			}
			if (weaponType == WeaponType.ShoeKnife) {
				enemyToBeStabbed.StabEnemyFromBalcony ("DeadByShoeKnife", GetStabAttackDamage ());
				enemyToBeStabbed.effectsManager.ShowEffect (EffectType.kBHead, true);
			} else {
				// For a non-ShoeKnife weapon, enemies of type kNormal1 to kNormal4 are killed by
				// passing their remaining lives as the damage. Other enemy types take
				// GetStabAttackDamage through StabEnemyFromBalcony.
				if (enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kNormal1 || enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kNormal2 || enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kNormal3 || enemyToBeStabbed.propertiesComponent.currentEnemyType == EnemyType.kNormal4) {
					enemyToBeStabbed.CheckAndDie ("KnifeDeathFromHang", false, enemyToBeStabbed.propertiesComponent.lives, 0.0f);
				} else {
					enemyToBeStabbed.StabEnemyFromBalcony ("DeadByShoeKnife", GetStabAttackDamage ());
				}
				enemyToBeStabbed.effectsManager.ShowEffect (EffectType.kBloodSpill, true);
			}
			// Enemies get their shot before the attack flags are reset, so the turn's response
			// happens while enemyToBeStabbed is still known.
			LevelManager.Instance.enemyController.ShootBulletAfterStabAction ();
			ResetAttackParameters ();
		}
	}
		


	/// <summary>
	/// Returns with no state change when the selected weapon has no ammo or a mine is being placed.
	/// Otherwise it commits to the lasso: it sets flags, pauses time and spends ammo.
	/// </summary>
	public void StartLassoAttack( EnemyPatrol enemy)
	{
		if (!CheckForAvailableAmmo (true, selectedWeapon) || isMovingToPlaceMine) {
			return;
		}

		usedWeapon = this.selectedWeapon;
		InLassoAttack = true;
		isInIdleState = false;
		CheckAndFlip (enemy.transform.position.x - transform.position.x);

		this.lassoAttackedEnemy = enemy;
		// A positive value means the enemy's collider centre is above the player's.
		float yOffsetOfEnemy = enemy.boxCollider.bounds.center.y - PlayerBoxCollider.bounds.center.y;

		timeManager.Pause ();
		// One unit of "o91" is spent, which is the code GetWeaponNameForWeapnType maps to Lasso.
		UpdateAmmoCount (1, "o91");
		// In mid-air only the sign matters: -1 below and 1 otherwise, so an offset of exactly 0
		// counts as above. On the ground, offsets within 2 units give the level state 0. For
		// example, -3 gives -1 and 1.5 gives 0.
		if (isPaused) {
			animator.SetTrigger ("MidAirLassoStart");
			if (yOffsetOfEnemy < 0.0f) {
				// lassoState is kept so the loop and end animations use the same direction as the
				// start.
				lassoState = -1.0f;
				animator.SetFloat ("MidAirLassoStartState", -1.0f);
			} else {
				lassoState = 1.0f;
				animator.SetFloat ("MidAirLassoStartState", 1.0f);
			}
		} else {

			animator.SetTrigger ("LassoStart");
			if (Mathf.Abs (yOffsetOfEnemy) > 2.0f) {
				if (yOffsetOfEnemy < 0.0f) {
					lassoState = -1.0f;
					animator.SetFloat ("LassoStartState", -1.0f);
				} else {
					lassoState = 1.0f;
					animator.SetFloat ("LassoStartState", 1.0f);
				}
			} else {
				lassoState = 0.0f;
				animator.SetFloat ("LassoStartState", 0.0f);
			}
		}
		UpdatePlayerReplayData (TouchState.None, transform.position, PlayerData.ActionType.Attack, PlayerData.MovementType.Lasso, movementDirection, enemy.id, 0);
	}
	/// <summary>
	/// Needs StartLassoAttack to have run first, because lassoAttackedEnemy is dereferenced here
	/// without a null check.
	/// </summary>
	public void TriggerLassoLoopState()
	{
		if (isPaused) {
			animator.SetTrigger ("MidAirLassoLoop");
			animator.SetFloat ("MidAirLassoLoopState", lassoState);
		} else {
			animator.SetTrigger ("LassoLoop");
			animator.SetFloat ("LassoLoopState", lassoState);
		}

		Vector3 center = this.PlayerBoxCollider.bounds.center;
		// The aim point is the enemy collider's centre raised by half the collider's local size.y,
		// not its bounds height.
		Vector3 enemyCenter = new Vector3(lassoAttackedEnemy.boxCollider.bounds.center.x, lassoAttackedEnemy.boxCollider.bounds.center.y + lassoAttackedEnemy.boxCollider.size.y / 2, lassoAttackedEnemy.boxCollider.bounds.center.z);
		lassoThread.SetActive (true);
		// On the ground the thread starts 0.7 collider widths past the side the player faces and
		// 0.4 units above the collider centre.
		lassoThread.transform.position = new Vector3 ((this.IsFacingRight ? this.PlayerBoxCollider.bounds.max.x + 0.7f * this.PlayerBoxCollider.bounds.size.x : this.PlayerBoxCollider.bounds.min.x - 0.7f * this.PlayerBoxCollider.bounds.size.x), this.PlayerBoxCollider.bounds.center.y + 0.4f, transform.position.z);

		// d is the thread's target x scale, the horizontal gap divided by 4.2. A gap of 8.4 units
		// gives a scale of 2.1.
		float d = (Mathf.Abs (lassoThread.transform.position.x - lassoAttackedEnemy.transform.position.x)) / 4.2f;

		if (this.isPaused) {

			// In mid-air the start point uses a fixed 0.9 offset and one sixth of the collider
			// height. The length then comes from the vertical gap divided by 4.
			lassoThread.transform.position = new Vector3 ((!this.IsFacingRight ? this.PlayerBoxCollider.bounds.min.x - 0.9f : this.PlayerBoxCollider.bounds.max.x + 0.9f), this.PlayerBoxCollider.bounds.center.y + this.PlayerBoxCollider.bounds.size.y / 6.0f, transform.position.z);

			d = (Mathf.Abs (lassoThread.transform.position.y - lassoAttackedEnemy.transform.position.y)) / 4.0f;

		}


		// Rotates the thread around z so its x axis points at the aim point.
		float angle = Mathf.Atan2 (enemyCenter.y - lassoThread.transform.position.y, enemyCenter.x - lassoThread.transform.position.x) * Mathf.Rad2Deg;
		lassoThread.transform.eulerAngles = new Vector3 (0.0f, 0.0f, angle);

		// The thread grows to length d over 0.4 s, and only when that tween completes is the enemy
		// told it was hit.
		GoTween tween1 = Go.to (lassoThread.transform, 0.4f, new GoTweenConfig ().scale (new Vector3 (d, 0.08f, 1.0f)));

		tween1.setOnCompleteHandler ((e) => {

			this.lassoAttackedEnemy.EnemyAttackedByLasso ();

			tween1.destroy ();

		});

		// Retraction is scheduled 0.2 s after the extend tween starts.
		Invoke("DisableLassoThread", 0.2f);
	}
	/// <summary>
	/// Resumes time and lets enemies shoot first, then shrinks the thread's x scale to zero over
	/// 0.3 s. After that it hides the thread and plays the end animation.
	/// </summary>
	void DisableLassoThread()
	{
		TriggerEnemyShoot();

		GoTween tween2 = Go.to (lassoThread.transform, 0.3f, new GoTweenConfig ().scale (new Vector3 (0.0f, 0.08f, 1.0f)));

		tween2.setOnCompleteHandler ((v) => {

			this.lassoThread.SetActive(false);


			tween2.destroy ();

			EndLassoAttack();
		});
	}
	/// <summary>
	/// Picks the air or ground end trigger the same way the start did, using isPaused, and passes
	/// the stored lassoState.
	/// </summary>
	private void EndLassoAttack()
	{
		if (isPaused) {
			animator.SetTrigger ("MidAirLassoEnd");
			animator.SetFloat ("MidAirLassoEndState", this.lassoState);
		} else {
			animator.SetTrigger ("LassoEnd");
			animator.SetFloat ("LassoEndState", this.lassoState);
		}

	}
	/// <summary>
	/// In mid-air the player is marked as falling and the pause state for "o91" is ended; on the
	/// ground the player goes idle. The lasso fields are cleared before the turn is completed.
	/// </summary>
	public void LassoAttackCompleted()
	{
		if (isPaused) {
			isFallingFromMidAirAttack = true; 
			EndPauseState (false, "o91");
		} else {
			SetIdleState ();
		}
		this.lassoState = 0;
		this.lassoAttackedEnemy = null;
		this.InLassoAttack = false;

		HandlePlayersTurnCompletion ();
	}
	/// <summary>
	/// Has two paths. When clinging or hanging, the player drops toward the enemy. Otherwise the
	/// player walks beside the enemy and punches. Both pause time and store the enemy for the later
	/// hit. A mine being placed blocks both, and the turn is not completed then.
	/// </summary>
	public void StartPunchAttack( EnemyPatrol enemy, int stabIndex = 0)
	{
		if (isMovingToPlaceMine) {
			return;
		}

		if (InClingEffect) {
			timeManager.Pause();
			enemyToBeStabbed = enemy;
			isInIdleState = false;
			// Skips the setup once a fall from the hang has started, so repeated calls don't
			// restart the animation.
			if (!FallingFromHang) {
				InClingEffect = false;
				FallingFromHang = true;
				rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
				isEnemyStabbed = true;
				InClingEffect = false;
				playerPunchedEnemy = true;
				animator.SetTrigger ("HangToFall");
				if (isHanging) {
					// The blend value is 1 when hanging and 0 when clinging. If neither flag is
					// set, the previous value stays.
					animator.SetFloat ("ClingOrHangToFall", 1.0f);
				} else if (isClinging) {
					animator.SetFloat ("ClingOrHangToFall", 0.0f);
				}
				canFallFromBalcony = true;
				rigidBody.constraints = RigidbodyConstraints2D.FreezeRotation;
				FallingFromHang = true;

				// The fall direction toward the enemy is scaled to a length of 70 and stored for
				// the end of the stab.
				Vector3 direction = (enemy.transform.position - transform.position).normalized * 70;
				stabEndDirection = new Vector2 (direction.x, direction.y);
			}
		} else {
			timeManager.Pause ();
			enemyToBeStabbed = enemy;
			isEnemyStabbed = true;
			playerPunchedEnemy = true;
			isInIdleState = false;
			CheckAndFlip (enemy.transform.position.x - transform.position.x);
			// The player stands 2 units on its own side of the enemy: facing right puts it at the
			// enemy's x minus 2.
			Vector3 position = new Vector3 (enemy.transform.position.x + (IsFacingRight ? -2 : 2), transform.position.y, transform.position.z);
			// With stabIndex 0 a random punch plays, and any other value plays the melee punch.
			// With stabIndex 1, if player and enemy face the same way, the player is turned to
			// face opposite the enemy. The player is then placed 2 units opposite the enemy's
			// facing, so an enemy facing right at x=10 puts the player at x=8.
			if (stabIndex > 0) {
				if (stabIndex == 1) {
					if ((enemy.IsFacingRight && IsFacingRight) || (!enemy.IsFacingRight && !IsFacingRight)) {
						IsFacingRight = !enemy.IsFacingRight;
					}
					position = new Vector3 (enemy.transform.position.x + (enemy.IsFacingRight ? -2 : 2), transform.position.y, transform.position.z);
				}
				// GoToPosition moves the player over 0.3 s and then calls the given animation
				// method.
				GoToPosition (position, TriggerMeleePunchAnimation, 0.3f);
			} else {
				GoToPosition (position, TriggerPunchAnimation, 0.3f);
			}
			SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [3], "sfx_stealth_kill", false, false, 1.0f);

			UpdatePlayerReplayData (TouchState.None, transform.position, PlayerData.ActionType.Attack, PlayerData.MovementType.HandAction, movementDirection, enemy.id, stabIndex);
		}
		HandlePlayersTurnCompletion ();
	}
	private void TriggerPunchAnimationfromHang()
	{
		animator.SetTrigger ("HangToPunchAttack");
	}
	private void TriggerMeleePunchAnimation()
	{
		animator.SetTrigger ("PunchAttack");
		animator.SetFloat ("PunchAttackState", 2.0f);
		isSneakWalking = false; 
	}
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so a is 1 to 5. Values 1 to 3 pick state 0,
	/// about 60% of the time, and 4 to 5 pick state 1.
	/// </summary>
	private void TriggerPunchAnimation()
	{
		animator.SetTrigger ("PunchAttack");
		int a = UnityEngine.Random.Range (1, 6);
		if (a <= 3) {
			animator.SetFloat ("PunchAttackState", 0.0f);
		} else {
			animator.SetFloat ("PunchAttackState", 1.0f);
		}
	}
	/// <summary>
	/// Restores the mesh sorting order to 2 and fires any pending place-mine popup callback.
	/// </summary>
	private void SetJumpEndStateAfterPunchAttack()
	{
		animator.SetTrigger ("JumpEnd");
		animator.SetFloat ("JumpEndState", 0.0f);
		GetComponentInChildren<MeshRenderer> ().sortingOrder = 2;

		if (placeMinePopup != null) {
			placeMinePopup.Invoke ();
		}
				   
	}
	/// <summary>
	/// Runs 1.5 s after PunchEnemy. It completes the turn and clears the melee flags that have been
	/// blocking WeaponAction until now.
	/// </summary>
	private void EnemyStabbedByPunchAttack()
	{
		HandlePlayersTurnCompletion ();
		isInMeleeAttack = false;
		enemyToBeStabbed = null;
		playerPunchedEnemy = false;
	}
	/// <summary>
	/// Resumes the time paused by StartPunchAttack and applies hand damage to the stored enemy.
	/// isInMeleeAttack stays set until the delayed cleanup.
	/// </summary>
	public void PunchEnemy()
	{
		timeManager.Resume ();
		enemyToBeStabbed.EnemyPunchedByPlayer ( GetHandAttackDamage());
		SetJumpEndStateAfterPunchAttack ();
		isInMeleeAttack = true;
		isEnemyStabbed = false;
		Invoke ("EnemyStabbedByPunchAttack", 1.5f);
	}

	public bool DoesPlayerHasFullHealth()
	{
		if (lifes == totalLives) {
			return true;
		} else {
			return false;
		}
	}

	public void AddWeapon(string weaponName)
	{
		SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [4], "sfx_weapon_unlock", false, false, 1.0f);


	}
	/// <summary>
	/// Adds count to the static armory model as is, with no cap or floor applied here. The result
	/// is copied into the session's armory entry when one exists, and into the HUD when this weapon
	/// is selected.
	/// </summary>
	public void AddAmmo (int count, string weaponCode)
	{
		ArmoryModel weapon = GameManager.Instance.skDataHolder.GetArmory (weaponCode);
		int ammoCount = weapon.ammoCount;

		int armoryLevel = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmoryLevel (weaponCode);
		// Armory levels are 1-based, so level 1 reads element 0.
		ArmoryLevelData levelData = weapon.armoryLevelData [armoryLevel - 1];
		int armoryAmmoLimit = levelData.ammoUseLimit;

		int newAmmoCount = ammoCount + count;

		weapon.ammoCount = newAmmoCount;

		if (GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory (weaponCode) != null) {
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory (weaponCode).ammoCount = newAmmoCount;
		}
		if (this.selectedWeapon == weaponCode) {
			availableAmmoCount = newAmmoCount;
			LevelManager.Instance.mainDriver.UpdateAmmoInHud (true, true);
		}
	}

	/// <summary>
	/// Maps an object code to a weapon name string. A null or unknown code returns null.
	/// </summary>
	public string GetWeaponNameForWeapnType(string objectCode){
		string type = null;

		if (objectCode != null) {
			switch (objectCode) {
			case "o59":
				type = "Knife";
				break;
			case "o61":
				type = "ShoeKnife";
				break;
			case "o88":
				type = "Gun";
				break;
			case "o90":
				type = "AutomaticRiffle";
				break;
			case "o92":
				type = "CufflinkMine";
				break;
			case "o91":
				type = "Lasso";
				break;
			case "o93":
				type = "PoisonDart";
				break;
			case "o89":
				type = "UmbrellaGUn";
				break;
			}
		}
		return type;
	}

	public void EnemyKilledUseingUmbrellaGun(){
		LevelManager.Instance.objectiveController.UpdateObjective (ObjectiveType.KillUseingUmbrellaGun, 1);
		GameManager.Instance.questManager.UpdateQuest (QuesTypes.KillEnemyUseingUmbrellaGun, 1,WeaponType.None, BluePrintModel.BluePrintType.None);
	}

	/// <summary>
	/// Sets lives to 0 before CheckAndDie so the laser always kills, whatever health remains.
	/// </summary>
	public void PerformPlayerLaserDeath ()
	{
		LevelManager.Instance.mainDriver.EnableRedAlertForCanvas ();
		lifes = 0;
		CheckAndDie (0, 0, false, "LaserDeath");
	}

	
	

	//Weapon Code
	public void WeaponAction ()
	{
		// Handles the weapon button. The press is ignored while any attack, impact, hiding,
		// elevator, hacking or tutorial state is active.
		if (inIdleAttack || isInMeleeAttack || InLassoAttack || inBulletImpact || !IsActive || isShooting || IsPlayerFallDown |isEnemyStabbed || IsPlayerHidden || playerInsiderElevator || isPlayerHacking || LevelManager.Instance.tutorialController.isTutorialShowing) {
			return;
		}

		// With the ShoeKnife, a clinging player acts only on an enemy showing its shoe-knife
		// button. Otherwise the stab button also counts. With no such enemy, a grounded player
		// with zero velocity does an idle attack.
		if (weaponType == WeaponType.ShoeKnife) {
			if (InClingEffect) {
				EnemyPatrol enemy = GetVisibleEnemy ();
				if (enemy != null && enemy.shoeKnifeButton.gameObject.activeInHierarchy) {
					enemy.OnClickedShoeKnifeButton (enemy.gameObject);
				}
			} else {
				EnemyPatrol enemy = GetVisibleEnemy ();
				if (enemy != null) {
					if (enemy.shoeKnifeButton.gameObject.activeInHierarchy || enemy.stabButton.gameObject.activeInHierarchy) {
						enemy.OnClickedShoeKnifeButton (enemy.gameObject);
					} else if (IsGrounded && rigidBody.velocity == Vector2.zero) {
						animator.SetTrigger ("IdleShoeKnifeAttack");
						inIdleAttack = true;
					}
				} else if (IsGrounded && rigidBody.velocity == Vector2.zero) {
					animator.SetTrigger ("IdleShoeKnifeAttack");
					inIdleAttack = true;
				}
			}

		} else {
			
			EnemyController enemyController = LevelManager.Instance.enemyController;
			EnemyPatrol enemy = null;

			// When the camera follows a room, the candidates are the live enemies whose room
			// collider is that room.
			if (LevelManager.Instance.cameraController.roomFollow != null) {
				List<EnemyPatrol> visibleEnemy = new List<EnemyPatrol>();

				for (int i = 0; i < enemyController.enemiesList.Count; i++) 
				{
					if (!enemyController.enemiesList [i].isEnemyDied && LevelManager.Instance.cameraController.roomFollow == enemyController.enemiesList[i].roomSizeCollider) {
						visibleEnemy.Add (enemyController.enemiesList [i]);
					}
				}

				bool isShootingToTheelft = false;
				bool isAnyEnemyShooting = false;
				if (visibleEnemy.Count > 0) {
					
					// First choice is the first enemy showing a stab, knife or shoe-knife button.
					for (int i = 0; i < visibleEnemy.Count; i++) {
						if (visibleEnemy[i].stabButton.gameObject.activeInHierarchy || visibleEnemy [i].knifeButton.gameObject.activeInHierarchy
							|| visibleEnemy [i].shoeKnifeButton.gameObject.activeInHierarchy) {
							enemy = visibleEnemy [i];
							break;
						} 
					}
				
					// Next choice is a shooting enemy in front of the player: a greater x when
					// facing right, a smaller x when facing left.
					if (enemy == null) {
						for (int i = 0; i < visibleEnemy.Count; i++) {
							if (visibleEnemy [i].IsShooting ()) {

								isAnyEnemyShooting = true;
								if (IsFacingRight) {
									if (visibleEnemy [i].transform.position.x > transform.position.x) {
										isShootingToTheelft = true;
										enemy = visibleEnemy [i];
										break;
									}
								} else {
									if (visibleEnemy [i].transform.position.x < transform.position.x) {
										isShootingToTheelft = true;
										enemy = visibleEnemy [i];
										break;
									}
								}
							}
						}

						if (isAnyEnemyShooting) {
							
							// If enemies are shooting but none is in front, the first one shooting
							// or showing a stab button is taken, even if it is behind.
							if (!isShootingToTheelft) {
								for (int i = 0; i < visibleEnemy.Count; i++) {
									if (visibleEnemy [i].IsShooting () || visibleEnemy [i].stabButton.gameObject.activeInHierarchy) {
										enemy = visibleEnemy [i];
										break;
									}
								}
							}
						} else if (weaponType == WeaponType.Knife) {
							bool isStabButtonActive = false;
							for (int i = 0; i < visibleEnemy.Count; i++) {
								enemy = visibleEnemy [i];
								if (enemy != null && enemy.stabButton.gameObject.activeInHierarchy) {
									isStabButtonActive = true;
									enemy.OnStabButtonAction (enemy.gameObject);
									break;
								}
							}
							if (!isStabButtonActive) {
								if (rigidBody.velocity == Vector2.zero && IsGrounded) {
									inIdleAttack = true;
									animator.SetTrigger ("IdleKnifeAttack");
								}
							}
						} else {
							// Any other weapon simply takes the first live enemy in the room.
							for (int i = 0; i < visibleEnemy.Count; i++) {
								enemy = visibleEnemy [i];
								break;
							}
						}

					}
				} else {
					// A followed room with no live enemies falls back to the line-of-sight search.
					enemy = GetVisibleEnemy ();
					if (weaponType == WeaponType.Knife) {
						if (enemy == null) {
							if (rigidBody.velocity == Vector2.zero && IsGrounded) {
								inIdleAttack = true;
								animator.SetTrigger ("IdleKnifeAttack");
							}
						}
					} 
				}
			} else {
				enemy = GetVisibleEnemy ();
				if (weaponType == WeaponType.Knife) {
					if (enemy == null) {
						if (rigidBody.velocity == Vector2.zero && IsGrounded) {
							animator.SetTrigger ("IdleKnifeAttack");
							inIdleAttack = true;
						}
					}
				}
			}


			// Guns shoot the chosen enemy. The knife prefers the knife button, then the stab
			// button, then an idle attack. Other weapon types do nothing here.
			if (enemy != null) {
				if (weaponType == WeaponType.Gun || weaponType == WeaponType.UmbrellaGun ||  weaponType == WeaponType.AutomaticRiffle) {
					ShootEnemy (enemy);
				} else if (weaponType == WeaponType.Knife) {
					if (enemy.knifeButton.gameObject.activeInHierarchy) {
						enemy.OnClickedKnifeButton (enemy.gameObject);
					} else if (enemy.stabButton.gameObject.activeInHierarchy) {
						enemy.OnStabButtonAction (enemy.gameObject);
					} else {
						if (rigidBody.velocity == Vector2.zero && IsGrounded) {
							inIdleAttack = true;
							animator.SetTrigger ("IdleKnifeAttack");
						}
					}
				}
			}
		}

	}
		
	/// <summary>
	/// Checks each live enemy in list order. It casts a ray from the player's collider centre to
	/// the top centre of the enemy's collider, against the Enemy and Ground layers, so ground in
	/// between blocks the ray. The first ray that hits the Enemy layer returns the enemy it hit,
	/// which need not be the one aimed at. Returns null if no ray does.
	/// </summary>
	private EnemyPatrol GetVisibleEnemy()
	{
		int enemyLayer = LayerMask.NameToLayer ("Enemy");
		int groundsLayer = LayerMask.NameToLayer ("Ground");
		LayerMask mask = (1 << enemyLayer)  | (1<<groundsLayer);


		EnemyController enemyController = LevelManager.Instance.enemyController;

		for (int i = 0; i < enemyController.enemiesList.Count; i++) {
			if (!enemyController.enemiesList [i].isEnemyDied) {
				
				Vector3 playerPosition = new Vector3 (enemyController.enemiesList [i].boxCollider.bounds.center.x, enemyController.enemiesList [i].boxCollider.bounds.center.y + enemyController.enemiesList [i].boxCollider.bounds.size.y / 2.0f, enemyController.enemiesList [i].boxCollider.bounds.center.z);
				Vector3 direction = playerPosition - this.PlayerBoxCollider.bounds.center;

				RaycastHit2D hitInfo = Physics2D.Raycast (this.PlayerBoxCollider.bounds.center, direction, direction.magnitude, mask);
				// RaycastHit2D is a struct, so the collider check is what tells whether anything
				// was hit.
				if (hitInfo != null && hitInfo.collider != null) {
					GameObject hittedObject = hitInfo.collider.gameObject;
					if (hittedObject.layer == enemyLayer) {
						EnemyPatrol enemy = hittedObject.GetComponentInParent<EnemyPatrol> ();

						// The ShoeKnife needs a visible shoe-knife or stab button. Any other
						// weapon accepts the enemy as soon as it is hit.
						if (weaponType == WeaponType.ShoeKnife) {
							if (enemy.shoeKnifeButton.gameObject.activeInHierarchy && InClingEffect) {
								return enemy;
							} else if (enemy.shoeKnifeButton.gameObject.activeInHierarchy || enemy.stabButton.gameObject.activeInHierarchy) {
								return enemy;
							}
						} else {
							return enemy;
						}
					}
				}
			}
		}
			
		return null; 
	}

	/// <summary>
	/// Ends an idle attack. A pending stab is resolved first, then enemies shoot, which also
	/// resumes time, and the turn is completed.
	/// </summary>
	public void IdleAttackAnimationFinished()
	{
		inIdleAttack = false;
		if (isEnemyStabbed) {
			StabbedEnemyWithKnife ();
		} 

		SetIdleState ();
		TriggerEnemyShoot ();
		HandlePlayersTurnCompletion ();
	}

	public void PerformPlayerDeath()
	{
		isDead = true;
		SoundManager.Instance.Stop(AudioSources.Instance.audioSources[4]);
		// Source 4 is stopped just before this check, so the laugh plays whenever the stop takes
		// effect at once.
		if( !AudioSources.Instance.audioSources[4].isPlaying){
			SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [4], "sfx_laugh-01", false, false, 1.0f);
		}
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1],"music_lose",false,false,1.0f);
		SoundManager.Instance.Stop("sfx_alarm");
		LevelManager.Instance.mainDriver.ShowPlayerSpottedText();
		SoundManager.Instance.Stop("CufflinkMineBeep");
	}
	public void SetARHackTrigger()
	{
		animator.SetTrigger ("ARHack");
	}
	/// <summary>
	/// Ends a jump or punch. A pending punch kills the stored enemy, passing its full lives if it
	/// can fall from a balcony and 0 otherwise. The melee fields are then cleared, the sorting
	/// order restored and any place-mine popup fired.
	/// </summary>
	public void SetJumpEnd()
	{
		if (playerPunchedEnemy && enemyToBeStabbed != null) {
			if (enemyToBeStabbed.canFallFromBalcony) {
				enemyToBeStabbed.CheckAndDie ("DeadByStab", false, enemyToBeStabbed.propertiesComponent.lives, 0.0f);
			} else {
				enemyToBeStabbed.CheckAndDie ("DeadByStab", false, 0, 0.0f);
			}
			playerPunchedEnemy = false;
			playerKickedEnemy = false;
			SetIdleState ();
		} else {
			IsJumping = false;
			SetIdleState ();
		}
		isInMeleeAttack = false;
		enemyToBeStabbed = null;
		isEnemyStabbed = false;

		HandlePlayersTurnCompletion ();
		GetComponentInChildren<MeshRenderer> ().sortingOrder = 2;

		if (placeMinePopup != null) {
			placeMinePopup.Invoke ();
		}
	}

	public bool CanPlayerMoveUsingJoystick()
	{
		if (isDead) {
			return false;
		}

		// While the current clickable is an enemy knife or shoe-knife action, clinging does not
		// block joystick movement.
		bool inClingEffect = InClingEffect;
		LevelManager lm = LevelManager.Instance;
		if (lm != null && lm.singleActionController != null && lm.singleActionController.CurrentClickableObject) {
			ClickableType type = LevelManager.Instance.singleActionController.CurrentClickableObject.clickType;
			if (type == ClickableType.kActionEnemyShoeKnife || type == ClickableType.kActionEnemyKnife) {
				if (inClingEffect) {
					inClingEffect = false; 
				}
			}
		}

		// Movement also needs isCufflinkMinePlaced to be true. Every other listed busy flag must
		// be false.
		if (!isShooting && !InDogAttack && !isInMeleeAttack && !isEnemyStabbed && !IsJumping && !isDashing && !IsPlayerFallDown && !isPlayerHacking && !InLassoAttack && !IsPlayerClimbing () && !FallingFromHang && !isMovingToPlaceMine && isCufflinkMinePlaced &&  !inClingEffect) {
			return true;
		} else {
			return false;
		}
	}
		
	public void TriggerEnemyShoot()
	{
		LevelManager.Instance.timeManager.Resume ();
		LevelManager.Instance.enemyController.ShootBullet ();
	}
	private void EnableOutOfAmmoPopUp()
	{
		if (!OutOfAmmo.activeInHierarchy) {
			LevelManager.Instance.mainDriver.ShowOutOfAmmoAnimationForAmmoView();

			OutOfAmmo.SetActive (true);
			// The popup's x scale gets the same sign as the player's, so a flipped player's
			// negative scale cancels out and the text is not mirrored.
			float sign = Mathf.Sign (transform.localScale.x);
			OutOfAmmo.transform.localScale = new Vector3 (sign * 1.0f, 1.0f, 1.0f);
			Invoke ("DisableOutOfBulletsTextPopUp", 2.0f);
		}
	}

	private void DisableOutOfBulletsTextPopUp()
	{
		OutOfAmmo.SetActive (false);
	}

	void refreshLocks()
	{
		LevelManager.Instance.mainDriver.deductLockables ();
	}


	/// <summary>
	/// Adds a signed amount and floors the total at 0. Only a negative amount refreshes the
	/// lockables; for example, 1 key with AddKeys(-2) becomes 0 and triggers a refresh.
	/// </summary>
	public void AddKeys(int key)
	{
		keysCount += key;
		if(keysCount < 0)
		{
			keysCount = 0;
		}

		if (key < 0) {
			refreshLocks ();
		}

	}

	/// <summary>
	/// Same rule as AddKeys, applied to retina keys.
	/// </summary>
	public void AddRetinaKeys(int key)
	{
		retinakeysCount += key;
		if(retinakeysCount < 0)
		{
			retinakeysCount = 0;
		}

		if (key < 0) {
			refreshLocks ();
		}
	}

	/// <summary>
	/// Same rule as AddKeys, applied to flash drives.
	/// </summary>
	public void AddFlashDrives(int key)
	{
		flashDrivesCount += key;
		if(flashDrivesCount < 0)
		{
			flashDrivesCount = 0;
		}

		if (key < 0) {
			refreshLocks ();
		}
	}

	/// <summary>
	/// Same rule as AddKeys, applied to document keys.
	/// </summary>
	public void AddDocumentKeys(int key)
	{
		docKeysCount += key;
		if(docKeysCount < 0)
		{
			docKeysCount = 0;
		}

		if (key < 0) {
			refreshLocks ();
		}
	}
		
	public bool CanPlayerEnterArMode()
	{

		if(isDead)
		{
			return false;
		}

		// AR mode is refused while moving to place a mine once one is placed. Otherwise every
		// listed grounded, active and idle condition must hold.
		if(isMovingToPlaceMine && isCufflinkMinePlaced)
		{
			return false;
		}

		if (IsGrounded && !IsInLadder && !isDashing && !IsJumping && IsActive  && !InDogAttack && !isInMeleeAttack && !isPlayerHacking && !IsPlayerHidden && IsPlayerAccessible && !InClingEffect && !IsPlayerInCombatMode
			&& canTouchUIObject && !InLassoAttack && !FallingFromHang && !ClimbingUp && !isShooting && !isEnemyStabbed && !playerInsiderElevator) {
			return true;
		} else {
			return false;
		}
	}

	public void CompleteTrajectory()
	{
		EndPauseState (false, selectedWeapon);
	}

	private void UpdateAmmoCount(int count, string weaponCode)
	{
		// Tutorial campaign levels spend no ammo.
		if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL) {

			ArmoryModel weapon = GameManager.Instance.skDataHolder.GetArmory (weaponCode);
			int ammoCount = weapon.ammoCount;



			// The count floors at 0, but usedAmmoCount grows by the full request: 1 ammo minus 2
			// leaves 0 and adds 2 to used.
			ammoCount -= count;
			if (ammoCount < 0) {
				ammoCount = 0;
			}
			weapon.ammoCount = ammoCount;
			weapon.usedAmmoCount += count;

			availableAmmoCount = ammoCount;



			// availableAmmoCount is always updated, but the HUD refreshes only when the weapon in
			// use is the selected one.
			if (usedWeapon == selectedWeapon) {
				LevelManager.Instance.mainDriver.UpdateAmmoInHud(true,true);
			}
		}
	}

	private ArmoryModel GetArmoryInSelectedArmories(string weaponCode)
	{
		// Find returns the first selected armory with a matching object code, or null.
		ArmoryModel model=GameManager.Instance.gameSessionHandler.selectedArmories.Find(item=> item.objectCode==weaponCode);
		if(model!=null){
			return model;
		}
		return null;

	}


	public int GetCufflinkMineDamage(string weaponCOde){
		ArmoryModel weapon = GameManager.Instance.skDataHolder.GetArmory (weaponCOde);
		ArmoryLevelData levelData = GameManager.Instance.skDataHolder.GetArmoryLevelData ( weaponCOde);
		return levelData.damage;
	}

	/// <summary>
	/// Parses the first comma-separated field of the "o59" level behaviour as the damage, so "40,2"
	/// gives 40. int.Parse throws if that field isn't a number.
	/// </summary>
	public int GetStealthAttackDamage(){
		ArmoryModel weapon = GameManager.Instance.skDataHolder.GetArmory ("o59");
		ArmoryLevelData levelData = GameManager.Instance.skDataHolder.GetArmoryLevelData ("o59");
		string behaviour = levelData.behaviour;
		string[] behaviourArray = behaviour.Split (',');
		return int.Parse(behaviourArray [0]);
	}

}
