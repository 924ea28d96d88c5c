/*
 * Runs a repair dialog for one placed object. Init fills in the name, icon and single-repair
 * price, then walks every room in the base layout and collects each damaged prop into two parallel
 * lists. It also sums those props' intel repair costs into the repair-all price. Both repair
 * buttons check the session's intel against their price, clear isDamaged, write the model back to
 * the GridItem, deduct the intel through UpdateScore and leave through BackButtonClick. When intel
 * is short, an alert shows how much more is needed. Init must run before any button handler,
 * because they all read the fields it sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RepairScreen : MonoBehaviour
{
    [SerializeField]
    Text repairText;
    [SerializeField]
    Text repairAllText;
    [SerializeField]
    Text itemNameText;
    [SerializeField]
    Image icon;

    /// <summary>
    /// Intel price for repair-all. Init only ever adds to it.
    /// </summary>
    int repairAllValue;

    GridItemModel currentGridItemModel;
    GameObject currentSelectedObject;
    UpgradeInfoModal currentObjectUpgradeModal;

    /// <summary>
    /// Kept in step with allRepairableObjects by index: entry i there is the GameObject whose
    /// GridItem owns this list's entry i, so one loop can update both.
    /// </summary>
    List<GridItemModel> allGridItems = new List<GridItemModel>();
    List<GameObject> allRepairableObjects = new List<GameObject>();
    List<UpgradeInfoModal> allObjectUpgradeModal;

    BaseBuilderOptionsController baseBuilderOptionsController;

    // Use this for initialization
    public void Init(GridItemModel model, GameObject selectedObject, UpgradeInfoModal objectUpgradeModal,BaseBuilderOptionsController controller = null)
    {
        currentGridItemModel = model;
        currentSelectedObject = selectedObject;
        currentObjectUpgradeModal = objectUpgradeModal;
        baseBuilderOptionsController = controller;

        itemNameText.text = model.assetName.ToUpper();
        // Icon path is built from objectCode plus "_1"; for example, objectCode "abc" loads
        // Sprites/Store_Icons/abc_1.
        icon.sprite = Resources.Load<Sprite>("Sprites/Store_Icons/" + model.objectCode + "_1");
        icon.SetNativeSize();
        repairText.text = currentObjectUpgradeModal.repairCost.intel.ToString();

        //collect all items

        if (BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items != null && BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Count > 0)
        {
            // Two-level walk: each room item may carry a PropsLayoutHandler whose own grid holds
            // props, and only props whose model is flagged isDamaged are collected.
            for (int i = 0; i < BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items.Count; ++i)
            {
                PropsLayoutHandler propsLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler.gridSystem.items[i].GetComponent<PropsLayoutHandler>();
                if (propsLayoutHandler != null && propsLayoutHandler.gridSystem.items != null && propsLayoutHandler.gridSystem.items.Count > 0)
                {
                    for (int j = 0; j < propsLayoutHandler.gridSystem.items.Count; j++)
                    {
                        if (propsLayoutHandler.gridSystem.items[j].gridItemModel != null && propsLayoutHandler.gridSystem.items[j].gridItemModel.isDamaged)
                        {
                            allGridItems.Add(propsLayoutHandler.gridSystem.items[j].gridItemModel);
                            allRepairableObjects.Add(propsLayoutHandler.gridSystem.items[j].gameObject);
                        }
                    }
                }
            }
        }

        if (allGridItems != null && allGridItems.Count > 0)
        {
            for (int i = 0; i < allGridItems.Count; ++i)
            {
                // The lookup returns an untyped object. Only SKDefenseObjModal results add to the
                // total, read from upgradeCost at level minus one, so a level-1 prop reads entry
                // 0.
                System.Object upgradeData = GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(allGridItems[i].categoryCode, allGridItems[i].objectCode);
                if (upgradeData is SKDefenseObjModal)
                {
                    UpgradeInfoModal upgradeModal = ((SKDefenseObjModal)upgradeData).upgradeCost[allGridItems[i].objectLevel - 1];
                    if (upgradeModal != null)
                    {
                        repairAllValue += upgradeModal.repairCost.intel;
                    }
                }
            }
        }
        // If nothing was summed, for example because no damaged prop was found or none resolved to
        // SKDefenseObjModal, repair-all is priced as the single repair. Two damaged props costing
        // 40 and 60 would instead give 100.
        if (repairAllValue == 0)
        {
            repairAllValue = currentObjectUpgradeModal.repairCost.intel;
        }

        repairAllText.text = repairAllValue.ToString();

    }

    public void RepairButtonClick()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);

        // Single repair costs only the selected object's repairCost.intel, not repairAllValue.
        if (GameManager.Instance.gameSessionHandler.intel >= currentObjectUpgradeModal.repairCost.intel)
        {
            currentGridItemModel.isDamaged = false;
            currentSelectedObject.GetComponent<GridItem>().UpdateSavedModel(currentGridItemModel);
            currentSelectedObject.GetComponent<GridItem>().RepairObject(true);
            // The intel cost is passed negated in the second argument.
            GameManager.Instance.gameSessionHandler.UpdateScore(0, -currentObjectUpgradeModal.repairCost.intel, 0, 0, false);
            if (baseBuilderOptionsController != null)
            {
                // The options controller is re-initialised with the updated model only when one
                // was handed to Init.
                baseBuilderOptionsController.Init(currentSelectedObject, currentGridItemModel);
            }
            // BackButtonClick plays the tap sound a second time, calls RepairObject(true) again
            // and navigates back.
            BackButtonClick();
        }
        else
        {
            // The amount still needed is the cost minus the intel held; cost 50 with 30 intel
            // shows 20 in place of "#" in the moreIntel text.
            int remainingIntel = (int)(currentObjectUpgradeModal.repairCost.intel - (int)GameManager.Instance.gameSessionHandler.intel);
            string description = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
            description = description.Replace("#", remainingIntel.ToString());
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), description, string.Empty, string.Empty, AlertType.NormalOkCancelAlert, null);
        }
    }

    public void RepairAllButtonClick()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);

        // Three outcomes: enough intel with props to repair, then no damaged props collected (an
        // OK-only alert), then not enough intel (the shortfall alert).
        if (allGridItems != null && allGridItems.Count > 0 && GameManager.Instance.gameSessionHandler.intel >= repairAllValue)
        {
            for (int i = 0; i < allGridItems.Count; ++i)
            {
                allGridItems[i].isDamaged = false;

                allRepairableObjects[i].GetComponent<GridItem>().UpdateSavedModel(allGridItems[i]);
                allRepairableObjects[i].GetComponent<GridItem>().RepairObject(true);
            }
            // The selected object is repaired on top of the listed props. The repairAllValue
            // deduction and the options refresh happen only inside this branch.
            if (currentGridItemModel != null)
            {
                currentGridItemModel.isDamaged = false;
                currentSelectedObject.GetComponent<GridItem>().UpdateSavedModel(currentGridItemModel);
                currentSelectedObject.GetComponent<GridItem>().RepairObject(true);
                GameManager.Instance.gameSessionHandler.UpdateScore(0, -repairAllValue, 0, 0, false);

                if (baseBuilderOptionsController != null)
                {
                    baseBuilderOptionsController.Init(currentSelectedObject, currentGridItemModel);
                }
            }
            BackButtonClick();
        }
        else if(allGridItems == null || allGridItems.Count < 1)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), LocalizationManager.Instance.GetText("noObject_repair").ToUpper(), string.Empty, string.Empty, AlertType.NormalOkAlert, null);
        }
        else
        {
            int remainingIntel = (int)(repairAllValue - (int)GameManager.Instance.gameSessionHandler.intel);
            string description = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
            description = description.Replace("#", remainingIntel.ToString());
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), description, string.Empty, string.Empty, AlertType.NormalOkCancelAlert, null);
        }
    }

    public void BackButtonClick()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);
        // Back passes true to RepairObject, while CloseButtonClick passes false; otherwise the two
        // handlers are identical.
        currentSelectedObject.GetComponent<GridItem>().RepairObject(true);
        GameManager.Instance.uiManager.BackClick();
    }

    public void CloseButtonClick()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);
        currentSelectedObject.GetComponent<GridItem>().RepairObject(false);
        GameManager.Instance.uiManager.BackClick();
    }
}
