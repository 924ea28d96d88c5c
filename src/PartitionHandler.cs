/*
 * Manages one chamber placed on the base grid: its side walls per floor, its links to neighbouring
 * chambers, its theme meshes and its intel highlight. Awake sizes the per-floor and per-column
 * arrays from the GridItem's cell counts, and Start loads the wall prefabs and, for a newly
 * spawned chamber, casts rays sideways on each floor. A ray that hits another chamber stores links
 * on both sides with the floor index shifted between them, then ChamberConnectivityHandler puts a
 * plain wall or a wall with a door on one side of the shared edge and destroys the neighbour's
 * facing wall. Walls live in left_wall_Transform and right_wall_Transform, one slot per floor;
 * AddPartition and WallDestroyer keep the GridItem's saved wall data in step with them. Theme
 * numbers 1 to 8 pick which wall child meshes are shown, and the intel summed from the room's
 * items drives the highlight frame and the icons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PartitionHandler : MonoBehaviour
{      
    [HideInInspector]
    public int chamber_theme_number = 4;
    [HideInInspector]
    public GridItem gridItem_Chamber;
    [HideInInspector]
    public GridSystem gridSystem_RoomBase;
    [HideInInspector]
    public PropsLayoutHandler propLayoutHandler;
    [HideInInspector]
    public PartitionHandler[] leftChamber_PartitionHandler, rightChamber_PartitionHandler;
    [HideInInspector]
    public PartitionHandler[] aboveChamber_PartitionHandler, belowChamber_PartitionHandler;
    [HideInInspector]
    public Transform[] left_wall_Transform, right_wall_Transform;
    [HideInInspector]
    public Direction[] leftBalcony_DirectionArray, rightBalcony_DirectionArray;
    [HideInInspector]
    public Balcony[] left_BalconyScript, right_BalconyScript;
    [HideInInspector]
    public CustomDragHandler customDragScriptRef;
    [HideInInspector]
    public Lift[] lift_Script;
    [HideInInspector]
    public StaircaseDoor[] staircaseDoor_Script;

    [HideInInspector]
    public Transform wallParent_Transform, thisChamberTransform;
    [HideInInspector]
    public GameObject securityRoomComputer;
    /// <summary>
    /// Copied from the GridItem once in Awake. Every array is sized from these two values, so they
    /// have to match the chamber's real size.
    /// </summary>
    [HideInInspector]
    public int numberOfXCells, numberOfYCells;
    GameObject prefab_Glass_wall, wallPrefab, prefab_Wall_With_Door; 
    
    public GameObject chamber_green_intel_Icon, chamber_red_intel_Icon;
    private GameObject mobiltyArrows;
    private GameObject editorTools, highlightFrameParent;
    /// <summary>
    /// The four edge strips of the highlight frame, taken from the first four children of SZ_frame
    /// in child order.
    /// </summary>
    private SpriteRenderer[] highlightStrips = new SpriteRenderer[4];
    private Vector3 leftWallPosition, rightWallPosition, leftRaycastPos, rightRaycastPos;
    /// <summary>
    /// Local position of the chamber the last time RemoveElevators(false) ran. Lifts are only
    /// cleared when the chamber has moved since then.
    /// </summary>
    private Vector2 lastPosition;
    /// <summary>
    /// Last total worked out by IntelCalculator and shown on the intel text as "+" followed by the
    /// number.
    /// </summary>
    public long intelGenerated;

    private TextMesh intel_textMesh;
    /// <summary>
    /// Extra distance added to the chamber's size before halving, so that the move arrows sit just
    /// outside the chamber's edges.
    /// </summary>
    private int arrowsOffset = 3;
    /// <summary>
    /// Reach of the sideways neighbour rays. They start 0.1 outside the edge, so a neighbour has to
    /// begin within that reach to be found.
    /// </summary>
    private float raycastLength = 5.0f;
    /// <summary>
    /// room_layer_mask is a bit mask for raycasts. wall_with_door_layer_number is a plain layer
    /// index that is compared with gameObject.layer.
    /// </summary>
    private int room_layer_mask;
    private int all_walls_common_layers;
    private int wall_with_door_layer_number;

    /// <summary>
    /// Compared with gameObject.name. A chamber with this name leaves open sides without walls, and
    /// no partition is built between two chambers that both have it.
    /// </summary>
    string emptyFloorName = "CL_SZ_KB1_1X1P";
    /// <summary>
    /// WallThemeSetter looks for wall children named with this prefix plus 1 to 8, each holding
    /// halves named with the prefix plus "Left" and "Right".
    /// </summary>
    string wallChildrenName = "SM_KB2_", chamber_theme_children = string.Empty;
    /// <summary>
    /// The two door names are given to the door walls that PartitionWithDoorAdder and
    /// ChamberConnectivityHandler build. RayCaster checks for exactly these names when it turns a
    /// door back into a plain wall.
    /// </summary>
    string string_wall_prefab_name = string.Empty, string_right_wall_with_door = "Right_Wall_with_Door", string_left_wall_with_door = "Left_Wall_with_Door";
    string thisChamberName = string.Empty, left = "Left", right = "Right", plustext = "+";
    /// <summary>
    /// The PartitionHandler on this same object. It is written into the neighbours' link arrays so
    /// that they can point back at this chamber.
    /// </summary>
    private PartitionHandler thisPartitionHandlerScriptRef;
    RoomLayoutHandler roomLayoutHandler;
    /// <summary>
    /// Set by IntelIconClick and cleared by ResetChildrenIntel 0.2 seconds later. While it is set,
    /// IntelCalculator does nothing.
    /// </summary>
    private bool pauseIntelCheck;
    private Color intelHighlightColor = new Color(253.0f / 255, 182f / 255, 107f / 255, 1);//253,182,107
    private Color greenColor = new Color(19f / 255, 255f / 255, 0, 1);

    /// <summary>
    /// Runs before Start, so the arrays below already exist by the time a neighbour's RayCaster
    /// writes links into them.
    /// </summary>
    private void Awake()
    {        
        room_layer_mask = LayerMask.GetMask("Room");
        all_walls_common_layers = LayerMask.GetMask("Ground");
        wall_with_door_layer_number = LayerMask.NameToLayer("WallwithDoor");

        thisChamberTransform = transform;
        // SZ_frame is optional. The intel icons, the text and the strips are only looked up when
        // the frame is there.
        var frameTransform = thisChamberTransform.Find("SZ_frame");
        if (frameTransform != null)
        {
            highlightFrameParent = frameTransform.gameObject;
            // Find(...).gameObject expects both icons to be present under the frame.
            chamber_green_intel_Icon = highlightFrameParent.transform.Find ("Intel_Green").gameObject;
			chamber_red_intel_Icon = highlightFrameParent.transform.Find ("Intel_Red").gameObject;
            var intelText = chamber_green_intel_Icon.transform.Find("generatedIntelText");
            if (intelText != null)
                intel_textMesh = intelText.GetComponent<TextMesh>();
            for (int i = 0; i < 4; i++)
            {
                highlightStrips[i] = (highlightFrameParent.transform.GetChild(i)).GetComponent<SpriteRenderer>();
            }
        }
        if (chamber_green_intel_Icon != null)
            chamber_green_intel_Icon.SetActive(false);
        if (highlightFrameParent != null)
            highlightFrameParent.SetActive(false);
        
        // Loaded here and put into the scene later by SpawnEditorControls.
        editorTools = Resources.Load ("Prefabs/BaseBuilder/EditorObjects") as GameObject;


        wallParent_Transform = thisChamberTransform.Find ("WallsParent");
        gridItem_Chamber = GetComponent<GridItem> ();
        numberOfXCells = gridItem_Chamber.numCellsX;
        numberOfYCells = gridItem_Chamber.numCellsY;        
        // Built as rows by columns. A chamber 2 floors high and 3 columns wide gets
        // "SM_KB2_Room_2X3_LVL". Start replaces it for security and entry rooms, and
        // ChamberThemeControl only adds a theme number to it for security rooms.
        chamber_theme_children = "SM_KB2_Room_" + numberOfYCells + "X" + numberOfXCells + "_LVL";
        // Per-floor arrays get numberOfYCells entries and per-column arrays get numberOfXCells. A
        // chamber 3 columns wide and 2 floors high has 2 floor slots and 3 column slots.
        leftBalcony_DirectionArray = new Direction[numberOfYCells];
        rightBalcony_DirectionArray = new Direction[numberOfYCells];
        left_BalconyScript = new Balcony[numberOfYCells];
        right_BalconyScript = new Balcony[numberOfYCells];
        lift_Script = new Lift[numberOfXCells];
        staircaseDoor_Script = new StaircaseDoor[numberOfXCells];
        leftChamber_PartitionHandler = new PartitionHandler[numberOfYCells];
        rightChamber_PartitionHandler = new PartitionHandler[numberOfYCells];
        aboveChamber_PartitionHandler = new PartitionHandler[numberOfXCells];
        belowChamber_PartitionHandler = new PartitionHandler[numberOfXCells];
        left_wall_Transform = new Transform[numberOfYCells];
        right_wall_Transform = new Transform[numberOfYCells];
        // leftDoor and rightDoor are declared near DoorChecker, which fills them.
        leftDoor = new bool[numberOfYCells];
        rightDoor = new bool[numberOfYCells];

        thisPartitionHandlerScriptRef = GetComponent<PartitionHandler> ();
        customDragScriptRef = GetComponent<CustomDragHandler> ();
    }
    /// <summary>
    /// roomLayoutHandler stays null when there is no BaseBuilderLoader. The code after it uses
    /// roomLayoutHandler for new chambers without checking it.
    /// </summary>
    private void Start()
    {        
        if (BaseBuilderLoader.Instance != null)
            roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        
        // Security rooms and entry rooms use their own child-name prefix for the theme meshes.
        if (customDragScriptRef.securityRoom)
        {
            
            chamber_theme_children = "SM_SecurityRoom_LVL";
        }
        else if (customDragScriptRef.entryRoom)
        {
            chamber_theme_children = "SM_KB2_1X2_Room_EX_LVL";
        }
        thisChamberName = gameObject.name;
        string_wall_prefab_name = "CL_SZ_KB2_Wall";
        wallPrefab = Resources.Load ("Prefabs/BaseBuilder/" + string_wall_prefab_name) as GameObject;
		prefab_Wall_With_Door = Resources.Load ("Prefabs/BaseBuilder/CL_SZ_KB2_WallDoor") as GameObject;
		prefab_Glass_wall = Resources.Load ("Prefabs/BaseBuilder/CL_SZ_KB2_GlassWall") as GameObject;

        // Either early return leaves out the editor controls, the theme and the neighbour check.
        if (thisChamberTransform == null)
        {            
            return;
        }
        if (thisChamberTransform.Find("RoomBase") == null)
        {
            
            return;
        }
        gridSystem_RoomBase = thisChamberTransform.Find("RoomBase").GetComponent<GridSystem>();
        propLayoutHandler = gridSystem_RoomBase.GetComponent<PropsLayoutHandler>();

        // Color.clear hides the highlight frame, so every chamber starts without it.
        PulseHighlightColor(Color.clear);

        StartCoroutine("SpawnEditorControls", 0.05f);

        // A chamber that was not just spawned hides its arrows. A new one checks for overlap,
        // links with its neighbours only when it is placed cleanly, and takes the layout's current
        // theme.
        if (!customDragScriptRef.newSpawned)
            thisChamberTransform.Find("EditorObjects/Arrows").gameObject.SetActive(false);
        else
        {
            // The call's return value is not used. The GridItem flag read on the next line decides
            // whether neighbours are checked.
            gridItem_Chamber.gridSystem.IsOverlapping(gridItem_Chamber);
            if (!gridItem_Chamber.IsOverlapping)
                CheckAdjacentRooms();

            ChamberThemeControl(roomLayoutHandler.themeNumber);
        }
        // Storing the start position means the first RemoveElevators(false) call after Start
        // removes nothing unless the chamber has moved.
        lastPosition = new Vector2(thisChamberTransform.localPosition.x, thisChamberTransform.localPosition.y);
    }
    /// <summary>
    /// Puts the arrows at the chamber's centre with each arrow half of (size + arrowsOffset) out
    /// from it. The sums use integer division: a size of 60 along x puts the centre at 30 and the
    /// left arrow at -(63 / 2) = -31.
    /// </summary>
    private void SpawnEditorControls()
    {
        var editors = Instantiate(editorTools, transform);
        editors.name = "EditorObjects";
        editors.transform.localPosition = Vector3.zero;
        int editorToolLength = customDragScriptRef.CELL_SIZE_X * numberOfXCells;
        int editorToolWidth = customDragScriptRef.CELL_SIZE_Y * numberOfYCells;
        Transform editorObject = thisChamberTransform.Find("EditorObjects/Arrows");        
        editorObject.localPosition = new Vector3(editorToolLength / 2, editorToolWidth / 2, -0.5f);
        editorObject.Find ("Left").localPosition = new Vector2 (-((editorToolLength + arrowsOffset) / 2), 0);
        editorObject.Find ("Right").localPosition = new Vector2 ((editorToolLength + arrowsOffset) / 2, 0);
        editorObject.Find ("Top").localPosition = new Vector2 (0, (editorToolWidth + arrowsOffset) / 2);
        editorObject.Find ("Bottom").localPosition = new Vector2 (0, -((editorToolWidth + arrowsOffset) / 2));

        // Hands the arrow set to the drag handler, which uses it to move the chamber.
        customDragScriptRef.SetmobilityArrows(editorObject.gameObject);
    }
    /// <summary>
    /// Color.clear hides the whole frame. Any other colour shows the frame and tints all four
    /// strips.
    /// </summary>
    public void PulseHighlightColor(Color _color)
    {
        var highlightParent = highlightFrameParent;
        if (_color == Color.clear)
        {
            highlightParent.SetActive(false);
        }
        else
        {
            highlightParent.SetActive(true);
            for (int i = 0; i < 4; i++)
            {
				highlightStrips[i].color = _color;
            }
        }
    }
    /// <summary>
    /// Adds a plain wall only on the sides asked for, and only where that floor has none yet. With
    /// 30-unit cells, 2 columns and floor 1, the right wall goes to (60, 30, 0) and the left wall
    /// to (0, 30, 0) in WallsParent space. It uses the named AddPartition, so the wall is also
    /// themed and saved.
    /// </summary>
    public void WallAdder(bool left, bool right, int floorNumber)
    {
        if (right)
        {
            rightWallPosition = new Vector3 ((customDragScriptRef.CELL_SIZE_X * numberOfXCells), (customDragScriptRef.CELL_SIZE_Y * floorNumber), 0);
            string rightName = "Floor_" + floorNumber + "_Right_Wall";
            
            if (!WallAvailable (Direction.Right, floorNumber))
                AddPartition (wallPrefab, rightWallPosition, rightName, Direction.Right, floorNumber);
        }
        if (left)
        {
            leftWallPosition = new Vector3 (0, (customDragScriptRef.CELL_SIZE_Y * floorNumber), 0);
            string leftName = "Floor_" + floorNumber + "_Left_Wall";
            
            if (!WallAvailable (Direction.Left, floorNumber))                
                AddPartition (wallPrefab, leftWallPosition, leftName, Direction.Left, floorNumber);            
        }        
    }
    /// <summary>
    /// Any direction other than Left is treated as Right. A non-null slot counts as a wall being
    /// there.
    /// </summary>
    private bool WallAvailable(Direction dir, int floorNum)
    {
        if (dir == Direction.Left)
        {
            if (left_wall_Transform[floorNum] != null)
                return true;
            else
                return false;
        }
        else
        {
            if (right_wall_Transform[floorNum] != null)
                return true;
            else
                return false;
        }
    }
    /// <summary>
    /// Builds the name from the prefab and records the transform. Unlike the named overload, it
    /// does not theme the wall or add a WallsModel to the GridItem.
    /// </summary>
    public void AddPartition(GameObject _prefab, Vector3 _pos, Direction _direction, int _floorNum)
    {
        GameObject wallObject = Instantiate (_prefab, Vector3.zero, Quaternion.identity) as GameObject;
        Transform tran = wallObject.transform;
        // With worldPositionStays set to false, _pos is taken in WallsParent's local space.
        tran.SetParent(wallParent_Transform, false);
        tran.localPosition = _pos;
        if (_direction == Direction.Left)
        {
            wallObject.name = "Left_" + _prefab.name + "_Floor_" + _floorNum;

            left_wall_Transform[_floorNum] = tran;
        }
        else
        {
            wallObject.name = "Right_" + _prefab.name + "_Floor_" + _floorNum;
            right_wall_Transform[_floorNum] = tran;
        }
    }
    /// <summary>
    /// This overload places the wall, stores it in the side's floor slot, themes it and saves it as
    /// a WallsModel. It overwrites the slot, so callers clear it first through WallDestroyer or
    /// check it through WallAvailable.
    /// </summary>
    public void AddPartition(GameObject _prefab, Vector3 _pos, string _name, Direction _direction, int _floorNum)
    {

        GameObject wallObject = Instantiate(_prefab, Vector3.zero, Quaternion.identity) as GameObject;
        Transform tran = wallObject.transform;
        tran.SetParent(wallParent_Transform, false);
        tran.localPosition = _pos;       
        wallObject.name = _name;
        if (_direction == Direction.Left)
        {
            left_wall_Transform[_floorNum] = tran;
        }
        else
        {
            right_wall_Transform[_floorNum] = tran;
        }
        // The slot has to be filled first, because WallColorControl reads the wall back from it.
        WallColorControl(_floorNum, _direction);

        WallsModel _wallModel = new WallsModel();
        // Stores the prefab's name, not the instance name given above.
        _wallModel.assetName = _prefab.name;
        _wallModel.position = tran.localPosition;
        _wallModel.direction = _direction;
        _wallModel.floorNumber = _floorNum;
        gridItem_Chamber.AddWallsData(_wallModel);
    }

    /// <summary>
    /// Themes this chamber's wall on one side and floor. With no neighbour on that floor, the
    /// neighbour theme is passed as -1.
    /// </summary>
    public void WallColorControl(int floor_number, Direction direction)
    {        
        int adjacent_theme_index = -1;
        if (direction == Direction.Left)
        {
            if (leftChamber_PartitionHandler[floor_number] != null)
            {
                adjacent_theme_index = leftChamber_PartitionHandler[floor_number].chamber_theme_number;
            }

            WallThemeSetter(left_wall_Transform[floor_number], chamber_theme_number, adjacent_theme_index, direction);
        }
        else
        {
            if (rightChamber_PartitionHandler[floor_number] != null)
            {
                adjacent_theme_index = rightChamber_PartitionHandler[floor_number].chamber_theme_number;
            }

            WallThemeSetter(right_wall_Transform[floor_number], chamber_theme_number, adjacent_theme_index, direction);
        }
    }
    /// <summary>
    /// Turns on the wall children for this chamber's theme and the neighbour's theme and turns off
    /// the rest of 1 to 8. When the two themes match, both halves are shown. When they differ on a
    /// left wall, this theme hides its Left half and the neighbour's theme hides its Right half; a
    /// right wall does the opposite. Example: themes 3 and 6 on a left wall show SM_KB2_3 without
    /// its Left half and SM_KB2_6 without its Right half. With no neighbour (-1), the halves keep
    /// whatever state they had.
    /// </summary>
    private void WallThemeSetter(Transform wall_transform, int my_theme_Index, int adjacent_theme_Index, Direction my_direction)
    {
        if (wall_transform == null)
            return;
        
        for (int i = 1; i <= 8; i++)
        {
            if (i == my_theme_Index || i == adjacent_theme_Index)
            {
                GameObject getThemeObject = wall_transform.Find(wallChildrenName + i).gameObject;
                getThemeObject.SetActive(true);
                // Checked before the per-theme branches, because with equal themes the same child
                // matches both the own and the neighbour index.
                if (my_theme_Index == adjacent_theme_Index)
                {
                    getThemeObject.transform.Find(wallChildrenName + left).gameObject.SetActive(true);
                    getThemeObject.transform.Find(wallChildrenName + right).gameObject.SetActive(true);
                }
                else
                {
                    if (i == my_theme_Index)
                    {
                        if (my_direction == Direction.Left && adjacent_theme_Index != -1)
                        {                            
                            getThemeObject.transform.Find(wallChildrenName + left).gameObject.SetActive(false);
                            
                        }
                        else if (my_direction == Direction.Right && adjacent_theme_Index != -1)
                        {                            
                            getThemeObject.transform.Find(wallChildrenName + right).gameObject.SetActive(false);                            
                        }
                    }
                    else
                    {
                        if (my_direction == Direction.Left)
                        {
                            getThemeObject.transform.Find(wallChildrenName + right).gameObject.SetActive(false);                            
                        }
                        else
                        {
                            getThemeObject.transform.Find(wallChildrenName + left).gameObject.SetActive(false);                            
                        }
                    }
                }
            }
            else
            {
                if (wall_transform != null)
                {                    
                    wall_transform.Find(wallChildrenName + i).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Calls the per-floor overload for every floor, so both walls are taken off every floor by
    /// default.
    /// </summary>
    public void WallDestroyer(bool _destroyLeftWall = true, bool _destroyRightWall = true)
    {
        for (int i = 0; i < numberOfYCells; i++)
        {
            WallDestroyer(_destroyLeftWall, _destroyRightWall, i);
        }
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, but the slot is set to null at once, so a
    /// WallAdder called straight after sees the floor as empty. The GridItem's wall data is removed
    /// even when the slot was already empty.
    /// </summary>
    public void WallDestroyer(bool _destroyLeftWall, bool _destroyRightWall, int floorNumber)
    {
        if (_destroyLeftWall)
        {
            if (left_wall_Transform[floorNumber] != null)
            {
                Destroy(left_wall_Transform[floorNumber].gameObject);
                left_wall_Transform[floorNumber] = null;
            }

            gridItem_Chamber.RemoveWallData(Direction.Left, floorNumber);
        }
        if (_destroyRightWall)
        {
            if (right_wall_Transform[floorNumber] != null)
            {
                Destroy(right_wall_Transform[floorNumber].gameObject);
                right_wall_Transform[floorNumber] = null;
            }
            gridItem_Chamber.RemoveWallData(Direction.Right, floorNumber);
        }
    }

    /// <summary>
    /// A variant used while loading that only records the links between neighbours and never adds
    /// or removes walls. The ray height and the right edge use a fixed 30 per cell and ray start 2
    /// units above each floor's base: a chamber at (90, 60) casts on floor 1 from (89.9, 92) to the
    /// left.
    /// </summary>
    public void CheckAdjacentRoomsLoad()
    {
        for (int i = 0; i < numberOfYCells; i++)
        {
            // For objectCode "o244", floor 0 gets no neighbour check. The same check appears in
            // CheckAdjacentRooms.
            if (i == 0 && gridItem_Chamber.gridItemModel.objectCode == "o244")
                continue;

            leftRaycastPos = new Vector3(thisChamberTransform.position.x - 0.1f, i * 30 + thisChamberTransform.position.y + 2);
            rightRaycastPos = new Vector3(thisChamberTransform.position.x + (30 * gridItem_Chamber.numCellsX + 0.1f), i * 30 + thisChamberTransform.position.y + 2);
            LoadRayCaster(leftRaycastPos, new Vector3(-5, 0.0f, 0.0f), Direction.Left, i);
            LoadRayCaster(rightRaycastPos, new Vector3(5, 0.0f, 0.0f), Direction.Right, i);
        }
    }    
    /// <summary>
    /// Plays the selection sound and clears this chamber's lifts if it has moved, then checks both
    /// sides of every floor.
    /// </summary>
    public void CheckAdjacentRooms()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_room_selection", false, false);
        RemoveElevators(false);
        for (int i = 0; i < numberOfYCells; i++)
        {
            if (i == 0 && gridItem_Chamber.gridItemModel.objectCode == "o244")
                continue;

            CheckAdjacentRooms (i);
            
        }        
    }

    /// <summary>
    /// The rays start 0.1 outside each side edge and 2 units above the floor's base, spaced
    /// CELL_SIZE_Y apart from floor to floor.
    /// </summary>
    public void CheckAdjacentRooms(int floorNumber)
    {
        leftRaycastPos = new Vector3(thisChamberTransform.position.x - 0.1f, floorNumber * customDragScriptRef.CELL_SIZE_Y + thisChamberTransform.position.y + 2);
        rightRaycastPos = new Vector3(thisChamberTransform.position.x + (customDragScriptRef.CELL_SIZE_X * gridItem_Chamber.numCellsX + 0.1f), floorNumber * customDragScriptRef.CELL_SIZE_Y + thisChamberTransform.position.y + 2);
        RayCaster(leftRaycastPos, new Vector3(-5, 0.0f, 0.0f), Direction.Left, floorNumber);
        RayCaster(rightRaycastPos, new Vector3(5, 0.0f, 0.0f), Direction.Right, floorNumber);
    }

    /// <summary>
    /// Checks one side of one floor and passes addDoors on as the balcony flag, so
    /// ChamberConnectivityHandler takes its balcony path.
    /// </summary>
    public void CheckAdjacentRooms(int floorNumber, Direction _dir, bool addDoors)
    {        
        leftRaycastPos = new Vector3(thisChamberTransform.position.x - 0.1f, floorNumber * customDragScriptRef.CELL_SIZE_Y + thisChamberTransform.position.y + 2);
        rightRaycastPos = new Vector3(thisChamberTransform.position.x + (customDragScriptRef.CELL_SIZE_X * gridItem_Chamber.numCellsX + 0.1f), floorNumber * customDragScriptRef.CELL_SIZE_Y + thisChamberTransform.position.y + 2);
        if (_dir == Direction.Left)
        {           
            RayCaster(leftRaycastPos, new Vector3(-5, 0.0f, 0.0f), Direction.Left, floorNumber, addDoors);            
        }
        else
        {
            RayCaster(rightRaycastPos, new Vector3(5, 0.0f, 0.0f), Direction.Right, floorNumber, addDoors);            
        }

    }
    /// <summary>
    /// On a hit, links both chambers and lets ChamberConnectivityHandler choose the partition. On a
    /// miss, makes sure an open side has a plain wall: one is added if the slot is empty, and a
    /// wall named with the exact door name is rebuilt as a plain wall. Any other wall, such as
    /// glass or a door named by WallChangerControl, is left alone.
    /// </summary>
    public virtual void RayCaster(Vector2 _fromPos, Vector2 _direction, Direction _directionName, int myFloor, bool balconyDoorAddition = false)
    {
        RaycastHit2D hit = Physics2D.Raycast(_fromPos, _direction, raycastLength, room_layer_mask);
        if (hit)
        {
            PartitionHandler partitionHandler = hit.transform.GetComponent<PartitionHandler>();
            int floor_difference = FloorDifferenceCalculator(partitionHandler);
            if (_directionName == Direction.Left)
            {
                leftChamber_PartitionHandler[myFloor] = partitionHandler;
                // Adding the floor difference turns this chamber's floor into the neighbour's
                // floor. If this chamber has yCell 5 and the neighbour has yCell 3, this floor 0
                // is the neighbour's floor 2.
                partitionHandler.rightChamber_PartitionHandler[myFloor + floor_difference] = thisPartitionHandlerScriptRef;
                ChamberConnectivityHandler(partitionHandler, Direction.Left, myFloor, balconyDoorAddition);
            }
            else
            {
                rightChamber_PartitionHandler[myFloor] = partitionHandler;
                partitionHandler.leftChamber_PartitionHandler[myFloor + floor_difference] = thisPartitionHandlerScriptRef;
                ChamberConnectivityHandler(partitionHandler, Direction.Right, myFloor, balconyDoorAddition);
            }
        }
        else
        {
            // A chamber with emptyFloorName keeps its open sides without walls.
            if (thisChamberName == emptyFloorName)
                return;
            if (_directionName == Direction.Left)
            {
                if (left_wall_Transform[myFloor] == null)
                {
                    WallAdder(true, false, myFloor);
                }
                else if (left_wall_Transform[myFloor].name == string_left_wall_with_door)
                {
                    WallDestroyer(true, false, myFloor);
                    WallAdder(true, false, myFloor);
                }
            }
            else
            {
                if (right_wall_Transform[myFloor] == null)
                {
                    WallAdder(false, true, myFloor);
                }
                else if (right_wall_Transform[myFloor].name == string_right_wall_with_door)
                {
                    WallDestroyer(false, true, myFloor);
                    WallAdder(false, true, myFloor);
                }
            }

        }
    }
    /// <summary>
    /// Does the same linking as RayCaster but does nothing on a miss and builds no partition.
    /// </summary>
    public void LoadRayCaster(Vector2 _fromPos, Vector2 _direction, Direction _directionName, int myFloor)
    {
        RaycastHit2D hit = Physics2D.Raycast(_fromPos, _direction, raycastLength, room_layer_mask);
        if (hit)
        {
            PartitionHandler partitionHandler = hit.transform.GetComponent<PartitionHandler>();
            int floor_difference = FloorDifferenceCalculator(partitionHandler);
            if (_directionName == Direction.Left)
            {
                leftChamber_PartitionHandler[myFloor] = partitionHandler;
                partitionHandler.rightChamber_PartitionHandler[myFloor + floor_difference] = thisPartitionHandlerScriptRef;                
            }
            else
            {
                rightChamber_PartitionHandler[myFloor] = partitionHandler;
                partitionHandler.leftChamber_PartitionHandler[myFloor + floor_difference] = thisPartitionHandlerScriptRef;                
            }
        }
    }

    /// <summary>
    /// This chamber's yCell minus the neighbour's. Adding it to one of this chamber's floor indices
    /// gives the neighbour's index for the same row.
    /// </summary>
    private int FloorDifferenceCalculator(PartitionHandler _adjacent_PartitionHandler)
    {
        int my_y_pos = gridItem_Chamber.yCell;
        int floorDifference = my_y_pos - _adjacent_PartitionHandler.gridItem_Chamber.yCell;        
        return floorDifference;
    }

    /// <summary>
    /// Normal path: a door when both chambers share a base row and this is floor 0. Otherwise a
    /// door only if adjacentBalconyChecker agrees, and a plain wall if not. The neighbour's facing
    /// wall is then destroyed, so the partition is left on this chamber's side. Balcony path: it
    /// returns when there is no balcony match. Otherwise an existing wall on this side becomes a
    /// door, or, when this side has no wall, the door is built on the neighbour's facing side
    /// instead.
    /// </summary>
    private void ChamberConnectivityHandler(PartitionHandler _detected_adjacent_Chamber, Direction _direction, int _floorNumber, bool iscalledFromBalcony)
    {
        // if both rooms on the ground, no partition required
        if (thisChamberName == emptyFloorName &&
           _detected_adjacent_Chamber.name == emptyFloorName)
        {
            return;
        }

        int floorDifference = FloorDifferenceCalculator(_detected_adjacent_Chamber);
        if (_direction == Direction.Left)
        {
            // adjacentBalconyChecker always returns true or false, never null, so the checks
            // against true and false cover every case.
            bool? hasAdjacentBalcony = adjacentBalconyChecker(_detected_adjacent_Chamber, _direction, _floorNumber);
            if (iscalledFromBalcony)
            {
                if (hasAdjacentBalcony == false)
                    return;

                if (left_wall_Transform[_floorNumber] != null)
                {
                    PartitionWithDoorAdder(_direction, _floorNumber);

                }
                else
                {
                    int floorNum = _floorNumber + floorDifference;
                    _detected_adjacent_Chamber.WallDestroyer(false, true, floorNum);
                    // The wall is parented under the neighbour's WallsParent, so its position uses
                    // the neighbour's cell sizes, column count and floor index.
                    rightWallPosition = new Vector3((_detected_adjacent_Chamber.customDragScriptRef.CELL_SIZE_X * _detected_adjacent_Chamber.numberOfXCells), (_detected_adjacent_Chamber.customDragScriptRef.CELL_SIZE_Y * floorNum), 0);
                    _detected_adjacent_Chamber.AddPartition(_detected_adjacent_Chamber.prefab_Wall_With_Door, rightWallPosition, string_right_wall_with_door, Direction.Right, floorNum);
                }
            }
            else
            {
                // Example: both chambers with yCell 0 on floor 0 get a door straight away. Floor
                // 1, or any difference in base row, goes through the balcony check.
                if (Mathf.Abs(floorDifference) > 0 || _floorNumber > 0)
                {
                    if (hasAdjacentBalcony == true)
                    {
                        PartitionWithDoorAdder(_direction, _floorNumber);
                    }
                    else
                    {
                        WallAdder(true, false, _floorNumber);
                    }
                }
                else
                {
                    PartitionWithDoorAdder(_direction, _floorNumber);
                }
                
                // Removes the neighbour's facing wall and its saved wall data at the mapped floor,
                // so that the shared edge does not get two partitions.
                _detected_adjacent_Chamber.WallDestroyer(false, true, _floorNumber + floorDifference);
            }         
        }
        else
        {
            bool? hasAdjacentBalcony = adjacentBalconyChecker(_detected_adjacent_Chamber, _direction, _floorNumber);
            if (iscalledFromBalcony)
            {
                if (hasAdjacentBalcony == false)
                    return;

                if (right_wall_Transform[_floorNumber] != null)
                {
                    PartitionWithDoorAdder(_direction, _floorNumber);
                    
                }
                else
                {
                    int floorNum = _floorNumber + floorDifference;
                    _detected_adjacent_Chamber.WallDestroyer(true, false, floorNum);
                    leftWallPosition = new Vector3(0, (_detected_adjacent_Chamber.customDragScriptRef.CELL_SIZE_Y * floorNum), 0);                    
                    _detected_adjacent_Chamber.AddPartition(_detected_adjacent_Chamber.prefab_Wall_With_Door, leftWallPosition, string_left_wall_with_door, Direction.Left, floorNum);
                }
            }
            else
            {
                if (Mathf.Abs(floorDifference) > 0 || _floorNumber > 0)
                {
                    if (hasAdjacentBalcony == true)
                    {
                        PartitionWithDoorAdder(_direction, _floorNumber);
                    }                    
                    else
                    {
                        WallAdder(false, true, _floorNumber);
                    }
                }
                else
                {
                    PartitionWithDoorAdder(_direction, _floorNumber);
                }

                _detected_adjacent_Chamber.WallDestroyer(true, false, _floorNumber + floorDifference);
            }   
                  
        }
    }

    /// <summary>
    /// Swaps whatever wall is on that side for a door wall named with the fixed door name, which
    /// RayCaster can later recognise and turn back into a plain wall.
    /// </summary>
    public void PartitionWithDoorAdder(Direction direction, int floorNum)
    {
        if (direction == Direction.Left)
        {
            WallDestroyer(true, false, floorNum);
            leftWallPosition = new Vector3(0, (customDragScriptRef.CELL_SIZE_Y * floorNum), 0);

            AddPartition(prefab_Wall_With_Door, leftWallPosition, string_left_wall_with_door, Direction.Left, floorNum);            
        }
        else
        {
            WallDestroyer(false, true, floorNum);
            rightWallPosition = new Vector3((customDragScriptRef.CELL_SIZE_X * numberOfXCells), (customDragScriptRef.CELL_SIZE_Y * floorNum), 0);
            AddPartition(prefab_Wall_With_Door, rightWallPosition, string_right_wall_with_door, Direction.Right, floorNum);            
        }
    }

    /// <summary>
    /// True when the neighbour's floor is its floor 0 and this side is marked as a balcony, when
    /// both sides are marked, or when this floor is 0 and the neighbour's facing side is marked.
    /// The neighbour's floor index myFloor + floorDifference has to lie inside its arrays.
    /// </summary>
    private bool? adjacentBalconyChecker(PartitionHandler _adjscentPartitionHandler, Direction _direction, int myFloor)
    {
        int floorDifference = FloorDifferenceCalculator(_adjscentPartitionHandler);
        bool? condition = null;
        if (_direction == Direction.Left)
        {
            bool zeroFloorAdjacent = myFloor + floorDifference == 0 && leftBalcony_DirectionArray[myFloor] == Direction.Left;
            bool bothBalconyAdjacent = leftBalcony_DirectionArray[myFloor] == Direction.Left && _adjscentPartitionHandler.rightBalcony_DirectionArray[myFloor + floorDifference] == Direction.Right;
            bool adjacentBalconyAdjacent = myFloor == 0 && _adjscentPartitionHandler.rightBalcony_DirectionArray[myFloor + floorDifference] == Direction.Right;
            
            if ( zeroFloorAdjacent||
                 bothBalconyAdjacent ||
                 adjacentBalconyAdjacent)
            {
                condition = true;
            }
            else
            {
                condition = false;
            }
        }
        else
        {            
            bool zeroFloorAdjacent = myFloor + floorDifference == 0 && rightBalcony_DirectionArray[myFloor] == Direction.Right ;
            bool bothBalconyAdjacent = rightBalcony_DirectionArray[myFloor] == Direction.Right && _adjscentPartitionHandler.leftBalcony_DirectionArray[myFloor + floorDifference] == Direction.Left;
            bool adjacentBalconyAdjacent = myFloor == 0 && _adjscentPartitionHandler.leftBalcony_DirectionArray[myFloor + floorDifference] == Direction.Left;

            if (zeroFloorAdjacent ||
                bothBalconyAdjacent ||
                adjacentBalconyAdjacent)
            {
                condition = true;
            }
            else
            {
                condition = false;
            }
        }
        return condition;
    }
    /// <summary>
    /// For every floor, asks the linked neighbours to drop their links to this chamber and rebuild
    /// their own plain walls, then clears this chamber's side links. A neighbour linked on several
    /// floors is fully handled by the first call, because it searches all of its floors.
    /// </summary>
    public void ResetLastSelectedWalls()
    {
        for (int i = 0; i < gridItem_Chamber.numCellsY; i++)
        {
            if (leftChamber_PartitionHandler[i] != null)
            {
                leftChamber_PartitionHandler[i].RemovePreviousWallsAndReferences(false, true, thisPartitionHandlerScriptRef);
            }
            if (rightChamber_PartitionHandler[i] != null)
            {
                rightChamber_PartitionHandler[i].RemovePreviousWallsAndReferences(true, false, thisPartitionHandlerScriptRef);
            }
            leftChamber_PartitionHandler[i] = null;
            rightChamber_PartitionHandler[i] = null;
        }
    }
    /// <summary>
    /// LEFT_Chamber searches this chamber's left-side links for _partitionScriptRef, and
    /// RIGHT_Chamber its right-side links. Each match has its wall destroyed, including a door, its
    /// link cleared and, unless the name is emptyFloorName, a plain wall put back.
    /// </summary>
    public void RemovePreviousWallsAndReferences(bool LEFT_Chamber, bool RIGHT_Chamber, PartitionHandler _partitionScriptRef)
    {
    
        if (LEFT_Chamber)
        {
            for (int i = 0; i < leftChamber_PartitionHandler.Length; i++)
            {
                if (leftChamber_PartitionHandler[i] != null && leftChamber_PartitionHandler[i] == _partitionScriptRef)
                {
                    WallDestroyer(true, false, i);

                    leftChamber_PartitionHandler[i] = null;
                    if (thisChamberName != emptyFloorName)
                    {
                        WallAdder(true, false, i);
                    }
                }
            }
        }
        if (RIGHT_Chamber)
        {
            for (int i = 0; i < rightChamber_PartitionHandler.Length; i++)
            {
                if (rightChamber_PartitionHandler[i] != null && rightChamber_PartitionHandler[i] == _partitionScriptRef)
                {
                    WallDestroyer (false, true, i);
                    rightChamber_PartitionHandler [i] = null;
                    
                    if (thisChamberName != emptyFloorName)
                    {                        
                        WallAdder (false, true, i);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Finds which side and floor a picked wall sits in and passes it to WallChanger. A transform
    /// that is in no slot is ignored.
    /// </summary>
    public void WallPositionCheck (Transform detected_wall)
	{
		for (int i = 0; i < left_wall_Transform.Length; i++)
		{
			if (detected_wall == left_wall_Transform [i]) {
				WallChanger ( Direction.Left , i , detected_wall);                           
			}
		}
		for (int i = 0; i < right_wall_Transform.Length; i++)
		{
			if (detected_wall == right_wall_Transform [i]) {
				WallChanger ( Direction.Right , i , detected_wall);                           
			}
		}
	}
	/// <summary>
	/// Door-layer and glass walls can always be highlighted. A plain wall only can when a neighbour
	/// is linked on that floor; apart from floor 0 with a shared base row, it also needs the
	/// balcony check or WallEditingWithBalcony.
	/// </summary>
	private void WallChanger (Direction dir , int floorNumber , Transform _transform)
	{
        if (_transform.gameObject.layer == wall_with_door_layer_number || _transform.GetComponent<GlassScattering>())
        {
            WallHighLigtControl(_transform);
        }
	    else if (dir == Direction.Left) {
			if (leftChamber_PartitionHandler [floorNumber] != null) {
                if (! (floorNumber == 0 && leftChamber_PartitionHandler[0].gridItem_Chamber.yCell == gridItem_Chamber.yCell))
                {
                    // This chamber is passed in as its own neighbour, so the floor difference is 0
                    // and the check reads this chamber's own balcony arrays on both sides.
                    var adjacentBalcony = adjacentBalconyChecker(thisPartitionHandlerScriptRef, dir, floorNumber);
                    if (!(adjacentBalcony == true) && !WallEditingWithBalcony(floorNumber, dir))
                        return;
                }                    
                WallHighLigtControl (_transform);
			}
		} else if (rightChamber_PartitionHandler [floorNumber] != null) {
            if (! (floorNumber == 0 && rightChamber_PartitionHandler[0].gridItem_Chamber.yCell == gridItem_Chamber.yCell))
            {
                var adjacentBalcony = adjacentBalconyChecker(thisPartitionHandlerScriptRef, dir, floorNumber);
                if (!(adjacentBalcony == true) && !WallEditingWithBalcony(floorNumber, dir))
                    return;
            }                 
            WallHighLigtControl (_transform);
		}
	}

    /// <summary>
    /// floorDiff is 0 when the floor index equals this yCell minus the neighbour's yCell. For
    /// example, floor 2 with yCells 4 and 2 gives 2 - 2 = 0, so the result depends only on whether
    /// a balcony component is on that side.
    /// </summary>
    private bool WallEditingWithBalcony(int floor_number, Direction dir)
    {
        if (dir == Direction.Left)
        {
            var adjacentPartitin = leftChamber_PartitionHandler[floor_number];
            var floorDiff = floor_number - FloorDifferenceCalculator(adjacentPartitin);
            if (floorDiff == 0 && left_BalconyScript[floor_number] != null)
                return true;
            else
                return false;
        }
        else
        {
            var adjacentPartitin = rightChamber_PartitionHandler[floor_number];
            var floorDiff = floor_number - FloorDifferenceCalculator(adjacentPartitin);
            if (floorDiff == 0 && right_BalconyScript[floor_number] != null)
                return true;
            else
                return false;

        }
    }
    /// <summary>
    /// Hides the move arrows, shows the wall's mesh in green and opens the option controller for
    /// this wall. Accessing .material gives the renderer its own material instance, so only this
    /// wall turns green.
    /// </summary>
    private void WallHighLigtControl(Transform _transform)
    {
        roomLayoutHandler.SetArrowVisibility(false);
        Renderer rend = _transform.GetComponent<MeshRenderer>();
        rend.enabled = true;
        rend.material.color = greenColor;
        roomLayoutHandler.baseBuilder_optionController.Init(_transform.gameObject);

    }
    /// <summary>
    /// Swaps the selected wall for the chosen type and highlights the new one, stopping at the
    /// first match. A plain wall keeps WallAdder's default name, while the door and glass names
    /// here differ from the fixed door names, so RayCaster will not swap them back.
    /// </summary>
    public void WallChangerControl(Transform _trans , WallType wall_type)
	{
		for (int i = 0 ; i <  left_wall_Transform.Length ; i++)
		{
			if (_trans == left_wall_Transform [i]) {
				WallDestroyer (true, false, i);
				leftWallPosition = new Vector3 (0, (customDragScriptRef.CELL_SIZE_Y * i), 0);
				if (wall_type == WallType.Wall)
                {
					WallAdder (true, false, i);
				} else if (wall_type == WallType.WallwithDoor)
                {
					AddPartition (prefab_Wall_With_Door, leftWallPosition, "Left_wall_with_DOOR_on_floor_" + i, Direction.Left, i);
				}else
                {
					AddPartition (prefab_Glass_wall, leftWallPosition, "Left_wall_with_GLASS_on_floor_" + i, Direction.Left, i);
				}
                WallHighLigtControl(left_wall_Transform[i]);
                return;
			}
		}
		for (int i = 0 ; i <  right_wall_Transform.Length ; i++)
		{
			if (_trans == right_wall_Transform [i]) {
				WallDestroyer (false, true, i);
				rightWallPosition = new Vector3 ((customDragScriptRef.CELL_SIZE_X * numberOfXCells), (customDragScriptRef.CELL_SIZE_Y * i), 0);
                if (wall_type == WallType.Wall)
                {
					WallAdder (false, true, i);
				} else if (wall_type == WallType.WallwithDoor)
                {
					AddPartition (prefab_Wall_With_Door, rightWallPosition, "Right_wall_with_DOOR_on_floor_" + i, Direction.Right, i);
				}
                else
                {
					AddPartition (prefab_Glass_wall, rightWallPosition, "Right_wall_with_GLASS_on_floor_" + i, Direction.Right, i);
				}
                WallHighLigtControl(right_wall_Transform[i]);
                return;

			}
		}
	}
    /// <summary>
    /// Sums the intel generated by the room's items. A security room uses the chamber's own
    /// generated intel instead.
    /// </summary>
    private void IntelCalculator()
    {
        if (pauseIntelCheck)
            return;

        long _intelForRoom = 0;

        for (int i = 0; i < gridSystem_RoomBase.items.Count; i++)
        {
            _intelForRoom += gridSystem_RoomBase.items[i].generatedIntel;
        }

        // we dont show intel icon on empty room unless its security room.
		if (_intelForRoom == 0 && !customDragScriptRef.securityRoom) {
			return;
		}

		if (customDragScriptRef.securityRoom) {
			_intelForRoom = gridItem_Chamber.generatedIntel;
		}

        intelGenerated =  _intelForRoom;
        // && binds before ||, so ADDING_PROCEDURE on its own is enough to show the frame.
        // Otherwise it needs more than 100 intel, Rooms mode and spectating all together.
        bool shouldShowIntel = intelGenerated > 100 && roomLayoutHandler.layOutMode == LayoutEditMode.Rooms && roomLayoutHandler.gestureRecogniser.spectate || customDragScriptRef.ADDING_PROCEDURE;

        if (shouldShowIntel)
        {
            
            highlightFrameParent.SetActive(true);
            
			if (!customDragScriptRef.ADDING_PROCEDURE) {
				// Green while intel storage has room left, the other highlight colour once it is
				// full.
				if (GameManager.Instance.gameSessionHandler.intel < GameManager.Instance.gameSessionHandler.totalIntelStorage) {
                    PulseHighlightColor(greenColor);
				} else {
                    PulseHighlightColor(intelHighlightColor);
				}
                if (intel_textMesh != null)
                    intel_textMesh.text = plustext + intelGenerated;

                // enable intel icon at room level 
                ChildrenIconsStatus(false);
			}
			if (customDragScriptRef.securityRoom) {
				bool active;
				if (roomLayoutHandler.gestureRecogniser != null && !roomLayoutHandler.gestureRecogniser.spectate) {
					active = false;
				} else {
					active = true;
				}
				gridItem_Chamber.SetIntelIconStatus (active);
			}
        }
        else  if (roomLayoutHandler != null && roomLayoutHandler.lastEditedObject != customDragScriptRef)
        {
            highlightFrameParent.SetActive(false);
            
            // disable intel icon at room level 
            if (customDragScriptRef.securityRoom)
            {
                gridItem_Chamber.SetIntelIconStatus(false);
            }
            else
            {
                ChildrenIconsStatus(true);
            }
        }
		// While the tutorial is showing, the frame is hidden whatever the result above was.
		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
			highlightFrameParent.SetActive(false);
		}
        
    }
    /// <summary>
    /// Acts only when the green icon is showing. It pauses IntelCalculator, hides the frame, and
    /// 0.2 seconds later ResetChildrenIntel collects from the items.
    /// </summary>
    public void IntelIconClick(GameObject go)
    {
        if (!chamber_green_intel_Icon.activeSelf)
            return;
        
        pauseIntelCheck = true;
        highlightFrameParent.SetActive(false);
        Invoke("ResetChildrenIntel", 0.2f);
    }

    /// <summary>
    /// The status is forced to false when not spectating. Only items whose recurring intel is above
    /// 10 are changed.
    /// </summary>
    private void ChildrenIconsStatus(bool status)
    {
        if (roomLayoutHandler.gestureRecogniser != null && !roomLayoutHandler.gestureRecogniser.spectate)
        {
            status = false;
        }
        for (int i = 0; i < gridSystem_RoomBase.items.Count; i++)
        {
            if (gridSystem_RoomBase.items[i].currentObjectUpgradeModal != null && gridSystem_RoomBase.items[i].currentObjectUpgradeModal.recurringIncom.intel > 10)
            {
                gridSystem_RoomBase.items[i].SetIntelIconStatus(status);
            }
        }
    }
    /// <summary>
    /// Clears the pause first, so IntelCalculator runs again. It then collects from every item with
    /// any recurring intel, a lower bar than the one ChildrenIconsStatus uses.
    /// </summary>
    private void ResetChildrenIntel()
    {
        pauseIntelCheck = false;
        for (int i = 0; i < gridSystem_RoomBase.items.Count; i++)
        {
            // Items without a currentObjectUpgradeModal are skipped, as in
            // ChildrenIconsStatus.
            if (gridSystem_RoomBase.items[i].currentObjectUpgradeModal != null && gridSystem_RoomBase.items[i].currentObjectUpgradeModal.recurringIncom.intel > 0)
            {                
                gridSystem_RoomBase.items[i].CollectIntelClick(null);
            }
        }
    }

    /// <summary>
    /// Chambers in category "oc23" and objects "o243" and "o244" are fixed to theme 5 and only have
    /// their walls, lifts and stairs rethemed: no mesh is swapped and no model is written.
    /// Otherwise a theme_index of 0 or less keeps the current theme, so a stored 0 is the only way
    /// to reach the reset to 4.
    /// </summary>
    public void ChamberThemeControl(int theme_index = -1, bool fromColorChangeOption = false)
    {
        if (gridItem_Chamber.gridItemModel.categoryCode == "oc23" ||
            gridItem_Chamber.gridItemModel.objectCode == "o243" ||
            gridItem_Chamber.gridItemModel.objectCode == "o244")
        {
            chamber_theme_number = 5;
            WallThemeSetter();
            LiftAndStaircaseThemeSetting();
            return;
        }
        if (theme_index <= 0)
            theme_index = chamber_theme_number;
        
        var lastThemeIndex = chamber_theme_number;

        chamber_theme_number = theme_index;
        if (chamber_theme_number == 0)
        {
            print (" FAULTY THEME INDEX: " + chamber_theme_number);
            print ("resetting the theme number to 4");
            chamber_theme_number = theme_index = 4;
        }

        // The cast expects the chamber's model to be a RoomModel.
        var model = (RoomModel)gridItem_Chamber.gridItemModel;
        model.themeIndex = chamber_theme_number;

        roomLayoutHandler.UpgradeRoomThemeNumberInInactiveBase(model);

        // Security rooms already hold all eight theme meshes as children, and only the chosen one
        // is switched on.
        if (customDragScriptRef.securityRoom)
        {
            for (int i = 1; i <= 8; i++)
            {
                if (i == theme_index)
                {
                    thisChamberTransform.Find(chamber_theme_children + i).gameObject.SetActive(true);
                }
                else
                {
                    thisChamberTransform.Find(chamber_theme_children + i).gameObject.SetActive(false);
                }
            }
        }
        else
        {
            string prefabPath = string.Empty;
            
            if (gridItem_Chamber.gridItemModel.ID == -1)//instances of entry room with one door unlocked
            {
                prefabPath = "Prefabs/BaseBuilder/UpgradeMesh" + "/1X2EX" + "/SM_KB2_1X2_Room_EX_LVL" + theme_index;
            }
            else
            {
                // A chamber 2 floors high and 3 columns wide with theme 6 loads
                // "Prefabs/BaseBuilder/UpgradeMesh/2X3/SM_KB2_Room_2X3_LVL6".
                prefabPath = "Prefabs/BaseBuilder/UpgradeMesh" + "/" + numberOfYCells + "X" + numberOfXCells + "/SM_KB2_Room_" + numberOfYCells + "X" + numberOfXCells + "_LVL" + theme_index;
            }
            // The old mesh is only destroyed when the change comes from the colour option. It is
            // found by the standard name given below together with the previous theme number.
            if (fromColorChangeOption)
            {
                var oldMeshObj = thisChamberTransform.Find(String.Concat("SM_KB2_Room_", this.numberOfYCells, "X", this.numberOfXCells, "_LVL", lastThemeIndex));
                if (oldMeshObj != null)
                    Destroy(oldMeshObj.gameObject);
            }

            var newMeshObj = Instantiate(Resources.Load(prefabPath) as GameObject, thisChamberTransform);
            // Entry-room meshes get this standard name too, so a later colour change can find them
            // by that name.
            newMeshObj.name = String.Concat("SM_KB2_Room_", this.numberOfYCells, "X", this.numberOfXCells, "_LVL", theme_index);
        }
        WallThemeSetter();
        LiftAndStaircaseThemeSetting();

    }
    /// <summary>
    /// A wall this chamber owns is rethemed here. Where this chamber has no wall, the neighbour's
    /// facing wall is rethemed instead, because one half of it shows this chamber's theme.
    /// </summary>
    private void WallThemeSetter()
    {
        for (int i = 0; i < numberOfYCells; i++)
        {
            if (left_wall_Transform[i] == null)
            {
                AdjacentWallThemeSetter(i, Direction.Left);
            }
            else
            {
                WallColorControl(i, Direction.Left);
            }
            if (right_wall_Transform[i] == null)
            {
                AdjacentWallThemeSetter(i, Direction.Right);
            }
            else
            {
                WallColorControl(i, Direction.Right);
            }
        }
    }
    /// <summary>
    /// Maps the floor into the neighbour's numbering and rethemes the neighbour's wall that faces
    /// this chamber.
    /// </summary>
    private void AdjacentWallThemeSetter(int floorNum, Direction direction)
    {
        if (direction == Direction.Left)
        {

            if (leftChamber_PartitionHandler[floorNum] != null)
            {
                int myfl = floorNum + FloorDifferenceCalculator(leftChamber_PartitionHandler[floorNum]);
                leftChamber_PartitionHandler[floorNum].WallColorControl(myfl, Direction.Right);
            }
        }
        else
        {
            if (rightChamber_PartitionHandler[floorNum] != null)
            {
                int myfl = floorNum + FloorDifferenceCalculator(rightChamber_PartitionHandler[floorNum]);
                rightChamber_PartitionHandler[floorNum].WallColorControl(myfl, Direction.Left);
            }
        }
    }
    private void LiftAndStaircaseThemeSetting()
    {
        for (int i = 0; i < lift_Script.Length; i++)
        {
            if (lift_Script[i] != null)
            {
                lift_Script[i].LiftThemeSetting(true);
            }
            if (staircaseDoor_Script[i] != null)
            {
                staircaseDoor_Script[i].StairThemeSetting(true);
            }
        }
    }
    private void ShowDustEffect()
    {
    }

    /// <summary>
    /// Casts up from just above the top and down from just below the bottom at every column's
    /// centre, and returns true on the first chamber hit. The centre is x + CELL_SIZE_X / 2 +
    /// CELL_SIZE_X * i using integer division. Nothing is recorded.
    /// </summary>
    public bool ConnectivityCheck()
    {
        int xCellSize = customDragScriptRef.CELL_SIZE_X;
        int yCellSize = customDragScriptRef.CELL_SIZE_Y *numberOfYCells;
        bool isConnected = false;

        for (int i = 0; i < numberOfXCells; i++)
        {
            float xPos = thisChamberTransform.position.x + (xCellSize / 2) + (xCellSize * i);
            isConnected = AboveBelowRaycaster(new Vector2(xPos, thisChamberTransform.position.y + yCellSize + 0.1f), Vector2.up, false, i);
            if (isConnected == true)
                return true;

            isConnected = AboveBelowRaycaster(new Vector2(xPos, thisChamberTransform.position.y - 0.1f), Vector2.down, false, i);
            if (isConnected == true)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Makes the same casts as ConnectivityCheck but stores every hit per column. A miss does not
    /// clear its slot, so ClearAboveBelowChamberRefs has to be called first for a fresh result.
    /// </summary>
    public void FindAboveBelowChambers()
    {
        int xCellSize = customDragScriptRef.CELL_SIZE_X;
        int yCellSize = customDragScriptRef.CELL_SIZE_Y*numberOfYCells;

        for (int i = 0; i < numberOfXCells; i++)
        {
            float xPos = thisChamberTransform.position.x + (xCellSize / 2) + (xCellSize * i);
            AboveBelowRaycaster(new Vector2(xPos, thisChamberTransform.position.y + yCellSize + 0.1f), Vector2.up, true, i);
            AboveBelowRaycaster(new Vector2(xPos, thisChamberTransform.position.y - 0.1f), Vector2.down, true, i);
        }
    }

    public void ClearAboveBelowChamberRefs()
    {
        for (int i = 0; i < numberOfXCells; i++)
        {            
            aboveChamber_PartitionHandler[i] = null;
            belowChamber_PartitionHandler[i] = null;
        }
    }
    /// <summary>
    /// The floorNumber argument is a column index here and indexes the per-column arrays. The reach
    /// is 10, double the sideways reach.
    /// </summary>
    private bool AboveBelowRaycaster(Vector2 fromPos, Vector2 directionVector, bool AIcheck, int floorNumber)
    {
        RaycastHit2D hit = Physics2D.Raycast(fromPos, directionVector, 10, room_layer_mask);
        if (hit)
        {
            if (AIcheck)
            {
                if (directionVector == Vector2.up)
                {
                    aboveChamber_PartitionHandler[floorNumber] = hit.collider.GetComponent<PartitionHandler>();
                }
                else
                {
                    belowChamber_PartitionHandler[floorNumber] = hit.collider.GetComponent<PartitionHandler>();
                }
            }
            return true;
        }
        return false;
    }

    [HideInInspector]
    public bool[] leftDoor, rightDoor;
    public void DoorChecker()
    {
        for (int i = 0; i < numberOfYCells; i++)
        {            
            DoorCheck(i, Direction.Left);
            DoorCheck(i, Direction.Right);
        }
    }
    /// <summary>
    /// Unlike the neighbour rays, these start exactly on the chamber's edge, 1.5 above the floor's
    /// base, and hit the Ground layer, where the wall parts are.
    /// </summary>
    private void DoorCheck(int floorNumber, Direction _direct)
    {
        leftRaycastPos = new Vector3(thisChamberTransform.position.x, floorNumber * customDragScriptRef.CELL_SIZE_Y + thisChamberTransform.position.y +1.5f);
        rightRaycastPos = new Vector3(thisChamberTransform.position.x + (customDragScriptRef.CELL_SIZE_X * gridItem_Chamber.numCellsX), floorNumber * customDragScriptRef.CELL_SIZE_Y + thisChamberTransform.position.y +1.5f);

        if (_direct == Direction.Left)
        {
            leftDoor[floorNumber] = DoorCheckRaycaster(leftRaycastPos, Vector2.left);
        }
        else
        {
            rightDoor[floorNumber] = DoorCheckRaycaster(rightRaycastPos, Vector2.right);
        }
    }

    private bool DoorCheckRaycaster(Vector2 fromPos, Vector2 directionVector)
    {
        RaycastHit2D hit = Physics2D.Raycast(fromPos, directionVector, 5, all_walls_common_layers);
		if (hit)
        {
            
            // The collider sits on a child of the wall, so its parent's layer or a GlassScattering
            // on the parent marks a passable wall. The hit transform has to have a parent.
            if (hit.transform.parent.gameObject.layer == wall_with_door_layer_number ||
                hit.transform.parent.GetComponent<GlassScattering>() != null)
            {
                return true;
            }

        }
        return false;
    }
    
    public bool DoorCheckOnFloor(int floorNumber, Direction _direct)
    {
        if(_direct == Direction.Left)
        {
            return leftDoor[floorNumber];
        }
        return rightDoor[floorNumber];
    }

    /// <summary>
    /// Neighbours are unlinked first, so they rebuild their own walls. Lifts, props and staircases
    /// are removed only when onlyResetWalls is false, but the chamber object is destroyed either
    /// way.
    /// </summary>
    public void RemoveChamber(bool onlyResetWalls = false)
    {
        ResetLastSelectedWalls();

        if (!onlyResetWalls)
        {
            RemoveElevators(true);
            RemovePropsGridItem();
            for (int i = 0; i < staircaseDoor_Script.Length; i++)
            {
                if (staircaseDoor_Script[i] != null)
                {
                    staircaseDoor_Script[i].thisStaircaseDoorGridItem.Delete(ElementType.Staircase);
                    staircaseDoor_Script[i].DestroyTheStaircase();
                }
            }
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// When the chamber is not being destroyed, lifts are only removed if its local position
    /// differs from lastPosition, which is then updated. A chamber dropped back on the same spot
    /// keeps its lifts.
    /// </summary>
    private void RemoveElevators(bool destruction)
    {
        if (!destruction)
        {
            Vector2 detectedPosition = new Vector2(thisChamberTransform.localPosition.x, thisChamberTransform.localPosition.y);
            if (lastPosition == detectedPosition)
                return;

            lastPosition = detectedPosition;
        }
        for (int i = 0; i < lift_Script.Length; i++)
        {
            if (lift_Script[i] != null)
            {
                lift_Script[i].thisLiftGridItem.Delete(ElementType.Lift);
                lift_Script[i].DestroyLift();
            }
        }
    }
    
    /// <summary>
    /// Always takes item 0, so the loop only ends if Delete removes that item from items.
    /// </summary>
    private void RemovePropsGridItem()
    {
        while (gridSystem_RoomBase.items.Count > 0)
        {
            GridItem item_ = gridSystem_RoomBase.items[0];
            item_.Delete(item_.element_type);
            String _code = item_.gridItemModel.objectCode;
            switch (_code)
            {
                case "o14":
                case "o144":
                    var upgrade = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc6", _code, 1);
                    break;
            }
        }
    }

    /// <summary>
    /// Deletes and destroys every item whose code is not one of the five listed. The whole items
    /// list is then cleared, so the listed items stay in the scene but are no longer in the list.
    /// </summary>
    public void RemoveAllProps()
    {
        var _propGridItems = new List<GridItem>();

        for (int i = 0; i < gridSystem_RoomBase.items.Count; i++)
        {
            GridItem _gridItem = gridSystem_RoomBase.items[i];
            GridItemModel _gridItemModel = _gridItem.gridItemModel;
            if (_gridItemModel.objectCode != "o15" &&
                _gridItemModel.objectCode != "o16" &&
                _gridItemModel.objectCode != "o24" &&
                _gridItemModel.objectCode != "o26" &&
                _gridItemModel.objectCode != "o25")
            {
                _propGridItems.Add(_gridItem);
                _gridItem = null;
            }
        }
        for (int i = 0; i < _propGridItems.Count; i++)
        {
            _propGridItems[i].Delete(_propGridItems[i].element_type);
            Destroy(_propGridItems[i].gameObject);
        }
        gridSystem_RoomBase.items.Clear();
    }
    
    private GameObject hand_pointer;
    /// <summary>
    /// true creates the hint hand at a fixed local offset, turned 180 degrees, and keeps it. false
    /// destroys the one last kept. Calling true twice keeps only the newer hand.
    /// </summary>
    public void ArrowForSecurityRoom(bool status)
    {
        if (status)
        {
            GameObject handPointer = Instantiate(Resources.Load("Prefabs/BaseBuilder/TutorialExtras/HandHintSecurityRoom"), thisChamberTransform) as GameObject;
            handPointer.transform.localPosition = new Vector3(45.1f, 54, 0);
            handPointer.transform.localEulerAngles = new Vector3(0, 0, 180f);
            hand_pointer = handPointer;
        }
        else
        {
            Destroy(hand_pointer);
        }
    }

    /// <summary>
    /// securityRoomComputer is set from outside this class. Its Animator has to have a "hacked"
    /// trigger.
    /// </summary>
    public void SecurityRoomHackAnimation ()
	{
		Animator anim = securityRoomComputer.GetComponent<Animator> ();
		anim.SetTrigger ("hacked");
	}

    /// <summary>
    /// Removes IntelIconClick from the green icon's Clickable, so a destroyed chamber is not called
    /// back. Delegate removal matches on target and method, so a new Action built here removes the
    /// one that was added.
    /// </summary>
    private void OnDestroy()
		{
        if (chamber_green_intel_Icon != null && chamber_green_intel_Icon.GetComponent<Clickable>() != null)
            chamber_green_intel_Icon.GetComponent<Clickable>().OnClick -= new Action<GameObject>(IntelIconClick);
    }
}
