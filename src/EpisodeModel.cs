/*
 * An episode is an SKBaseModal holding its levels in order. Writing stores the base fields through
 * SKBaseModal.GetBaseJson and then each level through LevelModel's implicit JSON operator. Reading
 * fills the base fields and then casts each array element back with LevelModel's explicit
 * operator.
 */
using WyrmTale;
using System.Collections.Generic;

[System.Serializable] 
public class EpisodeModel : SKBaseModal {
	public List<LevelModel> AllLevels;

	public EpisodeModel() {
		AllLevels = new List<LevelModel>();
	}

	#region Overloaded Methods
	public static implicit operator JSON(EpisodeModel Rhs) {
		JSON jsonData = SKBaseModal.GetBaseJson(Rhs);
		jsonData["AllLevels"] = new JSON[Rhs.AllLevels.Count];
		for (int i = 0; i < Rhs.AllLevels.Count; ++i) {
			(jsonData["AllLevels"] as JSON[])[i] = Rhs.AllLevels[i];
		}
		return jsonData;
	}

	public static explicit operator EpisodeModel(JSON Rhs) {
		EpisodeModel result = new EpisodeModel();
		SKBaseModal.GetBaseModel<EpisodeModel>(Rhs, ref result);
		for (int i = 0; i < Rhs.ToArray<JSON>("AllLevels").Length; ++i) {
			// Only the fields that LevelModel writes to JSON come back; objectives, star rewards
			// and position keep their defaults.
			LevelModel interval = (LevelModel)Rhs.ToArray<JSON>("AllLevels")[i];
			result.AllLevels.Add(interval);
		}
		
		return result;
	}
	#endregion
}
