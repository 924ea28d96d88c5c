/*
 * Drives a perspective camera that follows a player through rooms and zooms by moving along z.
 * Each frame, Update reads touch input (one-finger drag, two-finger pinch) and a double-tap
 * counter, then dispatches on currentCameraState to free pan-and-pinch, gameplay following, or AR
 * mode. In gameplay, setRoomExtents computes per-room clamp limits and a zoom depth that
 * FollowRoomV3 applies while roomFollow is set, and the jump callbacks switch between trajectory
 * and room following. Enemies of the current and neighbouring rooms are gathered so off-screen
 * ones get arrow indicators on the in-game canvas. Tweens drive snap zooms, AR transitions and
 * scripted look-at moves, setting isRoaming to suspend Update until a completion handler clears
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandardAssets.ImageEffects;

public class CameraController : MonoBehaviour
{

    /// <summary>
    /// Parameterless completion callback taken by GoToPosition, resetCameraToDefaultPosition and
    /// the zoom helpers; null means no notification.
    /// </summary>
    public delegate void Callback();

    /// <summary>
    /// Both events are raised as soon as the AR enable or disable call starts its tween, not when
    /// the tween finishes.
    /// </summary>
    public event Action OnEnterARMode;
    public event Action OnExitARMode;

    /// <summary>
    /// SmoothDamp velocity shared by every follow method, so switching follow modes carries the
    /// current motion over instead of starting from rest.
    /// </summary>
    private Vector3 followVelocity = Vector3.zero;
    /// <summary>
    /// Screen position where the single touch began; its x against Screen.width * touchPanRatio
    /// decides whether a drag snap-zooms or pans.
    /// </summary>
    private Vector3 startTouchPosition = Vector3.zero;
    private Vector3 lastMousePosition = Vector3.zero;

    /// <summary>
    /// Vertical offset added above the player in free follow, snap zoom and the trajectory-jump
    /// floor.
    /// </summary>
    private float followHeight = 8.8f;
    /// <summary>
    /// Smooth time for FollowPan; SnapZoom raises it to 10 during its tween and FollowRoomV3
    /// recomputes it every call.
    /// </summary>
    private float followTime = 1f;
    /// <summary>
    /// Pinch-zoom z range; both are overwritten by InitCameraController, with minZoomDistance being
    /// the far (more negative) fit distance.
    /// </summary>
    private float minZoomDistance = -200f;
    private float maxZoomDistance = -108f;
    private float zoomSpeed = 3f;
    private float panSpeed = 7f;

    /// <summary>
    /// When true, FollowPan and FollowTarget aim at the current position minus the finger delta
    /// instead of at the player.
    /// </summary>
    private bool isPanning = true;

    /// <summary>
    /// Starts as None; it becomes Gameplay only when a SnapZoom tween or the AR exit tween
    /// completes.
    /// </summary>
    private CameraState currentCameraState = CameraState.None;

    /// <summary>
    /// Level-wide box that CheckForBounds keeps the view inside; InitCameraController also sizes
    /// the pinch range from it.
    /// </summary>
    public BoxCollider2D extents;
    /// <summary>
    /// Room currently followed; null makes Update use FollowTarget instead of FollowRoomV3.
    /// </summary>
    public BoxCollider2D roomFollow;
    /// <summary>
    /// Room hit by the ray ahead of a jump destination; cleared in OnTrajectoryEnd.
    /// </summary>
    public BoxCollider2D trajectoryRoom;

    private Camera thisCamera;

    public Transform playerTransform;


    /// <summary>
    /// None is free pan and pinch, Gameplay follows the player or room, ARMode leaves movement to
    /// the AR transition tweens.
    /// </summary>
    public enum CameraState
    {
        None,
        Gameplay,
        ARMode
    }

    /// <summary>
    /// x and y hold the followed room's centre; z is the room zoom depth that room following and
    /// OnJumpEnd move toward.
    /// </summary>
    private Vector3 roomDestinationPoint;

    /// <summary>
    /// Update adds frame time to doubleTapTimer only while tapCount is above zero; two taps inside
    /// 0.25 s fire SnapZoom, otherwise both reset.
    /// </summary>
    private int tapCount;
    private float doubleTapTimer = 0f;

    /// <summary>
    /// Horizontal allowance around the room centre, computed in setRoomExtents from the room
    /// half-width and the camera aspect.
    /// </summary>
    private float clampOffsetX = 0f;

    /// <summary>
    /// Clamp range for a room's zoom depth; Awake forces minRoomZoom to -50 whatever the inspector
    /// holds.
    /// </summary>
    public float minRoomZoom;
    public float maxRoomZoom;

    /// <summary>
    /// Fraction of screen width; a drag starting left of Screen.width times this value triggers
    /// SnapZoom outside Gameplay.
    /// </summary>
    private float touchPanRatio;
    /// <summary>
    /// Indicator margins in screen pixels, already multiplied by the canvas scale factor.
    /// </summary>
    private float indicatorScreenOffsetX = 0f;
    private float indicatorScreenOffsetY = 0f;
    /// <summary>
    /// Set while a SnapZoom tween runs so Update does not start another one.
    /// </summary>
    private bool isSnapZooming = false;
    /// <summary>
    /// While true Update returns at once, so input and follow logic pause during scripted camera
    /// moves.
    /// </summary>
    private bool isRoaming = false;
    /// <summary>
    /// trejectoryFollow stops room and target following during an aimed jump; trejectoryJumpFollow
    /// switches Update to FollowTrejactoryJump until OnJumpEnd.
    /// </summary>
    private bool trejectoryFollow = false;
    private bool trejectoryJumpFollow = false;
    /// <summary>
    /// Enemies whose off-screen indicators are updated; built from the followed room and its
    /// neighbours, and the trajectory room's enemies are kept separately.
    /// </summary>
    private List<EnemyPatrol> currentRoomEnemies = null;
    private List<EnemyPatrol> trajectoryRoomEnemies = null;

    /// <summary>
    /// Screen-space rectangle that off-screen indicator positions are clamped into.
    /// </summary>
    private Vector3 minVector;
    private Vector3 maxVector;

    /// <summary>
    /// Camera x and y limits for room following, derived from the room centre or edges minus
    /// per-side offsets.
    /// </summary>
    private float camMaxXLimit = 0f;
    private float camMinXLimit = 0f;
    private LayerMask roomLayerMask;
    private float clampOffsetLeftX = 0f;
    private float clampOffsetRightX = 0f;
    private float clampOffsetY = 0f;
    private float camMaxYLimit = 0f;
    private float camMinYLimit = 0f;
    private float clampOffsetTopY;
    private float clampOffsetBottomY;

    /// <summary>
    /// Look-ahead added to the player's x in the facing direction; it also widens the side limits
    /// toward neighbouring rooms.
    /// </summary>
    private float addedFrontPercentageOffsetX = 0f;

    /// <summary>
    /// Player position from the previous room-follow frame, used to measure how far the player
    /// moved in x.
    /// </summary>
    private Vector2 playerPreviousPos;
    /// <summary>
    /// Target position for room following; recomputed every FollowRoomV3 call and reset by
    /// setRoomExtents and OnJumpEnd.
    /// </summary>
    private Vector3 camPosition;
    private float canvasScaleFactor = 0f;
    /// <summary>
    /// 50 adds no look-ahead beyond the fixed 5; with 70 at aspect 16:9 (cubed about 5.62) the
    /// offset is 20 / 5.62 + 5, about 8.56.
    /// </summary>
    public int frontPercentage = 70;

    /// <summary>
    /// Must run after Awake has fetched the Camera; it needs extents, LevelManager's player and
    /// canvas, and GameManager's level state.
    /// </summary>
    public void InitCameraController()
    {
        float extentHorizontalMagnitude, boundsSizeAspect;
        extentHorizontalMagnitude = 0;

        // Chooses the vertical span that should fill the view. Example: extents 200x100 (aspect 2)
        // with a 1.6 camera aspect takes the else branch at 103, giving 100.
        boundsSizeAspect = (extents.bounds.size.x / extents.bounds.size.y);

        if (boundsSizeAspect >= 1)
        {
            if (thisCamera.aspect > boundsSizeAspect)
            {
                extentHorizontalMagnitude = extents.bounds.size.x / thisCamera.aspect;
            }
            else
            {
                extentHorizontalMagnitude = extents.bounds.size.y;
            }
        }
        else
        {
            // For tall extents the span is the height when the extents are proportionally wider
            // than the camera, otherwise width divided by aspect.
            extentHorizontalMagnitude = extents.bounds.size.x / thisCamera.aspect;

            if (boundsSizeAspect > thisCamera.aspect)
            {
                extentHorizontalMagnitude = extents.bounds.size.y;
            }
            else
            {
                extentHorizontalMagnitude = extents.bounds.size.x / thisCamera.aspect;
            }
        }

        // Distance at which half the span fills half the vertical field of view, negated to lie on
        // the negative z side. Example: span 100 at 60 degrees gives -50 / 0.577, about -86.6.
        minZoomDistance = (-Mathf.Sign(1f) * extentHorizontalMagnitude * 0.5f) /
                          Mathf.Tan(thisCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);

        // The camera's scene z becomes the other pinch limit, so pinch zoom runs between the
        // computed fit distance and the starting depth.
        maxZoomDistance = transform.position.z;
        playerTransform = null;
        // Subscribes to jump end and places the camera on the player at the far fit distance;
        // AssignPlayerTransform repeats this later when no player existed yet.
        if (LevelManager.Instance.playerController != null)
        {
            playerTransform = LevelManager.Instance.playerController.transform;
            LevelManager.Instance.playerController.OnJumpEnd += OnJumpEnd;
            transform.position = new Vector3(playerTransform.position.x, playerTransform.position.y, minZoomDistance);
        }
        roomDestinationPoint.z = minRoomZoom;
        if (GameManager.Instance.levelStates != null)
        {
            // For these level types the camera starts high at y 200, and CheckForBounds just below
            // then clamps it into extents.
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
            {
                Vector3 temp = transform.position;
                temp.y = 200;
                transform.position = temp;
            }
        }
        roomLayerMask = 1 << LayerMask.NameToLayer("Room");
        // Bounds are clamped only after the new z is set, because the visible half-size depends on
        // the distance to extents.
        CheckForBounds();
        setMinMaxVectorsOfScreenPos();
    }

    /// <summary>
    /// Leaves both trajectory modes so Update returns to target or room following; with a room it
    /// restores the room zoom depth and resets playerPreviousPos so the jump's distance does not
    /// count as one frame's movement in FollowRoomV3.
    /// </summary>
    public void OnJumpEnd()
    {
        trejectoryFollow = false;
        trejectoryJumpFollow = false;
        camPosition = playerTransform.position;
        if (roomFollow != null)
        {
            camPosition.z = roomDestinationPoint.z;
            ShowInvisibleEnemiesIndicator(currentRoomEnemies);
            playerPreviousPos = playerTransform.position;
        }
    }

    /// <summary>
    /// While set, Update's Gameplay branch neither follows the target nor the room, unless
    /// trejectoryJumpFollow is also set.
    /// </summary>
    public void OnTrajectoryStart()
    {
        // the enemy indicator should not show while the playerr is in trejectory so that the jump looks smoother
        trejectoryFollow = true;
    }

    public void OnTrajectoryEnd()
    {
        // Switches Update to FollowTrejactoryJump until OnJumpEnd, then hands each trajectory
        // enemy's indicator back under its enemy: hidden first, reparented keeping local values,
        // then zeroed so it sits on the enemy.
        trejectoryJumpFollow = true;
        trajectoryRoom = null;
        if (trajectoryRoomEnemies != null)
        {
            for (int i = 0; i < trajectoryRoomEnemies.Count; i++)
            {
                trajectoryRoomEnemies[i].indicatorArrow.transform.parent.gameObject.SetActive(false);
                trajectoryRoomEnemies[i].indicatorArrow.transform.parent.SetParent(trajectoryRoomEnemies[i].transform, false);
                trajectoryRoomEnemies[i].indicatorArrow.transform.parent.localPosition = Vector3.zero;
            }
            trajectoryRoomEnemies.Clear();
            trajectoryRoomEnemies = null;
        }
    }

    public void setReversePan()
    {
        // A negative pan speed makes panning follow the finger direction instead of opposing it;
        // resetPan restores the positive sign.
        panSpeed = -Mathf.Abs(panSpeed);
    }

    public void resetPan()
    {
        panSpeed = Mathf.Abs(panSpeed);
    }

    void Awake()
    {
        // Every other method reads thisCamera, so nothing else may run before Awake.
        thisCamera = GetComponent<Camera>();
        minRoomZoom = -50f;
    }

    private void Start()
    {

    }

    void Update()
    {
        // Scripted tweens own the camera while roaming, so input is ignored and no follow method
        // competes with them.
        if (isRoaming)
            return;

        float deltaMagnitudeDiff = 0;
        Vector3 deltaPosition = Vector3.zero;

        if (Input.touchCount > 0)
        {
            if (Input.touchCount == 1)
            {
                // Stationary touches report a zero delta, so holding still neither pans nor
                // triggers a snap zoom.
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    startTouchPosition = new Vector3(touch.position.x, touch.position.y, 0f);
                }
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    deltaPosition = new Vector3(touch.deltaPosition.x, touch.deltaPosition.y, 0f);

                    // Outside Gameplay a drag from the left part of the screen snap-zooms once,
                    // while one starting further right enables panning; in Gameplay panning is
                    // turned off so FollowTarget tracks the player.
                    if (GetState() != CameraState.Gameplay)
                    {
                        if (startTouchPosition.x < Screen.width * touchPanRatio)
                        {
                            if (deltaPosition != Vector3.zero && !isSnapZooming)
                            {
                                SnapZoom();
                            }
                        }
                        else
                        {
                            isPanning = true;
                        }
                    }
                    else {
                        isPanning = false;
                    }
                }
            }
            else if (Input.touchCount == 2)
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                if (touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved)
                {
                    // Positive when the fingers move together. Example: a previous spacing of 300
                    // px and current 250 px gives +50, which PinchZoomCamera turns into a step
                    // further out.
                    Vector2 previousTouchZeroPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 previousTouchOnePos = touchOne.position - touchOne.deltaPosition;

                    float previousTouchDeltaMagnitude = (previousTouchZeroPos - previousTouchOnePos).magnitude;
                    float currentTouchDeltaMagnitude = (touchZero.position - touchOne.position).magnitude;

                    deltaMagnitudeDiff = previousTouchDeltaMagnitude - currentTouchDeltaMagnitude;
                }

                isPanning = true;
            }
        }

        // The two-tap check runs before the timeout check, so a second tap in the same frame that
        // crosses 0.25 s still counts.
        if (tapCount > 0)
        {
            doubleTapTimer += Time.deltaTime;
        }

        if (tapCount >= 2)
        {
            if (!isSnapZooming)
                SnapZoom();
            doubleTapTimer = 0f;
            tapCount = 0;
        }

        if (doubleTapTimer > 0.25f)
        {
            doubleTapTimer = 0f;
            tapCount = 0;
        }

        switch (currentCameraState)
        {
            case CameraState.None:
                FollowPan(deltaPosition);
                PinchZoomCamera(deltaMagnitudeDiff);
                break;
            case CameraState.Gameplay:
                // Order matters: no room and no jump follows the player, a finished aim follows
                // the jump by velocity, otherwise the room is followed unless an aim is in
                // progress.
                if (roomFollow == null && !trejectoryJumpFollow && !trejectoryFollow)
                {
                    FollowTarget(deltaPosition);
                }
                else if (trejectoryJumpFollow)
                {
                    FollowTrejactoryJump();
                }
                else if (GetState() == CameraState.Gameplay && !trejectoryFollow)
                {
                    FollowRoomV3();
                }

                break;
            case CameraState.ARMode:
                ARPanCamera(deltaPosition);
                break;
        }
    }

    void ARPanCamera(Vector3 deltaPosition = default(Vector3))
    {
        if (roomFollow != null)
        {
        }
    }

    /// <summary>
    /// Only the sign of the pinch is used, so each pinching frame moves exactly zoomSpeed units.
    /// Example: z -150 with diff +50 becomes -153, then is clamped to the pinch range.
    /// </summary>
    void PinchZoomCamera(float deltaMagnitudeDiff)
    {
        if (deltaMagnitudeDiff != 0)
        {
            Vector3 temp = thisCamera.transform.position;
            temp.z = temp.z - Mathf.Sign(deltaMagnitudeDiff) * zoomSpeed;
            temp.z = Mathf.Clamp(temp.z, minZoomDistance, maxZoomDistance);
            thisCamera.transform.position = temp;
        }
    }

    /// <summary>
    /// Aims at a point followHeight above the player at the current depth, or when panning at the
    /// current position minus the finger delta times panSpeed (a 10 px drag moves the target 70
    /// units), then clamps the result into extents in the same frame.
    /// </summary>
    void FollowPan(Vector3 deltaPosition = default(Vector3))
    {
        if (playerTransform == null)
        {
            return;
        }

        Vector3 currentPos = thisCamera.transform.position;
        Vector3 followPos = new Vector3(playerTransform.position.x, (playerTransform.position.y + followHeight), currentPos.z);

        if (isPanning)
        {
            followPos = currentPos - deltaPosition * panSpeed;
        }

        thisCamera.transform.position = Vector3.SmoothDamp(currentPos, followPos, ref followVelocity, followTime);
        CheckForBounds();
    }

    /// <summary>
    /// Same as FollowPan but drives z toward minRoomZoom with a fixed 0.3 s smooth time, so leaving
    /// a room also settles the zoom.
    /// </summary>
    void FollowTarget(Vector3 deltaPosition = default(Vector3))
    {
        if (playerTransform == null)
        {
            return;
        }

        Vector3 currentPos = thisCamera.transform.position;
        Vector3 followPos = new Vector3(playerTransform.position.x, (playerTransform.position.y + followHeight), minRoomZoom);

        if (isPanning)
        {
            followPos = currentPos - deltaPosition * panSpeed;
        }

        thisCamera.transform.position = Vector3.SmoothDamp(currentPos, followPos, ref followVelocity, 0.3f);
        CheckForBounds();
    }

    /// <summary>
    /// Leads the camera by the player's velocity, 7% in x and 10% in y: velocity (20, -10) shifts
    /// the target by (1.4, -1.0). The target y never goes below followHeight above the player; z is
    /// untouched. Needs playerTransform and playerController set.
    /// </summary>
    private void FollowTrejactoryJump()
    {
        Vector3 currentPos = thisCamera.transform.position;
        Vector3 followPos = currentPos;

        float valueX = LevelManager.Instance.playerController.PlayerVelocity.x * 0.07f;
        float valueY = LevelManager.Instance.playerController.PlayerVelocity.y * 0.1f;
        followPos.x += valueX;
        followPos.y += valueY;
        if (followPos.y < playerTransform.position.y + followHeight)
        {
            followPos.y = playerTransform.position.y + followHeight;
        }

        thisCamera.transform.position = Vector3.SmoothDamp(currentPos, followPos, ref followVelocity, 0.1f);
        ShowInvisibleEnemiesIndicator(currentRoomEnemies);
    }

    void FollowRoomV3()
    {
        // A hidden player keeps its own y and only x is clamped; the zoom goes to minRoomZoom.
        if (playerTransform.gameObject.activeSelf == false)
        {
            camPosition = playerTransform.position;
            camPosition.x = Mathf.Clamp(camPosition.x, camMinXLimit, camMaxXLimit);
            camPosition.z = minRoomZoom;
        }
        else
        {
            // A paused camera position from the player controller overrides normal following and
            // sits 7 units further out than minRoomZoom; only its y is clamped.
            if (LevelManager.Instance.playerController.pauseCamPosition != null)
            {
                camPosition = LevelManager.Instance.playerController.pauseCamPosition.Value;
                camPosition.y = Mathf.Clamp(camPosition.y, camMinYLimit, camMaxYLimit);
                camPosition.z = minRoomZoom - 7;
            }
            else
            {
                // Normal case: the player position shifted ahead in the facing direction, clamped
                // to the room limits, at the room's zoom depth.
                camPosition = playerTransform.position;

                if (LevelManager.Instance.playerController.IsFacingRight)
                {
                    camPosition.x += addedFrontPercentageOffsetX;
                }
                else
                {
                    camPosition.x -= addedFrontPercentageOffsetX;
                }
                camPosition.x = Mathf.Clamp(camPosition.x, camMinXLimit, camMaxXLimit);
                camPosition.y = Mathf.Clamp(camPosition.y, camMinYLimit, camMaxYLimit);
                camPosition.z = roomDestinationPoint.z;
            }
        }

        // Smooth time shortens when the player jumps more than 2 units in x since the last call: 4
        // units gives 0.25 s, 20 units gives 0.05, clamped up to 0.1.
        followTime = 0.5f;
        float currentXOffset = Mathf.Abs(playerTransform.position.x - playerPreviousPos.x);
        if (currentXOffset > 2)
        {
            followTime = 1f / currentXOffset;
            followTime = Mathf.Clamp(followTime, 0.1f, 0.5f);
        }

        thisCamera.transform.position = Vector3.SmoothDamp(thisCamera.transform.position, camPosition, ref followVelocity, followTime);
        ShowInvisibleEnemiesIndicator(currentRoomEnemies);
        // Updating this at the end is what makes the x offset above a per-call distance.
        playerPreviousPos = playerTransform.position;
    }

    /// <summary>
    /// Keeps the target y within the middle half of the room: for a room from y 0 to 40 (extents
    /// 20) the band is 10 to 30. At a door, facing the near wall within 10 units, x moves to that
    /// wall with only the opposite limit applied.
    /// </summary>
    void FollowRoomV2()
    {
        if (playerTransform.gameObject.activeSelf == false)
        {
            camPosition = playerTransform.position;
            camPosition.z = minRoomZoom;
        }
        else
        {
            if (LevelManager.Instance.playerController.isPaused && LevelManager.Instance.playerController.pauseCamPosition != null)
            {
                camPosition = LevelManager.Instance.playerController.pauseCamPosition.Value;
                camPosition.z = minRoomZoom;
            }
            else
            {
                camPosition.z = roomDestinationPoint.z;
                if (playerTransform.position.y <= roomFollow.bounds.min.y + (roomFollow.bounds.extents.y / 2) || playerTransform.gameObject.activeSelf == false)
                {
                    camPosition.y = roomFollow.bounds.min.y + (roomFollow.bounds.extents.y / 2);
                }
                else if (playerTransform.position.y >= roomFollow.bounds.max.y - (roomFollow.bounds.extents.y / 2))
                {
                    camPosition.y = (roomFollow.bounds.max.y - (roomFollow.bounds.extents.y / 2));
                }
                else
                {
                    camPosition.y = playerTransform.position.y;
                }
            }
        }

        camPosition.x = playerTransform.position.x;
        camPosition.x = Mathf.Clamp(camPosition.x, camMinXLimit, camMaxXLimit);
        if (LevelManager.Instance.playerController.isAtDoor)
        {
            if (LevelManager.Instance.playerController.IsFacingRight)
            {
                if (playerTransform.position.x > roomFollow.bounds.max.x - 10f)
                {
                    camPosition.x = roomFollow.bounds.max.x;
                    camPosition.x = Mathf.Clamp(camPosition.x, camMinXLimit, camPosition.x);
                }
            }
            else if (!LevelManager.Instance.playerController.IsFacingRight)
            {
                if (playerTransform.position.x < roomFollow.bounds.min.x + 10f)
                {
                    camPosition.x = roomFollow.bounds.min.x;
                    camPosition.x = Mathf.Clamp(camPosition.x, camPosition.x, camMaxXLimit);
                }
            }
        }

        thisCamera.transform.position = Vector3.SmoothDamp(thisCamera.transform.position, camPosition, ref followVelocity, 0.55f);
        ShowInvisibleEnemiesIndicator(currentRoomEnemies);
        playerPreviousPos = playerTransform.position;
    }

    /// <summary>
    /// Uses the same vertical band as FollowRoomV2, clamps x within clampOffsetX of the room
    /// centre, and shortens the smooth time with player speed above 12, e.g. speed 48 gives 12 / 48
    /// = 0.25 s.
    /// </summary>
    void FollowRoomV1()
    {
        Vector3 currentPosition = playerTransform.position;

        if (playerTransform.gameObject.activeSelf == false)
        {
            currentPosition.z = minRoomZoom;
            currentPosition.y = playerTransform.position.y;
        }
        else
        {
            currentPosition.z = roomDestinationPoint.z;
            if (playerTransform.position.y <= roomFollow.bounds.min.y + (roomFollow.bounds.extents.y / 2) || playerTransform.gameObject.activeSelf == false)
            {
                currentPosition.y = roomFollow.bounds.min.y + (roomFollow.bounds.extents.y / 2);
            }
            else if (playerTransform.position.y >= roomFollow.bounds.max.y - (roomFollow.bounds.extents.y / 2))
            {
                currentPosition.y = (roomFollow.bounds.max.y - (roomFollow.bounds.extents.y / 2));
            }
            else
            {
                currentPosition.y = playerTransform.position.y;
            }
        }

        currentPosition.x = Mathf.Clamp(currentPosition.x, roomDestinationPoint.x - clampOffsetX, roomDestinationPoint.x + clampOffsetX);

        followTime = 0.5f;
        if (LevelManager.Instance.playerController.PlayerVeloMagnitude > 12f)
        {
            followTime = 12f / LevelManager.Instance.playerController.PlayerVeloMagnitude;
        }
        thisCamera.transform.position = Vector3.SmoothDamp(thisCamera.transform.position, currentPosition, ref followVelocity, followTime);
    }
    /// <summary>
    /// With roomFollow null, Update falls back to FollowTarget; the tracked enemy list is left as
    /// it is.
    /// </summary>
    public void resetRoomExtents()
    {
        roomFollow = null;
    }
    // collects data from closing doors events
    public void setRoomExtents(BoxCollider2D goRoom)
    {
        // Makes goRoom the followed room and derives its zoom depth, clamp limits and tracked
        // enemies; goRoom and playerTransform must be non-null. Clearing first returns the
        // previous room's indicators to their enemies before the new list is built.
        roomFollow = goRoom;
        clearCurrentRoomEnemies();
        addRooEnemies(roomFollow);
        roomDestinationPoint = roomFollow.transform.position;
        // In the scene named "Mission" the collider offset is added so the centre matches the
        // collider rather than its transform.
        if (Application.loadedLevelName == "Mission")
        {
            roomDestinationPoint.x += roomFollow.offset.x;
            roomDestinationPoint.y += roomFollow.offset.y;
        }

        // Depth that fits the room, clamped into the room zoom range.
        roomDestinationPoint.z = Mathf.Clamp(CameraMaxZoomCalculator(roomFollow.size), minRoomZoom, maxRoomZoom);
        // Example: a room 100 wide (extents 50) at aspect 16:9 (squared about 3.16) gives 15.8 +
        // 8, about 23.8 units each side.
        clampOffsetX = roomFollow.bounds.extents.x / Mathf.Pow(thisCamera.aspect, 2);
        clampOffsetX += 8f;

        // Example: depth -70 gives 70 - 45 = 25, inside 15..30, divided by 1.778 for about 14.1.
        clampOffsetY = Mathf.Clamp(Mathf.Abs(roomDestinationPoint.z) - 45f, 15f, 30f) / thisCamera.aspect;

        // when camera follows room position
        // use this instead of calculating it every frame on lateupdate from cameracontroller
        camPosition = playerTransform.position;
        camPosition.z = roomDestinationPoint.z;
        clampOffsetLeftX = clampOffsetRightX = clampOffsetX;
        clampOffsetTopY = clampOffsetBottomY = clampOffsetY;
        clampOffsetBottomY += 3;
        clampOffsetTopY += 3;
        // Sides with no neighbouring room pull that limit in by aspect times 5, e.g. 1.778 * 5 =
        // 8.9 units; rooms 90 or wider get no pull.
        int camShiftOffset = 5;
        if (roomFollow.bounds.size.x >= 90f)
        {
            camShiftOffset -= 5;
        }
        // Without a RoomBounds component the symmetric offsets stand and only this room's enemies
        // are tracked.
        RoomBounds roomBound = roomFollow.GetComponent<RoomBounds>();
        if (roomBound != null)
        {
            if (roomBound.leftRooms.Count == 0)
            {
                clampOffsetLeftX -= (thisCamera.aspect * camShiftOffset);
            }
            else
            {
                for (int i = 0; i < roomBound.leftRooms.Count; i++)
                {
                    addRooEnemies(roomBound.leftRooms[i]);
                }
                // A neighbour on this side widens the limit to the room half-width plus
                // look-ahead, letting the camera drift toward it, and its enemies join the
                // indicator list.
                clampOffsetLeftX = roomFollow.bounds.extents.x + addedFrontPercentageOffsetX;
            }

            if (roomBound.rightRooms.Count == 0)
            {
                clampOffsetRightX -= (thisCamera.aspect * camShiftOffset);
            }
            else
            {
                for (int i = 0; i < roomBound.rightRooms.Count; i++)
                {
                    addRooEnemies(roomBound.rightRooms[i]);
                }
                clampOffsetRightX = roomFollow.bounds.extents.x + addedFrontPercentageOffsetX;
            }

            if (roomBound.bottomRooms.Count > 0)
            {
                // A room below lowers the bottom limit by 8 / aspect when there is no room above
                // and the room is under 60 tall, otherwise by 5 / aspect.
                if (roomBound.topRooms.Count == 0 && roomFollow.bounds.size.y < 60f)
                {
                    clampOffsetBottomY -= 8 / thisCamera.aspect;
                }
                else
                {
                    clampOffsetBottomY -= 5 / thisCamera.aspect;
                }

                for (int i = 0; i < roomBound.bottomRooms.Count; i++)
                {
                    addRooEnemies(roomBound.bottomRooms[i]);
                }
            }
            if (roomBound.topRooms.Count > 0)
            {
                // A room above lets the camera rise 15 / aspect closer to the top edge.
                clampOffsetTopY -= 15 / thisCamera.aspect;

                for (int i = 0; i < roomBound.topRooms.Count; i++)
                {
                    addRooEnemies(roomBound.topRooms[i]);
                }
            }
        }

        // x limits are relative to the room centre, y limits to the collider's top and bottom
        // edges.
        camMaxXLimit = roomDestinationPoint.x + clampOffsetRightX;
        camMinXLimit = roomDestinationPoint.x - clampOffsetLeftX;

        camMaxYLimit = roomFollow.bounds.max.y - clampOffsetTopY;
        camMinYLimit = roomFollow.bounds.min.y + clampOffsetBottomY;

        // When a narrow room makes the limits cross, max is set just above min so Mathf.Clamp
        // still gets an ordered range, e.g. limits 10 and 5 become 10 and 11.
        if (camMaxXLimit < camMinXLimit)
        {
            camMaxXLimit = camMinXLimit + 1f;
        }
        if (camMaxYLimit < camMinYLimit)
        {
            camMaxYLimit = camMinYLimit + 1f;
        }
    }

    /// <summary>
    /// Called with the collider's size. Example: size (100, 40), aspect 2, 60 degrees: width 50,
    /// half 25, 25 / 0.577 = 43.3 signed negative by the camera z, minus half the width 50, gives
    /// -93.3.
    /// </summary>
    private float CameraMaxZoomCalculator(Vector2 _boundsOfBox) // _boundsOfBox is the extents of the room
    {
        _boundsOfBox = new Vector2(_boundsOfBox.x, _boundsOfBox.y);
        float tiltWidth;

        float largerWidthBoundsExtents;
        float trueWidth = 0f;

        if (_boundsOfBox.x > _boundsOfBox.y)
        {
            trueWidth = _boundsOfBox.x / thisCamera.aspect;
        }
        else
        {
            trueWidth = _boundsOfBox.y;
        }
        largerWidthBoundsExtents = trueWidth / 2;

        tiltWidth = (Mathf.Sign(transform.position.z) * largerWidthBoundsExtents / Mathf.Tan(0.5f * thisCamera.fieldOfView * Mathf.Deg2Rad));
        tiltWidth -= _boundsOfBox.x / 2;
        return tiltWidth;
    }

    /// <summary>
    /// Half the visible height at the extents plane is distance times tan(fov/2), and the half
    /// width is that times aspect; extents shrink by those amounts so the view edges stay inside.
    /// Example: distance 100 at 60 degrees gives 57.7 high and 102.6 wide at 16:9. Only x and y are
    /// clamped.
    /// </summary>
    void CheckForBounds()
    {
        Vector3 currentCameraPosition = thisCamera.transform.position;

        float distance = Mathf.Abs(extents.transform.position.z - currentCameraPosition.z);
        float height = distance * (float)Mathf.Tan(thisCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = height * thisCamera.aspect;

        Bounds cameraBounds = extents.bounds;
        cameraBounds.max = new Vector3(cameraBounds.max.x - width, cameraBounds.max.y - height, cameraBounds.max.z);
        cameraBounds.min = new Vector3(cameraBounds.min.x + width, cameraBounds.min.y + height, cameraBounds.max.z);

        thisCamera.transform.position = new Vector3(
          Mathf.Clamp(currentCameraPosition.x, cameraBounds.min.x, cameraBounds.max.x),
          Mathf.Clamp(currentCameraPosition.y, cameraBounds.min.y, cameraBounds.max.y),
          currentCameraPosition.z
        );
    }


    /// <summary>
    /// In Gameplay the target is followHeight above the player at the far fit distance; otherwise
    /// it is the room's minimum corner limits, or the player when no room is followed, at
    /// minRoomZoom.
    /// </summary>
    public void SnapZoom()
    {
        GoTweenConfig tweenConfig = new GoTweenConfig();

        if (GetState() == CameraState.Gameplay)
        {
            tweenConfig.position(new Vector3(playerTransform.position.x + ((LevelManager.Instance.playerController.IsFacingRight) ? 0 : 0),
                                              playerTransform.position.y + followHeight, minZoomDistance), false);
        }
        else
        {
            Vector3 _selectedDestination;
            _selectedDestination.x = camMinXLimit;
            _selectedDestination.y = camMinYLimit;

            if (roomFollow == null)
                _selectedDestination = playerTransform.position;

            _selectedDestination.z = minRoomZoom;

            tweenConfig.position(_selectedDestination, false);
        }

        // During the tween input is disabled and followTime is raised to 10 so FollowPan, still
        // running in the None state, barely moves the camera against the tween.
        tweenConfig.onBegin(delegate (AbstractGoTween tween)
        {
            isSnapZooming = true;
            followTime = 10f;
            LevelManager.Instance.inputController.IsEnabled = false;
        });

        tweenConfig.onUpdate(delegate (AbstractGoTween tween)
        {
            isPanning = false;
            CheckForBounds();
        });

        // Completion switches to Gameplay and re-enables input because the state is then Gameplay.
        tweenConfig.onComplete(delegate (AbstractGoTween tween)
        {
            isSnapZooming = false;
            followTime = 0.5f;
            currentCameraState = CameraState.Gameplay;
            LevelManager.Instance.inputController.IsEnabled = (GetState() == CameraState.Gameplay);
        });

        Go.to(thisCamera.transform, 0.5f, tweenConfig);
        // Set immediately as well, since onBegin may not fire before Update's next check and a
        // second snap zoom could start.
        isSnapZooming = true;
    }

    private void setMinMaxVectorsOfScreen()
    { // not needed because it was changed to overlay canvas
        minVector = Camera.main.ScreenToWorldPoint(new Vector3(-indicatorScreenOffsetX,
                                                               -indicatorScreenOffsetY,
                                                               Mathf.Abs(thisCamera.transform.position.z)));

        maxVector = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width + indicatorScreenOffsetX,
                                                                Screen.height + indicatorScreenOffsetY,
                                                                Mathf.Abs(thisCamera.transform.position.z)));
    }

    /// <summary>
    /// Margins of 93 by 88 reference pixels scale with the canvas, e.g. a factor of 2 keeps
    /// indicators 186 px from the sides and 176 px from top and bottom. Screen size is read once
    /// here.
    /// </summary>
    private void setMinMaxVectorsOfScreenPos()
    {
        canvasScaleFactor = LevelManager.Instance.mainDriver.inGameCanvas.scaleFactor;
        indicatorScreenOffsetX = 93f;
        indicatorScreenOffsetY = 88f;
        indicatorScreenOffsetX *= canvasScaleFactor;
        indicatorScreenOffsetY *= canvasScaleFactor;
        minVector = new Vector3(indicatorScreenOffsetX,
                                indicatorScreenOffsetY);

        maxVector = new Vector3(Screen.width - indicatorScreenOffsetX,
                                 Screen.height - indicatorScreenOffsetY);
        addedFrontPercentageOffsetX = (frontPercentage - 50) / Mathf.Pow(thisCamera.aspect, 3);
        addedFrontPercentageOffsetX += 5;
    }

    /// <summary>
    /// For each tracked enemy that is off screen and alive, points its arrow from the player toward
    /// it and pins the arrow's parent to the screen margin; visible enemies get their arrow
    /// returned. Null entries, which in Unity include destroyed components, are skipped.
    /// </summary>
    private void ShowInvisibleEnemiesIndicator(List<EnemyPatrol> roomEnemies)
    {
        if (roomEnemies != null)
        {
            for (int i = 0; i < roomEnemies.Count; i++)
            {
                EnemyPatrol enemyTemp = roomEnemies[i];
                if (enemyTemp == null)
                {
                    continue;
                }
                if (roomEnemies[i].isVisible == false && roomEnemies[i].isEnemyDied == false)
                {
                    Vector3 enemyLoc = roomEnemies[i].transform.position;
                    Vector3 playerPosition = playerTransform.position;
                    enemyLoc.y += 6;  // this is the height offset 
                    playerPosition.y += 6; // this is the height offset 
                    // An enemy straight to the right gives atan2 of 0, so after the -90 shift the
                    // arrow's z rotation is -90.
                    float dy = Mathf.Atan2(enemyLoc.y - playerPosition.y, enemyLoc.x - playerPosition.x) * Mathf.Rad2Deg;
                    dy -= 90; // sets the arrow to point downwards on default

                    // Converted to canvas-local coordinates centred on the screen. Example:
                    // 1920x1080, factor 1, enemy at screen x 2500 y 500 clamps to x 1827, giving
                    // local (867, -40).
                    enemyLoc = Camera.main.WorldToScreenPoint(enemyLoc);
                    enemyLoc.x = Mathf.Clamp(enemyLoc.x, minVector.x, maxVector.x);
                    enemyLoc.y = Mathf.Clamp(enemyLoc.y, minVector.y, maxVector.y);
                    enemyLoc.x -= Screen.width / 2;
                    enemyLoc.y -= Screen.height / 2;
                    enemyLoc.x /= canvasScaleFactor;
                    enemyLoc.y /= canvasScaleFactor;
                    enemyLoc.z = 0;

                    roomEnemies[i].indicatorArrow.transform.localEulerAngles = new Vector3(0f, 0f, dy);
                    roomEnemies[i].indicatorArrow.transform.parent.localPosition = enemyLoc;

                    // The local position set above carries over to the canvas because SetParent
                    // with false keeps local values.
                    if (roomEnemies[i].indicatorArrow.transform.parent.gameObject.activeSelf == false)
                    {
                        roomEnemies[i].indicatorArrow.transform.parent.SetParent(LevelManager.Instance.mainDriver.inGameCanvas.transform, false);
                        roomEnemies[i].indicatorArrow.transform.parent.localScale = Vector3.one;
                        roomEnemies[i].indicatorArrow.transform.parent.gameObject.SetActive(true);
                    }
                }
                else if (roomEnemies[i].isVisible == true && roomEnemies[i].indicatorArrow.activeSelf == true)
                {
                    roomEnemies[i].indicatorArrow.transform.parent.gameObject.SetActive(false);
                    roomEnemies[i].indicatorArrow.transform.parent.SetParent(roomEnemies[i].transform, false);
                    roomEnemies[i].indicatorArrow.transform.parent.localPosition = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Matches enemies by their room collider reference and appends them to the tracked list,
    /// creating it on first use; adding the same room twice adds its enemies twice.
    /// </summary>
    private void addRooEnemies(BoxCollider2D roomCol)
    {
        List<EnemyPatrol> enemyTemp = LevelManager.Instance.enemyController.enemiesList.Where(entity =>
        {
            return entity.roomSizeCollider == roomCol;
        }).ToList();
        if (currentRoomEnemies == null)
        {
            currentRoomEnemies = new List<EnemyPatrol>();
        }
        currentRoomEnemies = currentRoomEnemies.Concat(enemyTemp).ToList();
    }

    /// <summary>
    /// Each indicator is hidden, returned under its enemy and zeroed before the list is dropped, so
    /// none stays on the canvas.
    /// </summary>
    private void clearCurrentRoomEnemies()
    {
        if (currentRoomEnemies != null)
        {
            for (int i = 0; i < currentRoomEnemies.Count; i++)
            {
                currentRoomEnemies[i].indicatorArrow.transform.parent.gameObject.SetActive(false);
                currentRoomEnemies[i].indicatorArrow.transform.parent.SetParent(currentRoomEnemies[i].transform, false);
                currentRoomEnemies[i].indicatorArrow.transform.parent.localPosition = Vector3.zero;
            }
            currentRoomEnemies.Clear();
            currentRoomEnemies = null;
        }
    }

    /// <summary>
    /// Entering ARMode makes Update stop following, pauses the time manager and disables input at
    /// once while the camera tweens to z -90. The Grayscale, Fisheye and NoiseAndScratches
    /// components must exist on this object.
    /// </summary>
    public void EnableARMode()
    {
        LevelManager.Instance.playerController.SetARGlassesTrigger();
        currentCameraState = CameraState.ARMode;
        LevelManager.Instance.timeManager.Pause();

        GoTweenConfig tweenConfig = new GoTweenConfig();
        tweenConfig.position(new Vector3(thisCamera.transform.position.x, thisCamera.transform.position.y, -90), false);

        tweenConfig.onUpdate(delegate (AbstractGoTween tween)
        {

        });

        // Completion adds the AR hack controller, ends the transition flag, shows the AR button
        // unless a tutorial is showing, and shows the AR tutorial step until it is completed.
        tweenConfig.onComplete(delegate (AbstractGoTween tween)
        {
            gameObject.AddComponent<HackController>().hackObjectType = HackObjectType.ARCamera;
            LevelManager.Instance.mainDriver.inTransitionToArMode = false;
            if (!LevelManager.Instance.tutorialController.isTutorialShowing)
                LevelManager.Instance.mainDriver.EnableArButton(true);
            if (!LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ARModeHack"))
            {
                ShowTutorial("ARModeHack");
            }
        });

        Go.to(thisCamera.transform, 0.5f, tweenConfig);
        LevelManager.Instance.inputController.IsEnabled = false;
        // Stored so a later room zoom reads -90 until DisableARMode recalculates it.
        roomDestinationPoint.z = -90;
        Grayscale tempGray = GetComponent<Grayscale>();
        tempGray.EnableGrayscale();
        Fisheye tempFish = GetComponent<Fisheye>();
        tempFish.EnableFisheye();
        NoiseAndScratches tempNoiseAndScratches = GetComponent<NoiseAndScratches>();
        tempNoiseAndScratches.EnableNoiseAndScratches();

        if (OnEnterARMode != null)
        {
            OnEnterARMode();
        }
    }

    /// <summary>
    /// Does nothing outside ARMode, so repeated calls are harmless. setRoomExtents recomputes the
    /// room depth that EnableARMode overwrote with -90, and also rebuilds limits and enemies; state
    /// stays ARMode until the return tween completes.
    /// </summary>
    public void DisableARMode()
    {
        if (currentCameraState == CameraState.ARMode)
        {
            LevelManager.Instance.inputController.IsEnabled = true;
            Destroy(GetComponent<HackController>());

            Grayscale tempGray = GetComponent<Grayscale>();
            tempGray.DisableGrayscale();
            Fisheye tempFish = GetComponent<Fisheye>();
            tempFish.DisableFishEye();
            NoiseAndScratches tempNoiseAndScratches = GetComponent<NoiseAndScratches>();
            tempNoiseAndScratches.DisableFishEye();

            if (roomFollow != null)
            {
                setRoomExtents(roomFollow);
            }
            else
            {
                roomDestinationPoint.z = minRoomZoom;
            }

            GoTweenConfig tweenConfig = new GoTweenConfig();
            tweenConfig.position(new Vector3(thisCamera.transform.position.x, thisCamera.transform.position.y, roomDestinationPoint.z), false);

            tweenConfig.onUpdate(delegate (AbstractGoTween tween)
            {
            });

            // Only now does Update resume following, the player go idle and time resume.
            tweenConfig.onComplete(delegate (AbstractGoTween tween)
            {
                currentCameraState = CameraState.Gameplay;
                LevelManager.Instance.playerController.SetIdleState();
                LevelManager.Instance.timeManager.Resume();
            });

            Go.to(thisCamera.transform, 0.5f, tweenConfig);
            if (OnExitARMode != null)
            {
                OnExitARMode();
            }
        }
    }

    /// <summary>
    /// Chains three steps: move to position keeping the current depth unless zoom is set, hold,
    /// then return to where the camera was at the call. Normal timing is 1.0 + 1.2 + 0.4 s, faster
    /// halves each for 1.3 s.
    /// </summary>
    public void GoToPosition(Vector3 position, Callback OnTargetReached = null, Callback OnSourceReached = null, bool fasterAnimation = false, bool zoom = false)
    {
        Vector3 targetView = thisCamera.WorldToViewportPoint(position);
        bool isTargetOnView = (targetView.z > 0 && targetView.x > 0.2f &&
                               targetView.x < 0.8f && targetView.y > 0.2f && targetView.y < 0.8f);

        Vector3 currentCameraPosition = thisCamera.transform.position;

        Vector3 targetPosition = new Vector3(position.x, position.y, currentCameraPosition.z);
        if (zoom)
        {
            targetPosition.z = position.z;
        }
        GoTweenConfig tweenConfig = new GoTweenConfig();
        tweenConfig.position(targetPosition, false);
        // isRoaming is not cleared by this chain, so Update stays suspended after the return until
        // resetCameraToDefaultPosition completes.
        tweenConfig.onBegin(delegate (AbstractGoTween tween)
        {
            isRoaming = true;
        });

        tweenConfig.onUpdate(delegate (AbstractGoTween tween)
        {
            CheckForBounds();
        });

        tweenConfig.onComplete(delegate (AbstractGoTween tween)
        {
            if (OnTargetReached != null)
            {
                OnTargetReached();
            }
        });

        float toLocationAnimationTime = 1.0f;
        if (fasterAnimation)
        {
            toLocationAnimationTime = 0.5f;
        }

        var toLocationGoTween = new GoTween(thisCamera.transform, toLocationAnimationTime, tweenConfig);


        GoTweenConfig returnConfig = new GoTweenConfig();
        // Captured before any tween runs, so the return step goes back to the camera's position at
        // the call.
        returnConfig.position(thisCamera.transform.position, false);
        returnConfig.onBegin(delegate (AbstractGoTween tween)
        {

        });

        returnConfig.onUpdate(delegate (AbstractGoTween tween)
        {

        });

        returnConfig.onComplete(delegate (AbstractGoTween tween)
        {
            if (OnSourceReached != null)
            {
                OnSourceReached();
            }
        });
        float returnToPlayerAnimationTime = 0.4f;
        if (fasterAnimation)
        {
            returnToPlayerAnimationTime = 0.2f;
        }

        var returnPlayerGoTween = new GoTween(thisCamera.transform, returnToPlayerAnimationTime, returnConfig);

        GoTweenChain tweenChain = new GoTweenChain();
        tweenChain.autoRemoveOnComplete = true;

        float cameraIdleTime = 1.2f;
        if (fasterAnimation)
        {
            cameraIdleTime = 0.6f;
        }
        tweenChain.append(toLocationGoTween).appendDelay(cameraIdleTime).append(returnPlayerGoTween);
        tweenChain.play();
    }

    /// <summary>
    /// Tweens to camPos over 1.2 s (0.6 s faster), then clears isRoaming so Update resumes before
    /// the callback runs.
    /// </summary>
    public void resetCameraToDefaultPosition(Vector3 camPos, Callback OnTargetReached = null, bool fasterAnimation = false)
    {
        float returnToPlayerAnimationTime = 1.2f;
        if (fasterAnimation)
        {
            returnToPlayerAnimationTime = 0.6f;
        }

        GoTween returnToPlayerGoTween = null;
        returnToPlayerGoTween = Go.to(thisCamera.transform, returnToPlayerAnimationTime, new GoTweenConfig()
                                      .position(camPos, false));
        returnToPlayerGoTween.setOnCompleteHandler((ev) =>
        {
            isRoaming = false;

            if (OnTargetReached != null)
            {
                OnTargetReached();
            }
        });
    }

    public CameraState GetState()
    {
        return currentCameraState;
    }

    public float GetFieldOfView()
    {
        return thisCamera.fieldOfView;
    }

    /// <summary>
    /// The target depth becomes the near pinch limit, then the camera snaps there in 0.1 s.
    /// </summary>
    public void SetMaxZoomDistance(Vector3 targetPosition, Callback OnTargetReached = null)
    {
        maxZoomDistance = targetPosition.z;
        SnapCinematicZoomEffect(OnTargetReached, targetPosition);
    }

    public void SnapCinematicZoomEffect(Callback OnTargetReached, Vector3 position)
    {
        Vector3 currentCameraPosition = thisCamera.transform.position;

        GoTweenConfig tweenConfig = new GoTweenConfig();
        tweenConfig.position(position, false);
        tweenConfig.onBegin(delegate (AbstractGoTween tween)
        {

            isRoaming = true;
        });

        tweenConfig.onUpdate(delegate (AbstractGoTween tween)
        {
            CheckForBounds();
        });

        // The callback runs first; isRoaming is cleared only when the input controller component
        // is enabled, otherwise Update stays suspended until resetCameraToDefaultPosition.
        tweenConfig.onComplete(delegate (AbstractGoTween tween)
        {
            if (OnTargetReached != null)
            {
                OnTargetReached();
            }
            if (LevelManager.Instance.inputController.enabled)
            {
                isRoaming = false;
            }
        });

        var toLocation = Go.to(thisCamera.transform, 0.1f, tweenConfig);
    }

    /// <summary>
    /// Does nothing when the destination, shifted up 5 and 5 back toward the player, and the player
    /// are both inside the viewport; the shift is then undone before depth is worked out.
    /// </summary>
    public void FollowTrejectory(Callback OnTargetReached, Vector3 destination)
    {
        checkTrajectoryInvisibleEnemies(destination);
        destination.y += 5;
        if (LevelManager.Instance.playerController.IsFacingRight)
        {
            destination.x -= 5;
        }
        else
        {
            destination.x += 5;
        }
        Vector3 targetView = thisCamera.WorldToViewportPoint(destination);
        Vector3 thisView = thisCamera.WorldToViewportPoint(playerTransform.position);

        bool isTargetOnView = (targetView.z > 0 && targetView.x > 0f &&
                               targetView.x < 1f && targetView.y > 0f && targetView.y < 1f
                               );
        bool isThisOnView = (thisView.z > 0 && thisView.x > 0f &&
                             thisView.x < 1f && thisView.y > 0f && thisView.y < 1f
                             );
        if (isTargetOnView)
        {
            if (isThisOnView)
            {
                return;
            }
        }
        destination.y -= 5;
        if (LevelManager.Instance.playerController.IsFacingRight)
        {
            destination.x += 5;
        }
        else
        {
            destination.x -= 5;
        }

        // do camera extents calculatio- get magnitude from the player position and the destination position
        // player position is always going to be in the middle of the screen
        Vector3 camTemp = playerTransform.position;
        float cameraFactor = 1f;
        float trajectCamZ, magnitudeTemp;
        // The larger of the x and y distances goes first. Example: dx 40, dy 10, aspect 2, 60
        // degrees: width 20, half 10, depth -17.3, minus half of 40 gives -37.3.
        float xVal = destination.x - playerTransform.position.x;
        Vector2 boundsOfBox;
        float yVal = destination.y - playerTransform.position.y;
        if (Mathf.Abs(xVal) > Mathf.Abs(yVal))
        {
            boundsOfBox = new Vector2(Mathf.Abs(xVal), Mathf.Abs(yVal));
        }
        else
        {
            boundsOfBox = new Vector2(Mathf.Abs(yVal), Mathf.Abs(xVal));
        }


        float height, width;
        width = 0;
        height = 0;
        float widthHeightRatio = boundsOfBox.x / boundsOfBox.y;

        boundsOfBox = new Vector2(boundsOfBox.x * cameraFactor, boundsOfBox.y * cameraFactor);

        if (boundsOfBox.x > boundsOfBox.y)
        {
            width = boundsOfBox.x / thisCamera.aspect;
        }
        else
        {
            width = boundsOfBox.y;
        }

        height = width / 2;
        trajectCamZ = (Mathf.Sign(thisCamera.transform.position.z) * height / Mathf.Tan(0.5f * thisCamera.fieldOfView * Mathf.Deg2Rad));
        if (Mathf.Abs(xVal) > Mathf.Abs(yVal))
        {
            trajectCamZ -= Mathf.Abs(xVal) / 2;
        }
        else
        {
            trajectCamZ -= Mathf.Abs(yVal) / 2;
        }

        // One third of the vertical change; below 6 in size means a change under 18 units.
        magnitudeTemp = (destination.y - camTemp.y) / 3f;

        // When the jump is small enough to fit the room's depth, has a small vertical change and
        // lands inside the room's x span, room following is used instead.
        if (roomFollow != null && trajectCamZ >= roomDestinationPoint.z && Mathf.Abs(magnitudeTemp) < 6f)
        {
            if (destination.x > roomFollow.bounds.min.x && destination.x < roomFollow.bounds.max.x)
            {
                FollowRoomV3();
                return;
            }
        }
        // Depth is kept between -120 and minRoomZoom, so -37.3 becomes -50, and the camera moves
        // one fifth of the way toward the destination in x.
        trajectCamZ = Mathf.Clamp(trajectCamZ, -120f, minRoomZoom);
        camTemp.z = trajectCamZ;
        camTemp.x += (destination.x - camTemp.x) / 5;

        // Rising over 9 units puts y two thirds of the way up; falling over 9 moves y one third
        // down, and a fall over 57 also pulls back by 1.5 times the step, e.g. dy -60 moves z by
        // -30.
        if (magnitudeTemp > 3f)
        {
            camTemp.y = destination.y - magnitudeTemp;
        }
        else if (magnitudeTemp < -3f)
        {
            camTemp.y += magnitudeTemp;
            if (magnitudeTemp < -19)
            {
                camTemp.z += (magnitudeTemp + (magnitudeTemp / 2));
            }
        }
        else
        {
            camTemp.y = thisCamera.transform.position.y;
        }

        thisCamera.transform.position = Vector3.SmoothDamp(thisCamera.transform.position, camTemp, ref followVelocity, 0.3f);
    }


    /// <summary>
    /// Replaces, rather than appends to, the trajectory enemy list.
    /// </summary>
    private void setTrajectoryRoomEnemies()
    {
        trajectoryRoomEnemies = LevelManager.Instance.enemyController.enemiesList.Where((entity) =>
        {
            return entity.roomSizeCollider == trajectoryRoom;
        }).ToList();
    }

    /// <summary>
    /// Until a trajectory room is known, casts a 1-unit ray from the destination toward the
    /// player's side and takes a hit on the Room layer other than the followed room; with several
    /// hits the last one wins. Once set, later calls only refresh its indicators until
    /// OnTrajectoryEnd clears it.
    /// </summary>
    private void checkTrajectoryInvisibleEnemies(Vector3 destination)
    {
        ShowInvisibleEnemiesIndicator(currentRoomEnemies);
        if (trajectoryRoom == null)
        {
            float xDifference = playerTransform.position.x - destination.x;
            RaycastHit2D[] hits;
            hits = Physics2D.RaycastAll(destination, new Vector2(xDifference, 0f), 1f);
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.gameObject.layer == LayerMask.NameToLayer("Room"))
                {
                    if (roomFollow == null || hits[i].collider.gameObject != roomFollow.gameObject)
                    {
                        trajectoryRoom = (BoxCollider2D)hits[i].collider;
                        setTrajectoryRoomEnemies();
                    }
                }
            }
        }
        else
        {
            ShowInvisibleEnemiesIndicator(trajectoryRoomEnemies);
        }
    }

    public float GetMaxZoomDistance()
    {
        return maxZoomDistance;
    }

    public Vector3 GetCameraPosition()
    {
        return thisCamera.transform.position;
    }

    void ShowTutorial(string location)
    {
        LevelManager.Instance.tutorialController.ShowTutorialStep(location, ViewType.Dailouge);
    }

    /// <summary>
    /// The null check keeps this path from adding a second OnJumpEnd subscription when
    /// InitCameraController already found the player.
    /// </summary>
    public void AssignPlayerTransform()
    {
        if (playerTransform == null && LevelManager.Instance.playerController != null)
        {
            playerTransform = LevelManager.Instance.playerController.transform;
            LevelManager.Instance.playerController.OnJumpEnd += OnJumpEnd;
        }
    }

    /// <summary>
    /// Unsubscribes so the player controller does not call into a destroyed camera; LevelManager
    /// may already be gone during teardown.
    /// </summary>
    void OnDestroy()
    {

        if (LevelManager.Instance != null && LevelManager.Instance.playerController != null)
        {
            LevelManager.Instance.playerController.OnJumpEnd -= OnJumpEnd;
        }
    }
}
