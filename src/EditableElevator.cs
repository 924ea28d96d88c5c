using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One elevator system in the base builder: the stops of a lift, one per room in a column, or the
/// two doors of a staircase. Dragging one stop of a lift moves the other stops with it.
/// </summary>
public class EditableElevator
{
    public List<Lift> stopsList_Lift = new List<Lift>();
    public List<StaircaseDoor> stopsList_Staircase = new List<StaircaseDoor>();
    public int elevatorSystem_UniqueId = -1;
    public ElevatorStaircaseController elevatorAndStairCaseRef;
    private List<float> dragStartX = new List<float>();

    public void ElevatorSystemBeginDrag()
    {
        dragStartX.Clear();
        foreach (Lift lift in stopsList_Lift)
        {
            dragStartX.Add(lift.thisLiftTransform.position.x);
        }
    }

    /// <summary>
    /// Every other stop is moved sideways by as much as the dragged one has moved.
    /// </summary>
    public void ElevatorSystemDrag(Lift draggedLift)
    {
        float deltaX = draggedLift.thisLiftTransform.position.x - dragStartX[stopsList_Lift.IndexOf(draggedLift)];
        for (int i = 0; i < stopsList_Lift.Count; i++)
        {
            if (stopsList_Lift[i] != draggedLift)
            {
                Transform stop = stopsList_Lift[i].thisLiftTransform;
                stop.position = new Vector3(dragStartX[i] + deltaX, stop.position.y, stop.position.z);
            }
        }
    }

    /// <summary>
    /// The other stops snap to their grids, then every stop checks its slot again.
    /// </summary>
    public void ElevatorSystemEndDrag(Lift draggedLift)
    {
        foreach (Lift lift in stopsList_Lift)
        {
            if (lift != draggedLift)
            {
                lift.thisLiftGridItem.SnapToGrid(new Vector2(draggedLift.thisLiftTransform.position.x, lift.thisLiftTransform.position.y));
            }
            lift.ConnectedElevatorsEndDrag();
        }
    }
}
