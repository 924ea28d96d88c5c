/*
 * Builds the daily reward panel and plays the collection of the current day's reward. SetUI, run
 * from Start, clones a template row for each reward entry of the session's daily reward model. It
 * marks entries before the next day as collected and the matching one as current, and keeps that
 * entry in rewardInfo. CollectButtonClick advances the session's reward day and timestamp, credits
 * the reward, then starts a coroutine that flies icons to the HUD, runs a counter, closes the
 * panel and shows the watch-video alert. Every method after SetUI reads the rewardInfo it chose.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class DailyRewardHandler : MonoBehaviour
{
    [SerializeField] Text dayText, rewardTypeText, rewardText;
    [SerializeField] Image rewardIcon;
    [SerializeField] GameObject collectButton;
    [SerializeField] GameObject dailyRewardItem;

    /// <summary>
    /// Entry for the day after lastRewardDay, picked in SetUI, so SetUI must run before
    /// CollectButtonClick; if no entry's day matches, SetUI never assigns it.
    /// </summary>
    DailyRewardsModal.DailyRewardInfo rewardInfo;
    [SerializeField] Sprite intelIcon;
    [SerializeField] Sprite bedgeIcon;
    [SerializeField] Sprite energyIcon;
    /// <summary>
    /// Blocks repeated taps so the reward is credited once; it is never reset on this instance.
    /// </summary>
    bool buttonTapped = false;
    // Start is called before the first frame update
    void Start()
    {
        SetUI();
    }

    public void SetUI()
    {
        // day is the next day to claim: with lastRewardDay 2, day becomes 3, entries for days 1
        // and 2 show as collected and the day 3 entry becomes current.
        DailyRewardsModal model = GameManager.Instance.skDataHolder.GetDailyRewardByObjectCode(GameManager.Instance.gameSessionHandler.gameSession.dailyReward.objectCode);
        int day = GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay;
        day++;
        for (int i = 0; i < model.rewardInfo.Count; i++)
        {
            // Clones go under the template's parent with local layout kept; the template is hidden
            // after the loop so only the clones show.
            var item = Instantiate(dailyRewardItem, dailyRewardItem.transform.parent, false).GetComponent<DailyRewardItem>();
            bool isThisReward = false;
            bool isRewardCollected = false;
            if(day > model.rewardInfo[i].day)
            {
                isRewardCollected = true;
            }
            if(day == model.rewardInfo[i].day)
            {
                isThisReward = true;
                rewardInfo = model.rewardInfo[i];
            }
            item.Init(model.rewardInfo[i], isThisReward, isRewardCollected);
        }
        dailyRewardItem.SetActive(false);

        // Only for object code "o176" are the large icon, type, amount and day texts filled from
        // the current entry; for other codes these fields are left as they are.
        if (GameManager.Instance.gameSessionHandler.gameSession.dailyReward.objectCode == "o176")
        {
            // The first positive field in the order intel, bedge, energy decides the reward type,
            // the same order used by CollectButtonClick and DailyRewardItem.
            if (rewardInfo.intel > 0)
            {
                rewardIcon.sprite = intelIcon;
                rewardTypeText.text = LocalizationManager.Instance.GetText("intel").ToUpper();
                rewardText.text = rewardInfo.intel.ToString();
            }
            else if (rewardInfo.bedge > 0)
            {
                rewardIcon.sprite = bedgeIcon;
                // A count of 1 uses the "badge" key, 2 or more use "badges".
                if (rewardInfo.bedge > 1)
                    rewardTypeText.text = LocalizationManager.Instance.GetText("badges").ToUpper();
                else
                    rewardTypeText.text = LocalizationManager.Instance.GetText("badge").ToUpper();
                rewardText.text = rewardInfo.bedge.ToString();
            }
            else if (rewardInfo.energy > 0)
            {
                rewardIcon.sprite = energyIcon;
                rewardTypeText.text = LocalizationManager.Instance.GetText("energy").ToUpper();
                rewardText.text = rewardInfo.energy.ToString();
            }
            // No separator is added, so day 3 gives the uppercased "day" text followed directly by
            // 3.
            dayText.text = LocalizationManager.Instance.GetText("day").ToUpper() + rewardInfo.day.ToString();
        }
        
    }

    public void CollectButtonClick()
    {
        if (buttonTapped)
            return;
        buttonTapped = true;
        // The timestamp and counter are updated before crediting, so the next SetUI computes the
        // following day from this increased value.
        GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardTimeStamp = ServerTimer.Instance.ServerTimeStamp;
        GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay++;

        
        // Only one type is credited and animated; if intel, bedge and energy are all zero nothing
        // is credited, no animation runs and the panel stays open, since BackClick is only reached
        // from the coroutine.
        if (rewardInfo.intel > 0)
        {
            // The strings must equal StoreType enum names, because StartIntelAnimation compares
            // against StoreType ToString().
            StartCoroutine(StartIntelAnimation("Intel"));
            GameManager.Instance.gameSessionHandler.UpdateScore(0, rewardInfo.intel, 0);
        }
        else if (rewardInfo.bedge > 0)
        {
            StartCoroutine(StartIntelAnimation("Badge"));
            GameManager.Instance.gameSessionHandler.UpdateScore(0, 0, rewardInfo.bedge);
        }
        else if (rewardInfo.energy > 0)
        {
            StartCoroutine(StartIntelAnimation("Energy"));
            GameManager.Instance.gameSessionHandler.AddPurchasedEnergy(rewardInfo.energy);
        }
    }

    IEnumerator StartIntelAnimation(string name)
    {
        Sprite animSprite = new Sprite();
        long currentAmount = 0;
        // StartCoroutine runs this method up to its first yield before the caller reaches
        // UpdateScore, so currentAmount holds the amount before the reward; the HUD's main text is
        // hidden and its child text shows that amount until the counter finishes.
        if (name == StoreModel.StoreType.Intel.ToString())
        {
            animSprite = Resources.Load<Sprite>("Sprites/UIIcons/Intel");
            currentAmount = GameManager.Instance.gameSessionHandler.intel;
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.enabled = false;
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.transform.GetChild(0).GetComponent<Text>().text = currentAmount.ToString();
        }
        else if (name == StoreModel.StoreType.Badge.ToString())
        {
            animSprite = Resources.Load<Sprite>("Sprites/UIIcons/Badge");
            currentAmount = GameManager.Instance.gameSessionHandler.badges;
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.enabled = false;
            MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.transform.GetChild(0).GetComponent<Text>().text = currentAmount.ToString();
        }
        else if (name == StoreModel.StoreType.Energy.ToString())
        {
            animSprite = Resources.Load<Sprite>("Sprites/UIIcons/Energy");
        }

        // A source effect is placed on the main canvas and drawn on top; the flying copies are
        // parented to it, so destroying it at the end also removes any copies still left.
        GameObject intel = Instantiate(Resources.Load("Prefabs/Effects/Intel_Collection")) as GameObject;
        intel.transform.Find("Frame/Icon").GetComponent<Image>().sprite = animSprite;
        intel.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
        intel.transform.SetAsLastSibling();
        if (GameManager.Instance.gameSessionHandler.gameSession.dailyReward.objectCode == "o176")
        {
            intel.transform.position = rewardIcon.transform.position;
        }
        else if(GameManager.Instance.gameSessionHandler.gameSession.dailyReward.objectCode == "o148")
        {
            // Uses the list child at the incremented lastRewardDay index; after claiming day 3
            // that is child 3, which is day 3's row when the hidden template is child 0 and
            // entries are ordered by day. The position is then offset by 2 world units up and
            // right.
            intel.transform.position = dailyRewardItem.transform.parent.transform.GetChild(GameManager.Instance.gameSessionHandler.gameSession.dailyReward.lastRewardDay).position;
            intel.transform.position += new Vector3(2, 2, 0);
        }
        
        yield return new WaitForSeconds(0.5f);
        Animator animator = null;
        Vector3 pos = Vector3.zero;
        GameObject animGlow = null;
        if (name == StoreModel.StoreType.Intel.ToString())
        {
            pos = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelIcon.transform.position;
            animator = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelAnim.GetComponent<Animator>();
            animGlow = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelGlow;
        }
        else if (name == StoreModel.StoreType.Badge.ToString())
        {
            pos = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().badgeIcon.transform.position;
            animator = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().badgeAnim.GetComponent<Animator>();
            animGlow = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().badgeGlow;
        }
        else if (name == StoreModel.StoreType.Energy.ToString())
        {
            pos = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().energyIcon.transform.position;
            animator = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().energyAnim.GetComponent<Animator>();
            animGlow = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().energyGlow;
        }
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_collect_intel");
        var collectionStarted = false;
        // Spawns eight copies, one every 0.2 seconds, each tweened over 0.4 seconds to a random
        // point within 10 units left or right of and up to 10 below the HUD icon.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                GameObject intelObj = Instantiate(Resources.Load("Prefabs/Effects/Intel_Collection")) as GameObject;
                intelObj.transform.Find("Frame/Icon").GetComponent<Image>().sprite = animSprite;
                intelObj.transform.SetParent(intel.transform, false);
                intelObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                yield return new WaitForSeconds(0.2f);
                Vector3 targetPos = Vector3.zero;
                targetPos = pos + new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 0f), 0);
                var tween = Go.to(intelObj.transform,
                                    0.4f,
                                    new GoTweenConfig().position(targetPos));
                // collectionStarted, shared by all handlers, makes only the first arriving copy
                // start the counter; every arrival turns on the animator and glow and destroys its
                // own copy.
                tween.setOnCompleteHandler((e) => {
                    if (!collectionStarted)
                    {
                        collectionStarted = true;
                        if (name == StoreModel.StoreType.Intel.ToString())
                        {
                            StartCoroutine(UpdateIntelValue(currentAmount));
                        }
                        else if (name == StoreModel.StoreType.Badge.ToString())
                        {
                            StartCoroutine(UpdateBadgeValue(currentAmount));
                        }
                    }
                        

                    if (animator != null && !animator.enabled)
                    {
                        animator.enabled = true;

                    }
                    if (animGlow != null)
                        animGlow.SetActive(true);
                    Destroy(intelObj);
                });
            }
        }
        // The 0.5 second wait after the last spawn outlasts the 0.4 second tween, so the glow and
        // animator are switched off only after the last copy arrives.
        yield return new WaitForSeconds(0.5f);

        if (animGlow != null)
            animGlow.SetActive(false);
        if (animator != null)
            animator.enabled = false;
        Destroy(intel);

        // The panel is closed and the video alert shown only after the whole effect has played.
        GameManager.Instance.uiManager.BackClick();

        GameManager.Instance.ShowWatchVideoAlert();
    }

    IEnumerator UpdateIntelValue(long currentValue)
    {
        long purchasedVal = rewardInfo.intel;

        // The added amount is capped at the room left in storage: with storage 100, current 90 and
        // reward 25, the counter runs from 90 to 100.
        if (purchasedVal > (GameManager.Instance.gameSessionHandler.totalIntelStorage - currentValue))
            purchasedVal = GameManager.Instance.gameSessionHandler.totalIntelStorage - currentValue;

        float timer = 0;
        var intelText = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.transform.GetChild(0).GetComponent<Text>();
        // Counts up over about 1.6 seconds, showing current plus the truncated fraction timer /
        // 1.6 of the amount on each frame; with 10 to add and timer 0.8, it shows current + 5.
        while (timer <= 1.6f)
        {
            timer += Time.deltaTime;
            int val = (int)((timer / 1.6f) * purchasedVal);
            intelText.text = (currentValue + val).ToString();
            yield return new WaitForEndOfFrame();
        }
        // Clearing the child text and re-enabling the main text hands the display back to the
        // HUD's own value.
        intelText.text = string.Empty;
        MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.enabled = true;
    }

    IEnumerator UpdateBadgeValue(long currentValue)
    {
        // Same count-up as for intel, with no storage cap.
        long purchasedVal = rewardInfo.bedge;

        float timer = 0;
        var badgeText = MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.transform.GetChild(0).GetComponent<Text>();
        while (timer <= 1.6f)
        {
            timer += Time.deltaTime;
            int val = (int)((timer / 1.6f) * purchasedVal);
            badgeText.text = (currentValue + val).ToString();
            yield return new WaitForEndOfFrame();
        }
        badgeText.text = string.Empty;
        MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().bedgesText.enabled = true;
    }
}
