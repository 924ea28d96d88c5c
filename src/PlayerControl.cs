/*
 * Sets up and drives part of the player character. Awake caches the Animator, Rigidbody2D and
 * capsule collider. Start, which needs the LevelManager and GameManager singletons to exist, then
 * reads health and armor values, builds the hidden knife and lasso objects and fills in the HUD.
 * OnEnable and OnDisable attach and detach the input handlers, and skip attaching while a replay
 * plays. Weapon selection copies ammo limits and counts from the data holder into the ammo fields
 * and refreshes the HUD, and the turn indicator is shown only in combat mode.
 */
using UnityEngine;
using System;

public partial class PlayerControl : MonoBehaviour
{
    #region EVENT DELEGATES
    public event Action OnJumpStart;
    public event Action OnJumpEnd;
    /// <summary>
    /// Being static, this event can be observed without a reference to any player instance.
    /// </summary>
    public static event Action OnDied;
    public event Action OnEnterCombatMode;
    public event Action OnExitCombatMode;
    public Callback callToSetJumpStateCompletion, placeMinePopup;
    #endregion

    #region HIDDEN_FIELDS
    public GameObject OutOfAmmo;
    public GameObject HandSprite;
    public GameObject TargetMissedTextPopUp;
    public GameObject TurnIndicator;
    public GameObject GunPointObject;
    public CapsuleCollider2D PlayerCollider;
    public BoxCollider2D PlayerBoxCollider;
    public BoxCollider2D PlayerObstacleCollider;
    public GameObject[] HealthPoints;
    public GameObject HealthPointsBg;
    public GameObject HealthProgressBar;
    public GameObject SoftGlow;
    public TextMesh HealthText;
    public WeaponsController weaponController;
    public EffectsManager effectsManager;

    [HideInInspector]
    public GameObject balconyObject;

    [HideInInspector]
    public GameObject CurrentLevelEnemy, TargtedEnemy;
    [HideInInspector]
    public PlayerHider playerHiderInstance;

    [HideInInspector]
    public Vector3 JumpStartPosition, playerPosInLadder = Vector3.zero, playerHidingPosition, hangOrClingPosition, gunPosition;
    [HideInInspector]
    public LadderStop currentLadderStop;
    [HideInInspector]
    public SecurityRoom currentHackingComputer;
    [HideInInspector]
    public int totalLives = 1500;
    public int keysCount, retinakeysCount, flashDrivesCount, docKeysCount;
    [HideInInspector]
    public int cinematicEffectIndex, weaponDamageCount, ammoLimit, availableAmmoCount, usedAmmoCount, armorPoints;
    [HideInInspector]
    public float playerZvalue, ladderZvalue, MeleeAttackRange = 30f, maxSpeed = 16f;
    public float characterWidth, characterHeight;
    [HideInInspector]
    public string shootObject;
    [HideInInspector]
    public bool playerInsiderElevator, jumpEnded, IsPlayerHidden, isPlayerDetectedAtleaseOnce, isAtDoor, isShooting, isDead, isSneakWalking,
                isPlayerTargeted,
                isInMeleeAttack,
                isDashing,
                isPaused,
                playerKickedEnemy,
                inRollState,
                isSentryGunTargeting,
                isEnemyStabbed,
                isPlayerHacking,
                InLassoAttack,
                isGoingUp,
                playerPunchedEnemy,
                playerCollectingSafe,
                playerMovingInLadder, isNearToExplosiveBarrel,
                movingInHide,
                InDogAttack, PausedByNarratveEnemy,
                canPlayerHide = true, IsPlayerAccessible = true, canTouchUIObject = true;

    [HideInInspector]
    public bool isActive = true;
    [HideInInspector]
    public bool CanShowDetectedText = true;

    [HideInInspector]
    public EnemyPatrol enemyToBeStabbed;
    [HideInInspector]
    public NarrativeEnemyBehaviour narrativeEnemyToBeStabbed;
    [HideInInspector]
    public EnemyPatrol enemyKicked;
    [HideInInspector]
    public GameObject doorInstance, elevatorCurrentInstance, elevatorNextInstance, ladderInstance, hiderInstance, securityRoomInstance, collectibleSafeInstance, nearExplosiveBarrel;

    public Vector2? pauseCamPosition;
    public Vector2 jumpFinalPosition = Vector2.zero;
    public Trajectory trajectory;
    public bool reviveAvailable;
    #endregion

    #region PRIVATE_FIELDS
    //Reference of knife weapon
    private GameObject knifeWeapon;
    private GameObject lassoThread;

