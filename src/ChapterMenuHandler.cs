/*
 * Runs the campaign chapter carousel and the PvP entry button on the level map. currentIndex
 * selects one ScrollMenuItem. The menu is placed by setting scrollMenu's anchored x to that item's
 * anchoredPositionX, and SetScrollItems refreshes the chapter title and every item's layout. Drags
 * and taps start a GoTween on scrollMenu, and movementFinished blocks new moves until 0.1 seconds
 * after the tween completes, through Invoke. LoadPvPSession checks tap permission, offline mode,
 * energy, shield and unlock progress, and then LoadRandomPvPSession either opens the level
 * selection screen or spends intel on a search.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ChapterMenuHandler : MonoBehaviour, IBeginDragHandler, IDragHandler 
{
    public List<ScrollMenuItem> menuItems;
    public ScrollMenuItem baseItem;
    public GameObject scrollMenu;
    public GameObject profileNameScreen;
    public Text chapterName;
    /// <summary>
    /// Index into menuItems. Drag steps keep it between 0 and menuItems.Count - 1, and taps set it
    /// to the tapped item's index.
    /// </summary>
    public int currentIndex ;
    /// <summary>
    /// Last pointer position that drag deltas are measured from; OnDrag moves it each time a step
    /// threshold is crossed.
    /// </summary>
    private Vector2 prevTouchPosition;
    /// <summary>
    /// True while no tween is running. It is cleared when a move starts and set again 0.1 seconds
    /// after the tween completes, or at once if a drag hits either end.
    /// </summary>
    private bool movementFinished = true;
    private Vector2 _targetPosition;
    /// <summary>
    /// Base time unit: one chapter step tweens for duration * 3, which is 0.12 seconds.
    /// </summary>
    private  float duration = 0.04f;
    public Button pvpSearch;
    public Button home;
    void Start () 
    {  
        MoveToBaseMode();
	}

    /// <summary>
    /// Chooses the chapter by integer division of a 1-based level by 8. Levels 1 to 8 give index 0,
    /// level 9 gives 1, and level 17 gives 2. The most recently completed level is used when it is
    /// nonzero, otherwise the current campaign level. The result must be a valid menuItems index.
    /// </summary>
    public void MoveToBaseMode()
    {
        if (GameManager.Instance.recentCompletedLevel != 0) {
            currentIndex = (GameManager.Instance.recentCompletedLevel - 1) / 8;
        } else {
            currentIndex = (GameManager.Instance.gameSessionHandler.CurrentCampaignLevel - 1) / 8;
        }

        SetScrollItems();
        // Snaps to the chosen chapter without a tween, so opening the map shows it at once.
        scrollMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2 (menuItems[currentIndex].anchoredPositionX, 0.0f);
    }

    
    //Sets the layout Elements of the Scroll Menu Items. 
    private void SetScrollItems()
    {
        // The title shows the selected item's name, and every item then updates its layout against
        // the same index.
        chapterName.text = menuItems[currentIndex].name;

        foreach (ScrollMenuItem item in menuItems)
        {
            item.UpdateLayoutElement(currentIndex);
        }
    }

    /// <summary>
    /// The start point is recorded only when idle, so a drag that begins during a tween keeps the
    /// older reference.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (movementFinished)
        {
            prevTouchPosition = eventData.position;
        }
    }

    /// <summary>
    /// A step fires only when the pointer has moved more than 30 units from the last reference. The
    /// reference is reset even during a tween, so movement made while animating is dropped rather
    /// than saved up.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        Vector2 delta = eventData.position - prevTouchPosition;
        if (delta.magnitude > 30.0f)
        {
            prevTouchPosition = eventData.position;
            if (!movementFinished)
            {
                return;
            }
            UpdatePosition(delta);
        }
    }

    /// <summary>
    /// A positive x (a drag to the right) goes to the previous chapter, and a negative x goes to
    /// the next one. At the first or last chapter it restores movementFinished and returns without
    /// a tween. A delta with zero x still tweens, to the current item's own position.
    /// </summary>
    private void UpdatePosition(Vector2 direction)
    {
        float newXPosition = menuItems[currentIndex].anchoredPositionX;
        float amount = direction.magnitude;

        movementFinished = false;
        if (Mathf.Abs(direction.x) > 0.0f)
        {
            if (direction.x > 0.0f)
            {
                if (currentIndex <= 0)
                {
                    movementFinished = true;
                    return;
                }
                currentIndex--;
                newXPosition = menuItems[currentIndex].anchoredPositionX;
            }
            else
            {
                if (currentIndex >= menuItems.Count - 1 )
                {
                    movementFinished = true;
                    return;
                }
                currentIndex++;
                newXPosition = menuItems[currentIndex].anchoredPositionX;
            }
        }
        if (movementFinished)
        {
            return;
        }
        _targetPosition = new Vector2(newXPosition, scrollMenu.GetComponent<RectTransform>().anchoredPosition.y);
        // The step tween runs for 0.12 seconds to the new item's x, keeping the current y, with a
        // bounce ease.
        GoTween tween = Go.to(scrollMenu.transform, (duration*3f), new GoTweenConfig().anchoredPosition(_targetPosition,false));
        tween.easeType = GoEaseType.BounceInOut;
        // On completion the layout is refreshed for the new index, input is re-enabled after 0.1
        // seconds, and the tween is destroyed.
        tween.setOnCompleteHandler(e => {
                                            SetScrollItems();
                                            Invoke("MovementFinished",0.1f);
                                            tween.destroy();
                                        });
    }

    private void MovementFinished()
    {
        movementFinished = true;
    }

    /// <summary>
    /// Taps are ignored while the PvP tutorial shows with internet available, on the chapter
    /// already shown, and during a move; the tap sound plays before the last two checks. The tween
    /// time scales with distance: going from index 1 to index 4 gives amount 3, so 0.12 * 3 = 0.36
    /// seconds. currentIndex changes only in the completion handler, so the old title stays during
    /// the tween.
    /// </summary>
    public void MenuButtonClicked(ScrollMenuItem item)
    {
        if (GameManager.Instance.isPvpTutorialShowing && InternetValidator.Instance.IsInternetAvailable)
            return;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_button_tap", false);
        if (currentIndex == item.index)
        {
            return;
        }
        if (!movementFinished)
        {
            return;
        }
        int difference = currentIndex - item.index;
        float newXPosition = item.anchoredPositionX;
        float amount = 1;
        if (difference > 0)
        {
            amount = (float)difference;
        }
        else if (difference < 0)
        {
            amount = (float)-difference;
        }
        movementFinished = false;
        Dictionary<string, object> ds = new Dictionary<string, object>();
        // The exit event records the chapter being left and the entry event below records the
        // tapped chapter; both fire before the tween starts.
        ds.Add("chapterNumber", string.Empty + currentIndex);
        ds.Add("playerLevel",GameManager.Instance.gameSessionHandler.level.ToString());
        ds.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
        ds.Add("honorpoints",string.Empty + GameManager.Instance.gameSessionHandler.gameSession.honorPoints);
        AnalyticsManager.FireAnalyticsEvent("campaign_navigate_exit", ds);
        Dictionary<string, object> ds1 = new Dictionary<string, object>();
        ds1.Add("chapterNumber", string.Empty + item.index);
        ds1.Add("playerLevel",GameManager.Instance.gameSessionHandler.level.ToString());
        ds1.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
        ds1.Add("honorpoints",string.Empty + GameManager.Instance.gameSessionHandler.gameSession.honorPoints);
        AnalyticsManager.FireAnalyticsEvent("campaign_navigate_entry", ds1);
        // Only jumps of more than one chapter call SetMinValues on the item being left.
        if (amount > 1)
        {
            menuItems[currentIndex].SetMinValues();
        }
        _targetPosition = new Vector2(newXPosition, scrollMenu.GetComponent<RectTransform>().anchoredPosition.y);
        GoTween tween = Go.to(scrollMenu.transform, (duration*3f) * amount, new GoTweenConfig().anchoredPosition(_targetPosition,false));
        tween.setOnCompleteHandler(e => {
                                            currentIndex = item.index;
                                            SetScrollItems();
                                            Invoke("MovementFinished",0.1f);
                                            tween.destroy();
                                        });
    }


    /// <summary>
    /// Same flow as the bottom menu's callback: unsubscribe, and on a false status disable the
    /// shield and retry LoadPvPSession.
    /// </summary>
    public void PvpAlertCallBack(bool status, bool isBack)
    {
        AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
        alertController.AlertDismissAction -= PvpAlertCallBack;
        if (!status)
        {
            GameManager.Instance.gameSessionHandler.DisableShieldForRaid();
            LoadPvPSession();
        }
    }

    public void LoadPvPSession()
    {
        // Does nothing while MainCanvas does not allow button taps.
        if (!MainCanvas.MainCanvasInstance.canTapButton)
        {
            return;
        }
        // In offline mode the PvP flow never starts. With internet it leaves offline mode, saves
        // and uploads, and reloads the game; without internet it only shows the connection alert.
        if (GameManager.Instance.isOfflineMode == true)
        {
            if(InternetValidator.Instance.IsInternetAvailable)
            {
                GameManager.Instance.isOfflineMode = false;
                GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false, false);
                GameManager.Instance.ReloadGame();
            }
            else
            {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("unableToConnect").ToUpper(),
                                                                                      LocalizationManager.Instance.GetText("checkNetwork").ToUpper(),
                                                                                      LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                      LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                      AlertType.NormalOkAlert);
            }
            return;
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_button_tap", false);
        long endTime = GameManager.Instance.gameSessionHandler.shieldEndTime;
        long currentTime = ServerTimer.Instance.ServerTimeStamp;
        long diff = endTime - currentTime;
        // Energy is checked before the shield, as in the bottom menu: with zero energy outside
        // CampaignTestPlay, only the EnergyPanel is spawned.
        if (GameManager.Instance.gamePlayType != GamePlayType.CampaignTestPlay && GameManager.Instance.gameSessionHandler.energyController.CurrentEnergy == 0)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/UI/Panels/EnergyPanel")) as GameObject;
            go.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
            
        }
        else
        if (diff > 0 && GameManager.Instance.gameSessionHandler.PVPTutorialFinished)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("activeShield").ToUpper(),
                                                                              LocalizationManager.Instance.GetText("canDisableShield").ToUpper(),
                                                                                  LocalizationManager.Instance.GetText("yes").ToUpper(),
                                                                               LocalizationManager.Instance.GetText("no").ToUpper(),
                                                                               AlertType.NormalOkCancelAlert);
            AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
            alertController.AlertDismissAction += PvpAlertCallBack;
        }
        else
        {
            // PvP is unlocked by any one of these: the skip-tutorial constant, a campaign level
            // past CT_COMPLETED_STAGEIII, or base-builder stage II completed. When unlocked, the
            // search starts only if the PvP tutorial is finished; otherwise nothing happens.
            if (GameConstants.SKIP_TUTORIAL ||
           GameManager.Instance.gameSessionHandler.CurrentCampaignLevel > GameConstants.CT_COMPLETED_STAGEIII ||
           GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII)
            {
                if (GameManager.Instance.gameSessionHandler.PVPTutorialFinished)
                {
                    LoadRandomPvPSession();
                }
            }
            else
            {
                string str = LocalizationManager.Instance.GetText("unlocksAfterCampaign").ToUpper();
                // The localized locked text carries a "#" placeholder, which is replaced with the
                // level constant.
                str = str.Replace("#", string.Empty + GameConstants.CT_COMPLETED_STAGEIII);
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("lockedHeading").ToUpper(),
                                                                                       str,
                                                                                       null,
                                                                                       LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                       AlertType.NormalOkAlert);
            }
           
        }
    }

    private void LoadRandomPvPSession()
    {
        // Cleared first so that MenuButtonClicked accepts taps again.
        GameManager.Instance.isPvpTutorialShowing = false;
        // The connection alert applies only on the stage II path; the other path continues without
        // an internet check here.
        if (!InternetValidator.Instance.IsInternetAvailable && GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII)
        {
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("unableToConnect").ToUpper(),
                                                                                   LocalizationManager.Instance.GetText("checkNetwork").ToUpper(),
                                                                                   LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                   LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                   AlertType.NormalOkAlert);
            return;
        }
        GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
        // With stage II complete, it fires a navigation event, sets the play type to PVP, and
        // opens the level selection screen. That screen is moved to the HUD's current sibling
        // index and then initialised with null.
        if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII)
        {
            Dictionary<string, object> ds = new Dictionary<string, object>();
            ds.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
            ds.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            ds.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            ds.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
            ds.Add("location", "PVP");
            ds.Add("navigate_exit", "Campaign");
            AnalyticsManager.FireAnalyticsEvent("navigate_entry", ds);
            GameManager.Instance.gamePlayType = GamePlayType.PVP;
            GameObject pvpPanel = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2", true, string.Empty, true);
            pvpPanel.transform.SetSiblingIndex(MainCanvas.MainCanvasInstance.hudView.transform.GetSiblingIndex());
            pvpPanel.GetComponent<LevelScreen>().Init(null);
        }
        else
        {
            // The intel check is strict here too: intel equal to the search cost counts as not
            // enough.
            long intel = GameManager.Instance.gameSessionHandler.intel;
            long searchCost = GameManager.Instance.pvpController.pvpSearchCost();
            bool isEnoughIntel = false;
            if (intel > searchCost)
            {
                isEnoughIntel = true;
            }
            // An unfinished PvP tutorial loads the tutorial session ahead of the intel check, so
            // no search cost is deducted.
            if (!GameManager.Instance.gameSessionHandler.PVPTutorialFinished)
            {
                GameManager.Instance.pvpController.LoadPvPTutorialSession();
            }
            else if (isEnoughIntel)
            {
                GameManager.Instance.gameSessionHandler.UpdateScore(0, -searchCost);
                GameManager.Instance.pvpController.GetRandomPVPusers();
            }
            else
            {
                GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("searchOpponent").ToUpper(),
                                                                                       LocalizationManager.Instance.GetText("noEnoughIntel").ToUpper(),
                                                                                       LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                       LocalizationManager.Instance.GetText("okay").ToUpper(),
                                                                                       AlertType.NormalOkAlert);
            }
        }
    }
}
