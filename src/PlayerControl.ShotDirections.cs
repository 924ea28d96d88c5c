/*
 * Handles the player's shooting: it screens and records wall-turret shots, picks animator
 * parameters and a muzzle point (the shared gunPosition field) for each weapon from how far above
 * or below the target sits, ends shots and returns to idle or ends a pause, and tests line of
 * sight against the Ground layer. The Set…ShootDirection methods only prepare animation state and
 * gunPosition; ShootingFinished and EndPlayerShoot later clear isShooting and undo any collider or
 * hand changes. UpdatePlayersTurn and HandlePlayersTurnCompletion pass control between the
 * player's turn and the enemies' turn.
 */
using UnityEngine;


public partial class PlayerControl : MonoBehaviour
{

	public void ShootWallTurret(WallTurret enemy)
	{
		// Returns early for each listed weapon type, so only the other weapon types can fire at a
		// wall turret.
		if (weaponType == WeaponType.Knife || weaponType == WeaponType.ShoeKnife || weaponType == WeaponType.Lasso || weaponType == WeaponType.CufflinkMine || weaponType == WeaponType.Granade || weaponType == WeaponType.PoisonDart || weaponType == WeaponType.HandAction)
		{
			return;
		}

		// Any one of these states blocks the shot; isShooting is included so a shot already under
		// way cannot be started again.
		if (InDogAttack || isPlayerHacking || inIdleAttack || isInMeleeAttack || InLassoAttack || IsPlayerFallDown || LevelManager.Instance.tutorialController.isTutorialShowing || IsJumping || isDashing || !IsActive || InClingEffect || isShooting || !IsPlayerAccessible || inBulletImpact || IsPlayerHidden)
		{
			return;
		}

		// The action is saved to a replay slot only in live play, so actions are not saved again
		// while a replay is playing back.
		if (!GameManager.Instance.replayManager.playReplay)
		{
			SentryGunData sendData = new SentryGunData();
			sendData.sentryGunIndex = enemy.turretId;
			sendData.actionType = SentryGunData.ActionType.WallTurretShoot;
			GameManager.Instance.replayManager.saveSlots(sendData);
		}


		// The second argument is the horizontal offset from player to turret, positive when the
		// turret is to the right, and the aim point is the centre of the turret's collider.
		SetShootParameters(enemy.gameObject, enemy.transform.position.x - this.transform.position.x, "WallTurret", enemy.turretBoxCollider.bounds.center, false);
	}


	public void EndPlayerShootWithDelay()
	{
		// Invoke looks the method up by its string name, so renaming EndPlayerShoot would silently
		// stop this call.
		Invoke("EndPlayerShoot", 0.3f);
	}

	void EndPlayerShoot()
	{
		// Only a ground shot shrinks the collider (to 3.8 in SetGunShootDirection), so only a
		// ground shot restores its height to 6. The offset is half the height, so the bottom stays
		// at the pivot: height 6 gives offset y 3.
		if (isShooting && isGroundShoot)
		{
			PlayerBoxCollider.size = new Vector2(PlayerBoxCollider.size.x, 6f);
			PlayerBoxCollider.offset = new Vector2(PlayerBoxCollider.offset.x, PlayerBoxCollider.size.y / 2f);

			isShooting = false;
			// While a bullet impact is playing, the idle state is left for that impact to set.
			if (!inBulletImpact)
			{
				SetIdleState();
			}

			isGroundShoot = false;
		}
	}

	public void ShootingFinished()
	{
		effectsManager.ShowEffect(EffectType.kGun, false);
		// This local hides the weaponType field and is worked out from usedWeapon, the weapon that
		// actually fired.
		WeaponType weaponType = GetWeaponType(usedWeapon);
		if (weaponType == WeaponType.Gun)
		{
			// When the hand is visible it swings back to zero rotation over 0.25 s. Only after
			// that does it hide, clear isShooting, end the pause or go idle, and count the ammo.
			if (HandSprite.activeInHierarchy)
			{
				GoTween tween = Go.to(HandSprite.transform, 0.25f, new GoTweenConfig().rotation(Quaternion.Euler(Vector3.zero), false));
				tween.setOnCompleteHandler((e) =>
				{
					HandSprite.SetActive(false);
					tween.destroy();

					isShooting = false;

					if (isPaused)
					{
						isFallingFromMidAirShoot = true;
						EndPauseState(false, "o88");
					}
					else
					{
						SetIdleState();
					}

					UpdateAmmoCount(1, usedWeapon);
				});
			}
            else
            {
                // With the hand hidden, the pause is ended only when paused, and the ammo is
                // counted either way.
                if (isPaused)
                {
                    isShooting = false;
                    isFallingFromMidAirShoot = true;
                    EndPauseState(false, "o88");
                }
                UpdateAmmoCount(1, usedWeapon);
            }
		}
		else
		{
			// Other weapons skip the tween: the hand hides at once and EndPauseState receives
			// usedWeapon, not the fixed string the gun branch passes.
			if (HandSprite.activeInHierarchy)
			{
				HandSprite.SetActive(false);
			}
			isShooting = false;

			if (isPaused)
			{
				isFallingFromMidAirShoot = true;
				EndPauseState(false, usedWeapon);
			}
			else
			{
				SetIdleState();
			}

			UpdateAmmoCount(1, usedWeapon);
		}
	}

