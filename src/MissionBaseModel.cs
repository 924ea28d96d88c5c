/*
 * A player's mission base: rooms, elevators and enemies plus a destruction level, kept as JSON on
 * disk or in bundled resources. The JSON operators write levelOfDestruction and the three lists;
 * isActiveBase and enemyPVPReward are not written. Rooms and elevators go through their own
 * operators, and enemies go through EnemyModel's static helpers. Loaders are grouped by location:
 * ServerDB for the active or inactive base (optionally encrypted), LocalDB/PvpUsers, Replay, and
 * read-only bot and tutorial resources. The disk loaders return an empty base when the file does
 * not exist.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WyrmTale;

public class MissionBaseModel
{
    public bool isActiveBase;
    public List<RoomModel> roomsList;
    public List<ElevatorModel> elevators;
    public List<EnemyModel> enemies;
    public int levelOfDestruction;
    public EnemyPVPInfo enemyPVPReward;
    public MissionBaseModel()
    {
        // New bases start active with no destruction and empty lists.
        isActiveBase = true;
        roomsList = new List<RoomModel>();
        elevators = new List<ElevatorModel>();
        enemies = new List<EnemyModel>();
        levelOfDestruction = 0;
    }
    #region Overloaded Methods
    public static implicit operator JSON(MissionBaseModel Rhs)
    {
        JSON jsonData = new JSON();
        jsonData["levelOfDestruction"] = Rhs.levelOfDestruction;
        jsonData["roomsList"] = new JSON[Rhs.roomsList.Count];
        for (int i = 0; i < Rhs.roomsList.Count; ++i)
        {
            (jsonData["roomsList"] as JSON[])[i] = Rhs.roomsList[i];
        }
        jsonData["elevators"] = new JSON[Rhs.elevators.Count];
        for (int i = 0; i < Rhs.elevators.Count; ++i)
        {
            (jsonData["elevators"] as JSON[])[i] = Rhs.elevators[i];
        }
        // EnemyModel has no JSON operator, so enemies are written with GetBaseJson1.
        jsonData["enemies"] = new JSON[Rhs.enemies.Count];
        for (int i = 0; i < Rhs.enemies.Count; ++i)
        {
            (jsonData["enemies"] as JSON[])[i] = EnemyModel.GetBaseJson1(Rhs.enemies[i]);
        }
        return jsonData;
    }

    public static explicit operator MissionBaseModel(JSON Rhs)
    {
        MissionBaseModel result = new MissionBaseModel();
        result.levelOfDestruction = Rhs.ToInt("levelOfDestruction");
        for (int i = 0; i < Rhs.ToArray<JSON>("roomsList").Length; ++i)
        {
            RoomModel interval = (RoomModel)Rhs.ToArray<JSON>("roomsList")[i];
            result.roomsList.Add(interval);
        }
        for (int i = 0; i < Rhs.ToArray<JSON>("elevators").Length; ++i)
        {
            ElevatorModel interval = (ElevatorModel)Rhs.ToArray<JSON>("elevators")[i];
            result.elevators.Add(interval);
        }
        for (int i = 0; i < Rhs.ToArray<JSON>("enemies").Length; ++i)
        {
            // A fresh EnemyModel must exist before GetBaseModel1 fills it by ref.
            EnemyModel interval = new EnemyModel();
            EnemyModel.GetBaseModel1<EnemyModel>(Rhs.ToArray<JSON>("enemies")[i], ref interval);
            result.enemies.Add(interval);
        }
        return result;
    }
    /// <summary>
    /// Reads the Resources text asset DataFiles/BotUsers/{botpath}/BaseSession1. No decryption step
    /// runs here, so the asset must hold plain JSON.
    /// </summary>
    public static MissionBaseModel LoadFromBotFile(string botpath)
    {
        MissionBaseModel model = null;

        TextAsset Source = Resources.Load<TextAsset>("DataFiles/BotUsers/" + botpath + "/BaseSession1");
        string serializedText = Source.ToString();
        JSON jsonData = new JSON();
        jsonData.serialized = serializedText;
        model = (MissionBaseModel)jsonData;


        if (model == null)
        {
            model = new MissionBaseModel();
        }
        return model;
    }
    /// <summary>
    /// Same read as LoadFromBotFile, but under the PvPSession_Tutorial folder and keyed by bot
    /// name.
    /// </summary>
    public static MissionBaseModel LoadFromPvPTutorialFile(string bot)
    {
        MissionBaseModel model = null;
        
        TextAsset Source = Resources.Load<TextAsset>("DataFiles/BotUsers/PvPSession_Tutorial/"+bot+ "/BaseSession1");
        string serializedText = Source.ToString();
        JSON jsonData = new JSON();
        jsonData.serialized = serializedText;
        model = (MissionBaseModel)jsonData;


        if (model == null)
        {
            model = new MissionBaseModel();
        }
        return model;
    }

    /// <summary>
    /// Reads the base written by SavePvpSessionToFile. Both sides use plain JSON with no
    /// decryption.
    /// </summary>
    public static MissionBaseModel LoadFromPvPFile()
    {
        MissionBaseModel model = null;
        string path = Utility.DataPathWithDirectory("LocalDB/PvpUsers") + "/BaseSession1.json";

        if (File.Exists(path))
        {
            string serializedText = File.ReadAllText(path);
            JSON jsonData = new JSON();
            jsonData.serialized = serializedText;
            model = (MissionBaseModel)jsonData;
        }
        if (model == null)
        {
            model = new MissionBaseModel();
        }
        return model;
    }

    #endregion
    /// <summary>
    /// activeBase picks BaseSession1 or InactiveBase1 under ServerDB. SaveToFile makes the same
    /// choice, so a save and a later load must pass the same flag.
    /// </summary>
    public static MissionBaseModel LoadFromFile(bool activeBase = true)
    {
        string fileName = "BaseSession1";
        if (activeBase == false)
        {
            fileName = "InactiveBase1";
        }
        MissionBaseModel model = null;

        string path = Utility.DataPathWithDirectory("ServerDB") + "/" + fileName + ".json";
        if (File.Exists(path))
        {
            string serializedText = File.ReadAllText(path);
            // A file of six characters or fewer is treated as empty: it is deleted, replaced with
            // the default copy from Resources DataFiles/DefaultFiles/Temp, and read again. For
            // example, a file holding "{}" (2 characters) is replaced.
            if (serializedText.Length <= 6)
            {
                File.Delete(path);
                TextAsset Source = Resources.Load<TextAsset>("DataFiles/DefaultFiles/Temp/" + fileName);
                File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/" + fileName + ".json", Source.text);
                serializedText = File.ReadAllText(path);
            }
            // The writer always emits the key roomsList, so plain JSON contains it. Text without
            // it is decrypted only while encryption is enabled; otherwise it is parsed as is.
            if (!serializedText.Contains("roomsList") && GameConstants.FILE_ENCRYPTION_ENABLED)
            {
                serializedText = AESCryptography.Decrypt(serializedText);
            }
            JSON jsonData = new JSON();
            jsonData.serialized = serializedText;
            model = (MissionBaseModel)jsonData;
        }
        if (model == null)
        {
            model = new MissionBaseModel();
        }
        return model;
    }
    /// <summary>
    /// Uses the same active/inactive file choice as LoadFromFile.
    /// </summary>
    public static void SaveToFile(MissionBaseModel model, bool activeBase = true)
    {
        string fileName = "BaseSession1";
        if (activeBase == false)
        {
            fileName = "InactiveBase1";
        }
        string path = Utility.DataPathWithDirectory("ServerDB") + "/" + fileName + ".json";
        JSON jsonData = model;
        string serializedText = jsonData.serialized;
        // The text is encrypted on every call, but the encrypted form is written only when
        // FILE_ENCRYPTION_ENABLED is set; otherwise the plain JSON goes to disk.
        string encryptedText = AESCryptography.Encrypt(serializedText);


        if (GameConstants.FILE_ENCRYPTION_ENABLED)
        {
            File.WriteAllText(path, encryptedText);
        }
        else
        {
            File.WriteAllText(path, serializedText);
        }
    }
    public static void SavePvpSessionToFile(MissionBaseModel model)
    {
        // ClearBaseObjects on the session handler runs before the model is serialized and written.
        GameManager.Instance.gameSessionHandler.ClearBaseObjects();
        string path = Utility.DataPathWithDirectory("LocalDB/PvpUsers") + "/" + "BaseSession1" + ".json";

        JSON jsonData = model;
        string serializedText = jsonData.serialized;

        // Written as plain JSON, which matches LoadFromPvPFile having no decryption step.
        File.WriteAllText(path, serializedText);
    }
    public static void SavePvpSessionToReplayPath(MissionBaseModel model)
    {
        // Writes plain JSON to Replay/BaseSession1.json, which LoadFromReplayFile reads back.
        string path = Utility.DataPathWithDirectory("Replay") + "/" + "BaseSession1" + ".json";
        JSON jsonData = model;
        string serializedText = jsonData.serialized;

        File.WriteAllText(path, serializedText);
    }
    public static MissionBaseModel LoadFromReplayFile()
    {
        MissionBaseModel model = null;
        string path = Utility.DataPathWithDirectory("Replay") + "/" + "BaseSession1" + ".json";

        if (File.Exists(path))
        {

            string serializedText = File.ReadAllText(path);
            // Same roomsList check as LoadFromFile. Files from SavePvpSessionToReplayPath are
            // plain and skip decryption.
            if (!serializedText.Contains("roomsList") && GameConstants.FILE_ENCRYPTION_ENABLED)
            {
                serializedText = AESCryptography.Decrypt(serializedText);
            }
            JSON jsonData = new JSON();
            jsonData.serialized = serializedText;
            model = (MissionBaseModel)jsonData;
        }
        if (model == null)
        {
            model = new MissionBaseModel();
        }
        return model;
    }
}
