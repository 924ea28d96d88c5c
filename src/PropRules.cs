/*
 * Keeps a grid item's cell position on the chamber edges it is allowed to use, and builds its drag
 * arrows. Awake caches the GridItem, its size, a child tagged Rotatable, and any Balcony or
 * CustomDragHandler on the object. Start computes the chamber bounds, picks a clamp type, may set
 * a default position, and then requests the arrows. CheckClamping is the public entry that turns a
 * requested cell into an allowed one. It first pulls the cell into the bounds rectangle. It then
 * applies the wall and floor flags for props, or snaps balconies and CCTVs to a side wall and a
 * band boundary through Clamper. Several branches turn the Rotatable child toward the wall it ends
 * on, and previousPos remembers which edge a multi-edge prop was last on.
 */
using UnityEngine;

[RequireComponent(typeof(GridItem))]
public class PropRules : MonoBehaviour
{
    /// <summary>
    /// Chooses which arrows are shown: Horizontal hides Top and Bottom, Vertical hides Left and
    /// Right, and Free hides none.
    /// </summary>
    public enum ClampDirection
    {
        Horizontal,
        Vertical,
        Free
    }

    [Tooltip("Use for clamping to floor. Can be used combined with roof ONLY")]
    public bool ClampFloor;

    [Tooltip("Use for clamping to Roof. Can be used combined with floor ONLY")]
    public bool ClampRoof;

    [Tooltip("Use for clamping to Left wall. Can be used combined with Right Wall ONLY")]
    public bool ClampLeftWall;

    [Tooltip("Use for clamping to Right wall. Can be used combined with Left Wall ONLY")]
    public bool ClampRightWall;

    /// <summary>
    /// Number of cells kept clear between the chamber edge and the allowed range; it is added to
    /// bottomLeft and subtracted from topRight.
    /// </summary>
    public int offsetFromEdge;
    /// <summary>
    /// Extra local distance placed between the item's half-size and each arrow; for balconies it is
    /// the whole Top and Bottom distance.
    /// </summary>
    public float arrowsOffset;

    GridSystem gridSystem;              //grid system of the parent chamber
    GridItem gridItemRef;               //object's grid item

    /// <summary>
    /// Item size in cells, copied from GridItem in Awake.
    /// </summary>
    int numberofXCell;
    int numberofYCell;

    /// <summary>
    /// Highest origin cell on each axis that keeps the whole item inside the chamber grid, before
    /// offsetFromEdge is applied.
    /// </summary>
    int gridSys_numXcell;
    int gridSys_numYcell;

    /// <summary>
    /// Inclusive bounds for the origin cell after the edge offset; every CheckClamping request is
    /// first pulled into this rectangle.
    /// </summary>
    Vector2 bottomLeft;
    Vector2 topRight;
    /// <summary>
    /// Last result stored by the multi-edge and fallback branches of CheckClamping; it is compared
    /// with the bounds to tell which edge the prop is currently riding.
    /// </summary>
    Vector2 previousPos;

    /// <summary>
    /// First child tagged Rotatable; Rotate sets its Y angle to 0 or 180 so it faces the wall it
    /// sits on.
    /// </summary>
    Transform rotatable;

    Balcony balconyScript;
    Transform balcony_ToRotateObject_TransRef;
    PartitionHandler parentChamberPartitionHandler;

    Vector2[] snapPositions;
    /// <summary>
    /// Height in cells of one partition band; Clamper snaps y to multiples of it.
    /// </summary>
    int valueOfSnapPos;
    /// <summary>
    /// Highest y a balcony may request before Clamper runs; see SetBalconyValues.
    /// </summary>
    int maxYClamp;

    GameObject arrowsPrefab;
    CustomDragHandler thisCustomDragHandler;

    public TypeOfClamp typeOfClamp;

