/*
 * Drives one weapon row of the armory screen: it shows whether the weapon is locked, its level,
 * damage, blueprint progress and ammo, and it handles buying the weapon, upgrading it and buying
 * ammo. Init stores the weapon model and a callback from the owning screen, subscribes to
 * blueprint updates, then runs setData (reads saved state into fields) followed by setUI (writes
 * those fields to widgets); OnEnable repeats that pair once a model exists. Every purchase reads
 * and writes the shared session data on GameManager.Instance.gameSessionHandler and pays with its
 * intel value. The screen reads the public ammo fields after each purchase, so they must be
 * refreshed before it does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each instance is cloned by ArmoryUpgradeScreen and must receive Init before its buttons are
/// used, since almost every method reads weaponData.
/// </summary>
public class ArmoryUpgradeCell : MonoBehaviour
{
	[SerializeField]
	private Text levelNotText;

	[SerializeField]
	private Text usageLimmitText;

	[SerializeField]
	private Text ammoCountText;

	[SerializeField]
	private Text ammoMaxStorageText;

	[SerializeField]
	private Text damageText;

	[SerializeField]
	private Text bluePrintText;

	[SerializeField]
	private Text bluePrintName;

	[SerializeField]
	private Text ammoIntelText;

	[SerializeField]
	private Text levelUpIntelText;

	[SerializeField]
	private Text nameText;

	[SerializeField]
	private Text descriptionText;

	[SerializeField]
	private Text nameInfoText;

	[SerializeField]
	private Text armoryBuyCost;

	[SerializeField]
	private Text lockText;

	[SerializeField]
	private Text unlockLevelNoText;

	[SerializeField]
	private Image armoryIcon;

	[SerializeField]
	private Image armoryInfoIcon;

	[SerializeField]
	private Image bluePrintIcon;

	[SerializeField]
	private Image bluePrintFillerIcon;

	[SerializeField]
	private Image bluePrintBgIcon;

	[SerializeField]
	private GameObject lockPanel;

	[SerializeField]
	private GameObject unLockPanel;

	[SerializeField]
	private GameObject upgradePanel;

	[SerializeField]
	private Button upgradeButton;

	[SerializeField]
	private Button tutorialButton;

	/// <summary>
	/// Static description of the weapon passed to Init; null until then, which is what OnEnable
	/// checks.
	/// </summary>
	private ArmoryModel weaponData;

	/// <summary>
	/// Entry of weaponData.armoryLevelData for the current level; null when no entry matched, which
	/// the UI and purchase methods treat as the maximum level.
	/// </summary>
	private ArmoryLevelData levelData;

	/// <summary>
	/// Decided in setData and cleared by ArmoryBuyClick; while true, the upgrade and ammo buttons
	/// only show a "locked" alert.
	/// </summary>
	private bool isLocked;

	/// <summary>
	/// Blueprints owned of this weapon's blueprint type, kept in step with the session by
	/// OnBluePrintUpdate.
	/// </summary>
	private int bluePrintCount;

	/// <summary>
	/// The saved level is 1-based: level 1 uses armoryLevelData[0].
	/// </summary>
	public int levelNo;

	/// <summary>
	/// Public ammo values are read by ArmoryUpgradeScreen to fill its ammo purchase panel.
	/// </summary>
	public int ammoCount;

	public int lastAmmoCost;

	public int ammoPackCost;

	public int ammoPackCount;

	/// <summary>
	/// Supplied by the screen in Init; AmmoBuyClick passes this cell to it to open the ammo panel.
	/// </summary>
	private ArmoryUpgradeScreen.OnAmmoButtonClick onAmmoClick;

	public GameObject infoPanel;

	public GameObject mainPanel;

	/// <summary>
	/// Subscribes before the first refresh so blueprint changes arriving later update the row;
	/// OnDestroy removes the same handler.
	/// </summary>
	public void Init(ArmoryModel data, ArmoryUpgradeScreen.OnAmmoButtonClick callBack)
	{
		weaponData = data;
		GameSessionHandler gameSessionHandler = GameManager.Instance.gameSessionHandler;
		gameSessionHandler.OnUpdateBluePrint = (UnityEngine.Events.UnityAction<BluePrintModel.BluePrintType, int>)Delegate.Combine(gameSessionHandler.OnUpdateBluePrint, new UnityEngine.Events.UnityAction<BluePrintModel.BluePrintType, int>(OnBluePrintUpdate));
		onAmmoClick = callBack;
		setData();
		setUI();
	}

	/// <summary>
	/// On the first enable, before Init, weaponData is null and nothing is refreshed; after Init
	/// each re-enable reloads saved state.
	/// </summary>
	private void OnEnable()
	{
		if (weaponData != null)
		{
			setData();
			setUI();
		}
	}

	/// <summary>
	/// Reads the lock state, level, ammo and blueprints from the session and may permanently unlock
	/// the weapon as a side effect.
	/// </summary>
	private void setData()
	{
		base.name = weaponData.objectName;
		// The value returned by IsArmoryUnlocked is stored into isLocked; it stays true only if
		// the campaign level is also below unlockLevel, otherwise the weapon is unlocked and saved
		// as such.
		isLocked = GameManager.Instance.gameSessionHandler.gameSession.armoryData.IsArmoryUnlocked(weaponData.objectCode);
		int campaignLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
		if (isLocked && campaignLevel < weaponData.unlockLevel)
		{
			isLocked = true;
		}
		else
		{
			isLocked = false;
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UnlockArmory(weaponData.objectCode);
		}
		// Second chance to unlock: a weapon with cost 0 unlocks once GameLevel reaches its
		// unlockLevel, without any purchase.
		if (isLocked && weaponData.weaponCost == 0 && weaponData.unlockLevel <= GameManager.Instance.gameSessionHandler.GameLevel)
		{
			isLocked = false;
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UnlockArmory(weaponData.objectCode);
		}
		levelNo = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmoryLevel(weaponData.objectCode);
		// Maps the 1-based level to an array index, e.g. 3 entries and levelNo 2 give index 1; if
		// levelNo is past the last entry, levelData is not assigned here and keeps whatever value
		// it had before.
		if (weaponData.armoryLevelData.Length > 0 && weaponData.armoryLevelData.Length >= levelNo)
		{
			levelData = weaponData.armoryLevelData[levelNo - 1];
		}
		// A locked weapon shows its default ammo from the model instead of a saved count.
		if (isLocked)
		{
			ammoCount = weaponData.ammoCount;
		}
		else
		{
			ammoCount = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmoryAmmoCount(weaponData.objectCode);
		}
		bluePrintCount = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetBluePrintCount(weaponData.bluePrintType);
		setArmoryData();
	}

	/// <summary>
	/// Derives the price of one round and of a refill, e.g. max storage 20, ammo 14 and last cost 5
	/// give a pack of 6 rounds for 30 intel.
	/// </summary>
	private void setArmoryData()
	{
		if (levelData != null)
		{
			lastAmmoCost = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetLastAmmoCost(weaponData.objectCode);
			// A saved cost of 0 means nothing is stored, so the current level's base ammoCost is
			// used.
			if (lastAmmoCost == 0)
			{
				lastAmmoCost = levelData.ammoCost;
			}
			ammoPackCount = levelData.ammoMaxStorage - ammoCount;
			ammoPackCost = ammoPackCount * lastAmmoCost;
		}
	}

	/// <summary>
	/// Fills the static parts of the row and switches between the locked panel and the
	/// unlocked/upgrade panels, then chains into setLevelUI and setAmmoUI.
	/// </summary>
	private void setUI()
	{
		// The four colour types tint the shared blueprint icon, while weapon-specific types swap
		// its sprite; any other type leaves the icon as it is.
		switch (weaponData.bluePrintType)
		{
		case BluePrintModel.BluePrintType.Orange:
			bluePrintIcon.color = new Color(0.78f, 0.4f, 0f, 1f);
			break;
		case BluePrintModel.BluePrintType.Yellow:
			bluePrintIcon.color = new Color(0.78f, 0.78f, 0f, 1f);
			break;
		case BluePrintModel.BluePrintType.Blue:
			bluePrintIcon.color = new Color(0f, 0f, 1f, 1f);
			break;
		case BluePrintModel.BluePrintType.Red:
			bluePrintIcon.color = new Color(1f, 0f, 0f, 1f);
			break;
		case BluePrintModel.BluePrintType.knife:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_knife");
			break;
		case BluePrintModel.BluePrintType.shoeKnife:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_shoeKnife");
			break;
		case BluePrintModel.BluePrintType.AR:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_ar");
			break;
		case BluePrintModel.BluePrintType.pistol:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_pistol");
			break;
		case BluePrintModel.BluePrintType.sleepDart:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_dart");
			break;
		case BluePrintModel.BluePrintType.automaticGun:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_rifle");
			break;
		case BluePrintModel.BluePrintType.cufflinkMine:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_cufflink");
			break;
		case BluePrintModel.BluePrintType.umbrellaGun:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_umbrellaGun");
			break;
		case BluePrintModel.BluePrintType.grenade:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/br_granide");
			break;
		case BluePrintModel.BluePrintType.armor:
			bluePrintIcon.sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_armor");
			break;
		}
		if (isLocked)
		{
			lockPanel.SetActive(true);
			upgradePanel.SetActive(false);
			unLockPanel.SetActive(false);
			armoryBuyCost.text = weaponData.weaponCost.ToString();
			unlockLevelNoText.text = "LEVEL " + weaponData.unlockLevel.ToString();
		}
		else
		{
			lockPanel.SetActive(false);
			unLockPanel.SetActive(true);
			upgradePanel.SetActive(true);
		}
		// Weapon icons are loaded by object code with a "_2" suffix and resized to the sprite's
		// own size.
		armoryIcon.sprite = Resources.Load<Sprite>("Sprites/icons/Weapons/" + weaponData.objectCode + "_2");
		armoryIcon.SetNativeSize();
		nameText.text = weaponData.objectName.ToUpper();
		descriptionText.text = weaponData.objectDescription.ToUpper();
		setLevelUI();
	}

	/// <summary>
	/// Writes level, damage and blueprint progress; it runs after setData so levelData and
	/// bluePrintCount are current.
	/// </summary>
	private void setLevelUI()
	{
		levelNotText.text = levelNo.ToString();
		if (levelData != null)
		{
			damageText.text = levelData.damage.ToString();
			bluePrintText.text = bluePrintCount.ToString() + "/" + levelData.bluePrints.ToString();
			bluePrintName.text = "BLUE PRINT";
			levelUpIntelText.text = levelData.upgradeCost.ToString();
			// Only the shortfall case sets a colour here; both the upgrade cost and the buy cost
			// turn red when intel is below the upgrade cost.
			if (GameManager.Instance.gameSessionHandler.intel < (float)levelData.upgradeCost)
			{
				levelUpIntelText.color = Color.red;
				armoryBuyCost.color = Color.red;
			}
			// Fraction of the required blueprints already owned, e.g. 3 of 6 gives 0.5 for both
			// fill images.
			float bluePrintFill = (float)bluePrintCount / (float)levelData.bluePrints;
			bluePrintBgIcon.fillAmount = bluePrintFill;
			bluePrintFillerIcon.fillAmount = bluePrintFill;
		}
		// With no level data or just one level there is nothing to upgrade, so the whole container
		// of the unlock panel is hidden.
		if (levelData == null || weaponData.armoryLevelData.Length == 1)
		{
			unLockPanel.transform.parent.gameObject.SetActive(false);
		}
		setAmmoUI();
	}

	/// <summary>
	/// Returns early without level data, so every later use of levelData in this method has a
	/// value.
	/// </summary>
	private void setAmmoUI()
	{
		if (levelData == null)
		{
			return;
		}
		ammoCountText.text = levelData.ammoUseLimit.ToString();
		// An ammoUseLimit of 0 is shown as an infinity sign.
		if (levelData.ammoUseLimit == 0)
		{
			ammoCountText.text = "∞";
		}
		if (levelData != null)
		{
			// A positive use limit caps the in-memory ammoCount, e.g. 30 owned with a limit of 25
			// becomes 25; the saved count is not changed here.
			if (levelData.ammoUseLimit > 0 && ammoCount > levelData.ammoUseLimit)
			{
				ammoCount = levelData.ammoUseLimit;
			}
			usageLimmitText.text = levelData.energy.ToString();
			// The energy value is written but its parent object is hidden, so it does not appear.
			usageLimmitText.transform.parent.gameObject.SetActive(false);
			ammoMaxStorageText.text = "/" + levelData.ammoMaxStorage.ToString();
		}
	}

	/// <summary>
	/// Buys a single round at lastAmmoCost, then recomputes the pack price and ammo widgets so the
	/// screen sees fresh values.
	/// </summary>
	public void AmmoPurchasePanelClick()
	{
		if (levelData != null)
		{
			// Purchase needs both enough intel and room below ammoMaxStorage; intel exactly equal
			// to the cost is enough.
			if (GameManager.Instance.gameSessionHandler.intel >= (float)lastAmmoCost && ammoCount < levelData.ammoMaxStorage)
			{
				ammoCount++;
				GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateAmmoCount(weaponData.objectCode, 1);
				// Records the price just paid so the next setArmoryData call reads the stored last
				// cost instead of the level's base cost.
				GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateLastAmmoCost(weaponData.objectCode, lastAmmoCost, true);
				// The second UpdateScore argument carries the intel change, here negative to spend
				// it.
				GameManager.Instance.gameSessionHandler.UpdateScore(0, -lastAmmoCost, 0, 0, false);
				setArmoryData();
				setAmmoUI();
			}
			else if (ammoCount >= levelData.ammoMaxStorage)
			{
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("reachedMaxLimit").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
			}
			else if (GameManager.Instance.gameSessionHandler.intel <= (float)lastAmmoCost)
			{
				// Intel is truncated before subtracting, e.g. cost 12 and intel 7.9 give 12 - 7 =
				// 5, which replaces "#" in the localized text.
				int intelNeeded = lastAmmoCost - (int)GameManager.Instance.gameSessionHandler.intel;
				string message = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
				message = message.Replace("#", intelNeeded.ToString());
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), message, string.Empty, string.Empty, AlertType.NormalOkAlert, null);
			}
		}
		else
		{
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLevelReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
		}
	}

	/// <summary>
	/// Buys the whole refill computed by setArmoryData in one payment; unlike the single-round path
	/// it does not record a last ammo cost.
	/// </summary>
	public void AmmoPACKPurchasePanelClick()
	{
		if (levelData != null)
		{
			if (GameManager.Instance.gameSessionHandler.intel >= (float)ammoPackCost && ammoCount < levelData.ammoMaxStorage)
			{
				// Adding ammoPackCount fills storage exactly to ammoMaxStorage, because the pack
				// size is the gap to the maximum.
				ammoCount += ammoPackCount;
				GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateAmmoCount(weaponData.objectCode, ammoPackCount);
				GameManager.Instance.gameSessionHandler.UpdateScore(0, -ammoPackCost, 0, 0, false);
				setArmoryData();
				setAmmoUI();
			}
			else if (GameManager.Instance.gameSessionHandler.intel <= (float)ammoPackCost)
			{
				int intelNeeded = ammoPackCost - (int)GameManager.Instance.gameSessionHandler.intel;
				string message = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
				message = message.Replace("#", intelNeeded.ToString());
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), message, string.Empty, string.Empty, AlertType.NormalOkAlert, null);
			}
			else if (ammoCount >= levelData.ammoMaxStorage)
			{
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("reachedMaxLimit").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
			}
		}
		else
		{
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLevelReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
		}
	}

	/// <summary>
	/// Blocked while the base-builder tutorial is showing; otherwise a locked weapon gets an alert
	/// and an unlocked one hands this cell to the screen's ammo panel.
	/// </summary>
	public void AmmoBuyClick()
	{
		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
		{
			BaseBuilderTutorialController tutorialController = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController;
			if (tutorialController != null && tutorialController.isTutorialShowing)
			{
				return;
			}
		}
		if (isLocked)
		{
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("locked").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
		}
		else
		{
			onAmmoClick(this);
		}
	}

	/// <summary>
	/// Upgrades one level when three conditions hold: another level entry exists, enough blueprints
	/// are owned and intel covers the upgrade cost.
	/// </summary>
	public void ArmoryUpgradeClick()
	{
		if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
		{
			BaseBuilderTutorialController tutorialController = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController;
			if (tutorialController != null && tutorialController.isTutorialShowing)
			{
				return;
			}
		}
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		if (isLocked)
		{
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("locked").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
		}
		else if (levelData != null)
		{
			// armoryLevelData.Length > levelNo means index levelNo, the next 1-based level,
			// exists.
			if (weaponData.armoryLevelData.Length > levelNo && bluePrintCount >= levelData.bluePrints && GameManager.Instance.gameSessionHandler.intel >= (float)levelData.upgradeCost)
			{
				levelNo++;
				GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateArmoryLevel(weaponData.objectCode, 1);
				// Costs are taken from levelData before setData replaces it, so the current
				// level's requirements are paid, not the next level's.
				bluePrintCount -= levelData.bluePrints;
				GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(weaponData.bluePrintType, -levelData.bluePrints, null);
				GameManager.Instance.gameSessionHandler.UpdateScore(0, -levelData.upgradeCost, 0, 0, false);
				// Passes 0 as the last ammo cost; if that reads back as 0, setArmoryData falls
				// back to the new level's base ammoCost.
				GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateLastAmmoCost(weaponData.objectCode, 0, false);
				// setData reloads the level from the session and selects the next level's entry;
				// setLevelUI is called separately because setData does not update the level
				// widgets.
				setData();
				setLevelUI();
				Dictionary<string, object> eventParameters = new Dictionary<string, object>();
				eventParameters.Add("currentPlayerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
				eventParameters.Add("securitylevelnumber", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
				eventParameters.Add("totalIntel", string.Empty + GameManager.Instance.gameSessionHandler.intel);
				eventParameters.Add("totalBadges", string.Empty + GameManager.Instance.gameSessionHandler.badges);
				eventParameters.Add("Honorpoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
				eventParameters.Add("weaponName", weaponData.objectCode + "_" + weaponData.objectLevel);
				AnalyticsManager.FireAnalyticsEvent("Weapons_Upgrade", eventParameters);
				if (weaponData.objectCode == "o59")
				{
					GameManager.Instance.questManager.UpdateQuest(QuesTypes.UpgradeKnife, 1, WeaponType.None, BluePrintModel.BluePrintType.None);
				}
			}
			else if (bluePrintCount < levelData.bluePrints)
			{
				int bluePrintsNeeded = levelData.bluePrints - bluePrintCount;
				string message = LocalizationManager.Instance.GetText("moreBadgesType").ToUpper();
				message = message.Replace("#", bluePrintsNeeded.ToString());
				message = message.Replace("$", weaponData.bluePrintType.ToString());
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), message, string.Empty, string.Empty, AlertType.NormalOkAlert, null);
			}
			else if (GameManager.Instance.gameSessionHandler.intel < (float)levelData.upgradeCost)
			{
				int intelNeeded = levelData.upgradeCost - (int)GameManager.Instance.gameSessionHandler.intel;
				string message = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
				message = message.Replace("#", intelNeeded.ToString());
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), message, string.Empty, string.Empty, AlertType.NormalOkAlert, null);
			}
			else if (weaponData.armoryLevelData.Length <= levelNo)
			{
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLevelReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
			}
		}
		else
		{
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("maxLevelReached").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
		}
	}

	/// <summary>
	/// Unlocks the weapon for intel; on success the panels are switched directly instead of through
	/// setUI.
	/// </summary>
	public void ArmoryBuyClick()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		if ((float)weaponData.weaponCost <= GameManager.Instance.gameSessionHandler.intel)
		{
			isLocked = false;
			GameManager.Instance.gameSessionHandler.gameSession.armoryData.UnlockArmory(weaponData.objectCode);
			GameManager.Instance.gameSessionHandler.UpdateScore(0, -weaponData.weaponCost, 0, 0, false);
			lockPanel.SetActive(false);
			unLockPanel.SetActive(true);
			upgradePanel.SetActive(true);
			Dictionary<string, object> eventParameters = new Dictionary<string, object>();
			eventParameters.Add("weaponName", weaponData.objectName);
			eventParameters.Add("campaignLevel", string.Empty + GameManager.Instance.recentCompletedLevel);
			eventParameters.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
			eventParameters.Add("intelSpent", string.Empty + weaponData.weaponCost);
			eventParameters.Add("drivenType", "armory");
			eventParameters.Add("playingCampaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
			AnalyticsManager.FireAnalyticsEvent("weapon_purchase", eventParameters);
		}
		else
		{
			int intelNeeded = weaponData.weaponCost - (int)GameManager.Instance.gameSessionHandler.intel;
			string message = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
			message = message.Replace("#", intelNeeded.ToString());
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), message, LocalizationManager.Instance.GetText("cancel").ToUpper(), LocalizationManager.Instance.GetText("get").ToUpper(), AlertType.NormalOkCancelAlert, null);
			AlertController alertControllerInstance = GameManager.Instance.uiManager.AlertControllerInstance;
			alertControllerInstance.AlertDismissAction = (UnityEngine.Events.UnityAction<bool, bool>)Delegate.Combine(alertControllerInstance.AlertDismissAction, new UnityEngine.Events.UnityAction<bool, bool>(PurchaseAlertDismissed));
		}
	}

	/// <summary>
	/// Removes itself from AlertDismissAction first, so each failed purchase produces at most one
	/// handling of the dismissal.
	/// </summary>
	private void PurchaseAlertDismissed(bool status, bool isBack)
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		AlertController alertControllerInstance = GameManager.Instance.uiManager.AlertControllerInstance;
		alertControllerInstance.AlertDismissAction = (UnityEngine.Events.UnityAction<bool, bool>)Delegate.Remove(alertControllerInstance.AlertDismissAction, new UnityEngine.Events.UnityAction<bool, bool>(PurchaseAlertDismissed));
		// A true status opens an intel source chosen by the loaded scene; scenes other than the
		// two named ones do nothing.
		if (status)
		{
			if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene")
			{
				GameObject offersPanel = GameManager.Instance.uiManager.CreateScreen("OffersPanel", true, string.Empty, false);
				offersPanel.GetComponent<CurrencyStoreScreen>().OfferContentSelected("Intel");
			}
			else if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "BaseBuilder")
			{
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(1, "out of resource alert");
			}
		}
	}

	/// <summary>
	/// Only blueprints of this weapon's type are taken, and only the counter text changes; the fill
	/// images keep their last value until setLevelUI runs again.
	/// </summary>
	private void OnBluePrintUpdate(BluePrintModel.BluePrintType type, int count)
	{
		if (type == weaponData.bluePrintType && levelData != null)
		{
			bluePrintCount = count;
			bluePrintText.text = bluePrintCount.ToString() + "/" + levelData.bluePrints.ToString();
		}
	}

	/// <summary>
	/// Undoes the subscription from Init so the session handler holds no delegate to a destroyed
	/// cell; the null check covers GameManager already being gone.
	/// </summary>
	private void OnDestroy()
	{
		if (GameManager.Instance != null)
		{
			GameSessionHandler gameSessionHandler = GameManager.Instance.gameSessionHandler;
			gameSessionHandler.OnUpdateBluePrint = (UnityEngine.Events.UnityAction<BluePrintModel.BluePrintType, int>)Delegate.Remove(gameSessionHandler.OnUpdateBluePrint, new UnityEngine.Events.UnityAction<BluePrintModel.BluePrintType, int>(OnBluePrintUpdate));
		}
	}

	/// <summary>
	/// Read by ArmoryUpgradeScreen to show the maximum ammo storage; null at the maximum level.
	/// </summary>
	public ArmoryLevelData getArmoryLevelData()
	{
		return levelData;
	}

	public ArmoryModel getArmoryData()
	{
		return weaponData;
	}

	/// <summary>
	/// Loads the mapped tutorial mission as a campaign-tutorial level, passing 2.5f; codes without
	/// a mapping do nothing.
	/// </summary>
	public void TutorialButtonAction()
	{
		Debug.Log("tap:" + weaponData.objectCode);
		string levelNameForCode = GetLevelNameForCode(weaponData.objectCode);
		if (levelNameForCode != null)
		{
			GameManager.Instance.LoadScene("Mission", levelNameForCode, LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL, 2.5f);
		}
	}

	/// <summary>
	/// Each check is a separate if, so the last matching code sets the result; two codes share the
	/// cufflink-mine tutorial and unknown codes return null.
	/// </summary>
	private string GetLevelNameForCode(string code)
	{
		string result = null;
		if (code == "o59")
		{
			result = "Knife_Tutorial";
		}
		if (code == "o94")
		{
			result = "AR_Tutorial";
		}
		if (code == "o88")
		{
			result = "Gun_Tutorial";
		}
		if (code == "o61")
		{
			result = "ShoeKnife_Tutorial";
		}
		if (code == "o89")
		{
			result = "UmbrellaGun_Tutorial";
		}
		if (code == "o90")
		{
			result = "Rifle_Tutorial";
		}
		if (code == "o92")
		{
			result = "CufflinkMine_Tutorial";
		}
		if (code == "o198")
		{
			result = "CufflinkMine_Tutorial";
		}
		return result;
	}

	/// <summary>
	/// Swaps the main panel for the info panel and shows the tutorial button only for a fixed list
	/// of codes.
	/// </summary>
	public void InfoButtinAction()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		mainPanel.SetActive(false);
		infoPanel.SetActive(true);
		string objectCode = weaponData.objectCode;
		tutorialButton.gameObject.SetActive(false);
		// This list is separate from GetLevelNameForCode; o94 and o198 have tutorial names there
		// but are not listed here, so their button stays hidden.
		if (objectCode == "o59" || objectCode == "o88" || objectCode == "o61" || objectCode == "o89" || objectCode == "o90" || objectCode == "o92")
		{
			tutorialButton.gameObject.SetActive(true);
		}
		else
		{
			tutorialButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Restores the main panel hidden by InfoButtinAction.
	/// </summary>
	public void InfoBackButtinAction()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		mainPanel.SetActive(true);
		infoPanel.SetActive(false);
	}
}