    [SerializeField]
    private Vector2 movementDirection = Vector2.zero;
    private Vector2 maximumJumpVector, jumpStartPosition = Vector2.zero, pausedFinalPosition = Vector2.zero, stabEndDirection;
    private Vector2? jumpVector;
    private Vector3 velocity = Vector3.zero, lastPosition = Vector3.zero, climbUpPosition = Vector3.zero, hideAttackPosition = Vector3.zero,
                    hidePosition = Vector3.zero, hideEndPosition = Vector3.zero, healthBarPosition = Vector3.zero, cufflinkMinePosition, positionCufflinkGranade = Vector3.zero;
    /// <summary>
    /// Because this nullable starts as Vector3.zero rather than null, it already has a value before
    /// anything assigns it.
    /// </summary>
    private Vector3? pausedPosition = Vector3.zero;

    private Animator animator;
    private Rigidbody2D rigidBody;
    private TimeManager timeManager;
    private EnemyPatrol lassoAttackedEnemy;

    private bool jumpEndAnimationOnlyOnce, playerAttackAnimationOnlyOnce, enemyHitAnimationOnlyOnce,
                isGrounded = true, isInLadder, isJumping, isOnStaircases, canFlipInHang, inClingEffect, inCombatMode, playerInHideAttack,
                isCufflinkMinePlaced = true, hideAttackAnimationPlaying, isFallingFromMidAirShoot, isFallingFromMidAirAttack, isForceFullJump, isPlayersTurn,
                canFallFromBalcony, FallingFromHang, ClimbingUp, isClinging, isHanging, fallingFromAirAfterPause, fallingFromAir, fallDown,
                inBulletImpact, inIdleAttack, isGroundShoot, isMovingToPlaceMine, isInIdleState, isHackStarted, canDoJumpAttack, stepsSoundPlaying, hideEndTriggered;
    /// <summary>
    /// lifes holds the current health, starting equal to totalLives in Start.
    /// </summary>
    private int turns = 100, lifes, animatorloopCount, jumpAttackType;

    /// <summary>
    /// healthOffset is the health bar's x scale per point of health and is computed in Start.
    /// </summary>
    private float RollHeight = 45, jumpMagnitude, lassoState, groundElevation, currentSign = 1, healthOffset, armoryProgressOffset;

    private PlayerObsrtacleCollider obstactleColliderScript;

    private GoTween playerTween;
    private TouchState playerTouchState;
    private float previousSign;
    private float elapsedTime;
    private float moveTime;
    private Vector3? nextSlotPosition;
    private Vector3? startSlotPosition;
    private bool isValidMove;
    private float previousDashDist;

    /// <summary>
    /// Gets the magnitude of the player's velocity.
    /// </summary>
    public float PlayerVeloMagnitude { get { return rigidBody.velocity.magnitude; } }

    /// <summary>
    /// Gets the player's velocity.
    /// </summary>
    public Vector2 PlayerVelocity { get { return rigidBody.velocity; } }
    #endregion

    #region PUBLIC_STRING_VARIABLES
    /// <summary>
    /// The weapon selected selected-weapon-code
    /// </summary>
    public string selectedWeapon;
    /// <summary>
    /// The weapon used
    /// </summary>
    public string usedWeapon;

    /// <summary>
    /// weapon type
    /// </summary>
    public WeaponType weaponType;
    #endregion

    #region PUBLIC_VOID_FUNCTIONS

    /// <summary>
    /// Any PlayerCollider assigned in the inspector is replaced here by the CapsuleCollider2D on
    /// this object, and the Animator is taken from this object or its children.
    /// </summary>
    private void Awake() {
		animator = GetComponentInChildren<Animator>();
		rigidBody = GetComponent<Rigidbody2D>();
		lastPosition = transform.position;
		playerZvalue = gameObject.transform.localPosition.z;
		PlayerCollider = GetComponent<CapsuleCollider2D>();
	}

