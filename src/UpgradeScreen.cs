/*
 * Drives a building-upgrade popup for one grid item. Init loads the current-level, next-level and
 * unlock data, then setUI shows one of two views: an upgrade view with next-level stats and intel
 * cost, or an info-only view when both data sets report the same level. Starting an upgrade
 * charges intel and notifies the selected GridItem. A one-second time-manager timer then cycles
 * through UpdateUpgradeTimer and ProcessUpgrade until the elapsed server time reaches the upgrade
 * time, when OnUpgradeFinish awards points, reloads data and closes the screen. Start reads
 * gridModel and both upgrade modals, so Init has to be called before Start runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeScreen : MonoBehaviour
{
	public Text nameText;
	public Text levelText;
	public Text upgradeValueText;
	public Text upgradeTypeText;
	public Text secRoomLevelText;
	public Text intelGenerationRate;
	public Text maxStorage;
	public Text reqSecurityLevel;
	public Image itemIcon;
	public GameObject infoIcon;
	public GameObject tutorialArrow;
	/// <summary>
	/// Next-level data: the upgrade view shows its stats, and the upgrade flow takes its intel
	/// cost, duration and point reward from it.
	/// </summary>
	private UpgradeInfoModal nextLevelUpgardeModal;
	private UpgradeInfoModal currentLevelUpgradeModal;
	private UnlockInfoModal unlockInfoModal;
	/// <summary>
	/// Item being upgraded; an upgradeTimeStamp above zero marks an upgrade already in progress and
	/// is the start time for all elapsed-time math.
	/// </summary>
	private GridItemModel gridModel;
	private SKBaseModal baseModal;
	/// <summary>
	/// Scene object whose GridItem component is told when an upgrade starts and finishes.
	/// </summary>
	private GameObject currentSelectedObject;
	public GameObject upgradebutton;
	[SerializeField]
	private AudioSource thisAudioSource;
	public Image upgradeFiller;
	public GameObject upgradePanel;
	public GameObject upgradingPanel;
	public Text upgradeTimeStr;
	public Text instantUpgradeCost;
	public Text upgradeTxt;
	public GameObject upgradeIcon;
	public GameObject trainingIcon;
	/// <summary>
	/// Set only by SetViewForInfo; when true, Start does not resume an in-progress upgrade.
	/// </summary>
	private bool isUpgradePanel;
	/// <summary>
	/// Replaced in Init by the session level and used as the key for unlock lookups, including the
	/// reload in OnUpgradeFinish.
	/// </summary>
	private int securityRoomLevel = 1;
	private BaseBuilderOptionsController _baseBuilderOptionsController;
	/// <summary>
	/// Badge price for finishing now, recomputed from remaining seconds on each non-tutorial tick
	/// and read by OnInstantUpgrade.
	/// </summary>
	private int instantBadgesCount;
	private bool isupgrading;
	/// <summary>
	/// Label slots whose first child holds a value Text; UpdateUIData fills up to three of them by
	/// index.
	/// </summary>
	public Text[] infoText;

	/// <summary>
	/// Reopening the screen on an item with a timestamp resumes the countdown; InitUpgradeProcess
	/// skips the charge because the timestamp is already set.
	/// </summary>
	private void Start()
	{
		upgradingPanel.SetActive(false);
		_baseBuilderOptionsController = BaseBuilderLoader.Instance.roomLayoutHandler.baseBuilder_optionController;
		if (gridModel.upgradeTimeStamp > 0L && !isUpgradePanel)
		{
			InitUpgradeProcess();
		}
		// Equal levels mean no next level, so the upgrading panel stays hidden even if the resume
		// step above turned it on.
		if (currentLevelUpgradeModal.level == nextLevelUpgardeModal.level)
		{
			upgradingPanel.SetActive(false);
		}
	}

	/// <summary>
	/// A level of 0 is treated as 1 before any lookup, so an unset item reads level 1 data as
	/// current and level 2 as next.
	/// </summary>
	public void Init(GridItemModel model, GameObject selectedObject)
	{
		if (model.objectLevel == 0)
		{
			model.objectLevel = 1;
		}
		securityRoomLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
		currentLevelUpgradeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(model.categoryCode, model.objectCode, model.objectLevel);
		nextLevelUpgardeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(model.categoryCode, model.objectCode, model.objectLevel + 1);
		unlockInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, securityRoomLevel);
		gridModel = model;
		baseModal = (SKBaseModal)GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(gridModel.categoryCode, gridModel.objectCode);
		currentSelectedObject = selectedObject;
		// Runs last because it reads every field assigned above.
		setUI();
	}

	private void setUI()
	{
		nameText.text = baseModal.objectName.ToUpper();
		// Shows the level being upgraded to, e.g. objectLevel 3 displays 4; the info view shows
		// the plain level instead.
		levelText.text = (gridModel.objectLevel + 1).ToString().ToUpper();
		
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
		{
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgrade4") || MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgradeDelay"))
			{
				if (tutorialArrow != null)
				{
					tutorialArrow.SetActive(true);
				}
			}
		}
		// Matching levels switch to the info view and skip all cost and requirement handling
		// below.
		if (currentLevelUpgradeModal.level == nextLevelUpgardeModal.level)
		{
			upgradeValueText.transform.parent.gameObject.SetActive(false);
			SetViewForInfo();
			return;
		}
		// At the current limit with no further unlock level, only the cost row is hidden and the
		// stat slots are left unfilled.
		if (gridModel.objectLevel >= unlockInfoModal.maxUpgradeLimit && unlockInfoModal.nextUpgradeUnlockLevel == 0)
		{
			upgradeValueText.transform.parent.gameObject.SetActive(false);
			return;
		}
		upgradeValueText.text = nextLevelUpgardeModal.upgradeCost.intel.ToString();
		UpdateUIData(nextLevelUpgardeModal);
		if (maxStorage != null)
		{
			string betterPrefabModalRoomInfoText = nextLevelUpgardeModal.maxStorage.intel.ToString();
			maxStorage.text = betterPrefabModalRoomInfoText;
		}
		if (intelGenerationRate != null)
		{
			string betterPrefabModalRoomInfoText = nextLevelUpgardeModal.recurringIncom.intel.ToString();
			betterPrefabModalRoomInfoText += "/HR";
			intelGenerationRate.text = betterPrefabModalRoomInfoText;
		}
		// The requirement label starts hidden and is shown only when the item has reached
		// maxUpgradeLimit; nextUpgradeUnlockLevel is nonzero here, since zero returned above. E.g.
		// limit 5, level 5, unlock level 3 puts 3 in place of # and hides the upgrade button.
		reqSecurityLevel.transform.gameObject.SetActive(false);
		{
			string temp_localized_var = LocalizationManager.Instance.GetText("requiredSecurityRoom").ToUpper();
			temp_localized_var = temp_localized_var.Replace("#", unlockInfoModal.nextUpgradeUnlockLevel.ToString());
			reqSecurityLevel.text =temp_localized_var;
			if (gridModel.objectLevel >= unlockInfoModal.maxUpgradeLimit)
			{
				reqSecurityLevel.transform.gameObject.SetActive(true);
				 temp_localized_var = LocalizationManager.Instance.GetText("requiredSecurityRoom").ToUpper();
				temp_localized_var = temp_localized_var.Replace("#", unlockInfoModal.nextUpgradeUnlockLevel.ToString());
				reqSecurityLevel.text = temp_localized_var;
				upgradebutton.SetActive(false);
			}
			infoIcon.SetActive(false);
		}
	}

	private void UpdateUpgradeLevelToBackUpItems()
	{
	}

	/// <summary>
	/// Invoke calls BackButtonClick by its string name after 2.5 seconds, so renaming that method
	/// breaks this delay.
	/// </summary>
	private void DismissScreenWithDelayInTutorial()
	{
		Invoke("BackButtonClick", 2.5f);
	}

	public void UpgradeButtonClick()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
		// During the gaurdUpgrade4 tutorial step, the limit and intel checks are bypassed;
		// InitUpgradeProcess still deducts the cost when no timestamp exists.
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgrade4"))
		{
			if (tutorialArrow != null)
			{
				tutorialArrow.SetActive(false);
			}
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
			DismissScreenWithDelayInTutorial();
			InitUpgradeProcess();
			return;
		}
		// Below the limit, enough intel starts the upgrade; otherwise an alert shows the
		// shortfall, e.g. cost 500 with 320 held shows 180.
		if (gridModel.objectLevel < unlockInfoModal.maxUpgradeLimit)
		{
			if (GameManager.Instance.gameSessionHandler.intel >= nextLevelUpgardeModal.upgradeCost.intel)
			{
				InitUpgradeProcess();
			}
			else
			{
				string temp_localized_var = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
				temp_localized_var = temp_localized_var.Replace("#", (nextLevelUpgardeModal.upgradeCost.intel - GameManager.Instance.gameSessionHandler.intel).ToString());
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), temp_localized_var, LocalizationManager.Instance.GetText("cancel").ToUpper(), LocalizationManager.Instance.GetText("get").ToUpper(), AlertType.NormalOkCancelAlert);
				// Adds PurchaseAlertDismissed to the shared dismiss action; that handler removes
				// itself, so it runs once per alert.
				GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction = (UnityEngine.Events.UnityAction<bool, bool>)System.Delegate.Combine(GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction, new UnityEngine.Events.UnityAction<bool, bool>(PurchaseAlertDismissed));
			}
		}
		else
		{
			// At the limit, an alert names the security room level needed, filled into the #
			// placeholder of the localized text.
			string text = "Upgrade to Security Room Level " + unlockInfoModal.nextUpgradeUnlockLevel;
			text = LocalizationManager.Instance.GetText("upgradeSecurityRoom").ToUpper();
			text = text.Replace("#", unlockInfoModal.nextUpgradeUnlockLevel.ToString());
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), text, LocalizationManager.Instance.GetText("okay").ToUpper(), LocalizationManager.Instance.GetText("okay").ToUpper(), AlertType.NormalOkAlert);
		}
	}

	/// <summary>
	/// Shared by first start and resume: shows the upgrading panel, starts the tick loop and the
	/// fill-bar animation.
	/// </summary>
	private void InitUpgradeProcess()
	{
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
		{
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgrade4") || MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgradeDelay"))
			{
				if (tutorialArrow != null)
				{
					tutorialArrow.SetActive(true);
					tutorialArrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(40f, tutorialArrow.GetComponent<RectTransform>().anchoredPosition.y);
				}
			}
		}
		// Only a first start stamps the server time, marks the GridItem and deducts intel, passed
		// as a negative second argument; a resumed upgrade already has a timestamp and is not
		// charged again.
		if (gridModel.upgradeTimeStamp <= 0L)
		{
			gridModel.upgradeTimeStamp = ServerTimer.Instance.ServerTimeStamp;
			currentSelectedObject.GetComponent<GridItem>().SetTimeStampForInactiveBase();
			GameManager.Instance.gameSessionHandler.UpdateScore(0, -nextLevelUpgardeModal.upgradeCost.intel, 0, 0, false);
		}
		currentSelectedObject.GetComponent<GridItem>().InitUpgradeProcess();
		upgradePanel.SetActive(false);
		upgradingPanel.SetActive(true);
		upgradeIcon.SetActive(true);
		// Category oc9 shows a training icon and label instead; the literal fallback covers a
		// null, empty or "-Null-" localization result.
		if (gridModel.categoryCode == "oc9")
		{
			upgradeIcon.SetActive(false);
			trainingIcon.SetActive(true);
			string trainingText = LocalizationManager.Instance.GetText("training");
			if (trainingText == null || trainingText.Length <= 0 || trainingText == "-Null-")
			{
				trainingText = "TRAINING...";
			}
			upgradeTxt.text = trainingText;
		}
		ProcessUpgrade();
		// Elapsed whole seconds since start; e.g. upgradeTime 600 started 150 s ago leaves 450,
		// which sets the badge price and starts the bar at 150/600 = 0.25.
		int serverTimeStamp = (int)(ServerTimer.Instance.ServerTimeStamp - gridModel.upgradeTimeStamp);
		instantBadgesCount = Utility.GetSpeedUpCostForRemainingTime(nextLevelUpgardeModal.upgradeTime - serverTimeStamp);
		StartCoroutine(UpgradeProgressAnim(nextLevelUpgardeModal.upgradeTime - serverTimeStamp, nextLevelUpgardeModal.upgradeTime));
	}

	/// <summary>
	/// Finishes one second later through Invoke once elapsed time reaches upgradeTime; otherwise
	/// arms a one-second timer whose callback calls back here, which forms the countdown loop.
	/// </summary>
	private void ProcessUpgrade()
	{
		int serverTimeStamp = (int)(ServerTimer.Instance.ServerTimeStamp - gridModel.upgradeTimeStamp);
		if (serverTimeStamp >= nextLevelUpgardeModal.upgradeTime)
		{
			Invoke("OnUpgradeFinish", 1f);
		}
		else
		{
			GameManager.Instance.timeManager.AddTimer(1f, UpdateUpgradeTimer);
		}
	}

	/// <summary>
	/// Removes its own registration before ProcessUpgrade adds a new one, so the timer is re-armed
	/// one tick at a time.
	/// </summary>
	private void UpdateUpgradeTimer()
	{
		GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);
		int serverTimeStamp = (int)(ServerTimer.Instance.ServerTimeStamp - gridModel.upgradeTimeStamp);
		string temp_localized_var = Utility.FormattedString(nextLevelUpgardeModal.upgradeTime - serverTimeStamp);
		if (upgradeTimeStr != null)
		{
			upgradeTimeStr.text = temp_localized_var;
		}
		// During gaurdUpgradeDelay the speed-up shows FREE and instantBadgesCount is not
		// refreshed; OnInstantUpgrade's tutorial branch takes no badges.
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgradeDelay"))
		{
			if (instantUpgradeCost != null)
			{
				instantUpgradeCost.text = "FREE";
			}
		}
		else
		{
			instantBadgesCount = Utility.GetSpeedUpCostForRemainingTime(nextLevelUpgardeModal.upgradeTime - serverTimeStamp);
			instantUpgradeCost.text = instantBadgesCount.ToString();
		}
		ProcessUpgrade();
	}

	/// <summary>
	/// The timer is removed here too because this can run from OnInstantUpgrade or the Invoke in
	/// ProcessUpgrade.
	/// </summary>
	private void OnUpgradeFinish()
	{
		GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);
		if (thisAudioSource != null)
		{
			SoundManager.Instance.PlaySound(thisAudioSource, thisAudioSource.clip);
		}
		GameManager.Instance.gameSessionHandler.UpdateScore(nextLevelUpgardeModal.income.points, 0L, 0, 0, false);
		// Reloads the modals from gridModel.objectLevel as it stands after GridItem handled the
		// finish, then closes the screen.
		currentLevelUpgradeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridModel.categoryCode, gridModel.objectCode, gridModel.objectLevel);
		nextLevelUpgardeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridModel.categoryCode, gridModel.objectCode, gridModel.objectLevel + 1);
		unlockInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(gridModel.categoryCode, gridModel.objectCode, securityRoomLevel);
		GameManager.Instance.uiManager.BackClick();
	}

	/// <summary>
	/// Three outcomes: the tutorial step finishes for free, enough badges finish now for
	/// instantBadgesCount, and too few badges show a shortfall alert.
	/// </summary>
	public void OnInstantUpgrade()
	{
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgradeDelay"))
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
			GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);
			// GridItem is finished first because OnUpgradeFinish then reloads data from the
			// model's level.
			currentSelectedObject.GetComponent<GridItem>().OnUpgradeFinish();
			OnUpgradeFinish();
		}
		else if (GameManager.Instance.gameSessionHandler.badges >= instantBadgesCount)
		{
			GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);
			// Badges are deducted through the third UpdateScore argument as a negative amount.
			GameManager.Instance.gameSessionHandler.UpdateScore(0, 0L, -instantBadgesCount, 0, false);
			currentSelectedObject.GetComponent<GridItem>().OnUpgradeFinish();
			OnUpgradeFinish();
		}
		else
		{
			string var = LocalizationManager.Instance.GetText("moreBadges").ToUpper();
			var = var.Replace("#", (instantBadgesCount - GameManager.Instance.gameSessionHandler.badges).ToString());
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), var, LocalizationManager.Instance.GetText("cancel").ToUpper(), LocalizationManager.Instance.GetText("get").ToUpper(), AlertType.NormalOkCancelAlert);
			GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction = (UnityEngine.Events.UnityAction<bool, bool>)System.Delegate.Combine(GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction, new UnityEngine.Events.UnityAction<bool, bool>(BadgesPurchaseAlertDismissed));
		}
	}

	/// <summary>
	/// The bar advances by local frame time, not server time, starting from the elapsed share; e.g.
	/// total 600 with 450 left starts at 150 and fills at one unit per second.
	/// </summary>
	private IEnumerator UpgradeProgressAnim(float timeLeft, int totalTime)
	{
		var timer = (float)totalTime - timeLeft;
		// The filler's grandparent object holds the bar; it is shown while running and hidden once
		// the fill reaches 1.
		upgradeFiller.transform.parent.transform.parent.transform.gameObject.SetActive(true);
		while (timer <= (float)totalTime)
		{
			yield return new WaitForEndOfFrame();
			timer += Time.deltaTime;
			upgradeFiller.fillAmount = timer / (float)totalTime;
		}
		upgradeFiller.fillAmount = 1f;
		upgradeFiller.transform.parent.transform.parent.transform.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Removes itself from the shared dismiss action so it fires once; a true status closes this
	/// screen and calls the HUD plus-button action with index 1.
	/// </summary>
	private void PurchaseAlertDismissed(bool status, bool isBack)
	{
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction = (UnityEngine.Events.UnityAction<bool, bool>)System.Delegate.Remove(GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction, new UnityEngine.Events.UnityAction<bool, bool>(PurchaseAlertDismissed));
		if (status)
		{
			GameManager.Instance.uiManager.BackClick();
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(1, "out of resource alert");
		}
	}

	/// <summary>
	/// Same pattern as PurchaseAlertDismissed, but calls the HUD action with index 2.
	/// </summary>
	private void BadgesPurchaseAlertDismissed(bool status, bool isBack)
	{
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction = (UnityEngine.Events.UnityAction<bool, bool>)System.Delegate.Remove(GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction, new UnityEngine.Events.UnityAction<bool, bool>(BadgesPurchaseAlertDismissed));
		if (status)
		{
			GameManager.Instance.uiManager.BackClick();
			MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(2, "out of resource alert");
		}
	}

	public void BackButtonClick()
	{
		// Back is ignored during either guard tutorial step and while isupgrading is set.
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgrade4") || MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("gaurdUpgradeDelay")))
		{
			return;
		}
		if (isupgrading)
		{
			return;
		}
		else
		{
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
			GameManager.Instance.uiManager.BackClick();
		}

	}

	/// <summary>
	/// Info-only view: hides the upgrade controls and shows the current level's number and stats.
	/// </summary>
	public void SetViewForInfo()
	{
		isUpgradePanel = true;
		upgradingPanel.SetActive(false);
		upgradebutton.transform.parent.gameObject.SetActive(false);
		// Keeps the first child's current width and sets its height to 500.
		base.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(base.transform.GetChild(0).GetComponent<RectTransform>().rect.width, 500f);
		nameText.text=baseModal.objectName.ToUpper();
		levelText.text = gridModel.objectLevel.ToString();
		reqSecurityLevel.transform.gameObject.SetActive(false);
		infoIcon.SetActive(true);
		upgradeValueText.text = currentLevelUpgradeModal.upgradeCost.intel.ToString();
		if (maxStorage != null)
		{
			string betterPrefabModalRoomInfoText = currentLevelUpgradeModal.maxStorage.intel.ToString();
			maxStorage.text = betterPrefabModalRoomInfoText.ToUpper();
		}
		if (intelGenerationRate != null)
		{
			string betterPrefabModalRoomInfoText = currentLevelUpgradeModal.recurringIncom.intel.ToString();
			betterPrefabModalRoomInfoText += "/HR";
			intelGenerationRate.text = betterPrefabModalRoomInfoText.ToUpper();
		}
		UpdateUIData(currentLevelUpgradeModal);
	}

	/// <summary>
	/// Picks the icon from Resources by objectCode with a "_1" suffix, using the Rooms subfolder
	/// for category oc4, then fills the stat slots by storeLayout.
	/// </summary>
	private void UpdateUIData(UpgradeInfoModal _model)
	{
		UpgradeInfoModal upgradeInfoModal = _model;
		string iconPath = "Sprites/Store_Icons/" + baseModal.objectCode + "_1";
		if (baseModal.categoryCode == "oc4")
		{
			iconPath = "Sprites/Store_Icons/Rooms/" + baseModal.objectCode + "_1";
		}
		itemIcon.sprite = Resources.Load<Sprite>(iconPath);
		// Guard and storage hide the third slot; a layout not listed leaves every slot as it was.
		switch (baseModal.storeLayout)
		{
		case "surveillance":
		{
			infoText[0].text = LocalizationManager.Instance.GetText("enemiesAlerted").ToUpper();
			// The value is the part before '-' in the first comma-separated entry, parsed as an
			// integer, so "04-12,7-2" shows "4"; non-numeric text makes int.Parse throw.
			string[] tempString = upgradeInfoModal.behaviour.Split(',');
			string iconPath2 = int.Parse(tempString[0].Split('-')[0].ToString()).ToString();
			infoText[0].transform.GetChild(0).GetComponent<Text>().text = iconPath2;
			infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
			infoText[1].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.health.ToString();
			infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
			infoText[2].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.hackTime.ToString() + " SEC.";
			break;
		}
		case "weapon":
			infoText[0].text = LocalizationManager.Instance.GetText("damage").ToUpper();
			infoText[0].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.damage.ToString();
			infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
			infoText[1].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.health.ToString();
			infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
			infoText[2].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.hackTime.ToString() + " SEC.";
			break;
		case "guard":
			infoText[0].text = LocalizationManager.Instance.GetText("damage").ToUpper();
			infoText[0].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.damage.ToString();
			infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
			infoText[1].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.health.ToString();
			infoText[2].gameObject.SetActive(false);
			break;
		case "generator":
			infoText[0].text = LocalizationManager.Instance.GetText("capacity").ToUpper();
			infoText[0].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.maxStorage.intel.ToString();
			infoText[1].text = LocalizationManager.Instance.GetText("intelGeneration").ToUpper();
			infoText[1].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.recurringIncom.intel + "/HR.";
			infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
			infoText[2].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.hackTime.ToString() + " SEC.";
			break;
		case "storage":
			infoText[0].text = LocalizationManager.Instance.GetText("storage").ToUpper();
			infoText[0].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.maxStorage.intel.ToString();
			infoText[1].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
			infoText[1].transform.GetChild(0).GetComponent<Text>().text = upgradeInfoModal.hackTime.ToString() + " SEC.";
			infoText[2].gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// The bool cast checks that GameManager still exists before unregistering the tick timer, so
	/// teardown does not touch a destroyed manager.
	/// </summary>
	private void OnDestroy()
	{
		if ((bool)GameManager.Instance)
		{
			GameManager.Instance.timeManager.RemoveTimer(UpdateUpgradeTimer);
		}
		StopAllCoroutines();
	}
}
