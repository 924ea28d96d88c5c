/*
 * Drives the security room upgrade panel: Init takes a grid item and its scene object, looks up
 * the current-level, next-level and unlock data, and setUI fills the texts and icon from that
 * data. When the current and next upgrade entries report the same level, the panel shows a
 * read-only info view with a list of items that unlock at the player's next level. An upgrade
 * click spends intel, raises the level, refreshes the cached lookups and saves the model to the
 * scene object. It then runs a timed progress bar, redraws, saves the session and closes the
 * screen. Init must run before any click or redraw, since every other method reads the fields it
 * sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel controller whose level, cost and storage figures all come from the cached gridModel and
/// the three lookup results that Init stores.
/// </summary>
public class UpgradeSecurityScreen : MonoBehaviour {
    public Text nameText;
    public Text levelText;
    public Text upgradeValueText;
    public Text upgradeTypeText;
    public Text secRoomLevelText;
    public Text intelGenerationRate;
    public Text maxStorage;
    public Text hackTimeText;

    public Image itemIcon;
    public Image upgradeFiller;

    UpgradeInfoModal nextLevelUpgardeModal;
    UpgradeInfoModal currentLevelUpgradeModal;
    UnlockInfoModal unlockInfoModal;
    GridItemModel gridModel;
    SKBaseModal baseModal;
    GameObject currentSelectedObject;
    public RectTransform scrollviewContent;
    public GameObject upgradebutton;
    public GameObject unlockPanel;
    public GameObject line;

    [SerializeField] private AudioSource thisAudioSource;
    BaseBuilderOptionsController _baseBuilderOptionsController;

    /// <summary>
    /// Player level cached by Init and used for the unlock lookup; the helper methods below declare
    /// a local of the same name that hides this field.
    /// </summary>
    int playerLevel = 1;
    /// <summary>
    /// Set for the whole progress animation, including the half-second pause after it, so that
    /// BackButtonClick ignores presses while an upgrade is being shown.
    /// </summary>
    bool isupgrading = false;
    // Use this for initialization
    void Start () {
        _baseBuilderOptionsController = BaseBuilderLoader.Instance.roomLayoutHandler.baseBuilder_optionController;
        // The intel generation row starts hidden; setUI and SetViewForInfo still write its text
        // but never reactivate it.
        intelGenerationRate.transform.parent.gameObject.SetActive(false);
    }


    //Init with  security room scene object
    public void Init(GridItemModel _model, GameObject selectedObject)
    {
        // The model is kept by reference, so the level change below and the one in
        // UpgradeButtonClick change the caller's object.
        gridModel = _model;


        // Level 0 is treated as level 1 before any lookup, so a new room at 0 reads upgrade data
        // for levels 1 and 2 rather than 0 and 1.
        if (gridModel.objectLevel == 0)
        {
            gridModel.objectLevel = 1;
        }

        playerLevel = GameManager.Instance.gameSessionHandler.level;

        currentLevelUpgradeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridModel.categoryCode, gridModel.objectCode, gridModel.objectLevel);
        // Next-level data is looked up by level + 1; setUI compares its level with the current
        // entry's level to pick upgrade view or info view.
        nextLevelUpgardeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridModel.categoryCode, gridModel.objectCode, gridModel.objectLevel + 1);

        unlockInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(gridModel.categoryCode, gridModel.objectCode, playerLevel);

        // Cast to SKBaseModal to read the object name and code used for the title and the icon
        // path.
        baseModal =(SKBaseModal) GameManager.Instance.skDataHolder.GetRoomDataInfoForEntity(gridModel.categoryCode, gridModel.objectCode);

        currentSelectedObject = selectedObject;
        setUI();
    }

    void setUI()
    {
        nameText.text = baseModal.objectName.ToUpper();
        // The title level and icon both show the level the room would reach, so a room at level 3
        // shows "4" and loads icon "<objectCode>_4".
        int holderVar = gridModel.objectLevel + 1;
        levelText.text = ((int)(gridModel.objectLevel + 1)).ToString();
        itemIcon.sprite = Resources.Load<Sprite>("Sprites/Store_Icons/SecurityRoom/" + baseModal.objectCode +"_"
            + holderVar);

        // When both lookups return the same level, the screen switches to the info view of the
        // current level and skips the cost and next-level figures.
        if (currentLevelUpgradeModal.level == nextLevelUpgardeModal.level)
        {
            upgradeValueText.transform.parent.gameObject.SetActive(false);
            SetViewForInfo();
            return;
        }
        // Max level is shown only when the level has reached the unlock limit and the unlock data
        // gives no later unlock level (0); otherwise the cost, storage, rate and hack time of the
        // next level are filled in.
        if (gridModel.objectLevel >= unlockInfoModal.maxUpgradeLimit && unlockInfoModal.nextUpgradeUnlockLevel == 0)
        {
            upgradeValueText.transform.parent.gameObject.SetActive(false);
            secRoomLevelText.text = LocalizationManager.Instance.GetText("maxLevelReached").ToUpper();
        }
        else
        {
            upgradeValueText.text = nextLevelUpgardeModal.upgradeCost.intel.ToString();
            // Each optional text field is null-checked so the panel still works when that label is
            // not wired in the inspector.
            if (maxStorage != null)
            {
                string holder = nextLevelUpgardeModal.maxStorage.intel.ToString();
                maxStorage.text = holder.ToUpper();
            }

            if (intelGenerationRate != null)
            {
                string holder = nextLevelUpgardeModal.recurringIncom.intel.ToString();
                holder += "/MIN.";
                intelGenerationRate.text = holder.ToUpper();
            }

            if (hackTimeText != null)
            {
                string holder = nextLevelUpgardeModal.hackTime.ToString();
                holder += "SEC.";
                hackTimeText.text = holder.ToUpper();
            }
            return;
        }
    }
    
    public void UpgradeButtonClick()
    {
        //PlaySFx sfx_button_tap
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");

        // Upgrading needs both room under the unlock limit and enough intel. At the limit with
        // enough intel neither branch runs, so the click only plays the tap sound.
        if (gridModel.objectLevel < unlockInfoModal.maxUpgradeLimit && GameManager.Instance.gameSessionHandler.intel >= nextLevelUpgardeModal.upgradeCost.intel)
        {
            // Adds the next level's point income and subtracts its intel cost in one score update.
            GameManager.Instance.gameSessionHandler.UpdateScore(nextLevelUpgardeModal.income.points,
                                                                -nextLevelUpgardeModal.upgradeCost.intel,
                                                                0,0,false);

            gridModel.objectLevel++;
            // Storage cap is read before the lookups are replaced, because the diff below needs
            // the old level's value.
            int preMaxStorageCap =  currentLevelUpgradeModal.maxStorage.intel;
            // All three lookups are redone against the new level so the later redraw and any
            // second click see fresh data.
            currentLevelUpgradeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridModel.categoryCode, gridModel.objectCode, gridModel.objectLevel);
            nextLevelUpgardeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridModel.categoryCode, gridModel.objectCode, gridModel.objectLevel + 1);
            unlockInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(gridModel.categoryCode, gridModel.objectCode, playerLevel);
            // Pushes the raised level back to the GridItem on the selected scene object.
            currentSelectedObject.GetComponent<GridItem>().UpdateSavedModel(gridModel);
            BaseBuilderLoader.Instance.roomLayoutHandler.SecurityRoomUpgrade(gridModel.objectLevel);
            GameManager.Instance.questManager.UpdateQuest(QuesTypes.UpgradeSecurityRoom, 1);
            GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.UpgradeSecurityRoomLevel, gridModel.objectLevel);


            // Only a rise in storage raises the player's intel cap: an old cap of 500 and a new
            // one of 800 pass 300 to SetMaxIntelCap, while a drop or no change passes nothing.
            int maxStorageDiff = currentLevelUpgradeModal.maxStorage.intel - preMaxStorageCap;

            if(maxStorageDiff >0)
            {
                GameManager.Instance.gameSessionHandler.SetMaxIntelCap(maxStorageDiff);
            }

            if (thisAudioSource != null)
            {
                SoundManager.Instance.PlaySound(thisAudioSource, thisAudioSource.clip);
            }

            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("honorpoints", "" + GameManager.Instance.gameSessionHandler.honorPoints);
            // Reads the cost from nextLevelUpgardeModal after the refresh above, so the value sent
            // comes from the entry after the new level.
            data.Add("intelSpent", "" + nextLevelUpgardeModal.upgradeCost.intel);
            data.Add("assetName", gridModel.objectCode + "_" + gridModel.objectLevel);
            data.Add("playerlevel", "" + GameManager.Instance.gameSessionHandler.level);
            data.Add("campaignLevel", "" + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            AnalyticsManager.FireAnalyticsEvent("base_upgrade", data);
            // The coroutine is started by its name string, so renaming UpgradeProgress without
            // changing this string means no progress animation and no save or close.
            StartCoroutine("UpgradeProgress");
        }
        else if(GameManager.Instance.gameSessionHandler.intel < nextLevelUpgardeModal.upgradeCost.intel)
        {
            string moreIntelText = LocalizationManager.Instance.GetText("moreIntel").ToUpper();
            // The "#" placeholder in the localized text becomes the shortfall: a cost of 1200 with
            // 900 intel on hand shows "300".
            moreIntelText = moreIntelText.Replace("#", (nextLevelUpgardeModal.upgradeCost.intel - GameManager.Instance.gameSessionHandler.intel).ToString());
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert").ToUpper(), moreIntelText,
                            LocalizationManager.Instance.GetText("cancel").ToUpper(), LocalizationManager.Instance.GetText("get").ToUpper(), AlertType.NormalOkCancelAlert);
            // Subscribes to the shared alert's dismiss event; PurchaseAlertDismissed removes
            // itself so that it runs once for this alert.
            GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += PurchaseAlertDismissed;
        }
    }

    IEnumerator UpgradeProgress()
    {

        isupgrading = true;

        float timer = 0;
        // The upgrade button, the line and the storage group are hidden while the filler's group
        // is shown, then restored once the bar is full.
        upgradebutton.SetActive(false);
        line.SetActive(false);
        maxStorage.transform.parent.transform.parent.transform.gameObject.SetActive(false);
        upgradeFiller.transform.parent.transform.parent.transform.gameObject.SetActive(true);

        // Duration is random between 2 and 4 seconds; with 3 seconds, the fill reaches 0.5 after
        // about 1.5 seconds of frame time.
        float randomLoadingTime = Random.Range(2f, 4f);

        while (timer <= randomLoadingTime)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;
            // The last pass through the loop can push the fill past 1, so it is set to exactly 1
            // afterwards.
            upgradeFiller.fillAmount = (timer) / (randomLoadingTime);
        }
        upgradeFiller.fillAmount = 1;
        upgradeFiller.transform.parent.transform.parent.transform.gameObject.SetActive(false);
        upgradebutton.SetActive(true);
        line.SetActive(true);
        maxStorage.transform.parent.transform.parent.transform.gameObject.SetActive(true);
        // Redraws from the lookups refreshed in UpgradeButtonClick, which now show the new level
        // and its following upgrade, or the max-level or info view.
        setUI();
        yield return new WaitForSeconds(0.5f);
        isupgrading = false;

        // Refreshes the next-level entry once more for the new level before the session is saved.
        nextLevelUpgardeModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(gridModel.categoryCode, gridModel.objectCode, gridModel.objectLevel + 1);
        GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false,false);
        // Closes the screen directly through the UI manager; isupgrading is already false by this
        // point.
        GameManager.Instance.uiManager.BackClick();

    }
    void PurchaseAlertDismissed(bool status, bool isBack)
    {
        // The handler is removed before anything else, so later alerts that use the same
        // controller do not call it again.
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= PurchaseAlertDismissed;
        // A true status closes this panel and opens the HUD's plus-button flow with index 1 and
        // the label "out of resource alert"; a false status does nothing further.
        if (status)
        {
            BackButtonClick();
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(1, "out of resource alert");
        }
    }
    public void BackButtonClick()
    {
        // Back presses are ignored while an upgrade animation runs, and no sound is played for
        // them.
        if (isupgrading)
        {
            return;
        }
        //PlaySFx sfx_button_tap
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");

        GameManager.Instance.uiManager.BackClick();
    }

    /// <summary>
    /// Builds a list of entities whose allowed count rises between the player's current level and
    /// the next one, from rooms, portals, defence items, resources, static objects and guards in
    /// that order.
    /// </summary>
    public List<UpgradeUnlockItem> GetNextLevelUnlockItems()
    {
        List<UpgradeUnlockItem> unlockItemsList = new List<UpgradeUnlockItem>();

        SKDataHolder dataHolder = GameManager.Instance.skDataHolder;

        //Added Room to the unlockItemsList
        AddUnlockItemsFromRooms(unlockItemsList, dataHolder.roomsInfo);

        //Added Portal to the unlockItemsList
        AddUnlockItemsFromPortals(unlockItemsList, dataHolder.portalsInfo);
    
        //Added Defense items to the unlockItemsList
        AddUnlockItemsFromDefenceItems(unlockItemsList, dataHolder.defenceItems);

        //Added Resource items to the unlockItemsList
        AddUnlockItemsFromResources(unlockItemsList, dataHolder.resourceObjects);

        //Added Static items to the unlockItemsList
        AddUnlockItemsFromStaticObjects(unlockItemsList, dataHolder.staticObjects);

        //Added Guards to the unlockItemsList
        AddUnlockItemsFromGuards(unlockItemsList, dataHolder.guardsInfo);


        Debug.Log("UnlockItemsCount:" + unlockItemsList.Count);

        return unlockItemsList;
    }


    /// <summary>
    /// Every helper here follows the same rule: for each entity it compares the unlock count at the
    /// player's level with the count at level + 1. When the count rises it adds one item with the
    /// difference, so a count of 2 at level 5 and 3 at level 6 adds an item with count 1.
    /// </summary>
    private void AddUnlockItemsFromRooms(List<UpgradeUnlockItem> items, List<SKRoomModal> modals)
    {
        foreach (SKRoomModal model in modals)
        {
            // FetchLevel is called inside the loop for each entity, not once, and not the
            // playerLevel cached by Init.
            int playerLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
            UnlockInfoModal lInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, playerLevel);

            int nextLevel = playerLevel + 1;
            UnlockInfoModal nInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, nextLevel);

            // An entity is skipped when either lookup returns null, so an entity with no unlock
            // entry at one of the two levels never appears in the list.
            if (nInfoModal != null && lInfoModal != null)
            {
                // Only increases count; an equal or lower count at the next level adds nothing.
                if (nInfoModal.count > lInfoModal.count)
                {
                    UpgradeUnlockItem upgradeItem = new UpgradeUnlockItem();
                    upgradeItem.cateogryCode = model.categoryCode;
                    upgradeItem.objectCode = model.objectCode;
                    upgradeItem.name = model.objectName;
                    upgradeItem.count = nInfoModal.count - lInfoModal.count;
                    items.Add(upgradeItem);
                }
            }
        }
    }

    private void AddUnlockItemsFromPortals(List<UpgradeUnlockItem> items, List<SKPortalModel> modals)
    {
        // Portal models are iterated as SKBaseModal since only the category, code and name are
        // read; the rule matches the rooms helper.
        foreach (SKBaseModal model in modals)
        {
            int playerLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
            UnlockInfoModal lInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, playerLevel);

            int nextLevel = playerLevel + 1;
            UnlockInfoModal nInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, nextLevel);

            if (nInfoModal != null && lInfoModal != null)
            {
                if (nInfoModal.count > lInfoModal.count)
                {
                    UpgradeUnlockItem upgradeItem = new UpgradeUnlockItem();
                    upgradeItem.cateogryCode = model.categoryCode;
                    upgradeItem.objectCode = model.objectCode;
                    upgradeItem.name = model.objectName;
                    upgradeItem.count = nInfoModal.count - lInfoModal.count;
                    items.Add(upgradeItem);
                }
            }
        }
    }

    private void AddUnlockItemsFromDefenceItems(List<UpgradeUnlockItem> items, List<SKDefenseObjModal> modals)
    {
        // Same comparison as the rooms helper, applied to defence items.
        foreach (SKBaseModal model in modals)
        {
            int playerLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
            UnlockInfoModal lInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, playerLevel);

            int nextLevel = playerLevel + 1;
            UnlockInfoModal nInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, nextLevel);

            if (nInfoModal != null && lInfoModal != null)
            {
                if (nInfoModal.count > lInfoModal.count)
                {
                    UpgradeUnlockItem upgradeItem = new UpgradeUnlockItem();
                    upgradeItem.cateogryCode = model.categoryCode;
                    upgradeItem.objectCode = model.objectCode;
                    upgradeItem.count = nInfoModal.count - lInfoModal.count;
                    upgradeItem.name = model.objectName;
                    items.Add(upgradeItem);
                }
            }
        }
    }

    private void AddUnlockItemsFromResources(List<UpgradeUnlockItem> items, List<SKResourceObjModal> modals)
    {
        // Same comparison as the rooms helper, applied to resource objects.
        foreach (SKBaseModal model in modals)
        {
            int playerLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
            UnlockInfoModal lInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, playerLevel);

            int nextLevel = playerLevel + 1;
            UnlockInfoModal nInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, nextLevel);

            if (nInfoModal != null && lInfoModal != null)
            {
                if (nInfoModal.count > lInfoModal.count)
                {
                    UpgradeUnlockItem upgradeItem = new UpgradeUnlockItem();
                    upgradeItem.cateogryCode = model.categoryCode;
                    upgradeItem.objectCode = model.objectCode;
                    upgradeItem.count = nInfoModal.count - lInfoModal.count;
                    upgradeItem.name = model.objectName;
                    items.Add(upgradeItem);
                }
            }
        }
    }

    private void AddUnlockItemsFromStaticObjects(List<UpgradeUnlockItem> items, List<SKStaticObjModal> modals)
    {
        // Same comparison as the rooms helper, applied to static objects.
        foreach (SKBaseModal model in modals)
        {
            int playerLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
            UnlockInfoModal lInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, playerLevel);

            int nextLevel = playerLevel + 1;
            UnlockInfoModal nInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, nextLevel);

            if (nInfoModal != null && lInfoModal != null)
            {
                if (nInfoModal.count > lInfoModal.count)
                {
                    UpgradeUnlockItem upgradeItem = new UpgradeUnlockItem();
                    upgradeItem.cateogryCode = model.categoryCode;
                    upgradeItem.objectCode = model.objectCode;
                    upgradeItem.count = nInfoModal.count - lInfoModal.count;
                    upgradeItem.name = model.objectName;
                    items.Add(upgradeItem);
                }
            }
        }
    }

    private void AddUnlockItemsFromGuards(List<UpgradeUnlockItem> items, List<SKGuardsModel> modals)
    {
        // Same comparison as the rooms helper, applied to guards.
        foreach (SKBaseModal model in modals)
        {
            int playerLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
            UnlockInfoModal lInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, playerLevel);

            int nextLevel = playerLevel + 1;
            UnlockInfoModal nInfoModal = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(model.categoryCode, model.objectCode, nextLevel);

            if (nInfoModal != null && lInfoModal != null)
            {
                if (nInfoModal.count > lInfoModal.count)
                {
                    UpgradeUnlockItem upgradeItem = new UpgradeUnlockItem();
                    upgradeItem.cateogryCode = model.categoryCode;
                    upgradeItem.objectCode = model.objectCode;
                    upgradeItem.count = nInfoModal.count - lInfoModal.count;
                    upgradeItem.name = model.objectName;
                    items.Add(upgradeItem);
                }
            }
        }
    }

    /// <summary>
    /// Info view for when setUI finds no distinct next level: unlike setUI, it shows the current
    /// level itself (a level 3 room shows "3" and icon "_3"), with the current level's cost,
    /// storage and rate, and the hack time of the next-level entry.
    /// </summary>
    public void SetViewForInfo()
    {
        upgradebutton.SetActive(false);

        nameText.text = baseModal.objectName.ToUpper();
        levelText.text = gridModel.objectLevel.ToString();

        itemIcon.sprite = Resources.Load<Sprite>("Sprites/Store_Icons/SecurityRoom/" + baseModal.objectCode + "_"
           + gridModel.objectLevel);

        upgradeValueText.text = currentLevelUpgradeModal.upgradeCost.intel.ToString();

        if (maxStorage != null)
        {
            string holder = currentLevelUpgradeModal.maxStorage.intel.ToString();
            maxStorage.text = holder;
        }

        if (intelGenerationRate != null)
        {
            string holder = currentLevelUpgradeModal.recurringIncom.intel.ToString();
            holder += "/MINUTE";
            intelGenerationRate.text = holder;
        }

        if (hackTimeText != null)
        {
            string holder = nextLevelUpgardeModal.hackTime.ToString();
            holder += "SEC.";
            hackTimeText.text = holder.ToUpper();
        }

        // Unlock items are gathered afresh on every call to this method.
        List<UpgradeUnlockItem> items = GetNextLevelUnlockItems();

        Debug.Log("UnlockItemsCount:" + items.Count);

        // Each call adds new entries under scrollviewContent without removing older ones.
        foreach (UpgradeUnlockItem item in items)
        {
            // The prefab is created under this panel, then moved into the scroll view with
            // worldPositionStays false, so it takes the content's layout rather than keeping its
            // world position.
            GameObject itemHolder = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/UI/Panels/Upgarde/UnlockItem"),this.transform)  as GameObject;
            if (itemHolder != null)
            {
                itemHolder.GetComponent<UnlockItem>().SetData(item.cateogryCode, item.objectCode,  item.name,item.count);
                itemHolder.transform.SetParent(scrollviewContent, false);
            }
        }
    }
}

/// <summary>
/// Plain data record for one unlock entry; count is how many more of that entity the next player
/// level allows, and the other fields are passed to UnlockItem.SetData.
/// </summary>
[System.Serializable]
public class UpgradeUnlockItem
{
    public string objectCode;
    public string cateogryCode;
    public string name;
    public int count;
}
