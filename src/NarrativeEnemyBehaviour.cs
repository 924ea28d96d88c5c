/*
 * Walks a story enemy back and forth between two x limits found by raycasts and watches for the
 * player by distance, same-row height, matching room and an unblocked ray. On the first sighting
 * it turns to the player, pauses the level timers and the player, and plays an encounter
 * animation. Animation-event callbacks then pick what follows from CurrentType: stay idle and
 * offer a shoot or knife button for a kill, run off, or whistle. Once the sequence has started and
 * the enemy leaves the screen, it resumes the timers, may spawn one enemy and destroys itself.
 * Patrol limits stay at zero until CalculateBounds runs.
 */
using UnityEngine;
using System.Linq;
using Spine.Unity;

public class NarrativeEnemyBehaviour : MonoBehaviour
{
	//Non Public Members : Reference Member
	public  EffectsManager effectsManager;

	/// <summary>
	/// Gives the start of the sight ray and the height of the room-width rays; Die disables it.
	/// </summary>
	public BoxCollider2D boxCollider;

	/// <summary>
	/// Inspector placeholders. Start replaces each non-null one with a clickable spawned from a
	/// prefab, so every later show or hide call acts on the spawned icon.
	/// </summary>
	public Clickable shootButton, knifeButton;

	/// <summary>
	/// Compared with the camera's followed room in CanSeePlayerInScope; GetRoomBounds fills it when
	/// left empty.
	/// </summary>
	public BoxCollider2D roomSizeCollider;

	/// <summary>
	/// Chooses the branch taken in Update and in the animation-finished callbacks.
	/// </summary>
	public ActionType CurrentType;

	public EnemyType currentEnemyType;

	Animator animator;

	PlayerControl player;

	TimeManager timeManager;

	//Non Public Members : State Member
	[HideInInspector]public float groundElevation = 0;

	[HideInInspector]public bool IsOnStairCases;

	[HideInInspector]public bool isDead;

	/// <summary>
	/// Signed horizontal speed whose sign follows the facing; Start negates it for a left-facing
	/// enemy.
	/// </summary>
	public float speed=5.0f;

	/// <summary>
	/// Magnitude that Flip writes back into speed; Start raises it to 20 for the scientist and
	/// Valentine types.
	/// </summary>
	public float walkSpeed=5.0f;

	/// <summary>
	/// While true, Update returns at once; HandlePause sets it and the animation callbacks clear
	/// it.
	/// </summary>
	bool isEnemyPaused;

	bool isVisible;

	bool isPlayerVisible;

	float randTimer = 0.0f;

	public int minRandomNumber;

	public int maxRandomNumber;

	public int randNumber;

	/// <summary>
	/// Summed from the upper rays in CalculateBounds and used as the length of the Room ray in
	/// GetRoomBounds.
	/// </summary>
	float roomWidth;

	/// <summary>
	/// A zero vector means the limit has not been computed; CalculateBounds exits early once both
	/// are non-zero.
	/// </summary>
	[HideInInspector]public Vector3 rightPatrolEndPosition = Vector3.zero;

	[HideInInspector]public Vector3 leftPatrolEndPosition = Vector3.zero;

	/// <summary>
	/// Largest distance at which the player is sighted or the shoot button is offered.
	/// </summary>
	float scope = 30.0f;

	/// <summary>
	/// While true, Update skips patrol movement, so the enemy stands still.
	/// </summary>
	bool inIdlePosition;

	/// <summary>
	/// Set on the first sighting and never cleared. It blocks repeated sightings and patrol
	/// turnarounds, and once the enemy is off screen it triggers cleanup in Update.
	/// </summary>
	bool isDeathSequenceStarted;

	/// <summary>
	/// Read only in OnBecameInvisible, where NormalWalk allows the skeleton animator to be switched
	/// off.
	/// </summary>
	ActionState currentState = ActionState.NormalWalk;

	SkeletonAnimator skeletonAnimator;

