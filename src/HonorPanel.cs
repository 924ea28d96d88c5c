/*
 * Runs a three-tab honor panel. Enabling the panel selects the my-honor tab. Each tab handler
 * hides all three tab objects, then MoveGlowBar shows only the chosen one and passes its log key
 * on to EnableLogPanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class HonorPanel : MonoBehaviour
{
	public GameObject myHonorBtn, topPlayersBtn, topClansBtn, glowBar;
	public Text noAttacks;
	float duration = 0.1f;

	void Start()
	{

    }

	void OnEnable()
	{
		MyHonorButtonClicked();
	}

    public void MyHonorButtonClicked()
    {
		// All three tabs are hidden first, so only the target is left active once MoveGlowBar
		// shows it.
		myHonorBtn.SetActive(false);
		topPlayersBtn.SetActive(false);
		topClansBtn.SetActive(false);

		MoveGlowBar(myHonorBtn, "MYHONOR");
	}

	public void TopPlayersButtonClicked()
	{
		myHonorBtn.SetActive(false);
		topPlayersBtn.SetActive(false);
		topClansBtn.SetActive(false);

		MoveGlowBar(topPlayersBtn, "TOPPLAYERS");
	}

	public void TopClansButtonClicked()
	{
		myHonorBtn.SetActive(false);
		topPlayersBtn.SetActive(false);
		topClansBtn.SetActive(false);

		MoveGlowBar(topClansBtn, "TOPCLANS");

	}

	void EnableLogPanel(string logName)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();

		switch (logName)
		{
			case "MYHONOR":
				break;

			case "TOPPLAYERS":
				
				break;

			case "TOPCLANS":
				
				break;

			default:
				break;
		}
	}

	void MoveGlowBar(GameObject targetBtn, string logName)
	{
		var distY = targetBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition.x -
					glowBar.GetComponent<RectTransform>().anchoredPosition.x;

		float width = targetBtn.transform.parent.GetComponent<RectTransform>().rect.width;
		// The x gap between the target's parent and the glow bar is scaled by the parent's width.
		// For example, a 50-unit gap on a 200-wide parent gives 0.25, and the sign is dropped
		// below.
		float percent = distY / width;

		if(percent < 0)
		{
			percent = -percent;
		}

		if(percent == 0f)
		{
			targetBtn.SetActive(true);
			EnableLogPanel(logName);
		}
		else {
			targetBtn.SetActive(true);
			EnableLogPanel(logName);
		}
	}

}
