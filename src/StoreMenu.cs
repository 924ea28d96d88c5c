/*
 * Tab bar for the store. Each tab button routes a name through StoreButtonsClick, which picks a
 * StoreCurrentScreenType, swaps the button sprites to highlight one tab and asks storeView (a
 * StoreItemsScreen) to rebuild its list. OnEnable resets the selection and shows or hides the
 * background depending on spectate mode. During a tutorial it hands control to SetDefaultPanel,
 * which routes through storeTabs' tutorial logic. While the tutorial is showing, most tabs are
 * blocked, and some are let through only at specific tutorial step locations. Each tab switch that
 * completes fires a "build_tab" analytics event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreMenu : MonoBehaviour
{
    public GameObject offersButton;

    public GameObject roomsButton;

    public GameObject resourcesButton;

    public GameObject portalsButton;

    public GameObject decorsButton;

    public GameObject defenseButton;

    /// <summary>
    /// Child named "BG", looked up on first enable and hidden while the gesture recogniser is in
    /// spectate mode.
    /// </summary>
    private GameObject blackBG;

    private float duration = 0.1f;

    /// <summary>
    /// Tutorial pointer. It is hidden when a tutorial-gated tab is tapped, or by
    /// StoreItemsScreen.EnableTutorialItem.
    /// </summary>
    public GameObject arrow;

    public GameObject glowBar;

    /// <summary>
    /// Assigned by StoreItemsScreen.Start, so it is null until that screen has started.
    /// </summary>
    public StoreItemsScreen storeView;

    /// <summary>
    /// Tab whose list is shown. StoreButtonsClick sets it to kNone before choosing, and
    /// StoreItemsScreen sets it to kNone on disable.
    /// </summary>
    public StoreCurrentScreenType storeType;

    /// <summary>
    /// Separate reference, used only for the tutorial path in SetDefaultPanel.
    /// </summary>
    public StoreItemsScreen storeTabs;

    /// <summary>
    /// Name of the last tab accepted during a tutorial. Outside the tutorial it is kept empty, so
    /// repeated taps on the same tab still reload.
    /// </summary>
    public string selectedStore = string.Empty;

    /// <summary>
    /// Set on every enable; the tutorial path in SetDefaultPanel and the tutorial roomCell branch
    /// both require it.
    /// </summary>
    private bool isFromEnable;

    private Sprite selectedSprite;

    private Sprite unselectedSprite;

    private Image offerButtonImage;

    private Image roomsButtonImage;

    private Image resourceButtonImage;

    private Image portalsButtonImage;

    private Image decorsButtonImage;

    private Image defenseButtonImage;

    private RoomLayoutHandler roomLayoutHandler;

    private void Awake()
    {
        // Highlight sprites are loaded from Resources on first use. The same null checks are
        // repeated in every method that swaps sprites.
        if (selectedSprite == null)
        {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null)
        {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
        // Each tab button must have an Image; these cached references are what DeselectAllSprites
        // writes to.
        offerButtonImage = offersButton.GetComponent<Image>();
        roomsButtonImage = roomsButton.GetComponent<Image>();
        resourceButtonImage = resourcesButton.GetComponent<Image>();
        portalsButtonImage = portalsButton.GetComponent<Image>();
        decorsButtonImage = decorsButton.GetComponent<Image>();
        defenseButtonImage = defenseButton.GetComponent<Image>();
    }

    private void OnEnable()
    {
        if (roomLayoutHandler == null)
        {
            // Resolved once from BaseBuilderLoader; its gestureRecogniser decides whether the
            // background is shown.
            roomLayoutHandler = BaseBuilderLoader.Instance.roomLayoutHandler;
        }
        if (blackBG == null)
        {
            blackBG = transform.Find("BG").gameObject;
        }
        if (roomLayoutHandler.gestureRecogniser.spectate)
        {
            blackBG.SetActive(false);
        }
        else
        {
            blackBG.SetActive(true);
        }
        selectedStore = string.Empty;
        isFromEnable = true;
        if (MainCanvas.MainCanvasInstance != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            // Outside a tutorial, nothing here picks a tab; SetDefaultPanel has to be called
            // separately.
            SetDefaultPanel();
        }
    }

    /// <summary>
    /// Resets all six tab buttons to the unselected sprite. Callers then set one button to the
    /// selected sprite.
    /// </summary>
    private void DeselectAllSprites()
    {
        offerButtonImage.sprite = unselectedSprite;
        resourceButtonImage.sprite = unselectedSprite;
        portalsButtonImage.sprite = unselectedSprite;
        decorsButtonImage.sprite = unselectedSprite;
        defenseButtonImage.sprite = unselectedSprite;
        roomsButtonImage.sprite = unselectedSprite;
    }

    /// <summary>
    /// Highlights the rooms button only; it does not reload the list.
    /// </summary>
    public void SetDefaultButton()
    {
        if (selectedSprite == null)
        {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null)
        {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
        DeselectAllSprites();
        roomsButtonImage.sprite = selectedSprite;
    }

    /// <summary>
    /// Chooses the first tab to show. During a tutorial it defers to storeTabs only when opened
    /// from OnEnable. Otherwise it keeps kOffers if that was preset and switches everything else to
    /// kRooms. Both non-tutorial branches reload storeView, which must already be assigned.
    /// </summary>
    public void SetDefaultPanel()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            if (isFromEnable)
            {
                storeTabs.setTutorialScrollViewOffset();
            }
        }
        else if (storeType == StoreCurrentScreenType.kOffers)
        {
            selectedStore = "offersCell";
            if (selectedSprite == null)
            {
                selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
            }
            if (unselectedSprite == null)
            {
                unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
            }
            DeselectAllSprites();
            offerButtonImage.sprite = selectedSprite;
            storeView.ReloadStoreForType(storeType);
        }
        else
        {
            storeType = StoreCurrentScreenType.kRooms;
            SetDefaultButton();
            storeView.ReloadStoreForType(storeType);
            selectedStore = "roomCell";
        }
    }

    /// <summary>
    /// Handler for tab taps, keyed by the tab's cell name. A name matching no case leaves storeType
    /// at kNone and triggers no reload, but still fires the analytics event.
    /// </summary>
    public void StoreButtonsClick(string name)
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        if (selectedStore.Equals(name))
        {
            // Repeat taps are ignored only when selectedStore was kept, which happens only during
            // a tutorial.
            return;
        }
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            selectedStore = name;
        }
        else
        {
            selectedStore = string.Empty;
        }
        storeType = StoreCurrentScreenType.kNone;
        switch (name)
        {
            case "decorCell":
            {
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                {
                    // Blocked tabs return before analytics; selectedStore still holds the name and
                    // storeType stays kNone.
                    return;
                }
                storeType = StoreCurrentScreenType.kDecors;
                MoveGlowBar(decorsButton);
                break;
            }
            case "defenceCell":
            {
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                {
                    string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
                    // Any other step clears selectedStore, so the same tab can be tapped again
                    // once the step advances.
                    if (!location.Equals("StoreTurrent-Click"))
                    {
                        selectedStore = string.Empty;
                        return;
                    }
                    if (arrow != null)
                    {
                        arrow.SetActive(false);
                    }
                    else
                    {
                        // With no local arrow assigned, the tutorial controller's resourceArrow is
                        // hidden instead.
                        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.resourceArrow.SetActive(false);
                    }
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
                }
                storeType = StoreCurrentScreenType.kDefence;
                MoveGlowBar(defenseButton);
                break;
            }
            case "roomCell":
            {
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                {
                    // In a tutorial, the rooms tab responds only after an enable and only at the
                    // two listed step locations.
                    if (!isFromEnable)
                    {
                        return;
                    }
                    string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
                    if (!location.Equals("StoreTurrent-Open") && !location.Equals("StoreComputer-Open"))
                    {
                        return;
                    }
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
                }
                storeType = StoreCurrentScreenType.kRooms;
                MoveGlowBar(roomsButton);
                break;
            }
            case "resourceCell":
            {
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                {
                    string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
                    if (!location.Equals("StoreComputer-Click"))
                    {
                        selectedStore = string.Empty;
                        return;
                    }
                    if (arrow != null)
                    {
                        arrow.SetActive(false);
                    }
                    else
                    {
                        MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.resourceArrow.SetActive(false);
                    }
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
                }
                storeType = StoreCurrentScreenType.kResources;
                MoveGlowBar(resourcesButton);
                break;
            }
            case "guardsCell":
            {
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                {
                    return;
                }
                storeType = StoreCurrentScreenType.kGuards;
                // Guards share the defence button for highlighting.
                MoveGlowBar(defenseButton);
                break;
            }
            case "portalsCell":
            {
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                {
                    return;
                }
                storeType = StoreCurrentScreenType.kPortals;
                MoveGlowBar(portalsButton);
                break;
            }
            case "offersCell":
            {
                if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
                {
                    return;
                }
                storeType = StoreCurrentScreenType.kOffers;
                MoveGlowBar(offersButton);
                break;
            }
        }
        // Values are turned into strings by concatenating with string.Empty before being sent as
        // the "build_tab" event parameters.
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        eventParameters.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        eventParameters.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
        eventParameters.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
        eventParameters.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        eventParameters.Add("tabName", name);
        AnalyticsManager.FireAnalyticsEvent("build_tab", eventParameters);
    }

    /// <summary>
    /// Highlights the target button and reloads the list. Both branches do the same thing, so
    /// distanceInButtons does not change the result.
    /// </summary>
    private void MoveGlowBar(GameObject targetBtn)
    {
        if (selectedSprite == null)
        {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null)
        {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
        DeselectAllSprites();
        // Example: a button parent at x 400, the glow bar at x 100 and a parent width of 150 give
        // a distance of 2. As the summary notes, the branch taken does not change the outcome.
        Vector2 anchoredPosition = targetBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        float distanceInButtons = (anchoredPosition.x - glowBar.GetComponent<RectTransform>().anchoredPosition.x) / targetBtn.transform.parent.GetComponent<RectTransform>().rect.width;
        if (distanceInButtons < 0f)
        {
            distanceInButtons = 0f - distanceInButtons;
        }
        if (distanceInButtons == 0f)
        {
            targetBtn.GetComponent<Image>().sprite = selectedSprite;
            storeView.ReloadStoreForType(storeType);
        }
        else
        {
            targetBtn.GetComponent<Image>().sprite = selectedSprite;
            storeView.ReloadStoreForType(storeType);
        }
    }

    /// <summary>
    /// Tutorial-only highlight. It swaps sprites without touching storeType or reloading;
    /// StoreItemsScreen.setTutorialScrollViewOffset reloads right after calling it.
    /// </summary>
    public void setTabIntutorial(GameObject target)
    {
        if (selectedSprite == null)
        {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null)
        {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
        DeselectAllSprites();
        target.GetComponent<Image>().sprite = selectedSprite;
    }

    /// <summary>
    /// Drops the screen reference when the menu is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        storeView = null;
    }
}
