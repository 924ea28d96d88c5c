/*
 * Builds, rebuilds and edits a grid-based base of rooms, switching between the live base in
 * gameSession.missionbase and an editable copy in gameSession.inactiveMissionBase. Start gathers
 * the shared components and wall prefabs, then calls ResumeMissionBase, which turns a
 * MissionBaseModel into room objects through CreateRoom and then, on timed delays, restores
 * chamber adjacency, chamber themes, enemies, elevators and the path validator. Most editing
 * actions tear down what gridSystem holds, clear its Items and the elevator list, save or reload
 * session data, and resume a base again. ObjectsIDinitialiser fills five ID lists from a base
 * loaded from file, and ObjectsMappingWithOldSession uses those lists to decide which placed
 * objects are kept. The rest of the class handles selection, security-room upgrades that unlock
 * ground patches, bookkeeping on the inactive base, and tutorial gating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// RoomLayoutHandler class represents the base builder in its entirety.
/// It deals with loading and saving to file room layout information, manages
/// grid system and re-orientates gridsystem without any distorsion of information.
/// </summary>
public class RoomLayoutHandler : MonoBehaviour {
    /// <summary>
    /// Represents the left bottom most partition which has empty gridsystem and serves as a refrence for other rooms to clear gridsystem.
    /// </summary>
    [HideInInspector]
    public PropsLayoutHandler last_propLayoutHandler_showing_Grid;
    /// <summary>
    /// Represents the currentItemModelInUse.
    /// </summary>
    [HideInInspector]
    public SKBaseModal currentItemModelInUse;
    /// <summary>
    /// Added to LevelManager's object when a LevelManager exists, otherwise taken from the scene
    /// object named LiftAndStaircase; its elevators list is cleared each time the room grid is
    /// emptied.
    /// </summary>
    [HideInInspector]
    public ElevatorStaircaseController elevatorAndStairController;
    /// <summary>
    /// Property of selectedRoomBase.
    /// </summary>
    public PropsLayoutHandler propsLayoutHandler
    {
        // Reads and writes the selectedRoomBase field itself, so both names always refer to the
        // same room.
        get { return selectedRoomBase; }
        set { selectedRoomBase = value; }
    }
    /// <summary>
    /// Property of layOutMode which when set, calls DisableLastRoomGridLayout method.
    /// </summary>
    public LayoutEditMode layOutMode
    {
        get
        {
            return _layOutMode;
        }
        set
        {
            // The value is stored before the side effect runs, and each assignment of Rooms hides
            // the last props grid, even when the mode already was Rooms.
            _layOutMode = value;
            if (value == LayoutEditMode.Rooms)
                DisableLastRoomGridLayout();
        }
    }
    /// <summary>
    /// Represents the selectedRoomBase.
    /// </summary>
    [HideInInspector]
    public PropsLayoutHandler selectedRoomBase;
    /// <summary>
    /// Top-level grid with one GridItem per room; each room's props sit in a separate child
    /// GridSystem that CreateRoom builds under a RoomBase object.
    /// </summary>
    [HideInInspector]
    public GridSystem gridSystem;
    /// <summary>
    /// Repositioned once in Start, 30 units below the top edge of this object's BoxCollider2D.
    /// </summary>
    [HideInInspector]
    public GameObject TopObject;
    [HideInInspector]
    public BaseBuilderOptionsController baseBuilder_optionController;
    [HideInInspector]
    public BaseBuilderUIHandler base_builder_UI_handler;
    /// <summary>
    /// Represents the lastEditedObject.
    /// </summary>
    public CustomDragHandler lastEditedObject;
    /// <summary>
    /// Its spectate flag records which base is shown: true while the live base is on screen, false
    /// while the inactive base is being edited; MissionbaseModeSwitch flips it.
    /// </summary>
    [HideInInspector]
    public GestureRecogniser gestureRecogniser;
    [HideInInspector]
    public CameraFollowAndZoom cameraFollowZoom;

    /// <summary>
    /// Theme applied to chambers, kept in the range 1 to 7 by SetWallsColor.
    /// </summary>
    [HideInInspector]
    public int themeNumber;

    /// <summary>
    /// True while a base that was laid out above ground is being moved down and rebuilt;
    /// ResumePatchedMissionBase clears it when the rebuild ends.
    /// </summary>
    public bool patchWork;

    /// <summary>
    /// Set when a room is spawned from the store or inventory and cleared by Cancel.
    /// </summary>
    public bool baseDistorted;

    /// <summary>
    /// Public backing field of layOutMode; writing it directly skips the grid-hiding step in the
    /// property setter.
    /// </summary>
    public LayoutEditMode _layOutMode = LayoutEditMode.Rooms;
    /// <summary>
    /// This list and the four below hold IDs from a base loaded from file; ObjectsIDinitialiser
    /// fills them and ObjectsMappingWithOldSession searches them.
    /// </summary>
    private List<long> activeRoomsList_IDs;
    /// <summary>
    /// Also overwritten by ResourcePropsIDinitializer, which leaves only props with the four object
    /// codes it checks.
    /// </summary>
    private List<long> activePropsList_IDs;
    private List<long> activeBalconyList_IDs;
    private List<long> activeElevatorSystem_IDs;
    private List<long> activeEnemyList_IDs;
    /// <summary>
    /// Level of the security room, read from its model on load and changed by SecurityRoomUpgrade;
    /// spawning a new room raises it to at least 4.
    /// </summary>
    [SerializeField]
    private int securityRoomLevelNumber = 1;
    /// <summary>
    /// Plain wall prefab, also the fallback for any wall asset name AddWallsToThisChamber does not
    /// recognise.
    /// </summary>
    private GameObject wallPrefab;
    private GameObject prefab_Wall_With_Door;
    private GameObject prefab_wall_with_glass;
    /// <summary>
    /// The room object whose model ID is -2; SecurityRoomUpgrade swaps the computer child under it.
    /// </summary>
    private GameObject securityRoom;
    private GameObject prefab_chamber_possible_postion;
    private MainCanvas mainCanvas;
    /// <summary>
    /// Path validator on this object; ResumeMissionBase initialises it after rooms are created, and
    /// selection clears its room highlights.
    /// </summary>
    private PathValidatorAI AIscript;

    /// <summary>
    /// Three slot markers created by TutorialDottedLines; Spawn_Tutorial_room_hint only positions
    /// and shows index 0 but hides all three.
    /// </summary>
    private GameObject[] highlight_dotted_lines_gameObject = new GameObject[3];
    private Material tailorShopMaterialForShaderChange;
    /// <summary>
    /// Created only in TutorialDottedLines, so the hand animation methods need ShowTutorial to have
    /// run first.
    /// </summary>
    private GameObject tutorialHand;

    /// <summary>
    /// Parameterless callback that MissionbaseModeSwitch hands to CallBackForStoreItem to run one
    /// second after the base is rebuilt.
    /// </summary>
    public delegate void Callback();

    /// <summary>
    /// Positions the top object, loads the wall prefabs, resumes the mission base and sets up references.
    /// Also invokes the ShowTutorial method in the editor level.
    /// </summary>
    void Start() {
        // The copy is edited and written back, since Transform.position returns a value. For
        // example, a collider top at y = 500 gives y = 470.
        Vector3 tempPos = TopObject.transform.position;
        Bounds collBounds = GetComponent<BoxCollider2D>().bounds;
        Vector3 boundMax = collBounds.max;
        tempPos.y = boundMax.y;
        tempPos.y-= 30;
        TopObject.transform.position = tempPos;
        // Registered with the loader before any rooms are resumed, so loader-side code can reach
        // this handler.
        BaseBuilderLoader.Instance.roomLayoutHandler = this;
        // The grid and its bounds must exist before ResumeMissionBase, because CreateRoom adds
        // items to it and positions them against it.
        gridSystem = transform.GetComponent<GridSystem>();
        gridSystem.SetGridSystemBounds();
        // Fetched before ResumeMissionBase, because that method calls AIscript.Initialize once the
        // rooms are built.
        AIscript = GetComponent<PathValidatorAI>();

        // The controller has to exist before the resume below, which passes it the grid and the
        // base to rebuild elevators and staircases.
        if (LevelManager.Instance != null)
            elevatorAndStairController = LevelManager.Instance.gameObject.AddComponent<ElevatorStaircaseController>();
        else
            elevatorAndStairController = GameObject.Find("LiftAndStaircase").GetComponent<ElevatorStaircaseController>();

        // Loaded before ResumeMissionBase, because AddWallsToThisChamber picks among these three
        // prefabs for every saved wall.
        wallPrefab = Resources.Load("Prefabs/BaseBuilder/CL_SZ_KB2_Wall") as GameObject;
        prefab_Wall_With_Door = Resources.Load("Prefabs/BaseBuilder/CL_SZ_KB2_WallDoor") as GameObject;
        prefab_wall_with_glass = Resources.Load("Prefabs/BaseBuilder/CL_SZ_KB2_GlassWall") as GameObject;
        // Play-test levels show the inactive copy under edit; other levels pass null and let
        // ResumeMissionBase pick the base by level type.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST)
            ResumeMissionBase(GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase);
        else
            ResumeMissionBase();
        // Canvas lookups happen after the resume; only the options controller needs this found
        // canvas, and it stays null when MainCanvas or its BaseBuilderOptions child is missing.
        GameObject mainCanvasObj = GameObject.Find("MainCanvas");
        if (mainCanvasObj != null) {
            mainCanvas = mainCanvasObj.GetComponent<MainCanvas>();
            // getting the base builder command center reference.
            Transform bbOptions = MainCanvas.MainCanvasInstance.transform.Find("BaseBuilderOptions");
            if (bbOptions != null) {
                baseBuilder_optionController = bbOptions.GetComponent<BaseBuilderOptionsController>();
            }
        }

        // Hides the room grid at start; SetCurrentEditableObject turns it on again when an object
        // is selected.
        gridSystem.gridLayout.SetActive(false);
        // Camera zoom and gestures are optional here; when the main camera has no
        // CameraFollowAndZoom, gestureRecogniser stays unset.
        cameraFollowZoom = Camera.main.GetComponent<CameraFollowAndZoom>();
        if (cameraFollowZoom != null) {
            gestureRecogniser = cameraFollowZoom.GetComponent<GestureRecogniser>();
            // Starts in spectate mode, so the first MissionbaseModeSwitch call enters editing.
            gestureRecogniser.spectate = true;
        }
        base_builder_UI_handler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler;
        // Delayed by 0.5 s, after the rooms and UI references above are in place; only the editor
        // level gets the tutorial.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR)
            Invoke("ShowTutorial", 0.5f);

        // The intel check is skipped when the previous scene is named "Launch".
        if(!String.Equals(GameManager.Instance.sceneSwitcher.PreviousLoadedLevel(), "Launch"))
        GameManager.Instance.gameSessionHandler.checkMaxEnoughIntel();

        // Runs last and looks up two fixed child paths under TopParent/SM_Street02.
        SetTailorShopShader();
    }

    /// <summary>
    /// Changes the materials to unlit shader setting for optimization of form
    /// render quality
    /// </summary>
    private void SetTailorShopShader()
    {
        // changing tailor shop shader.
        Shader targetShader = Shader.Find("Unlit/Texture");
        // Reading Renderer.material gives this renderer its own material instance in Unity, so the
        // shader change does not reach other users of the shared material.
        Material tailorMat = transform.Find("TopParent/SM_Street02/SM_Tailorshops").GetComponent<MeshRenderer>().material;
        tailorMat.shader = targetShader;

        Material tailorShopMat = transform.Find("TopParent/SM_Street02/SM_Tailorshop_05").GetComponent<MeshRenderer>().material;
        tailorShopMat.shader = targetShader;
    }

    /// <summary>
    /// Returns to the home view and dismisses the tutorial after a short delay.
    /// </summary>
    IEnumerator MoveCameraToNewAddedRoom(){
        // Waits a quarter second before going home and closing the tutorial view.
        yield return new WaitForSeconds(0.25f);
        GameManager.Instance.uiManager.HomeClick();
        base_builder_UI_handler.tutorialController.DismissTutorialViewExternally();
    }
    /// <summary>
    /// Missionbases the mode switch in its entirety.
    /// </summary>
    /// <param name="OnBaseCompleted">On base completed.</param>
    public void MissionbaseModeSwitch(Callback OnBaseCompleted = null) {
        // Iterating a copy keeps the loop valid if the original list changes while items are
        // destroyed; Unity destroys the objects at the end of the frame.
        var gridItemsList = new List<GridItem>(gridSystem.Items);
        // Spectate true means the live base is showing, so this branch swaps it for the inactive
        // base to edit.
        if (gestureRecogniser.spectate) {
            gestureRecogniser.spectate = false;
            // When a callback is given, the layout mode, camera position and bottom menu are left
            // as they are for the caller.
            if (OnBaseCompleted == null)
                cameraFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms, false);
            // Zoom range for editing is -300 to -100; the camera is then placed at z = -300, the
            // minZoomDistance set here.
            cameraFollowZoom.maxZoomDistance = -100f;
            cameraFollowZoom.minZoomDistance = -300f;
            Transform cameraTransform = cameraFollowZoom.thisCamTransform;
            if (OnBaseCompleted == null)
                cameraTransform.position = new Vector3(cameraTransform.position.x, cameraTransform.position.y, cameraFollowZoom.minZoomDistance);
            foreach (GridItem item in gridItemsList) {
                if (item == null)
                    continue;
                Destroy(item.gameObject);
            }
            // Cleared right away so ResumeMissionBase fills a fresh list while the old objects
            // wait for end-of-frame destruction.
            gridSystem.Items.Clear();
            elevatorAndStairController.elevators.Clear();
            ResumeMissionBase(GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase);
            if (OnBaseCompleted == null)
                MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);

        } else {
            // Returning to spectate: the same teardown, then the live missionbase is rebuilt and
            // the main menu shown.
            gestureRecogniser.spectate = true;
            foreach (GridItem item in gridItemsList) {
                if (item == null)
                    continue;
                Destroy(item.gameObject);
            }
            gridSystem.Items.Clear();
            elevatorAndStairController.elevators.Clear();
            cameraFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms, false);
            ResumeMissionBase(GameManager.Instance.gameSessionHandler.gameSession.missionbase);
            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
        }
        // Started on both branches; with a null callback the coroutine just waits one second and
        // ends.
        StartCoroutine(CallBackForStoreItem(OnBaseCompleted));
    }

    /// <summary>
    /// Invokes the OnBaseCompleted callback after one second.
    /// </summary>
    /// <returns>The back for store item.</returns>
    /// <param name="OnBaseCompleted">On base completed.</param>
    private IEnumerator CallBackForStoreItem(RoomLayoutHandler.Callback OnBaseCompleted)
    {
        // One second gives the delayed steps of the resume (0.5 s enemies, 0.8 s chamber
        // references) time to run before the callback.
        yield return new WaitForSeconds(1f);
        if (OnBaseCompleted != null)
        {
            OnBaseCompleted();
            OnBaseCompleted = null;
        }
    }
    /// <summary>
    /// Removes the duplicate items from inventory.
    /// </summary>
    /// <param name="missionBase">Mission base.</param>
    public void RemoveDuplicateItemsFromInventory(MissionBaseModel missionBase = null) {
        // With no argument, the inactive base under edit is used.
        if (missionBase == null) {
            missionBase = GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase;
        }
        // Every placed room, its props, its balconies and every enemy each use up one matching
        // inventory entry, so items already in the base are not offered again.
        foreach (RoomModel room in missionBase.roomsList) {
            if (room != null) {
                // The loop runs over a copy of the props list.
                var rP_list = new List<RoomPropModel>(room.roomPropsList);
                foreach (RoomPropModel prop in rP_list) {
                    if (prop == null)
                        continue;
                    // An entry matches on category code, level and either its own ID or one listed
                    // in extraIDs; Find returns the first match or null.
                    InventoryModel tempModel = GameManager.Instance.gameSessionHandler.gameSession.inventory.Find(
                        item => item.categoryCode == prop.categoryCode && (item.ID == prop.ID || item.extraIDs.Contains(prop.ID.ToString())) && item.objectLevel == prop.objectLevel);
                    if (tempModel != null) {
                        // The placed ID is dropped from extraIDs, then one unit is taken: count 3
                        // becomes 2, while count 1 or less removes the whole entry.
                        tempModel.extraIDs.Remove(prop.ID.ToString());
                        if (tempModel.count > 1)
                            tempModel.count -= 1;
                        else {
                            GameManager.Instance.gameSessionHandler.gameSession.inventory.Remove(tempModel);
                        }
                    }
                }
                var b_list = new List<BalconyModel>(room.balconyList);
                foreach (BalconyModel prop in b_list) {
                    if (prop == null)
                        continue;
                    InventoryModel tempModel = GameManager.Instance.gameSessionHandler.gameSession.inventory.Find(
                        item => item.categoryCode == prop.categoryCode && (item.ID == prop.ID || item.extraIDs.Contains(prop.ID.ToString())) && item.objectLevel == prop.objectLevel);
                    if (tempModel != null) {
                        tempModel.extraIDs.Remove(prop.ID.ToString());
                        if (tempModel.count > 1)
                            tempModel.count -= 1;
                        else {
                            GameManager.Instance.gameSessionHandler.gameSession.inventory.Remove(tempModel);
                        }
                    }
                }

                // The room itself is matched after its props and balconies, by the same rule.
                InventoryModel roomModel = GameManager.Instance.gameSessionHandler.gameSession.inventory.Find(
                    item => item.categoryCode == room.categoryCode && (item.ID == room.ID || item.extraIDs.Contains(room.ID.ToString())) && item.objectLevel == room.objectLevel);
                if (roomModel != null) {
                    roomModel.extraIDs.Remove(room.ID.ToString());
                    if (roomModel.count > 1)
                        roomModel.count -= 1;
                    else {
                        GameManager.Instance.gameSessionHandler.gameSession.inventory.Remove(roomModel);
                    }
                }
            }
        }
        // Enemies are listed on the base rather than on rooms, so they are handled after all
        // rooms.
        foreach (EnemyModel enemy in missionBase.enemies) {
            if (enemy == null)
                continue;
            InventoryModel tempModel = GameManager.Instance.gameSessionHandler.gameSession.inventory.Find(
                item => item.categoryCode == enemy.categoryCode && (item.ID == enemy.ID || item.extraIDs.Contains(enemy.ID.ToString())) && item.objectLevel == enemy.objectLevel);
            if (tempModel != null) {
                tempModel.extraIDs.Remove(enemy.ID.ToString());
                if (tempModel.count > 1)
                    tempModel.count -= 1;
                else {
                    GameManager.Instance.gameSessionHandler.gameSession.inventory.Remove(tempModel);
                }
            }
        }
        // Rebuilds the inventory panel contents under Viewport/content so the list reflects the
        // reduced counts.
        var inventoryPopulator = baseBuilder_optionController.InventoryPanel.transform.Find("Viewport/content").GetComponent<InventoryPopulator>();
        inventoryPopulator.ReloadInventoryPopulator();
    }
    /// <summary>
    /// Cancel this instance.
    /// </summary>
    public void Cancel() {
        // Reads the base saved to file with flag false and records its IDs, which InventoryHandler
        // needs before it decides what to keep.
        var missionBase = MissionBaseModel.LoadFromFile(false);
        ObjectsIDinitialiser(missionBase);
        // Deletes every placed object whose ID is missing from that saved base, then removes all
        // chambers from the scene.
        InventoryHandler();
        GameSession.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession);
        // The session is saved, then reloaded from file, before the live base is rebuilt from the
        // reloaded data.
        GameManager.Instance.gameSessionHandler.ReloadBaseDataFromFile();
        ResumeMissionBase(GameManager.Instance.gameSessionHandler.gameSession.missionbase);
        // Runs after the rebuild, with the base read from file, so inventory loses the items that
        // base places.
        RemoveDuplicateItemsFromInventory(missionBase);
        cameraFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms, false);
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
        // The edits are discarded, so the base no longer counts as changed.
        baseDistorted = false;
    }
    /// <summary>
    /// Resets the layout.
    /// </summary>
    public void ResetLayout() {
        // Same sequence as Cancel, except the base is read with flag true, the session's live
        // missionbase is written to file with flag false, and the inactive base is rebuilt.
        var missionBase = MissionBaseModel.LoadFromFile(true);
        ObjectsIDinitialiser(missionBase);
        InventoryHandler();
        GameSession.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession);
        MissionBaseModel.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession.missionbase, false);
        GameManager.Instance.gameSessionHandler.ReloadBaseDataFromFile();
        ResumeMissionBase(GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase);
        RemoveDuplicateItemsFromInventory(missionBase);
        // The base is marked inactive and the options menu shown, so the player stays in editing.
        GameManager.Instance.gameSessionHandler.ActiveBase = false;
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
    }
    /// <summary>
    /// Inventories the handler.
    /// </summary>
    public void InventoryHandler() {
        // Depends on the ID lists that ObjectsIDinitialiser filled; the caller has to run that
        // first.
        var gridItems = new List<GridItem>(gridSystem.Items);
        foreach (GridItem item in gridItems) {
            if (item == null)
                continue;
            // Each room's props live in its own child grid, reached through
            // PartitionHandler.gridSystem_RoomBase.
            var p_list = new List<GridItem>(item.GetComponent<PartitionHandler>().gridSystem_RoomBase.items);
            foreach (GridItem prop in p_list) {
                if (prop == null)
                    continue;
                // Lifts and staircases are looked up by the stop's elevatorNumber; every other
                // prop is looked up by its model ID.
                if (prop.element_type == ElementType.Lift || prop.element_type == ElementType.Staircase) {
                    StopModel stop_data = (StopModel)prop.gridItemModel;
                    bool res = ObjectsMappingWithOldSession(prop.element_type, stop_data.elevatorNumber);
                    if (!res) {
                        prop.Delete(prop.element_type);
                    }
                } else {
                    bool res = ObjectsMappingWithOldSession(prop.element_type, prop.gridItemModel.ID);
                    if (!res) {
                        prop.Delete(prop.element_type);
                    }
                }
            }
            // The room is checked after its contents, so props are deleted whether or not the room
            // survives.
            bool res1 = ObjectsMappingWithOldSession(item.element_type, item.gridItemModel.ID);
            if (!res1) {
                item.Delete(item.element_type);
            }
        }
        // Every room in the copy, kept or deleted, has its chamber removed with flag true, leaving
        // the scene empty for the caller to resume.
        foreach (GridItem item in gridItems) {
            item.GetComponent<PartitionHandler>().RemoveChamber(true);
        }
        gridSystem.Items.Clear();
        elevatorAndStairController.elevators.Clear();
    }
    /// <summary>
    /// Objectses the I dinitialiser.
    /// </summary>
    /// <param name="mbModel">Mb model.</param>
    private void ObjectsIDinitialiser(MissionBaseModel mbModel) {
        // On a null model only an error is logged and the ID lists keep their previous contents.
        if (mbModel == null) {
            Debug.LogError("active base session could not load");
            return;
        }
        // Existing lists are cleared and reused instead of replaced.
        if (activeRoomsList_IDs != null)
            activeRoomsList_IDs.Clear();
        else
            activeRoomsList_IDs = new List<long>();

        if (activePropsList_IDs != null)
            activePropsList_IDs.Clear();
        else
            activePropsList_IDs = new List<long>();

        if (activeBalconyList_IDs != null)
            activeBalconyList_IDs.Clear();
        else
            activeBalconyList_IDs = new List<long>();

        if (activeElevatorSystem_IDs != null)
            activeElevatorSystem_IDs.Clear();
        else
            activeElevatorSystem_IDs = new List<long>();

        if (activeEnemyList_IDs != null)
            activeEnemyList_IDs.Clear();
        else
            activeEnemyList_IDs = new List<long>();

        // Rooms, their props and their balconies are read in one pass; duplicate IDs are added
        // again, which does not change lookup results.
        foreach (RoomModel room in mbModel.roomsList) {
            activeRoomsList_IDs.Add(room.ID);
            foreach (RoomPropModel prop in room.roomPropsList) {
                activePropsList_IDs.Add(prop.ID);
            }
            foreach (BalconyModel prop in room.balconyList) {
                activeBalconyList_IDs.Add(prop.ID);
            }
        }
        // Elevators are recorded by elevatorID, one entry per elevator rather than per stop.
        foreach (ElevatorModel elevator in mbModel.elevators) {
            activeElevatorSystem_IDs.Add(elevator.elevatorID);
        }
        foreach (EnemyModel enemy in mbModel.enemies) {
            activeEnemyList_IDs.Add(enemy.ID);
        }
    }
    /// <summary>
    /// Resources the props I dinitializer.
    /// </summary>
    /// <param name="roomList">Room list.</param>
    private void ResourcePropsIDinitializer(List<RoomModel> roomList) {
        // Only the props list is replaced; the other four ID lists keep what ObjectsIDinitialiser
        // last stored.
        if (activePropsList_IDs != null)
            activePropsList_IDs.Clear();
        else
            activePropsList_IDs = new List<long>();

        foreach (RoomModel room in roomList) {
            foreach (RoomPropModel prop in room.roomPropsList) {
                // Only props with these four object codes are recorded.
                if (prop.objectCode == "o14" || prop.objectCode == "o144"
                    || prop.objectCode == "o13" || prop.objectCode == "o143") {
                    activePropsList_IDs.Add(prop.ID);
                }
            }
        }
    }
    /// <summary>
    /// Objectses the mapping with old session.
    /// </summary>
    /// <returns><c>true</c>, if mapping with old session was objectsed, <c>false</c> otherwise.</returns>
    /// <param name="eType">E type.</param>
    /// <param name="ID">I.</param>
    private bool ObjectsMappingWithOldSession(ElementType eType, long ID) {
        // A linear scan of the list that matches the element type. A balcony with ID 42 returns
        // true only if 42 is in the balcony list.
        switch (eType) {
            case ElementType.Room:
                foreach (long id in activeRoomsList_IDs) {
                    if (id == ID) {
                        return true;
                    }
                }
                return false;
            case ElementType.Prop:
                foreach (long id in activePropsList_IDs) {
                    if (id == ID) {
                        return true;
                    }
                }
                return false;
            case ElementType.Balcony:
                foreach (long id in activeBalconyList_IDs) {
                    if (id == ID) {
                        return true;
                    }
                }
                return false;
            // Staircases and lifts share the elevator ID list.
            case ElementType.Staircase:
            case ElementType.Lift:
                foreach (long id in activeElevatorSystem_IDs) {
                    if (id == ID) {
                        return true;
                    }
                }
                return false;
            case ElementType.Enemy:
                foreach (long id in activeEnemyList_IDs) {
                    if (id == ID) {
                        return true;
                    }
                }
                return false;
            // Any other element type is reported as absent, so InventoryHandler deletes it.
            default:
                return false;
        }
    }
    /// <summary>
    /// Removes all props, props levels and enemies from grid system.
    /// </summary>
    public void RemoveAll() {
        // index only moves past rooms with ID -1 or -2, which stay at the front; the loop ends
        // when only two items remain, so it relies on each delete call removing the item from
        // gridSystem.items.
        int index = 0;
        while (gridSystem.items.Count > 2) {
            if (gridSystem.items[index].gridItemModel.ID == -1
                || gridSystem.items[index].gridItemModel.ID == -2) {
                GridItem temp = gridSystem.items[index];
                if (temp.gridItemModel.ID == -2) {
                    // The security room is moved to cell (6, -2) and saved there, then its walls
                    // are rebuilt against its new neighbours.
                    temp.xCell = 6;
                    temp.yCell = -2;
                    temp.UpdateGridPosition(new Vector2(temp.xCell, temp.yCell));
                    temp.UpdateSavedModel(temp.gridItemModel);
                    PartitionHandler temp1 = temp.GetComponent<PartitionHandler>();
                    temp1.WallDestroyer(true , true);
                    temp1.ResetLastSelectedWalls();
                    temp1.CheckAdjacentRooms();
                }
                index++;
            } else {
                GridItem item = gridSystem.items[index].GetComponent<GridItem>();
                item.Delete(item.element_type);
                item.GetComponent<PartitionHandler>().RemoveChamber(false);
            }
        }
        // With only the two kept rooms left, their props are cleared as well.
        var gridItemsList = new List<GridItem>(gridSystem.Items);
        foreach (GridItem item in gridItemsList) {
            if (item == null)
                continue;
            if (item.gridItemModel.ID == -1
                || item.gridItemModel.ID == -2) {
                item.GetComponent<PartitionHandler>().RemoveAllProps();
            }
        }
        // Overlap is reset since the removed rooms cannot overlap anything now.
        gridSystem.objOverlap = false;
        GameSession.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession);
        // Both files are saved before teardown, so the rebuild below reads the stripped inactive
        // base.
        MissionBaseModel.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase, false);
        foreach (GridItem item in gridSystem.items) {
            if (item == null)
                continue;
            Destroy(item.gameObject);
        }
        gridSystem.Items.Clear();
        // The scene is rebuilt from the saved inactive base, and the player stays in the options
        // menu with the base marked inactive.
        ResumeMissionBase(GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase);
        GameManager.Instance.gameSessionHandler.ActiveBase = false;
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
    }
    /// <summary>
    /// Checks for resource addition.
    /// </summary>
    /// <returns><c>true</c>, if for resource addition was checked, <c>false</c> otherwise.</returns>
    public bool CheckForResourceAddition() {
        // Fills activePropsList_IDs with the four-code props of the saved base, replacing what
        // ObjectsIDinitialiser stored there.
        MissionBaseModel mbModel = MissionBaseModel.LoadFromFile(false);
        ResourcePropsIDinitializer(mbModel.roomsList);
        MissionBaseModel currentSession = GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase;
        // Returns true on the first four-code prop in the inactive base whose ID is not in the
        // saved base. Saved IDs {5, 9} with an inactive prop of ID 12 gives true.
        foreach (RoomModel room in currentSession.roomsList) {
            foreach (RoomPropModel prop in room.roomPropsList) {
                if (prop.objectCode == "o14" || prop.objectCode == "o144"
                    || prop.objectCode == "o13" || prop.objectCode == "o143") {
                    bool result = ObjectsMappingWithOldSession(ElementType.Prop, prop.ID);
                    if (result == false) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Moves to spectate mode.
    /// </summary>
    public void MoveToSpectateMode() {
        // The same teardown and rebuild as returning to spectate in MissionbaseModeSwitch, but
        // gestureRecogniser.spectate is not changed and nothing is saved.
        var gridItemsList = new List<GridItem>(gridSystem.Items);
        foreach (GridItem item in gridItemsList) {
            if (item == null)
                continue;
            Destroy(item.gameObject);
        }
        gridSystem.Items.Clear();
        elevatorAndStairController.elevators.Clear();
        ResumeMissionBase(GameManager.Instance.gameSessionHandler.gameSession.missionbase);
        cameraFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms, false);
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
    }
    /// <summary>
    /// Finishs the later.
    /// </summary>
    public void FinishLater() {
        var gridItemsList = new List<GridItem>(gridSystem.Items);
        foreach (GridItem item in gridItemsList) {
            if (item == null)
                continue;
            Destroy(item.gameObject);
        }
        gridSystem.Items.Clear();
        elevatorAndStairController.elevators.Clear();

        // Unlike MoveToSpectateMode, the inactive base is written to file before the live base is
        // shown, so edits are kept for later.
        MissionBaseModel.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase, false);
        ResumeMissionBase(GameManager.Instance.gameSessionHandler.gameSession.missionbase);
        cameraFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms, false);
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
    }
    /// <summary>
    /// Resets the rooms.
    /// </summary>
    public void ResetRooms() {
        // Rooms stay in place; only the props inside every room are removed before both files are
        // saved.
        var gridItemsList = new List<GridItem>(gridSystem.Items);
        foreach (GridItem item in gridItemsList) {
            item.GetComponent<PartitionHandler>().RemoveAllProps();
        }
        GameSession.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession);
        MissionBaseModel.SaveToFile(GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase, false);
        GameManager.Instance.gameSessionHandler.ActiveBase = false;
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
    }
    /// <summary>
    /// Resumes the mission base on the basis of whether level type is Play or Editor.
    /// </summary>
    /// <param name="missionBaseModel">Mission base model.</param>
    private void ResumeMissionBase(MissionBaseModel missionBaseModel = null) {
        MissionBaseModel mBModel;
        // With no argument the editor level uses the session's live base, and other levels use the
        // loader's session base.
        if (missionBaseModel == null) {
            if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR) {
                mBModel = GameManager.Instance.gameSessionHandler.gameSession.missionbase;
            } else {
                mBModel = BaseBuilderLoader.Instance.GameSession.missionbase;
            }
        } else {
            mBModel = missionBaseModel;
        }
        if (mBModel == null)
            return;
//		checking for base above ground, such a base is moved onto the new grid system
            if (mBModel.roomsList[0].gridPosition.y > 0) {
                // A first-room grid y above zero sends the whole base through NewGridSystemPatch,
                // which builds it in a coroutine and clears patchWork at the end; for example, y =
                // 3 is moved to -8.
                patchWork = true;
                NewGridSystemPatch(mBModel);
            }                
            else {
                patchWork = false;
                // Rooms are created one after another in list order, so the room grid is full
                // before the delayed steps below run.
                List<RoomModel> roomList = mBModel.roomsList;
                foreach (RoomModel room in roomList) {
                    CreateRoom(room.assetName, room);
                }
                // Adjacency and themes run 0.8 s later, after the room objects have settled.
                Invoke("SetBackTheReferenceOfChambers", 0.8f);
                if (mBModel == null) {
                    return;
                }
                // Enemies start after 0.5 s and are placed in rooms created above; elevators are
                // rebuilt right away against the filled grid.
                StartCoroutine(ResumeEnemies(mBModel));
                if (elevatorAndStairController != null)
                    elevatorAndStairController.ResumeElevatorsStaircase(gridSystem, mBModel);
                // The path validator is set up only once the room grid is filled.
                AIscript.Initialize();
            }
    }
    /// <summary>
    /// Moves the saved positions onto the new grid system, saves the session and resumes the base.
    /// </summary>
    private void NewGridSystemPatch(MissionBaseModel mission_base_model){

        // Each room moves down 11 grid cells and 330 world units. Grid (4, 3) at world y 90
        // becomes grid (4, -8) at world y -240. The casts through Vector2 also set z to 0.
        List<RoomModel> roomList = mission_base_model.roomsList;
        foreach (RoomModel room in roomList) {
            Vector2 original_gridPosition = (Vector2) room.gridPosition;
            Vector2 original_position = (Vector2) room.position;
            room.gridPosition = (Vector3) new Vector2(original_gridPosition.x , original_gridPosition.y - 11);
            room.position = (Vector3) new Vector2(original_position.x , original_position.y - 330);
        }

        List<EnemyModel> en_roomList = mission_base_model.enemies;
        // An enemy's parentGridPosition is compared with a room's world position in
        // FindParentChamber, so it moves by 330 like room.position.
        foreach (EnemyModel room in en_roomList) {
            Vector2 original_gridPosition = (Vector2) room.parentGridPosition;
            room.parentGridPosition = (Vector3) new Vector2(original_gridPosition.x  , original_gridPosition.y - 330);
        }

        List<ElevatorModel> el_roomList = mission_base_model.elevators;
        foreach (ElevatorModel room in el_roomList) {
            // Elevator stops hold grid coordinates, so they move by 11 like room.gridPosition.
            foreach (StopModel sm in room.stops) {
                Vector2 original_gridPosition = (Vector2) sm.parentGridPosition;
                sm.parentGridPosition = (Vector3) new Vector2(original_gridPosition.x  , original_gridPosition.y - 11);   
            }
        }
        // The moved positions are saved before the rebuild, so the next load sees a base that is
        // no longer above ground.
        GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false, false);
        StartCoroutine(ResumePatchedMissionBase(mission_base_model));
    }

    private IEnumerator ResumePatchedMissionBase(MissionBaseModel model){
        // Unlike ResumeMissionBase, each step waits for the previous one: rooms after 0.1 s,
        // chamber references 0.8 s later, then enemies and elevators 0.5 s after that.
        yield return new WaitForSeconds(0.1f);
        List<RoomModel> roomList = model.roomsList;
        foreach (RoomModel room in roomList) {
            CreateRoom(room.assetName, room);
        }
        yield return new WaitForSeconds(0.8f);
        SetBackTheReferenceOfChambers();
        yield return new WaitForSeconds(0.5f);

        List<EnemyModel> enemyList = model.enemies;
        foreach (EnemyModel room in enemyList) {
            EnemiesResume(room);
        }
        if (elevatorAndStairController != null)
            elevatorAndStairController.ResumeElevatorsStaircase(gridSystem, model);
        AIscript.Initialize();
        // The flag is cleared only after the AI is initialised, so it stays true for the whole
        // rebuild.
        patchWork = false;
        yield return new WaitForSeconds(2f);
        // After another 2 s, a replay is started when a LevelManager is present.
        if(LevelManager.Instance != null) {LevelManager.Instance.callReplay();}
    }

    /// <summary>
    /// Resumes the enemies.
    /// </summary>
    /// <returns>The enemies.</returns>
    /// <param name="model">Model.</param>
    private IEnumerator ResumeEnemies(MissionBaseModel model) {
        // Started after the rooms were created, so FindParentChamber can match each enemy to its
        // chamber.
        yield return new WaitForSeconds(0.5f);

        List<EnemyModel> enemyList = model.enemies;

        foreach (EnemyModel room in enemyList) {
            EnemiesResume(room);
        }
    }
    /// <summary>
    /// Generates the enemyie intle.
    /// </summary>
    void generateEnemyIntle() {
        // The prefab is created only when the loader's live base carries a PVP reward.
        if (BaseBuilderLoader.Instance.GameSession.missionbase.enemyPVPReward != null) {
            Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/EnemyIntel"));
        }
    }
    /// <summary>
    /// Sets the back the reference of chambers.
    /// </summary>
    private void SetBackTheReferenceOfChambers() {
        // Each chamber checks its neighbours now that all rooms exist; themes follow 0.1 s later.
        List<GridItem> gridItemsList = GetComponent<GridSystem>().Items;
        for (int i = 0; i < gridItemsList.Count; i++) {
            gridItemsList[i].GetComponent<PartitionHandler>().CheckAdjacentRoomsLoad();
        }
        Invoke("SetWallsColor" , 0.1f);
    }

    private void SetWallsColor() {
        List<GridItem> gridItemsList = GetComponent<GridSystem>().Items;
        // A theme number of zero or less in the session means none was chosen yet.
        if (GameManager.Instance.gameSessionHandler.gameSession.chamberThemeNumber <= 0) {
            // Random.Range with integers excludes the upper bound, so this gives 1 to 8; a roll of
            // 8 is turned into 4 by the next check.
            themeNumber = UnityEngine.Random.Range(1, 9);
            if (themeNumber <= 0 || themeNumber >= 8)
                themeNumber = 4;
            GameManager.Instance.gameSessionHandler.gameSession.chamberThemeNumber = themeNumber;
            for (int i = 0; i < gridItemsList.Count; i++) {
                // The new theme is stored in the session and applied to every chamber.
                gridItemsList[i].GetComponent<PartitionHandler>().ChamberThemeControl(themeNumber, false);
            }
        } else {
            // A stored theme is clamped the same way, but each chamber is then given its own
            // themeIndex from its model, and -1 is passed instead of themeNumber.
            themeNumber = GameManager.Instance.gameSessionHandler.gameSession.chamberThemeNumber;
            if (themeNumber <= 0 || themeNumber >= 8)
                themeNumber = 4;
            for (int i = 0; i < gridItemsList.Count; i++) {
                PartitionHandler item = gridItemsList[i].GetComponent<PartitionHandler>();
                item.chamber_theme_number = ((RoomModel)gridItemsList[i].gridItemModel).themeIndex;
                item.ChamberThemeControl(-1, false); 
            }
        }
    }
    /// <summary>
    /// Creates the room against the supplied rood id.
    /// </summary>
    /// <param name="roomId">Room identifier.</param>
    public void CreateRoom(string roomId) {
        // A blank model puts the room at grid (0, 0) with default values.
        CreateRoom(roomId, new RoomModel());
    }

    /// <summary>
    /// Create and setup a room in the base with the supplied room and model.
    /// </summary>
    /// <param name="roomId">Room identifier.</param>
    public void CreateRoom(string roomId, RoomModel roomModel) {
        string assetUrl = string.Empty;
        // Rooms in category "oc23" load from the SpecialRooms subfolder; all others load from
        // Prefabs/BaseBuilder directly.
        if (roomModel.categoryCode == "oc23") {
            assetUrl = "SpecialRooms/" + roomId;
        } else {
            assetUrl = roomId;
        }
        GameObject newRoom = Instantiate(Resources.Load("Prefabs/BaseBuilder/" + assetUrl)) as GameObject;
        newRoom.name = roomId;
        GridItem gridItem = newRoom.transform.GetComponent<GridItem>();
        gridItem.element_type = ElementType.Room;
        gridItem.xCell = (int)roomModel.gridPosition.x;
        gridItem.yCell = (int)roomModel.gridPosition.y;
        gridItem.UpdateSavedModel(roomModel);
        // ID -1 marks the entry room and ID -2 the security room; all other IDs get no special
        // handling.
        if (roomModel.ID == -1) {
            newRoom.GetComponent<CustomDragHandler>().entryRoom = true;
            newRoom.name = "Entry Room";
        } else if (roomModel.ID == -2) {
            newRoom.GetComponent<CustomDragHandler>().securityRoom = true;
            securityRoom = newRoom;
            // The security room's model level picks which computer prefab is loaded, and the
            // fromLoad flag keeps the ground patches from animating.
            securityRoomLevelNumber = gridItem.gridItemModel.objectLevel;
            SecurityRoomUpgrade(securityRoomLevelNumber, true);
            // A zero timestamp on the security room is replaced with the current server time.
            if (roomModel.timestamp == 0) {
                roomModel.timestamp = ServerTimer.Instance.ServerTimeStamp;
            }
        }
        newRoom.GetComponent<PartitionHandler>().chamber_theme_number = roomModel.themeIndex;
        // The same model object is stored on the item and marked purchased, so later edits through
        // the item change the base's data.
        gridItem.gridItemModel = roomModel;
        gridItem.gridItemModel.isPurchased = true;
        gridSystem.AddGridItem(gridItem);
        // Passing false keeps the prefab's local transform under the grid, and SetItemPosition
        // then places it from xCell and yCell.
        gridItem.transform.SetParent(gridSystem.transform, false);
        gridItem.SetItemPosition();
        // Each room gets a child RoomBase grid sized from the room's collider and truncated to
        // whole cells, so a width of 5.6 gives 5 cells.
        GameObject grid = (Instantiate(Resources.Load("Prefabs/BaseBuilder/RoomBase"), newRoom.transform) as GameObject);
        grid.name = "RoomBase";
        BoxCollider2D boxCollider = newRoom.transform.GetComponent<BoxCollider2D>();
        GridSystem itemGridSystem = grid.transform.GetComponent<GridSystem>();
        float sizeX = boxCollider.size.x;
        float sizeY = boxCollider.size.y;
        itemGridSystem.numCellsX = (int)sizeX;
        itemGridSystem.numCellsY = (int)sizeY;
        BoxCollider2D gridBoxCollider = grid.transform.GetComponent<BoxCollider2D>();
        Vector2 dim = new Vector2(sizeX, sizeY);
        gridBoxCollider.size = dim;
        // Offsetting the collider by half its size puts its corner on the grid origin; size (6, 4)
        // gives offset (3, 2).
        gridBoxCollider.offset = dim * 0.5f;
        gridSystem.CreateGridLayout();
        if (roomModel != null) {
            PropsLayoutHandler roomElementList = grid.transform.GetComponent<PropsLayoutHandler>();
            // Props and balconies load into the child grid, then walls are added using the prefabs
            // loaded in Start.
            roomElementList.LoadRoomElements(roomModel.roomPropsList);
            roomElementList.Loadbalconies(roomModel.balconyList);
            AddWallsToThisChamber(roomModel, newRoom);
        }
    }

    public void CreateRoom(SKBaseModal skBaseModel, Vector2 detectedPos, bool is_from_inventory = false) {
        string assetUrl = string.Empty;
        if (skBaseModel.categoryCode == "oc23") {
            assetUrl = "SpecialRooms/" + skBaseModel.prefabName;
        } else {
            assetUrl = skBaseModel.prefabName;
        }
        // Spawning a room marks the base as changed.
        baseDistorted = true;
        // Unlike the load path, the room is parented to the grid while it is instantiated.
        GameObject newRoom = (Instantiate(Resources.Load("Prefabs/BaseBuilder/" + assetUrl), gridSystem.transform) as GameObject);
        newRoom.name = skBaseModel.prefabName;
        GridItem gridItem = newRoom.transform.GetComponent<GridItem>();
        gridItem.element_type = ElementType.Room;
        gridItem.is_from_inventory = is_from_inventory;
        // handling the scenario in which we can spawn a new room where last room was added, so added 1
        if (securityRoomLevelNumber <= 4)
            securityRoomLevelNumber = 4;
        gridItem.gridUnlockLevel = securityRoomLevelNumber + 1;
        CustomDragHandler customDragHandler = newRoom.GetComponent<CustomDragHandler>();
        customDragHandler.newSpawned = true;
        Vector2 snapPos = gridItem.SnapToGridPoint(detectedPos);
        gridItem.xCell = (int)snapPos.x;
        gridItem.yCell = (int)snapPos.y;
        RoomModel roomModel = new RoomModel();
        // During the "StoreRoom-Rooms" tutorial step the room gets ID 0; on other tutorial steps
        // the ID keeps its default.
        if (base_builder_UI_handler.tutorialController.isTutorialShowing) {
            if (base_builder_UI_handler.tutorialController.currentTutorialStep.location == "StoreRoom-Rooms") {
                roomModel.ID = 0;
            }
        } else {
            // Outside the tutorial, new rooms use the server timestamp as ID and rooms from
            // inventory keep their inventory ID.
            if (!is_from_inventory)
                roomModel.ID = ServerTimer.Instance.ServerTimeStamp;
            else
                roomModel.ID = skBaseModel.ID;
        }
        roomModel.isPurchased = is_from_inventory;
        roomModel.assetName = skBaseModel.prefabName;
        roomModel.categoryCode = skBaseModel.categoryCode;
        roomModel.objectCode = skBaseModel.objectCode;
        roomModel.gridPosition = new Vector3((float)gridItem.xCell, (float)gridItem.yCell, 0);
        gridItem.UpdateSavedModel(roomModel);
        // The model is added to the inactive base right away, so saving that base keeps the new
        // room.
        GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.roomsList.Add(roomModel);
        gridSystem.AddGridItem(gridItem);
        gridItem.SetItemPosition();
        GameObject grid = (Instantiate(Resources.Load("Prefabs/BaseBuilder/RoomBase"), newRoom.transform) as GameObject);
        grid.name = "RoomBase";
        BoxCollider2D boxCollider = newRoom.transform.GetComponent<BoxCollider2D>();
        // Collider size is rounded up here, so a width of 5.6 gives 6 cells, where the load path
        // truncates it.
        int sizeX = Mathf.CeilToInt(boxCollider.size.x);
        int sizeY = Mathf.CeilToInt(boxCollider.size.y);
        GridSystem itemGridSystem = grid.GetComponent<GridSystem>();
        itemGridSystem.numCellsX = sizeX;
        itemGridSystem.numCellsY = sizeY;
        BoxCollider2D gridBoxCollider = grid.transform.GetComponent<BoxCollider2D>();
        Vector2 dim = new Vector2(sizeX, sizeY);
        gridBoxCollider.size = dim;
        Vector2 offset = dim * 0.5f;
        gridBoxCollider.offset = offset;
        gridSystem.CreateGridLayout();
        // Opens the options panel on the new room.
        baseBuilder_optionController.Init(newRoom, roomModel);
    }

    /// <summary>
    /// Does nothing unless a room is selected; the prop goes into that room's layout.
    /// </summary>
    public void CreateRoomElement(string roomId) {
        if (selectedRoomBase != null)
            selectedRoomBase.CreateRoomElement(roomId);
    }

    public void CreateRoomElement(SKBaseModal mbItemMod) {
        if (selectedRoomBase != null) {
            // Placed at Vector2.zero with the same fixed false and 1 arguments as the positioned
            // overload.
            selectedRoomBase.CreateProp(mbItemMod, Vector2.zero, false, 1);
        }
    }
    public void CreateRoomElement(SKBaseModal mbItemMod, Vector2 pos) {
        if (selectedRoomBase != null) {
            selectedRoomBase.CreateProp(mbItemMod, pos, false, 1);
            // Only object codes "o15" and "o16" are remembered as the item in use.
            if (mbItemMod.objectCode == "o15" || mbItemMod.objectCode == "o16") {
                currentItemModelInUse = mbItemMod;
            }
        }
    }
    /// <summary>
    /// Add walls to this chamber.
    /// </summary>
    /// <param name="_roomModel">_room model.</param>
    /// <param name="_chamberObject">_chamber object.</param>
    private void AddWallsToThisChamber(RoomModel _roomModel, GameObject _chamberObject) {
        // Walls are created from the saved list in order, each with its position, direction and
        // floor number.
        int totalWalls = _roomModel.wallsList.Count;
        PartitionHandler partitionHandlerScript = _chamberObject.GetComponent<PartitionHandler>();

        for (int i = 0; i < totalWalls; i++) {
            string wallAssetname = _roomModel.wallsList[i].assetName;
            Vector3 wallPosition = _roomModel.wallsList[i].position;
            Direction wallDirection = _roomModel.wallsList[i].direction;
            int floorNumber = _roomModel.wallsList[i].floorNumber;
            // Asset names pick the door or glass prefab, and any other name gets the plain wall.
            if (wallAssetname == "CL_SZ_KB2_WallDoor") {
                partitionHandlerScript.AddPartition(prefab_Wall_With_Door, wallPosition, wallDirection, floorNumber);
            } else if (wallAssetname == "CL_SZ_KB2_GlassWall") {
                partitionHandlerScript.AddPartition(prefab_wall_with_glass, wallPosition, wallDirection, floorNumber);
            } else {
                partitionHandlerScript.AddPartition(wallPrefab, wallPosition, wallDirection, floorNumber);
            }
        }
    }
    /// <summary>
    /// Enemieses the resume.
    /// </summary>
    /// <param name="enemyModel">Enemy model.</param>
    private void EnemiesResume(EnemyModel enemyModel) {
        // The enemy's room is found by position, and its props layout is linked back to that
        // chamber before the enemy is restored.
        PartitionHandler parentChamber = FindParentChamber(enemyModel);
        PropsLayoutHandler pLH = parentChamber.GetComponentInChildren<PropsLayoutHandler>();
        pLH.parentChamberPartitionHandler = parentChamber;

        StartCoroutine(pLH.ResumeEnemies(enemyModel));
    }

    /// <summary>
    /// Finds the parent chamber.
    /// </summary>
    /// <returns>The parent chamber.</returns>
    /// <param name="sm">Sm.</param>
    private PartitionHandler FindParentChamber(EnemyModel sm) {
        List<GridItem> gridItemsList = gridSystem.Items;
        foreach (GridItem gridItem in gridItemsList) {
            // Exact float equality of the room's world x and y against the enemy's
            // parentGridPosition; the first match wins, and null is returned when none matches.
            if (gridItem.gridItemModel.position.x == sm.parentGridPosition.x && gridItem.gridItemModel.position.y == sm.parentGridPosition.y) {
                return gridItem.GetComponent<PartitionHandler>();
            }
        }
        return null;
    }
    /// <summary>
    /// Raises the edit mode enter event.
    /// </summary>
    void OnEditModeEnter() {
        // Turns base mode off and, when an object was selected, sends a "base_edit" event named
        // objectCode_level with drivenType "entry".
        GameManager.Instance.isBaseModeActive = false;
        if (lastEditedObject != null) {
            Dictionary<string, object> baseEditParams = new Dictionary<string, object>();
            baseEditParams.Add("assetName", lastEditedObject.GetComponent<GridItem>().gridItemModel.objectCode + "_" + lastEditedObject.GetComponent<GridItem>().gridItemModel.objectLevel);
            baseEditParams.Add("drivenType", "entry");
            AnalyticsManager.FireAnalyticsEvent("base_edit", baseEditParams);
        }
        MainMenuHandler mainMenuScript = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
        mainMenuScript.ChangeButtonPosition(false);
    }
    /// <summary>
    /// Raises the edit mode exit event.
    /// </summary>
    void OnEditModeExit() {
        // Mirror of OnEditModeEnter: base mode back on, "exit" analytics, and the menu button
        // moved back.
        GameManager.Instance.isBaseModeActive = true;
        if (lastEditedObject != null) {
            Dictionary<string, object> baseEditParams = new Dictionary<string, object>();
            baseEditParams.Add("assetName", lastEditedObject.GetComponent<GridItem>().gridItemModel.objectCode + "_" + lastEditedObject.GetComponent<GridItem>().gridItemModel.objectLevel);
            baseEditParams.Add("drivenType", "exit");
            AnalyticsManager.FireAnalyticsEvent("base_edit", baseEditParams);
        }
        MainMenuHandler mainMenuScript = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
        mainMenuScript.ChangeButtonPosition(true);
    }
    /// <summary>
    /// Sets the arrow visibility on the basis of tappedOnSoil flag
    /// </summary>
    /// <param name="tappedOnSoil">If set to <c>true</c> tapped on soil.</param>
    public void SetArrowVisibility(bool tappedOnSoil = false) {
        // With a selection, the tutorial can block the deselect, and so can an unpurchased item or
        // an overlap on its grid; in those cases the item stays selected.
        if (lastEditedObject != null) {
            GridItem item = lastEditedObject.gameObject.GetComponent<GridItem>();
            if (TutorialBypass(item, tappedOnSoil) == false) {
                return;
            }
            if (!item.gridItemModel.isPurchased || item.gridSystem.objOverlap) {
                return;
            }
            lastEditedObject.SetArrowStatus(false);
            // Only a tap on empty ground also clears the selected room; other deselects keep it.
            if (tappedOnSoil)
                selectedRoomBase = null;
            OnEditModeExit();
            // Cleared after OnEditModeExit, which reads lastEditedObject for analytics.
            lastEditedObject = null;
            baseBuilder_optionController.CancleOptionsClick();
        } else if (baseBuilder_optionController.behaviourType == BehaviourType.WallEdit) {
            Clear_last_wall_highlight();
        }
    }
    /// <summary>
    /// Clear_last_wall_highlight this instance. When user clicks on the one wall
    /// to edit, it highlight it with yellow, and when user clicks on the soil,
    /// This method is called and last_wall_highlight is cleared.
    /// </summary>
    private void Clear_last_wall_highlight() {
        // Hides the highlight mesh, shows the main menu and leaves wall-edit behaviour.
        if (baseBuilder_optionController.currentSelectedObject == null)
            return;
        baseBuilder_optionController.currentSelectedObject.GetComponent<MeshRenderer>().enabled = false;
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
        baseBuilder_optionController.currentSelectedObject = null;
        baseBuilder_optionController.behaviourType = BehaviourType.None;
    }
    /// <summary>
    /// Sets the current editable object.
    /// </summary>
    /// <param name="currentObj">Current object.</param>
    public void SetCurrentEditableObject(CustomDragHandler currentObj) {
        // Selection is ignored until the PVP tutorial is complete, and reselecting the current
        // object is ignored.
        if (!MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>().IsPvpTutorialCompleted()) {
            return;
        }
        if (lastEditedObject == currentObj) {
            return;
        }
        if (baseBuilder_optionController.behaviourType == BehaviourType.WallEdit) {
            Clear_last_wall_highlight();
        }

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        if (lastEditedObject != currentObj) {

            // When the tutorial blocks this object it still becomes lastEditedObject, but without
            // arrows, grid or options.
            if (TutorialBypass(currentObj.gridItem) == false) {
                lastEditedObject = currentObj;
                return;
            }
            AIscript.ClearHighlightedRooms();
            // The previous object loses its arrow before the new one gets it.
            if (lastEditedObject != null)
                lastEditedObject.SetArrowStatus(false);
            currentObj.SetArrowStatus(true);
            gridSystem.gridLayout.SetActive(true);
            OnEditModeEnter();
            // The previous object is deselected before the field is overwritten, since afterwards
            // it can no longer be reached.
            if (lastEditedObject != null)
                lastEditedObject.GetComponent<GridItem>().OnObjectDeSelect();
            lastEditedObject = currentObj;
            GridItemModel itemModel = lastEditedObject.GetComponent<GridItem>().gridItemModel;

            baseBuilder_optionController.Init(lastEditedObject.gameObject, itemModel);
            // An unpurchased non-room item outside the "FreeFlow" parent moves the camera to the
            // room two levels up its hierarchy.
            if (currentObj.elementType != ElementType.Room
                && !itemModel.isPurchased
                && currentObj.transform.parent.name != "FreeFlow") {
                if (currentObj != null && currentObj.transform.parent != null && currentObj.transform.parent.parent != null) {
                    currentObj.transform.parent.parent.GetComponent<CustomDragHandler>().MoveCameraToThisRoom(false);
                }
            } else if (currentObj.elementType == ElementType.Room) {
                // Selecting a room also makes its props layout the target for CreateRoomElement.
                selectedRoomBase = currentObj.GetComponent<PartitionHandler>().propLayoutHandler;
            }
        }
    }
    /// <summary>
    /// Disables the last room grid layout.
    /// </summary>
    public void DisableLastRoomGridLayout() {
        // Nothing happens until some props grid has been recorded as showing.
        if (last_propLayoutHandler_showing_Grid != null) {
            last_propLayoutHandler_showing_Grid.gridSystem.RemoveGridLayout();
        }
    }
    /// <summary>
    /// Raised when object selected.
    /// </summary>
    /// <param name="upgradelModel">Upgradel model.</param>
    /// <param name="selectedObject">Selected object.</param>
    public void OnObjectSelected(UpgradeInfoModal upgradelModel, GameObject selectedObject) {
        GridItem item = selectedObject.GetComponent<GridItem>();
        if (item != null)
            item.OnObjectSelected();
    }
    /// <summary>
    /// Raised when object de select.
    /// </summary>
    /// <param name="selectedObject">Selected object.</param>
    public void OnObjectDeSelect(GameObject selectedObject) {
        // A null object, or one without a GridItem, is ignored.
        if (selectedObject == null)
            return;
        GridItem item = selectedObject.GetComponent<GridItem>();
        if (item != null)
            item.OnObjectDeSelect();
    }
    /// <summary>
    /// Raised when updating generated intel.
    /// </summary>
    /// <param name="generatedIntel">Generated intel.</param>
    public void OnUpdateGeneratedUI(int generatedIntel) {
        // Skipped when the options controller was not found in Start.
        if (baseBuilder_optionController != null) {
            baseBuilder_optionController.UpdateGenetatedIntel(generatedIntel);
        }
    }
    /// <summary>
    /// Called when player spends intel on security room upgrade. Destroy the
    /// current security room computer and instantiate the one of the new level,
    /// then update the modal and grid.
    /// </summary>
    /// <param name="levelNumber">Level number.</param>
    /// <param name="fromLoad">If set to <c>true</c> from load.</param>
    public void SecurityRoomUpgrade(int levelNumber, bool fromLoad = false) {
        // Requires securityRoom, which is set only when a room with ID -2 is created.
        PartitionHandler partitionHandler = securityRoom.GetComponent<PartitionHandler>();
        // destroy previous security room computer
        if(partitionHandler.securityRoomComputer != null)
            Destroy(partitionHandler.securityRoomComputer);

        // new levels models for computer
        GameObject assetBundle = Resources.Load("Prefabs/BaseBuilder/SecurityRoomComputers/SM_SecurityRoomComputer_LVL" + levelNumber) as GameObject;
        GameObject secObject = Instantiate(assetBundle, securityRoom.transform);
        partitionHandler.securityRoomComputer = secObject;

        // One chained assignment stores the level both in the second room of the inactive base and
        // in securityRoomLevelNumber.
        GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.roomsList[1].objectLevel = securityRoomLevelNumber = levelNumber;
        
        // get to current Count        
        var rows = GameManager.Instance.gameSessionHandler.gameSession.gsRows;
        switch (rows) {
            /*
             * if rows are not present on the file (possibility is that file is not present)
             * start themselves from the base level automatically for player.
            */
            case 0:
                // No stored rows: rows are set to 10 and the grid is unlocked as for level 10,
                // whatever level was passed.
                levelNumber = GameManager.Instance.gameSessionHandler.gameSession.gsRows = 10;
                GridUnlockOnUpgrade(levelNumber, fromLoad);
                IEnumerator setRoomLocks1 = SetRoomGridsLock(levelNumber);
                StartCoroutine(setRoomLocks1);
                break;
            case 10:
                // Stored rows of 10 keep the full grid unlocked regardless of the new level.
                GridUnlockOnUpgrade(10, fromLoad);
                IEnumerator setRoomLocks2 = SetRoomGridsLock(10);
                StartCoroutine(setRoomLocks2);
                break;
            /*
             * otherwise rows follow the level, but never go below 5.
            */
            default:
                // Otherwise rows become the level, at least 5. Level 3 stores 5 rows, unlocks no
                // patches since GridUnlockOnUpgrade skips levels below 5, and sets room unlock
                // levels to 5.
                if (levelNumber >= 5)
                    GameManager.Instance.gameSessionHandler.gameSession.gsRows = levelNumber;
                else
                    GameManager.Instance.gameSessionHandler.gameSession.gsRows = 5;

                GridUnlockOnUpgrade(levelNumber, fromLoad);
                IEnumerator setRoomLocks3 = SetRoomGridsLock(levelNumber);
                StartCoroutine(setRoomLocks3);
                break;
        }
    }

    /// <summary>
    /// Sets the room grids lock.
    /// </summary>
    /// <returns>The room grids lock.</returns>
    /// <param name="level">Level.</param>
    private IEnumerator SetRoomGridsLock(int level) {
        // After two seconds every room item gets the unlock level: below 5 becomes 5, and
        // otherwise one above the level, so 7 gives 8.
        yield return new WaitForSeconds(2);
        if (level < 5)
            level = 5;
        else
            level++;
        foreach (GridItem gI in gridSystem.items) {
            gI.gridUnlockLevel = level;
        }
    }
    /// <summary>
    /// Called when player spends intel on roomprop upgrade. Upgrades the
    /// selected roomprop and updates the inactive base.
    /// </summary>
    /// <param name="level">Level.</param>
    public void PropUpgrade(int level, string object_code) {
        // Works on the grid item selected in the UI; its props layout applies the upgrade, then
        // the inactive base copy is updated.
        GridItem gi = base_builder_UI_handler.currentSelectedGridItem;
        PropsLayoutHandler p1 = gi.gridSystem.GetComponent<PropsLayoutHandler>();
        p1.Upgradation(gi.transform, gi.gridItemModel);
        UpgradationOfInactiveBase(gi);
    }
    /// <summary>
    /// Updates the intel generation time stamp for inactive base.
    /// </summary>
    /// <param name="gridItemModel">Grid item model.</param>
    public void UpdateIntelGenerationTimeStampForInactiveBase(GridItemModel gridItemModel) {
        GameSession currentSession = GameManager.Instance.gameSessionHandler.gameSession;
        MissionBaseModel miBa = currentSession.inactiveMissionBase;
        // Stamps the first matching prop that has one of the four codes and stops; a matching ID
        // with another code is skipped.
        foreach (RoomModel roomM in miBa.roomsList) {
            foreach (RoomPropModel porpM in roomM.roomPropsList) {
                if (porpM.ID == gridItemModel.ID) {
                    if (porpM.objectCode == "o13" || porpM.objectCode == "o143"
                        || porpM.objectCode == "o14" || porpM.objectCode == "o144") {
                        porpM.timestamp = ServerTimer.Instance.ServerTimeStamp;
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Upgradations the of inactive base.
    /// </summary>
    /// <param name="gridItem">Grid item.</param>
    /// <param name="upgradeTimeStamp">Upgrade time stamp.</param>
    public void UpgradationOfInactiveBase(GridItem gridItem, bool upgradeTimeStamp = false, bool resetUpgradeTimeStamp = false) {
        // Flags pick one action: upgradeTimeStamp copies the item's upgrade time, otherwise
        // resetUpgradeTimeStamp sets it to 0, otherwise the level is copied.
        GameSession currentSession = GameManager.Instance.gameSessionHandler.gameSession;
        MissionBaseModel miBa = currentSession.inactiveMissionBase;
        foreach (RoomModel roomM in miBa.roomsList) {
            foreach (RoomPropModel porpM in roomM.roomPropsList) {
                // The first matching prop with a listed code returns at once, so enemies and
                // inventory are left untouched.
                if (porpM.ID == gridItem.gridItemModel.ID) {
                    if (porpM.objectCode == "o13" || porpM.objectCode == "o143"
                        || porpM.objectCode == "o14" || porpM.objectCode == "o144"
                        || porpM.objectCode == "o9" || porpM.objectCode == "o10"
                        || porpM.objectCode == "o199" || porpM.categoryCode == "oc9") {
                        if (upgradeTimeStamp)
                            porpM.upgradeTimeStamp = gridItem.gridItemModel.upgradeTimeStamp;
                        else if (resetUpgradeTimeStamp)
                            porpM.upgradeTimeStamp = 0;
                        else
                            porpM.objectLevel = gridItem.gridItemModel.objectLevel;
                        return;
                    }
                }
            }
        }
        // Every enemy with the ID is updated, without returning, and the inventory is checked
        // next.
        foreach (EnemyModel enemy in miBa.enemies) {
            if (enemy.ID == gridItem.gridItemModel.ID) {
                if (upgradeTimeStamp)
                    enemy.upgradeTimeStamp = gridItem.gridItemModel.upgradeTimeStamp;
                else if (resetUpgradeTimeStamp)
                    enemy.upgradeTimeStamp = 0;
                else
                    enemy.objectLevel = gridItem.gridItemModel.objectLevel;
            }
        }
        foreach (InventoryModel invM in currentSession.inventory) {
            if (invM.ID == gridItem.gridItemModel.ID) {
                // Inventory uses a shorter code list than props, so the same ID may update a prop
                // but not its inventory entry.
                if (invM.objectCode == "o13" || invM.objectCode == "o143"
                    || invM.objectCode == "o14" || invM.objectCode == "o144"
                    || invM.objectCode == "o9") {
                    if (upgradeTimeStamp)
                        invM.upgradeTimeStamp = gridItem.gridItemModel.upgradeTimeStamp;
                    else if (resetUpgradeTimeStamp)
                        invM.upgradeTimeStamp = 0;
                    else
                        invM.objectLevel = gridItem.gridItemModel.objectLevel;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Stamps each room in the inactive base whose object code is "o1" with the current server
    /// time.
    /// </summary>
    public void SecurityRoomTimeIntelInactiveBase() {
        GameSession currentSession = GameManager.Instance.gameSessionHandler.gameSession;
        MissionBaseModel miBa = currentSession.inactiveMissionBase;
        foreach (RoomModel roomM in miBa.roomsList) {
            if (roomM.objectCode == "o1") {
                roomM.timestamp = ServerTimer.Instance.ServerTimeStamp;
            }
        }
    }

    /// <summary>
    /// Copies the theme index to every inactive-base room with the same ID.
    /// </summary>
    public void UpgradeRoomThemeNumberInInactiveBase(RoomModel roomModel) {
        GameSession currentSession = GameManager.Instance.gameSessionHandler.gameSession;
        MissionBaseModel miBa = currentSession.inactiveMissionBase;
        foreach (RoomModel roomM in miBa.roomsList) {
            if (roomM.ID == roomModel.ID) {
                roomM.themeIndex = roomModel.themeIndex;
            }
        }
    }
    /// <summary>
    /// Grids the unlock in the basis of upgrade of security room.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="fromLoad">If set to <c>true</c> from load.</param>
    private void GridUnlockOnUpgrade(int level, bool fromLoad) {
        // Levels below 5 unlock nothing.
        if (level < 5) {
            return;
        }
        string gridSoilPatch = "SoilParent/SM_GroundPatch_LVL";
        string gridStonePatch = "SoilParent/GroundPatch_Stones_LVL";

        Transform baseBuilder = transform;
        // Soil patches 4 to 9: only the patch equal to the level is shown, so level 10 hides them
        // all.
        for (int i = 4; i <= 9; i++) {
            if (i == level)
                baseBuilder.Find(gridSoilPatch + i).gameObject.SetActive(true);
            else
                baseBuilder.Find(gridSoilPatch + i).gameObject.SetActive(false);
            if (level == 10) {
                baseBuilder.Find(gridSoilPatch + 9).gameObject.SetActive(false);
            }
        }
        for (int i = 5; i <= 10; i++) {
            // On load the state is set at once: for level 7, stone patches 8 to 10 stay shown and
            // 5 to 7 are hidden; level 10 hides all of them.
            if (fromLoad) {
                if (i > level)
                    baseBuilder.Find(gridStonePatch + i).gameObject.SetActive(true);
                else
                    baseBuilder.Find(gridStonePatch + i).gameObject.SetActive(false);
                if (level == 10) {
                    baseBuilder.Find(gridStonePatch + i).gameObject.SetActive(false);
                }
            } else if (i == level) {
                Animator[] animators = baseBuilder.Find(gridStonePatch + i).GetComponentsInChildren<Animator>();
                string trigger = "destroyStone";
                for (int j = 0; j < animators.Length; j++) {
                    animators[j].SetTrigger(trigger);
                }
                IEnumerator disableStoneParent = DisableStonesParent(baseBuilder.Find(gridStonePatch + level).gameObject);
                StartCoroutine(disableStoneParent);
            }
        }
    }
    /// <summary>
    /// The delay lets the "destroyStone" animation start before the parent is hidden.
    /// </summary>
    private IEnumerator DisableStonesParent(GameObject stoneParent) {
        yield return new WaitForSeconds(0.5f);
        stoneParent.SetActive(false);
    }
    /// <summary>
    /// Plays the PVP tutorial.
    /// </summary>
    private void PlayPVPTutorial() {
        // Nothing is shown when tutorials are skipped; the completion checks run in order.
        if (GameConstants.SKIP_TUTORIAL)
            return;
        BaseBuilderTutorialController tutorial = base_builder_UI_handler.tutorialController;
        // PVP-Play not done yet: if the PVP tutorial is finished, that step is shown and dismissed
        // at once; if not, the flow starts from PVP-Open.
        if (tutorial.IsTutorialStepCompleted("PVP-Play") == false) {
            if (GameManager.Instance.tutorialPVPCompleted == true) {
                tutorial.ShowTutorialStep("PVP-Play");
                tutorial.DismissTutorialViewExternally();
            } else {
                tutorial.ShowTutorialStep("PVP-Open");
            }
        } else if (tutorial.IsTutorialStepCompleted("PVP-Complete") == false) {
            tutorial.ShowTutorialStep("PVP-Complete");
        }
    }

    /// <summary>
    /// Shows the tutorial if base builder attempt is made for the first time
    /// on the basis of pervious saved session.
    /// </summary>
    private void ShowTutorial() {

        // Runs 0.5 s after Start and only in the editor level.
        if (GameConstants.SKIP_TUTORIAL) {
            return;
        }
        BaseBuilderTutorialController tutorial = base_builder_UI_handler.tutorialController;
        // Creates the hand and slot markers that later tutorial steps use.
        TutorialDottedLines();
        bool completeAllSteps = false;
        // A finished tutorial is recorded as stage II and saved, and every step is marked
        // complete.
        if (GameManager.Instance.gameSessionHandler.BaseBuilderTutorialFinished) {
            GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage = GameSession.BaseBuilderStages.StageII;
            GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false, false);
            tutorial.completeAllSteps(true);
            completeAllSteps = true;

        } else if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII) {
            tutorial.completeAllSteps(true);
            completeAllSteps = true;
        } else if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageI && PlayerPrefs.GetInt("ResetBBTutorial", 0) == 0) {
            PlayerPrefs.SetInt("ResetBBTutorial", 1);
            tutorial.completeAllSteps(false);
        }
        // The first unfinished step in this chain decides what is shown; the step tested can
        // differ from the one shown, e.g. an unfinished "StoreTurrent-Save" shows
        // "EditTurrent-Open".
        if (tutorial.IsTutorialStepCompleted("BBIntro-1-1") == false) {
            tutorial.ShowTutorialStep("BBIntro-1-1");
        } else if (tutorial.IsTutorialStepCompleted("BBIntro-2") == false) {
            tutorial.ShowTutorialStep("BBIntro-2");
        } else if (tutorial.IsTutorialStepCompleted("BBIntro-3") == false) {
            tutorial.ShowTutorialStep("BBIntro-3");
        } else if (tutorial.IsTutorialStepCompleted("BBIntro-4") == false) {
            tutorial.ShowTutorialStep("BBIntro-4");
        } else if (tutorial.IsTutorialStepCompleted("StoreTurrent-Save") == false) {
            tutorial.ShowTutorialStep("EditTurrent-Open");
        } else if (tutorial.IsTutorialStepCompleted("Collect-Intel") == false) {
            tutorial.ShowTutorialStep("Collect-Intel");
        } else if (tutorial.IsTutorialStepCompleted("gaurdUpgrade4") == false) {
            tutorial.ShowTutorialStep("gaurdUpgrade1");
        } else if (tutorial.IsTutorialStepCompleted("Agent-Aware-0-2") == false) {
            tutorial.ShowTutorialStep("Agent-Aware-0");
        } else if (tutorial.IsTutorialStepCompleted("Turret-Repair") == false) {
            tutorial.ShowTutorialStep("Agent-Aware-1");
        } else if (tutorial.IsTutorialStepCompleted("Revenge-PVP") == false) {
            tutorial.ShowTutorialStep("RevengeButton-PVP");
        } else if (tutorial.IsTutorialStepCompleted("Excellent-PVP-Revenge") == false) {
            tutorial.ShowTutorialStep("Excellent-PVP-Revenge");
        } else if (tutorial.IsTutorialStepCompleted("StoreRoom-Confirm") == false) {
            tutorial.ShowTutorialStep("Room-Edit");
        } else if (tutorial.IsTutorialStepCompleted("StoreStairCase-Confirm-2") == false) {
            tutorial.ShowTutorialStep("StoreStairCase-Open");
        } else if (tutorial.IsTutorialStepCompleted("Intel-Intro") == false) {
            tutorial.ShowTutorialStep("Intel-Intro");
        }
        else if (tutorial.IsTutorialStepCompleted("StoreComputer-Confirm") == false)
        {
            tutorial.ShowTutorialStep("StoreComputer-Open");
        }
        else if (tutorial.IsTutorialStepCompleted("StoreServer-Confirm") == false)
        {
            tutorial.ShowTutorialStep("StoreServer-Open");
        } else if (tutorial.IsTutorialStepCompleted("Save-Base") == false) {
            tutorial.ShowTutorialStep("Save-Base");
        } else if (tutorial.IsTutorialStepCompleted("Agent-Aware-5") == false) {
            tutorial.ShowTutorialStep("Agent-Aware-5");
        }
    }
    /// <summary>
    /// Removes all objects tutorial step.
    /// </summary>
    public void RemoveAllObjectsTutorialStep() {
        // Same loop as RemoveAll, but the security room moves to cell (7, -3) and nothing is
        // saved, rebuilt or cleared of props.
        int index = 0;
        while (gridSystem.items.Count > 2) {
            if (gridSystem.items[index].gridItemModel.ID == -1
                || gridSystem.items[index].gridItemModel.ID == -2) {
                GridItem temp = gridSystem.items[index];
                if (temp.gridItemModel.ID == -2) {
                    temp.xCell = 7;
                    temp.yCell = -3;
                    temp.SetItemPosition();
                    temp.UpdateSavedModel(temp.gridItemModel);
                }
                index++;
            } else {
                GridItem item = gridSystem.items[index].GetComponent<GridItem>();
                item.Delete(item.element_type);
                item.GetComponent<PartitionHandler>().RemoveChamber(false);
            }
        }
    }
    /// <summary>
    /// show notification alert.
    /// </summary>
    void showPushNotificationAlert() {
        // Asks the PushNotifications component on the GameManager object to show its alert.
        GameManager.Instance.GetComponent<PushNotifications>().showNotificationAlert();
    }
    /// <summary>
    /// Bypasses the tutorial condition on which object can be edited.
    /// </summary>
    /// <returns><c>true</c>, if tutorial bypass was passed, <c>false</c> otherwise.</returns>
    /// <param name="grid_item">Grid item.</param>
    /// <param name="tapped_on_soil">If set to <c>true</c> tapped on soil.</param>
    private bool TutorialBypass(GridItem grid_item, bool tapped_on_soil = false) {
        // Without a visible tutorial every object may be edited.
        if (base_builder_UI_handler.tutorialController.isTutorialShowing == false) {
            return true;
        }
        BaseBuilderTutorialController tutorial = base_builder_UI_handler.tutorialController;
        // During "Agent-Aware-1" any object other than code "o17" is refused here.
        if (tutorial.currentTutorialStep.location == "Agent-Aware-1") {
            if (grid_item.gridItemModel.objectCode != "o17")
                return false;
        }
        switch (grid_item.gridItemModel.objectCode) {
            case "o10":
                if (tutorial.currentTutorialStep.location == "Agent-Aware-1") {
                    grid_item.gridItemModel.isDamaged = true;
                    tutorial.DismissTutorialViewExternally();
                    return true;
                }
                if (tutorial.currentTutorialStep.location == "StoreTurrent-Confirm"
                || tutorial.currentTutorialStep.location == "Agent-Aware-0"
                || tutorial.currentTutorialStep.location == "PVP-Open")
                    return true;
                else
                    return false;
            case "o17":
                // At "Agent-Aware-1" the object is marked damaged and the tutorial view dismissed
                // before it is allowed.
                if (tutorial.currentTutorialStep.location == "Agent-Aware-1") {
                    grid_item.gridItemModel.isDamaged = true;
                    tutorial.DismissTutorialViewExternally();
                    return true;
                }
                // Otherwise "o17" may be edited only during the steps listed.
                if (tutorial.currentTutorialStep.location == "StoreTurrent-Confirm"
                || tutorial.currentTutorialStep.location == "StoreAgent-Confirm"
                || tutorial.currentTutorialStep.location == "StoreAgent-Defence"
                || tutorial.currentTutorialStep.location == "Agent-Aware-0"
                || tutorial.currentTutorialStep.location == "PVP-Open")
                    return true;
                else
                    return false;
            case "o5":
                // During "StoreRoom-Confirm", an "o5" room is allowed only at cell (5, -4); at
                // other steps it falls through to true.
                if (tutorial.currentTutorialStep.location == "StoreRoom-Confirm") {
                    if (grid_item.xCell == 5 && grid_item.yCell == -4)
                        return true;
                    else
                        return false;
                }
                break;
        }
        // Codes not handled above are always allowed.
        return true;
    }
    /// <summary>
    /// Tutorial_s the room show hand animation.
    /// </summary>
    public void Tutorial_Room_ShowHandAnimation() {
        // Needs tutorialHand from TutorialDottedLines and a selected object.
        tutorialHand.SetActive(true);
        Vector3 target = lastEditedObject.transform.position;
        target.z = -1;
        // The hand starts 45 units right of the selected object at z = -1; an object at (100, 200)
        // gives (145, 200, -1).
        target.x += 45;
        tutorialHand.transform.position = target;
        // iTween loops the hand toward (30, 75) over one second until
        // Tutorial_Room_HideHandAnimation stops it.
        iTween.MoveTo(tutorialHand, iTween.Hash("x", 30, "y", 75, "time", 1f, "looptype", iTween.LoopType.loop));

    }
    public void Tutorial_Room_HideHandAnimation() {
        // Stopping the tween before hiding the hand ends the loop as well as the visuals.
        iTween.Stop(tutorialHand);
        tutorialHand.SetActive(false);
    }
    /// <summary>
    /// Tutorials the dotted lines.
    /// </summary>
    private void TutorialDottedLines() {
        // Creates the slot prefab three times plus one hand, all hidden until a tutorial step
        // needs them.
        prefab_chamber_possible_postion = Resources.Load("Prefabs/BaseBuilder/ChamberSlot") as GameObject;
        tutorialHand = (GameObject) Instantiate(Resources.Load("Prefabs/BaseBuilder/Tutorial_Hand"), transform);
        for (int i = 0; i < 3; i++) {
            highlight_dotted_lines_gameObject[i] = GameObject.Instantiate(prefab_chamber_possible_postion, transform);
            highlight_dotted_lines_gameObject[i].SetActive(false);
        }
        tutorialHand.SetActive(false);
    }
    /// <summary>
    /// Spawn_s the tutorial room hint.
    /// </summary>
    /// <param name="securityRoom">If set to <c>true</c> security room.</param>
    /// <param name="status">If set to <c>true</c> status.</param>
    public void Spawn_Tutorial_room_hint(bool securityRoom, bool status) {
        // false hides all three slot markers; true shows only marker 0, placed for the security
        // room or for a normal room.
        if (status == false) {
            highlight_dotted_lines_gameObject[0].SetActive(false);
            highlight_dotted_lines_gameObject[1].SetActive(false);
            highlight_dotted_lines_gameObject[2].SetActive(false);
        } else if (securityRoom) {
            highlight_dotted_lines_gameObject[0].SetActive(true);
            highlight_dotted_lines_gameObject[0].transform.localPosition = new Vector3(-30, -15, -1);
        } else {
            highlight_dotted_lines_gameObject[0].SetActive(true);
            highlight_dotted_lines_gameObject[0].transform.localPosition = new Vector3(0, 61.8f, -1);
            // The normal-room hint also starts the hand animation, which reads lastEditedObject.
            Tutorial_Room_ShowHandAnimation();
        }
    }
    /// <summary>
    /// Removes the unpurchased.
    /// </summary>
    public void RemoveUnpurchased() {
        // Only an unpurchased selected item is deleted; a purchased one stays.
        if (lastEditedObject != null && !lastEditedObject.gridItem.gridItemModel.isPurchased) {
            lastEditedObject.gridItem.Delete(lastEditedObject.elementType);
        }
    }
}
