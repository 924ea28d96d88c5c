/*
 * Drives one entry of the base-builder store or inventory list. It fills the entry's labels, price
 * and lock state from an SKBaseModal template and, for inventory entries, from an InventoryModel,
 * and it turns a tap or an upward drag into placing that item in the mission base. Store entries
 * are set up through Init, which runs InitBase and then SetUI; inventory entries go through
 * IntialiseInventoryMenuItem, which runs InitBase and then InventoryMenuItemUISetter. Both paths
 * set skModel, isRooom and room_layer_mask, which BuyButtonClick reads later, and the price
 * BuyButtonClick checks is the upgradedIntelCost left by the UI setup. BuyButtonClick either
 * places a fixed item for a tutorial step, or checks funds, updates menus and inventory lists, and
 * creates a room or a prop at spawnPoint, using the FreeFlow area when no suitable room is found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Implements the three drag interfaces so that a drag on the entry can either scroll the
/// surrounding list or, for inventory entries, drop the item into the base.
/// </summary>
public class StoreItem : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Item details model from template. 
    /// </summary>
    public SKBaseModal skModel;
    /// <summary>
    /// Item details model from chamber inventory. 
    /// </summary>
    public InventoryModel inventoryModel;
    public MainMenuHandler mainMenuHandler;
    /// <summary>
    /// World position where a tapped or dragged item is created. Vector3.zero means no point has
    /// been chosen yet: BuyButtonClick then takes the world point under the screen centre, and it
    /// resets the field to zero when it finishes, so each placement picks a fresh point.
    /// </summary>
    private Vector3 spawnPoint = Vector3.zero;
    [SerializeField]
    public GameObject arrowPointer;
    /// <summary>
    /// Shown only when an entry's limit is reached; every setup path hides it first.
    /// </summary>
    public GameObject lockPanel;
    public GameObject populator;
    /// <summary>
    /// Found on the direct parent by IntialiseInventoryMenuItem; BuyButtonClick calls
    /// IndividualRemover on it once an inventory item is placed.
    /// </summary>
    private InventoryPopulator inventoryPopulator;
    private RoomLayoutHandler roomLayoutHandler;
    /// <summary>
    /// Written by SpawnPropInFreeFlow with the handler of the FreeFlow area.
    /// </summary>
    private PropsLayoutHandler selected_chamber_PropLayouthandler;

    public GameObject infoButtonObj;
    public Button buyButton;
    public Button useButton;
    public Image costIcon;
    public Image itemImage;
    public Image roomInfoIcon;
    public Text itemName;
    public Text itemsLeftText;
    public Text unlocksAtText;
    public Text costLabel;
    public Text inventoryCount;
    public Text levelNumber_Text;
    public Text descriptionText;
    /// <summary>
    /// Stat rows filled by UpdateUIData: infoText holds the row names and valueText holds the
    /// values at the same index, with three rows in each array.
    /// </summary>
    public Text[] infoText;
    public Text[] valueText;

    /// <summary>
    /// isInventoryStoreItem makes SetUI use SetInventoryStoreItemUI, and isInventoryItemInStore
    /// decides which second inventory list BuyButtonClick removes a placed item from and which
    /// image rules apply. Neither flag is assigned in this class.
    /// </summary>
    public bool isInventoryStoreItem;
    public bool isInventoryItemInStore;
    private Transform missionBaseTransform;
    private ScrollRect scrollRect;
    /// <summary>
    /// Mask for the "Room" layer, built in InitBase; InsideChamberCheck uses it, so InitBase must
    /// run before any placement.
    /// </summary>
    private int room_layer_mask;
    /// <summary>
    /// True only for entries built through IntialiseInventoryMenuItem. It turns a drag from plain
    /// scrolling into drag-to-place, and it makes BuyButtonClick remove the inventory entry instead
    /// of checking a price.
    /// </summary>
    private bool is_inventory_item = false;
    /// <summary>
    /// Price after the per-copy multiplier, computed by SetBasicUiWithUnlockInfo or
    /// SetInventoryStoreItemUI. BuyButtonClick compares it with the player's intel or badges, so if
    /// neither setup ran it stays 0 and that check always passes.
    /// </summary>
    private int upgradedIntelCost;
    /// <summary>
    /// Set by GetImageFor for room category oc4 and read right after that call to decide image
    /// sizing and the room info icon; reading it before GetImageFor has run gives false.
    /// </summary>
    bool IsRoomInStore = false;
    /// <summary>
    /// Lets the BuyButtonClick call made from AddItemAfterSwitchingToBaseEditMode pass the spectate
    /// guard instead of starting another mode switch.
    /// </summary>
    private bool addedOnBaseEdit = false;
    /// <summary>
    /// Limits each drag to one placement: OnDrag sets it when the pointer first crosses 150 pixels,
    /// and OnEndDrag clears it.
    /// </summary>
    private bool objectAdded = false;
    public float bottomDelay = 0.5f;
    /// <summary>
    /// Set by InitBase for category codes oc4 and oc23. BuyButtonClick then creates a room instead
    /// of a prop, and OnDrag switches the camera to the rooms layout mode.
    /// </summary>
    private bool isRooom = false;

    #region StartMethod

    /// <summary>
    /// Caches the room layout handler, the main menu handler and the ScrollRect that drags are
    /// passed on to.
    /// </summary>
    void Start()
    {
        roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        mainMenuHandler = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.mainMenu.GetComponent<MainMenuHandler>();
        // The ScrollRect is looked for three parents up and then two parents up, to fit either
        // nesting of the list. One of them must hold it, or every drag handler fails on a null
        // reference.
        scrollRect = transform.parent.parent.parent.GetComponent<ScrollRect>();

        if (scrollRect == null)
        {
            scrollRect = this.transform.parent.parent.GetComponent<ScrollRect>();
        }
    }
    #endregion
    #region DragAction

    /// <summary>
    /// Store entries only scroll. Inventory entries also set bottomScrollBlockade on the camera
    /// zoom controller before the scroll starts.
    /// </summary>
    public void OnBeginDrag(PointerEventData data)
    {
        if (is_inventory_item == false)
        {
            scrollRect.OnBeginDrag(data);
        }
        else
        {
            roomLayoutHandler.cameraFollowZoom.bottomScrollBlockade = true;

            scrollRect.OnBeginDrag(data);
        }
    }

    /// <summary>
    /// For inventory entries the drag is split by screen height. While the pointer is below y = 150
    /// pixels the list scrolls; the first time in a drag that it goes above 150, the item is placed
    /// and the method returns so that event does not also scroll. For example, a drag from y = 80
    /// to y = 200 scrolls at 80 and places at 200, and further movement above 150 does nothing
    /// until OnEndDrag. At exactly y = 150 neither branch runs.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        if (is_inventory_item == false)
        {
            scrollRect.OnDrag(data);
        }
        else
        {
            if (objectAdded == false && is_inventory_item == true)
            {
                Vector2 pos;
                pos = data.position;
                if (pos.y > 150.0f)
                {
                    if (isRooom == false)
                    {
                        // Props switch the camera to room-props mode and rooms switch it to rooms
                        // mode before BuyButtonClick places them.
                        roomLayoutHandler.gridSystem.camFollowZoom.ChangeLayoutMode(LayoutEditMode.RoomProps);
                    }
                    else
                    {
                        roomLayoutHandler.gridSystem.camFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms);
                    }

                    // Screen.width / 2 is integer division, so a 1081-pixel-wide screen gives x =
                    // 540. The absolute camera z is the depth passed in. Setting spawnPoint here
                    // keeps BuyButtonClick from replacing it with its own screen-centre point.
                    spawnPoint = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, Mathf.Abs(Camera.main.transform.position.z)));
                    objectAdded = true;
                    BuyButtonClick();
                    return;
                }
            }
            // The list scrolls only while the pointer is below 150 pixels, both before and after
            // placement.
            if (data.position.y < 150.0f)
            {
                scrollRect.OnDrag(data);
            }
        }
    }

    /// <summary>
    /// Clearing objectAdded lets the next drag place another copy. The scroll drag is ended in both
    /// branches, matching the OnBeginDrag passed on earlier.
    /// </summary>
    public void OnEndDrag(PointerEventData data)
    {
        if (is_inventory_item == false)
        {
            scrollRect.OnEndDrag(data);
        }
        else
        {
            objectAdded = false;
            scrollRect.OnEndDrag(data);
        }
    }
    #endregion
    #region Items List


    /// <summary>
    /// Inventory Data added on base
    /// </summary>
    /// <param name="sk_base_model"></param>
    /// <param name="_inventoryModel"></param>
    public void IntialiseInventoryMenuItem(SKBaseModal sk_base_model, InventoryModel _inventoryModel)
    {
        // Sets up an inventory entry. roomLayoutHandler may still be null if Start has not yet run
        // on a newly created entry, so it is fetched here, as it is in the other setters.
        if (roomLayoutHandler == null)
        {
            roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;

        }
        // The populator is expected on the direct parent. If the entry sits under a different
        // parent, this field stays null.
        inventoryPopulator = transform.parent.GetComponent<InventoryPopulator>();
        // inventoryModel is assigned before InitBase, and is_inventory_item after it but before
        // InventoryMenuItemUISetter, which reads both for the count, the level and the image
        // choice.
        inventoryModel = _inventoryModel;
        InitBase(sk_base_model);
        is_inventory_item = true;

        InventoryMenuItemUISetter();
        // Cached for BuyButtonClick, which converts spawnPoint into this transform's space when
        // creating a room. GameObject.Find returns null if no active object has this name, and the
        // .transform access would then throw.
        missionBaseTransform = GameObject.Find("MissionBase").transform;

        // During the tutorial, an arrow is shown 75 units above the entry's anchor when the
        // entry's object code matches the step location: o4 for StoreRoom-Open, o13 for
        // StoreComputer-Open and o14 for StoreServer-Open.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            string tutorailLocation = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
            if (skModel.objectCode.Equals("o4") && tutorailLocation.Equals("StoreRoom-Open"))
            {
                if (arrowPointer != null)
                {
                    arrowPointer.SetActive(true);
                    arrowPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 75.0f);
                }
            }
            if (skModel.objectCode.Equals("o13") && tutorailLocation.Equals("StoreComputer-Open"))
            {
                if (arrowPointer != null)
                {
                    arrowPointer.SetActive(true);
                    arrowPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 75.0f);
                }
            }
            if (skModel.objectCode.Equals("o14") && tutorailLocation.Equals("StoreServer-Open"))
            {
                if (arrowPointer != null)
                {
                    arrowPointer.SetActive(true);
                    arrowPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 75.0f);
                }
            }
        }
    }

    /// <summary>
    /// Inventory Data before adding on base
    /// </summary>
    private void InventoryMenuItemUISetter()
    {
        // Fills an inventory entry from skModel and inventoryModel: the upper-cased name, the
        // count and level, then the image and, for entries listed inside the store, the stats or
        // the description. In spectate mode the use button's parent is shown and the buy button's
        // parent is hidden.
        if (roomLayoutHandler == null)
        {
            roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        }

        if (itemName != null)
        {
            itemName.text = skModel.objectName.ToUpper();
        }
        InventoryItemCountSetter(inventoryModel.count);
        if (BaseBuilderLoader.Instance.roomLayoutHandler.gestureRecogniser.spectate == true)
        {
            if (useButton != null)
                useButton.transform.parent.gameObject.SetActive(true);
            if (buyButton != null)
                buyButton.transform.parent.gameObject.SetActive(false);
        }
        if (lockPanel != null)
            lockPanel.gameObject.SetActive(false);
        // GetImageFor must run before the IsRoomInStore checks below, because that call is what
        // sets the flag for room categories.
        Sprite spriteIm = GetImageFor(skModel.categoryCode, skModel.objectCode);
        if (itemImage != null)
        {
            itemImage.sprite = spriteIm;
            // Native sizing is skipped for room images (IsRoomInStore or oc23), so they keep the
            // Image's current rect size.
            if (is_inventory_item == false || isInventoryItemInStore == true)
            {
                if ((IsRoomInStore == false) && (skModel.categoryCode != "oc23"))
                {
                    itemImage.SetNativeSize();
                }
            }
        }

        // Only inventory entries shown inside the store get details. Categories oc5, oc9 and oc6
        // fill the stat rows through UpdateUIData; every other category fills only its
        // description.
        if (is_inventory_item == true && isInventoryItemInStore == true)
        {
            if (skModel.categoryCode == "oc5" ||
                skModel.categoryCode == "oc9" ||
                skModel.categoryCode == "oc6")
            {
                UpdateUIData();
            }
            else
            {
                descriptionText.text = skModel.objectDescription.ToUpper();
            }

            // Room entries also show a room icon loaded from Sprites/RoomIcons/<objectCode>_1; if
            // that resource is missing, the sprite is null.
            if ((IsRoomInStore == true) || (skModel.categoryCode == "oc23"))
            {
                roomInfoIcon.gameObject.SetActive(true);
                roomInfoIcon.sprite = Resources.Load<Sprite>("Sprites/RoomIcons/" + skModel.objectCode + "_1");
                roomInfoIcon.SetNativeSize();
            }
        }
    }

    /// <summary>
    /// Inventory Data before adding on base
    /// </summary>
    /// <param name="_count"></param>
    public void InventoryItemCountSetter(int _count)
    {
        // Shows the count label and its parent, then writes _count. The method is public so the
        // count can be refreshed after setup. The level label reads inventoryModel.objectLevel, so
        // inventoryModel must be set whenever levelNumber_Text is assigned.
        if (roomLayoutHandler == null)
        {
            roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;

        }

        if (inventoryCount.transform.parent != null)
        {
            inventoryCount.transform.parent.gameObject.SetActive(true);
        }
        inventoryCount.gameObject.SetActive(true);
        inventoryCount.text = _count.ToString();
        if (levelNumber_Text != null)
        {
            levelNumber_Text.transform.parent.gameObject.SetActive(true);
            levelNumber_Text.text = inventoryModel.objectLevel.ToString();
        }

    }

    #endregion
    #region UISetter

    /// <summary>
    /// Entry point for regular store entries: InitBase stores the template and sets the flags, then
    /// SetUI builds the price, availability and lock state from it.
    /// </summary>
    public void Init(SKBaseModal data)
    {
        InitBase(data);
        SetUI();
    }

    /// <summary>
    ///  Set the ui for item prefab with data (buy button and unlockLevels)
    /// </summary>
    
    protected void SetUI()
    {
        SKBaseModal skModel = this.skModel;
        // The unlock info is looked up at the level returned by FetchLevel and passed on without a
        // null check, so the data holder must return one for every listed object.
        int playerLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
        int level = playerLevel;
        UnlockInfoModal unlockInfo = GameManager.Instance.skDataHolder.GetUnlockInfoForEntity(skModel.categoryCode, skModel.objectCode, level);
        // Categories oc5, oc9 and oc6 get their stat rows filled before the common UI.
        if (skModel.categoryCode == "oc5" ||
            skModel.categoryCode == "oc9" ||
            skModel.categoryCode == "oc6")
        {
            UpdateUIData();
        }

        // Inventory store entries use the shorter setup, which has no lock handling; other entries
        // hide the inventory count first.
        if (isInventoryStoreItem)
        {
            SetInventoryStoreItemUI(unlockInfo);
        }
        else
        {
            inventoryCount.gameObject.SetActive(false);
            // If Unlock_Info is found then set basic UI with Unlock Info
            SetBasicUiWithUnlockInfo(unlockInfo);
        }

        // Each listed pair of object code and step location shows arrowPointer on this entry. The
        // step location is read even when no tutorial is showing, so currentTutorialStep must
        // exist whenever SetUI runs.
        string tutorailLocation = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
        if (skModel.objectCode.Equals("o5") && tutorailLocation.Equals("StoreRoom-Rooms"))
        {
            arrowPointer.SetActive(true);
        }
        if (skModel.objectCode.Equals("o14") && tutorailLocation.Equals("StoreServer-Resources"))
        {
            arrowPointer.SetActive(true);
        }
        if (skModel.objectCode.Equals("o17") && tutorailLocation.Equals("StoreTurrent-Defence"))
        {
            arrowPointer.SetActive(true);
        }
        if (skModel.objectCode.Equals("o17") && tutorailLocation.Equals("StoreAgent-Defence"))
        {
            arrowPointer.SetActive(true);
        }
        if (skModel.objectCode.Equals("o16") && tutorailLocation.Equals("StoreStairCase-Portals"))
        {
            arrowPointer.SetActive(true);
        }
    }
    /// <summary>
    /// Stores the template, marks the room categories and names the GameObject after the item. A
    /// null template returns before anything is set, so skModel keeps its previous value.
    /// </summary>
    protected void InitBase(SKBaseModal _data)
    {
        if (_data == null)
        {
            return;
        }
        skModel = _data;

        if (skModel.categoryCode.Equals("oc4") || skModel.categoryCode == "oc23")
        {
            isRooom = true;
        }

        // LayerMask.GetMask returns 0 when no layer is named Room, and the InsideChamberCheck
        // raycast then hits nothing.
        room_layer_mask = LayerMask.GetMask(new[] { "Room" });
        name = _data.objectName;
    }

    /// <summary>
    /// Set the basic UI items
    /// </summary>
    /// <param name="reqdLevelInfo"></param>
    protected void SetBasicUiWithUnlockInfo(UnlockInfoModal reqdLevelInfo)
    {
        // Builds the full store entry: name, description, price, availability and, when no copies
        // are left, the locked state.
        itemName.text = skModel.objectName.ToUpper();
        if (descriptionText != null)
        {
            descriptionText.text = skModel.objectDescription.ToUpper();
        }
        if (lockPanel != null)
            lockPanel.gameObject.SetActive(false);
        // currentCount starts as the number of GridItemModel entries that ObjectOccurence returns
        // for this object and category.
        List<GridItemModel> list = GameManager.Instance.gameSessionHandler.ObjectOccurence(skModel.objectCode, skModel.categoryCode,false);
        int currentCount = list.Count;
        
        // For object codes o2, o3, o4, o5, o6 and o8, a per-code constant from GameConstants is
        // taken off the count before pricing and availability. If that leaves zero or less, no
        // multiplier step runs and availableCount rises by the amount subtracted.
        if(skModel.objectCode == "o2")
            currentCount -= GameConstants.ONE_ONE_ROOMS_COUNT;

        if (skModel.objectCode == "o3")
            currentCount -= GameConstants.ONE_TWO_ROOMS_COUNT;

        if (skModel.objectCode == "o4")
            currentCount -= GameConstants.ONE_THREE_ROOMS_COUNT;

        if (skModel.objectCode == "o5")
            currentCount -= GameConstants.TWO_TWO_ROOMS_COUNT;
        
        if (skModel.objectCode == "o6")
            currentCount -= GameConstants.TWO_THREE_ROOMS_COUNT;
       
        if (skModel.objectCode == "o8")
            currentCount -= GameConstants.THREE_THREE_ROOMS_COUNT;
        
        // The price compounds once per counted copy and is truncated at each step. A base of 100
        // intel with multiplier 1.5 and 2 copies gives 100, then 150, then 225; a base of 15 with
        // multiplier 1.1 and one copy gives 16.5, truncated to 16. A multiplier of 0 or less
        // leaves the base price.
        upgradedIntelCost = skModel.purchaseCost.intel;

        int deuct = currentCount;
        if (skModel.costMultiplier > 0)
        {
            while ((deuct--) > 0)
            {
                upgradedIntelCost = (int)((float)upgradedIntelCost * skModel.costMultiplier);
            }
        }

        // Premium items and category oc23 show the badge icon, while the label still shows
        // upgradedIntelCost.
        if (skModel.isPremiumResource || skModel.categoryCode == "oc23")
        {
            costIcon.sprite = Resources.Load<Sprite>("Sprites/UIIcons/Badge");
        }

        costLabel.text = upgradedIntelCost.ToString();
        // The red colour compares the price with intel, even for badge-priced items.
        if (GameManager.Instance.gameSessionHandler.intel < upgradedIntelCost)
        {
            costLabel.color = Color.red;
        }
        // A price of 0 replaces the number with the localized free text and hides the cost icon.
        if (upgradedIntelCost == 0)
        {
            costLabel.text = LocalizationManager.Instance.GetText("free").ToUpper();
            costIcon.gameObject.SetActive(false);
        }
        // allowedCount is the number of copies the unlock info permits, and -1 skips the limit in
        // the checks below. With allowedCount 5 and currentCount 3, availableCount is 2, and the
        // label shows the itemsAvailable text followed by 2.
        int allowedCount = reqdLevelInfo.count;
        int availableCount = allowedCount - (int)currentCount;
        // GetImageFor also sets IsRoomInStore, which the next two checks read.
        Sprite spriteIm = GetImageFor(skModel.categoryCode, skModel.objectCode);
        if (itemImage != null)
        {
            itemImage.sprite = spriteIm;
            if ((IsRoomInStore == false) && (skModel.categoryCode != "oc23"))
            {
                itemImage.SetNativeSize();
            }
        }
        if (IsRoomInStore == true || (skModel.categoryCode == "oc23"))
        {
            roomInfoIcon.gameObject.SetActive(true);
            roomInfoIcon.sprite = Resources.Load<Sprite>("Sprites/RoomIcons/" + skModel.objectCode + "_1");
            roomInfoIcon.SetNativeSize();
        }

        if (itemsLeftText != null)
            itemsLeftText.text = LocalizationManager.Instance.GetText("itemsAvailable").ToUpper() + availableCount.ToString();

        if (allowedCount == -1 && itemsLeftText != null)
        {
            itemsLeftText.text = LocalizationManager.Instance.GetText("unlimited").ToUpper();
        }

        // The locked state applies only when the limit is finite and reached, and only while
        // GameConstants.PURCHASE_ALL_ITEMS_IN_BASE_BUILDER is false.
        if ((availableCount <= 0) && (allowedCount != -1))
        {
            if (!GameConstants.PURCHASE_ALL_ITEMS_IN_BASE_BUILDER)
            {

                if (itemsLeftText != null)
                    itemsLeftText.text = string.Empty;
                buyButton.interactable = false; ;
                buyButton.gameObject.SetActive(false);
                // The localized locked text may contain a # placeholder for the level; with
                // nextObjectUnlockLevel 7, # becomes 7. The label is then moved to x = 25 and
                // widened to 450 while the cost icon is hidden.
                string lockedMessage = LocalizationManager.Instance.GetText("locked").ToUpper();
                int unlockLevel = reqdLevelInfo.nextObjectUnlockLevel;
                if (lockedMessage.Contains("#"))
                {
                    lockedMessage = lockedMessage.Replace("#", unlockLevel.ToString());
                }
                costLabel.text = lockedMessage;
                costLabel.color = Color.yellow;
                Vector2 v2 = Vector2.zero;
                v2.x = 25.0f;
                costLabel.GetComponent<RectTransform>().anchoredPosition = v2;

                Vector2 size = costLabel.GetComponent<RectTransform>().sizeDelta;
                size.x = 450.0f;
                costLabel.GetComponent<RectTransform>().sizeDelta = size;

                if (costIcon != null)
                {
                    costIcon.gameObject.SetActive(false);
                }

                if (lockPanel != null)
                    lockPanel.gameObject.SetActive(true);

                // When the next unlock level is not positive, the entry shows the max and
                // reachedMaxLimit texts instead of an unlock level.
                if ((unlockLevel <= 0))
                {
                    if (unlocksAtText != null)
                    {
                        unlocksAtText.text = LocalizationManager.Instance.GetText("max").ToUpper();
                    }
                    costLabel.gameObject.SetActive(false);
                    costLabel.gameObject.SetActive(true);
                    costLabel.text = LocalizationManager.Instance.GetText("reachedMaxLimit").ToUpper();
                    costIcon.gameObject.SetActive(false);
                    Vector2 newPos = costLabel.gameObject.GetComponent<RectTransform>().anchoredPosition;
                    newPos.x -= 60.0f;
                }
                else
                {
                    // Otherwise unlocksAtText shows the unlocksAtLevel text with # replaced by the
                    // level, for example 7.
                    if (unlocksAtText != null)
                    {
                        string unlockLevelMessage = LocalizationManager.Instance.GetText("unlocksAtLevel").ToUpper();
                        unlockLevelMessage = unlockLevelMessage.Replace("#", unlockLevel.ToString());
                        unlocksAtText.text = unlockLevelMessage;
                    }

                    if (lockPanel != null)
                        lockPanel.gameObject.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Inventory Prefap UI setter
    /// </summary>
    /// <param name="reqdLevelInfo"></param>
    protected void SetInventoryStoreItemUI(UnlockInfoModal reqdLevelInfo)
    {
        // Uses the same occurrence count and compounding price as SetBasicUiWithUnlockInfo, but
        // without the per-code count adjustment, the red price colour, native sizing or the lock
        // panel. When nothing is available, it only clears the items-left label.
        List<GridItemModel> list = GameManager.Instance.gameSessionHandler.ObjectOccurence(skModel.objectCode, skModel.categoryCode,false);
        int currentCount = list.Count;
        upgradedIntelCost = skModel.purchaseCost.intel;
        int deuct = currentCount;
        if (skModel.costMultiplier > 0)
        {
            while ((deuct--) > 0)
            {
                upgradedIntelCost = (int)((float)upgradedIntelCost * skModel.costMultiplier);
            }
        }

        // Only isPremiumResource switches the icon here; category oc23 is not tested, unlike in
        // SetBasicUiWithUnlockInfo.
        if (skModel.isPremiumResource)
        {
            costIcon.sprite = Resources.Load<Sprite>("Sprites/UIIcons/Badge");
        }

        itemName.text = skModel.objectName.ToUpper();
        costLabel.text = upgradedIntelCost.ToString();
        if (upgradedIntelCost == 0)
        {
            costLabel.text = LocalizationManager.Instance.GetText("free").ToUpper();
        }
        int allowedCount = reqdLevelInfo.count;
        int availableCount = allowedCount - (int)currentCount;
        Sprite spriteIm = GetImageFor(skModel.categoryCode, skModel.objectCode);
        if (itemImage != null)
            itemImage.sprite = spriteIm;


        if (itemsLeftText != null)
            itemsLeftText.text = LocalizationManager.Instance.GetText("itemsAvailable").ToUpper() + availableCount.ToString();


        if (lockPanel != null)
            lockPanel.gameObject.SetActive(false);

        if ((availableCount <= 0) && (allowedCount != -1))
        {
            if (itemsLeftText != null)
                itemsLeftText.text = string.Empty;

            int unlockLevel = reqdLevelInfo.nextObjectUnlockLevel;
        }
    }

    /// <summary>
    /// Gets the unlock level of next required upgrade
    /// </summary>
    /// <param name="levelsInfo"></param>
    /// <param name="currentCount"></param>
    /// <returns></returns>
    protected int GetNextUnlockLevel(UnlockInfoModal[] levelsInfo, int currentCount, int currentLevel)
    {
        // Scans the unlock entries from index currentLevel onward and returns the
        // nextObjectUnlockLevel of the first entry whose count exceeds currentCount, or 0 if none
        // does. With counts 1, 2 and 4, currentLevel 1 and currentCount 2, index 1 fails because 2
        // is not above 2, and index 2 supplies the result. A currentLevel at or past the array
        // length returns 0 without reading anything.
        int nextUnlockLevel = 0;
        for (int i = currentLevel; i < levelsInfo.Length; i++)
        {
            UnlockInfoModal unlockInfo = levelsInfo[i];
            if (unlockInfo.count > currentCount)
            {
                int level = i + 1;
                nextUnlockLevel = unlockInfo.nextObjectUnlockLevel;
                break;
            }
        }
        return nextUnlockLevel;
    }
    /// <summary>
    /// Gets the Upgrade Info for modal with data
    /// </summary>
    /// <param name="upgradeLevels"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    protected UpgradeInfoModal GetCurrentLevelUpgradeInfo(UpgradeInfoModal[] upgradeLevels, int level)
    {
        // Levels are 1-based, so level 3 reads element 2. Level 0, or a level above the array
        // length, throws IndexOutOfRangeException.
        int index = level - 1;
        return upgradeLevels[index];
    }

    #endregion
    #region ButtonClicks
    /// <summary>
    /// Callback that MissionbaseModeSwitch runs once the base is in edit mode. addedOnBaseEdit is
    /// raised only around the nested BuyButtonClick so its spectate guard lets the purchase
    /// through, and it is lowered again before the door-open animation plays.
    /// </summary>
    void AddItemAfterSwitchingToBaseEditMode()
    {
        addedOnBaseEdit = true;
        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.BASEBUILDEROPTIONS);
        BuyButtonClick();
        addedOnBaseEdit = false;
        BaseBuilderLoader.Instance.PlayOpenDoorAnimation();
    }

    /// <summary>
    /// Plays the door-close animation, waits 0.8 seconds of scaled time, then asks the room layout
    /// handler to switch modes and run AddItemAfterSwitchingToBaseEditMode afterwards.
    /// </summary>
    IEnumerator SwitchToBaseEditMode()
    {
        BaseBuilderLoader.Instance.PlayCloseDoorAnimation();
        yield return new WaitForSeconds(0.8f);
        roomLayoutHandler.MissionbaseModeSwitch(AddItemAfterSwitchingToBaseEditMode);
    }
    /// <summary>
    /// Buy Button configurations
    /// </summary>
    /// 
    public void BuyButtonClick()
    {

        // Main placement path, reached from the buy button, from OnDrag and from the mode-switch
        // callback. In spectate mode the first call only starts SwitchToBaseEditMode and returns;
        // the callback then calls back in with addedOnBaseEdit set.
        if (roomLayoutHandler.gestureRecogniser.spectate == true && addedOnBaseEdit == false)
        {
            StartCoroutine(SwitchToBaseEditMode());
            return;
        }

        // Analytics fields shared by the tutorial and store paths; the cost fields are added
        // later, once the currency is known.
        Dictionary<string, object> analyticData = new Dictionary<string, object>();
        analyticData.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        analyticData.Add("playerLevel", "" + GameManager.Instance.gameSessionHandler.level);
        analyticData.Add("securityRoomLevel", GameManager.Instance.gameSessionHandler.FetchLevel());
        analyticData.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        analyticData.Add("tabName", GetTabName(skModel.categoryCode));
        analyticData.Add("assetpurchased", skModel.objectCode);

        // When the camera controller's WrongSetup check reports an invalid layout, an alert is
        // shown and the method stops before anything is checked or placed.
        if (roomLayoutHandler.cameraFollowZoom.WrongSetup() == true)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("invalidPlacement"), LocalizationManager.Instance.GetText("invalidPosition"), null, LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert);
            return;
        }

        // While a tutorial is showing, only the listed object and step pairs can be placed, each
        // at a fixed spot, and any other item returns with no effect. The pair o17 with
        // StoreAgent-Defence passes this test but has no case in the switch, so it reaches default
        // and returns.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            var tutorialLocation = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
            if ((skModel.objectCode == "o17" && tutorialLocation == "StoreTurrent-Click") || (skModel.objectCode == "o13" && tutorialLocation == "StoreComputer-Resources") ||
                    (skModel.objectCode == "o14" && tutorialLocation == "StoreServer-Resources") || (skModel.objectCode == "o17" && tutorialLocation == "StoreAgent-Defence") ||
                    (skModel.objectCode == "o5" && tutorialLocation == "StoreRoom-Rooms") || (skModel.objectCode == "o16" && tutorialLocation == "StoreStairCase-Portals"))
            {
                GridItem gridItem = null;
                PropsLayoutHandler propsLayoutHandler = null;
                bool buyOption = false;

                if (arrowPointer != null && arrowPointer.activeInHierarchy)
                {
                    arrowPointer.SetActive(false);
                }
                // Grid items with IDs -4 and -7 are the rooms these steps place into; List.Find
                // returns null when none matches, and the GetComponent call would then throw. The
                // staircase step uses the last grid item in the list.
                switch (tutorialLocation)
                {
                    case "StoreTurrent-Click":
                        gridItem = roomLayoutHandler.gridSystem.items.Find(p => p.gridItemModel.ID == -4);
                        propsLayoutHandler = gridItem.GetComponent<PartitionHandler>().gridSystem_RoomBase.GetComponent<PropsLayoutHandler>();
                        propsLayoutHandler.CreateProp(skModel, new Vector2(-58, 46), true);
                        buyOption = true;
                        break;
                    case "StoreComputer-Resources":
                        gridItem = roomLayoutHandler.gridSystem.items.Find(p => p.gridItemModel.ID == -7);
                        propsLayoutHandler = gridItem.GetComponent<PartitionHandler>().gridSystem_RoomBase.GetComponent<PropsLayoutHandler>();
                        propsLayoutHandler.CreateProp(skModel, new Vector2(34, 46), false);
                        buyOption = true;
                        break;
                    case "StoreServer-Resources":
                        gridItem = roomLayoutHandler.gridSystem.items.Find(p => p.gridItemModel.ID == -4);
                        propsLayoutHandler = gridItem.GetComponent<PartitionHandler>().gridSystem_RoomBase.GetComponent<PropsLayoutHandler>();
                        propsLayoutHandler.CreateProp(skModel, new Vector2(-26, 46), false);
                        buyOption = true;
                        break;
                    case "StoreRoom-Rooms":
                        roomLayoutHandler.gridSystem.camFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms);
                        roomLayoutHandler.CreateRoom(skModel, new Vector2(-82 - 8, 75f));
                        buyOption = true;
                        break;
                    case "StoreStairCase-Portals":
                        gridItem = roomLayoutHandler.gridSystem.items[roomLayoutHandler.gridSystem.items.Count - 1];
                        propsLayoutHandler = gridItem.GetComponent<PartitionHandler>().gridSystem_RoomBase.GetComponent<PropsLayoutHandler>();
                        propsLayoutHandler.CreateProp(skModel, new Vector2(30, 1));
                        roomLayoutHandler.currentItemModelInUse = skModel;
                        buyOption = true;
                        break;
                    default:
                        return;
                }

                // An inventory entry used outside spectate mode is removed from its own populator
                // and from the base inventory list before the camera moves.
                if (is_inventory_item == true && roomLayoutHandler.gestureRecogniser.spectate == false)
                {
                    if (inventoryPopulator != null && inventoryModel != null)
                    {
                        inventoryPopulator.IndividualRemover(this, inventoryModel);
                    }
                    if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.inventory_Base != null)
                    {
                        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.inventory_Base.IndividualRemover(this, inventoryModel, false);
                    }
                    UpdateIntelMaxStorageForServer();
                }

                // Prop steps move the camera to the target room, close the tutorial view and log
                // the purchase with its cost as badges. The room step has no grid item, so it
                // starts the handler's MoveCameraToNewAddedRoom coroutine by name instead. Both
                // branches return, so the fund check and the normal placement below are skipped.
                if (buyOption)
                {
                    if (gridItem != null)
                    {
                        gridItem.GetComponent<CustomDragHandler>().SetCameraZoomPos();
                        gridItem.GetComponent<CustomDragHandler>().MoveCameraToThisRoom(false);
                        roomLayoutHandler.gridSystem.camFollowZoom.ChangeLayoutMode(LayoutEditMode.RoomProps);

                        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
                        analyticData.Add("intelSpent", "0");
                        analyticData.Add("badgeSpent", string.Empty + upgradedIntelCost);
                        AnalyticsManager.FireAnalyticsEvent("build_tap_buy", analyticData);
                        BaseBuilderUIHandler basebuilderHandler = MainCanvas.MainCanvasInstance.GetComponent<BaseBuilderUIHandler>();
                        basebuilderHandler.EditModePanelSwitcher("MainMenu");
                        roomLayoutHandler.baseBuilder_optionController.closeButton.SetActive(false);
                        return;
                    }
                    else
                    {
                        roomLayoutHandler.StartCoroutine("MoveCameraToNewAddedRoom");
                        BaseBuilderUIHandler basebuilderHandler = MainCanvas.MainCanvasInstance.GetComponent<BaseBuilderUIHandler>();
                        basebuilderHandler.EditModePanelSwitcher("MainMenu");
                        roomLayoutHandler.baseBuilder_optionController.closeButton.SetActive(false);
                        return;
                    }


                }
            }
            else
            {
                return;
            }
        }

        // Normal path: a spawnPoint already set by OnDrag is kept; otherwise the world point under
        // the screen centre is used.
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);

        if (spawnPoint == Vector3.zero)
        {
            spawnPoint = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, Mathf.Abs(Camera.main.transform.position.z)));
        }

        AddItemsToTempList();

        // Store entries check funds unless GameConstants.PURCHASE_ALL_ITEMS_IN_BASE_BUILDER is
        // set. Premium items are priced in badges and others in intel. If the player is short, the
        // alert shows the gap (a cost of 225 with 200 intel puts 25 in place of #),
        // PurchaseAlertDismissed is subscribed, and the method returns before logging or placing
        // anything.
        if (is_inventory_item == false)
        {
            GameSessionHandler gameSessionHandler = GameManager.Instance.gameSessionHandler;
            if (!GameConstants.PURCHASE_ALL_ITEMS_IN_BASE_BUILDER)
            {
                if (skModel.isPremiumResource == true)
                {
                    analyticData.Add("intelSpent", "0");
                    analyticData.Add("badgeSpent", string.Empty + upgradedIntelCost);
                    if (gameSessionHandler.badges < upgradedIntelCost)
                    {
                        int lackingBadges = upgradedIntelCost - gameSessionHandler.badges;
                        string alertMessageCash = LocalizationManager.Instance.GetText("getMissingbadges").ToUpper();
                        alertMessageCash = alertMessageCash.Replace("#", lackingBadges.ToString());
                        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase"), alertMessageCash, LocalizationManager.Instance.GetText("cancel"), LocalizationManager.Instance.GetText("get"), AlertType.NormalOkCancelAlert);
                        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += PurchaseAlertDismissed;
                        return;
                    }
                }
                else
                {
                    analyticData.Add("intelSpent", string.Empty + upgradedIntelCost);
                    analyticData.Add("badgeSpent", "0");
                    if (gameSessionHandler.intel < upgradedIntelCost)
                    {
                        int lackingIntel = upgradedIntelCost - (int)(gameSessionHandler.intel);
                        string alertMessageIntel = LocalizationManager.Instance.GetText("getMissingIntel").ToUpper();
                        alertMessageIntel = alertMessageIntel.Replace("#", lackingIntel.ToString());
                        GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("purchase"), alertMessageIntel, LocalizationManager.Instance.GetText("cancel"), LocalizationManager.Instance.GetText("get"), AlertType.NormalOkCancelAlert);
                        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += PurchaseAlertDismissed;
                        return;
                    }

                }
            }
            AnalyticsManager.FireAnalyticsEvent("build_tap_buy", analyticData);

            // A regular store entry outside spectate mode closes the store panel; an inventory
            // store entry, or any entry in spectate mode, switches the bottom menu to the main
            // menu instead.
            if (isInventoryStoreItem == false && roomLayoutHandler.gestureRecogniser.spectate == false)
            {
                roomLayoutHandler.baseBuilder_optionController.StoreOpenClose(false);
            }
            else
            {
                MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
            }

            // Store entries never pass through IntialiseInventoryMenuItem, so the mission base
            // transform is looked up here for the room placement below.
            if (missionBaseTransform == null)
            {
                missionBaseTransform = GameObject.Find("MissionBase").transform;
            }
        }
        else
        {
            // Inventory entries are used up instead of paid for. Each is removed from this
            // populator and from the matching second list: the base inventory when the entry is
            // shown in the store, and the store inventory otherwise. The placement is then logged
            // as base_asset_added, with drivenType naming the source.
            if (isInventoryItemInStore == true)
            {
                
                inventoryPopulator.IndividualRemover(this, inventoryModel);

                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.inventory_Base)// Don't remove checking **
                {
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.inventory_Base.IndividualRemover(this, inventoryModel, false);
                }

                UpdateIntelMaxStorageForServer();

                Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                analyticsData.Add("assetName", skModel.objectCode + "_" + skModel.objectLevel);
                analyticsData.Add("drivenType", "inventoryMain");
                AnalyticsManager.FireAnalyticsEvent("base_asset_added", analyticsData);
            }
            else
            {
                
                inventoryPopulator.IndividualRemover(this, inventoryModel);
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.inventory_Store != null) // Don't remove checking **
                {
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.inventory_Store.IndividualRemover(this, inventoryModel, false);
                }


                UpdateIntelMaxStorageForServer();

                Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                analyticsData.Add("assetName", skModel.objectCode + "_" + skModel.objectLevel);
                analyticsData.Add("drivenType", "inventoryTray");
                AnalyticsManager.FireAnalyticsEvent("base_asset_added", analyticsData);
            }
        }

        // In spectate mode the main menu handler moves to base mode before the item is placed.
        if (roomLayoutHandler.gestureRecogniser.spectate == true)
        {
            mainMenuHandler.MoveToBaseMode();
        }

        // Rooms are created at spawnPoint converted into the mission base's local space. The last
        // argument is true for any inventory-sourced entry.
        if (isRooom == true)
        {
            Vector2 room_pos = missionBaseTransform.InverseTransformPoint(spawnPoint);
            roomLayoutHandler.gridSystem.camFollowZoom.ChangeLayoutMode(LayoutEditMode.Rooms);
            roomLayoutHandler.CreateRoom(skModel, room_pos, is_inventory_item || isInventoryItemInStore);
        }
        else
        {
            // Props go into the room selected in the layout handler or, failing that, the room
            // under spawnPoint found by raycast. If neither exists, or RoomBlockade refuses the
            // item for that room, the prop goes to the FreeFlow area at spawnPoint.
            roomLayoutHandler.gridSystem.camFollowZoom.ChangeLayoutMode(LayoutEditMode.RoomProps);
            PropsLayoutHandler prop_layout_hanlder = null;
            if (roomLayoutHandler.selectedRoomBase != null)
            {
                prop_layout_hanlder = roomLayoutHandler.selectedRoomBase;
            }
            else
            {
                prop_layout_hanlder = InsideChamberCheck(spawnPoint);
            }
            if (prop_layout_hanlder != null)
            {
                if (RoomBlockade(spawnPoint, prop_layout_hanlder) == true)
                {
                    SpawnPropInFreeFlow();
                }
                else
                {
                    // Inventory props keep their stored level and store props start at level 1.
                    // The prop is created at the room's local origin, and the camera is sent to
                    // that room through the CustomDragHandler on the handler's parent.
                    int itemlevel;
                    if (is_inventory_item == true)
                    {
                        itemlevel = inventoryModel.objectLevel;
                    }
                    else
                    {
                        itemlevel = 1;
                    }

                    prop_layout_hanlder.CreateProp(skModel, Vector2.zero, is_inventory_item, itemlevel);
                    CustomDragHandler customDragHandle = prop_layout_hanlder.transform.parent.GetComponent<CustomDragHandler>();
                    customDragHandle.SetCameraZoomPos();
                    customDragHandle.SendCameraToThisPos();
                }
            }
            else
            {
                SpawnPropInFreeFlow();
            }

            // For o15 and o16 the layout handler records the model as currentItemModelInUse, as
            // the staircase tutorial step also does.
            if (skModel.objectCode == "o15" || skModel.objectCode == "o16")
            {
                roomLayoutHandler.currentItemModelInUse = skModel;
            }

        }
        // Resetting to zero makes the next tap recompute the screen centre instead of reusing this
        // point.
        spawnPoint = Vector3.zero;
    }

    /// <summary>
    /// Places the prop in the mission base's FreeFlow child, at spawnPoint converted into that
    /// child's local space, with the inventory level or level 1. missionBaseTransform must be set
    /// and must have a child named FreeFlow.
    /// </summary>
    private void SpawnPropInFreeFlow()
    {
        mainMenuHandler.MoveToBaseMode();
        
        Transform freeFlow = missionBaseTransform.Find("FreeFlow");
        selected_chamber_PropLayouthandler = freeFlow.GetComponent<PropsLayoutHandler>();
        var x = (Vector2)freeFlow.InverseTransformPoint(spawnPoint);

        if (is_inventory_item == true)
        {
            selected_chamber_PropLayouthandler.CreateProp(skModel, x, is_inventory_item, inventoryModel.objectLevel);
        }
        else
        {
            selected_chamber_PropLayouthandler.CreateProp(skModel, x, is_inventory_item, 1);
        }
    }
    /// <summary>
    /// Returns true when the item may not go into the target room, which sends it to FreeFlow; it
    /// is called with spawnPoint. The layout handler's selectedRoomBase takes precedence over the
    /// passed or raycast handler, and when no room is found the result is false. A security room
    /// accepts only category oc9 and objects o15 and o16. Other rooms are judged by their cell
    /// counts and entry flag, as in the switch below, and objects not listed there are always
    /// accepted.
    /// </summary>
    bool RoomBlockade(Vector3 screenPos, PropsLayoutHandler propLhandler = null)
    {
        PropsLayoutHandler prop_layout_hanlder;
        if (propLhandler == null)
        {
            prop_layout_hanlder = InsideChamberCheck(screenPos);
        }
        else
        {
            prop_layout_hanlder = propLhandler;
        }

        if (roomLayoutHandler.selectedRoomBase != null || prop_layout_hanlder != null)
        {

            PropsLayoutHandler temp;
            if (roomLayoutHandler.selectedRoomBase != null)
            {
                temp = roomLayoutHandler.selectedRoomBase;
            }
            else
            {
                temp = prop_layout_hanlder;
            }
            if (temp.securityRoom == true)
            {
                if (skModel.categoryCode.Equals("oc9") || skModel.objectCode == "o15" || skModel.objectCode == "o16")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Example: a non-entry room of 2 by 1 cells refuses o24 because it has one Y cell,
                // but accepts o11. A 1 by 2 entry room accepts o24 but refuses o10, o11, o195,
                // o196, o197 and o199.
                int totalXcells = temp.parentChamberPartitionHandler.numberOfXCells;
                int totalYcells = temp.parentChamberPartitionHandler.numberOfYCells;
                bool isEntry = temp.parentChamberPartitionHandler.customDragScriptRef.entryRoom;
                switch (skModel.objectCode)
                {
                    case "o24":
                    case "o26":
                    case "o25":
                        if (totalYcells == 1)
                            return true;
                        else
                            return false;

                    case "o10":
                    case "o199":
                        if (totalXcells == 1)
                            return true;
                        else
                            return false;

                    case "o196":
                        if (totalYcells > 1 || isEntry)
                            return true;
                        else
                            return false;
                    case "o11":
                    case "o197":
                        if (totalXcells == 1 || totalYcells > 1 || isEntry)
                            return true;
                        else
                            return false;
                    case "o195":
                        if (totalXcells == 1 || isEntry)
                            return true;
                        else
                            return false;
                    default:
                        return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// For o14 it looks up resource upgrade info (category oc6) at the inventory item's level, and
    /// for o144 at level 1. Every call comes from an inventory branch of BuyButtonClick, where
    /// inventoryModel is set.
    /// </summary>
    void UpdateIntelMaxStorageForServer()
    {
        switch (skModel.objectCode)
        {
            case "o14":
                {
                    UpgradeInfoModal upgradiInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc6", skModel.objectCode, inventoryModel.objectLevel);
                }
                break;
            case "o144":
                {
                    UpgradeInfoModal upgradiInfoModal = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc6", skModel.objectCode, 1);
                }
                break;
        }
    }

    /// <summary>
    /// Alert action for purchase out of cash/badges.
    /// </summary>
    /// <param name="status"></param>
    void PurchaseAlertDismissed(bool status, bool isBack)
    {
        // Unsubscribes first, so each failed purchase runs this handler at most once. On confirm
        // it opens the HUD's purchase flow, with option 2 for badge-priced items and option 1 for
        // intel-priced ones.
        GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= PurchaseAlertDismissed;
        if (status)
        {
            if (skModel.isPremiumResource)
            {
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(2, "out of resource alert"); // to buy badges
            }
            else
            {
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().PlusButtonsAction(1, "out of resource alert"); // to buy money
            }
        }
    }
    /// <summary>
    /// Builds an InventoryModel from the template's prefab name, category code and object code.
    /// </summary>
    void AddItemsToTempList()
    {
        InventoryModel im = new InventoryModel();
        im.assetName = skModel.prefabName;
        im.categoryCode = skModel.categoryCode;
        im.objectCode = skModel.objectCode;

    }
    /// <summary>
    /// Returns the PropsLayoutHandler in the first Room-layer collider hit within 500 units of the
    /// given point, searching the hit object and its children. It returns null when nothing is hit
    /// or the hit object holds no handler.
    /// </summary>
    PropsLayoutHandler InsideChamberCheck(Vector3 screenCenter)
    {
        screenCenter = new Vector3(screenCenter.x, screenCenter.y, screenCenter.z - 10);
        RaycastHit2D hit = Physics2D.Raycast(screenCenter, Vector3.forward, 500, room_layer_mask);


        if (hit)
        {

            PropsLayoutHandler selected_chamber_PropLayouthandler = hit.transform.GetComponentInChildren<PropsLayoutHandler>();

            return selected_chamber_PropLayouthandler;
        }
        return null;
    }

    /// <summary>
    /// Panels swapped by InfoButtonAction and InfoBackButtonAction. The underscored texts below are
    /// the second label set that UpdateUIData fills alongside infoText and valueText.
    /// </summary>
    public GameObject mainPanel;
    public GameObject infoPanel;

    public Text _descriptionText;
    public Text[] _infoText;
    public Text[] _valueText;

    #endregion

    /// <summary>
    /// Chooses the icon folder and loads &lt;folder&gt;&lt;objectCode&gt;_1, falling back to
    /// Sprites/Store_Icons/&lt;categoryCode&gt;_1 and then to Sprites/UpgradeScreen/kg_icon
    /// whenever a load returns null. A regular oc4 store entry for o5 loads
    /// Sprites/Store_Icons/Rooms/o5_1.
    /// </summary>
    Sprite GetImageFor(string categoryCode, string objectCode)
    {
        string baseObjectImagesResourcesPath = "Sprites/Store_Icons/";
        // For oc4, every case sets IsRoomInStore except a plain inventory entry (is_inventory_item
        // set and neither store flag), which uses Sprites/RoomIcons/ and leaves the flag alone.
        // oc23 uses the store room folder but never sets the flag, which is why callers test oc23
        // separately.
        if (categoryCode == "oc4")
        {
            if (isInventoryStoreItem == false && is_inventory_item == false)
            {
                IsRoomInStore = true;
                baseObjectImagesResourcesPath = "Sprites/Store_Icons/Rooms/";
            }
            if (isInventoryItemInStore == true || isInventoryStoreItem == true)
            {
                IsRoomInStore = true;
                baseObjectImagesResourcesPath = "Sprites/Store_Icons/Rooms/";
            }
            else
            {
                if (is_inventory_item == true)
                    baseObjectImagesResourcesPath = "Sprites/RoomIcons/";
            }
        }
        else if (categoryCode == "oc23")
        {
            baseObjectImagesResourcesPath = "Sprites/Store_Icons/Rooms/";
        }
        Sprite spriteIm = Resources.Load<Sprite>(baseObjectImagesResourcesPath + objectCode + "_1");
        if (spriteIm == null)
        {
            spriteIm = Resources.Load<Sprite>("Sprites/Store_Icons/" + categoryCode + "_1");
        }
        if (spriteIm == null)
        {
            spriteIm = Resources.Load<Sprite>("Sprites/UpgradeScreen/kg_icon");
        }

        return spriteIm;
    }

    #region EmployePanelInjectedCode


    /// <summary>
    /// Fills the stat rows in both label sets from the upgrade info for this object. The level is
    /// the inventory level for inventory entries and the template level otherwise, and the
    /// storeLayout string decides which stats appear. Every array needs at least three elements,
    /// and the upgrade info must exist for the stat layouts. Guard and storage hide the third row,
    /// trap and explosive set only the description, and unknown layouts change nothing.
    /// </summary>
    void UpdateUIData()
    {
        string objectCode = skModel.objectCode;
        string catagoryCode = skModel.categoryCode;

        UpgradeInfoModal UpgradeData = null;

        if (is_inventory_item)
        {
            UpgradeData = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(skModel.categoryCode, skModel.objectCode, inventoryModel.objectLevel);
        }
        else
        {
            UpgradeData = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity(skModel.categoryCode, skModel.objectCode, skModel.objectLevel);
        }

        string storeLayout = skModel.storeLayout;

        switch (storeLayout)
        {
            case "surveillance":

                // behaviour is a comma list whose first item starts with an integer before '-'.
                // For "3-5,...", the enemies-alerted value is 3. int.Parse throws FormatException
                // when that part is not an integer.
                string BalanceOfUpgrade = UpgradeData.behaviour;
                string[] text1shuffle = BalanceOfUpgrade.Split(',');
                infoText[0].text = LocalizationManager.Instance.GetText("enemiesAlerted").ToUpper();
                valueText[0].text = string.Empty + int.Parse(text1shuffle[0].Split('-')[0].ToString());
                infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
                valueText[1].text = UpgradeData.health.ToString();
                infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
                valueText[2].text = UpgradeData.hackTime.ToString() + " SEC.";

                _infoText[0].text = LocalizationManager.Instance.GetText("enemiesAlerted").ToUpper();
                _valueText[0].text = string.Empty + int.Parse(text1shuffle[0].Split('-')[0].ToString());
                _infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
                _valueText[1].text = UpgradeData.health.ToString();
                _infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
                _valueText[2].text = UpgradeData.hackTime.ToString() + " SEC.";

                _descriptionText.text = skModel.objectDescription.ToUpper();

                break;
            case "weapon":

                infoText[0].text = LocalizationManager.Instance.GetText("damage").ToUpper();
                valueText[0].text = UpgradeData.damage.ToString();
                infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
                valueText[1].text = UpgradeData.health.ToString();
                infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
                valueText[2].text = UpgradeData.hackTime.ToString() + " SEC.";

                _infoText[0].text = LocalizationManager.Instance.GetText("damage").ToUpper();
                _valueText[0].text = UpgradeData.damage.ToString();
                _infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
                _valueText[1].text = UpgradeData.health.ToString();
                _infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
                _valueText[2].text = UpgradeData.hackTime.ToString() + " SEC.";

                _descriptionText.text = skModel.objectDescription.ToUpper();

                break;
            case "guard":

                infoText[0].text = LocalizationManager.Instance.GetText("damage").ToUpper();
                valueText[0].text = UpgradeData.damage.ToString();
                infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
                valueText[1].text = UpgradeData.health.ToString();
                infoText[2].gameObject.SetActive(false);

                _infoText[0].text = LocalizationManager.Instance.GetText("damage").ToUpper();
                _valueText[0].text = UpgradeData.damage.ToString();
                _infoText[1].text = LocalizationManager.Instance.GetText("health").ToUpper();
                _valueText[1].text = UpgradeData.health.ToString();
                _infoText[2].gameObject.SetActive(false);

                _descriptionText.text = skModel.objectDescription.ToUpper();

                break;
            case "generator":

                infoText[0].text = LocalizationManager.Instance.GetText("capacity").ToUpper();
                // The generator rows show intel capacity, hourly intel income with a /HR. suffix,
                // and hack time in seconds.
                valueText[0].text = UpgradeData.maxStorage.intel.ToString();
                infoText[1].text = LocalizationManager.Instance.GetText("intelGeneration").ToUpper();
                valueText[1].text = UpgradeData.recurringIncom.intel.ToString() + "/HR.";
                infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
                valueText[2].text = UpgradeData.hackTime.ToString() + " SEC.";

                _infoText[0].text = LocalizationManager.Instance.GetText("capacity").ToUpper();
                _valueText[0].text = UpgradeData.maxStorage.intel.ToString();
                _infoText[1].text = LocalizationManager.Instance.GetText("intelGeneration").ToUpper();
                _valueText[1].text = UpgradeData.recurringIncom.intel.ToString() + "/HR.";
                _infoText[2].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
                _valueText[2].text = UpgradeData.hackTime.ToString() + " SEC.";

                _descriptionText.text = skModel.objectDescription.ToUpper();

                break;
            case "storage":
                infoText[0].text = LocalizationManager.Instance.GetText("storage").ToUpper();
                // The storage layout shows intel storage and hack time, then hides the third row
                // in both label sets.
                valueText[0].text = UpgradeData.maxStorage.intel.ToString();
                infoText[1].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
                valueText[1].text = UpgradeData.hackTime.ToString() + " SEC.";
                infoText[2].gameObject.SetActive(false);

                _infoText[0].text = LocalizationManager.Instance.GetText("storage").ToUpper();
                _valueText[0].text = UpgradeData.maxStorage.intel.ToString();
                _infoText[1].text = LocalizationManager.Instance.GetText("hackTime").ToUpper();
                _valueText[1].text = UpgradeData.hackTime.ToString() + " SEC.";
                _infoText[2].gameObject.SetActive(false);

                _descriptionText.text = skModel.objectDescription.ToUpper();

                break;
            case "trap":
                _descriptionText.text = skModel.objectDescription.ToUpper();
                break;
            case "explosive":
                _descriptionText.text = skModel.objectDescription.ToUpper();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ignored while a tutorial is showing; otherwise it plays the tap sound and swaps the main
    /// panel for the info panel.
    /// </summary>
    public void InfoButtonAction()
    {
        if(MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing == true)
        {
            return;
        }

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);

        mainPanel.SetActive(false);
        infoPanel.SetActive(true);

    }

    /// <summary>
    /// Reverses InfoButtonAction, without the tutorial check.
    /// </summary>
    public void InfoBackButtonAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);

        mainPanel.SetActive(true);
        infoPanel.SetActive(false);
    }
    /// <summary>
    /// Maps a category code to the store tab name sent in the tabName analytics field; codes not
    /// listed here, such as oc23, give null.
    /// </summary>
    string GetTabName(string categoryCode)
    {
        string tab = null;
        if (categoryCode == "oc4")
        {
            tab = "ROOMS";
        }
        else if (categoryCode == "oc6")
        {
            tab = "RESOURCES";
        }
        else if (categoryCode == "oc8")
        {
            tab = "PORTALS";
        }
        else if (categoryCode == "oc5" || categoryCode == "oc9")
        {
            tab = "DEFENSES";
        }
        else if (categoryCode == "oc7")
        {
            tab = "DECORS";
        }
        return tab;
    }
    #endregion
}
