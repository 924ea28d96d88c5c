/*
 * Drives one weapon row in the armory list. It reads the weapon's template (ArmoryModel) and the
 * player's saved armory state from the game session, decides whether the weapon is locked, and
 * fills in the level, damage, upgrade cost and ammo texts. Init must run first: it calls setData,
 * which resolves lock state, level and ammo and then prices ammo through setArmoryData, and only
 * after that setUI, which renders from those fields. The buy, upgrade, single-round and refill
 * handlers change both the local fields and the session, then re-run the same setters to refresh
 * the row. Blueprint counts stay current through a session event that is subscribed in Init and
 * released in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapArmoryUpgradeCell : MonoBehaviour
{

	[SerializeField]
	private Text levelNotText;
	[SerializeField]
	private Text itemNameText;
    [SerializeField]
    private Text ammoCountText;
    [SerializeField]
    private Text damageText;
	[SerializeField]
	private Text armoryBuyCost;
    [SerializeField]
    private Text levelUpIntelText;
    [SerializeField]
    private Text energyText;
    [SerializeField]
    private Text unlockLevelText;
    [SerializeField]
    private Image armoryIcon;
    [SerializeField]
    private GameObject lockPanel;
    [SerializeField]
    private GameObject unLockPanel;
    [SerializeField]
    private GameObject availablePanel;
    [SerializeField]
    private GameObject newlockPanel;

	/// <summary>
	/// Template data passed to Init; its objectCode is the key for every session lookup about this
	/// weapon.
	/// </summary>
	ArmoryModel armoryData;
    /// <summary>
    /// Stats for the current level, taken from armoryLevelData[levelNo - 1]. It stays null when
    /// levelNo is past the array, and every purchase handler treats null as max level reached.
    /// </summary>
    ArmoryLevelData levelData;
    bool isLocked;
    /// <summary>
    /// Owned blueprints of this weapon's bluePrintType. setData reads it, an upgrade lowers it
    /// locally, and OnBluePrintUpdate overwrites it.
    /// </summary>
    int bluePrintCount;

    public int levelNo;
    public int ammoCount;
    /// <summary>
    /// Price per round: the session's last recorded cost, or the level's ammoCost when the session
    /// holds 0.
    /// </summary>
    public int lastAmmoCost;
    /// <summary>
    /// Refill price and size: the rounds missing up to ammoMaxStorage, and that count times
    /// lastAmmoCost.
    /// </summary>
    public int ammoPackCost;
    public int ammoPackCount;
    [HideInInspector]
    public ArmoryModel armorySessionData;


    /// <summary>
    /// Called with this cell once AmmoBuyClick passes its checks.
    /// </summary>
    LevelScreen.OnAmmoButtonClick onAmmoClick;

	/// <summary>
	/// Wires the cell to one weapon. The order matters: setData fills isLocked, levelNo, levelData
	/// and ammoCount, and setUI then reads those fields to pick panels and texts.
	/// </summary>
	public void Init (ArmoryModel data, LevelScreen.OnAmmoButtonClick callBack)
	{
        
		armoryData = data;
      
        isLocked = GameManager.Instance.gameSessionHandler.gameSession.armoryData.IsArmoryUnlocked (data.objectCode);
         // Released in OnDestroy. Calling Init twice on the same cell adds the handler twice.
         GameManager.Instance.gameSessionHandler.OnUpdateBluePrint += OnBluePrintUpdate;
        onAmmoClick = callBack;
		setData ();
        armorySessionData = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory(data.objectCode);
		setUI ();
	}

	/// <summary>
	/// Redraws the row from the current fields without reloading session data. SelectedArmoryCell
	/// calls it on cells whose slot selection changed.
	/// </summary>
	public void resetUIOnOtherArmorySelection()
	{
		setUI ();
	}

	public string GetWeaponName()
	{
		return armoryData.objectName;
	}

	/// <summary>
	/// Resolves lock state, level and ammo from the session, then prices ammo. Called from Init and
	/// again after an upgrade to load the new level's stats.
	/// </summary>
	private void setData()
	{
        // A locked free weapon (weaponCost 0) unlocks once the player's level reaches unlockLevel,
        // and the unlock is saved to the session.
        if(isLocked && armoryData.weaponCost == 0 && armoryData.unlockLevel <= GameManager.Instance.gameSessionHandler.FetchLevel())
        {
            isLocked = false;
            GameManager.Instance.gameSessionHandler.gameSession.armoryData.UnlockArmory(armoryData.objectCode);
        }
        // Any weapon still locked also unlocks, and is saved, once FetchLevel is at or above
        // unlockLevel. For example, unlockLevel 5 unlocks at player level 5 and stays locked at
        // level 4.
        if (isLocked)
        {
            int level = GameManager.Instance.gameSessionHandler.FetchLevel();
            if (level >= armoryData.unlockLevel)
            {
                isLocked = false;
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UnlockArmory(armoryData.objectCode);
            }

        }
        levelNo = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmoryLevel(armoryData.objectCode);
        // levelNo is 1-based. With three level entries, levelNo 3 reads index 2, while levelNo 4
        // skips the lookup and leaves levelData as it was (null on the first call).
        if (armoryData.armoryLevelData.Length >0 && armoryData.armoryLevelData.Length >= levelNo) {
            levelData = armoryData.armoryLevelData[levelNo - 1];
		}
        // Locked weapons show the template's ammo count; owned weapons show the saved count.
        if(isLocked)
        {
            ammoCount = armoryData.ammoCount;
        }
        else
        {
            ammoCount = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmoryAmmoCount(armoryData.objectCode);
        }
       
        bluePrintCount = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetBluePrintCount (armoryData.bluePrintType);

        setArmoryData();
       
    }

    /// <summary>
    /// Prices ammo for the current level and does nothing when levelData is null. Example:
    /// ammoMaxStorage 30, ammoCount 12 and lastAmmoCost 5 give ammoPackCount 18 and ammoPackCost
    /// 90. Full storage gives a pack of 0 rounds costing 0.
    /// </summary>
    private void setArmoryData()
    {
        if (levelData != null)
        {
            lastAmmoCost = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetLastAmmoCost(armoryData.objectCode);
            // A 0 from the session means no recorded price, so the level's base ammoCost is used.
            if (lastAmmoCost == 0)
            {
                lastAmmoCost = levelData.ammoCost;
            }
            ammoPackCount = levelData.ammoMaxStorage - ammoCount;
            ammoPackCost = ammoPackCount * lastAmmoCost;
        }
    }
	/// <summary>
	/// Locked rows show the purchase cost and required level; unlocked rows show the upgrade panel.
	/// availablePanel is switched off here and never switched on.
	/// </summary>
	private void setUI()
	{
        if(isLocked)
        {
            availablePanel.SetActive(false);
            newlockPanel.SetActive(true);
            unLockPanel.SetActive(false);
            armoryBuyCost.text = armoryData.weaponCost.ToString();
            unlockLevelText.text = "LEVEL " + armoryData.unlockLevel.ToString();
           
        }
        else
        {
            newlockPanel.SetActive(false);
            unLockPanel.SetActive(true);
        }
		// Icons load from Resources at Sprites/icons/Weapons/<objectCode>_1. If the asset is
		// missing, Resources.Load returns null and the image loses its sprite.
		armoryIcon.sprite = Resources.Load<Sprite> ("Sprites/icons/Weapons/" + armoryData.objectCode+"_1");
		itemNameText.text = armoryData.objectName.ToUpper ();
        setLevelUI();
	}

	/// <summary>
	/// Always shows the level number, shows per-level stats only when levelData exists, then
	/// refreshes the ammo texts.
	/// </summary>
	private void setLevelUI()
	{
		levelNotText.text = levelNo.ToString ();
		if (levelData != null) {
			damageText.text = levelData.damage.ToString ();
            energyText.text = levelData.energy.ToString();
            // The energy value is written, but its parent container is hidden, so it does not
            // appear in this row.
            energyText.transform.parent.gameObject.SetActive(false);
            levelUpIntelText.text = levelData.upgradeCost.ToString();
            float bpRatio = bluePrintCount / (float)levelData.bluePrints;
		
        }
		setAmmoUI ();
	}

	/// <summary>
	/// Shows the per-use ammo limit and clamps ammoCount to it.
	/// </summary>
	private void setAmmoUI()
	{

        if (levelData != null)
        {
        ammoCountText.text = levelData.ammoUseLimit.ToString();
        int tmpInt = levelData.ammoUseLimit;
        // An ammoUseLimit of 0 is displayed as an infinity sign.
        if (tmpInt == 0) {
            ammoCountText.text = "∞";

        }
        }

        if (levelData != null)
        {
            int tmpIntAmmo = ammoCount;
            // A positive limit caps the local ammoCount; for example, limit 10 with 14 stored
            // leaves ammoCount at 10. The session count is not changed here, and a limit of 0
            // applies no cap.
            if (levelData.ammoUseLimit > 0 && ammoCount > levelData.ammoUseLimit)
            {
                ammoCount = levelData.ammoUseLimit;
                tmpIntAmmo = ammoCount;
            }


        }
    }

    /// <summary>
    /// Buys one round at lastAmmoCost. It needs intel at least equal to the price and room below
    /// ammoMaxStorage. When the purchase fails, the full-storage alert takes precedence over the
    /// intel alert.
    /// </summary>
    public void AmmoPurchasePanelClick()
    {
        if (levelData != null)
        {
            if (GameManager.Instance.gameSessionHandler.intel >= lastAmmoCost && ammoCount < levelData.ammoMaxStorage)
            {

                ammoCount++;
                // The session gets the same +1 and the price paid, and the cost is charged as a
                // negative second argument to UpdateScore. setArmoryData then recomputes the
                // refill size and price from the new count.
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateAmmoCount(armoryData.objectCode, 1);
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateLastAmmoCost(armoryData.objectCode, lastAmmoCost, true);
                GameManager.Instance.gameSessionHandler.UpdateScore(0, -lastAmmoCost);
                setArmoryData();
                setAmmoUI();
            }
            else if (ammoCount >= levelData.ammoMaxStorage)
            {
                //alert
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("reachedMaxLimit").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert);

            }
            else if (GameManager.Instance.gameSessionHandler.intel <= lastAmmoCost)
            {
                //alert
                long intel = (lastAmmoCost - GameManager.Instance.gameSessionHandler.intel);
                // The localized text carries a # placeholder that is replaced by the shortfall;
                // for example, a price of 8 with 5 intel shows 3.
                string alertString = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
                alertString = alertString.Replace("#", intel.ToString());
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), alertString, string.Empty, string.Empty, AlertType.NormalOkAlert);
            }
        }
        else
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLevelReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert);
        }
    }

    /// <summary>
    /// Fills storage with one purchase of ammoPackCount rounds for ammoPackCost. Unlike the
    /// single-round path, the intel shortfall is checked before the full-storage case, and the last
    /// ammo cost is not updated.
    /// </summary>
    public void AmmoPACKPurchasePanelClick()
    {
        if (levelData != null)
        {
            if (GameManager.Instance.gameSessionHandler.intel >= ammoPackCost && ammoCount < levelData.ammoMaxStorage)
            {

                // ammoPackCount was computed as the gap to ammoMaxStorage, so this brings
                // ammoCount exactly to the maximum.
                ammoCount += ammoPackCount;
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateAmmoCount(armoryData.objectCode, ammoPackCount);
                GameManager.Instance.gameSessionHandler.UpdateScore(0, -ammoPackCost);
                setArmoryData();
                setAmmoUI();
            }
            else if (GameManager.Instance.gameSessionHandler.intel <= ammoPackCost)
            {
                //alert
                int intel = (ammoPackCost - (int)GameManager.Instance.gameSessionHandler.intel);
                string alertString = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
                alertString = alertString.Replace("#", intel.ToString());

                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), alertString, string.Empty, string.Empty, AlertType.NormalOkAlert);
            }
            else if (ammoCount >= levelData.ammoMaxStorage)
            {
                //alert
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLimitReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert);
            }
        }
        else
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLevelReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert);
        }

    }

    /// <summary>
    /// Ignored until the session's BBCompletedStage is StageII. Locked weapons get an alert;
    /// otherwise the LevelScreen callback receives this cell.
    /// </summary>
    public void AmmoBuyClick()
    {
        if(GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII)
        {
            return;
        }

        if (isLocked)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("locked").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert);
            return;
        }
        onAmmoClick (this);
    }

	/// <summary>
	/// Raises the weapon one level when a next level exists, enough blueprints of its type are
	/// owned, and intel covers upgradeCost. Like the other buttons, it is ignored before StageII.
	/// </summary>
	public void ArmoryUpgradeClick()
	{
        if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII)
        {
            return;
        }
        SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");

        if (isLocked)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("locked").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert);
            return;
        }
        if (levelData != null)
        {
            // Length > levelNo means a next entry exists: with 3 levels, levelNo 2 can upgrade and
            // levelNo 3 cannot.
            if (armoryData.armoryLevelData.Length > levelNo && bluePrintCount >= levelData.bluePrints  && GameManager.Instance.gameSessionHandler.intel >= levelData.upgradeCost)
            {
                levelNo++;
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateArmoryLevel(armoryData.objectCode, 1);
                // The blueprint and intel costs come from the level being left, because levelData
                // is only replaced by setData below.
                bluePrintCount -= levelData.bluePrints;
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(armoryData.bluePrintType, -levelData.bluePrints);
                GameManager.Instance.gameSessionHandler.UpdateScore(0, -levelData.upgradeCost);
                // Sends 0 as the last ammo cost; setArmoryData treats a 0 from the session as no
                // recorded price and falls back to ammoCost.
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateLastAmmoCost(armoryData.objectCode, 0, false);
                Dictionary<string, object> purchaseCustomEventData = new Dictionary<string, object>();
                // Analytics values are sent as strings; the weapon name joins objectCode and the
                // template's objectLevel.
                purchaseCustomEventData.Add("weaponName", armoryData.objectCode + "_" + armoryData.objectLevel);
                purchaseCustomEventData.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
                purchaseCustomEventData.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
                purchaseCustomEventData.Add("intelSpent", string.Empty + armoryData.weaponCost);
                purchaseCustomEventData.Add("bluePrintType", string.Empty + armoryData.bluePrintType);
                purchaseCustomEventData.Add("bluePrintCount", string.Empty + levelData.bluePrints);
                AnalyticsManager.FireAnalyticsEvent("weapon_upgrade", purchaseCustomEventData);

                // setData reloads levelNo and levelData for the new level and re-prices ammo
                // before the row is redrawn.
                setData();
                setLevelUI();
            }
            else if (bluePrintCount < levelData.bluePrints)
            {
                //blue Prints not enough
                int bluePrintsNeeded = levelData.bluePrints - bluePrintCount;
                // This message is built in code rather than localized. Because the branches are
                // checked in order, the max-level alert further down is reached only when
                // blueprints and intel both suffice.
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), "You need " + bluePrintsNeeded +" more "+ armoryData.bluePrintType +" blueprints", string.Empty, string.Empty, AlertType.NormalOkAlert);
            }
            else if (GameManager.Instance.gameSessionHandler.intel < levelData.upgradeCost)
            {
                //intel not enough
                long intelNeed = (levelData.upgradeCost - GameManager.Instance.gameSessionHandler.intel);
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), "You need " + intelNeed + " more intel.", "CANCEL", "GET", AlertType.NormalOkCancelAlert);
                // PurchaseAlertDismissed removes itself when the alert closes; choosing GET there
                // leads to the intel store.
                GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += PurchaseAlertDismissed;

            }
            else if (armoryData.armoryLevelData.Length <= levelNo)
            {
                //MaxLevel already
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLevelReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert);
            }
        }
        else
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLevelReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert);
        }


	}

	/// <summary>
	/// Buys a locked weapon for weaponCost intel, or offers the intel store when the player is
	/// short.
	/// </summary>
	public void ArmoryBuyClick()
	{
        if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage != GameSession.BaseBuilderStages.StageII)
        {
            return;
        }
        SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");
		if (armoryData.weaponCost <= GameManager.Instance.gameSessionHandler.intel) {
			// The unlock is saved to the session and the price is charged. The panels are then
			// switched here directly rather than through setUI.
			isLocked = false;
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UnlockArmory (armoryData.objectCode);
			GameManager.Instance.gameSessionHandler.UpdateScore(0,-armoryData.weaponCost);
			// This hides lockPanel and newlockPanel, which setUI shows for locked weapons.
			lockPanel.SetActive (false);
			newlockPanel.SetActive (false);
			unLockPanel.SetActive (true);
            Dictionary<string, object> purchaseCustomEventData = new Dictionary<string, object>();
            purchaseCustomEventData.Add("weaponName", armoryData.objectName);
            purchaseCustomEventData.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            purchaseCustomEventData.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
            purchaseCustomEventData.Add("intelSpent", string.Empty + armoryData.weaponCost);
            // drivenType depends on the play mode; other modes send the event without that key.
            if (GameManager.Instance.gamePlayType == GamePlayType.Campaign)
            {
                purchaseCustomEventData.Add("drivenType", "playingCampaignStart");
            }
            else if (GameManager.Instance.gamePlayType == GamePlayType.PVP)
            {
                purchaseCustomEventData.Add("drivenType", "pvpStart");
            }
            else if (GameManager.Instance.gamePlayType == GamePlayType.CampaignTestPlay)
            {
                purchaseCustomEventData.Add("drivenType", "armory");
            }
            purchaseCustomEventData.Add("playingCampaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
           
            AnalyticsManager.FireAnalyticsEvent("weapon_purchase", purchaseCustomEventData);
        }
        else {
			// The shortfall fills the # in the localized message; for example, a cost of 500 with
			// 320 intel shows 180.
			int diff = (armoryData.weaponCost - (int)GameManager.Instance.gameSessionHandler.intel);
			string intelMsg = LocalizationManager.Instance.GetText ("getMissingIntel").ToUpper();
			intelMsg = intelMsg.Replace ("#", diff.ToString());
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase").ToUpper(), intelMsg, LocalizationManager.Instance.GetText("cancel").ToUpper(), LocalizationManager.Instance.GetText("get").ToUpper(), AlertType.NormalOkCancelAlert);
			GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += PurchaseAlertDismissed;

		}
	}

	/// <summary>
	/// Unsubscribes itself first, so it runs once per alert. When status is true it goes back one
	/// screen, then opens the intel offers in LevelMapScene or the HUD plus-button flow in
	/// BaseBuilder; other scenes get only the back step.
	/// </summary>
	void PurchaseAlertDismissed(bool status, bool isBack)
	{
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= PurchaseAlertDismissed;
		SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");
		if (status) {
			GameManager.Instance.uiManager.BackClick ();
			if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel () == "LevelMapScene") {
				GameObject currencyHolder = GameManager.Instance.uiManager.CreateScreen ("OffersPanel",true, string.Empty, false);
				currencyHolder.GetComponent<CurrencyStoreScreen> ().OfferContentSelected ("Intel");
			} else if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel () == "BaseBuilder") {
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView> ().PlusButtonsAction (1, "out of resource alert");
			}
		}
	}

    /// <summary>
    /// Takes the absolute count from the session event for this weapon's blueprint type. Updates
    /// are ignored while levelData is null.
    /// </summary>
    void OnBluePrintUpdate(BluePrintModel.BluePrintType type, int count)
    {
        if(type == armoryData.bluePrintType && levelData != null)
        {
            bluePrintCount = count;
        }
    }

    /// <summary>
    /// Skips unsubscribing when GameManager.Instance is already null.
    /// </summary>
    void OnDestroy ()
	{
        if(GameManager.Instance != null)
        {
            GameManager.Instance.gameSessionHandler.OnUpdateBluePrint -= OnBluePrintUpdate;
        }
    }

    public ArmoryLevelData getArmoryLevelData()
    {
        return levelData;
    }
    public ArmoryModel getArmoryData()
    {
        return armoryData;
    }

}
