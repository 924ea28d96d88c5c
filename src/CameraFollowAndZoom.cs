/*
 * Drives a perspective camera over a base-building map. Each frame it turns a one-finger drag into
 * a pan and a two-finger pinch into a fixed zoom step along z. It then clamps the position so the
 * view stays inside a box derived from the map's BoxCollider2D. Depth stays between
 * minZoomDistance and maxZoomDistance, and midZoomDistance splits that range into a Rooms half and
 * a RoomProps half; crossing it switches the layout handler's edit mode. Scripted moves (snap
 * zoom, GoToPosition, ZoomToPropMode, edge pans) run as Go tweens, and isRoaming stops Update from
 * reading input while a GoToPosition move runs. WrongSetup decides when zooming is held to the
 * current mode's half.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class CameraFollowAndZoom : MonoBehaviour
{
    /// <summary>
    /// Scales the map collider's size when CheckForBounds builds the pan box; Start replaces it for
    /// two screen aspects.
    /// </summary>
    [Range(1, 5)]
    public float boundingBoxCameraOffset;
    public Slider zoomSlider;
    [HideInInspector] public Transform thisCamTransform;                                                                //Reference to the Transform component on this game object
    [HideInInspector] public ElevatorStaircaseController elevatorAndStaircaseController;
    [Range(0.001f, 0.2f)]
    public float panninSpeed = 0.25f;
    /// <summary>
    /// Overwritten in Start from the map width and screen aspect, so an inspector value does not
    /// survive; it is the lower z clamp.
    /// </summary>
    [SerializeField] public float minZoomDistance;                                                                                 //The minimum distance camera zooms 
    /// <summary>
    /// Upper z clamp, set in the inspector or by CameraMaxZoomCalculator; GetState treats reaching
    /// it as gameplay.
    /// </summary>
    public float maxZoomDistance;                                                                                //The maximum distance camera zooms
    [Range(1f, 10f)]
    public float zoomSpeed = 3f;                                                                                 //Speed the camera changes zoom distance
    [Range(-1000.001f, 1000f)]
    public float panSpeed = 570f;                                                                                 //Speed the camera pans
    [Range(1f, 10f)]
    public float boundingOffsetX = 3f;                                                                           //The size of the game field, in units, relative to the x axis
    [Range(1f, 10f)]
    public float boundingOffsetY = 2.5f;                                                                         //The size of the game field, in units, relative to the y axis
    /// <summary>
    /// Lets only one edge-pan tween run at a time: cleared when a tween starts and set again in
    /// that tween's onComplete.
    /// </summary>
    public bool allowEdgePan = true;
    /// <summary>
    /// FollowTarget applies the touch delta only while this is true; SnapZoom's update sets it
    /// false, and PanStatus is the public setter.
    /// </summary>
    public bool isPanning = true;
    /// <summary>
    /// Halfway between min and max depth, computed once in Start; it is the boundary between the
    /// Rooms and RoomProps depth ranges.
    /// </summary>
    public float midZoomDistance;
    public bool PanStatus
    {
        set
        {
            isPanning = value;
        }
        get
        {
            return isPanning;
        }
    }

    public bool bottomScrollBlockade;
    /// <summary>
    /// True while a snap-zoom tween runs, so a second double tap does not start another.
    /// </summary>
    public bool isSnapZooming;
    /// <summary>
    /// Set true on any frame with two touches and false when a single touch begins; read through
    /// isMultiTouchEnabled.
    /// </summary>
    public bool isMultiTouch;
    /// <summary>
    /// WrongSetup treats false as an invalid setup that locks zoom to the current mode's range.
    /// </summary>
    public bool elevator_stop_valid_pos = true;
    /// <summary>
    /// Cached WrongSetup result, refreshed in Zoom and ChangeLayoutMode.
    /// </summary>
    public bool isObjectMissPlaced;
    /// <summary>
    /// True while a GoToPosition tween runs; Update returns early so input does not fight the
    /// tween.
    /// </summary>
    public bool isRoaming;

    private int tapCount;
    /// <summary>
    /// SmoothDamp smoothing time in seconds for each FollowTarget step.
    /// </summary>
    private float followTime = .1f;
    /// <summary>
    /// Vertical field of view cached in Awake; CheckForBounds uses it to get the visible
    /// half-height.
    /// </summary>
    private float _perspectiveAngle;
    private float doubleTapTimer;

    private Vector3 followVelocity = Vector3.zero;                                                 //This vector is used to make the camera follow its target
    private Vector3 startTouchPosition = Vector3.zero;                                             //Vector with the starting position of the last one finger tap
    private Vector3 lastMousePosition = Vector3.zero;
    private Vector3 mousePositionVP = Vector3.zero;

    /// <summary>
    /// Pinch change for the current frame, positive when the fingers move together; Update zeroes
    /// it after using it.
    /// </summary>
    private float deltaMagnitudeDiff;

    private BaseBuilderTutorialController base_builder_tutorial_controller;

    private RoomLayoutHandler roomLayoutHandler;
    /// <summary>
    /// Extents from map that the camera will fit within
    /// </summary>
    private BoxCollider2D extents;
    private Camera thisCamera;                                                                   //Reference to the Camera Component
    private Vector2 screenSize;                                                                                     //the size of the screen in pixels
    /// <summary>
    /// Touch x is divided by screen width and multiplied by this, so x and y share screen-height
    /// units. At 1920×1080, a 192 px move in x gives 0.1×1.777 ≈ 0.178, and a 108 px move in y
    /// gives 0.1.
    /// </summary>
    private float screenRatio;
    [HideInInspector]
    public GoTween tween1;
    /// <summary>
    /// Chain that plays tween1 in ZoomToPropMode; it is destroyed together with tween1 when
    /// cancelled.
    /// </summary>
    private GoTweenChain tweenChainSingle;
    [Range(1, 2.5f)]
    public float box_offset;

    /// <summary>
    /// TutorialZoomClamps compares the current tutorial step location with the last four of these
    /// names.
    /// </summary>
    private string step_agent_aware_1 = "Agent-Aware-1";
    private string step_turret_repair = "Turret-Repair";
    private string step_security_room = "Security-Room";
    private string store_staircase_confirm_1 = "StoreStairCase-Confirm-1";
    private string store_staircase_confirm_2 = "StoreStairCase-Confirm-2";

    // Use this for initialization
    void Awake()
    {
        // Requires a Camera component on the same GameObject.
        thisCamera = GetComponent<Camera>();
        thisCamTransform = transform;
        // The field of view is read once, so later FOV changes are not seen by CheckForBounds or
        // CameraMaxZoomCalculator.
        _perspectiveAngle = GetComponent<Camera>().fieldOfView;
    }

    void Start()
    {
        // Scene objects are found by name, so objects named LiftAndStaircase and MissionBase must
        // exist and be active when Start runs.
        elevatorAndStaircaseController = GameObject.Find("LiftAndStaircase")
                          .GetComponent<ElevatorStaircaseController>();
        extents = GameObject.Find("MissionBase").GetComponent<BoxCollider2D>();
        roomLayoutHandler = extents.GetComponent<RoomLayoutHandler>();
        screenRatio = (float)Screen.width / (float)Screen.height;
        screenSize = new Vector2(Screen.width, Screen.height);


        Vector3 tempPosition = thisCamTransform.position;
        // Example: collider size.x 20 gives width 40; at aspect 1.777 the divisor is about 3.16,
        // so 40/3.16 ≈ 12.66 rounds up to 13, and minZoomDistance becomes -13.
        float width = 2 * extents.size.x;
        // Calculate Min zoom distance -  modules of -ve needed cause we ant -ve value.
        // Min zoom distance needs to be inverse though so , if we get -5 min then make it 5.
        // x/aspect^2
        minZoomDistance = -Mathf.CeilToInt(width / Mathf.Pow(thisCamera.aspect, 2));

        // The camera starts at minZoomDistance depth, level with the top edge of the map bounds.
        tempPosition.z = minZoomDistance;
        // adjust min 
        tempPosition.y = extents.bounds.max.y;
        thisCamTransform.position = tempPosition;
        // Example: min -13 and max -5 give a midpoint of -9.
        midZoomDistance = minZoomDistance + (maxZoomDistance - minZoomDistance) / 2;

        // Aspects within 0.1 of 1.333 or 1.777 get a fixed pan-box offset; any other aspect keeps
        // the inspector value.
        if (AlmostEquals(thisCamera.aspect, (float)1.333, (float)0.1))
        {
            boundingBoxCameraOffset = 2.7f;
        }
        else if (AlmostEquals(thisCamera.aspect, (float)1.777, (float)0.1))
        {
            boundingBoxCameraOffset = 2.75f;
        }
        // Taken from the MainCanvas singleton; TutorialZoomClamps reads it on every zoom check.
        base_builder_tutorial_controller = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController;
    }


    // Update is called once per frame
    void Update()
    {
        // While the pointer is over a UI-layer object, no input is handled and the tap timer does
        // not advance, so drags on UI do not move the camera.
        if (IsUIObject())
        {
            return;
        }
        if (isRoaming)
        {
            return;
        }
        Vector3 deltaPosition = Vector3.zero;

        // Touch values are converted to screen-height units (x / width × screenRatio, y / height)
        // before use.
        if (Input.touchCount > 0)
        {
            if (Input.touchCount == 1)
            {
                Touch touchZero = Input.GetTouch(0);

                // A new single touch only records its start and clears multi-touch; the camera
                // does not move on that frame.
                if (touchZero.phase == TouchPhase.Began)
                {
                    startTouchPosition = new Vector3((touchZero.position.x / screenSize.x * screenRatio), touchZero.position.y / screenSize.y, 0);
                    isMultiTouch = false;
                }
                else if (touchZero.phase == TouchPhase.Moved || touchZero.phase == TouchPhase.Stationary)
                {

                    // The per-frame finger delta is what FollowTarget pans by; a Stationary touch
                    // usually reports zero delta.
                    deltaPosition = new Vector3((touchZero.deltaPosition.x / screenSize.x * screenRatio), touchZero.deltaPosition.y / screenSize.y, 0);
                }
            }


            else if (Input.touchCount == 2)
            {
                Touch touch1 = Input.GetTouch(0);
                Touch touch2 = Input.GetTouch(1);

                Vector2 tempVec1 = new Vector2((touch1.position.x / screenSize.x * screenRatio), touch1.position.y / screenSize.y);
                Vector2 tempVec2 = new Vector2((touch2.position.x / screenSize.x * screenRatio), touch2.position.y / screenSize.y);

                // Each finger's delta is subtracted from its current position to rebuild last
                // frame's separation.
                Vector2 previousTouch1Deltapos = new Vector2((touch1.deltaPosition.x / screenSize.x * screenRatio), touch1.deltaPosition.y / screenSize.y);
                Vector2 previousTouch2Deltapos = new Vector2((touch2.deltaPosition.x / screenSize.x * screenRatio), touch2.deltaPosition.y / screenSize.y);


                isMultiTouch = true;

                if (touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)       //if one of the fingers changes position
                {
                    // Previous separation is |(p1 − d1) − (p2 − d2)| and current is |p1 − p2|.
                    // Going from 0.5 to 0.4 gives +0.1, a pinch-in, and Zoom then subtracts
                    // zoomSpeed from z.
                    float magnitudePrev = (tempVec1 - previousTouch1Deltapos -
                        (tempVec2 - previousTouch2Deltapos)).magnitude;

                    float magnitudeCurr = ((tempVec1 - tempVec2)).magnitude;

                    deltaMagnitudeDiff = magnitudePrev - magnitudeCurr;
                }

            }


        }

        // The double-tap window only counts time once at least one tap is recorded.
        if (tapCount > 0)
            doubleTapTimer += Time.deltaTime;


        // Two taps before the timeout trigger SnapZoom unless one is already running, then both
        // counters reset.
        if (tapCount >= 2)   //check if we are tapping twice
        {
            if (!isSnapZooming)
                SnapZoom();   //snapzoom
            doubleTapTimer = 0;
            tapCount = 0;
        }

        // After 0.25 s without a second tap, the pending tap is dropped.
        if (doubleTapTimer > 0.25f)  //if our timer timeout, reset timer
        {
            doubleTapTimer = 0;
            tapCount = 0;
        }

        // Zoom uses only the sign of the pinch change, so the step per frame is the same however
        // fast the fingers move.
        if (deltaMagnitudeDiff != 0) //the delta tells us the target zoom distance
        {
            Zoom();
        }

        // Cleared every frame so a pinch is not applied again on a frame with no finger movement.
        deltaMagnitudeDiff = 0;

        // Runs every frame even with zero delta, so SmoothDamp settles and the bounds are
        // re-clamped after a zoom changes the view size.
        FollowTarget(deltaPosition);   //the follow target function is to enable panning
    }
    private bool IsUIObject()
    {
        // Raycasts every EventSystem raycaster at the mouse position and looks only at the topmost
        // hit; the result is true when that hit is on the layer named UI.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        if (results.Count > 0)
        {
            RaycastResult result = results[0];

            if (result.gameObject.layer == LayerMask.NameToLayer("UI"))
            {
                if (results[0].gameObject != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    void Zoom()
    {
        Vector3 newPos = thisCamTransform.position;
        // Moves z by exactly zoomSpeed in the direction of the pinch sign.
        newPos.z -= Mathf.Sign(deltaMagnitudeDiff) * zoomSpeed;

        roomLayoutHandler.base_builder_UI_handler.UpgradePanelControl(false);
        // When WrongSetup reports a problem, z is clamped to the current mode's half of the range,
        // so the mode switch at the end of this method cannot fire.
        isObjectMissPlaced = WrongSetup();
        if (isObjectMissPlaced)
        {
            if (roomLayoutHandler.layOutMode == LayoutEditMode.Rooms)
            {
                newPos.z = Mathf.Clamp(newPos.z, minZoomDistance, midZoomDistance);
            }
            else
            {
                newPos.z = Mathf.Clamp(newPos.z, midZoomDistance, maxZoomDistance);
            }

        }
        else
            newPos.z = Mathf.Clamp(newPos.z, minZoomDistance, maxZoomDistance);
        thisCamTransform.position = newPos;

        float dist;
        Vector3 layout_pos = extents.transform.position;
        dist = Mathf.Abs(layout_pos.z - thisCamTransform.position.z);
        // Same distance-based pan speed as in GoToPosition and ZoomToPropMode, so pan speed tracks
        // depth.
        panSpeed = dist * 1.75f;

        // Crossing the midpoint changes edit mode. ChangeLayoutMode then snaps z to
        // midZoomDistance for RoomProps or to minZoomDistance for Rooms.
        if (newPos.z > midZoomDistance && roomLayoutHandler.layOutMode == LayoutEditMode.Rooms)
        {
            ChangeLayoutMode(LayoutEditMode.RoomProps);
        }
        else if (newPos.z < midZoomDistance && roomLayoutHandler.layOutMode == LayoutEditMode.RoomProps)
        {
            ChangeLayoutMode(LayoutEditMode.Rooms);
        }
    }

    /// <summary>
    /// With the default zero delta, or with isPanning false, the target equals the current position
    /// and only the bounds clamp acts.
    /// </summary>
    void FollowTarget(Vector3 deltaPosition = default(Vector3))
    {
        Vector3 moveVector = thisCamTransform.position;
        Vector3 newPosition = moveVector;                                              //default value, in case we are not panning, but following a target

        if (isPanning)
        {
            // Subtracting makes the view follow the finger. A delta x of 0.1 with panSpeed 35
            // targets 3.5 units in −x.
            newPosition = moveVector - deltaPosition * panSpeed;
        }
        // followVelocity carries across frames so consecutive SmoothDamp steps ease rather than
        // jump.
        thisCamTransform.position = Vector3.SmoothDamp(moveVector, newPosition, ref followVelocity, followTime);     //set new position of the camera
        CheckForBounds();
    }

    public void PanCameraByEdges(Vector3 direction)
    {
        Vector3 moveVector = thisCamTransform.position;
        Vector3 newPosition = moveVector;
        direction = direction.normalized;
        // Subtracting direction × −60 places the target 60 units along the normalized direction.
        newPosition = moveVector - direction * -60f;

        CheckForBounds();
        // The tween lasts 0.2 s and re-clamps on every update; allowEdgePan ignores further calls
        // until it finishes.
        if (allowEdgePan)
        {
            allowEdgePan = false;
            var config = new GoTweenConfig();
            config.position(newPosition, false);
            config.onUpdate(tween => {
                CheckForBounds();
            });
            config.onComplete(tween => {
                // this code is executed when the tween reaches the end
                allowEdgePan = true;
                Debug.LogError("Anim end" + allowEdgePan);
            });
            Go.to(thisCamTransform, 0.2f, config);
        }
    }
    public void PanCamera(Vector3 direction, bool isProp)
    {
        Vector3 moveVector = thisCamTransform.position;
        Vector3 newPosition = moveVector;
        float val;
        // Props move 1 unit immediately; other calls tween 15 units over 0.1 s. Direction (3,4,0)
        // normalizes to (0.6,0.8), so a props call moves by (0.6,0.8).
        if (isProp)
            val = -1f;
        else
            val = -15f;

        direction = direction.normalized;
        newPosition = moveVector - direction * val;

        CheckForBounds();
        // A non-props call while an edge tween is running does nothing beyond the bounds clamp.
        if (allowEdgePan && !isProp)
        {
            allowEdgePan = false;
            var config = new GoTweenConfig();
            config.position(newPosition, false);
            config.onUpdate(tween => {
                CheckForBounds();
            });
            config.onComplete(tween => {
                // this code is executed when the tween reaches the end
                allowEdgePan = true;
            });
            Go.to(thisCamTransform, 0.1f, config);
        }
        else
        {
            if (isProp)
            {
                thisCamTransform.position = newPosition;
                CheckForBounds();
            }
        }
    }

    void CheckForBounds()
    {
        Vector3 p = thisCamTransform.position;
        float dist;
        Vector3 layout_pos = extents.transform.position;
        dist = Mathf.Abs(layout_pos.z - p.z);
        // Visible half-height at this distance is dist·tan(FOV/2). At dist 20 and FOV 60 that is
        // about 11.55, and at aspect 1.777 the half-width is about 20.5.
        float camHalfHeight = dist * (float)Mathf.Tan(_perspectiveAngle * 0.5f * Mathf.Deg2Rad);
        float camHalfWidth = camHalfHeight * thisCamera.aspect; //taking into account currnet camera distance.
                                                                //perform shift operation maths
        Bounds bound = new Bounds(
            extents.bounds.center,
            new Vector2((extents.size.x * boundingBoxCameraOffset) / 2,
                        (extents.size.y * boundingBoxCameraOffset) / 2));


        // Each side is pulled in by the visible half-size so the view edge, not the camera centre,
        // stops at the box edge.
        bound.max = new Vector3(bound.max.x - camHalfWidth, bound.max.y - camHalfHeight, bound.max.z);
        bound.min = new Vector3(bound.min.x + camHalfWidth, bound.min.y + camHalfHeight, bound.max.z);
        float min, max;
        // If the view is larger than the box, min and max cross; both axes are reordered so
        // Mathf.Clamp gets an ordered range.
        float minY = Mathf.Min(bound.min.y, bound.max.y);
        float maxY = Mathf.Max(bound.min.y, bound.max.y);
        if (bound.max.x < bound.min.x)
        {
            min = bound.max.x;
            max = bound.min.x;
        }
        else
        {
            min = bound.min.x;
            max = bound.max.x;
        }
        float maxscroll;
        Vector3 pos = this.transform.position;
        // Allows scrolling above the top limit by a quarter of |z|; at z −20 that is 5 extra
        // units.
        maxscroll = Mathf.Abs(pos.z * 0.25f);   //should be border val above the limit, so the camera can adjust to resolution.

        thisCamTransform.position = new Vector3
            (
                Mathf.Clamp(p.x, min, max),
                Mathf.Clamp(p.y, minY, maxY + maxscroll),
                p.z
            );
    }

    void BoundCheckin()
    {
        Vector3 p = thisCamTransform.position;
        float dist = Mathf.Abs(extents.transform.position.z - p.z);
    }

    void SnapZoom()
    {
        var config = new GoTweenConfig();

        // Returns without moving when GetState reports Gameplay, meaning the camera is already at
        // max depth, not panning and not roaming.
        CameraFollowAndZoom.CameraState state = GetState();
        if (state == CameraState.Gameplay)
            return;

        // Tweens only z to maxZoomDistance over 0.5 s and keeps x and y.
        config.position(new Vector3(thisCamTransform.position.x,
              thisCamTransform.position.y, maxZoomDistance), false);

        config.onBegin(tween =>
        {
            isSnapZooming = true;
            panninSpeed = 0;


        });

        // Each update disables panning and calls FollowTarget with zero delta, so the bounds are
        // re-clamped as the view narrows.
        config.onUpdate(tween =>
        {
            isPanning = false;
            FollowTarget();
        });
        config.onComplete(tween =>
        {
            // this code is executed when the tween reaches the end
            isSnapZooming = false;
            panninSpeed = 0.25f;

        });


        Go.to(thisCamTransform, 0.5f, config);
        // Set right away as well as in onBegin, so Update's guard holds from this call on.
        isSnapZooming = true;
    }
    public delegate void Callback();
    /// <summary>
    /// Tweens to the given position over 1 s, re-clamping on each update, with isRoaming true from
    /// the tween's start. With RETURN_BACK, a chain goes there, waits 1 s, returns to the starting
    /// position over 1 s, and clears isRoaming only after the return; OnTargetReached fires on
    /// arrival and OnSourceReached on return.
    /// </summary>
    public void GoToPosition(Vector3 position, bool RETURN_BACK, Callback OnTargetReached = null, Callback OnSourceReached = null)
    {
        // determine if target is in view
        Vector3 viewPortTarget = thisCamera.WorldToViewportPoint(position);
        bool intargetView = viewPortTarget.z > 0 && viewPortTarget.x > 0.2 && viewPortTarget.x < 0.8 && viewPortTarget.y > 0.2 && viewPortTarget.y < 0.8;


        Vector3 oldView = thisCamTransform.position;
        Vector3 newPos = new Vector3(position.x, position.y, position.z);
        var config = new GoTweenConfig();

        config.position(newPos, false);
        config.onBegin(tween =>
        {
            // isRoaming is cleared when this move ends, or after the return tween when
            // RETURN_BACK is true.
            isRoaming = true;

        });

        config.onUpdate(tween =>
        {
            CheckForBounds();
        });
        config.onComplete(tween =>
        {
            // this code is executed when the tween reaches the end
            if (!RETURN_BACK)
                isRoaming = false;
            if (OnTargetReached != null)
                OnTargetReached.Invoke();
        });

        GoTween tween1 = new GoTween(thisCamTransform, 1, config);

        if (RETURN_BACK)
        {
            GoTweenConfig config1 = new GoTweenConfig();
            config1.position(oldView, false);


            config1.onBegin(tween =>
            {
            });
            config1.onUpdate(tween =>
            {
                CheckForBounds();
            });
            config1.onComplete(tween =>
            {
                // this code is executed when the tween reaches the end
                isRoaming = false;
                if (OnSourceReached != null)
                    OnSourceReached.Invoke();
            });
            GoTween tween2 = new GoTween(thisCamTransform, 1, config1);

            GoTweenChain chain = new GoTweenChain();
            chain.autoRemoveOnComplete = true;

            // Order of the chain: outbound move, 1 s pause, return move.
            chain.append(tween1).appendDelay(1).append(tween2);

            chain.play();
        }
        else
        {
            // Without a return leg, the move runs on its own chain.
            GoTweenChain chain2 = new GoTweenChain();
            chain2.autoRemoveOnComplete = true;
            chain2.append(tween1);
            chain2.play();
        }



    }

    /// <summary>
    /// Tweens straight to the target over 1 s without bounds clamping. isRoaming is set after the
    /// chain starts and cleared on completion, when panSpeed is also recomputed for the new depth.
    /// </summary>
    public void GoToPosition(Vector3 _targetPosition)
    {
        Vector3 viewPortTarget = thisCamera.WorldToViewportPoint(_targetPosition);
        Vector3 oldView = thisCamTransform.position;

        var config = new GoTweenConfig();

        config.position(_targetPosition, false);

        GoTween tween1 = new GoTween(thisCamTransform, 1, config);

        GoTweenChain chain = new GoTweenChain();
        chain.autoRemoveOnComplete = true;

        chain.append(tween1);
        chain.play();

        isRoaming = true;
        chain.setOnCompleteHandler((tween) =>
        {
            float dist;
            Vector3 layout_pos = extents.transform.position;
            dist = Mathf.Abs(layout_pos.z - thisCamTransform.position.z);
            panSpeed = dist * 1.75f;
            isRoaming = false;

        });
    }

    /// <summary>
    /// With status false, a running prop-zoom tween and its chain are destroyed, and the call does
    /// nothing if none is running. With status true, z tweens to midZoomDistance with a duration of
    /// distance × Time.deltaTime: a distance of 4 at about 60 fps gives roughly 0.067 s. panSpeed
    /// is recomputed and tween1 cleared on completion.
    /// </summary>
    public void ZoomToPropMode(bool status)
    {
        if (!status)
            if (tween1 == null)
                return;
        if (!status)
            if (tween1 != null)
            {
                tween1.destroy();
                tweenChainSingle.destroy();
                tween1 = null;
                tweenChainSingle = null;
                return;
            }
        Vector3 pos;
        pos = new Vector3(thisCamTransform.position.x, thisCamTransform.position.y, midZoomDistance);

        float dist;
        dist = Mathf.Abs(pos.z - thisCamTransform.position.z);

        //handle rooms
        var config = new GoTweenConfig();

        config.position(pos, false);
        tween1 = new GoTween(thisCamTransform, dist * Time.deltaTime, config);

        tweenChainSingle = new GoTweenChain();
        tweenChainSingle.autoRemoveOnComplete = true;

        tweenChainSingle.append(tween1);
        tweenChainSingle.play();
        tweenChainSingle.setOnCompleteHandler((tween) =>
        {
            float dist1;
            Vector3 layout_pos = extents.transform.position;
            dist1 = Mathf.Abs(layout_pos.z - thisCamTransform.position.z);
            panSpeed = dist1 * 1.75f;
            tween1 = null;
        });
    }

    public CameraFollowAndZoom.CameraState GetState()
    {
        // Gameplay only when z is at or past maxZoomDistance while neither panning nor roaming;
        // otherwise None.
        bool state = thisCamTransform.position.z >= maxZoomDistance
            && !isPanning && !isRoaming;
        if (state)
        {
            return CameraFollowAndZoom.CameraState.Gameplay;
        }
        return CameraFollowAndZoom.CameraState.None;
    }

    public bool isMultiTouchEnabled()
    {
        return isMultiTouch;
    }
    public enum CameraState
    {
        None,
        Gameplay,
    }


    /// <summary>
    /// Fits the map collider into view. A box wider than tall needs height = width / aspect;
    /// otherwise the box height is used. Half of that divided by tan(FOV/2) gives the distance,
    /// signed like the camera's z. A 20×10 box at aspect 2 gives 10, half 5, and at FOV 60 a
    /// distance of 5/0.577 ≈ 8.66.
    /// </summary>
    void CameraMinZoomCalculator()
    {
        float cameraHeightAt;

        float bounds = 0f;
        float newOrthoSize = 0f;

        Vector2 boundingBoxSize = new Vector2(extents.size.x, extents.size.y);

        if (boundingBoxSize.x > boundingBoxSize.y)
        {
            bounds = boundingBoxSize.x / thisCamera.aspect;
        }
        else
        {
            bounds = boundingBoxSize.y;
        }
        newOrthoSize = bounds / 2;

        cameraHeightAt = Mathf.Sign(thisCamera.transform.position.z) * newOrthoSize / (Mathf.Tan(0.5f * thisCamera.fieldOfView * Mathf.Deg2Rad));

        minZoomDistance = cameraHeightAt;
    }
    /// <summary>
    /// Same fit as the min calculation, but the box is first scaled by box_offset and the cached
    /// field of view is used; the result becomes maxZoomDistance.
    /// </summary>
    public void CameraMaxZoomCalculator(Vector2 _boundsOfBox)
    {
        _boundsOfBox = new Vector2(_boundsOfBox.x * box_offset, _boundsOfBox.y * box_offset);

        float cameraHeightAt;

        float bounds = 0f;
        float newOrthoSize = 0f;

        float ratio = _boundsOfBox.x / _boundsOfBox.y;
        if (_boundsOfBox.x > _boundsOfBox.y)
        {
            bounds = _boundsOfBox.x / thisCamera.aspect;
        }
        else
        {
            bounds = _boundsOfBox.y;
        }
        newOrthoSize = bounds / 2;

        cameraHeightAt = Mathf.Sign(thisCamera.transform.position.z) * newOrthoSize / (Mathf.Tan(0.5f * _perspectiveAngle * Mathf.Deg2Rad));

        maxZoomDistance = cameraHeightAt;
    }

    /// <summary>
    /// Inclusive tolerance: a difference exactly equal to precision still counts as equal.
    /// </summary>
    bool AlmostEquals(float double1, float double2, float precision)
    {
        return (Mathf.Abs(double1 - double2) <= precision);
    }



    /// <summary>
    /// Does nothing while spectating or while WrongSetup reports a problem. Otherwise it sets the
    /// mode, cancels option selection and moves z directly without a tween. Rooms always goes to
    /// minZoomDistance. RoomProps goes to midZoomDistance only when isMissPlaced is false, and
    /// otherwise keeps the current depth.
    /// </summary>
    public void ChangeLayoutMode(LayoutEditMode mode, bool isMissPlaced = false)
    {
        if (roomLayoutHandler.gestureRecogniser.spectate)
            return;
        isObjectMissPlaced = WrongSetup();
        if (isObjectMissPlaced)
            return;
        Vector3 pos = thisCamTransform.position;
        float z = pos.z;
        switch (mode)
        {
            case LayoutEditMode.Rooms:
                isObjectMissPlaced = isMissPlaced;
                z = minZoomDistance;
                roomLayoutHandler.layOutMode = LayoutEditMode.Rooms;
                roomLayoutHandler.selectedRoomBase = null;
                if (!isMissPlaced)
                    roomLayoutHandler.SetArrowVisibility(false);
                roomLayoutHandler.baseBuilder_optionController.CancleOptionsClick();
                break;
            case LayoutEditMode.RoomProps:
                isObjectMissPlaced = isMissPlaced;
                roomLayoutHandler.layOutMode = LayoutEditMode.RoomProps;
                if (!isMissPlaced)
                {
                    z = midZoomDistance;
                    roomLayoutHandler.SetArrowVisibility(false);
                }

                roomLayoutHandler.baseBuilder_optionController.CancleOptionsClick();
                break;
        }
        pos.z = z;
        thisCamTransform.position = pos;
    }

    
    /// <summary>
    /// True while a clamping tutorial step shows. With nothing selected, it is true only when a
    /// lift or staircase is under construction. With a selection, any one of these makes it true:
    /// construction, overlap, not purchased, free-flow dragging, object movement, or an invalid
    /// elevator stop.
    /// </summary>
    public bool WrongSetup()
    {
        if (TutorialZoomClamps())
        {
            return true;
        }

        GameObject currentSelectedObject = roomLayoutHandler.baseBuilder_optionController.currentSelectedObject;
        if (currentSelectedObject == null)
        {
            if (elevatorAndStaircaseController.underConstruction_Lift != null || elevatorAndStaircaseController.underConstruction_Staircase != null)
            {
                return true;
            }
            return false;
        }

        bool isOverlapping, isPurchased;

        bool isUnderConstruction = (elevatorAndStaircaseController.underConstruction_Lift != null || elevatorAndStaircaseController.underConstruction_Staircase != null);
        bool currFreeFlow, currObjectMovement;

        GridItem currentgridItem = currentSelectedObject.GetComponent<GridItem>();

        // A selected object without a GridItem counts as placed, purchased and not being dragged.
        if (currentgridItem == null)
        {
            isOverlapping = false;
            isPurchased = true;
            currFreeFlow = false;
            currObjectMovement = false;
        }
        else
        {
            isOverlapping = currentgridItem.IsOverlapping;
            isPurchased = currentgridItem.gridItemModel.isPurchased;

            // A selected GridItem object is expected to also carry a CustomDragHandler, whose drag
            // flags are read here.
            CustomDragHandler customDragHandler = currentSelectedObject.GetComponent<CustomDragHandler>();
            currFreeFlow = customDragHandler.free_flow;
            currObjectMovement = customDragHandler.objectMovement;
        }


        if (isUnderConstruction || isOverlapping || !isPurchased || currFreeFlow || currObjectMovement || !elevator_stop_valid_pos)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// True only while a tutorial is showing and its current step location matches one of the four
    /// listed step names.
    /// </summary>
    private bool TutorialZoomClamps()
    {
        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            if (base_builder_tutorial_controller.currentTutorialStep.location == store_staircase_confirm_1
                || base_builder_tutorial_controller.currentTutorialStep.location == store_staircase_confirm_2
                || base_builder_tutorial_controller.currentTutorialStep.location == step_turret_repair
                || base_builder_tutorial_controller.currentTutorialStep.location == step_security_room)
            {
                return true;
            }
        }
        return false;
    }
}
