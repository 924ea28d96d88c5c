/*
 * Fills the level-up popup from a reward dictionary and sends analytics. updateUI reads the new
 * level from "name", shows intel, XP and badge rewards, and shows a weapon icon plus a
 * "Weapons_Unlock" event only when "weapon" is non-empty; a "user_level_up" event is sent every
 * time. levelText first shows the number minus one until SetTheLevelNumber replaces it with the
 * new number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpScreen : MonoBehaviour
{
    public Dictionary<string, object> rewardInfo;

    public Text intelReward;
    public Text xpReward;
    public Text tokensReward;
    public Text levelText;
    public Image weaponImage;
    int levelNo;

    void Start()
    {
    }

    public void updateUI(Dictionary<string, object> levelInfo)
    {
        Debug.Log("updateUi");
        // "name" must hold integer text or int.Parse throws; for "5" the label shows 4. Every key
        // read in this method must exist, since the Dictionary indexer throws on a missing key.
        levelNo = int.Parse( levelInfo["name"].ToString());
        levelText.text = (levelNo - 1).ToString();

        //get Rewards and populate rewards in the screen
        intelReward.text = levelInfo["intelReward"] as string;
        // The "as string" casts give null for values that are not strings, such as boxed numbers.
        xpReward.text = levelInfo["xpReward"] as string;

        // An empty badge reward hides the parent of the badge text, removing the whole badge row.
        if (!string.IsNullOrEmpty(levelInfo["badgesReward"].ToString()))
        {
            tokensReward.text = levelInfo["badgesReward"] as string;

        }
        else
        {
            tokensReward.transform.parent.transform.gameObject.SetActive(false);

        }




        if (!string.IsNullOrEmpty(levelInfo["weapon"].ToString()))
        {
            weaponImage.transform.parent.parent.gameObject.SetActive(true);

            // For a weapon code W1 the icon path is Sprites/icons/Weapons/W1_1.
            string iconPath = "Sprites/icons/Weapons/" + levelInfo["weapon"]+"_1";
            weaponImage.sprite = (Resources.Load<Sprite>(iconPath));

            Dictionary<string, object> attributeValues = new Dictionary<string, object>();


            // Concatenating with an empty string turns each numeric value into text for the
            // analytics attributes.
            attributeValues.Add("currentPlayerLevel", "" + GameManager.Instance.gameSessionHandler.level);
            attributeValues.Add("securitylevelnumber", "" + GameManager.Instance.gameSessionHandler.FetchLevel());
            attributeValues.Add("totalIntel", "" + GameManager.Instance.gameSessionHandler.intel);
            attributeValues.Add("totalBadges", "" + GameManager.Instance.gameSessionHandler.badges);
            attributeValues.Add("Honorpoints", "" + GameManager.Instance.gameSessionHandler.honorPoints);
            attributeValues.Add("weaponName", GameManager.Instance.skDataHolder.GetArmory(levelInfo["weapon"].ToString()).objectName);
            attributeValues.Add("weaponLevel", "" + GameManager.Instance.skDataHolder.GetArmory(levelInfo["weapon"].ToString()).objectLevel);
            AnalyticsManager.FireAnalyticsEvent("Weapons_Unlock", attributeValues);
        }
        else
        {
            weaponImage.transform.parent.parent.gameObject.SetActive(false);
        }

        LevelModel lm;


        // Base builder play tests and PVP look up the level named BaseBuilder; all other types use
        // the session's current level.
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST || GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP)
        {
            lm = GameManager.Instance.skDataHolder.GetLevel("BaseBuilder");

        }
        else
        {

            lm = GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.gameSessionHandler.currentLevel);

        }

        Dictionary<string, object> attributeValues1 = new Dictionary<string, object>();


        attributeValues1.Add("securityRoomLevel", "" + GameManager.Instance.gameSessionHandler.FetchLevel());
        attributeValues1.Add("PlayerLevel", "" + GameManager.Instance.gameSessionHandler.level);
        // PlayerLevel reports the session's stored level while newPlayerLevel reports the parsed
        // value from the reward data.
        attributeValues1.Add("newPlayerLevel", "" + levelNo);
        attributeValues1.Add("campaignLevel", GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        attributeValues1.Add("badgeCount", "" + GameManager.Instance.gameSessionHandler.gameSession.badges);
        attributeValues1.Add("honorpoints", "" + GameManager.Instance.gameSessionHandler.gameSession.honorPoints);
        attributeValues1.Add("intelCount", "" + GameManager.Instance.gameSessionHandler.gameSession.intel);
        attributeValues1.Add("Rewards", levelInfo["intelReward"].ToString());
        attributeValues1.Add("questCompleteCount", "" + GameManager.Instance.questManager.GetNumberQuestsCompleted());

        AnalyticsManager.FireAnalyticsEvent("user_level_up", attributeValues1);
    }

    public void CloseAction()
    {
        Destroy(gameObject);
    }

    public void SetTheLevelNumber()
    {
        levelText.text = levelNo.ToString();
    }

}
