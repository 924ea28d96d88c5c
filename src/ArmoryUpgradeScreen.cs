/*
 * Builds the armory list and runs the shared ammo purchase panel for whichever row asks for it.
 * Start clones the template cell once per visible armory entry under the template's own parent,
 * initialises each clone with this screen's callback, then hides the template. A cell's ammo
 * button calls OnAmmoClick, which opens the panel and remembers that cell; the buy buttons forward
 * to the remembered cell and then re-read its public fields. Closing the panel clears the
 * remembered cell, so the buy buttons depend on a cell being chosen first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArmoryUpgradeScreen : MonoBehaviour
{
	public delegate void OnAmmoButtonClick(ArmoryUpgradeCell cell);

	[SerializeField]
	private GameObject armoryCell;

	[SerializeField]
	private GameObject ammoPurchasePanel;

	[SerializeField]
	private Text armoryLevelNoText;

	[SerializeField]
	private Text ammoCountText;

	[SerializeField]
	private Text ammoBuyText;

	[SerializeField]
	private Text ammoPackBuyText;

	[SerializeField]
	private Text ammoCostText;

	[SerializeField]
	private Text ammoPackCost;

	[SerializeField]
	private Image ammoIcon;

	private ArmoryUpgradeCell currentArmoryAmmoPanel;

	private void Start()
	{
		List<ArmoryModel> allVisibleArmory = GameManager.Instance.skDataHolder.GetAllVisibleArmory();
		for (int i = 0; i < allVisibleArmory.Count; i++)
		{
			// Clones keep the template's parent and local layout; the template is hidden only
			// after cloning, so it stays out of the list.
			ArmoryUpgradeCell component = UnityEngine.Object.Instantiate(armoryCell, armoryCell.transform.parent, false).GetComponent<ArmoryUpgradeCell>();
			component.Init(allVisibleArmory[i], new OnAmmoButtonClick(OnAmmoClick));
		}
		armoryCell.SetActive(false);
	}

	private void OnAmmoClick(ArmoryUpgradeCell cell)
	{
		ammoPurchasePanel.SetActive(true);
		currentArmoryAmmoPanel = cell;
		setAmmoPanelUI();
	}

	/// <summary>
	/// Reads the selected cell's public fields, so it must run after the cell has recomputed them;
	/// the storage ratio is skipped when the cell has no level data.
	/// </summary>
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

	public void CloseButtonClick()
	{
		GameManager.Instance.uiManager.BackClick();
	}

	public void LevelFailCloseButtonClick()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
