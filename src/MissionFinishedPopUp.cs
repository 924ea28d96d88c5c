/*
 * On start, plays the mission-complete opening animation. After 4 seconds it plays the closing
 * animation and shows the retreat button; EndBattleAction opens the mission finished screen
 * directly.
 */
using UnityEngine;

public class MissionFinishedPopUp : MonoBehaviour {
	void Start () {
		Animator anim = transform.GetComponent<Animator>();
		if (anim != null) {
			anim.Play("MissionCompleteOpen");
		}
		Invoke ("HidePopUp", 4.0f);
	}
	void HidePopUp() {
		Animator anim = transform.GetComponent<Animator>();
		if (anim != null) {
			anim.Play("MissionCompleteClose");
		}
        LevelManager.Instance.mainDriver.showRetreatButton();
    }
	public void EndBattleAction() {
        LevelManager.Instance.ShowMissionFinishedScreen(null);
    }
}
