/*
 * Runs one security camera in two settings. With no LevelManager (base builder), it only shows a
 * repair panel and plays a repair effect on its grid item. In a level, Start finds the camera's
 * room, builds its hack image, health bar and action icons, and subscribes to pause and AR-mode
 * events. FixedUpdate then shows the icons, runs the alarm clock, spawns enemy waves and fails the
 * level after 10 seconds of detection. A 3D trigger starts detection. An AR hack (PerformArHack)
 * or a killing shot (HandleCameraShoot, then hackCompleted) ends it. Live actions are saved as
 * CameraData records and fed back through ProcessCameraActionInReplay.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// State is spread over flags. playerDetected and alarmsTriggered keep the alarm timer running.
/// arHacked blocks triggers, icons and the hack image. canTrackPlayer turns the camera off for good
/// once disableAlarmTriggers clears it.
/// </summary>
public class CCCameraController : MonoBehaviour
{
	#region Variables
	
	/// <summary>
	/// Raised in cameraMovementFinished, after the view has panned to a security room and back,
	/// just before the 15-second countdown starts.
	/// </summary>
	[HideInInspector]
	public event Action OnAlarmsActivated;

	#region Inspector Properties

    /// <summary>
    /// Upgrade level used for health, hack time and spawn data in CAMPAIGN_MANUAL_LEVEL (and, for
    /// spawn data, CAMPAIGN_TUTORIAL). Other level types read the grid item's objectLevel or fall
    /// back to 1.
    /// </summary>
    public int upgradeLevel = 1;

	/// <summary>
	/// In Start each non-null entry gets hackCompleted added to its OnHackCompleted and this object
	/// added to its unlockedObjects. The array length becomes reqdhackCount.
	/// </summary>
	public SecurityRoom[] hackSources;
    public GameObject tutorialArrow;
	/// <summary>
	/// The inspector value is replaced in Initialise by the sixth ancestor of this transform, which
	/// acts as the grid item root.
	/// </summary>
	public GameObject cameraTimerSprite;
	public GameObject rotatingCamera;
	public GameObject cameraProjectorShadow;
	/// <summary>
	/// The inspector value is replaced in Start by cameraHolder's grandparent. The level getters
	/// read its GridItem.objectLevel for PVP, play test, replay and profile levels.
	/// </summary>
	public GameObject parent;
    public GameObject TutorialCollider;	
					
	#endregion
	
	#region Internal properties
	
	private PlayerControl player;
	private TimeManager timeManager;
	/// <summary>
	/// Tinted green by PerformArHack.
	/// </summary>
	public GameObject cameraVision;
	/// <summary>
	/// When false, Start sets isReverseDirection to true.
	/// </summary>
	public bool isLeftFacing;
	
	/// <summary>
	/// Written into every CameraData record so a replayed action can be routed back to this camera.
	/// </summary>
	[HideInInspector]
	public long cameraId;
	[HideInInspector]
	public bool canTrackPlayer;
    [HideInInspector]
    public bool canUpdateQuest = true;
	
	bool isReverseDirection;
	/// <summary>
	/// True between UpdatePlayerDetectedParameters and UpdatePlayerExitedParameters. HandleResume
	/// uses it to keep the animator stopped.
	/// </summary>
	bool playerDetected;
	bool alarmsTriggered;
	/// <summary>
	/// Set to hackSources.Length in Start. currenthackCount below is raised once per hackCompleted
	/// run.
	/// </summary>
	int reqdhackCount;
	int currenthackCount;
	/// <summary>
	/// Set on pause and on detection. HandleResume sets it back to playerDetected, so a resume
	/// during detection leaves the camera frozen.
	/// </summary>
	bool cameraPaused; 
	
	public GameObject cameraRedIndicator;
	public GameObject cameraGreemIndicator;
	public GameObject cameraBlinkIndicator;
    

	bool cameraHacked;
	
	/// <summary>
	/// Room collider found by CalculateBounds. Icons and the AR hack offer appear only while
	/// cameraController.roomFollow is this same collider.
	/// </summary>
	BoxCollider2D roomSizeCollider;
	
	
	Clickable shootIcon;
	Clickable hackIcon;
	/// <summary>
	/// Camera position saved by showCameraToUnlock so cameraToUnlockShown can return the view
	/// there.
	/// </summary>
	Vector3 camDefaultPos = new Vector3(0, 0, 0);

	/// <summary>
	/// Parent of rotatingCamera. Its BoxCollider2D centre is the raycast origin, and its offset
	/// places the icons.
	/// </summary>
	GameObject cameraHolder;
	
	#endregion
	
	#region Protected properties

	[HideInInspector]
	public bool arHacked;
	
	TriggersController triggerController;
	/// <summary>
	/// Shown when the camera is destroyed in hackCompleted and hidden again by CameraRepairMesh.
	/// </summary>
	public List <GameObject> effectedObjects;

	[HideInInspector]
	bool alarmsActivated;
	
    [HideInInspector]
    bool isEnemySpawnedFirstTime = false;

    [HideInInspector]
    bool isEnemySpawnedSecondTime = false;

    [HideInInspector]
    bool isEnemySpawnedThirdTime = false;

	#endregion

	/// <summary>
	/// Seconds of detection added in FixedUpdate. It is reset to 0 at every wave spawn and on
	/// player exit, so each wave threshold is measured from the previous spawn.
	/// </summary>
	float alarmTimer;
	
	#endregion Variables

	#region Implementation
	
	void Awake()
	{
		
	}

	/// <summary>
	/// Must run first in Start, because the base-builder branch there calls RepairButtonControl,
	/// which reads gridItem and repair.
	/// </summary>
	void Initialise()
	{
        // Assumes this camera sits exactly six levels below the grid item root. A change in prefab
        // nesting points this at another object.
        cameraTimerSprite = transform.parent.parent.parent.parent.parent.parent.gameObject;

        if (cameraTimerSprite != null)
        {
            gridItem = cameraTimerSprite.GetComponent<GridItem>();
        }

        // Only in the base builder are the RepairPanel and FX_Repairing children looked up. The
        // effect is hidden until PlayRepairAnim shows it.
        if (LevelManager.Instance == null)
        {
            repair = cameraTimerSprite.transform.Find("RepairPanel").gameObject;
            repairAnim_gameObject = cameraTimerSprite.transform.Find("FX_Repairing").gameObject;
            // Seconds PlayRepairAnim keeps the repair effect visible.
            repairAnimLength = 6f;
            repairAnim_gameObject.SetActive(false);
        } 

    }

    // Use this for initialization
    void Start()
	{
        Initialise();

        if (LevelManager.Instance == null)
        {
            // Offers the repair button only when no base-builder tutorial is showing and the item
            // has a CustomDragHandler not in free_flow mode. RepairButtonControl further requires
            // the item to be damaged.
            if (!MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing &&
                cameraTimerSprite.GetComponent<CustomDragHandler>() !=null &&
                !cameraTimerSprite.GetComponent<CustomDragHandler>().free_flow)
            {
                RepairButtonControl(true);
            }
            // Leaves before any level setup. FixedUpdate also returns at once in this mode, so
            // icons, timers and subscriptions never exist here.
            return;
        }

        player = LevelManager.Instance.playerController;
		timeManager = LevelManager.Instance.timeManager;
		// Must be set before CalculateBounds and CreateButton, which both read its BoxCollider2D.
		cameraHolder = rotatingCamera.transform.parent.gameObject;
		
		// Needed before GetHealthPoints and GetEnemySpawnParameters, which read its GridItem
		// outside campaign levels.
		parent = cameraHolder.transform.parent.transform.parent.gameObject;
		CalculateBounds();
		
		isReverseDirection = false;
		
		if(hackSources.Length > 0)
		{
			Array.ForEach(hackSources, delegate(SecurityRoom hackSource) 
			{ 
				if(hackSource != null)
				{
					hackSource.OnHackCompleted += hackCompleted; 
				    hackSource.unlockedObjects.Add(this.gameObject);
                }
			});
		}
		
		// Hidden hack marker under the holder, scaled to 4 and placed 5.8 units along x.
		// FixedUpdate shows and pulses it in AR mode until the camera is hacked.
		hackImage = (GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/HackImage"));
		hackImage.transform.SetParent(rotatingCamera.transform.parent.transform, false);
		hackImage.SetActive(false);
		hackImage.transform.localScale = new Vector3(4f,4f,4f);
		hackImage.transform.localPosition = new Vector3(5.8f,0f,0f);
		hackImage.SetActive(false);

        // Hidden text shown for 1.5 seconds by EnableTextPopUp, 10 units above the hack marker.
        textPopUp = (GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/TextPopUp"));
        textPopUp.transform.SetParent(rotatingCamera.transform.parent.transform, false);
        textPopUp.SetActive(false);
        textPopUp.transform.localPosition = new Vector3(5.8f, 10f, 0f);

        healthBg = (GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/HealthProgress"));
        healthBg.transform.SetParent(rotatingCamera.transform.parent.transform, false);
        healthBg.transform.localPosition = new Vector3(5f, 7.5f, 0f);

        healthProgress = healthBg.transform.Find ("Health1").gameObject;
		livesText = healthBg.GetComponentInChildren <TextMesh>();
			
        // Must come after parent is assigned, since some level types read the grid item level from
        // it.
        lives = GetHealthPoints();

        // Bar width per life. UpdateHealth sets the width to lives × healthOffset. For example, a
        // bar of width 2 with 4 lives gives 0.5 per life, and after 3 damage the width is 0.5.
        healthOffset = healthProgress.transform.localScale.x / lives;
        livesText.text = string.Empty + lives;

        // The bar starts turned 180° about Y and is set back to 0° only when the holder's parent
        // has a world Y angle of exactly 0.
        healthBg.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        if (rotatingCamera.transform.parent.transform.parent.eulerAngles.y == 0f)
        {
            healthBg.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }

        if (rotatingCamera.transform.parent.transform.parent.eulerAngles.y == 0f)
        {
            // Under the same condition, the popup's x scale is forced positive.
            textPopUp.transform.localScale = new Vector3(Mathf.Abs(textPopUp.transform.localScale.x), textPopUp.transform.localScale.y, textPopUp.transform.localScale.z);
        }
 
        // Both icons call the same handler. OnClickedShootButton picks hack or shoot from the
        // camera state, not from which icon was clicked.
        shootIcon 	= CreateButton(ClickableType.kActionCameraShoot, "SP_gun", 	"shoot");
		shootIcon.OnClick+= OnClickedShootButton;
		hackIcon 	= CreateButton(ClickableType.kActionCameraHack, "SP_hack", 	"hack");
		hackIcon.OnClick+= OnClickedShootButton;

        // Only in level "L3" is the hack icon allowed to be clicked inside a trigger.
        if(GameManager.Instance.gameSessionHandler.currentLevel == "L3")
        {
            hackIcon.CanClickableInTrigger = true;
        }

        // Moves every sprite of the hack icon onto the AREffected layer.
        foreach(SpriteRenderer ar in hackIcon.GetComponentsInChildren<SpriteRenderer>())
        {
            ar.gameObject.layer = LayerMask.NameToLayer("AREffected");
        }

		triggerController = LevelManager.Instance.unlockTriggersController;
		
		if(triggerController)
			triggerController.OnHackCompleted += hackCompleted;
		
		// Removed again in OnDestroy, together with the AR-mode handlers.
		timeManager.OnPause += HandlePause;
		timeManager.OnResume += HandleResume;

        LevelManager.Instance.cameraController.OnEnterARMode += EnterARMode;
		LevelManager.Instance.cameraController.OnExitARMode += ExitARMode;
		
		playerDetected = false;
		alarmsTriggered = false;
		canTrackPlayer = true;
		
		arHacked = false;

		reqdhackCount = hackSources.Length;
		
		if(!isLeftFacing)
		{
			isReverseDirection = true;
		}
        // Runs last because it also reads parent's GridItem outside campaign levels.
        GetEnemySpawnParameters();
    }
	
	/// <summary>
	/// Sends rays left and right from the holder centre against Ground and adds the x distances
	/// from this transform to each hit object, skipping StairCase. It then casts left over that
	/// total against Room. For example, with the camera at x = 10, left ground at 2 and right
	/// ground at 30, the sum is 28. If no ground is hit, the room ray has length 0.
	/// </summary>
	public void CalculateBounds()
	{
		int groundLayer = LayerMask.NameToLayer("Ground");
		// Mask with only the Ground layer bit set, so the rays ignore all other layers.
		LayerMask layerMask = (1 << groundLayer); 
		
		float distance = 0;
		
		RaycastHit2D hit = Physics2D.Raycast(cameraHolder.GetComponent<BoxCollider2D>().bounds.center, Vector3.left, Mathf.Infinity, layerMask);
		if(hit != null && hit.collider != null)
		{
			GameObject hitObj = hit.collider.gameObject;
			
			if(hitObj.layer == groundLayer)
			{
				// The left hit is measured as camera x minus hit x and the right hit as hit x minus
				// camera x, so both give a positive value.
				float _dist = transform.position.x - hitObj.transform.position.x;
				
				// Ground tagged StairCase adds nothing to the room width.
				if(hitObj.tag != "StairCase"){
					distance+= _dist;
				}
			}
		}
		
		RaycastHit2D hit2 = Physics2D.Raycast(cameraHolder.GetComponent<BoxCollider2D>().bounds.center, Vector3.right, Mathf.Infinity, layerMask);
		if(hit2 != null && hit2.collider != null)
		{
			GameObject hitObj = hit2.collider.gameObject;
			
			if(hitObj.layer == groundLayer)
			{
				float _dist = hitObj.transform.position.x - transform.position.x;
				
				if(hitObj.tag != "StairCase"){
					distance+= _dist;
				}
			}
		}
		
		int roomLayer = LayerMask.NameToLayer("Room");
		layerMask = (1 << roomLayer);
		
		// The first Room collider within the summed distance becomes the camera's room. If none is
		// hit, roomSizeCollider stays unset.
		RaycastHit2D hit3 = Physics2D.Raycast(cameraHolder.GetComponent<BoxCollider2D>().bounds.center, Vector3.left, distance, layerMask);
		if(hit3 != null && hit3.collider != null)
		{
			GameObject hitObj = hit3.collider.gameObject;
			
			if(hitObj.layer == roomLayer)
			{
				roomSizeCollider = hitObj.GetComponent<BoxCollider2D>();
			}
		}
	}

	/// <summary>
	/// Builds one inactive action icon under the holder, 5 units up at the collider's x offset. The
	/// Clickable lives on the AnimObject child, so visibility is switched on that child's parent,
	/// as CheckAndEnableButton does.
	/// </summary>
	Clickable CreateButton(ClickableType type, string weaponSpriteName, string name)
	{
		string _prefabPath  = "Prefabs/DevPrefabs/ActionIcon_Anim";
		GameObject actionIcon = Instantiate(Resources.Load(_prefabPath)) as GameObject;
		
		actionIcon.transform.SetParent(cameraHolder.transform, false);
		actionIcon.transform.localPosition = new Vector3(cameraHolder.GetComponent<BoxCollider2D>().offset.x, 5, 0);
		
		GameObject animation = actionIcon.transform.Find("AnimObject").gameObject;

		Sprite weaponSprite = Resources.Load<Sprite>("Sprites/sp_icons/"+weaponSpriteName);
		// Shoot icons stay at scale 1. Any other type, the hack icon here, is 1.2.
		if(type == ClickableType.kActionCameraShoot){
            actionIcon.transform.localScale = new Vector3(1f, 1f, 1f);
		}else {
            actionIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            
        }
		
		actionIcon.name = "Icon";
		actionIcon.SetActive(false);
		
		Clickable clickable = animation.GetComponent<Clickable>();
		clickable.clickType = type;
		// Widens the click box by 4 units to make the icon easier to hit.
		clickable.GetComponent<BoxCollider2D>().size = new Vector2(clickable.GetComponent<BoxCollider2D>().size.x + 4, clickable.GetComponent<BoxCollider2D>().size.y);
		clickable.iconSprite.GetComponent<SpriteRenderer>().sprite = weaponSprite;
		clickable.name = name;
		
		return clickable;
	}
	
	/// <summary>
	/// Showing acts only when the icon root is inactive. It then makes the button the single-action
	/// target once the ArGlassUse step is done or while it is the current step. Hiding clears that
	/// target whenever it is this button, even if the icon was already hidden.
	/// </summary>
	void CheckAndEnableButton(bool status, Clickable button)
	{
		if(status){
			if(button != null && !button.gameObject.transform.parent.gameObject.activeInHierarchy)
			{
				button.gameObject.transform.parent.gameObject.SetActive(true);

                if (LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ArGlassUse"))
                {
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject != button)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = button;
                    }
                }
                else if (LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArGlassUse"))
                {
                    LevelManager.Instance.singleActionController.CurrentClickableObject = button;
                }
			}
		}else{
			if(button != null && button.gameObject.transform.parent.gameObject.activeInHierarchy){
				button.gameObject.transform.parent.gameObject.SetActive(false);
			}

            if (LevelManager.Instance.singleActionController.CurrentClickableObject == button)
            {
                LevelManager.Instance.singleActionController.CurrentClickableObject = null;
            }
		}
	}
	
	/// <summary>
	/// Handler for cameraController.OnEnterARMode. The hack icon is offered only for an unhacked
	/// camera in the followed room. Between the ArGlassUse and ArHack tutorial steps, it also opens
	/// the ArHack panel and arrow and disables the AR button.
	/// </summary>
	void EnterARMode()
	{
		
		if(!arHacked && roomSizeCollider == LevelManager.Instance.cameraController.roomFollow)
		{
			if(LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ArGlassUse") && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ArHack"))
			{
				LevelManager.Instance.tutorialController.ShowTutorialStep("ArHack", ViewType.Panel);
				
				if(tutorialArrow != null)
				{
					tutorialArrow.SetActive(true);
				}
                LevelManager.Instance.mainDriver.EnableArButton(false);
            }
            CheckAndEnableButton(true, hackIcon);
		}

        // The shoot icon is never shown in AR mode.
        CheckAndEnableButton(false, shootIcon);
    }
	
	/// <summary>
	/// Only the hack icon is hidden here. FixedUpdate decides on the shoot icon again once AR mode
	/// is off.
	/// </summary>
	void ExitARMode()
	{
		CheckAndEnableButton(false, hackIcon);

    }
	
	/// <summary>
	/// Removes the time manager, AR mode and icon click handlers that Start added.
	/// </summary>
	void OnDestroy()
	{
		if(timeManager != null)
		{
			timeManager.OnPause -= HandlePause;
			timeManager.OnResume -= HandleResume;	

		}
        if (LevelManager.Instance != null && LevelManager.Instance.cameraController != null)
        {
            LevelManager.Instance.cameraController.OnEnterARMode -= EnterARMode;
            LevelManager.Instance.cameraController.OnExitARMode -= ExitARMode;
        }
		
		if(shootIcon != null)
		{
			shootIcon.OnClick-= OnClickedShootButton;
		}
		
		if(hackIcon != null)
		{
			hackIcon.OnClick-= OnClickedShootButton;
		}
	}
	
	/// <summary>
	/// Stops the camera's rotation animation while the game is paused.
	/// </summary>
	void HandlePause()
	{
		cameraPaused = true;
		if(rotatingCamera){
			if(cameraPaused){
				rotatingCamera.GetComponent<Animator>().enabled = false;
			}else{
				rotatingCamera.GetComponent<Animator>().enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Restarts rotation only if the player is not detected, so a camera that has spotted the
	/// player stays pointed at them.
	/// </summary>
	void HandleResume()
	{
		cameraPaused = playerDetected;
		if(rotatingCamera){
			if(cameraPaused){
				rotatingCamera.GetComponent<Animator>().enabled = false;
			}else{
				rotatingCamera.GetComponent<Animator>().enabled = true;
			}
		}
	}

	// Update is called once per frame
	void FixedUpdate()
	{
        if (LevelManager.Instance == null)
        {
            return;
        }

        // Once tracking is off, nothing below runs. On player death or mission completion,
        // detection is ended first. playerExitCameraRegion itself does nothing when canTrackPlayer
        // is false.
        if (!canTrackPlayer || LevelManager.Instance.playerController.isDead || LevelManager.Instance.missionCompleted)
		{
			if(LevelManager.Instance.playerController.isDead || LevelManager.Instance.missionCompleted)
			{
				playerExitCameraRegion();
			}
			
			return;
		}
		
		if(LevelManager.Instance != null)
		{
			// The hack marker pulses only in AR mode on an unhacked camera. It is started once
			// while inactive, so the tween is not restarted every step.
			if(LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode && !arHacked)
			{
				if(!hackImage.activeInHierarchy){
					selectHackableObject();
				}
			}else{
				if(hackImage.activeInHierarchy){
					hackImage.SetActive(false);
				}
			}
		}
		
		if(LevelManager.Instance != null)
		{
			// Outside AR mode, in the followed room, unhacked and with an active player, the shoot
			// icon is shown for Gun, AutomaticRiffle or UmbrellaGun after the ShootCamera tutorial
			// step. With one of these guns before that step, the icon is left as it is.
			if(LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && roomSizeCollider == LevelManager.Instance.cameraController.roomFollow && !arHacked && LevelManager.Instance.playerController.IsActive){
                if (LevelManager.Instance.playerController.weaponType == WeaponType.Gun ||
                  LevelManager.Instance.playerController.weaponType == WeaponType.AutomaticRiffle ||
                  LevelManager.Instance.playerController.weaponType == WeaponType.UmbrellaGun)
                {
                    if (LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ShootCamera"))
                    {
                        CheckAndEnableButton(true, shootIcon);
                    }
                }
                else
                {
                    CheckAndEnableButton(false, shootIcon);
                }
				CheckAndEnableButton(false, hackIcon);
			}else{
				CheckAndEnableButton(false, shootIcon);
			}
		}
		
		if(playerDetected || alarmsTriggered)
		{
			// The alarm clock stops in AR mode, while paused and during replay playback.
			if(LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && !LevelManager.Instance.timeManager.IsPaused && !GameManager.Instance.replayManager.playReplay)
			{
				alarmTimer += Time.deltaTime;

				// Failure is checked first. After more than 10 seconds without a wave reset, the
				// level is failed.
				if(alarmTimer > 10)
                {
					alarmTimer = 0;
					ShowMissionFailedScreen();
				}
				else if(alarmTimer >= timeSlab3 && alarmTimer <= (timeSlab3 + 0.1f) && !isEnemySpawnedThirdTime)
                {
                    isEnemySpawnedThirdTime = true;
                    alarmTimer = 0;
                    SpawnEnemies(spwanCount3);
                }
				else if(alarmTimer >= timeSlab2 && alarmTimer <= (timeSlab2 + 0.1f) && !isEnemySpawnedSecondTime)
                {
                    isEnemySpawnedSecondTime = true;
                    alarmTimer = 0;
                    SpawnEnemies(spwanCount2);
                }
                else if (alarmTimer >= timeSlab1 && alarmTimer <= (timeSlab1 + 0.1f) && !isEnemySpawnedFirstTime)
                {
                    isEnemySpawnedFirstTime = true;
                    alarmTimer = 0;
                    SpawnEnemies(spwanCount1);
                }
					
				// An inactive player, one in an elevator or a hidden player ends detection.
				if(!player.IsActive || player.playerInsiderElevator || player.IsPlayerHidden)
				{	
					playerExitCameraRegion();
				}
			}
		}
		
		if(player != null)
		{
			if(player.playerInsiderElevator)
			{
				return;
			}
		}
	}
	
	/// <summary>
	/// iTween loops the marker's scale from its set size toward 3.3 with a one-second loop.
	/// </summary>
	void selectHackableObject()
	{
		hackImage.SetActive(true);
		iTween.ScaleTo(hackImage, iTween.Hash("x", 3.3f , "y" , 3.3f, "time", 1, "loopType", iTween.LoopType.loop));
	}
	
	/// <summary>
	/// In AR mode a click hacks the camera while AR hacks are left; otherwise it shoots it. Hack and
	/// shoot actions are recorded for replay only during live play, so replaying them does not
	/// record them again.
	/// </summary>
	void OnClickedShootButton(GameObject obj)
	{
		if(LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode)
		{
			if(!LevelManager.Instance.mainDriver.CanHackInArMode())
				return;
			CheckAndEnableButton(false, hackIcon);

            ((CameraController)LevelManager.Instance.cameraController).GetComponent<HackController>().HackCamera(rotatingCamera.transform.parent.gameObject);

            if (!GameManager.Instance.replayManager.playReplay)
            {
                CameraData camData = new CameraData();
                camData.cameraIndex = cameraId;
                camData.actionType = CameraData.ActionType.Hack;

                GameManager.Instance.replayManager.saveSlots(camData);
            }

        }
		else {
			
			// Shoots only if the player can shoot this holder and has ammo for the selected
			// weapon.
			if(LevelManager.Instance.playerController.CanPlayerShootCamera(rotatingCamera.transform.parent.gameObject)
				&& LevelManager.Instance.playerController.CheckForAvailableAmmo(false, LevelManager.Instance.playerController.selectedWeapon))
			{
				CheckAndEnableButton(false, shootIcon);

                // Damage is applied, and the objective updated on a kill, before the shot is played out.
                // ShootCamera runs after the replay record is saved.
                HandleCameraShoot(player.GetDamageCount());

                if (!GameManager.Instance.replayManager.playReplay)
                {
                    CameraData camData = new CameraData();
                    camData.cameraIndex = cameraId;
                    camData.actionType = CameraData.ActionType.Shoot;
                    
                    GameManager.Instance.replayManager.saveSlots(camData);
                }
				LevelManager.Instance.playerController.ShootCamera (rotatingCamera.transform.parent.gameObject.GetComponent<CCCameraHolder>(), rotatingCamera.transform.parent.gameObject);
			}
		}


	}


    /// <summary>
    /// Destruction is routed through hackCompleted, which also ends detection and the alarm.
    /// updateObjective runs here, so only a killing shot counts the objective.
    /// </summary>
    public void HandleCameraShoot(int damage)
    {
		UpdateHealth(damage);
		if (lives <= 0) 
		{
			hackCompleted (null);
			updateObjective();
		}
    }

	/// <summary>
	/// Clamps lives at 0, scales the bar to lives × healthOffset, and shows it red when the width
	/// is under 0.4 units. For example, with an offset of 0.5, one life left gives width 0.5
	/// (green) and none gives 0 (red).
	/// </summary>
	void UpdateHealth(int damage)
	{
		lives -= damage;
        if (lives < 0)
        {
            lives = 0;
        }
        Vector3 scale = healthProgress.transform.localScale;
        scale.x = lives * healthOffset;
        if (scale.x < 0.4f)
        {
            healthProgress.GetComponent<SpriteRenderer>().color = Color.red;
        }
        else
        {
            healthProgress.GetComponent<SpriteRenderer>().color = Color.green;
        }

        healthProgress.transform.localScale = scale;
        livesText.text = string.Empty + lives;
	}


    /// <summary>
    /// Hack and Shoot both go through OnClickedShootButton, which picks its branch from the current
    /// camera state rather than the recorded type. Detection and PlayerExit apply only the state
    /// changes, without saving a record or alerting enemies.
    /// </summary>
    public void ProcessCameraActionInReplay(CameraData.ActionType actionType)
    {
        if(actionType == CameraData.ActionType.Hack || actionType == CameraData.ActionType.Shoot)
        {
            OnClickedShootButton(this.gameObject);
        }
        else if(actionType == CameraData.ActionType.Detection)
        {
            UpdatePlayerDetectedParameters();
        }
        else if(actionType == CameraData.ActionType.PlayerExit)
        {
            UpdatePlayerExitedParameters();
        }
    }

    /// <summary>
    /// Stops audio source 4 before playing the alarm, so repeated detections restart it rather than
    /// stack.
    /// </summary>
    public void playAlarmSound()
	{
		
		SoundManager.Instance.Stop(AudioSources.Instance.audioSources[4]);
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_alarm", false, true, 1f);
	}
	
	/// <summary>
	/// Stops both the alarm source and the clip by name.
	/// </summary>
	public void stopAlarmSound()
	{
		SoundManager.Instance.Stop(AudioSources.Instance.audioSources[4]);
		SoundManager.Instance.Stop("sfx_alarm");
	}
	
	void PlayPlayerFallDownSound()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_body_hit_floor", false, false, 1F);
	}
	
	/// <summary>
	/// Plays the lose music on audio source 1, then hands failure to LevelManager.
	/// </summary>
	void ShowMissionFailedScreen()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "music_lose", false, false, 1F);
        
        LevelManager.Instance.LevelFailed();
	}
	
	/// <summary>
	/// Only a false status fails the level. A true status does nothing.
	/// </summary>
	void alertDismissed(bool status)
	{
		if(status) {
			
		}else {
			ShowMissionFailedScreen();
		}
	}
	
	/// <summary>
	/// For each hack source, and for a SecurityRoom publishing a trigger to this camera, starts
	/// hint animations and pans the view to it.
	/// </summary>
	void activateAlarms()
	{
		Array.ForEach(hackSources, delegate(SecurityRoom hackSource)
		{
			hackSource.showHintAnimations();
			showCameraToUnlock(hackSource.gameObject);
		});
		
		if(triggerController != null)
		{
			GameObject triggerPublisher = triggerController.GetTriggerPublisherForReceiver(this.gameObject);
			if(triggerPublisher && triggerPublisher.GetComponent<SecurityRoom>())
			{
				triggerPublisher.GetComponent<SecurityRoom>().showHintAnimations();
				showCameraToUnlock(triggerPublisher);
			}
		}
	}
	
	/// <summary>
	/// First step of a callback chain: pan to the room, then cameraToUnlockShown pans back, then
	/// cameraMovementFinished starts the countdown.
	/// </summary>
	void showCameraToUnlock (GameObject room)
	{
		CameraController camera = GameObject.FindObjectOfType<CameraController>();
		camDefaultPos = camera.transform.position;
		
		Vector3 target = room.transform.position;
		
		camera.GoToPosition(target, null, cameraToUnlockShown);
	}
	
	void cameraToUnlockShown ()
	{
		CameraController camera = GameObject.FindObjectOfType<CameraController>();
		camera.resetCameraToDefaultPosition(camDefaultPos, cameraMovementFinished);	
	}
	
	void cameraMovementFinished ()
	{
		GameObject.FindObjectOfType<MainDriver>().ShowCountDownTimer();
		
		if(OnAlarmsActivated != null)
		{
			OnAlarmsActivated();
		}
		
		// After 15 seconds, CountDownTimerFinished fails the level unless disableAlarmTriggers or
		// disableTimerForCamera removes the timer first.
		timeManager.AddTimer(15f, CountDownTimerFinished);
		playAlarmSound();
		alarmsActivated = true;
	}
	
	void CountDownTimerFinished()
	{
        disableAlarmTriggers();
		ShowMissionFailedScreen();
	}
		
	/// <summary>
	/// A 3D trigger (Collider, not Collider2D). Detection starts only for a live, undetected player
	/// on an unhacked camera with no tutorial showing. The 2D trigger callbacks below are empty.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
        if (other.CompareTag("Player") && !arHacked && !LevelManager.Instance.playerController.isDead && !playerDetected && !LevelManager.Instance.tutorialController.isTutorialShowing)
		{
			playerEnterCameraRegion();
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("Player") && !arHacked && playerDetected){
			playerExitCameraRegion();
		}
	}
	
	/// <summary>
	/// In live play, records Detection and applies it at once. During replay the state comes from
	/// the recorded Detection through ProcessCameraActionInReplay, while enemies are alerted in
	/// both cases.
	/// </summary>
	void playerEnterCameraRegion()
	{
        if (!canTrackPlayer || LevelManager.Instance.playerController.isDead)
        {
            return;
        }

        if (!GameManager.Instance.replayManager.playReplay)
        {
            CameraData camData = new CameraData();
            camData.cameraIndex = cameraId;
            camData.actionType = CameraData.ActionType.Detection;

            GameManager.Instance.replayManager.saveSlots(camData);
            
            UpdatePlayerDetectedParameters();
            
        }
        AlertEnemies();
    }

	/// <summary>
	/// Freezes the camera on the player, sounds the alarm, turns on the red alert and starts the
	/// main driver's progress increment.
	/// </summary>
	void UpdatePlayerDetectedParameters()
	{
		playerDetected = true;
		cameraPaused = true;
        
        playAlarmSound();
        
		rotatingCamera.GetComponent<Animator>().enabled = false;
		
		LevelManager.Instance.mainDriver.EnableRedAlertForCanvas();
        UpdateProgressForPlayerDetection();
    }

    /// <summary>
    /// Exact reverse of UpdatePlayerDetectedParameters: alarm off, red alert off, rotation back on,
    /// progress increment off.
    /// </summary>
    void UpdatePlayerExitedParameters()
    {

        playerDetected = false;
        cameraPaused = false;

        stopAlarmSound();

        LevelManager.Instance.mainDriver.DisableRedAlertForCanvas();

        rotatingCamera.GetComponent<Animator>().enabled = true;
        UpdateProgressForPlayerMovingOutOfCamera();
    }

    void playerExitCameraRegion()
	{
        if(!canTrackPlayer)
        {
            return;
        }

        if (!GameManager.Instance.replayManager.playReplay)
        {
            CameraData camData = new CameraData();
            camData.cameraIndex = cameraId;
            camData.actionType = CameraData.ActionType.PlayerExit;

            GameManager.Instance.replayManager.saveSlots(camData);

            UpdatePlayerExitedParameters();
        }
        // Runs in replay too, so every exit restarts the wave schedule and the 10-second clock
        // from zero.
        alarmTimer = 0;
        isEnemySpawnedFirstTime = false;
        isEnemySpawnedSecondTime = false;
        isEnemySpawnedThirdTime = false;
    }
	
	void OnTriggerEnter2D(Collider2D other)
	{
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
	}
	
	/// <summary>
	/// Turns the camera off for good. It stops tracking, clears both alarm flags and the red alert,
	/// removes the 15-second countdown, stops hints and silences source 4. The time manager is
	/// fetched again from LevelManager.
	/// </summary>
	public void disableAlarmTriggers()
	{
		GameObject.FindObjectOfType<MainDriver>().DisableCountDownTimer();
		
		canTrackPlayer = false;
        alarmsTriggered = false;
        playerDetected = false;

        LevelManager.Instance.mainDriver.DisableRedAlertForCanvas();
		
		timeManager = LevelManager.Instance.timeManager;
		if(timeManager)
		{
			timeManager.RemoveTimer(CountDownTimerFinished);
		}
		
		Array.ForEach(hackSources, delegate(SecurityRoom hackSource) 
		{
			hackSource.stopHintAnimations();
		});
		
		SoundManager.Instance.Stop(AudioSources.Instance.audioSources[4]);
	}
	
	/// <summary>
	/// The canTrackPlayer guard makes this run only once. playerExitCameraRegion must come before
	/// disableAlarmTriggers, because it returns early once canTrackPlayer is false. The sender is
	/// ignored.
	/// </summary>
	public void hackCompleted(GameObject sender = null)
	{
        if (!canTrackPlayer)
        {
            return;
        }

		LevelManager.Instance.UpdateAnalyticsData("cameradestroyed", 1);

		CheckAndEnableButton(false, shootIcon);
		CheckAndEnableButton(false, hackIcon);

        playerExitCameraRegion();
		currenthackCount ++;
		
		arHacked = true;
		hackImage.SetActive(false);
        healthBg.SetActive(false);
		if(rotatingCamera)
		{
			if(rotatingCamera){
				for (int i = 0; i < effectedObjects.Count; i++) {
					effectedObjects[i].SetActive(true);
				}

                // The animator is enabled again, even if detection had stopped it, so the
                // CameraDead state can play.
                rotatingCamera.GetComponent<Animator>().enabled = true;
                rotatingCamera.GetComponent<Animator>().SetBool("CameraDead", true);
			}
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_cc_camera_disabled", false, false, 1F);
		}

		GameManager gameManager = GameManager.Instance;
		if (gameManager != null) {

			// In PVP, the camera also reports damage and marks its grid item damaged. That flag is
			// what RepairButtonControl later checks in the base builder.
			if (gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP) {
				if (LevelManager.Instance.damageController != null) {
					LevelManager.Instance.damageController.performDamage ("o9", "oc5");
				}

				GridItem gridItem = gameObject.transform.parent.GetComponent<GridItem> ();
				if (gridItem != null) {
					gridItem.gridItemModel.isDamaged = true;
				}
			}
		}
        disableAlarmTriggers();
    }

    /// <summary>
    /// Adds one DestroyCamera objective, may end the mission if all objectives are done, and adds
    /// one ShootCamera quest step.
    /// </summary>
    public void updateObjective()
	{
		LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.DestroyCamera, 1);
        CheckIfObjectivesCompleted();
        GameManager.Instance.questManager.UpdateQuest(QuesTypes.ShootCamera, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
    }

    void CheckIfObjectivesCompleted()
    {
        bool isAllObjectiveDone = LevelManager.Instance.objectiveController.CheckIfObjectivesDone();

        if (isAllObjectiveDone)
        {
            ShowMissionFinishedScreen();
        }
    }

    private void ShowMissionFinishedScreen()
    {
        LevelManager.Instance.ShowMissionFinishedScreen();
    }

    /// <summary>
    /// Unlike hackCompleted, this leaves canTrackPlayer set. It clears detection directly rather
    /// than through playerExitCameraRegion, so no PlayerExit record is saved, and arHacked then
    /// blocks new detections.
    /// </summary>
    public void PerformArHack()
    {

        if (LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArHack"))
		{	
			if(tutorialArrow != null)
			{
				tutorialArrow.SetActive(false);
			}
			LevelManager.Instance.tutorialController.DismissTutorialView();
		}
        CheckAndEnableButton(false, hackIcon);

        UpdatePlayerExitedParameters();
        alarmTimer = 0;
        isEnemySpawnedFirstTime = false;
        isEnemySpawnedSecondTime = false;
        isEnemySpawnedThirdTime = false;

        arHacked = true;
		if(cameraVision != null){
			cameraVision.GetComponent<SpriteRenderer>().color = Color.green;
		}

		if(cameraProjectorShadow != null){
			// A new material is copied from the projector's own and tinted green, so the change
			// applies only to this projector.
			Material m = new Material(Shader.Find ("Projector/Light"));
			m.CopyPropertiesFromMaterial(cameraProjectorShadow.GetComponent<Projector>().material);
			m.SetColor("_Color", Color.green);
			cameraProjectorShadow.GetComponent<Projector>().material = m;
		}

		LevelManager.Instance.mainDriver.UpdateArModeHackCount();
        GameManager.Instance.questManager.UpdateQuest(QuesTypes.UseARToHack, 1, WeaponType.None, BluePrintModel.BluePrintType.None);

        if (canUpdateQuest)
        {
            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.HackCamera, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
        }

        GameManager gameManager = GameManager.Instance;
        if (gameManager != null)
        {

            if (gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gameManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
            {
                if (LevelManager.Instance.damageController != null)
                {
                    LevelManager.Instance.damageController.performDamage("o9", "oc5");
                }

                GridItem gridItem = gameObject.transform.parent.GetComponent<GridItem>();
                if (gridItem != null)
                {
                    gridItem.gridItemModel.isDamaged = true;
                }
            }
        }
    }
	
	/// <summary>
	/// Removes only the 15-second countdown and leaves tracking and alarm flags unchanged.
	/// </summary>
	public void disableTimerForCamera()
	{
        timeManager = LevelManager.Instance.timeManager;
		if(timeManager)
		{
			timeManager.RemoveTimer(CountDownTimerFinished);
		}
	}

    /// <summary>
    /// Alerts enemies on the floor of the room the view follows. Nothing happens if no room is
    /// followed.
    /// </summary>
    void AlertEnemies()
    {
        if (LevelManager.Instance.cameraController.roomFollow != null)
        {
            LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheCurrentFloorFromCamera(LevelManager.Instance.cameraController.roomFollow.gameObject);
        }
    }
    /// <summary>
    /// Sets the main driver's own alarmsTriggered flag, not this class's, and spawns the wave only
    /// while a room is followed.
    /// </summary>
    void SpawnEnemies(int numberOfEnemies)
    {
        if (LevelManager.Instance.cameraController.roomFollow != null)
        {
            LevelManager.Instance.mainDriver.alarmsTriggered = true;
            LevelManager.Instance.enemyController.SpawnEnemies(numberOfEnemies, false);
        }     
    }

    void UpdateProgressForPlayerDetection()
    {
        LevelManager.Instance.mainDriver.ChangeIncrementState(true);
    }
    void UpdateProgressForPlayerMovingOutOfCamera()
    {
        LevelManager.Instance.mainDriver.ChangeIncrementState(false);
    }
	
	#endregion
	
	#region V2

    /// <summary>
    /// The wave thresholds in seconds, and the spawn counts below them, are filled by
    /// GetEnemySpawnParameters and read by FixedUpdate.
    /// </summary>
    [HideInInspector]
    float timeSlab1;

    [HideInInspector]
    float timeSlab2;
    
    [HideInInspector]
    float timeSlab3;

    private float repairAnimLength;

    int spwanCount1;
    int spwanCount2;
    int spwanCount3;
    
    
    
    /// <summary>
    /// Health comes from upgrade data: upgradeLevel in manual campaign levels, the grid item's
    /// objectLevel in PVP, play test, replay and profile levels, and level 1 otherwise.
    /// </summary>
    public int GetHealthPoints()
    {
        int health = 0;

        if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            

            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5","o9", upgradeLevel);

            health = upgradeInfoModal.health;
        }
        else if(
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || 
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE
            )
        {
            int upgradelvl = parent.GetComponent<GridItem>().gridItemModel.objectLevel;
           
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o9",upgradelvl);

            health = upgradeInfoModal.health;
        }
        else
        {
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o9", 1);
            health = upgradeInfoModal.health;
        }

        return health;
    }

    /// <summary>
    /// Same level source as GetHealthPoints, returning the hackTime field instead.
    /// </summary>
    public float GetHackTime()
    {
        float hackTime = 0.0f;

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5","o9", upgradeLevel);
            hackTime = upgradeInfoModal.hackTime;
        }
        else if (
           GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
           GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
           GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE
          )
        {
            int upgradelvl = parent.GetComponent<GridItem>().gridItemModel.objectLevel;

            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o9",upgradelvl);

            hackTime = upgradeInfoModal.hackTime;
        }
        else
        {
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5","o9", 1);
            hackTime = upgradeInfoModal.hackTime;
        }
        
        return hackTime;
    }

    /// <summary>
    /// Parses the behaviour string as three comma-separated "count-seconds" pairs. For example,
    /// "2-3,4-6,5-9" gives counts 2, 4 and 5 and slabs 3, 6 and 9. An empty string leaves
    /// everything at 0. Fewer parts throw IndexOutOfRangeException, and non-integers throw
    /// FormatException.
    /// </summary>
    private void GetEnemySpawnParameters()
    {
        string spawnParams = string.Empty;

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL
            )
        {

            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o9", upgradeLevel);
            spawnParams = upgradeInfoModal.behaviour;
        }
        else if (
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY ||
            GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.VIEW_PROFILE
            )
        {
            int upgradelvl = parent.GetComponent<GridItem>().gridItemModel.objectLevel;
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o9", upgradelvl);
            spawnParams = upgradeInfoModal.behaviour;
        }
        else
        {
            UpgradeInfoModal upgradeInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc5", "o9", 1);
            spawnParams = upgradeInfoModal.behaviour;
        }

        if (spawnParams != string.Empty)
        {
            string[] timer_split = spawnParams.Split(',');

            string[] t1_split = timer_split[0].Split('-');  //0-10,3-11,3-4
            string[] t2_split = timer_split[1].Split('-');  //0-10,3-11,3-4
            string[] t3_split = timer_split[2].Split('-');  //0-10,3-11,3-4

            timeSlab1 = int.Parse(t1_split[1].ToString());
            timeSlab2 = int.Parse(t2_split[1].ToString());
            timeSlab3 = int.Parse(t3_split[1].ToString());

            spwanCount1 = int.Parse(t1_split[0].ToString());
            spwanCount2 = int.Parse(t2_split[0].ToString());
            spwanCount3 = int.Parse(t3_split[0].ToString());
        }
    }

    #region Repair Anim

    GridItem gridItem;

    /// <summary>
    /// Opens the repair screen with this item's model, root object and upgrade data, then hides the
    /// button and starts the repair effect.
    /// </summary>
    public void RepairButtonClick(GameObject go)
    {
        GameObject repairPopUp = GameManager.Instance.uiManager.CreateScreen("Upgarde/RepairScreen");
        repairPopUp.transform.SetAsLastSibling();
        repairPopUp.GetComponent<RepairScreen>().Init(gridItem.gridItemModel, cameraTimerSprite, gridItem.currentObjectUpgradeModal);
        
        RepairButtonControl(false);
        EnableRepairAnim(true);

    }

    GameObject repair;

    /// <summary>
    /// The panel is shown only when asked for and the grid item is marked damaged. Any other call
    /// hides it.
    /// </summary>
    public void RepairButtonControl(bool status)
    {
        if(status && gridItem.gridItemModel.isDamaged)

        {
            repair.SetActive(true);
        }
        else
        {
            repair.SetActive(false);
        }
    }
    GameObject repairAnim_gameObject;

    /// <summary>
    /// True starts PlayRepairAnim by name. False only offers the repair button again.
    /// </summary>
    public void EnableRepairAnim(bool repaired)
    {
        if (repaired)
        {
            StartCoroutine("PlayRepairAnim");
           
        }
        else
        {
            RepairButtonControl(true);
        }
    }

    /// <summary>
    /// Waits to the end of the frame, shows the effect, restores the camera mesh, then hides the
    /// effect after repairAnimLength (6 seconds).
    /// </summary>
    IEnumerator PlayRepairAnim()
    {
        yield return new WaitForEndOfFrame();
        repairAnim_gameObject.SetActive(true);
        CameraRepairMesh();

        yield return new WaitForSeconds(repairAnimLength);
        repairAnim_gameObject.SetActive(false);

    }

    /// <summary>
    /// Reverses the destroyed look from hackCompleted: hides effectedObjects, clears CameraDead and
    /// stops the animator.
    /// </summary>
    private void CameraRepairMesh()
    {
        if (rotatingCamera)
        {
            for (int i = 0; i < effectedObjects.Count; i++)
            {
                effectedObjects[i].SetActive(false);
            }

            rotatingCamera.GetComponent<Animator>().SetBool("CameraDead", false);
            rotatingCamera.GetComponent<Animator>().enabled = false;
        }
    }
    #endregion

    /// <summary>
    /// Sends an event only in manual campaign level "L2". drivenType records whether the action
    /// came from the all-action control or from the icon.
    /// </summary>
    void UpdateAnalyticsData()
    {

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            if (GameManager.Instance.gameSessionHandler.currentLevel == "L2")
            {
                Dictionary<string, object> analyticsData = new Dictionary<string, object>();

                if (LevelManager.Instance.singleActionController.isFromAllAction)
                {
                    analyticsData.Add("drivenType", "allAction");

                }
                else
                {
                    analyticsData.Add("drivenType", "Icon");

                }

                AnalyticsManager.FireAnalyticsEvent("L2_A15", analyticsData);
            }
        }
    }

    /// <summary>
    /// Uses the same level source as the upgrade getters and returns 1 for any other level type.
    /// </summary>
    public int GetCurrentUpgradeLevel()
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
            return parent.GetComponent<GridItem>().gridItemModel.objectLevel;
        }
   
         return 1;

    }
    /// <summary>
    /// Invoke hides the popup after 1.5 seconds. A second call within that time leaves the first
    /// Invoke pending, which hides the popup early.
    /// </summary>
    public void EnableTextPopUp()
    {
        textPopUp.SetActive(true);
        Invoke("DisableTextPopUp", 1.5f);
    }
    GameObject textPopUp;
    public void DisableTextPopUp()
    {
        textPopUp.SetActive(false); 
    }
	GameObject hackImage;
    GameObject healthBg;
    GameObject healthProgress;
	TextMesh livesText;
    float healthOffset;
    /// <summary>
    /// Remaining hit points, kept at 0 or above by UpdateHealth. HandleCameraShoot destroys the
    /// camera once this reaches 0.
    /// </summary>
    int lives;
	#endregion
}
