/*
 * Places one elevator stop inside a room and keeps it linked to the rooms above and below it. A
 * room is split into equal blocks along x. The stop works out which block it sits in, raycasts on
 * the Room layer to find neighbouring rooms, validates the spot and records itself in the room's
 * lift_Script slot for that block. On confirm it highlights neighbour rooms that can take the next
 * stop, and either joins the elevator under construction or merges with a finished elevator in an
 * adjacent room, all through the shared ElevatorStaircaseController. SetParentData and
 * CheckChambers feed ValidPositionCheck, which sets the final_block_number that OnClickConfirm and
 * the drag code rely on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a stop object nested under a room's GridSystem, next to the GridItem and
/// CustomDragHandler components that Awake fetches.
/// </summary>
public class Lift : MonoBehaviour
{
    #region PUBLIC VARIABLES
    /// <summary>
    /// Neighbour rooms found by the confirmed-position raycasts, the room holding this stop, and
    /// the room it was in when it was last detached; OnClickConfirm compares the last two to detect
    /// a move to another room.
    /// </summary>
    [HideInInspector]
    public PartitionHandler above_chamber, below_chamber, parent_chamber, previous_parent_chamber;
    [HideInInspector]
    public Transform thisLiftTransform;
    [HideInInspector]
    public GridItem thisLiftGridItem;
    /// <summary>
    /// Block of the parent room this stop occupies, set only by ValidPositionCheck on a valid spot.
    /// -1 means it was never validly placed, which ClearReferenceFromChamber treats as nothing to
    /// clear.
    /// </summary>
    [HideInInspector]
    public int final_block_number = -1;
    /// <summary>
    /// Copied from the parent room by SetParentData; the block count, room height in cells and cell
    /// sizes drive the raycast origins and the block ranges.
    /// </summary>
    [HideInInspector]
    public int parentChamber_numberOf_X_cell, parentChamber_numberOf_Y_cell, parentChamber_X_CELL_SIZE, parentChamber_Y_CELL_SIZE;
    [HideInInspector]
    public ElevatorStaircaseController elevatorStaircaseControllerRef;
    /// <summary>
    /// The finished elevator this stop belongs to, used in place of the controller's
    /// underConstruction_Lift whenever elevator_ID is not -1.
    /// </summary>
    [HideInInspector]
    public EditableElevator editable_Elevator;
    /// <summary>
    /// -1 while this stop is not part of a finished elevator. Drag, highlight and removal code then
    /// route to the controller's underConstruction_Lift instead of editable_Elevator.
    /// </summary>
    [HideInInspector]
    public int elevator_ID = -1;
    public long Lift_Unique_ID = -1;
    /// <summary>
    /// Recomputed by InventoryLiftConfirmation. While it is true together with firstLiftAdded, the
    /// drag callbacks return early, so the stop moves on its own instead of dragging its elevator.
    /// </summary>
    [HideInInspector]
    public bool intra_chamber_mobility = true;
    /// <summary>
    /// isReload is set for a restored stop, and Start then skips alignment and confirmation.
    /// confirmedPlace is set only by a confirm click and gates the drag forwarding.
    /// </summary>
    [HideInInspector]
    public bool isReload, confirmedPlace, firstLiftAdded, from_inventory_and_confirmed;

    /// <summary>
    /// Tells AboveBelowRaycaster which neighbour field a confirmed hit fills.
    /// </summary>
    public enum AboveBelow
    {
        Above,
        Below
    }
    #endregion

    #region PRIVATE VARIABLES
    private GridSystem gridSystem_RoombaseRef;
    /// <summary>
    /// The same component as this, fetched in Awake; it is the value stored in and compared against
    /// room lift_Script slots.
    /// </summary>
    private Lift thisLiftScriptRef;
    private CustomDragHandler customDrag;
    private GameObject emptyPillar;
    private Transform extraPillarParent_Transform;
    /// <summary>
    /// Orange marks neighbour rooms that can take the next stop, red marks an invalid position, and
    /// clear resets either one.
    /// </summary>
    private Color orangeColor = new Color(1, 0.73333335f, 0, 1), redColor = new Color(1, 0, 0, 1), clearColor = Color.clear;
    private Vector2 reloadPos;
    private int xSnapPos;
    private int layerMask;
    /// <summary>
    /// One flag per block of the parent room, true once a raycast found a room above or below that
    /// block. SetParentData reallocates it all false, and only the unconfirmed pass of
    /// AboveBelowRaycaster fills it.
    /// </summary>
    [SerializeField]
    private bool[] numberOfBlocks;
    /// <summary>
    /// Mirrors the camera helper's elevator_stop_valid_pos; OnClickConfirm does nothing while this
    /// is false.
    /// </summary>
    private bool valid_lift_position;
    /// <summary>
    /// Child object names are these prefixes followed by a theme number from 1 to 8.
    /// </summary>
    private string lift_theme_Mesh_Name = "SM_KB2_lift_Pillar_LVL", extraPillar_theme_Mesh_Name = "SM_KB2_Pillar_LVL";
    #endregion

    #region UNITY_MONOBEHAVIOUR_CALLBACKS
    private void Awake()
    {
        thisLiftGridItem = GetComponent<GridItem>();
        thisLiftTransform = transform;
        thisLiftScriptRef = GetComponent<Lift>();
        layerMask = LayerMask.GetMask("Room");
        // Template for the stacked pillars that ExtraPillarController adds for each storey cell
        // above the first.
        emptyPillar = Resources.Load("Prefabs/BaseBuilder/Props/CL_SZ_KB2_Lift_Extra_Pillar") as GameObject;
        customDrag = GetComponent<CustomDragHandler>();
        // Null when the object has no such child; ExtraPillarController then builds no pillars and
        // only themes the lift.
        extraPillarParent_Transform = thisLiftTransform.Find("ExtraPillarParent");
    }

    private void Start()
    {
        gridSystem_RoombaseRef = transform.parent.GetComponent<GridSystem>();
        if (LevelManager.Instance != null)
        {
            if (LevelManager.Instance.basebuilder != null)
                elevatorStaircaseControllerRef = LevelManager.Instance.basebuilder.roomLayoutHandler.elevatorAndStairController;
        }
        else
        {
            thisLiftTransform.Find("CMP_ElevatorStop").gameObject.SetActive(false);
            elevatorStaircaseControllerRef = GameObject.Find("LiftAndStaircase").GetComponent<ElevatorStaircaseController>();
        }
        // Stops are nested as room, then grid, then stop, so the room handler is the grandparent.
        // When it is null, only ExtraPillarController runs, and with no room data it adds no
        // pillars while LiftThemeSetting returns at once.
        parent_chamber = transform.parent.parent.GetComponent<PartitionHandler>();
        if (parent_chamber != null)
        {
            if (parent_chamber.customDragScriptRef.securityRoom)
            {
                // A new stop in a security room is moved to a free outer block before any block
                // data is built.
                if (!isReload)
                    SecurityRoomLiftAlignment();
            }
            SetParentData();
            previous_parent_chamber = parent_chamber;
            // A new stop aligns to an elevator it could join, scans every block, validates, then
            // runs the confirm logic without a click, so confirmedPlace stays false.
            if (!isReload)
            {
                AlignTheLift();
                CheckChambers();
                ValidPositionCheck();
                OnClickConfirm();
            }
            else
            {
                // A restored stop already carries final_block_number, so after the per-block scan
                // the single-block pass fills above_chamber and below_chamber for that block
                // directly.
                intra_chamber_mobility = false;
                CheckChambers();
                CheckChambers(final_block_number);
                ValidPositionCheck();
            }
        }
        // Runs on both paths, after SetParentData has supplied the room height the pillars need.
        ExtraPillarController();
    }
    #endregion

    #region LIFT_PROGRESS_FUNCTIONS
    /// <summary>
    /// Refreshes room data from the current grandparent. After a move to another room it resizes
    /// numberOfBlocks to that room's block count and wipes every flag, so CheckChambers has to run
    /// again before ValidPositionCheck.
    /// </summary>
    public void SetParentData()
    {
        parent_chamber = thisLiftTransform.parent.parent.GetComponent<PartitionHandler>();
        parentChamber_numberOf_X_cell = parent_chamber.numberOfXCells;
        parentChamber_numberOf_Y_cell = parent_chamber.numberOfYCells;
        parentChamber_X_CELL_SIZE = parent_chamber.customDragScriptRef.CELL_SIZE_X;
        parentChamber_Y_CELL_SIZE = parent_chamber.customDragScriptRef.CELL_SIZE_Y;
        numberOfBlocks = new bool[parentChamber_numberOf_X_cell];
        for (int i = 0; i < numberOfBlocks.Length; i++)
        {
            numberOfBlocks[i] = false;
        }
        gridSystem_RoombaseRef = thisLiftTransform.parent.GetComponent<GridSystem>();
    }

    /// <summary>
    /// Snaps the stop's x to the column of the elevator it will join. That is the first stop of the
    /// elevator under construction if it has any stops, otherwise a stop of a different finished
    /// elevator next to this block. With neither, the position is left alone.
    /// </summary>
    public void AlignTheLift()
    {
        if (elevatorStaircaseControllerRef != null && elevatorStaircaseControllerRef.underConstruction_Lift != null && elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift.Count > 0)
        {
            float x_val = elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift[0].transform.position.x;
            Lift_X_position_setter(x_val);
        }
        else
        {
            float x_val = Complete_lift_x_pos_fetcher();
            if (x_val != -999999)
                Lift_X_position_setter(x_val);
        }
    }

    /// <summary>
    /// World x is set first, then local y is forced to 0 so the stop rests at the bottom of its
    /// grid, and finally the grid item snaps the result to cells.
    /// </summary>
    private void Lift_X_position_setter(float x_val)
    {
        thisLiftTransform.position = new Vector3(x_val, thisLiftTransform.position.y, thisLiftTransform.position.z);
        thisLiftTransform.localPosition = new Vector3(thisLiftTransform.localPosition.x, 0, thisLiftTransform.localPosition.z);
        thisLiftGridItem.SnapToGrid(new Vector2(thisLiftTransform.position.x, thisLiftTransform.position.y));
    }

    /// <summary>
    /// Returns -999999 as a none-found marker. The room above is checked first, and the room below
    /// only when there is no room above, so a finished elevator below is ignored whenever
    /// above_chamber is set. A match needs a stop in the neighbour's matching block whose
    /// elevator_ID is neither -1 nor this stop's ID.
    /// </summary>
    private float Complete_lift_x_pos_fetcher()
    {
        if (above_chamber != null)
        {
            int adjacentBlockNumber = AdjacentChamberBlockNumber(above_chamber);
            Lift liftComp = null;
            if (adjacentBlockNumber >= 0)
                liftComp = above_chamber.lift_Script[adjacentBlockNumber];
            if (liftComp != null && liftComp.elevator_ID != -1 && liftComp.elevator_ID != elevator_ID)
            {
                return liftComp.transform.position.x;
            }
        }
        else if (below_chamber != null)
        {
            int adjacentBlockNumber = AdjacentChamberBlockNumber(below_chamber);
            Lift liftComp = null;
            if (adjacentBlockNumber >= 0)
                liftComp = below_chamber.lift_Script[adjacentBlockNumber];
            if (liftComp != null && liftComp.elevator_ID != -1 && liftComp.elevator_ID != elevator_ID)
            {
                return liftComp.transform.position.x;
            }
        }

        return -999999;
    }

    /// <summary>
    /// For a security room, picks start cell (9, 1) when block 0 is free, otherwise (67, 1) when
    /// block 2 is free, and snaps the drag back there. When both blocks are taken the stop stays
    /// where it is.
    /// </summary>
    private void SecurityRoomLiftAlignment()
    {
        if (parent_chamber.lift_Script[0] == null)
        {
            customDrag.startCell = new Vector2(9, 1);
            customDrag.SnapBack();
            return;
        }
        if (parent_chamber.lift_Script[2] == null)
        {
            customDrag.startCell = new Vector2(67, 1);
            customDrag.SnapBack();
            return;
        }
    }
    #endregion

    #region CHAMBER CHECK
    /// <summary>
    /// Scans every block of the parent room. Each ray starts at the block's centre x: for a room at
    /// x 0 with cell size 4, block 2 gives 0 + 2 + 8 = 10. Rays go up from just above the room's y
    /// plus its height and down from just below its y, up to 10 units each. This pass only fills
    /// numberOfBlocks.
    /// </summary>
    public void CheckChambers()
    {
        int xCell = parentChamber_X_CELL_SIZE;
        int chamberHeight = parentChamber_Y_CELL_SIZE * parentChamber_numberOf_Y_cell;
        for (int i = 0; i < parentChamber_numberOf_X_cell; i++)
        {
            float x = parent_chamber.thisChamberTransform.position.x + xCell / 2 + xCell * i;
            AboveBelowRaycaster(new Vector2(x, parent_chamber.thisChamberTransform.position.y + chamberHeight + 0.1f), Vector2.up, AboveBelow.Above, i, false);
            AboveBelowRaycaster(new Vector2(x, parent_chamber.thisChamberTransform.position.y - 0.1f), Vector2.down, AboveBelow.Below, i, false);
        }
    }

    /// <summary>
    /// Single-block pass for an already chosen block. With posConfirmed true it sets above_chamber
    /// and below_chamber and leaves numberOfBlocks untouched.
    /// </summary>
    public void CheckChambers(int blockNumber)
    {
        int xCell = parentChamber_X_CELL_SIZE;
        int chamberHeight = parentChamber_Y_CELL_SIZE * parentChamber_numberOf_Y_cell;
        float x = parent_chamber.thisChamberTransform.position.x + xCell / 2 + xCell * blockNumber;
        AboveBelowRaycaster(new Vector2(x, parent_chamber.thisChamberTransform.position.y + chamberHeight + 0.1f), Vector2.up, AboveBelow.Above, blockNumber, true);
        AboveBelowRaycaster(new Vector2(x, parent_chamber.thisChamberTransform.position.y - 0.1f), Vector2.down, AboveBelow.Below, blockNumber, true);
    }

    /// <summary>
    /// Only hits on objects carrying a PartitionHandler count. A miss, or a hit without one,
    /// changes nothing, so above_chamber and below_chamber keep whatever value they already had.
    /// </summary>
    public void AboveBelowRaycaster(Vector2 fromPos, Vector2 directionVector, AboveBelow directionName, int blocNum, bool posConfirmed)
    {
        RaycastHit2D hit = Physics2D.Raycast(fromPos, directionVector, 10, layerMask);
        if (hit)
        {
            if (hit.transform.GetComponent<PartitionHandler>() != null)
            {
                if (!posConfirmed)
                {
                    PartitionHandler part_Handler = hit.transform.GetComponent<PartitionHandler>();
                    if (part_Handler.customDragScriptRef.securityRoom && AdjacentChamberBlockNumber(part_Handler, blocNum) == 1 && !numberOfBlocks[blocNum])
                    {
                        numberOfBlocks[blocNum] = false;
                    }
                    else
                    {
                        numberOfBlocks[blocNum] = true;
                    }
                }
                else
                {
                    PartitionHandler part_Handler = hit.transform.GetComponent<PartitionHandler>();
                    if (part_Handler.GetComponent<CustomDragHandler>().securityRoom && AdjacentChamberBlockNumber(part_Handler) == 1)
                    {
                        return;
                    }
                    if (directionName == AboveBelow.Above)
                        above_chamber = part_Handler;
                    else
                        below_chamber = part_Handler;
                }
            }
        }
    }
    #endregion

    #region VALID POSITION
    /// <summary>
    /// Finds the block whose x range contains the stop's grid xCell. Each block spans numCellsX
    /// divided by the block count, and a stop is accepted from Block*i through Block*(i+1) - 12.
    /// For example, 60 grid cells and 3 blocks give Block 20, so block 1 accepts xCell 20 to 28,
    /// while xCell 30 matches no block and is invalid. With no grid system the check does nothing.
    /// </summary>
    public void ValidPositionCheck()
    {
        if (gridSystem_RoombaseRef == null)
            return;

        int Block = gridSystem_RoombaseRef.numCellsX / parentChamber_numberOf_X_cell;
        int thisLiftGrid = thisLiftGridItem.xCell;
        for (int i = 0; i < parentChamber_numberOf_X_cell; i++)
        {
            int block_lhs = Block * i;
            int block_rhs = Block * (i + 1) - 12;

            if (block_lhs <= thisLiftGrid && thisLiftGrid <= block_rhs)
            {
                // Valid when the block has a neighbour room and either the room holds no stops at
                // all, or this block's slot is free or already holds this stop.
                if (numberOfBlocks[i] && EmptyChamberTest())
                {
                    #region NOT_ALLOW_IN_MIDDLE_IN_PRODUCT_DEVELOPMENT 
                    // Block 1 of a security room is refused with an alert even when it would
                    // otherwise be valid.
                    if (i == 1 && parent_chamber.customDragScriptRef.securityRoom)
                    {
                        StartCoroutine("InvalidPosition");
                        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement").ToUpper(), LocalizationManager.Instance.GetText("cantPlaceElevatorHere").ToUpper(), null, LocalizationManager.Instance.GetText("dismiss").ToUpper(), AlertType.NormalOkAlert);
                        return;
                    }
                    #endregion

                    // Set only on success, so after a failed check final_block_number still names
                    // the last valid block.
                    final_block_number = i;

                    gridSystem_RoombaseRef.camFollowZoom.elevator_stop_valid_pos = valid_lift_position = true;
                    // Cancels an InvalidPosition still in its 0.1 s wait. The string form of
                    // StartCoroutine is what lets StopCoroutine find it by name.
                    StopCoroutine("InvalidPosition");
                    return;
                }
                else if (numberOfBlocks[i])
                {
                    if (parent_chamber.lift_Script[i] == thisLiftScriptRef || parent_chamber.lift_Script[i] == null)
                    {
                        #region NOT_ALLOW_IN_MIDDLE_IN_PRODUCT_DEVELOPMENT 
                        if (i == 1 && parent_chamber.customDragScriptRef.securityRoom)
                        {
                            StartCoroutine("InvalidPosition");
                            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement").ToUpper(), LocalizationManager.Instance.GetText("cantPlaceElevatorHere").ToUpper(), null, LocalizationManager.Instance.GetText("dismiss").ToUpper(), AlertType.NormalOkAlert);
                            return;
                        }
                        #endregion

                        final_block_number = i;
                        if (gridSystem_RoombaseRef.camFollowZoom != null)
                            gridSystem_RoombaseRef.camFollowZoom.elevator_stop_valid_pos = valid_lift_position = true;
                        StopCoroutine("InvalidPosition");
                        return;
                    }
                }

                // The stop lies inside this block's range, but the block has no neighbour room or
                // its slot belongs to another stop.
                StartCoroutine("InvalidPosition");
                return;
            }
        }

        // xCell fell between or beyond all the block ranges.
        StartCoroutine("InvalidPosition");
    }

    /// <summary>
    /// Deferred by 0.1 s so that a later valid check can cancel it through StopCoroutine. When it
    /// does run, it tints the stop red, clears neighbour highlights, marks the position invalid,
    /// moves a stop in a security room to a free outer block, and alerts when a neighbour is a
    /// security room.
    /// </summary>
    IEnumerator InvalidPosition()
    {
        yield return new WaitForSeconds(0.1f);
        customDrag.SetColor(redColor);
        HighlightControlAboveBelowChamber(false);
        if (gridSystem_RoombaseRef.camFollowZoom != null)
            gridSystem_RoombaseRef.camFollowZoom.elevator_stop_valid_pos = valid_lift_position = false;
        if (parent_chamber.customDragScriptRef.securityRoom)
        {
            Snap_Overlapped_Lift_With_SecurityRoom_Computers();
        }
        if ((above_chamber != null && above_chamber.customDragScriptRef.securityRoom) || (below_chamber != null && below_chamber.customDragScriptRef.securityRoom))
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement").ToUpper(), LocalizationManager.Instance.GetText("adjust").ToUpper(), null, LocalizationManager.Instance.GetText("dismiss").ToUpper(), AlertType.NormalOkAlert);
        }
    }
    #endregion

    /// <summary>
    /// True only when every lift_Script slot of the parent room is empty. The loop bound is this
    /// stop's block count, which SetParentData matched to the room.
    /// </summary>
    private bool EmptyChamberTest()
    {
        for (int i = 0; i < numberOfBlocks.Length; i++)
        {
            if (parent_chamber.lift_Script[i] != null)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Picks the free outer block nearest the stop. In the left half of the grid, block 0 (start
    /// cell 9, 1) is tried before block 2 (67, 1); in the right half the order is reversed. If both
    /// are taken, startCell keeps its previous value and the stop snaps back to it.
    /// </summary>
    private void Snap_Overlapped_Lift_With_SecurityRoom_Computers()
    {
        if (thisLiftGridItem.xCell < gridSystem_RoombaseRef.numCellsX / 2)
        {
            if (parent_chamber.lift_Script[0] == null)
            {
                customDrag.startCell = new Vector2(9, 1);
            }
            else if (parent_chamber.lift_Script[2] == null)
            {
                customDrag.startCell = new Vector2(67, 1);
            }
        }
        else
        {
            if (parent_chamber.lift_Script[2] == null)
            {
                customDrag.startCell = new Vector2(67, 1);
            }
            else if (parent_chamber.lift_Script[0] == null)
            {
                customDrag.startCell = new Vector2(9, 1);
            }
        }

        customDrag.SnapBack();
        // The owning elevator system, meaning the build when elevator_ID is -1, then gets the same
        // end-of-drag call that EndDrag makes.
        if (elevator_ID == -1 && elevatorStaircaseControllerRef.underConstruction_Lift != null)
            elevatorStaircaseControllerRef.underConstruction_Lift.ElevatorSystemEndDrag(this);
        else if (editable_Elevator != null)
            editable_Elevator.ElevatorSystemEndDrag(this);
        customDrag.SetColor(clearColor);
    }

    #region CONFIRM_BUTTON
    /// <summary>
    /// Commits the stop to its block. Start calls it without a click, so confirmedPlace stays false
    /// and the camera step is skipped. It returns early for an unpurchased stop that cannot move
    /// between rooms, and for any invalid position.
    /// </summary>
    public void OnClickConfirm(bool isConfirmClick = false)
    {
        InventoryLiftConfirmation();
        if (thisLiftGridItem.gridItemModel != null)
        {
            if (!thisLiftGridItem.gridItemModel.isPurchased && !intra_chamber_mobility)
                return;
        }

        if (!valid_lift_position) return;

        // Only unconfirmed stops re-align, so a confirmed stop is not pulled to another elevator's
        // column.
        if (!confirmedPlace)
            AlignTheLift();

        if (isConfirmClick)
        {
            confirmedPlace = true;
        }

        // Neighbours are refreshed for the final block before the slot is claimed and highlighted,
        // because both the highlight code and the merge code read above_chamber and below_chamber.
        CheckChambers(final_block_number);
        parent_chamber.lift_Script[final_block_number] = thisLiftScriptRef;
        HighlightControlAboveBelowChamber(true);

        // Records whether a merge with an adjacent finished elevator replaced the build; if one
        // did, the stop is not added to the build again below.
        bool tempElevatorCombiningStatus = false;
        if (above_chamber != null || below_chamber != null)
        {
            if (thisLiftGridItem.gridItemModel.isPurchased)
            {
                // A placed stop joins the build on a confirm click and then tries to merge with
                // neighbouring finished elevators. An inventory stop only merges once
                // from_inventory_and_confirmed is set.
                if (!thisLiftGridItem.is_from_inventory)
                {
                    if (elevatorStaircaseControllerRef.underConstruction_Lift != null)
                    {
                        if (isConfirmClick && AdditionCheck())
                        {
                            elevatorStaircaseControllerRef.AddLiftToElevatorSystem(thisLiftScriptRef, parent_chamber);
                        }
                    }
                    tempElevatorCombiningStatus = AboveBelowElevatorSystemGrabber();
                }
                else
                {
                    if (thisLiftGridItem.is_from_inventory && from_inventory_and_confirmed)
                        tempElevatorCombiningStatus = AboveBelowElevatorSystemGrabber();
                }
            }
        }

        // A movable stop that changed rooms has its pillars rebuilt for the new room height; the
        // controller's build is then cleared and the stop is added again.
        if (previous_parent_chamber != parent_chamber && intra_chamber_mobility)
        {
            ExtraPillarController();
            elevatorStaircaseControllerRef.ClearUnderConstrutcionElevator();
            elevatorStaircaseControllerRef.AddLiftToElevatorSystem(thisLiftScriptRef, parent_chamber, true);
        }
        else
        {
            if (AdditionCheck())
                if (isConfirmClick && !tempElevatorCombiningStatus)
                    elevatorStaircaseControllerRef.AddLiftToElevatorSystem(thisLiftScriptRef, parent_chamber, true);
        }

        // After a confirm, the camera goes to the room above if its matching slot is empty and it
        // is off screen. Failing that, it goes to such a room below, and otherwise to the first
        // room in the controller's chambersList. When chambersList is empty and a build exists,
        // the lift is completed.
        if (isConfirmClick)
        {
            bool trial_Order_of_Processing = true;
            if (above_chamber != null && above_chamber.lift_Script[AdjacentChamberBlockNumber(above_chamber)] == null)
            {
                if (above_chamber.GetComponent<Renderer>() != null && !above_chamber.GetComponent<Renderer>().isVisible)
                {
                    above_chamber.GetComponent<CustomDragHandler>().SendCameraToThisPos(false);
                    trial_Order_of_Processing = false;
                }

            }
            if (trial_Order_of_Processing && below_chamber != null && below_chamber.lift_Script[AdjacentChamberBlockNumber(below_chamber)] == null)
            {
                if (below_chamber.GetComponent<Renderer>() != null && !below_chamber.GetComponent<Renderer>().isVisible)
                {
                    below_chamber.GetComponent<CustomDragHandler>().SendCameraToThisPos(false);
                    trial_Order_of_Processing = false;
                }
            }
            if (trial_Order_of_Processing)
            {
                if (elevatorStaircaseControllerRef.chambersList != null && elevatorStaircaseControllerRef.chambersList.Count > 0)
                {
                    elevatorStaircaseControllerRef.chambersList[0].GetComponent<CustomDragHandler>().SendCameraToThisPos(false);
                }
            }
            if (elevatorStaircaseControllerRef.chambersList.Count == 0 && elevatorStaircaseControllerRef.underConstruction_Lift != null)
                elevatorStaircaseControllerRef.LiftComplete();
        }
    }

    /// <summary>
    /// Merges with finished elevators next to this stop. For each neighbour whose matching slot
    /// holds a stop of another elevator, that elevator's stops are collected and its data is
    /// removed from the controller. The build's stops are appended after an upper neighbour's
    /// stops, inserted before a lower neighbour's, and the build is cleared; with no build, this
    /// stop is added once instead. Returns whether any stops were collected.
    /// </summary>
    private bool AboveBelowElevatorSystemGrabber()
    {
        List<Lift> mergedStops = new List<Lift>();
        if (above_chamber != null)
        {
            int adjacentBlockNumber = AdjacentChamberBlockNumber(above_chamber);
            Lift liftComp = null;
            if (adjacentBlockNumber >= 0)
                liftComp = above_chamber.lift_Script[adjacentBlockNumber];
            if (liftComp != null && liftComp.elevator_ID != -1 && liftComp.elevator_ID != elevator_ID)
            {
                mergedStops.AddRange(liftComp.editable_Elevator.stopsList_Lift);
                if (elevatorStaircaseControllerRef.underConstruction_Lift != null)
                {
                    mergedStops.AddRange(elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift);
                    elevatorStaircaseControllerRef.ClearUnderConstrutcionElevator();
                }
                else
                {
                    if (!mergedStops.Contains(thisLiftScriptRef))
                    {
                        mergedStops.Add(thisLiftScriptRef);
                    }
                }
                elevatorStaircaseControllerRef.ElevatorSystemDataRemover(liftComp.editable_Elevator);
            }
        }
        if (below_chamber != null)
        {
            int adjacentBlockNumber = AdjacentChamberBlockNumber(below_chamber);
            Lift liftComp = null;
            if (adjacentBlockNumber >= 0)
                liftComp = below_chamber.lift_Script[adjacentBlockNumber];
            if (liftComp != null && liftComp.elevator_ID != -1 && liftComp.elevator_ID != elevator_ID)
            {
                mergedStops.AddRange(liftComp.editable_Elevator.stopsList_Lift);
                if (elevatorStaircaseControllerRef.underConstruction_Lift != null)
                {
                    mergedStops.InsertRange(0, elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift);
                    elevatorStaircaseControllerRef.ClearUnderConstrutcionElevator();
                }
                else
                {
                    if (!mergedStops.Contains(thisLiftScriptRef))
                    {
                        mergedStops.Add(thisLiftScriptRef);
                    }
                }
                elevatorStaircaseControllerRef.ElevatorSystemDataRemover(liftComp.editable_Elevator);
            }
        }
        if (mergedStops.Count > 0)
        {
            // The collected stops become a new build with an ID one above the highest, so a
            // highest ID of 4 gives 5. This also ends intra-room movement for this stop.
            EditableElevator newElevator = new EditableElevator();
            newElevator.stopsList_Lift = mergedStops;
            newElevator.elevatorSystem_UniqueId = elevatorStaircaseControllerRef.HighestElevatorID() + 1;
            newElevator.elevatorAndStairCaseRef = elevatorStaircaseControllerRef;
            elevatorStaircaseControllerRef.underConstruction_Lift = newElevator;
            intra_chamber_mobility = false;
            // When the controller's chambersList is empty, the merged elevator is completed at
            // once.
            if (elevatorStaircaseControllerRef.chambersList.Count == 0)
                elevatorStaircaseControllerRef.LiftComplete();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Sets intra_chamber_mobility to true only for a stop in a room with no elevator_ID, and only
    /// when there is no build or when firstLiftAdded holds and the build has exactly one stop.
    /// Every other case clears it.
    /// </summary>
    private void InventoryLiftConfirmation()
    {
        if (parent_chamber != null && elevator_ID == -1)
        {
            if (elevatorStaircaseControllerRef.underConstruction_Lift == null || (firstLiftAdded && elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift.Count == 1))
            {
                intra_chamber_mobility = true;
                return;
            }
        }

        intra_chamber_mobility = false;
    }

    /// <summary>
    /// True when this stop may be added to the build: it has no elevator_ID and is not already one
    /// of the build's stops. With no build, only the ID test applies.
    /// </summary>
    private bool AdditionCheck()
    {
        if (elevator_ID != -1)
            return false;
        if (elevatorStaircaseControllerRef.underConstruction_Lift != null)
        {
            foreach (Lift liftScriptRef in elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift)
            {
                if (liftScriptRef == thisLiftScriptRef)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Shows (status true, orange) or clears the neighbour highlights for a purchased stop that is
    /// not yet in a finished elevator. Only neighbours whose matching slot is empty are touched, so
    /// a room already holding a stop in that column is left alone. An inventory stop is skipped
    /// until from_inventory_and_confirmed is set.
    /// </summary>
    private void HighlightControlAboveBelowChamber(bool status)
    {
        if (thisLiftGridItem.gridItemModel.isPurchased)
        {
            if (elevator_ID == -1)
            {
                if (thisLiftGridItem.is_from_inventory && !from_inventory_and_confirmed)
                    return;
                if (above_chamber != null)
                {
                    int adjacentBlockNumber = AdjacentChamberBlockNumber(above_chamber);
                    if (above_chamber.lift_Script[adjacentBlockNumber] == null)
                    {
                        if (status)
                        {
                            HighLight(above_chamber, orangeColor, true);
                        }
                        else
                        {
                            HighLight(above_chamber, clearColor, false);
                        }
                    }
                }
                if (below_chamber != null)
                {
                    int adjacentBlockNumber = AdjacentChamberBlockNumber(below_chamber);
                    if (below_chamber.lift_Script[adjacentBlockNumber] == null)
                    {
                        if (status)
                        {
                            HighLight(below_chamber, orangeColor, true);
                        }
                        else
                        {
                            HighLight(below_chamber, clearColor, false);
                        }
                    }
                }
                if (elevator_ID == -1 && elevatorStaircaseControllerRef.chambersList.Count == 0)
                    InvalidPosition();
            }
        }
    }

    /// <summary>
    /// Pulses the colour, sets the room's ADDING_PROCEDURE flag to liftAddingProcedure and reports
    /// the room to the controller, so orange always goes with the flag on and clear with it off.
    /// </summary>
    private void HighLight(PartitionHandler pHandler, Color _color, bool liftAddingProcedure)
    {
        pHandler.PulseHighlightColor(_color);
        pHandler.GetComponent<CustomDragHandler>().ADDING_PROCEDURE = liftAddingProcedure;
        elevatorStaircaseControllerRef.HighlightedChambers(pHandler, liftAddingProcedure);
    }

    #endregion

    #region ELEVATOR_DRAG_FUNCTIONS
    /// <summary>
    /// Drag callbacks do nothing before the first confirm, or while the first stop may still move
    /// on its own. Otherwise the whole elevator system handles the drag, which is the build when
    /// elevator_ID is -1.
    /// </summary>
    public void WhileBeginDrag()
    {
        if (!confirmedPlace || (firstLiftAdded && intra_chamber_mobility))
            return;
        if (elevator_ID == -1)
        {
            elevatorStaircaseControllerRef.underConstruction_Lift.ElevatorSystemBeginDrag();
        }
        else
            editable_Elevator.ElevatorSystemBeginDrag();
    }

    /// <summary>
    /// Same guard as WhileBeginDrag; this stop is passed along as the one being dragged.
    /// </summary>
    public void WhileDrag()
    {
        if (!confirmedPlace || (firstLiftAdded && intra_chamber_mobility))
            return;
        if (elevator_ID == -1)
        {
            elevatorStaircaseControllerRef.underConstruction_Lift.ElevatorSystemDrag(this);
        }
        else
            editable_Elevator.ElevatorSystemDrag(this);
    }

    /// <summary>
    /// If any stop of the system other than this one reports an overlap in its grid, this stop
    /// snaps back before the system receives end-of-drag. The search ends at the first such stop.
    /// </summary>
    public void EndDrag()
    {
        if (!confirmedPlace || (firstLiftAdded && intra_chamber_mobility))
            return;
        List<Lift> systemStops;
        if (elevator_ID == -1)
        {
            systemStops = elevatorStaircaseControllerRef.underConstruction_Lift.stopsList_Lift;
        }
        else
        {
            systemStops = editable_Elevator.stopsList_Lift;
        }

        foreach (Lift stop in systemStops)
        {
            if (stop.thisLiftGridItem.gridSystem.objOverlap)
            {
                if (stop == null || stop == thisLiftScriptRef)
                    continue;
                customDrag.SnapBack();
                break;
            }
        }
        if (elevator_ID == -1)
        {
            elevatorStaircaseControllerRef.underConstruction_Lift.ElevatorSystemEndDrag(this);
        }
        else
            editable_Elevator.ElevatorSystemEndDrag(this);
    }

    /// <summary>
    /// Re-seats a confirmed stop after its elevator moved. The old slot is freed first so that
    /// ValidPositionCheck can accept the block this stop already held. Neighbours and highlights
    /// are then refreshed, and the stop reclaims its block only if no other stop has taken it.
    /// Highlights are left alone while the mobility arrows are showing.
    /// </summary>
    public void ConnectedElevatorsEndDrag()
    {
        if (confirmedPlace)
        {
            parent_chamber.lift_Script[final_block_number] = null;

            if (!customDrag.mobilityArrows.activeSelf)
                elevatorStaircaseControllerRef.RemoveChambersHighLights();

            ValidPositionCheck();
            CheckChambers(final_block_number);

            if (!customDrag.mobilityArrows.activeSelf)
                HighlightControlAboveBelowChamber(true);

            if (parent_chamber.lift_Script[final_block_number] == null)
                parent_chamber.lift_Script[final_block_number] = thisLiftScriptRef;
        }
    }
    #endregion

    #region EXTERNAL_HOOKS
    public int AdjacentChamberBlockNumber(PartitionHandler _adjacentChamber)
    {
        // Maps this room's block index into the neighbour's block index by the difference in grid
        // xCell. For example, parent xCell 5, neighbour xCell 4 and final_block_number 1 give
        // block 2. With final_block_number still -1 the result can be negative, so callers check
        // adjacentBlockNumber >= 0.
        int xCellOffset = parent_chamber.gridItem_Chamber.xCell - _adjacentChamber.gridItem_Chamber.xCell;
        return final_block_number + xCellOffset;
    }

    /// <summary>
    /// Same mapping as the overload above, but for an explicit block index, used by the per-block
    /// scan before final_block_number is known.
    /// </summary>
    public int AdjacentChamberBlockNumber(PartitionHandler _adjacentChamber, int blockNum)
    {
        int xCellOffset = parent_chamber.gridItem_Chamber.xCell - _adjacentChamber.gridItem_Chamber.xCell;
        return blockNum + xCellOffset;
    }

    /// <summary>
    /// Detaches the stop from its room: clears neighbour highlights, forgets both neighbours and
    /// frees its slot when the index fits the room's block count. It records the room as
    /// previous_parent_chamber, so a later OnClickConfirm can tell whether SetParentData has since
    /// placed the stop in another room.
    /// </summary>
    public void ClearReferenceFromChamber()
    {
        if (final_block_number == -1) return;
        HighlightControlAboveBelowChamber(false);
        above_chamber = below_chamber = null;
        if (final_block_number <= parentChamber_numberOf_X_cell - 1)
            parent_chamber.lift_Script[final_block_number] = null;
        previous_parent_chamber = parent_chamber;
    }

    /// <summary>
    /// Before removal, a stop still in a build clears the highlights on its own room and on its
    /// neighbours. Any stop then clears below_chamber on the stops in the neighbours' matching
    /// slots.
    /// </summary>
    private void WipeMyReferenceFromAboveBelow()
    {
        if (elevator_ID == -1)
        {
            HighLight(parent_chamber, clearColor, false);
            if (above_chamber != null)
            {
                HighLight(above_chamber, clearColor, false);
                ClearRefOfBlock(above_chamber);
            }

            if (below_chamber != null)
            {
                HighLight(below_chamber, clearColor, false);
                ClearRefOfBlock(below_chamber);
            }
        }
        else
        {
            if (above_chamber != null)
            {
                ClearRefOfBlock(above_chamber);
            }

            if (below_chamber != null)
            {
                ClearRefOfBlock(below_chamber);
            }
        }
    }

    void ClearRefOfBlock(PartitionHandler _pHandler)
    {
        // Out-of-range indices are ignored, including a negative one produced by
        // final_block_number -1.
        int thisLiftBlockNumber = AdjacentChamberBlockNumber(_pHandler);
        if (thisLiftBlockNumber < 0 || thisLiftBlockNumber >= _pHandler.lift_Script.Length)
            return;
        if (_pHandler.lift_Script[thisLiftBlockNumber] != null && _pHandler.lift_Script[thisLiftBlockNumber].below_chamber != null)
        {
            _pHandler.lift_Script[thisLiftBlockNumber].below_chamber = null;
        }
    }

    /// <summary>
    /// Rebuilds the stacked pillars for a room taller than one cell, then applies the theme; this
    /// is skipped during free_flow drags. For example, a room 3 cells tall gets 2 pillars, at the
    /// lift's numCellsY times 1 and times 2.
    /// </summary>
    public void ExtraPillarController()
    {
        if (customDrag.free_flow)
            return;
        if (extraPillarParent_Transform != null)
        {
            if (extraPillarParent_Transform.childCount > 0)
            {
                // Destroy takes effect only at the end of the frame, so childCount does not shrink
                // inside this loop and every old pillar is reached.
                for (int i = 0; i < extraPillarParent_Transform.childCount; i++)
                {
                    Destroy(extraPillarParent_Transform.GetChild(i).gameObject);
                }
            }
            for (int i = 1; i < parentChamber_numberOf_Y_cell; i++)
            {
                GameObject pillar = Instantiate(emptyPillar, extraPillarParent_Transform);
                pillar.transform.localPosition = new Vector2(0, thisLiftGridItem.numCellsY * i);
                ExtraPillarThemeSetting(pillar.transform);
            }
        }
        LiftThemeSetting();
    }

    /// <summary>
    /// Shows only the lift mesh child whose number matches the room's theme from 1 to 8, and a
    /// theme outside that range hides all eight. All eight children have to exist, or Find returns
    /// null and SetActive throws. Passing externally true also re-themes the existing pillars.
    /// </summary>
    public void LiftThemeSetting(bool externally = false)
    {
        if (parent_chamber == null)
            return;
        int themeNumber = parent_chamber.chamber_theme_number;
        for (int i = 1; i <= 8; i++)
        {
            if (i == themeNumber)
            {
                thisLiftTransform.Find(lift_theme_Mesh_Name + i).gameObject.SetActive(true);
            }
            else
            {
                thisLiftTransform.Find(lift_theme_Mesh_Name + i).gameObject.SetActive(false);
            }
        }
        if (externally)
            ExtraPillarFetcher();
    }

    /// <summary>
    /// Re-themes every existing pillar without rebuilding any of them.
    /// </summary>
    public void ExtraPillarFetcher()
    {
        if (extraPillarParent_Transform != null && extraPillarParent_Transform.childCount > 0)
        {
            for (int i = 0; i < extraPillarParent_Transform.childCount; i++)
            {
                ExtraPillarThemeSetting(extraPillarParent_Transform.GetChild(i));
            }
        }
    }

    /// <summary>
    /// Same per-theme selection as LiftThemeSetting, applied to the children of one pillar.
    /// </summary>
    void ExtraPillarThemeSetting(Transform extra_pillar)
    {
        int themeNumber = parent_chamber.chamber_theme_number;
        for (int i = 1; i <= 8; i++)
        {
            if (i == themeNumber)
            {
                extra_pillar.Find(extraPillar_theme_Mesh_Name + i).gameObject.SetActive(true);
            }
            else
            {
                extra_pillar.Find(extraPillar_theme_Mesh_Name + i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A stop with no elevator and no build is destroyed directly. Otherwise its neighbour links
    /// are cleared and the controller removes it from its elevator, with -1 standing for the build.
    /// </summary>
    public void DestroyLift()
    {
        if (elevator_ID == -1 && elevatorStaircaseControllerRef.underConstruction_Lift == null)
        {
            Destruction();
            return;
        }
        WipeMyReferenceFromAboveBelow();
        if (elevator_ID == -1)
        {
            elevatorStaircaseControllerRef.RemoveLift(thisLiftScriptRef, -1);
        }
        else
            elevatorStaircaseControllerRef.RemoveLift(thisLiftScriptRef, elevator_ID);
    }

    /// <summary>
    /// If this stop left the camera helper's elevator_stop_valid_pos false, that flag is reset to
    /// true so the removal does not leave it false.
    /// </summary>
    public void Destruction()
    {
        if (!valid_lift_position)
            gridSystem_RoombaseRef.camFollowZoom.elevator_stop_valid_pos = true;

        GridItemRemoval();
        Destroy(gameObject);
    }

    /// <summary>
    /// Deletes the grid item only while its grid still lists it, so a repeated call skips the
    /// delete.
    /// </summary>
    void GridItemRemoval()
    {
        if (thisLiftGridItem.gridSystem.items.Contains(thisLiftGridItem))
            thisLiftGridItem.Delete(ElementType.Lift);
    }
    #endregion
}