	private void DisableHands()
	{
		// isShooting is cleared only when the hand was actually showing.
		if (HandSprite.activeInHierarchy)
		{
			HandSprite.SetActive(false);
			isShooting = false;
		}
	}

	public void PlayerTargeted()
	{
		// Zeroing Speed and velocity stops the player on the spot once targeted. A hack in
		// progress is cut off as well.
		animator.SetFloat("Speed", 0f);
		inRollState = false;
		isPlayerTargeted = true;

		LevelManager.Instance.enemyController.CheckAndUpdatePlayerDetectedTextFlag();

		rigidBody.velocity = Vector2.zero;
		if (isPlayerHacking)
		{
			StopHack();
		}
	}

	public void StopHack()
	{
		// Needs currentHackingComputer to be set. The computer is made active again before
		// InterruptHack is called on it.
		currentHackingComputer.gameObject.SetActive(true);
		currentHackingComputer.InterruptHack();
		// When the player is accessible, EndHacking does the unwinding. Otherwise it is done here
		// by hand: flags, animation, tween, input and depth.
		if (IsPlayerAccessible)
		{
			EndHacking(playerZvalue);
		}
		else
		{
			isPlayerHacking = false;
			// If the hack animation has started, only the Hacking bool is turned off and the idle
			// flag set; otherwise the full SetIdleState runs.
			if (isHackStarted)
			{
				animator.SetBool("Hacking", false);
				isInIdleState = true;
			}
			else
			{
				SetIdleState();
			}

			// The running player tween is destroyed and cleared before the move back, so only the
			// new move drives the player.
			if (playerTween != null)
			{
				playerTween.destroy();
				playerTween = null;
			}

			LevelManager.Instance.inputController.IsEnabled = true;
			// Moves the player back to its stored depth playerZvalue over 0.5 s, keeping x and y.
			GoToPosition(new Vector3(transform.position.x, transform.position.y, playerZvalue), null, 0.5f);
		}
	}

	public void UpdatePlayersTurn()
	{
		// turns drops only on the first call in a turn, so repeated calls do nothing until
		// HandlePlayersTurnCompletion clears isPlayersTurn; for example turns 3 becomes 2 once.
		if (!isPlayersTurn)
		{
			isPlayersTurn = true;
			turns--;
		}
	}

	private void HandlePlayersTurnCompletion()
	{
		isPlayersTurn = false;

		pauseCamPosition = null;

		// CombatTutorial3 is shown only in combat mode, when no tutorial is on screen and
		// CombatTutorial2 is already done.
		if (IsPlayerInCombatMode && !LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.tutorialController.IsTutorialStepCompleted("CombatTutorial2"))
		{
			ShowTutorial("CombatTutorial3");
		}
		// Control passes to the enemies and the weapon selection panel is hidden.
		LevelManager.Instance.enemyController.UpdateEnemiesTurn();

		LevelManager.Instance.mainDriver.EnableOrDisableWeaponSelectionPanel(false);
	}

	void SetPoisonDartShootDirectionForMidAirPause(Vector3 endPos)
	{
		// Mid-air variants measure from the collider centre with a 4-unit dead zone and put the
		// muzzle at the top front corner of the box. A target 5 units lower gives -1; one 3 units
		// higher gives 0.
		Vector3 currentPos = PlayerCollider.bounds.center;
		Vector3 targetPos = endPos;
		float Angle = targetPos.y - currentPos.y;
		gunPosition = new Vector3(IsFacingRight ? PlayerBoxCollider.bounds.max.x : PlayerBoxCollider.bounds.min.x, PlayerBoxCollider.bounds.max.y, transform.position.z);
		animator.SetTrigger("MidAirPoisonDartShoot");
		if (Mathf.Abs(Angle) > 4f)
		{
			if (Angle < 0f)
			{
				animator.SetFloat("MidAirDartShootState", -1f);
			}
			else
			{
				animator.SetFloat("MidAirDartShootState", 1f);
			}
		}
		else
		{
			animator.SetFloat("MidAirDartShootState", 0f);
		}
	}