	void Start() {
		timeManager = LevelManager.Instance.timeManager;
		// During a replay, pause and resume are not hooked, so HandlePause and HandleResume do not
		// run.
		if(timeManager != null && !GameManager.Instance.replayManager.playReplay) {
			timeManager.OnPause += HandlePause;
			timeManager.OnResume += HandleResume;
		}
		// The first player to reach Start registers itself, and later instances leave the existing
		// reference in place.
		if(LevelManager.Instance.playerController == null) {
			LevelManager.Instance.playerController = GetComponent<PlayerControl>();
		}
		totalLives = GameManager.Instance.skDataHolder.masterValues.playerHealth;
		lifes = totalLives;
		trajectory = GetComponent<Trajectory>();
		healthBarPosition = HealthPointsBg.transform.localPosition;
		LevelManager.Instance.mainDriver.lives.UpdateLifes();

		// The knife is created from Resources once per player and stays inactive until it is used.
		knifeWeapon = Instantiate(Resources.Load("Prefabs/DevPrefabs/CMP_Knife")) as GameObject;
		knifeWeapon.SetActive (false);

		lassoThread = new GameObject ();
		Sprite s = Resources.Load<Sprite> ("Sprites/icons/Weapons/LassoThread");
		lassoThread.AddComponent<SpriteRenderer> ().sprite = s;
		// Scaling y to 0.08 flattens the lasso sprite into a thin line, which is hidden until a
		// lasso attack.
		lassoThread.transform.localScale = new Vector3 (1, 0.08f, 1);
		lassoThread.SetActive (false);

		UpadateUsedAmmoCountForLevel();
		// This must run after lifes is set, so that lifes times healthOffset gives back the full
		// bar width; for example, a bar scale of 3 and 1500 health gives 0.002 per point. A
		// playerHealth of zero would make the offset infinite.
		healthOffset = HealthProgressBar.transform.localScale.x/lifes;
		UpdateHealth(false);
		LevelManager.Instance.mainDriver.lives.UpdatePlayerLife(lifes);
		isInIdleState = true;

		if(GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI && 
			!LevelManager.Instance.tutorialController.IsTutorialStepCompleted("StartMission") && 
			GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
			isInIdleState = false;
			SetSitAnimation();
		}

		// With no armories selected, whether the list is null or empty, hand action "o60" becomes
		// the default weapon.
		if(GameManager.Instance.gameSessionHandler.selectedArmories == null || 
			(GameManager.Instance.gameSessionHandler.selectedArmories != null && GameManager.Instance.gameSessionHandler.selectedArmories.Count == 0)) {
			UpdateHandActionIconInHud ();
		}

		if(GameManager.Instance.replayManager.playReplay) {
			GameManager.Instance.replayManager.OnReplayPaused += OnReplayPause;
		}

		// PlayerObstacleCollider must be assigned in the inspector, or this lookup fails.
		obstactleColliderScript = PlayerObstacleCollider.GetComponent<PlayerObsrtacleCollider> ();

		// Outside campaign manual levels reviveAvailable keeps whatever value it already had,
		// false unless set elsewhere or in the inspector.
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
			reviveAvailable = true;

		// When this armory is not unlocked, the armor bar is shown full: with damage 4 the offset
		// is 0.25, and 0.25 times 4 gives a fill of 1.
		if (!GameManager.Instance.gameSessionHandler.gameSession.armoryData.IsArmoryUnlocked ("o242")) {
			ArmoryModel a = GameManager.Instance.skDataHolder.GetArmory ("o242");
			ArmoryLevelData b = GameManager.Instance.skDataHolder.GetArmoryLevelData ("o242");
			armorPoints = b.damage;
			LevelManager.Instance.mainDriver.playerArmor.SetActive (true);
			armoryProgressOffset = 1f/armorPoints;
			float armoryOffset = armoryProgressOffset * (armorPoints);
			LevelManager.Instance.mainDriver.armorLifeProgress.fillAmount = armoryOffset;
		}
		else {
			LevelManager.Instance.mainDriver.playerArmor.SetActive (false);
		}
	}

	/// <summary>
	/// OnEnable runs before Start, so on first enable timeManager is still null and Start hooks
	/// pause and resume instead.
	/// </summary>
	private void OnEnable() {
		//deactivate input actions while a replay is playing
		if(!GameManager.Instance.replayManager.playReplay) {
			// OnMoving gets two handlers, so every move event runs both OnMoving and
			// OnMovingInClingingEffect.
			InputController.OnSingleTap += OnSingleTap;
			InputController.OnMoving += OnMoving;
			InputController.OnSwipeRight += OnSwipeRight;
			InputController.OnSwipeLeft+= OnSwipeLeft;
			InputController.OnSwipeUp+= OnSwipeUp;
			InputController.OnSwipeDown+= OnSwipeDown;
			InputController.OnMoving += OnMovingInClingingEffect;

			if (timeManager != null) {
				timeManager.OnPause += HandlePause;
				timeManager.OnResume += HandleResume;
			}
		}
	}

