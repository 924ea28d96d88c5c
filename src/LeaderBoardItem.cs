/*
 * Shows a single leaderboard row: SetLeaderBoardItemInfo fills rank, name, level, points and win
 * counts from a player dictionary and marks the row belonging to the logged-in player. The view
 * button starts the scene loading animation and, after 0.6 s, opens that player's profile.
 * setLeaderBoardInfoItem instead fills the row with a league's name, its point range and its icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LeaderBoardItem : MonoBehaviour {

    [SerializeField]
    private Image _border;

    [SerializeField]
    private Image _bg;

    [SerializeField]
    private Image mineImage;

    [SerializeField]
    private Image border;

    [SerializeField]
    private Image bg;

    [SerializeField]
    private Text rankText;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text levelNoText;

    [SerializeField]
    private Text honorPointsText;

    [SerializeField]
    private Text attacksWonText;

    [SerializeField]
    private Text defenceWonText;

    [SerializeField]
    private Button viewButton;

    [SerializeField]
    private Button profileButton;

    /// <summary>
    /// The player dictionary given to SetLeaderBoardItemInfo; LoaderPlayerSession reads its "pn"
    /// and "un" entries.
    /// </summary>
    private Dictionary<string, object> oppInfo;

    // flags for indicating the user
    private bool isMine = false;

    // Use this for initialization
    void Start () {
	}

    void Update()
    {
    }

    /// <summary>
    /// Shows mineImage only when the row belongs to the logged-in player and the image is assigned.
    /// </summary>
    private void UpdateUI()
    {
        // Highlight only ME
        if (this.isMine && this.mineImage != null)
        {
            this.mineImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The keys rank, pn, level, hp, attackWon, defenceWon and un must all be present, since the
    /// Dictionary indexer throws on a missing key.
    /// </summary>
    public void SetLeaderBoardItemInfo(Dictionary<string, object> info)
    {
        this.oppInfo = new Dictionary<string, object>();
        this.oppInfo = info;
        this.rankText.text = info["rank"].ToString();
        this.nameText.text = info["pn"].ToString().ToUpper();
        this.levelNoText.text = info["level"].ToString();
        this.honorPointsText.text = info["hp"].ToString();
        // Weekly points, when present and non-null, replace the total points in the points column.
        if (info.ContainsKey("whp") && info["whp"] != null)
        {
            this.honorPointsText.text = info["whp"].ToString();
        }
        this.attacksWonText.text = info["attackWon"].ToString();
        this.defenceWonText.text = info["defenceWon"].ToString();
        string name = (info["pn"].ToString());
        if(name != null && name.Length > 1)
        {
            nameText.text = (name).ToUpper();
        }
        string username = info["un"].ToString();
        if(username == GameManager.Instance.skApiHandler.Username)
        {
            this.isMine = true;
            UpdateUI();
        }
    }

    public void ViewButtonAction()
    {
        GameManager.Instance.GetLeaderBoard();
        GameManager.Instance.EnableSceneLoadAnim(true);
        GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().curSceneName = "BaseBuilder";
        GameManager.Instance.sceneLoadingPanel.GetComponent<SceneLoadingAnim>().OnSceneLoadDidStarted("Mission");
        // Invoke finds the method by its name string, so renaming LoaderPlayerSession breaks the
        // delayed profile load.
        Invoke("LoaderPlayerSession", 0.6f);
    }

    void LoaderPlayerSession()
    {
        if (oppInfo.ContainsKey("pn") && oppInfo["pn"].ToString().Length > 0)
        {
            GameManager.Instance.currentLeaderBoardGuestName = oppInfo["pn"].ToString().ToUpper();
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false);
        // Opens the profile for the row's username after storing its upper-case profile name as
        // the guest name.
        GameManager.Instance.ViewLeaderBoardProfile(oppInfo["un"].ToString());
    }

    public void ProfileButtonAction()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false); 
    }

    public void SetSelectedSprite(Image greenLines)
    {
        this.bg.sprite = greenLines.sprite;
    }

    public void setLeaderBoardInfoItem(int index)
    {
        var leagues = GameManager.Instance.skDataHolder.leaguesInfo;
        List<HonoryLeaguesModal> gridList = leagues;
        // Sorts the list held by skDataHolder in place by minPoints, so it stays ascending for any
        // other code that reads it.
        gridList.Sort((HonoryLeaguesModal c1, HonoryLeaguesModal c2 ) => c1.minPoints.CompareTo(c2.minPoints));
        HonoryLeaguesModal league = gridList[index];
        this.nameText.text = league.LeagueName;
        this.rankText.text = league.minPoints.ToString() + "-" + league.maxPoints.ToString();
        // In league info rows the league icon goes into the background image.
        this.bg.sprite = Resources.Load<Sprite>("Sprites/HudIcons/honorIcons/" + league.objectCode);
    }
}