	void SetPoisonDartShootDirection(Vector3 endPos)
	{
		// Ground variants measure from the transform position with a 2-unit dead zone, and place
		// the muzzle 0.3 beyond the front edge and 0.45 above the centre.
		Vector3 currentPos = transform.position;
		Vector3 targetPos = endPos;
		float Angle = targetPos.y - currentPos.y;
		animator.SetTrigger("PoisonDartShoot");
		if (Mathf.Abs(Angle) > 2f)
		{
			if (Angle < 0f)
			{
				animator.SetFloat("DartShootState", -1f);
			}
			else
			{
				animator.SetFloat("DartShootState", 1f);
			}
		}
		else
		{
			animator.SetTrigger("DartShootState");
			animator.SetFloat("DartShootState", 0f);
		}
		gunPosition = new Vector3(IsFacingRight ? PlayerBoxCollider.bounds.max.x + 0.3f : PlayerBoxCollider.bounds.min.x - 0.3f, PlayerBoxCollider.bounds.center.y + 0.45f, transform.position.z);
	}

	void SetRiffleShootDirectionForMidAirPause(Vector3 endPos)
	{
		Vector3 currentPos = PlayerCollider.bounds.center;
		Vector3 targetPos = endPos;
		float Angle = targetPos.y - currentPos.y;
		gunPosition = new Vector3(IsFacingRight ? PlayerBoxCollider.bounds.max.x : PlayerBoxCollider.bounds.min.x, PlayerBoxCollider.bounds.max.y, transform.position.z);
		animator.SetTrigger("MidAirRiffleShoot");
		if (Mathf.Abs(Angle) > 4f)
		{
			if (Angle < 0f)
			{
				animator.SetFloat("MidAirRiffleShootStart", -1f);
			}
			else
			{
				animator.SetFloat("MidAirRiffleShootStart", 1f);
			}
		}
		else
		{
			animator.SetFloat("MidAirRiffleShootStart", 0f);
		}
	}

	void SetRiffleShootDirection(Vector3 endPos)
	{
		// Sets the sign of the gun effect's x scale to match the facing and keeps its size, so the
		// flash points forward.
		if (IsFacingRight)
		{
			effectsManager.GunEffect.transform.localScale = new Vector3(Mathf.Abs(effectsManager.GunEffect.transform.localScale.x), effectsManager.GunEffect.transform.localScale.y, effectsManager.GunEffect.transform.localScale.z);
		}
		else
		{
			effectsManager.GunEffect.transform.localScale = new Vector3(-Mathf.Abs(effectsManager.GunEffect.transform.localScale.x), effectsManager.GunEffect.transform.localScale.y, effectsManager.GunEffect.transform.localScale.z);
		}

		Vector3 currentPos = transform.position;
		Vector3 targetPos = endPos;
		float Angle = targetPos.y - currentPos.y;
		animator.SetTrigger("RiffleShoot");
		if (Mathf.Abs(Angle) > 2f)
		{
			if (Angle < 0f)
			{
				animator.SetFloat("RiffleShootStart", -1f);
			}
			else
			{
				animator.SetFloat("RiffleShootStart", 1f);
			}
		}
		else
		{
			animator.SetFloat("RiffleShootStart", 0f);
		}
		gunPosition = new Vector3(IsFacingRight ? PlayerBoxCollider.bounds.max.x + 0.3f : PlayerBoxCollider.bounds.min.x - 0.3f, PlayerBoxCollider.bounds.center.y + 0.45f, transform.position.z);
	}

