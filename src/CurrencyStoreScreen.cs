/*
 * Runs a tabbed currency store. StoreButtonClick maps a tab index to a store type name, highlights
 * that tab's button, rebuilds the cards through GenerateStoreItems and sends a "store_tab"
 * analytics event. GenerateStoreItems destroys the cards cloned last time, then clones template
 * cards or switches on the fixed intel-pack cards, and shows a localized message when nothing was
 * shown. OnEnable starts polling for video-ad availability and opens the default tab. OnDisable
 * stops the poll, destroys the clones and resets currentStore to 0, so the next enable reopens the
 * default tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class CurrencyStoreScreen : MonoBehaviour
{
    /// <summary>
    /// Fixed intel-pack cards, one per pack type: element k shows pack type k+1, because
    /// GenerateStoreItems loops i from 1 to Length and uses intelPacks[i - 1].
    /// </summary>
    public GameObject[] intelPacks;
    /// <summary>
    /// Template card cloned once for each matching store entry. GenerateStoreItems switches it on
    /// before cloning, so the clones start active, and switches it off again at the end so the
    /// template itself is not displayed.
    /// </summary>
    [SerializeField]
    GameObject storeItem;
    /// <summary>
    /// One reused card for the free-video reward. GenerateStoreItems shows it when an ad can play,
    /// and updateVideoButton hides it while no ad is ready.
    /// </summary>
    [SerializeField]
    GameObject videoItem;
    [SerializeField]
    GameObject storeTabs;
    public GameObject offersButton;
    public GameObject intelButton;
    public GameObject badgesButton;
    public GameObject energyButton;
    public GameObject shieldButton;
    [SerializeField]
    GameObject videoButton;
    [SerializeField]
    GameObject blackBG;
    /// <summary>
    /// Template for the Offers tab's special-pack cards. Its clones are placed under the template's
    /// own parent.
    /// </summary>
    [SerializeField]
    GameObject offerItem;
    /// <summary>
    /// Index of the selected tab. The value 0 also acts as "not chosen yet": SetDefaultStore only
    /// rebuilds when it is 0, and OnDisable sets it back to 0.
    /// </summary>
    int currentStore;
    /// <summary>
    /// Container for list-tab cards. Whether it is active also decides whether updateVideoButton
    /// keeps polling.
    /// </summary>
    public RectTransform content;
    public RectTransform leftContent;
    public RectTransform featuredContent;
    /// <summary>
    /// Both button sprites are loaded lazily from Resources in Awake, SetDefaultStore and
    /// StoreButtonClick, each time only if still null.
    /// </summary>
    Sprite selectedSprite;
    Sprite unselectedSprite;
    public Text noOffersText;
    RoomLayoutHandler roomLayoutHandler;
    /// <summary>
    /// True when the visible video card grants intel, false when it grants energy; ShowAd passes it
    /// on. It keeps its last value when a rebuild shows no video card.
    /// </summary>
    private bool isIntelReward;
    /// <summary>
    /// Sends one "store_tab" event with the tab name "Trending" when the component first loads,
    /// before any tab has been chosen.
    /// </summary>
    private void Awake() {
        if (selectedSprite == null) {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null) {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("campaignLevel", string.Empty+GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        props.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
        props.Add("securityRoomLevel", GameManager.Instance.gameSessionHandler.FetchLevel());
        props.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        props.Add("drivenType", "Menu");
        props.Add("tabName", "Trending");
        AnalyticsManager.FireAnalyticsEvent("store_tab", props);
    }

    /// <summary>
    /// Only in the base-builder editor level: the room layout handler and the "BG" child are looked
    /// up lazily, and the black backdrop is hidden while spectating and shown otherwise.
    /// </summary>
    void OnEnable() {
        if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR) {
            if (roomLayoutHandler == null) {
                roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;
            }
            if (blackBG == null) {
                blackBG = transform.Find("BG").gameObject;
            }
            if (roomLayoutHandler.gestureRecogniser.spectate) {
                blackBG.SetActive(false);
            }
            else {
                blackBG.SetActive(true);
            }
        }
        // updateVideoButton runs first and either schedules its one-second re-check or stops at
        // once when content is inactive. SetDefaultStore then opens a tab.
        updateVideoButton();
        SetDefaultStore();
    }

    void OnDisable() {
        if (GameManager.Instance.timeManager != null) {
            GameManager.Instance.timeManager.RemoveTimer(updateVideoButton);
        }
        // The first five children of content are kept and only later ones are destroyed. For
        // example, with 8 children, indices 5, 6 and 7 go. Destroy is deferred to the end of the
        // frame, so childCount read once and GetChild(i) stay valid throughout the loop.
        int childCount = content.transform.childCount;
        for (int i = 5; i < childCount; i++) {
            GameObject child = content.transform.GetChild(i).gameObject;
            Destroy(child);
        }
        currentStore = 0;
        if (GameManager.Instance != null && GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "BaseBuilder") {
        }
    }

    /// <summary>
    /// Rebuilds the cards for one store type name. The Offers tab clones special packs. Other tabs
    /// may show the video card, fill the paging offer cards, then either show intel packs or clone
    /// every visible entry of that type.
    /// </summary>
    public void GenerateStoreItems(string itemName) {

        // Restores the list layout. When this is called from StoreButtonClick for Offers, the
        // caller hides it again right after this method returns.
        if (leftSideScrollView != null) {
            leftSideScrollView.gameObject.SetActive(true);
        }

        content.gameObject.SetActive(true);
        if (offersScrollView != null) {
            offersScrollView.SetActive(false);
        }

        IAPController iapController = GameManager.Instance.GetComponent<IAPController>();

        List<StoreModel> storeInfo = GameManager.Instance.skDataHolder.storeInfo;
        // Sorts ascending by order. OrderBy is stable, so entries with equal order keep their
        // source order, and clones are created in this order.
        storeInfo = storeInfo.OrderBy(item => item.order).ToList();

        // The same clearing as OnDisable. The old clones still exist until the end of this frame,
        // while the new ones are added after them.
        int childCount = content.transform.childCount;
        for (int i = 5; i < childCount; i++) {
            GameObject child = content.transform.GetChild(i).gameObject;
            Destroy(child);
        }

        // featuredContent keeps only its first child.
        if (featuredContent != null) {
            int featuredChildCount = featuredContent.transform.childCount;
            for (int j = 1; j < featuredChildCount; j++) {
                GameObject child = featuredContent.transform.GetChild(j).gameObject;
                Destroy(child);
            }
        }

        // Hides the video card and every intel pack; only the branches below switch them back on.
        if (videoItem != null) {
            videoItem.SetActive(false);
        }

        for (int k = 0; k < intelPacks.Length; k++) {
            intelPacks[k].SetActive(false);
        }

        storeItem.SetActive(true);

        // Counts every card shown, including the video card. It stays 0 only when nothing was
        // shown, which brings up noOffersText.
        int itemCount = 0;

        // When offerItem is unassigned, "Offers" falls through to the general branch below.
        if (itemName == "Offers" && offerItem != null) {
            // This video card uses the intel reward, so isIntelReward is set to match.
            if (GameManager.Instance.gameSessionHandler.canShowVideoAd()) {
                videoItem.SetActive(true);
                videoItem.GetComponent<CurrencyStoreItem>().SetVideoData("freeIntel", GameManager.Instance.skDataHolder.masterValues.videoIntelReward);
                itemCount++;
                isIntelReward = true;
            }

            // Only packs whose packType is SpecialPack get a card; other pack types are skipped.
            int specialPackCount = GameManager.Instance.skDataHolder.specialPacks.Count;
            if (specialPackCount > 0) {
                for (int i = 0; i < specialPackCount; i++) {
                    if (GameManager.Instance.skDataHolder.specialPacks[i].specialPack.packType == PackType.SpecialPack) {
                        GameObject offerGO = Instantiate(offerItem, offerItem.transform.parent, false);
                        CurrencyStoreItem offerCurrencyStoreItem = offerGO.GetComponent<CurrencyStoreItem>();
                        offerCurrencyStoreItem.InitSpecialPack(GameManager.Instance.skDataHolder.specialPacks[i], iapController);
                        offerCurrencyStoreItem.gameObject.SetActive(true);
                        itemCount++;
                    }
                }
            }


        }
        else {
            // The video card is offered only for the Intel and Energy names. For any other name it
            // stays hidden and isIntelReward is left unchanged.
            if (GameManager.Instance.gameSessionHandler.canShowVideoAd()) {
                if (itemName == StoreModel.StoreType.Intel.ToString()) {
                    videoItem.SetActive(true);
                    videoItem.GetComponent<CurrencyStoreItem>().SetVideoData("freeIntel", GameManager.Instance.skDataHolder.masterValues.videoIntelReward);
                    itemCount++;
                    isIntelReward = true;
                }
                else if (itemName == StoreModel.StoreType.Energy.ToString()) {
                    videoItem.SetActive(true);
                    videoItem.GetComponent<CurrencyStoreItem>().SetVideoData("freeEnergy", GameManager.Instance.skDataHolder.masterValues.videoEnergyReward);
                    itemCount++;
                    isIntelReward = false;
                }

            }

            //start of intel shortage special pack
            int specialPackCount = GameManager.Instance.skDataHolder.specialPacks.Count;
            // Collects SpecialPack entries in specialPacks order for the fixed paging cards.
            List<StoreModel> storeOfferList = new List<StoreModel>();
            if (specialPackCount > 0) {
                for (int l = 0; l < specialPackCount; l++) {
                    if (GameManager.Instance.skDataHolder.specialPacks[l].specialPack.packType == PackType.SpecialPack) {
                        storeOfferList.Add(GameManager.Instance.skDataHolder.specialPacks[l]);
                    }
                }
            }
            int storeOfferListCount = storeOfferList.Count;
            if(storeOfferListCount > 0 && pagingOfferitems != null) {
                // Fills the first min(card count, pack count) paging cards. With 3 cards and 5
                // packs, the first 3 packs are shown. With 3 cards and 1 pack, only card 0 is
                // updated and cards 1 and 2 keep whatever state they had.
                for (int j = 0; j < pagingOfferitems.Length && j < storeOfferListCount; j++) {
                    CurrencyStoreItem offerCurrencyStoreItem = pagingOfferitems[j];
                    offerCurrencyStoreItem.InitSpecialPack(storeOfferList[j], iapController);
                    offerCurrencyStoreItem.gameObject.SetActive(true);
                }
            }
            //end
            int highestPriceForIntel = 0;
            if (itemName == StoreModel.StoreType.Intel.ToString()) {
                for (int i = 1; i <= intelPacks.Length; i++) {
                    if (GameManager.Instance.skDataHolder.GetPurchaseIntelCostPackOfType(i) > highestPriceForIntel) {
                        // During the "IntelStoreOpen" tutorial step, pack 1 is shown but the
                        // running highest stays 0, so pack 2 needs only a cost above 0 to appear.
                        if (i == 1 && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("IntelStoreOpen")) {
                            highestPriceForIntel = 0;
                        }
                        else {
                            highestPriceForIntel = GameManager.Instance.skDataHolder.GetPurchaseIntelCostPackOfType(i);
                        }
                        intelPacks[i - 1].SetActive(true);
                        intelPacks[i - 1].GetComponent<CurrencyStoreItem>().SetIntelPackData(i);
                        itemCount++;

                    }
                }
            }
            else {
                // Clones storeItem for each sorted entry whose storeVisibility is 1 and whose
                // storeType name equals itemName exactly.
                for (int index = 0; index < storeInfo.Count; index++) {
                    string type = storeInfo[index].storeType.ToString();

                    if (storeInfo[index].storeVisibility == 1 && type == itemName) {
                        GameObject item = Instantiate(storeItem, storeItem.transform.parent, false);
                        CurrencyStoreItem currencyStoreItem = item.GetComponent<CurrencyStoreItem>();
                        currencyStoreItem.Init(storeInfo[index], iapController);
                        itemCount++;
                    }
                }
            }
        }

        // The same "intelCapReached" text, uppercased, is shown for an empty result on any tab.
        if (noOffersText != null) {
            if (itemCount > 0) {
                noOffersText.gameObject.SetActive(false);
            }
            else {
                noOffersText.gameObject.SetActive(true);
                noOffersText.text = LocalizationManager.Instance.GetText("intelCapReached").ToUpper();
            }
        }

        storeItem.SetActive(false);


    }

    /// <summary>
    /// Scrolls content sideways so card number index sits at the left edge, using storeItem's
    /// preferred width as the card width. For example, index 2 with a width of 300 gives x = -600;
    /// y is kept.
    /// </summary>
    public void MoveToOffers(int index) {
        content.anchoredPosition = new Vector2(-index * storeItem.GetComponent<LayoutElement>().preferredWidth, content.anchoredPosition.y);
    }

    public void OfferContentSelected(string itemName) {
        GenerateStoreItems(itemName);
    }
    /// <summary>
    /// Shown for list tabs and hidden for Offers; offersScrollView is the opposite.
    /// </summary>
    public GameObject leftSideScrollView;
    public GameObject offersScrollView;
    /// <summary>
    /// Fixed cards filled with SpecialPack entries, both by SetDefaultStore and by
    /// GenerateStoreItems' general branch.
    /// </summary>
    public CurrencyStoreItem[] pagingOfferitems;
    /// <summary>
    /// Logs "ad_watched" with source "store", plays the tap sound, then asks GameManager for a
    /// video. Whether it is the intel or the energy reward comes from the last rebuild's
    /// isIntelReward.
    /// </summary>
    public void ShowAd() {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("drivenType", "store");
        AnalyticsManager.FireAnalyticsEvent("ad_watched", props);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        GameManager.Instance.ShowVideoAd(isIntelReward);
    }

    /// <summary>
    /// A self-rescheduling poll. While content is active and no ad is ready, it hides the video
    /// card and checks again after 1 second. Once an ad is ready it stops rescheduling but does not
    /// show the card; only GenerateStoreItems does that. While the Offers tab has content switched
    /// off, the poll removes its timer and ends.
    /// </summary>
    public void updateVideoButton() {
        if (!content.gameObject.activeInHierarchy) {
            GameManager.Instance.timeManager.RemoveTimer(updateVideoButton);
            return;
        }

        bool isVideoReady = GameManager.Instance.gameSessionHandler.canShowVideoAd();

        if (!isVideoReady) {
            if (videoItem != null) {
                videoItem.gameObject.SetActive(false);
            }
            GameManager.Instance.timeManager.AddTimer(1.0f, updateVideoButton, gameObject, TIMER_TYPE.Normal);
        }
    }

    /// <summary>
    /// Does nothing in "LevelMapScene", and acts only while currentStore is 0. It highlights
    /// Offers, fills the paging cards, then opens either the Intel tab or the Offers tab.
    /// </summary>
    public void SetDefaultStore() {
        if (GameManager.Instance.sceneSwitcher.CurrentLoadedLevel() == "LevelMapScene") {
            return;
        }

        if (currentStore == 0) {

            if (selectedSprite == null) {
                selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
            }
            if (unselectedSprite == null) {
                unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
            }
            if (offersButton != null) {
                offersButton.GetComponent<Image>().sprite = selectedSprite;
                intelButton.GetComponent<Image>().sprite = unselectedSprite;
                energyButton.GetComponent<Image>().sprite = unselectedSprite;
                badgesButton.GetComponent<Image>().sprite = unselectedSprite;
                shieldButton.GetComponent<Image>().sprite = unselectedSprite;
            }

            IAPController iapController = GameManager.Instance.GetComponent<IAPController>();

            //start of intel shortage special pack
            int specialPackCount = GameManager.Instance.skDataHolder.specialPacks.Count;
            List<StoreModel> storeOfferList = new List<StoreModel>();
            if (specialPackCount > 0) {
                for (int j = 0; j < specialPackCount; j++) {
                    if (GameManager.Instance.skDataHolder.specialPacks[j].specialPack.packType == PackType.SpecialPack) {
                        storeOfferList.Add(GameManager.Instance.skDataHolder.specialPacks[j]);
                    }
                }
            }
            int storeOfferListCount = storeOfferList.Count;
            if(storeOfferListCount > 0) {
                for (int j = 0; j < pagingOfferitems.Length && j < storeOfferListCount; j++) {
                    CurrencyStoreItem offerCurrencyStoreItem = pagingOfferitems[j];
                    offerCurrencyStoreItem.InitSpecialPack(storeOfferList[j], iapController);
                    offerCurrencyStoreItem.gameObject.SetActive(true);
                }
            }
            //end

            if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("Intel-Shortage")) {
                // The tutorial view is dismissed before switching to Intel. Index 1 also passes
                // StoreButtonClick's tutorial guard.
                MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
                StoreButtonClick(1);
            }
            else {
                StoreButtonClick(0);
            }
        }
    }

    /// <summary>
    /// During the "IntelStoreOpen" tutorial step, every index except 1 returns at once, with no
    /// sound, no rebuild and no analytics event.
    /// </summary>
    public void StoreButtonClick(int index) {
        if (index != 1) {
            if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("IntelStoreOpen")) {
                return;
            }
        }

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);

        if (selectedSprite == null) {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null) {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
        // Set before the switch, so indices with no case (6, 7 or any other) still record the
        // index and leave all buttons unselected. They also send an analytics event with an empty
        // tab name.
        currentStore = index;
        if (offersButton != null) {
            offersButton.GetComponent<Image>().sprite = unselectedSprite;
            intelButton.GetComponent<Image>().sprite = unselectedSprite;
            energyButton.GetComponent<Image>().sprite = unselectedSprite;
            badgesButton.GetComponent<Image>().sprite = unselectedSprite;
            shieldButton.GetComponent<Image>().sprite = unselectedSprite;
        }
        string item = string.Empty;
        switch (index) {
            case 0:
                item = "Offers";
                // GenerateStoreItems turns on the list views first, and the lines after it hide
                // them and show offersScrollView. Calling it after these lines would leave the
                // list view showing.
                GenerateStoreItems(item);
                if (leftSideScrollView != null) {
                    leftSideScrollView.gameObject.SetActive(false);
                }

                content.gameObject.SetActive(false);
                if (offersScrollView != null) {
                    offersScrollView.SetActive(true);
                }

                if (offersButton != null) {
                    offersButton.GetComponent<Image>().sprite = selectedSprite;
                }
                break;
            case 1:
                item = StoreModel.StoreType.Intel.ToString();
                GenerateStoreItems(item);
                intelButton.GetComponent<Image>().sprite = selectedSprite;
                break;
            case 2:
                item = StoreModel.StoreType.Badge.ToString();
                GenerateStoreItems(item);
                badgesButton.GetComponent<Image>().sprite = selectedSprite;
                break;
            case 3:
                item = StoreModel.StoreType.Shield.ToString();
                // The Shield and Briefcase tabs also switch on the parent of the HUD's shield
                // animation.
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().shieldAnim.transform.parent.gameObject.SetActive(true);
                GenerateStoreItems(item);
                shieldButton.GetComponent<Image>().sprite = selectedSprite;
                break;
            case 4:
                item = StoreModel.StoreType.Briefcase.ToString();
                MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().shieldAnim.transform.parent.gameObject.SetActive(true);
                GenerateStoreItems(item);
                // The Briefcase tab highlights energyButton.
                energyButton.GetComponent<Image>().sprite = selectedSprite;
                break;
            case 6:
                break;
            case 7:
                break;
        }
        // The tabName is the string chosen in the switch, so the event is sent even for indices
        // that built nothing.
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        props.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
        props.Add("securityRoomLevel", GameManager.Instance.gameSessionHandler.FetchLevel());
        props.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        props.Add("drivenType", "Menu");
        props.Add("tabName", item);
        AnalyticsManager.FireAnalyticsEvent("store_tab", props);
    }

    /// <summary>
    /// Delegates closing to the UI manager's back navigation.
    /// </summary>
    public void DismissAction() {
        GameManager.Instance.uiManager.BackClick();
    }
}
