/*
 * Keeps the GridItems placed on one grid, works out the grid's corners and cell size from its
 * BoxCollider2D, and tests items against each other for overlap. Start picks the mode from the
 * object's name, sets the bounds, and schedules two one-off cleanups a second later that delete
 * items found overlapping. AddGridItem appends an item and schedules CheckForObjectsOverlap. That
 * check colours each draggable item red or green, stores the result in objOverlap and the options
 * controller, and switches the camera's layout mode. Per-code rules in overlapRules decide which
 * pairs also get a flat x/y test. Helpers can also lay out soil and rock tiles in 30-unit steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class GridSystem : MonoBehaviour
{
    #region Public Variables
    public int numCellsX;
    public int numCellsY;

    /// <summary>
    /// Written by CheckForObjectsOverlap, read and cleared by the two patch methods.
    /// </summary>
    public bool objOverlap;
    public bool isMissionBase;
    public bool isFreeFlow;

    #endregion

    public List<BoxCollider2D> miscObjects = new List<BoxCollider2D>();

    #region Private And Protected Variables

    public GameObject gridLayout;

    /// <summary>
    /// These three are filled by SetGridSystemBounds. Which corner startCorner names depends on
    /// isMissionBase.
    /// </summary>
    Vector2 cellSize;
    Vector2 startCorner;
    Vector2 endCorner;

    public List<GridItem> items = new List<GridItem>();
    Color redColor = new Color(1f, 0f, 0f, 1.0f);
    Color greenColor = new Color(0.07450981f, 1f, 0f, 1.0f);
    Transform earthTilingParent;
    Transform thisObjectTransform;
    GameObject crust_layer;
    GameObject mantle_layer;
    GameObject core_layer;
    GameObject rock_layer;
    private BaseBuilderUIHandler mbUImanagerRef;
    private BaseBuilderOptionsController baseBuidlerOptionController;
    public CameraFollowAndZoom camFollowZoom; public int extraRockNumber = 5;
    /// <summary>
    /// These are tile x offsets. With numCellsX = 10 and extraRockNumber = 5, the right rocks start
    /// at 300 and the left rocks at -150, so each side gets 5 columns.
    /// </summary>
    private int startPointRightSide;
    private int startPointLeftSide;

    #endregion

    #region Properties
    public Vector2 StartCorner
    {
        get  {   return startCorner;   }
    }

    public Vector2 CellSize
    {
        get  {   return cellSize;	   }
    }

    public List<GridItem> Items
    {
        get { return items;            }
    }
    #endregion

    #region Private Methods

    void Awake()
    {
        thisObjectTransform = transform;

        if (gameObject.name == "MissionBase(Clone)")
        {
            // The collider is sized at 30 units per cell. For example, 8 by 4 cells gives 240 by
            // 120.
            GetComponent<BoxCollider2D>().size = new Vector2(numCellsX * 30, numCellsY * 30);
        }
    }
    void OnEnable()
    {
        mbUImanagerRef = FindObjectOfType<BaseBuilderUIHandler>();
    }
    void Start()
    {
        // The names are matched exactly, and only this name sets isMissionBase, which
        // SetGridSystemBounds branches on.
        if (gameObject.name == "MissionBase")
        {
            isMissionBase = true;
            GetComponent<BoxCollider2D>().size = new Vector2(numCellsX * 30, numCellsY * 30);
            crust_layer = Resources.Load("Prefabs/BaseBuilder/Soil/SM_Soil_Crust") as GameObject;
            mantle_layer = Resources.Load("Prefabs/BaseBuilder/Soil/SM_Soil_Mantle") as GameObject;
            core_layer = Resources.Load("Prefabs/BaseBuilder/Soil/SM_Soil_Core") as GameObject;
            rock_layer = Resources.Load("Prefabs/BaseBuilder/Soil/SM_Rock") as GameObject;
            GameObject earthParent = new GameObject("Earth_Tiles_Parent");
            earthParent.transform.SetParent(thisObjectTransform, false);
            earthTilingParent = earthParent.transform;
            // This centres the tiles on the grid. For 10 cells the x is -150. Since 30 is even,
            // the division is always exact.
            earthTilingParent.position = new Vector3(-numCellsX * 30 / 2, -numCellsY * 30 / 2, -0.3f);
            startPointRightSide = numCellsX * 30;//equals to right most column
            startPointLeftSide = -extraRockNumber * 30;	
        }
        else if (gameObject.name == "FreeFlow")
        {
            isFreeFlow = true;
        }
        camFollowZoom = Camera.main.GetComponent<CameraFollowAndZoom>();

        Transform UI_Parent = MainCanvas.MainCanvasInstance.transform.Find("BaseBuilderOptions");
        if (UI_Parent != null)
        { baseBuidlerOptionController = UI_Parent.GetComponent<BaseBuilderOptionsController>(); }

        // SetGridSystemBounds must run before any overlap test, because item bounds are compared
        // against this grid's layout.
        SetGridSystemBounds();
        // Both patches run once, one second after Start. They act only on what earlier overlap
        // checks left in objOverlap and overlappedObjectsList.
        Invoke("EntryRoomPatch", 1);
        overlappedObjectsList = new List<GridItem>();
        Invoke("NewBalconyWithLadderPatch", 1);
    }

    /// <summary>
    /// Only the mission-base branch sets this flag. Other grids recompute their bounds on every
    /// call.
    /// </summary>
    private bool gridSystemBoundsSet = false;
    public void SetGridSystemBounds()
    {
        if (gridSystemBoundsSet)
            return;

        BoxCollider2D gridCollider = GetComponent<BoxCollider2D>();


        if (isMissionBase)
        {
            gridSystemBoundsSet = true;

            float xMin = gridCollider.bounds.min.x;
            float yMin = gridCollider.bounds.min.y;
            float xMax = gridCollider.bounds.max.x;
            float yMax = gridCollider.bounds.max.y;

            // Here the start corner is the top-left and the end corner the bottom-right, and Abs
            // keeps the cell sizes positive. For example, a 300 by 120 collider centred at the
            // origin gives a start of (-150, 60) and, over 10 by 4 cells, 30 by 30 cells.
            startCorner = new Vector2(xMin, yMax);
            endCorner = new Vector2(xMax, yMin);

            cellSize.x = Mathf.Abs(endCorner.x - startCorner.x) / numCellsX;
            cellSize.y = Mathf.Abs(endCorner.y - startCorner.y) / numCellsY;
        }
        else
        {
            // Outside a mission base, the start corner is the bottom-left and the end corner the
            // top-right.
            startCorner = new Vector2(gridCollider.bounds.min.x, gridCollider.bounds.min.y);

            endCorner = new Vector2(gridCollider.bounds.max.x, gridCollider.bounds.max.y);

            cellSize.x = ((endCorner.x - startCorner.x) / numCellsX);
            cellSize.y = ((endCorner.y - startCorner.y) / numCellsY);
        }
    }

    public void CreateGridLayout()
    {
        if (gameObject.name != "MissionBase")
            return;

        if (gridLayout != null)
        {
            return;
        }

        gridLayout = Instantiate(Resources.Load("Prefabs/BaseBuilder/GridLayout"), transform) as GameObject;
        gridLayout.name = "GridLayout";
        // The layout's parent is this object, so this checks whether this grid has a
        // RoomLayoutHandler. These values are set before the new GridRenderer's Start runs
        // CreateLayout, so the lines use them.
        if (gridLayout.transform.parent.GetComponent<RoomLayoutHandler>() == null)
        {
            GridRenderer roomGridRenderer = gridLayout.transform.GetComponent<GridRenderer>();
            roomGridRenderer.borderWidth = 0.05f;
            roomGridRenderer.lineMaterial = Resources.Load("Materials/BaseBuilder/GridRenderer/LineRenderer_Roombase") as Material;
        }
        else
        {
            gridLayout.transform.GetComponent<GridRenderer>().borderWidth = 0.5f;
        }
    }
    public void GridLayoutStatus(bool _status)
    {
        if (gridLayout != null)
        {
            gridLayout.SetActive(_status);
        }
    }

    public void RemoveGridLayout()
    {
        // Clearing the reference lets CreateGridLayout build a fresh layout later.
        Destroy(gridLayout);
        gridLayout = null;
    }

    void DisplayEarth()
    {
        // This fills numCellsY - 1 rows: core at the bottom, crust on top and mantle between. For
        // numCellsY = 5 that gives core, mantle, mantle, crust. With numCellsY = 2 the single row
        // is core, because i == 0 is tested first.
        for (int i = 0; i < numCellsY - 1; i++)
        {
            if (i == 0)
            {
                RowPopulator(core_layer, i);
            }
            else if (i == numCellsY - 2)
            {
                RowPopulator(crust_layer, i);
            }
            else
            {
                RowPopulator(mantle_layer, i);
            }
        }
    }

    /// <summary>
    /// The second argument is the row index. It becomes the y position at 30 units per row, local
    /// to the earth parent.
    /// </summary>
    void RowPopulator(GameObject earthLayer, int coloumn)
    {
        for (int j = 0; j < numCellsX; j++)
        {
            GameObject earthParent = Instantiate(earthLayer, earthTilingParent);
            earthParent.transform.localPosition = new Vector2(j * 30, coloumn * 30);
        }
    }

    void RockPopulation()
    {
        // The side rocks cover the same rows as the soil. Their top row uses the crust prefab in
        // place of rock.
        for (int k = 0; k < numCellsY - 1; k++)// rows for left right rock
        {
            RockLeftRight(k, startPointLeftSide);
            RockLeftRight(k, startPointRightSide);
        }
        for (int k = 0; k < extraRockNumber; k++)// rows for down rock
        {
            //downside
            RockBottom(k);
        }
    }

    void RockLeftRight(int coloumn, int startPoint)
    {
        for (int j = 0; j < extraRockNumber; j++)
        {
            GameObject earthParent;
            if (coloumn == numCellsY - 2)
            {
                earthParent = Instantiate(crust_layer, earthTilingParent);
            }
            else
            {
                earthParent = Instantiate(rock_layer, earthTilingParent);
            }
            earthParent.transform.localPosition = new Vector2(startPoint + j * 30, coloumn * 30);
        }
    }

    void RockBottom(int coloumn)
    {
        // The bottom rows span the grid plus both side strips. For example, 10 + 2 * 5 = 20 tiles
        // from x = -150, placed at y = -30, -60 and so on.
        for (int jj = 0; jj < numCellsX + (2 * extraRockNumber); jj++)
        {
            GameObject earthParent = Instantiate(rock_layer, earthTilingParent);
            earthParent.transform.localPosition = new Vector2(startPointLeftSide + jj * 30, -((coloumn + 1) * 30));
        }
    }

    /// <summary>
    /// Bring Item to use.
    /// </summary>
    public void AddGridItem(GridItem grid_item)
    {
        items.Add(grid_item);
        // The check runs 0.1 s later. Several adds in a row queue one check each.
        Invoke("CheckForObjectsOverlap", 0.1f);
    }

    /// <summary>
    /// Check for the objects in gridsystem and marks them if overlapped
    /// </summary>
    public void CheckForObjectsOverlap()
    {
        bool check = false;

        // check becomes true if any item overlaps and stays true for the rest of the pass.
        foreach (GridItem gi in items)
        {
            if (gi == null)
                continue;

            CustomDragHandler customDrag = gi.customDrag;
            if (customDrag != null)
            {
                GridItem secondObj = IsOverlapping(gi);
                if (secondObj != null)
                {
                    customDrag.SetColor(redColor);
                    if (!isMissionBase)
                    {
                        // On a non-mission grid only one item is marked as the hindrance at a
                        // time. The previous one is released first.
                        ClearlastHinderanceObject();
                        {
                            if (secondObj.customDrag != null)
                            {
                                lastOverlappedHinderedObject = secondObj.customDrag;
                                secondObj.customDrag.OverlapHinderance(true);
                            }
                        }
                    }
                    check = true;

                    // Pairs are recorded only until NewBalconyWithLadderPatch completes. The same
                    // pair can be added twice, once from each side.
                    if (check && !patchComplete)
                    {
                        overlappedObjectsList.Add(gi);
                        overlappedObjectsList.Add(secondObj);
                    }
                }
                else
                {
                    customDrag.SetColor(greenColor);

                    //reset the hindrance object
                    ClearlastHinderanceObject();
                }
            }
        }

        if (baseBuidlerOptionController != null)
        {
            // If no options controller was found, objOverlap keeps its earlier value and still
            // drives the camera switch below.
            objOverlap = baseBuidlerOptionController.overlapping = check;
        }
        if (objOverlap)
        {
            if (isMissionBase)
            {
                camFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms, true);
            }
            else
            {
                camFollowZoom.ChangeLayoutMode(LayoutEditMode.RoomProps, true);
            }
        }
        else
        {
            if (isMissionBase && camFollowZoom != null)
            {
                camFollowZoom.isObjectMissPlaced = false;
            }
        }
    }

    private void ClearlastHinderanceObject()
    {
        // This has no effect on a mission base, where no hindrance is ever set.
        if (!isMissionBase)
        {
            if (lastOverlappedHinderedObject != null)
            {
                lastOverlappedHinderedObject.OverlapHinderance(false);
                lastOverlappedHinderedObject = null;
            }
        }
    }

    public CustomDragHandler lastOverlappedHinderedObject;

    /// <summary>
    /// Simple intersection test with bounds
    /// </summary>
    public GridItem IsOverlapping(GridItem candidate)
    {
        foreach (GridItem item in items)
        {
            // Null entries are skipped so the items after them are still checked.
            if (item == null)
                continue;

            if (item == candidate)
                continue;

            Bounds candidateBounds = candidate.Bounds;
            // Each x/y side of the candidate moves inward by 0.01 so that edges that merely touch
            // don't count. For example, 0 to 30 becomes 0.01 to 29.99, which misses a neighbour at
            // 30 to 60.
            candidateBounds.SetMinMax(new Vector3(candidateBounds.min.x + 0.01f, candidateBounds.min.y + 0.01f, candidateBounds.min.z), new Vector3(candidateBounds.max.x - 0.01f, candidateBounds.max.y - 0.01f, candidateBounds.max.z));

            if (candidateBounds.Intersects(item.Bounds))
            {
                return item;
            }

            //check sublevel, fix overlap issue.
            if (!overlapRules(candidate, item))
            {
                // Bounds.Intersects also compares z. This fallback ignores z, so pairs that
                // overlap in x/y but sit at different depths still collide when overlapRules
                // returns false.
                bool intersect = RectangleIntersect(candidateBounds, item.Bounds);
                if (intersect) { return item; }
            }
        }

        return null;
    }

    public GameObject IsOverlappingPropMode(GridItem candidate)
    {
        foreach (BoxCollider2D _obj in miscObjects)
        {
            Bounds candidateBounds = candidate.Bounds;
            candidateBounds.SetMinMax(new Vector3(candidateBounds.min.x + 0.01f, candidateBounds.min.y + 0.01f, candidateBounds.min.z), new Vector3(candidateBounds.max.x - 0.01f, candidateBounds.max.y - 0.01f, candidateBounds.max.z));

            // The test uses the candidate's own BoxCollider2D against each listed collider. A hit
            // returns the hit collider's grandparent object.
            if (_obj != null && RectangleIntersect(candidate.GetComponent<BoxCollider2D>(), _obj))
            {
                return _obj.transform.parent.parent.gameObject;
            }
        }

        return null;
    }

    #region OVERLAP RULE CHECK

    /// <summary>
    /// Returning false lets IsOverlapping apply the z-free rectangle test as well, while true
    /// leaves only the full 3D bounds test. The second item's code is checked first, then the first
    /// item's group in overlapRelationship. For example, a first item in group 1 meeting "o25" with
    /// xCell 12 returns true. Codes that aren't listed, and group 3, fall through to true.
    /// </summary>
    private bool overlapRules(GridItem first, GridItem second)
    {
        if (second.gridItemModel == null)
            return false;

        string secondCode = second.gridItemModel.objectCode;

        //refridge and quarter order patch
        if (secondCode == "o11" || secondCode == "o197" || secondCode == "o195" || secondCode == "o196")
        {
            return false;
        }

        if (first.gridItemModel.objectCode != null)
        {
            int overlahassInd;
            if (overlapRelationship.TryGetValue(first.gridItemModel.objectCode, out overlahassInd))
            {
                switch (overlahassInd)
                {
                    case 0:
                        if (secondCode == "o14" || secondCode == "o144" || secondCode == "o13" || secondCode == "o143" || secondCode == "o25")
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    case 1:
                        if (secondCode == "o15" || secondCode == "o16")
                        {
                            return false;
                        }
                        else if (secondCode == "o25")
                        {
                            if (first.xCell > 10)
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
                            return true;
                        }
                    case 2:
                        return false;
                    case 3:
                        break;
                }
            }
        }
        return true;
    }

    #endregion

    void SetItemColOffset(GridItem item)
    {
        if (item.element_type == ElementType.Balcony)
        {
            return;
        }
        // This shifts the collider so that it extends from the pivot by its full size. For
        // example, a size of 60 by 30 gives an offset of (30, 15). Balconies keep their existing
        // offset.
        BoxCollider2D boxColliderItem = item.GetComponent<BoxCollider2D>();
        var itemSize = boxColliderItem.size;
        Vector2 bottomRight = itemSize * 0.5f;
        boxColliderItem.offset = bottomRight;
    }

    private bool RectangleIntersect(BoxCollider2D box1, BoxCollider2D box2)
    {
        // The vectors hold left, top, right and bottom in x, y, z and w. The boxes are apart only
        // if one lies wholly to a side of the other, so touching edges count as intersecting.
        Vector4 topLeftRightBottomBox1 = TopLeftRightBottom(box1);
        Vector4 topLeftRightBottomBox2 = TopLeftRightBottom(box2);

        //AABB collision check very basic since all the boxes are aligned
        if (topLeftRightBottomBox1.z < topLeftRightBottomBox2.x || topLeftRightBottomBox1.x > topLeftRightBottomBox2.z ||
            topLeftRightBottomBox1.w > topLeftRightBottomBox2.y || topLeftRightBottomBox1.y < topLeftRightBottomBox2.w)
        {
            return false;
        }

        print("rectangle intersect call");

        return true;
    }

    private bool RectangleIntersect(Bounds box1, Bounds box2)
    {
        Vector4 topLeftRightBottomBox1 = TopLeftRightBottom(box1);
        Vector4 topLeftRightBottomBox2 = TopLeftRightBottom(box2);

        //AABB collision check very basic since all the boxes are aligned
        if (topLeftRightBottomBox1.z < topLeftRightBottomBox2.x || topLeftRightBottomBox1.x > topLeftRightBottomBox2.z ||
            topLeftRightBottomBox1.w > topLeftRightBottomBox2.y || topLeftRightBottomBox1.y < topLeftRightBottomBox2.w)
        {
            return false;
        }

        return true;
    }

    private Vector4 TopLeftRightBottom(BoxCollider2D box)
    {
        // The centre is the transform position plus the collider offset, and the size comes from
        // the world-space bounds.
        Vector3 localPos = box.gameObject.transform.position;
        Vector2 worldPos = new Vector3(localPos.x + box.offset.x, localPos.y + box.offset.y);
        float width = box.bounds.size.x;
        float height = box.bounds.size.y;

        Vector2 topLeft = new Vector2(worldPos.x - width / 2, worldPos.y + height / 2);
        Vector2 bottomRight = new Vector2(worldPos.x + width / 2, worldPos.y - height / 2);

        return new Vector4(topLeft.x, topLeft.y, bottomRight.x, bottomRight.y);
    }

    private Vector4 TopLeftRightBottom(Bounds box)
    {
        // For Bounds this gives the same edges as min and max.
        Vector2 worldPos = box.center;
        float width = box.size.x;
        float height = box.size.y;

        Vector2 topLeft = new Vector2(worldPos.x - width / 2, worldPos.y + height / 2);
        Vector2 bottomRight = new Vector2(worldPos.x + width / 2, worldPos.y - height / 2);

        return new Vector4(topLeft.x, topLeft.y, bottomRight.x, bottomRight.y);
    }

    private void EntryRoomPatch()
    {
        // This runs only in the BaseBuilder scene, on a grid parented to "Entry Room", when an
        // overlap was found and the view isn't spectating.
        if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() != "BaseBuilder")
            return;

        if (thisObjectTransform.parent != null)
        {
            if (thisObjectTransform.parent.name == "Entry Room")
            {
                if (!objOverlap || BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate)
                {
                    return;
                }
                foreach (GridItem gridItem in items)
                {
                    if (gridItem == null)
                    {
                        continue;
                    }
                    else
                    {
                        print("inside the loop");
                        GridItemModel script = gridItem.gridItemModel;

                        if (script.objectCode == "o15")
                        {
                            gridItem.GetComponent<Lift>().DestroyLift();
                            gridItem.Delete(ElementType.Staircase);
                        }
                        else if (script.objectCode == "o16")
                        {
                            gridItem.GetComponent<StaircaseDoor>().DestroyTheStaircase();
                            gridItem.Delete(ElementType.Staircase);
                        }

                        // The loop stops once one item or none is left.
                        if (items.Count <= 1)
                        {
                            break;
                        }
                    }
                }
                // This is cleared even if no item matched either code.
                objOverlap = false;
            }
        }
    }

    private void NewBalconyWithLadderPatch()
    {
        if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() != "BaseBuilder")
            return;

        if (thisObjectTransform.parent != null)
        {
            if (!objOverlap || BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate)
            {
                return;
            }

            GridItem balconyObj = null;
            GridItem ladderObj = null;
            GridItem otherObjs = null;
            // Within each group the last item listed wins, so only one item per group is kept.
            foreach (GridItem gridItem in overlappedObjectsList)
            {
                if (gridItem.gridItemModel.objectCode == "o15" || gridItem.gridItemModel.objectCode == "o16")
                    ladderObj = gridItem;
                else if (gridItem.gridItemModel.objectCode == "o25")
                    balconyObj = gridItem;
                else
                    otherObjs = gridItem;
            }

            // When a ladder is in the list, only an overlapping balcony is removed.
            if (ladderObj != null)
            {
                if (balconyObj != null)
                {
                    balconyObj.Delete(balconyObj.element_type);
                    GameObject remove = balconyObj.gameObject;
                    Destroy(remove);
                }
            }
            else if (otherObjs != null)
            {
                otherObjs.Delete(otherObjs.element_type);
                GameObject remove = otherObjs.gameObject;
                Destroy(remove);
            }
        }

        // This is reached when the grid has no parent or after a deletion. The early return above
        // leaves patchComplete false, so later checks keep appending pairs.
        patchComplete = true;
        objOverlap = false;
        overlappedObjectsList.Clear();
        overlappedObjectsList.TrimExcess();
    }
    private bool patchComplete = false;
    private List<GridItem> overlappedObjectsList;

    /// <summary>
    /// Maps the first item's object code to a group number that overlapRules switches on.
    /// </summary>
    private static Dictionary<string, int> overlapRelationship = new Dictionary<string, int>
    {
        { "o15",0 },
        { "o16",0 },
        { "o14",1 },
        { "o144",1 },
        { "o13",1 },
        { "o143",1 },
        { "o11",2 },
        { "o197",2 },
        { "o195",2 },
        { "o196",2 }
    };
    #endregion
}
