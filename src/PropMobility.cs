/*
 * Moves a placed object between room grids while it is dragged, re-parenting it under whichever
 * room grid the pointer enters and sending it back to a start cell when a drop misses a valid room
 * or overlaps. Awake classifies the object by which companion component it carries, and Start
 * caches transforms, the Room layer mask and the object's local depth. The calls must come in the
 * order BeginDrag, then Drag for each move, then EndDrag, because BeginDrag records the origin
 * grid and start cell that EndDrag restores. roomBase_GridSystem holds the current target grid
 * across these calls; InsideChamberCheck and EndDrag rewrite it and SwitchTo reads it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropMobility : MonoBehaviour
{
    public CustomDragHandler customDrag;
    public GridSystem roomBase_GridSystem;
    public GridSystem previous_roomBase_GridSystem;

    GridItem thisPropGridItem;

    /// <summary>
    /// RoomBase makes the transform a child of a room grid at the stored depth; Free makes it a
    /// child of the mission base transform at local z -5 with a red highlight.
    /// </summary>
    enum Parent { RoomBase, Free };
    [SerializeField] Parent parentMode;
   
    Transform thisTransform;
    Transform missionbaseTransform;
    int room_layer_mask;
    /// <summary>
    /// Local z read once in Start and cast to int, which truncates toward zero, so -2.7 becomes -2;
    /// it is reused as world z in Drag and local z in SwitchTo.
    /// </summary>
    int Z_depth_insideRoom;

    /// <summary>
    /// Cell recorded by BeginDrag outside free flow; EndDrag moves the object back here.
    /// </summary>
    Vector2 startGridPosition;

    Color greenColor = new Color(0.07450981f, 1f, 0f, 1f);
    Color redColor = new Color(1f, 0f, 0f, 1f);

    PropRules propRules;
    Balcony balcony;

    /// <summary>
    /// Set by AdditionConstraints for codes o24, o25 and o26, even when the room is then rejected;
    /// Drag passes it to the balcony.
    /// </summary>
    PartitionHandler balconyParentChamber;

    MBEnemyPlacementRules enemy;

    Lift lift;

    StaircaseDoor staircase;

    ElementType _elementType;

    /// <summary>
    /// True for object codes o9 and o199, so Drag and EndDrag call SetCCTVval when no other
    /// companion matched.
    /// </summary>
    bool WallClampings;

    private void Awake()
    {
        customDrag = GetComponent<CustomDragHandler>();
        propRules = GetComponent<PropRules>();
        balcony = GetComponent<Balcony>();
        enemy = GetComponent<MBEnemyPlacementRules>();
        lift = GetComponent<Lift>();
        staircase = GetComponent<StaircaseDoor>();
        // The first match wins, so an object carrying both Balcony and Lift counts as Balcony;
        // with none of them it is Prop. UpdatePropData passes this type when saving or removing
        // data.
        if (balcony != null)
        {
            _elementType = ElementType.Balcony;
        }
        else if (enemy != null)
        {
            _elementType = ElementType.Enemy;
        }
        else if (lift != null)
        {
            _elementType = ElementType.Lift;
        }
        else if (staircase != null)
        {
            _elementType = ElementType.Staircase;
        }
        else
        {
            _elementType =  ElementType.Prop;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        thisPropGridItem = GetComponent<GridItem>();
        if(thisPropGridItem != null)
        {
            if(thisPropGridItem.gridItemModel!=null)
            {
                if(thisPropGridItem.gridItemModel.objectCode == "o9" || thisPropGridItem.gridItemModel.objectCode == "o199")
                {
                    WallClampings = true;
                }
            }
        }
        thisTransform = transform;
        // These early returns leave the depth and mission base transform at their defaults and
        // skip the newSpawned flag.
        if(customDrag == null)
        {
            return;
            
        }
        if(customDrag.roomLayoutHandler == null)
        {
            return;
        }
        missionbaseTransform = GetComponent<CustomDragHandler>().roomLayoutHandler.transform;
        room_layer_mask = LayerMask.GetMask(new string[] { "Room" });
        Z_depth_insideRoom = (int)thisTransform.localPosition.z;

        if (thisPropGridItem.gridSystem != null)
        {
            roomBase_GridSystem = thisPropGridItem.gridSystem;
            // Grid name taken as it stands; a grid with this name sets the camera's
            // isObjectMissPlaced flag.
            if (roomBase_GridSystem.name == "FreeFlow")
            {
                customDrag.cameraFollowAndZoom.isObjectMissPlaced = true;
            }
        }
        if (!customDrag.newSpawned)
        {
            customDrag.newSpawned = true;
        }
    }

    public void BeginDrag()
    {
        // In free flow nothing is recorded, so startGridPosition keeps its earlier value.
        if(customDrag.free_flow == false)
        {
            if(thisPropGridItem.gridSystem != null)
            {
                previous_roomBase_GridSystem = thisPropGridItem.gridSystem;    
            }
            
            startGridPosition = new Vector2((float)thisPropGridItem.xCell, (float)thisPropGridItem.yCell);
            // Removes this object's data from the room that owns roomBase_GridSystem before it
            // moves.
            UpdatePropData(false);
        }
    }

    public void Drag(Vector2 pos, float x_offset, float y_offset)
    {
        // The object follows the pointer minus the grab offsets.
        transform.position = new Vector3(pos.x - x_offset, pos.y - y_offset, Z_depth_insideRoom);
        
        if (parentMode == Parent.RoomBase)
        {
            // True only when the pointer is over another room grid that accepts the object;
            // SwitchTo then attaches it there and the companion refreshes its parent data.
            if (InsideChamberCheck(pos))
            {
                SwitchTo(Parent.RoomBase);
                if (lift != null)
                {
                    lift.SetParentData();
                }
                else if (staircase != null)
                {
                    staircase.SetParentData();
                }
                else if (balcony != null)
                {
                    balcony.SetParentChamber(balconyParentChamber);
                    propRules.SetBalconyValues();
                }
                else if (enemy != null)
                {
                    enemy.SetParentData();
                }
                else if (WallClampings)
                {
                    propRules.SetCCTVval();
                }
            }
            else
            {
                customDrag.SetColor(redColor);
            }
        }
        else
        {
            // In Free mode the object only re-enters a room and the highlight colour is left
            // alone.
            if (parentMode == Parent.Free)
                if (InsideChamberCheck(pos))
                    SwitchTo(Parent.RoomBase);
        }

    }

    public void EndDrag(Vector2 mousePos)
    {
        if (parentMode == Parent.RoomBase)
        {
            // InsideChamberCheck also returns false over the grid the object already belongs to,
            // so after Drag moved it into a room, a drop in that same room still enters the block
            // below.
            bool m_status = !InsideChamberCheck(mousePos);
        
            if (m_status || thisPropGridItem.gridSystem.objOverlap)
            {
                // Leaving here also skips the outside_room reset at the end.
                if (customDrag.free_flow)
                    return;

                // On overlap the object returns to the grid recorded in BeginDrag; the balcony
                // chamber is read after SwitchTo, so it is the origin room's.
                if (thisPropGridItem.gridSystem.objOverlap)
                {
                    if (previous_roomBase_GridSystem != null)
                    {
                        roomBase_GridSystem = previous_roomBase_GridSystem;
                        SwitchTo(Parent.RoomBase);
                        if (balcony != null)
                        {
                            balcony.SetParentChamber(thisPropGridItem.gridSystem.transform.parent.GetComponent<PartitionHandler>());
                        }

                    }

                }
                
                // Puts the object back at the cell stored by BeginDrag.
                thisPropGridItem.UpdateGridPositionRotatable(startGridPosition);

                if (enemy == null)
                {
                    propRules.SetParentChamberData();
                    if (balcony != null)
                    {
                        propRules.SetBalconyValues();
                        balcony.SnapBalcony(true);
                    }
                    else if (lift != null)
                    {
                        lift.SetParentData();
                        lift.CheckChambers();
                        lift.ValidPositionCheck();
                    }
                    else if (staircase != null)
                    {
                        staircase.SetParentData();
                        staircase.WhenDragEnds();
                    }
                    else if (WallClampings)
                    {
                        propRules.SetCCTVval();
                    }
                }
                else
                {
                    // An enemy that changed grid or shows the red highlight goes to a fixed cell
                    // and its saved model is cleared; otherwise it snaps to the cell under the
                    // pointer.
                    if (previous_roomBase_GridSystem != roomBase_GridSystem || customDrag.highlightMesh.material.color == redColor)
                    {
                        // The x cell is half the grid width minus 12, never below 0, so a grid 40 cells
                        // wide gives (8, 1). Integer division drops the remainder for odd widths.
                        thisPropGridItem.UpdateGridPosition(new Vector2(Mathf.Max(0, (thisPropGridItem.gridSystem.numCellsX / 2) - 12), 1f));
                        thisPropGridItem.UpdateSavedModel(null);
                        
                    }
                    else
                    {
                        thisPropGridItem.SnapToGrid(mousePos);
                    }
                }
                if (customDrag.outside_room)
                {
                    // When the drop was outside a room and the camera bound check passes, the
                    // camera moves to the room owning the target grid.
                    if (customDrag.CheckCameraBounds())
                    {
                        roomBase_GridSystem.GetComponentInParent<CustomDragHandler>().MoveCameraToThisRoom(true);
                    }
                }

                customDrag.SetColor(greenColor);
                // Data is saved back to the target room before that grid checks for overlaps
                // again.
                UpdatePropData(true);
                roomBase_GridSystem.CheckForObjectsOverlap();
            }
            customDrag.outside_room = false;
        }
    }

    /// <summary>
    /// Free detaches the item from its grid's list and clears that grid's overlap flag. RoomBase
    /// clears free_flow, clears the old grid's hindrance marker, removes the item from the old
    /// grid, then attaches it to roomBase_GridSystem, which must already be set, recomputes bounds
    /// and re-parents.
    /// </summary>
    void SwitchTo(Parent _parent)
    {
        if (_parent == Parent.Free)
        {
            if(thisPropGridItem.gridSystem!=null)
            {
                thisPropGridItem.gridSystem.objOverlap = false;
                thisPropGridItem.gridSystem.items.Remove(thisPropGridItem);
            }
           
            thisPropGridItem._gridSystem = null;
            parentMode = _parent;
            thisTransform.SetParent(missionbaseTransform, true);
            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, -5f);
            customDrag.SetColor(redColor);
        }
        else
        {
            customDrag.free_flow = false;
            if (thisPropGridItem.gridSystem != null)
            {
                GridSystem m_gridSytem = thisPropGridItem.gridSystem;
                if(m_gridSytem != null && m_gridSytem.lastOverlappedHinderedObject != null)
                {
                    m_gridSytem.lastOverlappedHinderedObject.OverlapHinderance(false);
                    m_gridSytem.lastOverlappedHinderedObject = null;
                }
                m_gridSytem.objOverlap = false;
                m_gridSytem.items.Remove(thisPropGridItem);
            }
            thisPropGridItem._gridSystem = roomBase_GridSystem;
            thisPropGridItem._gridSystem.SetGridSystemBounds(); 
            roomBase_GridSystem.AddGridItem(thisPropGridItem);

            // worldPositionStays keeps the on-screen position; only local z is reset to the stored
            // depth.
            thisTransform.SetParent(roomBase_GridSystem.transform, true);
            parentMode = _parent;
            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, Z_depth_insideRoom);
            if (enemy == null)
            {
                propRules.SetParentChamberData();
            }
        }
    }

    /// <summary>
    /// The room's GridItem sits on the parent of roomBase_GridSystem: true saves the object's model
    /// under its element type, false removes its data.
    /// </summary>
    public void UpdatePropData(bool status = true)
    {
        if (status)
        {
            roomBase_GridSystem.transform.parent.GetComponent<GridItem>().SaveRoomElement(thisPropGridItem.gridItemModel, _elementType);
        }
        else
        {
            roomBase_GridSystem.transform.parent.GetComponent<GridItem>().RemoveGridItemData(thisPropGridItem, _elementType, false);
        }
    }

    /// <summary>
    /// Candidate grid found by InsideChamberCheck; it is cleared only when accepted, and a rejected
    /// candidate stays here.
    /// </summary>
    GridSystem temp_Roombase;

    bool InsideChamberCheck(Vector2 mouse_worldPos)
    {
        // The ray only tests colliders on the Room layer, up to 10 units.
        RaycastHit2D mouseHitInfo = Physics2D.Raycast(mouse_worldPos, Vector3.forward, 10f, room_layer_mask);
        if (mouseHitInfo)
        {
            GridItem m_gridItem = mouseHitInfo.transform.GetComponent<GridItem>();
            // A room whose model ID is -2 accepts only object codes o15 and o16 or category oc9;
            // everything else is rejected.
            if (m_gridItem.gridItemModel.ID == -2)
            {
                if ((thisPropGridItem.gridItemModel.objectCode == "o15" || thisPropGridItem.gridItemModel.objectCode == "o16"
                    || thisPropGridItem.gridItemModel.categoryCode == "oc9"))
                {

                }
                else
                {
                    return false;
                }
            }
            temp_Roombase = mouseHitInfo.transform.GetComponentInChildren<PropsLayoutHandler>().gridSystem;
            // Staying over the object's own grid never counts as entering, so moves within one
            // room do not re-parent.
            if (temp_Roombase == thisPropGridItem.gridSystem)
            {
                return false;
            }

            // roomBase_GridSystem changes only after the room passes these rules.
            if (!AdditionConstraints(thisPropGridItem.gridItemModel.objectCode, temp_Roombase))
            {
                return false;
            }


            roomBase_GridSystem = temp_Roombase;
            temp_Roombase = null;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks the target room's cell counts and entry-room flag against the object code; codes not
    /// listed are always accepted. For example, o11 in a room 4 cells wide and 1 high that is not
    /// the entry room passes, while a room 1 cell wide fails.
    /// </summary>
    bool AdditionConstraints(string objectCode, GridSystem chamberGridSystem)
    {
        PartitionHandler parentChamberComponent = chamberGridSystem.GetComponentInParent<PartitionHandler>();
        int gridX = parentChamberComponent.numberOfXCells;
        int gridY = parentChamberComponent.numberOfYCells;
        bool entryRoom = parentChamberComponent.customDragScriptRef.entryRoom;
        switch (objectCode)
        {
            case "o24":
            case "o26":
            case "o25":
                balconyParentChamber = chamberGridSystem.GetComponentInParent<PartitionHandler>();
                gridX = parentChamberComponent.numberOfXCells;
                gridY = parentChamberComponent.numberOfYCells;
                // A 3x1 room is rejected for being too low, and a 3x2 room is accepted.
                if (gridY < 2 || gridX == 1)
                {
                    return false;
                }
                return true;
            case "o10":
            case "o199":
                if (gridX == 1)
                {
                    return false;
                }
                return true;
            case "o196":
                // Only rooms one cell high that are not the entry room accept o196.
                if (gridY > 1 || entryRoom)
                {
                    return false;
                }
                return true;
            case "o195":
                if (gridX == 1 || entryRoom)
                {
                    return false;
                }
                return true;
            case "o11":
            case "o197":
                if (gridY > 1 || gridX == 1 || entryRoom)
                {
                    return false;
                }
                return true;
            default:
                return true;
        }
    }
}
