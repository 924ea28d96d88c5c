/*
 * Checks whether a chamber layout forms one connected network. Starting at the grid's first
 * chamber, it walks through side doors, lifts and stairs, and inside multi-floor chambers through
 * balconies and ladders, recording every chamber it reaches and whether the walk arrives at the
 * grid's second chamber. Initialize must run once before CheckValidPath, which refreshes each
 * chamber's door and above/below data, runs the recursive walk (IndividualRoomTest, Bifurcation
 * and SecurityRoomFound calling one another), then pulses every unreached chamber red. The walk
 * shares state through fields: the connected list, the list of branching chambers that may not be
 * re-entered, the chamber just left, and the per-floor door flags rebuilt by
 * SourceDestinationPair. ClearHighlightedRooms later resets the highlight and releases the
 * above/below references.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PathValidatorAI : MonoBehaviour
{
    /// <summary>
    /// Reads GridSystem and RoomLayoutHandler from this GameObject, so both must sit beside this
    /// component. The grid must hold at least two items: index 0 becomes the entry chamber where
    /// the walk starts, and index 1 the security chamber the walk tries to reach. The four lists
    /// are created only here, so calling CheckValidPath or ClearHighlightedRooms first would meet
    /// null lists.
    /// </summary>
    public void Initialize()
    {
        this.missionBaseGridSystem = base.GetComponent<GridSystem>();
        this.roomLayoutHandler = base.GetComponent<RoomLayoutHandler>();
        this.elevatorAndStairController = this.roomLayoutHandler.elevatorAndStairController;
        this.entryChamber = this.missionBaseGridSystem.Items[0].GetComponent<PartitionHandler>();
        this.securityChamber = this.missionBaseGridSystem.Items[1].GetComponent<PartitionHandler>();
        this.chambersFromGridSystem = new List<PartitionHandler>();
        this.connectedList = new List<PartitionHandler>();
        this.disconnected = new List<PartitionHandler>();
        this.bifurcationChamberList = new List<PartitionHandler>();
    }

    /// <summary>
    /// The three steps must run in this order: the lists from a previous check are emptied, then
    /// each chamber's door and above/below data is refreshed because the walk reads it. Returns
    /// true only when every chamber was reached and the walk from the entry chamber reached the
    /// security chamber.
    /// </summary>
    public bool CheckValidPath()
    {
        this.ClearAllLists();
        this.CheckForDoorsInAllChambers();
        return this.StartAI();
    }

    private void ClearAllLists()
    {
        this.chambersFromGridSystem.Clear();
        this.bifurcationChamberList.Clear();
        this.connectedList.Clear();
        this.disconnected.Clear();
    }

    private void CheckForDoorsInAllChambers()
    {
        // Visiting Items in order fills chambersFromGridSystem in grid order, so its indices 0 and
        // 1 hold the entry and security chambers.
        for (int i = 0; i < this.missionBaseGridSystem.Items.Count; i++)
        {
            PartitionHandler chamber = this.missionBaseGridSystem.Items[i].GetComponent<PartitionHandler>();
            chamber.DoorChecker();
            chamber.FindAboveBelowChambers();
            this.chambersFromGridSystem.Add(chamber);
        }
    }

    private bool StartAI()
    {
        // The entry chamber is passed both as the chamber and as the one it came from, so the
        // first visit treats the entry as the previous chamber. The result is true when some
        // branch of the walk reached the security chamber.
        this.validConnection = this.IndividualRoomTest(this.bifurcationChamberList, this.entryChamber, this.entryChamber);
        // Starts from a copy of all chambers and removes each one found in connectedList, leaving
        // only chambers the walk never reached.
        this.disconnected = new List<PartitionHandler>(this.chambersFromGridSystem);
        foreach (PartitionHandler chamber in this.chambersFromGridSystem)
        {
            foreach (PartitionHandler connectedChamber in this.connectedList)
            {
                if (chamber == connectedChamber)
                {
                    this.disconnected.Remove(chamber);
                }
            }
        }
        foreach (PartitionHandler disconnectedChamber in this.disconnected)
        {
            // Only unreached chambers are pulsed red; reached ones keep their current colour.
            disconnectedChamber.PulseHighlightColor(this._lormerenRedColor);
        }
        return this.disconnected.Count == 0 && this.validConnection;
    }

    public void ClearHighlightedRooms()
    {
        // Uses the disconnected list of the last check, so only the chambers highlighted then are
        // reset; entries that are now null are skipped.
        if (this.disconnected.Count != 0)
        {
            foreach (PartitionHandler partitionHandler in this.disconnected)
            {
                if (partitionHandler != null)
                {
                    partitionHandler.PulseHighlightColor(this.clearColor);
                }
            }
        }
        // Drops the above/below references that FindAboveBelowChambers set up during the last
        // check, for every chamber of that check.
        for (int i = 0; i < this.chambersFromGridSystem.Count; i++)
        {
            this.chambersFromGridSystem[i].ClearAboveBelowChamberRefs();
        }
    }

    /// <summary>
    /// Continues the walk past the security chamber. Only its ground-floor side doors are
    /// considered here, and a door leading back to the chamber the walk came from is ignored.
    /// </summary>
    private void SecurityRoomFound(PartitionHandler securityRoom, PartitionHandler previousChamber)
    {
        List<PartitionHandler> exits = new List<PartitionHandler>();
        if (securityRoom.DoorCheckOnFloor(0, Direction.Left) && securityRoom.leftChamber_PartitionHandler[0] != null && securityRoom.leftChamber_PartitionHandler[0] != previousChamber)
        {
            exits.Add(securityRoom.leftChamber_PartitionHandler[0]);
        }
        if (securityRoom.DoorCheckOnFloor(0, Direction.Right) && securityRoom.rightChamber_PartitionHandler[0] != null && securityRoom.rightChamber_PartitionHandler[0] != previousChamber)
        {
            exits.Add(securityRoom.rightChamber_PartitionHandler[0]);
        }
        // Lifts and stairs here are checked against connectedList rather than the branching list,
        // so a lift or stair into any chamber already reached is not followed again.
        int numberOfXCells = securityRoom.numberOfXCells;
        PartitionHandler[] aboveChambers = new PartitionHandler[numberOfXCells];
        PartitionHandler[] belowChambers = new PartitionHandler[numberOfXCells];
        for (int i = 0; i < numberOfXCells; i++)
        {
            aboveChambers[i] = securityRoom.aboveChamber_PartitionHandler[i];
            belowChambers[i] = securityRoom.belowChamber_PartitionHandler[i];
        }
        for (int j = 0; j < numberOfXCells; j++)
        {
            if (aboveChambers[j] != null && this.CheckLiftConnectivity(securityRoom, j, aboveChambers[j], this.connectedList))
            {
                exits.Add(aboveChambers[j]);
            }
            if (belowChambers[j] != null && this.CheckLiftConnectivity(securityRoom, j, belowChambers[j], this.connectedList))
            {
                exits.Add(belowChambers[j]);
            }
        }
        for (int k = 0; k < securityRoom.staircaseDoor_Script.Length; k++)
        {
            if (securityRoom.staircaseDoor_Script[k] != null)
            {
                PartitionHandler stairDestination = this.CheckStaircaseConnection(securityRoom.staircaseDoor_Script[k], securityRoom, this.connectedList);
                if (stairDestination != null)
                {
                    exits.Add(stairDestination);
                }
            }
        }
        // One distinct exit continues the walk directly and several branch; with none the walk
        // ends here. The results are not used, because IndividualRoomTest already returns true
        // once the security chamber is found.
        List<PartitionHandler> distinctExits = exits.Distinct<PartitionHandler>().ToList<PartitionHandler>();
        if (distinctExits.Count == 1)
        {
            // connectedList is passed as the branching list, so rooms walked beyond the security
            // chamber also refuse lifts, stairs and side doors into any chamber already reached.
            this.IndividualRoomTest(this.connectedList, distinctExits[0], securityRoom);
            return;
        }
        if (distinctExits.Count > 1)
        {
            this.Bifurcation(this.connectedList, distinctExits.ToArray(), securityRoom);
        }
    }

    /// <summary>
    /// Visits one chamber and follows its exits recursively; the result is true when this chamber,
    /// or any chamber reached from it, is the security chamber. _bifurcatorParentList holds
    /// chambers where the walk branched earlier; no exit may lead into them, and together with the
    /// bans on the previous and entry chambers this stops the walk from turning straight back.
    /// </summary>
    private bool IndividualRoomTest(List<PartitionHandler> _bifurcatorParentList, PartitionHandler chamber, PartitionHandler _previous_Chamber)
    {
        bool wasConnected = this.connectedList.Contains(chamber);
        if (!wasConnected)
        {
            this.connectedList.Add(chamber);
        }
        // The field is read through CheckForParticularRoom with RoomType.Previous inside the door,
        // lift and stair checks below, so it must be set before them. Deeper calls overwrite it,
        // which is why each visit sets it again on entry.
        this.previousChamber = _previous_Chamber;
        // Reaching the security chamber counts as success even if nothing beyond it connects.
        if (this.CheckForParticularRoom(chamber, PathValidatorAI.RoomType.Security))
        {
            this.SecurityRoomFound(chamber, _previous_Chamber);
            return true;
        }
        int numberOfXCells = chamber.numberOfXCells;
        int numberOfYCells = chamber.numberOfYCells;
        bool impassable = false;
        PartitionHandler[] aboveChambers = new PartitionHandler[numberOfXCells];
        PartitionHandler[] belowChambers = new PartitionHandler[numberOfXCells];
        List<PartitionHandler> exits = new List<PartitionHandler>();
        // The above and below arrays hold one slot per x cell, so a chamber three cells wide can
        // offer up to three lifts in each direction.
        for (int i = 0; i < numberOfXCells; i++)
        {
            aboveChambers[i] = chamber.aboveChamber_PartitionHandler[i];
            belowChambers[i] = chamber.belowChamber_PartitionHandler[i];
        }
        // A lift exit needs a neighbour above or below that column which is not a branching
        // chamber, the previous chamber or the entry chamber, and matching lifts on both sides.
        for (int i = 0; i < numberOfXCells; i++)
        {
            if (aboveChambers[i] != null && this.CheckLiftConnectivity(chamber, i, aboveChambers[i], _bifurcatorParentList))
            {
                exits.Add(aboveChambers[i]);
            }
            if (belowChambers[i] != null && this.CheckLiftConnectivity(chamber, i, belowChambers[i], _bifurcatorParentList))
            {
                exits.Add(belowChambers[i]);
            }
        }
        // A single-floor chamber has only ground-floor side doors. A taller chamber goes through
        // ChamberNxNcheck, which decides which side doors can be reached from the way the walk
        // entered, using balconies and ladders. A null answer means the chamber is marked
        // impassable.
        if (numberOfYCells == 1)
        {
            if (this.LeftAndRightDoorCheck(_bifurcatorParentList, Direction.Left, chamber, 0))
            {
                exits.Add(chamber.leftChamber_PartitionHandler[0]);
            }
            if (this.LeftAndRightDoorCheck(_bifurcatorParentList, Direction.Right, chamber, 0))
            {
                exits.Add(chamber.rightChamber_PartitionHandler[0]);
            }
        }
        else
        {
            PartitionHandler[] crossingExits = this.ChamberNxNcheck(chamber, this.previousChamber, aboveChambers, belowChambers);
            if (crossingExits == null)
            {
                impassable = true;
            }
            else
            {
                for (int j = 0; j < crossingExits.Length; j++)
                {
                    // Crossing exits are screened only against branching chambers here;
                    // ChamberNxNcheck has already decided whether the previous chamber stays in
                    // the list.
                    if (!this.CheckPreviousBifurcators(crossingExits[j], _bifurcatorParentList))
                    {
                        exits.Add(crossingExits[j]);
                    }
                }
            }
        }
        for (int i = 0; i < chamber.staircaseDoor_Script.Length; i++)
        {
            if (chamber.staircaseDoor_Script[i] != null)
            {
                PartitionHandler stairDestination = this.CheckStaircaseConnection(chamber.staircaseDoor_Script[i], chamber, _bifurcatorParentList);
                if (stairDestination != null)
                {
                    exits.Add(stairDestination);
                }
            }
        }
        // Distinct removes a chamber reachable by more than one route, for example both through a
        // door and by lift, so it is not walked twice from here. With two or more exits the
        // chamber is recorded as a branch point before the branches run, so none of them can lead
        // back into it.
        List<PartitionHandler> distinctExits = exits.Distinct<PartitionHandler>().ToList<PartitionHandler>();
        if (distinctExits.Count > 1)
        {
            _bifurcatorParentList.Add(chamber);
            return this.Bifurcation(_bifurcatorParentList, distinctExits.ToArray(), chamber);
        }
        if (distinctExits.Count == 1)
        {
            return this.IndividualRoomTest(_bifurcatorParentList, distinctExits[0], chamber);
        }
        // A chamber is dropped from connectedList only when it was judged impassable, offered
        // no lift, stair or door exit, and had not been reached earlier. It is then reported as
        // disconnected unless another route reaches it.
        if (impassable && !wasConnected)
        {
            this.connectedList.Remove(chamber);
            return false;
        }
        // A dead end that stays connected also returns false; only reaching the security chamber
        // makes the result true.
        return false;
    }

    /// <summary>
    /// Every child is walked even after one reports success, so all chambers behind each branch end
    /// up in connectedList. The result is true if any child reached the security chamber. All
    /// children share the same list, so branch points found under one child also block the later
    /// ones.
    /// </summary>
    private bool Bifurcation(List<PartitionHandler> parentBifurcationList, PartitionHandler[] bifurcatedChildren, PartitionHandler exactBifurcatorParent)
    {
        bool result = false;
        for (int i = 0; i < bifurcatedChildren.Length; i++)
        {
            if (this.IndividualRoomTest(parentBifurcationList, bifurcatedChildren[i], exactBifurcatorParent))
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// A side exit needs a neighbour at that floor on that side which is not a branching chamber,
    /// the chamber just left or the entry chamber, plus an open door on that floor and side. Any
    /// direction other than Left is handled as Right.
    /// </summary>
    private bool LeftAndRightDoorCheck(List<PartitionHandler> previousBifurcatorsList, Direction _direction, PartitionHandler chamber, int floorNumber)
    {
        if (_direction == Direction.Left)
        {
            if (chamber.leftChamber_PartitionHandler[floorNumber] != null)
            {
                PartitionHandler leftChamber = chamber.leftChamber_PartitionHandler[floorNumber];
                if (!this.CheckPreviousBifurcators(leftChamber, previousBifurcatorsList) && !this.CheckForParticularRoom(leftChamber, PathValidatorAI.RoomType.Previous) && !this.CheckForParticularRoom(leftChamber, PathValidatorAI.RoomType.Entry) && chamber.DoorCheckOnFloor(floorNumber, Direction.Left))
                {
                    return true;
                }
            }
            return false;
        }
        if (chamber.rightChamber_PartitionHandler[floorNumber] != null)
        {
            PartitionHandler rightChamber = chamber.rightChamber_PartitionHandler[floorNumber];
            if (!this.CheckPreviousBifurcators(rightChamber, previousBifurcatorsList) && !this.CheckForParticularRoom(rightChamber, PathValidatorAI.RoomType.Previous) && !this.CheckForParticularRoom(rightChamber, PathValidatorAI.RoomType.Entry) && chamber.DoorCheckOnFloor(floorNumber, Direction.Right))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// fromBlockNum is the x cell inside fromChamber. It is mapped to the matching cell of
    /// toChamber, and the two connect only when both cells hold a lift with the same elevator_ID.
    /// With the default null list the branching check never blocks.
    /// </summary>
    private bool CheckLiftConnectivity(PartitionHandler fromChamber, int fromBlockNum, PartitionHandler toChamber, List<PartitionHandler> previousBifurcatorsList = null)
    {
        if (this.CheckPreviousBifurcators(toChamber, previousBifurcatorsList) || this.CheckForParticularRoom(toChamber, PathValidatorAI.RoomType.Previous) || this.CheckForParticularRoom(toChamber, PathValidatorAI.RoomType.Entry))
        {
            return false;
        }
        int toBlockNum = this.adjacentChamberBlockNumber(fromChamber, fromBlockNum, toChamber);
        return fromChamber.lift_Script[fromBlockNum] != null && toChamber.lift_Script[toBlockNum] != null && fromChamber.lift_Script[fromBlockNum].elevator_ID == toChamber.lift_Script[toBlockNum].elevator_ID;
    }

    /// <summary>
    /// The other end of a staircase is read from its stops. If this door is stop 0 the destination
    /// is the chamber of stop 1; otherwise it is the chamber of stop 0, so the list is expected to
    /// hold at least two stops. Null is returned when that chamber is the source itself, a
    /// branching chamber, the previous chamber or the entry chamber.
    /// </summary>
    private PartitionHandler CheckStaircaseConnection(StaircaseDoor stair_door, PartitionHandler fromChamber, List<PartitionHandler> previousBifurcatorsList)
    {
        PartitionHandler destinationChamber = null;
        List<StaircaseDoor> stopsList_Staircase = stair_door.editable_Elevator.stopsList_Staircase;
        if (stopsList_Staircase[0] == stair_door)
        {
            destinationChamber = stopsList_Staircase[1].parentChamber;
        }
        else
        {
            destinationChamber = stopsList_Staircase[0].parentChamber;
        }
        return (fromChamber == destinationChamber || this.CheckPreviousBifurcators(destinationChamber, previousBifurcatorsList) || this.CheckForParticularRoom(destinationChamber, PathValidatorAI.RoomType.Previous) || this.CheckForParticularRoom(destinationChamber, PathValidatorAI.RoomType.Entry)) ? null : destinationChamber;
    }

    /// <summary>
    /// Turns a cell index in one chamber into the index of the same grid column in another.
    /// Example: a lift in cell 1 of a chamber at xCell 4 sits in column 5; for a chamber at xCell 3
    /// the result is 1 + (4 - 3) = 2, which is again column 5.
    /// </summary>
    private int adjacentChamberBlockNumber(PartitionHandler parentChamber, int myLiftBlockNumber, PartitionHandler toChamber)
    {
        return myLiftBlockNumber + (parentChamber.gridItem_Chamber.xCell - toChamber.gridItem_Chamber.xCell);
    }

    /// <summary>
    /// Compares by equality against the stored entry, security or previous chamber.
    /// </summary>
    private bool CheckForParticularRoom(PartitionHandler pHandler, PathValidatorAI.RoomType room_type)
    {
        bool result = false;
        switch (room_type)
        {
            case PathValidatorAI.RoomType.Entry:
                if (pHandler == this.entryChamber)
                {
                    result = true;
                }
                break;
            case PathValidatorAI.RoomType.Security:
                if (pHandler == this.securityChamber)
                {
                    result = true;
                }
                break;
            case PathValidatorAI.RoomType.Previous:
                if (pHandler == this.previousChamber)
                {
                    result = true;
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// A null or empty list never matches, which lets callers pass no list at all.
    /// </summary>
    private bool CheckPreviousBifurcators(PartitionHandler foundChamber, List<PartitionHandler> previousBifurcators)
    {
        if (previousBifurcators == null)
        {
            return false;
        }
        if (previousBifurcators.Count > 0)
        {
            foreach (PartitionHandler bifurcator in previousBifurcators)
            {
                if (bifurcator == foundChamber)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// For a chamber taller than one floor, lists the neighbours the walk can leave to, or returns
    /// null when the chamber is judged impassable. Each open door whose neighbour at that floor is
    /// the parent counts as an entrance, and SourceDestinationPair adds every side door reachable
    /// from it. Each lift or stair cell counts as an entrance on floor 0 with no side, so either
    /// ground-floor side may be the start.
    /// </summary>
    public PartitionHandler[] ChamberNxNcheck(PartitionHandler chamber, PartitionHandler parent, PartitionHandler[] aboveChambers, PartitionHandler[] belowChambers)
    {
        int numberOfYCells = chamber.numberOfYCells;
        int numberOfXCells = chamber.numberOfXCells;
        int parentDoorCount = 0;
        bool hasStaircase = false;
        bool hasOtherDestination = false;
        this.leftDoor = new bool[numberOfYCells];
        this.rightDoor = new bool[numberOfYCells];
        List<PartitionHandler> destinations = new List<PartitionHandler>();
        for (int i = 0; i < numberOfYCells; i++)
        {
            if (chamber.leftChamber_PartitionHandler[i] == parent && chamber.DoorCheckOnFloor(i, Direction.Left))
            {
                destinations.AddRange(this.SourceDestinationPair(chamber, Direction.Left, i));
                // parentDoorCount counts how many doors connect this chamber to the parent.
                parentDoorCount++;
            }
            if (chamber.rightChamber_PartitionHandler[i] == parent && chamber.DoorCheckOnFloor(i, Direction.Right))
            {
                destinations.AddRange(this.SourceDestinationPair(chamber, Direction.Right, i));
                parentDoorCount++;
            }
        }
        // Every lift or stair cell makes the same call with Direction.None and floor 0, so repeats
        // only produce duplicates, which Distinct removes below.
        for (int j = 0; j < numberOfXCells; j++)
        {
            if (chamber.lift_Script[j] != null || chamber.staircaseDoor_Script[j] != null)
            {
                if (chamber.staircaseDoor_Script[j] != null)
                {
                    hasStaircase = true;
                }
                destinations.AddRange(this.SourceDestinationPair(chamber, Direction.None, 0));
            }
        }
        List<PartitionHandler> distinctDestinations = destinations.Distinct<PartitionHandler>().ToList<PartitionHandler>();
        if (distinctDestinations.Count > 0)
        {
            for (int k = 0; k < distinctDestinations.Count; k++)
            {
                if (distinctDestinations[k] != parent)
                {
                    hasOtherDestination = true;
                    break;
                }
            }
        }
        // The parent stays in the result only when at least two doors lead to it, the chamber has
        // no staircase, and every destination found is the parent. In that case the walk can
        // continue through this chamber into the parent.
        if (parentDoorCount <= 1 || hasStaircase || hasOtherDestination)
        {
            distinctDestinations.Remove(parent);
        }
        // leftDoor and rightDoor hold the flags from the most recent SourceDestinationPair call in
        // this check, or all false when no such call ran.
        // The three-floor chamber is rejected when only one side has a top-floor door, there are
        // no doors on lower floors, and no balcony offers a way down.
        if (this.leftDoor.Length == 3 && this.leftDoor[2] != this.rightDoor[2] && !this.leftDoor[1] && !this.rightDoor[1] && !this.leftDoor[0] && !this.rightDoor[0] && !this.BalconyWithLadderOnSecondFloor(chamber) && !this.BalconyPairWithAccesibility(chamber))
        {
            // Only a chamber of exactly three floors can get here, because leftDoor is always
            // sized by numberOfYCells. IndividualRoomTest then marks the chamber impassable.
            return null;
        }
        return distinctDestinations.ToArray();
    }

    /// <summary>
    /// Called only for three-floor chambers, so indices 1 and 2 are the middle and top floors.
    /// Passes when a side with a top-floor door has a ladder balcony there, and fails when neither
    /// side has a middle-floor balcony. If the left top door is open and only the left side has a
    /// middle balcony, the left pair must pass CheckBalconyPairIn3X3. Every remaining case passes
    /// unless the right top door is open, only the right side has a middle balcony and that right
    /// pair fails.
    /// </summary>
    private bool BalconyPairWithAccesibility(PartitionHandler chamber)
    {
        bool result;
        // A top-floor door flag can only be true when a balcony stands on that side and floor, so
        // the pair checks below get a non-null upper balcony.
        if ((this.leftDoor[2] && chamber.left_BalconyScript[2] != null && chamber.left_BalconyScript[2].isHavingLadder) || (this.rightDoor[2] && chamber.right_BalconyScript[2] != null && chamber.right_BalconyScript[2].isHavingLadder))
        {
            result = true;
        }
        else if (chamber.left_BalconyScript[1] == null && chamber.right_BalconyScript[1] == null)
        {
            result = false;
        }
        else if (this.leftDoor[2] && chamber.left_BalconyScript[1] != null && chamber.right_BalconyScript[1] == null)
        {
            result = this.CheckBalconyPairIn3X3(chamber.left_BalconyScript[2], chamber.left_BalconyScript[1]);
        }
        else
        {
            result = (!this.rightDoor[2] || !(chamber.right_BalconyScript[1] != null) || !(chamber.left_BalconyScript[1] == null) || this.CheckBalconyPairIn3X3(chamber.right_BalconyScript[2], chamber.right_BalconyScript[1]));
        }
        return result;
    }

    /// <summary>
    /// Fails for Big over Big, for Big over Small, and for Small over Small when the upper
    /// balcony has no ladder. Every other pairing passes.
    /// </summary>
    private bool CheckBalconyPairIn3X3(Balcony secondFloorBalcony, Balcony firstFloorbalcony)
    {
        return (secondFloorBalcony.balconyType != BalconyType.Big || firstFloorbalcony.balconyType != BalconyType.Big) && ((secondFloorBalcony.balconyType != BalconyType.Small || secondFloorBalcony.isHavingLadder || firstFloorbalcony.balconyType != BalconyType.Small) && ((secondFloorBalcony.balconyType != BalconyType.Big || firstFloorbalcony.balconyType != BalconyType.Small)));
    }

    /// <summary>
    /// Index 2 is the top floor of a three-floor chamber; a ladder on either side there is enough.
    /// </summary>
    private bool BalconyWithLadderOnSecondFloor(PartitionHandler chamber)
    {
        return (chamber.left_BalconyScript[2] != null && chamber.left_BalconyScript[2].isHavingLadder) || (chamber.right_BalconyScript[2] != null && chamber.right_BalconyScript[2].isHavingLadder);
    }

    /// <summary>
    /// Rebuilds the shared leftDoor and rightDoor flags for this chamber. Returns the distinct
    /// neighbours behind side doors reachable from the entrance at sourceFloorNumber on
    /// sourceDirection.
    /// </summary>
    private List<PartitionHandler> SourceDestinationPair(PartitionHandler chamber, Direction sourceDirection, int sourceFloorNumber)
    {
        int numberOfYCells = chamber.numberOfYCells;
        List<PartitionHandler> destinations = new List<PartitionHandler>();
        this.leftDoor = new bool[numberOfYCells];
        this.rightDoor = new bool[numberOfYCells];
        for (int i = 0; i < numberOfYCells; i++)
        {
            this.leftDoor[i] = false;
            this.rightDoor[i] = false;
        }
        // Above the ground floor a door counts only when a balcony stands on that side and floor;
        // ground-floor doors count directly.
        for (int j = numberOfYCells - 1; j >= 1; j--)
        {
            if (chamber.left_BalconyScript[j] != null)
            {
                this.leftDoor[j] = chamber.DoorCheckOnFloor(j, Direction.Left);
            }
            if (chamber.right_BalconyScript[j] != null)
            {
                this.rightDoor[j] = chamber.DoorCheckOnFloor(j, Direction.Right);
            }
        }
        this.leftDoor[0] = chamber.DoorCheckOnFloor(0, Direction.Left);
        this.rightDoor[0] = chamber.DoorCheckOnFloor(0, Direction.Right);
        // With no entrance side, as for lifts and stairs, each open door is tested from both sides
        // of the source floor and added if either works.
        if (sourceDirection == Direction.None)
        {
            for (int j = numberOfYCells - 1; j >= 0; j--)
            {
                if (this.rightDoor[j])
                {
                    if (this.SourceDestinationCheck(chamber, Direction.Left, sourceFloorNumber, Direction.Right, j, Direction.None))
                    {
                        destinations.Add(chamber.rightChamber_PartitionHandler[j]);
                    }
                    if (this.SourceDestinationCheck(chamber, Direction.Right, sourceFloorNumber, Direction.Right, j, Direction.None))
                    {
                        destinations.Add(chamber.rightChamber_PartitionHandler[j]);
                    }
                }
                if (this.leftDoor[j])
                {
                    if (this.SourceDestinationCheck(chamber, Direction.Right, sourceFloorNumber, Direction.Left, j, Direction.None))
                    {
                        destinations.Add(chamber.leftChamber_PartitionHandler[j]);
                    }
                    if (this.SourceDestinationCheck(chamber, Direction.Left, sourceFloorNumber, Direction.Left, j, Direction.None))
                    {
                        destinations.Add(chamber.leftChamber_PartitionHandler[j]);
                    }
                }
            }
        }
        else if (sourceDirection == Direction.Left)
        {
            // Entered from the left: any right door may be an exit, including the one on the
            // entrance floor, but the left door on the entrance floor is the way in and is
            // skipped.
            for (int k = numberOfYCells - 1; k >= 0; k--)
            {
                if (this.rightDoor[k] && this.SourceDestinationCheck(chamber, Direction.Left, sourceFloorNumber, Direction.Right, k, Direction.None))
                {
                    destinations.Add(chamber.rightChamber_PartitionHandler[k]);
                }
                if (this.leftDoor[k] && k != sourceFloorNumber && this.SourceDestinationCheck(chamber, Direction.Left, sourceFloorNumber, Direction.Left, k, Direction.None))
                {
                    destinations.Add(chamber.leftChamber_PartitionHandler[k]);
                }
            }
        }
        else
        {
            // Mirror of the left case: the right door on the entrance floor is skipped, and every
            // left door is tested.
            for (int k = numberOfYCells - 1; k >= 0; k--)
            {
                if (this.leftDoor[k] && this.SourceDestinationCheck(chamber, Direction.Right, sourceFloorNumber, Direction.Left, k, Direction.None))
                {
                    destinations.Add(chamber.leftChamber_PartitionHandler[k]);
                }
                if (this.rightDoor[k] && k != sourceFloorNumber && this.SourceDestinationCheck(chamber, Direction.Right, sourceFloorNumber, Direction.Right, k, Direction.None))
                {
                    destinations.Add(chamber.rightChamber_PartitionHandler[k]);
                }
            }
        }
        return destinations.Distinct<PartitionHandler>().ToList<PartitionHandler>();
    }

    /// <summary>
    /// Decides whether one can move inside the chamber between a door at sourceDir and
    /// sourceFloorNum and one at destinationDir and destinationFloorNum, with floors counted from 0
    /// at the ground. It always works downward from the higher endpoint, so the same rules decide
    /// moves both up and down.
    /// </summary>
    private bool SourceDestinationCheck(PartitionHandler chamber, Direction sourceDir, int sourceFloorNum, Direction destinationDir, int destinationFloorNum, Direction previousDir = Direction.None)
    {
        if (sourceFloorNum == destinationFloorNum)
        {
            return true;
        }
        int upperFloor;
        int lowerFloor;
        Direction upperDir;
        if (sourceFloorNum > destinationFloorNum)
        {
            upperFloor = sourceFloorNum;
            lowerFloor = destinationFloorNum;
            upperDir = sourceDir;
        }
        else
        {
            upperFloor = destinationFloorNum;
            lowerFloor = sourceFloorNum;
            upperDir = destinationDir;
        }
        if (upperDir == Direction.Left)
        {
            // A ladder balcony on the upper side drops BalconyWithLadderTest floors on the same
            // side; the landing either is the lower floor or the search goes on from there.
            // Example: at floor 2 on the left, a ladder with numberOfExtraLadders 1 drops 2, so
            // floor 0 is reached at once.
            int ladderDrop = this.BalconyWithLadderTest(upperFloor, Direction.Left, chamber);
            if (ladderDrop > 0)
            {
                return upperFloor - ladderDrop == lowerFloor || this.SourceDestinationCheck(chamber, Direction.Left, upperFloor - ladderDrop, destinationDir, lowerFloor, Direction.Left);
            }
            // Without a ladder, floor 1 always reaches the ground floor.
            if (upperFloor - 1 == 0)
            {
                return true;
            }
            // Otherwise the search crosses to an opposite-side balcony one floor down and takes
            // its ladder, if any. Example: from floor 2 left to a right balcony on floor 1 with no
            // ladder, the landing is floor 1; the recursive call finds 1 - 1 == 0 and returns true
            // for a ground-floor target.
            if (this.IndividualBalconyFloorTest(Direction.Right, upperFloor - 1, chamber))
            {
                int oppositeLadderDrop = this.BalconyWithLadderTest(upperFloor - 1, Direction.Right, chamber);
                return upperFloor - 1 - oppositeLadderDrop == lowerFloor || this.SourceDestinationCheck(chamber, Direction.Right, upperFloor - 1 - oppositeLadderDrop, destinationDir, lowerFloor, Direction.Left);
            }
            // Failing that, it crosses to the opposite balcony on the same floor and uses its
            // ladder. previousDir holds the side the last step came from, and no recursion happens
            // when that is the opposite side, so the search does not cross straight back on one
            // floor.
            if (this.IndividualBalconyFloorTest(Direction.Right, upperFloor, chamber))
            {
                int oppositeLadderDrop = this.BalconyWithLadderTest(upperFloor, Direction.Right, chamber);
                return upperFloor - oppositeLadderDrop == lowerFloor || (previousDir != Direction.Right && this.SourceDestinationCheck(chamber, Direction.Right, upperFloor - oppositeLadderDrop, destinationDir, lowerFloor, Direction.Left));
            }
            return false;
        }
        else
        {
            // Same rules as the left branch, with the sides swapped.
            int ladderDrop = this.BalconyWithLadderTest(upperFloor, Direction.Right, chamber);
            if (ladderDrop > 0)
            {
                return upperFloor - ladderDrop == lowerFloor || this.SourceDestinationCheck(chamber, Direction.Right, upperFloor - ladderDrop, destinationDir, lowerFloor, Direction.Right);
            }
            if (upperFloor - 1 == 0)
            {
                return true;
            }
            if (this.IndividualBalconyFloorTest(Direction.Left, upperFloor - 1, chamber))
            {
                int oppositeLadderDrop = this.BalconyWithLadderTest(upperFloor - 1, Direction.Left, chamber);
                return upperFloor - 1 - oppositeLadderDrop == lowerFloor || this.SourceDestinationCheck(chamber, Direction.Left, upperFloor - 1 - oppositeLadderDrop, destinationDir, lowerFloor, Direction.Right);
            }
            if (this.IndividualBalconyFloorTest(Direction.Left, upperFloor, chamber))
            {
                int oppositeLadderDrop = this.BalconyWithLadderTest(upperFloor, Direction.Left, chamber);
                return upperFloor - oppositeLadderDrop == lowerFloor || (previousDir != Direction.Left && this.SourceDestinationCheck(chamber, Direction.Left, upperFloor - oppositeLadderDrop, destinationDir, lowerFloor, Direction.Right));
            }
            return false;
        }
    }

    /// <summary>
    /// Any direction other than Left is treated as Right.
    /// </summary>
    private bool IndividualBalconyFloorTest(Direction dir, int floorNum, PartitionHandler partitionHandler)
    {
        if (dir == Direction.Left)
        {
            if (partitionHandler.left_BalconyScript[floorNum] != null)
            {
                return true;
            }
        }
        else if (partitionHandler.right_BalconyScript[floorNum] != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns how many floors the ladder on that balcony descends: numberOfExtraLadders + 1, so a
    /// ladder with no extras drops one floor. 0 means there is no balcony or no ladder.
    /// </summary>
    private int BalconyWithLadderTest(int floorNumber, Direction direction, PartitionHandler pHandler)
    {
        if (direction == Direction.Left)
        {
            if (pHandler.left_BalconyScript[floorNumber] == null)
            {
                return 0;
            }
            if (pHandler.left_BalconyScript[floorNumber].isHavingLadder)
            {
                return pHandler.left_BalconyScript[floorNumber].numberOfExtraLadders + 1;
            }
            return 0;
        }
        else
        {
            if (pHandler.right_BalconyScript[floorNumber] == null)
            {
                return 0;
            }
            if (pHandler.right_BalconyScript[floorNumber].isHavingLadder)
            {
                return pHandler.right_BalconyScript[floorNumber].numberOfExtraLadders + 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Every chamber of the grid in Items order, filled by the last check.
    /// </summary>
    private List<PartitionHandler> chambersFromGridSystem;

    /// <summary>
    /// Chambers reached by the walk from the entry chamber.
    /// </summary>
    private List<PartitionHandler> connectedList;

    /// <summary>
    /// Chambers of the last check that the walk did not reach, kept so ClearHighlightedRooms can
    /// reset them.
    /// </summary>
    private List<PartitionHandler> disconnected;

    /// <summary>
    /// Branch points of the walk started by StartAI; no exit may lead into a chamber listed here.
    /// </summary>
    private List<PartitionHandler> bifurcationChamberList;

    private GridSystem missionBaseGridSystem;

    private RoomLayoutHandler roomLayoutHandler;

    private ElevatorStaircaseController elevatorAndStairController;

    private PartitionHandler entryChamber;

    private PartitionHandler securityChamber;

    /// <summary>
    /// The chamber the current visit came from, set at the start of each IndividualRoomTest call.
    /// The door, lift and stair checks refuse it as a target.
    /// </summary>
    private PartitionHandler previousChamber;

    /// <summary>
    /// Whether the walk reached the security chamber.
    /// </summary>
    private bool validConnection;

    /// <summary>
    /// Per-floor door flags for the left side of the chamber being examined. They are rebuilt by
    /// each SourceDestinationPair call and read by the three-floor checks in ChamberNxNcheck and
    /// BalconyPairWithAccesibility.
    /// </summary>
    private bool[] leftDoor = null;

    private bool[] rightDoor = null;

    /// <summary>
    /// Opaque red, used to pulse unreached chambers.
    /// </summary>
    private Color _lormerenRedColor = new Color(1f, 0f, 0f, 1f);

    /// <summary>
    /// Fully transparent, used to reset the highlight.
    /// </summary>
    private Color clearColor = Color.clear;

    /// <summary>
    /// Selects which stored chamber CheckForParticularRoom compares against; it has no case for
    /// Bifurcation, so that value always yields false.
    /// </summary>
    public enum RoomType
    {
        Entry,
        Security,
        Previous,
        Bifurcation
    }
}
