/*
 * Drives the leaderboard screen, with tabs for the player's league, global top players, local top
 * players and a league info page. Start builds every list once from the leaderboard data held by
 * the API handler and then opens the league tab. Each button handler swaps the tab icons and
 * panels and records the active tab in currentSelectedTab. Once per second, Update checks the
 * scroll position to request the next page of data, and the download callbacks append the new rows
 * to the same lists. Update also counts down to the end of the league and, once time runs out,
 * hides the league table.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LeaderBoardHandler : MonoBehaviour {

    [SerializeField]
    private Image myBandIcon;

    [SerializeField]
    private Image topPlyersIcon;

    [SerializeField]
    private Image localtopIcon;

    [SerializeField]
    private GameObject _topLeaderBoardItem;

    [SerializeField]
    private GameObject myLeagueItem;

    [SerializeField]
    private GameObject _localLeaderBoardItem;

    [SerializeField]
    private Text bandName;

    [SerializeField]
    private Text bandValue;

    [SerializeField]
    private Image bandIcon;

    public GameObject myLeaguePanel;

    public GameObject topPlayersPanel;

    public GameObject leaguesInfoPanel;

    public GameObject localTopPlayersPanel;

    public RectTransform myleagueContent;

    public RectTransform topPlayersContent;

    public RectTransform localsPlayersContent;

    private Sprite selectedSprite;

    private Sprite unselectedSprite;

    public Image userSelectionImage;

    public Text reward1;

    public Text reward2;

    public Text reward3;

    public Text reward4;

    public Image rewardImg1;

    public Image rewardImg2;

    public Image rewardImg3;

    public Image rewardImg4;

    public LeaderBoardItem[] leaderboardInfoItems;

    public LeaderBoardItem[] leaderboardInfoItems2;

    public int leaguePlayersCount;

    public int topPlayersCount;

    public int localTopPlayersCount;

    private bool isLeagueSelected;

    public Text timerTxt;

    public GameObject myLeagueTable;

    public GameObject noLeaguePanel;

    private float secondPulse = 0.6f;

    /// Variables to track the current pages count being downloaded as we scroll down the leaderboard
    private bool isInLeague;

    private int currentLeaguePage;

    private int currentGlobalPage;

    private int currentSelectedTab;

    void Awake()
    {
        if(selectedSprite == null)
        {
            // The null checks load each sprite from Resources just once, whether Awake or OnEnable
            // gets there first.
            selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
        }

        if(unselectedSprite == null)
        {
            unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
        }
    }

    void OnEnable()
    {
            if(selectedSprite == null)
            {
                selectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_sel");
            }

            if(unselectedSprite == null)
            {
                unselectedSprite = Resources.Load<Sprite>("Sprites/Store_Icons/Button_unsel");
            }
    }
    
    public void MyBandButtonAction()
    {
        // Returns before changing any UI when no GameManager exists; the other tab handlers have
        // no such check.
        if (GameManager.Instance == null)
        {
            return;
        }
        currentSelectedTab = 1;
        isLeagueSelected = true;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false); 
        this.myBandIcon.sprite = this.selectedSprite;
        this.topPlyersIcon.sprite = this.unselectedSprite;
        this.localtopIcon.sprite = this.unselectedSprite;
        // Activates the grandparent of bandIcon, which holds the league header.
        this.bandIcon.transform.parent.transform.parent.gameObject.SetActive(true);
        int xp = GameManager.Instance.gameSessionHandler.honorPoints;
        HonoryLeaguesModal league = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints(xp);
        string ruleName = league.objectCode;
        // Shows the league's point range, for example minPoints 100 and maxPoints 499 give
        // "100-499".
        this.bandValue.text = league.minPoints.ToString() + "-" + league.maxPoints.ToString();
        this.bandName.text = league.LeagueName.ToUpper();
        // The icon is loaded by the league's objectCode, so each league needs a sprite of that
        // exact name in this Resources folder.
        string leagueSpritePath = "Sprites/HudIcons/honorIcons/" + ruleName;
        this.bandIcon.sprite = Resources.Load<Sprite>(leagueSpritePath);
        Debug.Log("band name: " + ruleName);
        this.topPlayersPanel.gameObject.SetActive(false);
        this.myLeaguePanel.gameObject.SetActive(true);
        this.leaguesInfoPanel.gameObject.SetActive(false);
        this.localTopPlayersPanel.SetActive(false);
        this.noLeaguePanel.SetActive(false);
        // isInLeague is set by LoadMyLeaguePlayersList, so this panel only shows correctly after
        // that method has run.
        if (!this.isInLeague)
        {
            this.noLeaguePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Raises the top players button action event.
    /// </summary>
    public void TopPlayersButtonAction()
    {
        this.isLeagueSelected = false;
        currentSelectedTab = 2;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false); 
        this.myBandIcon.sprite = this.unselectedSprite;
        this.topPlyersIcon.sprite = this.selectedSprite;
        this.localtopIcon.sprite = this.unselectedSprite;
        this.topPlayersPanel.gameObject.SetActive(true);
        this.myLeaguePanel.gameObject.SetActive(false);
        this.leaguesInfoPanel.gameObject.SetActive(false);
        this.localTopPlayersPanel.SetActive(false);
        this.noLeaguePanel.SetActive(false);
    }

    /// <summary>
    /// Raises the local top players button action event.
    /// </summary>
    public void LocalTopPlayersButtonAction()
    {
        this.isLeagueSelected = false;
        currentSelectedTab = 3;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false); 
        this.myBandIcon.sprite = this.unselectedSprite;
        this.topPlyersIcon.sprite = this.unselectedSprite;
        this.localtopIcon.sprite = this.selectedSprite;
        this.topPlayersPanel.gameObject.SetActive(false);
        this.myLeaguePanel.gameObject.SetActive(false);
        this.leaguesInfoPanel.gameObject.SetActive(false);
        this.localTopPlayersPanel.SetActive(true);
        this.noLeaguePanel.SetActive(false);
    }

    public void LeaguesInfoButtonAction()
    {
        // Leaves isLeagueSelected unchanged and keeps the league icon highlighted, so the info
        // page counts as part of the league tab.
        currentSelectedTab = 4;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false); 
        this.myBandIcon.sprite = this.selectedSprite;
        this.topPlyersIcon.sprite = this.unselectedSprite;
        this.localtopIcon.sprite = this.unselectedSprite;
        this.topPlayersPanel.gameObject.SetActive(false);
        this.myLeaguePanel.gameObject.SetActive(false);
        this.leaguesInfoPanel.gameObject.SetActive(true);
        this.localTopPlayersPanel.SetActive(false);
    }

    public void LeaguesInfoBackAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false); 
        // Returns to the league panel without changing currentSelectedTab, which stays 4, or the
        // tab icons.
        this.topPlayersPanel.gameObject.SetActive(false);
        this.myLeaguePanel.gameObject.SetActive(true);
        this.leaguesInfoPanel.gameObject.SetActive(false);
        this.localTopPlayersPanel.SetActive(false);
    }

    public void DismissAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false);
        // Closes this screen through the UI manager and then requests the leaderboard again.
        GameManager.Instance.uiManager.BackClick();
        GameManager.Instance.GetLeaderBoard();
    }

	// Use this for initialization
	public void Start () {
        // Resets counters and pages before any list is built; the page counters start at 1 because
        // Start itself loads the first page.
        leaguePlayersCount = topPlayersCount = localTopPlayersCount = 0;
        currentGlobalPage = currentLeaguePage = 1;
        // The lists are loaded before MyBandButtonAction so that isInLeague is already set when
        // that method chooses whether to show noLeaguePanel.
        LoadTopPlayersList();
        LoadMyLeaguePlayersList();
        LoadLocalTopPlayersList();
        LoadLeaderBoardInfoItems();
        MyBandButtonAction();
        int xp = GameManager.Instance.gameSessionHandler.honorPoints;
        HonoryLeaguesModal league = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints(xp);
        LeagueRewardModal[] reward = league.leagueRewards;
        // Reward rows come from positions 1, 2, 3 and 11 of the current league's reward array; the
        // long values are cast to int for display.
        int reward1Value = (int)GetRewardForHonorLeaguePosition(reward, 1);
        int reward2Value = (int)GetRewardForHonorLeaguePosition(reward, 2);
        int reward3Value = (int)GetRewardForHonorLeaguePosition(reward, 3);
        int reward4Value = (int)GetRewardForHonorLeaguePosition(reward, 11);
        reward1.text = reward1Value.ToString();
        reward2.text = reward2Value.ToString();
        reward3.text = reward3Value.ToString();
        reward4.text = reward4Value.ToString();
        rewardImg1.sprite = GetRewardSpriteForLeaguePosition(reward, 1);
        rewardImg2.sprite = GetRewardSpriteForLeaguePosition(reward, 2);
        rewardImg3.sprite = GetRewardSpriteForLeaguePosition(reward, 3);
        rewardImg4.sprite = GetRewardSpriteForLeaguePosition(reward, 11);
	}

    /// <summary>
    /// Picks the badge icon when the reward at that 1-based position gives badges and the intel
    /// icon otherwise; it returns null when the position is out of range.
    /// </summary>
    Sprite GetRewardSpriteForLeaguePosition(LeagueRewardModal[] leagueRewards, int position)
    {
        int index = position - 1;
        Sprite spr = null;
        // The bound is checked on the index, so with 11 rewards position 11 reads the last reward.
        if (index >= 0 && index < leagueRewards.Length)
        {
            LeagueRewardModal model = leagueRewards[index];
            if (model.reward.badges > 0)
            {
                spr = Resources.Load<Sprite>("Sprites/UIIcons/Badge");
            }
            else
            {
                spr = Resources.Load<Sprite>("Sprites/UIIcons/Intel");
            }
        }
        return spr;
    }

    /// <summary>
    /// Returns badges when the reward gives any, otherwise intel, for example intel 500 with badges
    /// 0 gives 500, and badges 3 gives 3; out-of-range positions give 0.
    /// </summary>
    long GetRewardForHonorLeaguePosition(LeagueRewardModal[] leagueRewards, int position)
    {
        long reward = 0;
        int index = position - 1;
        if (index >= 0 && index < leagueRewards.Length)
        {
            LeagueRewardModal model = leagueRewards[index];
            reward = model.reward.intel;
            if (model.reward.badges > 0)
            {
                reward = model.reward.badges;
            }
        }
        return reward;
    }

    void LoadLeaderBoardInfoItems()
    {
        // Each info row takes its own index, so both arrays must have no more entries than there
        // are leagues.
        for (int i = 0, lenI = this.leaderboardInfoItems.Length; i < lenI; i++)
        {
            LeaderBoardItem leaderInfo = this.leaderboardInfoItems[i];
            leaderInfo.setLeaderBoardInfoItem(i);
        }
        for (int i = 0, lenI = this.leaderboardInfoItems2.Length; i < lenI; i++)
        {
            LeaderBoardItem leaderInfo = this.leaderboardInfoItems2[i];
            leaderInfo.setLeaderBoardInfoItem(i);
        }
    }

    /// <summary>
    /// Loads the top players list.
    /// </summary>
    void LoadTopPlayersList()
    {
        // Skipped when no template is assigned, which also leaves topPlayersCount at 0, so the
        // global list never pages.
        if (this._topLeaderBoardItem == null)
            return;

        Dictionary<string, object> leaderboardJSON = GameManager.Instance.skApiHandler.globalLeaderBoardInfo;
        if (leaderboardJSON != null && leaderboardJSON.Count > 0)
        {
            // The "global" key is read without a check, so a non-empty dictionary without this
            // list cannot be shown.
            List<object> allPlayers = leaderboardJSON["global"] as List<object>;
            if (allPlayers.Count > 0)
            {
                // The count grows with each page that is appended; Update uses it as the gate for
                // the next page.
                this.topPlayersCount += allPlayers.Count;
                foreach (object player in allPlayers)
                {
                    Dictionary<string, object> leaderInfo = player as Dictionary<string, object>;
                    GameObject leaderItem = Instantiate(_topLeaderBoardItem, this._topLeaderBoardItem.transform.parent, false) as GameObject;
                    leaderItem.gameObject.SetActive(true);
                    leaderItem.GetComponent<LeaderBoardItem>().SetLeaderBoardItemInfo(leaderInfo);
                    //check for user match with current player to apply green lines sprite
                    if (leaderInfo["un"].ToString() == GameManager.Instance.skApiHandler.Username)
                    {
                        leaderItem.GetComponent<LeaderBoardItem>().SetSelectedSprite(this.userSelectionImage);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads the local top players list.
    /// </summary>
    void LoadLocalTopPlayersList()
    {
        if (this._localLeaderBoardItem == null)
            return;

        Dictionary<string, object> leaderboardJSON = GameManager.Instance.skApiHandler.globalLeaderBoardInfo;
        if (leaderboardJSON != null && leaderboardJSON.Count > 0)
        {
            // Local players come from the same global leaderboard dictionary under "local", so a
            // global page download refreshes this list too.
            List<object> allPlayers = leaderboardJSON["local"] as List<object>;
            if (allPlayers.Count > 0)
            {
                this.localTopPlayersCount += allPlayers.Count;
                foreach (object player in allPlayers)
                {
                    Dictionary<string, object> leaderInfo = player as Dictionary<string, object>;
                    GameObject leaderItem = Instantiate(_localLeaderBoardItem, this._localLeaderBoardItem.transform.parent, false) as GameObject;
                    leaderItem.gameObject.SetActive(true);
                    leaderItem.GetComponent<LeaderBoardItem>().SetLeaderBoardItemInfo(leaderInfo);
                    //check for user match with current player to apply green lines sprite
                    if (leaderInfo["un"] != null && leaderInfo["un"].ToString() == GameManager.Instance.skApiHandler.Username)
                    {
                        leaderItem.GetComponent<LeaderBoardItem>().SetSelectedSprite(this.userSelectionImage);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads my league players list.
    /// </summary>
    void LoadMyLeaguePlayersList()
    {
        if (this.myLeagueItem == null)
            return;

        Dictionary<string, object> leaderboardJSON = GameManager.Instance.skApiHandler.leagueLeaderBoardInfo;
        // Starts as true and is only set to false below, when page 1 comes back empty.
        this.isInLeague = true;
        if (leaderboardJSON != null && leaderboardJSON.Count > 0)
        {
            List<object> allPlayers = leaderboardJSON["users"] as List<object>;
            if (leaderboardJSON.ContainsKey("usersRank"))
            {
                string userRank = leaderboardJSON["usersRank"].ToString();
                bool isOutOfReach = true;
                // The rank is stored in the game session; Update later checks it to decide whether
                // to process league rewards.
                int rank = int.Parse(userRank);
                GameManager.Instance.gameSessionHandler.gameSession.currentLeagueRank = rank;
                if (rank <= 20)
                {
                    isOutOfReach = false;
                }

                // On page 1, a player ranked below 20 gets a row built from session data, added
                // before the downloaded rows, for example at rank 35 the player's own row comes
                // first with "35".
                if (isOutOfReach && this.currentLeaguePage== 1)
                {
                    Dictionary<string, object> leaderInfo = new Dictionary<string, object>();
                    leaderInfo["un"] = GameManager.Instance.skApiHandler.Username;
                    leaderInfo["pn"] = GameManager.Instance.gameSessionHandler.userInfo.profileName;
                    leaderInfo["rank"] = userRank;
                    leaderInfo["level"] = GameManager.Instance.gameSessionHandler.level;
                    leaderInfo["hp"] = GameManager.Instance.gameSessionHandler.honorPoints;
                    leaderInfo["whp"] = GameManager.Instance.gameSessionHandler.weeklyHonorPoints; // week pts
                    leaderInfo["attackWon"] = GameManager.Instance.gameSessionHandler.attacksWon;
                    leaderInfo["defenceWon"] = GameManager.Instance.gameSessionHandler.defenseWon;
                    GameObject leaderItem = Instantiate(this.myLeagueItem, this.myLeagueItem.transform.parent, false) as GameObject;
                    leaderItem.gameObject.SetActive(true);
                    leaderItem.GetComponent<LeaderBoardItem>().SetLeaderBoardItemInfo(leaderInfo);
                    //check for user match with current player to apply green lines sprite
                    if (leaderInfo["un"] != null && leaderInfo["un"].ToString() == GameManager.Instance.skApiHandler.Username)
                    {
                        leaderItem.GetComponent<LeaderBoardItem>().SetSelectedSprite(this.userSelectionImage);
                    }
                }
            }

            // Rows are appended; earlier pages are never cleared, so each page must be loaded only
            // once.
            if (allPlayers.Count > 0)
            {
                this.noLeaguePanel.SetActive(false);
                this.leaguePlayersCount += allPlayers.Count;
                foreach (object player in allPlayers)
                {
                    Dictionary<string, object> leaderInfo = player as Dictionary<string, object>;
                    GameObject leaderItem = Instantiate(this.myLeagueItem, this.myLeagueItem.transform.parent, false) as GameObject;
                    leaderItem.gameObject.SetActive(true);
                    leaderItem.GetComponent<LeaderBoardItem>().SetLeaderBoardItemInfo(leaderInfo);
                    //check for user match with current player to apply green lines sprite
                    if (leaderInfo["un"] != null && leaderInfo["un"].ToString() == GameManager.Instance.skApiHandler.Username)
                    {
                        leaderItem.GetComponent<LeaderBoardItem>().SetSelectedSprite(this.userSelectionImage);
                    }
                }
            }
            else if (this.currentLeaguePage == 1)
            {
                // An empty user list on the first page hides the league table and marks the
                // player as not in a league.
                this.myLeagueTable.gameObject.SetActive(false);
                this.noLeaguePanel.SetActive(true);
                this.isInLeague = false;
                //show NO LEAGUE PANEL
            }
        }
    }

    void Update()
    {
        // Runs once per whole second: at Time.time 3.4 the next run is set to 4.0.
        if (Time.time >= this.secondPulse)
        {
            this.secondPulse = Mathf.FloorToInt(Time.time) + 1;
            var leagueRankItemPos = 0.0f;
            if (isLeagueSelected)
            {
                leagueRankItemPos = myleagueContent.anchoredPosition.y;
                // Each scroll window asks for the next page only when the rows already held fill
                // the earlier pages; the requests are tried in this order from page 2 up.
                if (this.leaguePlayersCount >= 20 && (leagueRankItemPos > 1500 && leagueRankItemPos < 2700))
                {
                    RefreshLeagueList(2);
                }
                else if (this.leaguePlayersCount >= 40 && (leagueRankItemPos > 4500 && leagueRankItemPos < 6000))
                {
                    RefreshLeagueList(3);
                }
                else if (this.leaguePlayersCount >= 60 && (leagueRankItemPos > 8000 && leagueRankItemPos < 9500))
                {
                    RefreshLeagueList(4);
                }
                else if (this.leaguePlayersCount >= 80 && (leagueRankItemPos > 11100 && leagueRankItemPos < 14700))
                {
                    RefreshLeagueList(5);
                }
            }
            else
            {
                int currentCount = 0;
                // Uses the global list when its content has scrolled above 0 and the local list
                // otherwise; both lists page through RefreshGlobalList.
                leagueRankItemPos = topPlayersContent.anchoredPosition.y;
                currentCount = topPlayersCount;
                if (leagueRankItemPos <= 0)
                {
                    leagueRankItemPos = localsPlayersContent.anchoredPosition.y;
                    currentCount = localTopPlayersCount;
                }
                if (currentCount >= 20 && (leagueRankItemPos > 1500 && leagueRankItemPos < 2700))
                {
                    RefreshGlobalList(2);
                }
                else if (currentCount >= 40 && (leagueRankItemPos > 4500 && leagueRankItemPos < 6000))
                {
                    RefreshGlobalList(3);
                }
                else if (currentCount >= 60 && (leagueRankItemPos > 8000 && leagueRankItemPos < 9500))
                {
                    RefreshGlobalList(4);
                }
                else if (currentCount >= 80 && (leagueRankItemPos > 11100 && leagueRankItemPos < 12600))
                {
                    RefreshGlobalList(5);
                }
            }

            long serverTimeStamp = ServerTimer.Instance.ServerTimeStamp;
            long leagueEndTime = GameManager.Instance.gameSessionHandler.gameSession.currentLeagueEndTimeStamp;
            // The difference between the league end time and the server timestamp is shown as
            // seconds.
            int timeLeft = (int)(leagueEndTime - serverTimeStamp);
            if (timeLeft > 0)
            {
                int totalSeconds = timeLeft;
                // Splits the seconds into parts, for example 90061 gives 1 day, 1 hour, 1 minute
                // and 1 second.
                int days = totalSeconds / (60 * 60 * 24);
                totalSeconds -= (days * 60 * 60 * 24);
                int hours = totalSeconds / (60 * 60);
                totalSeconds -= (hours * 60 * 60);
                int mins = (totalSeconds / 60);
                totalSeconds -= (mins * 60);
                int secs = totalSeconds;
                string daysStr = days.ToString();
                if (days <= 9)
                {
                    daysStr = "0" + days.ToString();
                }
                daysStr = days.ToString();
                string hoursStr = hours.ToString();
                if (hours <= 9)
                {
                    hoursStr = "0" + hours.ToString();
                }
                string minsStr = mins.ToString();
                if (mins <= 9)
                {
                    minsStr = "0" + mins.ToString();
                }
                string secsStr = secs.ToString();
                if (secs <= 9)
                {
                    secsStr = "0" + secs.ToString();
                }
                // Under a day shows "HH:MM:SS", such as 3661 giving "01:01:01"; with days it shows
                // days, hours and minutes, so 90061 gives "1D:01H:01M".
                string timerText = hoursStr+":"+minsStr+":"+secsStr;
                if (days > 0)
                {
                    timerText = daysStr+"D:"+hoursStr+"H:"+minsStr+"M";
                }
                this.timerTxt.text = timerText;
            }
            else
            {
                // When the league has ended the timer clears and the league table hides; rewards
                // are only processed for a recorded rank above 0.
                this.timerTxt.text = string.Empty;
                this.myLeagueTable.gameObject.SetActive(false);
                if (currentSelectedTab == 1)
                {
                    this.noLeaguePanel.SetActive(true);
                }
                if(GameManager.Instance.gameSessionHandler.gameSession.currentLeagueRank > 0)
                {
                    GameManager.Instance.ProcessLeagueRewards();
                }
            }
        }// end if
    }

    private void RefreshLeagueList(int page)
    {
        // Pages only move forward, so scrolling back into an earlier window sends no second
        // request.
        if (page <= this.currentLeaguePage)
        {
            return;
        }
        Debug.Log("RefreshLeagueList :: page "+page);
        this.currentLeaguePage = page;
        // Passes OnLeagueLeaderBoardDownloadComplete as the callback, so the new page is appended
        // once the download finishes.
        GameManager.Instance.skApiHandler.GetLeagueLeaderBoardInfo(OnLeagueLeaderBoardDownloadComplete,this.currentLeaguePage);
    }

    /// <summary>
    /// The status flag is not checked; the rows are rebuilt from whatever leagueLeaderBoardInfo
    /// then holds.
    /// </summary>
    private void OnLeagueLeaderBoardDownloadComplete(bool status)
    {
        Debug.Log("OnLeagueLeaderBoardDownloadComplete:" + GameManager.Instance.skApiHandler.leagueLeaderBoardInfo);
        LoadMyLeaguePlayersList();
    }

    private void RefreshGlobalList(int page)
    {
        if (page <= this.currentGlobalPage)
        {
            return;
        }
        Debug.Log("RefreshGlobalList :: page "+page);
        this.currentGlobalPage = page;
        GameManager.Instance.skApiHandler.GetGlobalLeaderBoardInfo(OnGlobalLeaderBoardDownloadComplete, this.currentGlobalPage);
    }

    /// <summary>
    /// Reloads both the global and the local lists, because both read globalLeaderBoardInfo.
    /// </summary>
    private void OnGlobalLeaderBoardDownloadComplete(bool status)
    {
        Debug.Log("leaderboard:" + GameManager.Instance.skApiHandler.globalLeaderBoardInfo);
        LoadTopPlayersList();
        LoadLocalTopPlayersList();
    }
}
