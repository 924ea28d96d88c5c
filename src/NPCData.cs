/*
 * Defines serializable objective and tutorial data that is read and written with Unity's
 * JsonUtility. TutorialData prefers a writable copy in the Tutorial data folder and falls back to
 * the bundled resource of the same name. Saved progress therefore overrides the defaults until
 * DeleteTutorialData removes the copy.
 */
using UnityEngine;
using System;

[Serializable]
public class Objective {
    public string name;
    public string description;
    public string brief;
    public int totalCount;
    public int completedCount;
    public ObjectiveType objectiveType;
}

[Serializable]
public class TutorialData {
	public TutorialStep[] tutorialSteps;

	public static TutorialData LoadData(string fileName) {
		string path = Utility.DataPathWithDirectory("Tutorial") + "/" + fileName + ".json";
		string json = System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
		if (json == null) {
			TextAsset asset = (TextAsset)Resources.Load("DataFiles/Tutorial/" + fileName, typeof(TextAsset));
			json = asset.text;
		}
		TutorialData tutData = JsonUtility.FromJson<TutorialData>(json);
		return tutData;
	}
	/// <summary>
	/// Saves and uploads the game session before writing the tutorial file. The JSON is compact
	/// because prettyPrint is false.
	/// </summary>
	public static void SaveData (TutorialData data, string fileName) {
		bool prettyPrint = false;
		GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false, false);
		string json = JsonUtility.ToJson(data, prettyPrint);
		System.IO.File.WriteAllText(Utility.DataPathWithDirectory("Tutorial") + "/"+fileName+".json", json);
	}
	/// <summary>
	/// Copies the bundled default only when no writable copy exists, so a file that already holds
	/// progress is kept.
	/// </summary>
	public static void MoveDataToDocumentsPath(string fileName) {
		if (!System.IO.File.Exists (Utility.DataPathWithDirectory("Tutorial") + "/" +  fileName + ".json")) {
			TextAsset asset = Resources.Load<TextAsset>("DataFiles/Tutorial/" + fileName);
			System.IO.File.WriteAllText(Utility.DataPathWithDirectory("Tutorial") + "/" + fileName + ".json", asset.text);
		}
	}
	/// <summary>
	/// Deleting the writable copy makes the next LoadData fall back to the bundled resource.
	/// </summary>
	public static void DeleteTutorialData(string fileName) {
		if (System.IO.File.Exists(Utility.DataPathWithDirectory("Tutorial") + "/" + fileName + ".json")) {
			System.IO.File.Delete (Utility.DataPathWithDirectory ("Tutorial") + "/" + fileName + ".json");
		}
	}
}

[Serializable]
public class TutorialStep
{
	public int id;
	public bool completed;
	public string location = string.Empty;
	public int level = -1;
	public ViewType panelType;
	public string description = string.Empty;
	public string title = string.Empty;
	public float xPos;
	public float yPos;
	public string nextImmediateTutorial;
}
