/*
 * Places and manages one staircase stop inside a chamber (the PartitionHandler two levels up). On
 * start it caches the chamber's cell counts and sizes, picks a free block for a newly spawned
 * stair, checks which block the stair sits in, and records itself in the chamber's
 * staircaseDoor_Script array at that index. Confirming registers it with the
 * ElevatorStaircaseController, and destroying either unregisters it through that controller or
 * destroys the object, depending on purchase and construction state. It also builds extra pillars
 * for each chamber row above the first and switches theme meshes to the chamber's theme number.
 * SetParentData must run before the position checks, because they read the cached sizes.
 */
using UnityEngine;

public class StaircaseDoor : MonoBehaviour
{
    #region DATA VARIABLES
    public StopModel stairStopModel;
    /// <summary>
    /// -1 sends DestroyTheStaircase into the branch for stairs with no staircase number.
    /// </summary>
    [HideInInspector] public int elevatorNumber_Staircase = -1;
    /// <summary>
    /// Index into parentChamber.staircaseDoor_Script of the block this stair occupies, set by
    /// CheckFinalPos, or -1 when no valid block is held.
    /// </summary>
    [HideInInspector] public int stairFinalBlockNumber = -1;
    [HideInInspector] public long staircase_Unique_ID = -1;

    [HideInInspector] public PartitionHandler parentChamber;
    [HideInInspector] public PartitionHandler previousParentChamber;
    [HideInInspector] public Transform thisStaircaseTransform;
    /// <summary>
    /// These four are copied from the chamber in SetParentData and stay at their defaults until
    /// then, which makes the block loops run zero times.
    /// </summary>
    [HideInInspector] public int parentChamber_numberOf_X_cell = 0;
    [HideInInspector] public int parentChamber_numberOf_Y_cell = 0;
    [HideInInspector] public int parentChamber_X_CELL_SIZE;
    [HideInInspector] public int parentChamber_Y_CELL_SIZE;
    /// <summary>
    /// Set once in StairConfirm so the stair is registered only once; after that WhenDragEnds also
    /// saves the block reference.
    /// </summary>
    [HideInInspector] public bool CONFIRMED_PLACE = false;
    [HideInInspector] public bool RELOAD = false;
    [HideInInspector] public bool firstStaircaseAdded = false;
    [HideInInspector] public bool isTutorialStep;
    [HideInInspector] public GridItem thisStaircaseDoorGridItem;
    [HideInInspector] public EditableElevator editable_Elevator;
    [HideInInspector] public bool intra_chamber_mobility = true;
    #endregion
    #region PRIVATE VARIABLES
    GridSystem gridSystem_RoombaseRef;
    ElevatorStaircaseController elevatorAndStaircaseController;
    StaircaseDoor thisStaircaseDoor;
    Renderer outerFrameMaterial;
    Color _lormerenRedColor = new Color(1, 0, 0, 1);
    GameObject emptyPillar;
    Vector2 reloadPos;
    CustomDragHandler customDrag;
    /// <summary>
    /// Child names found under this transform, and the prefab name loaded from Resources.
    /// </summary>
    private string string_upstairs = "SM_KB2_UPStairs", string_downstairs = "SM_KB2_DownStairs", string_emptyPillar = "CL_SZ_KB2_Stair_Extra_Pillar";
    /// <summary>
    /// Prefixes to which a theme number from 1 to 8 is appended to find each theme mesh.
    /// </summary>
    private string stair_theme_Mesh_Name = "SM_KB2_Stairs_Pillar_LVL", extraPillar_theme_Mesh_Name = "SM_KB2_Pillar_LVL";
    /// <summary>
    /// When this child is missing, no extra pillars are built or re-themed.
    /// </summary>
    Transform extraPillarParent_Transform;
    RoomLayoutHandler _roomLayouthandlerRef;
    #endregion

