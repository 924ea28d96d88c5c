/*
 * Same localization flow as TextLocalizer for 3D TextMesh components: registers with
 * LocalizationManager and, on each Refresh, sets a matching font and the localized text for every
 * target. Font size limits in CustomFont are not used here.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class TextMeshLocalizer : MonoBehaviour, ILocalizable
{

	public TextMesh[] TargetText;
	public bool capitalize = true;
	public string[] TargetKeys = new string[1];
	public bool SelfTarget = true;

	public CustomFont[] Fonts = new CustomFont[0];

	public string TargetID
	{
		set
		{
			// Only with SelfTarget: the new key goes to the first slot and this object's TextMesh
			// becomes the single target, so TargetKeys should hold one entry.
			if (SelfTarget)
			{
				TargetKeys [0] = value;
				TargetText = new TextMesh[1];
				TargetText [0] = GetComponent<TextMesh> ();
				Refresh();
			}
		}

	}

	void Awake()
	{
		LocalizationManager.Instance.Subscribe(this);

		if (SelfTarget)
		{
			TargetText = new TextMesh[1];
			TargetText[0] = GetComponent<TextMesh>();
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

		if (Fonts.Length > 0){
			for(int i =0; i < Fonts.Length;i++){
				if(LocalizationManager.Instance.GetCurrentLanguage() == Fonts[i].Language)
				{
					for (int index = 0; index < TargetText.Length; index++)
					{
						TargetText[index].font = Fonts[i].TargetFont;
					}
					break;
				}
			}
		}

		// When TargetKeys[0] is empty, no target text changes.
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
