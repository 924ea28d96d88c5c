using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loadout screen opened before a campaign mission, a PvP raid or a base play test (prefab
/// Map/LevelSelectionScreenV2). The weapons taken along are GameSessionHandler.selectedArmories,
/// which the opener fills with the default loadout first.
/// </summary>
public class LevelScreen : MonoBehaviour
{
    public delegate void OnAmmoButtonClick(MapArmoryUpgradeCell cell);

    /// <summary>
    /// Raised when the screen closes, so the campaign map zooms back out from the level node.
    /// </summary>
    public static event System.Action OnCameraZoomOut;

    [HideInInspector]
    public LevelModel levelModel;

    /// <summary>
    /// PvP and base play test pass no level.
    /// </summary>
    public void Init(LevelModel level = null)
    {
        levelModel = level;
    }

    /// <summary>
    /// A weapon taken out of its loadout slot leaves the selected list.
    /// </summary>
    public void OnObjectUnDetected(ArmoryModel armory)
    {
        GameManager.Instance.gameSessionHandler.selectedArmories.Remove(armory);
    }

    /// <summary>
    /// The play button of a campaign level: the mission loads the level's base with the loadout
    /// chosen here.
    /// </summary>
    public void OnPlayButtonClick()
    {
        GameManager.Instance.gameSessionHandler.currentLevel = levelModel.objectCode;
        GameManager.Instance.LoadScene("Mission", levelModel.prefabName, LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL, 2.5f);
    }

    public void UpdateAnalytics(string action, string weaponName)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("action", action);
        dict.Add("weaponName", weaponName);
        dict.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        dict.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
        AnalyticsManager.FireAnalyticsEvent("weapon_loadout", dict);
    }

    void OnDestroy()
    {
        if (OnCameraZoomOut != null)
        {
            OnCameraZoomOut();
        }
    }
}
