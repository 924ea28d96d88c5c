/*
 * Prepares the persistent data folder before play. It seeds default session and tutorial JSON from
 * Resources when they are absent, resets or migrates existing saves, and copies StreamingAssets
 * files into the persistent StreamingFiles folder. InitProcess stores the completion callback and
 * then runs the synchronous steps. The video step only queues file names in
 * docPathFileNamesToCopy, which the StreamAllFiles coroutine, started on GameManager.Instance,
 * reads and copies before it calls the callback. Callers should wait for that callback rather than
 * assume the copied files exist once InitProcess returns.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Bootstrap
{
    /// <summary>
    /// Signature of the callback raised once StreamAllFiles has finished with every queued file.
    /// </summary>
    public delegate void OnBootStrapOperationsDidComplete();
    /// <summary>
    /// Kept from InitProcess until the end of StreamAllFiles; when null, nothing is notified.
    /// </summary>
    private OnBootStrapOperationsDidComplete OnBootStrapDidCOmplete;

    /// <summary>
    /// Names relative to StreamingAssets that still have to be copied into StreamingFiles; the
    /// queueing helpers fill it before StreamAllFiles enumerates it.
    /// </summary>
    List<string> docPathFileNamesToCopy;


    public Bootstrap()
    {
        docPathFileNamesToCopy = new List<string>();
    }

    public void InitProcess(OnBootStrapOperationsDidComplete callback = null)
    {
        // Set before any work starts, because an empty copy queue lets the coroutine reach the
        // callback while StartCoroutine is still running.
        OnBootStrapDidCOmplete = callback;
        MoveFilesToPersistantPath();
    }

    void MoveFilesToPersistantPath()
    {
        MoveBasicFilesToDocPath();
        // Queueing has to come before the coroutine starts, since StreamAllFiles walks the list
        // from its first step.
        MoveVideoFilesToDocPath();
        GameManager.Instance.StartCoroutine(StreamAllFiles());
    }

    public void MoveBasicFilesToDocPath()
	{
        // A missing GameSession.json counts as a fresh install, so all three ServerDB files are
        // seeded from the bundled defaults.
        string path = Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json";
		if (!File.Exists(path)) {
			TextAsset json = Resources.Load<TextAsset>("DataFiles/DefaultSession/GameSession");
			File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json",json.text);
			json = Resources.Load<TextAsset>("DataFiles/DefaultSession/BaseSession1");
			File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/BaseSession1.json",json.text);
            // InactiveBase1.json is given the same BaseSession1 content as BaseSession1.json.
            File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/InactiveBase1.json",json.text);
        }

		else
        {
            // ResetTutorial may rewrite all three files, InactiveBase1.json included, so after a
            // reset the prop transfer below is skipped.
            ResetTutorial();
            string inActiveBase = Utility.DataPathWithDirectory("ServerDB") + "/InactiveBase1.json";
            if (!File.Exists(inActiveBase))
            {
                MoveAllPropsToInventory();
            }
        }
        // Each tutorial file is checked on its own, so a single missing file is restored without
        // touching the others.
        if (!File.Exists (Utility.DataPathWithDirectory ("Tutorial") + "/Steps.json")) {
			TextAsset json  = Resources.Load<TextAsset>("DataFiles/Tutorial/Steps");
			File.WriteAllText(Utility.DataPathWithDirectory ("Tutorial")+"/Steps.json",json.text);
		}

		if (!File.Exists (Utility.DataPathWithDirectory ("Tutorial") + "/BaseBuilderStepsv1.json")) {
			TextAsset json  = Resources.Load<TextAsset>("DataFiles/Tutorial/BaseBuilderStepsv1");
			File.WriteAllText(Utility.DataPathWithDirectory ("Tutorial")+"/BaseBuilderStepsv1.json",json.text);
		}

		if (!File.Exists (Utility.DataPathWithDirectory ("Tutorial") + "/LevelMapSteps.json")) {
			TextAsset json  = Resources.Load<TextAsset>("DataFiles/Tutorial/LevelMapSteps");
			File.WriteAllText(Utility.DataPathWithDirectory ("Tutorial")+"/LevelMapSteps.json",json.text);
		}

        // Started after seeding so LevelMapSteps.json exists; its body has no yield before the
        // work, so it runs to completion inside StartCoroutine.
        GameManager.Instance.StartCoroutine(UpdatePatchForTuorial());
    }

    void ResetTutorial()
    {
		// Resets saves only when the base-builder tutorial is unfinished (stage isn't StageII or
		// baseTutDone is false) and the stored gameVersion is exactly "0.9.26".
		GameSession gameSession = GameSession.LoadFromFile(false);
        UserInfo userInfo = UserInfo.LoadFromFile();
        if (gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII || !gameSession.baseTutDone)
        {
            if (userInfo.gameVersion == "0.9.26")
            {
                // The version is overwritten and saved first, so the same reset doesn't happen
                // again on the next launch.
                userInfo.gameVersion = Application.version;
                UserInfo.SaveToFile(userInfo);
                TextAsset json = Resources.Load<TextAsset>("DataFiles/DefaultSession/GameSession");
                File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json", json.text);
                json = Resources.Load<TextAsset>("DataFiles/DefaultSession/BaseSession1");
                File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/BaseSession1.json", json.text);
                File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/InactiveBase1.json", json.text);
            }
        }
    }

    // This will move all the placed props on the base to inventory
    void MoveAllPropsToInventory()
    {
        GameSession gameSession = GameSession.LoadFromFile(false);
        // A base that hasn't reached StageII is replaced by defaults outright, with nothing
        // credited to the inventory.
        if (gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII)
        {
            TextAsset json = Resources.Load<TextAsset>("DataFiles/DefaultSession/GameSession");
            File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/GameSession.json", json.text);
            json = Resources.Load<TextAsset>("DataFiles/DefaultSession/BaseSession1");
            File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/BaseSession1.json", json.text);
            File.WriteAllText(Utility.DataPathWithDirectory("ServerDB") + "/InactiveBase1.json", json.text);
            return;
        }

        MissionBaseModel gameSessionBaseModel = MissionBaseModel.LoadFromFile(true);
        // This is the same list object as gameSession.inventory, so the changes below are saved
        // with gameSession.
        List<InventoryModel> inventoryList = gameSession.inventory;

        foreach(RoomModel currentRoom in gameSessionBaseModel.roomsList)
        {
            if (currentRoom == null)
                continue;

            foreach (RoomPropModel prop in currentRoom.roomPropsList)
            {
                if (prop == null)
                    continue;
                // These props get no inventory credit, yet the Clear at the end of the room loop
                // still removes them from the room.
                if (prop.assetName == "EntryRoomCollisionCollider")
                    continue;
                if (prop.objectCode == Constants.PREMIUM_COMPUTER)
                    continue;
                if (prop.objectCode == Constants.PREMIUM_SERVER)
                    continue;

                // Entries merge on objectCode plus objectLevel: a second level-2 prop with the
                // same code adds 1 to count, while a new pair adds an entry with count left at its
                // default.
                InventoryModel itemfromInventory = inventoryList.Find((item) => item.objectCode == prop.objectCode && item.objectLevel == prop.objectLevel);
                if (itemfromInventory != null)
                {
                    itemfromInventory.count += 1;
                }
                else {
                    InventoryModel newItem = new InventoryModel();
                    newItem.assetName = prop.assetName;
                    newItem.categoryCode = prop.categoryCode;
                    newItem.objectCode = prop.objectCode;
                    newItem.objectLevel = prop.objectLevel;
                    newItem.ID = prop.ID;
                    inventoryList.Add(newItem);
                }
            }

            currentRoom.roomPropsList.Clear();
        }

        foreach (EnemyModel enemy in gameSessionBaseModel.enemies)
        {
            if (enemy == null)
                continue;
            InventoryModel itemfromInventory = inventoryList.Find((item) => item.objectCode == enemy.objectCode && item.objectLevel == enemy.objectLevel);
            if (itemfromInventory != null)
            {
                itemfromInventory.count += 1;
            }
            else {
                InventoryModel newItem = new InventoryModel();
                newItem.assetName = enemy.assetName;
                newItem.categoryCode = enemy.categoryCode;
                newItem.objectCode = enemy.objectCode;
                newItem.objectLevel = enemy.objectLevel;
                newItem.ID = enemy.ID;
                inventoryList.Add(newItem);
            }

        }
        // Enemies go through the same merge; the list is then emptied so nothing stays placed on
        // the base.
        gameSessionBaseModel.enemies.Clear();
        GameManager.Instance.propsRemovedOnupgrade = true;

        GameSession.SaveToFile(gameSession);
        // The emptied base is saved under both flag values, so both stored copies match.
        MissionBaseModel.SaveToFile(gameSessionBaseModel, true);
        MissionBaseModel.SaveToFile(gameSessionBaseModel, false);
    }

    IEnumerator UpdatePatchForTuorial()
    {
        TutorialData levelMapSteps = TutorialData.LoadData("LevelMapSteps");
        // Tutorial files whose first LevelMapSteps step isn't described "UpgradeTutFiles" are all
        // replaced from Resources, and ControlTutorial is set back to 0; a null or empty step list
        // is left alone.
        if (levelMapSteps != null && levelMapSteps.tutorialSteps.Length > 0 && levelMapSteps.tutorialSteps[0].description != "UpgradeTutFiles")
        {
            TextAsset json = Resources.Load<TextAsset>("DataFiles/Tutorial/LevelMapSteps");
            File.WriteAllText(Utility.DataPathWithDirectory("Tutorial") + "/LevelMapSteps.json", json.text);
            json = Resources.Load<TextAsset>("DataFiles/Tutorial/BaseBuilderStepsv1");
            File.WriteAllText(Utility.DataPathWithDirectory("Tutorial") + "/BaseBuilderStepsv1.json", json.text);
            json = Resources.Load<TextAsset>("DataFiles/Tutorial/Steps");
            File.WriteAllText(Utility.DataPathWithDirectory("Tutorial") + "/Steps.json", json.text);
            PlayerPrefs.SetInt("ControlTutorial", 0);
        }
        yield return null;
    }

    private void MovePrivacyPolicyFileToDocPath()
    {
        string privacyPath = Utility.DataPathWithDirectory("Privacy") + "/Privacy.html";
        if (!File.Exists(privacyPath))
        {
            docPathFileNamesToCopy.Add("Privacy/Privacy.html");
        }
    }

    private void MoveVideoFilesToDocPath()
    {
        string introVideoPath = Utility.DataPathWithDirectory("StreamingFiles/") + "YGIntro.mp4";
        if (!File.Exists(introVideoPath))
        {
            docPathFileNamesToCopy.Add("YGIntro.mp4");
        }
    }

    private IEnumerator StreamAllFiles()
    {
        string fromPath = Application.streamingAssetsPath + "/";
        var toPath = Utility.DataPathWithDirectory("StreamingFiles/");
        foreach (string fileName in docPathFileNamesToCopy)
        {
            if (!File.Exists(toPath + fileName))
            {
                // Reads through WWW with a file URI, because on some platforms (for example
                // Android) StreamingAssets sits inside the package and can't be read with File.
                WWW wStream = new WWW(new System.Uri((fromPath + fileName)).ToString());
                yield return wStream;
                // Keeps waiting if the request isn't done when the yield above resumes.
                while (!wStream.isDone)
                {
                    yield return null;
                }
                File.WriteAllBytes(toPath + fileName, wStream.bytes);
            }
        }
        // Fires only after every queued file has been written.
        if (OnBootStrapDidCOmplete != null)
        {
            OnBootStrapDidCOmplete();
        }
    }
}