    private void Awake()
    {
        // RequireComponent makes Unity add a GridItem alongside this component.
        gridItemRef = GetComponent<GridItem>();

        numberofXCell = gridItemRef.numCellsX;
        numberofYCell = gridItemRef.numCellsY;

        // Only direct children are scanned, and the first match wins.
        foreach (Transform item in transform)
        {
            if (item.CompareTag("Rotatable"))
            {
                rotatable = item;
                break;
            }
        }

        balconyScript = GetComponent<Balcony>();
        thisCustomDragHandler = GetComponent<CustomDragHandler>();
    }

    public void Start()
    {
        // Runs first because DefaultPosition below depends on the bounds it fills.
        SetParentChamberData();

        // A Balcony component takes priority over the object code; if neither matches, typeOfClamp
        // keeps its serialized value.
        if (balconyScript != null)
            typeOfClamp = TypeOfClamp.Balcony;
        else
        {
            if (gridItemRef.gridItemModel != null)
                if (gridItemRef.gridItemModel.objectCode == "o9" || gridItemRef.gridItemModel.objectCode == "o199")     //CCTV
                    typeOfClamp = TypeOfClamp.CCTV;
        }

        // Default placement runs inside a level, or in the base builder while the tutorial is not
        // showing; the right-hand side is only evaluated when LevelManager.Instance is null.
        if (LevelManager.Instance != null || (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && !MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing))
            DefaultPosition();

        // Arrows are requested by method name after the clamp type is settled, because
        // CreateArrows picks their layout from it.
        StartCoroutine("CreateArrows", .05f);
    }

    /// <summary>
    /// Recomputes the bounds from the chamber grid. For example, a 20 by 10 grid, a 2 by 2 item and
    /// offsetFromEdge 1 give gridSys values 18 and 8, bottomLeft (1,1) and topRight (17,7). If no
    /// grid system is found, the previous cell limits are reused.
    /// </summary>
    public void SetParentChamberData()
    {
        if (gridItemRef != null)
            gridSystem = gridItemRef.gridSystem;

        if (gridSystem != null)
        {
            gridSys_numXcell = gridSystem.numCellsX - numberofXCell;
            gridSys_numYcell = gridSystem.numCellsY - numberofYCell;
        }

        bottomLeft = new Vector2(offsetFromEdge, offsetFromEdge);
        topRight = new Vector2(gridSys_numXcell - offsetFromEdge, gridSys_numYcell - offsetFromEdge);
    }

    /// <summary>
    /// Places the item on first set-up and prepares its snap data. Prop and CCTV positions are
    /// forced only when CustomDragHandler marks the item as newly spawned, while CCTV and balcony
    /// snap values are refreshed on every call; free-flow items are left alone.
    /// </summary>
    public void DefaultPosition()
    {
        if (thisCustomDragHandler.free_flow)
            return;

        switch (typeOfClamp)
        {
            case TypeOfClamp.Prop:                      //Prop
                if (thisCustomDragHandler.newSpawned)
                    DeterminePosition();
                break;
            case TypeOfClamp.CCTV:                  //CCTV
                if (thisCustomDragHandler.newSpawned)
                    SetPosition(Clamper(1, 1));

                // Fills parentChamberPartitionHandler and valueOfSnapPos, which CCTVRules needs
                // during later drags, and turns the camera toward its nearer wall.
                SetCCTVval();
                break;
            case TypeOfClamp.Balcony:                   //Balcony
                SetBalconyValues();
                break;
        }
    }

