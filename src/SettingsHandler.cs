/*
 * Drives the settings panel: mirrors music and sound flags from the session user info, toggles
 * them and trajectory reversal, and shows the current language. It runs confirmation alerts for
 * language switch, game reset, and account deletion. Each alert flow subscribes a handler to
 * AlertController.AlertDismissAction after showing the alert, and the handler unsubscribes itself
 * before acting. The panel also backs a support form whose email and subject are checked as they
 * are edited, plus buttons that open other panels or external pages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsHandler : MonoBehaviour
{
	/// <summary>
	/// Copied from the session user info in OnEnable; the toggle handlers flip it and write it
	/// back.
	/// </summary>
	public bool isMusicOn;

	public bool isSoundOn;

	public Text fbText;

	public Text gplusText;

	public Text languageText;

	public Image musicIcon;

	public Image soundIcon;

	public Image fbIcon;

	public Image gplusIcon;

	public Image musicText;

	public Image soundText;

	public Image trajectroyText;

	public Image trajectroyIcon;

	public Button resetButton;

	public InputField email;

	public InputField subject;

	/// <summary>
	/// Holds the last email that passed ValidateEmail, or empty after a rejected edit.
	/// SupportSendButtonAction sends this value, not the field text.
	/// </summary>
	private string emailID;

	/// <summary>
	/// Last non-empty subject edit; cleared when the field is emptied.
	/// </summary>
	private string subjectString;

	public GameObject languagepanel;

	public GameObject languageButton;

	public Text currentLanguage;

	/// <summary>
	/// -1 until a language button is pressed; ConfirmLanguageSwitch maps 1 to 11 to language
	/// constants.
	/// </summary>
	private int languageIndex = -1;

	/// <summary>
	/// Runs each time the panel is enabled, so toggles and the language label show the stored
	/// settings at that moment.
	/// </summary>
	private void OnEnable()
	{
		isMusicOn = GameManager.Instance.gameSessionHandler.userInfo.musicOn;
		isSoundOn = GameManager.Instance.gameSessionHandler.userInfo.soundOn;
		// Hidden by default and shown only when GameConstants.LANGUAGE_SWITCH is true.
		languageButton.SetActive(false);
		if (GameConstants.LANGUAGE_SWITCH)
		{
			languageButton.SetActive(true);
		}
		SetMusicUI();
		SetSoundUI();
		SetTrajectroyUI();
		string languageName;
		string languageCode = GameManager.Instance.gameSessionHandler.userInfo.currentLanguage;
		// The code is lowercased first, so "FR" shows FRENCH. Several codes share a name ("pt",
		// "po" and "br" all give PORTUGUESE), Spanish matches only "es-es", and unlisted codes
		// show ENGLISH. currentLanguage must be non-null or ToLower throws.
		switch (languageCode.ToLower())
		{
		case "en":
			languageName = "ENGLISH";
			break;
		case "fr":
			languageName = "FRENCH";
			break;
		case "it":
			languageName = "ITALIAN";
			break;
		case "de":
		case "ge":
			languageName = "GERMAN";
			break;
		case "pt":
		case "po":
		case "br":
			languageName = "PORTUGUESE";
			break;
		case "ru":
			languageName = "RUSSIAN";
			break;
		case "tr":
			languageName = "TURKISH";
			break;
		case "zh":
			languageName = "CHINESE";
			break;
		case "es-es":
			languageName = "SPANISH";
			break;
		case "ko":
			languageName = "KOREAN";
			break;
		case "ja":
			languageName = "JAPANESE";
			break;
		default:
			languageName = "ENGLISH";
			break;
		}
		currentLanguage.text = "Language: " + languageName;
	}

	public void MusicBtnCkick()
	{
		// The session flag is written before UpdateAudioSettings runs. The analytics status is the
		// bool concatenated to a string, "True" or "False".
		isMusicOn = !isMusicOn;
		SetMusicUI();
		GameManager.Instance.gameSessionHandler.userInfo.musicOn = isMusicOn;
		SoundManager.Instance.UpdateAudioSettings();
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("tabName", "Music");
		eventParams.Add("status", string.Empty + isMusicOn);
		AnalyticsManager.FireAnalyticsEvent("setting_tap", eventParams);
		// Every tap sound in this class plays on audioSources[1].
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
	}

	/// <summary>
	/// Chooses the on or off text sprite and music icon from Resources by isMusicOn.
	/// </summary>
	private void SetMusicUI()
	{
		if (isMusicOn)
		{
			musicText.sprite = Resources.Load<Sprite>("Sprites/UIIcons/On_Text");
			musicIcon.sprite = Resources.Load<Sprite>("Sprites/UIIcons/Music_On");
		}
		else
		{
			musicText.sprite = Resources.Load<Sprite>("Sprites/UIIcons/Off_Text");
			musicIcon.sprite = Resources.Load<Sprite>("Sprites/UIIcons/Music_Off");
		}
	}

	public void SoundButtonClick()
	{
		isSoundOn = !isSoundOn;
		SetSoundUI();
		GameManager.Instance.gameSessionHandler.userInfo.soundOn = isSoundOn;
		SoundManager.Instance.UpdateAudioSettings();
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		// Same flow as the music toggle; here the analytics tabName is "sound".
		eventParams.Add("tabName", "sound");
		eventParams.Add("status", string.Empty + isSoundOn);
		AnalyticsManager.FireAnalyticsEvent("setting_tap", eventParams);
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
	}

	public void TrajectroyButtonClick()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		// The flag lives on GameManager and is copied into userInfo afterward; no session save is
		// requested here.
		GameManager.Instance.IsTrajectoryControlReversed = !GameManager.Instance.IsTrajectoryControlReversed;
		SetTrajectroyUI();
		GameManager.Instance.gameSessionHandler.userInfo.trajectroyReversed = GameManager.Instance.IsTrajectoryControlReversed;
	}

	private void SetSoundUI()
	{
		if (isSoundOn)
		{
			soundText.sprite = Resources.Load<Sprite>("Sprites/UIIcons/On_Text");
			soundIcon.sprite = Resources.Load<Sprite>("Sprites/UIIcons/Sound_On");
		}
		else
		{
			soundText.sprite = Resources.Load<Sprite>("Sprites/UIIcons/Off_Text");
			soundIcon.sprite = Resources.Load<Sprite>("Sprites/UIIcons/Sound_Off");
		}
	}

	private void SetTrajectroyUI()
	{
		if (GameManager.Instance.IsTrajectoryControlReversed)
		{
			// A negative x scale mirrors the icon horizontally to show the reversed control.
			trajectroyIcon.GetComponent<RectTransform>().localScale = new Vector3(-1f, 1f, 1f);
		}
		else
		{
			trajectroyIcon.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
		}
	}

	public void enableLanguagePanel()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		languagepanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Handler for the language-switch alert; status true means the player confirmed.
	/// </summary>
	private void ConfirmLanguageSwitch(bool status, bool isBack)
	{
		string language = GameConstants.ENGLISH;
		if (status)
		{
			// For example, 7 gives PORTUGUES and 5 gives SPANISH; -1, 0 and any other unlisted
			// index give ENGLISH.
			switch (languageIndex)
			{
			case 1:
				language = GameConstants.ENGLISH;
				break;
			case 2:
				language = GameConstants.FRENCH;
				break;
			case 3:
				language = GameConstants.ITALIAN;
				break;
			case 4:
				language = GameConstants.GERMAN;
				break;
			case 7:
				language = GameConstants.PORTUGUES;
				break;
			case 6:
				language = GameConstants.RUSSIAN;
				break;
			case 11:
				language = GameConstants.TURKISH;
				break;
			case 8:
				language = GameConstants.CHINESE;
				break;
			case 5:
				language = GameConstants.SPANISH;
				break;
			case 9:
				language = GameConstants.KOREAN;
				break;
			case 10:
				language = GameConstants.JAPANESE;
				break;
			default:
				language = GameConstants.ENGLISH;
				break;
			}
		}
		AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
		// Unsubscribed before acting, whether confirmed or cancelled, so a later alert does not
		// call it again.
		alertController.AlertDismissAction -= ConfirmLanguageSwitch;
		if (status)
		{
			// On confirm: set the PlayerPrefs marker, store the language, save and upload the
			// session, reload localization, then reload the game. Cancelling changes nothing.
			PlayerPrefs.SetInt("LanguageSwitched", 1);
			GameManager.Instance.gameSessionHandler.userInfo.currentLanguage = language;
			GameManager.Instance.gameSessionHandler.SaveAndUploadSession(false, false);
			LocalizationManager.Instance.LoadUsingSystemLanguage();
			GameManager.Instance.ReloadGame();
		}
	}

	public void LanguageButtonClick(int index)
	{
		// The index is stored before the alert appears because the confirm handler reads it later;
		// the handler is attached after ShowCommonAlert returns.
		languageIndex = index;
		string message = "DO YOU WANT TO RELOAD THE GAME WITH SELECTED LANGUAGE?";
		GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("RELOAD GAME", message, "CANCEL", "OK", AlertType.NormalOkCancelAlert, null);
		AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
		alertController.AlertDismissAction += ConfirmLanguageSwitch;
	}

	public void dismissLanguagePanel()
	{
		languagepanel.gameObject.SetActive(false);
	}

	public void GooglePlusButtonClick()
	{
		// Only plays the tap sound.
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
	}

	public void LinkDeviceButtonClick()
	{
	}

	public void HelpandSupportButtonClick()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		// Opens the support form panel by name through uiManager and logs the tab in analytics.
		GameManager.Instance.uiManager.CreateScreen("SupportPanel", true, string.Empty, false);
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("tabName", "HelpAndSupport");
		AnalyticsManager.FireAnalyticsEvent("setting_tap", eventParams);
	}

	public void PrivacyPolicyButtonClick()
	{
		// The analytics event fires before the tap sound; the page then opens through
		// Application.OpenURL.
		AnalyticsManager.FireAnalyticsEvent("Tap_Privacy_Policy", null);
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		Application.OpenURL("https://www.studio.example/privacyPolicy.html");
	}

	public void TermsofServiceButtonClick()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		Application.OpenURL("https://www.studio.example/termsOfServices.html");
	}

	public void CreditsButtonClick()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		GameManager.Instance.uiManager.CreateScreen("CreditsPanel", true, string.Empty, false);
	}

	public void ResetGame()
	{
		string message = "DO YOU WANT TO RESET THE GAME ?";
		GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("RESET GAME", message, "CANCEL", "RESET", AlertType.NormalOkCancelAlert, null);
		AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
		// Same confirmation pattern as the language switch; AlertDismissed performs the reset.
		alertController.AlertDismissAction += AlertDismissed;
	}

	private void AlertDismissed(bool status, bool isBack)
	{
		AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
		alertController.AlertDismissAction -= AlertDismissed;
		if (status)
		{
			GameManager.Instance.ResetGame();
			// resetButton is optional; when assigned, it is disabled after a confirmed reset.
			if (resetButton != null)
			{
				resetButton.interactable = false;
			}
		}
	}

	public void CreditsCloseButtonAction()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		// The credits and support close buttons both return through uiManager.BackClick.
		GameManager.Instance.uiManager.BackClick();
	}

	public void SupportCloseButtonAction()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		GameManager.Instance.uiManager.BackClick();
	}

	public void SupportSendButtonAction()
	{
		// Needs a validated email and a non-empty subject; otherwise the tap does nothing, not
		// even the sound.
		if (IsValidInformation())
		{
			// The callback shows a localized messageReceived or tryAgainLater alert. The tap sound
			// plays right after the request is made, before the callback.
			GameManager.Instance.skApiHandler.SendSupportMail(emailID, string.Empty, subjectString, delegate(bool success)
			{
				if (success)
				{
					GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert"), LocalizationManager.Instance.GetText("messageReceived"), null, LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert, null);
				}
				else
				{
					GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert"), LocalizationManager.Instance.GetText("tryAgainLater"), null, LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert, null);
				}
			});
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		}
	}

	public void OnEmailFieldEdited(string emailString)
	{
		// A valid address is kept. An invalid one clears both the field and emailID and shows the
		// placeholder, with an alert only for non-empty input, so emptying the field resets it
		// silently.
		if (ValidateEmail(emailString))
		{
			emailID = emailString;
		}
		else
		{
			email.text = emailID = string.Empty;
			email.placeholder.GetComponent<Text>().enabled = true;
			if (!string.IsNullOrEmpty(emailString))
			{
				GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert(LocalizationManager.Instance.GetText("alert"), LocalizationManager.Instance.GetText("enterEmailId"), null, LocalizationManager.Instance.GetText("okay"), AlertType.NormalOkAlert, null);
			}
		}
	}

	public void OnSubjectFieldEdited(string subjectStr)
	{
		// Emptying the field clears the stored subject and shows the placeholder; other text is
		// stored as typed.
		if (string.IsNullOrEmpty(subjectStr))
		{
			subject.text = subjectString = string.Empty;
			subject.placeholder.GetComponent<Text>().enabled = true;
		}
		else
		{
			subjectString = subjectStr;
		}
	}

	private bool IsValidInformation()
	{
		if (!string.IsNullOrEmpty(emailID) && !string.IsNullOrEmpty(subjectString))
		{
			return true;
		}
		return false;
	}

	private bool ValidateEmail(string emailID)
	{
		bool isValid = false;
		string[] parts = emailID.Split(new char[] { char.Parse("@") });
		if (parts != null && parts.Length == 2 && parts[0].Length >= 2 && parts[1].Length > 2)
		{
			string[] domainParts = parts[1].Split(new char[] { char.Parse(".") });
			if (domainParts.Length >= 2 && domainParts != null && domainParts[0].Length >= 2 && domainParts[1].Length >= 2)
			{
				isValid = true;
			}
		}
		return isValid;
	}

	public void DeleteButtonClick()
	{
		SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
		string message = " Are you sure you want to delete your account? Deleting your account removes all your information from our database including your IAP transactions & your current game progress.";
		// The message is uppercased before it is shown.
		message = message.ToUpper();
		GameManager.Instance.uiManager.AlertControllerInstance.ShowCommonAlert("DELETE ACCOUNT", message, "CANCEL", "DELETE", AlertType.NormalOkCancelAlert, null);
		AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
		alertController.AlertDismissAction += ConfirmDeleteAction;
	}

	private void ConfirmDeleteAction(bool status, bool isBack)
	{
		AlertController alertController = GameManager.Instance.uiManager.AlertControllerInstance;
		// Unsubscribes first; only a confirmed dismissal calls DeleteUserFromServer.
		alertController.AlertDismissAction -= ConfirmDeleteAction;
		if (status)
		{
			GameManager.Instance.DeleteUserFromServer();
		}
	}
}
