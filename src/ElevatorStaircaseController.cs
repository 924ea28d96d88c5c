using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the elevator systems of the base: the confirmed ones, the lift and the staircase being
/// built, and the rooms highlighted as waiting for the next lift stop. The systems are saved into
/// the inactive base's elevator list and rebuilt from a base's list.
/// </summary>
public class ElevatorStaircaseController : MonoBehaviour
{
    public List<EditableElevator> elevators = new List<EditableElevator>();
    public EditableElevator underConstruction_Lift, underConstruction_Staircase;
    public List<PartitionHandler> chambersList = new List<PartitionHandler>();

    public bool IsElevatorUnderConstruction()
    {
        return underConstruction_Lift != null || underConstruction_Staircase != null;
    }

    public int HighestElevatorID()
    {
        int highestID = 0;
        foreach (EditableElevator elevator in elevators)
        {
            highestID = Mathf.Max(highestID, elevator.elevatorSystem_UniqueId);
        }
        return highestID;
    }

    #region LIFT
    /// <summary>
    /// Starts a new lift system when none is being built. The room the stop stands in is no longer
    /// waiting for a stop.
    /// </summary>
    public void AddLiftToElevatorSystem(Lift lift, PartitionHandler chamber, bool firstLift = false)
    {
        if (underConstruction_Lift == null)
        {
            underConstruction_Lift = new EditableElevator();
            underConstruction_Lift.elevatorSystem_UniqueId = HighestElevatorID() + 1;
            underConstruction_Lift.elevatorAndStairCaseRef = this;
        }
        if (!underConstruction_Lift.stopsList_Lift.Contains(lift))
        {
            underConstruction_Lift.stopsList_Lift.Add(lift);
        }
        lift.firstLiftAdded = firstLift;
        HighlightedChambers(chamber, false);
        chamber.PulseHighlightColor(Color.clear);
        chamber.customDragScriptRef.ADDING_PROCEDURE = false;
    }

    /// <summary>
    /// A lift needs at least two stops; with fewer it stays under construction.
    /// </summary>
    public void LiftComplete()
    {
        if (underConstruction_Lift == null || underConstruction_Lift.stopsList_Lift.Count < 2)
        {
            return;
        }
        foreach (Lift lift in underConstruction_Lift.stopsList_Lift)
        {
            lift.elevator_ID = underConstruction_Lift.elevatorSystem_UniqueId;
            lift.editable_Elevator = underConstruction_Lift;
            lift.intra_chamber_mobility = false;
        }
        elevators.Add(underConstruction_Lift);
        RemoveChambersHighLights();
        underConstruction_Lift = null;
    }

    public void ClearUnderConstrutcionElevator()
    {
        RemoveChambersHighLights();
        underConstruction_Lift = null;
        underConstruction_Staircase = null;
    }

    /// <summary>
    /// Takes a system out of the confirmed list, for example when its stops are merged into the
    /// lift being built; its stops belong to no elevator until that lift is complete.
    /// </summary>
    public void ElevatorSystemDataRemover(EditableElevator elevator)
    {
        elevators.Remove(elevator);
        foreach (Lift lift in elevator.stopsList_Lift)
        {
            lift.elevator_ID = -1;
            lift.editable_Elevator = null;
        }
    }

    /// <summary>
    /// elevatorID -1 is the lift being built. A confirmed lift left with fewer than two stops is
    /// removed together with its last stop.
    /// </summary>
    public void RemoveLift(Lift lift, int elevatorID)
    {
        EditableElevator elevator = elevatorID == -1 ? underConstruction_Lift : elevators.Find(e => e.elevatorSystem_UniqueId == elevatorID);
        lift.ClearReferenceFromChamber();
        lift.Destruction();
        if (elevator == null)
        {
            return;
        }
        elevator.stopsList_Lift.Remove(lift);
        if (elevator == underConstruction_Lift)
        {
            if (elevator.stopsList_Lift.Count == 0)
            {
                ClearUnderConstrutcionElevator();
            }
        }
        else if (elevator.stopsList_Lift.Count < 2)
        {
            elevators.Remove(elevator);
            foreach (Lift lastLift in elevator.stopsList_Lift)
            {
                lastLift.ClearReferenceFromChamber();
                lastLift.Destruction();
            }
        }
    }

    public void HighlightedChambers(PartitionHandler chamber, bool status)
    {
        if (status)
        {
            if (!chambersList.Contains(chamber))
            {
                chambersList.Add(chamber);
            }
        }
        else
        {
            chambersList.Remove(chamber);
        }
    }

    public void RemoveChambersHighLights()
    {
        foreach (PartitionHandler chamber in chambersList)
        {
            chamber.PulseHighlightColor(Color.clear);
            chamber.customDragScriptRef.ADDING_PROCEDURE = false;
        }
        chambersList.Clear();
    }
    #endregion