    /// <summary>
    /// Loads the arrow prefab, parents an instance to this item, hands it to the drag handler, then
    /// lays out its children by clamp type. The prefab needs children named Left, Right, Top and
    /// Bottom, because Find looks them up by name.
    /// </summary>
    void CreateArrows()
    {
        arrowsPrefab = Resources.Load("Prefabs/BaseBuilder/Arrows") as GameObject;

        GameObject newArrow = Instantiate(arrowsPrefab, transform);
        GetComponent<CustomDragHandler>().SetmobilityArrows(newArrow);

        Transform newArrow_trans = newArrow.transform;

        switch (typeOfClamp)
        {
            case TypeOfClamp.Balcony:                                                                                                                           //Balcony
                newArrow_trans.localPosition = new Vector2(15, 30);

                ArrowDirectionSetter(ClampDirection.Vertical, newArrow_trans);                                                    //vertical

                newArrow_trans.Find("Top").localPosition = new Vector2(0, arrowsOffset);
                newArrow_trans.Find("Bottom").localPosition = new Vector2(0, -arrowsOffset);
                break;
            case TypeOfClamp.CCTV:                                                                                                                              //CCTV
                newArrow_trans.localPosition = Vector2.zero;

                ArrowDirectionSetter(ClampDirection.Vertical, newArrow_trans);                                                    //vertical

                newArrow_trans.Find("Top").localPosition = new Vector2(3.5f, 30);
                newArrow_trans.Find("Bottom").localPosition = new Vector2(3.5f, 12.7f);
                break;
            case TypeOfClamp.Prop:                                                                                                                              //Prop
                Vector2 clampSize = new Vector2(numberofXCell, numberofYCell);
                // Centres the arrows over the item using its size in cells; a 4 by 2 prop, for
                // example, puts them at local (2,1).
                newArrow_trans.localPosition = new Vector2(clampSize.x / 2, clampSize.y / 2);                                                           //Set Arrow Position

                if (!ClampFloor && !ClampRoof && !ClampLeftWall && !ClampRightWall)
                {
                    ArrowSetting(ClampDirection.Free, clampSize, newArrow_trans);                                           // All arrows
                }
                else if (ClampLeftWall && ClampRightWall)
                {
                    ArrowSetting(ClampDirection.Horizontal, clampSize, newArrow_trans);                                     //Horizontal
                }
                else if (ClampFloor || ClampRoof)
                {
                    ArrowSetting(ClampDirection.Horizontal, clampSize, newArrow_trans);                                     //Horizontal
                }
                break;
        }
    }

