/*
 * Shows the reward panel for an opened briefcase. UpdateUi stores the reward dictionary, hides
 * every reward slot, picks the case sprite by type number, and starts a coroutine. After a short
 * delay the coroutine shows the panel and one slot for each recognised key. Keys other than xp,
 * Intel and Badges are parsed as blueprint type names and fill up to three blueprint slots.
 * DismissAction closes the alert, first ending the tutorial view if the tutorial is on a
 * particular step.
 */
using Analytics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BriefCaseRewardAlert : MonoBehaviour
{
	public Image intelIcon;
	public Image badgeIcon;
	public Image bluePrintIcon1;
	public Image bluePrintIcon2;
	public Image bluePrintIcon3;
	public Image briefCaseImage;

	public Text xpIconText;
	public Text xpIconTextValue;
	public Text intelIconText;
	public Text badgeIconText;
	public Text bluePrintIcon1Text;
	public Text bluePrintIcon2Text;
	public Text bluePrintIcon3Text;

	public Animator briefCaseAnimation;

	public GameObject rewardPanel;
	/// <summary>
	/// UpdateUi sets this and startAnim reads it; it maps each reward key to an amount.
	/// </summary>
	Dictionary<string, int> rewards;

	// Use this for initialization
	void Start ()
	{
		rewardPanel.SetActive(false);
	}

	public void UpdateUi(int briefCaseType, Dictionary<string, int> rewardsInfo)
	{
		rewards = rewardsInfo;
		// Each slot is shown and hidden through the parent object of its icon or label.
		xpIconText.transform.parent.gameObject.SetActive(false);
		intelIcon.transform.parent.gameObject.SetActive(false);
		badgeIcon.transform.parent.gameObject.SetActive(false);
		bluePrintIcon1.transform.parent.gameObject.SetActive(false);
		bluePrintIcon2.transform.parent.gameObject.SetActive(false);
		bluePrintIcon3.transform.parent.gameObject.SetActive(false);

		briefCaseImage.sprite = GetBriefCaseForType(briefCaseType);
		StartCoroutine(startAnim());
	}

	public Sprite GetBriefCaseForType(int type)
	{
		string path = string.Empty;

		// The numbers are not in sprite order: 2 is silver and 3 is leather.
		switch (type)
		{
			case 1:
				path = "Sprites/Store_Icons/wooden_box";
				break;
				
			case 3:
				path = "Sprites/Store_Icons/leather_box";
				break;

			case 2:
				path = "Sprites/Store_Icons/silver_box";
				break;

			case 4:
				path = "Sprites/Store_Icons/gold_box";
				break;

			case 5:
				path = "Sprites/Store_Icons/epic_box";
				break;
		}

		Sprite image = Resources.Load<Sprite>(path);
		return image;
	}

	IEnumerator startAnim()
	{
		// The short wait shows the panel at least one frame after UpdateUi runs.
		yield return new WaitForSeconds(0.01f);
		rewardPanel.SetActive(true);
		int bluePrintRewardCount = 0;
		for (int i = 0; i < rewards.Count; i++)
		{
			// Keys are visited in the dictionary's enumeration order, so that order decides which
			// blueprint lands in slot 1, 2 or 3.
			List<string> rewardKeys = rewards.Keys.ToList();
			string key = rewardKeys[i];

			if (key == "xp")
			{
				xpIconText.transform.parent.gameObject.SetActive(true);
				xpIconTextValue.text = rewards["xp"].ToString();
			}
			else if (key == "Intel")
			{
				intelIcon.transform.parent.gameObject.SetActive(true);
				intelIconText.text = rewards["Intel"].ToString();
			}
			else if (key == "Badges")
			{
				int badgesValue = int.Parse(rewards["Badges"].ToString());

				// A Badges amount of 0 or less keeps the badge slot hidden.
				if (badgesValue > 0)
				{
					badgeIcon.transform.parent.gameObject.SetActive(true);
					badgeIconText.text = rewards["Badges"].ToString();
				}
			}
			else 
			{
				// Enum.Parse throws for a key that is not a BluePrintType name, which stops the
				// coroutine and leaves the remaining keys unshown.
				BluePrintModel.BluePrintType bluePrintType = (BluePrintModel.BluePrintType)System.Enum.Parse(typeof(BluePrintModel.BluePrintType), key);
				if (bluePrintType != BluePrintModel.BluePrintType.None)
				{
					Sprite blueprintImage = GetImageForBlueprintType(bluePrintType);

					// Example: for blueprint keys knife, AR, armor and pistol, the first three
					// fill slots 1 to 3; pistol still raises the count but has no slot.
					if (bluePrintRewardCount == 0)
					{
						bluePrintIcon1.sprite = blueprintImage;
						bluePrintIcon1Text.text = rewards[key].ToString();
						bluePrintIcon1.transform.parent.gameObject.SetActive(true);
					}
					else
					{
						if (bluePrintRewardCount == 1)
						{
							bluePrintIcon2.sprite = blueprintImage;
							bluePrintIcon2Text.text = rewards[key].ToString();
							bluePrintIcon2.transform.parent.gameObject.SetActive(true);
						}
						else if (bluePrintRewardCount == 2)
						{
							bluePrintIcon3.sprite = blueprintImage;
							bluePrintIcon3Text.text = rewards[key].ToString();
							bluePrintIcon3.transform.parent.gameObject.SetActive(true);
						}
					}
					bluePrintRewardCount++;
				}
			}
		}
	}

	Sprite GetImageForBlueprintType (BluePrintModel.BluePrintType type)
	{
		// A type with no case here, such as None, returns null.
		Sprite sprite = null;
		switch (type)
		{
			case BluePrintModel.BluePrintType.knife:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_knife");
				break;
			
			case BluePrintModel.BluePrintType.shoeKnife:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_shoeKnife");
				break;
			
			case BluePrintModel.BluePrintType.AR:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_ar");
				break;
			
			case BluePrintModel.BluePrintType.pistol:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_pistol");
				break;
			
			case BluePrintModel.BluePrintType.sleepDart:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_dart");
				break;
			
			case BluePrintModel.BluePrintType.automaticGun:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_rifle");
				break;
			
			case BluePrintModel.BluePrintType.cufflinkMine:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_cufflink");
				break;
			
			case BluePrintModel.BluePrintType.umbrellaGun:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_umbrellaGun");
				break;
			
			case BluePrintModel.BluePrintType.grenade:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/br_granide");
				break;
			
			case BluePrintModel.BluePrintType.armor:
				sprite = Resources.Load<Sprite>("Sprites/blueprints/bp_armor");
				break;
		}

		return sprite;
	}

	public void DismissAction()
	{
		// The tutorial view is dismissed only while the tutorial is showing and is on step
		// BriefCase-Unlock2; the alert is destroyed either way.
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && 
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock2"))
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
		}
		Destroy(gameObject);
	}
}
