/*
 * Runs the base-builder's horizontal menu of ScrollMenuItem panels and the buttons that leave the
 * base. Swipes and taps change currentIndex in one of two ways. The normal way tweens the scroll
 * container's anchored position. When isRotatingMenu is set, panels are reordered as siblings and
 * a dummy placeholder animates the shift. Each finished move calls SetScrollItems, which rebuilds
 * the title, background, edit button, store and HUD panels from currentIndex. The movementFinished
 * flag blocks new moves while an animation runs and is set again through
 * Invoke("MovementFinished", 0.1f). Tutorial state, PvP gates, connectivity checks and analytics
 * events decide whether a tap goes through to the campaign map or a PvP level screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenuHandler : MonoBehaviour, IBeginDragHandler, IDragHandler
{
	/// <summary>
	/// currentIndex is used both as a position in this list and compared against each item's index
	/// field, so the two must agree for the right panel to be picked.
	/// </summary>
	public List<ScrollMenuItem> menuItems;
	/// <summary>
	/// Placeholder used only by the rotation coroutines. It sits at one end of the row and shrinks
	/// while the wrapped-around item grows.
	/// </summary>
	public GameObject dummyMenuItem;
	public GameObject MenuBg;
	public GameObject editModeButton;
	public GameObject scrollMenu;
	public Image dummyIcon;
	public Text menuItemName;
	/// <summary>
	/// Seconds for a one-step move. A non-rotating button jump multiplies it by the number of slots
	/// crossed.
	/// </summary>
	public float duration = 0.24f;
	public int currentIndex = 0;
	/// <summary>
	/// When true, MoveToBaseMode lights the base panel at once instead of 3.2 seconds later. Start
	/// sets it to true.
	/// </summary>
	public bool isFromStart = false;
	public bool isRotatingMenu = false;
	public ScrollMenuItem baseItem;
	public ScrollMenuItem storeItem;
	/// <summary>
	/// When true, StoreDidOpened resets the store to its default panel. Every button tap in
	/// MenuButtonClicked sets it back to true.
	/// </summary>
	public bool canOpenDefaultStoreMenu = true;
	/// <summary>
	/// False while a tween or rotation coroutine is moving the menu. Drags and button taps that
	/// would start a new move are ignored until MovementFinished runs.
	/// </summary>
	bool movementFinished = true;
	/// <summary>
	/// Reference point for the 30-pixel drag threshold in OnDrag.
	/// </summary>
	Vector2 prevTouchPosition;
	Vector2 _targetPosition;
	BaseBuilderOptionsController baseBuilderOptionsScript;
	CameraFollowAndZoom cameraFollowAndZoom;
	/// <summary>
	/// Holds the step count of the last click-driven rotation.
	/// </summary>
	private int noOfrotations = 1;
	/// <summary>
	/// Chosen in CampiaginButtonClicked. AlertCallBack reads it to decide between the level map and
	/// a PvP session.
	/// </summary>
	private bool campaignButtonTapped = false;

	void Start()
	{
		// Looks up a sibling object named "BaseBuilderOptions" under the parent. MoveToStoreMode,
		// AlertCallBack and PlayClick all use the result. If the name is absent, Find returns null
		// and the chained GetComponent call throws.
		baseBuilderOptionsScript = transform.parent.Find ("BaseBuilderOptions").GetComponent<BaseBuilderOptionsController> ();
		cameraFollowAndZoom = Camera.main.GetComponent<CameraFollowAndZoom> ();
		isFromStart = true;
        // The PvP arrow is enabled only when all three hold: base builder stage II is complete,
        // the campaign level is above pvpUnlockLevel, and the PvP tutorial is unfinished.
        if (GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII) {
            if (GameManager.Instance.gameSessionHandler.CurrentCampaignLevel > GameManager.Instance.skDataHolder.masterValues.pvpUnlockLevel) {
                if (!GameManager.Instance.gameSessionHandler.PVPTutorialFinished) {
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.EnablePVPArrow();
                }
            }
        }
	}

	#region Set Scroll Menu Items

	void OnEnable()
	{
		// Every time this object is enabled, the menu snaps back to the base item.
		MoveToBaseMode ();
	}

	void OnDisable()
	{
		MenuBg.SetActive (false);
	}

	public void MoveToBaseMode()
	{
        // While the PvP tutorial arrow is pending (see IsPvpTutorialCompleted), the menu keeps
        // whatever item it was on.
        if (!IsPvpTutorialCompleted())
        {
            return;
        }
		// The old item's panel is switched off before currentIndex changes. After the next line,
		// the index already points at the base item.
		menuItems [currentIndex].ItemPanelControl (false);
		currentIndex = baseItem.index;
		GameManager.Instance.isBaseModeActive = true;
		if (!isFromStart)
		{
			// Invoked by method name, so renaming EnableGlowRingWithDelay breaks this call without
			// a compile error.
			Invoke ("EnableGlowRingWithDelay", 3.2f);
		}
		else
		{
			menuItems [currentIndex].ItemPanelControl (true);
		}
		// Jumps straight to the base item's x with no tween.
		scrollMenu.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (baseItem.anchoredPositionX, 0);
		// Puts every panel back at its list position, undoing any sibling reordering left by
		// rotations or ToStoreSwitch.
		if (isRotatingMenu)
		{
			for (int i = 0; i < menuItems.Count; i++) 
			{
				menuItems [i].transform.SetSiblingIndex (i);
			}
		}
		menuItemName.text = menuItems [currentIndex].name;
		menuItemName.GetComponent<Animator> ().enabled = true;
		  // The raw item name is then replaced by a localization lookup keyed by the lowercased
		  // name. For example, an item named "Store" looks up "store". The same pattern repeats in
		  // ToStoreSwitch and SetScrollItems.
		  string tempStr = menuItems[currentIndex].name;
	      string tempStr1 = LocalizationManager.Instance.GetText(tempStr.ToLower());
	      menuItemName.text = tempStr1;
		MenuBg.SetActive (false);
		// The canvas is null-checked only here. Most other methods dereference MainCanvasInstance
		// directly.
		if (MainCanvas.MainCanvasInstance != null)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.shieldpanel.gameObject.SetActive (true);
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.honorPanel.gameObject.SetActive (true);

			if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView> ().timerRewardPanel != null) {
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView> ().timerRewardPanel.SetActive (true);
			}
		}
		editModeButton.SetActive (true);
	}

	void EnableGlowRingWithDelay()
	{
		menuItems[currentIndex].ItemPanelControl (true);
	}

	public void MoveToStoreMode()
	{
		// The store cannot open while the options report overlapping objects or the camera reports
		// an invalid elevator stop. The alert is the only effect.
		if (baseBuilderOptionsScript.overlapping || !cameraFollowAndZoom.elevator_stop_valid_pos)
		{
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert (alertMessage: "Invalid position of objects", positiveButton: "Adjust");
			return;
		}
		// The tap sound plays before the tutorial check, so it is heard even when the tutorial
		// swallows the tap.
		SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
			return;
		}
		// If the object was inactive, SetActive runs OnEnable, and so MoveToBaseMode,
		// synchronously. The store switch itself is deferred 0.1 s by name.
		gameObject.SetActive (true);
		baseBuilderOptionsScript.CancleOptionsClick ();
		Invoke ("ToStoreSwitch", 0.1f);
	}

	public void ToStoreSwitch()
	{
		// Clears the old panel, then selects the store item directly, with no animation.
		menuItems [currentIndex].ItemPanelControl (false);
		currentIndex = storeItem.index;
		menuItems [currentIndex].ItemPanelControl (true);
		if (isRotatingMenu)
		{
			scrollMenu.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (baseItem.anchoredPositionX, 0);
			for (int i = 0; i < menuItems.Count; i++) 
			{
				// Shifts each panel's sibling slot by the distance from base to store, so the
				// store lands in the slot the container is scrolled to. Example: base index 3 and
				// store index 4 give a shift of 1, so item 4 gets slot 3. A negative result wraps
				// as Count - 1 + index; with 7 items, -1 becomes 5.
				int index = i - (currentIndex - baseItem.index);
				if (index < 0) 
				{
					index = menuItems.Count - 1 + index;
				}
				menuItems [i].transform.SetSiblingIndex (index);
			}
		}
		else
		{
			// Without rotation, the container simply scrolls to the store item's x.
			scrollMenu.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (storeItem.anchoredPositionX, 0);
		}
		menuItemName.text = menuItems [currentIndex].name;
		menuItemName.GetComponent<Animator> ().enabled = true;
		  string tempStr = menuItems[currentIndex].name;
       	  string tempStr1 = LocalizationManager.Instance.GetText(tempStr.ToLower());
     	  menuItemName.text = tempStr1; 
		MenuBg.SetActive (true);
		StoreDidOpened ();
	}

	/// <summary>
	/// Always activates the store menu.
	/// </summary>
	public void StoreDidOpened()
	{
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.storeMenu.gameObject.SetActive (true);
		// While a tutorial is showing, the store is opened but not forced to its default panel, so
		// the tutorial's chosen panel stays.
		if(MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
		}
		else if (canOpenDefaultStoreMenu)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.storeMenu.GetComponent<StoreMenu> ().SetDefaultPanel ();
		}
	}

	/// <summary>
	/// Called after every completed move, and after a tutorial-handled tap, to derive the UI from
	/// currentIndex. On the base item, edit mode is available and the background is hidden. On any
	/// other item, the background is shown, the edit button hidden and isBaseModeActive cleared.
	/// </summary>
	public void SetScrollItems()
	{
		if (currentIndex != baseItem.index)
		{
			MenuBg.SetActive (true);
			editModeButton.SetActive (false);
			GameManager.Instance.isBaseModeActive = false;
		}
		else
		{
			MenuBg.SetActive (false);
			editModeButton.SetActive (true);
			GameManager.Instance.isBaseModeActive = true;
		}
		menuItemName.text = menuItems[currentIndex].name;
		menuItemName.GetComponent<Animator> ().enabled = true;
		    string tempStr = menuItems[currentIndex].name;
            string tempStr1 = LocalizationManager.Instance.GetText(tempStr.ToLower());
            menuItemName.text = tempStr1;
		// Each item receives the selected index so it can resize its own layout element.
		foreach (ScrollMenuItem item in menuItems) {
			item.UpdateLayoutElement (currentIndex);
		}
		// Landing on the store item by swipe or tap opens the store, just as MoveToStoreMode does.
		if (currentIndex == storeItem.index)
		{
			StoreDidOpened ();
		}
		if (currentIndex == baseItem.index)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.shieldpanel.gameObject.SetActive (true);
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.honorPanel.gameObject.SetActive (true);
			if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView> ().timerRewardPanel != null) {
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView> ().timerRewardPanel.SetActive (true);
			}
		}
		else
		{
			// Only the item right after the base turns the shield panel on. Other non-base items
			// leave it as it was, while the honor and timer panels are always hidden off the base.
			if (currentIndex == baseItem.index+1)
			{
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.shieldpanel.gameObject.SetActive (true);
			}
			if (MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView> ().timerRewardPanel != null) {
				MainCanvas.MainCanvasInstance.hudView.GetComponent<HudView> ().timerRewardPanel.SetActive (false);
			}
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.honorPanel.gameObject.SetActive (false);
		}
	}

	#endregion

	#region Dragging Functions

	/// <summary>
	/// The drag origin is recorded only when no move is running. Otherwise the last reference point
	/// from OnDrag is kept.
	/// </summary>
	public void OnBeginDrag (PointerEventData eventData)
	{
        if (!IsPvpTutorialCompleted())
        {
            return;
        }
		if (movementFinished)
		{
			prevTouchPosition = eventData.position;
		}
	}

	public void OnDrag (PointerEventData eventData)
	{
		// Every time the pointer travels more than 30 pixels from the reference point, the
		// reference resets and at most one step is taken. Example: moving from (100,200) to
		// (140,200) gives a magnitude of 40, so one step is taken. Steps made while an animation
		// is still running are dropped, but the reference still moves on.
		Vector2 direction = eventData.position - prevTouchPosition;
		if (direction.magnitude > 30)
		{
			prevTouchPosition = eventData.position;
			if (!movementFinished)
			{
				return;
			}
			UpdatePosition(direction);
		}
	}

	/// <summary>
	/// Only the sign of the horizontal component matters. Positive x selects the previous item and
	/// negative x the next one. For example, a direction of (1,40) passes the threshold in OnDrag
	/// and still steps back one item. A purely vertical drag moves nothing.
	/// </summary>
	void UpdatePosition(Vector2 direction)
	{
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
			return;
		}
		// Any open upgrade panel is closed before the menu moves.
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpgradePanelControl (false);
		int signedIndex = -1;
		// In rotating mode the container stays where it is and only siblings move, so the target x
		// stays at the current item's x.
		float targetPosX = menuItems[currentIndex].anchoredPositionX;
		float magnitude = direction.magnitude;
		// Cleared before the checks. Every branch that does not move sets it back to true so input
		// is not left locked.
		movementFinished = false;
		if (Mathf.Abs(direction.x) > 0)
		{
			if (direction.x > 0)
			{
				// Without rotation, the first item is a hard stop. With rotation, the index wraps
				// from 0 to the last item.
				if (currentIndex <= 0 && !isRotatingMenu)
				{
					movementFinished = true;
					return;
				}
				currentIndex--;
				if (currentIndex < 0)
				{
					currentIndex = menuItems.Count - 1;
				}
				if (isRotatingMenu)
				{
					// 2 and 4 are mode codes read by RotateMenu: 2 for a step back, 4 for a step
					// forward.
					signedIndex = 2;
				}
				else
				{
					targetPosX = menuItems[currentIndex].anchoredPositionX;
				}
			}
			else
			{
				// Without rotation, the last item is a hard stop. With rotation, the index wraps
				// to 0.
				if (currentIndex >= menuItems.Count - 1 && !isRotatingMenu)
				{
					movementFinished = true;
					return;
				}
				currentIndex++;
				if (currentIndex > menuItems.Count - 1)
				{
					currentIndex = 0;
				}
				if (isRotatingMenu)
				{
					signedIndex = 4;
				}
				else
				{
					targetPosX = menuItems[currentIndex].anchoredPositionX;
				}
			}
		}
		else
		{
			movementFinished = true;
		}
		if (movementFinished)
		{
			return;
		}
		// Keeps the container's current y so only x animates.
		_targetPosition = new Vector2 (targetPosX, scrollMenu.GetComponent<RectTransform>().anchoredPosition.y);
		if (isRotatingMenu)
		{
			StartCoroutine ("RotateMenu", signedIndex);
		}
		else
		{
			// The completion handler applies the new selection, unlocks input 0.1 s later and
			// destroys the tween. currentIndex already changed before the tween started.
			var tween = Go.to (scrollMenu.transform, duration, new GoTweenConfig ()
				.anchoredPosition (_targetPosition));

			tween.setOnCompleteHandler (e =>
				{
					SetScrollItems ();
					Invoke("MovementFinished", 0.1f);
					tween.destroy();
				}
			);
		}
	}

	/// <summary>
	/// Invoked by name 0.1 s after each move so a fast second input does not start on a
	/// half-settled layout.
	/// </summary>
	void MovementFinished()
	{
		movementFinished = true;
	}
	#endregion

	#region Button Click Events

	/// <summary>
	/// panelIndex is used as a list position, so a value outside menuItems throws.
	/// </summary>
	public void MenuButtonClicked(int  panelIndex)
	{
		MenuButtonClicked (menuItems [panelIndex]);
	}

	public void MenuButtonClicked(ScrollMenuItem item)
	{
        if (!IsPvpTutorialCompleted())
        {
            return;
        }
		SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");
		// Tapping the store item hides the tutorial arrow on certain store steps, before the
		// tutorial decides whether to swallow the tap.
		if(item.index == storeItem.index) {
			CheckForBaseBuilderArrow ();
		}
        CheckAndDisablePvpArrow();
		canOpenDefaultStoreMenu = true;
		// A tap the tutorial swallows only refreshes the UI for the unchanged currentIndex and
		// schedules an unlock. SKIP_TUTORIAL overrides the tutorial's decision.
		bool handledByTutorial = handleButtonsClickForTutorial(item.index);
		if (GameConstants.SKIP_TUTORIAL) {
			handledByTutorial = false;
		}
		if(handledByTutorial) {
			SetScrollItems ();
			Invoke("MovementFinished", 0.1f);
			return;
		}
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpgradePanelControl (false);
		// Re-tapping the selected item only closes the upgrade panel.
		if (currentIndex == item.index)
		{
			return;
		}
		if (!movementFinished)
		{
			return;
		}

        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        eventParams.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
        eventParams.Add("securityRoomLevel", GameManager.Instance.gameSessionHandler.FetchLevel());
        eventParams.Add("menuName", item.name);
        AnalyticsManager.FireAnalyticsEvent("base_menu_entry", eventParams);
		// A positive difference means the target sits at a lower index. Example: currentIndex 5
		// and a tap on item 2 give 3.
		int tempIndex = currentIndex - item.index;
		// Extra analytics fire for item indices 6, 4 and 5, each with its own event name and
		// parameters, after the generic base_menu_entry event.
		if (item.index == 6)
		{
            Dictionary<string, object> inventoryParams = new Dictionary<string, object>();
            inventoryParams.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            inventoryParams.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
            inventoryParams.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            inventoryParams.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
            inventoryParams.Add("drivenType", "inventoryMain");
            AnalyticsManager.FireAnalyticsEvent("inventory_tap", inventoryParams);
		}
		else if (item.index == 4)
		{
            Dictionary<string, object> storeParams = new Dictionary<string, object>();
            storeParams.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            storeParams.Add("playerLevel", GameManager.Instance.gameSessionHandler.level.ToString());
            storeParams.Add("securityRoomLevel", GameManager.Instance.gameSessionHandler.FetchLevel());
            storeParams.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
            storeParams.Add("drivenType", "Menu");
            AnalyticsManager.FireAnalyticsEvent("store_tab", storeParams);
		}
		else if (item.index == 5)
		{
            Dictionary<string, object> buildTapParams = new Dictionary<string, object>();
            buildTapParams.Add("tabName", item.name);
            AnalyticsManager.FireAnalyticsEvent("build_tap_tabSelected", buildTapParams);
		}
		movementFinished = false;
		float speedFactor = 1f;
		// A difference of 4, 5 or 6 becomes -3, -2 or -1, and -4, -5 or -6 becomes 3, 2 or 1. This
		// is the difference shifted by 7, so the ring turns at most three steps, matching the
		// shorter way around a ring of seven. Example: currentIndex 0 and target 5 give -5, which
		// becomes 2. RotateToMenuClicked then steps 0 to 6 to 5. A difference outside ±6 leaves
		// the factor at 1.
		if (isRotatingMenu)
		{
			if ((tempIndex >= -3 && tempIndex <= -1) || tempIndex >= 4)
			{
				if (tempIndex == 4)
				{
					speedFactor = -3;
				}
				else if (tempIndex == 5)
				{
					speedFactor = -2;
				}
				else if (tempIndex == 6)
				{
					speedFactor = -1;
				}
				else
				{
					speedFactor = tempIndex;
				}
			}
			else if ((tempIndex <= 3 && tempIndex >= 1) || tempIndex <= -4)
			{
				if (tempIndex == -4)
				{
					speedFactor = 3;
				}
				else if (tempIndex == -5)
				{
					speedFactor = 2;
				}
				else if (tempIndex == -6)
				{
					speedFactor = 1;
				}
				else
				{
					speedFactor = tempIndex;
				}
			}
			StartCoroutine ("RotateToMenuClicked", (int)speedFactor);
		}
		else
		{
			// The tween time grows with the distance. Example: a duration of 0.24 and three slots
			// apart give 0.72 s. Jumps of more than one slot first shrink the current item with
			// SetMinValues.
			float targetPosX = item.anchoredPositionX;
			if (tempIndex > 0)
			{
				speedFactor = tempIndex;
			}
			else if (tempIndex < 0)
			{
				speedFactor = -tempIndex;
			}
			if (speedFactor > 1)
			{
				menuItems [currentIndex].SetMinValues ();
			}
			_targetPosition = new Vector2 (targetPosX, scrollMenu.GetComponent<RectTransform>().anchoredPosition.y);
			var tween = Go.to (scrollMenu.transform, duration * speedFactor, new GoTweenConfig ()
				.anchoredPosition (_targetPosition));
			tween.setOnCompleteHandler (e => 
				{
					// currentIndex changes only when the tween completes, so during the slide it
					// still names the old item.
					currentIndex = item.index;
					SetScrollItems ();
					Invoke("MovementFinished", 0.1f);
					tween.destroy();
				}
			);
		}
		if (item.index == 3)
		{
			if (!GameManager.Instance.gameSessionHandler.ActiveBase)
			{
				ChangeButtonPosition (true);
			}
		}
	}

	/// <summary>
	/// Returns true when a tutorial is showing and the tapped item is not the one the current step
	/// expects. Items 0, 2 and 3 are always blocked, and 6 is blocked on every step. Item 1 passes
	/// only on "Revenge-PVP", where it also hides the arrow. Item 4 passes only on
	/// "Intel-Shortage", and item 5 only on the six store-open steps. With no tutorial showing, or
	/// for an index above 6, the result is false.
	/// </summary>
	bool handleButtonsClickForTutorial(int index) {
		switch (index) {
		case 0:
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
				return true;
			}
			break;
		case 1:
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
				string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
				if (!location.Equals ("Revenge-PVP")) {
					return true;
				}
                if(MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.activeInHierarchy)
                {
                    MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DisableArrow();
                }
			}
			break;
		case 2:
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
					return true;
			}
			break;
		case 3:
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
					return true;
			}
			break;
		case 4:
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
				string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
				if (!location.Equals ("Intel-Shortage")) {
					return true;
				}
			}
			break;
		case 5:
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
				string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
				if (!location.Equals ("StoreTurrent-Open") && !location.Equals ("StoreComputer-Open") && !location.Equals ("StoreServer-Open") &&
				    !location.Equals ("StoreAgent-Open") && !location.Equals ("StoreRoom-Open") && !location.Equals ("StoreStairCase-Open")) {
					return true;
				}
			}
			break;
		case 6:
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
				string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
					return true;
			}
			break;
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Unsubscribes itself first so each alert triggers it once. The right button reloads the saved
	/// base session and then goes to the campaign map or a PvP session, based on
	/// campaignButtonTapped. The other button saves through the options script.
	/// </summary>
	void AlertCallBack(bool isRightButton, bool isBack)
	{
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= AlertCallBack;
		if (isRightButton)
		{
			GameManager.Instance.gameSessionHandler.ReloadGameBaseSession ();
			if (campaignButtonTapped)
			{
				GameManager.Instance.LoadScene ("LevelMapScene", levelType: LOADED_LEVEL_TYPE.NONE);
			}
			else
			{
				LoadRandomPvPSession ();
			}
		}
		else if(baseBuilderOptionsScript != null)
		{
			baseBuilderOptionsScript.SaveClick ();
		}
	}

	void ShowBaseSaveWarningAlert()
	{
		GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert (LocalizationManager.Instance.GetText ("saveBase").ToUpper(), LocalizationManager.Instance.GetText ("exitWithoutSave").ToUpper(), LocalizationManager.Instance.GetText ("save").ToUpper(), LocalizationManager.Instance.GetText ("continue").ToUpper(), alertType: AlertType.NormalOkCancelAlert);
		   		
		// The handler is attached after the alert is shown, and AlertCallBack detaches it.
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += AlertCallBack;
	}

	public void CampiaginButtonClicked()
	{
        if (!IsPvpTutorialCompleted())
        {
            return;
        }
		SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");
		// During a tutorial, the campaign button works only on the "Campaign-Button" step, which
		// it dismisses. Every other step swallows the tap.
		if (!GameConstants.SKIP_TUTORIAL && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
			string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
			if (location.Equals ("Campaign-Button")) {
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally ();
			}
			else {
				return;
			}
		}
		campaignButtonTapped = true;
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
        eventParams.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        eventParams.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
        eventParams.Add("timeSpent", string.Empty + MainCanvas.MainCanvasInstance.baseBuilderUiHandler.baseTimer);
        eventParams.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        eventParams.Add("location", "Campaign");
        eventParams.Add("navigate_exit", "BaseBuilder");
        AnalyticsManager.FireAnalyticsEvent("navigate_entry", eventParams);

		// The play type is set and the session saved and uploaded before the level map scene
		// loads.
		GameManager.Instance.gamePlayType = GamePlayType.Campaign;
		GameManager.Instance.gameSessionHandler.SaveAndUploadSession (false, false);
		GameManager.Instance.LoadScene ("LevelMapScene", levelType: LOADED_LEVEL_TYPE.NONE);
	}

	/// <summary>
	/// Detaches itself first. When status is false, the shield is disabled and LoadPvPSession runs
	/// its gates again.
	/// </summary>
	public void PvpAlertCallBack(bool status, bool isBack)
	{
		GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction -= PvpAlertCallBack;

		if (!status)
		{
			GameManager.Instance.gameSessionHandler.DisableShieldForRaid ();
			LoadPvPSession ();
		}
	}

	/// <summary>
	/// Gate order for PvP: the tutorial step, then energy (skipped in campaign test play), then the
	/// shield prompt.
	/// </summary>
	public void LoadPvPSession()
	{
		SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");
        // During a tutorial, only the "PVP-Open" step gets past this point.
        if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
        {
            string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
            if (!location.Equals("PVP-Open")) 
            {
                return;
            }
        }

		long shieldTime = GameManager.Instance.gameSessionHandler.shieldEndTime;
		long currTime = ServerTimer.Instance.ServerTimeStamp;
		// A positive difference means the shield's end time is still ahead of the server clock.
		long diffTime = shieldTime - currTime;
		if(GameManager.Instance.gamePlayType != GamePlayType.CampaignTestPlay) {
			if (GameManager.Instance.gameSessionHandler.energyController.CurrentEnergy == 0) {

				// With no energy, an energy panel is loaded from Resources, parented to the main
				// canvas without keeping world position, and the session does not start.
				GameObject noEnergypopup = (GameObject)Instantiate (Resources.Load (
					                          "Prefabs/Ingame_Prefabs/UI/Panels/" + 
					                          "EnergyPanel"));
				noEnergypopup.transform.SetParent (MainCanvas.MainCanvasInstance.transform, false);
				return;
			}
		}
		// The shield warning appears only after the PvP tutorial is finished. Whatever
		// SKIP_TUTORIAL holds, every other case reaches LoadRandomPvPSession.
		if (diffTime > 0 && GameManager.Instance.gameSessionHandler.PVPTutorialFinished) {
			GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert (LocalizationManager.Instance.GetText ("activeShield").ToUpper(), LocalizationManager.Instance.GetText ("canDisableShield").ToUpper(), LocalizationManager.Instance.GetText ("yes").ToUpper(), LocalizationManager.Instance.GetText ("no").ToUpper(), alertType: AlertType.NormalOkCancelAlert);
			GameManager.Instance.uiManager.AlertControllerInstance.AlertDismissAction += PvpAlertCallBack;
		} else {
			// An unfinished PvP tutorial is played from the level screen that this opens.
			if (!GameConstants.SKIP_TUTORIAL) {
				LoadRandomPvPSession ();
			} else {
                if (GameConstants.SKIP_TUTORIAL) {
					LoadRandomPvPSession ();
				}
                else
                {
                    string tempStr = LocalizationManager.Instance.GetText ("unlocksAfterCampaign").ToUpper();
                    tempStr = tempStr.Replace("#", GameManager.Instance.skDataHolder.masterValues.pvpUnlockLevel.ToString());
                    GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText ("locked").ToUpper(), tempStr, positiveButton: LocalizationManager.Instance.GetText ("okay").ToUpper()); 
                }
			}
		}
	}

    /// <summary>
    /// Logs the navigation, hides the PvP arrow, and then either warns about the missing connection
    /// or opens the PvP level screen. The no-internet alert applies only at base builder stage II.
    /// At other stages, the screen opens even when offline.
    /// </summary>
    public void LoadRandomPvPSession()
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
        eventParams.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
        eventParams.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
        eventParams.Add("timeSpent", string.Empty + MainCanvas.MainCanvasInstance.baseBuilderUiHandler.baseTimer);
        eventParams.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
        eventParams.Add("location", "pvp");
        eventParams.Add("navigate_exit", "BaseBuilder");
        AnalyticsManager.FireAnalyticsEvent("navigate_entry", eventParams);

        CheckAndDisablePvpArrow();
        if(!InternetValidator.Instance.IsInternetAvailable && GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII)
        {
            Dictionary<string, object> pvpNoInternetParams = new Dictionary<string, object>();
            pvpNoInternetParams.Add("playerLevel", string.Empty + GameManager.Instance.gameSessionHandler.level);
            pvpNoInternetParams.Add("campaignLevel", string.Empty + GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
            pvpNoInternetParams.Add("securityRoomLevel", string.Empty + GameManager.Instance.gameSessionHandler.FetchLevel());
            pvpNoInternetParams.Add("badgeCount", string.Empty + GameManager.Instance.gameSessionHandler.badges);
            pvpNoInternetParams.Add("honorPoints", string.Empty + GameManager.Instance.gameSessionHandler.honorPoints);
            pvpNoInternetParams.Add("intelCount", string.Empty + GameManager.Instance.gameSessionHandler.intel);
            pvpNoInternetParams.Add("location", "pvp");
            AnalyticsManager.FireAnalyticsEvent("pvp_No_Internet", pvpNoInternetParams);
            GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("noInternet").ToUpper(),
                LocalizationManager.Instance.GetText("checkNetwork").ToUpper(), positiveButton: LocalizationManager.Instance.GetText ("okay").ToUpper());
        } else
        {
            GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
            GameManager.Instance.gamePlayType = GamePlayType.PVP;
            GameObject levelScreen = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2");
            // The new screen takes the HUD's sibling index, so if it was created after the HUD, it
            // ends up just before the HUD in draw order.
            levelScreen.transform.SetSiblingIndex(MainCanvas.MainCanvasInstance.hudView.transform.GetSiblingIndex());
            levelScreen.GetComponent<LevelScreen>().Init();
        }
    }

    public void ArmoryButtonClick()
    {
        GameManager.Instance.uiManager.CreateScreen("Upgarde/ArmoryPanel", false);
    }

	/// <summary>
	/// Hides the arrow only at stage II while the PvP tutorial is unfinished and the arrow is
	/// visible.
	/// </summary>
	public void CheckAndDisablePvpArrow(){
		if(GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageII 
            && !GameManager.Instance.gameSessionHandler.PVPTutorialFinished && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.activeInHierarchy) {
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.SetActive (false);	
			}
	}

	public bool IsPvpTutorialCompleted(){
		if (GameManager.Instance.gameSessionHandler == null || GameManager.Instance.gameSessionHandler.gameSession == null) {
			return true;
		}
		if(MainCanvas.MainCanvasInstance.baseBuilderUiHandler == null || MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController == null)
		{
			return true;
		}
		if (GameManager.Instance != null && InternetValidator.Instance.IsInternetAvailable && GameManager.Instance.gameSessionHandler.gameSession.BBCompletedStage == GameSession.BaseBuilderStages.StageI
            && !GameManager.Instance.gameSessionHandler.PVPTutorialFinished 
            && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.activeInHierarchy) {

			if(MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.activeInHierarchy && MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.activeInHierarchy) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Hides the tutorial arrow when the current step is one of four store-open steps.
	/// </summary>
	public void CheckForBaseBuilderArrow() {
		if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) {
			string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
			if (location.Equals ("StoreTurrent-Open") || location.Equals ("StoreServer-Open") ||
			    location.Equals ("StoreAgent-Open") || location.Equals ("StoreStairCase-Open")) {
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.arrow.SetActive (false);
			}
		}
	}
	#endregion

	#region Menu Rotation UI

	/// <summary>
	/// Animates one wrap-around step after UpdatePosition has already changed currentIndex. For
	/// mode 2, the item three below currentIndex, or four above when it is below 3, moves to the
	/// front at zero width while the dummy shows its icon at the back. For example, currentIndex 1
	/// picks item 5. Mode 4 mirrors this: for example, currentIndex 0 picks item 3, which moves to
	/// the back.
	/// </summary>
	IEnumerator RotateMenu(int targetIndex)
	{
		float width = menuItems [0].minPreferredWidth;
		int index = -1;
		if (targetIndex == 2)
		{
			if (currentIndex >= 3)
			{
				index = currentIndex - 3;
			}
			else if (currentIndex <= 2)
			{
				index = currentIndex + 4;
			}
			dummyMenuItem.transform.SetAsLastSibling ();
			dummyMenuItem.GetComponent<LayoutElement> ().preferredWidth = width;
			dummyIcon.sprite = menuItems [index].menuIcon.sprite;
			menuItems [index].transform.SetAsFirstSibling ();
			menuItems [index].GetComponent<LayoutElement> ().preferredWidth = 0;
		}
		else if (targetIndex == 4)
		{
			if (currentIndex >= 4)
			{
				index = currentIndex - 4;
			}
			else if (currentIndex <= 3)
			{
				index = currentIndex + 3;
			}
			dummyMenuItem.transform.SetAsFirstSibling ();
			dummyMenuItem.GetComponent<LayoutElement> ().preferredWidth = width;
			dummyIcon.sprite = menuItems [index].menuIcon.sprite;
			menuItems [index].transform.SetAsLastSibling ();
			menuItems [index].GetComponent<LayoutElement> ().preferredWidth = 0;
		}
		dummyMenuItem.SetActive (true);
		// Widths cross-fade over the duration. Example: with a duration of 0.24 s, a width of 100
		// and a 0.06 s frame, the timer reaches 0.18, so the item is 25 wide and the dummy 75.
		float timer = duration;
		while (timer > 0)
		{
			yield return new WaitForEndOfFrame ();
			timer -= Time.deltaTime;
			float value = (timer / duration) * width;
			menuItems [index].GetComponent<LayoutElement> ().preferredWidth = width - value;
			dummyMenuItem.GetComponent<LayoutElement> ().preferredWidth = value;
		}
		dummyMenuItem.SetActive (false);
		// Refresh and unlock happen only after the animation, so input stays blocked for the whole
		// step.
		SetScrollItems ();
		Invoke ("MovementFinished", 0.1f);
	}

	/// <summary>
	/// Shrinks the current item, then takes count single steps. A positive count steps currentIndex
	/// down and a negative count steps it up, each wrapping around the list. Each step waits for
	/// its nested ContinuousRotation, so the total time is the step count times the duration.
	/// </summary>
	IEnumerator RotateToMenuClicked(int count)
	{
		menuItems [currentIndex].SetMinValues ();
		if (count > 0)
		{
			noOfrotations = count;
			while (count > 0)
			{
				count--;
				currentIndex--;
				if (currentIndex < 0)
				{
					currentIndex = menuItems.Count - 1;
				}
				yield return ContinuousRotation (true);
			}
		}
		else if (count < 0)
		{
			noOfrotations = -count;
			while (count < 0)
			{
				count++;
				currentIndex++;
				if (currentIndex >= menuItems.Count)
				{
					currentIndex = 0;
				}
				yield return ContinuousRotation (false);
			}
		}
		SetScrollItems ();
		Invoke ("MovementFinished", 0.1f);
	}

	/// <summary>
	/// Performs the same single-step sibling swap and cross-fade as RotateMenu, with true matching
	/// mode 2. It leaves the refresh and unlock to its caller, so several steps can be chained.
	/// </summary>
	IEnumerator ContinuousRotation(bool moveRight)
	{
		float width = menuItems [0].minPreferredWidth;
		int index = -1;
		if (moveRight)
		{
			if (currentIndex >= 3)
			{
				index = currentIndex - 3;
			}
			else if (currentIndex <= 2)
			{
				index = currentIndex + 4;
			}
			dummyMenuItem.transform.SetAsLastSibling ();
			dummyMenuItem.GetComponent<LayoutElement> ().preferredWidth = width;
			dummyIcon.sprite = menuItems [index].menuIcon.sprite;
			menuItems [index].transform.SetAsFirstSibling ();
			menuItems [index].GetComponent<LayoutElement> ().preferredWidth = 0;
		}
		else
		{
			if (currentIndex >= 4)
			{
				index = currentIndex - 4;
			}
			else if (currentIndex <= 3)
			{
				index = currentIndex + 3;
			}
			dummyMenuItem.transform.SetAsFirstSibling ();
			dummyMenuItem.GetComponent<LayoutElement> ().preferredWidth = width;
			dummyIcon.sprite = menuItems [index].menuIcon.sprite;
			menuItems [index].transform.SetAsLastSibling ();
			menuItems [index].GetComponent<LayoutElement> ().preferredWidth = 0;
		}
		dummyMenuItem.SetActive (true);
		float timer = duration;
		while (timer > 0)
		{
			yield return new WaitForEndOfFrame ();
			timer -= Time.deltaTime;
			float value = (timer / duration) * width;
			menuItems [index].GetComponent<LayoutElement> ().preferredWidth = width - value;
			dummyMenuItem.GetComponent<LayoutElement> ().preferredWidth = value;
		}
		dummyMenuItem.SetActive (false);
	}

	#endregion

	#region Play Btn Click
	/// <summary>
	/// The play button only triggers the options script's save.
	/// </summary>
	public void PlayClick()
	{
		baseBuilderOptionsScript.SaveClick();
	}

	public void ChnageSvaeImage(string name){
		if(name.Equals("Save")){
		}
	}
	#endregion

	public void ChangeButtonPosition(bool isAbove){
	}
}