	//Non - Public Members 
	public enum AnimationState
	{
		Death,
		Run,
		Whistle,
		Angry,
		Hack,
		Talk,
		Walk
	}

	public enum ActionState
	{
		None,
		Talk,
		Escape,
		Whistle,
		NormalWalk
	}

	//Non Public Members : Start Implementation
	void Start()
	{
		timeManager = LevelManager.Instance.timeManager;

		player = LevelManager.Instance.playerController;

		animator = GetComponent<Animator>();

		skeletonAnimator = GetComponent<SkeletonAnimator>();

		// The spawned button is subscribed here. The placeholder is not, so clicks reach the
		// handlers only through the new icon.
		if (shootButton != null)
		{
			shootButton = CreateWeaponButton(shootButton, ClickableType.kActionEnemyShoot, "SP_gun");

			shootButton.OnClick += OnShootButtonAction;
		}

		if (knifeButton != null)
		{
			knifeButton = CreateWeaponButton(knifeButton, ClickableType.kActionEnemyKnife, "SP_knife");

			knifeButton.OnClick += OnClickedKnifeButton;
		}

		// These two types start idle at depth 20. HandlePause later tweens them to depth 11.
		if (currentEnemyType == EnemyType.kSceintist || currentEnemyType == EnemyType.kValentine)
		{
			inIdlePosition = true;

			transform.position = new Vector3(transform.position.x, transform.position.y, 20.0f);

			walkSpeed = 20;
		}

		// Facing is read from the sign of the scale x, and speed is made to point the same way.
		if (transform.localScale.x < 0)
		{
			IsFacingRight = false;

			speed *= -1;
		}
		else
		{
			IsFacingRight = true;

			speed *= 1;
		}

		CheckAndReloadShaders();
	}

	void CheckAndReloadShaders()
	{
		// GetComponentsInChildren includes the enemy's own transform. Every active transform
		// either reassigns shaders through its existing ReApplyShaders or gets one added.
		Transform[] children = GetComponentsInChildren<Transform>();

		for (int i = 0; i < children.Length; i++)
		{
			if (children[i].GetComponent<ReApplyShaders>() != null)
			{
				children[i].gameObject.GetComponent<ReApplyShaders>().ReassignShaders();
			}
			else
			{
				children[i].gameObject.AddComponent<ReApplyShaders>();
			}
		}
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
		// Drops any timers the time manager holds for this object.
		timeManager.RemoveAllTimers(gameObject);
	}

	public void CalculateBounds()
	{
		// Already computed: the limits are kept as they are.
		if(leftPatrolEndPosition.magnitude>0 && rightPatrolEndPosition.magnitude>0)
		{
			return;
		}

		int groundLayer = LayerMask.NameToLayer("Ground");

		int clingLayer = LayerMask.NameToLayer("Clinging");

		int wallwithDoorLayer = LayerMask.NameToLayer("WallwithDoor");

		int enemyBlockerLayer = LayerMask.NameToLayer("EnemyBlocker");

		// One ray mask built from four layers; what each hit means is decided below by its layer.
		LayerMask layerMask = (1 << groundLayer) | (1 << clingLayer) | (1 << wallwithDoorLayer) | (1 << enemyBlockerLayer);

		// Lower rays start 0.4 above the pivot.
		Vector3 rayStartPosition = new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z);

		// If the ray hits nothing, the left limit is the enemy's own start position.
		leftPatrolEndPosition = rayStartPosition;

		RaycastHit2D hit = Physics2D.Raycast(rayStartPosition, Vector3.left, Mathf.Infinity, layerMask);

