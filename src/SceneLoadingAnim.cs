/*
 * Covers scene loads with a logo animation and rotating hints. A load start plays the door-close
 * animation and starts the text and picture hints. Completion callbacks chain close to rotate to
 * open, but the open only plays after the matching load-finished event sets canPlayDoorOpenAnim.
 * After the open completes, the canvas render mode is restored and the game manager disables the
 * load animation. Both load handlers return early while pvpSearchAnimRunning is set, leaving PvP
 * loads to the search animation.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
#pragma warning disable 0219
public class SceneLoadingAnim : MonoBehaviour
{

	/// <summary>
	/// One picture hint is visible at a time, chosen by selectedHintIndex.
	/// </summary>
	public GameObject[] hintObjects;
	public GameObject riffleActionHint;
	public GameObject shoeKnifeActionHint;
	public GameObject knifeActionHint;
	public GameObject umbrellaGunActionHint;
	public GameObject poisonDartActionHint;
	public GameObject cufflinMineActionHint;
	public GameObject gunActionHint;
    public GameObject animContainer;
	public Animator anim;
	/// <summary>
	/// Compared with the finished scene's name so only the load this animation started lets the
	/// door open.
	/// </summary>
	private string currentlyLoadingScene;
	private bool canPlayDoorOpenAnim;
	/// <summary>
	/// Makes a second load start ignored until the current load has finished.
	/// </summary>
	private bool animRunning;
	public TextMesh hintText;
    public string curSceneName = string.Empty;
	private List<string> hintTexts;
	private bool canUpdateHint;
	private int selectedHintIndex;
	/// <summary>
	/// Records that a load switched the canvas to camera space, so the door-open completion
	/// switches it back to overlay.
	/// </summary>
	private bool canvasSwitchedToCamera;

	// Use this for initialization
	void Start ()
	{
        animContainer.SetActive(false);
		hintTexts = new List<string> ();
		hintTexts.Add(LocalizationManager.Instance.GetText ("joystickAccess").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("gamePausedWhenDetected").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("approachStealthKill").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("purchaseNewWapons").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("upgradeWeapons").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("savebaseAfterChanges").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("unusedObjectsStoredInInventory").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("upgradeDefenseToDefend").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("cameraAlertsEnemy").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("energyRegenerate").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("useArToHack").ToUpper ());
		hintTexts.Add(LocalizationManager.Instance.GetText ("hackedTurretsShoot").ToUpper ());
		if (GameManager.Instance != null && GameManager.Instance.sceneSwitcher != null) {
			GameManager.Instance.sceneSwitcher.OnLoadStarted += OnSceneLoadDidStarted;
			GameManager.Instance.sceneSwitcher.OnLevelLoaded += OnSceneLoadDidFinished;
		}
	}
	
	private void updateHintText ()
	{
		// Reschedules itself every 5 seconds through Invoke until canUpdateHint is cleared.
		if (hintText == null || canUpdateHint == false)
			return;
		
		int index = Random.Range (0, hintTexts.Count);
		string hintString = hintTexts [index].ToUpper ();
		hintText.text = hintString;
		Invoke ("updateHintText", 5.0f);
	}

	private IEnumerator updatePictorialHint (float time)
	{
		yield return new WaitForSeconds (time);

		if(canUpdateHint == false) {
			yield return null;
		}

		// Tutorial levels show one weapon-specific hint instead of cycling picture hints.
		if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
		{
			if (hintObjects != null) {
				// Hides the current hint, picks a random one (possibly the same), shows it and
				// repeats after 5 seconds.
				hintObjects [selectedHintIndex].SetActive (false);
				selectedHintIndex = Random.Range (0, hintObjects.Length);
				hintObjects [selectedHintIndex].SetActive (true);
				StartCoroutine ("updatePictorialHint", 5.0f);
			}
		}
		else
		{
            EnableWeaponTutorial(true);
        }
    }

	public void OnDestroy(){
		
		if (GameManager.Instance != null) {
			GameManager.Instance.sceneSwitcher.OnLoadStarted -= OnSceneLoadDidStarted;
			GameManager.Instance.sceneSwitcher.OnLevelLoaded -= OnSceneLoadDidFinished;
		}
	}
	
	public void OnSceneLoadDidStarted (string sceneName)
	{
		if (GameManager.Instance.pvpController.pvpSearchAnimRunning) {

			return;
		}
		if (animRunning) {
			return;
		}
		currentlyLoadingScene = sceneName;
		// Camera space is used when leaving or entering BaseBuilder.
		if (GameManager.Instance.sceneSwitcher.PreviousLoadedLevel () == "BaseBuilder" || curSceneName == "BaseBuilder") {
			MainCanvas.MainCanvasInstance.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			canvasSwitchedToCamera = true;
		}
		if (hintObjects.Length > 0) {
			hintObjects [selectedHintIndex].SetActive (false);
		}
		animRunning = true;
		canPlayDoorOpenAnim = false;
		anim.Play ("KM_Logo_Close_Anim");
        canUpdateHint = true;
        Invoke ("updateHintText", 1f);
        // Text hints begin after 1 second and picture hints after 1.15 seconds.
        selectedHintIndex = Random.Range (0, hintObjects.Length);
        StartCoroutine ("updatePictorialHint", 1.15f);
	}
	
	public void OnSceneLoadDidFinished (string sceneName)
	{
		if (GameManager.Instance.pvpController.pvpSearchAnimRunning) {
			return;
		}
		// For a manual campaign level, reaching Mission opens the door whatever name the load
		// started with.
		if (sceneName == "Mission" && GameManager.Instance.levelStates != null && GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL) {
			animRunning = false;
			canPlayDoorOpenAnim = true;
			return;
		}

		if (currentlyLoadingScene == sceneName) {
			animRunning = false;
			canPlayDoorOpenAnim = true;
		}
	}

	public void OnSceneLoadDidFinishedTemp (string sceneName)
	{
		if (currentlyLoadingScene == sceneName) {
			animRunning = false;
			canPlayDoorOpenAnim = true;
		}
	}

	private void PlayLogoOpenDoorAnimation ()
	{

		anim.Play ("KM_Logo_Open_Anim");
		hintText.text = string.Empty;
		if (hintObjects.Length > 0) {
			hintObjects [selectedHintIndex].SetActive (false);
		}
		selectedHintIndex = 0;
		canUpdateHint = false;
		// Stopping by name works because the hint coroutine is started by name in both places.
		StopCoroutine ("updatePictorialHint");
		if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
		{
			EnableWeaponTutorial(false);
		}
	}
	
	public void OnLogoRotateAnimDidCompleted ()
	{
		// Until the load-finished handler sets the flag, a finished rotation does nothing and the
		// door stays closed.
		if (canPlayDoorOpenAnim) {
			PlayLogoOpenDoorAnimation ();
		}
	}
	
	public void OnLogoDoorOpenAnimDidCompleted ()
	{
		if (GameManager.Instance.pvpController.pvpSearchAnimRunning) {
			return;
		}
		
		if (canvasSwitchedToCamera || currentlyLoadingScene == "BaseBuilder" || curSceneName == "BaseBuilder") {
			MainCanvas.MainCanvasInstance.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			canvasSwitchedToCamera = false;
		}
		GameManager.Instance.EnableSceneLoadAnim (false);
	}
	
	public void OnLogoDoorCloseAnimCompleted ()
	{
		// Rotation follows the close, and its completion decides whether the door may open.
		anim.Play ("KM_Logo_Rotate_Anim");
	}
	
	private void EnableWeaponTutorial(bool status)
    {
		// The hint is chosen by the current base name, and any other name shows none.
		if (GameManager.Instance.CurrentBaseName == "Knife_Tutorial")
		{
			knifeActionHint.SetActive(status);
		}
		else if (GameManager.Instance.CurrentBaseName == "ShoeKnife_Tutorial")
		{
			shoeKnifeActionHint.SetActive(status);
		}
		else if (GameManager.Instance.CurrentBaseName == "UmbrellaGun_Tutorial")
		{
			umbrellaGunActionHint.SetActive(status);
		}
		else if (GameManager.Instance.CurrentBaseName == "Gun_Tutorial")
		{
			gunActionHint.SetActive(status);
		}
		else if (GameManager.Instance.CurrentBaseName == "Rifle_Tutorial")
		{
			riffleActionHint.SetActive(status);
		}
		else if (GameManager.Instance.CurrentBaseName == "CufflinkMine_Tutorial")
		{
			cufflinMineActionHint.SetActive(status);
		}
	}
}
#pragma warning restore
