/*
 * Places a base-builder object on a GridSystem, keeps its saved GridItemModel in sync with where
 * it sits and what it contains, and runs its intel income and timed upgrades. Snap and position
 * methods turn pointer points into clamped cell indices, move the transform and ask the grid to
 * recheck overlaps. Room instances act as containers, and child items call back into them to add
 * or remove prop, balcony, wall, enemy and elevator data in the session's inactive base. Intel and
 * upgrades are driven by one-second timers on GameManager's time manager. Each tick removes its
 * own timer and then re-arms it, and the isUnderUpgrade flag pauses intel while an upgrade runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An object placed on a base builder grid: handles snapping to cells,
/// saving its layout data, intel generation and collection, and upgrades
/// </summary>
public class GridItem : MonoBehaviour
{
    [Header("Grid Position")]
    public int xCell;
    public int yCell;

    [Header("Type Of Object")]
    public ElementType element_type;
    public BehaviourType behaviourType;

    [Header("Intel")]
    public TextMesh txtNormalIntelText;
    /// <summary>
    /// Sprites swapped onto intelIcon by OnUpdateIntel: green while session storage has room, red
    /// once it is full.
    /// </summary>
    public Sprite redIntelSpr;
    public Sprite greenIntelSpr;
    public SpriteRenderer intelIcon;
    public GameObject blastItem;
    public GameObject repairIconObject;

    [HideInInspector]
    public CustomDragHandler customDrag;
    [HideInInspector]
    public GridSystem _gridSystem;
    [HideInInspector]
    public PropRules propRulesRef;
    [HideInInspector]
    public MBEnemyPlacementRules enemyPlacement;
    [HideInInspector]
    public UpgradeInfoModal currentObjectUpgradeModal;
    [HideInInspector]
    public BoxCollider2D thisCollider;
    [HideInInspector]
    public TextMesh timerTextMesh;
    [HideInInspector]
    public GameObject upgradationGO;
    [HideInInspector]
    public GameObject upgradeCompleteGO;
    [HideInInspector]
    public int gridUnlockLevel;
    [HideInInspector]
    public bool is_from_inventory;

    /// <summary>
    /// Intel accumulated since gridItemModel.timestamp plus any carried-over remainder, capped at
    /// the current level's maxStorage. It is recomputed by CalculateGeneratedIntel and paid out by
    /// CollectIntelClick.
    /// </summary>
    public long generatedIntel;
    public GridItemModel gridItemModel;

    private InventoryPopulator inventoryPopulator;
    private PropMobility propMobility;
    private SecurityRoom computerInstance;
    /// <summary>
    /// Spawned collection-effect icons still alive, so OnDestroy can remove them if the object dies
    /// mid-animation.
    /// </summary>
    private List<GameObject> animationIntelIcons;
    private Bounds sizeBounds;
    private GameObject intel;
    /// <summary>
    /// World z captured once in Awake and reapplied by SetItemPosition, so moving an item never
    /// changes its draw layer.
    /// </summary>
    private int z_depth;
    private int prevXCell;
    private int prevYCell;
    private bool isObjectSelected;
    /// <summary>
    /// True only while StartIntelAnimation runs. OnDestroy uses it to restore the HUD intel display
    /// the animation had altered.
    /// </summary>
    private bool isCollectionAnimStarted;
    /// <summary>
    /// Set on the first upgrade timer tick and cleared in OnUpgradeFinish. While it is true, intel
    /// calculation, icon display and score-driven sprite updates are suppressed.
    /// </summary>
    private bool isUnderUpgrade;

    [Header("Cell Size")]
    public int numCellsX = 1;
    public int numCellsY = 1;

    private string string_entryRoomCollisionCollider = "EntryRoomCollisionCollider";
    private string string_freeFlow = "FreeFlow";

    public Vector2 Size
    {
        get { return Bounds.size; }
    }

    /// <summary>
    /// Recomputed from the collider on every access, so Size and Position always reflect the
    /// current transform.
    /// </summary>
    public Bounds Bounds
    {
        get { return BoundCalculator(); }
    }

    /// <summary>
    /// Bottom-left corner of the bounds. UpdateSavedModel stores it as the model's world position.
    /// </summary>
    public Vector2 Position
    {
        get { return Bounds.min; }
    }

    /// <summary>
    /// Lazily resolved from the parent for items without PropMobility. Items with PropMobility get
    /// it once in Awake, and this getter never looks it up for them.
    /// </summary>
    public GridSystem gridSystem
    {
        get
        {
            if (_gridSystem == null && propMobility == null)
            {
                _gridSystem = transform.parent.GetComponent<GridSystem>();
            }
            return _gridSystem;
        }
    }

    public bool IsOverlapping
    {
        get { return gridSystem.IsOverlapping(this); }
    }

    private void Awake()
    {
        thisCollider = GetComponent<BoxCollider2D>();
        propMobility = GetComponent<PropMobility>();
        sizeBounds = new Bounds();

        if (propMobility != null)
        {
            _gridSystem = transform.parent.GetComponent<GridSystem>();
        }

        // Cast truncates toward zero, so a starting z of -2.7 is stored as -2.
        z_depth = (int)transform.position.z;
    }

    private void Start()
    {
        propRulesRef = GetComponent<PropRules>();
        enemyPlacement = GetComponent<MBEnemyPlacementRules>();
        customDrag = GetComponent<CustomDragHandler>();
        animationIntelIcons = new List<GameObject>();

        // Only items with a positive recurring intel income get a collect click handler and a
        // score subscription. OnDestroy unhooks them under the same test.
        if (currentObjectUpgradeModal != null && currentObjectUpgradeModal.recurringIncom.intel > 0)
        {
            CalculateGeneratedIntel(currentObjectUpgradeModal);
            txtNormalIntelText.transform.parent.GetComponent<Clickable>().OnClick += CollectIntelClick;
            GameManager.Instance.gameSessionHandler.OnUpdateScore += OnUpdateIntel;
            // A non-zero intel argument makes OnUpdateIntel choose the green or red sprite right
            // away, instead of waiting for the first real score change.
            OnUpdateIntel(0, 1L, 0, 0);
        }

        InitUpgradeProcess();

        // The inventory strip is found by a fixed hierarchy path. SaveToInventry uses it to show
        // returned items.
        Transform inventoryContent = MainCanvas.MainCanvasInstance.transform.Find("BaseBuilderOptions/InventoryBottom/Viewport/content");
        if (inventoryContent != null)
        {
            inventoryPopulator = inventoryContent.GetComponent<InventoryPopulator>();
        }

        if (gridItemModel != null)
        {
            // These two object codes carry a security-system child whose indicators
            // CalculateGeneratedIntel keeps updated.
            if (gridItemModel.objectCode == "o13" || gridItemModel.objectCode == "o14")
            {
                computerInstance = transform.Find("CMP_SecuritySystem").GetComponent<SecurityRoom>();
            }
        }
    }

    private void OnDestroy()
    {
        // Checked because GameManager may already be gone when the scene is torn down.
        if (GameManager.Instance != null && GameManager.Instance.timeManager != null)
        {
            GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);
        }

        if (currentObjectUpgradeModal != null && currentObjectUpgradeModal.recurringIncom.intel > 0)
        {
            txtNormalIntelText.transform.parent.GetComponent<Clickable>().OnClick -= CollectIntelClick;

            if (GameManager.Instance != null)
            {
                GameManager.Instance.gameSessionHandler.OnUpdateScore -= OnUpdateIntel;
                GameManager.Instance.timeManager.RemoveTimer(updateIntel);
            }
        }

        // If the collection animation was interrupted, this puts the HUD intel text back to the
        // session value and stops the glow and animator it had switched on.
        if (isCollectionAnimStarted)
        {
            HudView hudView = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>();
            hudView.intelAnim.GetComponent<Animator>().enabled = false;
            hudView.intelGlow.SetActive(false);
            hudView.intelText.text = GameManager.Instance.gameSessionHandler.intel.ToString();
            hudView.intelText.enabled = true;
            hudView.intelText.transform.GetChild(0).GetComponent<Text>().text = string.Empty;

            if (animationIntelIcons != null)
            {
                foreach (GameObject icon in animationIntelIcons)
                {
                    Destroy(icon);
                }
            }
        }
    }

    /// <summary>
    /// Rooms use their collider bounds, other items use their cell size
    /// </summary>
    private Bounds BoundCalculator()
    {
        if (element_type == ElementType.Room)
        {
            return thisCollider.bounds;
        }

        sizeBounds.center = thisCollider.bounds.center;
        sizeBounds.extents = new Vector2(numCellsX / 2, numCellsY / 2);
        sizeBounds.min = new Vector2(thisCollider.bounds.center.x - numCellsX / 2, thisCollider.bounds.min.y);
        sizeBounds.size = new Vector2(numCellsX, numCellsY);
        return sizeBounds;
    }

    public void ResetIntelForInventoryObject()
    {
        // Only applies to intel producers just placed from inventory. Discarding the stored
        // remainder and restarting the clock from server time means time spent in inventory earns
        // nothing.
        if (currentObjectUpgradeModal != null && currentObjectUpgradeModal.recurringIncom.intel > 0 && is_from_inventory)
        {
            gridItemModel.previouslyRemainedIntel = 0L;
            gridItemModel.timestamp = ServerTimer.Instance.ServerTimeStamp;
            CalculateGeneratedIntel(currentObjectUpgradeModal);
        }
    }

    public void UpdateGridPosition(Vector2 gridPos)
    {
        // Called during setup before a grid exists, in which case the cells are left untouched.
        if (gridSystem == null)
        {
            return;
        }

        xCell = (int)gridPos.x;
        yCell = (int)gridPos.y;
        SetItemPosition();
        gridSystem.CheckForObjectsOverlap();
    }

    /// <summary>
    /// Moves along one axis chosen by name ("X"/"x" or "Y"/"y"). Any other name changes no cell but
    /// still repositions and rechecks overlaps.
    /// </summary>
    public void UpdateGridPosition(int value, string name)
    {
        if (name == "X" || name == "x")
        {
            xCell = value;
        }
        else if (name == "Y" || name == "y")
        {
            yCell = value;
        }

        SetItemPosition();
        gridSystem.CheckForObjectsOverlap();
    }

    /// <summary>
    /// Unlike SnapToGrid, this applies no grid-edge clamp. Only the item's PropRules or enemy
    /// placement rules constrain the requested cell.
    /// </summary>
    public void UpdateGridPositionRotatable(Vector2 gridPos)
    {
        xCell = (int)gridPos.x;
        yCell = (int)gridPos.y;

        if (propRulesRef != null)
        {
            Vector2 clamped = propRulesRef.CheckClamping(xCell, yCell);
            xCell = (int)clamped.x;
            yCell = (int)clamped.y;
        }
        else if (enemyPlacement != null)
        {
            Vector2 checkedPosition = enemyPlacement.CheckPosition(xCell, yCell);
            xCell = (int)checkedPosition.x;
            yCell = (int)checkedPosition.y;
        }

        SetItemPosition();
        gridSystem.CheckForObjectsOverlap();
    }

    /// <summary>
    /// Computes and stores the target cell without moving the transform or checking overlaps, so
    /// callers can preview a snap. Only PropRules further adjust it; enemy rules are not consulted
    /// here.
    /// </summary>
    public Vector2 SnapToGridPoint(Vector2 _point)
    {
        Vector2 local = _point - gridSystem.StartCorner;
        // The int cast truncates toward zero, so a point half a cell left of the corner (local
        // -0.5) maps to cell 0, not -1.
        xCell = (int)(local.x / gridSystem.CellSize.x);
        yCell = (int)(local.y / gridSystem.CellSize.y);

        // Rooms occupy negative rows below the start corner. For example, a 2-row room on a grid
        // where gridUnlockLevel is 4 gets yCell clamped to -4..-3, so the room's top edge stays
        // one row below the corner.
        if (element_type == ElementType.Room)
        {
            xCell = Mathf.Clamp(xCell, 0, gridSystem.numCellsX - numCellsX);

            // With 10 or more rows in the session, rooms may use the grid's full negative height.
            // Otherwise they are limited to the unlocked rows.
            if (GameManager.Instance.gameSessionHandler.gameSession.gsRows >= 10)
            {
                yCell = Mathf.Clamp(yCell, -gridSystem.numCellsY, -numCellsY - 1);
            }
            else
            {
                yCell = Mathf.Clamp(yCell, -gridSystem.numCellsY + (gridSystem.numCellsY - gridUnlockLevel), -numCellsY - 1);
            }
        }
        else
        {
            // For non-room items, with a 10x8 grid and a 2x2 item, x ends in 0..8 and y in 0..5.
            xCell = Mathf.Clamp(xCell, 0, gridSystem.numCellsX - numCellsX);
            yCell = Mathf.Clamp(yCell, 0, gridSystem.numCellsY - 1 - numCellsY);
        }

        if (propRulesRef != null)
        {
            Vector2 clamped = propRulesRef.CheckClamping(xCell, yCell);
            xCell = (int)clamped.x;
            yCell = (int)clamped.y;
        }

        return new Vector2(xCell, yCell);
    }

    /// <summary>
    /// Snaps using non-room clamping regardless of element_type, then applies prop or enemy rules,
    /// moves the transform and rechecks overlaps.
    /// </summary>
    public void SnapToGrid(Vector2 point)
    {
        Vector2 local = point - gridSystem.StartCorner;
        xCell = (int)(local.x / gridSystem.CellSize.x);
        yCell = (int)(local.y / gridSystem.CellSize.y);

        xCell = Mathf.Clamp(xCell, 0, gridSystem.numCellsX - numCellsX);
        yCell = Mathf.Clamp(yCell, 0, gridSystem.numCellsY - 1 - numCellsY);

        if (propRulesRef != null)
        {
            Vector2 clamped = propRulesRef.CheckClamping(xCell, yCell);
            xCell = (int)clamped.x;
            yCell = (int)clamped.y;
        }
        else if (enemyPlacement != null)
        {
            Vector2 checkedPosition = enemyPlacement.CheckPosition(xCell, yCell);
            xCell = (int)checkedPosition.x;
            yCell = (int)checkedPosition.y;
        }

        SetItemPosition();
        gridSystem.CheckForObjectsOverlap();
    }

    /// <summary>
    /// The offset is in cells and is subtracted after conversion. For example, a pointer over cell
    /// 7 with an offset of 2 puts the item's origin at cell 5, so the point grabbed inside the item
    /// stays under the pointer.
    /// </summary>
    public void SnapToGrid(Vector2 point, Vector2 offset)
    {
        Vector2 local = point - gridSystem.StartCorner;
        xCell = (int)(local.x / gridSystem.CellSize.x);
        yCell = (int)(local.y / gridSystem.CellSize.y);
        xCell -= (int)offset.x;
        yCell -= (int)offset.y;

        if (element_type == ElementType.Room)
        {
            xCell = Mathf.Clamp(xCell, 0, gridSystem.numCellsX - numCellsX);

            if (GameManager.Instance.gameSessionHandler.gameSession.gsRows >= 10)
            {
                yCell = Mathf.Clamp(yCell, -gridSystem.numCellsY, -numCellsY - 1);
            }
            else
            {
                // This is the same bound SnapToGridPoint reaches: rooms cannot go deeper than
                // gridUnlockLevel rows.
                yCell = Mathf.Clamp(yCell, -gridUnlockLevel, -numCellsY - 1);
            }
        }
        else
        {
            xCell = Mathf.Clamp(xCell, 0, gridSystem.numCellsX - numCellsX);
            yCell = Mathf.Clamp(yCell, 0, gridSystem.numCellsY - 1 - numCellsY);
        }

        if (propRulesRef != null)
        {
            Vector2 clamped = propRulesRef.CheckClamping(xCell, yCell);
            xCell = (int)clamped.x;
            yCell = (int)clamped.y;
        }
        else if (enemyPlacement != null)
        {
            Vector2 checkedPosition = enemyPlacement.CheckPosition(xCell, yCell);
            xCell = (int)checkedPosition.x;
            yCell = (int)checkedPosition.y;
        }

        SetItemPosition();
        gridSystem.CheckForObjectsOverlap();
    }

    private void CheckForGridChange()
    {
        prevXCell = xCell;
        prevYCell = yCell;
    }

    /// <summary>
    /// Converts cells back to world space as StartCorner plus cell times CellSize. Without a grid,
    /// x and y stay at 0 and only the saved z is kept.
    /// </summary>
    public void SetItemPosition()
    {
        Vector3 position = new Vector3();

        if (gridSystem != null)
        {
            position.x = gridSystem.StartCorner.x + xCell * gridSystem.CellSize.x;
            position.y = gridSystem.StartCorner.y + yCell * gridSystem.CellSize.y;
        }

        position.z = z_depth;
        transform.position = position;
        CheckForGridChange();
    }

    public void DisableGridLayout()
    {
        GridSystem childGrid = transform.GetComponentInChildren<GridSystem>();
        if (childGrid != null)
        {
            childGrid.RemoveGridLayout();
        }
    }

    /// <summary>
    /// Only in room-props edit mode does the layout handler switch to this room's
    /// PropsLayoutHandler, so props placed next land in this room.
    /// </summary>
    public void SetCurrentlySelectedRoom()
    {
        if (BaseBuilderLoader.Instance.roomLayoutHandler.layOutMode == LayoutEditMode.RoomProps)
        {
            BaseBuilderLoader.Instance.roomLayoutHandler.propsLayoutHandler = gameObject.GetComponentInChildren<PropsLayoutHandler>();
        }
    }

    /// <summary>
    /// Three paths. A room removes its own data. A free-flow item is returned to inventory only if
    /// it came from there. Any other item asks the room that owns its grid to drop its data. Every
    /// path except the entry-room collider then leaves the grid and is reported to the session.
    /// </summary>
    public void Delete(ElementType _type)
    {
        if (_type == ElementType.Room)
        {
            RemoveGridItemData(this, _type, true);
        }
        else if (transform.parent.name == string_freeFlow)
        {
            if (is_from_inventory)
            {
                SaveToInventry(gridItemModel, element_type, this, true);
            }
        }
        else
        {
            if (transform.name == string_entryRoomCollisionCollider)
            {
                // The entry room's collision collider is never deleted, and it returns before
                // anything is removed from the grid or session.
                return;
            }

            gridSystem.transform.parent.GetComponent<GridItem>().RemoveGridItemData(this, element_type, true);
        }

        gridSystem.Items.Remove(this);

        // The session only receives the identifying fields (asset, category, object code, level),
        // not the item's ID.
        InventoryModel removedObject = new InventoryModel();
        removedObject.assetName = gridItemModel.assetName;
        removedObject.categoryCode = gridItemModel.categoryCode;
        removedObject.objectCode = gridItemModel.objectCode;
        removedObject.objectLevel = gridItemModel.objectLevel;
        GameManager.Instance.gameSessionHandler.RemoveBaseObject(removedObject);
    }

    private List<GridItemModel> PropCostReturn()
    {
        List<GridItemModel> props = new List<GridItemModel>();
        RoomModel room = (RoomModel)gridItemModel;

        foreach (RoomPropModel prop in room.roomPropsList)
        {
            props.Add(prop);
        }

        return props;
    }

    /// <summary>
    /// Writes the current world position and cell into the existing model before any replacement.
    /// When a model is passed, it is swapped in and the upgrade info for its level is looked up
    /// again, which is how a level change picks up new income and storage values.
    /// </summary>
    public void UpdateSavedModel(GridItemModel model = null)
    {
        if (gridItemModel != null)
        {
            gridItemModel.position = Position;
            gridItemModel.gridPosition = new Vector3(xCell, yCell, 0f);

            // Partitioned rooms also push their new position to enemy rules and staircase doors
            // inside them, since those children record their parent's grid position.
            if (GetComponent<PartitionHandler>() != null)
            {
                PropsLayoutHandler layoutHandler = GetComponent<PartitionHandler>().propLayoutHandler;

                foreach (MBEnemyPlacementRules enemyRules in layoutHandler.GetComponentsInChildren<MBEnemyPlacementRules>())
                {
                    enemyRules.SetParentData();
                }

                foreach (StaircaseDoor staircaseDoor in layoutHandler.GetComponentsInChildren<StaircaseDoor>())
                {
                    staircaseDoor.UpdateParentGridPos();
                }
            }
        }

        if (model != null)
        {
            gridItemModel = model;
            int level = gridItemModel.objectLevel;

            if (!string.IsNullOrEmpty(gridItemModel.categoryCode) && !string.IsNullOrEmpty(gridItemModel.objectCode))
            {
                currentObjectUpgradeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel.categoryCode, gridItemModel.objectCode, level);
            }
        }
    }

    /// <summary>
    /// Called on a room to register a child's model. Each list gets the model only if it is not
    /// already present, so repeated saves do not duplicate entries.
    /// </summary>
    public void SaveRoomElement(GridItemModel model, ElementType _type = ElementType.None)
    {
        if (gridItemModel == null)
        {
            return;
        }

        switch (_type)
        {
            // Lifts and staircases are not stored in the room's model.
            case ElementType.Lift:
            case ElementType.Staircase:
                return;

            case ElementType.Balcony:
                RoomModel balconyRoom = (RoomModel)gridItemModel;
                if (!balconyRoom.balconyList.Contains((BalconyModel)model))
                {
                    balconyRoom.balconyList.Add((BalconyModel)model);
                }
                break;

            // Enemies are kept in the base-wide enemy list, not in the room.
            case ElementType.Enemy:
                List<EnemyModel> enemies = GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.enemies;
                if (!enemies.Contains((EnemyModel)model))
                {
                    enemies.Add((EnemyModel)model);
                }
                break;

            // Any other type is treated as a room prop, so the model must be a RoomPropModel.
            default:
                RoomModel room = (RoomModel)gridItemModel;
                if (!room.roomPropsList.Contains((RoomPropModel)model))
                {
                    room.roomPropsList.Add((RoomPropModel)model);
                }
                break;
        }
    }

    /// <summary>
    /// Called on a balcony item, whose own model must be a BalconyModel.
    /// </summary>
    public void UpdateBalconyData(Direction direction, Vector3 _balconyPosition, bool _ladderAvailable, int floorNumber)
    {
        if (gridItemModel != null)
        {
            BalconyModel balcony = (BalconyModel)gridItemModel;
            balcony.direction = direction;
            balcony.ladderAvailable = _ladderAvailable;
            balcony.gridPosition = _balconyPosition;
            balcony.floorNumber = floorNumber;
        }
    }

    /// <summary>
    /// Called on the containing item, with grid_Item being the one removed. A purchased item being
    /// deleted goes back to inventory first, and that happens even when this container has no model
    /// of its own.
    /// </summary>
    public void RemoveGridItemData(GridItem grid_Item, ElementType _type, bool calledByDelete = false)
    {
        GridItemModel itemModel = grid_Item.gridItemModel;

        if (itemModel.isPurchased && calledByDelete)
        {
            SaveToInventry(itemModel, _type, grid_Item, false);
        }

        if (gridItemModel == null)
        {
            return;
        }

        switch (_type)
        {
            // Removing a room also removes any elevator stops and enemies that reference it.
            case ElementType.Room:
                GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.roomsList.Remove((RoomModel)itemModel);
                RemoveElevatorStopData((RoomModel)itemModel);
                RemoveEnemyData((RoomModel)itemModel);
                break;

            case ElementType.Prop:
                RoomModel propRoom = (RoomModel)gridItemModel;
                propRoom.roomPropsList.Remove((RoomPropModel)itemModel);
                break;

            case ElementType.Balcony:
                RoomModel balconyRoom = (RoomModel)gridItemModel;
                balconyRoom.balconyList.Remove((BalconyModel)itemModel);
                break;

            case ElementType.Enemy:
                GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.enemies.Remove((EnemyModel)itemModel);
                break;
        }
    }

    /// <summary>
    /// Scans each elevator for stops whose parentGridPosition matches the room. An "o16" stop, or
    /// any match on a two-stop elevator, returns that stop to inventory and drops the whole
    /// elevator. Otherwise only the stop is removed. For example, a three-stop elevator losing one
    /// stop keeps two, while a two-stop elevator is removed entirely.
    /// </summary>
    private void RemoveElevatorStopData(RoomModel room_model)
    {
        List<ElevatorModel> elevators = GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.elevators;

        for (int i = 0; i < elevators.Count; i++)
        {
            List<StopModel> stops = elevators[i].stops;

            for (int j = 0; j < stops.Count; j++)
            {
                if (stops[j].parentGridPosition != room_model.gridPosition)
                {
                    continue;
                }

                if (stops[j].objectCode == "o16")
                {
                    SaveToInventry(stops[j], ElementType.None, null, false);
                    elevators.Remove(elevators[i]);
                    // Steps back after removing an elevator so the next one, which has shifted
                    // into slot i, is not skipped.
                    i--;
                    break;
                }
                else if (stops.Count == 2)
                {
                    SaveToInventry(stops[j], ElementType.None, null, false);
                    elevators.Remove(elevators[i]);
                    i--;
                    break;
                }
                else
                {
                    elevators[i].stops.Remove(stops[j]);
                    // Steps back after removing a stop so the following stop, shifted into slot j,
                    // is still checked.
                    j--;
                }
            }
        }
    }

    private void RemoveEnemyData(RoomModel roomMod)
    {
        List<EnemyModel> enemies = GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.enemies;

        // Iterates backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            // Enemies are matched against the room's saved world position, not its grid cell.
            if (enemies[i].parentGridPosition == roomMod.position)
            {
                enemies.RemoveAt(i);
            }
        }
    }

    public void AddWallsData(WallsModel model)
    {
        if (gridItemModel != null)
        {
            RoomModel room = (RoomModel)gridItemModel;
            room.wallsList.Add(model);
        }
    }

    /// <summary>
    /// Removes the first wall on the given floor facing the given direction. If none matches, the
    /// list is left unchanged.
    /// </summary>
    public void RemoveWallData(Direction type, int floorNum)
    {
        if (gridItemModel != null)
        {
            RoomModel room = (RoomModel)gridItemModel;
            WallsModel wall = room.wallsList.Find(item => item.floorNumber == floorNum && item.direction == type);
            room.wallsList.Remove(wall);
        }
    }

    /// <summary>
    /// Merges the returned item into the session inventory. If an entry with the same objectCode
    /// and objectLevel exists, its count goes up and the item's ID is appended to extraIDs.
    /// Otherwise a new entry is created and added to the inventory UI.
    /// </summary>
    private void SaveToInventry(GridItemModel itemModel, ElementType _element_type = ElementType.None, GridItem _grid_Item = null, bool free_flow = false)
    {
        if (!free_flow && !CheckElevatorSystem(_grid_Item))
        {
            return;
        }

        List<InventoryModel> inventory = GameManager.Instance.gameSessionHandler.gameSession.inventory;

        if (inventory.Count == 0)
        {
            InventoryModel newEntry = new InventoryModel();
            newEntry.assetName = itemModel.assetName;
            newEntry.categoryCode = itemModel.categoryCode;
            newEntry.objectCode = itemModel.objectCode;
            newEntry.objectLevel = itemModel.objectLevel;
            newEntry.ID = itemModel.ID;
            inventory.Add(newEntry);
            // When the inventory was empty, the populator is initialised before the first entry is
            // added to it.
            inventoryPopulator.Initialise();
            inventoryPopulator.IndividualAdder(newEntry);
            return;
        }

        for (int i = 0; i < inventory.Count; i++)
        {
            if (inventory[i].objectCode == itemModel.objectCode && inventory[i].objectLevel == itemModel.objectLevel)
            {
                inventory[i].count++;
                inventory[i].extraIDs.Add(itemModel.ID.ToString());
                inventoryPopulator.UpdateIndividualItemCount(inventory[i]);
                break;
            }

            // Reaching the last index without a match appends a new entry. The break stops the
            // loop before it visits the entry it just added.
            if (i == inventory.Count - 1)
            {
                InventoryModel newEntry = new InventoryModel();
                newEntry.assetName = itemModel.assetName;
                newEntry.categoryCode = itemModel.categoryCode;
                newEntry.objectCode = itemModel.objectCode;
                newEntry.objectLevel = itemModel.objectLevel;
                newEntry.ID = itemModel.ID;
                inventory.Add(newEntry);
                inventoryPopulator.IndividualAdder(newEntry);
                break;
            }
        }
    }

    private bool CheckElevatorSystem(GridItem gridItem)
    {
        if (gridItem == null)
        {
            return true;
        }

        return gridItem.element_type != ElementType.Lift || !gridItem.gridItemModel.isPurchased || true;
    }

    private bool FirstLiftAddedFromInventory(Lift _lift, GridItem gItem)
    {
        return _lift.elevator_ID == -1 && gItem.is_from_inventory && _lift.firstLiftAdded
            && (_lift.elevatorStaircaseControllerRef.underConstruction_Lift == null
                || _lift.elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift.Count == 1);
    }

    private bool FirstLiftAddedFromStore(Lift _lift, GridItem gItem)
    {
        return _lift.elevator_ID == -1 && !gItem.is_from_inventory && _lift.firstLiftAdded
            && (_lift.elevatorStaircaseControllerRef.underConstruction_Lift == null
                || _lift.elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift.Count == 1);
    }

    public void OnObjectSelected()
    {
        isObjectSelected = true;
        CalculateGeneratedIntel(currentObjectUpgradeModal);
    }

    public void OnObjectDeSelect()
    {
        isObjectSelected = false;

        if (GameManager.Instance != null)
        {
            GameManager.Instance.timeManager.RemoveTimer(updateIntel);
        }
    }

    /// <summary>
    /// Income is elapsed server seconds times the level's recurring intel divided by the master
    /// intelRate, plus the carried remainder. For example, 600 s at 30 intel with a rate of 60
    /// gives 300, plus a remainder of 20, for 320. Nothing is computed while upgrading, while a
    /// LevelManager instance exists, or without upgrade data or a text mesh.
    /// </summary>
    private void CalculateGeneratedIntel(UpgradeInfoModal upgradelModel)
    {
        if (isUnderUpgrade)
        {
            return;
        }

        if (LevelManager.Instance != null)
        {
            return;
        }

        if (upgradelModel == null || txtNormalIntelText == null)
        {
            return;
        }

        int elapsedSeconds = (int)(ServerTimer.Instance.ServerTimeStamp - gridItemModel.timestamp);
        generatedIntel = elapsedSeconds * upgradelModel.recurringIncom.intel / GameManager.Instance.skDataHolder.masterValues.intelRate + gridItemModel.previouslyRemainedIntel;

        // Once storage is full the value is capped and no timer is re-armed, so ticking stops
        // until the next collect or selection.
        if (generatedIntel > upgradelModel.maxStorage.intel)
        {
            generatedIntel = upgradelModel.maxStorage.intel;
        }
        else if (generatedIntel < 0L)
        {
            generatedIntel = 0L;
            // A negative result (server time behind the saved timestamp) shows 0 but keeps ticking
            // until time catches up.
            GameManager.Instance.timeManager.AddTimer(1f, updateIntel, null, TIMER_TYPE.Normal);
        }
        else
        {
            GameManager.Instance.timeManager.AddTimer(1f, updateIntel, null, TIMER_TYPE.Normal);
        }

        // Icons appear only from 10 intel upward. SetIntelIconStatus also forces them off below
        // 10.
        if (generatedIntel < 10L)
        {
            SetIntelIconStatus(false);
        }
        else if (!txtNormalIntelText.transform.parent.gameObject.activeSelf)
        {
            SetIntelIconStatus(true);
        }

        Transform gridParent = gridSystem.transform.parent;
        if (gridParent != null && gridParent.GetComponent<PartitionHandler>() != null)
        {
            // If the partition's combined green intel icon is showing, this item's own icon is
            // hidden so the two do not both show.
            if (gridParent.GetComponent<PartitionHandler>().chamber_green_intel_Icon.activeSelf)
            {
                SetIntelIconStatus(false);
            }
            else if (generatedIntel > 10L)
            {
                SetIntelIconStatus(true);
            }
        }

        if (computerInstance != null)
        {
            computerInstance.UpdateIntelIndicators(generatedIntel, upgradelModel.maxStorage.intel);
        }

        txtNormalIntelText.text = "+" + generatedIntel;

        // The selected object's panel mirrors the value. It is truncated to int for the UI call.
        if (isObjectSelected)
        {
            BaseBuilderLoader.Instance.roomLayoutHandler.OnUpdateGeneratedUI((int)generatedIntel);
        }
    }

    /// <summary>
    /// The requested status is overridden to hidden when there is under 10 intel, outside spectate
    /// mode, during an upgrade, or while an upgrade timestamp is pending.
    /// </summary>
    public void SetIntelIconStatus(bool status)
    {
        if (generatedIntel < 10L || !BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate || isUnderUpgrade || gridItemModel.upgradeTimeStamp > 0L)
        {
            status = false;
        }

        if (customDrag == null)
        {
            customDrag = GetComponent<CustomDragHandler>();
        }

        txtNormalIntelText.transform.parent.gameObject.SetActive(status);
    }

    /// <summary>
    /// Timer callback. The timer is removed first, and CalculateGeneratedIntel re-adds it when it
    /// should keep ticking, which gives one tick per second.
    /// </summary>
    private void updateIntel()
    {
        if (isUnderUpgrade)
        {
            return;
        }

        GameManager.Instance.timeManager.RemoveTimer(updateIntel);
        CalculateGeneratedIntel(currentObjectUpgradeModal);
    }

    /// <summary>
    /// Waits one second, then counts the HUD overlay text up from the session intel for about 1.6
    /// s. The value added is timer / 2.5 times the amount, so for 500 collected the count reaches
    /// roughly 320 before the real session total replaces it.
    /// </summary>
    private IEnumerator UpdateIntelValue(long generatedIntel)
    {
        if (isUnderUpgrade)
        {
            yield break;
        }

        yield return new WaitForSeconds(1f);

        long purchasedVal = generatedIntel;
        long currentValue = GameManager.Instance.gameSessionHandler.intel;
        float timer = 0f;
        HudView hudView = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>();
        Text intelText = hudView.intelText.transform.GetChild(0).GetComponent<Text>();

        while (timer <= 1.6f)
        {
            timer += Time.deltaTime;
            int val = (int)(timer / 2.5f * purchasedVal);
            intelText.text = (currentValue + val).ToString();
            yield return new WaitForEndOfFrame();
        }

        intelText.text = string.Empty;
        hudView.intelText.text = GameManager.Instance.gameSessionHandler.intel.ToString();
        hudView.intelText.enabled = true;
    }

    public void CollectIntelClick(GameObject go)
    {
        // During the tutorial, clicks on the collect icon do nothing on every path.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            if (customDrag == null)
            {
                customDrag = GetComponent<CustomDragHandler>();
            }

            if (customDrag.cameraFollowAndZoom.isRoaming)
            {
                return;
            }

            return;
        }

        GameSessionHandler session = GameManager.Instance.gameSessionHandler;

        // Collection only happens while storage has room. With storage 1000, session intel 900 and
        // 250 generated, 150 is kept on the item as previouslyRemainedIntel and the full 250 is
        // passed to UpdateScore.
        if (session.intel < session.totalIntelStorage)
        {
            if (generatedIntel + session.intel > session.totalIntelStorage)
            {
                long remainder = generatedIntel + session.intel - session.totalIntelStorage;
                gridItemModel.previouslyRemainedIntel = remainder > 0L ? remainder : 0L;
            }
            else
            {
                gridItemModel.previouslyRemainedIntel = 0L;
            }

            GameManager.Instance.questManager.UpdateQuest(QuesTypes.CollectFromComputers, 1, WeaponType.None, BluePrintModel.BluePrintType.None);

            if (generatedIntel > 0L)
            {
                HudView hudView = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>();
                hudView.intelText.enabled = false;
                hudView.intelText.transform.GetChild(0).GetComponent<Text>().text = session.intel.ToString();
                // The HUD's main text is hidden and its overlay child takes over during the
                // count-up coroutine, which restores both at the end.
                StartCoroutine(UpdateIntelValue((int)generatedIntel));
            }

            session.UpdateScore(0, (int)generatedIntel, 0, 0, false);
            // Resetting the timestamp restarts accumulation from now. The next
            // CalculateGeneratedIntel then starts from just the remainder, because elapsed time is
            // about zero.
            gridItemModel.timestamp = ServerTimer.Instance.ServerTimeStamp;
            BaseBuilderLoader.Instance.roomLayoutHandler.UpdateIntelGenerationTimeStampForInactiveBase(gridItemModel);
            UpdateSavedModel(gridItemModel);
            CalculateGeneratedIntel(currentObjectUpgradeModal);
            BaseBuilderLoader.Instance.roomLayoutHandler.SecurityRoomTimeIntelInactiveBase();

            Vector3 animationStart = txtNormalIntelText.transform.parent.position;
            // Every item except one with ID -2 starts the flying icons 5 units above its icon.
            if (gridItemModel.ID != -2L)
            {
                animationStart.y += 5f;
            }
            animationStart.z -= 1f;

            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("playerlevel", "" + session.level);
            eventData.Add("securitylevelnumber", "" + session.FetchLevel());
            eventData.Add("currentIntel", "" + session.intel);
            eventData.Add("totalBadges", "" + session.badges);
            eventData.Add("Honorpoints", "" + session.honorPoints);
            AnalyticsManager.FireAnalyticsEvent("Base_Collect", eventData);

            StartCoroutine(StartIntelAnimation(animationStart, gameObject));
        }
        else
        {
            // With storage already full, a "Storage limit reached" popup is spawned 8 units above
            // this item at double scale, and the HUD intel bar plays its drop-down animation.
            string rewardTextPath = "Prefabs/DevPrefabs/RewardText";
            string storageFullMessage = "Storage limit reached";

            GameObject rewardText = Instantiate(Resources.Load(rewardTextPath)) as GameObject;
            rewardText.transform.SetParent(transform);
            rewardText.transform.localPosition = new Vector3(0f, 8f, 0f);
            rewardText.transform.localScale = 2f * Vector3.one;
            rewardText.GetComponent<RewardTextPopUp>().updateRewardText(storageFullMessage, 1f, 15f);

            if (MainCanvas.MainCanvasInstance != null)
            {
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().AnimateIntelDropDown();
            }
        }
    }

    /// <summary>
    /// Converts the item's world position to viewport coordinates and uses them as anchors, so
    /// effect icons start at the object's screen spot. Eight icons (4 rounds of 2) then tween over
    /// 0.4 s to the HUD intel anchors. In total this takes about 0.5 + 8 × 0.2 + 0.5 = 2.6 s.
    /// </summary>
    private IEnumerator StartIntelAnimation(Vector3 position, GameObject obj)
    {
        isCollectionAnimStarted = true;

        HudView hudView = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>();
        Vector3 objPos = Camera.main.WorldToViewportPoint(position);
        RectTransform intelAnimParent = hudView.intelAnim.transform.parent.GetComponent<RectTransform>();
        Vector2 anchorMax = intelAnimParent.anchorMax;
        Vector2 anchorMin = intelAnimParent.anchorMin;
        Vector2 targetPosition = intelAnimParent.anchoredPosition;
        // The target is shifted left by the HUD intel icon's width.
        targetPosition.x -= hudView.intelIcon.GetComponent<RectTransform>().rect.size.x;

        intel = Instantiate(Resources.Load("Prefabs/Effects/Intel_Collection")) as GameObject;
        intel.GetComponent<RectTransform>().anchorMax = objPos;
        intel.GetComponent<RectTransform>().anchorMin = objPos;
        intel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        intel.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);

        animationIntelIcons.Clear();
        animationIntelIcons.Add(intel);

        yield return new WaitForSeconds(0.5f);

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_collect_intel", false, false, 1f);

        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                Animator intelAnimator = hudView.intelAnim.GetComponent<Animator>();
                if (!intelAnimator.enabled)
                {
                    intelAnimator.enabled = true;
                }

                hudView.intelGlow.SetActive(true);

                GameObject intelObj = Instantiate(Resources.Load("Prefabs/Effects/Intel_Collection")) as GameObject;
                intelObj.GetComponent<RectTransform>().anchorMax = objPos;
                intelObj.GetComponent<RectTransform>().anchorMin = objPos;
                // In each pair, the second icon starts 50 units right of and above the first.
                intelObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(j, j) * 50f;
                intelObj.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
                animationIntelIcons.Add(intelObj);

                yield return new WaitForSeconds(0.2f);

                // Random.Range with ints excludes the maximum, so each landing point is jittered
                // by -9..8 units on each axis.
                Vector2 pos = targetPosition + new Vector2(Random.Range(-9, 9), Random.Range(-9, 9));

                GoTween tweenAnchorMax = Go.to(intelObj.transform, 0.4f, new GoTweenConfig().anchorMax(anchorMax, false));
                tweenAnchorMax.autoRemoveOnComplete = true;

                GoTween tweenAnchorMin = Go.to(intelObj.transform, 0.4f, new GoTweenConfig().anchorMin(anchorMin, false));
                tweenAnchorMin.autoRemoveOnComplete = true;

                GoTween tweenPosition = Go.to(intelObj.transform, 0.4f, new GoTweenConfig().anchoredPosition(pos, false));
                // When the position tween finishes, the icon is untracked and destroyed, and the
                // anchorMin tween is torn down. The anchorMax tween removes itself via
                // autoRemoveOnComplete.
                tweenPosition.setOnCompleteHandler(tween =>
                {
                    if (animationIntelIcons.Contains(intelObj))
                    {
                        animationIntelIcons.Remove(intelObj);
                    }

                    Destroy(intelObj);
                    tweenAnchorMin.destroy();
                });
            }
        }

        yield return new WaitForSeconds(0.5f);

        hudView.intelGlow.SetActive(false);
        hudView.intelAnim.GetComponent<Animator>().enabled = false;

        if (animationIntelIcons.Contains(intel))
        {
            animationIntelIcons.Remove(intel);
        }

        Destroy(intel);
        isCollectionAnimStarted = false;
    }

    /// <summary>
    /// Score-change handler. Only non-zero intel changes recolour the icon: green while session
    /// intel is below total storage, red otherwise.
    /// </summary>
    public void OnUpdateIntel(int _xp, long _intel, int _badges, int _level)
    {
        if (isUnderUpgrade)
        {
            return;
        }

        if (_intel != 0L)
        {
            if (GameManager.Instance.gameSessionHandler.intel < GameManager.Instance.gameSessionHandler.totalIntelStorage)
            {
                intelIcon.sprite = greenIntelSpr;
            }
            else
            {
                intelIcon.sprite = redIntelSpr;
            }
        }
    }

    /// <summary>
    /// Dispatches the repair or heal animation by category code to the matching component on this
    /// object. Other codes do nothing.
    /// </summary>
    public void RepairObject(bool repaired)
    {
        if (gridItemModel.categoryCode == "oc9")
        {
            GetComponent<MBEnemyPlacementRules>().EnableHealAnim(repaired);
        }
        else if (gridItemModel.categoryCode == "o9")
        {
            GetComponent<CCCameraController>().EnableRepairAnim(repaired);
        }
        else if (gridItemModel.categoryCode == "o10")
        {
            GetComponent<SentryGun>().EnableRepairAnim(repaired);
        }
    }

    public void SetTimeStampForInactiveBase()
    {
        BaseBuilderLoader.Instance.roomLayoutHandler.UpgradationOfInactiveBase(this, true, false);
    }

    /// <summary>
    /// Resumes an upgrade that is still running on load: the current level needs a positive upgrade
    /// time, a start timestamp must be saved, and the layout must be in spectate mode. Intel is
    /// refreshed before the FX references are found, the in-progress effect is shown and the
    /// countdown starts.
    /// </summary>
    public void InitUpgradeProcess()
    {
        if (currentObjectUpgradeModal != null && currentObjectUpgradeModal.upgradeTime > 0 && gridItemModel.upgradeTimeStamp > 0L && BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate)
        {
            CalculateGeneratedIntel(currentObjectUpgradeModal);
            SetUpgradationRefs();
            SetState(false, false);
            ProcessUpgrade();
        }
    }

    /// <summary>
    /// Compares elapsed seconds since the upgrade started with the next level's upgradeTime. For
    /// example, started 3000 s ago with 3600 required, it arms another one-second tick; at 3600 or
    /// more it finishes.
    /// </summary>
    private void ProcessUpgrade()
    {
        if (gridItemModel.upgradeTimeStamp <= 0L)
        {
            GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);
            return;
        }

        int elapsedSeconds = (int)(ServerTimer.Instance.ServerTimeStamp - gridItemModel.upgradeTimeStamp);
        UpgradeInfoModal nextLevelInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel.categoryCode, gridItemModel.objectCode, gridItemModel.objectLevel + 1);

        if (elapsedSeconds >= nextLevelInfo.upgradeTime)
        {
            OnUpgradeFinish();
        }
        else
        {
            GameManager.Instance.timeManager.AddTimer(1f, UpdateUpgradeTimer, null, TIMER_TYPE.Normal);
        }
    }

    /// <summary>
    /// Tick callback. It removes itself, shows the remaining seconds on the level's timer text (600
    /// in the example above), marks the item as upgrading and lets ProcessUpgrade re-arm or finish.
    /// </summary>
    private void UpdateUpgradeTimer()
    {
        GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);

        UpgradeInfoModal nextLevelInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel.categoryCode, gridItemModel.objectCode, gridItemModel.objectLevel + 1);
        int elapsedSeconds = (int)(ServerTimer.Instance.ServerTimeStamp - gridItemModel.upgradeTimeStamp);
        timerTextMesh.text = Utility.FormattedString(nextLevelInfo.upgradeTime - elapsedSeconds);

        isUnderUpgrade = true;
        ProcessUpgrade();
    }

    /// <summary>
    /// The order matters here. The old maxStorage is read before UpdateSavedModel reloads the
    /// upgrade info for the incremented level, so the capacity difference can be applied. For
    /// example, 1000 becoming 1500 raises the session cap by 500.
    /// </summary>
    public void OnUpgradeFinish()
    {
        GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);

        gridItemModel.upgradeTimeStamp = 0L;
        gridItemModel.objectLevel++;
        BaseBuilderLoader.Instance.roomLayoutHandler.UpgradationOfInactiveBase(this, false, true);
        BaseBuilderLoader.Instance.roomLayoutHandler.UpgradationOfInactiveBase(this);

        int previousMaxIntel = currentObjectUpgradeModal.maxStorage.intel;
        SetState(true, false);
        isUnderUpgrade = false;
        // The visual model swap waits 2 s, letting the completion effect play first. It is invoked
        // by method name.
        Invoke("SetUpgradedLevel", 2f);
        UpdateSavedModel(gridItemModel);

        if (gridItemModel.objectCode == "o14" || gridItemModel.objectCode == "o144")
        {
            int addedCapacity = currentObjectUpgradeModal.maxStorage.intel - previousMaxIntel;
            if (addedCapacity > 0)
            {
                GameManager.Instance.gameSessionHandler.SetMaxIntelCap(addedCapacity);
            }

            GameManager.Instance.questManager.UpdateQuest(QuesTypes.UpgradeServer, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
        }

        UpgradeInfoModal nextLevelInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridItemModel.categoryCode, gridItemModel.objectCode, gridItemModel.objectLevel + 1);
        GameSessionHandler session = GameManager.Instance.gameSessionHandler;

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("honorpoints", "" + session.honorPoints);
        eventData.Add("intelSpent", "" + nextLevelInfo.upgradeCost.intel);
        eventData.Add("assetName", gridItemModel.objectCode + "_" + gridItemModel.objectLevel);
        eventData.Add("playerlevel", "" + session.level);
        eventData.Add("campaignLevel", "" + session.CurrentCampaignLevel);
        AnalyticsManager.FireAnalyticsEvent("base_upgrade", eventData);

        // Saves and uploads the session, so the new level and the cleared upgrade timestamp are
        // persisted.
        session.SaveAndUploadSession(false, false);
    }

    /// <summary>
    /// Finds the level-specific child holding the upgrade effects. Codes "o10" and "o199" add a
    /// literal 0, so level 3 looks for "SM_SentryGun_LVL03". Camera items above level 7 and any
    /// item above level 9 are skipped.
    /// </summary>
    public void SetUpgradationRefs()
    {
        if (gridItemModel.objectCode == "o9" && gridItemModel.objectLevel > 7)
        {
            return;
        }

        if (gridItemModel.objectLevel > 9)
        {
            return;
        }

        Transform levelObject = null;

        switch (gridItemModel.objectCode)
        {
            case "o13":
                levelObject = transform.Find("SM_Computer_LVL" + gridItemModel.objectLevel);
                break;
            case "o14":
                levelObject = transform.Find("SM_Server_LVL" + gridItemModel.objectLevel);
                break;
            case "o9":
                levelObject = transform.Find("Rotatable/SM_Camera_LVL" + gridItemModel.objectLevel);
                break;
            case "o10":
                levelObject = transform.Find("Rotatable/SM_SentryGun_LVL0" + gridItemModel.objectLevel);
                break;
            case "o199":
                levelObject = transform.Find("Rotatable/SM_WallTurret_LVL0" + gridItemModel.objectLevel);
                break;
        }

        // Items in category "oc9" use their own root for the effects and prepare their enemy
        // placement component.
        if (gridItemModel.categoryCode == "oc9")
        {
            levelObject = transform;
            GetComponent<MBEnemyPlacementRules>().UpgradationSetup();
        }

        if (levelObject == null)
        {
            print("The level specific object is Unavailable");
            // A missing level child pauses the editor so the broken hierarchy can be inspected.
            // upgradationGO and upgradeCompleteGO then keep any earlier values.
            Debug.Break();
        }
        else
        {
            // These references are used by SetState, and the timer text by UpdateUpgradeTimer.
            upgradeCompleteGO = levelObject.Find("FX_Upgrade").gameObject;
            upgradationGO = levelObject.Find("FX_UpgradeProcess").gameObject;
            timerTextMesh = levelObject.Find("FX_UpgradeProcess/TimerText").GetComponent<TextMesh>();
        }
    }

    /// <summary>
    /// Shows either the in-progress effect or the completion effect. Items in category "oc9" also
    /// drive their enemy animation and skip the level caps, which otherwise match those in
    /// SetUpgradationRefs.
    /// </summary>
    private void SetState(bool isUpgradeComplete, bool disableBoth = false)
    {
        if (gridItemModel.categoryCode == "oc9")
        {
            enemyPlacement.SetEnemyUpgradationAnim(isUpgradeComplete);
        }
        else
        {
            if (gridItemModel.objectCode == "o9" && gridItemModel.objectLevel > 7)
            {
                return;
            }

            if (gridItemModel.objectLevel > 9)
            {
                return;
            }
        }

        if (disableBoth)
        {
            upgradationGO.SetActive(false);
            upgradeCompleteGO.SetActive(false);
        }

        // Only this branch tolerates missing effect objects. The in-progress branch expects both
        // references to be set.
        if (isUpgradeComplete)
        {
            if (upgradationGO != null)
            {
                upgradationGO.SetActive(false);
            }

            if (upgradeCompleteGO != null)
            {
                upgradeCompleteGO.SetActive(true);
            }
        }
        else
        {
            upgradationGO.SetActive(true);
            upgradeCompleteGO.SetActive(false);
        }
    }

    /// <summary>
    /// Runs 2 s after an upgrade finishes. The grid's PropsLayoutHandler replaces the visual for
    /// the new level, and the effect references are re-resolved half a second later against the new
    /// hierarchy.
    /// </summary>
    public void SetUpgradedLevel()
    {
        if (gridItemModel.categoryCode == "oc9")
        {
            return;
        }

        if (gridItemModel.objectCode == "o9" && gridItemModel.objectLevel > 7)
        {
            return;
        }

        if (gridItemModel.objectLevel > 9)
        {
            return;
        }

        gridSystem.GetComponent<PropsLayoutHandler>().Upgradation(transform, gridItemModel);
        BaseBuilderLoader.Instance.roomLayoutHandler.UpgradationOfInactiveBase(this, false, false);
        Invoke("SetUpgradationRefs", 0.5f);
    }
}
