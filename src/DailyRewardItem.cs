/*
 * Shows one reward entry as a list row: Init receives the entry and its current and collected
 * flags from DailyRewardHandler.SetUI and redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardItem : MonoBehaviour
{
    [SerializeField] Text dayText, rewardText;
    [SerializeField] Image rewardIcon;
    [SerializeField] GameObject statusIcon, glowIcon;
    bool isThisReward = false;
    bool isRewardCollected = false;
    DailyRewardsModal.DailyRewardInfo rewardInfo;
    [SerializeField] Sprite intelIcon;
    [SerializeField] Sprite bedgeIcon;
    [SerializeField] Sprite energyIcon;
    public void Init(DailyRewardsModal.DailyRewardInfo info, bool isReward, bool isCollected)
    {
        rewardInfo = info;
        isThisReward = isReward;
        isRewardCollected = isCollected;
        setUI();
    }

    public void setUI()
    {
        // Uses the same intel, bedge, energy priority as the handler, so the row shows the type
        // that collecting credits.
        if(rewardInfo.intel > 0)
        {
            rewardIcon.sprite = intelIcon;
            rewardText.text = rewardInfo.intel.ToString();
        }
        else if(rewardInfo.bedge > 0)
        {
            rewardIcon.sprite = bedgeIcon;
            rewardText.text = rewardInfo.bedge.ToString();
        }
        else if (rewardInfo.energy > 0)
        {
            rewardIcon.sprite = energyIcon;
            rewardText.text = rewardInfo.energy.ToString();
        }
        dayText.text = LocalizationManager.Instance.GetText("day").ToUpper() + rewardInfo.day.ToString();

        // The glow is optional and marks the current day; the status icon marks past days. Neither
        // is ever turned off, so Init suits a fresh clone.
        if(isThisReward && glowIcon != null)
            glowIcon.SetActive(true);
        if (isRewardCollected)
            statusIcon.SetActive(true);
    }
}
