/*
 * A turret component that, in a live level, watches its trigger area for the player, aims and
 * fires at them, and can be hacked through an AR camera mode so it attacks enemies instead.
 * Outside a level (no LevelManager) it only fits its range overlays to the building grid and shows
 * repair state. Start wires up helper prefabs, action icons and camera events; Update and the 2D
 * trigger callbacks then drive targeting, and the chained tweens in SetGunDirection plus the
 * StartShoot coroutine carry a shot through aiming, line drawing and firing. Shared flags such as
 * playerDetected, isPlayertargeted, isShooting, isSentryGunHacked and isSentryGunDied gate each
 * step, while health comes from upgrade data and drops through CheckAndDie.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static CameraController;
using static Gun;

public class SentryGun : MonoBehaviour {
    /// <summary>
    /// Taken from LevelManager in Start, so it is only set in a live level; the targeting methods
    /// read its state and collider.
    /// </summary>
    PlayerControl player;
    TimeManager timeManager;
    [HideInInspector]
    public GameObject targetObject;
    [HideInInspector]
    public Vector3 targetPosition;
    [HideInInspector]
    public GameObject TrajectoryLine;
    public BoxCollider2D GunBoxCollider;
    public GameObject gun;
    public GameObject gunSmokeAnim;
    public Material lineMaterial;
    public Gun gunWeapon;
    public GameObject sentryGunBase;
    public GameObject destoryedBase;
    /// <summary>
    /// Index 0 is the muzzle point given to gunWeapon; its parent's position is where the
    /// trajectory line starts.
    /// </summary>
    public GameObject[] BulletPositions;
    [HideInInspector]
    public long sentryId;
    [HideInInspector]
    public bool isSentryGunDied;
    [HideInInspector]
    public bool isSentryGunHacked;
    [HideInInspector]
    public bool playerDetected;
    [HideInInspector]
    public bool isPlayertargeted;
    private GridItem gridItem;
    private CustomDragHandler customDrag;
    /// <summary>
    /// Local x offsets of the RightRange and LeftRange children and half the range sprite's world
    /// width, which GunRangeControl adds to the grid cell index.
    /// </summary>
    private float x_shift_right_range;
    private float x_shift_left_range;
    private float range_sprite_width_half;
    private Material leftRangeMaterial;
    private Material rightRangeMaterial;
    private HealthBar bar;
    public GameObject Arrow;
    private GameObject hackImage;
    private GameObject parent;
    private BoxCollider2D roomSizeCollider;
    private Transform main_parent_Transform;
    private Clickable shootIcon;
    private Clickable hackIcon;
    public Animator animator;
    public int upgradeLevel = 1;
    private GoTween arrowTween;
    int tapNholdDuration = 2;
    Vector3 camDefaultPos = new Vector3(0, 0, 0);
    /// <summary>
    /// Starts at 3 but Awake or Start replaces it with upgrade health; damage lowers it and the
    /// health bar is scaled from it.
    /// </summary>
    int lifes = 3;
    public Sprite sentryGunAlerted;
    public Sprite sentryGunHacked;
    public SpriteRenderer[] rangeSprites;
    //health bar indicator
    public GameObject[] HealthPoints;
    public GameObject HealthBg;
    public GameObject HealthProgressBar;
    public TextMesh HealthText;
    /// <summary>
    /// Health bar x scale per health point, so full health gives the bar's original width. For
    /// example, scale 2 and 4 health gives 0.5; after 1 damage the bar is 3 × 0.5 = 1.5 wide.
    /// </summary>
    private float healthOffset;
    private GameObject textPopUp;
    public GameObject destroyEffect;
    GameObject repair;
    GameObject repairAnim_gameObject;
    /// <summary>
    /// Seconds the repair effect stays on in PlayRepairAnim.
    /// </summary>
    int repairAnimLength = 6;
    /// <summary>
    /// Scales how much of the range overlay is cut off when it runs past the grid edge in
    /// GunRangeControl.
    /// </summary>
    float rangeOffset = 0.48f;

    //direction of the gun, by default it is left
    public bool isRightFacing;
    /// <summary>
    /// Set true in Start; FixedUpdate returns early while it is false.
    /// </summary>
    private bool canTrackPlayer;
    private bool isShooting = false;
    /// <summary>
    /// When false, destroying or hacking this turret does not add to the in-game quest counts.
    /// </summary>
    public bool canUpdateQuest = true;
    private bool isVisible;

    /// <summary>
    /// Returns at once in a live level, so the rest only prepares the builder view: grid item, drag
    /// handler, range overlays, repair panel and level-1 health. Reading .material gives each range
    /// renderer its own material instance, so fill changes affect only this turret.
    /// </summary>
    void Awake() {
        if (LevelManager.Instance != null) {
            return;
        }

        // The turret sits two levels below the prefab root, which holds the range sprites, repair
        // panel, repair effect and grid components.
        main_parent_Transform = this.transform.parent.parent;
        gridItem = main_parent_Transform.GetComponentInParent<GridItem>();
        customDrag = main_parent_Transform.GetComponentInParent<CustomDragHandler>();

        var left_range_transform = main_parent_Transform.Find("LeftRange");
        x_shift_left_range = left_range_transform.localPosition.x;
        leftRangeMaterial = left_range_transform.GetComponent<SpriteRenderer>().material;

        var right_range_transform = main_parent_Transform.Find("RightRange");
        x_shift_right_range = right_range_transform.localPosition.x;
        rightRangeMaterial = right_range_transform.GetComponent<SpriteRenderer>().material;
        // Half the right range sprite's world width; both overlays are assumed to be the same
        // width in GunRangeControl.
        range_sprite_width_half = right_range_transform.GetComponent<SpriteRenderer>().bounds.size.x / 2;

        repair = main_parent_Transform.Find("RepairPanel").gameObject;
        repairAnim_gameObject = main_parent_Transform.Find("FX_Repairing").gameObject;
        repairAnimLength = 6;
        repairAnim_gameObject.SetActive(false);
        // The builder view always shows level-1 health; healthOffset is then derived from it so
        // the bar starts full.
        UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", 1);
        lifes = upgradeInfo.health;
        healthOffset = HealthProgressBar.transform.localScale.x / lifes;
        UpdateHealthProgress();
    }

    // Use this for initialization
    void Start() {
        // Falls back to a child of the parent named FX_SentryGunExplosion when nothing was
        // assigned; it is hidden in both modes until the turret dies.
        if (destroyEffect == null) {
            destroyEffect = this.transform.parent.Find("FX_SentryGunExplosion").gameObject;
        }
        destroyEffect.SetActive(false);
        
        if (LevelManager.Instance != null) {
            // The circle collider is the detection area that feeds the trigger callbacks, and its
            // radius is reused as the ray length for enemy and glass checks.
            GetComponent<CircleCollider2D>().enabled = true;
            player = LevelManager.Instance.playerController;
            timeManager = LevelManager.Instance.timeManager;
            timeManager.OnPause += HandlePause;
            timeManager.OnResume += HandleResume;

            //Initializing values
            playerDetected = false;
            isShooting = false;
            canTrackPlayer = true;

            //instantiating hacker
            bar = ((GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/TimeIndicatorBar"))).GetComponent<HealthBar>();
            bar.gameObject.SetActive(false);
            bar.transform.SetParent(gun.transform, false);
            bar.OnEventTriggered += loadingCompleted;

            //instantiating hack sign
            hackImage = (GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/HackImage"));
            hackImage.transform.SetParent(gun.transform, false);
            hackImage.SetActive(false);
            // Starts at scale 4; selectHackableObject loops it toward 3.3 to make it pulse.
            hackImage.transform.localScale = new Vector3(4f, 4f, 4f);

            //creating text popup
            textPopUp = (GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/TextPopUp"));
            textPopUp.transform.SetParent(gun.transform.parent.transform, false);
            textPopUp.SetActive(false);
            textPopUp.transform.localPosition = new Vector3(0, 10, 0);
            // Forces the popup's own x scale positive after it is parented.
            textPopUp.transform.localScale = new Vector3(Mathf.Abs(textPopUp.transform.localScale.x), textPopUp.transform.localScale.y, textPopUp.transform.localScale.z);

            // A positive y rotation on the gun's parent means the turret is turned, so the bar and
            // hack sign are placed on the other side of the gun.
            Vector3 rot = this.GunBoxCollider.transform.parent.transform.eulerAngles;
            //setting up parameters according to gun automatic rotation
            if (rot.y > 0) {
                bar.transform.localPosition = new Vector3(5f, 7f, 0f);
                 hackImage.transform.localPosition = new Vector3(-3.21f, 2.44f, 0f);
            } else {
                bar.transform.localPosition = new Vector3(-5f, 7f, 0f);
                 hackImage.transform.localPosition = new Vector3(-1.9f, 2.44f, 0f);
            }
            // Must run before anything compares roomSizeCollider with the camera's followed room;
            // if no room is found those checks all fail.
            CalculateBounds();
            //range sprite renderers
            if (rangeSprites[0] == null) {
                rangeSprites[0] = base.transform.parent.transform.parent.Find("RightRange").GetComponent<SpriteRenderer>();
            }
            if (rangeSprites[1] == null) {
                rangeSprites[1] = base.transform.parent.transform.parent.Find("LeftRange").GetComponent<SpriteRenderer>();
            }
            //adding sentry gun to sentrygun data list
            LevelManager.Instance.enemyController.sentryGunsList.Add(this);


            GunRangeControl();

            //shootIcon
            shootIcon = CreateButton(ClickableType.kActionSentryGunShoot, "SP_gun", "shoot");
            shootIcon.OnClick += OnClickedShootButton;

            //hack sentry gun action icon
            hackIcon = CreateButton(ClickableType.kActionSentryGunShoot, "SP_hack", "hack");
            hackIcon.OnClick += OnClickedShootButton;

            // Only the hack icon's renderers move to the AREffected layer.
            SpriteRenderer[] renderer = hackIcon.GetComponentsInChildren<SpriteRenderer>();
            //changing layer of the hack and shoot action icon.
            foreach (SpriteRenderer render in renderer) {
                render.gameObject.layer = LayerMask.NameToLayer("AREffected");
            }

            // Entering AR mode may show the hack icon and always hides the shoot icon; leaving it
            // hides the hack icon.
            LevelManager.Instance.cameraController.OnEnterARMode += EnterARMode;
            LevelManager.Instance.cameraController.OnExitARMode += ExitARMode;
            // Must be set before GetHealth below, because in PVP-type levels GetHealth reads the
            // GridItem on this object.
            parent = this.transform.parent.transform.parent.gameObject;
            //health bar indicator
            lifes = GetHealth();
            healthOffset  = HealthProgressBar.transform.localScale.x/lifes;
            UpdateHealthProgress();

            // The destroyed prefab is picked by upgradeLevel; it is placed at the local origin,
            // keeping its world z as local z, and stays hidden until ShowDestroyEffect.
            destoryedBase = (GameObject)Instantiate(Resources.Load("Prefabs/BaseBuilder/Props/UpgradeMesh/SentryGun/Destroyed/" + GetDestroyedVersionName()));
            destoryedBase.transform.SetParent(gameObject.transform.parent, false);
            destoryedBase.transform.localPosition = new Vector3(0, 0, destoryedBase.transform.position.z);
            destoryedBase.SetActive(false);
        }
    }
    /// <summary>
    /// Opens the repair screen with this item's grid model, root object and current upgrade model,
    /// starts the repair effect and hides the repair button.
    /// </summary>
    public void RepairButtonClick(GameObject go) {
        GameObject repairScreen = GameManager.Instance.uiManager.CreateScreen("Upgarde/RepairScreen", false);
        repairScreen.transform.SetAsLastSibling();
        repairScreen.GetComponent<RepairScreen>().Init(gridItem.gridItemModel, main_parent_Transform.gameObject, this.gridItem.currentObjectUpgradeModal);
        EnableRepairAnim(true);
        RepairButtonControl(false);
    }
    /// <summary>
    /// The panel is shown only when status is true and the grid model is flagged damaged; every
    /// other case hides it.
    /// </summary>
    public void RepairButtonControl(bool status) {
        if (!status || !gridItem.gridItemModel.isDamaged) {
            repair.SetActive(false);
        } else {
            repair.SetActive(true);
        }
    }
    /// <summary>
    /// True plays the repair effect; false re-checks the repair panel, which appears only if the
    /// model is still damaged.
    /// </summary>
    public void EnableRepairAnim(bool repaired) {
        if (repaired == true) {
            StartCoroutine("PlayRepairAnim");
        } else {
            RepairButtonControl(true);
        }
    }
    /// <summary>
    /// Waits until the end of the frame, shows the repair effect for repairAnimLength seconds (6),
    /// then swaps the destroyed graphics back to the intact base.
    /// </summary>
    IEnumerator PlayRepairAnim() {
        yield return new WaitForEndOfFrame();
        repairAnim_gameObject.SetActive(true);
        yield return new WaitForSeconds(repairAnimLength);
        repairAnim_gameObject.SetActive(false);
        DisableDestroyEffect();
        GetHealth();
    }

    /// <summary>
    /// The hack icon appears only on an unhacked, live turret whose room is the one the camera
    /// follows; the shoot icon is hidden in AR mode either way.
    /// </summary>
    void EnterARMode() {
        //calculate distance to sentry gun from player in x direction only
        if (!isSentryGunHacked && !isSentryGunDied) {
            if (roomSizeCollider != null && roomSizeCollider == LevelManager.Instance.cameraController.roomFollow) {
                CheckAndEnableButton(true, hackIcon);
            }
        }
        CheckAndEnableButton(false, shootIcon);
    }
    /// <summary>
    /// Only the hack icon is hidden here; Update brings the shoot icon back on the next frame when
    /// its conditions hold.
    /// </summary>
    void ExitARMode() {
        CheckAndEnableButton(false, hackIcon);
    }
    /// <summary>
    /// Builds one hidden action icon under the turret. The Clickable sits on the child AnimObject,
    /// while CheckAndEnableButton toggles the outer icon object, which is the Clickable's parent.
    /// </summary>
    Clickable CreateButton(ClickableType type, string weaponSpriteName, string name) {
        string path = "Prefabs/DevPrefabs/ActionIcon_Anim";
        GameObject iconAnim = Instantiate(Resources.Load(path)) as GameObject;
        iconAnim.transform.SetParent(this.transform);
        // Height is twice the gun collider's world height, applied as a local offset; for example,
        // a collider 1.5 units tall gives a local y of 3.
        iconAnim.transform.localPosition = new Vector3(0, 2 * GunBoxCollider.bounds.size.y, 0);
        GameObject iconGo = iconAnim.transform.Find("AnimObject").gameObject;
        Sprite iconSprite = Resources.Load<Sprite>("Sprites/sp_icons/" + weaponSpriteName);
        iconAnim.transform.localScale = new Vector3(1, 1, 4);
        iconAnim.name = "Icon";
        iconAnim.SetActive(false);
        Clickable clickable = iconGo.GetComponent<Clickable>();
        clickable.clickType = type;
        clickable.iconSprite.GetComponent<SpriteRenderer>().sprite = iconSprite;
        clickable.name = name;
        return clickable;
    }
    void HackSentryGun() {
        // Looks up the player's hacker in the session armory and uses the default data when the
        // player does not own one.
        ArmoryModel playerArmoryData = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory("o94");
        if (playerArmoryData == null) {
            // player is using hacker he doesnt have. so load the default data.
            playerArmoryData = GameManager.Instance.skDataHolder.GetArmory("o94");
        }
        // The hack is refused with a text popup when the turret outranks the hacker: turret level
        // 3 against hacker level 2 shows the popup, while equal levels go ahead.
        if (GetCurrentUpgradeLevel() > playerArmoryData.objectLevel) {
            EnableTextPopUp();
        } else {
            //action for selected object
            selectHackableObject();
            CheckAndEnableButton(false, hackIcon);
            // Once this is null, any later CheckAndEnableButton call given hackIcon does nothing,
            // so the hack icon cannot appear again.
            hackIcon = null;
            LevelManager.Instance.mainDriver.EnableArButton(false);
            LevelManager.Instance.playerController.SetARHackTrigger();

            bar.ShowLoadingBar(GetHackTime());

            // The hack effect is placed one collider height above the collider's top, at the
            // collider's centre x.
            LevelManager.Instance.ShowComputerHackEffect(new Vector3(GunBoxCollider.bounds.center.x, GunBoxCollider.bounds.max.y + GunBoxCollider.bounds.size.y, 0.0f));

            DisbaleArrow();
            // Range sprites change to the hacked sprite at once; loadingCompleted sets them again
            // when the bar finishes.
            for (int i = 0; i < rangeSprites.Length; i++) {
                rangeSprites[i].sprite = sentryGunHacked;
            }

            // Only while recording: stores a stationary movement slot for the player's position,
            // then a TurretHack slot carrying sentryId. On playback,
            // ProcessSentryGunActionInReplay is called instead.
            if(!GameManager.Instance.replayManager.playReplay)
            {
                PlayerData data = new PlayerData();
                data.movementDirection = Vector2.zero;
                data.playerPosition = LevelManager.Instance.playerController.transform.position;
                data.actionType = PlayerData.ActionType.Movement;
                data.movementType = PlayerData.MovementType.None;
                data.touchState = TouchState.Ended;
                GameManager.Instance.replayManager.saveSlots(data);
                SentryGunData sentryData = new SentryGunData();
                sentryData.sentryGunIndex = this.sentryId;
                sentryData.actionType = SentryGunData.ActionType.TurretHack;
                GameManager.Instance.replayManager.saveSlots(sentryData);
            }
        }
    }

    /// <summary>
    /// Shared by both icons and by replay: in AR mode it hacks, if mainDriver allows it; otherwise
    /// the player shoots this turret.
    /// </summary>
    void OnClickedShootButton(GameObject obj) {
        if (LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode) {
            if (LevelManager.Instance.mainDriver.CanHackInArMode()) {
                HackSentryGun();
            }
        }
        else {
            LevelManager.Instance.playerController.ShootSentryGun(this);
        }
    }

    /// <summary>
    /// Casts left and right from the gun's centre to find the nearest Ground, then casts left over
    /// that span on the Room layer and keeps the room's BoxCollider2D.
    /// </summary>
    public void CalculateBounds() {
        //Find ground to the right and left
        int groundLayer = LayerMask.NameToLayer("Ground");
        int climbLayer = LayerMask.NameToLayer("Clinging");
        // Clinging is in the mask so that a clinging surface in front stops the ray; that hit then
        // fails the Ground layer check and adds nothing.
        int layerMaskground = (1 << groundLayer) | (1 << climbLayer);
        float maxDist = 0;
        RaycastHit2D hitLeftGround = Physics2D.Raycast(GunBoxCollider.bounds.center, Vector3.left, float.PositiveInfinity, layerMaskground);
        if (hitLeftGround != null && hitLeftGround.collider != null) {
            GameObject objHit = hitLeftGround.collider.gameObject;
            if (objHit.layer == groundLayer) {
                // Measured from object pivots rather than hit points. Both sides give a positive
                // distance, so the sum approximates the width between the two grounds.
                float distanceToGround = this.transform.position.x - objHit.transform.position.x ;
                if(objHit.tag != "StairCase")
                maxDist += distanceToGround;
            }
        }

        RaycastHit2D hitRightGround = Physics2D.Raycast(GunBoxCollider.bounds.center, Vector3.right, float.PositiveInfinity, layerMaskground);
        if (hitRightGround != null && hitRightGround.collider != null) {
            GameObject objHit = hitRightGround.collider.gameObject;
            if (objHit.layer == groundLayer) {
                // Example: turret at x=10 with left ground at x=2 and right ground at x=20 gives
                // maxDist 8 + 10 = 18, which becomes the length of the room ray.
                float distanceToGround = objHit.transform.position.x - this.transform.position.x;
                if(objHit.tag != "StairCase")
                maxDist += distanceToGround;
            }
        }

        //find room max distance in left
        int roomLayer = LayerMask.NameToLayer("Room");
        layerMaskground = (1 << roomLayer);
        // The room ray only goes left; if it hits nothing, roomSizeCollider stays null.
        hitLeftGround = Physics2D.Raycast(GunBoxCollider.bounds.center, Vector3.left, maxDist, layerMaskground);
        if (hitLeftGround != null && hitLeftGround.collider != null) {
            GameObject objHit = hitLeftGround.collider.gameObject;
            if (objHit.layer == roomLayer) {
                roomSizeCollider = objHit.GetComponent<BoxCollider2D>();
            }
        }
    }

    /// <summary>
    /// Turn step for the player: clears the aim line, then fires if the player was targeted and the
    /// gun is idle and unhacked, and otherwise stops any firing.
    /// </summary>
    public void UpdateSentryGunTurn() {
        if (isSentryGunDied) {
            return;
        }
        if (TrajectoryLine != null) {
            Destroy(TrajectoryLine);
            TrajectoryLine = null;
        }

        if (!isSentryGunDied && isPlayertargeted && !isShooting && !isSentryGunHacked) {
            targetObject = player.gameObject;
            Shoot(true);
        }
        else {
            StopShoot();
        }
    }

    void OnEnable() {
    }

    void OnDisable() {
    }
    void HandlePause() {
    }

    void HandleResume() {
    }

    void FixedUpdate() {
        if (!canTrackPlayer) {
            return;
        }
    }

    /// <summary>
    /// Stops audio source 4 first so the alarm restarts instead of overlapping.
    /// </summary>
    public void playAlarmSound() {
        SoundManager.Instance.Stop(AudioSources.Instance.audioSources[4]);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_alarm", false, true);
    }

    public void stopAlarmSound() {
        SoundManager.Instance.Stop(AudioSources.Instance.audioSources[4]);
        SoundManager.Instance.Stop("sfx_alarm");
    }
    void PlayPlayerFallDownSound() {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_body_hit_floor");
    }

    /// <summary>
    /// Plays the lose music on audio source 1, then tells LevelManager the level failed.
    /// </summary>
    void ShowMissionFailedScreen() {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "music_lose", false, false, 1F);
        LevelManager.Instance.LevelFailed(null);
    }

    void CountDownTimerFinished() {
        ShowMissionFailedScreen();
    }

    /// <summary>
    /// Detection needs a live, unhacked, idle turret that is not already targeting, and a player
    /// who is active and not dashing, and who is either grounded or paused mid-jump.
    /// </summary>
    void playerEnterGunRegion() {
        if (!isSentryGunDied && player.IsActive && !player.isDashing && 
            ((player.IsJumping && player.isPaused) || (player.IsGrounded && !player.IsJumping)) &&
            !isSentryGunHacked && !isShooting && !isPlayertargeted) {
            playerDetected = true;
            TargetPlayer();
        }
    }

    /// <summary>
    /// Also turns the base animator back on; SetGunDirection had turned it off so the tweens could
    /// rotate the base.
    /// </summary>
    void playerExitGunRegion() {
        playerDetected = false;
        if (TrajectoryLine != null) {
            Destroy(TrajectoryLine);
            TrajectoryLine = null;
        }
        sentryGunBase.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Aims at the enemy's collider centre and fires as soon as the aim tween finishes. isShooting
    /// is set before the tweens run so that Update and OnTriggerStay2D do not engage again
    /// meanwhile.
    /// </summary>
    void EnemyEnterGunRegion(EnemyPatrol enemy) {
        if (enemy != null && !enemy.isEnemyDied) {
            playerDetected = false;
            targetPosition = enemy.boxCollider.bounds.center;
            targetObject = enemy.gameObject;
            SetGunDirection(false);
            isShooting = true;
            enemy.attackedByGun = true;
        }
    }

    void EnemyExitGunRegion() {
        StopShoot();
    }

    /// <summary>
    /// Takes the player's damage count off health. For example, 3 health and 2 damage leaves 1; the
    /// next hit leaves -1 and the turret dies. Death turns off the detection collider, icons and
    /// range overlays, and swaps in the destroyed graphics.
    /// </summary>
    public void CheckAndDie() {
        int damageCount = player.GetDamageCount();
        ReduceHealth(damageCount);
        if (lifes <= 0) {

            isSentryGunDied = true;
            GetComponent<CircleCollider2D>().enabled = false;
            playerDetected = false;
            StopShoot();

            ShowDestroyEffect();

            CheckAndEnableButton(false, shootIcon);
            CheckAndEnableButton(false, hackIcon);

            for (int i = 0; i < rangeSprites.Length; i++) {
                rangeSprites[i].enabled = false;
            }

            GameManager gameManager = GameManager.Instance;
            if (gameManager != null) {
                // In PVP, reports the damage and flags the grid model as damaged, which
                // RepairButtonControl later reads to show the repair panel.
                if (gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
                    if (LevelManager.Instance.damageController != null) {
                        LevelManager.Instance.damageController.performDamage("o10", "oc5");
                    }
                    // The grandparent is the same prefab root cached as main_parent_Transform in
                    // Awake.
                    GridItem gridItem = this.transform.parent.parent.GetComponent<GridItem>();
                    if (gridItem != null) {
                        gridItem.gridItemModel.isDamaged = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The bar's width is health times healthOffset, and the text shows the raw health number.
    /// </summary>
    void UpdateHealthProgress() {
        Vector3 scaleVec = HealthProgressBar.transform.localScale;            
        scaleVec.x = lifes * healthOffset;
        HealthProgressBar.transform.localScale = scaleVec;
        HealthText.text = string.Empty + lifes;
    }

    public void ShowDestroyEffect() {
        // show destroyed graphic
        sentryGunBase.SetActive(false);
        destroyEffect.SetActive(true);
        destoryedBase.SetActive(true);

        // hide only after destroyed graphic is created. otherwise camera doesnt show it on army mode despite it is available there.
        gameObject.SetActive(false);
        // Hiding this GameObject also stops its Update, so a dead turret no longer manages icons
        // or scans for enemies.
        if (canUpdateQuest) {
            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.DestroySentryGun, count: 1);
        }
    }

    /// <summary>
    /// Shows the intact base again and hides the explosion and the destroyed mesh.
    /// </summary>
    public void DisableDestroyEffect() {
        sentryGunBase.SetActive(true);
        destroyEffect.SetActive(false);
        destoryedBase.SetActive(false);
    }

    public void ReduceHealth(int damageCount) {
        lifes -= damageCount;
        UpdateHealthProgress();
    }
    

    public void AddHealth(int life) {
        lifes += life;
        UpdateHealthProgress();
    }



    /// <summary>
    /// Default aim point is the player's collider centre x, 3.5 units above the player's pivot. A
    /// ray on the Ground layer from just above the gun's centre toward the player's collider centre
    /// moves the aim to any wall it hits.
    /// </summary>
    void TargetPlayer() {
        if (player.isDead || isSentryGunDied) {
            return;
        }
        var bounds = player.PlayerBoxCollider.bounds;
        targetPosition = new Vector3(bounds.center.x, player.transform.position.y + 3.5f, player.transform.position.z);

        // Despite the name, this holds the player's collider centre, which is the ray's target.
        Vector3 sentryGunPosition = bounds.center;
        var gunPos = new Vector3(GunBoxCollider.bounds.center.x, GunBoxCollider.bounds.center.y + GunBoxCollider.bounds.size.y / 4, bounds.center.z);
        int wallHitLayer = LayerMask.NameToLayer("Ground");
        int layerMaskground = (1 << wallHitLayer);

        Vector3 rayDirection = sentryGunPosition - gunPos;
        RaycastHit2D playerRaycast = Physics2D.Raycast(gunPos, rayDirection, float.PositiveInfinity, layerMaskground);
        if (playerRaycast != null && playerRaycast.collider != null) {
            var groundObjectHit = playerRaycast.collider.gameObject;
            if (groundObjectHit.layer == wallHitLayer) {
                var glassScattering = groundObjectHit.GetComponentInParent<GlassScattering>();
                // For glass, the ray is cast again from 4 units back on the gun's side of the hit
                // point. For example, a glass hit at x=10 with the player at x=14 gives origin
                // x=6, and any Ground hit of that ray becomes the aim point.
                if (glassScattering != null) {
                    gunPos = new Vector2(playerRaycast.point.x, gunPos.y);
                    var dir = player.transform.position.x > gunPos.x ? -4f : 4f;
                    gunPos = new Vector2(playerRaycast.point.x + dir, gunPos.y);
                    rayDirection = sentryGunPosition - gunPos;
                    playerRaycast = Physics2D.Raycast(gunPos, rayDirection, float.PositiveInfinity, layerMaskground);
                    if (playerRaycast.collider != null) {
                        groundObjectHit = playerRaycast.collider.gameObject;
                        if (groundObjectHit.layer == wallHitLayer) {
                            targetPosition = new Vector3(playerRaycast.point.x, playerRaycast.point.y, sentryGunPosition.z);
                        }
                    }
                }
                else {
                    targetPosition = new Vector3(playerRaycast.point.x, playerRaycast.point.y, targetPosition.z);
                }
            }
        }

        // Marks the player as targeted, then starts the aim tweens and pauses through timeManager;
        // the shot itself waits for UpdateSentryGunTurn.
        player.isSentryGunTargeting = true;
        player.IsPlayerInCombatMode = true;
        isPlayertargeted = true;
        player.PlayerTargeted();
        SetGunDirection(true);
        timeManager.Pause();
    }

    /// <summary>
    /// Turns off the base animator so the tweens own rotation. The base rotates to y=180 when the
    /// target is to the right, and to y=0 otherwise.
    /// </summary>
    void SetGunDirection(bool isPlayer) {
        sentryGunBase.GetComponent<Animator>().enabled = false;
        Vector3 sentryGunPosition = sentryGunBase.transform.position;

        // Aim angle: a target up and to the right at 45° gives base y=180 and gun z=-45. A target
        // up and to the left at 135° gives base y=0 and gun z=135-180=-45.
        float angle = Mathf.Atan2(targetPosition.y - sentryGunPosition.y, targetPosition.x - sentryGunPosition.x) * Mathf.Rad2Deg;
        float direction = 0;
        if (targetPosition.x > sentryGunPosition.x) {
            direction = 180;
            angle = -angle;
        } else {
            direction = 0;
            angle -= 180;
        }

        var flipTtween = Go.to(sentryGunBase.transform, 0.2f, new GoTweenConfig().rotation(Quaternion.Euler(new Vector3(0, direction, 0)), false));
        flipTtween.setOnCompleteHandler((e) => {
            // Mirrors the health background's x scale when the base faces 180, so it reads the
            // same after the base's y rotation.
            Vector3 HealthIndicatorScale = HealthBg.transform.localScale;
            HealthIndicatorScale.x = Mathf.Abs(HealthIndicatorScale.x);
            if (direction == 180) {
                HealthIndicatorScale.x = -Mathf.Abs(HealthIndicatorScale.x);
            }
            HealthBg.transform.localScale = HealthIndicatorScale;

            var tween = Go.to(gun.transform, 0.2f, new GoTweenConfig().localRotation(Quaternion.Euler(new Vector3(0, 0, angle)), false));
            tween.setOnCompleteHandler((r) => {
                // Aiming at the player draws a red 0.2-wide line on the UI sorting layer and shows
                // the player's turn indicator, without firing. Aiming at an enemy fires at once.
                if (isPlayer) {
                    if (TrajectoryLine != null) {
                        Destroy(TrajectoryLine);
                        TrajectoryLine = null;
                    }

                    TrajectoryLine = new GameObject();
                    TrajectoryLine.transform.position = gunSmokeAnim.transform.position;
                    TrajectoryLine.AddComponent<LineRenderer>();
                    var lineRenderer = TrajectoryLine.GetComponent<LineRenderer>();
                    lineRenderer.material = lineMaterial;
                    lineRenderer.sortingLayerName = "UI";
                    lineRenderer.SetWidth(0.2f, 0.2f);
                    lineRenderer.SetColors(Color.red, Color.red);
                    lineRenderer.SetPosition(0, BulletPositions[0].transform.parent.transform.position);
                    lineRenderer.SetPosition(1, targetPosition);
                    player.isSentryGunTargeting = false;
                    player.EnablePlayerTurnIndicator();
                }
                else {
                    Shoot(isPlayer);
                }
                // Both tweens are destroyed from inside the inner completion handler, after the
                // gun's rotation ends.
                tween.destroy();
                flipTtween.destroy();

            });
        });
    }

    /// <summary>
    /// Sets isShooting before the coroutine starts, so detection and enemy scans hold off until
    /// StopShoot clears it.
    /// </summary>
    void Shoot(bool isPlayer) {
        gunSmokeAnim.GetComponent<Animator>().SetTrigger("SentryGunFire");
        isShooting = true;
        StartCoroutine(StartShoot(isPlayer));
    }

    /// <summary>
    /// Fires once, then after one yield schedules StopShoot 0.1 s later and clears
    /// isPlayertargeted. A player shot also alerts the enemies in this room and turns the gun back
    /// to zero; if the player is still detected the gun targets again, and otherwise the line is
    /// removed.
    /// </summary>
    IEnumerator StartShoot(bool isPlayer) {
        LevelManager.Instance.ShowMachineGunEffect(gunSmokeAnim.transform.position);
        gunWeapon.enemyGunPosition = BulletPositions[0].transform.position;
        gunWeapon.Shoot();
        yield return new WaitForSeconds(0);
        Invoke("StopShoot", 0.1f);
        isPlayertargeted = false;
        if (!isSentryGunDied) {
            if (isPlayer) {
                if (roomSizeCollider != null) {
                    LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheCurrentFloor(roomSizeCollider.gameObject);
                }
                var tween = Go.to(gun.transform, 0.2f, new GoTweenConfig().localRotation(Quaternion.Euler(new Vector3(0, 0, 0)), false));
                tween.setOnCompleteHandler((r) => {
                    //check once again if player is in the gun region and is not hacked .. if so target player
                    if (!isSentryGunHacked && playerDetected) {
                        TargetPlayer();
                    }
                    else {
                        if (TrajectoryLine != null) {
                            Destroy(TrajectoryLine);
                            TrajectoryLine = null;
                        }
                    }
                    tween.destroy();
                });
            }
        }
        // After 1.1 s, an enemy shot turns the base animator back on; the player path does this in
        // playerExitGunRegion instead.
        yield return new WaitForSeconds(1.1f);
        if (!isPlayer) {
            sentryGunBase.GetComponent<Animator>().enabled = true;
        }
    }

    /// <summary>
    /// Clearing isShooting here is what allows new targeting in playerEnterGunRegion and new enemy
    /// engagement.
    /// </summary>
    void StopShoot() {
        isShooting = false;
        gunSmokeAnim.GetComponent<Animator>().SetTrigger("SentryGunIdle");
        LevelManager.Instance.DisableMachineGunEffect();
    }

    /// <summary>
    /// Marks the turret hacked and hides the hack icon, without the loading bar or the other steps
    /// of loadingCompleted.
    /// </summary>
    public void SetSentryGunHackParameters() {
        isSentryGunHacked = true;
        CheckAndEnableButton(false, hackIcon);
    }

    void Update() {

        // Builder view: refits the range overlays every frame while the item may be dragged on the
        // grid.
        if (LevelManager.Instance == null) {
            GunRangeControl();
            return;
        }

        // While the camera follows this live, unhacked turret's room, outside AR the shoot icon is
        // shown only when the player holds Gun, AutomaticRiffle or UmbrellaGun. The tutorial arrow
        // may also appear.
        if (roomSizeCollider != null && roomSizeCollider == LevelManager.Instance.cameraController.roomFollow && !isSentryGunHacked && !isSentryGunDied) {
            if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode) {
                if (LevelManager.Instance.playerController.weaponType == WeaponType.Gun || LevelManager.Instance.playerController.weaponType == WeaponType.AutomaticRiffle || LevelManager.Instance.playerController.weaponType == WeaponType.UmbrellaGun) {
                    CheckAndEnableButton(true, shootIcon);
                }
                else {
                    CheckAndEnableButton(false, shootIcon);
                }
                CheckAndEnableButton(false, hackIcon);
            }
            EnableArrowPointer();
        }
        else {
            CheckAndEnableButton(false, shootIcon);
        }

        if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && hackImage.activeInHierarchy) {
            hackImage.SetActive(false);
        }
        // In AR mode, when this turret can be hacked, the hack sign pulses and a click whose 2D
        // ray hits this gun's collider starts the hack.
        if (roomSizeCollider != null && roomSizeCollider == LevelManager.Instance.cameraController.roomFollow && LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode && !isSentryGunHacked && !isSentryGunDied && LevelManager.Instance.mainDriver.CanHackInArMode()) {
            if (!hackImage.activeInHierarchy) {
                selectHackableObject();
            }

            if (Input.GetMouseButtonDown(0)) {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, ray.direction, Mathf.Infinity, 1 << LayerMask.NameToLayer("SentryGun"));
                for (int i = 0; i < hits.Length; i++) {
                    // The exact-type check accepts only a BoxCollider2D, so other collider types
                    // on the same object do not count as a click.
                    if (hits[i] != null && hits[i].collider != null && hits[i].collider.gameObject == GunBoxCollider.gameObject && hits[i].collider.GetType() == typeof(BoxCollider2D)) {
                        HackSentryGun();
                        break;
                    }
                }
            }
        }
        // A hacked turret outside AR casts left and right on the Enemy layer, up to the detection
        // circle's radius from the gun's height. It engages a live enemy in its own room while not
        // already shooting.
        if (isSentryGunHacked && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode) {
            //Search for enemies to the left and right within the gun's radius
            Vector3 raycastOrigin = new Vector3(this.transform.position.x, GunBoxCollider.bounds.center.y, this.sentryGunBase.transform.position.z);
            int enemyLayer = LayerMask.NameToLayer("Enemy");
            LayerMask enemyLayerMask = (1 << enemyLayer);

            float hitDistance = base.GetComponent<CircleCollider2D>().radius;
            RaycastHit2D hitLeftGround = Physics2D.Raycast(raycastOrigin, Vector3.left, hitDistance, enemyLayerMask);
            if (hitLeftGround != null && hitLeftGround.collider != null) {
                GameObject objHit = hitLeftGround.collider.gameObject;
                EnemyPatrol enemy = objHit.GetComponentInParent<EnemyPatrol>();
                if (enemy != null && !enemy.isEnemyDied && (enemy.roomSizeCollider == roomSizeCollider) && !isShooting) {
                    EnemyEnterGunRegion(enemy);
                }
            }
            hitLeftGround = Physics2D.Raycast(raycastOrigin, Vector3.right, hitDistance, enemyLayerMask);
            if (hitLeftGround != null && hitLeftGround.collider != null) {
                GameObject objHit = hitLeftGround.collider.gameObject;
                EnemyPatrol enemy = objHit.GetComponentInParent<EnemyPatrol>();
                if (enemy != null && !enemy.isEnemyDied && (enemy.roomSizeCollider == roomSizeCollider) && !isShooting) {
                    EnemyEnterGunRegion(enemy);
                }
            }
        }

    }

    /// <summary>
    /// Shows or hides the icon's parent object and sets or clears the single-action controller's
    /// current clickable, but only when the visibility actually changes; a null button is ignored.
    /// </summary>
    void CheckAndEnableButton(bool status, Clickable button) {
        if (status) {
            if (button != null) {
                if (!button.gameObject.transform.parent.gameObject.activeInHierarchy) {
                    button.gameObject.transform.parent.gameObject.SetActive(true);
                    LevelManager.Instance.singleActionController.CurrentClickableObject = button;
                }
            }
        }
        else if (button != null) {
            if (button.gameObject.transform.parent.gameObject.activeInHierarchy) {
                button.gameObject.transform.parent.gameObject.SetActive(false);
                LevelManager.Instance.singleActionController.CurrentClickableObject = null;
            }
        }
    }
    void GunRangeControl() {
        if(LevelManager.Instance != null)
            return;

        // Cells run from 0 to numCellsX. Each overlay's fill shrinks by how far its outer edge
        // passes the grid edge, in units of half the sprite width, times rangeOffset; outside a
        // room both fills are 0.
        if (gridItem.gridSystem != null && !customDrag.outside_room) {
            //calculate current x start coordinate.
            float cur_x_pos = gridItem.xCell;
            float current_x_coordinate = 0;
            //Calulcate left Range.
            current_x_coordinate = cur_x_pos + x_shift_left_range - range_sprite_width_half;
            if (current_x_coordinate < 0) {
                // Example: half width 3 and a left edge at -1.5 gives a fill of 1 - 1.5 / 3 × 0.48
                // = 0.76.
                float leftFillAmount = 1 - Mathf.Abs(current_x_coordinate) / range_sprite_width_half * rangeOffset;
                leftRangeMaterial.SetFloat("_Fill", leftFillAmount);
            } else {
                leftRangeMaterial.SetFloat("_Fill", 1);
            }

            //calculate right Range.
            current_x_coordinate = cur_x_pos + x_shift_right_range + range_sprite_width_half - gridItem.gridSystem.numCellsX;
            if (current_x_coordinate > 0) {
                // Example: numCellsX 20 and a right edge at 21 gives an excess of 1, so the fill
                // is 1 - 1 / 3 × 0.48 = 0.84.
                float rightFillAmount = 1 - current_x_coordinate / range_sprite_width_half * rangeOffset;
                rightRangeMaterial.SetFloat("_Fill", rightFillAmount);
            } else {
                rightRangeMaterial.SetFloat("_Fill", 1);
            }
        } else {
            leftRangeMaterial.SetFloat("_Fill", 0);
            rightRangeMaterial.SetFloat("_Fill", 0);
        }
    }
    void OnBecameInvisible() {
        isVisible = false;
    }

    void OnBecameVisible() {
        isVisible = true;
    }
    void selectHackableObject() {
        // Shows the hack sign and loops an iTween scale from its current scale (4 after Start) to
        // 3.3 each second, which makes it pulse.
        hackImage.SetActive(true);
        iTween.ScaleTo(hackImage, iTween.Hash(
            "x", 3.3f,
            "y", 3.3f,
            "time", 1,
            "loopType", iTween.LoopType.loop
            ));
    }

    /// <summary>
    /// For a sentry gun this marks the hack and updates quests and objectives, checks for level
    /// completion, and in PVP reports damage and flags the grid model as damaged.
    /// </summary>
    void OnHackCompleted(HackObjectType type) {
        if (type == HackObjectType.SentryGun) {
            isSentryGunHacked = true;

            GameManager.Instance.questManager.UpdateQuest(QuesTypes.UseARToHack, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
            LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.HackSentryGun, 1);
            if (canUpdateQuest) {
                GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.HackSentryGun, count: 1);
            }
            CheckIfObjectivesCompleted();
            GameManager gameManager = GameManager.Instance;
            if(gameManager != null){
                if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP){
                    if (LevelManager.Instance.damageController != null)
                        LevelManager.Instance.damageController.performDamage("o10", "oc5");
                    GridItem gridItem = this.transform.parent.parent.GetComponent<GridItem>();
                    if(gridItem!=null){
                        gridItem.gridItemModel.isDamaged = true;
                    }
                }
            }
        }
    }
    public void CheckIfObjectivesCompleted() {
        bool objValue = LevelManager.Instance.objectiveController.CheckIfObjectivesDone();
        if (objValue == true) {
            // The finished screen appears 1 s after all objectives are done.
            Invoke("ShowMissionFinishedScreen", 1f);
        }
    }
    void ShowMissionFinishedScreen() {
        LevelManager.Instance.ShowMissionFinishedScreen();
    }
    /// <summary>
    /// Runs when the hack bar completes: resets the bar, marks the hack, hides the sign, re-enables
    /// the AR button, sets the hacked range sprites, closes the ArHack tutorial step, counts the
    /// hack, and in PVP flags damage.
    /// </summary>
    void loadingCompleted(GameObject obj) {
        bar.ResetBar();
        isSentryGunHacked = true;
        hackImage.SetActive(false);
        LevelManager.Instance.mainDriver.EnableArButton(true);
        for (int i = 0; i < rangeSprites.Length; i++) {
            rangeSprites[i].sprite = sentryGunHacked;
        }
        ///if tutorial and hide tutorial popup
        if (LevelManager.Instance.tutorialController.isTutorialShowing)
            if (LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArHack")) {
                LevelManager.Instance.tutorialController.DismissTutorialView();
            }
        LevelManager.Instance.mainDriver.UpdateArModeHackCount();
        LevelManager.Instance.DisableComputerHackEffectWithDelay();
        GameManager gameManager = GameManager.Instance;
        if(gameManager != null){
            if(gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP){
                if (LevelManager.Instance.damageController != null)
                    LevelManager.Instance.damageController.performDamage("o10", "oc5");
                GridItem gridItem = this.transform.parent.parent.GetComponent<GridItem>();
                if(gridItem!=null){
                    gridItem.gridItemModel.isDamaged = true;
                }
            }
        }
    }

    /// <summary>
    /// A hacked turret outside AR reacts only to colliders on the Enemy layer. Otherwise only the
    /// player's BoxCollider2D starts the targeting check, so the player's other colliders are
    /// ignored.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other) {
        if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && isSentryGunHacked) {
            if (other.gameObject.layer == LayerMask.NameToLayer("Enemy")) {
                EnemyEnterGunRegion(other.gameObject.GetComponentInParent<EnemyPatrol>());
            }
        }
        else if (other.GetComponentInParent<PlayerControl>() != null) {
            if (other.GetComponent<BoxCollider2D>() != null) {
                CheckAndTargetPlayer();
            }
        }
    }

    /// <summary>
    /// When the camera follows this turret's room, the player is detected directly. Otherwise the
    /// player counts only when a ray toward them, no longer than the detection radius, passes any
    /// glass.
    /// </summary>
    private void CheckAndTargetPlayer()
    {
        if (roomSizeCollider != null && roomSizeCollider == LevelManager.Instance.cameraController.roomFollow) {
            if (!playerDetected) {
                playerEnterGunRegion();
            }
        }else {
            Vector3 origin = new Vector3(this.transform.position.x, GunBoxCollider.bounds.center.y, sentryGunBase.transform.position.z);

            Vector3 target = new Vector3(player.PlayerBoxCollider.bounds.center.x, player.PlayerBoxCollider.bounds.center.y, player.transform.position.z);
            float maxDist = base.GetComponent<CircleCollider2D>().radius;
            RaycastHit2D[] lineCasts = Physics2D.RaycastAll(origin, target - origin, maxDist);
            if (lineCasts != null && lineCasts.Length > 0) {
                for (int i = 0; i < lineCasts.Length; ++i)
                {
                    if (lineCasts[i].collider != null)
                    {
                        var objectHit = lineCasts[i].collider.gameObject;
                    
                        if (objectHit.GetComponent<GlassScattering>() != null
                        || objectHit.GetComponentInParent<GlassScattering>() != null) {
                            if (!playerDetected)
                            {
                                playerEnterGunRegion();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The player check repeats every physics step while the player stays inside;
    /// playerEnterGunRegion rejects a hacked or busy turret itself.
    /// </summary>
    void OnTriggerStay2D(Collider2D other) {
        
        if (other.GetComponentInParent<PlayerControl>() != null) {
        
            if (other.GetComponent<BoxCollider2D>() != null) {
                CheckAndTargetPlayer();
            }
        }

        // Re-engages enemies still inside the area once the previous shot has cleared isShooting.
        if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && isSentryGunHacked && !isShooting) {
            if (other.gameObject.layer == LayerMask.NameToLayer("Enemy")) {
                EnemyEnterGunRegion(other.gameObject.GetComponentInParent<EnemyPatrol>());
            }
        }
    }

    /// <summary>
    /// Only clears state if the player was detected; the exit of any of the player's colliders
    /// counts.
    /// </summary>
    void OnTriggerExit2D(Collider2D other) {
        if (other.GetComponentInParent<PlayerControl>() != null && playerDetected) {
            playerExitGunRegion();
        }
    }

    /// <summary>
    /// Removes the time, bar and camera subscriptions added in Start, plus the icon click handlers,
    /// and destroys the hack bar this turret created.
    /// </summary>
    void OnDestroy() {
        if (LevelManager.Instance != null && LevelManager.Instance.timeManager != null) {
            if (this.timeManager != null) {
                this.timeManager.OnPause -= HandlePause;
                this.timeManager.OnResume -= HandleResume;
            }
        }
        if (bar != null) {
            bar.OnEventTriggered -= loadingCompleted;
            Destroy(bar.gameObject);
        }
        if (LevelManager.Instance != null && LevelManager.Instance.cameraController != null) {
            LevelManager.Instance.cameraController.OnEnterARMode -= EnterARMode;
            LevelManager.Instance.cameraController.OnExitARMode -= ExitARMode;
        }
        if (shootIcon != null) {
            shootIcon.OnClick -= OnClickedShootButton;
        }
        if (hackIcon != null) {
            hackIcon.OnClick -= OnClickedShootButton;
        }
    }
    /// <summary>
    /// Only during the tutorial's ArHack step: shows the arrow once and starts its up-and-down
    /// loop.
    /// </summary>
    public void EnableArrowPointer() {
        if (LevelManager.Instance.tutorialController.isTutorialShowing)
            if (LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArHack")) {
                if (Arrow != null && !Arrow.activeInHierarchy) {
                    Arrow.SetActive(true);
                    animateTutorialArrow();
                }
            }
    }

    /// <summary>
    /// Hides the arrow and drops the reference, so EnableArrowPointer and the bobbing loop have
    /// nothing left to act on.
    /// </summary>
    public void DisbaleArrow() {
        if (Arrow != null) {
            Arrow.SetActive(false);
            Arrow = null;
            if (arrowTween != null) {
                arrowTween.destroy();
            }
        }
    }
    /// <summary>
    /// Moves the arrow down 2 units in 0.2 s and then calls reverseAnimateTutorialArrow, which
    /// moves it back up. The two ping-pong until the arrow is inactive or null, and each step
    /// destroys the previous tween first.
    /// </summary>
    public void animateTutorialArrow() {
        if (arrowTween != null) {
            arrowTween.destroy();
        }
        if (Arrow != null && Arrow.gameObject.activeInHierarchy) {
            Vector3 tempVect = Arrow.transform.position;
            tempVect = new Vector3(tempVect.x, Arrow.transform.position.y - 2.0f, Arrow.transform.position.z);
            arrowTween = Go.to(Arrow.transform, 0.2f, new GoTweenConfig().position(tempVect, false));
            arrowTween.setOnCompleteHandler((ev) => {
                reverseAnimateTutorialArrow();
            });
        }
    }

    public void reverseAnimateTutorialArrow() {
        if (arrowTween != null) {
            arrowTween.destroy();
        }
        if (Arrow != null && Arrow.gameObject.activeInHierarchy) {
            Vector3 tempVect = Arrow.transform.position;
            tempVect = new Vector3(tempVect.x, Arrow.transform.position.y + 2.0f, Arrow.transform.position.z);
            arrowTween = Go.to(Arrow.transform, 0.2f, new GoTweenConfig().position(tempVect, false));
            arrowTween.setOnCompleteHandler((ev) => {
                animateTutorialArrow();
            });
        }
    }

    /// <summary>
    /// The level is picked by level type: the upgradeLevel field in manual campaign levels, the
    /// grid model's objectLevel in PVP, play test, replay and profile view, and 1 otherwise.
    /// GetHackTime, GetHealth and GetCurrentUpgradeLevel use the same rule.
    /// </summary>
    public int GetSentryGunDamageValue() {
        int damage = 0;
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", upgradeLevel);
            damage = upgradeInfo.damage;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE) {
            int objectLevel = parent.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", objectLevel);
            damage = upgradeInfo.damage;
        }
        else {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", 1);
            damage = upgradeInfo.damage;
        }
        return damage;
    }

    private float GetHackTime() {
        float hackTime = 0.0f;
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", upgradeLevel);
            hackTime = upgradeInfo.hackTime;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE) {
            int objectLevel = parent.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", objectLevel);
            hackTime = upgradeInfo.hackTime;
        }
        else {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", 1);
            hackTime = upgradeInfo.hackTime;
        }
        return hackTime;
    }
    private int GetHealth() {
        int health = 0;
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", upgradeLevel);
            health = upgradeInfo.health;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE) {
            int objectLevel = parent.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", objectLevel);
            health = upgradeInfo.health;
        }
        else {
            UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o10", 1);
            health = upgradeInfo.health;
        }
        return health;
    }

    /// <summary>
    /// The replay record is not read; the click handler runs again and decides between hacking and
    /// shooting by the current camera state.
    /// </summary>
    public void ProcessSentryGunActionInReplay(SentryGunData data) {
        this.OnClickedShootButton(this.gameObject);
    }

    private int GetCurrentUpgradeLevel() {
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
            return upgradeLevel;
        }
        else if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE) {
            return parent.GetComponent<GridItem>().gridItemModel.objectLevel;
        }
        else {
            return 1;
        }
    }
    /// <summary>
    /// Shows the level-too-high popup and hides it 1.5 s later through Invoke.
    /// </summary>
    public void EnableTextPopUp() {
        textPopUp.SetActive(true);
        Invoke("DisableTextPopUp", 1.5f);
    }
    public void DisableTextPopUp() {
        textPopUp.SetActive(false);
    }
    /// <summary>
    /// builds the prefab name of the destroyed version for the current upgrade level
    /// </summary>
    /// <returns></returns>
    private string GetDestroyedVersionName() {
        // Levels below 10 are zero-padded: level 3 gives SM_SentryGun_D_LVL03, and level 12 gives
        // SM_SentryGun_D_LVL12.
        string destroyedName = string.Empty + upgradeLevel;
        if (upgradeLevel < 10) {
            destroyedName = "SM_SentryGun_D_LVL0" + upgradeLevel;
        }
        else {
            destroyedName = "SM_SentryGun_D_LVL" + upgradeLevel;
        }
        return destroyedName;
    }
}
