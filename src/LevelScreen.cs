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
    /// The play button, with the loadout chosen here: a campaign level loads its base; a PvP raid
    /// pays the search cost (intel must be more than it) and searches for an opponent, or raids the
    /// tutorial bot for free while the PvP tutorial is unfinished; a base play test loads the
    /// player's own base.
    /// </summary>
    public void OnPlayButtonClick()
    {
        GameManager game = GameManager.Instance;
        if (game.gamePlayType == GamePlayType.PVP)
        {
            long searchCost = game.pvpController.pvpSearchCost();
            if (!game.gameSessionHandler.PVPTutorialFinished)
            {
                game.pvpController.LoadPvPTutorialSession();
            }
            else if (game.gameSessionHandler.intel > searchCost)
            {
                game.gameSessionHandler.UpdateScore(0, -searchCost);
                game.pvpController.GetRandomPVPusers();
            }
            else
            {
                game.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("searchOpponent").ToUpper(), LocalizationManager.Instance.GetText("noEnoughIntel").ToUpper(),
                    LocalizationManager.Instance.GetText("okay").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert);
            }
        }
        else if (game.gamePlayType == GamePlayType.CampaignTestPlay)
        {
            game.LoadScene("Mission", string.Empty, LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST, 2.5f);
        }
        else
        {
            game.gameSessionHandler.currentLevel = levelModel.objectCode;
            game.LoadScene("Mission", levelModel.prefabName, LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL, 2.5f);
        }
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
