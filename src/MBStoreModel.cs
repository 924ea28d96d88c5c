/*
 * Catalog of rooms, props and characters, kept as three lists of MBItemModel that are converted to
 * JSON element by element. LoadFromFile reads the bundled Resources text asset
 * DataFiles/MBStoreItems and returns an empty store when that text is empty. Save writes the JSON
 * to MBStoreItems.json under the LocalDB data directory. Loading and saving use different
 * locations, so LoadFromFile does not read what Save wrote.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WyrmTale;

public class MBStoreModel {
    public List<MBItemModel> roomsList;
    public List<MBItemModel> propsList;
    public List<MBItemModel> charachters;
    public MBStoreModel() {
        roomsList = new List<MBItemModel>();
        propsList = new List<MBItemModel>();
        charachters = new List<MBItemModel>();
    }
    #region Overloaded Methods
    public static implicit operator JSON(MBStoreModel Rhs) {
        JSON jsonData = new JSON();
        jsonData["roomsList"] = new JSON[Rhs.roomsList.Count];
        for(int i = 0;i < Rhs.roomsList.Count;++i) {
            (jsonData["roomsList"] as JSON[])[i] = Rhs.roomsList[i];
        }
        jsonData["propsList"] = new JSON[Rhs.propsList.Count];
        for (int i = 0; i < Rhs.propsList.Count; ++i) {
            (jsonData["propsList"] as JSON[])[i] = Rhs.propsList[i];
        }
        // The characters list is stored under the key "chracters", and the reader uses that same
        // spelling.
        jsonData["chracters"] = new JSON[Rhs.charachters.Count];
        for (int i = 0; i < Rhs.charachters.Count; ++i) {
            (jsonData["chracters"] as JSON[])[i] = Rhs.charachters[i];
        }
        return jsonData;
    }

    public static explicit operator MBStoreModel(JSON Rhs) {
        MBStoreModel result = new MBStoreModel();
        // Each list is read in stored order; a name that ElementType does not define stops the
        // whole read.
        for (int i = 0; i < Rhs.ToArray<JSON>("roomsList").Length; ++i) {
            MBItemModel interval = (MBItemModel)Rhs.ToArray<JSON>("roomsList")[i];
            result.roomsList.Add(interval);
        }
        for (int i = 0; i < Rhs.ToArray<JSON>("propsList").Length; ++i) {
            MBItemModel interval = (MBItemModel)Rhs.ToArray<JSON>("propsList")[i];
            result.propsList.Add(interval);
        }
        for (int i = 0; i < Rhs.ToArray<JSON>("chracters").Length; ++i) {
            MBItemModel interval = (MBItemModel)Rhs.ToArray<JSON>("chracters")[i];
            result.charachters.Add(interval);
        }
        return result;
    }

    #endregion

    public static MBStoreModel LoadFromFile()
    {
        TextAsset Source = Resources.Load<TextAsset>("DataFiles/MBStoreItems");
        MBStoreModel model = null;
        if (Source.text.Length > 0) {
            JSON jsonData = new JSON();
            // Assigning serialized parses the text into the JSON object before the cast reads its
            // keys.
            jsonData.serialized = Source.text;
            model = (MBStoreModel)jsonData;
        }
        // Covers an empty asset, which leaves model null.
        if (model == null) {
            model = new MBStoreModel();
        }
        return model;
    }

    public static void Save(MBStoreModel model) {
        string path = Utility.DataPathWithDirectory("LocalDB") + "/MBStoreItems.json";
        JSON jsonData = model;
        string serializedText = jsonData.serialized;
        // File.WriteAllText replaces any existing file, and the text is written without
        // encryption.
        File.WriteAllText(path, serializedText);
    }
}
