using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Drives the single action button from a stack-like list of overlapping clickables, so leaving one
/// falls back to another still in range.
/// </summary>
public class SingleActionController : MonoBehaviour {
	public Clickable currClickableObject = null;
	List<Clickable> clickablesList = null;
	public Image triggerIcon = null;
	public Sprite defaultBg = null;

	[HideInInspector]public bool isFromAllAction;
	// Use this for initialization
	void Start () {
		clickablesList = new List<Clickable>();
		CurrentClickableObject = null;
	}
	/// <summary>
	/// Setting a non-null value pushes the previous current object onto the list; setting null pops
	/// the current one, then the first entry of the list becomes current if it is still active in
	/// the hierarchy.
	/// </summary>
	public Clickable CurrentClickableObject{
		get{ return currClickableObject; }
		set{
			// Add currenst clickable object to list only when a new clickable object is set (as Push operation) to handle overlapping clickables
			if(value != null){
				// The current object starts out null; a null current object is not pushed.
				if(currClickableObject != null && !clickablesList.Contains(currClickableObject)){
					clickablesList.Add(currClickableObject);
				}

				currClickableObject = value;
				if(currClickableObject.transform.parent.gameObject != null)
					currClickableObject.transform.parent.gameObject.SetActive(true);
			}
			// Remove currenst clickable object to list when explicity null is set (as Pop operation) to handle overlapping clickables
			if(value == null){
				if(clickablesList.Contains(currClickableObject)){
					clickablesList.Remove(currClickableObject);
				}
				
				currClickableObject = value;
			}

			// If the fallback entry is null or inactive, it is removed and the button is disabled
			// for this call only; the next entries are not tried until the setter runs again.
			if(currClickableObject == null){
				if(clickablesList.Count > 0){
					Clickable clickable = clickablesList[0];
					if(clickable != null && clickable.gameObject.activeInHierarchy){
						currClickableObject = clickable;
						LevelManager.Instance.mainDriver.allInOneButton.interactable = true;
						LevelManager.Instance.mainDriver.allInOneButtonSprite.gameObject.GetComponent<Image>().sprite = currClickableObject.iconSprite.GetComponent<SpriteRenderer>().sprite;
					} else {
						clickablesList.Remove(clickable);
						LevelManager.Instance.mainDriver.allInOneButton.interactable = false;
						LevelManager.Instance.mainDriver.allInOneButtonSprite.gameObject.GetComponent<Image>().sprite = defaultBg;
					}
				} else {
					LevelManager.Instance.mainDriver.allInOneButton.interactable = false;
					LevelManager.Instance.mainDriver.allInOneButtonSprite.gameObject.GetComponent<Image>().sprite = defaultBg;
				}
			} else {
				LevelManager.Instance.mainDriver.allInOneButton.interactable = true;
				LevelManager.Instance.mainDriver.allInOneButtonSprite.gameObject.GetComponent<Image>().sprite = currClickableObject.iconSprite.GetComponent<SpriteRenderer>().sprite;
			}
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	// To dimiss tutorial and performing the action using single action button
	public void performAction(){
		// During a replay, actions come from recorded data, so button presses are ignored.
		if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
			return;
		//Do not accept button click during specific tutorial
		if(LevelManager.Instance.tutorialController.isTutorialShowing && LevelManager.Instance.tutorialController.CheckCurrentTutorialStep("ArGlassUse"))
			return;

		if(!LevelManager.Instance.playerController.canTouchUIObject)
			return;

		//Do not perform action if combat is happneing
		if(LevelManager.Instance.playerController.IsPlayerInCombatMode && CurrentClickableObject != null){
			if(CurrentClickableObject.clickType == ClickableType.kActionDoor ||
			   CurrentClickableObject.clickType == ClickableType.kActionStairCase ||
			   CurrentClickableObject.clickType == ClickableType.kActionElevator ||
			   CurrentClickableObject.clickType == ClickableType.kActionLadder ||
			   CurrentClickableObject.clickType == ClickableType.kActionHider ||
			   CurrentClickableObject.clickType == ClickableType.kActionHackSystem
			){
				return;
			}
		}

		if (LevelManager.Instance.tutorialController.isTutorialShowing){
			LevelManager.Instance.tutorialController.DismissTutorialView();
		}

		// isFromAllAction is true only while PerformClickAction runs, so handlers such as
		// TwoPanelDoor.TriggerDoor can tell that the press came from this button.
		if(CurrentClickableObject != null){
			isFromAllAction = true;
			CurrentClickableObject.PerformClickAction();
			isFromAllAction = false;
		}
	}

}
