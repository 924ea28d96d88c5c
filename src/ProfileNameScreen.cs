/*
 * Lets the player enter a profile name of at least two characters. The name is stored in the
 * session user info, saved and uploaded, the panel is hidden, and callBack is raised. Start
 * pre-fills the field with any existing name. Both the OK button and end-of-edit go through
 * CheckForCurseWord, which runs its completion step at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProfileNameScreen : MonoBehaviour
{
	public InputField nameField;

	public Text nameText;

	public Text namePlaceHolderText;

	public Button okButton;

	public GameObject validatingObj;

	public event Action callBack;

	private void Start()
	{
		if (GameManager.Instance.gameSessionHandler.userInfo.profileName.Length > 0)
		{
			namePlaceHolderText.text = string.Empty;
			nameField.text = GameManager.Instance.gameSessionHandler.userInfo.profileName;
		}
	}

	public void OnClickedOkButton()
	{
		// Disabled first; the completion step re-enables it only for names of two or more
		// characters.
		okButton.interactable = false;
		CheckForCurseWord(nameField.text);
	}

	public void ShowProfileScreenInLevelMapScene()
	{
		base.gameObject.SetActive(true);
	}

	private void DismissView()
	{
		string profileName = nameField.text;
		GameManager.Instance.gameSessionHandler.userInfo.profileName = profileName;
		GameManager.Instance.gameSessionHandler.SaveAndUploadSession(true, true);
		// callBack fires after the panel is hidden and the session save has been requested.
		base.gameObject.SetActive(false);
		if (this.callBack != null)
		{
			this.callBack();
		}
	}

	public void OnValueChange(string name)
	{
		// An empty value clears the field and shows the placeholder without changing the OK
		// button. One character disables OK; two or more enable it.
		if (string.IsNullOrEmpty(name))
		{
			nameField.text = string.Empty;
			nameField.placeholder.GetComponent<Text>().enabled = true;
		}
		else if (name.Length >= 2)
		{
			okButton.interactable = true;
		}
		else
		{
			okButton.interactable = false;
		}
	}

	public void OnNameFieldEdited(string nameString)
	{
		if (string.IsNullOrEmpty(nameString))
		{
			nameField.text = string.Empty;
			nameField.placeholder.GetComponent<Text>().enabled = true;
		}
		else
		{
			CheckForCurseWord(nameString);
		}
	}

	private void CheckForCurseWord(string text)
	{
		validatingObj.gameObject.SetActive(true);
		CurseWordCheckCompletedWithStatus(false);
	}

	private void CurseWordCheckCompletedWithStatus(bool status)
	{
		validatingObj.gameObject.SetActive(false);
		// Same two-character minimum as OnValueChange; a shorter name leaves the panel open with
		// OK disabled.
		if (nameField.text.Length >= 2)
		{
			okButton.interactable = true;
			DismissView();
		}
		else
		{
			okButton.interactable = false;
		}
	}
}