    private void Awake()
    {
        thisStaircaseDoorGridItem = GetComponent<GridItem>();
        thisStaircaseDoor = GetComponent<StaircaseDoor>();
        thisStaircaseTransform = transform;
        emptyPillar = Resources.Load("Prefabs/BaseBuilder/Props/" + string_emptyPillar) as GameObject;
        customDrag = GetComponent<CustomDragHandler>();
        extraPillarParent_Transform = thisStaircaseTransform.Find("ExtraPillarParent");
    }
    void Start()
    {
        // Campaign manual levels skip all setup, leaving the controller, chamber and cached sizes
        // unset.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) { return; }
        _roomLayouthandlerRef = BaseBuilderLoader.Instance.roomLayoutHandler;

        // With a LevelManager, the controller comes from the room layout handler only when
        // basebuilder is set. Without one, the stop child is hidden and the controller is found by
        // scene object name.
        if (LevelManager.Instance != null)
        {
            if (LevelManager.Instance.basebuilder != null)
                elevatorAndStaircaseController = _roomLayouthandlerRef.elevatorAndStairController;
        }
        else
        {
            thisStaircaseTransform.Find("CMP_ElevatorStop").gameObject.SetActive(false);
            elevatorAndStaircaseController = GameObject.Find("LiftAndStaircase").GetComponent<ElevatorStaircaseController>();
        }
        gridSystem_RoombaseRef = GetComponentInParent<GridSystem>();
        // May be null, in which case parent data is not cached and the stair is not confirmed
        // here.
        parentChamber = thisStaircaseTransform.parent.parent.GetComponent<PartitionHandler>();
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
            if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location.Equals("StoreStairCase-Confirm-2"))
                    isTutorialStep = true;
        if (parentChamber != null)
        {
            SetParentData();
            // Purchased stairs that did not come from the inventory are confirmed as soon as they
            // start.
            if (thisStaircaseDoorGridItem.gridItemModel != null)
                if (thisStaircaseDoorGridItem.gridItemModel.isPurchased)
                    if (!thisStaircaseDoorGridItem.is_from_inventory)
                        StairConfirm();
        }
        // A new spawn first takes a free block and then checks it. An existing stair checks its
        // position, then writes itself back into the array after a bounds check and sets its up or
        // down mesh.
        if (customDrag.newSpawned)
        {
            NewSpawnPositioner();
            CheckFinalPos();
        }
        else
        {
            CheckFinalPos();
            if (parentChamber != null)
                if (stairFinalBlockNumber >= 0)
                    if (parentChamber.staircaseDoor_Script.Length > stairFinalBlockNumber)
                        parentChamber.staircaseDoor_Script[stairFinalBlockNumber] = this;
            // Reads editable_Elevator, so it has to be assigned before Start runs for stairs that
            // were not newly spawned.
            DetermineStairDirection();
        }
        ExtraPillarCreator();
    }
    public void SetParentData()
    {
        // Read again because the stair may have moved to another chamber after a drag.
        parentChamber = thisStaircaseTransform.parent.parent.GetComponent<PartitionHandler>();
        parentChamber_numberOf_X_cell = parentChamber.numberOfXCells;
        parentChamber_numberOf_Y_cell = parentChamber.numberOfYCells;
        parentChamber_X_CELL_SIZE = parentChamber.customDragScriptRef.CELL_SIZE_X;
        parentChamber_Y_CELL_SIZE = parentChamber.customDragScriptRef.CELL_SIZE_Y;
        gridSystem_RoombaseRef = GetComponentInParent<GridSystem>();
        UpdateParentGridPos();
        // Pillar count depends on the chamber's row count, so pillars are rebuilt only when the
        // chamber differs from the one ClearPreviousRefs stored.
        if (previousParentChamber != parentChamber)
            ExtraPillarCreator();
    }
    private void NewSpawnPositioner()
    {
        if (isTutorialStep)
        {
            // The tutorial step always uses this fixed local and grid position.
            thisStaircaseTransform.localPosition = new Vector3(2, 1);
            thisStaircaseDoorGridItem.UpdateGridPosition(new Vector2(2, 1));
            return;
        }
        // Centres the stair inside a block using integer division: a block 10 cells wide and a
        // stair 4 wide give 3, so block 2 puts it at x = 3 + 20 = 23.
        int temp_frst_val = (parentChamber_X_CELL_SIZE - thisStaircaseDoorGridItem.numCellsX) / 2;
        for (int i = 0; i < parentChamber_numberOf_X_cell; i++)
        {
            // Takes the first empty slot. The array needs at least numberOfXCells entries.
            if (parentChamber.staircaseDoor_Script[i] == null)
            {
                // In a security room, block 1 is stepped over and block 2's position is used
                // instead.
                if (parentChamber.customDragScriptRef.securityRoom && i == 1)
                {
                    i += 1;
                }
                thisStaircaseTransform.localPosition = new Vector3(temp_frst_val + parentChamber_X_CELL_SIZE * i, 1, thisStaircaseTransform.localPosition.z);
                thisStaircaseDoorGridItem.UpdateGridPosition(new Vector2(thisStaircaseTransform.localPosition.x, 1));
                return;
            }
        }
        // With no empty slot the stair turns red, and the colour is set again after 0.2 s.
        customDrag.SetColor(_lormerenRedColor);
        Invoke("SecondSpawnRepositioner", 0.2f);
    }
    void SecondSpawnRepositioner()
    {
        // The red colour is reapplied only if firstStaircaseAdded has not been set in the
        // meantime.
        if (!firstStaircaseAdded)
        {
            customDrag.SetColor(_lormerenRedColor);
        }
    }
    public void ClearPreviousRefs()
    {
        // Clears every entry that points to this stair and remembers the chamber, so SetParentData
        // can tell whether the stair moved to another one. Call it before reparenting.
        if (stairFinalBlockNumber != -1)
            for (int i = 0; i < parentChamber.staircaseDoor_Script.Length; i++)
            {
                if (parentChamber.staircaseDoor_Script[i] == this)
                    parentChamber.staircaseDoor_Script[i] = null;
            }
        previousParentChamber = parentChamber;
    }
    #region STAIR CONFIRM
    public void WhenDragEnds()
    {
        // Both checks run 0.1 s later through Invoke by method name, so renaming either method
        // silently stops the call.
        if (!CONFIRMED_PLACE)
            Invoke("CheckFinalPos", 0.1f);
        else
        {
            Invoke("CheckPosAndSaveRef", 0.1f);
        }
    }
    void CheckPosAndSaveRef()
    {
        CheckFinalPos();
        // The upper bound keeps the write inside the chamber's block count.
        if (stairFinalBlockNumber != -1 && stairFinalBlockNumber <= parentChamber_numberOf_X_cell - 1)
        {
            parentChamber.staircaseDoor_Script[stairFinalBlockNumber] = this;
            ExtraPillarCreator();
        }
    }
    void CheckFinalPos()
    {
        // Finds the first block whose inclusive range holds xCell. With blocks 10 wide, xCell 23
        // falls in block 2 (20 to 30), and xCell 10 stops at block 0 because the ranges share
        // their edges. An xCell past the last block changes nothing.
        int temp_this_x = thisStaircaseDoorGridItem.xCell;
        for (int i = 0; i < parentChamber_numberOf_X_cell; i++)
        {
            int temp_sat_less_x = i * parentChamber_X_CELL_SIZE, temp_sat_more_x = (i + 1) * parentChamber_X_CELL_SIZE;
            if (temp_sat_less_x <= temp_this_x && temp_this_x <= temp_sat_more_x)
            {
                // The block is valid when it is empty or already holds this stair.
                if (parentChamber.staircaseDoor_Script[i] == null || parentChamber.staircaseDoor_Script[i] == this)
                {
                    // The centre block of a security room is refused: the stair is snapped away
                    // and stairFinalBlockNumber keeps its old value.
                    if (i == 1 && parentChamber.customDragScriptRef.securityRoom)
                    {
                        BarringSecurityRoomStairAtCenter();
                        break;
                    }
                    stairFinalBlockNumber = i;
                    if (customDrag != null)
                        if (customDrag.cameraFollowAndZoom != null)
                            customDrag.cameraFollowAndZoom.elevator_stop_valid_pos = true;
                    break;
                }
                else
                {
                    // Another stair holds this block, so the position is marked invalid and shown
                    // in red.
                    stairFinalBlockNumber = -1;
                    customDrag.SetColor(_lormerenRedColor);
                    customDrag.cameraFollowAndZoom.elevator_stop_valid_pos = false;
                    break;
                }
            }
        }
    }
    void BarringSecurityRoomStairAtCenter()
    {
        // Compares the cell with half the room grid's width, prefers the free side block on the
        // same side and otherwise tries the other one. If both are taken, startCell is left
        // unchanged.
        if (thisStaircaseDoorGridItem.xCell < gridSystem_RoombaseRef.numCellsX / 2)
        {
            if (parentChamber.staircaseDoor_Script[0] == null)
                customDrag.startCell = new Vector2(9, 1);
            else if (parentChamber.staircaseDoor_Script[2] == null)
                customDrag.startCell = new Vector2(67, 1);
        }
        else
        {
            if (parentChamber.staircaseDoor_Script[2] == null)
                customDrag.startCell = new Vector2(67, 1);
            else if (parentChamber.staircaseDoor_Script[0] == null)
                customDrag.startCell = new Vector2(9, 1);
        }
        // Moves the dragged stair back to startCell.
        customDrag.SnapBack();
    }
    public void StairConfirm()
    {
        // Returns at once on a repeat call, so a stair is added to the controller only once.
        if (CONFIRMED_PLACE)
            return;
        CONFIRMED_PLACE = true;

        // A prop is created only for a purchased stair while no staircase is under construction.
        if (elevatorAndStaircaseController.underConstruction_Staircase == null)
            if (thisStaircaseDoorGridItem.gridItemModel.isPurchased)
                gridSystem_RoombaseRef.GetComponent<PropsLayoutHandler>().CreateProp(_roomLayouthandlerRef.currentItemModelInUse, Vector2.zero, false, 1);

        elevatorAndStaircaseController.AddStaircase(thisStaircaseDoor);
        CheckPosAndSaveRef();
    }

    public void StaircConfirmFromTutorial()
    {
        CONFIRMED_PLACE = true;
        // Uses the PropsLayoutHandler of the room grid that belongs to the grid item whose model
        // ID is -1. Unlike StairConfirm, it neither checks CONFIRMED_PLACE nor saves the block
        // reference.
        PropsLayoutHandler _proplayoutHandler = _roomLayouthandlerRef.gridSystem.items.Find(delegate (GridItem p) { return p.gridItemModel.ID == -1; }).GetComponent<PartitionHandler>().gridSystem_RoomBase.GetComponent<PropsLayoutHandler>();
        _proplayoutHandler.CreateProp(_roomLayouthandlerRef.currentItemModelInUse, new Vector2(1, 46), false, 1);
        elevatorAndStaircaseController.AddStaircase(thisStaircaseDoor);
    }

    #endregion
    #region MISC STAIR METHODS
    public void UpdateParentGridPos()
    {
        // Copies the chamber's grid cell and this stair's world position into the stop model.
        if (stairStopModel != null && parentChamber != null)
        {
            stairStopModel.parentGridPosition = new Vector2(parentChamber.gridItem_Chamber.xCell, parentChamber.gridItem_Chamber.yCell);
            stairStopModel.position = thisStaircaseTransform.position;
        }
    }
    private void DetermineStairDirection()
    {
        if (elevatorAndStaircaseController != null)
        {
            // Compares heights with the first stair of editable_Elevator. The higher stair becomes
            // Above and the lower one Below. If index 0 is this stair, the equal heights take the
            // else branch and the second call leaves it as Below.
            StaircaseDoor otherStair = editable_Elevator.stopsList_Staircase[0];
            if (otherStair.thisStaircaseTransform.position.y > this.thisStaircaseTransform.position.y)
            {
                UpStairDownStairSetting(AboveBelow.Below);
                otherStair.UpStairDownStairSetting(AboveBelow.Above);
            }
            else
            {
                UpStairDownStairSetting(AboveBelow.Above);
                otherStair.UpStairDownStairSetting(AboveBelow.Below);
            }
        }
    }
    public void UpStairDownStairSetting(AboveBelow up_down)
    {
        // Below shows the up mesh and Above shows the down mesh, with exactly one of the two
        // active.
        if (up_down == AboveBelow.Below)
        {
            thisStaircaseTransform.Find(string_upstairs).gameObject.SetActive(true);
            thisStaircaseTransform.Find(string_downstairs).gameObject.SetActive(false);
        }
        else
        {
            thisStaircaseTransform.Find(string_upstairs).gameObject.SetActive(false);
            thisStaircaseTransform.Find(string_downstairs).gameObject.SetActive(true);
        }
    }
    #endregion
    #region PILLAR CODE
    public enum AboveBelow { Above, Below }
    public void ExtraPillarCreator()
    {
        // Free-flow dragging skips both the pillars and the theme update.
        if (customDrag.free_flow)
            return;
        if (extraPillarParent_Transform != null)
        {
            // Destroy is deferred to the end of the frame, so childCount does not change during
            // this loop.
            if (extraPillarParent_Transform.childCount > 0)
                for (int i = 0; i < extraPillarParent_Transform.childCount; i++)
                    Destroy(extraPillarParent_Transform.GetChild(i).gameObject);
            // One pillar for each row after the first: with 3 rows, pillars sit at numCellsY × 1
            // and numCellsY × 2.
            for (int i = 1; i < parentChamber_numberOf_Y_cell; i++)
            {
                GameObject temp_pillar = Instantiate(emptyPillar, extraPillarParent_Transform);
                temp_pillar.transform.localPosition = new Vector2(0, thisStaircaseDoorGridItem.numCellsY * i);
                ExtraPillarThemeSetting(temp_pillar.transform);
            }
        }
        // Runs even when there is no pillar parent.
        StairThemeSetting();
    }
    #endregion
    #region THEME RELATED CODE
    public void StairThemeSetting(bool externally = false)
    {
        int theme_num = parentChamber.chamber_theme_number;

        // Exactly one of the eight numbered meshes stays on. A theme outside 1 to 8 turns them all
        // off, and all eight children must exist for Find to succeed.
        for (int i = 1; i <= 8; i++)
        {
            if (i == theme_num)
                thisStaircaseTransform.Find(stair_theme_Mesh_Name + i).gameObject.SetActive(true);
            else
                thisStaircaseTransform.Find(stair_theme_Mesh_Name + i).gameObject.SetActive(false);
        }
        // When called from outside, existing pillars are re-themed as well, since
        // ExtraPillarCreator is not run.
        if (externally)
            ExtraPillarFetcher();
    }
    public void ExtraPillarFetcher()
    {
        if (extraPillarParent_Transform != null)
            if (extraPillarParent_Transform.childCount > 0)
                for (int i = 0; i < extraPillarParent_Transform.childCount; i++)
                    ExtraPillarThemeSetting(extraPillarParent_Transform.GetChild(i));
    }
    void ExtraPillarThemeSetting(Transform extra_pillar)
    {
        int theme_num = parentChamber.chamber_theme_number;

        // Same theme switch as for the stair, applied to one pillar's numbered meshes.
        for (int i = 1; i <= 8; i++)
        {
            if (i == theme_num)
                extra_pillar.Find(extraPillar_theme_Mesh_Name + i).gameObject.SetActive(true);
            else
                extra_pillar.Find(extraPillar_theme_Mesh_Name + i).gameObject.SetActive(false);
        }
    }
    #endregion
    #region GRID METHODS AND DESTRUCTION
    public void DestroyTheStaircase()
    {
        // A stair taken from the inventory and moved in free flow is simply destroyed.
        if (customDrag.free_flow && thisStaircaseDoorGridItem.is_from_inventory)//temporary staircase movement
        {
            Destruction();
            return;
        }
        // For an unpurchased stair, the first stop of the staircase under construction is also
        // deleted and destroyed, then construction is cleared and this stair is destroyed.
        if (!thisStaircaseDoorGridItem.gridItemModel.isPurchased)
        {
            if (elevatorAndStaircaseController.underConstruction_Staircase != null)
            {
                elevatorAndStaircaseController.underConstruction_Staircase.stopsList_Staircase[0].thisStaircaseDoorGridItem.Delete(ElementType.Staircase);
                elevatorAndStaircaseController.underConstruction_Staircase.stopsList_Staircase[0].Destruction();
            }
            customDrag.cameraFollowAndZoom.elevator_stop_valid_pos = true;
            elevatorAndStaircaseController.underConstruction_Staircase = null;
            Destruction();
            return;
        }
        // A purchased stair without a number is removed through the controller while a staircase
        // is under construction. Otherwise construction is cleared and the object destroyed.
        if (elevatorNumber_Staircase == -1)
        {
            if (thisStaircaseDoorGridItem.gridItemModel.isPurchased &&
                elevatorAndStaircaseController.underConstruction_Staircase != null)
            {
                elevatorAndStaircaseController.RemoveStaircaseRef(elevatorNumber_Staircase);
                customDrag.cameraFollowAndZoom.elevator_stop_valid_pos = true;
                customDrag.cameraFollowAndZoom.isObjectMissPlaced = false;
            }
            else
            {
                elevatorAndStaircaseController.underConstruction_Staircase = null;
                customDrag.cameraFollowAndZoom.elevator_stop_valid_pos = true;
                Destruction();
            }
        }
        else
        {
            // A numbered stair is removed through the controller, and this method does not destroy
            // the object.
            elevatorAndStaircaseController.RemoveStaircaseRef(elevatorNumber_Staircase);
            customDrag.cameraFollowAndZoom.elevator_stop_valid_pos = true;
            customDrag.cameraFollowAndZoom.isObjectMissPlaced = false;
        }
    }
    public void Destruction()
    {
        // Takes the item out of the grid's list before destroying it, so the grid no longer counts
        // it.
        GridItemRemoval();
        Destroy(gameObject);
    }
    void GridItemRemoval()
    {
        if (thisStaircaseDoorGridItem.gridSystem.items.Contains(thisStaircaseDoorGridItem))
            thisStaircaseDoorGridItem.gridSystem.items.Remove(thisStaircaseDoorGridItem);
    }
    #endregion
}