    /// <summary>
    /// Hides the unused pair, then places each visible arrow half the item size plus arrowsOffset
    /// from the centre. With size 4 by 2 and arrowsOffset 1, Left and Right land at x -3 and 3, and
    /// Top and Bottom at y 2 and -2.
    /// </summary>
    private void ArrowSetting(ClampDirection _cd, Vector2 _size, Transform arrowParentTrans)
    {
        ArrowDirectionSetter(_cd, arrowParentTrans);

        if (_cd == ClampDirection.Horizontal)
        {                                                                     //LEFT RIGHT   Offset arrow placement
            arrowParentTrans.Find("Left").localPosition = new Vector2(-(_size.x / 2 + arrowsOffset), 0);
            arrowParentTrans.Find("Right").localPosition = new Vector2(_size.x / 2 + arrowsOffset, 0);

        }
        else if (_cd == ClampDirection.Vertical)
        {                                                               //up down   arrow placement
            arrowParentTrans.Find("Top").localPosition = new Vector2(0, _size.y / 2 + arrowsOffset);
            arrowParentTrans.Find("Bottom").localPosition = new Vector2(0, -(_size.y / 2 + arrowsOffset));

        }
        else
        {                                                                                                               // Left Right Up Down
            arrowParentTrans.Find("Left").localPosition = new Vector2(-(_size.x / 2 + arrowsOffset), 0);
            arrowParentTrans.Find("Right").localPosition = new Vector2(_size.x / 2 + arrowsOffset, 0);

            arrowParentTrans.Find("Top").localPosition = new Vector2(0, _size.y / 2 + arrowsOffset);
            arrowParentTrans.Find("Bottom").localPosition = new Vector2(0, -(_size.y / 2 + arrowsOffset));
        }
    }
    /// <summary>
    /// Only deactivates arrows; Free changes nothing, so all four keep the prefab's state.
    /// </summary>
    private void ArrowDirectionSetter(ClampDirection _cd, Transform arrowParentTrans)
    {
        if (_cd == ClampDirection.Horizontal)
        {
            arrowParentTrans.Find("Top").gameObject.SetActive(false);
            arrowParentTrans.Find("Bottom").gameObject.SetActive(false);
        }
        else if (_cd == ClampDirection.Vertical)
        {
            arrowParentTrans.Find("Left").gameObject.SetActive(false);
            arrowParentTrans.Find("Right").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns a requested origin cell into the allowed one. Coordinates are first clamped into the
    /// bounds rectangle, so later branches work on in-range values; with bounds (1,1) to (17,7), a
    /// request of (25,4) becomes (17,4). Prop flags then pin the result to an edge, balconies and
    /// CCTVs go through Clamper, and Enemy or a prop with no flags falls through to the rectangle
    /// result.
    /// </summary>
    public Vector2 CheckClamping(int xPos, int yPos)
    {
        if (xPos < bottomLeft.x)
            xPos = (int)bottomLeft.x;
        else if (xPos > topRight.x)
            xPos = (int)topRight.x;

        if (yPos < bottomLeft.y)
            yPos = (int)bottomLeft.y;
        else if (yPos > topRight.y)
            yPos = (int)topRight.y;

        switch (typeOfClamp)
        {
            case TypeOfClamp.Prop:                                                                          //Prop
                #region 4 way clamp
                // With all four edges set, the prop slides along the floor or roof it was on while
                // x is inside, or along the wall it was on while y is above the floor. When
                // neither applies, as at a corner, the rectangle-clamped position is returned and
                // recorded, which lets it move onto the next edge.
                if (ClampFloor && ClampRoof && ClampLeftWall && ClampRightWall)
                {
                    if (xPos > bottomLeft.x && xPos != topRight.x)
                    {
                        if (previousPos.y == bottomLeft.y)
                            return previousPos = new Vector2(xPos, bottomLeft.y);
                        else if (previousPos.y == topRight.y)
                            return previousPos = new Vector2(xPos, topRight.y);
                    }
                    if (yPos > bottomLeft.y)
                    {
                        if (previousPos.x == bottomLeft.x)
                            return previousPos = new Vector2(bottomLeft.x, yPos);
                        else if (previousPos.x == topRight.x)
                            return previousPos = new Vector2(topRight.x, yPos);
                    }
                }
                #endregion
                #region three way clamp
                else if (ClampFloor && ClampRoof && ClampLeftWall)
                {
                    if (xPos > bottomLeft.x)
                    {
                        if (previousPos.y == bottomLeft.y)
                            return previousPos = new Vector2(xPos, bottomLeft.y);
                        else if (previousPos.y == topRight.y)
                            return previousPos = new Vector2(xPos, topRight.y);
                    }
                    if (yPos > bottomLeft.y)
                    {
                        if (previousPos.x == bottomLeft.x)
                            return previousPos = new Vector2(bottomLeft.x, yPos);
                        else if (previousPos.x == topRight.x)
                            return previousPos = new Vector2(topRight.x, yPos);
                    }
                }
                else if (ClampFloor && ClampRoof && ClampRightWall)
                {
                    // Unlike the left-wall case, x equal to topRight.x is excluded here, so the
                    // prop can pass onto the right wall.
                    if (xPos > bottomLeft.x && xPos != topRight.x)
                    {
                        if (previousPos.y == bottomLeft.y)
                            return previousPos = new Vector2(xPos, bottomLeft.y);
                        else if (previousPos.y == topRight.y)
                            return previousPos = new Vector2(xPos, topRight.y);
                    }
                    if (yPos > bottomLeft.y)
                    {
                        // The left wall is not allowed in this case, so at x equal to bottomLeft.x
                        // the prop is held in the floor or roof corner instead of climbing.
                        if (xPos == bottomLeft.x)
                        {
                            if (previousPos.y == bottomLeft.y)
                                return previousPos = new Vector2(bottomLeft.x, bottomLeft.y);
                            else if (previousPos.y == topRight.y)
                                return previousPos = new Vector2(bottomLeft.x, topRight.y);
                        }

                        if (previousPos.x == bottomLeft.x)
                            return previousPos = new Vector2(bottomLeft.x, yPos);
                        else if (previousPos.x == topRight.x)
                            return previousPos = new Vector2(topRight.x, yPos);
                    }
                }
                #endregion
                #region two way clamp
                else if (ClampLeftWall && ClampRightWall && ClampFloor)
                {
                    // previousPos is not used here: the prop stays on a wall only while x sits on
                    // that wall's limit and y is above the floor; every other request drops to the
                    // floor.
                    if (xPos == bottomLeft.x && yPos > bottomLeft.y)
                        return new Vector2(bottomLeft.x, yPos);
                    else if (xPos == topRight.x && yPos > bottomLeft.y)
                        return new Vector2(topRight.x, yPos);

                    return new Vector2(xPos, bottomLeft.y);
                }
                else if (ClampLeftWall && ClampRightWall && ClampRoof)
                {
                    if (xPos == bottomLeft.x && yPos < topRight.y)
                        return new Vector2(bottomLeft.x, yPos);
                    else if (xPos == topRight.x && yPos < topRight.y)
                        return new Vector2(topRight.x, yPos);

                    return new Vector2(xPos, topRight.y);
                }
                else if (ClampFloor && ClampRoof)       //UP DOWN
                {
                    // topRight.y / 2 is float division; with topRight.y 7 the split is 3.5, so y 4
                    // goes to the roof and y 3 to the floor.
                    if (yPos >= topRight.y / 2)  					//FACING UP
                    {
                        return new Vector2(xPos, topRight.y);
                    }
                    else if (yPos < topRight.y / 2)   			   //FACING DOWN
                    {
                        return new Vector2(xPos, bottomLeft.y);
                    }
                }
                else if (ClampLeftWall && ClampRightWall)						//RIGHT WALL AND LEFT WALL
                {
                    // Uses the same split on x; the Rotatable child is turned to 180 degrees on
                    // the right wall and back to 0 on the left.
                    if (xPos >= topRight.x / 2)  						//FACING RIGHT
                    {
                        Rotate(rotatable, -1);
                        return new Vector2(topRight.x, yPos);
                    }
                    else if (xPos < topRight.x / 2)  					//FACING LEFT
                    {
                        Rotate(rotatable, 1);
                        return new Vector2(bottomLeft.x, yPos);
                    }
                }
                else if (ClampLeftWall && ClampFloor)
                {
                    // The column x equal to bottomLeft.x belongs to the wall; every x to its right
                    // snaps to the floor.
                    if (xPos > bottomLeft.x)
                    {
                        return new Vector2(xPos, bottomLeft.y);
                    }
                    else
                    {
                        return new Vector2(bottomLeft.x, yPos);
                    }
                }
                else if (ClampFloor && ClampRightWall)
                {
                    if (xPos < topRight.x)
                    {
                        return new Vector2(xPos, bottomLeft.y);
                    }
                    else
                    {
                        return new Vector2(topRight.x, yPos);
                    }
                }
                else if (ClampRightWall && ClampRoof)
                {
                    if (xPos < topRight.x)
                    {
                        return new Vector2(xPos, topRight.y);
                    }
                    else
                    {
                        return new Vector2(topRight.x, yPos);
                    }
                }
                else if (ClampRoof && ClampLeftWall)
                {
                    if (xPos > bottomLeft.x)
                    {
                        return new Vector2(xPos, topRight.y);
                    }
                    else
                    {
                        return new Vector2(bottomLeft.x, yPos);
                    }
                }
                #endregion
                #region single way clamp
                else if (ClampFloor)
                {
                    return new Vector2(xPos, bottomLeft.x);
                }
                else if (ClampRoof)						//Roof
                {
                    return new Vector2(xPos, topRight.y);
                }
                else if (ClampLeftWall)					// Left Wall
                {
                    return new Vector2(bottomLeft.x, yPos);
                }
                else if (ClampRightWall)					//Right Wall
                {
                    return new Vector2(topRight.x, yPos);
                }
                #endregion
                // Reached only when no Prop branch above returned; it falls through to the
                // rectangle result below.
                break;
            case TypeOfClamp.Balcony:                                                                              //Balcony
                return BalconyRules(xPos, yPos);                                                        //Balcony
            case TypeOfClamp.CCTV:                                                                              //CCTV
                return CCTVRules(xPos, yPos);
            case TypeOfClamp.Enemy:
                break;
        }
        // Also records the position, so the multi-edge branches can tell which edge was used last.
        return previousPos = new Vector2(xPos, yPos);
    }

    /// <summary>
    /// Chooses a spawn cell from the same flag combinations, checked in a fixed order so the first
    /// match wins. The x centre uses integer division: with gridSys_numXcell 18 and offsetFromEdge
    /// 1 the prop starts at x 10. With no flag set, nothing is moved.
    /// </summary>
    public void DeterminePosition()
    {
        if (ClampFloor && ClampRoof && ClampLeftWall && ClampRightWall)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, offsetFromEdge));
        else if (ClampFloor && ClampRoof && ClampLeftWall)
            SetPosition(new Vector2(offsetFromEdge, gridSys_numYcell / 2 + offsetFromEdge));
        else if (ClampFloor && ClampRoof && ClampRightWall)
            SetPosition(new Vector2(gridSys_numXcell - offsetFromEdge, gridSys_numYcell / 2 + offsetFromEdge));
        else if (ClampFloor && ClampLeftWall && ClampRightWall)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, offsetFromEdge));
        else if (ClampRoof && ClampLeftWall && ClampRightWall)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, gridSys_numYcell - offsetFromEdge));
        else if (ClampFloor && ClampRoof)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, offsetFromEdge));
        else if (ClampLeftWall && ClampRightWall)
            SetPosition(new Vector2(offsetFromEdge, gridSys_numYcell / 2 + offsetFromEdge));
        else if (ClampLeftWall && ClampFloor)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, offsetFromEdge));
        else if (ClampFloor && ClampRightWall)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, offsetFromEdge));
        else if (ClampRightWall && ClampRoof)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, gridSys_numYcell - offsetFromEdge));
        else if (ClampRoof && ClampLeftWall)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, gridSys_numYcell - offsetFromEdge));
        else if (ClampFloor)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, offsetFromEdge));
        else if (ClampRoof)
            SetPosition(new Vector2(gridSys_numXcell / 2 + offsetFromEdge, gridSys_numYcell - offsetFromEdge));
        else if (ClampLeftWall)
            SetPosition(new Vector2(offsetFromEdge, gridSys_numYcell / 2 + offsetFromEdge));
        else if (ClampRightWall)
            SetPosition(new Vector2(gridSys_numXcell - offsetFromEdge, gridSys_numYcell / 2 + offsetFromEdge));
    }

    /// <summary>
    /// Moves the grid item, then refreshes its saved model.
    /// </summary>
    private void SetPosition(Vector2 propPos)
    {
        gridItemRef.UpdateGridPosition(propPos);
        gridItemRef.UpdateSavedModel(null);
    }

    /// <summary>
    /// Derives the balcony band height and its highest allowed y. With a room base of 30 Y cells
    /// and 3 chamber cells, valueOfSnapPos is 10 and maxYClamp is 10*2 - 5 = 15. That is the
    /// midpoint of the top band [10,20], where Clamper rounds down to 10 when the partition handler
    /// also has 3 cells.
    /// </summary>
    public void SetBalconyValues()
    {
        // The partition handler is looked up on the grandparent transform, so the item must sit
        // two levels below its chamber.
        parentChamberPartitionHandler = transform.parent.parent.GetComponent<PartitionHandler>();

         if (balconyScript.gridSystemRoombase != null)
            valueOfSnapPos = balconyScript.gridSystemRoombase.numCellsY / balconyScript.parentChamber_numberOfYCell;

        maxYClamp = valueOfSnapPos * (balconyScript.parentChamber_numberOfYCell - 1) - (valueOfSnapPos / 2);
    }

    /// <summary>
    /// Computes the band height from this item's grid and the partition handler's Y cells, then
    /// faces the camera toward the nearer wall: an xCell left of the horizontal centre keeps angle
    /// 0, otherwise it turns to 180.
    /// </summary>
    public void SetCCTVval()
    {
        parentChamberPartitionHandler = transform.parent.parent.GetComponent<PartitionHandler>();

        if (gridSystem != null)
            valueOfSnapPos = gridSystem.numCellsY / parentChamberPartitionHandler.numberOfYCells;

        if (gridItemRef.xCell < topRight.x / 2)
            Rotate(rotatable, 1);
        else
            Rotate(rotatable, -1);
    }

    #region ClampCode

    /// <summary>
    /// Capping y at maxYClamp before snapping stops Clamper from rounding a balcony up to the top
    /// band boundary.
    /// </summary>
    Vector2 BalconyRules(int x_pos, int y_pos)
    {
        if (y_pos > maxYClamp)
            y_pos = maxYClamp;

        return Clamper(x_pos, y_pos);
    }
    Vector2 CCTVRules(int xpos, int ypos)
    {
        return Clamper(xpos, ypos);
    }

    /// <summary>
    /// Snaps y to the nearest boundary of the partition bands and x to the nearer side wall,
    /// turning Rotatable to match. With valueOfSnapPos 6 and 3 partition cells, the bands are [0,6]
    /// and [6,12]: y 4 gives 6, y 3 gives 0 because the midpoint test is strict, and y 9 gives 6. A
    /// y outside every band, or a missing partition handler, leaves y at 0.
    /// </summary>
    private Vector2 Clamper(int xpos, int ypos)
    {
        int xVal = 0;
        int yVal = 0;

        if (parentChamberPartitionHandler != null)
            for (int i = 0; i < parentChamberPartitionHandler.numberOfYCells - 1; i++)
            {
                int yValMIN = valueOfSnapPos * i;
                int yValMAX = valueOfSnapPos * (i + 1);
                if (yValMIN <= ypos && ypos <= yValMAX)
                {
                    // Uses an integer midpoint; a y shared by two bands gets the same boundary
                    // from both, so the later match overwrites it with an equal value.
                    if (ypos > (yValMIN + yValMAX) / 2)
                        yVal = yValMAX;
                    else
                        yVal = yValMIN;
                }
            }

        // A position left of the horizontal centre snaps to the left limit with angle 0; otherwise
        // it snaps to the right limit with angle 180.
        if (xpos < topRight.x / 2)
        {
            xVal = (int)bottomLeft.x;
            Rotate(rotatable, 1);
        }
        else
        {
            xVal = (int)topRight.x;
            Rotate(rotatable, -1);
        }

        return new Vector2(xVal, yVal);
    }

    #region Rotation
    /// <summary>
    /// Any sign other than 1 gives the 180 degree Y turn.
    /// </summary>
    void Rotate(Transform trans, int sign)
    {
        if (sign == 1)
            trans.localEulerAngles = new Vector3(0, 0, 0);
        else
            trans.localEulerAngles = new Vector3(0, 180, 0);
    }
    #endregion Rotation
    #endregion ClampCode
}
