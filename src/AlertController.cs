using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows one alert at a time over the main canvas. Closing it calls AlertDismissAction with
/// (isRightButton, isBackButton).
/// </summary>
public class AlertController
{
	public UnityAction<bool, bool> AlertDismissAction;

	public GameObject CurrentAlert;

	/// <summary>
	/// The right button carries positiveButton, or negativeButton when that is empty; the left
	/// button shows only on ok-cancel alerts and a message-only alert has none. A named alert is
	/// loaded as a popup prefab carrying its own view.
	/// </summary>
	public void ShowCommonAlert(string title = "", string alertMessage = "", string negativeButton = null, string positiveButton = null, AlertType alertType = AlertType.NormalOkAlert, string alertName = null)
	{
		RemoveAlert(false);
		if (string.IsNullOrEmpty(alertName))
		{
			CurrentAlert = new GameObject("CommonAlert");
			if (MainCanvas.MainCanvasInstance != null)
			{
				CurrentAlert.transform.SetParent(MainCanvas.MainCanvasInstance.transform, false);
			}
		}
		else
		{
			CurrentAlert = GameManager.Instance.uiManager.panelSwitcher.LoadPopup(alertName);
		}
		CreateText("Title", title, CurrentAlert.transform);
		CreateText("Message", alertMessage, CurrentAlert.transform);
		if (alertType == AlertType.NormalOkCancelAlert)
		{
			CreateButton("LeftButton", negativeButton, false);
		}
		if (alertType != AlertType.OnlyMessageAlert)
		{
			CreateButton("RightButton", string.IsNullOrEmpty(positiveButton) ? negativeButton : positiveButton, true);
		}
	}

	private Text CreateText(string name, string value, Transform parent)
	{
		GameObject textObject = new GameObject(name);
		textObject.transform.SetParent(parent, false);
		Text text = textObject.AddComponent<Text>();
		text.text = value;
		return text;
	}

	private void CreateButton(string name, string label, bool isRightButton)
	{
		GameObject buttonObject = new GameObject(name);
		buttonObject.transform.SetParent(CurrentAlert.transform, false);
		buttonObject.AddComponent<Button>().onClick.AddListener(() => DismissAlert(isRightButton, false));
		CreateText("Text", label, buttonObject.transform);
	}

	/// <summary>
	/// The alert is gone before the listeners run, so they can show the next one.
	/// </summary>
	private void DismissAlert(bool isRightButton, bool isBackButton)
	{
		Object.Destroy(CurrentAlert);
		CurrentAlert = null;
		if (AlertDismissAction != null)
		{
			AlertDismissAction(isRightButton, isBackButton);
		}
	}

	/// <summary>
	/// The back button closes the alert as a dismissal; otherwise it is closed without telling the
	/// listeners.
	/// </summary>
	public void RemoveAlert(bool isBackButton = false)
	{
		if (CurrentAlert == null)
		{
			return;
		}
		if (isBackButton)
		{
			DismissAlert(false, true);
		}
		else
		{
			Object.Destroy(CurrentAlert);
			CurrentAlert = null;
		}
	}

	public bool AlertActiveInHierarchy()
	{
		return CurrentAlert != null && CurrentAlert.activeInHierarchy;
	}
}
