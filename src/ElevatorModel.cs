/*
 * Holds an elevator's stops, its ID and its element type, and converts them to and from a WyrmTale
 * JSON object. Writing turns each stop into JSON through StopModel.GetBaseJson1, and reading
 * rebuilds each stop with StopModel.GetBaseModel1, so the two helpers must agree on the stop keys.
 * Stops keep their stored order on a round trip.
 */
using WyrmTale;
using System.Collections.Generic;

public class ElevatorModel {
    public List<StopModel> stops;
    public int elevatorID;
    public ElementType elementType;
    public ElevatorModel() {
        stops = new List<StopModel>();
        // The defaults -1 and None stay in place until a caller or the JSON reader sets real
        // values.
        elevatorID = -1;
        elementType = ElementType.None;
    }
    #region Overloaded Methods
    public static implicit operator JSON(ElevatorModel Rhs) {
        JSON jsonData = new JSON();
        jsonData["stops"] = new JSON[Rhs.stops.Count];
        for (int i = 0; i < Rhs.stops.Count; ++i) {
            (jsonData["stops"] as JSON[])[i] = StopModel.GetBaseJson1(Rhs.stops[i]);
        }
        jsonData["elevatorID"] = Rhs.elevatorID;
        // The enum goes in as an enum value, and the reader below takes it back as text and parses
        // it by name.
        jsonData["elementType"] = Rhs.elementType;
        return jsonData;
    }
    public static explicit operator ElevatorModel(JSON Rhs) {
        ElevatorModel result = new ElevatorModel();
        for (int i = 0; i < Rhs.ToArray<JSON>("stops").Length; ++i) {
            StopModel interval = new StopModel();
            // The stop must exist before GetBaseModel1 fills it by ref.
            StopModel.GetBaseModel1<StopModel>(Rhs.ToArray<JSON>("stops")[i], ref interval);
            result.stops.Add(interval);
        }
        result.elevatorID = Rhs.ToInt("elevatorID");
        // A type name that ElementType does not define makes Enum.Parse throw, which fails the
        // whole elevator read.
        result.elementType = (ElementType)System.Enum.Parse(typeof(ElementType), Rhs.ToString("elementType"));
        return result;
    }
    #endregion
}
