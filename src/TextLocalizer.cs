/*
 * Localizes UI Text components: each TextLocalizer registers with LocalizationManager, and Refresh
 * applies an optional per-language font from Fonts, then writes the localized string for each key
 * to the matching Text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class CustomFont
{
	public String Language;
	public Font TargetFont; 
	public int FontSizeMin;
	public int FontSizeMax;

}

public class TextLocalizer : MonoBehaviour, ILocalizable
{

	public Text[] TargetText;
	public bool capitalize = true;
	public string[] TargetKeys = new string[1];
	public bool SelfTarget = true;

	public CustomFont[] Fonts=new CustomFont[0];

	public string TargetID
	{
		set
		{
			// Ignored without SelfTarget; otherwise targets this object's Text with the new key,
			// so TargetKeys must hold exactly one entry or Refresh logs the mismatch and changes
			// nothing.
			if (SelfTarget)
			{
				TargetKeys [0] = value;
				TargetText = new Text[1];
				TargetText [0] = GetComponent<Text> ();
				Refresh();
			}
		}

	}

	void Awake()
	{
		LocalizationManager.Instance.Subscribe(this);

		if (SelfTarget)
		{
			TargetText = new Text[1];
			TargetText[0] = GetComponent<Text>();
		}
	}

	void OnEnable()
	{
		Refresh();
	}

	void OnDestroy()
	{
		LocalizationManager.Instance.UnSubscribe(this);
	}

	public void Refresh()
	{
		if (TargetText.Length != TargetKeys.Length)
		{
			Debug.LogError("Number of targets and keys should be the same...");
			return;
		}

		if (Fonts.Length>0){
			for(int i =0; i < Fonts.Length;i++){
				// Only the first entry whose Language equals the current language name applies;
				// sizes change only when both min and max are nonzero.
				if(LocalizationManager.Instance.GetCurrentLanguage()==Fonts[i].Language)
				{
					for (int index = 0; index < TargetText.Length; index++)
					{
						TargetText[index].font = Fonts[i].TargetFont;
						if(Fonts[i].FontSizeMax!=0 && Fonts[i].FontSizeMin!=0)
						{
							TargetText[index].resizeTextMaxSize=Fonts[i].FontSizeMax;
							TargetText[index].resizeTextMinSize=Fonts[i].FontSizeMin;
						}
					}
					break;
				}
			}
		}

		// An empty first key skips text updates for every target.
		if (TargetKeys[0] != string.Empty) {
			for (int iter = 0; iter < TargetText.Length; iter++) {
				if (capitalize) {
					TargetText [iter].text = LocalizationManager.Instance.GetText (TargetKeys [iter]).ToUpper ();
				} else {
					TargetText [iter].text = LocalizationManager.Instance.GetText (TargetKeys [iter]);
				}
			}
		}

	}
}