	void SetGunShootDirection(Vector3 endPos, bool isEnemy)
	{
		// Three cases: a steep target (more than 4 units up or down) rotates the hand toward it, a
		// level enemy in combat mode gets a crouched ground shot, and anything else gets a level
		// hand shot.
		Vector3 currentPos = PlayerCollider.bounds.center;
		Vector3 targetPos = endPos;
		float Angle = targetPos.y - currentPos.y;
		float additionalAngle = 90.0f;

		gunPosition = GunPointObject.transform.position;

		animator.SetTrigger("PistolShoot");
		if (Mathf.Abs(Angle) > 4f)
		{
			// Worked angles: below, dy -10 and dx 10 gives -45, then +90 gives 45. Above, facing
			// right, dy 10 and dx 20 gives 26.57, so 116.57; dy 10 and dx 5 gives 153.4, capped to
			// 135. Facing left, dy 10 and dx -10 gives -135, which the cap does not touch.
			additionalAngle = Mathf.Atan2(Angle, (targetPos.x - currentPos.x)) * Mathf.Rad2Deg;
			if (Angle < 0f)
			{
				additionalAngle += 90f;
				animator.SetFloat("ShootStart", -1f);
			}
			else
			{
				if (IsFacingRight)
				{
					additionalAngle = 90f + Mathf.Abs(additionalAngle);
				}
				else
				{
					additionalAngle = -Mathf.Abs(additionalAngle);
				}
				if (additionalAngle > 135)
					additionalAngle = 135;
				animator.SetFloat("ShootStart", 1f);
			}

			//rotate and show hands
			HandSprite.SetActive(true);
			GoTween tween = Go.to(HandSprite.transform, 0.25f, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0, 0, additionalAngle)), false));
			// The muzzle flash shows, facing the right way, only once the hand has finished
			// rotating.
			tween.setOnCompleteHandler((e) =>
			{
				//self gun effect show
				effectsManager.ShowEffect(EffectType.kGun, true);
				if (IsFacingRight)
				{
					effectsManager.GunEffect.transform.localScale = new Vector3(Mathf.Abs(effectsManager.GunEffect.transform.localScale.x), effectsManager.GunEffect.transform.localScale.y, effectsManager.GunEffect.transform.localScale.z);
				}
				else
				{
					effectsManager.GunEffect.transform.localScale = new Vector3(-Mathf.Abs(effectsManager.GunEffect.transform.localScale.x), effectsManager.GunEffect.transform.localScale.y, effectsManager.GunEffect.transform.localScale.z);
				}

				tween.destroy();
			});
		}
		else if (isEnemy && IsPlayerInCombatMode && !(TargtedEnemy.GetComponent<EnemyPatrol>().canSeePlayerFromGlass))
		{
			isGroundShoot = true;
			float distance = Vector3.Distance(targetPos, currentPos);
			// Under 20 units the shot is fired in place from the front edge of the box at centre
			// height.
			if (distance < 20f)
			{
				animator.SetFloat("ShootStart", 2f);
				gunPosition = new Vector3(IsFacingRight ? PlayerBoxCollider.bounds.max.x : PlayerBoxCollider.bounds.min.x, PlayerBoxCollider.bounds.center.y, transform.position.z);
			}
			else
			{
				animator.SetFloat("ShootStart", 3f);

				// Farther away, a 0.5-unit downward linecast 6 units ahead checks for ground. If
				// it finds ground and the player is not on stairs, the player slides 6 units
				// forward over 0.3 s, and the muzzle is set at that point.
				Vector3 startPos = transform.position + new Vector3(IsFacingRight ? 6f : -6f, 0f, 0f);
				Vector3 endPoint = startPos + new Vector3(0f, -0.5f, 0f);
				var hit2D = Physics2D.Linecast(startPos, endPoint, 1 << LayerMask.NameToLayer("Ground"));
				if (hit2D != false)
				{
					if (hit2D.collider != null && hit2D.collider.gameObject.layer == LayerMask.NameToLayer("Ground") && !IsOnStaircases)
					{
						GoToPosition(new Vector3(transform.position.x + (IsFacingRight ? 6f : -6f), transform.position.y, transform.position.z), null, 0.3f);
					}
				}
				gunPosition = new Vector3(startPos.x, PlayerBoxCollider.bounds.center.y, transform.position.z);
			}
			// The height is set before the offset, so the offset uses the new height: 3.8 gives
			// 1.9.
			PlayerBoxCollider.size = new Vector2(PlayerBoxCollider.size.x, 3.8f);
			PlayerBoxCollider.offset = new Vector2(PlayerBoxCollider.offset.x, PlayerBoxCollider.size.y / 2f);
		}
		else
		{
			animator.SetFloat("ShootStart", 0f);

			// A level shot holds the hand straight out: +90 facing right, -90 facing left.
			additionalAngle = IsFacingRight ? 90 : -90;

			HandSprite.SetActive(true);
			GoTween tween = Go.to(HandSprite.transform, 0.25f, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0, 0, additionalAngle)), false));
			tween.setOnCompleteHandler((e) =>
			{
				//self gun effect show
				effectsManager.ShowEffect(EffectType.kGun, true);
				if (IsFacingRight)
				{
					effectsManager.GunEffect.transform.localScale = new Vector3(Mathf.Abs(effectsManager.GunEffect.transform.localScale.x), effectsManager.GunEffect.transform.localScale.y, effectsManager.GunEffect.transform.localScale.z);
				}
				else
				{
					effectsManager.GunEffect.transform.localScale = new Vector3(-Mathf.Abs(effectsManager.GunEffect.transform.localScale.x), effectsManager.GunEffect.transform.localScale.y, effectsManager.GunEffect.transform.localScale.z);
				}

				tween.destroy();
			});
		}
	}

	void SetGunShootDirectionForMidAirPause(Vector3 endPos)
	{
		Vector3 currentPos = PlayerCollider.bounds.center;
		Vector3 targetPos = endPos;
		float Angle = targetPos.y - currentPos.y;
		gunPosition = new Vector3(IsFacingRight ? PlayerBoxCollider.bounds.max.x : PlayerBoxCollider.bounds.min.x, PlayerBoxCollider.bounds.max.y, transform.position.z);
		animator.SetTrigger("MidAirPistolShoot");
		if (Mathf.Abs(Angle) > 4f)
		{
			if (Angle < 0f)
			{
				animator.SetFloat("MidAirShoot", -1f);
			}
			else
			{
				animator.SetFloat("MidAirShoot", 1f);
			}
		}
		else
		{
			animator.SetFloat("MidAirShoot", 0f);
		}
	}

	void SetUmbrellaGunShootDirectionForMidAirPause(Vector3 endPos)
	{
		Vector3 currentPos = PlayerCollider.bounds.center;
		Vector3 targetPos = endPos;
		float Angle = targetPos.y - currentPos.y;
		gunPosition = new Vector3(IsFacingRight ? PlayerBoxCollider.bounds.max.x : PlayerBoxCollider.bounds.min.x, PlayerBoxCollider.bounds.max.y, transform.position.z);
		animator.SetTrigger("MidAirUmbrellaStart");
		if (Mathf.Abs(Angle) > 4f)
		{
			if (Angle < 0f)
			{
				animator.SetFloat("MidAirUmbrellaShoot", -1f);
			}
			else
			{
				animator.SetFloat("MidAirUmbrellaShoot", 1f);
			}
		}
		else
		{
			animator.SetFloat("MidAirUmbrellaShoot", 0f);
		}
	}


	void SetUmbrellaShootDirection(GameObject endPos, bool isEnemy)
	{
		if (IsFacingRight)
		{
			effectsManager.GunEffect.transform.localScale = new Vector3(Mathf.Abs(effectsManager.GunEffect.transform.localScale.x), effectsManager.GunEffect.transform.localScale.y, effectsManager.GunEffect.transform.localScale.z);
		}
		else
		{
			effectsManager.GunEffect.transform.localScale = new Vector3(-Mathf.Abs(effectsManager.GunEffect.transform.localScale.x), effectsManager.GunEffect.transform.localScale.y, effectsManager.GunEffect.transform.localScale.z);
		}

		Vector3 currentPos = transform.position;
		Vector3 targetPos = endPos.transform.position;
		float Angle = targetPos.y - currentPos.y;
		animator.SetTrigger("UmbrellaShoot");

		if (Mathf.Abs(Angle) > 2f)
		{
			if (Angle < 0f)
			{
				animator.SetFloat("UmbrellaShootStart", -1f);
			}
			else
			{
				animator.SetFloat("UmbrellaShootStart", 1f);
			}
		}
		else
		{
			animator.SetFloat("UmbrellaShootStart", 0f);
		}

		// The umbrella muzzle is always 6 units ahead at the box's centre height, whatever the
		// target height.
		Vector3 startPos = transform.position + new Vector3(IsFacingRight ? 6f : -6f, 0f, 0f);
		gunPosition = new Vector3(startPos.x, PlayerBoxCollider.bounds.center.y, transform.position.z);
	}

	bool CanSeeEnemy(EnemyPatrol enemy)
	{
		// Line of sight runs centre to centre and only Ground blocks it. A dead enemy stays
		// visible only until its rewards are collected; after that the result is false.
		if (!enemy.isEnemyDied)
		{
			Vector2 startPos = (Vector2)new Vector3(PlayerBoxCollider.bounds.center.x, PlayerBoxCollider.bounds.center.y, transform.position.z);
			Vector2 endPos = (Vector2)new Vector3(enemy.boxCollider.bounds.center.x, enemy.boxCollider.bounds.center.y, enemy.transform.position.z);

			if (!Physics2D.Linecast(startPos, endPos, 1 << LayerMask.NameToLayer("Ground")))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else if(!enemy.rewardsCollected) {
			Vector2 startPos = (Vector2)new Vector3(PlayerBoxCollider.bounds.center.x, PlayerBoxCollider.bounds.center.y, transform.position.z);
			Vector2 endPos = (Vector2)new Vector3(enemy.boxCollider.bounds.center.x, enemy.boxCollider.bounds.center.y, enemy.transform.position.z);

			if (!Physics2D.Linecast(startPos, endPos, 1 << LayerMask.NameToLayer("Ground")))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	bool CanSeeSentryGun(GameObject sentryGun)
	{
		// Measured from the top centre of the player's box to the top centre of the sentry's box.
		Vector2 startPos = (Vector2)new Vector3(PlayerBoxCollider.bounds.center.x, PlayerBoxCollider.bounds.max.y, transform.position.z);
		Vector2 endPos = (Vector2)new Vector3(sentryGun.GetComponent<BoxCollider2D>().bounds.center.x, sentryGun.GetComponent<BoxCollider2D>().bounds.max.y, sentryGun.transform.position.z);

		if (!Physics2D.Linecast(startPos, endPos, 1 << LayerMask.NameToLayer("Ground")))
		{
			return true;
		}
		else
		{
			return false;
		}
	}



	public bool CanShootCamera(GameObject cameraSizeCol)
	{
		// Fails first when the selected weapon has no ammo, then tests line of sight from the
		// player's top centre to the centre of the camera's collider.
		if (!CheckForAvailableAmmo(false, selectedWeapon))
		{
			return false;
		}
		Vector2 startPos = (Vector2)new Vector3(PlayerBoxCollider.bounds.center.x, PlayerBoxCollider.bounds.max.y, transform.position.z);
		Vector2 endPos = (Vector2)new Vector3(cameraSizeCol.GetComponent<BoxCollider2D>().bounds.center.x, cameraSizeCol.GetComponent<BoxCollider2D>().bounds.center.y, cameraSizeCol.transform.position.z);

		if (!Physics2D.Linecast(startPos, endPos, 1 << LayerMask.NameToLayer("Ground")))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	//Cufflink Mine
	bool CanPlaceCufflinkMine(Vector3 endPosition)
	{
		Vector3 textureScale = new Vector3(PlayerBoxCollider.bounds.center.x, PlayerBoxCollider.bounds.center.y, transform.position.z);
		Vector3 direction = (endPosition - (textureScale));
		// When the height gap is over 1, a raycast is used and a Ground hit on a Staircase does
		// not block. Level placements use a plain linecast, where any Ground collider blocks.
		if (Mathf.Abs(endPosition.y - textureScale.y) > 1)
		{
			RaycastHit2D hit = Physics2D.Raycast(textureScale, direction, direction.magnitude, 1 << LayerMask.NameToLayer("Ground"));
			if (hit != false && hit.collider != null && hit.collider.gameObject.GetComponent<Staircase>() != null)
			{
				return true;
			}
			else if (hit == false || hit.collider == null)
			{
				return true;
			}
			return false;
		}
		else
		{
			return !Physics2D.Linecast(textureScale, endPosition, 1 << LayerMask.NameToLayer("Ground"));
		}
	}


	//To check an enemy is in between player position and targeted enemy position
	GameObject CheckEnemyIsInBetweenPath(Vector3 endPosition)
	{
		Vector3 textureScale = new Vector3(PlayerBoxCollider.bounds.center.x, PlayerBoxCollider.bounds.center.y, transform.position.z);
		Vector3 direction = (endPosition - (textureScale));
		// Returns the parent of the first EnemyTouch collider on the way to the target, so each
		// such collider needs a parent; returns null when none is hit.
		RaycastHit2D hit = Physics2D.Raycast(textureScale, direction, direction.magnitude, 1 << LayerMask.NameToLayer("EnemyTouch"));
		if (hit != false && hit.collider != null)
		{
			return hit.collider.gameObject.transform.parent.gameObject;
		}
		else
		{
			return null;
		}
	}

	public bool IsValidMove()
	{
		return isValidMove;
	}
}
