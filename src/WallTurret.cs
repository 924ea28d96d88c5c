/*
 * Runs a wall-mounted turret during a level. It spots the player entering its region, aims at them
 * and fires on the next turn. In AR mode it can be hacked, and once hacked it fires at enemies in
 * its own room instead. It tracks health until it is destroyed. Start links the turret to
 * LevelManager services and spawns its helper objects: hack progress bar, hack marker, text popup,
 * shoot and hack icons, and destroyed mesh. In base-builder scenes Start stops early and Update
 * does nothing. Player attack runs PlayerEnterTurretRegion → TargetPlayer → SetGunDirection, then
 * UpdateWallTurretTurn → Shoot → StartShoot, which re-targets while the player stays detected.
 * Hacking runs HackTurret, and the bar event calls loadingCompleted. After that Update's side
 * raycasts feed EnemyEnterGunRegion → SetGunDirection → Shoot. The flags isShooting,
 * isPlayertargeted, playerDetected, isTurretHacked and isTurretDead are shared across all these
 * paths and gate each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WallTurret : MonoBehaviour {

    #region Public_Properties
    /// <summary>
    /// Its bounds position the icons and the hack effect, give the height for the enemy raycasts,
    /// and identify this turret when an AR click hits it.
    /// </summary>
    public BoxCollider2D turretBoxCollider;
    [HideInInspector]
    public GameObject targetObject;
    [HideInInspector]
    public Vector3 targetPosition;
    [HideInInspector]
    public GameObject TrajectoryLine;
    [HideInInspector]
    public long turretId;
    [HideInInspector]
    public bool isTurretHacked;
    [HideInInspector]
    public bool isTurretDead;
    [HideInInspector]
    public bool isPlayertargeted;
    [HideInInspector]
    public bool playerDetected;

    public GameObject gun;
    public GameObject gunSmokeAnim;
    public Material lineMaterial;
    public Gun gunWeapon;
    public GameObject turretBase;
    public GameObject BulletPosition;
    public Animator animator;
    /// <summary>
    /// Used directly as the level in campaign levels and always used to pick the destroyed mesh
    /// prefab.
    /// </summary>
    public int upgradeLevel = 1;
    public GameObject HealthBg;
    public GameObject HealthProgressBar;
    public TextMesh HealthText;
    public SpriteRenderer turretRange;
    /// <summary>
    /// Replaces the range sprite as soon as a hack starts.
    /// </summary>
    public Sprite hackedprite;
    /// <summary>
    /// Overwritten in Start with an instantiated destroyed-mesh prefab, so any inspector value is
    /// replaced.
    /// </summary>
    public GameObject destoryObject;
    public GameObject destroyEffect;
    #endregion

    #region Private_Properties
    private Clickable shootIcon;
    private Clickable hackIcon;
    /// <summary>
    /// The default is replaced by GetHealth in Start.
    /// </summary>
    private int lifes = 3;
    private HealthBar bar;
    private GameObject hackImage;
    private bool isShooting;
    /// <summary>
    /// Set when no LevelManager exists; Update then returns immediately.
    /// </summary>
    private bool isBaseBuilder = false;
    
    private WallTurretComponent turretComponent;
    private TimeManager timeManager;
    private PlayerControl player;
    /// <summary>
    /// Health bar x-scale per point of health, fixed in Start from the full-health scale.
    /// </summary>
    private float healthOffset;
    private GameObject textPopUp;

    #endregion

    //-------------------------------------------
    #region UNITY_FUNCTIONS

    void Start()
    {
        // Falls back to a sibling under the same parent; it stays hidden until ShowDestoryEffect.
        if (destroyEffect == null)
            destroyEffect = (GameObject)transform.parent.Find("FX_WallTurretExplosion").gameObject;
        destroyEffect.SetActive(false);
        // Without a LevelManager this is a base-builder scene, so none of the gameplay wiring
        // below runs.
        if (null == LevelManager.Instance)
        {
            isBaseBuilder = true;
            return;
        }

        if(turretRange == null)
            turretRange = (SpriteRenderer)transform.parent.Find("WallTurretsRange").GetComponent<SpriteRenderer>();

        // The component two levels up holds roomSizeCollider, which gates icons, hacking and
        // targeting against the room the camera follows.
        turretComponent = transform.parent.transform.parent.gameObject.GetComponentInChildren<WallTurretComponent>();

        turretComponent.currentWallTurret = this;
        turretComponent.CalculateBounds();

        player = LevelManager.Instance.playerController;
        timeManager = LevelManager.Instance.timeManager;
        playerDetected = false;
        isShooting = false;
        gunSmokeAnim.GetComponent<Animator>().SetTrigger("WallTurretIdle");

        // Hack progress bar; its completion event is what marks the turret hacked.
        bar = ((GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/TimeIndicatorBar"))).GetComponent<HealthBar>();
        bar.gameObject.SetActive(false);
        bar.transform.SetParent(transform);

        bar.OnEventTriggered += loadingCompleted;

        hackImage = (GameObject)(Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/HackImage")));

        hackImage.transform.SetParent(gun.transform.parent.transform, false);
        hackImage.SetActive(false);
        // Starts at scale 4; selectHackableObject later pulses it toward 3.3.
        hackImage.transform.localScale = new Vector3(4, 4, 4);

        bar.transform.localPosition = new Vector3(0, 7, 0f);
        hackImage.transform.localPosition = Vector3.zero;

        textPopUp = (GameObject)(Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/TextPopUp")));
        textPopUp.transform.SetParent(transform);
        textPopUp.SetActive(false);
        textPopUp.transform.localPosition = new Vector3(5.8f, 10, 0f);

        LevelManager.Instance.enemyController.wallTurretsList.Add(this);
        // Both icons call OnClickedShootButton, which hacks in AR mode and shoots otherwise.
        shootIcon = CreateButton(ClickableType.kActionSentryGunShoot, "SP_gun", "shoot");
        shootIcon.OnClick += OnClickedShootButton;

        hackIcon = CreateButton(ClickableType.kActionSentryGunShoot, "SP_hack", "hack");
        hackIcon.OnClick += OnClickedShootButton;

        foreach (SpriteRenderer sprite in hackIcon.GetComponentsInChildren<SpriteRenderer>())
        {
            sprite.gameObject.layer = LayerMask.NameToLayer("AREffected");
        }

        LevelManager.Instance.cameraController.OnEnterARMode += EnterARMode;
        LevelManager.Instance.cameraController.OnExitARMode += ExitARMode;
        // GetHealth needs turretComponent, which is already set above, for grid-based level types;
        // healthOffset must follow so full health fills the bar's original width. Example: scale x
        // 1.5 and health 3 give an offset of 0.5, so after one point of damage the width is 1.0.
        lifes = GetHealth();

        healthOffset = HealthProgressBar.transform.localScale.x / lifes;

        UpdateHealthProgress();

        // Destroyed mesh for this upgrade level, parented beside the turret at the same position
        // and hidden until the turret dies.
        destoryObject = (GameObject)Instantiate(Resources.Load("Prefabs/BaseBuilder/Props/UpgradeMesh/WallTurrets/Destroyed/" + GetDestroyedVersionName()));
        destoryObject.transform.SetParent(this.gameObject.transform.parent, false);
        destoryObject.transform.position = this.gameObject.transform.position;
        destoryObject.SetActive(false);
        
    }

    /// <summary>
    /// Hides the shoot icon and shows the hack icon only for a live, unhacked turret in the room
    /// the camera follows.
    /// </summary>
    void EnterARMode()
    {
        CheckAndEnableButton(false, shootIcon);

        if (!isTurretHacked && !isTurretDead && turretComponent.roomSizeCollider != null)
        {

            if (turretComponent.roomSizeCollider == LevelManager.Instance.cameraController.roomFollow)
            {
                CheckAndEnableButton(true, hackIcon);
            }

        }

    }

    /// <summary>
    /// Only hides the hack icon; Update shows the shoot icon again on the next frame if conditions
    /// allow.
    /// </summary>
    void ExitARMode()
    {
        CheckAndEnableButton(false, hackIcon);
    }

    /// <summary>
    /// Instantiates the icon prefab under the turret, centered above the collider by half its
    /// height. Example: bounds y from 2 to 6 put the icon at y = 6 + 2 = 8. The root starts
    /// inactive, and the Clickable returned lives on its child "AnimObject", so visibility is
    /// toggled on that child's parent.
    /// </summary>
    Clickable CreateButton(ClickableType type, string weaponSpriteName, string name)
    {
        string path = "Prefabs/DevPrefabs/ActionIcon_Anim";
        GameObject _iconObject = Instantiate(Resources.Load(path)) as GameObject;
        _iconObject.transform.SetParent(transform);
        _iconObject.transform.position = new Vector3(turretBoxCollider.bounds.center.x, turretBoxCollider.bounds.max.y + (turretBoxCollider.bounds.size.y / 2), 0f);
        GameObject _iconGameObject = _iconObject.transform.Find("AnimObject").gameObject;

        Sprite _setIcon = Resources.Load<Sprite>("Sprites/sp_icons/" + weaponSpriteName);
        _iconObject.transform.localScale = new Vector3(1f, 1f, 4f);
        _iconObject.name = "Icon";
        _iconObject.SetActive(false);
        var iconObject = _iconGameObject.GetComponent<Clickable>();
        iconObject.clickType = type;
        iconObject.iconSprite.GetComponent<SpriteRenderer>().sprite = _setIcon;
        iconObject.name = name;

        return iconObject;
    }

    /// <summary>
    /// Changes visibility and singleActionController's current clickable only when the state
    /// actually flips, so Update can call it every frame without resetting the controller
    /// repeatedly. A null button is ignored, which is how the hack icon stays gone after a hack.
    /// </summary>
    void CheckAndEnableButton(bool status, Clickable button)
    {
        if (status == true)
        {
            if (button != null)
            {
                if (!button.gameObject.transform.parent.gameObject.activeInHierarchy)
                {
                    button.gameObject.transform.parent.gameObject.SetActive(true);
                    LevelManager.Instance.singleActionController.CurrentClickableObject = button;
                }
            }
        }
        else
        {
            if (button != null)
            {
                if (button.gameObject.transform.parent.gameObject.activeInHierarchy)
                {
                    button.gameObject.transform.parent.gameObject.SetActive(false);
                    LevelManager.Instance.singleActionController.CurrentClickableObject = null;
                }
            }
        }
    }

    void HackTurret()
    {
        // Looks up the hack item in the session's armory first and falls back to the static data
        // holder.
        ArmoryModel hackObject = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory("o94");
        if (hackObject == null)
        {
            hackObject = GameManager.Instance.skDataHolder.GetArmory("o94");

        }

        // A turret whose level is above the hack item's level cannot be hacked; the popup shows
        // and nothing else happens.
        if (GetCurrentUpgradeLevel() > hackObject.objectLevel)
        {
            EnableTextPopUp();
            return;
        }

        // The AR button stays disabled until loadingCompleted turns it back on.
        LevelManager.Instance.mainDriver.EnableArButton(false);
        selectHackableObject();

        CheckAndEnableButton(false, hackIcon);
        // Nulling the icon makes every later CheckAndEnableButton on it a no-op, so the hack icon
        // never reappears.
        hackIcon = null;
        LevelManager.Instance.playerController.SetARHackTrigger();
        // Hack duration comes from the upgrade table; the bar's event calls loadingCompleted when
        // it finishes.
        bar.ShowLoadingBar(GetHackTime());

        LevelManager.Instance.ShowComputerHackEffect(new Vector3(turretBoxCollider.bounds.center.x,
                                                                 turretBoxCollider.bounds.max.y + turretBoxCollider.bounds.size.y,0f));
        // Nothing is recorded during replay playback. Otherwise a stationary movement entry at the
        // player's position is saved first, then the hack entry keyed by turretId.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData data = new PlayerData();
            data.movementDirection = Vector2.zero;
            data.playerPosition = LevelManager.Instance.playerController.transform.position;
            data.actionType = PlayerData.ActionType.Movement;
            data.movementType = PlayerData.MovementType.None;
            data.touchState = TouchState.Ended;
            GameManager.Instance.replayManager.saveSlots(data);

            SentryGunData arData = new SentryGunData();
            arData.sentryGunIndex = turretId;
            arData.actionType = SentryGunData.ActionType.WallTurretHack;
            GameManager.Instance.replayManager.saveSlots(arData);
        }

        turretRange.sprite = hackedprite;
    }

    /// <summary>
    /// The branch is chosen by camera state at click time: in AR mode it hacks if the main driver
    /// allows, otherwise the player shoots this turret.
    /// </summary>
    void OnClickedShootButton(GameObject obj)
    {

        if (LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode)
        {
            if (LevelManager.Instance.mainDriver.CanHackInArMode())
            {
                HackTurret();
            }
        }
        else
        {
            LevelManager.Instance.playerController.ShootWallTurret(this);
        }

    }

    /// <summary>
    /// Marks the turret hacked directly, without the progress bar, replay recording or AR-button
    /// changes.
    /// </summary>
    public void SetSentryGunHackParameters()
    {
        isTurretHacked = true;
        CheckAndEnableButton(false, hackIcon);
    }

    /// <summary>
    /// Runs once per turn. It clears any aim line, then fires at the player only if a target was
    /// set, no shot is in progress and the turret is not hacked; otherwise it stops firing.
    /// </summary>
    public void UpdateWallTurretTurn()
    {
        if (isTurretDead)
            return;

        if (TrajectoryLine != null)
        {
            Destroy(TrajectoryLine);
            TrajectoryLine = null;
        }

        if (!isTurretDead && isPlayertargeted == true && isShooting == false && !isTurretHacked)
        {
            targetObject = player.gameObject;
            Shoot(true);
        }
        else
        {
            StopShoot();
        }
    }

    void Update()
    {
        if (isBaseBuilder)
            return;
        // Icons are managed only for the room the camera follows. Outside AR mode the shoot icon
        // appears just for gun-type weapons, and the hack icon is kept hidden.
        if (turretComponent.roomSizeCollider != null &&
            turretComponent.roomSizeCollider == LevelManager.Instance.cameraController.roomFollow
            && isTurretHacked == false && isTurretDead == false)
        {
            if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode)
            {
                if (LevelManager.Instance.playerController.weaponType == WeaponType.Gun || LevelManager.Instance.playerController.weaponType == WeaponType.AutomaticRiffle ||
                    LevelManager.Instance.playerController.weaponType == WeaponType.UmbrellaGun)
                {
                    CheckAndEnableButton(true, shootIcon);
                }
                else
                {
                    CheckAndEnableButton(false, shootIcon);
                }

                CheckAndEnableButton(false, hackIcon);
            }

        }
        else
        {
            CheckAndEnableButton(false, shootIcon);
        }

        // The hack marker never stays visible after leaving AR mode.
        if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && hackImage.activeInHierarchy)
        {
            hackImage.SetActive(false);
        }


        if (turretComponent.roomSizeCollider != null)
        {
            if (turretComponent.roomSizeCollider == LevelManager.Instance.cameraController.roomFollow &&
                LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode &&
                isTurretHacked == false && isTurretHacked == false && LevelManager.Instance.mainDriver.CanHackInArMode())
            {
                // The marker is shown only when inactive, so the looping scale tween is not
                // started again every frame.
                if (!hackImage.activeInHierarchy)
                {
                    selectHackableObject();
                }


                if (Input.GetMouseButtonDown(0))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    // Only colliders on the WallTurret layer are tested; several turrets may be
                    // hit, and the loop looks for this one.
                    RaycastHit2D[] hit = Physics2D.RaycastAll(ray.origin, ray.direction, Mathf.Infinity, 1 << LayerMask.NameToLayer("WallTurret"));
                    for (int i = 0; i < hit.Length; i++)
                    {
                        if (hit[i] != null && hit[i].collider != null && hit[i].collider.gameObject == turretBoxCollider.gameObject)
                        {
                            // An exact type match, so other collider types on the same object do
                            // not start a hack.
                            if (hit[i].collider.GetType() == typeof(BoxCollider2D))
                            {
                                HackTurret();
                                break;
                            }
                        }
                    }
                }
            }
        }

        // A hacked turret outside AR mode scans 8 units left and right from its collider-center
        // height for enemies in the same room. A left hit sets isShooting, so the right check is
        // skipped that frame.
        if (isTurretHacked && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode)
        {

            Vector3 raycastStartPosition = new Vector3(transform.position.x, turretBoxCollider.bounds.center.y, turretBase.transform.position.z);

            int raycastEnemyLayerMask = LayerMask.NameToLayer("Enemy");
            LayerMask enemyMask = 1 << raycastEnemyLayerMask;
            float maxRange = 8f;

            RaycastHit2D hit = Physics2D.Raycast(raycastStartPosition, Vector3.left, maxRange, enemyMask);
            if (hit != null
                && hit.collider != null)
            {
                GameObject gameobj = hit.collider.gameObject;
                EnemyPatrol enemy = gameobj.GetComponentInParent<EnemyPatrol>();
                if (enemy != null && !enemy.isEnemyDied &&
                    enemy.roomSizeCollider == turretComponent.roomSizeCollider && !isShooting)
                {
                    EnemyEnterGunRegion(enemy);
                }


            }

            hit = Physics2D.Raycast(raycastStartPosition, Vector3.right, maxRange, enemyMask);
            if (hit != null
                && hit.collider != null)
            {
                GameObject gameobj = hit.collider.gameObject;
                EnemyPatrol enemy = gameobj.GetComponentInParent<EnemyPatrol>();
                if (enemy != null && !enemy.isEnemyDied &&
                    enemy.roomSizeCollider == turretComponent.roomSizeCollider && !isShooting)
                {
                    EnemyEnterGunRegion(enemy);
                }


            }
        }

    }

    /// <summary>
    /// Removes itself from the time manager first, so it also works when called back as a timer; it
    /// bails out if either side is dead.
    /// </summary>
    void TargetPlayer()
    {
        timeManager.RemoveTimer(TargetPlayer);
        if (player.isDead || isTurretDead)
            return;

        Bounds playerBounds = player.PlayerBoxCollider.bounds;
        // Aims at the player's center x, 3.5 above the player's pivot. Example: center x 10 and
        // pivot y 2 give (10, 5.5).
        targetPosition = new Vector3(playerBounds.center.x, player.transform.position.y + 3.5f, player.transform.position.z);
        
        //going to project a ray from the turret towards the player
        //if it hits a abstacle set the cross hair on obstacle hit pos 
        Vector3 sourceRaycastPosition = playerBounds.center;
        
        // The ray starts at the turret's collider center, using the player's z, and points toward
        // the player's center; a Ground hit moves the aim point onto the obstacle, keeping z.
        Vector3 targetRaycastPosition = new Vector3(turretBoxCollider.bounds.center.x, 
                                                    turretBoxCollider.bounds.center.y,
                                                    playerBounds.center.z);
        int groundLayer = LayerMask.NameToLayer("Ground");
        LayerMask groundLayerMask = 1 << groundLayer;
        Vector3 direction = sourceRaycastPosition - targetRaycastPosition;
        
        RaycastHit2D raycastHit = Physics2D.Raycast(targetRaycastPosition, direction, Mathf.Infinity, groundLayerMask);
        if(raycastHit != null &&
           raycastHit.collider != null)
        {
            GameObject obj = raycastHit.collider.gameObject;
            if (obj.layer == groundLayer)
            {
                targetPosition = new Vector3(raycastHit.point.x,
                                             raycastHit.point.y,
                                             targetPosition.z);
            }
        }
        

        // These flags are set before the gun turns; SetGunDirection's completion clears
        // isSentryGunTargeting again.
        player.isSentryGunTargeting = true;
        player.IsPlayerInCombatMode = true;
        isPlayertargeted = true;
        player.PlayerTargeted();

        SetGunDirection(true);
        // The shot itself waits for UpdateWallTurretTurn, which requires isPlayertargeted set
        // here.
        timeManager.Pause();

    }

    /// <summary>
    /// The base Animator is disabled so it cannot override the tweened rotation; it is re-enabled
    /// by StartShoot for enemy shots or by PlayerExitTurretRegion.
    /// </summary>
    void SetGunDirection(bool isPlayer)
    {
        turretBase.GetComponent<Animator>().enabled = false;

        Vector3 position = turretBase.transform.position;

        float rotationDegree = 0f;
        //In case the turret is facing left
        if (transform.parent.eulerAngles.y == 180f)
        {
            rotationDegree = 180f;
        }
        // Angle from the base to the target in degrees. Example: a target 4 right and 4 above
        // gives 45°.
        var n = Mathf.Atan2(targetPosition.y - position.y, targetPosition.x - position.x) * Mathf.Rad2Deg;
        var tween = Go.to(turretBase.transform, 0.2f, new GoTweenConfig()
         .localRotation(Quaternion.Euler(new Vector3(0, rotationDegree, n)), false));
        tween.setOnCompleteHandler((r) =>
        {
            // For the player it only draws the aim line and hands the turn back; for an enemy it
            // fires as soon as the turn ends.
            if (isPlayer)
            {
                if (TrajectoryLine != null)
                {
                    Destroy(TrajectoryLine);
                    TrajectoryLine = null;
                }

                TrajectoryLine = new GameObject();
                TrajectoryLine.transform.position = gunSmokeAnim.transform.position;
                TrajectoryLine.AddComponent<LineRenderer>();
                LineRenderer lr = TrajectoryLine.GetComponent<LineRenderer>();
                lr.material = lineMaterial;
                lr.sortingLayerName = "UI";
                lr.SetWidth(0.2f, 0.2f);
                lr.SetColors(Color.red, Color.red);
                lr.SetPosition(0, BulletPosition.transform.position);
                lr.SetPosition(1, targetPosition);
                player.isSentryGunTargeting = false;
                player.EnablePlayerTurnIndicator();

            }
            else
            {
                Shoot(false);
            }

            // The tween is destroyed from its own completion handler once it has run.
            tween.destroy();
        });
    }

    /// <summary>
    /// isShooting is set before the coroutine starts, so Update and the region callbacks do not
    /// start another shot meanwhile.
    /// </summary>
    void Shoot(bool isPlayer)
    {
        gunSmokeAnim.GetComponent<Animator>().SetTrigger("WallTurretFire");
        isShooting = true;

        StartCoroutine(StartShoot(isPlayer));
    }

    IEnumerator StartShoot(bool isPlayer)
    {
      
        LevelManager.Instance.ShowMachineGunEffect(gunSmokeAnim.transform.position);
        gunWeapon.enemyGunPosition = BulletPosition.transform.position;
        gunWeapon.Shoot();
        // Yields one frame before the follow-up steps.
        yield return new WaitForSeconds(0f);
        // StopShoot is invoked by name, so renaming it would silently stop this call.
        Invoke("StopShoot", 0.1f);
        isPlayertargeted = false;

        if (!isTurretDead)
        {
            if (isPlayer)
            {
                if (turretComponent.roomSizeCollider != null)
                {
                    // A shot at the player alerts every enemy on the floor of this turret's room.
                    LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheCurrentFloor(turretComponent.roomSizeCollider.gameObject);
                }

                // The gun returns to zero rotation, then aims again only if the player is still
                // detected and the turret is unhacked; otherwise the aim line is removed.
                var tween = Go.to(gun.transform, 0.2f, new GoTweenConfig()
                    .localRotation(Quaternion.Euler(new Vector3(0, 0, 0)), false));
                tween.setOnCompleteHandler((r) =>
                {
                    if (!isTurretHacked && playerDetected)
                    {
                        TargetPlayer();
                    }
                    else
                    {
                        if (TrajectoryLine != null)
                        {
                            Destroy(TrajectoryLine);
                            TrajectoryLine = null;
                        }
                    }

                    tween.destroy();
                });
            }
        }

        yield return new WaitForSeconds(1.1f);

        // Only enemy shots restore the idle base animation here; after a player shot the Animator
        // stays off until the player leaves.
        if(!isPlayer)
            turretBase.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Clears the shooting flag, returns the smoke to idle, hides the muzzle effect and removes any
    /// aim line.
    /// </summary>
    void StopShoot()
    {
        isShooting = false;
        gunSmokeAnim.GetComponent<Animator>().SetTrigger("WallTurretIdle");
        LevelManager.Instance.DisableMachineGunEffect();
        if (TrajectoryLine != null)
        {
            Destroy(TrajectoryLine);
            TrajectoryLine = null;
        }
    }

    /// <summary>
    /// Handles any collider entering the region. A hacked turret outside AR mode reacts to the
    /// Enemy layer; otherwise only the player's BoxCollider2D in the followed room counts. The
    /// player must be active, not dashing, and either grounded or paused mid-jump.
    /// </summary>
    public void PlayerEnterTurretRegion(Collider2D other)
    {

        if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode &&
            isTurretHacked == true)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                EnemyEnterGunRegion(other.gameObject.GetComponentInParent<EnemyPatrol>());
            }
        }
        else
        {
            if (other.GetComponentInParent<PlayerControl>() != null &&
            other.GetType() == typeof(BoxCollider2D) &&
            turretComponent.roomSizeCollider != null &&
            turretComponent.roomSizeCollider == LevelManager.Instance.cameraController.roomFollow &&
            playerDetected == false && isTurretDead == false)
            {
                if (player.IsActive && player.isDashing == false)
                {
                    if ((player.IsJumping == true &&
                       player.isPaused == true) ||
                       (player.IsGrounded == true &&
                       player.IsJumping == false))
                    {
                        // No new target is taken while a shot or an earlier target is pending.
                        if (isShooting == false && isPlayertargeted == false)
                        {
                            playerDetected = true;
                            TargetPlayer();
                        }

                    }
                }
            }
        }

    }

    /// <summary>
    /// Clearing playerDetected stops StartShoot from re-targeting the player. isShooting is set at
    /// once so Update's scans skip this turret until the shot ends.
    /// </summary>
    void EnemyEnterGunRegion(EnemyPatrol enemy)
    {
        if (enemy != null &&
            !enemy.isEnemyDied)
        {
            playerDetected = false;
            targetPosition = enemy.boxCollider.bounds.center;
            targetObject = enemy.gameObject;

            SetGunDirection(false);
            isShooting = true;
            enemy.attackedByGun = true;
        }

    }

    void EnemyExitGunRegion()
    {
        StopShoot();

    }

    /// <summary>
    /// Damage comes from the player's damage count. At zero health the turret is marked dead, stops
    /// firing, releases combat mode, and hides its range and icons before being replaced by its
    /// destroyed version.
    /// </summary>
    public void CheckAndDie()
    {
        int damageCount = player.GetDamageCount(null);
        ReduceHealth(damageCount);
        if (lifes <= 0)
        {
            isTurretDead = true;
            playerDetected = false;
            StopShoot();
            player.IsPlayerInCombatMode = false;
            turretRange.gameObject.SetActive(false);

            CheckAndEnableButton(false, shootIcon);
            CheckAndEnableButton(false, hackIcon);

            GameManager gameManager = GameManager.Instance;
            if (gameManager != null)
            {
                // In PVP the destruction is also applied through the damage controller and marked
                // on the grid item's model.
                if (gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
                    gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
                {
                    //need to damage npc also
                    if (LevelManager.Instance.damageController != null)
                    {
                        LevelManager.Instance.damageController.performDamage("o10", "oc5");
                    }
                    GridItem gi = transform.parent.GetComponent<GridItem>();
                    if (gi != null)
                    {
                        gi.gridItemModel.isDamaged = true;
                    }
                }
            }

            ShowDestoryEffect();

        }
    }

    /// <summary>
    /// The destroyed mesh and explosion are siblings under the parent, so they stay visible after
    /// this object is disabled and deactivated; the quest counts one destroyed turret.
    /// </summary>
    private void ShowDestoryEffect()
    {
        destoryObject.SetActive(true);
        destroyEffect.SetActive(true);
        this.gameObject.GetComponent<WallTurret>().enabled = false;
        this.gameObject.SetActive(false);

        GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.DestroyWallTurret, 1, WeaponType.None, BluePrintModel.BluePrintType.None, null);
    }


    /// <summary>
    /// Any player box collider leaving resets detection, removes the aim line, resumes the base's
    /// idle animation and ends combat mode.
    /// </summary>
    public void PlayerExitTurretRegion(Collider2D other)
    {
        if (other.GetComponentInParent<PlayerControl>() != null &&
          other.GetComponent<BoxCollider2D>() != null)
        {
            playerDetected = false;
            if (TrajectoryLine != null)
            {
                Destroy(TrajectoryLine);
                TrajectoryLine = null;
            }

            turretBase.GetComponent<Animator>().enabled = true;
            player.IsPlayerInCombatMode = false;
        }

    }

    /// <summary>
    /// Clamped at zero. Example: health 2 and damage 5 give -3, stored as 0.
    /// </summary>
    public void ReduceHealth(int damageCount)
    {
        lifes -= damageCount;
        if (this.lifes < 0)
        {
            this.lifes = 0;
        }
        UpdateHealthProgress();
    }

    /// <summary>
    /// There is no upper limit, so the bar can grow wider than its full-health width.
    /// </summary>
    public void AddHealth(int life)
    {
        lifes += life;
        UpdateHealthProgress();
    }

    /// <summary>
    /// Bar width is health × healthOffset; the text shows the number.
    /// </summary>
    void UpdateHealthProgress()
    {
        Vector3 tempScale = HealthProgressBar.transform.localScale;
        tempScale.x = lifes * healthOffset;
        HealthProgressBar.transform.localScale = tempScale;
        HealthText.text = string.Empty + lifes;
    }

    /// <summary>
    /// The level is chosen by level type: the upgradeLevel field in campaign levels, the grid
    /// item's objectLevel for PVP, play test, replay and profile view, and 1 otherwise. GetHealth,
    /// GetHackTime and GetCurrentUpgradeLevel use the same selection, so changes must be kept in
    /// step.
    /// </summary>
    public int GetTurretDamageValue()
    {
        int damageValue = 0;
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                upgradeLevel
            );
            damageValue = upgradeInfo.damage;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
                GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ||
                GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
        {
            // Reads the level from the GridItem on the parent of the WallTurretComponent's object.
            int level = turretComponent.transform.parent.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                level
            );
            damageValue = upgradeInfo.damage;
        }
        else
        {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                1
            );
            damageValue = upgradeInfo.damage;
        }

        return damageValue;

    }

    /// <summary>
    /// Starting health, with the level selected as in GetTurretDamageValue.
    /// </summary>
    private int GetHealth()
    {
        int health = 0;
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                upgradeLevel
            );
            health = upgradeInfo.health;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
        {
            int level = turretComponent.transform.parent.gameObject.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                level
            );
            health = upgradeInfo.health;
        }
        else
        {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                1
            );
            health = upgradeInfo.health;
        }

        return health;

    }

    /// <summary>
    /// Hack bar duration in the same units ShowLoadingBar takes, with the same level selection.
    /// </summary>
    float GetHackTime()
    {
        float hackTime = 0f;
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                upgradeLevel
            );
            hackTime = upgradeInfo.hackTime;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
        {
            int level = turretComponent.transform.parent.gameObject.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                level
            );
            hackTime = upgradeInfo.hackTime;
        }
        else
        {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(
                "oc5",
                "o199",
                1
            );
            hackTime = upgradeInfo.hackTime;
        }

        return hackTime;
    }

    /// <summary>
    /// Shows the marker and loops its scale between 4 and 3.3 over one second.
    /// </summary>
    void selectHackableObject()
    {
        hackImage.SetActive(true);
        iTween.ScaleTo(hackImage, iTween.Hash("x", 3.3f, "y", 3.3f, "time", 1, "loopType", iTween.LoopType.loop));
    }

    void OnHackCompleted(HackObjectType type)
    {
        isTurretHacked = true;
        
    }

    /// <summary>
    /// Bar completion: resets the bar, marks the turret hacked, hides the marker, re-enables the AR
    /// button disabled in HackTurret, adds to the hack count and hides the hack effect after a
    /// delay.
    /// </summary>
    void loadingCompleted(GameObject obj)
    {
        bar.ResetBar();
        isTurretHacked = true;
        hackImage.SetActive(false);
        LevelManager.Instance.mainDriver.EnableArButton(true);
        LevelManager.Instance.mainDriver.UpdateArModeHackCount();
        LevelManager.Instance.DisableComputerHackEffectWithDelay();


    }
    #endregion

    /// <summary>
    /// The saved data is ignored; the recorded click is replayed, so the result depends on the
    /// camera state now (hack in AR mode, shoot otherwise).
    /// </summary>
    public void ProcessTurretActionInReplay(SentryGunData data)
    {
      
        OnClickedShootButton(gameObject);
    }

    /// <summary>
    /// Returns the same level used for the upgrade table lookups, so HackTurret compares like with
    /// like.
    /// </summary>
    private int GetCurrentUpgradeLevel()
    {
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            return upgradeLevel;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ||
                 GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE)
        {

            return turretComponent.transform.parent.gameObject.GetComponent<GridItem>().gridItemModel.objectLevel;
        }
        return 1;
    }

    public void EnableTextPopUp()
    {

        Vector3 rotation = transform.parent.eulerAngles;
        // An unrotated parent forces a positive x scale on the popup; other rotations leave its
        // scale unchanged.
        if (rotation.y == 0)
        {
            textPopUp.transform.localScale = new Vector3(Mathf.Abs(textPopUp.transform.localScale.x), textPopUp.transform.localScale.y, textPopUp.transform.localScale.z);
        }
        textPopUp.SetActive(true);
        // Hidden after 1.5 seconds through a name-based Invoke, so the method name must stay as it
        // is.
        Invoke("DisableTextPopUp", 1.5f);
    }

    public void DisableTextPopUp()
    {
        textPopUp.SetActive(false);
    }

    /// <summary>
    /// Zero-pads levels below 10. Example: 3 gives "SM_WallTurret_D_LVL03" and 12 gives
    /// "SM_WallTurret_D_LVL12".
    /// </summary>
    string GetDestroyedVersionName()
    {
        string upgradeLevelString = string.Empty + upgradeLevel;
        if (upgradeLevel < 10)
        {
            upgradeLevelString = "SM_WallTurret_D_LVL0" + upgradeLevel;
        }
        else
        {
            upgradeLevelString = "SM_WallTurret_D_LVL" + upgradeLevel;
        }
        return upgradeLevelString;
    }
}
