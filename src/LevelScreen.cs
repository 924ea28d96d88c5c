using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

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

    [HideInInspector]
    public BattleLog battleLog;

    [SerializeField]
    private GameObject armoryCell;

    [SerializeField]
    private SelectedArmoryCell[] selectedArmoryCells;

    [SerializeField]
    private GameObject ammoPurchasePanel;

    [SerializeField]
    private Text armoryLevelNoText;

    [SerializeField]
    private Text ammoCountText;

    [SerializeField]
    private Text ammoPackBuyText;

    [SerializeField]
    private Text ammoCostText;

    [SerializeField]
    private Text ammoPackCost;

    private MapArmoryUpgradeCell currentArmoryAmmoPanel;
    private List<MapArmoryUpgradeCell> armoryCells = new List<MapArmoryUpgradeCell>();
    private ArmoryModel[] slotArmories;

    /// <summary>
    /// PvP and base play test pass no level.
    /// </summary>
    public void Init(LevelModel level = null)
    {
        levelModel = level;
    }

    /// <summary>
    /// One row per visible weapon, cloned from the template row, and the open slots holding the
    /// loadout the opener filled.
    /// </summary>
    void Start()
    {
        List<ArmoryModel> allVisibleArmory = GameManager.Instance.skDataHolder.GetAllVisibleArmory();
        for (int i = 0; i < allVisibleArmory.Count; i++)
        {
            MapArmoryUpgradeCell cell = Instantiate(armoryCell, armoryCell.transform.parent, false).GetComponent<MapArmoryUpgradeCell>();
            cell.Init(allVisibleArmory[i], new OnAmmoButtonClick(OnAmmoClick));
            cell.GetComponent<Button>().onClick.AddListener(() => OnArmorySelected(cell));
            armoryCells.Add(cell);
        }
        armoryCell.SetActive(false);
        slotArmories = new ArmoryModel[selectedArmoryCells.Length];
        List<ArmoryModel> selected = GameManager.Instance.gameSessionHandler.selectedArmories;
        for (int i = 0; i < selected.Count && i < slotArmories.Length; i++)
        {
            FillSlot(i, selected[i]);
        }
    }

    void FillSlot(int slot, ArmoryModel armory)
    {
        slotArmories[slot] = armory;
        selectedArmoryCells[slot].Init(armory, armoryCells.Find(cell => cell.getArmoryData().objectCode == armory.objectCode));
    }

    /// <summary>
    /// A tapped row puts its weapon, when unlocked and not yet taken, into the first open slot
    /// that holds none.
    /// </summary>
    void OnArmorySelected(MapArmoryUpgradeCell cell)
    {
        List<ArmoryModel> selected = GameManager.Instance.gameSessionHandler.selectedArmories;
        if (cell.armorySessionData == null || selected.Contains(cell.armorySessionData))
        {
            return;
        }
        for (int i = 0; i < slotArmories.Length; i++)
        {
            if (!selectedArmoryCells[i].isSlotLock() && !selected.Contains(slotArmories[i]))
            {
                selected.Add(cell.armorySessionData);
                FillSlot(i, cell.armorySessionData);
                UpdateAnalytics("add", cell.GetWeaponName());
                return;
            }
        }
    }

    private void OnAmmoClick(MapArmoryUpgradeCell cell)
    {
        ammoPurchasePanel.SetActive(true);
        currentArmoryAmmoPanel = cell;
        setAmmoPanelUI();
    }

    private void setAmmoPanelUI()
    {
        armoryLevelNoText.text = currentArmoryAmmoPanel.levelNo.ToString();
        if (currentArmoryAmmoPanel.getArmoryLevelData() != null)
        {
            ammoCountText.text = currentArmoryAmmoPanel.ammoCount.ToString() + "/" + currentArmoryAmmoPanel.getArmoryLevelData().ammoMaxStorage.ToString();
        }
        ammoPackBuyText.text = "BUY " + currentArmoryAmmoPanel.ammoPackCount.ToString() + " AMMO";
        ammoPackCost.text = currentArmoryAmmoPanel.ammoPackCost.ToString();
        ammoCostText.text = currentArmoryAmmoPanel.lastAmmoCost.ToString();
    }

    public void AmmoBuyClick()
    {
        currentArmoryAmmoPanel.AmmoPurchasePanelClick();
        setAmmoPanelUI();
    }

    public void AmmoPackBuyClick()
    {
        currentArmoryAmmoPanel.AmmoPACKPurchasePanelClick();
        setAmmoPanelUI();
    }

    public void AmmpPanelCloseClick()
    {
        ammoPurchasePanel.SetActive(false);
        currentArmoryAmmoPanel = null;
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
    /// pays the search cost (intel must be more than it) and searches for an opponent, or takes the
    /// battle of the battle log row it was opened from, or raids the tutorial bot for free while the
    /// PvP tutorial is unfinished; a base play test loads the player's own base.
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
            else if (battleLog != null)
            {
                battleLog.LoadBattle();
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
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        eventParameters.Add("action", action);
        eventParameters.Add("weaponName", weaponName);
        eventParameters.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        eventParameters.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
        AnalyticsManager.FireAnalyticsEvent("weapon_loadout", eventParameters);
    }

    void OnDestroy()
    {
        if (OnCameraZoomOut != null)
        {
            OnCameraZoomOut();
        }
    }
}
