/// <summary>
/// Position of a room in the base; stored as an int in FloorModel's JSON.
/// </summary>
public enum RoomPositions
{
}
