/*
 * Moves, selects and finalises one base-builder grid object (room, prop, balcony, lift, staircase
 * or enemy) in response to drag calls that pass in screen positions. Awake and Start cache sibling
 * components and grid metrics and classify the object into an ElementType, which most later
 * branches key on. A drag runs OnBeginDrag, then OnDrag for each pointer move, then OnEndDrag: the
 * begin step records the start cell and grab offset and schedules a delayed coroutine that shows
 * the mobility arrows, and OnDrag only moves the object once those arrows are active. Positions
 * outside the object's grid go to PropMobility, positions inside snap to the grid, and the camera
 * pans or zooms as the object nears the screen edge. Camera helpers then frame the object and size
 * the upgrade panel to it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Drag and selection controller attached to each editable grid object; it expects a GridItem on
/// the same GameObject, since Start and every drag step read gridItem without a null check.
/// </summary>
[System.Serializable]
public class CustomDragHandler : MonoBehaviour
{
    /// <summary>
    /// World point the camera goes to when this object is framed; SetCameraZoomPos sets x and y to
    /// the object's centre and keeps z as it was.
    /// </summary>
    [HideInInspector]
    public Vector3 cameraZoomPos;
    /// <summary>
    /// Cell the object occupied when the drag began; OnEndDrag compares against it to detect a
    /// move, and overlapping rooms and SnapBack return here.
    /// </summary>
    [HideInInspector]
    public Vector2 startCell;
    /// <summary>
    /// Half the object's footprint in world units, computed in Start with integer arithmetic, used
    /// to find its centre and its full size.
    /// </summary>
    [HideInInspector]
    public float xToCenterOffset, yToCenterOffset;
    [HideInInspector]
    public bool objectMovement;
    /// <summary>
    /// True only when a newly spawned object sits on the grid system named "FreeFlow"; it forces
    /// PropMobilityCheck to report outside and SetColor to use red.
    /// </summary>
    [HideInInspector]
    public bool free_flow;
    [HideInInspector]
    public bool newSpawned;
    [HideInInspector]
    public bool entryRoom;
    [HideInInspector]
    public bool securityRoom;
    [HideInInspector]
    public bool outside_room;
    /// <summary>
    /// Grid cell size from the grid system, truncated to int in Start; OnBeginDrag divides by these
    /// values, so they must be non-zero before a drag begins.
    /// </summary>
    [HideInInspector]
    public int CELL_SIZE_X, CELL_SIZE_Y;
    [HideInInspector]
    public int numberOfXcell, numberOfYcell;
    [HideInInspector]
    public BaseBuilderUIHandler baseBuilderUIhandler;
    [HideInInspector]
    public ElementType elementType;
    [HideInInspector]
    public MeshRenderer highlightMesh;
    [HideInInspector]
    public RoomLayoutHandler roomLayoutHandler;
    [HideInInspector]
    public GameObject mobilityArrows;
    [HideInInspector]
    public GridItem gridItem;
    [HideInInspector]
    public CameraFollowAndZoom cameraFollowAndZoom;
    [HideInInspector]
    public PartitionHandler partitionHandler;

    private Balcony balconyScript;
    private Lift liftScript;
    private StaircaseDoor staircaseScript;
    PropMobility propMobility;
    PropsLayoutHandler childPropLayoutHandler;
    MBEnemyPlacementRules enemyScript;
    /// <summary>
    /// Margins in world units added around the object's bounds when props test for edge panning;
    /// rooms use 15 and 30 instead.
    /// </summary>
    float CAM_SHIFT_AT_BOUNDARY_FORPROP_X = 13.0f;
    float CAM_SHIFT_AT_BOUNDARY_FORPROP_Y = 9f;

    private Camera mainCam;
    /// <summary>
    /// Handle of the delayed selection coroutine started by OnBeginDrag, kept so OnDrag and
    /// OnEndDrag can stop it before it fires.
    /// </summary>
    private IEnumerator parameteredCoroutine;
    public UnityAction<Vector2> GridChanged;
    private GameObject new_arrows_parent;
    /// <summary>
    /// Grid overlay child shown to flag an overlap for non-room objects; Start assigns it from the
    /// "SM_SelectionGrid" child when present.
    /// </summary>
    public GameObject overlapHindaranceHighlight;

    BoxCollider2D boxCollider;
    Transform sentryGunRotatable, sentryGunAnimatedArrows, leftRange, rightRange;
    Mesh sentryGunLeftMesh, sentryGunRightMesh, sentryGunCenteralMesh;
    MeshFilter sentryGunMeshFilter;
    /// <summary>
    /// Screen position where the drag began; AllowedOffset measures from it to decide whether the
    /// pointer moved too far for a hold.
    /// </summary>
    Vector3 firstInputPosition, currentPos;
    Vector2 moveDirection, clickPosition, pivotPosition;

    /// <summary>
    /// Cells between the object's pivot and the grabbed point, subtracted when converting pointer
    /// positions to cells so the object keeps the same cell under the finger.
    /// </summary>
    float xOffset, yOffset;
    /// <summary>
    /// Pan speed saved at drag start for objects with PropMobility, so OnEndDrag can restore its
    /// magnitude after the selection coroutine negates it.
    /// </summary>
    float cached_pan_speed;
    /// <summary>
    /// Clamped in Awake from 0 to at least 5 * Screen.width / 2048 in integer division; a 1080 px
    /// wide screen gives 5400 / 2048 = 2.
    /// </summary>
    float dragOffset;
    Color greenColor = new Color(0.0745098f, 1f, 0f, 1f);
    Color redColor = new Color(1f, 0f, 0f, 1f);
    Color clearColor = Color.clear;
    [HideInInspector]
    public bool ADDING_PROCEDURE;
    /// <summary>
    /// Left-edge cell limit used by PropMobilityCheck as boundOffset / 1.5; it is only ever set to
    /// 0 here, so the left test is xCell &lt; 0.
    /// </summary>
    int boundOffset;
    /// <summary>
    /// Highest allowed cell row in PropMobilityCheck when called at drag end; during a drag the
    /// limit is 4.
    /// </summary>
    int y_height_for_clamping = 20;
    /// <summary>
    /// Factor applied to the half-size offsets when measuring the object's on-screen rectangle for
    /// the upgrade panel.
    /// </summary>
    float spectate_offset = 2.1f;
    /// <summary>
    /// Cached GameObject tag, which SetTypeOfDragable reads to recognise props.
    /// </summary>
    string thisOneTagName = string.Empty;

    #region unityMethods
    /// <summary>
    /// Caches the sibling components that decide the element type, hides the arrows child, and
    /// finds the main camera and its CameraFollowAndZoom.
    /// </summary>
    private void Awake()
    {
        this.gridItem = base.GetComponent<GridItem>();
        this.partitionHandler = base.GetComponent<PartitionHandler>();
        this.balconyScript = base.GetComponent<Balcony>();
        this.liftScript = base.GetComponent<Lift>();
        this.staircaseScript = base.GetComponent<StaircaseDoor>();
        this.enemyScript = base.GetComponent<MBEnemyPlacementRules>();
        this.boxCollider = base.GetComponent<BoxCollider2D>();
        this.highlightMesh = base.GetComponentInChildren<MeshRenderer>();

        // The "Arrows" child is optional; when missing new_arrows_parent stays null.
        Transform _arrows = this.transform.Find("Arrows");
        if (_arrows != null)
        {
            this.new_arrows_parent = _arrows.gameObject;
            this.new_arrows_parent.SetActive(false);
        }

        this.mainCam = Camera.main;
        this.cameraFollowAndZoom = this.mainCam.GetComponent<CameraFollowAndZoom>();
        this.propMobility = GetComponent<PropMobility>();

        // The UI handler is only looked up in the "BaseBuilder" scene; in other scenes
        // baseBuilderUIhandler remains unset.
        if (SceneManager.GetActiveScene().name == "BaseBuilder")
        {
            this.baseBuilderUIhandler = MainCanvas.MainCanvasInstance.GetComponent<BaseBuilderUIHandler>();
        }
        // dragOffset starts at 0, so the clamp leaves it at the lower bound, which is capped at 5.
        dragOffset = Mathf.Clamp(dragOffset, 5 * Screen.width / 2048, 5f);
    }

    /// <summary>
    /// Reads grid metrics and prepares type-specific state; it does nothing outside the base
    /// builder editor level or when the GridItem has no grid system yet.
    /// </summary>
    void Start()
    {
        // A null levelStates is treated like the editor and lets setup continue.
        if (GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR)
        {
            return;
        }
        if (this.gridItem.gridSystem == null)
        {
            return;
        }
        // The tag must be cached before SetTypeOfDragable, because the prop check there compares
        // this field.
        thisOneTagName = gameObject.tag;
        this.CELL_SIZE_X = (int)this.gridItem.gridSystem.CellSize.x;
        this.CELL_SIZE_Y = (int)this.gridItem.gridSystem.CellSize.y;
        this.numberOfXcell = this.gridItem.numCellsX;
        this.numberOfYcell = this.gridItem.numCellsY;
        // Integer division happens before the float conversion: 5 cells of size 9 give 45 / 2 =
        // 22, not 22.5.
        this.xToCenterOffset = this.numberOfXcell * this.CELL_SIZE_X / 2;
        this.yToCenterOffset = this.numberOfYcell * this.CELL_SIZE_Y / 2;
        SetTypeOfDragable();
        if (elementType != ElementType.Room)
        {
            Transform _gridBase = this.transform.Find("SM_SelectionGrid");
            if (_gridBase != null)
            {
                overlapHindaranceHighlight = _gridBase.gameObject;
            }
        }
        this.roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        if (elementType == ElementType.Room)
        {
            // The room's PropsLayoutHandler is looked up 0.05 seconds later instead of at once.
            Invoke("FindChildProplayoutHandler", 0.05f);
            SetCameraZoomPos();
        }
        if (this.gridItem.gridSystem.name == "FreeFlow" && this.newSpawned)
        {
            this.free_flow = true;
        }
        // Object code "o10" gets the sentry gun setup: it caches the movable children, the current
        // mesh as the centre variant and the left and right mesh variants loaded from Resources
        // for SentryGunPositioner.
        if (gridItem.gridItemModel.objectCode == "o9")
        {
            boundOffset = 0;
        }
        else if (gridItem.gridItemModel.objectCode == "o10")
        {
            Transform _thisTransform = this.transform;
            sentryGunMeshFilter = GetComponent<MeshFilter>();
            sentryGunRotatable = _thisTransform.Find("Rotatable");
            sentryGunAnimatedArrows = _thisTransform.Find("Arrows");
            leftRange = _thisTransform.Find("LeftRange");
            rightRange = _thisTransform.Find("RightRange");
            sentryGunCenteralMesh = GetComponent<MeshFilter>().mesh;
            GameObject _cachedPref = (GameObject)Resources.Load("Mesh/BaseBuilder/CL_SZ_SentryGun-GridLeft");
            sentryGunLeftMesh = _cachedPref.GetComponent<MeshFilter>().sharedMesh;
            _cachedPref = (GameObject)Resources.Load("Mesh/BaseBuilder/CL_SZ_SentryGun-GridRight");
            sentryGunRightMesh = _cachedPref.GetComponent<MeshFilter>().sharedMesh;
        }
    }
    #endregion

    #region UIManagement
    /// <summary>
    /// Expects a "RoomBase" child holding a PropsLayoutHandler; the result is handed to
    /// roomLayoutHandler when the camera frames this room.
    /// </summary>
    void FindChildProplayoutHandler()
    {
        this.childPropLayoutHandler = this.transform.Find("RoomBase").GetComponent<PropsLayoutHandler>();
    }

    //this will be triggered when a new object is spawned
    public void SetmobilityArrows(GameObject editorObjs)
    {
        // The arrows start hidden; a freshly spawned object is selected at once, becomes the
        // current editable object and is registered for deletion.
        this.mobilityArrows = editorObjs;
        this.mobilityArrows.SetActive(false);
        if (newSpawned)
        {
            SetArrowStatus(true);
            this.roomLayoutHandler.SetCurrentEditableObject(this);
            BeginDeletion();
        }
    }

    /// <summary>
    /// Showing the arrows tints the highlight green and hiding them clears it, so the highlight
    /// follows the selection state.
    /// </summary>
    public void SetArrowStatus(bool _status)
    {
        this.mobilityArrows.SetActive(_status);
        if (_status)
        {
            SetColor(this.greenColor);
        }
        else
        {
            SetColor(this.clearColor);
        }
    }
    public void SetColor(Color _color)
    {
        // Clear hides both the highlight mesh and the arrows child, whatever the arrow state.
        if (_color == this.clearColor)
        {
            this.highlightMesh.enabled = false;
            new_arrows_parent.SetActive(false);
        }
        else if (mobilityArrows != null && mobilityArrows.activeSelf)
        {
            this.highlightMesh.enabled = true;
            if (this.elementType != ElementType.Room && overlapHindaranceHighlight != null)
            {
                overlapHindaranceHighlight.SetActive(false);
            }
            // Entry rooms keep their arrows child hidden even when highlighted.
            if (!this.entryRoom)
            {
                new_arrows_parent.SetActive(true);
            }
            // Free-flow objects are always tinted red, whatever colour was asked for; OnEndDrag
            // later snaps any object whose tint is red.
            if (this.free_flow)
            {
                _color = this.redColor;
            }
            this.highlightMesh.material.color = _color;
        }
    }
    /// <summary>
    /// Shows or hides the overlap overlay; objects without one ignore the call.
    /// </summary>
    public void OverlapHinderance(bool status)
    {
        if (overlapHindaranceHighlight != null)
        {
            overlapHindaranceHighlight.SetActive(status);
        }
    }
    #endregion

    /// <summary>
    /// Picks the element type in priority order, so the first match wins: a PartitionHandler means
    /// Room only in Rooms layout mode, otherwise balcony, lift and staircase scripts are checked,
    /// then the Prop or SentryGunParent tag, then the enemy script. If nothing matches, elementType
    /// keeps its prior value.
    /// </summary>
    private void SetTypeOfDragable()
    {
        if (this.partitionHandler != null && BaseBuilderLoader.Instance.roomLayoutHandler.layOutMode == LayoutEditMode.Rooms)
        {
            this.elementType = ElementType.Room;
        }
        else if (this.balconyScript != null)
        {
            this.elementType = ElementType.Balcony;
        }
        else if (this.liftScript != null)
        {
            this.elementType = ElementType.Lift;
        }
        else if (this.staircaseScript != null)
        {
            this.elementType = ElementType.Staircase;
        }
        else if (this.thisOneTagName == "Prop" || this.thisOneTagName == "SentryGunParent")
        {
            this.elementType = ElementType.Prop;
        }
        else if (this.enemyScript != null)
        {
            this.elementType = ElementType.Enemy;
        }
    }

    /// <summary>
    /// Uses the centre offsets from Start, so an object at (10, 20) with offsets (22, 15) gives
    /// (32, 35) and keeps the existing z.
    /// </summary>
    public void SetCameraZoomPos()
    {
        //position the camera at the center of the bounding box where it currently belongs to
        this.cameraZoomPos = new Vector3(this.transform.position.x + this.xToCenterOffset, this.transform.position.y + this.yToCenterOffset, this.cameraZoomPos.z); //this will hold the camera position
    }

    #region touch/dragEvents
    //this will be triggred when needs to drag any room piece around the world space
    public void OnBeginDrag(Vector3 screenPosition)
    {
        // currentPos is the reference for moveDirection in OnDrag and for the release distance
        // test in OnEndDrag.
        currentPos = screenPosition;
        objectMovement = true;
        // Selection is refused while another unpurchased object is being edited; objectMovement
        // has already been set to true at this point.
        if (ElevatorStopSelection())
        {
            return;
        }
        if (this.entryRoom)
        {
            return;
        }
        // The pan speed is cached before the coroutine makes it negative.
        if (this.propMobility != null)
        {
            this.propMobility.BeginDrag();
            this.cached_pan_speed = this.cameraFollowAndZoom.panSpeed;
        }
        
        this.firstInputPosition = screenPosition;
        this.startCell = new Vector2(this.gridItem.xCell, this.gridItem.yCell);
        // Grid bounds are refreshed and the grid layout disabled before movement begins.
        this.gridItem.gridSystem.SetGridSystemBounds();
        this.gridItem.DisableGridLayout();
        // Rooms run the partition coroutine and other types the prop coroutine. If the arrows are
        // already up the action fires almost at once; otherwise the pointer must be held for
        // TAP_TIME, because OnDrag stops the coroutine while arrows are hidden and AllowedOffset
        // stops all coroutines after 10 px of movement.
        if (elementType == ElementType.Room)
        {
            float _waitToDestroy;
            if (this.mobilityArrows.activeInHierarchy)
            {
                _waitToDestroy = 0.0001f;
            }
            else
            {
                _waitToDestroy = GameConstants.TAP_TIME;
            }
            parameteredCoroutine = BeginPartitionHandler(_waitToDestroy);
            StartCoroutine(parameteredCoroutine);
        }
        else
        {
            float _waitToDestroy;
            if (this.mobilityArrows.activeInHierarchy)
            {
                _waitToDestroy = 0.0001f;
            }
            else
            {
                _waitToDestroy = GameConstants.TAP_TIME;
            }
            parameteredCoroutine = PropMoveActivation(_waitToDestroy);
            StartCoroutine(parameteredCoroutine);
        }
        // Depth is the camera's absolute z so the point lands on the z = 0 plane, assuming the
        // grid lies there.
        this.clickPosition = mainCam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, Mathf.Abs(mainCam.transform.position.z)));
        this.pivotPosition = this.transform.position;

        // Grab offset in cells, floored: a click at x = 27 on a pivot at x = 10 with cell size 5
        // gives floor(17 / 5) = 3, and a click left of the pivot gives a negative offset.
        float _xDiff = this.clickPosition.x - this.pivotPosition.x;
        float _yDiff = this.clickPosition.y - this.pivotPosition.y;
        this.xOffset = Mathf.FloorToInt(_xDiff / this.CELL_SIZE_X);
        this.yOffset = Mathf.FloorToInt(_yDiff / this.CELL_SIZE_Y);
        if (elementType == ElementType.Room)
        {
            // Rooms shift the grabbed row up by one cell.
            this.yOffset = this.yOffset + 1;

            if (baseBuilderUIhandler.tutorialController.isTutorialShowing) //tutorial manage
            {
                TutorialStepOnBegan();
            }
        }
    }

    //it should only be while draging the object
    public void OnDrag(Vector3 screenPosition)
    {
        // Screen-space delta since the last stored position; CheckCameraBounds reads this field to
        // choose which edge to test.
        this.moveDirection = screenPosition - currentPos;

        // Before the arrows appear the drag only cancels the pending selection, so a quick swipe
        // never moves the object.
        if (this.entryRoom || !this.mobilityArrows.activeSelf)
        {
            if (parameteredCoroutine != null)
            {
                StopCoroutine(parameteredCoroutine);
            }
            return;
        }
        // Stops all coroutines, including the pending selection, once the pointer has moved more
        // than 10 px from the start.
        AllowedOffset();
        if (!this.objectMovement)
        {
            return;
        }

        Vector3 _pos = mainCam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, Mathf.Abs(mainCam.transform.position.z)));

        // True when the edge probe on the side the pointer is moving toward lies off-screen, so
        // the camera should pan.
        var inBounds = CheckCameraBounds(moveDirection,true, true);
        // Non-room objects away from the mid zoom level ask the camera to enter prop zoom: on when
        // a pan is needed and no tween is running, off when no pan is needed.
        if (this.elementType != ElementType.Room)
        {
            if (!ApproxEqual(cameraFollowAndZoom.thisCamTransform.position.z, cameraFollowAndZoom.midZoomDistance, 0.01f))
            {
                if (ApproxEqual(cameraFollowAndZoom.thisCamTransform.position.z, cameraFollowAndZoom.midZoomDistance, 0.01f))
                {
                    cameraFollowAndZoom.thisCamTransform.position = new Vector3(cameraFollowAndZoom.thisCamTransform.position.x, cameraFollowAndZoom.thisCamTransform.position.y, cameraFollowAndZoom.midZoomDistance);
                }
                if (inBounds && cameraFollowAndZoom.tween1 == null)
                {

                    cameraFollowAndZoom.ZoomToPropMode(true);
                }
                else if (!inBounds)
                {
                    cameraFollowAndZoom.ZoomToPropMode(false);
                }
            }
        }

        // At mid zoom with a pan needed, the prop is dragged to the pointer, the camera pans, then
        // the prop is dragged again one unit further along the movement signs; moving left and
        // down uses (x - 1, y - 1). Mathf.Sign returns 1 for zero, so a still axis shifts by +1.
        if (elementType != ElementType.Room && CheckCameraBounds(moveDirection, true, true) && cameraFollowAndZoom.thisCamTransform.position.z == cameraFollowAndZoom.midZoomDistance)//call prop mobility first
        {
            this.propMobility.Drag(_pos, xOffset, yOffset);
            cameraFollowAndZoom.PanCamera(moveDirection, true);
            this.propMobility.Drag(new Vector2(_pos.x + 1 * Mathf.Sign(moveDirection.x), _pos.y + 1 * Mathf.Sign(moveDirection.y)), xOffset, yOffset);
            return;
        }
        // Pointer positions outside the object's grid, and every free-flow object, are moved by
        // PropMobility instead of grid snapping.
        if (PropMobilityCheck(_pos, true))
        {
            this.propMobility.Drag(_pos, xOffset, yOffset);
            return;
        }
        // Without edge panning allowed, in-grid movement is ignored entirely.
        if (!cameraFollowAndZoom.allowEdgePan)
        {
            return;
        }
        // These types turn panning off and then fall through to grid snapping below.
        if (this.elementType == ElementType.Prop || this.elementType == ElementType.Staircase || this.elementType == ElementType.Balcony || this.elementType == ElementType.Enemy)
        {
            this.cameraFollowAndZoom.PanStatus = false;
        }
        else if (this.elementType == ElementType.Lift)
        {
            this.cameraFollowAndZoom.PanStatus = false;
            gridItem.SnapToGrid(new Vector2(_pos.x, _pos.y), new Vector2(xOffset, yOffset));
            this.liftScript.WhileDrag();
            return;
        }
        if (cameraFollowAndZoom.allowEdgePan)
        {
            // The snap passes the grab offset so the grabbed cell follows the pointer; only rooms
            // pan here, using the wider 15 and 30 margins.
            gridItem.SnapToGrid(new Vector2(_pos.x, _pos.y), new Vector2(xOffset, yOffset));
            var inbound = CheckCameraBounds(moveDirection,false ,false);
            if (inbound && elementType == ElementType.Room)
            {
                cameraFollowAndZoom.PanCamera(moveDirection,false);
            }
        }
        // Paths that return earlier keep currentPos as it was, so the next moveDirection is
        // measured from that older point.
        currentPos = screenPosition;
    }

    /// <summary>
    /// Public prop-margin test using the latest moveDirection.
    /// </summary>
    public bool CheckCameraBounds()
    {
        return CheckCameraBounds(moveDirection, true, false);
    }
    /// <summary>
    /// The dir argument is replaced by moveDirection, and PanStatus is switched off on every call.
    /// Four probe points sit beyond the object's bounds: below the bottom centre by the y margin
    /// plus 5, above the top centre, and left and right of the vertical middle. A probe is
    /// on-screen when it is in front of the camera and strictly inside viewport 0 to 1; the result
    /// is true when the probe on the side of motion is off-screen, e.g. moving right with the right
    /// probe at viewport x 1.2.
    /// </summary>
    bool CheckCameraBounds(Vector2 dir , bool isProp , bool not_zoomed = false)
    {
        dir = moveDirection;
        cameraFollowAndZoom.PanStatus = false;
        float xOffsetCamPan = 0;
        float yOffsetCamPan = 0;

        if (isProp)
        {
            xOffsetCamPan = CAM_SHIFT_AT_BOUNDARY_FORPROP_X;
            yOffsetCamPan = CAM_SHIFT_AT_BOUNDARY_FORPROP_Y;
        }
        else
        {
            xOffsetCamPan = 15;
            yOffsetCamPan = 30;
        }

        Vector3 leftBottom = this.gridItem.Bounds.min + new Vector3(this.gridItem.Bounds.extents.x, 0, 0) + new Vector3(0, -(yOffsetCamPan + 5f), 0);
        Vector3 topCenter = this.gridItem.Bounds.min + new Vector3(this.gridItem.Bounds.extents.x, this.gridItem.Bounds.size.y, 0) + new Vector3(0, yOffsetCamPan, 0);
        Vector3 leftPoint = this.gridItem.Bounds.min + new Vector3(0, this.gridItem.Bounds.extents.y, 0) + new Vector3(-xOffsetCamPan, 0, 0);
        Vector3 rightPoint = this.gridItem.Bounds.max + new Vector3(0, -this.gridItem.Bounds.extents.y, 0) + new Vector3(xOffsetCamPan, 0, 0);
        leftBottom = mainCam.WorldToViewportPoint(leftBottom);
        topCenter = mainCam.WorldToViewportPoint(topCenter);
        leftPoint = mainCam.WorldToViewportPoint(leftPoint);
        rightPoint = mainCam.WorldToViewportPoint(rightPoint);
        bool leftBottom_is_in = leftBottom.z > 0 && leftBottom.x > 0 && leftBottom.x < 1 && leftBottom.y > 0 && leftBottom.y < 1;
        bool topCenter_is_in = topCenter.z > 0 && topCenter.x > 0 && topCenter.x < 1 && topCenter.y > 0 && topCenter.y < 1;
        bool leftPoint_is_in = leftPoint.z > 0 && leftPoint.x > 0 && leftPoint.x < 1 && leftPoint.y > 0 && leftPoint.y < 1;
        bool rightPoint_is_in = rightPoint.z > 0 && rightPoint.x > 0 && rightPoint.x < 1 && rightPoint.y > 0 && rightPoint.y < 1;

        bool pan = false;
        if (dir.y > 0)
        {
            if (!topCenter_is_in)
            {
                pan = true;
            }
        }
        else if (dir.y < 0)
        {
            if (!leftBottom_is_in)
            {
                pan = true;
            }
        }

        if (dir.x > 0)
        {
            if (!rightPoint_is_in)
            {
                pan = true;
            }
        }
        else if (dir.x < 0)
        {
            if (!leftPoint_is_in)
            {
                pan = true;
            }
        }

        if (pan)
        {
            return true;
        }
        return false;
    }

    //this will be triggered when the user has done drag-> interacting with the scene and release the mouse
    public void OnEndDrag(Vector3 eventData , bool bypass = false )
    {
        // A room in Rooms mode that never left its start cell ends silently when the release lands
        // more than 5 px from the last drag position, unless bypass is set.
        if (roomLayoutHandler.layOutMode == LayoutEditMode.Rooms && elementType == ElementType.Room && gridItem.xCell == startCell.x && gridItem.yCell == startCell.y)
        {
            if (!bypass)
            {
                Vector3 cameraforwardDirection1 = currentPos - eventData;
                if (cameraforwardDirection1.magnitude > 5f)
                {
                    return;
                }
            }
           
        }
        // Same guard as at drag start: another unpurchased object in edit blocks this one.
        if (ElevatorStopSelection())
        {
            return;
        }

        // Entry rooms are only selected and framed; they never move, so no snap or adjacency work
        // runs.
        if (this.entryRoom)
        {
            if (roomLayoutHandler.layOutMode == LayoutEditMode.Rooms && !this.mobilityArrows.activeInHierarchy)
            {
                this.mobilityArrows.SetActive(true);
                this.roomLayoutHandler.SetCurrentEditableObject(this);
            }

            SetCameraZoomPos();
            gridItem.SetCurrentlySelectedRoom();
            gridItem.UpdateSavedModel(null);
            this.objectMovement = false;
            this.cameraFollowAndZoom.PanStatus = true;
            cameraFollowAndZoom.panSpeed = Mathf.Abs(cameraFollowAndZoom.panSpeed);
            return;
        }
        // Release point on the z = 0 plane, checked with the wider row limit of 20 since
        // isFromDrag is false.
        Vector3 pos = mainCam.ScreenToWorldPoint(new Vector3(eventData.x, eventData.y, Mathf.Abs(mainCam.transform.position.z)));
        // Releases outside the grid, and every free-flow release, are handed to PropMobility with
        // panning restored.
        if (PropMobilityCheck(pos))
        {
            this.objectMovement = false;
            this.propMobility.EndDrag(pos);
            this.cameraFollowAndZoom.PanStatus = true;
            cameraFollowAndZoom.panSpeed = Mathf.Abs(cached_pan_speed);
            return;
        }

        // A tap that ended before the coroutine fired still selects the object here.
        if (!this.mobilityArrows.activeInHierarchy)
        {
            this.mobilityArrows.SetActive(true);
            this.roomLayoutHandler.SetCurrentEditableObject(this);
            BeginDeletion();

        }
        if (this.parameteredCoroutine != null)
        {
            StopCoroutine(this.parameteredCoroutine);
        }
        SetCameraZoomPos();
        // Overlapping rooms return to their start cell; objects with PropMobility are also ended
        // at the release point.
        if (gridItem.IsOverlapping)
        {

            if (this.elementType == ElementType.Room)
            {
                gridItem.UpdateGridPosition(startCell);
            }
            if (propMobility != null)
            {
                this.propMobility.EndDrag(pos);
            }

        }
        if (this.propMobility != null)
        {
            this.propMobility.UpdatePropData();
            // A red tint at this point comes from free_flow (see SetColor), and snaps the object
            // at the release point.
            if (this.highlightMesh.material.color == redColor)
            {
                gridItem.SnapToGrid(pos);
            }
        }
        // Selection and the saved model are refreshed before the type-specific finishing steps
        // below.
        gridItem.SetCurrentlySelectedRoom();
        gridItem.UpdateSavedModel(null);

        if (this.elementType == ElementType.Room)
        {
            if (this.baseBuilderUIhandler.tutorialController.isTutorialShowing) //tutorial manage
            {
                TutorialSteps();
            }
            // Adjacent rooms are checked only for a room that does not overlap.
            if (roomLayoutHandler.layOutMode == LayoutEditMode.Rooms && !gridItem.IsOverlapping)
            {
                this.partitionHandler.CheckAdjacentRooms();
            }
        }
        else if (this.elementType == ElementType.Balcony)
        {
            this.balconyScript.SnapBalcony();
        }
        else if (this.elementType == ElementType.Lift)
        {
            // Lift finishing runs in this order: end drag, re-check chambers, validate position,
            // then confirm without the flag set.
            this.liftScript.EndDrag();
            this.liftScript.CheckChambers();
            this.liftScript.ValidPositionCheck();
            this.liftScript.OnClickConfirm(false);
        }
        else if (this.elementType == ElementType.Staircase)
        {
            this.staircaseScript.WhenDragEnds();
        }
        else if (this.elementType == ElementType.Enemy)
        {
            gridItem.SnapToGrid(new Vector2(pos.x, pos.y) , new Vector2(xOffset , yOffset));
        }

        // Re-registers for deletion in case the steps above changed the selection.
        if (this.mobilityArrows.activeInHierarchy)
        {
            BeginDeletion();
        }


        // Panning is restored; the coroutine made panSpeed negative, so its absolute value is put
        // back, using the cached value for non-rooms.
        this.objectMovement = false;
        this.cameraFollowAndZoom.PanStatus = true;
        if (elementType == ElementType.Room)
        {
            cameraFollowAndZoom.panSpeed = Mathf.Abs(cameraFollowAndZoom.panSpeed);
        }
        else
        {
            cameraFollowAndZoom.panSpeed = Mathf.Abs(cached_pan_speed);
        }
        // A purchased object moved to a new cell, outside categories oc6 and oc7, clears the
        // session's ActiveBase flag.
        if ((gridItem.gridItemModel.categoryCode != "oc6" && gridItem.gridItemModel.categoryCode != "oc7") && startCell != new Vector2(gridItem.xCell, gridItem.yCell) && gridItem.gridItemModel.isPurchased)
        {
            GameManager.Instance.gameSessionHandler.ActiveBase = false;
        }

        // Any change of cell marks the layout as altered.
        if (startCell != new Vector2(gridItem.xCell, gridItem.yCell))
        {
            roomLayoutHandler.baseDistorted = true;
        }

    }

    /// <summary>
    /// Returns the object to the cell recorded at drag start and refreshes its selection and saved
    /// model.
    /// </summary>
    public void SnapBack()
    {
        if (gridItem == null)
        {
            return;
        }
        gridItem.UpdateGridPosition(startCell);
        gridItem.SetCurrentlySelectedRoom();
        gridItem.UpdateSavedModel(null);
    }

    #endregion

    /// <summary>
    /// Runs after the hold delay for rooms: clears walls and wall selection, shows the arrows,
    /// makes this the editable object and negates the pan speed until OnEndDrag.
    /// </summary>
    IEnumerator BeginPartitionHandler(float _time)
    {
        yield return new WaitForSeconds(_time);
        this.partitionHandler.WallDestroyer();
        this.partitionHandler.ResetLastSelectedWalls();
        baseBuilderUIhandler.DeleteObject(false);
        this.mobilityArrows.SetActive(true);
        this.roomLayoutHandler.SetCurrentEditableObject(this);
        this.cameraFollowAndZoom.panSpeed = -Mathf.Abs(cameraFollowAndZoom.panSpeed);
    }

    //in seconds later we can be used at any place to delay any functionality
    IEnumerator PropMoveActivation(float _time)
    {
        // Non-room counterpart: registers for deletion, releases type-specific links (balcony
        // snap, lift chamber, staircase references), then shows the arrows and negates the pan
        // speed.
        yield return new WaitForSeconds(_time);
        BeginDeletion();

        if (elementType == ElementType.Balcony)
        {
            balconyScript.SnapBalcony(false);
        }
        else if (elementType == ElementType.Lift)
        {
            this.liftScript.ClearReferenceFromChamber();
            liftScript.WhileBeginDrag();
        }
        else if (elementType == ElementType.Staircase)
        {
            staircaseScript.ClearPreviousRefs();
        }
        this.roomLayoutHandler.SetCurrentEditableObject(this);
        baseBuilderUIhandler.DeleteObject(false);
        this.mobilityArrows.SetActive(true);
        this.cameraFollowAndZoom.panSpeed = -Mathf.Abs(cameraFollowAndZoom.panSpeed);
    }

    /// <summary>
    /// True only when a different object is being edited and that object is not purchased; this
    /// object being the last edited one, or no edited object, allows selection.
    /// </summary>
    public bool ElevatorStopSelection()
    {
        if (this.roomLayoutHandler.lastEditedObject != null)
        {
            if (roomLayoutHandler.lastEditedObject != this && !roomLayoutHandler.lastEditedObject.GetComponent<GridItem>().gridItemModel.isPurchased)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Uses currentPos, which is the last stored drag point, not the incoming one; past 10 px every
    /// coroutine on this component stops.
    /// </summary>
    void AllowedOffset()
    {
        float distanceFromInitial = Vector3.Distance(this.currentPos, this.firstInputPosition);
        if (distanceFromInitial > 10f)
        {
            StopAllCoroutines();
        }
    }
    /// <summary>
    /// Rooms are not registered for deletion while the layout is in RoomProps mode.
    /// </summary>
    void BeginDeletion()
    {
        if (elementType == ElementType.Room && BaseBuilderLoader.Instance.roomLayoutHandler.layOutMode == LayoutEditMode.RoomProps)
        {
            return;
        }
        this.baseBuilderUIhandler.DeleteObjectRefSaving(this.gameObject);
    }
    /// <summary>
    /// When the tutorial step location contains "StoreRoom-Confirm", the hand animation is hidden
    /// as the room starts moving.
    /// </summary>
    void TutorialStepOnBegan()
    {
        string _tutorialStep = this.baseBuilderUIhandler.tutorialController.currentTutorialStep.location;
        if (_tutorialStep.Contains("StoreRoom-Confirm"))
        {
            this.roomLayoutHandler.Tutorial_Room_HideHandAnimation();
        }
    }

    /// <summary>
    /// Checks whether the dropped room reached the cell the current tutorial step expects, and
    /// either advances the tutorial UI or re-enables panning.
    /// </summary>
    void TutorialSteps()
    {
        string _tutorialStep = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
        if (securityRoom)
        {
            if (_tutorialStep.Equals("Security-Room"))
            {
                // The security room step completes only at cell (4, 5).
                if (gridItem.xCell == 4 && gridItem.yCell == 5)
                {
                    this.baseBuilderUIhandler.tutorialController.DismissTutorialViewExternally();
                    roomLayoutHandler.Spawn_Tutorial_room_hint(false, false);
                    GameManager.Instance.uiManager.HomeClick();
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
                    partitionHandler.ArrowForSecurityRoom(false);
                }
                else
                {
                    this.cameraFollowAndZoom.PanStatus = true;
                }
            }
        }
        else
        {
            if (_tutorialStep.Contains("StoreRoom-Confirm"))
            {
                // The store room step completes only at cell (5, -4); otherwise the hand hint is
                // shown again.
                if (gridItem.xCell == 5 && gridItem.yCell == -4)
                {
                    this.baseBuilderUIhandler.tutorialController.allowObjectMove = false;

                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.SetActive(true);
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.dailougeView.SetActive(true);
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.dailougeTapText.gameObject.SetActive(false);
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.dailougeView.GetComponent<Image>().raycastTarget = false;
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.0f);
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.0f);
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(90, 400.0f);
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.transform.eulerAngles = new Vector3(0, 0, -211f);

                }
                else
                {
                    roomLayoutHandler.Tutorial_Room_ShowHandAnimation();
                }
            }
            else
            {
                if (gridItem.gridItemModel.ID == 0)// if is the agent room
                {
                    if (_tutorialStep.Equals("Agent-Aware-3"))
                    {
                        // The room with ID 0 completes its step at any of cells (1, 5), (4, 6) or
                        // (0, 7).
                        if ((gridItem.xCell == 1 && gridItem.yCell == 5) || (gridItem.xCell == 4 && gridItem.yCell == 6) || (gridItem.xCell == 0 && gridItem.yCell == 7))
                        {
                            this.baseBuilderUIhandler.tutorialController.DismissTutorialViewExternally();
                            roomLayoutHandler.Spawn_Tutorial_room_hint(false, false);
                            GameManager.Instance.uiManager.HomeClick();
                            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
                        }
                        else
                        {
                            this.cameraFollowAndZoom.PanStatus = true;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Frames the room, then finishes a pending add once by creating the current item model at the
    /// origin of the selected room base and clearing the pulse highlight.
    /// </summary>
    public void MoveCameraToThisRoom(bool pan_status)
    {
        SendCameraToThisPos(pan_status);

        if (this.ADDING_PROCEDURE)
        {
            if (roomLayoutHandler.currentItemModelInUse != null)
            {
                BaseBuilderLoader.Instance.roomLayoutHandler.selectedRoomBase.CreateProp(roomLayoutHandler.currentItemModelInUse, Vector2.zero, false, 1 );
            }
            partitionHandler.PulseHighlightColor(clearColor);
            this.ADDING_PROCEDURE = false;
        }
    }
    /// <summary>
    /// With panning the camera keeps its current zoom; otherwise it moves to maxZoomDistance. In
    /// spectate mode the max zoom is computed from the full footprint (twice the half offsets) and
    /// the upgrade panel is sized afterwards.
    /// </summary>
    public void SendCameraToThisPos(bool panning = false)
    {
        if (this.roomLayoutHandler.gestureRecogniser.spectate)
        {
            this.cameraFollowAndZoom.CameraMaxZoomCalculator(new Vector2(this.xToCenterOffset * 2.0f, yToCenterOffset * 2.0f));
        }
        Vector3 targetPosition;
        if (panning)
        {
            targetPosition = new Vector3(this.cameraZoomPos.x, this.cameraZoomPos.y, this.cameraFollowAndZoom.thisCamTransform.position.z);

        }
        else
        {
            targetPosition = new Vector3(this.cameraZoomPos.x, this.cameraZoomPos.y, this.cameraFollowAndZoom.maxZoomDistance);
        }

        this.cameraFollowAndZoom.GoToPosition(targetPosition);
        if (this.roomLayoutHandler.gestureRecogniser.spectate)
        {
            StartCoroutine("WorldToScreenMaping");
        }
        if (roomLayoutHandler != null)
        {
            this.roomLayoutHandler.last_propLayoutHandler_showing_Grid = this.childPropLayoutHandler;
        }
    }

    /// <summary>
    /// Skips the object already shown in the panel; otherwise hides the panel, stops enemy
    /// locomotion and its random timer, and waits for the camera to stop roaming before measuring.
    /// </summary>
    IEnumerator WorldToScreenMaping()
    {
        if (this.baseBuilderUIhandler.currentSelectedGridItem == this.gridItem)
        {
            yield break;
        }
        this.baseBuilderUIhandler.UpgradePanelControl(false);
        if (this.elementType == ElementType.Enemy)
        {
            enemyScript.LocomotionStatus(false, true);
            this.enemyScript.timeManger.RemoveTimer(enemyScript.RandomEnemyStateChange);
        }
        yield return new WaitUntil(() => !cameraFollowAndZoom.isRoaming);
        // Screen rectangle from the pivot to the pivot plus 2.1 times the half offsets; dividing
        // by the canvas scale turns pixels into canvas units, so 200 px at scale 2 becomes 100.
        Vector3 rightTop = this.mainCam.WorldToScreenPoint(new Vector2(this.transform.position.x + (xToCenterOffset * spectate_offset), transform.position.y + (yToCenterOffset * spectate_offset)));
        Vector3 leftBottom = this.mainCam.WorldToScreenPoint(this.transform.position);
        float _w = Mathf.Abs(rightTop.x - leftBottom.x);
        float _h = Mathf.Abs(rightTop.y - leftBottom.y);
        float _cachedCanvasScale = MainCanvas.MainCanvasInstance.transform.localScale.x;
        Vector2 _size = new Vector2(_w, _h) * (1f / _cachedCanvasScale);
        this.baseBuilderUIhandler.UpgradePanelSetter(_size, this.gridItem);
    }
    /// <summary>
    /// Reports whether a pointer position lies outside the allowed cells of the object's grid and
    /// stores the answer in outside_room. Free-flow objects always count as outside; objects
    /// without PropMobility, and lifts without intra-chamber mobility, never do.
    /// </summary>
    bool PropMobilityCheck(Vector2 mousePos, bool isFromDrag = false)
    {
        if (free_flow)
        {
            return true;
        }
        if (propMobility == null || (elementType == ElementType.Lift && !liftScript.intra_chamber_mobility))
        {
            return false;
        }

        int xCell = 0;
        int yCell = 0;
        GridSystem gridsystem = gridItem._gridSystem;
        gridsystem.SetGridSystemBounds();
        // Cells are found by truncation toward zero: start corner (0, 0), cell size 5 and pointer
        // (23, 12) give (4, 2), then the grab offset (1, 0) gives (3, 2).
        Vector2 relativePosition = mousePos - gridsystem.StartCorner;
        xCell = (int)(relativePosition.x / gridsystem.CellSize.x);
        yCell = (int)(relativePosition.y / gridsystem.CellSize.y);

        xCell = xCell - (int)this.xOffset;
        yCell = yCell - (int)this.yOffset;

        int y_height = 0;
        if (isFromDrag)
        {
            y_height = 4;
        }
        else
        {
            y_height = y_height_for_clamping;
        }
        // Outside means left of the boundOffset limit, the object's right edge past the grid
        // width, a row of -3 or below, or a row above the limit (4 during a drag, 20 otherwise).
        if ((xCell < boundOffset / 1.5f || (xCell + gridItem.numCellsX) > gridsystem.numCellsX || (yCell < -2.5) || yCell > y_height))
        {
            return outside_room = true;
        }
        else
        {
            return outside_room = false;
        }
    }
    /// <summary>
    /// Picks one of three sentry gun layouts by cell x: below 20 uses the left mesh with only the
    /// right range, above 72 (45 on a 60-cell-wide grid) uses the right mesh with only the left
    /// range, otherwise the centre mesh with both ranges; e.g. x 50 on a 60-cell grid picks the
    /// right layout. The collider offset moves with each layout.
    /// </summary>
    public void SentryGunPositioner(int xpos)
    {
        int rightPOS = 72;
        if (gridItem.gridSystem.numCellsX == 60)
        {
            rightPOS = 45;
        }
        if (xpos < 20)
        {
            sentryGunRotatable.localPosition = new Vector2(5.6f, 0);
            leftRange.gameObject.SetActive(false);
            rightRange.gameObject.SetActive(true);
            rightRange.localPosition = new Vector2(12.23f, rightRange.localPosition.y);
            sentryGunAnimatedArrows.localPosition = new Vector2(2.33f, -0.31f);
            sentryGunMeshFilter.mesh = sentryGunLeftMesh;
            boxCollider.offset = new Vector2(8, 4.5f);
        }
        else if (xpos > rightPOS)
        {
            sentryGunRotatable.localPosition = new Vector2(43.35f, 0f);
            leftRange.gameObject.SetActive(true);
            rightRange.gameObject.SetActive(false);
            leftRange.localPosition = new Vector2(37.89f, rightRange.localPosition.y);
            sentryGunAnimatedArrows.localPosition = new Vector2(37.6f, -0.48f);
            sentryGunMeshFilter.mesh = sentryGunRightMesh;
            boxCollider.offset = new Vector2(43f, 4.5f);
        }
        else
        {
            sentryGunRotatable.localPosition = new Vector2(24.77f, 0f);
            leftRange.gameObject.SetActive(true);
            rightRange.gameObject.SetActive(true);
            leftRange.localPosition = new Vector2(14.8f, rightRange.localPosition.y);
            rightRange.localPosition = new Vector2(39.11f, rightRange.localPosition.y);
            sentryGunAnimatedArrows.localPosition = new Vector2(19.87f, -0.48f);
            sentryGunMeshFilter.mesh = sentryGunCenteralMesh;
            boxCollider.offset = new Vector2(25, 4.5f);
        }
    }

    /// <summary>
    /// Inclusive tolerance: values exactly allowedGap apart count as equal.
    /// </summary>
    private bool ApproxEqual(int a, int b, int allowedGap)
    {
        if (Mathf.Abs(a - b) <= allowedGap)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Float version, also inclusive: 10.005 and 10 with a gap of 0.01 are equal.
    /// </summary>
    private bool ApproxEqual(float a, float b, float allowedGap)
    {
        if (Mathf.Abs(a - b) <= allowedGap)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
