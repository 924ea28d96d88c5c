/*
 * Swaps Image sprites per language: it registers with LocalizationManager, and each Refresh loads
 * a Sprite from Resources at the localized text of every key.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageLocalizer : MonoBehaviour, ILocalizable
{
    public Image[] TargetImage;
    public string[] TargetKeys = new string[1];
    public bool SelfTarget = true;

    void Awake()
    {
        LocalizationManager.Instance.Subscribe(this);

        // SelfTarget replaces any assigned images with this object's own Image, leaving one
        // target, so TargetKeys needs exactly one key.
        if (SelfTarget)
        {
            TargetImage = new Image[1];
            TargetImage[0] = GetComponent<Image>();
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
        if (TargetImage.Length != TargetKeys.Length)
        {
            Debug.LogError("Number of targets and keys should be the same...");
            return;
        }

        for (int iter = 0; iter < TargetImage.Length; iter++)
        {
            TargetImage[iter].sprite = Resources.Load<Sprite>(LocalizationManager.Instance.GetText(TargetKeys[iter]).Replace("\r", string.Empty));
        }
    }
}
