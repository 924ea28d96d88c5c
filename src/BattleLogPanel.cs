/*
 * Runs a battle log screen with attack and defence tabs. Switching tabs slides a glow bar under
 * the chosen button, and when it arrives the row list is rebuilt with one clone of a BattleLog
 * template per entry in pvpController's attackedUsers or offlineBattleLogs. Each time the panel is
 * enabled it zeroes the HUD badge and opens the defence tab if the PvP tutorial is unfinished, or
 * the attack tab otherwise. It then counts unread defence logs for the defence badge. Unread means
 * after the entry whose challengeId matches recentBattleDefenceId on the game session;
 * refreshBadges moves that id to the newest log.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class BattleLogPanel : MonoBehaviour
{
    public GameObject attackBtn;
    public GameObject defenceBtn;
    public GameObject inboxBtn;
    public GameObject glowBar;
    /// <summary>
    /// Template row whose parent is the list container; every row is cloned from it, and it is
    /// hidden after each rebuild.
    /// </summary>
    public BattleLog attackLog;
    /// <summary>
    /// Clones made for one tab; destroyed and cleared before that tab is rebuilt.
    /// </summary>
    public List<BattleLog> attackLogList;
    public List<BattleLog> defenseLogList;
    public Text noAttacks;
    public GameObject attackBadge;
    public GameObject defenceBadge;
    public Text attackBadgetext;
    public Text defenceBadgetext;
    private Sprite selectedSprite;
    private Sprite unselectedSprite;
    /// <summary>
    /// Seconds of tween time for each button width the glow bar travels; see MoveGlowBar.
    /// </summary>
    float duration = 0.1f;
    /// <summary>
    /// Loads the selected and unselected button sprites from Resources once.
    /// </summary>
    void Awake()
    {
        if (selectedSprite == null)
        {
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }
        if (unselectedSprite == null)
        {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
    }

    void OnEnable()
    {
        {
            // Opening the panel zeroes the HUD's battle log badge.
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().updateBattleLogBadgeWithCount(0);

            if (!GameManager.Instance.gameSessionHandler.PVPTutorialFinished)
            {
                DefenceButtonClicked();
            }
            else
            {
                AtatckButtonClicked();
            }

            refreshBadges();
        }
    }
    /// <summary>
    /// Does nothing while a tutorial is showing; DefenceButtonClicked has no such check.
    /// </summary>
    public void AtatckButtonClicked()
    {
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            return;
        }
        attackBadge.gameObject.SetActive(false);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1);
        // Both tabs get the unselected sprite now; the target gets the selected one only when the
        // glow bar arrives.
        attackBtn.GetComponent<Image>().sprite = unselectedSprite;
        defenceBtn.GetComponent<Image>().sprite = unselectedSprite;
        MoveGlowBar(attackBtn, "ATTACK");

        Dictionary<string, System.Object> analyticsData = new Dictionary<string, System.Object>();
        analyticsData.Add("campaignLevel", "" + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        analyticsData.Add("playerLevel", "" + GameManager.Instance.gameSessionHandler.level);
        analyticsData.Add("securityRoomLevel", "" + GameManager.Instance.gameSessionHandler.FetchLevel());
        analyticsData.Add("honorPoints", "" + GameManager.Instance.gameSessionHandler.honorPoints);
        analyticsData.Add("tabName", "attack");

        AnalyticsManager.FireAnalyticsEvent("battle_log_tab", analyticsData);
    }
    public void DefenceButtonClicked()
    {
        defenceBadge.gameObject.SetActive(false);
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1);
        attackBtn.GetComponent<Image>().sprite = unselectedSprite;
        defenceBtn.GetComponent<Image>().sprite = unselectedSprite;
        MoveGlowBar(defenceBtn, "DEFENCE");

        Dictionary<string, System.Object> analyticsData = new Dictionary<string, System.Object>();
        analyticsData.Add("campaignLevel", "" + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        analyticsData.Add("playerLevel", "" + GameManager.Instance.gameSessionHandler.level);
        analyticsData.Add("securityRoomLevel", "" + GameManager.Instance.gameSessionHandler.FetchLevel());
        analyticsData.Add("honorPoints", "" + GameManager.Instance.gameSessionHandler.honorPoints);
        analyticsData.Add("tabName", "defense");

        AnalyticsManager.FireAnalyticsEvent("battle_log_tab", analyticsData);
    }

    /// <summary>
    /// Hides the inbox button and moves the bar to it; with an empty log name EnableLogPanel clears
    /// the rows but fills no tab.
    /// </summary>
    public void InboxButtonClicked()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1);
        attackBtn.GetComponent<Image>().sprite = unselectedSprite;
        defenceBtn.GetComponent<Image>().sprite = unselectedSprite;
        inboxBtn.SetActive(false);
        MoveGlowBar(inboxBtn, "");
    }

    /// <summary>
    /// Counts logs after the stored id toward the end of offlineBattleLogs["list"], so the newest
    /// log is taken to be last. E.g. 5 logs with the stored id at index 1 gives 5 - 1 - 1 = 3.
    /// </summary>
    private void refreshBadges()
    {
        string recentTimestamp = GameManager.Instance.gameSessionHandler.gameSession.recentBattleDefenceId;
        int badgecount = 0;

        //if recentBattleDefenceId is not set, the latest defence log is marked as read
        if (recentTimestamp == null || recentTimestamp == string.Empty)
        {
          // With no stored id, a non-empty list gives a badge of 1 and the id is set to the last
          // log's challengeId.
          if (GameManager.Instance.pvpController.offlineBattleLogs.Count > 0)
          {
            List<System.Object> defenceLogs = GameManager.Instance.pvpController.offlineBattleLogs["list"] as List<System.Object>;
            int logCount = defenceLogs.Count;
            if (logCount > 0)
            {
              Dictionary<string, System.Object> logData = defenceLogs[logCount - 1] as Dictionary<string, System.Object>;
              GameManager.Instance.gameSessionHandler.gameSession.recentBattleDefenceId = logData["challengeId"].ToString();
              badgecount = 1;
            }
          }
        }
        else
        {
          List<System.Object> defenceLogs = GameManager.Instance.pvpController.offlineBattleLogs["list"] as List<System.Object>;
          // Stays -1 if the stored id is not in the list; that case and an id already at the last
          // index both leave the count at 0.
          int index = -1;
          int logCount = defenceLogs.Count;
          if (defenceLogs.Count > 0)
          {
            foreach (System.Object prev in defenceLogs)
            {
              Dictionary<string, System.Object> log = prev as Dictionary<string, System.Object>;
              string id = log["challengeId"].ToString();
              if (id == recentTimestamp)
              {
                index = defenceLogs.IndexOf(prev);
                break;
              }
            }
            if (index >= 0 && index < logCount - 1)
            {
              if (logCount - 1 - index > 0)
              {
                badgecount += (logCount - 1 - index);
              }
            }
          }
        }

        // When a badge shows, the stored id moves to the newest log, so the next refresh counts
        // only logs added after this one.
        if (badgecount > 0 && (MainCanvas.MainCanvasInstance != null))
        {
            defenceBadge.SetActive(true);
            defenceBadgetext.text = badgecount.ToString();

            List<System.Object> defenceLogs = GameManager.Instance.pvpController.offlineBattleLogs["list"] as List<System.Object>;
            int logCount = defenceLogs.Count;
            Dictionary<string, System.Object> logData = defenceLogs[logCount - 1] as Dictionary<string, System.Object>;
            GameManager.Instance.gameSessionHandler.gameSession.recentBattleDefenceId = logData["challengeId"].ToString();
        }
    }

    /// <summary>
    /// First destroys every active child under the template's parent, which removes rows of either
    /// tab, then fills the tab named by logName.
    /// </summary>
    void EnableLogPanel(string logName)
    {
        // Both lists are created only when both are null.
        if (attackLogList == null && defenseLogList == null)
        {
            attackLogList = new List<BattleLog>();
            defenseLogList = new List<BattleLog>();
        }
        if (attackLog != null)
        {
            foreach (Transform item in attackLog.transform.parent)
            {
                if (item.gameObject.activeInHierarchy)
                {
                    Destroy(item.gameObject);
                }
            }
        }
        Dictionary<string, System.Object> _data = new Dictionary<string, System.Object>();
        if (logName != null)
        {
            switch (logName)
            {
                case "ATTACK":
                    // One clone per entry in attackedUsers["list"]; isAttackLog is set before
                    // updateUI because it picks which keys updateUI reads.
                    _data = GameManager.Instance.pvpController.attackedUsers;
                    if (_data != null && _data.Count != 0)
                    {
                       
                        noAttacks.gameObject.SetActive(false);
                        // Unity's Destroy is deferred to the end of the frame, so old rows still
                        // exist while the new ones are added.
                        foreach (BattleLog item in attackLogList) {
                            if (item != null && item.gameObject != null) {
                                Destroy(item.gameObject);
                            }
                        }
                        attackLogList.Clear();
                        List<System.Object> _attackLogList = _data["list"] as List<System.Object>;
                        for (int i = 0; i < _attackLogList.Count; i++)
                        {
                            BattleLog temp = Instantiate(attackLog, attackLog.transform.parent, false);
                            temp.isAttackLog = true;
                            temp.gameObject.SetActive(true);
                            Dictionary<string, System.Object> logData = _attackLogList[i] as Dictionary<string, System.Object>;
                            temp.updateUI(logData);
                            attackLogList.Add(temp);
                        }
                        // A dictionary whose list is empty still shows the no-attacks message.
                        if (_attackLogList.Count == 0)
                        {
						noAttacks.gameObject.SetActive (true);
						noAttacks.text = LocalizationManager.Instance.GetText ("noAttackLogsAvailable").ToUpper();
                        }
                    }
                    else
                    {
					noAttacks.text = LocalizationManager.Instance.GetText ("noAttackLogsAvailable").ToUpper();
					noAttacks.gameObject.SetActive(true);
                    }
                    attackLog.gameObject.SetActive(false);
                    break;
                case "DEFENCE":
                    // Same rebuild from offlineBattleLogs, with isAttackLog false so updateUI
                    // reads the defence layout.
                    _data = GameManager.Instance.pvpController.offlineBattleLogs;
                    if (_data != null && _data.Count != 0)
                    {
                       
                        noAttacks.gameObject.SetActive(false);
                        foreach (BattleLog item in defenseLogList) {
                            if (item != null && item.gameObject != null) {
                                Destroy(item.gameObject);
                            }
                        }
                        defenseLogList.Clear();
                        List<System.Object> _attackLogList = _data["list"] as List<System.Object>;
                        for (int i = 0; i < _attackLogList.Count; i++)
                        {
                            BattleLog temp = Instantiate(attackLog, attackLog.transform.parent, false);
                            temp.gameObject.SetActive(true);
                            temp.isAttackLog = false;
                            Dictionary<string, System.Object> logData = _attackLogList[i] as Dictionary<string, System.Object>;
                            temp.updateUI(logData);
                            defenseLogList.Add(temp);
                        }
                        if (_attackLogList.Count == 0)
                        {
						noAttacks.gameObject.SetActive (true);
						noAttacks.text = LocalizationManager.Instance.GetText ("noDefenseLogsAvailable").ToUpper();
                        }
                        // At the "PVP-Open" tutorial step, when defence data exists, an extra row
                        // is added with only the revenge label and no log data, and the empty
                        // message is hidden.
                        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing &&
                            MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location == "PVP-Open")
                        {
                            BattleLog temp = Instantiate(attackLog, attackLog.transform.parent, false);
                            temp.isAttackLog = false;
                            temp.gameObject.SetActive(true);
                            temp.updateUIForTutorial();
                            defenseLogList.Add(temp);
                            noAttacks.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // No defence data shows the message with whatever text it already holds;
                        // only the attack case sets the text here.
                        noAttacks.gameObject.SetActive(true);
                    }

                    // The template is hidden after the clones are made, so it does not show as a
                    // row itself.
                    if (attackLog != null)
                    {
                        attackLog.gameObject.SetActive(false); 
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Tween time scales with how many button widths separate the bar from the target button's
    /// parent, both in anchored x; at distance 0 the sprite and list update at once.
    /// </summary>
    void MoveGlowBar(GameObject targetBtn, string logName)
    {
        Vector2 finalPosition = targetBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        // E.g. bar at x 0, target at x 300, width 150: distance 2, tween 0.2 seconds. A target
        // left of the bar gives a negative value, which the next line makes positive.
        float distanceToMove = (finalPosition.x - glowBar.GetComponent<RectTransform>().anchoredPosition.x) / targetBtn.transform.parent.GetComponent<RectTransform>().rect.width;
        if (distanceToMove < 0) distanceToMove = -distanceToMove;
        if (distanceToMove == 0)
        {
            targetBtn.GetComponent<Image>().sprite = selectedSprite;
            EnableLogPanel(logName);
        }
        else
        {
            GoTween tween = Go.to(glowBar.transform, duration * distanceToMove, new GoTweenConfig()
            .anchoredPosition(finalPosition));
            // The selected sprite and the list rebuild wait until the tween completes.
            tween.setOnCompleteHandler((c) =>
            {
                targetBtn.GetComponent<Image>().sprite = selectedSprite;
                EnableLogPanel(logName);
            });
        }
    }
}
