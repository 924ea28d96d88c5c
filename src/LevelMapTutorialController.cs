/*
 * Drives the tutorial pop-ups on the level map. Awake loads the step data stored under
 * "LevelMapSteps" and, once the campaign tutorial stage reaches the completed-stage threshold,
 * marks every step completed, one per frame. ShowTutorialStep waits, finds the uncompleted step
 * for a location and level, and shows it in either the panel or the dialogue view with localized,
 * uppercased text. Both tap and external dismissal go through DismissView, which hides the views,
 * restores image settings, marks the step completed, saves, and can chain to the step's
 * nextImmediateTutorial. isTutorialShowing blocks overlapping steps, and currentTutorialStep holds
 * the step the dismiss and query methods act on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class LevelMapTutorialController : MonoBehaviour 
{
	//Declarations
	public TutorialData tutorialData;
	/// <summary>
	/// Assigned when a step is shown and not cleared on dismissal, so CheckCurrentTutorialStep
	/// still reports the last step shown.
	/// </summary>
	public TutorialStep currentTutorialStep; 	
	public CampaignLevelsManager mapLevelManager;
	public GameObject panelView; 
	public GameObject dailougeView; 	
	public Text dailougeText;	
	public Text dailougeTapText;
	public Text panelText;	
	public GameObject TapToContinueText;	
	public Button dismissButton;	
	/// <summary>
	/// True from showing a step until DismissView; while true, ShowTutorialStep drops new requests
	/// rather than queueing them.
	/// </summary>
	public bool isTutorialShowing;	
	//Declarations Ends
	
	void Start()
	{
	}
		
	void Awake()
	{
		panelView.SetActive(false);
		dailougeView.SetActive(false);
		
		// DismissView saves back under the same "LevelMapSteps" key that is moved and loaded here.
		TutorialData.MoveDataToDocumentsPath("LevelMapSteps");
		this.tutorialData = TutorialData.LoadData("LevelMapSteps");
		// Completion is set in memory only, so ShowTutorialStep then finds no uncompleted step to
		// show.
		if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel >= GameConstants.CT_COMPLETED_STAGEIV)
		{
			StartCoroutine (CompleteAllSteps(true));
		}
	}
	
	#region Tutorial Step Specific Visibility	
	
	void SetTutorialStepSpecificViews(string location)
	{
		switch (location) 
		{
			case "WeaponSelection-Start":
				// The dialogue background stops catching raycasts so taps reach the UI beneath it;
				// DismissView sets raycastTarget back to true.
				dailougeView.GetComponent<Image> ().raycastTarget = false;
				break;
		}
	}
	#endregion

	#region Public Methods
	public IEnumerator ShowTutorialStep(string location, int level, float duration = 0.5f)
	{		
		if(isTutorialShowing || GameConstants.SKIP_TUTORIAL)
		{
			// Ends the coroutine after one frame without showing anything.
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(duration);
			TutorialStep step = null;
			if(this.tutorialData != null)
				step = System.Array.Find(tutorialData.tutorialSteps, delegate (TutorialStep data) {
				return data.location == location && data.level == level;
			});
			
			// An unknown or already completed step leaves isTutorialShowing untouched.
			if(step == null || step.completed)
			{
				yield return null;
			}
			else
			{
				this.isTutorialShowing = true;
				this.TapToContinueText.SetActive(true);
				this.currentTutorialStep = step;	
				SetTutorialStepSpecificViews(location);
				switch (currentTutorialStep.panelType) 
				{
				case ViewType.Panel :
					ShowPanelView(location);
					break;
				case ViewType.Dailouge : 
					ShowDailougeView(location);
					break;
				}
			}
		}
	}
	
	void ShowPanelView(string location)
	{
		panelView.SetActive(true);
		this.panelText.text = LocalizationManager.Instance.GetText (this.currentTutorialStep.description).ToUpper();
		
	}
	
	void ShowDailougeView(string location)
	{				
		this.dailougeView.SetActive(true);		
		if(this.currentTutorialStep != null)
		{
			this.dailougeText.text = LocalizationManager.Instance.GetText (this.currentTutorialStep.description).ToUpper();
		}
		this.dailougeTapText.GetComponent<Animator> ().enabled = true;
	}
	
	void DismissView()
	{
		if (this.currentTutorialStep != null) 
		{
			if(this.panelView.activeInHierarchy)
				this.panelView.GetComponent<Image>().enabled = true;
			else
				this.dailougeView.GetComponent<Image>().enabled = true;
			
			this.dismissButton.interactable = true;
			this.panelView.SetActive(false);
			this.dailougeView.SetActive(false);			
			this.dailougeView.GetComponent<Image>().raycastTarget = true;
			this.dailougeView.GetComponent<Image>().enabled = true;
			this.isTutorialShowing  = false;

			// Every branch marks the step completed and saves; only locations containing
			// "MapLevel2" also show the level manager's tutorial arrow, and "WeaponSelection" is
			// tested first.
			if (currentTutorialStep.location.Contains ("WeaponSelection"))
			{
				currentTutorialStep.completed = true;
				TutorialData.SaveData(tutorialData, "LevelMapSteps");
			}
			else if(currentTutorialStep.location.Contains ("MapLevel2"))
			{
				this.mapLevelManager.ShowTutorialArrow(true);
				currentTutorialStep.completed = true;
				TutorialData.SaveData(tutorialData, "LevelMapSteps");
			}
			
			else
			{
				currentTutorialStep.completed = true;
				TutorialData.SaveData(tutorialData, "LevelMapSteps");
			}
			
			// For example, a level 2 step naming "X" starts ShowTutorialStep("X", 2) after the
			// default 0.5 s; isTutorialShowing is already false, so it is not dropped.
			if(!string.IsNullOrEmpty(currentTutorialStep.nextImmediateTutorial))
			{
				ShowNextTutorial();
			}
			
			
		}
	}
	
	void ShowNextTutorial()
	{
		StartCoroutine(ShowTutorialStep(this.currentTutorialStep.nextImmediateTutorial,this.currentTutorialStep.level));
	}
	
	public void DismissTutorialView()
	{
		// These steps ignore taps.
		if (currentTutorialStep.location.Equals ("WeaponSelection-Start") || currentTutorialStep.location.Equals ("BBPlayTest-Start")) {
			return;
		}
		if(this.isTutorialShowing)
		{
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);
			DismissDailougeView();
		}		
	}

	public void DismissTutorialViewExternally()
	{
		if (this.isTutorialShowing)
		{
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1.0f);
			DismissDailougeView();
		}
	}
	
	void DismissDailougeView()
	{
		DismissView();
	}
	
	public bool IsTutorialStepCompleted(string location)
	{
		bool isComplete = false;
		TutorialStep step = System.Array.Find(this.tutorialData.tutorialSteps, delegate (TutorialStep data) {
			
			return data.location == location;
		});
		
		if(step!=null && step.completed)
		{
			isComplete = true;
		}
		
		if(step ==null)
		{
			isComplete = true;
		}
		
		return isComplete;
	}
	
	public bool CheckCurrentTutorialStep(string location)
	{
		bool isCurrentTutorialStep = false;
		
		if(this.currentTutorialStep != null && this.currentTutorialStep.location == location)
		{
			isCurrentTutorialStep = true;
		}
		
		return isCurrentTutorialStep;
	}
	
	#endregion Public Methods
	
	IEnumerator CompleteAllSteps(bool completed)
		
	{
		// Each step's flag is set on a separate frame.
		for (int i = 0; i < tutorialData.tutorialSteps.Length; i++) 
		{
			tutorialData.tutorialSteps [i].completed = completed;
			yield return new WaitForEndOfFrame ();
		}
	}
}
