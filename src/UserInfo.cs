/// <summary>
/// User Data :- Contains User specific data like profile name, settings, etc
/// </summary>
using UnityEngine;
using System;

/// <summary>
/// User info.
/// </summary>
public class UserInfo
{
	/// <summary>
	/// Each field is saved under a JSON key of the same name in both conversion operators below. A
	/// new field has to be added to both, or it is lost between saves.
	/// </summary>
	public string skUDID;
	public string skUDIDBackUP;
	public string idfa;
	public string thirdPartyUDId; //depends on device. need not be synced with server
	public string profileName;
	public string gameVersion;
	public string gameInfoVersion;
	public string gameLaunchTimeStamp;

	public string currentLanguage;

	public int sessionNumber;
	public int sessionSaveNumber;
	public int userGameLevel;

	public string udid;
	public int pvpBotBattleCount;
	public bool musicOn;
	public bool soundOn;
	public bool isOfflineModeInPreviousLaunch;
	public bool freeIntelCollected; // free intel time
    public bool trajectroyReversed = true;

	// Video
	public long videoWatchedtime;
	public int videoWatchedCount;

	public UserInfo ()
	{
		thirdPartyUDId = string.Empty;
		skUDID = string.Empty;
		skUDIDBackUP = string.Empty;
		profileName = string.Empty;
		gameVersion = string.Empty;
		gameInfoVersion = string.Empty;
		gameLaunchTimeStamp = string.Empty;
		// udid is read from the device on every construction and is never saved or loaded, so it
		// always reflects the current device.
		udid = SystemInfo.deviceUniqueIdentifier;
		sessionNumber = 0;
		sessionSaveNumber = 0;
		// The level starts at 1, not 0.
		userGameLevel = 1;
		pvpBotBattleCount = 0;
		musicOn = true;
		soundOn = true;
		freeIntelCollected = false;
		trajectroyReversed = true;
		isOfflineModeInPreviousLaunch = false;
		currentLanguage = GameConstants.ENGLISH;
	}

	private void SetDeafults ()
	{
		idfa = string.Empty;
	}


