/*
 * Sets up and bounds a patrolling enemy in a 2D level. Awake caches the walk speed, the time
 * manager and the transform. Start then builds animated action buttons (live play only), lays out
 * the health bar, derives facing and a signed speed from the x scale, and picks an idle, lift or
 * spawned-run pose from the patrol, spawn and level-type flags. CalculateBounds casts rays left
 * and right to fix the patrol end points, the scope handle limits and the room width, and one
 * second later looks up the doors on each side. SetStateForSpawnedEnemy turns a spawned enemy
 * toward the player and starts a recorded run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine.Unity;

public partial class EnemyPatrol : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before Awake, which reads walkSpeed from it; Start and CalculateBounds also
	/// read lives, the enemy type and the scope ranges.
	/// </summary>
	public EnemyProperties propertiesComponent;
	public EffectsManager effectsManager;


	/// <summary>
	/// Set in Awake rather than Start because OnEnable subscribes to it, and Unity calls OnEnable
	/// before Start.
	/// </summary>
	private TimeManager timeManager;
	private PlayerControl player;
	private EnemyController enemyController;
	private EnemyAttackBehaviour enemyBehaviour;
	private Animator animator;
	/// <summary>
	/// Both patrol ends stay at zero until CalculateBounds fills them; that method treats two
	/// nonzero ends as already computed and returns at once.
	/// </summary>
	[HideInInspector]
	public Vector3 rightPatrolEndPosition = Vector3.zero;
	[HideInInspector]
	public Vector3 leftPatrolEndPosition = Vector3.zero;
	private Vector3 patrolRightEndPosition;
	private Vector3 patrolLeftEndPosition;
	private int randNumber;
	/// <summary>
	/// Sum of the distances from the enemy to the ground walls on each side; GetRoomBounds uses it
	/// as the length of its room ray.
	/// </summary>
	private float roomWidth;
	private float randTimer;
	/// <summary>
	/// Signed speed: negative when the enemy faces left, positive when it faces right.
	/// </summary>
	private float speed;
	private float startCameraMaxZoomDistance;
	private Vector3 ValidAnglePosition = Vector3.zero;
	private Vector3 wristPosition = Vector3.zero;
	public BoxCollider2D boxCollider;
	public CircleCollider2D touchCollider;
	public Material lineMaterial;
	public Clickable stabButton, shootButton, knifeButton, shoeKnifeButton, lassoButton, poisonDartButton, handActionButton;
	public GameObject[] GunPointObjects;
	public GameObject HandSprite, VisionScopeSprite;
	public GameObject[] HealthPoints;
	public GameObject HealthPointsBg, HealthProgressBar;
	public TextMesh HealthText;
	/// <summary>
	/// Either set in the inspector or found by GetRoomBounds; for dogs its width becomes the
	/// tertiary scope.
	/// </summary>
	public BoxCollider2D roomSizeCollider;
	public GameObject TurnIndicator;
	public GameObject TurnCountSprite;
	public GameObject Wrist;
	public GameObject HandLine;
	[HideInInspector]
	public GameObject StairCaseCollider;
	public Vector3 playerShootPosition;

	/// <summary>
	/// Zero here means no wall was found yet, which triggers a second, higher ray in
	/// CalculateBounds.
	/// </summary>
	private float leftEndPoint_ScopeHandle;
	private float rightEndPoint_ScopeHandle;
	private float widthOfScopeSpriteRend;
	private bool isEnemyPaused, shooting, shooted, enemyCrossedPlayer = false, idleByDefault = false;
	private const float PRIMARY_SCOPE_ALERT_TIME = 0.3f, SECONDARY_SCOPE_ALERT_TIME = 1f, ALERT_TO_AWARE_TIME = 4f;
	List<GameObject> trajectoryLines;
	private bool isBulletShooted, handsAnimating, isCufflinkMineExploded, enemyFallDown, surprisedAnimationPlaying;
	public int enemyIdentifier, minRandomNumber, maxRandomNumber;
	public float minRandomTimer, maxRandomTimer;
	public bool patrolDisable;
	public bool willShootUmbrellaGun;
	private Vector3 cameraStartPosition, healthBarPosition, turnsTextPosition, cufflingMinePosition;
	private float combatDelayTimer, healthOffset;
	public bool meleeAttackMode, clickedOnStabButton;
	private bool isOnStairCases, enemykickedPlayer;
	private bool inCombatMode, isMovingTowardscufflinkMine, isCollapsed, isCufflinkMineInRoom;
	public bool canLevelFinish;
	private bool targetInForceState;
	public bool isDoorHit;
	private bool alertedFromSound;
	[HideInInspector]
	public bool canSeePlayerFromGlass;
	[HideInInspector]
	public bool isSeenByEnemy;
	private int enemyFalldownTurns = 0;
	public bool isVisible;
	public GameObject indicatorArrow;
	private Transform thisEnemyTransform;
	private GoTween enemyTween;
	private GameObject progressBar;
	private Material scopeMaterial;
	private SkeletonAnimator skeletonAnimator;
	public float groundElevation;
	private float stairEntryDirection = 1f;
	[HideInInspector]
	public bool attackedByGun;
	private bool isPlayerVisible;
	private bool canSeePlayer;
	/// <summary>
	/// Filled by GetDoorComponents one second after CalculateBounds runs, so both are null before
	/// then.
	/// </summary>
	private TwoPanelDoor leftDoor, rightDoor;
	[HideInInspector]
	public bool isEnemyDied;
	private bool falldownCompleted = true;
	[HideInInspector]
	public bool isEnemyTurn;
	[HideInInspector]
	public bool inForceSusipiciousMode;
	private int turns = 100;
	[HideInInspector]
	public bool isEnemySpawned = false, forceWalkCompleted = true,playerDetected = false;
	[HideInInspector]
	public bool isMeleeKick, spawnEnemyWalking;
	[HideInInspector]
	public bool isEnemySpawnedAtLift = false;
	[HideInInspector]
	public int stabIndex;
	/// <summary>
	/// Starts as NormalWalk; SetStateForSpawnedEnemy moves it to ForceAlert.
	/// </summary>
	private EnemyState currentState = EnemyState.NormalWalk;
	[HideInInspector]
	public bool canFallFromBalcony;
	private bool isDogNearCufflineMine;
	[HideInInspector]
	public bool targetedToBarrel, inAttack;
	public long id;
	[HideInInspector]
	public bool rewardsCollected;
	[HideInInspector]
	public bool kickingAnimationFinished = true;
	[HideInInspector]
	public float balconyScale;

	/// <summary>
	/// Does nothing during replay playback or for enemies that started idle (idleByDefault is set
	/// in Start). Otherwise it unpauses the enemy, puts it back into NormalWalk and records a Walk
	/// action with no payload.
	/// </summary>
	public void RecordReplayData ()
	{
		if(!GameManager.Instance.replayManager.playReplay)
		{
			if(!idleByDefault)
			{
				isEnemyPaused = false;
				patrolDisable = false;
				SetEnemyState (EnemyState.NormalWalk);
				UpdateReplayData (EnemyData.ActionType.Walk, null, 0);
			}
		}
	}

	/// <summary>
	/// speed is stored unsigned here; Start flips its sign once facing is known from the scale.
	/// </summary>
	void Awake ()
	{
		speed = propertiesComponent.walkSpeed;
		timeManager = LevelManager.Instance.timeManager;
		thisEnemyTransform = transform;
	}




	// Use this for initialization
	void Start ()
	{
		player = LevelManager.Instance.playerController;
		enemyController = LevelManager.Instance.enemyController;
		enemyBehaviour = gameObject.GetComponent<EnemyAttackBehaviour> ();
		animator = GetComponent<Animator> ();
		skeletonAnimator = GetComponent<SkeletonAnimator> ();

		// Buttons are only rebuilt and wired in live play. During replay the inspector buttons
		// stay as they are, with no handlers attached, and OnDestroy's removals then do nothing.
		if(!GameManager.Instance.replayManager.playReplay)
		{
			if (stabButton != null)
			{
				// The inspector button is replaced by the new clickable; the old one serves only
				// as a parent and position template.
				stabButton = CreateWeaponButton(stabButton, ClickableType.kActionEnemyStab,"SP_meele");
				stabButton.OnClick += OnStabButtonAction;
			}
			if (shootButton != null)
			{
				shootButton = CreateWeaponButton(shootButton, ClickableType.kActionEnemyShoot,"SP_gun");
				shootButton.OnClick += OnShootButtonAction;
			}
			if (knifeButton != null)
			{
				knifeButton = CreateWeaponButton(knifeButton, ClickableType.kActionEnemyKnife,"SP_knife");
				knifeButton.OnClick += OnClickedKnifeButton;
			}
			if (shoeKnifeButton != null)
			{
				shoeKnifeButton = CreateWeaponButton(shoeKnifeButton, ClickableType.kActionEnemyShoeKnife,"SP_shoe");
				shoeKnifeButton.OnClick += OnClickedShoeKnifeButton;
			}
			if (poisonDartButton != null)
			{
				poisonDartButton= CreateWeaponButton(poisonDartButton, ClickableType.kActionEnemyPoisonDart,"SP_PoisonDart");
				poisonDartButton.OnClick += OnClickedPoisonDart;
			}
			if (lassoButton != null)
			{
				lassoButton= CreateWeaponButton(lassoButton, ClickableType.kActionEnemyLasso,"SP_Lasso");
				lassoButton.OnClick += OnClickedLassoButton;
			}
			if (handActionButton != null)
			{
				handActionButton= CreateWeaponButton(handActionButton, ClickableType.kActionEnemyHandActionIcon,"SP_Fist");
				handActionButton.OnClick += OnClickedHandActionButton;
			}
		}

		trajectoryLines = new List<GameObject> ();
		HealthProgressBar.transform.localScale = new Vector3 (2, 1, 1);
		HealthProgressBar.transform.localPosition = new Vector3 (-0.4f, 0.073f, 0);
		HealthText.characterSize = 0.3f;
		HealthText.anchor = TextAnchor.MiddleCenter;
		HealthText.alignment = TextAlignment.Center;
		HealthText.transform.localPosition = new Vector3 (-0.85f, 0.1f, 0);
		healthBarPosition = HealthPointsBg.transform.localPosition;
		// The width per life: the bar's x scale was set to 2 just above, so with 4 lives each life
		// is worth 0.5.
		healthOffset = (HealthProgressBar.transform.localScale.x / propertiesComponent.lives);
		UpdateHealthProgress();
		StopEnemyMovementInReplay ();

		// A negative x scale means the sprite is mirrored to face left, so speed is negated to
		// move that way.
		if(transform.localScale.x < 0f) {
			IsFacingRight = false;
			speed *= -1;
		}
		else {
			IsFacingRight = true;
			speed *= 1;
		}

		// An enemy whose patrol is disabled in the inspector is idle by default. Spawned ones hold
		// the lift pose; dogs use Idle and others IdleWithGun. Each trigger is skipped when the
		// animator is already in that state.
		if (patrolDisable) {
			idleByDefault = true;
			if(isEnemySpawned) {
				AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
				if (currentState.IsName ("LiftPose") == false) {
					SetEnemyAnimationState (AnimationState.LiftPose);
				}
			}
			else {
				if (propertiesComponent.currentEnemyType == EnemyType.kDogs ||propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
					SetEnemyAnimationState (AnimationState.Idle);
				}
				else {
					AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
					if (currentState.IsName ("IdleWithGun") == false) {
						SetEnemyAnimationState (AnimationState.IdleWithGun);
					}
				}
			}
			ScopeControls ();
		}
		else {
			// In view-profile, PvP and replay levels, patrolling enemies are frozen in their idle
			// pose.
			if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY) {
				if (propertiesComponent.currentEnemyType == EnemyType.kDogs ||propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
					SetEnemyAnimationState (AnimationState.Idle);
				}
				else {
					AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
					if (currentState.IsName ("IdleWithGun") == false) {
						SetEnemyAnimationState (AnimationState.IdleWithGun);
					}
				}
				isEnemyPaused = true;
				patrolDisable = true;
			}
			// A spawned enemy overrides the freeze above and goes straight into its spawn run.
			if (isEnemySpawned) {
				isEnemyPaused = false;
				patrolDisable = false;
				SetStateForSpawnedEnemy ();
			}
		}
		CheckAndReloadShaders ();
	}

	/// <summary>
	/// Removes the handlers Start attached to the created clickables; removing a handler that was
	/// never added does nothing.
	/// </summary>
	void OnDestroy ()
	{
		if (stabButton != null)
		{
			stabButton.OnClick -= OnStabButtonAction;
		}
		if (shootButton != null)
		{
			shootButton.OnClick -= OnShootButtonAction;
		}
		if (knifeButton != null)
		{
			knifeButton.OnClick -= OnClickedKnifeButton;
		}
		if (shoeKnifeButton != null)
		{
			shoeKnifeButton.OnClick -= OnClickedShoeKnifeButton;
		}
		if (poisonDartButton != null)
		{
			poisonDartButton.OnClick -= OnClickedPoisonDart;
		}

		if (lassoButton != null)
		{
			lassoButton.OnClick -= OnClickedLassoButton;
		}

		if (handActionButton != null)
		{
			handActionButton.OnClick -= OnClickedHandActionButton;
		}
	}

	/// <summary>
	/// Walks every active transform in the hierarchy, this one included. Objects that already have
	/// ReApplyShaders get ReassignShaders called. The rest only get the component added, with no
	/// reassign call made here.
	/// </summary>
	void CheckAndReloadShaders ()
	{
		Transform [] enemyTransforms = GetComponentsInChildren<Transform> ();
		for (int i = 0; i < enemyTransforms.Length; i++) {
			if (enemyTransforms [i].GetComponent<ReApplyShaders> () != null) {
				enemyTransforms [i].gameObject.GetComponent<ReApplyShaders> ().ReassignShaders ();
				continue;
			}
			enemyTransforms[i].gameObject.AddComponent<ReApplyShaders>();
		}
	}

    /// <summary>
    /// Instantiates the action-icon prefab from Resources and takes the Clickable on its
    /// "AnimObject" child as the new button. It gives that button the click type, the icon sprite
    /// and the old button's name. The prefab is placed inactive beside the original at the same
    /// local position. Both assets must exist under a Resources folder: a missing prefab makes
    /// Instantiate fail, and a missing sprite leaves the icon blank.
    /// </summary>
    Clickable CreateWeaponButton(Clickable button, ClickableType type, string weaponSpriteName)
	{
		GameObject parent = button.transform.parent.gameObject;
		string path = "Prefabs/DevPrefabs/ActionIcon_Anim";
		GameObject triggerIcon = Instantiate(Resources.Load(path)) as GameObject;
		GameObject triggerIconAnimObj = triggerIcon.transform.Find("AnimObject").gameObject;
		Sprite newIconSprite = Resources.Load<Sprite>("Sprites/sp_icons/"+weaponSpriteName);
		triggerIcon.transform.localScale = new Vector3(1f, 1f, 4f);
		triggerIcon.name = "newTriggerIcon";
		triggerIcon.SetActive(false);
		Clickable newAnimClickable = triggerIconAnimObj.GetComponent<Clickable>();
		newAnimClickable.clickType =  type;
		// SetParent keeps world position by default, so the local position is set right after to
		// match the original button.
		triggerIcon.transform.SetParent(button.transform.parent);
		triggerIcon.transform.localPosition = button.transform.localPosition;
		newAnimClickable.iconSprite.GetComponent<SpriteRenderer>().sprite = newIconSprite;
		newAnimClickable.name = button.name;
		return newAnimClickable;
	}

	/// <summary>
	/// After one run both ends hold at least the ray start point, so later calls return early
	/// unless that point is the world origin.
	/// </summary>
	public void CalculateBounds ()
	{
		if (leftPatrolEndPosition.magnitude > 0 && rightPatrolEndPosition.magnitude > 0) {
			return;
		}
		int groundLayerMask = LayerMask.NameToLayer ("Ground");
		int wallClusterLayerMask = LayerMask.NameToLayer ("Clinging");
		int wallwithDoorLayerMask = LayerMask.NameToLayer ("WallwithDoor");
		int blockerLayerMask = LayerMask.NameToLayer ("EnemyBlocker");
		// NameToLayer gives layer indices, which the shifts turn into a single mask of the four
		// layers.
		LayerMask impactLayer = (1 << groundLayerMask | 1 << wallClusterLayerMask | 1 << wallwithDoorLayerMask | 1 << blockerLayerMask);
		Vector3 raycastStartPos = new Vector3 (transform.position.x, transform.position.y + 0.4f, transform.position.z);
		leftPatrolEndPosition = raycastStartPos;

		RaycastHit2D raycastHit = Physics2D.Raycast (raycastStartPos, Vector3.left, Mathf.Infinity, impactLayer);
		GameObject currentGameObject;
		float distanceToSubtract;
		if (raycastHit && raycastHit.collider != null) {
			currentGameObject = raycastHit.collider.gameObject;
			// A plain wall or door wall puts the left end one melee range / 1.2 inside it: with
			// the wall at 0 and a range of 2.4, the end is 2. A StairCase-tagged wall does not set
			// the scope handle limit.
			if (currentGameObject.layer == groundLayerMask || currentGameObject.layer == wallwithDoorLayerMask) {
				leftPatrolEndPosition.x = currentGameObject.transform.position.x + LevelManager.Instance.playerController.MeleeAttackRange / 1.2f;
				if (currentGameObject.tag != "StairCase")
					leftEndPoint_ScopeHandle = currentGameObject.transform.position.x;
			}
			// A clinging wall lets the enemy cover 90% of the gap: from 10 with the wall at 0, the
			// end is 10 - 9 = 1. A blocker allows 80%, which gives 2. If nothing is hit, the end
			// stays at the ray start.
			if (currentGameObject.layer == wallClusterLayerMask) {
				leftPatrolEndPosition = transform.position;
				distanceToSubtract = transform.position.x - currentGameObject.transform.position.x;
				leftPatrolEndPosition.x -= distanceToSubtract * 0.9f;

			}
			if (currentGameObject.layer == blockerLayerMask) {
				leftPatrolEndPosition = transform.position;
				distanceToSubtract = transform.position.x - currentGameObject.transform.position.x;
				leftPatrolEndPosition.x -= distanceToSubtract * 0.8f;

			}
		}
		// This ray starts 2 units to the right, so anything within those first 2 units is not
		// seen. The right side divides the melee range by 1.3: with the wall at 30 and a range of
		// 2.6, the end is 28.
		raycastHit = Physics2D.Raycast (raycastStartPos + new Vector3 (2, 0, 0), Vector3.right, Mathf.Infinity, impactLayer);
		rightPatrolEndPosition = raycastStartPos;
		if (raycastHit && raycastHit.collider != null) {
			currentGameObject = raycastHit.collider.gameObject;
			if (currentGameObject.layer == groundLayerMask || currentGameObject.layer == wallwithDoorLayerMask) {
				if (currentGameObject.tag != "StairCase")
					rightEndPoint_ScopeHandle = currentGameObject.transform.position.x;
				rightPatrolEndPosition.x = currentGameObject.transform.position.x - LevelManager.Instance.playerController.MeleeAttackRange / 1.3f;
			}
			if (currentGameObject.layer == wallClusterLayerMask) {
				rightPatrolEndPosition = transform.position;
				distanceToSubtract = currentGameObject.transform.position.x - transform.position.x;
				rightPatrolEndPosition.x += distanceToSubtract * 0.9f;
			}
			if (currentGameObject.layer == blockerLayerMask) {
				rightPatrolEndPosition = transform.position;
				distanceToSubtract = currentGameObject.transform.position.x - transform.position.x;
				rightPatrolEndPosition.x += distanceToSubtract * 0.8f;
			}
		}

		// Fallback for a scope limit the first rays missed: it casts from the top of the touch
		// collider and accepts only ground-layer hits.
		Vector3 raycastStartPoint = new Vector3 (transform.position.x, touchCollider.bounds.max.y, transform.position.z);
		if (leftEndPoint_ScopeHandle == 0) {
			raycastHit = Physics2D.Raycast (raycastStartPoint, Vector3.left, Mathf.Infinity, impactLayer);
			if (raycastHit && raycastHit.collider != null) {
				currentGameObject = raycastHit.collider.gameObject;
				if (currentGameObject.layer == groundLayerMask) {
						leftEndPoint_ScopeHandle = currentGameObject.transform.position.x;
				}
			}
		}
		if (rightEndPoint_ScopeHandle == 0) {
			raycastHit = Physics2D.Raycast (raycastStartPoint, Vector3.right, Mathf.Infinity, impactLayer);
			if (raycastHit && raycastHit.collider != null) {
				currentGameObject = raycastHit.collider.gameObject;
				if (currentGameObject.layer == groundLayerMask) {
						rightEndPoint_ScopeHandle = currentGameObject.transform.position.x;
				}
			}
		}
		// Dogs have no vision scope sprite handling, so their limits are not pulled inward.
		if (propertiesComponent.currentEnemyType != EnemyType.kDogs && propertiesComponent.currentEnemyType != EnemyType.kRobotDogs) {
			CalculateBoundsForScopeHandler ();
		}

		raycastStartPoint = new Vector3 (transform.position.x, touchCollider.bounds.max.y, transform.position.z);
		raycastHit = Physics2D.Raycast (raycastStartPoint, Vector3.left, Mathf.Infinity, impactLayer);
		if (raycastHit && raycastHit.collider != null) {
			currentGameObject = raycastHit.collider.gameObject;
			if(currentGameObject.layer == groundLayerMask) {
				// Each ray adds the distance from the enemy x to the hit x; with the enemy at 10 and
				// walls at 0 and 30 the total is 10 + 20 = 30. roomWidth is also added to, never
				// reset, so a second pass adds more.
				float diff = transform.position.x - currentGameObject.transform.position.x;
				if(currentGameObject.tag != "StairCase")
					roomWidth += diff;
			}
		}
		raycastHit = Physics2D.Raycast (raycastStartPoint, Vector3.right, Mathf.Infinity, impactLayer);
		if (raycastHit && raycastHit.collider != null) {
			GameObject raycastObject = raycastHit.collider.gameObject;
			if (raycastObject.layer == groundLayerMask) {
				float diff = raycastObject.transform.position.x - transform.position.x;
				if(raycastObject.tag != "StairCase")
					roomWidth += diff;
			}
		}
		// Must run after the width rays above, because GetRoomBounds limits its ray to roomWidth.
		if (roomSizeCollider == null) {
			GetRoomBounds ();
		}
		// For dogs the tertiary scope comes from roomSizeCollider, which is still null here when
		// no room collider was set and the room raycast found none; the scope is then left as is.
		if (propertiesComponent.currentEnemyType == EnemyType.kDogs || propertiesComponent.currentEnemyType == EnemyType.kRobotDogs) {
			// Dogs get fixed scope ranges whatever the properties held before.
			propertiesComponent.primaryScopeRange = 25.0f;
			propertiesComponent.secondaryScopeRange = 50.0f;
			if (roomSizeCollider != null)
				propertiesComponent.tertiaryScope = roomSizeCollider.size.x;
		}
		// Invoke calls the method by name after one second of scaled game time, so renaming
		// GetDoorComponents would silently stop the call.
		Invoke("GetDoorComponents", 1.0f);
	}

	/// <summary>
	/// A door wall gives its panel from an EventSource beneath it. A ground object with a
	/// DoorCollider gives the panel from an EventSource under its parent. Either kind of hit needs
	/// that EventSource present, or reading PanelInstance throws.
	/// </summary>
	void GetDoorComponents ()
	{
		int wallwithDoorLayerMask =	LayerMask.NameToLayer("WallwithDoor");
		int groundLayerMask =	LayerMask.NameToLayer("Ground");

		LayerMask impactLayer = (1 << wallwithDoorLayerMask | 1 << groundLayerMask);
		Vector3 rayCastStartPoint = new Vector3 (transform.position.x, transform.position.y + 0.4f, transform.position.z);
		RaycastHit2D raycastHit = Physics2D.Raycast (rayCastStartPoint, Vector3.left, Mathf.Infinity, impactLayer);
		if (raycastHit && raycastHit.collider != null) {
			var hitObject = raycastHit.collider.gameObject;
			if(hitObject.layer == wallwithDoorLayerMask) {
				leftDoor = hitObject.GetComponentInChildren<EventSource> ().PanelInstance;
			}
			if(hitObject.layer == groundLayerMask && hitObject.GetComponent<DoorCollider>() != null) {
				leftDoor = hitObject.transform.parent.gameObject.GetComponentInChildren<EventSource> ().PanelInstance;
			}
		}
		raycastHit = Physics2D.Raycast (rayCastStartPoint, Vector3.right, Mathf.Infinity, impactLayer);
		if (raycastHit && raycastHit.collider != null) {
			var hitObject = raycastHit.collider.gameObject;
			if(hitObject.layer == wallwithDoorLayerMask) {
				rightDoor = hitObject.GetComponentInChildren<EventSource> ().PanelInstance;
			}
			if(hitObject.layer == groundLayerMask && hitObject.GetComponent<DoorCollider>() != null) {
				rightDoor = hitObject.transform.parent.gameObject.GetComponentInChildren<EventSource> ().PanelInstance;
			}
		}
	}

        /// <summary>
        /// Pulls both scope limits 2 units inward, for example 0 and 30 become 2 and 28. It then
        /// caches the scope sprite's width and material.
        /// </summary>
        private void CalculateBoundsForScopeHandler()
        {
            float moveX = 2;
            leftEndPoint_ScopeHandle += moveX;
            rightEndPoint_ScopeHandle -= moveX;
            SpriteRenderer spriteRenderer = VisionScopeSprite.GetComponent<SpriteRenderer>();
            widthOfScopeSpriteRend = spriteRenderer.bounds.size.x;
            scopeMaterial = spriteRenderer.material;
        }

		/// <summary>
		/// Looks only for a Room-layer collider to the right, no farther than roomWidth, and keeps
		/// its box collider as the room size.
		/// </summary>
		void GetRoomBounds ()
		{
			int roomLayer = LayerMask.NameToLayer ("Room");
			LayerMask layerMask = (1 << roomLayer);
			Vector3 rayCaststartPoint = new Vector3 (transform.position.x, transform.position.y + 0.4f, transform.position.z);
			RaycastHit2D roomRaycast = Physics2D.Raycast (rayCaststartPoint, Vector3.right, roomWidth, layerMask);
			if (roomRaycast && roomRaycast.collider != null) {
				GameObject roomObject = roomRaycast.collider.gameObject;
				if (roomObject.layer == roomLayer) {
					roomSizeCollider = roomObject.GetComponent<BoxCollider2D> ();
				}
			}
		}

        /// <summary>
        /// Depends on timeManager having been cached in Awake.
        /// </summary>
        private void OnEnable()
	{
		timeManager.OnPause += HandlePause;
		timeManager.OnResume += HandleResume;

	}

	/// <summary>
	/// Also clears every timer registered for this object, so none fire while it is disabled.
	/// </summary>
	private void OnDisable()
	{
		timeManager.OnPause -= HandlePause;
		timeManager.OnResume -= HandleResume;
		timeManager.RemoveAllTimers (gameObject);
	}

	public void SetStateForSpawnedEnemy ()
	{
		// Fetched again so the method works even when called from outside before Start has run.
		player = LevelManager.Instance.playerController;
		// An enemy that is already shooting keeps its current state.
		if (IsShooting ()) {
			return;
		}
		currentState = EnemyState.ForceAlert;
		inForceSusipiciousMode = false;
		forceWalkCompleted = false;
		int enemyPosition, playerPosition;
		// Positions are truncated to whole units: with the enemy at 4.7 and the player at 4.2,
		// both become 4. The equal case faces right.
		enemyPosition = (int)transform.position.x;
		playerPosition = (int)player.transform.position.x;
		spawnEnemyWalking = true;
		AssignRoomCollider ();
		if (enemyPosition <= playerPosition) {
			IsFacingRight = true;
			// The enemy runs at 1.5 times walk speed, so a walkSpeed of 2 gives 3 to the right or
			// -3 to the left.
			speed = propertiesComponent.walkSpeed * 1.5f;
		} else {
			IsFacingRight = false;
			speed = -propertiesComponent.walkSpeed * 1.5f;
		}
		if(!GameManager.Instance.replayManager.playReplay) {
			// The int overload excludes the upper bound, so rand is 1 to 9. Values 1 to 5 pick
			// RunState 0 (5 of 9), and 6 to 9 pick RunState 1.
			int rand = UnityEngine.Random.Range (1, 10);
			animator.SetTrigger ("Run");
			if (rand <= 5) {
				animator.SetFloat ("RunState", 0f);
			} else {
				animator.SetFloat ("RunState", 1f);
			}
			// The same roll that chose RunState is recorded with the Run action. This happens only
			// while the player is active, a main driver exists and the battle is not finished.
			if (LevelManager.Instance.playerController.gameObject.activeInHierarchy && LevelManager.Instance.mainDriver != null && !LevelManager.Instance.mainDriver.battelFinished)
				UpdateReplayDataWithDelay (EnemyData.ActionType.Run, rand);
		}
	}
}
