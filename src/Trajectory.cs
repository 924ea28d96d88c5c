/*
 * Turns touch drags into a previewed jump or dash path for the player, drawn with a LineRenderer,
 * and passes the result to the player controller. There are two entry paths. On-screen touches are
 * read in Update and go through OnTouchDown, OnTouchMove and OnTouchUP; drags on the player arrive
 * through the OnDragging event. Both paths feed OnTouchBegan, OnTouching and OnTouchEnd. While the
 * drag lasts, the touch height relative to playerTopYPos picks either a gravity-simulated curve or
 * a straight dash line cut short by Ground, and trajectoryVector and finalPosition carry that
 * result into StartJump or StartDash. Each stage is also recorded through saveTrajectorySlots, so
 * OnReplayDragging can push recorded data back through the same methods.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// draw trajectory on current click position
/// </summary>
public class Trajectory : MonoBehaviour
{
    #region Public Variable

    public Material lineMaterial;
    public bool isTrajectoryOnScreen;
    public bool isTrajectoryOnPlayer;
    /// <summary>
    /// Besides flipping the slide direction, this makes OnTouching negate both drag axes and
    /// inverts which side of playerTopYPos draws a curve.
    /// </summary>
    public bool isTrajectoryReversed;  //if true then down slide through trajectory otherwsie opposite
    /// <summary>
    /// Pixel width and height of the bottom-right screen corner where OnTouchDown ignores new
    /// touches; Start overwrites both based on the camera aspect.
    /// </summary>
    public float trajectoryWidthLimmitX;
    public float trajectoryWidthLimmitY;
    public GameObject trajectoryEndPoint;
    /// <summary>
    /// Scales only the horizontal drag component when building a dash target; the vertical
    /// component is used unscaled.
    /// </summary>
    public float dashSensitivity = 0.25f;

    #endregion





    #region Private Variable

    private LineRenderer line;
    private Vector3 trajectoryEndPosition;
    private Vector2 touchStartPos;
    /// <summary>
    /// Screen-space Y threshold in pixels: touches above it draw a curved jump (below it when
    /// reversed), and the other side gives a dash.
    /// </summary>
    private float playerTopYPos;
    /// <summary>
    /// Clamp ranges for the x and y parts of trajectoryVector on curved jumps; Start replaces these
    /// initial values with (-40, 40) and (0, 90).
    /// </summary>
    public Vector2 xMinMax = new Vector2(-60.0f, 60.0f);
    public Vector2 yMinMax = new Vector2(-160.0f, 80.0f);
    /// <summary>
    /// Launch velocity for a curve, or the dash direction scaled to length 3; OnTouchEnd also reads
    /// its magnitude to decide whether a release launches.
    /// </summary>
    private Vector2 trajectoryVector = Vector2.zero;
    /// <summary>
    /// World-space end of the current path, passed to StartJump or StartDash and followed by the
    /// camera.
    /// </summary>
    private Vector3 finalPosition = Vector3.zero;
    private Vector3 mousPos;
    private Vector2 intialDirection;
    /// <summary>
    /// Makes sure SetJumpStartTrigger fires once per drag; OnTouchBegan and OnTouchEnd reset it.
    /// </summary>
    private bool animationOnlyOnce;
    private bool isDash;
    /// <summary>
    /// Cleared after a valid launch and restored 0.8 s later by EnableTrajectory; only OnDragging
    /// checks it, so on-screen drags are not blocked by it.
    /// </summary>
    private bool canDrawTrajectory = true;
    /// <summary>
    /// Becomes true once a drag actually starts a path; OnTouching only runs after that, and
    /// OnTouchEnd and trajectroyComplete clear it.
    /// </summary>
    private bool beganCalled = false;
    /// <summary>
    /// Recording only happens between a Began and the next Ended.
    /// </summary>
    private bool replayBeganCalled;

    /// <summary>
    /// fingerId of the touch that owns the on-screen path, or -1 when there is none; Update passes
    /// move and end events only for this finger.
    /// </summary>
    private int buttonTapId = -1;
    /// <summary>
    /// Multiplier applied to Physics2D.gravity.y in the curve simulation.
    /// </summary>
    private float gravity = 12f;
    /// <summary>
    /// Pixels subtracted from the finger's Y position to place playerTopYPos for on-screen drags.
    /// </summary>
    private int dashOffset;
    /// <summary>
    /// Converts drag pixels into launch velocity; Start sets this field and both of the following
    /// ones to 0.3.
    /// </summary>
    private float trajectorySensitivity;
    private float trajectoryOnScreenSensitivity;
    private float trajectoryOnPlayerSensitivity;
    /// <summary>
    /// Camera-to-player z distance, used only as the z of mousPos.
    /// </summary>
    private float camDistance;
    /// <summary>
    /// Built in OnEnable; colours the tail of a curve where the combat pause applies.
    /// </summary>
    private Gradient pauseGradient;
    /// <summary>
    /// Sum of the 2D segment lengths of the drawn curve; the combat pause needs it to exceed 30.
    /// </summary>
    private float totalTrajectoryLenght;
    /// <summary>
    /// Percentage along the curve where the pause starts: 67 puts the gradient key at 0.67 and
    /// feeds the pause index in OnTouchEnd.
    /// </summary>
    private float pausePercentage = 67;
    /// <summary>
    /// Minimum vertical extent, in world units, a curve needs before the combat pause applies.
    /// </summary>
    private int pauseOffset = 8;
    // Mask for our line renderer to collide against.
    private LayerMask castMask;

    #endregion



    #region UNITY LIFECYCLE

    void Start()
    {
        // This subscription lasts from Start to OnDestroy, whereas OnDragging is tied to OnEnable
        // and OnDisable.
        InputController.OnMoving += OnJoyStickMoving;

        trajectorySensitivity = trajectoryOnScreenSensitivity = trajectoryOnPlayerSensitivity = 0.3f;
        int layer = LayerMask.NameToLayer("Ground");
        // Both terms set the same bit, so the mask covers only the Ground layer;
        // drawStraightTrejactory uses it for its raycast.
        castMask = (1 << layer | 1 << layer);

        xMinMax = new Vector2(-40.0f, 40.0f);
        yMinMax = new Vector2(0.0f, 90.0f);
        float aspect = Camera.main.aspect;
        // Aspects from 1.67 to 1.87 inclusive (around 16:9) get fixed corner limits.
        if (AlmostEquals(aspect, 1.77f, 0.1f))
        {
            trajectoryWidthLimmitX = 220;
            trajectoryWidthLimmitY = 190;

        }
        else
        {
            // aspect squared over aspect cubed equals 1/aspect, so at aspect 4/3 the limits become
            // 520*0.75 = 390 and 480*0.75 = 360 pixels.
            trajectoryWidthLimmitX = 520 * aspect * aspect / Mathf.Pow(aspect, 3);
            trajectoryWidthLimmitY = 480 * aspect * aspect / Mathf.Pow(aspect, 3);
        }
        // During playback the recorded reversal setting is used, so replayed drags are flipped the
        // same way as when they were recorded.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            isTrajectoryReversed = GameManager.Instance.IsTrajectoryControlReversed;
        } else
        {
            isTrajectoryReversed = GameManager.Instance.replayManager.isTrajectroyReversed;
        }

        dashOffset = 50;
    }

    private bool AlmostEquals(float double1, float double2, float precision)
    {
        // Inclusive absolute tolerance: 1.67 and 1.87 both count as equal to 1.77 within 0.1.
        return (Mathf.Abs(double1 - double2) <= precision);
    }

    private void OnDestroy()
    {
        InputController.OnMoving -= OnJoyStickMoving;
    }

    private void OnEnable()
    {
        InputController.OnDragging += OnDragging;
        float alpha = 1.0f;
        var c1 = Color.white;
        var c2 = Color.red;
        pauseGradient = new Gradient();
        // Fixed mode switches from white to red at the key time with no blending; pausePercentage
        // is a float, so 67/100 gives 0.67 and not integer zero.
        pauseGradient.mode = GradientMode.Fixed;
        pauseGradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(c1, pausePercentage /100), new GradientColorKey(c2, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 1.0f) }
        );
    }

    private void OnDisable()
    {
        InputController.OnDragging -= OnDragging;
    }

    #endregion


    #region UPDATE

    // Update is called once per frame
    void Update()
    {

        // Began events from any finger reach OnTouchDown, which lets a second finger cancel an
        // active path; Moved, Stationary and Ended events are filtered to the owning finger.
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    OnTouchDown(touch.position, touch);
                } else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    // Stationary is forwarded too, so the path keeps being recomputed while the
                    // finger is held still.
                    if (touch.fingerId == buttonTapId)
                    {
                        OnTouchMove(touch.position, touch);
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    if (touch.fingerId == buttonTapId)
                    {
                        OnTouchUP(touch.position, touch);
                    }

                }


            }
        }

    }

    void OnTouchDown(Vector2 touchPos, Touch? touch = null)
    {
        // A new on-screen path starts only when no path is active on screen or on the player,
        // dragging is allowed, and no replay is playing.
        if (!isTrajectoryOnScreen && !isTrajectoryOnPlayer && LevelManager.Instance.playerController.CanDrag
            && !GameManager.Instance.replayManager.playReplay)
        {

            int w = Screen.width;
            // Screen coordinates start at the bottom-left, so this rejects touches in the
            // bottom-right corner region.
            if (touchPos.x > w - trajectoryWidthLimmitX && touchPos.y < trajectoryWidthLimmitY)
            {
                return;
            }

            // Only the right half of the screen can start an on-screen path.
            if (touchPos.x > w / 2)
            {

                if (CanEnableJump(touchPos))
                {

                    if (touch.HasValue)
                    {
                        buttonTapId = touch.Value.fingerId;
                        touchStartPos = touch.Value.position;
                    }
                    else
                    {
                        // Used only when no Touch is passed in.
                        touchStartPos = Input.mousePosition;
                    }




                    trajectorySensitivity = trajectoryOnScreenSensitivity;
                    // Both facing cases give a zero offset, so the dir values in OnTouchMove and
                    // OnTouchUP are the raw drag from touchStartPos.
                    Vector2 d = LevelManager.Instance.playerController.IsFacingRight ? new Vector2(0, 0) : new Vector2(0, 0);
                    intialDirection = d;
                    isTrajectoryOnScreen = true;
                    LevelManager.Instance.JoyStickController.isTrajectoryDrawing = true;
                }
            }





        }

        else if (isTrajectoryOnScreen)
        {
            // While an on-screen path is active, a different finger landing on the left half
            // cancels it and returns the player to idle unless clinging, on a ladder or paused.
            if (touch != null)
            {
                if (buttonTapId != touch.Value.fingerId && touchPos.x < Screen.width / 2)
                {
                    trajectroyComplete();
                    LevelManager.Instance.cameraController.OnJumpEnd();
                    if (!LevelManager.Instance.playerController.InClingEffect && !LevelManager.Instance.playerController.IsInLadder &&
                        !LevelManager.Instance.playerController.isPaused)
                    {
                        LevelManager.Instance.playerController.SetIdleState();
                    }
                }
            }
        }

    }

    /// <summary>
    /// Same cancel as the second-finger case in OnTouchDown, except it does not check isPaused.
    /// </summary>
    void cancleTrajectory()
    {
        trajectroyComplete();
        LevelManager.Instance.cameraController.OnJumpEnd();
        if (!LevelManager.Instance.playerController.InClingEffect && !LevelManager.Instance.playerController.IsInLadder)
        {
            LevelManager.Instance.playerController.SetIdleState();
        }
    }

    /// <summary>
    /// Rejects the touch if a ray through it hits the player, enemy, AREffected, Explosives or
    /// SpriteButton layers, if it is over a UI object, or if the player cannot drag.
    /// </summary>
    bool CanEnableJump(Vector2 touchPosition)
    {
        bool isTouchedOverPlayer = IsTouchedOverLayer(touchPosition, "HeroTouch");
        bool isTouchedOverEnemy = IsTouchedOverLayer(touchPosition, "EnemyTouch");
        bool isTouchedOverAR = IsTouchedOverLayer(touchPosition, "AREffected");
        bool isTouchedOverExplosives = IsTouchedOverLayer(touchPosition, "Explosives");
        MainCanvas mainCanvas = MainCanvas.MainCanvasInstance;
        GameObject eventsysObj = null;
        bool isUIObject = Utility.IsUIObject();
        bool isOverSpriteButton = IsTouchedOverSpriteButton(touchPosition);
        PlayerControl controller = null;
        if (LevelManager.Instance != null)
        {
            controller = LevelManager.Instance.playerController;
        }
        if (isTouchedOverPlayer || isTouchedOverEnemy || isTouchedOverAR || isTouchedOverExplosives || isUIObject || isOverSpriteButton
              || !controller.CanDrag)
        {
            return false;
        }
        return true;
    }



    /// <summary>
    /// Casts the camera ray through the screen point against 2D colliders on the named layer, with
    /// unlimited distance.
    /// </summary>
    bool IsTouchedOverLayer(Vector2 touchPosition, string layer)
    {
        RaycastHit2D rh;
        Ray screen = Camera.main.ScreenPointToRay(touchPosition);
        LayerMask cLayer = 1 << LayerMask.NameToLayer(layer);
        // RaycastHit2D converts to true when a collider was hit, so the assignment doubles as the
        // test.
        if (rh = Physics2D.GetRayIntersection(screen, Mathf.Infinity, cLayer))
        {

            if (rh.collider != null)
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Same check as IsTouchedOverLayer, fixed to the SpriteButton layer.
    /// </summary>
    bool IsTouchedOverSpriteButton(Vector2 touchPosition)
    {
        RaycastHit2D rh;
        Ray screen = Camera.main.ScreenPointToRay(touchPosition);
        LayerMask cLayer = 1 << LayerMask.NameToLayer("SpriteButton");
        if (rh = Physics2D.GetRayIntersection(screen, Mathf.Infinity, cLayer))
        {

            if (rh.collider != null)
            {
                return true;
            }

        }
        return false;
    }




    /// <summary>
    /// A 10-pixel dead zone comes before a path starts: a drag from (800,300) to (806,307) has
    /// length 9.2 and does nothing, while (808,307) has length 10.6 and calls OnTouchBegan.
    /// </summary>
    void OnTouchMove(Vector2 touchPos, Touch touch)
    {
        if (isTrajectoryOnScreen)
        {
            Vector2 dir = touchPos - touchStartPos;
            dir += intialDirection;
            if (dir.magnitude > 10.0f && !beganCalled)
            {
                OnTouchBegan(touchPos);
                // Replaces the player-centre threshold set by OnTouchBegan with the finger's Y
                // minus 50 at the moment the dead zone is crossed.
                playerTopYPos = touchPos.y - dashOffset;
            }
            else if (beganCalled)
            {
                OnTouching(dir, touchPos);

            }
        }

    }

    /// <summary>
    /// A release past the dead zone lets OnTouchEnd judge the path; a release back inside it
    /// cancels. In both cases the on-screen state is reset afterwards.
    /// </summary>
    void OnTouchUP(Vector2 touchPos, Touch? touch = null)
    {

        Vector2 dir = touchPos - touchStartPos;
        dir += intialDirection;
        if (isTrajectoryOnScreen && beganCalled && dir.magnitude > 10.0f)
        {
            OnTouchEnd(touchPos);

            trajectroyComplete();
        }

        else if (isTrajectoryOnScreen)
        {
            if (beganCalled)
            {
                // A zero vector with isDash false fails OnTouchEnd's magnitude check, which forces
                // the cancel branch.
                trajectoryVector = Vector2.zero;
                isDash = false;
                OnTouchEnd(touchPos);
            }
            trajectroyComplete();
        }

    }


    /// <summary>
    /// Clears the on-screen state, restores the on-player sensitivity and hides the line;
    /// isTrajectoryOnPlayer is left as it is.
    /// </summary>
    void trajectroyComplete()
    {

        isTrajectoryOnScreen = false;
        buttonTapId = -1;
        touchStartPos = Vector2.zero;
        intialDirection = Vector2.zero;
        trajectorySensitivity = trajectoryOnPlayerSensitivity;
        trajectoryVector = Vector2.zero;
        beganCalled = false;
        LevelManager.Instance.JoyStickController.isTrajectoryDrawing = false;
        DestroyTrajectory();
    }

    void OnJoyStickMoving(Vector2 moveDirection, TouchState touchState, Vector2 deltaPos, JoyStickDirection dir)
    {
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the delayed re-enable.
    /// </summary>
    void EnableTrajectory()
    {
        canDrawTrajectory = true;
    }


    #endregion





    #region PLAYER CONTROL

    /// <summary>
    /// Shared start for the on-screen, on-player and replay paths: it replaces the LineRenderer,
    /// resets the per-drag state, points the camera at the path and records a Began slot.
    /// </summary>
    void OnTouchBegan(Vector2 touchPos)
    {
        beganCalled = true;
        DestroyTrajectory();
        if (LevelManager.Instance.tutorialController.IsShowingTrajectoryTutorial())
        {
            LevelManager.Instance.tutorialController.DismissTouchInfoControlScreen();
        }

        // Any previous LineRenderer was passed to Destroy just above, so each drag gets a fresh
        // one.
        line = gameObject.AddComponent<LineRenderer>();
        if (line != null)
        {
            line.material = lineMaterial;
            line.sortingLayerName = "UI";
            line.SetWidth(0.75f, 0.25f);
            line.SetColors(Color.white, Color.white);
        }

        trajectoryVector = Vector2.zero;
        finalPosition = Vector3.zero;
        animationOnlyOnce = false;
        totalTrajectoryLenght = 0f;
        isDash = false;
        LevelManager.Instance.cameraController.OnTrajectoryStart();
        camDistance = LevelManager.Instance.playerController.transform.position.z - Camera.main.transform.position.z;
        // Player collider centre in screen pixels; this is the curve/dash threshold for on-player
        // drags.
        playerTopYPos = Camera.main.WorldToScreenPoint((LevelManager.Instance.playerController).PlayerCollider.bounds.center).y;
        dashOffset = 50;
        // DestroyTrajectory turns this back on when the path is removed.
        LevelManager.Instance.playerController.canTouchUIObject = false;
        saveTrajectorySlots(Vector2.zero, TouchState.Began, touchPos, true);
    }

    void OnTouching(Vector2 dragDirection, Vector2 touchPos)
    {
        // Only the Y of mousPos is used here, compared in pixels against playerTopYPos.
        mousPos = new Vector3(touchPos.x, touchPos.y, camDistance);
        if (!LevelManager.Instance.playerController.CanDrag)
        {
            return;
        }
        // Recording happens after the CanDrag check, so frames where dragging is blocked are not
        // saved.
        saveTrajectorySlots(dragDirection, TouchState.Touching, touchPos);

        if (this.isTrajectoryReversed)
        {
            // Turns the drag into a slingshot pull: (-100, -200) becomes (100, 200).
            dragDirection.y = dragDirection.y * -1;
            dragDirection.x = dragDirection.x * -1;
        }



        if ((!isTrajectoryReversed && mousPos.y > playerTopYPos) || (isTrajectoryReversed && mousPos.y < playerTopYPos))
        {
            // While clinging, paused or on a ladder, the curve is not redrawn, and
            // trajectoryVector keeps its earlier value.
            if (!LevelManager.Instance.playerController.InClingEffect && !LevelManager.Instance.playerController.isPaused && !LevelManager.Instance.playerController.IsInLadder)
            {
                isDash = false;
                drawCurveTrejactory(dragDirection, mousPos);
                LevelManager.Instance.cameraController.FollowTrejectory(null, finalPosition);
                setTrajectoryEndPoint();
            }
        }


        else
        {
            isDash = true;
            // The dash target is built in world units from raw drag pixels: a drag of (40, -20)
            // aims at the player position plus (10, -20) before drawStraightTrejactory clamps it.
            mousPos = LevelManager.Instance.playerController.transform.position;
            mousPos.x += dragDirection.x * dashSensitivity;
            mousPos.y += dragDirection.y;
            drawStraightTrejactory(mousPos);
            if (trajectoryEndPoint != null && trajectoryEndPoint.activeSelf)
            {
                trajectoryEndPoint.SetActive(false);
            }

        }

        // While clinging, the jump-start animation plays only for a dash; otherwise it plays on
        // the first frame of the drag unless the player is paused.
        if (LevelManager.Instance.playerController.InClingEffect)
        {
            if (!animationOnlyOnce && isDash)
            {
                animationOnlyOnce = true;
                LevelManager.Instance.playerController.SetJumpStartTrigger();
            }
        }
        else if (!animationOnlyOnce && !LevelManager.Instance.playerController.isPaused)
        {
            animationOnlyOnce = true;
            LevelManager.Instance.playerController.SetJumpStartTrigger();
        }
        LevelManager.Instance.playerController.CheckAndFlip(dragDirection.x);
    }

    /// <summary>
    /// Decides whether the release launches. A dash while clinging needs finalPosition more than 5
    /// units from this object; other dashes need trajectoryVector longer than 1; curves need it
    /// longer than 10.
    /// </summary>
    void OnTouchEnd(Vector2 touchPos)
    {
        beganCalled = false;
        bool validTrajectory = false;
        if (isDash)
        {
            if (LevelManager.Instance.playerController.InClingEffect)
            {
                float lenghtFromPlayerPos = Vector2.Distance(transform.position, finalPosition);
                if (lenghtFromPlayerPos > 5.0f)
                {
                    validTrajectory = true;
                }
            }
            else if (trajectoryVector.magnitude > 1.0f)
            {
                validTrajectory = true;
            }
        }
        else if (trajectoryVector.magnitude > 10.0f)
        {
            validTrajectory = true;
        }

        if (validTrajectory)
        {
            animationOnlyOnce = false;
            // Blocks OnDragging for 0.8 s, until EnableTrajectory runs.
            canDrawTrajectory = false;
            LevelManager.Instance.cameraController.OnTrajectoryEnd();

            if (isDash)
            {
                LevelManager.Instance.playerController.StartDash(trajectoryVector, finalPosition);
                LevelManager.Instance.cameraController.OnJumpEnd();
            }
            else
            {
                Vector2? pausePos = null;
                if (line != null)
                {
                    // Combat pause: the curve must be longer than 30 units and rise more than
                    // pauseOffset. If the end lands within 3 units of the start height, the middle
                    // point is used to measure the rise.
                    if (LevelManager.Instance.playerController.IsPlayerInCombatMode && totalTrajectoryLenght > 30f)
                    {
                        float playerStartY = line.GetPosition(0).y;
                        float playerJumpApexY = Mathf.Abs(playerStartY - line.GetPosition(line.positionCount - 1).y);
                        if (playerJumpApexY <= 3f)
                        {
                            playerJumpApexY = Mathf.Abs(playerStartY - line.GetPosition(line.positionCount / 2).y);
                        }
                        if (playerJumpApexY > pauseOffset)
                        {
                            // With 40 points, ceil(67*40/100) = 27 and adding 3 gives 30; with 5
                            // points, 4 + 3 = 7 is out of range, so index 3 is used.
                            int pauseIndex = Mathf.CeilToInt(pausePercentage * line.positionCount / 100);
                            pauseIndex += 3; // starting our gun pause after few frames of jump
                            if (pauseIndex >= line.positionCount)
                            {
                                pauseIndex = line.positionCount - 2;
                            }
                            pausePos = line.GetPosition(pauseIndex);
                        }
                    }
                }
                LevelManager.Instance.playerController.StartJump(trajectoryVector, finalPosition, pausePos, totalTrajectoryLenght);
            }
            Invoke("EnableTrajectory", 0.8f);
            trajectoryVector = Vector2.zero;

        }
        else
        {

            // The release is invalid, so the camera is reset and idle is restored only if the jump
            // animation had started.
            LevelManager.Instance.cameraController.OnJumpEnd();
            if (animationOnlyOnce)
            {
                animationOnlyOnce = false;
                if (!LevelManager.Instance.playerController.InClingEffect && !LevelManager.Instance.playerController.IsInLadder)
                {
                    LevelManager.Instance.playerController.SetIdleState();
                }
            }
        }

        DestroyTrajectory();
        // The Ended slot is saved whether or not the release launched.
        saveTrajectorySlots(Vector2.zero, TouchState.Ended, touchPos);
    }

    /// <summary>
    /// Handles drags that start on the player. Touching and Ended are ignored until a Began has
    /// run, everything is ignored during the post-launch cooldown, and Input.mousePosition is used
    /// as the touch position.
    /// </summary>
    public void OnDragging(Vector2 dragDirection, TouchState touchState)
    {
        if (touchState == TouchState.Touching || touchState == TouchState.Ended)
        {
            if (!beganCalled)
                return;

        }


        if (!canDrawTrajectory)
        {
            return;
        }

        if (LevelManager.Instance.playerController.CanDrag && !GameManager.Instance.replayManager.playReplay)
        {

            if (touchState == TouchState.Began)
            {
                isTrajectoryOnPlayer = true;
                OnTouchBegan(Input.mousePosition);

            }
            else if (touchState == TouchState.Touching)
            {
                OnTouching(dragDirection, Input.mousePosition);
                return;
            }

            else if (touchState == TouchState.Ended)
            {
                Debug.Log(" TouchState.Ended called from Trajectory" + touchState);
                OnTouchEnd(Input.mousePosition);
                isTrajectoryOnPlayer = false;
                return;
            }
            else
            {
                return;
            }


        }
    }



    /// <summary>
    /// Destroy removes the component at the end of the frame; this also hides the end marker and
    /// lets the player touch UI again.
    /// </summary>
    public void DestroyTrajectory()
    {
        if (line != null)
            Destroy(line);

        if (trajectoryEndPoint != null)
        {
            trajectoryEndPoint.SetActive(false);
        }

        LevelManager.Instance.playerController.canTouchUIObject = true;
    }

    /// <summary>
    /// Creates and styles a LineRenderer only if none exists, using the same settings as
    /// OnTouchBegan; replay uses it when a Touching slot arrives without a line.
    /// </summary>
    public void SetTrajectory()
    {
        if (line == null)
        {
            line = gameObject.AddComponent<LineRenderer>();
            if (line != null)
            {
                line.material = lineMaterial;
                line.sortingLayerName = "UI";
                line.SetWidth(0.75f, 0.25f);
                line.SetColors(Color.white, Color.white);
            }
        }

    }

    /// <summary>
    /// Casts up to 35 units from 5 units above the player against Ground and ends the line at the
    /// hit point or at full length, then pins the end at least 3 units below the cast origin.
    /// </summary>
    void drawStraightTrejactory(Vector3 mousPos)
    {

        Vector2 pPosition = LevelManager.Instance.playerController.transform.position;
        pPosition.y += 5.0f;
        Vector2 dir = new Vector2(mousPos.x - pPosition.x, mousPos.y - pPosition.y);
        Vector2 target = mousPos;
        float lenght = 35.0f;
        if (LevelManager.Instance.playerController.isPaused || LevelManager.Instance.playerController.InClingEffect)
        {
            float val = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            // Atan2 covers -180 to 180 degrees, so while paused or clinging, aiming at 10 degrees
            // is forced to -30 (down-right) and -170 is forced to -150.
            val = Mathf.Clamp(val, -150.0f, -30.0f);
            dir = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (val)), Mathf.Sin(Mathf.Deg2Rad * (val)));
        }
        RaycastHit2D rh;
        if ((rh = Physics2D.Raycast(pPosition, dir.normalized, lenght, castMask)) && rh.collider != null)
        {
            target = rh.point;
        }
        else
        {
            target = pPosition + dir.normalized * lenght;
        }



        // Recomputed before the height clamp below, so trajectoryVector and texture tiling follow
        // the unclamped target, while finalPosition and the line end use the clamped one.
        dir = target - pPosition;

        if (target.y > pPosition.y - 3.0f)
        {
            target.y = pPosition.y - 3.0f;
        }

        finalPosition = target;
        int vCount = 2;
        if (line != null)
        {
            line.SetVertexCount(vCount);
            // Tiling is half the line length with a minimum of 3: a length of 20 gives 10, and a
            // length of 4 gives 3.
            float v = (dir.magnitude * 50.0f) / 100.0f;
            if (v < 3)
                v = 3.0f;
            lineMaterial.mainTextureScale = new Vector2(v, 1f);
        }

        // A fixed length of 3 always passes OnTouchEnd's check of more than 1 unless the direction
        // is zero.
        trajectoryVector = dir.normalized * 3.0f;

        // Set line start position and Z depth so it is drawn in front of the player.
        Vector3 v1 = pPosition;
        v1.y -= 2;
        v1.z = transform.position.z + 1.0f;
        if (line != null)
            line.SetPosition(0, v1);

        // Set line end position and Z depth so it is drawn in front of the player.
        v1 = target;
        v1.z = transform.position.z + 1.0f;
        if (line != null)
        {
            line.SetPosition(vCount - 1, v1);
            if (LevelManager.Instance.playerController.IsPlayerInCombatMode)
            {
                line.endColor = Color.white;
            }
        }
    }

    /// <summary>
    /// Simulates the jump at steps of 0.05 time units and searches for the first step where the arc
    /// crosses Ground. If a sample sits under Ground, vertical speed is cut by 1% and the search
    /// restarts, up to 100 times.
    /// </summary>
    void drawCurveTrejactory(Vector2 dragDirection, Vector3 mousePos)
    {
        // A drag of (100, 150) at 0.3 gives (30, 45), which is inside the clamps; (200, -50) gives
        // (60, -15), which clamps to (40, 0).
        trajectoryVector.x = dragDirection.x * trajectorySensitivity;
        trajectoryVector.y = dragDirection.y * trajectorySensitivity;

        trajectoryVector.x = Mathf.Clamp(trajectoryVector.x, xMinMax.x, xMinMax.y);
        trajectoryVector.y = Mathf.Clamp(trajectoryVector.y, yMinMax.x, yMinMax.y);
        int sceneLoopCount = 0;

        int min = -1;
        finalPosition = (base.transform.position + new Vector3(0, 1, 0));
        while (min == -1)
        {
            for (int j = 0; j < 200; j++)
            {
                // Projectile position: x0 + t*vx and y0 + t*vy + 0.5*g*12*t², sampled 200 times up
                // to t = 9.95.
                float t = 0.05f * j;
                Vector3 posformove = base.transform.position + new Vector3(0, 1.5f, 1f);
                posformove.x = posformove.x + t * trajectoryVector.x;
                posformove.y = posformove.y + ((t * trajectoryVector.y) + (Physics2D.gravity.y * gravity * 0.5f * t * t));
                bool hit = false;

                // The += also raises posformove by 8, so the look-ahead linecast below starts 8
                // units above the sample.
                hit = Physics2D.Linecast(posformove, new Vector2(posformove.x, (posformove.y += 8.0f)), 1 << LayerMask.NameToLayer("Ground"));

                if (hit && sceneLoopCount < 100)
                {
                    // Leaving the for loop with min still -1 reruns the search from j = 0 with the
                    // slightly lower speed.
                    trajectoryVector.y -= 0.01f * trajectoryVector.y;
                    break;
                }

                else
                {
                    // Looks two steps ahead from a base 3 units up; crossing Ground between the
                    // raised sample and that point ends the search at min = j + 1.
                    float newtVal = 0.05f * (j + 2);
                    Vector3 posformove1 = base.transform.position + new Vector3(0, 3.0f, 1f);
                    posformove1.x = posformove1.x + newtVal * trajectoryVector.x;
                    posformove1.y = posformove1.y + ((newtVal * trajectoryVector.y) + (Physics2D.gravity.y * gravity * 0.5f * newtVal * newtVal));

                    hit = Physics2D.Linecast(posformove, posformove1, 1 << LayerMask.NameToLayer("Ground"));
                    if (hit)
                    {
                        min = j + 1;
                        break;
                    }
                }
            }

            sceneLoopCount++;
            // After 101 passes without a landing, the full 200 steps are used and the drawing loop
            // below stops at the first point whose line from the player crosses Ground.
            if (sceneLoopCount > 100)
            {
                min = 200;
                break;
            }
        }

        // Draws min + 2 points at t = 0.05*(l - 0.5): with min = 20 that is 22 points from t =
        // -0.025 to 1.025, from a base 3 units up.
        int count = min + 1 + 1;
        List<Vector3> iterate = new List<Vector3>();
        for (int l = 0; l < count; l++)
        {

            float t = 0.05f * (l - 0.5f);
            Vector3 posformove = base.transform.position + new Vector3(0, 3.0f, 1f);
            posformove.x = posformove.x + t * trajectoryVector.x;
            posformove.y = posformove.y + ((t * trajectoryVector.y) + (Physics2D.gravity.y * gravity * 0.5f * t * t));
            iterate.Add(posformove);
            if (sceneLoopCount > 100)
            {
                bool hit = Physics2D.Linecast(base.transform.position, posformove, 1 << LayerMask.NameToLayer("Ground"));
                if (hit && iterate.Count > 1)
                {
                    break;
                }
            }
        }

        // The list always has at least two points, so both indexes are valid; the second-to-last
        // point seeds the end marker.
        finalPosition = iterate[iterate.Count - 1];
        trajectoryEndPosition = iterate[iterate.Count - 2];
        totalTrajectoryLenght = 0;

        if (line != null)
        {
            line.SetVertexCount(iterate.Count);

            // The texture is tiled once per point.
            lineMaterial.mainTextureScale = new Vector2(iterate.Count, 1f);

            for (int k = 0; k < iterate.Count; k++)
            {
                line.SetPosition(k, iterate[k]);
                if (k < iterate.Count - 1)
                {
                    totalTrajectoryLenght += Vector2.Distance(iterate[k], iterate[k + 1]);
                }
            }

            // Uses the same test as OnTouchEnd, so the red tail appears exactly when the combat
            // pause will be applied.
            if (LevelManager.Instance.playerController.IsPlayerInCombatMode)
            {
                float playerStartY = iterate[0].y;
                float playerJumpApexY = Mathf.Abs(playerStartY - iterate[iterate.Count - 1].y);
                if(playerJumpApexY <= 3f)
                {
                    playerJumpApexY = Mathf.Abs(playerStartY - iterate[iterate.Count / 2].y);
                }
                if (totalTrajectoryLenght > 30f && playerJumpApexY > pauseOffset)
                {
                    line.colorGradient = pauseGradient;
                } else
                {
                    line.endColor = Color.white;
                }
            }
        }
    }


    /// <summary>
    /// Cubic Bezier point for control points p0, p1, p2, p4: t = 0 gives p0, and t = 1 gives p4.
    /// </summary>
    Vector3 BeizerCurvePoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p4, float t)
    {
        float x, y, z;

        x = ((1 - t) * (1 - t) * (1 - t) * p0.x + 3 * (1 - t) * (1 - t) * t * p1.x + 3 * (1 - t) * t * t * p2.x + t * t * t * p4.x);
        y = ((1 - t) * (1 - t) * (1 - t) * p0.y + 3 * (1 - t) * (1 - t) * t * p1.y + 3 * (1 - t) * t * t * p2.y + t * t * t * p4.y);
        z = ((1 - t) * (1 - t) * (1 - t) * p0.z + 3 * (1 - t) * (1 - t) * t * p1.z + 3 * (1 - t) * t * t * p2.z + t * t * t * p4.z);

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Puts the marker at finalPosition's x and drops it up to 11 units from the second-to-last
    /// point's height onto Ground, 0.15 above the hit; with no hit it uses finalPosition's y.
    /// </summary>
    void setTrajectoryEndPoint()
    {
        if (trajectoryEndPoint != null)
        {
            trajectoryEndPosition.z += 0.1f;
            trajectoryEndPosition.x = finalPosition.x;

            RaycastHit2D hit = Physics2D.Raycast(trajectoryEndPosition, Vector2.down, 11f, 1 << LayerMask.NameToLayer("Ground"));
            if (hit.collider != null)
            {
                trajectoryEndPosition.y = hit.point.y;
                trajectoryEndPosition.y += 0.15f;
            }
            else
            {
                trajectoryEndPosition.y = finalPosition.y;
            }

            trajectoryEndPoint.transform.position = new Vector3(trajectoryEndPosition.x, trajectoryEndPosition.y, trajectoryEndPosition.z);
            if (!trajectoryEndPoint.activeSelf)
            {
                trajectoryEndPoint.SetActive(true);
            }
        }
    }

    #endregion



    #region REPLAY

    /// <summary>
    /// Pushes recorded PlayerData through the live methods. Began restores the mode, sensitivity
    /// and threshold and then snaps the player to the recorded position. Ended passes
    /// Input.mousePosition, which only reaches saveTrajectorySlots, and that records nothing while
    /// a replay is playing.
    /// </summary>
    public void OnReplayDragging(PlayerData data)
    {
        if (data.touchState == TouchState.Began)
        {
            OnTouchBegan(data.trajectoryTouchPosition);
            isTrajectoryOnPlayer = !data.isTrajectoryOnScreen;
            isTrajectoryOnScreen = data.isTrajectoryOnScreen;
            if (isTrajectoryOnScreen)
            {
                dashOffset = 50;
                trajectorySensitivity = trajectoryOnScreenSensitivity;
                playerTopYPos = data.trajectoryTouchPosition.y - dashOffset;
            }
            else
            {
                trajectorySensitivity = trajectoryOnPlayerSensitivity;
            }
            LevelManager.Instance.playerController.transform.position = data.playerPosition;
        }
        else if (data.touchState == TouchState.Touching)
        {
            if (!beganCalled)
            {
                // This changes the caller's data object, then runs Began and continues to
                // OnTouching in the same call.
                data.touchState = TouchState.Began;
                OnReplayDragging(data);
            }
            if(line == null)
            {
                SetTrajectory();
            }
            OnTouching(data.movementDirection, data.trajectoryTouchPosition);
        }
        else if (data.touchState == TouchState.Ended)
        {
            OnTouchEnd(Input.mousePosition);
            isTrajectoryOnPlayer = false;
            isTrajectoryOnScreen = false;
            trajectorySensitivity = trajectoryOnPlayerSensitivity;
        }
    }

    #endregion


    /// <summary>
    /// Records only during live play, from a Began up to the matching Ended; Touching or Ended
    /// events that arrive with no open Began are dropped.
    /// </summary>
    private void saveTrajectorySlots(Vector2 dragDirection, TouchState touchState, Vector2 touchPos, bool delay = false)
    {
        if (!GameManager.Instance.replayManager.playReplay)
        {
            if (touchState == TouchState.Began)
            {
                replayBeganCalled = true;
            }
            if (replayBeganCalled)
            {
                PlayerData data = new PlayerData();
                data.movementDirection = dragDirection;
                data.playerPosition = LevelManager.Instance.playerController.transform.position;
                data.actionType = PlayerData.ActionType.Trajectory;
                data.touchState = touchState;
                data.trajectoryTouchPosition = touchPos;
                data.isTrajectoryOnScreen = isTrajectoryOnScreen;
                GameManager.Instance.replayManager.saveSlots(data);

                if (touchState == TouchState.Ended)
                {
                    replayBeganCalled = false;
                }
            }
        }
    }
}
