/*
 * Turns Unity touch input into drag, move and tap gestures and broadcasts them through static
 * events. Update runs a tutorial countdown and, while IsEnabled, UpdateTouch feeds the touches of
 * one tracked finger (tapFingerID) into ProcessTouch as Began, Touching and Ended. ProcessTouch
 * keeps per-gesture state in fields across frames (start position and time, what was hit,
 * GestureState), so calls for a finger must arrive Began, then Touching, then Ended. A second
 * finger landing on the right half of the screen ends an active move. Direction reduces a vector
 * to a JoyStickDirection, which every OnMoving call carries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Has four straight and four diagonal values, but Direction in this file only produces None, Up,
/// Right, Down or Left.
/// </summary>
public enum JoyStickDirection
{
    None,
    Up,
    Right,
    Down,
    Left,

    UpRight,
    UpLeft,
    DownRight,
    DownLeft,
};

public class InputController : MonoBehaviour
{
    #region Actions
    /// <summary>
    /// Static, so listeners subscribe without a reference to the controller; every invocation below
    /// is null-checked first.
    /// </summary>
    public static event System.Action<Vector2, TouchState> OnDragging;
    public static event System.Action<Vector2, TouchState, Vector2, JoyStickDirection> OnMoving;
    public static event System.Action<Vector2, TouchState> OnLongTapping;
    public static event System.Action<Vector2, Vector2> OnSwipeRight, OnSwipeLeft, OnSwipeUp, OnSwipeDown;
    public static event System.Action<Vector2> OnSingleTap, OnDoubleTap;

    #endregion

    #region Consts
    /// <summary>
    /// Used three ways: the longest press that still counts as a tap, the window in which a second
    /// tap makes a double tap, and how long a still press must be held before it becomes a drag or
    /// a move.
    /// </summary>
    const float tapTime = 0.25f;
    #endregion

    #region Variables
    /// <summary>
    /// Both are in pixels and are set in Start from the screen height.
    /// </summary>
    float deadZone;
    float radius;

    #endregion

    #region Privates
    private bool isEnabled;
    /// <summary>
    /// isValidGesture is true from an accepted Began until the gesture ends; while it is false,
    /// Touching and Ended calls do nothing.
    /// </summary>
    private bool isValidGesture, isSwiped, tapping;

    private Vector2 touchStartPosition = Vector2.zero;
    private Vector2 previousTouchPosition = Vector2.zero;
    Vector2 dragDirection = Vector2.zero;
    Vector2 moveDirection = Vector2.zero;
    Vector2 tapDirection = Vector2.zero;

    private float scalingFactor;
    private float swipeDistance;
    private float touchStartTime, lastTapTime;

    private bool isTouchedOnPlayer, isTouchedOnEnemy, isTouchedOnLeftHalf;
    private bool movingEnd;
    /// <summary>
    /// -1 means no finger is tracked; otherwise it holds the fingerId of the first finger that
    /// began.
    /// </summary>
    private float tapFingerID = -1;
    #endregion

    #region Public Fields
    [HideInInspector]
    public bool userInteracted = false;
    public Joystick joyStickController;

    /// <summary>
    /// Seconds of qualifying gameplay before the tutorial prompt in Update fires.
    /// </summary>
    private float userInputTimer = 3f;

    #endregion


    #region Unity Callbacks
    private void Start()
    {
        // Sizes are relative to a 1536-pixel-high reference screen: at 768 high, scalingFactor is
        // 0.5, deadZone is max(2.5, 5) = 5 and radius is max(20, 20) = 20; at 3072 high, they are
        // 10 and 80.
        scalingFactor = Screen.height / 1536f;
        swipeDistance = Screen.width * 0.025f;
        deadZone = Mathf.Max(5 * scalingFactor, 5f);
        radius = Mathf.Max(40 * scalingFactor, 20);
        // Replaces any joystick assigned in the inspector with the one held by LevelManager.
        joyStickController = LevelManager.Instance.JoyStickController;
    }

    private void Update()
    {

        // Only counts down in gameplay camera state, at this tutorial stage, with RightJoyStick
        // done and LeftJoyStick not done. When the conditions fail the timer pauses rather than
        // resets. After about 3 seconds it calls EnableRightJoystick once, and setting
        // userInteracted stops the whole block.
        if (!userInteracted && LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.Gameplay &&
            GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI &&
            LevelManager.Instance.tutorialController.IsTutorialStepCompleted("RightJoyStick") &&
            !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("LeftJoyStick")
            )
        {
            if (userInputTimer > 0f)
            {
                userInputTimer -= Time.deltaTime;
            }
            else
            {
                userInputTimer = 0f;
                if( !userInteracted) {
                    LevelManager.Instance.tutorialController.EnableRightJoystick();
                    userInteracted = true;
                }
            }
        }
        

        if (IsEnabled)
        {
            UpdateTouch();
        }
    }

    void UpdateTouch()
    {
        // Only the tracked finger drives ProcessTouch; other fingers matter only when they begin.
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    // The first finger to begin while none is tracked becomes the gesture finger
                    // until it lifts.
                    if (tapFingerID == -1)
                    {
                        tapFingerID = touch.fingerId;
                    }
                    if (touch.fingerId == tapFingerID)
                    {
                        ProcessTouch(TouchState.Began, touch.position);
                    }
                   else if(tapFingerID != touch.fingerId){
                       if (OnMoving != null)
                       {
                           Debug.Log("***** OnMoving "+touch.fingerId);
                           if (touch.position.x > Screen.width/2)
                           {
                               Debug.Log("***** Call Move End ");
                               movingEnd = true;
                               OnMoving(moveDirection, TouchState.Ended, Vector2.zero, Direction(moveDirection));
                               if (GestureState == GestureState.Moving)
                               {
                                   isValidGesture = false;
                                   GestureState = GestureState.None;
                               }
                           }
                           
                       }
                   }
                    Debug.Log("***** tapFingerID Began" + tapFingerID);
                } //if touch is began
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    if (touch.fingerId == tapFingerID)
                    {
                        ProcessTouch(TouchState.Touching, touch.position);
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    Debug.Log("***** touch Ended "+touch.fingerId);
                    if (touch.fingerId == tapFingerID)
                    {
                        
                        ProcessTouch(TouchState.Ended, touch.position);
                        // Frees the slot so the next Began claims a finger. isValidGesture is
                        // cleared here too because ProcessTouch may have returned early.
                        tapFingerID = -1;
                        isValidGesture = false;
                    }
                }
            }
        }
    }

    #endregion

    #region Actions Handlers
    /// <summary>
    /// Acts as a small state machine over GestureState. Began records the start, Touching either
    /// picks a gesture (drag, move, or nothing for an enemy hit) or updates the chosen one, and
    /// Ended closes it or resolves a tap.
    /// </summary>
    private void ProcessTouch(TouchState touchState, Vector2 touchPosition)
    {
        if (touchState == TouchState.Began)
        {
            movingEnd = false;
            // A Began while a gesture is still valid is ignored, so it does not reset the start
            // position or time.
            if(!isValidGesture) {
                isValidGesture = true;
                // Touches over UI or a SpriteButton collider are rejected, and isValidGesture
                // stays false for the whole touch.
                if(Utility.IsUIObject() || IsTouchedOverSpriteButton(touchPosition)) {
                    GestureState = GestureState.None;
                    isValidGesture = false;
                    return;
                }

                touchStartPosition =previousTouchPosition = touchPosition;
                GestureState = GestureState.None;
                touchStartTime = Time.time;

                isSwiped = false;
                isTouchedOnPlayer = IsTouchedOverLayer(touchPosition, "HeroTouch");
                isTouchedOnEnemy = IsTouchedOverLayer(touchPosition, "EnemyTouch");

                isTouchedOnLeftHalf = touchPosition.x <= Screen.width * 0.5f;
            }
        }
        else if (touchState == TouchState.Touching)
        {
            
            if (isValidGesture)
            {
                // This is movement since the previous Touching call, so any nonzero delta in the
                // undecided state picks a gesture at once.
                Vector2 touchDelta = touchPosition - previousTouchPosition;
                previousTouchPosition = touchPosition;

                if (GestureState == GestureState.Dragging)
                {
                    // Divided into reference-resolution units: a 100-pixel drag on a 768-high
                    // screen (factor 0.5) reports 200.
                    dragDirection = (touchPosition - touchStartPosition) / scalingFactor;
                    if (OnDragging != null)
                    {
                        OnDragging(dragDirection, TouchState.Touching);
                    }
                }
                else if (GestureState == GestureState.Moving)
                {
                    // Clamped to radius, then normalized when outside the dead zone. With radius
                    // 20 and deadZone 5, an offset of (30, 40) clamps to (12, 16), has magnitude
                    // 20 and becomes (0.6, 0.8); an offset of (3, 0) becomes zero.
                    moveDirection = touchPosition - touchStartPosition;
                    moveDirection = Vector2.ClampMagnitude(moveDirection, radius);
                    if (moveDirection.magnitude > deadZone)
                    {
                        moveDirection.Normalize();
                    }
                    else
                    {
                        moveDirection = Vector2.zero;
                    }
                    // While the finger is on the left half it streams Touching. Once it crosses to
                    // the right half it fires Ended once (movingEnd guards this) and invalidates
                    // the gesture.
                    if (OnMoving != null && touchPosition.x < Screen.width/2)
                    {
                        OnMoving(moveDirection, TouchState.Touching, touchDelta, Direction(moveDirection));
                    }else if (OnMoving != null && !movingEnd)
                    {
                        movingEnd = true;
                        OnMoving(moveDirection, TouchState.Ended, touchDelta, Direction(moveDirection));
                        isValidGesture = false;
                    }
                }
                else if (GestureState == GestureState.LongTapping)
                {
                    tapDirection = touchPosition - touchStartPosition;
                    tapDirection = Vector2.ClampMagnitude(tapDirection, radius);
                    if (tapDirection.magnitude > deadZone)
                    {
                        tapDirection.Normalize();
                    }
                    else
                    {
                        tapDirection = Vector2.zero;
                    }
                    if (OnLongTapping != null)
                    {
                        OnLongTapping(tapDirection, TouchState.Touching);
                    }
                }
                else if (touchDelta.magnitude > 0)
                {
                    if (isTouchedOnPlayer)
                    {
                        GestureState = GestureState.Dragging;
                        dragDirection = Vector2.zero;
                        if (OnDragging != null)
                        {
                            OnDragging(dragDirection, TouchState.Began);
                        }
                    }
                    else if (isTouchedOnEnemy)
                    {
                    }
                    else
                    {
                        if (!isSwiped)
                        {
                            GestureState = GestureState.Moving;
                            moveDirection = Vector2.zero;
                            if (OnMoving != null && touchPosition.x < Screen.width/2)
                            {
                                OnMoving(touchStartPosition, TouchState.Began, touchDelta, Direction(moveDirection));
                            }else if (OnMoving != null && !movingEnd)
                            {
                                movingEnd = true;
                                OnMoving(moveDirection, TouchState.Ended, touchDelta, Direction(moveDirection));
                                isValidGesture = false;
                            }
                        }
                    }
                }
                else if (!isSwiped)
                {
                    // A still press held at least tapTime makes the same choice as movement; on
                    // empty ground this starts a move with a zero direction.
                    float touchDuration = Time.time - touchStartTime;
                    if (touchDuration >= tapTime)
                    {
                        
                        if (isTouchedOnPlayer)
                        {
                            GestureState = GestureState.Dragging;
                            dragDirection = Vector2.zero;
                            if (OnDragging != null)
                            {
                                OnDragging(dragDirection, TouchState.Began);
                            }
                        }
                        else if (isTouchedOnEnemy)
                        {
                        }
                        else
                        {
                            GestureState = GestureState.Moving;
                            moveDirection = Vector2.zero;
                            Debug.Log(" touchPosition.x Tapping"+touchPosition.x);
                            if (OnMoving != null && touchPosition.x < Screen.width/2)
                            {
                                OnMoving(touchStartPosition, TouchState.Began, touchDelta, Direction(moveDirection));
                            }else if (OnMoving != null && !movingEnd)
                            {
                                movingEnd = true;
                                OnMoving(moveDirection, TouchState.Ended, touchDelta, Direction(moveDirection));
                                isValidGesture = false;
                            }
                        }
                    }
                

                }
            }
        }
        else if (touchState == TouchState.Ended)
        {
            if (isValidGesture)
            {
                isValidGesture = false;

                if (GestureState == GestureState.Dragging)
                {
                    if (OnDragging != null)
                    {
                        Debug.Log("***** OnDragging TouchState.Ended from Input");
                        OnDragging(dragDirection, TouchState.Ended);
                    }
                }
                else if (GestureState == GestureState.Moving)
                {  Debug.Log(" touchPosition.x Ended"+touchPosition.x);
                    // Fires only for a lift on the left half; a finger that crossed right already
                    // got its Ended during Touching.
                    if (OnMoving != null&& touchPosition.x < Screen.width/2)
                    {
                        OnMoving(moveDirection, TouchState.Ended, Vector2.zero, Direction(moveDirection));
                        movingEnd = true;
                    }
                }
                else if (GestureState == GestureState.LongTapping)
                {
                    if (OnLongTapping != null)
                    {
                        OnLongTapping(tapDirection, TouchState.Ended);
                    }
                }
                else if (isEnabled && !isSwiped)
                {
                    float touchDuration = Time.time - touchStartTime;
                    if (touchDuration <= tapTime)
                    {
                        if (isTouchedOnEnemy)
                        {
                            if (OnSingleTap != null)
                            {
                                OnSingleTap(touchPosition);
                            }
                        }
                        else
                        {
                            if (!tapping)
                            {
                                tapping = true;
                                StartCoroutine(CheckForSingleTap());
                            }
                            if (Time.time - lastTapTime < tapTime && tapping)
                            {
                                tapping = false;
                                if (OnDoubleTap != null)
                                {
                                    OnDoubleTap(touchPosition);
                                }
                            }

                            lastTapTime = Time.time;
                        }
                    }
                }
                // Every valid gesture returns to None on Ended, ready for the next Began.
                GestureState = GestureState.None;
            }
        }
    }

    /// <summary>
    /// Waits tapTime, then reports a single tap at the latest touch's start position, unless a
    /// double tap cleared tapping first.
    /// </summary>
    IEnumerator CheckForSingleTap()
    {
        yield return new WaitForSeconds(tapTime);
        if (tapping)
        {
            tapping = false;
            if (OnSingleTap != null)
            {
                OnSingleTap(touchStartPosition);
            }
        }
    }
    #endregion

    #region Utilities
    bool IsTouchedOverSpriteButton(Vector2 touchPosition)
    {
        // Casts a ray from the main camera through the screen point and tests 2D colliders on the
        // SpriteButton layer only.
        Ray ray = Camera.main.ScreenPointToRay(touchPosition);
        LayerMask layerMask = 1 << LayerMask.NameToLayer("SpriteButton");

        RaycastHit2D hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity, layerMask);
        if (hit && hit.collider != null)
        {
            return true;
            
        }

        return false;
    }
    bool IsTouchedOverLayer(Vector2 touchPosition, string layer)
    {
        // Same test as above, for the named layer; it decides whether a Began landed on the hero
        // or an enemy.
        Ray ray = Camera.main.ScreenPointToRay(touchPosition);
        LayerMask playerLayerMask = 1 << LayerMask.NameToLayer(layer);

        RaycastHit2D hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity, playerLayerMask);

        if (hit && hit.collider != null)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// The gesture chosen for the current touch; it is None until ProcessTouch picks one.
    /// </summary>
    GestureState GestureState
    {
        get;
        set;
    }
    #endregion

  
    

    #region Getters/Setters
    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            // Disabling sends a synthetic Ended at (0, 0) so drag, move or long-tap listeners get
            // their end event; x = 0 is on the left half, so a move Ended fires. Update then stops
            // polling touches.
            isEnabled = value;
            if (isEnabled == false)
            {
                ProcessTouch(TouchState.Ended, Vector2.zero);
            }
        }
    }

    #endregion

    /// <summary>
    /// Normalizes the vector and keeps only the dominant axis, with ties going vertical: (3, -1)
    /// gives Right, (1, 1) gives Up and zero gives None.
    /// </summary>
    public JoyStickDirection Direction(Vector2 currentSwipe)
    {
        JoyStickDirection swipeType = JoyStickDirection.None;
        currentSwipe.Normalize();
        Vector2 swipeDirection = currentSwipe;
        Vector2 curDir = Vector2.zero;
        if (swipeDirection.magnitude>0)
        {
            if (Mathf.Abs(swipeDirection.x) > Mathf.Abs(swipeDirection.y))
            {
                curDir = Vector2.right * Mathf.Sign(swipeDirection.x);

            }
            else
            {
                curDir = Vector2.up * Mathf.Sign(swipeDirection.y);
            }
        }

        if (curDir.x != 0)
        {
            if (curDir.x > 0)
            {
                swipeType = JoyStickDirection.Right;
            }
            else
            {
                swipeType = JoyStickDirection.Left;
            }
        }
        if (curDir.y != 0)
        {
            if (curDir.y > 0)
            {
                    swipeType = JoyStickDirection.Up;
            }
            else
            {
                swipeType = JoyStickDirection.Down;
            }
        }
        return swipeType;
    }

    public JoyStickDirection GetJoyStickCurrentDirection()
    {
        // Reports None while an assigned joystick is hidden. Otherwise it uses the last
        // moveDirection, which keeps its value after a move ends.
        if(joyStickController && !joyStickController.IsVisible)
        {
            return JoyStickDirection.None;
        }

        return Direction(moveDirection);
    }
}
