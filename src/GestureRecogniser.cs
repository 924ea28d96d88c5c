/*
 * Turns single-finger touches on the main camera into picking, dragging and tapping of rooms,
 * props, walls and elevator stops in the base view. Update follows one finger id and sends its
 * Began, Moved/Stationary and Ended phases to StartTouch, UpdateTouch and EndTouch, which pass the
 * touch-down position, the object under the finger and the active CustomDragHandler to each other
 * through fields. With spectate set, touches only pick an object and focus the camera on it.
 * Otherwise they drive the drag callbacks, and short unmoved taps switch layout mode, finish
 * elevator stops or show arrows. GetSpriteAtPosition finds what lies under a screen point,
 * filtered by RoomsCheck or PropsCheck, which apply overlap, purchase, selection, elevator and
 * tutorial-step rules.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Belongs on the same object as a Camera and a CameraFollowAndZoom, because Awake and Start fetch
/// both with GetComponent and every raycast goes through that camera.
/// </summary>
public class GestureRecogniser : MonoBehaviour
{
    /// <summary>
    /// Holds only the most recently started MoveCameraToChamber routine, so that a double tap in
    /// EndTouch can stop it before it moves the camera.
    /// </summary>
    Coroutine _coroutine;
    [HideInInspector]
    public RoomLayoutHandler room_layout_handler;

    [HideInInspector]
    public GUIHandler _guiHandlerScriptRef;
    /// <summary>
    /// The drag handler picked at touch-down (or replaced at touch-up in spectate mode). It gets
    /// OnDrag during the touch and is cleared when the touch ends.
    /// </summary>
    CustomDragHandler item;
    CameraFollowAndZoom camera_follow_and_zoom;

    /// <summary>
    /// The objects under the finger at touch-down and touch-up. A tap is only acted on when the two
    /// are the same, and both being null counts as a tap on empty space.
    /// </summary>
    GameObject mouseDownGameObj, mouseUpGameObj;
    Camera mainCam;

    /// <summary>
    /// True means view-only: touches select objects and move the camera but never start a drag.
    /// False enables layout editing.
    /// </summary>
    public bool spectate = true;

    // Mouse tracking de all other related variables
    Vector3 startPos;
    Vector3 endPos;
    int fingerId;
    /// <summary>
    /// Counts short taps for double-tap detection. It is reset in StartTouch once more than
    /// TAP_TIME has passed since doubleTapStartTime.
    /// </summary>
    int tapCount;
    /// <summary>
    /// Holds the bit mask returned by LayerMask.GetMask, and SpriteAtPosition passes it as a layer
    /// mask.
    /// </summary>
    int spriteLayerIndex;
    float touchStartTime;
    /// <summary>
    /// touchStartTime times one press for SingleClickCheck, while doubleTapStartTime marks the
    /// first tap of a possible pair for DoubleClickCheck. Both are set only on the edit path of
    /// StartTouch.
    /// </summary>
    float doubleTapStartTime;
    bool touchIsActive;
    string stringRoomBase = "RoomBase";
    string wall3dCollider = "Wall3DCollider";
    /// <summary>
    /// Refreshed at each touch start. UpdateTouch and EndTouch also read it, so a touch that began
    /// before the PvP tutorial was done is ignored until it ends.
    /// </summary>
    bool isPVPtutorialCompleted = true;
    /// <summary>
    /// False between StartTouch and EndTouch. Update skips a frame for UI under the pointer only
    /// while this is true, so a touch already in progress keeps being tracked over UI.
    /// </summary>
    bool isMouseUp = true;
    /// <summary>
    /// Set in Start when BaseBuilderLoader.Instance exists. It gates showing arrows after an
    /// empty-space tap in EndTouch.
    /// </summary>
    bool isBaseBuilder = false;
    BaseBuilderTutorialController base_builder_tutorial_controller;
    /// <summary>
    /// Tutorial step names passed to CheckCurrentTutorialStep by TutorialExceptionRoom and
    /// TutorialExceptionProps. The touch handlers compare step locations with string literals
    /// instead.
    /// </summary>
    private string step_agent_aware_3 = "Agent-Aware-3", step_security_room = "Security-Room", store_room_confirm = "StoreRoom-Confirm", store_staircase_open = ("StoreStairCase-Open"), step_agent_aware_1 = "Agent-Aware-1";
    MainMenuHandler mainMenuHandler;
    BaseBuilderUIHandler baseBuilderUIHandler;
    /// <summary>
    /// Caches components on this object before any Start runs. GetSpriteAtPosition depends on
    /// spriteLayerIndex being set.
    /// </summary>
    private void Awake()
    {
        camera_follow_and_zoom = GetComponent<CameraFollowAndZoom>();
        spriteLayerIndex = LayerMask.GetMask("SpriteButton");
    }
    /// <summary>
    /// Resolves scene references by name and through MainCanvas.MainCanvasInstance. It needs an
    /// object named MissionBase with a RoomLayoutHandler and a loaded base-builder UI, or the later
    /// touch handling has nothing to call.
    /// </summary>
    private void Start()
    {
        room_layout_handler = GameObject.Find("MissionBase").GetComponent<RoomLayoutHandler>();
        mainCam = GetComponent<Camera>();
        if (BaseBuilderLoader.Instance != null)
        {
            isBaseBuilder = true;
        }
        base_builder_tutorial_controller = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController;
        mainMenuHandler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
        baseBuilderUIHandler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler;
    }
   
    /// <summary>
    /// Handles touch-down. It returns false, leaving fingerId unset so Update keeps waiting for a
    /// new touch, when the PvP tutorial is unfinished, the touch is over UI, or a tutorial step
    /// rejects what was touched.
    /// </summary>
    bool StartTouch(Vector3 position, int fingerId)
    {
        isMouseUp = false;
        isPVPtutorialCompleted = mainMenuHandler.IsPvpTutorialCompleted();

        if (!isPVPtutorialCompleted)
        {
            return false;
        }

        if (Utility.IsUIObject() == true)
        {
            return false;
        }
        // store startPos
        startPos = position;
        GameObject _objectHit_chk, _objectHit_rooms;
        // Spectate mode checks props first and then rooms, and only records the hit object and its
        // handler. OnBeginDrag is not called, so nothing moves.
        if (spectate == true)
        {
            _objectHit_chk = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, LayoutEditMode.RoomProps);
            if (_objectHit_chk != null && _objectHit_chk.GetComponent<CustomDragHandler>() != null)
            {
                mouseDownGameObj = _objectHit_chk;
                item = _objectHit_chk.GetComponent<CustomDragHandler>();
                // In the Agent-Aware-1 and gaurdUpgrade2 steps, only a prop whose category code is
                // oc9 may start a touch. The gaurdUpgrade3 step below blocks every touch.
                if (base_builder_tutorial_controller.isTutorialShowing == true) {
                    if (base_builder_tutorial_controller.currentTutorialStep.location.Equals("Agent-Aware-1") || base_builder_tutorial_controller.currentTutorialStep.location.Equals("gaurdUpgrade2"))
                    {
                        if ((item.gridItem.gridItemModel).categoryCode != "oc9")
                            return false;
                    }
                }
                if (base_builder_tutorial_controller.isTutorialShowing == true && base_builder_tutorial_controller.currentTutorialStep.location.Equals("gaurdUpgrade3"))
                {
                    return false;
                }
            }
            else
            {

                // Touches that miss every prop are refused in the same tutorial steps, so empty
                // space and rooms cannot be selected there.
                if (base_builder_tutorial_controller.isTutorialShowing == true) {
                    if (base_builder_tutorial_controller.currentTutorialStep.location.Equals("Agent-Aware-1") || base_builder_tutorial_controller.currentTutorialStep.location.Equals("gaurdUpgrade2"))
                    {
                        return false;
                    }
                }
                if (base_builder_tutorial_controller.isTutorialShowing == true && base_builder_tutorial_controller.currentTutorialStep.location.Equals("gaurdUpgrade3"))
                {
                    return false;
                }
                _objectHit_rooms = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, LayoutEditMode.Rooms);
                if (_objectHit_rooms != null)
                {
                    if (_objectHit_rooms.GetComponent<CustomDragHandler>() != null)
                    {
                        mouseDownGameObj = _objectHit_rooms;
                        item = _objectHit_rooms.GetComponent<CustomDragHandler>();
                    }
                }
            }
            this.fingerId = fingerId;
            return true;
        }
        // The edit path picks with the current layout mode, so in Rooms mode only rooms are found
        // and in any other mode only props are found.
        LayoutEditMode _layOutMode = room_layout_handler.layOutMode;
        GameObject _objectHit = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, _layOutMode);
        touchStartTime = Time.time;

        // Tap timing: suppose TAP_TIME is T. A first tap down at 0 and up at 0.1 leaves tapCount
        // at 1 with doubleTapStartTime at 0. A second press at 0.2 keeps the count if 0.2 is not
        // above T, and the second release then makes tapCount 2.
        if (tapCount >= 1)
        {
            float _deltaTime = Time.time - doubleTapStartTime;
            if (_deltaTime > GameConstants.TAP_TIME)
            {
                tapCount = 0;
            }
        }
        if (tapCount == 0)
        {
            doubleTapStartTime = Time.time;
        }

        // Only a hit carrying a CustomDragHandler starts a drag. The position goes to OnBeginDrag
        // so later OnDrag calls continue from it.
        if (_objectHit != null && _objectHit.GetComponent<CustomDragHandler>() != null)
        {
            mouseDownGameObj = _objectHit;
            item = _objectHit.GetComponent<CustomDragHandler>();
            item.OnBeginDrag(position);
        }
        else
        {
            // check if wall is hit.
            if (_layOutMode == LayoutEditMode.RoomProps)
            {
                // With no prop under the finger in RoomProps mode, a wall or a room is remembered
                // as mouseDownGameObj without starting a drag, so EndTouch can recognise a tap on
                // the same wall or room.
                GameObject _wall_hit = CheckForWall(position);
                if (_wall_hit != null)
                {
                    mouseDownGameObj = _wall_hit;
                }
                else
                {
                    _objectHit = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, LayoutEditMode.Rooms);
                    if (_objectHit != null)
                    {
                        if (_objectHit.GetComponent<CustomDragHandler>() != null)
                        {
                            mouseDownGameObj = _objectHit;
                        }
                    }
                }
            }
        }
        this.fingerId = fingerId;
        return true;
    }
    /// <summary>
    /// Called every frame the tracked finger is Moved or Stationary.
    /// </summary>
    void UpdateTouch(Vector3 position)
    {
        if (!isPVPtutorialCompleted)
        {
            return;
        }
        if (spectate == true)
        {
           
            // In spectate mode, moving more than 5 screen units from the start position hides the
            // upgrade panel, treating the touch as a pan instead of a tap.
            if ((position - startPos).magnitude > 5)
                room_layout_handler.base_builder_UI_handler.UpgradePanelControl(false);
            return;
        }

        // A zero vector is never forwarded as a drag position.
        if (position != Vector3.zero && item != null)
        {
            item.OnDrag(position);
        }
    }
    /// <summary>
    /// Handles touch release. In spectate mode it may focus the camera on the tapped object. In
    /// edit mode it ends any drag and then acts on single or double taps according to what lies
    /// under the release point.
    /// </summary>
    void EndTouch(Vector3 position)
    {
        isMouseUp = true;
        if (!isPVPtutorialCompleted)
        {
            return;
        }
        // A release over UI is ignored only when nothing is being dragged, so a drag dropped onto
        // UI still reaches OnEndDrag below.
        if (Utility.IsUIObject() && item == null)
        {
            return;
        }
        // store endPos
        endPos = position;

        bool isWallHit = false;
        // SingleClickCheck runs first because it increments tapCount, which DoubleClickCheck then
        // reads. A double tap clears the single-tap flag so the two outcomes never both apply.
        bool _taped_once = SingleClickCheck();
        bool _taped_twice = DoubleClickCheck();
        if (_taped_twice == true)
        {
            _taped_once = false;
        }

        LayoutEditMode _layOutMode = room_layout_handler.layOutMode;

        if (spectate == true)
        {
			// While a tutorial is showing, only a touch on the item named Agent1 during
			// Agent-Aware-1 or gaurdUpgrade2 goes further. Other releases return without clearing
			// the stored objects.
			if (base_builder_tutorial_controller.isTutorialShowing == true)
            {
                if (base_builder_tutorial_controller.currentTutorialStep.location.Equals("Agent-Aware-1") && item.name == "Agent1" || base_builder_tutorial_controller.currentTutorialStep.location.Equals("gaurdUpgrade2") && item.name == "Agent1")
                {
                    
                }
                else
                    return;
            }
            // The object under the release point is found again, props before rooms, so it can be
            // compared with the touch-down object.
            GameObject _objectHit_chk_1 = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, LayoutEditMode.RoomProps);
            if (_objectHit_chk_1 != null && _objectHit_chk_1.GetComponent<CustomDragHandler>() != null)
            {
                mouseUpGameObj = _objectHit_chk_1;
                item = _objectHit_chk_1.GetComponent<CustomDragHandler>();
            }
            else
            {
                GameObject _objectHit_rooms_1 = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, LayoutEditMode.Rooms);
                if (_objectHit_rooms_1 != null)
                {
                    if (_objectHit_rooms_1.GetComponent<CustomDragHandler>() != null)
                    {
                        mouseUpGameObj = _objectHit_rooms_1;
                        item = _objectHit_rooms_1.GetComponent<CustomDragHandler>();
                    }
                }
            }
            
            // The camera focuses only when the press and release landed on the same object.
            // Outside the Agent1 tutorial case, the finger must also have moved less than 5 screen
            // units.
            if (item!=null && mouseDownGameObj == mouseUpGameObj)
            {
                if (base_builder_tutorial_controller.currentTutorialStep.location.Equals("Agent-Aware-1") && item.name == "Agent1" || base_builder_tutorial_controller.currentTutorialStep.location.Equals("gaurdUpgrade2") && item.name == "Agent1")
                {
                    item.SetCameraZoomPos();
                    item.SendCameraToThisPos(false);
                }else {
                    Vector3 deltapos = endPos - startPos;
                    if (deltapos.magnitude < 5)
                    {
                        item.SetCameraZoomPos();
                        item.SendCameraToThisPos(false);
                    }
                }

                
            }
            // Finishing the Agent1 focus step sets the tutorial camera to roaming and closes the
            // tutorial view.
            if (base_builder_tutorial_controller.currentTutorialStep.location.Equals("Agent-Aware-1") && item.name == "Agent1" || base_builder_tutorial_controller.currentTutorialStep.location.Equals("gaurdUpgrade2") && item.name == "Agent1")
            {
                base_builder_tutorial_controller.cameraZoomFollow.isRoaming = true;
                base_builder_tutorial_controller.DismissTutorialViewExternally();
            }
            mouseDownGameObj = mouseUpGameObj = null;
            item = null;
            return;
        }
        // The drag is ended before any tap handling, and item is cleared so the next touch starts
        // fresh.
        if (item != null)
        {
            item.OnEndDrag(position, false);
        }
        item = null;
        if (_layOutMode == LayoutEditMode.RoomProps)
        {
			GameObject _objectHit = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, LayoutEditMode.RoomProps);
            if (_objectHit != null)
            {
                mouseUpGameObj = _objectHit;
            }
            else
            {
                //check if wall is hit.
                GameObject _wall_hit = CheckForWall(position);
                // A wall counts only when the release hits the same wall collider that was under
                // the finger at touch-down.
                if (_wall_hit != null && _wall_hit == mouseDownGameObj)
                {
                    isWallHit = true;
                    mouseUpGameObj = _wall_hit;
                    Transform _parent = _wall_hit.transform.parent;
                }
                else
                {
                    _objectHit = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, LayoutEditMode.Rooms);
                    if (_objectHit != null && _objectHit.GetComponent<CustomDragHandler>() != null)
                    {
                        mouseUpGameObj = _objectHit;
                        // A room tap needs the same room at press and release, under 5 screen
                        // units of travel, and no multi-touch gesture in progress.
                        if (mouseDownGameObj == mouseUpGameObj)
                        {
                            Vector3 _deltapos = endPos - startPos;
                            if (_deltapos.magnitude < 5 && !camera_follow_and_zoom.isMultiTouchEnabled())
                            {
                                CustomDragHandler _sDrag = _objectHit.GetComponent<CustomDragHandler>();
                                bool _elevator_Construction_Status = room_layout_handler.elevatorAndStairController.IsElevatorUnderConstruction();
                                // Here another object is being edited or an elevator is under
                                // construction. The tap is acted on only if nothing is being
                                // edited or the edited object is already purchased.
                                if (room_layout_handler.lastEditedObject != null || _elevator_Construction_Status)
                                {
                                    if (room_layout_handler.lastEditedObject == null || room_layout_handler.lastEditedObject.gridItem.gridItemModel.isPurchased)
                                    {
                                        // For a room still being added, a single tap schedules a
                                        // camera move after a short delay. A second tap within the
                                        // double-tap window stops that pending move instead.
                                        if (_sDrag.ADDING_PROCEDURE)
                                        {
                                            //Moving room directly while creating one.
                                            room_layout_handler.selectedRoomBase = _sDrag.partitionHandler.propLayoutHandler;
                                            if (!_taped_twice)
                                            {
                                                _coroutine = StartCoroutine(MoveCameraToChamber(_sDrag));
                                            }
                                            else
                                            {
                                                if (_coroutine != null)
                                                    StopCoroutine(_coroutine);
                                            }
                                        }
                                        else if (!GameConstants.DOUBLE_TAP && !_elevator_Construction_Status)
                                        {
                                            // only call if double tap is disabled
                                            camera_follow_and_zoom.ChangeLayoutMode(LayoutEditMode.Rooms, false);
                                            _objectHit.GetComponent<CustomDragHandler>().OnEndDrag(position, false);
                                            mouseDownGameObj = mouseUpGameObj = null;
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    // With nothing being edited and no elevator under
                                    // construction, a tap switches to Rooms mode and ends the drag
                                    // on the room with true instead of false, then returns so the
                                    // steps below are skipped.
                                    if (!GameConstants.DOUBLE_TAP)
                                    {
                                        // only call if double tap is disabled
                                        camera_follow_and_zoom.ChangeLayoutMode(LayoutEditMode.Rooms, false);
                                        _objectHit.GetComponent<CustomDragHandler>().OnEndDrag(position, true);
                                        mouseDownGameObj = mouseUpGameObj = null;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //Moving Lift through arrows and storing values in Lift class.
                        EditableElevator _lift_Inst = room_layout_handler.elevatorAndStairController.underConstruction_Lift;
                        bool _valid_Position = (room_layout_handler.baseBuilder_optionController.overlapping == false) && (camera_follow_and_zoom.elevator_stop_valid_pos);
                        bool _object_IsPurchased = true;

                        if (room_layout_handler.lastEditedObject != null)
                        {
                            _object_IsPurchased = room_layout_handler.lastEditedObject.gridItem.gridItemModel.isPurchased;
                        }
                        // Completion needs a single tap and an elevator under construction with at
                        // least two stops. It also needs a placement that is not overlapping, a
                        // valid stop position, and a last edited object that is purchased or
                        // absent.
                        bool check_elevator_stop_ui = (_taped_once == true && _lift_Inst != null && _lift_Inst.stopsList_Lift.Count >= 2);
                        if (check_elevator_stop_ui)
                        {
                            if (_valid_Position)
                            {
                                if (_object_IsPurchased)
                                {
                                    room_layout_handler.elevatorAndStairController.LiftComplete();
                                    room_layout_handler.SetArrowVisibility(false);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Looks again in the current layout mode. Only a tap on empty space in the base builder
        // goes on to the arrow check.
        GameObject _objectHit_ = GetSpriteAtPosition(position, ObjectType.RoomsAndProps, _layOutMode);
        if (isBaseBuilder == true && _objectHit_ == null)
        {
            // check for elevators
            if (mouseDownGameObj == mouseUpGameObj)
            {
                var _deltapos = endPos - startPos;
                if (_deltapos.magnitude < 5
                    && !room_layout_handler.elevatorAndStairController.IsElevatorUnderConstruction()
                    && !camera_follow_and_zoom.isObjectMissPlaced
                    && !isWallHit
                )
                {
                    room_layout_handler.SetArrowVisibility(true);
                    
                }
            }
        }
        mouseDownGameObj = mouseUpGameObj = null;
    }

    /// <summary>
    /// The 0.25 second wait gives a double tap time to stop this routine before the camera moves.
    /// After the move it waits until the camera reports roaming, then clears selectedRoomBase,
    /// which EndTouch had set.
    /// </summary>
    IEnumerator MoveCameraToChamber(CustomDragHandler sDrag)
    {
        yield return new WaitForSeconds(0.25f);
        sDrag.MoveCameraToThisRoom(false);
        yield return new WaitUntil(() => camera_follow_and_zoom.isRoaming);
        room_layout_handler.selectedRoomBase = null;
    }

    /// <summary>
    /// True when the press lasted no longer than TAP_TIME. Each such tap adds one to tapCount.
    /// </summary>
    bool SingleClickCheck()
    {
        float _deltaTime = Time.time - touchStartTime;
        if (_deltaTime <= GameConstants.TAP_TIME)
        {
            tapCount++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when at least two quick taps have been counted and the first of them began no more than
    /// TAP_TIME ago. It must run after SingleClickCheck has counted the current tap.
    /// </summary>
    bool DoubleClickCheck()
    {
        float _deltaTime = Time.time - doubleTapStartTime;
        if (_deltaTime <= GameConstants.TAP_TIME)
        {
            if (tapCount >= 2)
            {
                return true;
            }
        }
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        // Skips input while the camera is roaming, when UI is under the pointer with no touch
        // held, or while a tutorial forbids moving objects.
        if (camera_follow_and_zoom.isRoaming || ((Utility.IsUIObject() == true) && isMouseUp))
        {
            return;
        }
        if (MainCanvas.MainCanvasInstance != null)
            if (baseBuilderUIHandler.tutorialController.isTutorialShowing && !baseBuilderUIHandler.tutorialController.allowObjectMove)
            {
                return;
            }
        // check our touch has been started
        if (fingerId == -1)
        {
            if (Input.touchCount == 1)
            {
                Touch t = Input.GetTouch(0);
                if (t.phase == TouchPhase.Began)
                {
                    StartTouch(t.position, t.fingerId);
                }
            }
        }
        else
        {
            // Once a finger is tracked, only that id is followed, even if other fingers join. An
            // Ended phase does not set touchIsActive, so tracking stops after EndTouch, and it
            // also stops when the finger disappears or is cancelled.
            touchIsActive = false;
            foreach (Touch t in Input.touches)
            {
                if (t.fingerId == fingerId)
                {
                    if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
                    {
                        UpdateTouch(t.position);
                        touchIsActive = true;
                    }

                    if (t.phase == TouchPhase.Ended)
                    {
                        EndTouch(t.position);
                    }

                    break;
                }
            }
            if (!touchIsActive)
            {
                fingerId = -1;
            }
        }
    }

    /// <summary>
    /// Returns the room or prop under a screen point, or null when UI or a SpriteButton-layer
    /// collider is there first. Only ObjectType.RoomsAndProps is handled; any other type gives
    /// null.
    /// </summary>
    public GameObject GetSpriteAtPosition(Vector2 position, ObjectType type, LayoutEditMode layOutMode)
    {
        if (Utility.IsUIObject() == true)
        {
            return null;
        }
        if (SpriteAtPosition(position) != null)
        {
            return null;
        }
        Ray cast = mainCam.ScreenPointToRay(position);
        RaycastHit2D[] hit = Physics2D.GetRayIntersectionAll(cast);
        GameObject hit_object = null;

        if (type == ObjectType.RoomsAndProps)
        {
            // Array.Find takes the first intersection that passes RoomsCheck in Rooms mode, or
            // PropsCheck in any other mode. When nothing passes it yields a default hit, which
            // converts to false and makes the result null.
            RaycastHit2D object_hit = Array.Find(hit, hi => ((layOutMode == LayoutEditMode.Rooms)) ? RoomsCheck(hi) : PropsCheck(hi));
            // When balcony handling returns its own one-slot result instead of the original hits,
            // that entry replaces the filtered pick. If it finds no candidate, the single slot
            // stays a default hit with no collider, and the touch resolves to null.
            RaycastHit2D[] hit_objects_processed = DiffBalconyProblem(hit);
            if (hit_objects_processed != hit && hit_objects_processed.Length == 1)
                object_hit = hit_objects_processed[0];
            hit_object = (object_hit) ? (object_hit.collider != null) ? object_hit.collider.gameObject : null : null;
        }
        return hit_object;
    }

    //the props hit areas overlap (balcony and door), so pick the intended object.
    RaycastHit2D[] DiffBalconyProblem(RaycastHit2D[] hit_objects)
    {
        // Runs only when one of the hits has a Balcony component. It then returns a one-slot array
        // for the first grid item among all hits whose object code is o9 or o199 or whose category
        // code is oc9. If no such item exists, the original array is returned unchanged.
        RaycastHit2D[] hit_objects_processed = new RaycastHit2D[1];
        for(int hit_i = 0;hit_i < hit_objects.Length;hit_i++)
        {
            if (hit_objects[hit_i].transform.GetComponent<Balcony>() != null) {
                for(int gridItem = 0; gridItem < hit_objects.Length; gridItem++)
                {
                    GridItem grid_Item = hit_objects[gridItem].transform.GetComponent<GridItem>();
                    if(grid_Item != null) {
                        if(grid_Item.gridItemModel.objectCode == "o9")
                        {
                            if (PropsCheck(hit_objects[gridItem]))
                                hit_objects_processed[0] = hit_objects[gridItem];
                            return hit_objects_processed;
                        }else if(grid_Item.gridItemModel.objectCode == "o199")
                        {
                            if (PropsCheck(hit_objects[gridItem]))
                                hit_objects_processed[0] = hit_objects[gridItem];
                            return hit_objects_processed;
                        }else if (grid_Item.gridItemModel.categoryCode == "oc9")
                        {
                            if (PropsCheck(hit_objects[gridItem]))
                                hit_objects_processed[0] = hit_objects[gridItem];
                            return hit_objects_processed;
                        }

                    }
                }

                break;
            }
        }
        return hit_objects;
    }

    /// <summary>
    /// Finds a collider on the SpriteButton mask along the camera ray, up to a distance of 800.
    /// GetSpriteAtPosition uses it so those sprites take priority over rooms and props.
    /// </summary>
    public GameObject SpriteAtPosition(Vector2 position)
    {
        Ray cast = mainCam.ScreenPointToRay(position);
        RaycastHit2D hit = Physics2D.GetRayIntersection(cast, 800, spriteLayerIndex);
        if (hit && hit.collider != null)
        {
            
            return hit.collider.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Uses a 3D raycast up to 500 units and checks only the nearest hit, so a wall behind any
    /// other 3D collider is not found. The match is by tag, not by layer.
    /// </summary>
    GameObject CheckForWall(Vector2 position)
    {
        Ray cast = mainCam.ScreenPointToRay(position);
        RaycastHit _hit;
        if (Physics.Raycast(cast, out _hit, 500))
        {
            if (_hit.collider.tag == wall3dCollider)
            {
                return _hit.transform.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Accepts only direct children of MissionBase that have a CustomDragHandler. While the grid
    /// reports overlap, only unpurchased rooms, or the inventory room currently being edited, can
    /// be picked.
    /// </summary>
    bool RoomsCheck(RaycastHit2D object_hit)
    {
        if (object_hit)
        {
            if (object_hit.transform.GetComponent<CustomDragHandler>() != null)
            {
                if (object_hit.transform.parent.name == "MissionBase")
                {
                    bool overlapping = room_layout_handler.gridSystem.objOverlap;
                    CustomDragHandler customDrag = object_hit.transform.GetComponent<CustomDragHandler>();
                    GridItem grid_Item = object_hit.transform.GetComponent<GridItem>();
                    if (overlapping)
                    {
                        if (grid_Item.gridItemModel.isPurchased == false || (grid_Item.is_from_inventory && room_layout_handler.lastEditedObject == object_hit.transform.GetComponent<CustomDragHandler>()))
                        {
                              return true;
                        }
                        else
                            return false;
                    }
                    else
                    {
                        // Without overlap, a room is refused while a different object is being
                        // edited in an overlapping or free-flow state; otherwise the tutorial
                        // rules decide.
                        if (InvalidPropPosition(customDrag))
                            return false;
                        else
                        {
                            return TutorialExceptionRoom(grid_Item);
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when some other object is being edited and its grid is overlapping or free-flowing.
    /// This keeps the touch from moving to another object while that placement is unresolved.
    /// </summary>
    bool InvalidPropPosition(CustomDragHandler customDrag)
    {
        if(room_layout_handler.lastEditedObject != null && room_layout_handler.lastEditedObject != customDrag)
        {
            if (room_layout_handler.lastEditedObject.gridItem.gridSystem.objOverlap || room_layout_handler.lastEditedObject.gridItem.gridSystem.isFreeFlow)
                return true;
        }
        return false;
    }

    /// <summary>
    /// During a tutorial, StoreStairCase-Open blocks every room. Agent-Aware-3 and
    /// StoreRoom-Confirm allow only the room with ID 0, and Security-Room allows only ID -2. Any
    /// other step, or no tutorial, allows all rooms.
    /// </summary>
    bool TutorialExceptionRoom(GridItem grid_Item)
    {
        if (base_builder_tutorial_controller.isTutorialShowing)
        {
            if (base_builder_tutorial_controller.CheckCurrentTutorialStep(store_staircase_open)) {
                return false;
            }else
            if (base_builder_tutorial_controller.CheckCurrentTutorialStep(step_agent_aware_3))
            {
                if (grid_Item.gridItemModel.ID == 0)
                    return true;
                else
                    return false;
            }
            else if (base_builder_tutorial_controller.CheckCurrentTutorialStep(step_security_room))
            {
                if (grid_Item.gridItemModel.ID == -2)
                    return true;
                else
                    return false;
            }
            else if (base_builder_tutorial_controller.CheckCurrentTutorialStep(store_room_confirm))
            {
                if (grid_Item.gridItemModel.ID == 0)
                    return true;
                else
                    return false;
            }
            else
                return true;

        }
        else
            return true;
    }

    bool PropsCheck(RaycastHit2D _hit)
    {
        //Check RaycastHit2D Contain GridItem, Belongs to base, and Check GridSystem 
        if (_hit)
        {
            // A hit qualifies if it has a CustomDragHandler and a parent named RoomBase, or if it
            // has a PropMobility component. A qualifying prop with no grid system is accepted at
            // once.
            if (((_hit.transform.GetComponent<CustomDragHandler>() != null && _hit.transform.parent.name == stringRoomBase) || _hit.transform.GetComponent<PropMobility>() != null))
            {
                if (_hit.transform.GetComponent<GridItem>().gridSystem != null) {
                    CustomDragHandler customDrag = _hit.transform.GetComponent<CustomDragHandler>();
                    GridItem grid_Item = customDrag.gridItem;
                    bool overlapping = grid_Item.gridSystem.objOverlap;
                    // While its grid reports overlap, a prop passes if it is unpurchased, from
                    // inventory, or has its highlight mesh enabled. Without overlap,
                    // ObjectCurrentlySelected decides.
                    if (overlapping)
                    {
                        if (grid_Item.gridItemModel.isPurchased == false || grid_Item.is_from_inventory)
                        {
                            return true;
                        }else
                        {
                            if (customDrag.highlightMesh.enabled)
                                return true;
                            else return false;
                        }
                    }
                    else if(ObjectCurrentlySelected(customDrag))
                    {
                        return true;
                    }else
                    {
                        return false;
                    }
                } 
                return true;
            }else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// When something is being edited, that same object always passes. Reaching the elevator-stop
    /// check means the objects differ, so it yields false. Other objects pass only if the edited
    /// one is purchased, no elevator is under construction, and its grid shows neither overlap nor
    /// free flow.
    /// </summary>
    bool ObjectCurrentlySelected(CustomDragHandler customDrag)
    {
        if (room_layout_handler.lastEditedObject != null)
        {
            CustomDragHandler lastEditedObj = room_layout_handler.lastEditedObject;
            if(lastEditedObj == customDrag)
            {
                return true;
            } else if (!camera_follow_and_zoom.elevator_stop_valid_pos)
            {
                return lastEditedObj == customDrag;
            }else if (lastEditedObj.gridItem.gridItemModel.isPurchased && !room_layout_handler.elevatorAndStairController.IsElevatorUnderConstruction() && !lastEditedObj.gridItem.gridSystem.objOverlap && !lastEditedObj.gridItem.gridSystem.isFreeFlow)
            {
                return true;
            }else
                return false;
        }

        // With nothing being edited but an elevator under construction, only props whose Lift
        // component is already one of its stops can be picked.
        if(room_layout_handler.elevatorAndStairController.underConstruction_Lift != null)
        {
            if (room_layout_handler.elevatorAndStairController.underConstruction_Lift.stopsList_Lift.Contains(customDrag.GetComponent<Lift>()))
            {
                return true;
            }else
                return false;
        }

        return TutorialExceptionProps(customDrag);
    }

    /// <summary>
    /// In the Agent-Aware-1 step only the prop with object code o17 can be picked. Every other
    /// step, or no tutorial, allows any prop.
    /// </summary>
    bool TutorialExceptionProps(CustomDragHandler custom_drag)
    {
        if (base_builder_tutorial_controller.isTutorialShowing && (base_builder_tutorial_controller.CheckCurrentTutorialStep(step_agent_aware_1)))
        {
            if (custom_drag.gridItem.gridItemModel.objectCode == "o17")
                return true;
            else
                return false;
        }
        else
            return true;
    }
}
