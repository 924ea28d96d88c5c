/*
 * Builds a level's interactive objects at startup from lists the designer fills in. For each list
 * entry, the matching Create method loads a prefab from Resources, places it, names it by its list
 * index and copies the entry's settings onto the prefab's components. Security rooms are built
 * first, because doors and cameras find their hack sources by index in the securityRooms array
 * that those rooms fill. The rooms' event sources are handed to LevelControl, and its
 * subscriptions are refreshed afterwards. Cameras are built only when SystemHackRooms is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelComponentsLoader : MonoBehaviour
{
    /// <summary>
    /// Each list is read in order, and an entry's index becomes the number at the end of the
    /// spawned object's name. For example, the third hider is named "Hider2".
    /// </summary>
    public List<ECHiderObject> HidersList;
    public List<ECLadderObject> LaddersList;
    public List<ECDoorObject> DoorsList;
    public List<ECCameraObject> SecurityCamerasList;
    public List<ECSecuritySystemObject> SecurityHackRooms;
    public List<ECElevatorObject> ElivatorsList;
    public List<ECSystemHackRoom> SystemHackRooms;

    /// <summary>
    /// Found in Start. When it is null, security rooms are still built but no trigger publishers
    /// are registered.
    /// </summary>
    LevelControl levelController;
    public bool levelFinishesWhenAllEnemiesKilled;


    public bool levelSelfDestructionMode;

    /// <summary>
    /// Filled by CreateSecurityHackRooms in list order, so index i is the room built from
    /// SecurityHackRooms[i]. Doors and cameras read it through their hackSourceIndexes. It stays
    /// null when SecurityHackRooms is empty.
    /// </summary>
    SecurityRoom[] securityRooms;
    void Start()
    {
        levelController = FindObjectOfType<LevelControl>();
        CreateLadders();
        CreateHiders();
        // Must run before CreateDoors and CreateSecurityCameras, since both index into
        // securityRooms.
        CreateSecurityHackRooms();
        CreateDoors();
        if (SystemHackRooms.Count == 0)
            CreateSecurityCameras();
        CreateElevators();
        CreateBoundsForEnemies();
        LinkCamerasAndSecurityRooms();
        if (levelFinishesWhenAllEnemiesKilled)
            LevelManager.Instance.enemyController.EnableLevelFinishTrigger();
    }

    /// <summary>
    /// Spawns one LadderStopController per entry at ladderPosition. Under it, one LadderStop is
    /// spawned for each LadderStopList position, which is local to the controller. Each stop is
    /// linked to the controller and appended to its ladderStopsList in list order.
    /// </summary>
    public void CreateLadders()
    {
        for (int a = 0; a < LaddersList.Count; a++)
        {
            var ladderObject = LaddersList[a];
            var ladderControler = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/LadderStopController")) as GameObject;

            ladderControler.transform.position = ladderObject.ladderPosition;
            ladderControler.name = "LadderStopController" + a;


            for (int b = 0; b < ladderObject.LadderStopList.Length; b++)
            {
                var stopPos = ladderObject.LadderStopList[b];
                var ladderStop = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/LadderStop")) as GameObject;

                ladderStop.GetComponent<LadderStop>().parentLadderController = ladderControler.GetComponent<LadderController>();
                ladderStop.transform.SetParent(ladderControler.transform);
                ladderStop.transform.localPosition = stopPos;
                ladderControler.GetComponent<LadderController>().ladderStopsList.Add(ladderStop.transform.GetComponent<LadderStop>());

                ladderStop.name = "LadderStop" + b;

                //setting ladderTopBasebox collider if it subIndex is bigger than 0
                if (b > 0 && ladderObject.ladderTopBaseboxColliderList.Length > 0)
                {
                    // Stop b takes collider b-1, so stop 0 never gets one. With three stops, stops
                    // 1 and 2 take colliders 0 and 1, so a non-empty collider list needs at least
                    // one entry fewer than the stop list.
                    var topBaseBoxCollider = ladderObject.ladderTopBaseboxColliderList[b - 1];
                    ladderStop.GetComponent<LadderStop>().topBaseCollider = topBaseBoxCollider;
                }
            }

        }
    }
    /// <summary>
    /// hiderScaleVector sizes the transform of the PlayerHider's event source, not the hider's
    /// root.
    /// </summary>
    public void CreateHiders()
    {
        for (int a = 0; a < HidersList.Count; a++)
        {
            var hiderObject = HidersList[a];
            var hider = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/Hider")) as GameObject;

            hider.transform.position = hiderObject.hiderPosition;
            hider.name = "Hider" + a;
            hider.transform.GetComponent<PlayerHider>().eventSource.GetComponent<Transform>().transform.localScale = hiderObject.hiderScaleVector;
        }
    }
    /// <summary>
    /// Spawns an Elevator per entry with a stops array sized to elevatorStopList. It then spawns
    /// one ElevatorStop child per stop at its local stopPosition, so stops[b] lines up with
    /// elevatorStopList[b].
    /// </summary>
    public void CreateElevators()
    {
        for (int a = 0; a < ElivatorsList.Count; a++)
        {
            ECElevatorObject elevatorObject = ElivatorsList[a];
            var elevator = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/Elevator")) as GameObject;

            elevator.transform.position = elevatorObject.ElevatorPosition;
            elevator.name = "Elevator" + a;
            elevator.GetComponent<Elevator>().stops = new ElevatorStop[elevatorObject.elevatorStopList.Length];

            if (elevatorObject.elevatorBox != null)
            {
                elevator.GetComponent<Elevator>().ElevatorBox = elevatorObject.elevatorBox;
            }
            for (int b = 0; b < elevatorObject.elevatorStopList.Length; b++)
            {
                var stopObject = elevatorObject.elevatorStopList[b];
                var posOfLevel = stopObject.stopPosition;

                var elevatorStop = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/ElevatorStop")) as GameObject;
                elevatorStop.transform.SetParent(elevator.transform);
                elevatorStop.transform.localPosition = posOfLevel;
                elevatorStop.name = "ElevatorStop" + b;

                elevator.GetComponent<Elevator>().stops[b] = elevatorStop.transform.GetComponentInChildren<ElevatorStop>();

                if (stopObject.effectedObj)
                {
                    elevatorStop.transform.Find("Door").transform.GetComponent<TwoPanelDoor>().effectedObject = stopObject.effectedObj.GetComponent<ComponentUnhider>();
                }

                // Staircases hide the up and down icons and use only FloorOpenIcon, optionally
                // with custom sprites; the activated sprite is also shown at once. The open icon
                // is moved 0.6 left and 0.2 up, so (0, 0) becomes (-0.6, 0.2). Other stops instead
                // wire the up and down icons onto their ElevatorStop.
                if (elevatorObject.isStairCase)
                {
                    elevatorStop.transform.Find("FloorUpIcon").gameObject.SetActive(false);
                    elevatorStop.transform.Find("FloorDownIcon").gameObject.SetActive(false);

                    if (elevatorObject.activatedSprite != null)
                    {
                        elevatorStop.transform.Find("FloorOpenIcon").transform.GetComponent<Clickable>().activatedSprite = elevatorObject.activatedSprite;
                        elevatorStop.transform.Find("FloorOpenIcon").transform.GetComponent<SpriteRenderer>().sprite = elevatorObject.activatedSprite;
                    }
                    if (elevatorObject.deactivatedSprite != null)
                    {
                        elevatorStop.transform.Find("FloorOpenIcon").transform.GetComponent<Clickable>().deactivatedSprite = elevatorObject.deactivatedSprite;
                    }
                    Vector3 openIconPos = elevatorStop.transform.Find("FloorOpenIcon").transform.localPosition;
                    openIconPos.x -= 0.6f;
                    openIconPos.y += 0.2f;
                    elevatorStop.transform.Find("FloorOpenIcon").transform.localPosition = openIconPos;
                }
                else
                {
                    elevatorStop.transform.GetComponentInChildren<ElevatorStop>().upIcon = elevatorStop.transform.Find("FloorUpIcon").transform.GetComponent<Clickable>();
                    elevatorStop.transform.GetComponentInChildren<ElevatorStop>().downIcon = elevatorStop.transform.Find("FloorDownIcon").transform.GetComponent<Clickable>();

                }

                // The stop's Door child is activated and linked only when the stop lists door
                // panels. Its panel array is rebuilt to match the length of doorsList exactly.
                if (stopObject.doorsList.Length > 0)
                {

                    elevatorStop.transform.Find("Door").gameObject.SetActive(true);
                    elevatorStop.transform.Find("FloorStop").GetComponent<ElevatorStop>().door = elevatorStop.transform.Find("Door").transform.GetComponent<TwoPanelDoor>();
                    elevatorStop.transform.Find("Door").GetComponent<TwoPanelDoor>().doorPanels = new GameObject[stopObject.doorsList.Length];
                    for (int c = 0; c < stopObject.doorsList.Length; c++)
                    {
                        elevatorStop.transform.Find("Door").GetComponent<TwoPanelDoor>().doorPanels[c] = stopObject.doorsList[c];

                    }


                }

                // With no lock triggers listed, the prefab's own triggersList is left as it is.
                if (stopObject.lockTriggerList.Length > 0)
                {
                    elevatorStop.transform.GetComponentInChildren<ElevatorStop>().triggersList = new string[stopObject.lockTriggerList.Length];
                    for (int c = 0; c < stopObject.lockTriggerList.Length; c++)
                    {
                        elevatorStop.transform.GetComponentInChildren<ElevatorStop>().triggersList[c] = stopObject.lockTriggerList[c];
                    }
                }

            }
        }
    }
    /// <summary>
    /// Spawns one Door per entry and copies its panels, triggers, optional collider, effected
    /// object and indicator. It then resolves hackSourceIndexes against securityRooms.
    /// </summary>
    public void CreateDoors()
    {
        for (int a = 0; a < DoorsList.Count; a++)
        {
            var doorObject = DoorsList[a];
            var door = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/Door")) as GameObject;

            door.transform.position = doorObject.DoorPosition;
            door.name = "Door" + a;

            if (doorObject.doorCollider)
            {
                door.GetComponent<TwoPanelDoor>().doorCollider = doorObject.doorCollider;
            }
            door.GetComponent<TwoPanelDoor>().doorPanels = new GameObject[doorObject.DoorPanelList.Length];

            for (int c = 0; c < doorObject.DoorPanelList.Length; c++)
            {
                door.GetComponent<TwoPanelDoor>().doorPanels[c] = doorObject.DoorPanelList[c];
            }


            // Both side event sources get identical copies of DoorTriggerList.
            door.transform.Find("EventSourceLeft").GetComponent<EventSource>().triggersList = new string[doorObject.DoorTriggerList.Length];
            door.transform.Find("EventSourceRight").GetComponent<EventSource>().triggersList = new string[doorObject.DoorTriggerList.Length];

            for (int c = 0; c < doorObject.DoorTriggerList.Length; c++)
            {
                door.transform.Find("EventSourceLeft").GetComponent<EventSource>().triggersList[c] = doorObject.DoorTriggerList[c];
                door.transform.Find("EventSourceRight").GetComponent<EventSource>().triggersList[c] = doorObject.DoorTriggerList[c];

                // This runs once per trigger, so the locked text shows whenever the door has at
                // least one trigger. The lock sprite shows only when there is no doorIndicator.
                // When there is one, the indicator is set below as the left source's
                // lockIndicationColorObject.
                door.transform.Find("DoorLockedText").gameObject.SetActive(true);
                if (doorObject.doorIndicator == null)
                {
                    door.transform.Find("DoorLock").gameObject.SetActive(true);
                }

            }
            door.GetComponent<TwoPanelDoor>().directHackSources = new SecurityRoom[doorObject.hackSourceIndexes.Length];
            if (doorObject.effectedObject)
            {
                door.GetComponent<TwoPanelDoor>().effectedObject = doorObject.effectedObject.GetComponent<ComponentUnhider>();
            }
            if (doorObject.doorIndicator != null)
            {
                door.transform.Find("EventSourceLeft").GetComponent<EventSource>().lockIndicationColorObject = doorObject.doorIndicator;
            }

            // Each index must be a valid slot in securityRooms, so SecurityHackRooms must hold
            // that many entries. For example, index 1 links the room named "SecurityRoom1".
            for (int c = 0; c < doorObject.hackSourceIndexes.Length; c++)
            {
                var hackSourceIndex = doorObject.hackSourceIndexes[c];
                door.GetComponent<TwoPanelDoor>().directHackSources[c] = securityRooms[hackSourceIndex];

            }
        }
    }
    public void CreateSecurityCameras()
    {
        for (int a = 0; a < SecurityCamerasList.Count; a++)
        {
            var cameraObject = SecurityCamerasList[a];
            var ccCamera = Instantiate(Resources.Load("Prefabs/CCCamera")) as GameObject;

            ccCamera.transform.position = cameraObject.cameraPosition;
            ccCamera.name = "CCCamera" + a;

            // The CCCameraController sits on the holder's target camera object, not on the spawned
            // root.
            var cameraObj = ccCamera.GetComponent<CCCameraHolder>().targetCameraController.gameObject;
            // Left-facing cameras are mirrored by negating the root's x scale, so (1, 1, 1)
            // becomes (-1, 1, 1). The controller's isLeftFacing flag is set to match.
            if (cameraObject.isLeftFacing)
            {
                Vector3 tempScale = ccCamera.transform.localScale;
                tempScale.x = -tempScale.x;
                ccCamera.transform.localScale = tempScale;
                cameraObj.GetComponent<CCCameraController>().isLeftFacing = true;
            }
            cameraObj.GetComponent<CCCameraController>().hackSources = new SecurityRoom[cameraObject.hackSourceIndexes.Length];

            for (int c = 0; c < cameraObject.hackSourceIndexes.Length; c++)
            {
                var hackSourceIndex = cameraObject.hackSourceIndexes[c];

                cameraObj.GetComponent<CCCameraController>().hackSources[c] = securityRooms[hackSourceIndex];

            }

        }
    }
    /// <summary>
    /// Returns with nothing built when the list is empty, which leaves securityRooms null and
    /// LevelControl's publishers untouched. Otherwise it replaces levelController.triggerPublishers
    /// with one slot per room.
    /// </summary>
    public void CreateSecurityHackRooms()
    {
        if (SecurityHackRooms.Count == 0)
            return;
        if (levelController)
            levelController.triggerPublishers = new EventSource[SecurityHackRooms.Count];
        TriggersController triggersController = LevelManager.Instance.unlockTriggersController;

        securityRooms = new SecurityRoom[SecurityHackRooms.Count];
        for (int a = 0; a < SecurityHackRooms.Count; a++)
        {
            var securityHackObject = SecurityHackRooms[a];
            var securityRoomObj = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/SecurityRoom")) as GameObject;

            securityRoomObj.transform.position = securityHackObject.position;
            securityRoomObj.name = "SecurityRoom" + a;

            // Slot a holds room a's SecurityRoomEventSource, so the order of publishers matches
            // the order of rooms.
            if (levelController)
                levelController.triggerPublishers[a] = securityRoomObj.transform.Find("SecurityRoomEventSource").GetComponent<EventSource>();
            // Fixed placement for the event source. The hack indicator gets the same values here,
            // but the entry's hackImagePosition and hackImageScale replace them a few lines down.
            Vector3 scale = new Vector3(1f, 1.7f, 1.0f);
            Vector3 newLocalPos = new Vector3(-4.7f, 0.9f, 0f);
            securityRoomObj.transform.Find("SecurityRoomEventSource").transform.localPosition = newLocalPos;
            securityRoomObj.transform.Find("SecurityRoomEventSource").transform.localScale = scale;
            securityRoomObj.GetComponent<SecurityRoom>().HackIndicator.transform.localScale = scale;
            securityRoomObj.GetComponent<SecurityRoom>().HackIndicator.transform.localPosition = newLocalPos;
            // A room finishes the level only when its entry has both hasIntel and
            // isLevelFinishedTrigger set.
            if (securityHackObject.hasIntel && securityHackObject.isLevelFinishedTrigger)
                securityRoomObj.GetComponent<SecurityRoom>().isLevelFinishedTrigger = true;
            securityRoomObj.transform.Find("SecurityRoomEventSource").GetComponent<EventSource>().triggerName = securityHackObject.triggerName;
            securityRooms[a] = securityRoomObj.GetComponent<SecurityRoom>();
            securityRoomObj.GetComponent<SecurityRoom>().HackIndicator.transform.localPosition = securityHackObject.hackImagePosition;
            securityRoomObj.GetComponent<SecurityRoom>().HackIndicator.transform.localScale = securityHackObject.hackImageScale;
            // Records the room's own slot in securityRooms, the same index that doors and cameras
            // use in hackSourceIndexes.
            securityRoomObj.GetComponent<SecurityRoom>().hackSourceIndex = a;

            securityRoomObj.GetComponent<SecurityRoom>().healthBar.transform.localPosition = securityHackObject.progressBarPosition;
            // levelDestructTrigger is set only for rooms that have a main system animation, and
            // only in self-destruction mode.
            if (securityHackObject.mainSystemAnimation)
            {
                securityRoomObj.GetComponent<SecurityRoom>().MainSystemAnimation = securityHackObject.mainSystemAnimation;
                if (levelSelfDestructionMode)
                    securityRoomObj.GetComponent<SecurityRoom>().levelDestructTrigger = true;
            }
            securityRoomObj.GetComponent<SecurityRoom>().effectedObjects = new GameObject[securityHackObject.effectedObjects.Length];
            for (int c = 0; c < securityHackObject.effectedObjects.Length; c++)
            {
                securityRoomObj.GetComponent<SecurityRoom>().effectedObjects[c] = securityHackObject.effectedObjects[c];
            }
            // The battery icon sits at a fixed offset from the progress bar, and the mission arrow
            // sits 0.9 below the icon. A bar at (1, 0) puts the icon at (1.95, 1.45) and the arrow
            // at (1.95, 0.55).
            Vector3 batteryOffset = securityHackObject.progressBarPosition;
            batteryOffset.x += 0.95f;
            batteryOffset.y += 1.45f;
            securityRoomObj.transform.Find("Icon").localPosition = batteryOffset;
            securityRoomObj.transform.Find("SecurityRoomEventSource").GetComponent<EventSource>().hackPadArrow = securityRoomObj.transform.Find("MissionArrow").gameObject;
            var localMissionArrow = securityRoomObj.transform.Find("MissionArrow").transform.position;
            localMissionArrow = securityRoomObj.transform.Find("Icon").localPosition;
            localMissionArrow.y -= 0.9f;
            securityRoomObj.transform.Find("MissionArrow").transform.localPosition = localMissionArrow;


        }
        // Runs after every room is registered, so LevelControl subscribes to all the new event
        // sources.
        if (levelController)
            levelController.ReactivateTriggerPublishers();
    }
    void CreateBoundsForEnemies()
    {
        LevelManager.Instance.enemyController.CreateBoundsForEnemies();

    }

    void LinkCamerasAndSecurityRooms()
    {
        if (SystemHackRooms.Count == 0)
            return;

    }
}
