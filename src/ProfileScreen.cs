/*
 * Fills the profile panel from session and static game data whenever RefreshPanel runs, which
 * Start does once. It shows the player's level with XP progress between two thresholds, honour and
 * win counts, stars summed over the first episode, and campaign progress out of 40. It also shows
 * the security room's stats for its current level. It then clones the armoryItem and baseItem
 * templates under their own parents, one clone per eligible armory entry and per base object,
 * hiding the templates and activating the clones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class ProfileScreen : MonoBehaviour
{
	public Text levelValue;
    public Text honorValue;
    public Text starsWon;
    public Text attacksWon;
    public Text defenceWon;
    public Text campaignProgress;
    public Text playerNameTxt;

    public Image levelProgressBar;
    public Image campaignProgressBar;

    public Image securityRoomImage;
    public Text securityRoomLevel;
    public Text intelGenerated;
    public Text storage;
    public Text hackTime;

    /// <summary>
    /// Upgrade data for the security room at its current level, fetched with codes "oc3" and "o1".
    /// </summary>
    private UpgradeInfoModal currentLevelUpgradeModal;

    public ProfileArmoryItem armoryItem;
    public ProfileBaseItem baseItem;

    public RectTransform levelDataContent;
    public RectTransform armoryContent;


	private void Start ()
    {
        RefreshPanel();
	}

    public void RefreshPanel()
    {
        string playerName = GameManager.Instance.gameSessionHandler.userInfo.profileName;
        // A null or empty name leaves the text as set in the scene.
        if (playerName != null && playerName.Length > 0)
        {
            this.playerNameTxt.text = playerName;
        }

        int level = GameManager.Instance.gameSessionHandler.GameLevel;
        this.levelValue.text = LocalizationManager.Instance.GetText("level").ToUpper() + " " + level;
        // Uses the thresholds at level and level−1 as XP totals and fills the bar by progress
        // within the level. Example: 100 at level−1, 250 at level and xp 175 give
        // (175−100)/(250−100) = 0.5.
        int maxXp = GetLevelUpXp(level);
        int minXp = GetLevelUpXp(level - 1);
        maxXp = maxXp - minXp;
        int currentXp = GameManager.Instance.gameSessionHandler.xp - minXp;
        float levelFillAmount = (float)currentXp / (float)maxXp;
        levelProgressBar.fillAmount = levelFillAmount;

        honorValue.text = GameManager.Instance.gameSessionHandler.honorPoints.ToString();
        attacksWon.text = GameManager.Instance.gameSessionHandler.attacksWon.ToString();
        defenceWon.text = GameManager.Instance.gameSessionHandler.defenseWon.ToString();
        int starsCount = 0;
        foreach(LevelModel levelModel in GameManager.Instance.gameSessionHandler.gameSession.episodeData[0].AllLevels)
        {
            starsCount = starsCount + levelModel.stars;
        }

        starsWon.text = starsCount.ToString();
        // A campaign level of 0 or below counts as 1, and the panel shows level−1 out of 40.
        // Example: CurrentCampaignLevel 11 shows "10/40" with a fill of 0.25.
        int campaignLevel = 1;
        if(GameManager.Instance.gameSessionHandler.CurrentCampaignLevel > 0)
        {
            campaignLevel = GameManager.Instance.gameSessionHandler.CurrentCampaignLevel;
        }

        campaignProgress.text = (campaignLevel -1) + "/40";
        campaignProgressBar.fillAmount = ((float)(campaignLevel-1))/40f;
        int currentSecurityRoomLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
        currentLevelUpgradeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc3", "o1", currentSecurityRoomLevel);
        securityRoomImage.sprite = Resources.Load<Sprite>("Sprites/Store_Icons/SecurityRoom/o1_" + currentSecurityRoomLevel);
        string income = currentLevelUpgradeModal.recurringIncom.intel.ToString();
        income += "/MINUTE";
        intelGenerated.text = income;
        string maxStorage = currentLevelUpgradeModal.maxStorage.intel.ToString();
        storage.text = maxStorage;
        string maxdefenceSpeed = currentLevelUpgradeModal.hackTime.ToString()+"SEC";
        hackTime.text = maxdefenceSpeed;
        securityRoomLevel.text = LocalizationManager.Instance.GetText("level").ToUpper() + " " + currentSecurityRoomLevel;



        List<ArmoryModel> armoryItemList = GameManager.Instance.skDataHolder.GetAllVisibleArmory();
        Debug.Log("Count: " + armoryItemList.Count);
        armoryItem.gameObject.SetActive(false);
        foreach (var instance in armoryItemList)
        {
            bool isArmoryUnlocked = GameManager.Instance.gameSessionHandler.gameSession.armoryData.IsArmoryUnlocked(instance.objectCode);
            // Rows appear only for armory items still locked whose unlockLevel the player has
            // reached.
            if (!isArmoryUnlocked && GameManager.Instance.gameSessionHandler.GameLevel >= instance.unlockLevel)
            {
                ProfileArmoryItem profileArmoryItem = Instantiate(armoryItem, armoryItem.gameObject.transform.parent, false).GetComponent<ProfileArmoryItem>();
                profileArmoryItem.gameObject.SetActive(true);

                
                Debug.Log("var:" + instance);
                Debug.Log("var:" + instance.armoryLevelData);
                // Ammo comes from level data index 0, while energy and damage come from index
                // objectLevel−1, so objectLevel must lie between 1 and the number of level
                // entries.
                int fireRate = instance.armoryLevelData[0].ammoUseLimit;
                float damage = instance.damageValue;
                string name = instance.objectName;
                int armoryLevel = instance.objectLevel;
                ArmoryLevelData armoryLevelData = instance.armoryLevelData[armoryLevel - 1];
                int energy = armoryLevelData.energy;
                damage = armoryLevelData.damage;

                // Passes all values to SetUI as strings under fixed keys.
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("ammo", fireRate.ToString());
                dict.Add("damage", damage.ToString());
                dict.Add("level", armoryLevel.ToString());
                dict.Add("name", name);
                dict.Add("energy", energy.ToString());
                dict.Add("objectCode", instance.objectCode);
                dict.Add("categoryCode", instance.objectCode);
                profileArmoryItem.SetUI(dict);
            }
        }


        List<Dictionary<string, object>> baseItemList = GameManager.Instance.gameSessionHandler.GetAllBaseObjectsFromSession();
        Debug.Log("Count: " + baseItemList.Count);
        baseItem.gameObject.SetActive(false);
        foreach (var item in baseItemList)
        {
            ProfileBaseItem profileBaseItem = Instantiate(baseItem, baseItem.gameObject.transform.parent, false).GetComponent<ProfileBaseItem>();
            profileBaseItem.gameObject.SetActive(true);
            string id = "1";
            // Each base object dictionary needs objectCode and categoryCode keys, or the
            // Dictionary indexer throws KeyNotFoundException.
            string objectCode = item["objectCode"].ToString();
            string categoryCode = item["categoryCode"].ToString();
            profileBaseItem.SetUI(objectCode, id, categoryCode);
        }
	}

    /// <summary>
    /// Indexes levelsInfo directly, so currentLevel must lie between 0 and Count−1; RefreshPanel
    /// passes both level and level−1.
    /// </summary>
    public int GetLevelUpXp(int currentLevel)
    {
        List<SKLevelsInfo> SKlevels = GameManager.Instance.skDataHolder.levelsInfo;
        SKLevelsInfo levelInfo = SKlevels[currentLevel];
        int XP = levelInfo.points;
        return XP;
    }

    /// <summary>
    /// Tries the object's own "_1" sprite (under Rooms/ for "oc4"), then the category's "_1"
    /// sprite, then a fixed fallback icon, returning null only if all three are missing.
    /// </summary>
    private Sprite GetImageFor(string categoryCode, string objectCode)
    {
        string path = "Sprites/Store_Icons/";
        if (categoryCode == "oc4")
        {
            path = "Sprites/Store_Icons/Rooms/";
        }
        Sprite icon = Resources.Load<Sprite>(path + objectCode + "_1");
        if (icon == null)
        {
            icon = Resources.Load<Sprite>("Sprites/Store_Icons/" + categoryCode + "_1");
        }

        if(icon == null)
        {
            icon = Resources.Load<Sprite>("Sprites/UpgradeScreen/kg_icon");
        }

        return icon;
    }

    /// <summary>
    /// Plays the tap sound and hands navigation back to the UI manager.
    /// </summary>
    public void dismissAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
        GameManager.Instance.uiManager.BackClick();
    }
}
