/*
 * Decides when a patrolling enemy can notice or target the player, and shows or hides this enemy's
 * attack buttons (shoot, lasso, poison dart, knife, shoe knife, hand action) and the mode progress
 * bar above it. Detection combines a facing test, player state flags and distance, and the alert
 * entry points move the enemy to ForceAlert or Alert unless a replay is playing.
 * CheckAndEnablePlayerSelectedWeapon is the central button pass, run in stages that can override
 * one another, and removing a bar schedules that pass 0.2 s later. Click handlers return early
 * while the player is busy, then hide their button and pass the attack to the player controller.
 * Room checks cast a ray to the left to find the room collider the enemy stands in.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class EnemyPatrol : MonoBehaviour
{
	/// <summary>
	/// Charlie enemies skip the facing test and detect in either direction; all other types also
	/// need the player in front. The sign of (player.x - enemy.x) * scale.x decides this: player at
	/// 10, enemy at 4, scale.x -1 gives -6, so sign -1 and no detection. Unity's Mathf.Sign returns
	/// 1 for 0, so equal x counts as in front.
	/// </summary>
	private bool CanDetectPlayer()
	{
		if (this.propertiesComponent.currentEnemyType == EnemyType.kCharlie)
		{
			return !this.shooting && this.player.IsActive && (this.player.CanPlayerTargeted() || this.player.IsInLadder) && !this.player.IsPlayerHidden && this.player.IsPlayerAccessible && this.isPlayerVisible;
		}
		return Mathf.Sign((this.player.transform.position.x - base.transform.position.x) * base.transform.localScale.x) > 0f && !this.shooting && this.player.IsActive && (this.player.CanPlayerTargeted() || this.player.IsInLadder) && !this.player.IsPlayerHidden && this.player.IsPlayerAccessible && this.isPlayerVisible;
	}

	/// <summary>
	/// Second stage after detection: it needs playerDetected already set, ignores facing and
	/// accessibility, and adds a distance limit of SECONDARY_SCOPE_RANGE.
	/// </summary>
	private bool CanTargetPlayer()
	{
		return !this.shooting && this.playerDetected && (this.player.CanPlayerTargeted() || this.player.IsInLadder) && this.player.IsActive && this.isPlayerVisible && !this.player.IsPlayerHidden && Vector3.Distance(this.player.transform.position, base.transform.position) < Constants.SECONDARY_SCOPE_RANGE;
	}

	/// <summary>
	/// Same facing test as CanDetectPlayer, on its own: true when the player is on the side the
	/// enemy's x scale points to.
	/// </summary>
	private bool CheckPlayerAndEnemyAreInSameDirection()
	{
		return Mathf.Sign((this.player.transform.position.x - base.transform.position.x) * base.transform.localScale.x) > 0f;
	}

	/// <summary>
	/// Any existing bar is removed first, so the field holds at most one bar. The prefab is loaded
	/// from Resources on each call, and time becomes the indicator's totalTime.
	/// </summary>
	private void CreateProgressBar(float time)
	{
		if (this.progressBar != null)
		{
			this.RemoveProgressBar();
		}
		this.progressBar = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/ModeIndicator")) as GameObject);
		this.progressBar.transform.SetParent(base.gameObject.transform, false);
		this.progressBar.GetComponent<EnemyModeIndicator>().totalTime = time;
		// A negative x scale means the enemy is mirrored; the bar's yaw is set to 180 so it does
		// not show mirrored with its parent, and the same flag tells the indicator which way to
		// lay out.
		bool right = false;
		this.progressBar.transform.eulerAngles = new Vector3(this.progressBar.transform.rotation.x, 0f, this.progressBar.transform.rotation.z);
		if (base.transform.localScale.x < 0f)
		{
			right = true;
			this.progressBar.transform.eulerAngles = new Vector3(this.progressBar.transform.rotation.x, 180f, this.progressBar.transform.rotation.z);
		}
		// Alert and SearchAware map to alert mode, Aware to aware mode, and Search or ForceMove to
		// search mode; any other state gets no mode reset.
		EnemyState enemyState = this.currentState;
		if (enemyState != EnemyState.Alert && enemyState != EnemyState.SearchAware)
		{
			if (enemyState != EnemyState.Aware)
			{
				if (enemyState == EnemyState.Search || enemyState == EnemyState.ForceMove)
				{
					this.progressBar.GetComponent<EnemyModeIndicator>().ResetToSearchMode(right);
				}
			}
			else
			{
				this.progressBar.GetComponent<EnemyModeIndicator>().ResetToAwareMode(right);
			}
		}
		else
		{
			this.progressBar.GetComponent<EnemyModeIndicator>().ResetToAlertMode(right);
		}
		// The bar sits at the height of the shoot button's parent; during replay a fixed height of
		// 6 is used.
		this.progressBar.transform.localPosition = new Vector3(0f, this.shootButton.gameObject.transform.parent.localPosition.y, 0f);
		if (GameManager.Instance.replayManager.playReplay)
		{
			this.progressBar.transform.localPosition = new Vector3(0f, 6f, 0f);
		}
		this.progressBar.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		// Called with null, the same call the button pass makes when no button should stay; the
		// button pass also shows nothing while a mode indicator child exists.
		this.DisableStatusForButtons(null);
	}

	private void RemoveProgressBar()
	{
		// The indicator is found among the children rather than through the field, so a bar is
		// removed even when the field no longer points to it.
		if (base.GetComponentInChildren<EnemyModeIndicator>() != null)
		{
			GameObject indicator = base.GetComponentInChildren<EnemyModeIndicator>().gameObject;
			indicator.GetComponent<EnemyModeIndicator>().ResetAllModes();
			// Destroy takes effect at the end of the frame, so the indicator would still be found
			// this frame; the 0.2 s delayed button pass runs once it is gone and can then show
			// buttons.
			UnityEngine.Object.Destroy(indicator);
		}
		this.progressBar = null;
		base.Invoke("CheckAndEnablePlayerSelectedWeapon", 0.2f);
	}

	/// <summary>
	/// Re-applies the bar's yaw from the current facing, 0 for a positive x scale and 180
	/// otherwise, for enemies that turn while searching.
	/// </summary>
	private void CheckAndUpdateEnemyProgressBarDirectionInSearchState()
	{
		if (base.GetComponentInChildren<EnemyModeIndicator>() != null)
		{
			GameObject indicator = base.GetComponentInChildren<EnemyModeIndicator>().gameObject;
			if (base.transform.localScale.x > 0f)
			{
				indicator.transform.eulerAngles = new Vector3(indicator.transform.rotation.x, 0f, indicator.transform.rotation.z);
			}
			else
			{
				indicator.transform.eulerAngles = new Vector3(indicator.transform.rotation.x, 180f, indicator.transform.rotation.z);
			}
		}
	}

	/// <summary>
	/// Speed takes the sign of the facing: walkSpeed 3 with scale.x -1 gives -3.
	/// </summary>
	private void UpdateTargetSpeed()
	{
		if (base.transform.localScale.x > 0f)
		{
			this.speed = this.propertiesComponent.walkSpeed;
		}
		else
		{
			this.speed = -this.propertiesComponent.walkSpeed;
		}
	}

	/// <summary>
	/// The flag is only rewritten while the player is hidden, visible and has a hider reporting the
	/// same side; otherwise it keeps its last value. Hidden on the left side means crossed when
	/// enemy x &lt; player x: player at 10, enemy at 8 sets true. Hidden on the right side needs
	/// enemy x &gt; player x; anything else sets false.
	/// </summary>
	private void UpdateEnemyCrossedPlayerFlag()
	{
		if (this.player.IsPlayerHidden && this.isPlayerVisible && this.player.playerHiderInstance != null && this.player.playerHiderInstance.CheckPlayerAndEnemyAreInSameSideForHider())
		{
			if (this.player.playerHiderInstance.isPlayerHiddenLeftSide)
			{
				if (base.transform.position.x < this.player.transform.position.x)
				{
					this.enemyCrossedPlayer = true;
					return;
				}
			}
			if (!this.player.playerHiderInstance.isPlayerHiddenLeftSide)
			{
				if (base.transform.position.x > this.player.transform.position.x)
				{
					this.enemyCrossedPlayer = true;
					return;
				}
			}
			this.enemyCrossedPlayer = false;
		}
	}

	private bool CanEnemyTargetPlayerInHidingState()
	{
		// Refreshes enemyCrossedPlayer before it is read in the condition below.
		this.UpdateEnemyCrossedPlayerFlag();
		if (this.player.IsPlayerHidden && this.enemyCrossedPlayer && this.player.playerHiderInstance != null && this.player.playerHiderInstance.CheckPlayerAndEnemyAreInSameSideForHider() && this.CheckPlayerAndEnemyAreInSameDirection() && Vector3.Distance(this.player.transform.position, base.transform.position) < Constants.SECONDARY_SCOPE_RANGE)
		{
			// The hider is used here before the reference is cleared; once it is null, later calls
			// return false until a new hider is assigned.
			this.player.playerHiderInstance.HandleButtonClick(base.gameObject);
			this.player.playerHiderInstance.eventSource.triggerIcon.UpdateActivatedSprite(false);
			this.enemyCrossedPlayer = false;
			this.player.playerHiderInstance = null;
			return true;
		}
		return false;
	}

	public void AlertCurrentEnemy()
	{
		// Replays never change enemy state through these alert entry points.
		if (!GameManager.Instance.replayManager.playReplay)
		{
			// An undetected enemy that is standing and not heading to a cufflink mine goes to
			// ForceAlert. An already detected enemy clears the player's stab flag when it is the
			// pending stab target, then goes to Alert. A fallen enemy, or an undetected one
			// heading to a mine, is left alone.
			if (!this.playerDetected && !this.IsEnemyFallDown && !this.isMovingTowardscufflinkMine)
			{
				this.currentState = EnemyState.ForceAlert;
				this.MoveEnemyToForceAlertSuspiciousMode(true);
			}
			else if (this.playerDetected)
			{
				if (this.player.isEnemyStabbed && this.player.enemyToBeStabbed == this)
				{
					this.player.isEnemyStabbed = false;
				}
				this.SetEnemyState(EnemyState.Alert);
			}
		}
	}

	public void AlertPlayer(bool soundAlert = true)
	{
		if (!GameManager.Instance.replayManager.playReplay)
		{
			if (!this.playerDetected && !this.IsEnemyFallDown && !this.isMovingTowardscufflinkMine)
			{
				// An enemy already in ForceAlert, but not in force-suspicious mode, is not entered
				// again: all of its timers are dropped and it jumps to its end position. Any other
				// state enters ForceAlert.
				if (this.currentState == EnemyState.ForceAlert)
				{
					if (!this.inForceSusipiciousMode)
					{
						this.timeManager.RemoveAllTimers(base.gameObject);
						this.UpdateEnemyPositionToEnd();
					}
				}
				else
				{
					this.SetEnemyState(EnemyState.ForceAlert);
				}
			}
			// Recorded on every non-replay call, even when the state does not change.
			this.alertedFromSound = soundAlert;
		}
	}

	/// <summary>
	/// Works like AlertPlayer, except that an enemy not yet in ForceAlert that sees the player in
	/// its primary scope targets the player at once instead of entering ForceAlert.
	/// </summary>
	public void AlertEnemyByCamera(bool soundAlert = true)
	{
		if (!GameManager.Instance.replayManager.playReplay)
		{
			if (!this.playerDetected && !this.IsEnemyFallDown && !this.isMovingTowardscufflinkMine)
			{
				if (this.currentState == EnemyState.ForceAlert)
				{
					if (!this.inForceSusipiciousMode)
					{
						this.timeManager.RemoveAllTimers(base.gameObject);
						this.UpdateEnemyPositionToEnd();
					}
				}
				else if (this.CanSeePlayerInPrimaryScope())
				{
					this.TargetHeroCharcter();
				}
				else
				{
					this.SetEnemyState(EnemyState.ForceAlert);
				}
			}
			this.alertedFromSound = soundAlert;
		}
	}

	public void CheckAndEnablePlayerSelectedWeapon()
	{
		// Nothing is shown until the CombatTutorial1 step is done, nor during replay or while the
		// enemy is collapsed. The passes below then run in order: ranged, cufflink, near, cling,
		// jump and blocked sight. Later passes can undo buttons set by earlier ones.
		if (!LevelManager.Instance.tutorialController.IsTutorialStepCompleted("CombatTutorial1"))
		{
			return;
		}
		if (GameManager.Instance.replayManager.playReplay || this.isCollapsed)
		{
			return;
		}
		Vector3 enemyTop = new Vector3(this.boxCollider.bounds.center.x, this.boxCollider.bounds.center.y + this.boxCollider.size.y / 2f, base.transform.position.z);
		// Starts as !canSeePlayer; the cling pass may replace it with a ground raycast result, and
		// the final pass uses whatever value it then holds.
		bool enemyObstructingLineOfSight = !this.canSeePlayer;
		// Distance in the XY plane only, so depth in z does not count.
		float playerDistance = Vector2.Distance(new Vector2(this.player.transform.position.x, this.player.transform.position.y), new Vector2(base.transform.position.x, base.transform.position.y));
		// Ranged window: the player must be strictly beyond MeleeAttackRange and inside
		// tertiaryScope, so with 3 and 20 any distance from 3 to 20, ends excluded. There must
		// also be no mode bar and no visible stab button, and the player must not be on a ladder,
		// in a lasso, clinging, fallen or hidden.
		if (!this.isEnemyDied && !enemyObstructingLineOfSight && this.player.IsActive && base.GetComponentInChildren<EnemyModeIndicator>() == null && !this.player.IsInLadder && !this.player.InLassoAttack && (this.stabButton == null || (this.stabButton != null && !this.stabButton.gameObject.activeInHierarchy)) && playerDistance > this.player.MeleeAttackRange && playerDistance < this.propertiesComponent.tertiaryScope && !this.player.InClingEffect && !this.enemyFallDown && !this.player.IsPlayerFallDown && !this.player.IsPlayerHidden)
		{
			// All three gun types share the shoot button, and its sprite is reset to not
			// activated. Lasso and poison dart need their button to exist and no sight through
			// glass; poison dart is never offered against robot dogs.
			if (this.player.weaponType == WeaponType.Gun || this.player.weaponType == WeaponType.UmbrellaGun || this.player.weaponType == WeaponType.AutomaticRiffle)
			{
				if (!this.shootButton.gameObject.activeInHierarchy)
				{
					this.SetVisibilityStatusForShootButton(true);
					this.DisableStatusForButtons(this.shootButton);
					this.shootButton.gameObject.GetComponent<Clickable>().UpdateActivatedSprite(false);
				}
			}
			else if (this.player.weaponType == WeaponType.Lasso)
			{
				if (this.lassoButton != null && !this.lassoButton.gameObject.activeInHierarchy && !this.canSeePlayerFromGlass)
				{
					this.SetVisibilityStatusForLassoButton(true);
					this.DisableStatusForButtons(this.lassoButton);
				}
			}
			else if (this.player.weaponType == WeaponType.PoisonDart)
			{
				if (this.poisonDartButton != null && !this.poisonDartButton.gameObject.activeInHierarchy && !this.canSeePlayerFromGlass && this.propertiesComponent.currentEnemyType != EnemyType.kRobotDogs)
				{
					this.SetVisibilityStatusForPoisonDartButton(true);
					this.DisableStatusForButtons(this.poisonDartButton);
				}
			}
			else if (this.player.weaponType != WeaponType.Knife)
			{
				if (this.player.weaponType == WeaponType.ShoeKnife && this.propertiesComponent.currentEnemyType != EnemyType.kRobotDogs)
				{
					this.DisableStatusForButtons(null);
				}
			}
			else if (this.propertiesComponent.currentEnemyType != EnemyType.kRobotDogs)
			{
				this.DisableStatusForButtons(null);
			}
		}
		// A cufflink mine beyond melee range, with no glass sight, gets the same call the enable
		// helpers make with the button they are about to show, here the stab button.
		if (this.player.weaponType == WeaponType.CufflinkMine && playerDistance > this.player.MeleeAttackRange && !this.canSeePlayerFromGlass)
		{
			this.DisableStatusForButtons(this.stabButton);
		}
		// Near pass: runs only while the enemy is shooting, or while the player is hidden holding
		// anything but the shoe knife.
		if (!this.isEnemyDied && !enemyObstructingLineOfSight && base.GetComponentInChildren<EnemyModeIndicator>() == null && !this.canSeePlayerFromGlass && !this.player.InClingEffect && !this.enemyFallDown && !this.player.InLassoAttack && !this.player.IsPlayerFallDown && !this.player.IsInLadder && (this.stabButton == null || (this.stabButton != null && !this.stabButton.gameObject.activeInHierarchy)) && (this.shooting || (this.player.IsPlayerHidden && this.player.weaponType != WeaponType.ShoeKnife)))
		{
			// Within melee range, near weapons appear when the game is paused or the vertical gap
			// is under 1 unit; a gap of 0.5 shows them, a gap of 2 clears the buttons.
			if (playerDistance < this.player.MeleeAttackRange)
			{
				if (this.player.isPaused)
				{
					this.ShowNearAttackWeapons(false);
				}
				else if (Mathf.Abs(this.player.transform.position.y - base.transform.position.y) < 1f)
				{
					this.ShowNearAttackWeapons(false);
				}
				else
				{
					this.DisableStatusForButtons(null);
				}
			}
			else if (!this.player.IsPlayerHidden)
			{
				if (this.player.weaponType == WeaponType.Gun || this.player.weaponType == WeaponType.UmbrellaGun || this.player.weaponType == WeaponType.AutomaticRiffle)
				{
					if (!this.shootButton.gameObject.activeInHierarchy)
					{
						this.SetVisibilityStatusForShootButton(true);
						this.shootButton.gameObject.GetComponent<Clickable>().UpdateActivatedSprite(false);
						this.DisableStatusForButtons(this.shootButton);
					}
				}
				else if (this.shootButton.gameObject.activeInHierarchy)
				{
					this.SetVisibilityStatusForShootButton(false);
				}
			}
			else
			{
				this.DisableStatusForButtons(null);
			}
		}
		// Top centre of the player's box, at the player's z, is the target of the ground check
		// below.
		Vector3 playerTop = new Vector3(this.player.PlayerBoxCollider.bounds.center.x, this.player.PlayerBoxCollider.bounds.max.y, this.player.transform.position.z);
		// Cling pass: only while the player is clinging, the enemy has not detected them and there
		// is no glass sight.
		if (this.player.InClingEffect && !this.canSeePlayerFromGlass && !this.playerDetected)
		{
			// Ground between the enemy's top and the player's top now decides whether sight is
			// blocked, in place of canSeePlayer.
			enemyObstructingLineOfSight = this.CheckForGroundOrBalconyLayer(enemyTop, playerTop, LayerMask.NameToLayer("Ground"));
			if (!this.isEnemyDied && !enemyObstructingLineOfSight && base.GetComponentInChildren<EnemyModeIndicator>() == null && Vector3.Distance(this.player.transform.position, base.transform.position) < 32f && !this.enemyFallDown)
			{
				// Positions are cast to int, which truncates toward zero, so -0.7 becomes 0 before
				// the comparisons.
				int enemyXPos = (int)base.transform.position.x;
				// Enemy above the clinging player: facing right needs enemy x ≤ left patrol end +
				// 6, facing left needs x ≥ right patrol end - 6. With a left end of 10, x up to 16
				// qualifies. True is passed, so the hand action is not offered.
				if (base.transform.position.y > this.player.transform.position.y)
				{
					if (this.player.IsFacingRight)
					{
						int leftEndXPos = (int)this.leftPatrolEndPosition.x;
						if (enemyXPos <= leftEndXPos + 6)
						{
							this.ShowNearAttackWeapons(true);
						}
					}
					else
					{
						int rightEndXPos = (int)this.rightPatrolEndPosition.x;
						if (enemyXPos >= rightEndXPos - 6)
						{
							this.ShowNearAttackWeapons(true);
						}
					}
				}
				else
				{
					// Enemy not above: it must be within 5 of the player's x, so a player at 20
					// gives 15 to 25 inclusive.
					int playerXPos = (int)this.player.transform.position.x;
					int minEnemyXPos = playerXPos - 5;
					int maxEnemyXPos = playerXPos + 5;
					if (enemyXPos >= minEnemyXPos && enemyXPos <= maxEnemyXPos)
					{
						this.ShowNearAttackWeapons(true);
					}
				}
			}
			// Beyond 32 units all buttons are cleared, whatever the sight check returned.
			if (Vector3.Distance(this.player.transform.position, base.transform.position) > 32f)
			{
				this.DisableStatusForButtons(null);
			}
			// The same windows, tested the other way round and without the sight or distance
			// checks, hide the knife and shoe knife buttons once the enemy leaves them.
			int enemyXPos2 = (int)base.transform.position.x;
			if (base.transform.position.y > this.player.transform.position.y)
			{
				if (this.player.IsFacingRight)
				{
					int leftEndXPos = (int)this.leftPatrolEndPosition.x;
					if (enemyXPos2 > leftEndXPos + 6)
					{
						this.SetVisibilityStatusForShoeKnifeButton(false);
						this.SetVisibilityStatusForKnifeButton(false);
					}
				}
				else
				{
					int rightEndXPos = (int)this.rightPatrolEndPosition.x;
					if (enemyXPos2 < rightEndXPos - 6)
					{
						this.SetVisibilityStatusForShoeKnifeButton(false);
						this.SetVisibilityStatusForKnifeButton(false);
					}
				}
			}
			else
			{
				int playerXPos = (int)this.player.transform.position.x;
				int minEnemyXPos = playerXPos - 5;
				int maxEnemyXPos = playerXPos + 5;
				if (enemyXPos2 < minEnemyXPos || enemyXPos2 > maxEnemyXPos)
				{
					this.SetVisibilityStatusForShoeKnifeButton(false);
					this.SetVisibilityStatusForKnifeButton(false);
				}
			}
		}
		// A jump clears buttons the same way as the cufflink case, except when the player has just
		// kicked this enemy.
		if (this.player.IsJumping && !this.player.playerKickedEnemy)
		{
			this.DisableStatusForButtons(this.stabButton);
		}
		// Last step: blocked sight or an inactive player hides the ranged buttons, overriding any
		// earlier pass in this call.
		if (enemyObstructingLineOfSight || !this.player.IsActive)
		{
			if (this.shootButton.gameObject.activeInHierarchy)
			{
				this.SetVisibilityStatusForShootButton(false);
			}
			if (this.lassoButton != null && this.lassoButton.gameObject.activeInHierarchy)
			{
				this.SetVisibilityStatusForLassoButton(false);
			}
			if (this.poisonDartButton != null && this.poisonDartButton.gameObject.activeInHierarchy)
			{
				this.SetVisibilityStatusForPoisonDartButton(false);
			}
		}
	}

	/// <summary>
	/// Each branch chooses between the hand-action button and its own stab button, by a different
	/// CanShowHandAction key. Once the hand action is allowed, it only appears when the game is not
	/// paused, the enemy is not above, the player is not hidden and the button is not already on;
	/// otherwise nothing is shown and the stab button is not used as a fallback. Showing it during
	/// sneak walking also pauses timeManager.
	/// </summary>
	private void ShowNearAttackWeapons(bool enemyAbovePlayer = false)
	{
		if (this.player.weaponType == WeaponType.ShoeKnife)
		{
			if (this.player.CanShowHandAction("o61"))
			{
				if (!this.player.isPaused && !enemyAbovePlayer && !this.player.IsPlayerHidden && !this.handActionButton.gameObject.activeInHierarchy)
				{
					this.EnableOrDisableHandActionButton(true);
					if (this.player.isSneakWalking)
					{
						this.timeManager.Pause();
					}
				}
			}
			else
			{
				this.EnableOrDisableShoeKnifeButton(true);
			}
		}
		else if (this.player.CanShowHandAction("o59"))
		{
			if (!this.player.isPaused && !enemyAbovePlayer && !this.player.IsPlayerHidden && !this.handActionButton.gameObject.activeInHierarchy)
			{
				this.EnableOrDisableHandActionButton(true);
				if (this.player.isSneakWalking)
				{
					this.timeManager.Pause();
				}
			}
		}
		else
		{
			this.EnableOrDisableKnifeButton(true);
		}
	}

	/// <summary>
	/// Each enable helper first calls DisableStatusForButtons with its own button, then sets that
	/// button's visibility, so the requested state is applied last.
	/// </summary>
	private void EnableOrDisableKnifeButton(bool status)
	{
		this.DisableStatusForButtons(this.knifeButton);
		this.SetVisibilityStatusForKnifeButton(status);
	}

	private void EnableOrDisableShoeKnifeButton(bool status)
	{
		this.DisableStatusForButtons(this.shoeKnifeButton);
		this.SetVisibilityStatusForShoeKnifeButton(status);
	}

	private void EnableOrDisableHandActionButton(bool status)
	{
		this.DisableStatusForButtons(this.handActionButton);
		this.SetVisibilityStatusForHandActionButton(status);
	}

	/// <summary>
	/// Setting the flag recalculates speed from the current facing and keeps its sign; a speed of 0
	/// gives 1 because Mathf.Sign treats 0 as positive.
	/// </summary>
	public bool IsOnStairCases
	{
		get
		{
			return this.isOnStairCases;
		}
		set
		{
			this.isOnStairCases = value;
			this.UpdateTargetSpeed();
			// Staircase sets groundElevation for the walk direction on entry, which is kept here.
			this.stairEntryDirection = Mathf.Sign(this.speed);
		}
	}

	/// <summary>
	/// activeInHierarchy is false when any parent is inactive, so a button under a hidden parent
	/// counts as disabled.
	/// </summary>
	public bool isStabButtonEnabled()
	{
		return this.stabButton != null && this.stabButton.gameObject.activeInHierarchy;
	}

	private void ShowTutorial(string location, ViewType type)
	{
		// Shown only while the step is unfinished; CombatTutorial1 also fires an analytics event
		// first. The same step gates the button pass.
		if (!LevelManager.Instance.tutorialController.IsTutorialStepCompleted(location))
		{
			if (location == "CombatTutorial1")
			{
				AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_18", null);
			}
			LevelManager.Instance.tutorialController.ShowTutorialStep(location, type);
		}
	}

	public bool IsEnemyFallDown
	{
		get
		{
			return this.enemyFallDown;
		}
		set
		{
			this.enemyFallDown = value;
		}
	}

	/// <summary>
	/// Animator triggers stay set until a transition uses them, so clearing these stops a stale
	/// trigger from firing a later, unwanted transition. KnifeImpact is not in the list.
	/// </summary>
	private void ResetAnimationTriggers()
	{
		this.animator.ResetTrigger("FastWalk");
		this.animator.ResetTrigger("SuspiciousIdle");
		this.animator.ResetTrigger("Walk");
		this.animator.ResetTrigger("PatrolIdle");
		this.animator.ResetTrigger("IdleWithGun");
		this.animator.ResetTrigger("ShootNew");
		this.animator.ResetTrigger("StandBack");
		this.animator.ResetTrigger("FallDown");
		this.animator.ResetTrigger("Run");
		this.animator.ResetTrigger("Idle");
		this.animator.ResetTrigger("Bark");
	}

	private bool CheckPlayerAndEnemyAreInSameRoom()
	{
		// Same room means this enemy's room collider is set and is the same object the camera
		// currently follows.
		return this.roomSizeCollider != null && this.roomSizeCollider == LevelManager.Instance.cameraController.roomFollow;
	}

	public void EnemyHitByDoor()
	{
		// Enemies spawned walking are not knocked down by doors.
		if (this.spawnEnemyWalking)
		{
			return;
		}
		// isDoorHit is true only while FallDown and CheckAndDie run in this call.
		this.isDoorHit = true;
		this.FallDown(0);
		// Pushed 5 units opposite to its facing over 0.5 s: facing right moves x by -5. The tween
		// destroys itself when it finishes.
		GoTween tween = Go.to(base.transform, 0.5f, new GoTweenConfig().position(new Vector3(base.transform.position.x + ((!this.IsFacingRight) ? 5 : -5), base.transform.position.y, base.transform.position.z), false));
		tween.setOnCompleteHandler(delegate(AbstractGoTween e)
		{
			tween.destroy();
		});
		this.player.playerKickedEnemy = false;
		this.enemyFalldownTurns--;
		this.CheckAndDie("Die", false, 1, 0f);
		this.isDoorHit = false;
	}

	/// <summary>
	/// Unity calls this when no camera renders the enemy. The skeleton animator is turned off only
	/// for NormalWalk while the camera is in Gameplay state.
	/// </summary>
	private void OnBecameInvisible()
	{
		this.isVisible = false;
		if (LevelManager.Instance != null && LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.Gameplay && this.currentState == EnemyState.NormalWalk)
		{
			this.skeletonAnimator.enabled = false;
		}
	}

	private void OnBecameVisible()
	{
		this.isVisible = true;
		// Spawned enemies play the ForceAlert line on coming into view, but only when audio source
		// 8 is idle, no voice line is playing and the camera alert sound is allowed. The animator
		// is then re-enabled whatever turned it off.
		if ((this.isEnemySpawned || this.spawnEnemyWalking) && !AudioSources.Instance.audioSources[8].isPlaying && !this.enemyController.isVOPlaying && this.enemyController.canPlayCameraAlertSound)
		{
			this.enemyController.PlayDialogueForEnemyState(EnemyState.ForceAlert, this, true);
		}
		if (this.skeletonAnimator != null && !this.skeletonAnimator.enabled)
		{
			this.skeletonAnimator.enabled = true;
		}
	}

	public void OnClickedKnifeButton(GameObject obj)
	{
		// Busy or blocked player states return early; a jump blocks only while the game is not
		// paused.
		if (this.player.isDashing || this.player.InLassoAttack || this.player.InDogAttack || this.player.isInMeleeAttack || this.player.isPlayerHacking || !this.player.IsActive || (this.player.IsJumping && !this.player.isPaused) || this.player.IsInLadder || this.player.IsPlayerFallDown || this.player.isEnemyStabbed || LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode)
		{
			return;
		}
		this.SetVisibilityStatusForKnifeButton(false);
		// While clinging, the second argument is true when the enemy is above the player.
		// Otherwise the stab needs a horizontal gap under melee range; when it is larger, the
		// button is hidden and no attack happens.
		if (this.player.InClingEffect)
		{
			if (base.transform.position.y > this.player.transform.position.y)
			{
				LevelManager.Instance.playerController.StabEnemyWithKnife(this, true);
			}
			else
			{
				LevelManager.Instance.playerController.StabEnemyWithKnife(this, false);
			}
		}
		else if (Mathf.Abs(base.transform.position.x - this.player.transform.position.x) < this.player.MeleeAttackRange)
		{
			LevelManager.Instance.playerController.StabEnemyWithKnife(this, false);
		}
	}

	/// <summary>
	/// Same guards as the knife, but outside clinging it stabs without a range check.
	/// </summary>
	public void OnClickedShoeKnifeButton(GameObject obj)
	{
		if (this.player.isDashing || this.player.InLassoAttack || this.player.isInMeleeAttack || this.player.InDogAttack || this.player.isPlayerHacking || !this.player.IsActive || (this.player.IsJumping && !this.player.isPaused) || this.player.IsInLadder || this.player.IsPlayerFallDown || this.player.isEnemyStabbed || LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode)
		{
			return;
		}
		this.SetVisibilityStatusForShoeKnifeButton(false);
		if (this.player.InClingEffect)
		{
			if (base.transform.position.y > this.player.transform.position.y)
			{
				LevelManager.Instance.playerController.StabEnemyWithKnife(this, true);
			}
			else
			{
				LevelManager.Instance.playerController.StabEnemyWithKnife(this, false);
			}
		}
		else
		{
			LevelManager.Instance.playerController.StabEnemyWithKnife(this, false);
		}
	}

	public void OnClickedLassoButton(GameObject obj)
	{
		// Unlike the knife guards, these also need the player to be accessible and no sight
		// through glass.
		if (this.player.isDashing || !this.player.IsPlayerAccessible || this.player.isInMeleeAttack || this.player.InDogAttack || this.player.isPlayerHacking || !this.player.IsActive || (this.player.IsJumping && !this.player.isPaused) || this.player.IsInLadder || this.player.IsPlayerFallDown || this.player.isEnemyStabbed || LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode || this.player.InLassoAttack || this.canSeePlayerFromGlass)
		{
			return;
		}
		this.SetVisibilityStatusForLassoButton(false);
		LevelManager.Instance.playerController.StartLassoAttack(this);
	}

	public void OnClickedPoisonDart(GameObject obj)
	{
		if (this.canSeePlayerFromGlass || this.player.isDashing || this.player.InLassoAttack || this.player.InDogAttack || this.player.isInMeleeAttack || this.player.isPlayerHacking || !this.player.IsActive || (this.player.IsJumping && !this.player.isPaused) || this.player.IsInLadder || this.player.IsPlayerFallDown || this.player.isEnemyStabbed || LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode || this.player.InLassoAttack)
		{
			return;
		}
		this.SetVisibilityStatusForPoisonDartButton(false);
		LevelManager.Instance.playerController.ShootEnemy(this);
	}

	public void OnClickedHandActionButton(GameObject obj)
	{
		if (this.player.isDashing || this.player.InLassoAttack || this.player.isInMeleeAttack || this.player.InDogAttack || this.player.isPlayerHacking || !this.player.IsActive || (this.player.IsJumping && !this.player.isPaused) || this.player.IsInLadder || this.player.IsPlayerFallDown || this.player.isEnemyStabbed || LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode || this.player.InLassoAttack)
		{
			return;
		}
		this.SetVisibilityStatusForHandActionButton(false);
		// stabIndex is reset after use, so the next punch starts from index 0.
		LevelManager.Instance.playerController.StartPunchAttack(this, this.stabIndex);
		this.stabIndex = 0;
	}

	public void TriggerKnifeImpactAnimation()
	{
		// A shoe knife hit skips the impact animation and kicks right away.
		if (this.player.weaponType == WeaponType.ShoeKnife)
		{
			this.KickPlayer(true);
			return;
		}
		// The animator may have been disabled while off screen, so it is enabled before the
		// trigger; the blood effect is turned off again after 1 s by a coroutine.
		this.animator.enabled = true;
		this.MakeShootingFalse();
		this.DisableHandsWithDelay(false);
		this.animator.SetTrigger("KnifeImpact");
		this.effectsManager.ShowEffect(EffectType.kHitBlood, true);
		base.StartCoroutine(this.effectsManager.DisableEffects(1f));
	}

	public void CompletedKnifeImpact()
	{
		this.KickPlayer(true);
	}

	/// <summary>
	/// Delegates built from the same target and method compare equal, so these new instances match
	/// the registered callbacks. Only these seven are removed, unlike RemoveAllTimers(gameObject)
	/// used by the alerts.
	/// </summary>
	private void RemoveAllTimers()
	{
		this.timeManager.RemoveTimer(new OnCompletion(this.OnAwareStateCompletion));
		this.timeManager.RemoveTimer(new OnCompletion(this.MoveEnemyToAwareWalkMode));
		this.timeManager.RemoveTimer(new OnCompletion(this.MoveEnemyToAwareModeInSearchState));
		this.timeManager.RemoveTimer(new OnCompletion(this.ResumeEnemyFromSearchState));
		this.timeManager.RemoveTimer(new OnCompletion(this.ResumeWalkFromPatrolIdleInSearchState));
		this.timeManager.RemoveTimer(new OnCompletion(this.PauseEnemyOnSearchState));
		this.timeManager.RemoveTimer(new OnCompletion(this.ResumeWalkFromPatrolIdleState));
	}

	private bool IsEnemyAndPlayerAreInSameRoom()
	{
		// A ray from 0.4 above the enemy's origin, cast left without limit, is tested against the
		// Room and Ground layers. Only when the first hit is on the Room layer and is this enemy's
		// stored room collider is the result true, so ground hit first gives false. With
		// Physics2D.queriesStartInColliders at its default, a collider containing the origin
		// counts as hit.
		int roomLayer = LayerMask.NameToLayer("Room");
		int groundLayer = LayerMask.NameToLayer("Ground");
		LayerMask mask = 1 << roomLayer | 1 << groundLayer;
		Vector3 origin = new Vector3(base.transform.position.x, base.transform.position.y + 0.4f, base.transform.position.z);
		RaycastHit2D hit = Physics2D.Raycast(origin, Vector3.left, float.PositiveInfinity, mask);
		if (hit != false && hit.collider != null)
		{
			GameObject hitObject = hit.collider.gameObject;
			if (hitObject.layer == roomLayer && hitObject == this.roomSizeCollider.gameObject)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same ray as above. When targeted, whatever the ray hits becomes the room collider, Ground
	/// layer included, and the spawn flags are cleared. Otherwise only a hit on the stored room
	/// recalculates bounds, clears the spawn flags and resets playerDetected.
	/// </summary>
	public void CheckEnemyIsInPlayerRoom(bool playerTargeted = false)
	{
		int roomLayer = LayerMask.NameToLayer("Room");
		int groundLayer = LayerMask.NameToLayer("Ground");
		LayerMask mask = 1 << roomLayer | 1 << groundLayer;
		Vector3 origin = new Vector3(base.transform.position.x, base.transform.position.y + 0.4f, base.transform.position.z);
		RaycastHit2D hit = Physics2D.Raycast(origin, Vector3.left, float.PositiveInfinity, mask);
		if (hit != false && hit.collider != null)
		{
			GameObject hitObject = hit.collider.gameObject;
			if (playerTargeted)
			{
				this.CalculateBounds();
				this.isEnemySpawned = false;
				this.spawnEnemyWalking = false;
				this.roomSizeCollider = hitObject.GetComponent<BoxCollider2D>();
			}
			else if (hitObject.layer == roomLayer && hitObject == this.roomSizeCollider.gameObject)
			{
				this.CalculateBounds();
				this.isEnemySpawned = false;
				this.spawnEnemyWalking = false;
				this.playerDetected = false;
			}
		}
	}

	/// <summary>
	/// Runs the targeted room check one second later, by name through Invoke.
	/// </summary>
	public void CheckForBoundsWithDelay()
	{
		base.Invoke("CheckBounds", 1f);
	}

	private void CheckBounds()
	{
		this.CheckEnemyIsInPlayerRoom(true);
	}

	/// <summary>
	/// Only when no room is set yet: the camera's current room is adopted, then the untargeted
	/// check runs, which can reset detection.
	/// </summary>
	public void AssignRoomCollider()
	{
		if (this.roomSizeCollider == null)
		{
			this.roomSizeCollider = LevelManager.Instance.cameraController.roomFollow;
			this.CheckEnemyIsInPlayerRoom(false);
		}
	}
}
