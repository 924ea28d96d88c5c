/*
 * Toggles the mission HUD's bottom menu. A tap plays the close animation when the panel sits at
 * its open anchored y of -20, and the open animation otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionBottomHudController : MonoBehaviour {

	public GameObject bottomPanel;
	public Transform bottom_arrow;
	public GameObject keyPanel;
	public GameObject flashPanel;
	public GameObject retinaPanel;
	public GameObject docsPanel;
	public GameObject bgPanel;
	void Start () {

	}
	public void BottomHudVisibility() {
		SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources [1], "sfx_button_tap");
		bool bottom_status = false;
		RectTransform bPanel = bottomPanel.GetComponent<RectTransform> ();
		// This is an exact float comparison: any other y, including one reached mid-animation,
		// counts as closed and plays the open animation.
		if (bPanel.anchoredPosition.y == -20) {
			bottom_status = true;
		} 
		if (bottom_status) {
			bPanel.GetComponent<Animator> ().Play ("bottomMenuCloseAnim");
		} else {
			bPanel.GetComponent<Animator> ().Play ("bottomMenuOpenAnim");
		}

	}
}
