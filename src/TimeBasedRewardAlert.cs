/*
 * Shows the player's active time for the current day as a running hh:mm:ss clock, refreshed about
 * once a second from Update, and hosts the day tabs and close button of the timed-reward screen.
 * SelectTab highlights one tab and hands its 1-based day number to the TimeBasedRewardItem, which
 * rebuilds the reward slots for that day. Closing logs an analytics event, plays the tap sound and
 * returns to the previous screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimeBasedRewardAlert : MonoBehaviour {

    [SerializeField]
    Text timertext;

    [SerializeField]
    Text dayText;

    public RectTransform scrollRect;

    public Sprite selectedTab;

    public Sprite unselectedTab;

    public Button[] alltabs;

    public TimeBasedRewardItem rewardItem;

    /// <summary>
    /// Time.time at which the clock next refreshes; the first refresh comes after 0.3 s, then one
    /// on each whole second.
    /// </summary>
    private float secondPulse = 0.3f;

    // Use this for initialization
    void Start () {
		UpdateTimertext();

        int dayRewardIndex = GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay;
     
    }

    void UpdateTimertext()
    {
        int timeSpendinaDay = GameManager.Instance.gameSessionHandler.gameSession.currentDayActiveTime;


        // Whole days are removed first so hours stay within 0–23, and the label shows only hours,
        // minutes and seconds. Example: 90061 s gives 1 day, then 1 h, 1 min and 1 s, shown as
        // 01:01:01.
        int days = timeSpendinaDay / (60 * 60 * 24);
        timeSpendinaDay -= (days * (60 * 60 * 24));

        int hours = timeSpendinaDay / (60 * 60);
        timeSpendinaDay -= (hours * (60 * 60));

        int min = timeSpendinaDay / (60);
        timeSpendinaDay -= (min * (60));

        int sec = timeSpendinaDay;

        string daysStr = days.ToString();
        if(days <= 9)
        {
            daysStr = "0" + days.ToString();
        }

        daysStr = days.ToString();

        string hoursStr = hours.ToString();
        // Values 0–9 get a leading zero so each field is two digits.
        if(hours <= 9)
        {
            hoursStr = "0" + hours.ToString();
        }

        string minStr = min.ToString();
        if(min <= 9)
        {
            minStr = "0" + min.ToString();
        }

        string secStr = sec.ToString();
        if(sec <= 9)
        {
            secStr = "0" + sec.ToString();
        }

        string str = hoursStr + ":" + minStr + ":" + secStr;

        timertext.text = str;

        int dayRewardIndex = GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay;

        Debug.Log("RewardDay" + dayRewardIndex);
    }

    void Update()
    {
        if(Time.time >= secondPulse)
        {
            // Set the value for the next second pulse
            // Set target time
            secondPulse = Mathf.FloorToInt ( Time.time ) + 1;

            UpdateTimertext();
            // You can place any event you want here, because this part of the code gonna run every second
        }
    }

    void UpdateUI()
    {

    }

    public void DismissButtonAction()
    {
        string eventName = "DailyTime_screen_CLOSE";
        Dictionary<string, object> dict = new Dictionary<string, object>();

        dict.Add("playerLevel", "" + GameManager.Instance.gameSessionHandler.level);

        AnalyticsManager.FireAnalyticsEvent(eventName, dict);

        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false,1.0f);
        GameManager.Instance.uiManager.BackClick();
    }

    public void SelectTab(int index)
    {
        foreach (Button button in alltabs)
        {
            button.GetComponent<Image>().sprite = unselectedTab;
            button.GetComponentInChildren<Text>().color = Color.gray;
        }

        // Tabs are numbered from 1, so index must lie in 1..alltabs.Length. All tabs were just
        // reset to the gray, unselected look, so only this one ends up white and selected.
        alltabs[index - 1].GetComponent<Image>().sprite = selectedTab;
        alltabs[index - 1].GetComponentInChildren<Text>().color = Color.white;

        rewardItem.performUISetup(index);
    }
}
