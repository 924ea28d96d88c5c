/*
 * Fills the store's scrolling list with item cells for one tab at a time. StoreMenu calls
 * ReloadStoreForType, and this class calls back into StoreMenu to highlight tab buttons. Each
 * reload first deletes the previous cells. It then builds one prefab instance per item whose
 * storeVisibility is 1, taking the items from GameManager's data holder. While a tutorial is
 * showing, setTutorialScrollViewOffset picks the tab from the current tutorial step and scrolls to
 * a given cell. Disabling the screen clears the cells and resets the menu's storeType to kNone.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StoreItemsScreen : MonoBehaviour
{
	/// <summary>
	/// Template cell. Its parent is the container for every generated cell, and it stays hidden
	/// after Start and after each reload.
	/// </summary>
	public GameObject itemCell;

	/// <summary>
	/// Shown when the chosen source list is empty and hidden otherwise.
	/// </summary>
	public GameObject noItemFoundText;

	/// <summary>
	/// Scrolled horizontally by EnableTutorialItem to bring a given cell into view.
	/// </summary>
	public RectTransform storeContent;

	private void Start()
	{
		// Registers this screen as the menu's storeView, which StoreMenu uses for every reload
		// outside the tutorial path.
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.storeMenu.GetComponent<StoreMenu>().storeView = this;
		itemCell.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Tutorial entry point, called from StoreMenu.SetDefaultPanel. It maps the current step's
	/// location to a tab, dismisses the tutorial overlay, highlights the tab button, reloads the
	/// list and, for two steps, scrolls to a cell. A location matching none of the four branches
	/// changes nothing.
	/// </summary>
	public void setTutorialScrollViewOffset()
	{
		if (MainCanvas.MainCanvasInstance != null)
		{
			string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
			if (location.Equals("StoreAgent-Open"))
			{
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
				// setTabIntutorial only swaps button sprites; the reload on the next line fills
				// the list.
				base.transform.parent.GetComponent<StoreMenu>().setTabIntutorial(base.transform.parent.GetComponent<StoreMenu>().defenseButton);
				ReloadStoreForType(StoreCurrentScreenType.kDefence);
			}
			else if (location.Equals("StoreComputer-Open") || location.Equals("StoreServer-Open"))
			{
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
				base.transform.parent.GetComponent<StoreMenu>().setTabIntutorial(base.transform.parent.GetComponent<StoreMenu>().resourcesButton);
				ReloadStoreForType(StoreCurrentScreenType.kResources);
			}
			else if (location.Equals("StoreRoom-Open"))
			{
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
				base.transform.parent.GetComponent<StoreMenu>().setTabIntutorial(base.transform.parent.GetComponent<StoreMenu>().roomsButton);
				ReloadStoreForType(StoreCurrentScreenType.kRooms);
				// Index 2 scrolls the content left by two cell widths.
				EnableTutorialItem(2);
			}
			else if (location.Equals("StoreStairCase-Open"))
			{
				MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.DismissTutorialViewExternally();
				base.transform.parent.GetComponent<StoreMenu>().setTabIntutorial(base.transform.parent.GetComponent<StoreMenu>().portalsButton);
				ReloadStoreForType(StoreCurrentScreenType.kPortals);
				EnableTutorialItem(1);
			}
		}
	}

	/// <summary>
	/// Walks the container's children from last to first and stops before index 0, so the first
	/// child is kept. Object.Destroy takes effect at the end of the frame, so the old cells still
	/// count as children while new ones are added in the same frame.
	/// </summary>
	private void CleanStorePanel()
	{
		int childCount = itemCell.transform.parent.transform.childCount;
		for (int i = childCount - 1; i > 0; i--)
		{
			UnityEngine.Object.Destroy(itemCell.transform.parent.transform.GetChild(i).gameObject);
		}
	}

	private void OnDisable()
	{
		CleanStorePanel();
		// Resetting to kNone makes a later StoreMenu.SetDefaultPanel outside the tutorial fall
		// through to the rooms tab.
		MainCanvas.MainCanvasInstance.baseBuilderUiHandler.storeMenu.GetComponent<StoreMenu>().storeType = StoreCurrentScreenType.kNone;
	}

	/// <summary>
	/// Rebuilds the list for one tab. kOffers, kNone and any other value hit no case, so the panel
	/// is only cleared and noItemFoundText keeps its previous state.
	/// </summary>
	public void ReloadStoreForType(StoreCurrentScreenType type)
	{
		CleanStorePanel();
		switch (type)
		{
		case StoreCurrentScreenType.kRooms:
		{
			List<SKRoomModal> roomsInfo = GameManager.Instance.skDataHolder.roomsInfo;
			List<SKSpecialRoomModal> specialRoomsInfo = GameManager.Instance.skDataHolder.specialRoomsInfo;
			// Plain rooms and special rooms are merged into one base-type list, plain rooms first,
			// so both kinds appear in one pass.
			List<SKBaseModal> rooms = new List<SKBaseModal>();
			foreach (SKRoomModal room in roomsInfo)
			{
				rooms.Add(room);
			}
			foreach (SKSpecialRoomModal specialRoom in specialRoomsInfo)
			{
				rooms.Add(specialRoom);
			}
			for (int i = 0; i < rooms.Count; i++)
			{
				if (rooms[i].storeVisibility == 1)
				{
					GameObject cell = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/StoreRoom")) as GameObject;
					// SetParent keeps world position by default, so the next two lines force local
					// z to 0 and local scale to one, making the cell sit flat in the layout.
					cell.transform.SetParent(itemCell.transform.parent.transform);
					cell.GetComponent<RectTransform>().localPosition = new Vector3(cell.GetComponent<RectTransform>().localPosition.x, cell.GetComponent<RectTransform>().localPosition.y, 0f);
					cell.GetComponent<RectTransform>().localScale = Vector3.one;
					cell.GetComponent<StoreItem>().Init(rooms[i]);
					if (cell.GetComponent<StoreItem>().useButton != null)
					{
						// Room cells have their use button hidden whenever the prefab has one.
						cell.GetComponent<StoreItem>().useButton.gameObject.SetActive(false);
					}
				}
			}
			if (roomsInfo.Count > 0)
			{
				noItemFoundText.SetActive(false);
			}
			else
			{
				noItemFoundText.SetActive(true);
			}
			itemCell.gameObject.SetActive(false);
			break;
		}
		case StoreCurrentScreenType.kResources:
		{
			List<SKResourceObjModal> resourceObjects = null;
			// During the tutorial the unsorted resourceObjects list is used; otherwise
			// sortedResourceObjects() supplies the order.
			resourceObjects = ((!MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing) ? GameManager.Instance.skDataHolder.sortedResourceObjects() : GameManager.Instance.skDataHolder.resourceObjects);
			for (int i = 0; i < resourceObjects.Count; i++)
			{
				// This reads resourceObjects[i], so the cells follow the order of the chosen list.
				if (resourceObjects[i].storeVisibility == 1)
				{
					// Resource cells share the StoreDefence prefab.
					GameObject cell = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/StoreDefence")) as GameObject;
					cell.transform.SetParent(itemCell.transform.parent.transform);
					cell.GetComponent<RectTransform>().localPosition = new Vector3(cell.GetComponent<RectTransform>().localPosition.x, cell.GetComponent<RectTransform>().localPosition.y, 0f);
					cell.GetComponent<RectTransform>().localScale = Vector3.one;
					cell.GetComponent<StoreItem>().Init(resourceObjects[i]);
				}
			}
			if (resourceObjects.Count > 0)
			{
				noItemFoundText.SetActive(false);
			}
			else
			{
				noItemFoundText.SetActive(true);
			}
			itemCell.gameObject.SetActive(false);
			break;
		}
		case StoreCurrentScreenType.kPortals:
		{
			List<SKPortalModel> portals = GameManager.Instance.skDataHolder.portalsInfo;
			for (int i = 0; i < portals.Count; i++)
			{
				if (GameManager.Instance.skDataHolder.portalsInfo[i].storeVisibility == 1)
				{
					GameObject cell = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/StorePortal")) as GameObject;
					cell.transform.SetParent(itemCell.transform.parent.transform);
					cell.GetComponent<RectTransform>().localPosition = new Vector3(cell.GetComponent<RectTransform>().localPosition.x, cell.GetComponent<RectTransform>().localPosition.y, 0f);
					cell.GetComponent<RectTransform>().localScale = Vector3.one;
					cell.GetComponent<StoreItem>().Init(GameManager.Instance.skDataHolder.portalsInfo[i]);
				}
			}
			// The empty-text test uses the full list count, not the number of visible items, so a
			// list where every storeVisibility differs from 1 shows no cells and no message.
			if (portals.Count > 0)
			{
				noItemFoundText.SetActive(false);
			}
			else
			{
				noItemFoundText.SetActive(true);
			}
			itemCell.gameObject.SetActive(false);
			break;
		}
		case StoreCurrentScreenType.kGuards:
		{
			// Guard cells are built from guardsInfo, while the empty-text check below reads
			// defenceItems.
			List<SKDefenseObjModal> defenceItems = GameManager.Instance.skDataHolder.defenceItems;
			for (int i = 0; i < GameManager.Instance.skDataHolder.guardsInfo.Count; i++)
			{
				if (GameManager.Instance.skDataHolder.guardsInfo[i].storeVisibility == 1)
				{
					GameObject cell = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/StoreDefence")) as GameObject;
					cell.transform.SetParent(itemCell.transform.parent.transform);
					cell.GetComponent<RectTransform>().localPosition = new Vector3(cell.GetComponent<RectTransform>().localPosition.x, cell.GetComponent<RectTransform>().localPosition.y, 0f);
					cell.GetComponent<RectTransform>().localScale = Vector3.one;
					cell.GetComponent<StoreItem>().Init(GameManager.Instance.skDataHolder.guardsInfo[i]);
				}
			}
			if (defenceItems.Count > 0)
			{
				noItemFoundText.SetActive(false);
			}
			else
			{
				noItemFoundText.SetActive(true);
			}
			itemCell.gameObject.SetActive(false);
			break;
		}
		case StoreCurrentScreenType.kDecors:
		{
			List<SKStaticObjModal> staticObjects = GameManager.Instance.skDataHolder.staticObjects;
			for (int i = 0; i < staticObjects.Count; i++)
			{
				if (GameManager.Instance.skDataHolder.staticObjects[i].storeVisibility == 1)
				{
					// Decor cells reuse the StorePortal prefab.
					GameObject cell = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/StorePortal")) as GameObject;
					cell.transform.SetParent(itemCell.transform.parent.transform);
					cell.GetComponent<RectTransform>().localPosition = new Vector3(cell.GetComponent<RectTransform>().localPosition.x, cell.GetComponent<RectTransform>().localPosition.y, 0f);
					cell.GetComponent<RectTransform>().localScale = Vector3.one;
					cell.GetComponent<StoreItem>().Init(GameManager.Instance.skDataHolder.staticObjects[i]);
				}
			}
			if (staticObjects.Count > 0)
			{
				noItemFoundText.SetActive(false);
			}
			else
			{
				noItemFoundText.SetActive(true);
			}
			itemCell.gameObject.SetActive(false);
			break;
		}
		case StoreCurrentScreenType.kDefence:
		{
			// The scroll to index 0 for this tutorial step happens before the cells are created;
			// it only resets the content's x position.
			if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
			{
				string location = MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.currentTutorialStep.location;
				if (location.Equals("StoreTurrent-Defence"))
				{
					EnableTutorialItem(0);
				}
			}
			// Guards are added first, then defence items, so both lists share one scrolling row in
			// that order.
			for (int i = 0; i < GameManager.Instance.skDataHolder.guardsInfo.Count; i++)
			{
				if (GameManager.Instance.skDataHolder.guardsInfo[i].storeVisibility == 1)
				{
					GameObject cell = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/StoreDefence")) as GameObject;
					cell.transform.SetParent(itemCell.transform.parent.transform);
					cell.GetComponent<RectTransform>().localPosition = new Vector3(cell.GetComponent<RectTransform>().localPosition.x, cell.GetComponent<RectTransform>().localPosition.y, 0f);
					cell.GetComponent<RectTransform>().localScale = Vector3.one;
					cell.GetComponent<StoreItem>().Init(GameManager.Instance.skDataHolder.guardsInfo[i]);
				}
			}
			for (int i = 0; i < GameManager.Instance.skDataHolder.defenceItems.Count; i++)
			{
				if (GameManager.Instance.skDataHolder.defenceItems[i].storeVisibility == 1)
				{
					GameObject cell = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/StoreDefence")) as GameObject;
					cell.transform.SetParent(itemCell.transform.parent.transform);
					cell.GetComponent<RectTransform>().localPosition = new Vector3(cell.GetComponent<RectTransform>().localPosition.x, cell.GetComponent<RectTransform>().localPosition.y, 0f);
					cell.GetComponent<RectTransform>().localScale = Vector3.one;
					cell.GetComponent<StoreItem>().Init(GameManager.Instance.skDataHolder.defenceItems[i]);
				}
			}
			// The message is hidden when either list has entries.
			if (GameManager.Instance.skDataHolder.guardsInfo.Count > 0 || GameManager.Instance.skDataHolder.defenceItems.Count > 0)
			{
				noItemFoundText.SetActive(false);
			}
			else
			{
				noItemFoundText.SetActive(true);
			}
			itemCell.gameObject.SetActive(false);
			break;
		}
		}
	}

	/// <summary>
	/// Ignored while a tutorial is showing; otherwise returns to the home view and asks GameManager
	/// to show its watch-video alert.
	/// </summary>
	public void CloseButtonAction()
	{
		if (!MainCanvas.MainCanvasInstance.baseBuilderUiHandler.tutorialController.isTutorialShowing)
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.HomeButtonClicked();
			GameManager.Instance.ShowWatchVideoAlert();
		}
	}

	/// <summary>
	/// Hides the StoreMenu arrow if one is assigned, then sets the content's x to minus index times
	/// the template cell's preferred width. With a width of 300 and index 2, x becomes -600, which
	/// shifts the row left by two cells. The cell template must carry a LayoutElement.
	/// </summary>
	public void EnableTutorialItem(int index)
	{
		if (GetComponentInParent<StoreMenu>().arrow != null)
		{
			GetComponentInParent<StoreMenu>().arrow.SetActive(false);
		}
		storeContent.anchoredPosition = new Vector2(-index * itemCell.GetComponent<LayoutElement>().preferredWidth, storeContent.anchoredPosition.y);
	}

	public void MoveToOffers(int index)
	{
	}
}
