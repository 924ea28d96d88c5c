/*
 * Builds and maintains the inventory menu. It creates one StoreItem cell per entry in the game
 * session's inventory and tracks the cells in storeMenuItems, so they can be counted down,
 * refreshed or destroyed. Start loads the cell prefab and then either opens the room tab (when tab
 * buttons are assigned) or fills the list directly; OnEnable rebuilds the cells and reselects the
 * room tab outside the tutorial. The removal methods lower an entry's count and drop both the
 * model and its cell once the count runs out. Tab clicks are gated by the tutorial step; they
 * recolour the tabs, rebuild a filtered panel under itemCell's parent and fire an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class InventoryPopulator : MonoBehaviour
{
    #region Public variables

    /// <summary>
    /// Reassigned from the session's inventory in Initialise, Populator and EnableItemsPanel, so it
    /// holds whatever that call last returned; RemoveFromTheList edits this list.
    /// </summary>
    public List<InventoryModel> inventoryList;
    /// <summary>
    /// Template whose parent is the container that EnableItemsPanel clears and refills; the
    /// template itself is deactivated after each rebuild.
    /// </summary>
    public GameObject itemCell;
    /// <summary>
    /// Tab buttons whose Image sprites InventoryButtonsClick swaps between selected and unselected.
    /// When roomsButton is unassigned, Start fills the menu with Populator instead of opening a
    /// tab.
    /// </summary>
    public GameObject roomsButton, portalsButton, decorsButton, defenseButton, resourceButton;

    #endregion
    #region private variables

    /// <summary>
    /// Resources path of the prefab EnableItemsPanel instantiates, set by the last matching tab
    /// case; it stays empty until one matches.
    /// </summary>
    private string prefabPath = string.Empty;
    private Transform thisTransform;
    private GameObject menu_item_prefab;
    /// <summary>
    /// Cells created through MenuItemSetter. It stays null until Start or Initialise runs, and
    /// ReloadInventoryPopulator relies on that to skip rebuilding.
    /// </summary>
    private List<StoreItem> storeMenuItems;
    private Sprite selectedSprite, unselectedSprite;
    private float duration = 0.1f;

    #endregion

    /// <summary>
    /// Set by both Start and Initialise, so Start's one-time setup is skipped when Initialise ran
    /// first.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Shown by EnableItemsPanel when the selected tab has no matching entries, and hidden
    /// otherwise.
    /// </summary>
    public GameObject noItemFoundText;
    #region built in method

    private void Awake()
    {
        // InventoryButtonsClick repeats these null checks, so it still works if it runs with the
        // sprites unset.
        if (selectedSprite == null)
        {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null)
        {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
        thisTransform = transform;
    }

    private void Start()
    {
        if (!initialized)
        {
            thisTransform = transform;
            menu_item_prefab = Resources.Load("Prefabs/BaseBuilder/UIElements/InventoryMenuItem") as GameObject;
            storeMenuItems = new List<StoreItem>();
            // With tab buttons present, the room tab ("roomCell") builds the panel; without them,
            // every inventory entry gets a cell.
            if (roomsButton != null)
            {
                InventoryButtonsClick("roomCell");
            }
            else
            {
                Populator();
            }

            initialized = true;
        }
    }

    #endregion

    /// <summary>
    /// On first activation Unity calls this before Start, while storeMenuItems is still null, so no
    /// rebuild happens; on later activations the cells are rebuilt from the current session
    /// inventory.
    /// </summary>
    private void OnEnable()
    {

        ReloadInventoryPopulator();

        // While a tutorial is showing, the current tab is left as it is; otherwise the room tab is
        // reselected.
        if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
        }
        else
        {
            if (roomsButton != null)
                InventoryButtonsClick("roomCell");
        }
    }

    private void OnDisable()
    {
        print("inventory populator");
    }

    #region public custom methods

    /// <summary>
    /// Setup for cells added before Start runs; it marks the component initialized so Start does
    /// nothing later. The prefab is loaded only when spectate is false.
    /// </summary>
    public void Initialise()
    {
        initialized = true;
        thisTransform = transform;
        if (!BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate)
            menu_item_prefab = Resources.Load("Prefabs/BaseBuilder/UIElements/InventoryMenuItem") as GameObject;
        storeMenuItems = new List<StoreItem>();
        inventoryList = GameManager.Instance.gameSessionHandler.gameSession.inventory;

    }

    /// <summary>
    /// Appends one cell per inventory entry without clearing existing ones, so a rebuild must first
    /// destroy and clear the cells, as ReloadInventoryPopulator does.
    /// </summary>
    private void Populator()
    {
        inventoryList = GameManager.Instance.gameSessionHandler.gameSession.inventory;
        for (int i = 0; i < inventoryList.Count; i++)
        {
            IndividualAdder(inventoryList[i]);
        }
    }

    public void ReloadInventoryPopulator()
    {
        if (storeMenuItems != null)
        {

            for (int i = 0; i < storeMenuItems.Count; i++)
            {
                // Cells may already have been destroyed elsewhere; Unity's overloaded null checks
                // on the component and on its gameObject skip those.
                if (storeMenuItems[i] != null && storeMenuItems[i].gameObject != null)
                {
                    UnityEngine.Object.Destroy(storeMenuItems[i].gameObject);
                }
            }
            storeMenuItems.Clear();
            Populator();
        }
    }

    public void IndividualAdder(InventoryModel new_inventory_item)
    {
        // Covers calls made before Start has loaded the prefab.
        if (menu_item_prefab == null)
        {
            Initialise();
        }
        GameObject NewItem = Instantiate(menu_item_prefab, thisTransform, false) as GameObject;
        NewItem.transform.localScale = Vector3.one;

        MenuItemSetter(NewItem, new_inventory_item);
    }

    /// <summary>
    /// Prefers the tracked cell with the same objectCode and falls back to the cell passed in. With
    /// deductCount false, any count of 1 or more is kept and the cell only shows it. Example: count
    /// 3 and deductCount true gives 2 and an updated cell; count 1 and deductCount true gives 0,
    /// then the entry leaves inventoryList and its cell is destroyed; count 0 with deductCount
    /// false is removed without decrementing.
    /// </summary>
    public void IndividualRemover(StoreItem _storeItem1, InventoryModel _inventoryModel, bool deductCount = true)
    {
        StoreItem _storeItem = null;
        if (storeMenuItems != null)
        {
            _storeItem = storeMenuItems.Find(delegate (StoreItem e)
          {
              return e.skModel.objectCode == _inventoryModel.objectCode;
          });
        }
        if (_storeItem == null)
        {
            _storeItem = _storeItem1;
        }

        if (_inventoryModel.count > 1 || (_inventoryModel.count == 1 && !deductCount))
        {
            if (deductCount)
            {
                _inventoryModel.count = _inventoryModel.count - 1;
                // Each unit deducted also takes the model's own ID string out of extraIDs when it
                // is present.
                if (_inventoryModel.extraIDs.Contains(_inventoryModel.ID.ToString()))
                {
                    _inventoryModel.extraIDs.Remove(_inventoryModel.ID.ToString());
                }
            }

            _storeItem.InventoryItemCountSetter(_inventoryModel.count);
        }
        else
        {
            if (deductCount)
            {
                _inventoryModel.count = _inventoryModel.count - 1;
                if (_inventoryModel.extraIDs.Contains(_inventoryModel.ID.ToString()))
                {
                    _inventoryModel.extraIDs.Remove(_inventoryModel.ID.ToString());
                }
            }
            RemoveFromTheList(_inventoryModel);
            if (storeMenuItems != null)
            {
                storeMenuItems.Remove(_storeItem);
            }
            if (_storeItem.gameObject != null)
            {
                Destroy(_storeItem.gameObject);
            }
        }
    }

    /// <summary>
    /// Always deducts one unit. Above a count of 1 it decrements and updates any matching cell; at
    /// 1 or below it removes the entry and its cell without lowering count. Unlike the other
    /// overload, it tolerates a missing cell.
    /// </summary>
    public void IndividualRemover(InventoryModel inventoryModel)
    {
        StoreItem _storeItem = null;
        if (storeMenuItems != null)
        {
            _storeItem = storeMenuItems.Find(delegate (StoreItem e)
            {
                return e.skModel.objectCode == inventoryModel.objectCode;
            });
        }

        if (inventoryModel.count > 1)
        {
            inventoryModel.count--;
            if (inventoryModel.extraIDs.Contains(inventoryModel.ID.ToString()))
            {
                inventoryModel.extraIDs.Remove(inventoryModel.ID.ToString());
            }
            if (_storeItem != null)
            {
                _storeItem.InventoryItemCountSetter(inventoryModel.count);
            }
        }
        else
        {
            RemoveFromTheList(inventoryModel);
            if (storeMenuItems != null && _storeItem != null)
            {
                storeMenuItems.Remove(_storeItem);
            }
            if (_storeItem != null && _storeItem.gameObject != null)
            {
                Destroy(_storeItem.gameObject);
            }

        }
    }

    /// <summary>
    /// Matches cells by model reference, not by objectCode, so only cells built from this exact
    /// InventoryModel are refreshed; storeMenuItems must already exist.
    /// </summary>
    public void UpdateIndividualItemCount(InventoryModel _inventoryModel)
    {
        foreach (StoreItem _storeItem in storeMenuItems)
        {
            if (_storeItem.inventoryModel == _inventoryModel)
            {
                _storeItem.InventoryItemCountSetter(_inventoryModel.count);
            }
        }
    }

    #endregion


    #region private custom methods


    private void MenuItemSetter(GameObject menu_item, InventoryModel inventryModel)
    {
        // Looks up the static item data by category and object code; entries with no data are not
        // initialised or added to storeMenuItems.
        SKBaseModal skModel = (SKBaseModal)GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(inventryModel.categoryCode, inventryModel.objectCode);
        if (skModel == null)
        {
            return;
        }

        // Copies the inventory ID onto the data model before the cell is initialised with both.
        skModel.ID = inventryModel.ID;
        StoreItem storeItem = menu_item.GetComponent<StoreItem>();
        storeItem.IntialiseInventoryMenuItem(skModel, inventryModel);
        storeMenuItems.Add(storeItem);
    }

    /// <summary>
    /// Removes only the first entry sharing the objectCode; the break stops the loop right after
    /// the list shifts.
    /// </summary>
    public void RemoveFromTheList(InventoryModel inventoryModel)
    {
        if (inventoryList == null)
            return;
        for (int i = 0; i < inventoryList.Count; i++)
        {
            InventoryModel x = inventoryList[i];
            if (x.objectCode == inventoryModel.objectCode)
            {
                inventoryList.Remove(x);
                break;
            }
        }

    }

    #endregion

    #region UI callback Events
    /// <summary>
    /// MoveGlowBar reads only its anchored x.
    /// </summary>
    public GameObject glowBar;

    public void InventoryButtonsClick(string name)
    {
        // During a tutorial, a click goes on only for allowed pairs: location StoreRoom-Open with
        // roomCell, or StoreComputer-Open or StoreServer-Open with resourceCell; every other click
        // returns here.
        if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            bool enableTheShit = true;
            string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;

            if (location.Equals("StoreRoom-Open") && name.Equals("roomCell"))
            {
                enableTheShit = false;
            }
            else if ((location.Equals("StoreComputer-Open") && name.Equals("resourceCell")) || (location.Equals("StoreServer-Open") && name.Equals("resourceCell")))
            {
                enableTheShit = false;
            }

            if (enableTheShit)
                return;


        }

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");

        if (selectedSprite == null)
        {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null)
        {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }

		// Without tab buttons there is nothing to recolour or filter, so the method ends right
		// after the tap sound.
		if (resourceButton == null) {
			return;
		}

        // All five tabs are reset first; MoveGlowBar then gives only the chosen one the selected
        // sprite.
        resourceButton.GetComponent<Image>().sprite = unselectedSprite;
        portalsButton.GetComponent<Image>().sprite = unselectedSprite;
        decorsButton.GetComponent<Image>().sprite = unselectedSprite;
        defenseButton.GetComponent<Image>().sprite = unselectedSprite;
        roomsButton.GetComponent<Image>().sprite = unselectedSprite;



        // Each tab name sets the prefab path and category code: decorCell and portalsCell share
        // one prefab, as do defenceCell and resourceCell. An unknown name keeps the previous
        // prefabPath, leaves every tab unselected and rebuilds nothing.
        switch (name)
        {
            case "decorCell":
                prefabPath = "Prefabs/Ingame_Prefabs/StorePortal";
                MoveGlowBar(decorsButton, "oc7");
                break;

            case "defenceCell":
                prefabPath = "Prefabs/Ingame_Prefabs/StoreDefence";
                MoveGlowBar(defenseButton, "oc5");
                break;

            case "roomCell":
                prefabPath = "Prefabs/Ingame_Prefabs/StoreRoom";
                MoveGlowBar(roomsButton, "oc4");
                break;

            case "portalsCell":
                prefabPath = "Prefabs/Ingame_Prefabs/StorePortal";
                MoveGlowBar(portalsButton, "oc8");
                break;

            case "resourceCell":
                prefabPath = "Prefabs/Ingame_Prefabs/StoreDefence";
                MoveGlowBar(resourceButton, "oc6");
                break;

        }

        // Fires even for unknown tab names; every value is sent as a string.
        Dictionary<string, object> venueParameters = new Dictionary<string, object>();
        venueParameters.Add("CampaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        venueParameters.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
        venueParameters.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
        venueParameters.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        venueParameters.Add("tabName", name);
        AnalyticsManager.FireAnalyticsEvent("inventory_tab", venueParameters);

    }

    /// <summary>
    /// Marks the button selected and rebuilds the items panel for the given category code.
    /// </summary>
    private void MoveGlowBar(GameObject targetBtn, string categoryCode)
    {
        Vector2 localPoint = targetBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        float pivot = ((localPoint.x - glowBar.GetComponent<RectTransform>().anchoredPosition.x) / targetBtn.transform.parent.GetComponent<RectTransform>().rect.width);
        if (pivot < 0)
        {
            pivot = -pivot;
        }

        if (pivot == 0)
        {
            targetBtn.GetComponent<Image>().sprite = selectedSprite;
            EnableItemsPanel(categoryCode);
        }
        else
        {
            targetBtn.GetComponent<Image>().sprite = selectedSprite;
            EnableItemsPanel(categoryCode);
        }
    }

    /// <summary>
    /// Reads the session inventory again and keeps entries whose categoryCode matches; for "oc5",
    /// entries with "oc9" are appended after them. Example: inventory [A oc5, B oc9, C oc4] with
    /// "oc5" gives [A, B].
    /// </summary>
    private void EnableItemsPanel(string _catagoryCode)
    {
        inventoryList = GameManager.Instance.gameSessionHandler.gameSession.inventory;
        List<InventoryModel> tempInventoryList = new List<InventoryModel>();
        for (int i = 0; i < inventoryList.Count; i++)
        {
            if (inventoryList[i].categoryCode == _catagoryCode)
            {
                tempInventoryList.Add(inventoryList[i]);
            }
        }

        if (_catagoryCode == "oc5")
        {
            for (int i = 0; i < inventoryList.Count; i++)
            {
                if (inventoryList[i].categoryCode == "oc9")
                {
                    tempInventoryList.Add(inventoryList[i]);
                }
            }
        }
        // Destroys every child still active; Destroy takes effect at the end of the frame, so
        // these objects remain in the hierarchy for the rest of this call.
        foreach (Transform child in itemCell.transform.parent)
        {
            if (child.gameObject.activeInHierarchy == true)
                Destroy(child.gameObject);
        }
        for (int i = 0; i < tempInventoryList.Count; i++)
        {
            // Loads the prefab from Resources on every iteration, using the path the tab chose.
            GameObject newObj = Instantiate((Resources.Load(prefabPath))) as GameObject;
            newObj.transform.SetParent(itemCell.transform.parent.transform, false);
            newObj.GetComponent<RectTransform>().localScale = Vector3.one;
            StoreItem si = newObj.GetComponent<StoreItem>();
            si.isInventoryItemInStore = true;
            SKBaseModal skModel = (SKBaseModal)GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(tempInventoryList[i].categoryCode, tempInventoryList[i].objectCode);
            if (skModel == null)
            {
                continue;
            }
            si.IntialiseInventoryMenuItem(skModel, tempInventoryList[i]);
        }
        // The empty-state text depends on how many entries matched, counting any that were skipped
        // for missing data.
        if (tempInventoryList.Count > 0)
        {
            noItemFoundText.SetActive(false);
        }
        else
        {
            noItemFoundText.SetActive(true);
        }
        itemCell.gameObject.SetActive(false);
    }

    #endregion
}
