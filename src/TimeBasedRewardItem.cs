/*
 * Shows the four timed reward slots for one day of the daily reward and lets the player collect
 * them as their active time for the current day passes each slot's threshold. performUISetup reads
 * the thresholds and the day's rewards from the first configured reward set. It sets duration
 * labels, icons and amounts, then sets bars and buttons from session progress. Start runs it for
 * day 1, so rewardTimes is ready before Update needs it. Progress and buttons are live only when
 * the shown day equals the session's lastRewardDay, and then Update calls updateProgressBars about
 * once a second. CollectButtonAction grants a slot, advances the session's collected count and
 * collects any other slot still labelled COLLECT.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class TimeBasedRewardItem : MonoBehaviour
{

    /// <summary>
    /// 1-based day whose rewards are shown; set by performUISetup.
    /// </summary>
    public int dayIndex = 0;

    [SerializeField]
    private Button collectButton1;

    [SerializeField]
    private Button collectButton2;

    [SerializeField]
    private Button collectButton3;

    [SerializeField]
    private Button collectButton4;

    [SerializeField]
    private Image collectImage1;

    [SerializeField]
    private Image collectImage2;

    [SerializeField]
    private Image collectImage3;

    [SerializeField]
    private Image collectImage4;

    [SerializeField]
    private Image r1Fill;

    [SerializeField]
    private Image r2Fill;

    [SerializeField]
    private Image r3Fill;

    [SerializeField]
    private Image r4Fill;

    [SerializeField]
    private Text collectText1;

    [SerializeField]
    private Text collectText2;

    [SerializeField]
    private Text collectText3;

    [SerializeField]
    private Text collectText4;

    private Dictionary<string, object> itemInfo;

    public Image lockImage;

    /// <summary>
    /// Seconds of active play needed for each of the four slots, parsed from the config's timeSlots
    /// by performUISetup; updateProgressBars reads them and needs that setup to have run.
    /// </summary>
    int[] rewardTimes;

    /// <summary>
    /// True only while the shown day equals the session's lastRewardDay; gates bar filling, collect
    /// buttons and the per-second refresh.
    /// </summary>
    private bool canUpdate = false;

    /// <summary>
    /// Time.time of the next progress refresh; starts at 0.8 s, then moves to each next whole
    /// second.
    /// </summary>
    private float secondPulse = 0.8f;



    // Use this for initialization
    void Start()
    {
        performUISetup(1);

    }

    /// <summary>
    /// Rebuilds every slot for a 1-based day: clears labels, fills and buttons, then applies the
    /// config and the session's progress for today.
    /// </summary>
    public void performUISetup(int index)
    {
        int currentRewardDayIndex = GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay;

        dayIndex = index;

        canUpdate = false;
        // Progress is only shown for the day the session is on; any other day displays its rewards
        // with empty bars and disabled buttons.
        if (currentRewardDayIndex == dayIndex)
        {
            canUpdate = true;
        }

        //Init Default State
        collectButton1.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
        collectButton2.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
        collectButton3.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
        collectButton4.transform.GetChild(0).GetComponent<Text>().text = string.Empty;


        collectText1.text = dayIndex.ToString();

        // Only the first reward set is read; its timeSlots must hold at least four comma-separated
        // integers, or the indexing or int.Parse below throws.
        List<TimebasedRewardSet> timeSlotData = GameManager.Instance.skDataHolder.timeBasedRewards;
        TimebasedRewardSet sets = timeSlotData[0];
        string rewardSlotsStr = sets.timeSlots;
        List<TimeBaseRewardModal> rewardInfoList = sets.rewardsInfo;

        string[] indViduvalsSlots = rewardSlotsStr.Split(',');
        rewardTimes = new int[4];
        rewardTimes[0] = int.Parse(indViduvalsSlots[0]);
        rewardTimes[1] = int.Parse(indViduvalsSlots[1]);
        rewardTimes[2] = int.Parse(indViduvalsSlots[2]);
        rewardTimes[3] = int.Parse(indViduvalsSlots[3]);

        //Init TimeText
        Text collectTimeText1 = collectButton1.transform.GetChild(0).GetComponent<Text>();
        // Each duration label drops whole days, then joins hour, minute and second parts.
        // Examples: 5400 s gives "1 HOUR 30 MIN", 90 s gives "1 MIN 30", 3600 s gives "1 HOUR "
        // with a trailing space, and 45 s gives " 45".
        string reward1Info = indViduvalsSlots[0];
        int time1 = int.Parse(reward1Info);
        int days1 = time1 / (60 * 60 * 24);
        time1 -= (days1 * (60 * 60 * 24));
        int hours1 = time1 / (60 * 60);
        time1 -= (hours1 * (60 * 60));
        int min1 = time1 / (60);
        time1 -= (min1 * (60));
        int sec1 = time1;
        string hoursStr1 = hours1.ToString();
        if (hours1 > 0)
        {
            hoursStr1 = hours1.ToString() + " HOUR";
        }
        string minStr1 = min1.ToString();
        if (min1 > 0)
        {
            minStr1 = min1.ToString() + " MIN";
        }
        string secStr1 = string.Empty;
        if (sec1 > 0)
        {
            secStr1 = " " + sec1.ToString();
        }
        // A zero minute count is blanked after the seconds check, so it never shows as "0".
        if (min1 == 0)
        {
            minStr1 = string.Empty;
        }
        string finalStr1 = hoursStr1 + " " + minStr1 + secStr1;

        // With no hours, the "0" hour text and its separating space are dropped.
        if (hours1 == 0)
        {
            finalStr1 = minStr1 + secStr1;
        }
        collectTimeText1.text = finalStr1;


        // Slots 2 to 4 repeat the same formatting on their own thresholds.
        Text collectTimeText2 = collectButton2.transform.GetChild(0).GetComponent<Text>();
        string reward2Info = indViduvalsSlots[1];
        int time2 = int.Parse(reward2Info);
        int days2 = time2 / (60 * 60 * 24);
        time2 -= (days2 * (60 * 60 * 24));
        int hours2 = time2 / (60 * 60);
        time2 -= (hours2 * (60 * 60));
        int min2 = time2 / (60);
        time2 -= (min2 * (60));
        int sec2 = time2;
        string hoursStr2 = hours2.ToString();
        if (hours2 > 0)
        {
            hoursStr2 = hours2.ToString() + " HOUR";
        }
        string minStr2 = min2.ToString();
        if (min2 > 0)
        {
            minStr2 = min2.ToString() + " MIN";
        }
        string secStr2 = string.Empty;
        if (sec2 > 0)
        {
            secStr2 = " " + sec2.ToString();
        }
        if (min2 == 0)
        {
            minStr2 = string.Empty;
        }
        string finalStr2 = hoursStr2 + " " + minStr2 + secStr2;

        if (hours2 == 0)
        {
            finalStr2 = minStr2 + secStr2;
        }
        collectTimeText2.text = finalStr2;



        Text collectTimeText3 = collectButton3.transform.GetChild(0).GetComponent<Text>();
        string reward3Info = indViduvalsSlots[2];
        int time3 = int.Parse(reward3Info);
        int days3 = time3 / (60 * 60 * 24);
        time3 -= (days3 * (60 * 60 * 24));
        int hours3 = time3 / (60 * 60);
        time3 -= (hours3 * (60 * 60));
        int min3 = time3 / (60);
        time3 -= (min3 * (60));
        int sec3 = time3;
        string hoursStr3 = hours3.ToString();
        if (hours3 > 0)
        {
            hoursStr3 = hours3.ToString() + " HOUR";
        }
        string minStr3 = min3.ToString();
        if (min3 > 0)
        {
            minStr3 = min3.ToString() + " MIN";
        }
        string secStr3 = string.Empty;
        if (sec3 > 0)
        {
            secStr3 = " " + sec3.ToString();
        }
        if (min3 == 0)
        {
            minStr3 = string.Empty;
        }
        string finalStr3 = hoursStr3 + " " + minStr3 + secStr3;

        if (hours3 == 0)
        {
            finalStr3 = minStr3 + secStr3; 
        }
        collectTimeText3.text = finalStr3;


        Text collectTimeText4 = collectButton4.transform.GetChild(0).GetComponent<Text>();
        string reward4Info = indViduvalsSlots[3];
        int time4 = int.Parse(reward4Info);
        int days4 = time4 / (60 * 60 * 24);
        time4 -= (days4 * (60 * 60 * 24));
        int hours4 = time4 / (60 * 60);
        time4 -= (hours4 * (60 * 60));
        int min4 = time4 / (60);
        time4 -= (min4 * (60));
        int sec4 = time4;
        string hoursStr4 = hours4.ToString();
        if (hours4 > 0)
        {
            hoursStr4 = hours4.ToString() + " HOUR";
        }
        string minStr4 = min4.ToString();
        if (min4 > 0)
        {
            minStr4 = min4.ToString() + " MIN";
        }
        string secStr4 = string.Empty;
        if (sec4 > 0)
        {
            secStr4 = " " + sec4.ToString();
        }
        if (min4 == 0)
        {
            minStr4 = string.Empty;
        }
        string finalStr4 = hoursStr4 + " " + minStr4 + secStr4;

        if (hours4 == 0)
        {
            finalStr4 = minStr4 + secStr4;
        }
        collectTimeText4.text = finalStr4;

        // Bars and buttons start empty and disabled; the blocks below turn them on only when
        // canUpdate holds.
        r1Fill.fillAmount = 0.0f;
        r2Fill.fillAmount = 0.0f;
        r3Fill.fillAmount = 0.0f;
        r4Fill.fillAmount = 0.0f;

        currentRewardDayIndex--;

        if (currentRewardDayIndex < 0)
        {
            currentRewardDayIndex = 0;
        }

        collectButton1.interactable = false;
        collectButton2.interactable = false;
        collectButton3.interactable = false;
        collectButton4.interactable = false;

        // dayIndex is 1-based here, so it must lie between 1 and the number of configured days.
        TimeBaseRewardModal rewardInfo = rewardInfoList[dayIndex - 1];

        TimeRewardSlotModal reward1 = rewardInfo.reward1;
        TimeRewardSlotModal reward2 = rewardInfo.reward2;
        TimeRewardSlotModal reward3 = rewardInfo.reward3;
        TimeRewardSlotModal reward4 = rewardInfo.reward4;

        TimeBaseRewardModal.TimelyRewardType reward1Type = reward1.rewardType;
        TimeBaseRewardModal.TimelyRewardType reward2Type = reward2.rewardType;
        TimeBaseRewardModal.TimelyRewardType reward3Type = reward3.rewardType;
        TimeBaseRewardModal.TimelyRewardType reward4Type = reward4.rewardType;

        int reward1Value = reward1.rewardValue;
        int reward2Value = reward2.rewardValue;
        int reward3Value = reward3.rewardValue;
        int reward4Value = reward4.rewardValue;

        collectText1.text = reward1Value.ToString();
        collectText2.text = reward2Value.ToString();
        collectText3.text = reward3Value.ToString();
        collectText4.text = reward4Value.ToString();

        // Reward types without an icon case give a null sprite.
        collectImage1.sprite = getImgeforType(reward1Type);
        collectImage2.sprite = getImgeforType(reward2Type);
        collectImage3.sprite = getImgeforType(reward3Type);
        collectImage4.sprite = getImgeforType(reward4Type);

        // Seconds played today, and how many slots, counted in order, have been collected today.
        int secondsSpend = GameManager.Instance.gameSessionHandler.gameSession.currentDayActiveTime;
        int collectedIndex = (int)GameManager.Instance.gameSessionHandler.gameSession.currentDayCollectedIndex;

        // Every reached threshold is first offered as COLLECT; the pass further down relabels the
        // slots already taken.
        if (secondsSpend >= rewardTimes[0] && canUpdate)
        {
            collectButton1.interactable = true;
            collectButton1.transform.GetChild(0).GetComponent<Text>().text = "COLLECT";
        }

        if (secondsSpend >= rewardTimes[1] && canUpdate)
        {
            collectButton2.interactable = true;
            collectButton2.transform.GetChild(0).GetComponent<Text>().text = "COLLECT";
        }

        if (secondsSpend >= rewardTimes[2] && canUpdate)
        {
            collectButton3.interactable = true;
            collectButton3.transform.GetChild(0).GetComponent<Text>().text = "COLLECT";
        }

        if (secondsSpend >= rewardTimes[3] && canUpdate)
        {
            collectButton4.interactable = true;
            collectButton4.transform.GetChild(0).GetComponent<Text>().text = "COLLECT";
        }

        if (canUpdate)
        {
            // Bar 1 fills over 0..t1, and each later bar fills over the gap since the previous
            // threshold. Example: thresholds 600, 1800, 3600 and 7200 with 1200 s played give 2.0,
            // 0.5, about -0.33 and about -0.67; fillAmount clamps to 0–1, so bar 1 is full and bar
            // 2 half.
            float percentage1 = (float)secondsSpend / (float)rewardTimes[0];
            float percentage2 = (float)secondsSpend / (float)rewardTimes[1];
            float percentage3 = (float)secondsSpend / (float)rewardTimes[2];
            float percentage4 = (float)secondsSpend / (float)rewardTimes[3];

            percentage1 = (float)secondsSpend / (float)rewardTimes[0];
            float startR2 = (float)secondsSpend - (float)rewardTimes[0];
            // This is float division, so equal neighbouring thresholds give infinity or NaN
            // instead of throwing.
            float lenR2 = (float)rewardTimes[1] - (float)rewardTimes[0];
            float percetageR2 = startR2 / lenR2;
            percentage2 = percetageR2;

            float startR3 = (float)secondsSpend - (float)rewardTimes[1];
            float lenR3 = (float)rewardTimes[2] - (float)rewardTimes[1];
            float percetageR3 = startR3 / lenR3;
            percentage3 = percetageR3;

            float startR4 = (float)secondsSpend - (float)rewardTimes[2];
            float lenR4 = (float)rewardTimes[3] - (float)rewardTimes[2];
            float percetageR4 = startR4 / lenR4;
            percentage4 = percetageR4;
            //Reward 1
            r1Fill.fillAmount = percentage1;

            //Reward 2
            if (percentage1 >= 1)
            {
                // A bar is only written once the previous one is complete, so later bars stay at
                // their reset value of 0 until then.
                r2Fill.fillAmount = percentage2;
            }

            //Reward 3
            if (percentage2 >= 1)
            {
                r3Fill.fillAmount = percentage3;
            }

            //Reward 4
            if (percentage3 >= 1)
            {
                r4Fill.fillAmount = percentage4;
            }

            Text btnText1 = collectButton1.transform.GetChild(0).GetComponent<Text>();
            Text btnText2 = collectButton2.transform.GetChild(0).GetComponent<Text>();
            Text btnText3 = collectButton3.transform.GetChild(0).GetComponent<Text>();
            Text btnText4 = collectButton4.transform.GetChild(0).GetComponent<Text>();

            // Update Text and interaction

            if (secondsSpend >= rewardTimes[0])
            {
                // collectedIndex counts slots taken in order, so slot k reads COLLECTED once
                // collectedIndex is at least k; a value of 2 marks slots 1 and 2.
                if (collectedIndex > 0)
                {
                    collectButton1.interactable = false;
                    btnText1.text = "COLLECTED";
                }
            }

            if (secondsSpend >= rewardTimes[1])
            {
                if (collectedIndex > 1)
                {
                    collectButton2.interactable = false;
                    btnText2.text = "COLLECTED";
                }
            }

            if (secondsSpend >= rewardTimes[2])
            {
                if (collectedIndex > 2)
                {
                    collectButton3.interactable = false;
                    btnText3.text = "COLLECTED";
                }
            }

            if (secondsSpend >= rewardTimes[3])
            {
                if (collectedIndex > 3)
                {
                    collectButton4.interactable = false;
                    btnText4.text = "COLLECTED";
                }
            }
        }
    }

    /// <summary>
    /// Loads the icon for a reward type from Resources by a fixed path. None and any type with no
    /// case return null, as does a path Resources cannot find.
    /// </summary>
    Sprite getImgeforType(TimeBaseRewardModal.TimelyRewardType type)
    {
        Sprite returnSprite = null;
        switch (type)
        {
            case TimeBaseRewardModal.TimelyRewardType.None:
                //Do Nothing
                break;
            case TimeBaseRewardModal.TimelyRewardType.Intel:
                returnSprite = Resources.Load<Sprite>("Sprites/UIIcons/Intel");
                break;
            case TimeBaseRewardModal.TimelyRewardType.Badges:
                returnSprite = Resources.Load<Sprite>("Sprites/UIIcons/Badge");
                break;
            case TimeBaseRewardModal.TimelyRewardType.AR:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/bp_ar");
                break;
            case TimeBaseRewardModal.TimelyRewardType.Knife:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/bp_knife");
                break;
            case TimeBaseRewardModal.TimelyRewardType.Pistol:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/bp_pistol");
                break;
            case TimeBaseRewardModal.TimelyRewardType.ShoeKnife:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/bp_shoeKnife");
                break;
            case TimeBaseRewardModal.TimelyRewardType.UmbrellaGun:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/bp_umbrellaGun");
                break;
            case TimeBaseRewardModal.TimelyRewardType.AutomaticGun:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/bp_rifle");
                break;
            case TimeBaseRewardModal.TimelyRewardType.SleepingDart:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/bp_dart");
                break;
            case TimeBaseRewardModal.TimelyRewardType.Grenade:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/br_granide");
                break;
            case TimeBaseRewardModal.TimelyRewardType.Armor:
                returnSprite = Resources.Load<Sprite>("Sprites/blueprints/bp_armor");
                break;
        }

        return returnSprite;
    }

    void Update()
    {
        // While the shown day is live, the bars refresh about once a second, but not while
        // lockImage is active in the hierarchy.
        if(canUpdate)
        {
            if (Time.time >= secondPulse && !lockImage.gameObject.activeInHierarchy)
            {
                // Set the value for the next second pulse
                // Set target time
                secondPulse = Mathf.FloorToInt(Time.time) + 1;

                updateProgressBars();
                // You can place any event you want here, because this part of the code gonna run every second
            }

        }

        // Any other day is forced to empty bars and disabled buttons on every frame.
        if(!canUpdate)
        {
            r1Fill.fillAmount = 0.0f;
            r2Fill.fillAmount = 0.0f;
            r3Fill.fillAmount = 0.0f;
            r4Fill.fillAmount = 0.0f;

            collectButton1.interactable = false;
            collectButton2.interactable = false;
            collectButton3.interactable = false;
            collectButton4.interactable = false;
        }
    }

    void UpdateUI()
    {
    }

    /// <summary>
    /// index is the 0-based slot, 0–3. Grants that slot's reward, records progress, then collects
    /// every other slot still labelled COLLECT.
    /// </summary>
    public void CollectButtonAction(int index)
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);
        long intel = 0;
        int badges = 0;

        GameManager.Instance.questManager.UpdateInGameQuest(GenericQuestType.CollectDailyRewards);

        int currentCollectIndex = index + 1;

        // The collected count only grows. Taking slot index 1 while the count is 1 raises it to 2,
        // which lets updateProgressBars offer slot 3 next.
        if (currentCollectIndex > GameManager.Instance.gameSessionHandler.gameSession.currentDayCollectedIndex)
        {
            GameManager.Instance.gameSessionHandler.gameSession.currentDayCollectedIndex = (index + 1);
        }

        List<TimebasedRewardSet> timeSlotData = GameManager.Instance.skDataHolder.timeBasedRewards;
        TimebasedRewardSet sets = timeSlotData[0];
        string rewardSlotsStr = sets.timeSlots;
        List<TimeBaseRewardModal> rewardInfoList = sets.rewardsInfo;

        // The reward comes from the session's current day, not from dayIndex; the day is 1-based
        // and clamped, so 0 reads the first entry. The buttons are only enabled when the two days
        // match.
        int currentRewardDayIndex = GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay;
        currentRewardDayIndex--;

        if (currentRewardDayIndex < 0)
        {
            currentRewardDayIndex = 0;
        }

        TimeBaseRewardModal rewardInfo = rewardInfoList[currentRewardDayIndex];


        TimeRewardSlotModal reward1 = rewardInfo.reward1;
        TimeRewardSlotModal reward2 = rewardInfo.reward2;
        TimeRewardSlotModal reward3 = rewardInfo.reward3;
        TimeRewardSlotModal reward4 = rewardInfo.reward4;

        TimeBaseRewardModal.TimelyRewardType reward1Type = reward1.rewardType;
        TimeBaseRewardModal.TimelyRewardType reward2Type = reward2.rewardType;
        TimeBaseRewardModal.TimelyRewardType reward3Type = reward3.rewardType;
        TimeBaseRewardModal.TimelyRewardType reward4Type = reward4.rewardType;

        int reward1Value = reward1.rewardValue;
        int reward2Value = reward2.rewardValue;
        int reward3Value = reward3.rewardValue;
        int reward4Value = reward4.rewardValue;

        int rewardValue = 0;
        TimeBaseRewardModal.TimelyRewardType rewardType = TimeBaseRewardModal.TimelyRewardType.None;

        // An index outside 0–3 leaves value 0 and type None, which ends in the blueprint branch as
        // BluePrintType.None.
        if (index == 0)
        {
            rewardValue = reward1Value;
            rewardType = reward1Type;
            collectButton1.interactable = false;
            collectButton1.transform.GetChild(0).GetComponent<Text>().text = "COLLECTED";
        }
        else if (index == 1)
        {
            rewardValue = reward2Value;
            rewardType = reward2Type;
            collectButton2.interactable = false;
            collectButton2.transform.GetChild(0).GetComponent<Text>().text = "COLLECTED";
        }
        else if (index == 2)
        {
            rewardValue = reward3Value;
            rewardType = reward3Type;
            collectButton3.interactable = false;
            collectButton3.transform.GetChild(0).GetComponent<Text>().text = "COLLECTED";
        }
        else if (index == 3)
        {
            rewardValue = reward4Value;
            rewardType = reward4Type;
            collectButton4.interactable = false;
            collectButton4.transform.GetChild(0).GetComponent<Text>().text = "COLLECTED";
        }

        // The button's position is where the reward animation starts.
        Vector3 worldPos = Vector3.zero;

        if (index == 0)
        {
            worldPos = collectButton1.transform.position;
        }
        else if (index == 1)
        {
            worldPos = collectButton2.transform.position;
        }
        else if (index == 2)
        {
            worldPos = collectButton3.transform.position;
        }
        else if (index == 3)
        {
            worldPos = collectButton4.transform.position;
        }

        if ((rewardType == TimeBaseRewardModal.TimelyRewardType.Intel))
        {
            intel = rewardValue;
            MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Intel", intel, badges, worldPos);
        }
        else if ((rewardType == TimeBaseRewardModal.TimelyRewardType.Badges))
        {
            badges = rewardValue;
            MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Badge", intel, badges, worldPos);
        }
        else
        {
            // The blueprint is matched by the enum's name. Types with no match here map to
            // BluePrintType.None.
            BluePrintModel.BluePrintType modal = GetBluePrintModalForStr(rewardType.ToString());
            // Blueprint rewards go straight into the armory count, while intel and badge amounts
            // are handed to the canvas animation above.
            GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(modal, rewardValue);
        }

        Text btnText1 = collectButton1.transform.GetChild(0).GetComponent<Text>();
        Text btnText2 = collectButton2.transform.GetChild(0).GetComponent<Text>();
        Text btnText3 = collectButton3.transform.GetChild(0).GetComponent<Text>();
        Text btnText4 = collectButton4.transform.GetChild(0).GetComponent<Text>();

        //Auto Collect
        if (btnText1.text == "COLLECT")
        {
            // Each nested call marks its own slot COLLECTED before it checks labels, so the chain
            // stops once no button reads COLLECT. Every nested call also plays the sound, updates
            // the quest and fires its own analytics event.
            CollectButtonAction(0);
        }

        if (btnText2.text == "COLLECT")
        {
            CollectButtonAction(1);
        }

        if (btnText3.text == "COLLECT")
        {
            CollectButtonAction(2);
        }

        if (btnText4.text == "COLLECT")
        {
            CollectButtonAction(3);
        }

        // This slot's analytics event is sent after any nested collections have sent theirs.
        string eventName = "DailyTime_reward";
        Dictionary<string, object> dict = new Dictionary<string, object>();

        dict.Add("playerLevel", "" + GameManager.Instance.gameSessionHandler.level);
        dict.Add("rewardSlot", "" + index);
        dict.Add("rewardType", "" + rewardType);
        dict.Add("intelReward", "" + intel);
        dict.Add("badgesReward", "" + badges);

        AnalyticsManager.FireAnalyticsEvent(eventName, dict);

    }

    /// <summary>
    /// Maps a reward type name to a blueprint type by exact, case-sensitive match; any other name,
    /// Intel and Badges included, gives None.
    /// </summary>
    BluePrintModel.BluePrintType GetBluePrintModalForStr(string str)
    {
        BluePrintModel.BluePrintType type = BluePrintModel.BluePrintType.None;

        if (str == "AR")
        {
            type = BluePrintModel.BluePrintType.AR;
        }
        else if (str == "Knife")
        {
            type = BluePrintModel.BluePrintType.knife;
        }
        else if (str == "Pistol")
        {
            type = BluePrintModel.BluePrintType.pistol;
        }
        else if (str == "ShoeKnife")
        {
            type = BluePrintModel.BluePrintType.shoeKnife;
        }
        else if (str == "UmbrellaGun")
        {
            type = BluePrintModel.BluePrintType.umbrellaGun;
        }
        else if (str == "AutomaticGun")
        {
            type = BluePrintModel.BluePrintType.automaticGun;
        }
        else if (str == "SleepingDart")
        {
            type = BluePrintModel.BluePrintType.sleepDart;
        }
        else if (str == "CufflinkMine")
        {
            type = BluePrintModel.BluePrintType.cufflinkMine;
        }
        else if (str == "Grenade")
        {
            type = BluePrintModel.BluePrintType.grenade;
        }
        else if (str == "Armor")
        {
            type = BluePrintModel.BluePrintType.armor;
        }
        else
        {
            type = BluePrintModel.BluePrintType.None;
        }


        return type;
    }

    /// <summary>
    /// Per-second refresh: recomputes the bars the same way performUISetup does, then offers only
    /// the next uncollected slot.
    /// </summary>
    public void updateProgressBars()
    {
        int currentRewardDayIndex = GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay;

        int secondsSpend = GameManager.Instance.gameSessionHandler.gameSession.currentDayActiveTime;
        Debug.Log("dayIndex:" + dayIndex);
        float percentage1 = (float)secondsSpend / (float)rewardTimes[0];
        float percentage2 = (float)secondsSpend / (float)rewardTimes[1];
        float percentage3 = (float)secondsSpend / (float)rewardTimes[2];
        float percentage4 = (float)secondsSpend / (float)rewardTimes[3];
        //Reward 1

        percentage1 = (float)secondsSpend / (float)rewardTimes[0];
        float startR2 = (float)secondsSpend - (float)rewardTimes[0];
        float lenR2 = (float)rewardTimes[1] - (float)rewardTimes[0];
        float percetageR2 = startR2 / lenR2;
        percentage2 = percetageR2;

        float startR3 = (float)secondsSpend - (float)rewardTimes[1];
        float lenR3 = (float)rewardTimes[2] - (float)rewardTimes[1];
        float percetageR3 = startR3 / lenR3;
        percentage3 = percetageR3;

        float startR4 = (float)secondsSpend - (float)rewardTimes[2];
        float lenR4 = (float)rewardTimes[3] - (float)rewardTimes[2];
        float percetageR4 = startR4 / lenR4;
        percentage4 = percetageR4;
        r1Fill.fillAmount = percentage1;

        //Reward 2
        if (percentage1 >= 1)
        {
            r2Fill.fillAmount = percentage2;
        }

        //Reward 3
        if (percentage2 >= 1)
        {
            r3Fill.fillAmount = percentage3;
        }

        //Reward 4
        if (percentage3 >= 1)
        {
            r4Fill.fillAmount = percentage4;
        }

        Text btnText1 = collectButton1.transform.GetChild(0).GetComponent<Text>();
        Text btnText2 = collectButton2.transform.GetChild(0).GetComponent<Text>();
        Text btnText3 = collectButton3.transform.GetChild(0).GetComponent<Text>();
        Text btnText4 = collectButton4.transform.GetChild(0).GetComponent<Text>();

        int collectedIndex = (int)GameManager.Instance.gameSessionHandler.gameSession.currentDayCollectedIndex;
        // Update Text and interaction

        if (secondsSpend >= rewardTimes[0] && collectedIndex == 0 && canUpdate)
        {
            // Slot k is offered only when its threshold is reached and exactly k-1 slots are
            // collected, so slots unlock one at a time and in order. This method never disables a
            // button or labels it COLLECTED.
            collectButton1.interactable = true;
            btnText1.text = "COLLECT";
        }

        if (secondsSpend >= rewardTimes[1] && collectedIndex == 1 && canUpdate)
        {
            collectButton2.interactable = true;
            btnText2.text = "COLLECT";
        }

        if (secondsSpend >= rewardTimes[2] && collectedIndex == 2 && canUpdate)
        {
            collectButton3.interactable = true;
            btnText3.text = "COLLECT";
        }

        if (secondsSpend >= rewardTimes[3] && collectedIndex == 3 && canUpdate)
        {
            collectButton4.interactable = true;
            btnText4.text = "COLLECT";
        }
    }
}
