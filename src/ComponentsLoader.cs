/*
 * Turns level data into working ladders, elevators, staircases, unlock triggers and locked doors
 * once the level has loaded. AssignComponentsOnDelay is the single entry point. After a short wait
 * it runs the builder methods in a fixed order, registers the loader with LevelManager, sorts
 * enemies by the items they carry, and hands each lock description to its door or security room.
 * Two sources feed the builders: lists filled in the inspector, and the room-grid layout reached
 * through BaseBuilderLoader. The grid builders depend on elevatorStaircaseControllerRef, which
 * only the coroutine sets, so they do nothing when no BaseBuilderLoader exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComponentsLoader : MonoBehaviour
{
    /// <summary>
    /// Hand-placed ladders. Each entry becomes one LadderController in CreateLadders.
    /// </summary>
    public List<ECLadderComponent> LaddersList;
    /// <summary>
    /// Hand-placed elevators and staircases, built by CreateElevators. The entry at position i
    /// gives its built elevator the name Elevator{i} and the id i+1.
    /// </summary>
    public List<ECElevatorComponent> ElivatorsList;
    /// <summary>
    /// Each entry links one publisher object to any number of receivers, which CreateUnlockTriggers
    /// registers pair by pair.
    /// </summary>
    public List<ECTrigger> TriggerPublisherList;
    /// <summary>
    /// Lock descriptions handed to their doors at the end of AssignComponentsOnDelay. A null list
    /// is skipped.
    /// </summary>
    public List<ECEnemyWithKeysModal> itemsLockedWithKeys;
    public List<ECEnemyWithRetinaKeyModal> itemsLockedWithRetinaKeys;
    /// <summary>
    /// Unlike the other lock lists, these entries target a SecurityRoom in roomObject rather than a
    /// door.
    /// </summary>
    public List<ECEnemyWithFlashDriveModal> itemsLockedWithFlashDrives;
    public List<ECEnemyWithDocsModal> itemsLockedWithDocs;

    [HideInInspector]
    public List<EnemyPatrol> enemiesWithKeys;
    [HideInInspector]
    public List<EnemyPatrol> enemiesWithRetinaKeys;
    [HideInInspector]
    public List<EnemyPatrol> enemiesWithFlashDrives;
    /// <summary>
    /// Set only when a BaseBuilderLoader exists. While it is null, both grid-based builders return
    /// at once.
    /// </summary>
    ElevatorStaircaseController elevatorStaircaseControllerRef = null;
    void Start()
    {

    }

    /// <summary>
    /// The method yields, so it has to be started with StartCoroutine; calling it as a plain method
    /// only creates the iterator and runs nothing. Each run instantiates a new set of controllers
    /// from the prefabs.
    /// </summary>
    public IEnumerator AssignComponentsOnDelay()
    {
        // Nothing is read until half a second has passed, so BaseBuilderLoader.Instance and the
        // room layout are taken as they stand at that point, not when the coroutine starts.
        yield return new WaitForSeconds(0.5f);

        BaseBuilderLoader baseBuilder = BaseBuilderLoader.Instance;

        if (baseBuilder != null)
        {
            elevatorStaircaseControllerRef = baseBuilder.roomLayoutHandler.elevatorAndStairController;
        }


        // Patchwork layouts get a further two seconds, 2.5 seconds in total, before building
        // starts.
        if (baseBuilder != null && baseBuilder.roomLayoutHandler.patchWork)
        {
            yield return new WaitForSeconds(2f);
        }

        CreateUnlockTriggers();

        CreateLadders();

        CreateElevators();

        // Grid elevators are named from Elevator0 again, the same names CreateElevators used, and
        // they are given no id.
        CreateElevatorsFromGridSystem();

        //Is for security rooms, we have to activate/deactivate draggable components only if security room is active
        LevelManager.Instance.CheckSecurityRooms();

        // The grid ladders are built after the security-room check; the other three builders run
        // before it.
        CreateLaddersFromGridSystem();

        // The loader is registered with LevelManager only after every builder above has finished.
        LevelManager.Instance.componentLoader = this.GetComponent<ComponentsLoader>();
        enemiesWithKeys = new List<EnemyPatrol>();
        enemiesWithFlashDrives = new List<EnemyPatrol>();
        enemiesWithRetinaKeys = new List<EnemyPatrol>();

        // Enemies are read as the list stands after the waits. An enemy added to enemyController
        // later is not sorted here.
        List<EnemyPatrol> enemiesList = LevelManager.Instance.enemyController.enemiesList;
        for (int i = 0; i < enemiesList.Count; i++)
        {
            EnemyPatrol enemy = enemiesList[i];
            if (enemy.propertiesComponent.hasKeyCard)
            {
                enemiesWithKeys.Add(enemy);
            }

            if (enemy.propertiesComponent.hasFlashDrive)
            {
                enemiesWithFlashDrives.Add(enemy);
            }

            if (enemy.propertiesComponent.hasRetinaKey)
            {
                enemiesWithRetinaKeys.Add(enemy);
            }
        }



        // Each modal is handed whole to its door. Its doorObject has to be set, or the call throws
        // a NullReferenceException.
        if (itemsLockedWithKeys != null)
        {
            for (int i = 0; i < itemsLockedWithKeys.Count; i++)
            {
                ECEnemyWithKeysModal eCEnemyWithKeys = itemsLockedWithKeys[i];
                int keyCount = eCEnemyWithKeys.keyCount;
                TwoPanelDoor twoDoor = eCEnemyWithKeys.doorObject;
                twoDoor.EnableKeyLock(eCEnemyWithKeys);
            }
        }

        // Retina and document locks follow the same pattern, each through its own TwoPanelDoor
        // method.
        if (itemsLockedWithRetinaKeys != null)
        {
            for (int i = 0; i < itemsLockedWithRetinaKeys.Count; i++)
            {
                ECEnemyWithRetinaKeyModal eCEnemyWithKeys = itemsLockedWithRetinaKeys[i];
                int keyCount = eCEnemyWithKeys.keyCount;
                TwoPanelDoor twoDoor = eCEnemyWithKeys.doorObject;
                twoDoor.EnableRetinaKeyLock(eCEnemyWithKeys);
            }
        }

        if (itemsLockedWithDocs != null)
        {
            for (int i = 0; i < itemsLockedWithDocs.Count; i++)
            {
                ECEnemyWithDocsModal eCEnemyWithKeys = itemsLockedWithDocs[i];
                int keyCount = eCEnemyWithKeys.keyCount;
                TwoPanelDoor twoDoor = eCEnemyWithKeys.doorObject;
                twoDoor.EnableDocKeyLock(eCEnemyWithKeys);
            }
        }

        // Flash-drive locks go to the SecurityRoom in roomObject instead of a door.
        if (itemsLockedWithFlashDrives != null)
        {
            for (int i = 0; i < itemsLockedWithFlashDrives.Count; i++)
            {
                ECEnemyWithFlashDriveModal eCEnemyWithFlashDrives = itemsLockedWithFlashDrives[i];
                int keyCount = eCEnemyWithFlashDrives.keyCount;
                SecurityRoom security = eCEnemyWithFlashDrives.roomObject;
                security.EnableFlashKeyLock(eCEnemyWithFlashDrives);
            }
        }

        // When GameManager is absent, the damage and loot controllers are not set up here.
        GameManager gManager = GameManager.Instance;
        if (gManager != null)
        {
            // Only PVP and replay levels get their damage and loot controllers from this loader.
            if (gManager.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP || gManager.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
            {
                LevelManager.Instance.InitializeDamageController();
                LevelManager.Instance.InitializeLootController();
            }
        }
    }

    /// <summary>
    /// Registers one trigger for every publisher and receiver pair. A publisher with three
    /// receivers gives three AddEventTrigger calls, each with the same publisher. A null or empty
    /// list returns before LevelManager is read.
    /// </summary>
    private void CreateUnlockTriggers()
    {
        if (TriggerPublisherList == null || (TriggerPublisherList != null && TriggerPublisherList.Count == 0))
        {
            return;
        }

        TriggersController triggersController = LevelManager.Instance.unlockTriggersController;
        for (int i = 0; i < TriggerPublisherList.Count; i++)
        {
            ECTrigger eCTrigger = TriggerPublisherList[i];
            GameObject triggerPublisher = eCTrigger.TriggerPublisher;
            // TriggerReceivers must not be null. An empty receiver list adds nothing for that
            // publisher.
            for (int j = 0; j < eCTrigger.TriggerReceivers.Count; j++)
            {
                GameObject receiver = eCTrigger.TriggerReceivers[j];
                triggersController.AddEventTrigger(triggerPublisher, receiver);
            }
        }
    }

    /// <summary>
    /// Builds one ladder per LaddersList entry. Each ladder gets a newly instantiated bottom stop
    /// named LadderStop0, followed by the entry's balconies as LadderStop1, LadderStop2 and so on.
    /// All of them are parented under a new controller and listed in ladderStopsList in that order.
    /// </summary>
    private void CreateLadders()
    {
        if (LaddersList == null)
        {
            return;
        }

        if (LaddersList.Count == 0)
        {
            return;
        }
        for (int i = 0; i < LaddersList.Count; i++)
        {
            ECLadderComponent ladder = LaddersList[i];
            // Both prefabs load from Resources, and a missing prefab makes Instantiate throw.
            GameObject ladderController = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/LadderStopController")) as GameObject;
            ladderController.name = "LadderController" + i;
            GameObject tempLadderStop = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/LadderStop")) as GameObject;
            tempLadderStop.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
            tempLadderStop.transform.SetParent(ladderController.transform);
            tempLadderStop.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
            ladderController.GetComponent<LadderController>().ladderStopsList.Add(tempLadderStop.transform.GetComponent<LadderStop>());
            tempLadderStop.name = "LadderStop0";
            tempLadderStop.GetComponent<LadderStop>().SetLadderProperties();
            // Existing balconies are moved, not copied: they leave their scene parent and become
            // children of the controller.
            for (int j = 0; j < ladder.balconies.Count; j++)
            {
                GameObject currentBalcony = ladder.balconies[j].gameObject;
                currentBalcony.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
                currentBalcony.transform.SetParent(ladderController.transform);
                ladderController.GetComponent<LadderController>().ladderStopsList.Add(currentBalcony.transform.GetComponent<LadderStop>());
                currentBalcony.name = "LadderStop" + (j + 1);
                // Only the first balcony positions the bottom stop, 58 units below it for a large
                // ladder and 29 otherwise. A first balcony at y = 100 puts the bottom stop at y =
                // 71, or at y = 42 when largeLadder is set. With no balconies, the bottom stop
                // keeps the prefab's position.
                if (j == 0)
                {
                    Vector3 lStopPos = currentBalcony.transform.position;
                    if (ladder.largeLadder)
                    {
                        lStopPos.y = lStopPos.y - 58;
                    }
                    else
                    {
                        lStopPos.y = lStopPos.y - 29;
                    }
                    tempLadderStop.transform.position = lStopPos;
                }
                currentBalcony.GetComponent<LadderStop>().SetLadderProperties();
            }
        }
    }

    /// <summary>
    /// Builds one Elevator per ElivatorsList entry. Its stops array is sized to the entry's stop
    /// count and slot j holds stop j, so the array keeps the list's order. Ids start at 1: the
    /// first entry gets id 1 and the name Elevator0.
    /// </summary>
    private void CreateElevators()
    {
        if (ElivatorsList == null)
        {
            return;
        }

        for (int i = 0; i < ElivatorsList.Count; i++)
        {
            ECElevatorComponent elevator = ElivatorsList[i];
            GameObject elevatorController = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/Elevator")) as GameObject;
            elevatorController.name = "Elevator" + i;

            elevatorController.GetComponent<Elevator>().stops = new ElevatorStop[elevator.elevatorStops.Count];
            elevatorController.GetComponent<Elevator>().id = i + 1;

            // The box is assigned before the loop and again for each stop. Staircases clear it
            // inside the loop, so a staircase with at least one stop ends with no box, while one
            // with no stops keeps the box it was given.
            if (elevator.elevatorBox != null)
            {
                elevatorController.GetComponent<Elevator>().ElevatorBox = elevator.elevatorBox;
            }

            for (int j = 0; j < elevator.elevatorStops.Count; j++)
            {
                GameObject currentStop = elevator.elevatorStops[j].gameObject;
                // Each stop is reparented under the new elevator and leaves its previous parent.
                currentStop.transform.SetParent(elevatorController.transform);
                currentStop.name = "ElevatorStop" + j;
                elevatorController.GetComponent<Elevator>().stops[j] = currentStop.GetComponent<ElevatorStop>();

                if (elevator.elevatorBox != null)
                {
                    elevatorController.GetComponent<Elevator>().ElevatorBox = elevator.elevatorBox;
                }

                // Staircase stops hide the up and down icons before dropping those references, and
                // they clear the door, leaving only the open icon. SetIconPositions is called once
                // these flags and references have been cleared.
                if (elevator.isStairCase)
                {
                    currentStop.GetComponent<ElevatorStop>().upIcon.gameObject.SetActive(false);
                    currentStop.GetComponent<ElevatorStop>().downIcon.gameObject.SetActive(false);
                    currentStop.GetComponent<ElevatorStop>().upIcon = null;
                    currentStop.GetComponent<ElevatorStop>().downIcon = null;
                    currentStop.GetComponent<ElevatorStop>().door = null;
                    currentStop.GetComponent<ElevatorStop>().isStaircase = true;
                    currentStop.GetComponent<ElevatorStop>().SetIconPositions();
                    elevatorController.GetComponent<Elevator>().ElevatorBox = null;
                    // When the entry has no deactivatedSprite, the open icon's Clickable keeps its
                    // own.
                    if (elevator.deactivatedSprite != null)
                    {
                        currentStop.GetComponent<ElevatorStop>().openIcon.transform.transform.GetComponent<Clickable>().deactivatedSprite = elevator.deactivatedSprite;
                    }

                    // The open icon is moved 0.6 left and 0.2 up in local space after
                    // SetIconPositions has run.
                    Vector3 iconLocalPos = currentStop.GetComponent<ElevatorStop>().openIcon.transform.localPosition;
                    iconLocalPos.x = iconLocalPos.x - 0.6f;
                    iconLocalPos.y = iconLocalPos.y + 0.2f;
                    currentStop.GetComponent<ElevatorStop>().openIcon.transform.localPosition = iconLocalPos;
                }
            }
        }
    }

    /// <summary>
    /// Builds elevators from the grid's EditableElevator list. A non-empty stopsList_Staircase
    /// makes the whole entry a staircase, and its lift list is then ignored. Otherwise the lift
    /// list is used and a new ElevatorBox is instantiated and parented under the elevator.
    /// </summary>
    private void CreateElevatorsFromGridSystem()
    {
        if (elevatorStaircaseControllerRef == null)
        {
            return;
        }

        for (int i = 0; i < elevatorStaircaseControllerRef.elevators.Count; i++)
        {
            EditableElevator elevator = elevatorStaircaseControllerRef.elevators[i];
            GameObject elevatorController = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/Elevator")) as GameObject;
            elevatorController.name = "Elevator" + i;

            bool isStairs = false;

            if (elevator.stopsList_Staircase.Count > 0)
            {
                isStairs = true;
            }

            int stopsCount = 0;

            if (isStairs)
            {
                elevatorController.GetComponent<Elevator>().stops = new ElevatorStop[elevator.stopsList_Staircase.Count];
                stopsCount = elevator.stopsList_Staircase.Count;
            }
            else
            {

                elevatorController.GetComponent<Elevator>().stops = new ElevatorStop[elevator.stopsList_Lift.Count];
                stopsCount = elevator.stopsList_Lift.Count;
                // The box comes from the DevPrefabs folder, while the other prefabs here come from
                // Ingame_Prefabs.
                GameObject elBox = Instantiate(Resources.Load("Prefabs/DevPrefabs/ElevatorBox")) as GameObject;
                elevatorController.GetComponent<Elevator>().ElevatorBox = elBox;
                elBox.transform.SetParent(elevatorController.transform);
            }


            for (int j = 0; j < stopsCount; j++)
            {
                GameObject currentStop = null;

                if (isStairs)
                {
                    currentStop = elevator.stopsList_Staircase[j].gameObject;
                }
                else
                {
                    currentStop = elevator.stopsList_Lift[j].gameObject;
                }

                currentStop.name = "ElevatorStop" + j;

                // Each stop must contain CMP_ElevatorStop/FloorStop. Transform.Find returns null
                // for a missing child, and the .gameObject access then throws.
                GameObject floorObj = currentStop.transform.Find("CMP_ElevatorStop").gameObject;
                ElevatorStop floor = floorObj.transform.Find("FloorStop").transform.GetComponent<ElevatorStop>();

                // The FloorStop's local height is set to zero so it sits at the height of its
                // CMP_ElevatorStop parent. Its x and z are kept.
                Vector3 localPos = floor.transform.localPosition;
                localPos.y = 0;
                floor.transform.localPosition = localPos;

                // The elevator stores the FloorStop component. Unlike in CreateElevators, the stop
                // objects stay in the grid hierarchy and are not reparented.
                elevatorController.GetComponent<Elevator>().stops[j] = floor.GetComponent<ElevatorStop>();

                // Staircases get the same treatment as in CreateElevators, except that no
                // deactivated sprite is applied and SetIconPositions runs after the box is
                // cleared.
                if (isStairs)
                {
                    floor.GetComponent<ElevatorStop>().upIcon.gameObject.SetActive(false);
                    floor.GetComponent<ElevatorStop>().downIcon.gameObject.SetActive(false);
                    floor.GetComponent<ElevatorStop>().upIcon = null;
                    floor.GetComponent<ElevatorStop>().downIcon = null;
                    floor.GetComponent<ElevatorStop>().door = null;
                    floor.GetComponent<ElevatorStop>().isStaircase = true;
                    elevatorController.GetComponent<Elevator>().ElevatorBox = null;

                    floor.GetComponent<ElevatorStop>().SetIconPositions();

                    Vector3 iconLocalPos = floor.GetComponent<ElevatorStop>().openIcon.transform.localPosition;
                    iconLocalPos.x = iconLocalPos.x - 0.6f;
                    iconLocalPos.y = iconLocalPos.y + 0.2f;
                    floor.GetComponent<ElevatorStop>().openIcon.transform.localPosition = iconLocalPos;
                }
            }
        }
    }

    /// <summary>
    /// Builds ladders from the room grid. For each GridItem, the left and the right balcony column
    /// each become one ladder when they hold at least one balcony with a CMP_LadderStop, either
    /// under its Balcony child or directly on it. Every balcony slot that is not null needs a
    /// Balcony child, or the Find result throws.
    /// </summary>
    private void CreateLaddersFromGridSystem()
    {
        if (elevatorStaircaseControllerRef == null)
        {
            return;
        }

        // BaseBuilderLoader.Instance is read again here. The null check above only shows that the
        // loader existed when the coroutine cached its controller.
        GridSystem gridReference = BaseBuilderLoader.Instance.roomBase.GetComponent<GridSystem>();
        for (int i = 0; i < gridReference.Items.Count; i++)
        {
            GridItem item = gridReference.Items[i];
            PartitionHandler lastPosition = item.GetComponent<PartitionHandler>();
            // Items whose left direction array has exactly one entry are skipped on both sides.
            if (lastPosition.leftBalcony_DirectionArray.Length == 1)
            {
                continue;
            }

            List<Balcony> leftBalconies = new List<Balcony>();
            List<Balcony> rightBalconies = new List<Balcony>();

            for (int j = 0; j < lastPosition.left_BalconyScript.Length; j++)
            {
                if (lastPosition.left_BalconyScript[j] != null)
                {
                    Balcony balcony = lastPosition.left_BalconyScript[j];
                    GameObject tempBalcony = balcony.transform.Find("Balcony").gameObject;

                    if (tempBalcony.transform.Find("CMP_LadderStop") != null || balcony.transform.Find("CMP_LadderStop") != null)
                    {
                        leftBalconies.Add(lastPosition.left_BalconyScript[j]);
                    }
                }
            }

            for (int j = 0; j < lastPosition.right_BalconyScript.Length; j++)
            {
                if (lastPosition.right_BalconyScript[j] != null)
                {
                    Balcony balcony = lastPosition.right_BalconyScript[j];
                    GameObject tempBalcony = balcony.transform.Find("Balcony").gameObject;

                    if (tempBalcony.transform.Find("CMP_LadderStop") != null || balcony.transform.Find("CMP_LadderStop") != null)
                    {
                        rightBalconies.Add(lastPosition.right_BalconyScript[j]);
                    }
                }
            }

            if (leftBalconies.Count > 0)
            {
                // All grid ladders share the name LadderController and their bottom stops share
                // CMP_LadderStop0, so they cannot be told apart by name.
                GameObject ladderController = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/LadderStopController")) as GameObject;
                ladderController.name = "LadderController";
                GameObject tempLadderStop = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/LadderStop")) as GameObject;
                tempLadderStop.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
                tempLadderStop.transform.SetParent(ladderController.transform);
                tempLadderStop.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
                ladderController.GetComponent<LadderController>().ladderStopsList.Add(tempLadderStop.transform.GetComponent<LadderStop>());
                tempLadderStop.name = "CMP_LadderStop0";


                // When a balcony has CMP_LadderStop in both places, the one under its Balcony
                // child is used.
                for (int j = 0; j < leftBalconies.Count; j++)
                {
                    Balcony balcony = leftBalconies[j];
                    GameObject currentBalcony = null;
                    GameObject tempBalcony = balcony.transform.Find("Balcony").gameObject;

                    if (tempBalcony.transform.Find("CMP_LadderStop") != null)
                    {
                        currentBalcony = tempBalcony.transform.Find("CMP_LadderStop").gameObject;
                    }

                    if (currentBalcony == null)
                    {
                        currentBalcony = balcony.transform.Find("CMP_LadderStop").gameObject;
                    }

                    currentBalcony.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
                    currentBalcony.transform.SetParent(ladderController.transform);
                    ladderController.GetComponent<LadderController>().ladderStopsList.Add(currentBalcony.transform.GetComponent<LadderStop>());
                    // Every balcony stop is renamed CMP_LadderStop, so several stops under one
                    // controller share that name; ladderStopsList still keeps their order.
                    currentBalcony.name = "CMP_LadderStop";
                    if (j == 0)
                    {
                        Vector3 lStopPos = currentBalcony.transform.position;
                        // The scan starts at the slot before the first ladder balcony and runs to
                        // the end of the array. It keeps the last slot that holds a balcony
                        // without isHavingLadder and is not the final slot; if none qualifies, the
                        // starting slot stays. Example with four slots, the first ladder balcony
                        // in slot 2 and slot 3 last: a ladder-less balcony in slot 1 gives 1, so
                        // the bottom stop goes 29 units down. If slot 1 is empty and slot 2 is
                        // flagged isHavingLadder, the result stays 2, giving 58.
                        int balconyIndex = System.Array.IndexOf(lastPosition.left_BalconyScript, balcony);

                        for (int balcIndex = (balconyIndex - 1); balcIndex < lastPosition.left_BalconyScript.Length; balcIndex++)
                        {
                            if (balcIndex >= 0)
                            {
                                Balcony balc = lastPosition.left_BalconyScript[balcIndex];
                                if (balc != null)
                                {
                                    if (!balc.isHavingLadder)
                                    {
                                        if (balcIndex != lastPosition.left_BalconyScript.Length - 1)
                                        {
                                            balconyIndex = System.Array.IndexOf(lastPosition.left_BalconyScript, balc);
                                        }
                                    }
                                }
                            }
                        }

                        // A result of 0 leaves the bottom stop at the same height as the first
                        // balcony stop.
                        lStopPos.y = lStopPos.y - ((float)29 * (float)balconyIndex);

                        tempLadderStop.transform.position = lStopPos;
                    }
                    // The bottom stop is set up again on every pass, the first time right after it
                    // has been moved.
                    tempLadderStop.GetComponent<LadderStop>().SetLadderProperties();
                    currentBalcony.GetComponent<LadderStop>().SetLadderProperties();
                }
            }

            // The right column mirrors the left one step for step, using right_BalconyScript for
            // both the index lookup and the scan.
            if (rightBalconies.Count > 0)
            {
                GameObject ladderController = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/LadderStopController")) as GameObject;
                ladderController.name = "LadderController";
                GameObject tempLadderStop = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/LadderStop")) as GameObject;
                tempLadderStop.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
                tempLadderStop.transform.SetParent(ladderController.transform);
                tempLadderStop.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
                ladderController.GetComponent<LadderController>().ladderStopsList.Add(tempLadderStop.transform.GetComponent<LadderStop>());
                tempLadderStop.name = "CMP_LadderStop0";

                for (int j = 0; j < rightBalconies.Count; j++)
                {
                    Balcony balcony = rightBalconies[j];
                    GameObject currentBalcony = null;
                    GameObject tempBalcony = balcony.transform.Find("Balcony").gameObject;

                    if (tempBalcony.transform.Find("CMP_LadderStop") != null)
                    {
                        currentBalcony = tempBalcony.transform.Find("CMP_LadderStop").gameObject;
                    }

                    if (currentBalcony == null)
                    {
                        currentBalcony = balcony.transform.Find("CMP_LadderStop").gameObject;
                    }
                    currentBalcony.GetComponent<LadderStop>().parentLadderController = ladderController.GetComponent<LadderController>();
                    currentBalcony.transform.SetParent(ladderController.transform);
                    ladderController.GetComponent<LadderController>().ladderStopsList.Add(currentBalcony.transform.GetComponent<LadderStop>());
                    currentBalcony.name = "CMP_LadderStop";
                    if (j == 0)
                    {
                        Vector3 lStopPos = currentBalcony.transform.position;
                        int balconyIndex = System.Array.IndexOf(lastPosition.right_BalconyScript, balcony);

                        for (int balcIndex = (balconyIndex - 1); balcIndex < lastPosition.right_BalconyScript.Length; balcIndex++)
                        {
                            if (balcIndex >= 0)
                            {
                                Balcony balc = lastPosition.right_BalconyScript[balcIndex];
                                if (balc != null)
                                {
                                    if (!balc.isHavingLadder)
                                    {
                                        if (balcIndex != lastPosition.right_BalconyScript.Length - 1)
                                        {
                                            balconyIndex = System.Array.IndexOf(lastPosition.right_BalconyScript, balc);
                                        }
                                    }
                                }
                            }
                        }

                        lStopPos.y = lStopPos.y - ((float)29 * (float)balconyIndex);
                        tempLadderStop.transform.position = lStopPos;
                    }
                    tempLadderStop.GetComponent<LadderStop>().SetLadderProperties();
                    currentBalcony.GetComponent<LadderStop>().SetLadderProperties();
                }
            }
        }

    }
}
