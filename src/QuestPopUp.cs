/*
 * Shows a quest-complete popup. ShowQuestPopUp fills the texts, plays the open animation, fires a
 * quest_complete analytics event and schedules HideQuestPopUp for 5 seconds later. HideQuestPopUp
 * plays the close animation and destroys the object 2 seconds after that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class QuestPopUp : MonoBehaviour
{
	public Text questDescription;
	public Text questIntelReward;
	public Text questText;
	public Image questFiller;
    // Use this for initialization
    void Start()
    {

    }

	public void ShowQuestPopUp(string questDesc, string intel, string questName)
   {
		Animator anim = transform.GetComponent<Animator>();
		// Both text arguments are upper-cased, so questDesc and intel must not be null.
		questDescription.text = questDesc.ToUpper();
		questIntelReward.text = intel.ToUpper();
		if (anim != null)
		{
			anim.Play("QuestPopUpOpen");
		}
		// Invoke looks up methods by name, so renaming HideQuestPopUp or KillObj breaks the timed
		// close with no compile error.
		Invoke("HideQuestPopUp", 5f);

        Dictionary<string, object> eventvalues = new Dictionary<string, object>();
        eventvalues.Add("questName", questName);
        eventvalues.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
        eventvalues.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        eventvalues.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        AnalyticsManager.FireAnalyticsEvent("quest_complete", eventvalues);
    }

	public void HideQuestPopUp()
	{
		Animator anim = transform.GetComponent<Animator>();
		if (anim != null)
		{
			anim.Play("QuestPopUpClose");
		}
		Invoke("KillObj", 2f);
	}

	void KillObj()
	{
		Destroy(transform.gameObject);
	}
}
