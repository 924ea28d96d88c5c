/*
 * Shows a league reward alert with the player's rank, the intel and badge amounts, and the icon of
 * the league matching the current honor points; DismissPanel closes it through the UI manager.
 */
using UnityEngine;
using UnityEngine.UI;


public class LeagueRewardsAlert : MonoBehaviour {

    public Image honorImage;
    public Text rankText;
    public Text intelReward;
    public Text badgesReward;

    // Use this for initialization
    void Start () {
		
	}

    public void SetUi(int rank , int intReward , int badgeReward)
    {
        badgesReward.text = badgeReward.ToString();
        intelReward.text = intReward.ToString();
        // Shows the rank as, for example, "RANK 4".
        rankText.text ="RANK " + rank.ToString();

        //Setting honor league icon
        int honorPoints = GameManager.Instance.gameSessionHandler.honorPoints;
        HonoryLeaguesModal league = GameManager.Instance.skDataHolder.GetHonorLeagueForPoints(honorPoints);
        string ruleName = league.objectCode;
        Sprite honorLeagueImage = GetImageForHonorLeagueWithName(ruleName);
        honorImage.sprite = honorLeagueImage;
    }

    private Sprite GetImageForHonorLeagueWithName(string name)
    {
        Sprite targetSprite = null;
        // Icons are loaded by the league's objectCode from the same honorIcons folder the
        // leaderboard uses.
        string path = "Sprites/HudIcons/honorIcons/"+name;
        targetSprite = Resources.Load<Sprite>(path);
        return targetSprite;
    }

    public void DismissPanel()
    {
        GameManager.Instance.uiManager.BackClick();
    }

    void OnDestroy()
    {
        
    }
}