		if (hit != null && hit.collider != null)
		{
			GameObject hittedTransform = hit.collider.gameObject;

			if (hittedTransform.layer == groundLayer || hittedTransform.layer == wallwithDoorLayer)
			{
				// Stops short of a wall by melee range / 1.2. Example: wall at x 0 and range 2.4
				// give a limit at x 2.
				leftPatrolEndPosition.x = hittedTransform.transform.position.x + (LevelManager.Instance.playerController.MeleeAttackRange / 1.2f);
			}

			// Walks 90% of the way toward a clinging object. Example: enemy at x 10 and object at
			// x 0 give a limit at x 1.
			if (hittedTransform.layer == clingLayer)
			{
				leftPatrolEndPosition = transform.position;

				float distance = transform.position.x - hittedTransform.transform.position.x;

				leftPatrolEndPosition.x -= (distance * 0.9f);//Added slight obstacle
			}

			// An enemy blocker allows 80% of the gap. With the same numbers the limit is x 2.
			if (hittedTransform.layer == enemyBlockerLayer)
			{
				leftPatrolEndPosition = transform.position;

				float distance = transform.position.x - hittedTransform.transform.position.x;

				leftPatrolEndPosition.x -= (distance * 0.8f);//No added Obstacle
			}
		}

		// The right ray starts 2 units to the right of the pivot.
		RaycastHit2D rightHit = Physics2D.Raycast(rayStartPosition + new Vector3(2, 0, 0), Vector3.right, Mathf.Infinity, layerMask);

		rightPatrolEndPosition = rayStartPosition;

		if (rightHit != null && rightHit.collider != null)
		{
			GameObject hittedTransform = rightHit.collider.gameObject;

			if (hittedTransform.layer == groundLayer || hittedTransform.layer == wallwithDoorLayer)
			{
				// On this side the wall margin is melee range / 1.3, not / 1.2.
				rightPatrolEndPosition.x = hittedTransform.transform.position.x - LevelManager.Instance.playerController.MeleeAttackRange / 1.3f;
			}
			if (hittedTransform.layer == clingLayer)
			{
				rightPatrolEndPosition = transform.position;

				float distance = hittedTransform.transform.position.x - transform.position.x;

				rightPatrolEndPosition.x += (distance * 0.9f);//Added Obstacles
			}

			if (hittedTransform.layer == enemyBlockerLayer)
			{
				rightPatrolEndPosition = transform.position;

				float distance = hittedTransform.transform.position.x - transform.position.x;

				rightPatrolEndPosition.x += (distance * 0.8f);//No added Obstacles
			}
		}

		// The second pair of rays, from the collider top, only measures room width. Ground hits
		// tagged StairCase add nothing.
		rayStartPosition = new Vector3(transform.position.x, boxCollider.bounds.max.y, transform.position.z);

		hit = Physics2D.Raycast(rayStartPosition, Vector3.left, Mathf.Infinity, layerMask);

		if (hit != null && hit.collider != null)
		{
			GameObject hittedTransform = hit.collider.gameObject;

			if (hittedTransform.layer == groundLayer)
			{
				float distance = transform.position.x - hittedTransform.transform.position.x;

				if (hittedTransform.tag != "StairCase")
				{
					roomWidth += (distance * 1.0f);
				}
			}
		}

		rightHit = Physics2D.Raycast(rayStartPosition, Vector3.right, Mathf.Infinity, layerMask);

		if (rightHit != null && rightHit.collider != null)
		{
			GameObject hittedTransform = rightHit.collider.gameObject;

			if (hittedTransform.layer == groundLayer)
			{
				// The right-side distance is taken as hit minus self, so it adds to the width
				// found on the left.
				float distance = hittedTransform.transform.position.x - transform.position.x;

				if (hittedTransform.tag != "StairCase")
				{
					roomWidth += (distance * 1.0f);
				}
			}
		}

