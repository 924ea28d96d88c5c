/*
 * Places a wall balcony inside a chamber of the room grid and keeps the chamber's per-floor
 * balcony tables, wall removal and extra ladders in step with it. Awake classifies the balcony as
 * big or small by cell width. Start caches the floor collider, the ladder prefab and the parent
 * chamber, then either drops the balcony on the first free side slot or restores a reloaded
 * layout. SnapBalcony runs after each drop or removal: it picks the side from xCell, snaps y to a
 * floor band, registers or unregisters the balcony with the PartitionHandler, and spawns or
 * destroys ladder copies below it and in neighbouring balconies. Enemies standing on the balcony's
 * floor and side are gathered and destroyed when it moves or is removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Balcony : MonoBehaviour
{
    /// <summary>
    /// Chamber whose left and right balcony arrays this balcony registers in, set by
    /// SetParentChamber; while it is null, BalconyHandler returns right after snapping.
    /// </summary>
    [HideInInspector]
    public PartitionHandler parentChamberPartitionHandler  = null;

    /// <summary>
    /// Room grid found above this object; its numCellsY divided by the chamber's floor count gives
    /// the height of one floor band.
    /// </summary>
    [HideInInspector]
    public GridSystem gridSystemRoombase = null;

    /// <summary>
    /// Floor height in cells, used to turn ySnapPos into a floor number; Start and SetParentChamber
    /// overwrite both values with 30.
    /// </summary>
    [HideInInspector]
    public int CELL_SIZE_X = 0;
    [HideInInspector]
    public int CELL_SIZE_Y = 0;

    /// <summary>
    /// Width in world units of the big balcony's floor collider, filled in Start only for big
    /// balconies.
    /// </summary>
    [HideInInspector]
    public int balconyFloorLong = 0;

    /// <summary>
    /// Copied from the parent chamber's GridItem; numCellsY serves as the number of floor slots,
    /// sizing ladderTransRef and bounding the floor loops.
    /// </summary>
    [HideInInspector]
    public int parentChamber_numberOfXCell = 0;
    [HideInInspector]
    public int parentChamber_numberOfYCell = 0;
    /// <summary>
    /// Vertical step between stacked extra ladders: a ladder one floor below sits this far under
    /// fixedLadderLocalPos, and one two floors below sits twice as far.
    /// </summary>
    [SerializeField]
    private float ladder_shift_offset = 27.23f;


    /// <summary>
    /// Lower edge, in cells, of the floor band the balcony snapped into; the floor number is
    /// ySnapPos / CELL_SIZE_Y + 1, so 0 gives floor 1 and 30 gives floor 2.
    /// </summary>
    [HideInInspector]
    public int ySnapPos = 0;

    /// <summary>
    /// World y of the bottom edge of the big balcony's floor collider, taken as its centre minus
    /// half its height.
    /// </summary>
    [HideInInspector]
    public float enemyYpos_BigBalconyFloor;

    [HideInInspector]
    public GridItem gridItemBalcony = null;

    [HideInInspector]
    public GridItem gridItem_parentChamber = null;

    /// <summary>
    /// When true, Start restores the facing from the saved position instead of searching for an
    /// empty slot.
    /// </summary>
    [HideInInspector]
    public bool RELOAD = false;

    [HideInInspector]
    public BalconyType balconyType = BalconyType.None;

    //local variables
    private string nameofThisBalcony = "";

    /// <summary>
    /// Loaded only for the ladder variant; while it is null, both AddExtraLadderBelowCheck
    /// overloads return at once, so plain balconies never spawn extra ladders.
    /// </summary>
    private GameObject extraLadderPrefab = null;
    private GameObject ladderComponent = null;


    [HideInInspector]
    public bool isHavingLadder = false;
    private Transform ladderParentTransformRef;
    /// <summary>
    /// Extra ladders indexed by the floor number they stand on, with one slot per chamber floor; a
    /// filled slot blocks a second ladder on that floor.
    /// </summary>
    private Transform[] ladderTransRef;

    //ladder "CL_SZ_KB2_BalconyWL" Local View 
    public Vector3 fixedLadderLocalPos;
    /// <summary>
    /// Count of extra ladders spawned for this balcony; every decrement is guarded so it never goes
    /// below zero.
    /// </summary>
    [HideInInspector]
    public int numberOfExtraLadders = 0;

    /// <summary>
    /// Floor and side from the last snap; SnapBalcony compares them with the new ones to decide
    /// whether enemies must be destroyed, and DestroyBalcony unregisters from previousDirection.
    /// </summary>
    private int previousFloorNumber = -1;
    private Direction previousDirection = Direction.None;

    /// <summary>
    /// This component, stored in the chamber's balcony script arrays so other balconies can call
    /// back into it.
    /// </summary>
    private Balcony mybalconyScriptRef = null;
    /// <summary>
    /// Enemies found on this balcony's floor and side by FetchEnemiesFromBalcony;
    /// DestroyEnemyOnBalcony destroys whatever it holds.
    /// </summary>
    [SerializeField]
    List<MBEnemyPlacementRules> enemies_on_this_balcony;
    private CustomDragHandler customDragHandler;

    private PropMobility propMobility;
    
    
    /// <summary>
    /// Manual campaign levels skip all setup here and in Start, which leaves the grid references
    /// and the enemy list unset.
    /// </summary>
    void Awake()
    {

        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            return;
        }

         
        gridItemBalcony = GetComponent<GridItem>();
        mybalconyScriptRef = GetComponent<Balcony>();

        // Wider than 35 cells counts as big: 40 cells gives Big, while 35 gives Small.
        if (gridItemBalcony.numCellsX > 35)
        {
            balconyType = BalconyType.Big;
        }
        else
        {
            balconyType = BalconyType.Small;
        }

        customDragHandler = this.GetComponent<CustomDragHandler>();
        propMobility = this.GetComponent<PropMobility>();
        enemies_on_this_balcony = new List<MBEnemyPlacementRules>();

    }

    void Start()
    {
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL)
        {
            return;
        }
       
        nameofThisBalcony = name;
        // Fixed 30-cell floor height, matching the yCell / 30 floor math used elsewhere in this
        // class.
        CELL_SIZE_X = 30;
        CELL_SIZE_Y = 30;


        // Child holding the visuals and the ladders; rotating it 180 degrees on y mirrors the
        // balcony for the right wall.
        ladderParentTransformRef = transform.Find("Balcony");


        if(balconyType == BalconyType.Big)
        {
            // Big balconies measure their floor collider so that the enemy height lands on the
            // floor's bottom edge.
            BoxCollider2D bfloor_boxcollider = ladderParentTransformRef.Find("CL_FL_KB2_Balcony_02").GetComponent<BoxCollider2D>();

            if (ladderParentTransformRef != null)
            {
                balconyFloorLong = (int)bfloor_boxcollider.bounds.size.x;
                enemyYpos_BigBalconyFloor = bfloor_boxcollider.bounds.center.y - (bfloor_boxcollider.bounds.size.y / 2f);
            }
        }

        // Only a balcony with this exact object name carries a ladder: it loads the extra ladder
        // prefab and finds its own ladder stop.
        if (nameofThisBalcony == "CL_SZ_KB2_BalconyWL")
        {
            extraLadderPrefab = Resources.Load("Prefabs/BaseBuilder/Props/CL_SZ_KB2_BalconyLadder") as GameObject;
            isHavingLadder = true;
            ladderComponent = transform.Find("CMP_LadderStop").gameObject;
        }
         

        // A balcony that is not free-flow takes its grandparent's PartitionHandler as its chamber.
        if (!customDragHandler.free_flow)
        {
            SetParentChamber(transform.parent.parent.GetComponent<PartitionHandler>());
        }


        
        // A new balcony that is not free-flow searches for a free slot; reloaded or free-flow
        // balconies only restore their facing.
        if (!RELOAD && !customDragHandler.free_flow)
        {
            SetOnEmptySpot();
        }
        else
        {
            ReloadSettings();
        }

        // Starting floor taken as yCell / 30, so yCell 60 stores 2.
        previousFloorNumber = gridItemBalcony.yCell / 30;


    }


    /// <summary>
    /// Caches the chamber, its cell counts and the room grid, and sizes ladderTransRef to one slot
    /// per chamber floor; it has to run before snapping, because the floor math divides by
    /// parentChamber_numberOfYCell.
    /// </summary>
    public void SetParentChamber(PartitionHandler parent_chamber)
    {

        parentChamberPartitionHandler = parent_chamber;

        if (parentChamberPartitionHandler != null)
        {
            gridItem_parentChamber = parentChamberPartitionHandler.GetComponent<GridItem>();
        }

        // If the chamber has no GridItem, the counts keep their previous values, which start at
        // zero.
        if (gridItem_parentChamber != null)
        {
            parentChamber_numberOfXCell = gridItem_parentChamber.numCellsX;
            parentChamber_numberOfYCell = gridItem_parentChamber.numCellsY;
        }



        gridSystemRoombase = GetComponentInParent<GridSystem>();
        CELL_SIZE_X = 30;
        CELL_SIZE_Y = 30;

        ladderTransRef = new Transform[parentChamber_numberOfYCell];


    }



    /// <summary>
    /// Walks the chamber's floor slots from 1 upward and puts the balcony on the first one whose
    /// left side is free, or failing that whose right side is free, then snaps it with a door. Slot
    /// loop sits at y = band * (loop - 1); with a 90-cell grid and 3 floors the band is 30, so slot
    /// 2 gives y 30.
    /// </summary>
    public void SetOnEmptySpot()
    {
        int _fnCellYsize = 0;
        int _fnCellXsize = 0;

        if (gridSystemRoombase != null)
        {
            _fnCellYsize = gridSystemRoombase.numCellsY / parentChamber_numberOfYCell;
            // Right-side x is the grid width minus the balcony width; the placement below uses one
            // cell less, while the left side uses x 1.
            _fnCellXsize = (gridSystemRoombase.numCellsX - gridItemBalcony.numCellsX);
        }

        // When every slot on both sides is taken, the balcony is neither moved nor snapped.
        if (parentChamberPartitionHandler != null)
        {
            // left
            for (int loop = 1; loop < parentChamberPartitionHandler.leftBalcony_DirectionArray.Length; loop++)
            {
                if (parentChamberPartitionHandler.leftBalcony_DirectionArray[loop] == Direction.None)
                {
                    gridItemBalcony.UpdateGridPosition(new Vector2(1, (_fnCellYsize * (loop - 1))));
                    // Left wall: the visuals are not mirrored, and the ladder goes to the
                    // left-side depth.
                    ladderParentTransformRef.localEulerAngles = new Vector3(0,0,0);

                    if (isHavingLadder)
                    {
                       ladderComponent.transform.localPosition =new Vector3(13, 30, 11.34f);
                    }

                    SnapBalcony(true);
                    break;
                }
                else if (parentChamberPartitionHandler.rightBalcony_DirectionArray[loop] == Direction.None)
                {
                    gridItemBalcony.UpdateGridPosition(new Vector2((_fnCellXsize - 1), _fnCellYsize * (loop - 1)));
                    ladderParentTransformRef.localEulerAngles = new Vector3(0, 180, 0);

                    if (isHavingLadder)
                    {
                        ladderComponent.transform.localPosition = new Vector3(13,30,10.94f);
                    }

                    SnapBalcony(true);
                    break;
                }

            }


        }


    }


    /// <summary>
    /// Restores the mirrored look for balconies saved on the right, meaning xCell above 5; in the
    /// base builder editor it also clears the drag handler's tint.
    /// </summary>
    void ReloadSettings()
    {

        if (gridItemBalcony.xCell > 5)
        {
            ladderParentTransformRef.localEulerAngles = new Vector3(0, 180, 0);

            if (isHavingLadder)
            {
                ladderComponent.transform.localPosition = new Vector3(13, 30, 10.94f);
            }

            
        }

        // Only the editor level type reaches the colour reset.
        if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR)
        {
            return;
        }

        GetComponent<CustomDragHandler>().SetColor(Color.clear);
        
    }




    //called when setting in its position after dragging
    public void SnapBalcony(bool addDoorForBalcony = true)
    {

        // Free-flow balconies are never registered with a chamber, so snapping does nothing for
        // them.
        if (customDragHandler.free_flow)
        {
            return;
        }


        // The side is chosen only by x: a balcony whose xCell is below 5 hangs on the left wall,
        // and any other on the right.
        Direction _direction;


        // left or right side ?
        if (gridItemBalcony.xCell < 5) //left
        {
            _direction = Direction.Left;
        }
        else // right
        {
            _direction = Direction.Right;
        }


        // On removal, the enemies on the current floor and side are collected first so that a
        // destroy can reach them.
        if (!addDoorForBalcony)
        {
            FetchEnemiesFromBalcony();
        }
         

        // Enemies are destroyed when the balcony is re-added on another side or floor, or when it
        // moves to another room grid. Because && binds tighter than ||, a room-grid change alone
        // triggers it whether adding or removing. previousFloorNumber here is yCell / 30 + 1, so
        // yCell 30 means floor 2.
        if (addDoorForBalcony && (_direction != previousDirection || previousFloorNumber != (gridItemBalcony.yCell / 30) + 1) ||
            (propMobility.previous_roomBase_GridSystem != propMobility.roomBase_GridSystem))
        {
            DestroyEnemyOnBalcony();
        }



        // Ladder balconies move their ladder to the side's depth and fill the floors below with
        // extra ladders. Both kinds register first, so the chamber arrays are current for the
        // ladder checks that follow.
        if (isHavingLadder)
        {
            

            if (_direction == Direction.Left)
            {
                ladderComponent.transform.localPosition = new Vector3(13, 30, 11.34f);
            }
            else
            {
                ladderComponent.transform.localPosition = new Vector3(13, 30, 10.94f);
            }

            BalconyHandler(addDoorForBalcony, _direction);
            AddExtraLadderBelowCheck(_direction, addDoorForBalcony);
            // Passes the side from the previous snap, so it is the balconies on that side that
            // rerun their ladder-below check.
            NotifyPreviousBalconyWithladderToReadjustTheNumberOfLadders(previousDirection, addDoorForBalcony);
            AboveLadderCheck(_direction, addDoorForBalcony);
        }
        else
        {
           
            BalconyHandler(addDoorForBalcony, _direction);
            NotifyPreviousBalconyWithladderToReadjustTheNumberOfLadders(previousDirection, addDoorForBalcony);
            AboveLadderCheck(_direction, addDoorForBalcony);
        }

        // Stored after the handlers run, so the calls above still saw the old side.
        previousDirection = _direction;

        // should not update if we are removing balcony
        if(!addDoorForBalcony)
        previousFloorNumber = (gridItemBalcony.yCell / 30) + 1;
    }



    /// <summary>
    /// Snaps y to a floor band, then writes or clears this balcony in the chamber's arrays for that
    /// floor and side. Removing also knocks down the wall shared with the neighbouring chamber on
    /// that side, from whichever chamber still has it; adding records the balcony data on its
    /// GridItem. A removal with no neighbouring chamber only clears the entries and returns before
    /// CheckAdjacentRooms.
    /// </summary>
    private void BalconyHandler(bool door_status , Direction direction)
    {

        SnapToPositionCalculator();

        if (parentChamberPartitionHandler == null)
        {
            return;
        }

        // With 30-cell floors, ySnapPos 60 gives floor 3; floor numbers start at 1.
        int floorNumber = ySnapPos / CELL_SIZE_Y + 1;

        if (!door_status)
        {
           
            // remove this balcony
            if (direction == Direction.Left)
            {
               

                // if no chamber
                if (parentChamberPartitionHandler.leftChamber_PartitionHandler[floorNumber] == null)
                {
                    parentChamberPartitionHandler.leftBalcony_DirectionArray[floorNumber] = Direction.None;
                    parentChamberPartitionHandler.left_BalconyScript[floorNumber] = null;

                    return;
                }



                //if oppposite chamber wall is not destroyed destroy it 
                if (parentChamberPartitionHandler.left_wall_Transform[floorNumber] != null) // remove current chamber wall
                {
                    // In this chamber, the left wall is removed with (true, false); the
                    // neighbour's facing wall is removed below with (false, true).
                    parentChamberPartitionHandler.WallDestroyer(true, false, floorNumber);

                }
                else // remove left chamber chamber wall
                {

                    int parent_Chamber_yCell_floor = parentChamberPartitionHandler.gridItem_Chamber.yCell;
                    int left_Chamber_yCell_floor = parentChamberPartitionHandler.leftChamber_PartitionHandler[floorNumber].gridItem_Chamber.yCell;


                    // The neighbour chamber may sit at a different height, so the yCell difference
                    // shifts the floor into its numbering: parent yCell 2 and neighbour yCell 1
                    // give 1, so floor 2 here is floor 3 there.
                    int yCell_floorDistance = parent_Chamber_yCell_floor - left_Chamber_yCell_floor;

                    parentChamberPartitionHandler.leftChamber_PartitionHandler[floorNumber].WallDestroyer(false, true, floorNumber + yCell_floorDistance);
                }


                parentChamberPartitionHandler.leftBalcony_DirectionArray[floorNumber] = Direction.None;
                parentChamberPartitionHandler.left_BalconyScript[floorNumber] = null;



            }
            else
            {

                // if no chamber
                if (parentChamberPartitionHandler.rightChamber_PartitionHandler[floorNumber] == null)
                {
                    parentChamberPartitionHandler.rightBalcony_DirectionArray[floorNumber] = Direction.None;
                    parentChamberPartitionHandler.right_BalconyScript[floorNumber] = null;

                    return;
                }




                //if oppposite chamber wall is not destroyed destroy it 
                if (parentChamberPartitionHandler.right_wall_Transform[floorNumber] != null) // remove current chamber wall
                {
                    // Mirror of the left case: this chamber's right wall is removed with (false,
                    // true), and the neighbour's facing wall with (true, false).
                    parentChamberPartitionHandler.WallDestroyer(false, true, floorNumber);
                }
                else // remove right chamber chamber wall
                {
                    int parent_Chamber_yCell_floor = parentChamberPartitionHandler.gridItem_Chamber.yCell;
                    int right_Chamber_yCell_floor = parentChamberPartitionHandler.rightChamber_PartitionHandler[floorNumber].gridItem_Chamber.yCell;
                    int yCell_floorDistance = parent_Chamber_yCell_floor - right_Chamber_yCell_floor;

                    parentChamberPartitionHandler.rightChamber_PartitionHandler[floorNumber].WallDestroyer(true, false, floorNumber + yCell_floorDistance);
                }


                parentChamberPartitionHandler.rightBalcony_DirectionArray[floorNumber] = Direction.None;
                parentChamberPartitionHandler.right_BalconyScript[floorNumber] = null;
            }

            parentChamberPartitionHandler.CheckAdjacentRooms(floorNumber, direction, door_status); // check all the rooms if not having balcony destroy the wall

            

        }
        else // add this balcony
        {

            if (direction == Direction.Left)
            {
                parentChamberPartitionHandler.leftBalcony_DirectionArray[floorNumber] = Direction.Left;
                parentChamberPartitionHandler.left_BalconyScript[floorNumber] = mybalconyScriptRef;

                // Records the side, the cell position, the ladder flag and the floor on this
                // balcony's GridItem.
                gridItemBalcony.UpdateBalconyData(direction, new Vector2(gridItemBalcony.xCell, gridItemBalcony.yCell), isHavingLadder, floorNumber); // ladder pos 
            }
            else
            {
                parentChamberPartitionHandler.rightBalcony_DirectionArray[floorNumber] = Direction.Right;
                parentChamberPartitionHandler.right_BalconyScript[floorNumber] = mybalconyScriptRef;

                gridItemBalcony.UpdateBalconyData(direction, new Vector2(gridItemBalcony.xCell, gridItemBalcony.yCell), isHavingLadder, floorNumber); // ladder pos 
            }

            parentChamberPartitionHandler.CheckAdjacentRooms(floorNumber, direction, door_status); // check all the rooms if not having balcony destroy the wall

        }


    }









    /// <summary>
    /// Sets ySnapPos to the lower edge of the floor band containing yCell. With 90 cells and 3
    /// floors the band is 30, so yCell 40 lies in band 1 and snaps to 30. Only bands 0 through
    /// floors - 2 are tested, and a yCell on a shared edge takes the higher band because later
    /// matches overwrite earlier ones; if nothing matches, ySnapPos keeps its old value.
    /// </summary>
    private void SnapToPositionCalculator()
    {

        if (gridSystemRoombase == null)
        {
            return;
        }

        int _snapDistance = gridSystemRoombase.numCellsY / parentChamber_numberOfYCell; // // 150/3 = 30
        int currentPos = gridItemBalcony.yCell;


        for (int i = 0; i < parentChamber_numberOfYCell - 1; i++)
        {
            if ((currentPos >= ((_snapDistance * (i))) && currentPos <= ((_snapDistance * (i + 1)))))
            {
                ySnapPos = ((_snapDistance * (i)));
            }
        }


    }


    /// <summary>
    /// Walks down from this balcony's floor, adding one extra ladder per lower floor on the same
    /// side, or removing it when ladder_status is false. It stops at the first lower floor that
    /// already has a balcony on that side. A ladder balcony on floor 4 with a balcony on floor 2
    /// handles floor 3 only, at distance 1.
    /// </summary>
    public void AddExtraLadderBelowCheck(Direction _direction, bool ladder_status)
    {

        if (extraLadderPrefab == null)
        {
            return;
        }


        int actualFloorNumberOf_this_balcony_with_ladder = ySnapPos / CELL_SIZE_Y + 1;

        for (int loop = actualFloorNumberOf_this_balcony_with_ladder; loop > 1; loop--)
        {
            if (_direction == Direction.Left)
            {
                // if room has a balcony next to this balcony , decline adding ladder ...

                if (parentChamberPartitionHandler.leftBalcony_DirectionArray[loop - 1] == Direction.Left)
                {
                    break;
                }

                bool add_ladder = parentChamberPartitionHandler.leftBalcony_DirectionArray[loop - 1] == Direction.Left ? false : ladder_status;


                ExtraLadderController(add_ladder, (actualFloorNumberOf_this_balcony_with_ladder - (loop - 1)), loop - 1);

            }
            else // right side
            {
                // if room has a balcony next to this balcony , decline adding ladder ...

                if (parentChamberPartitionHandler.rightBalcony_DirectionArray[loop - 1] == Direction.Right)
                {
                    break;
                }


                bool add_ladder = parentChamberPartitionHandler.rightBalcony_DirectionArray[loop - 1] == Direction.Right ? false : ladder_status;

                ExtraLadderController(add_ladder, (actualFloorNumberOf_this_balcony_with_ladder - (loop - 1)), loop - 1);
            }
        }
    }


    /// <summary>
    /// Same downward walk as the two-argument overload, but it starts from the floor number the
    /// caller passes rather than one derived from ySnapPos; it still re-snaps ySnapPos first.
    /// </summary>
    public void AddExtraLadderBelowCheck(Direction _direction, bool ladder_status, int _floorNum)
    {

        if (extraLadderPrefab == null)
        {
            return;
        }

        int actualFloorNumberOf_this_balcony_with_ladder = _floorNum;

        SnapToPositionCalculator();


        for (int loop = actualFloorNumberOf_this_balcony_with_ladder; loop > 1; loop--)
        {
            if (_direction == Direction.Left)
            {
                // if room has a balcony next to this balcony , decline adding ladder ...

                if (parentChamberPartitionHandler.leftBalcony_DirectionArray[loop - 1] == Direction.Left)
                {
                    break;
                }

                bool add_ladder = parentChamberPartitionHandler.leftBalcony_DirectionArray[loop - 1] == Direction.Left ? false : ladder_status;


                ExtraLadderController(add_ladder, (actualFloorNumberOf_this_balcony_with_ladder - (loop - 1)), loop - 1);

            }
            else // right side
            {
                // if room has a balcony next to this balcony , decline adding ladder ...

                if (parentChamberPartitionHandler.rightBalcony_DirectionArray[loop - 1] == Direction.Right)
                {
                    break;
                }


                bool add_ladder = parentChamberPartitionHandler.rightBalcony_DirectionArray[loop - 1] == Direction.Right ? false : ladder_status;

                ExtraLadderController(add_ladder, (actualFloorNumberOf_this_balcony_with_ladder - (loop - 1)), loop - 1);
            }
        }
    }




    /// <summary>
    /// Adds or removes the extra ladder stored for one floor. Adding is skipped when that floor
    /// already has one. A new ladder is parented under the balcony visuals so it mirrors with them,
    /// and it sits floorDistance * ladder_shift_offset below the fixed ladder, so two floors down
    /// with 27.23 gives 54.46 lower. Its collider joins the room grid's miscObjects, and removal
    /// takes it back out before destroying the object.
    /// </summary>
    private void ExtraLadderController(bool status, int floorDistanceFrom_balcony_with_ladder , int actualFloorNumberOf_extra_added_Ladder)
    {

        if (status)
        {

            if (ladderTransRef[actualFloorNumberOf_extra_added_Ladder] != null)
            {
                return;
            }

            GameObject ladder = Instantiate(extraLadderPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            ladder.transform.SetParent(ladderParentTransformRef,false);
            ladder.transform.localPosition = new Vector3(fixedLadderLocalPos.x, fixedLadderLocalPos.y - (ladder_shift_offset* floorDistanceFrom_balcony_with_ladder), fixedLadderLocalPos.z);
            ladderTransRef[actualFloorNumberOf_extra_added_Ladder] = ladder.transform;
            gridSystemRoombase.miscObjects.Add(ladder.GetComponent<BoxCollider2D>());

            numberOfExtraLadders++;
        }
        else // remove the exetered ladder .chek array ref
        {
            if (ladderTransRef[actualFloorNumberOf_extra_added_Ladder] != null)
            {

                //destroy ladder transform at floor
                gridSystemRoombase.miscObjects.Remove(ladderTransRef[actualFloorNumberOf_extra_added_Ladder].GetComponent<BoxCollider2D>());
                Destroy(ladderTransRef[actualFloorNumberOf_extra_added_Ladder].gameObject);

                if (numberOfExtraLadders != 0)
                {
                    numberOfExtraLadders--;
                }



            }

        }
    }


    /// <summary>
    /// Runs only when adding, and only when the balcony is below the chamber's top slot (floors -
    /// 1). It asks the room grid which object this balcony overlaps and destroys that balcony's
    /// extra ladders from this floor down to slot 1, lowering its ladder count for each one, but
    /// never below zero.
    /// </summary>
    private void AboveLadderCheck(Direction _direction, bool status)
    {


        if (!status)
        {
            return;
        }


        int actualFloorNumberOf_this_balcony_with_ladder = ySnapPos / CELL_SIZE_Y + 1;

        // With 4 floor slots, a balcony on floor 3 returns here.
        if (actualFloorNumberOf_this_balcony_with_ladder == parentChamber_numberOfYCell - 1)
        {
            return;
        }


        if (_direction == Direction.Left)
        {


            GridSystem parentRoomGridSystem = gridItemBalcony.gridSystem;
            GameObject overlappedObj = parentRoomGridSystem.IsOverlappingPropMode(gridItemBalcony);

            if (overlappedObj != null)
            {
                int floorOfBalconyAboveThisBalcony = (ySnapPos / CELL_SIZE_Y + 1);

                Balcony otherLeftBalcony = overlappedObj.GetComponent<Balcony>();

                for (int loop = floorOfBalconyAboveThisBalcony; loop > 0; loop--)
                {
                    if (otherLeftBalcony.ladderTransRef[loop] != null)
                    {
                        Destroy(otherLeftBalcony.ladderTransRef[loop].gameObject);

                        if (otherLeftBalcony.numberOfExtraLadders != 0)
                        {
                            otherLeftBalcony.numberOfExtraLadders--;
                        }


                    }
                }


            }

        }


        if (_direction == Direction.Right)
        {

            GridSystem parentRoomGridSystem = gridItemBalcony.gridSystem;
            GameObject overlappedObj = parentRoomGridSystem.IsOverlappingPropMode(gridItemBalcony);

            if (overlappedObj != null)
            {
                int floorOfBalconyAboveThisBalcony = (ySnapPos / CELL_SIZE_Y + 1);

                Balcony otherRightBalcony = overlappedObj.GetComponent<Balcony>();

                for (int loop = floorOfBalconyAboveThisBalcony; loop > 0; loop--)
                {
                    if (otherRightBalcony.ladderTransRef[loop] != null)
                    {
                        Destroy(otherRightBalcony.ladderTransRef[loop].gameObject);

                        if (otherRightBalcony.numberOfExtraLadders != 0)
                        {
                            otherRightBalcony.numberOfExtraLadders--;
                        }
                    }
                }




            }

        }


    }


    /// <summary>
    /// Asks every balcony registered on the given side to rerun its ladder-below check with adding
    /// on, first from this floor up to the last slot, then from this floor down to 1, so that
    /// ladder stacks rebuild around the changed floor. It does nothing when status is false or
    /// there is no parent chamber.
    /// </summary>
    private void NotifyPreviousBalconyWithladderToReadjustTheNumberOfLadders(Direction _direction, bool status)
    {

        if (!status)
        {
            return;
        }

        if (parentChamberPartitionHandler == null)
        {
            return;
        }


        int actualFloorNumberOf_this_balcony_with_ladder = ySnapPos / CELL_SIZE_Y + 1;

        if (_direction == Direction.Left)
        {


            for (int i = actualFloorNumberOf_this_balcony_with_ladder; i < parentChamber_numberOfYCell; i++)
            {

                if (parentChamberPartitionHandler.left_BalconyScript[i] != null)
                {
                    parentChamberPartitionHandler.left_BalconyScript[i].AddExtraLadderBelowCheck(_direction, true);
                }

            }

            for (int i = actualFloorNumberOf_this_balcony_with_ladder; i > 0; i--)
            {

                if (parentChamberPartitionHandler.left_BalconyScript[i] != null)
                {
                    parentChamberPartitionHandler.left_BalconyScript[i].AddExtraLadderBelowCheck(_direction, true);
                }

            }




        }

        else
        {
            for (int i = actualFloorNumberOf_this_balcony_with_ladder; i < parentChamber_numberOfYCell; i++)
            {

                if (parentChamberPartitionHandler.right_BalconyScript[i] != null)
                {
                    parentChamberPartitionHandler.right_BalconyScript[i].AddExtraLadderBelowCheck(_direction, true);
                }

            }


            for (int i = actualFloorNumberOf_this_balcony_with_ladder; i > 0; i--)
            {

                if (parentChamberPartitionHandler.right_BalconyScript[i] != null)
                {
                    parentChamberPartitionHandler.right_BalconyScript[i].AddExtraLadderBelowCheck(_direction, true);
                }

            }
        }

    }

    /// <summary>
    /// Teardown order: unregister from the chamber on the last snapped side, which can also open
    /// walls; let the balconies on that side rebuild their ladders; collect and destroy the enemies
    /// on this floor and side; then destroy the GameObject.
    /// </summary>
    public void DestroyBalcony()
    {
        BalconyHandler(false, previousDirection);
        NotifyPreviousBalconyWithladderToReadjustTheNumberOfLadders(previousDirection, true);
        AboveLadderCheck(previousDirection, false);
        FetchEnemiesFromBalcony();
        DestroyEnemyOnBalcony();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Refills enemies_on_this_balcony with every MBEnemyPlacementRules under the room grid whose
    /// floor and side match this balcony's. The floor is yCell / 30 + 1, and the side is left when
    /// xCell is below 5, so yCell 60 at xCell 2 matches enemies on floor 3, left.
    /// </summary>
    void FetchEnemiesFromBalcony()
    {

        if (customDragHandler.free_flow)
        {
            return;
        }


        enemies_on_this_balcony.Clear();
        MBEnemyPlacementRules[] enemys_in_roomBase = gridSystemRoombase.GetComponentsInChildren<MBEnemyPlacementRules>();

        if (enemys_in_roomBase.Length > 0)
        {
            int current_balcony_floor = gridItemBalcony.yCell / 30 + 1;
            Direction current_balcony_direction = Direction.None;

            if (gridItemBalcony.xCell < 5) //left
            {
                current_balcony_direction = Direction.Left;
            }
            else // right
            {
                current_balcony_direction = Direction.Right;
            }


            for (int i = 0; i < enemys_in_roomBase.Length; i++)
            {
                if (enemys_in_roomBase[i].current_floor_number == current_balcony_floor && enemys_in_roomBase[i].current_direction == current_balcony_direction)
                {
                    enemies_on_this_balcony.Add(enemys_in_roomBase[i]);
                }
            }

        }


    }

    /// <summary>
    /// Calls DestroyEnemy on each collected enemy; the list is not cleared, so it keeps the same
    /// entries until the next fetch.
    /// </summary>
    public void DestroyEnemyOnBalcony()
    {
        if (enemies_on_this_balcony.Count > 0)
        {
            for (int i = 0; i < enemies_on_this_balcony.Count; i++)
            {
                enemies_on_this_balcony[i].DestroyEnemy();
            }
        }
    }

}
