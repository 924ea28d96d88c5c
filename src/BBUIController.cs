/*
 * Drives the base-builder editing side panel: a selection panel slides in when the rooms button is
 * pressed and slides back out after a choice, and the editingRooms flag decides whether the rooms
 * list or the assets list is shown inside it. Switching mode updates the label and the layout
 * handler's edit mode on the BaseBuilderLoader singleton, then closes an open panel. Picking an
 * entry asks that handler to create the room or element before the panel is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;

public class BBUIController : MonoBehaviour
{
	public Transform AssetsSelection;

	public GameObject RoomsSelectionButton;
	public GameObject RoomsPanel;
	public GameObject AssetsPanel;
	public GameObject deleteOption;

	public Text RoomsText;

	private GameObject objectToDelete;

	private Lift validLiftCheck;

	//To check whether rooms mode is on
	private bool editingRooms = true;


	void Awake()
	{
		// Hidden at start so the delete prompt appears only after DeleteChamber stores a target.
		deleteOption.SetActive(false);
	}

	#region BUTTON_CONTROLS

	public void OnClickedRoomSelectionButton()
	{
		RoomsSelectionButton.SetActive(false);
		AssetsSelection.gameObject.SetActive(true);

		// The panel contents follow the current mode; editingRooms starts true, so the first open
		// shows the rooms list.
		if(editingRooms)
		{
			OnClickedMoveRoomsButton();
		}else{
			OnClickedMoveAssetsButton();
		}

		// Tweens x to 0 over half a second and keeps the current y; DismissSelectionPanel moves it
		// back to -250, so these two x values are the open and closed positions.
		GoTween t = Go.to(AssetsSelection,0.5f,new GoTweenConfig()
					  .anchoredPosition(new Vector3(0f,AssetsSelection.GetComponent<RectTransform>().anchoredPosition.y))
					  );
		t.setOnCompleteHandler((x)=>{
			RoomsSelectionButton.SetActive(false);
		});
		t.autoRemoveOnComplete = true;
	}

	public void OnClickedMoveRoomsButton()
	{
		RoomsPanel.SetActive(true);
		AssetsPanel.SetActive(false);
	}

	public void OnClickedMoveAssetsButton()
	{
		RoomsPanel.SetActive(false);
		AssetsPanel.SetActive(true);
	}

	public void DismissSelectionPanel()
	{
		GoTween t = Go.to(AssetsSelection,0.5f,new GoTweenConfig()
					  .anchoredPosition(new Vector3(-250f,AssetsSelection.GetComponent<RectTransform>().anchoredPosition.y)));
		t.autoRemoveOnComplete = true;
		// Deactivation waits for the slide-out to finish so the panel stays visible while it
		// moves; both lists are hidden so the next open picks one again by mode.
		t.setOnCompleteHandler((x)=>{
			AssetsSelection.gameObject.SetActive(false);
			RoomsSelectionButton.SetActive(true);

			RoomsPanel.SetActive(false);
			AssetsPanel.SetActive(false);
		});
	}

	public void OnClickedSwitchRoomsButton()
	{
		editingRooms = !editingRooms;

		//Change mode to presets/rooms mode
		if(editingRooms)
		{
			RoomsText.text = LocalizationManager.Instance.GetText ("rooms").ToUpper ();

			BaseBuilderLoader.Instance.roomLayoutHandler.layOutMode = LayoutEditMode.Rooms;

		}else{
			RoomsText.text = LocalizationManager.Instance.GetText ("roomProps").ToUpper ();

			BaseBuilderLoader.Instance.roomLayoutHandler.layOutMode = LayoutEditMode.RoomProps;
		}

		// Closing an open panel makes it reopen with the list for the new mode.
		if(AssetsSelection.gameObject.activeInHierarchy)
		{
			DismissSelectionPanel();
		}

	}

	public void OnRoomPropSelected(string id)
	{
		BaseBuilderLoader.Instance.roomLayoutHandler.CreateRoomElement(id);
		DismissSelectionPanel();
	}

	public void OnRoomSelected(string id)
	{
		BaseBuilderLoader.Instance.roomLayoutHandler.CreateRoom(id);
		DismissSelectionPanel();
	}

	public void SaveSession()
	{
		BaseBuilderLoader.Instance.SaveGameSeesion();
	}

	public void DeleteChamber(GameObject chamberObject)
	{
		// Held until the prompt is answered; a later call replaces the stored target.
		objectToDelete = chamberObject;

		deleteOption.SetActive(true);
	}

	public void DeleteButtonUIControl(bool delete)
	{
	}

	#endregion
}
