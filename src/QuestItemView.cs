/*
 * Shows one quest row from a QuestModal and handles collecting its reward. SetData fills the
 * description, progress bar, count text and reward labels, and shows the collect button only for
 * completed quests. CollectAction then sends analytics and plays the intel animation. It marks the
 * quest collected and has the quest manager add points, update and reload quests, then refreshes
 * the quest panel. OnDisable puts the session's current intel back on the HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class QuestItemView : MonoBehaviour
{

    public Button collectButton;
    public Text progresstext;
    public Text intelText;
    public Text QuestDesc;
    public Text bonusPointsTxt;
    public Image checkOK;
    public Image progressBar;


    QuestModal rewardModal;
    Animator animator;
    GameObject animGlow, intel;
    long purchasedIntel;
    int purchasedBadges;
    private void Start()
    {
        collectButton.interactable = true;
       
    }
    public void SetData(QuestModal info)
    {
        if (info.questDescription != null)
        {
            QuestDesc.text = info.questDescription.ToUpper();
        }

        // Progress as a fraction from 0 to 1: 3 of 10 gives 0.3 for the bar and "3/10" for the
        // text.
        float fillAmount = ((float)info.currentCount / (float)info.totalCount);        
        progressBar.fillAmount = fillAmount;
        progresstext.text = info.currentCount.ToString() + "/" + info.totalCount.ToString();
        // Kept so that CollectAction can read the reward and mark this quest.
        rewardModal = info;

        collectButton.interactable = true;
       

        if (info.isCompleted)
        {
            collectButton.gameObject.SetActive(true);
        }
        else
        {
            checkOK.gameObject.SetActive(false);
            collectButton.gameObject.SetActive(false);
        }
        intelText.text = info.reward.intel.ToString();
        bonusPointsTxt.text = info.bonusPoints.ToString();
    }
    public void CollectAction(int index)
    {		
        // Disabled first so that more clicks on this row do nothing during collection; SetData
        // turns it back on.
        collectButton.interactable = false;

        purchasedIntel = rewardModal.reward.intel;
        purchasedBadges = rewardModal.reward.badges;

		Dictionary <string, object> eventvalues = new Dictionary<string, object>();
		eventvalues.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
		eventvalues.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
		eventvalues.Add("rewardType", string.Empty + rewardModal.reward.intel);
		eventvalues.Add("questName", rewardModal.questName);
		AnalyticsManager.FireAnalyticsEvent("quest_reward_collected", eventvalues);

		MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Intel", purchasedIntel, purchasedBadges, collectButton.transform.position);

        // The flag is set on the modal before the quest manager updates and reloads quests, so
        // those calls see the quest as collected.
        rewardModal.rewardsCollected = true;
        GameManager.Instance.questManager.CheckAndAddQuestRewardsPoints(rewardModal.bonusPoints);
        GameManager.Instance.questManager.updateQuestCompletionInAllQuests(rewardModal);
        GameManager.Instance.questManager.ReloadQuests();

		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.QuestsInfoAction();
    }

    void OnDisable()
    {
        if (animGlow != null)
        {
            animGlow.SetActive(false);
        }
        if (animator != null)
        {
            animator.enabled = false;
        }
        if (intel != null)
        {
            Destroy(intel);
        }
        // Writes the session intel back to the HUD and clears its child text, so the HUD shows the
        // current total once this view is disabled.
        MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.text = GameManager.Instance.gameSessionHandler.intel.ToString();
        MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.enabled = true;

	MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView>().intelText.transform.GetChild(0).GetComponent<Text>().text = string.Empty;
    }

}
