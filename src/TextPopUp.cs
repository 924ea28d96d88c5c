/*
 * Shows and hides a TextMesh holding the localized "doorLocked" text in upper case.
 */
using UnityEngine;
public class TextPopUp : MonoBehaviour {

    public GameObject text;
    // Use this for initialization
    void Start () {
		
	}

    public void ShowPopUp()
    {
        text.GetComponent<TextMesh>().text = LocalizationManager.Instance.GetText("doorLocked").ToUpper();
        text.gameObject.SetActive(true);
        Font mainFont = LevelManager.Instance.mainDriver.GunBulletsCountText.font;
        // Size and opaque white colour are reapplied on every show, so changes made while the text
        // was hidden do not carry over.
        text.GetComponent<TextMesh>().characterSize = 0.5f;
        text.GetComponent<TextMesh>().color = new Vector4(1, 1, 1, 1);
    }

    void disableAnimator()
    {
        // Hides the text and resets its colour, like hidePopUp but in the opposite order.
        text.gameObject.SetActive(false);
        text.GetComponent<TextMesh>().color = new Vector4(1, 1, 1, 1);
    }

    public void hidePopUp()
    {
        text.GetComponent<TextMesh>().color = new Vector4(1, 1, 1, 1);
        text.gameObject.SetActive(false);
    }
}
