/*
 * A floor model that adds a ladder flag. Both conversion operators reuse FloorModel's shared JSON
 * helpers, then write or read the extra ladderAvailable key.
 */
using WyrmTale;

public class BalconyModel : FloorModel
{
    public bool ladderAvailable;

    public BalconyModel()
    {
        ladderAvailable = false;
    }

    public static implicit operator WyrmTale.JSON(BalconyModel Rhs)
    {
        WyrmTale.JSON t_json = FloorModel.GetBaseJson1(Rhs);

        t_json["ladderAvailable"] = Rhs.ladderAvailable;

        return t_json;
    }

    /// <summary>
    /// Builds a fresh model, fills the shared floor fields through GetBaseModel1, then reads the
    /// flag.
    /// </summary>
    public static explicit operator BalconyModel(WyrmTale.JSON Rhs)
    {
        BalconyModel l_balconyModel = new BalconyModel();
        FloorModel.GetBaseModel1<BalconyModel>(Rhs, ref l_balconyModel);

        l_balconyModel.ladderAvailable = Rhs.ToBoolean("ladderAvailable");

        return l_balconyModel;
    }


}
