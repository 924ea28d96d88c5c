/*
 * Popup showing a daily subscription reward. On Start it reads the first subscription pack and the
 * session's subscription day, then displays the intel and badge amounts. Collect plays both reward
 * animations and closes the popup; dismiss only closes it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SubscriptionRewardsAlert : MonoBehaviour
{
	public Text intelReward;

	public Text badgesReward;

	public Text subscriptionTitle;

	/// <summary>
	/// Values stored by updateUI and read again by CollectAction, so they match what the popup
	/// displays.
	/// </summary>
	public int intelRewardValue;

	public int badgesRewardValue;

	public int currentDay;

	private void Start()
	{
		List<StoreModel> subscriptionPacks = GameManager.Instance.skDataHolder.subscriptionPacks;
		// Only the first pack is read; an empty subscriptionPacks list throws
		// ArgumentOutOfRangeException here.
		StoreModel storeModel = subscriptionPacks[0];
		// This local hides the field of the same name; updateUI is what writes the field.
		int currentDay = GameManager.Instance.gameSessionHandler.gameSession.subsciptionDay;
		updateUI(storeModel.specialPack.intelReward, storeModel.specialPack.badgesReward, currentDay);
	}

	/// <summary>
	/// Days above 7 wrap back to 1 rather than cycling: day 8 and day 12 both show as day 1. Zero
	/// and negative days are shown unchanged.
	/// </summary>
	public void updateUI(int intelRewardVal, int badgesRewardVal, int currentDayVal)
	{
		intelRewardValue = intelRewardVal;
		badgesRewardValue = badgesRewardVal;
		currentDay = currentDayVal;
		if (currentDay > 7)
		{
			currentDay = 1;
		}
		subscriptionTitle.text = "HERE IS YOUR SUBSCRIPTION PACK FOR DAY " + currentDay;
		intelReward.text = intelRewardValue.ToString();
		badgesReward.text = badgesRewardValue.ToString();
	}

	public void CollectAction()
	{
		// Intel and badges are animated in two separate calls, each passing zero for the other
		// currency, starting from their label positions.
		MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Intel", intelRewardValue, 0L, intelReward.transform.position);
		MainCanvas.MainCanvasInstance.ShowIntelAnimationOnMainCanvas("Badge", 0L, badgesRewardValue, badgesReward.transform.position);
		// The popup closes through the UI manager's back navigation after both animations are
		// triggered.
		GameManager.Instance.uiManager.BackClick();
	}

	public void dismissAction()
	{
		GameManager.Instance.uiManager.BackClick();
	}
}
