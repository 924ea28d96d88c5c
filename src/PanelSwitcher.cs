/*
 * Shows one full-screen panel at a time under the main canvas and keeps a stack of
 * ScreenTraceClass entries as back-navigation history. LoadScreen moves the current entry into
 * PreviousScreenInfo, then hides or destroys the old object. It then instantiates a Resources
 * prefab or activates a named canvas child, pushes the entry, and passes its Data to the screen's
 * UIBase. GoToPreviousScreen pops the stack and reloads the new top without pushing it again.
 * Popups are instantiated separately and never enter the history.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelSwitcher
{
	/// <summary>
	/// The top is the latest pushed screen. LoadScreen pushes and may pop, GoToPreviousScreen pops
	/// and peeks, and GoToHomeScreen clears it.
	/// </summary>
	public System.Collections.Generic.Stack<ScreenTraceClass> ScreenTraceStack = new System.Collections.Generic.Stack<ScreenTraceClass>();

	private GameObject CurrentScreenObject;

	public string CharacterInfoCode;

	public string CharacterInfoDrivenType;

	private ScreenTraceClass CurrentScreenInfo;

	private ScreenTraceClass PreviousScreenInfo;

	private Transform parentTransform;

	/// <summary>
	/// Resolved from MainCanvas on first access and cached. It is looked up again only when the
	/// cached reference compares equal to null, as a destroyed Unity object does.
	/// </summary>
	public Transform ParentTransform
	{
		get
		{
			if (parentTransform == null)
			{
				parentTransform = MainCanvas.MainCanvasInstance.transform;
			}
			return parentTransform;
		}
	}

	public GameObject LoadScreen(ScreenTraceClass newScreenInfo, bool isFirst, bool allowPush = true, EScreenAnimation animation = EScreenAnimation.None)
	{
		changeScreenState(newScreenInfo);
		// When the same non-empty path loads twice in a row, the stale top entry is popped so the
		// push below does not duplicate it. For example, stack [A, B] with B loaded again becomes
		// [A], then [A, B]. This check runs even when allowPush is false.
		if (PreviousScreenInfo != null && CurrentScreenInfo != null && !string.IsNullOrEmpty(CurrentScreenInfo.Path) && !string.IsNullOrEmpty(PreviousScreenInfo.Path) && PreviousScreenInfo.Path == CurrentScreenInfo.Path && ScreenTraceStack.Count > 0)
		{
			ScreenTraceStack.Pop();
		}
		// Scene-resident screens are reused, so they are only hidden. Prefab instances are
		// destroyed, and so is any object when there was no previous entry.
		if (PreviousScreenInfo != null && !PreviousScreenInfo.IsLoadFromResources && CurrentScreenObject != null)
		{
			CurrentScreenObject.SetActive(false);
		}
		else
		{
			DestroyScreen(ref CurrentScreenObject);
		}
		CurrentScreenObject = null;
		// A null newScreenInfo only tears down the old screen and returns null. GoToPreviousScreen
		// uses this to empty the view.
		if (CurrentScreenInfo != null)
		{
			if (CurrentScreenInfo.IsLoadFromResources)
			{
				loadScreenFromResources(isFirst, ref CurrentScreenObject);
			}
			else
			{
				// Path must name an existing child of the main canvas, because Transform.Find
				// returns null otherwise.
				CurrentScreenObject = MainCanvas.MainCanvasInstance.transform.Find(CurrentScreenInfo.Path).gameObject;
				CurrentScreenObject.SetActive(true);
			}
			// allowPush is false when re-showing an entry that is already on the stack.
			if (allowPush)
			{
				if (CurrentScreenInfo.Identifier == "Store")
				{
					MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.STORE);
				}
				ScreenTraceStack.Push(CurrentScreenInfo);
			}
			// SetData gets the entry's Data after the object is active and, for prefabs, already
			// parented.
			UIBase uiBase = CurrentScreenObject.GetComponent<UIBase>();
			if (uiBase != null)
			{
				uiBase.SetData(CurrentScreenInfo.Data);
			}
		}
		return CurrentScreenObject;
	}

	/// <summary>
	/// Expects at least one entry, since Stack.Pop throws InvalidOperationException on an empty
	/// stack. The popped entry is the screen being left, and its UIBase gets BackButtonPress before
	/// the next screen loads.
	/// </summary>
	public GameObject GoToPreviousScreen(int previousScreenNo = 1)
	{
		ScreenTraceStack.Pop();
		UIBase uiBase;
		if (CurrentScreenObject != null)
		{
			uiBase = CurrentScreenObject.GetComponent<UIBase>();
			if (uiBase != null)
			{
				uiBase.BackButtonPress();
			}
		}
		if (ScreenTraceStack.Count > 0)
		{
			// isFirst places a prefab just below the topmost canvas child. allowPush is false
			// because the entry is still on the stack.
			GameObject screen = LoadScreen(ScreenTraceStack.Peek(), true, false, EScreenAnimation.None);
			uiBase = screen.GetComponent<UIBase>();
			if (uiBase != null)
			{
				uiBase.InitClass();
			}
			return screen;
		}
		// With no history left, a Store screen switches the bottom menu back to the main menu, and
		// LoadScreen(null) clears the screen.
		if (CurrentScreenInfo.Identifier == "Store")
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
		}
		return LoadScreen(null, true, false, EScreenAnimation.None);
	}

	/// <summary>
	/// Must run before any teardown in LoadScreen, because the hide-or-destroy choice reads
	/// PreviousScreenInfo.
	/// </summary>
	private void changeScreenState(ScreenTraceClass newScreenInfo)
	{
		PreviousScreenInfo = CurrentScreenInfo;
		CurrentScreenInfo = newScreenInfo;
	}

	private void loadScreenFromResources(bool isFirst, ref GameObject screenObj)
	{
		string resourcePath = "Prefabs/Ingame_Prefabs/UI/Panels/" + CurrentScreenInfo.Path;
		screenObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(resourcePath));
		screenObj.transform.SetParent(ParentTransform, false);
		// Unity names instances "<prefab>(Clone)"; keeping the part before that suffix makes the
		// name match the prefab.
		screenObj.name = screenObj.name.Split(new string[] { "(Clone)" }, StringSplitOptions.None)[0];
		if (isFirst)
		{
			// childCount already includes the new object, so this puts it one slot below the last
			// child. For example, 4 children gives index 2; with a single child the index is
			// clamped to 0.
			int siblingIndex = ParentTransform.childCount - 2;
			if (siblingIndex < 0)
			{
				siblingIndex = 0;
			}
			screenObj.transform.SetSiblingIndex(siblingIndex);
		}
		else
		{
			screenObj.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Popups load from a separate Resources folder and always go on top. They are never stored in
	/// CurrentScreenObject or pushed onto the history.
	/// </summary>
	public GameObject LoadPopup(string path, EScreenAnimation animation = EScreenAnimation.None)
	{
		Transform parent = ParentTransform;
		GameObject popup;
		string resourcePath = "Prefabs/UI/" + path;
		popup = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(resourcePath));
		if (popup != null)
		{
			popup.transform.SetParent(parent, false);
			popup.name = popup.name.Split(new string[] { "(Clone)" }, StringSplitOptions.None)[0];
			popup.transform.SetAsLastSibling();
			return popup;
		}
		return null;
	}

	/// <summary>
	/// Destroys the current screen (scene-resident ones are only hidden) and forgets all history;
	/// CurrentScreenInfo is left as it was.
	/// </summary>
	public void GoToHomeScreen()
	{
		if (CurrentScreenInfo != null && CurrentScreenInfo.Identifier == "Store")
		{
			MainCanvas.MainCanvasInstance.baseBuilderUiHandler.UpdateBottomMenu(MENUTYPE.MAINMENU);
		}
		if (CurrentScreenObject != null)
		{
			if (CurrentScreenInfo != null && !CurrentScreenInfo.IsLoadFromResources)
			{
				CurrentScreenObject.SetActive(false);
				CurrentScreenObject = null;
			}
			else
			{
				DestroyScreen(ref CurrentScreenObject);
			}
		}
		ScreenTraceStack.Clear();
	}

	/// <summary>
	/// Swaps the tracked object without touching CurrentScreenInfo or the stack. The old object is
	/// destroyed even if it was scene-resident.
	/// </summary>
	public void ChangeCurrentScreenObject(GameObject newScreen)
	{
		DestroyScreen(ref CurrentScreenObject);
		CurrentScreenObject = newScreen;
	}

	/// <summary>
	/// Nulls the caller's reference and requests UnloadUnusedAssets on every call, including when
	/// screen was already null.
	/// </summary>
	private void DestroyScreen(ref GameObject screen)
	{
		if (screen != null)
		{
			UnityEngine.Object.Destroy(screen);
		}
		screen = null;
		Resources.UnloadUnusedAssets();
	}
}