		// A room assigned in the inspector is kept; otherwise one is looked up by ray.
		if (roomSizeCollider == null)
		{
			GetRoomBounds();
		}
	}

	//Non Public Members : Calculate Bounds for player to patrol
	void GetRoomBounds()
	{
		int roomLayer = LayerMask.NameToLayer("Room");

		LayerMask layerMask = (1 << roomLayer);

		Vector3 rayStartPosition = new Vector3(transform.position.x, transform.position.y + 0.4f, transform.position.z);

		// Casts right no farther than the measured width, and the first Room collider hit becomes
		// the enemy's room.
		RaycastHit2D hit = Physics2D.Raycast(rayStartPosition, Vector3.right, roomWidth, layerMask);

		if (hit != null && hit.collider != null)
		{
			GameObject hittedTransform = hit.collider.gameObject;

			if (hittedTransform.layer == roomLayer)
			{
				roomSizeCollider = hittedTransform.GetComponent<BoxCollider2D>();
			}	
		}
	}

	//Non Public Members : Creates and Manages Weapon Button
	Clickable CreateWeaponButton(Clickable button, ClickableType type, string weaponSpriteName)
	{
		// Spawns the icon prefab from Resources, takes the Clickable on its AnimObject child and
		// gives it the type, sprite and name of the placeholder. It sits under the placeholder's
		// parent at the same local position and starts inactive.
		GameObject parent = button.transform.parent.gameObject;

		string resource = "Prefabs/DevPrefabs/ActionIcon_Anim";

		GameObject anim = Instantiate(Resources.Load(resource)) as GameObject;

		GameObject animObject = anim.transform.Find("AnimObject").gameObject;

		Sprite weaponSprite = Resources.Load<Sprite>("Sprites/sp_icons/" + weaponSpriteName);

		anim.transform.localScale = new Vector3(1, 1, 4);

		anim.name = "newTriggerIcon";

		anim.SetActive(false);

		Clickable weaponButton = animObject.GetComponent<Clickable>();

		weaponButton.clickType = type;

		anim.transform.SetParent(button.transform.parent);

		anim.transform.localPosition = button.transform.localPosition;

		weaponButton.iconSprite.GetComponent<SpriteRenderer>().sprite = weaponSprite;

		weaponButton.name = button.name;

		return weaponButton;
	}

	//Public Member : Object State Member
	public bool IsFacingRight
	{
		// Mathf.Sign returns 1 for zero, so a zero scale x counts as facing right.
		get { return Mathf.Sign(transform.localScale.x) >= 0; }

		set
		{
			Vector3 currentState = this.transform.localScale;

			// Keeps the scale magnitude and changes only its sign.
			currentState.x = Mathf.Abs(currentState.x) * (!value ? -1 : 1);

			transform.localScale = currentState;
		}
	}

	void OnBecameInvisible()
	{
		isVisible = false;

		// Only in the Gameplay camera state and during a normal walk is the off-screen skeleton
		// animation stopped; OnBecameVisible turns it back on.
		if (LevelManager.Instance != null && LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.Gameplay)
		{
			if (currentState == ActionState.NormalWalk)
			{
				skeletonAnimator.enabled = false;
			}
		}
	}

	void OnBecameVisible()
	{
		isVisible = true;

		if (skeletonAnimator != null)
		{
			if (!skeletonAnimator.enabled)
			{
				skeletonAnimator.enabled = true;
			}
		}
	}

	//Non Public Members : Update implemenation
	void Update()
	{
		if (isEnemyPaused)
		{
			return;
		}

		// Runs before the cleanup check, so the cached flag is fresh for
		// CheckAndEnablePlayerSelectedWeapon below.
		isPlayerVisible = IsPlayerVisible();

		if (isDeathSequenceStarted)
		{
			// Cleanup happens only after the encounter began and the enemy left the screen. A
			// Poppy of SpawnDog type releases one enemy first.
			if (!isVisible)
			{
				player.PausedByNarratveEnemy = false;

				timeManager.Resume();

				if (currentEnemyType == EnemyType.kPoppy && CurrentType == ActionType.SpawnDog)
				{
					LevelManager.Instance.enemyController.SpawnEnemies(1, true);
				}

				Destroy(gameObject);
			}
		}

		if (!inIdlePosition)
		{
			UpdateEnemyPatrolPosition();
		}

		// HandlePause runs before the flag is set, so on this first call it still chooses the
		// encounter animation.
		if (CanSeePlayerInScope() && isPlayerVisible && !isDeathSequenceStarted)
		{
			TargetHeroCharcter();

			HandlePause();

			isDeathSequenceStarted = true;
		}

		// Buttons are offered only for the Death type, and only after a callback has lifted the
		// pause.
		if (isDeathSequenceStarted && !isEnemyPaused && CurrentType == ActionType.Death)
		{
			CheckAndEnablePlayerSelectedWeapon();
		}
	}

	//Non Public Member : Fliping the transfor direction towards player
	public void TargetHeroCharcter()
	{
		// The product is negative when the player is behind the enemy. Example: player at x 5,
		// enemy at x 10 and scale x 1 give -5, so the enemy flips.
		if (Mathf.Sign((player.transform.position.x - transform.position.x) * transform.localScale.x) < 0)
		{
			Flip();
		}
	}

	//Non Public Member : Vheck auto walk towards desired position
	void UpdateEnemyPatrolPosition()
	{
		Vector3 rightEndPosition = rightPatrolEndPosition;

		Vector3 leftEndPosition = leftPatrolEndPosition;

		if (IsOnStairCases)
		{
			// The y step follows the x step of this frame along the stair slope.
			float yPosDifference = speed * Time.deltaTime * Mathf.Tan(groundElevation * Mathf.Deg2Rad);

			// On stairs the enemy moves diagonally and never turns at a limit.
			transform.position = new Vector3(transform.position.x + Vector3.right.x * speed * Time.deltaTime, transform.position.y + yPosDifference, transform.position.z);
		}
		else
		{
			Vector3 currentPosition = transform.position;

			currentPosition.x += (Vector3.right.x * speed * Time.deltaTime);

			transform.position = currentPosition;
		}

		// Once the encounter has started, the limits no longer turn the enemy, so a fleeing enemy
		// runs past them.
		if (transform.position.x >= rightEndPosition.x && IsFacingRight && !isDeathSequenceStarted)
		{
			if (!IsOnStairCases)
			{
				// Negating keeps the current magnitude, unlike Flip, which resets it to walkSpeed.
				speed *= -1;

				IsFacingRight = false;
			}
		}
		else if (transform.position.x <= leftEndPosition.x && !IsFacingRight && !isDeathSequenceStarted && !IsOnStairCases)
		{
			speed *= -1;

			IsFacingRight = true;
		}
	}

	bool IsPlayerVisible()
	{
		// The ray result counts only while the player is alive, active, not hidden, not in an
		// elevator and accessible.
		bool isRayHit = RaycastToPlayer();

		if (player != null && !player.isDead && player.IsActive)
		{
			if (isRayHit && !player.IsPlayerHidden && !player.playerInsiderElevator && player.IsPlayerAccessible)
			{
				return true;
			}
		}
		else if (player != null && player.isDead)
		{
			return false;
		}

		return false;
	}

	bool RaycastToPlayer()
	{
		//Check for NULL
		if (player == null)
		{
			return false;
		}

		if (!isDead)
		{
			// Casts from the top of the collider to the centre of the player's collider, limited
			// to their distance. The first Hero or Ground hit decides, and Ground blocks sight. A
			// dead enemy sees nothing.
			Vector3 startPosition = new Vector3(boxCollider.bounds.center.x, boxCollider.bounds.center.y + (boxCollider.size.y / 2), transform.position.z);

			Vector3 endPosition = new Vector3(player.PlayerBoxCollider.bounds.center.x, player.PlayerBoxCollider.bounds.center.y, player.transform.position.z);

			int heroLayer = LayerMask.NameToLayer("Hero");

			int groundLayer = LayerMask.NameToLayer("Ground");

			LayerMask layerMask = (1 << heroLayer) | (1 << groundLayer);

			Vector3 dir = (endPosition - startPosition); //From start pos to end position

			RaycastHit2D hit = Physics2D.Raycast(startPosition, dir, dir.magnitude, layerMask);

			if (hit != null && hit.collider != null)
			{
				GameObject hittedTransform = hit.collider.gameObject;

				if (hittedTransform.layer == heroLayer)
				{
					return true;
				}
				else if (hittedTransform.layer == groundLayer)
				{
					return false;
				}
			}
		}

		return false;
	}

	public void CheckAndEnablePlayerSelectedWeapon()
	{
		// Planar distance, ignoring z. With melee range 3 and scope 30: at 10 with a gun the shoot
		// button shows, at 2 the knife shows, and at 10 without a gun both hide.
		float distance = Vector2.Distance(new Vector2(player.transform.position.x, player.transform.position.y), new Vector2(transform.position.x, transform.position.y));

		if (!isDead && isPlayerVisible && player.IsActive && !player.IsInLadder && !player.InLassoAttack && distance > player.MeleeAttackRange && distance < scope && !player.InClingEffect && !player.IsPlayerFallDown && !player.IsPlayerHidden)
		{
			if (player.weaponType == WeaponType.Gun || player.weaponType == WeaponType.UmbrellaGun || player.weaponType == WeaponType.AutomaticRiffle)
			{
				// Acts only when hidden, so the knife is closed and the sprite reset once per
				// showing.
				if (!shootButton.gameObject.activeInHierarchy)
				{
					SetVisibilityStatusForShootButton(true);

					CheckAndSetButtonStatus(knifeButton, false);

					shootButton.gameObject.GetComponent<Clickable>().UpdateActivatedSprite(false);
				}
			}
		}

		if (!isDead && isPlayerVisible && !player.InClingEffect && !player.InLassoAttack && !player.IsPlayerFallDown && distance <= player.MeleeAttackRange)
		{
			if (Mathf.Abs(player.transform.position.y - transform.position.y) < 1)
			{
				SetVisibilityStatusForShootButton(false);

				// ShowNearAttackWeapons pauses again, so Update stops calling this until a
				// callback clears the pause.
				ShowNearAttackWeapons();
			}
		}

		if (!isPlayerVisible || !player.IsActive || isDead)
		{
			SetVisibilityStatusForShootButton(false);

			SetVisibilityStatusForKnifeButton(false);
		}

		if (distance > player.MeleeAttackRange && player.weaponType != WeaponType.AutomaticRiffle && player.weaponType != WeaponType.Gun && player.weaponType != WeaponType.UmbrellaGun)
		{
			SetVisibilityStatusForShootButton(false);

			SetVisibilityStatusForKnifeButton(false);
		}
	}

	private void ShowNearAttackWeapons()
	{
		SetVisibilityStatusForKnifeButton(true);

		HandlePause();
	}

	void HandlePause()
	{
		isEnemyPaused = true;

		timeManager.Pause();

		player.PausedByNarratveEnemy = true;

		// After the encounter has started, only the pause is applied and no animation is chosen
		// again.
		if (isDeathSequenceStarted)
		{
			return;
		}

		// Valentine walks first and switches to Talk when the depth tween completes.
		if (currentEnemyType == EnemyType.kValentine)
		{
			SetEnemyAnimationState(AnimationState.Walk);
		}
		else
		{
			SetEnemyAnimationState(AnimationState.Talk);

			// The animator is switched off until the depth tween finishes. Only the scientist
			// reaches this branch and runs that tween, so other types keep it on.
			if (currentEnemyType == EnemyType.kSceintist) animator.enabled = false;
		}

		if (currentEnemyType == EnemyType.kSceintist || currentEnemyType == EnemyType.kValentine)
		{
			// Brings the enemy from its idle depth to z 11 over 0.02 s, then turns the animator
			// back on.
			GoTween tween = Go.to(transform, 0.02f, new GoTweenConfig().position(new Vector3(transform.position.x, transform.position.y, 11), false));

			tween.setOnCompleteHandler((AbstractGoTween e) =>
			{
				animator.enabled = true;

				if (currentEnemyType == EnemyType.kValentine)
				{
					SetEnemyAnimationState(AnimationState.Talk);
				}
			});
		}
	}

	//Non Public Members : Callback method For Kinematic Animation
	public void SetEnemyAnimationState(AnimationState state)
	{
		// Maps each state to an animator trigger; Whistle uses "Whistling". Hack has no case and
		// changes nothing.
		switch (state)
		{
			case AnimationState.Death:
				animator.SetTrigger("Death");
				break;

			case AnimationState.Talk:
				animator.SetTrigger("Talk");
				break;

			case AnimationState.Angry:
				animator.SetTrigger("Angry");
				break;

			case AnimationState.Run:
				animator.SetTrigger("Run");
				break;

			case AnimationState.Whistle:
				animator.SetTrigger("Whistling");
				break;

			case AnimationState.Walk:
				animator.SetTrigger("Walk");
				break;

			default:
				break;
		}
	}

	public void TalkAnimationFinished()
	{
		// Talk-end event. Death: the buttons are evaluated, play resumes, and the enemy stays idle
		// to be killed. Escape: scientist and Valentine run off; others turn angry and
		// AngryAnimationFinished follows. SpawnDog: whistle. Every branch unpauses the enemy.
		if (CurrentType == ActionType.Death)
		{
			CheckAndEnablePlayerSelectedWeapon();

			player.PausedByNarratveEnemy = false;

			// Only this branch resumes the timers; for other types they resume in Update's
			// off-screen cleanup.
			timeManager.Resume();

			inIdlePosition = true;
		}
		else if (CurrentType == ActionType.Escape)
		{
			if (currentEnemyType == EnemyType.kSceintist || currentEnemyType == EnemyType.kValentine)
			{
				SetEnemyAnimationState(AnimationState.Run);

				inIdlePosition = false;

				Flip();
			}
			else
			{
				SetEnemyAnimationState(AnimationState.Angry);

				inIdlePosition = true;
			}
		}
		else if (CurrentType == ActionType.SpawnDog)
		{
			SetEnemyAnimationState(AnimationState.Whistle);

			inIdlePosition = true;
		}

		isEnemyPaused = false;
	}

	public void AngryAnimationFinished()
	{
		// Angry-end event. Escape turns and runs. SpawnDog whistles and stays paused until
		// WhistleAnimationFinished.
		if (CurrentType == ActionType.Escape)
		{
			SetEnemyAnimationState(AnimationState.Run);

			isEnemyPaused = false;

			inIdlePosition = false;

			Flip();
		}
		else if (CurrentType == ActionType.SpawnDog)
		{
			SetEnemyAnimationState(AnimationState.Whistle);

			isEnemyPaused = true;

			inIdlePosition = true;
		}
	}

	//Non Public Members : Callback method For Kinematic Animation
	public void WhistleAnimationFinished()
	{
		// The enemy turns away and runs. The limits no longer stop it, so it keeps going until off
		// screen and is destroyed.
		isEnemyPaused = false;

		Flip();

		SetEnemyAnimationState(AnimationState.Run);

		inIdlePosition = false;
	}

	bool CanSeePlayerInScope()
	{
		bool canSee = false;

		// Full 3D distance, including z, then a height gap under 1 and the same room as the camera
		// follows.
		float distance = Vector3.Distance(player.transform.position, transform.position);

		if (distance <= scope)
		{
			if (Mathf.Abs(player.transform.position.y-transform.position.y)<1 && roomSizeCollider == LevelManager.Instance.cameraController.roomFollow)
			{
				canSee = true;
			}
		}

		return canSee;
	}

	//Non Public Members : Fliping Method
	void Flip()
	{
		// Resets speed to walkSpeed with the new facing's sign, so for the scientist and Valentine
		// types it becomes 20.
		IsFacingRight = !IsFacingRight;

		if (IsFacingRight)
		{
			speed = walkSpeed;
		}
		else
		{
			speed = -walkSpeed;
		}
	}

	//Public Members : Shoot Button CALLBACK method
	public void OnShootButtonAction(GameObject obj)
	{
		// Ignored during a tutorial, a melee attack, a stab or AR mode; the button is hidden
		// before the player controller takes over.
		if (!LevelManager.Instance.tutorialController.isTutorialShowing && !player.isInMeleeAttack && !player.isEnemyStabbed && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode)
		{
			SetVisibilityStatusForShootButton(false);

			player.ShootNarrativeEnemy(this);
		}
	}

	public void OnClickedKnifeButton(GameObject obj)
	{
		// Any listed player state ignores the click; a jump blocks only while the player is not
		// paused.
		if (player.isDashing || player.InLassoAttack || player.InDogAttack || player.isInMeleeAttack || player.isPlayerHacking || !player.IsActive ||
			(player.IsJumping && !player.isPaused) || player.IsInLadder || player.IsPlayerFallDown || player.isEnemyStabbed || LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode)
		{
			return;
		}

		// Hidden even when out of range. The stab follows only if the horizontal gap is under the
		// melee range.
		SetVisibilityStatusForKnifeButton(false);

		if (Mathf.Abs(transform.position.x - player.transform.position.x) < player.MeleeAttackRange)
		{
			LevelManager.Instance.playerController.StabNarrativeEnemyWithKnife(this);
		}
	}

	public void SetVisibilityStatusForKnifeButton(bool status)
	{
		if (knifeButton != null)
		{
			CheckAndSetButtonStatus(knifeButton, status);
		}
	}

	void SetVisibilityStatusForShootButton(bool status)
	{
		if (shootButton != null)
		{
			CheckAndSetButtonStatus(shootButton, status);
		}
	}

	void CheckAndSetButtonStatus(Clickable button, bool status)
	{
		//If in replay mode return from here
		if (GameManager.Instance.replayManager.playReplay)
		{
			return;
		}

		if (!status && button != null)
		{
			// The close trigger is set and the button is deactivated later in this same call.
			button.gameObject.GetComponent<Animator>().SetTrigger("CloseAnim");
		}

		if (status)
		{
			// The parent is activated before the button, because a child cannot be active in the
			// hierarchy under an inactive parent.
			if (button != null && button.transform.parent.gameObject != null && button.transform.parent.gameObject.activeInHierarchy == false)
			{
				button.transform.parent.gameObject.SetActive(status);
			}

			if (button != null && button.gameObject.activeInHierarchy == false)
			{
				button.gameObject.SetActive(status);
			}
		}
		else
		{
			if (button != null && button.transform.parent.gameObject != null && button.transform.parent.gameObject.activeInHierarchy == true)
			{
				button.transform.parent.gameObject.SetActive(status);
			}

			if (button != null && button.gameObject.activeInHierarchy == true)
			{
				button.gameObject.SetActive(status);
			}
		}
	}

	//Non Public Member : Executed when hit by Player with Shooting : Start Death Sequence
	public void Die()
	{
		// The animator is re-enabled because HandlePause may have left it off. Disabling this
		// component stops Update, so the off-screen cleanup does not run for a dead enemy.
		player.UpdatePlayersTurn();

		SetVisibilityStatusForShootButton(false);

		SetVisibilityStatusForKnifeButton(false);

		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[2], "sfx_enemy_die3");

		animator.enabled = true;

		animator.SetTrigger("Death");

		isDead = true;

		boxCollider.enabled = false;

		this.enabled = false;

		// The blood pool appears 0.7 s after the death trigger.
		Invoke("AdjustBloodPoolEffectPosition", 0.7f);
	}

	void AdjustBloodPoolEffectPosition()
	{
		effectsManager.ShowEffect(EffectType.kBloodPool, true);
	}
}