	#region Sfs JSONData Conversion
	/// <summary>
	/// Performs an implicit conversion from <see cref="UserInfo"/> to <see cref="WyrmTale.JSON"/>.
	/// </summary>
	/// <param name="Rhs">The right hand side of the operator.</param>
	/// <returns>The result of the conversion.</returns>
	public static implicit operator WyrmTale.JSON (UserInfo Rhs)
	{
		WyrmTale.JSON model = new WyrmTale.JSON ();
		model ["thirdPartyUDId"] = Rhs.thirdPartyUDId;
		model ["skUDID"] = Rhs.skUDID;
		model ["skUDIDBackUP"] = Rhs.skUDIDBackUP;
		model ["idfa"] = Rhs.idfa;
		model ["profileName"] = Rhs.profileName;
		model ["gameVersion"] = Rhs.gameVersion;
		model ["gameInfoVersion"] = Rhs.gameInfoVersion;
		model ["gameLaunchTimeStamp"] = Rhs.gameLaunchTimeStamp;
		model ["sessionNumber"] = Rhs.sessionNumber;
		model ["sessionSaveNumber"] = Rhs.sessionSaveNumber;
		model ["userGameLevel"] = Rhs.userGameLevel;
		model ["pvpBotBattleCount"] = Rhs.pvpBotBattleCount;
		model ["musicOn"] = Rhs.musicOn;
		model ["soundOn"] = Rhs.soundOn;
		model ["freeIntelCollected"] = Rhs.freeIntelCollected; 
		model ["trajectroyReversed"] = Rhs.trajectroyReversed; 
		model ["isOfflineModeInPreviousLaunch"] = Rhs.isOfflineModeInPreviousLaunch;
		model ["currentLanguage"] = Rhs.currentLanguage;

		model["videoWatchedtime"] = Rhs.videoWatchedtime;
		model["videoWatchedCount"] = Rhs.videoWatchedCount;

		return model;
	}
	/// <summary>
	/// Performs an explicit conversion from <see cref="WyrmTale.JSON"/> to <see cref="UserInfo"/>.
	/// </summary>
	/// <param name="Rhs">The right hand side of the operator.</param>
	/// <returns>The result of the conversion.</returns>
	public static explicit operator UserInfo (WyrmTale.JSON Rhs)
	{
		// The constructor runs first. Every saved field is then overwritten from the JSON, so only
		// udid keeps its constructor value.
		UserInfo model = new UserInfo ();
		model.SetDeafults ();
		model.thirdPartyUDId = Rhs.ToString ("thirdPartyUDId");
		model.skUDID = Rhs.ToString ("skUDID");
		model.skUDIDBackUP = Rhs.ToString ("skUDIDBackUP");
		model.idfa = Rhs.ToString ("idfa");
		model.profileName = Rhs.ToString ("profileName");
		model.gameVersion = Rhs.ToString ("gameVersion");
		model.gameInfoVersion = Rhs.ToString ("gameInfoVersion");
		model.gameLaunchTimeStamp = Rhs.ToString ("gameLaunchTimeStamp");
		model.sessionNumber = Rhs.ToInt ("sessionNumber");
		model.sessionSaveNumber = Rhs.ToInt ("sessionSaveNumber");
		model.userGameLevel = Rhs.ToInt ("userGameLevel"); 
		model.pvpBotBattleCount = Rhs.ToInt ("pvpBotBattleCount");
		model.musicOn = Rhs.ToBoolean ("musicOn");
        model.trajectroyReversed = Rhs.ToBoolean ("trajectroyReversed");
		model.soundOn = Rhs.ToBoolean ("soundOn");
		model.freeIntelCollected = Rhs.ToBoolean ("freeIntelCollected");
		model.isOfflineModeInPreviousLaunch = Rhs.ToBoolean ("isOfflineModeInPreviousLaunch");
		model.currentLanguage = Rhs.ToString ("currentLanguage");

		model.videoWatchedCount = Rhs.ToInt("videoWatchedCount");
		model.videoWatchedtime = Rhs.ToInt("videoWatchedtime");

		return model;
	}
	#endregion JSONData Conversion

	#region File Operation
	/// <summary>
	/// File Name :- UserInfo.json 
	/// Loads the user information from the file if it exists, otherwise returns new default data.
	/// </summary>
	/// <returns>The user data from file.</returns>
	public static UserInfo LoadFromFile ()
	{
		UserInfo model = null;
		string filePath = Utility.DataPathWithDirectory ("LocalDB");
		filePath = filePath + "/UserInfo.json";

		if (System.IO.File.Exists (filePath)) {
			String dataToStore = System.IO.File.ReadAllText (filePath);

			// Content shorter than 6 characters counts as no saved data, and defaults are
			// returned.
			if (dataToStore.Length >= 6) {
				// Plain JSON from SaveToFile always contains the "skUDID" key. If the key is
				// absent the content is taken as encrypted, and it is decrypted only when file
				// encryption is enabled.
				if (!dataToStore.Contains ("skUDID") && GameConstants.FILE_ENCRYPTION_ENABLED) {
					dataToStore = AESCryptography.Decrypt (dataToStore);
				}

				WyrmTale.JSON jsonData = new WyrmTale.JSON ();
				jsonData.serialized = dataToStore;

				model = (UserInfo)jsonData;
			}
		}

		// Reached when the file is missing or too short.
		if (model == null) {
			model = new UserInfo ();
		}
		return model;
	}

	/// <summary>
	/// File Name :- UserInfo.json 
	/// Saves user specific data to the userInfo file as a string.
	/// </summary>
	/// <param name="model">User data.</param>
	public static void SaveToFile (UserInfo model)
	{
		string filePath = Utility.DataPathWithDirectory ("LocalDB");
		filePath = filePath + "/UserInfo.json";

		WyrmTale.JSON jsonData = (WyrmTale.JSON)model;

		String dataToStore = jsonData.serialized;

		// This writes plain JSON, which LoadFromFile still reads because of the "skUDID" check.
		// WriteAllText replaces the whole file.
		System.IO.File.WriteAllText (filePath, dataToStore); 
	}
	#endregion File Operation
}