    #region STAIRCASE
    /// <summary>
    /// A staircase joins two doors: the first door starts it and the second completes it.
    /// </summary>
    public void AddStaircase(StaircaseDoor staircaseDoor)
    {
        if (underConstruction_Staircase == null)
        {
            underConstruction_Staircase = new EditableElevator();
            underConstruction_Staircase.elevatorSystem_UniqueId = HighestElevatorID() + 1;
            underConstruction_Staircase.elevatorAndStairCaseRef = this;
            staircaseDoor.firstStaircaseAdded = true;
        }
        staircaseDoor.editable_Elevator = underConstruction_Staircase;
        staircaseDoor.stairStopModel = (StopModel)staircaseDoor.thisStaircaseDoorGridItem.gridItemModel;
        underConstruction_Staircase.stopsList_Staircase.Add(staircaseDoor);
        if (underConstruction_Staircase.stopsList_Staircase.Count == 2)
        {
            foreach (StaircaseDoor door in underConstruction_Staircase.stopsList_Staircase)
            {
                door.elevatorNumber_Staircase = underConstruction_Staircase.elevatorSystem_UniqueId;
                door.intra_chamber_mobility = false;
            }
            elevators.Add(underConstruction_Staircase);
            underConstruction_Staircase = null;
        }
    }

    /// <summary>
    /// Removes a whole staircase, both doors; elevatorNumber -1 is the staircase being built.
    /// </summary>
    public void RemoveStaircaseRef(int elevatorNumber)
    {
        EditableElevator staircase = elevatorNumber == -1 ? underConstruction_Staircase : elevators.Find(e => e.elevatorSystem_UniqueId == elevatorNumber);
        if (staircase == null)
        {
            return;
        }
        foreach (StaircaseDoor door in staircase.stopsList_Staircase)
        {
            door.ClearPreviousRefs();
            door.Destruction();
        }
        if (staircase == underConstruction_Staircase)
        {
            underConstruction_Staircase = null;
        }
        elevators.Remove(staircase);
    }
    #endregion

    #region SAVE AND RESUME
    /// <summary>
    /// Writes every confirmed system into the inactive base, one stop model per lift stop or door.
    /// </summary>
    public void SaveElevatorSysJSONData()
    {
        List<ElevatorModel> elevatorModels = GameManager.Instance.gameSessionHandler.gameSession.inactiveMissionBase.elevators;
        elevatorModels.Clear();
        foreach (EditableElevator elevator in elevators)
        {
            ElevatorModel elevatorModel = new ElevatorModel();
            elevatorModel.elevatorID = elevator.elevatorSystem_UniqueId;
            foreach (Lift lift in elevator.stopsList_Lift)
            {
                elevatorModel.elementType = ElementType.Lift;
                elevatorModel.stops.Add(GetStopModel(lift.thisLiftGridItem, lift.parent_chamber, lift.final_block_number, elevator.elevatorSystem_UniqueId));
            }
            foreach (StaircaseDoor door in elevator.stopsList_Staircase)
            {
                elevatorModel.elementType = ElementType.Staircase;
                elevatorModel.stops.Add(GetStopModel(door.thisStaircaseDoorGridItem, door.parentChamber, door.stairFinalBlockNumber, elevator.elevatorSystem_UniqueId));
            }
            elevatorModels.Add(elevatorModel);
        }
    }

    StopModel GetStopModel(GridItem stop, PartitionHandler chamber, int blockNumber, int elevatorNumber)
    {
        StopModel stopModel = (StopModel)stop.gridItemModel;
        stopModel.parentGridPosition = new Vector2(chamber.gridItem_Chamber.xCell, chamber.gridItem_Chamber.yCell);
        stopModel.blockNumber = blockNumber;
        stopModel.elevatorNumber = elevatorNumber;
        return stopModel;
    }

    public void ResumeElevatorsStaircase(GridSystem gridSystem, MissionBaseModel missionBaseModel)
    {
        StartCoroutine(ResumeElevators(gridSystem, missionBaseModel));
    }

    /// <summary>
    /// Each stop is placed in the room at its saved grid position. The rooms set up their slots in
    /// Start, so the stops are placed half a second after the rooms were created.
    /// </summary>
    IEnumerator ResumeElevators(GridSystem gridSystem, MissionBaseModel missionBaseModel)
    {
        yield return new WaitForSeconds(0.5f);
        foreach (ElevatorModel elevatorModel in missionBaseModel.elevators)
        {
            EditableElevator elevator = new EditableElevator();
            elevator.elevatorSystem_UniqueId = elevatorModel.elevatorID;
            elevator.elevatorAndStairCaseRef = this;
            foreach (StopModel stopModel in elevatorModel.stops)
            {
                GridItem room = gridSystem.Items.Find(item => item.gridItemModel.gridPosition == stopModel.parentGridPosition);
                PropsLayoutHandler propsLayoutHandler = room.GetComponent<PartitionHandler>().propLayoutHandler;
                if (elevatorModel.elementType == ElementType.Staircase)
                {
                    StaircaseDoor staircaseDoor = propsLayoutHandler.CreateStaircase(stopModel);
                    staircaseDoor.editable_Elevator = elevator;
                    staircaseDoor.stairStopModel = stopModel;
                    elevator.stopsList_Staircase.Add(staircaseDoor);
                }
                else
                {
                    Lift lift = propsLayoutHandler.CreateLift(stopModel);
                    lift.editable_Elevator = elevator;
                    elevator.stopsList_Lift.Add(lift);
                }
            }
            elevators.Add(elevator);
        }
    }
    #endregion
}
