/*
 * Walls reuse FloorModel's JSON helpers unchanged and add no fields of their own, so a wall
 * serializes exactly like a floor.
 */
using WyrmTale;

#pragma warning disable 0660, 0661

public class WallsModel : FloorModel
{
    public WallsModel()
    {
    }

    public static implicit operator JSON(WallsModel Rhs)
    {
        JSON _MyJson = FloorModel.GetBaseJson1(Rhs);
        return _MyJson;
    }

    public static explicit operator WallsModel(JSON Rhs)
    {
        WallsModel _TempModel = new WallsModel();
        FloorModel.GetBaseModel1<WallsModel>(Rhs, ref _TempModel);

        return _TempModel;
    }
}