	private void OnDisable()
    {
		// Removing handlers that were never added, as during a replay, leaves the C# event
		// unchanged, so this runs unconditionally.
		InputController.OnSingleTap -= OnSingleTap;
		InputController.OnMoving -= OnMoving;
		InputController.OnSwipeRight -= OnSwipeRight;
		InputController.OnSwipeLeft -= OnSwipeLeft;
		InputController.OnSwipeUp -= OnSwipeUp;
		InputController.OnSwipeDown -= OnSwipeDown;
		InputController.OnMoving -= OnMovingInClingingEffect;

		if (timeManager != null) {
			timeManager.OnPause -= HandlePause;
			timeManager.OnResume -= HandleResume;
		}
	}

	/// <summary>
	/// Pausing hides the computer hack effect only while it is active in the hierarchy.
	/// </summary>
	private void HandlePause()
    {
		if(LevelManager.Instance.ComputerHackEffect != null && LevelManager.Instance.ComputerHackEffect.activeInHierarchy) {
			LevelManager.Instance.DisableComputerHackEffect();
		}
	}

	/// <summary>
	/// On resume the targeted state and turn indicator are cleared, and the enemy controller
	/// re-evaluates whether to show the detected text.
	/// </summary>
	private void HandleResume()
    {

		isPlayerTargeted = false;
		TurnIndicator.SetActive (false);
		LevelManager.Instance.enemyController.CheckAndUpdatePlayerDetectedTextFlag();
	}

    /// <summary>
    /// Cufflink mine mode is exited before the switch. The ammo limit then comes from the weapon's
    /// level data and the available and used counts from its armory model, so the HUD refresh shows
    /// the new weapon's numbers.
    /// </summary>
    public void UpdateSelectedWeapon(string weaponCode)
    {
        ExitCufflinkMineMode();
        selectedWeapon = weaponCode;

        ArmoryModel a = GameManager.Instance.skDataHolder.GetArmory(weaponCode);
        ArmoryLevelData b = GameManager.Instance.skDataHolder.GetArmoryLevelData(weaponCode);
        ammoLimit = b.ammoUseLimit;
        availableAmmoCount = a.ammoCount;
        usedAmmoCount = a.usedAmmoCount;
        weaponType = GetWeaponType(selectedWeapon);
        LevelManager.Instance.mainDriver.UpdateAmmoInHud(true, false);
    }

    /// <summary>
    /// Function to get weapon coefficient
    /// </summary>
    /// <returns>weapon coefficeint</returns>
    /// <param name="enemyObjectCode">Enemy object code.</param>
    public int GetDamageCount(string enemyObjectCode = default(string))
    {
        // The enemy code argument plays no part here, and the result is the level data damage of
        // whichever weapon is currently selected.
        ArmoryModel a = GameManager.Instance.skDataHolder.GetArmory(selectedWeapon);
        ArmoryLevelData b = GameManager.Instance.skDataHolder.GetArmoryLevelData(selectedWeapon);
        return b.damage;
    }

    private void UpdateHandActionIconInHud()
    {
        // This sets the hand-action icon, code and type together, so HUD, selectedWeapon and
        // weaponType stay consistent.
        LevelManager.Instance.mainDriver.UpdateSelectedWeaponInHUd(Resources.Load<Sprite>("Sprites/icons/Hud_Icons/o60_hud_1"), false, true);
        selectedWeapon = "o60";
        weaponType = WeaponType.HandAction;
    }

    private void UpdateKnifeInHud()
    {
        // This selects the knife the same way, pairing its icon with code "o59" and
        // WeaponType.Knife.
        LevelManager.Instance.mainDriver.UpdateSelectedWeaponInHUd(Resources.Load<Sprite>("Sprites/icons/Hud_Icons/o59_hud_1"), false, true);
        selectedWeapon = "o59";
        weaponType = WeaponType.Knife;
    }


    #endregion

    /// <summary>
    /// Enables the player turn indicator.
    /// </summary>
    public void EnablePlayerTurnIndicator()
    {
		// The indicator is shown only when the player is in combat mode and not fallen down, and
		// every other case hides it.
		if(IsPlayerInCombatMode && !IsPlayerFallDown)
			TurnIndicator.SetActive(true);
		else
			TurnIndicator.SetActive(false);
    }

    /// <summary>
    /// Disables the player turn indicator.
    /// </summary>
    public void DisablePlayerTurnIndicator()
    {
        // Hiding is unconditional, unlike EnablePlayerTurnIndicator, which checks combat and fall
        // state.
        TurnIndicator.SetActive(false);
    }
}
