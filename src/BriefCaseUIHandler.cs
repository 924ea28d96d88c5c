/*
 * Shows the player's briefcase slots and plays the claim sequence for an opened briefcase.
 * UpdateUI copies each BriefCaseModal from the game's briefcase controller into the matching slot
 * widget, filling in name, sprite, speed-up cost and countdown, and clears slots that have no
 * briefcase. BriefcaseClaim moves the claimed object through three chained tweens, then
 * MovementFinished steps through the rewards one per second while StartFillBar fills the progress
 * bar alongside it. isClaimAnimationStarted stays set for the whole sequence so UpdateUI leaves
 * the slots alone, and SetDefaultvalues resets the panel, clears that flag and destroys the moved
 * object, including when the component is disabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class BriefCaseUIHandler : MonoBehaviour {

    public List<BriefCase> breifcaseSlots;
    public GameObject briefcaseClaimPanel;
    public RectTransform targetPos;
    public RectTransform middlePos;
    public GameObject briefcaseAnimElement;
	public BriefCase _briefcase;
	/// <summary>
	/// Set by BriefcaseClaim and cleared by SetDefaultvalues; while it is true, UpdateUI returns at
	/// once.
	/// </summary>
	public bool isClaimAnimationStarted;
	public GameObject darkerBg;
	GameObject _briefcaseObject;
	public GameObject textsPanel;

	public GameObject orangePrint;
	public GameObject bluePrint;
	public GameObject yelloPrint;
	public GameObject redPrint;
	public GameObject ammo;
	public GameObject badges;
	public GameObject intel;

	public Text rewardText;
	public Text rewardValueText;
	public Text rewardTypeText;
	public Image progressBar;

	/// <summary>
	/// Tween length shared by every leg of the claim movement and recomputed from distance before
	/// each leg.
	/// </summary>
	float duration = 0.5f;


	// Use this for initialization
	void Start () {

    }

    public void UpdateUI() {

        // Refreshing during a claim would rewrite the slots while the claimed briefcase is still
        // animating.
        if (isClaimAnimationStarted)
            return;

		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.gameObject.SetActive (true);

		// While a tutorial is showing, the menu is hidden unless the current step is one of the
		// two briefcase unlock steps.
		if(MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing
			&& !MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock1")
			   && !MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.CheckCurrentTutorialStep("BriefCase-Unlock2"))
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.breifCaseMenu.gameObject.SetActive (false);
			return;
		}

		List<BriefCaseModal> breifCaseList = GameManager.Instance.briefCaseController.briefCaseSlots;

        int breifSlotCount = breifcaseSlots.Count;

        for (int i = 0; i < breifSlotCount; i++) {
            BriefCase briefCaseSlot = breifcaseSlots[i];
			BriefCaseModal briefCaseModal = null;

            // There can be more UI slots than stored briefcases; any index past the end of the
            // list gets a null modal and goes to the empty-slot branch.
            if (i < breifCaseList.Count) {
				briefCaseModal = breifCaseList [i];
            }

			if (briefCaseModal != null) {

				briefCaseSlot.modal = briefCaseModal;

				// Forces the star rating to 3 on the shared modal for every filled slot.
				briefCaseSlot.modal.starRating = 3;

				// Remaining seconds until unlock are turned into a badge cost, which is stored on
				// the modal as speedUpBadges so the value kept matches the one displayed.
				int _time = briefCaseSlot.modal.unlockTime-briefCaseSlot.modal.currentTime;

				int speedCost = Utility.GetSpeedUpCostForRemainingTime(_time);

                briefCaseSlot.speedupCost.text = speedCost.ToString();

                briefCaseSlot.modal.speedUpBadges = speedCost;
                briefCaseSlot.briefCasename.text = briefCaseModal.name;
				briefCaseSlot.briefCaseImage.gameObject.SetActive(true);
                briefCaseSlot.tapToUnlock.gameObject.SetActive(true);

              

                if (briefCaseSlot.noBoxObject != null)
                {
                    briefCaseSlot.noBoxObject.gameObject.SetActive(false);
                  
                }


				briefCaseSlot.briefCaseImage.sprite = this.GetBriefCaseForType((int)briefCaseModal.type);
                briefCaseSlot.speedupCost.gameObject.SetActive(true);
                briefCaseSlot.badgesIcon.gameObject.SetActive(true);

				//CALCULATING TIME

				int time = briefCaseModal.unlockTime - briefCaseModal.currentTime;
				int totalSecs = time;

				// Splits the remaining seconds by successive division; for example, 90061 gives 1
				// day, 1 hour, 1 minute and 1 second.
				int days = totalSecs / (1 * 24  * 60 * 60);
				totalSecs -= days * (1 * 24 * 60 * 60);
				int hours = totalSecs / (60 * 60);
				totalSecs -= hours * (60 * 60);
				int minutes = totalSecs / 60;
				totalSecs -= minutes * 60;
				int seconds = totalSecs;


                string day = days.ToString();
                if (days <= 9)
                    day = "0" + days.ToString();

                day = days.ToString();


                string hour = hours.ToString();
                if (hours <= 9)
                    hour = "0" + hours.ToString();

                string minute = minutes.ToString();
                if (minutes <= 9)
                    minute = "0" + minutes.ToString();

                string second = seconds.ToString();
                if (seconds <= 9)
                    second = "0" + seconds.ToString();

                // Under a day the label reads HH:MM:SS; with days it becomes, for example,
                // 1D:01H:01M, and seconds are dropped.
                string text = hour + ":" + minute + ":" + second;
                if(days>0)
                text = day + "D:" + hour+"H:"+minute+"M";

                briefCaseSlot.timerLabel.text = text;

                if (totalSecs > 0) {
                    briefCaseSlot.timerLabel.gameObject.SetActive(true);
                }

				//IF THE BRIEFCASE IS UNLOCKED
					if (briefCaseSlot.modal.isUnlocked == 1) {

						// For an unlocked briefcase, zero remaining time, a zero unlock time or an
						// open flag means it is ready, so the cost and badge icon are hidden and
						// the label reads COLLECT.
						if (time == 0 || briefCaseModal.unlockTime == 0 || briefCaseModal.isOpen == 1) {
							briefCaseSlot.badgesIcon.gameObject.SetActive(false);
							briefCaseSlot.speedupCost.gameObject.SetActive(false);
							briefCaseSlot.timerLabel.text = "COLLECT";
						}
					}
					
				//IF BRIFCASE IS UNLOCKED AND NOT READY TO COLLECT
					if (briefCaseSlot.modal.isUnlocked == 1) {
					// Unlocked slots never show the tap-to-unlock prompt; locked slots hide the
					// timer and cost instead and keep only the prompt.
					briefCaseSlot.tapToUnlock.gameObject.SetActive (false);
					}
				else {
					briefCaseSlot.timerLabel.gameObject.SetActive(false);
					briefCaseSlot.speedupCost.gameObject.SetActive(false);
					briefCaseSlot.badgesIcon.gameObject.SetActive(false);
				}
              
			}
            else {
                // Empty slot: clears the texts, hides the icons, shows the no-box object if there
                // is one and drops the old modal reference.
                briefCaseSlot.badgesIcon.gameObject.SetActive(false);
                briefCaseSlot.speedupCost.gameObject.SetActive(false);
				briefCaseSlot.briefCasename.text = string.Empty;
				briefCaseSlot.timerLabel.text = string.Empty;
				briefCaseSlot.briefCaseImage.gameObject.SetActive(false);
                briefCaseSlot.modal = null;

             

                if (briefCaseSlot.noBoxObject != null)
                {
                    briefCaseSlot.noBoxObject.gameObject.SetActive(true);

                }

				briefCaseSlot.tapToUnlock.gameObject.SetActive(false);
            }
        }
    }

	public void BriefcaseClaim(GameObject _briefcase, Dictionary<string,int> rewardsDict)
	{
		// Blocks UpdateUI until SetDefaultvalues clears the flag after the reward sequence.
		isClaimAnimationStarted = true;

		briefcaseClaimPanel.SetActive (true);

		_briefcaseObject = _briefcase;

		_briefcaseObject.SetActive (true);

		Vector2 target = new Vector2 (targetPos.anchoredPosition.x, targetPos.anchoredPosition.y);

		Vector2 midPos =new Vector2(middlePos.anchoredPosition.x, middlePos.anchoredPosition.y);

		// Passing false to SetParent keeps the anchored values as local ones, and sibling index 0
		// draws the briefcase behind the panel's other children.
		_briefcaseObject.transform.SetParent (briefcaseClaimPanel.transform, false);
		_briefcaseObject.transform.SetSiblingIndex (0);

		Vector2 _targetPosition = new Vector2 (midPos.x, _briefcaseObject.GetComponent<RectTransform> ().anchoredPosition.y);
		// Each leg lasts 0.002 s per unit of distance, so 250 units takes 0.5 s; the path runs
		// horizontally to the middle x, then vertically to the middle y, then horizontally to the
		// target x with a bounce.
		duration = Mathf.Abs (midPos.x - _briefcaseObject.GetComponent<RectTransform> ().anchoredPosition.x)*0.002f;
		
		GoTween tween = Go.to (_briefcaseObject.transform, duration, new GoTweenConfig ()
				   .anchoredPosition (_targetPosition)
				   );
		tween.setOnCompleteHandler ((e) => {
			
			duration = Mathf.Abs (_briefcaseObject.GetComponent<RectTransform> ().anchoredPosition.y - midPos.y)*0.002f;
			_targetPosition= new Vector2 (_briefcaseObject.GetComponent<RectTransform> ().anchoredPosition.x, midPos.y);

			GoTween tween1 = Go.to (_briefcaseObject.transform, duration, new GoTweenConfig ()
						.anchoredPosition (_targetPosition)
						);
			tween1.setOnCompleteHandler ((v) => {

				_targetPosition = new Vector2 (target.x, _briefcaseObject.GetComponent<RectTransform> ().anchoredPosition.y);
				duration = Mathf.Abs (target.x - _briefcaseObject.GetComponent<RectTransform> ().anchoredPosition.x)*0.002f;
									GoTween n = Go.to (_briefcaseObject.transform, duration, new GoTweenConfig ()
											.anchoredPosition (_targetPosition)
											);
				n.easeType = GoEaseType.BounceInOut;
				n.setOnCompleteHandler ((h) => {
					StartCoroutine (MovementFinished (rewardsDict));
				});
				tween1.destroy();
			});
			tween.destroy();
		});
	}

	IEnumerator MovementFinished(Dictionary<string,int> rewards)
	{
		briefcaseAnimElement.SetActive(true);
		// Waits one frame after activating the animation element before the reward texts are set.
		yield return new WaitForEndOfFrame ();

		int rewardCount = 0;

		rewardText.text = "0"+"/"+ rewards.Count;
		progressBar.GetComponent<Image>().fillAmount = 0;

		// Runs in parallel with the loop below: the bar fills over rewards.Count seconds, matching
		// the one-second pause per reward, so 3 rewards fill in about 3 s.
		StartCoroutine ("StartFillBar", rewards.Count);

		foreach (KeyValuePair<string,int> pair in rewards) {
			rewardCount ++;
			textsPanel.SetActive (true);
			rewardText.text = rewardCount + "/"+ rewards.Count;
			rewardValueText.text = pair.Value.ToString ();

			// Each known key shows its print, intel or badges icon; any other key is shown as
			// ammo.
			switch (pair.Key)
			{
			case "Orange" :
				rewardTypeText.text = "ORANGE PRINT";
				orangePrint.SetActive (true);
				break;
			case "Blue" :
				rewardTypeText.text = "BLUE PRINT";
				bluePrint.SetActive (true);
				break;
			case "Red" :
				rewardTypeText.text = "RED PRINT";
				redPrint.SetActive (true);
				break;
			case "Yellow" :
				rewardTypeText.text = "YELLOW PRINT";
				yelloPrint.SetActive (true);
				break;
			case "Intel" :
				rewardTypeText.text = "INTEL";
				intel.SetActive (true);
				break;
			case "Badges" :
				badges.SetActive (true);
				rewardTypeText.text = "BADGES";
				break;

			default:
				ammo.SetActive (true);
				rewardTypeText.text = "AMMO";
				break;
			}

			// Each reward stays on screen for one second, then every icon and the text panel are
			// hidden before the next one.
			yield return new WaitForSeconds(1);

			orangePrint.SetActive (false);
			bluePrint.SetActive (false);
			yelloPrint.SetActive (false);
			redPrint.SetActive (false);
			ammo.SetActive (false);
			badges.SetActive (false);
			intel.SetActive (false);
			textsPanel.SetActive (false);
		}
		SetDefaultvalues ();
	}

	IEnumerator StartFillBar(int value)
	{
		float timer = 0;
		// fillAmount rises from 0 to 1 as the timer reaches value; with zero rewards the loop
		// never runs.
		while (timer < value) {
			timer+= Time.deltaTime;
			progressBar.GetComponent<Image>().fillAmount = timer/ value;
			yield return new WaitForEndOfFrame();
		}

	}

	void SetDefaultvalues()
	{
		textsPanel.SetActive(false);
		rewardText.text = string.Empty;
		rewardValueText.text = string.Empty;
		progressBar.GetComponent<Image>().fillAmount = 0;
		briefcaseAnimElement.SetActive(false);
		briefcaseClaimPanel.SetActive (false);
		isClaimAnimationStarted = false;
		// The reference is null until a claim has run, so this check lets the reset run safely
		// from OnDisable before any claim.
		if(_briefcaseObject != null)
		Destroy (_briefcaseObject.gameObject);
	}

	void OnDisable()
	{
		// Disabling in the middle of a claim still resets the panel and clears the flag, so
		// UpdateUI works again afterwards.
		SetDefaultvalues ();
	}

	public Sprite GetBriefCaseForType(int type){
		string text = string.Empty;

		// Types 1 to 5 map to sprite paths under Resources; any other value leaves the path empty.
		switch(type){
			case 1:
				text = "Sprites/Store_Icons/wooden_box";
				break;
			case 3:
				text = "Sprites/Store_Icons/leather_box";
				break;
			case 2:
				text = "Sprites/Store_Icons/silver_box";
				break;
			case 4:
				text = "Sprites/Store_Icons/gold_box";
				break;
			case 5:
				text = "Sprites/Store_Icons/epic_box";
				break;
		}

		Sprite localSprite = Resources.Load<Sprite>(text);
		return localSprite;
	}
}
