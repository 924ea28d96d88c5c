/*
 * Pops up an objective's progress for five seconds, with a check mark once completedCount reaches
 * totalCount, then hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveView : MonoBehaviour {
	public Text textName;
	public Text textTotalCount;
	public Text textCompletedCount;
	public Image checkMark;
	void Start () {
		
	}

	public void SetView(Objective objective){
		gameObject.SetActive (true);
		// Cancelling the pending hide restarts the five-second timer on each update. Invoke finds
		// the method by the exact string dsiableView, so renaming the method means changing these
		// strings too.
		CancelInvoke ("dsiableView");
		textName.text = objective.name.ToUpper();
		checkMark.gameObject.SetActive (false);
		textTotalCount.text = "/" + objective.totalCount.ToString();
		textCompletedCount.text = objective.completedCount.ToString();
		if (objective.completedCount >= objective.totalCount) {
			checkMark.gameObject.SetActive (true);
		}
		Invoke ("dsiableView", 5);
	}

	private void dsiableView(){
		gameObject.SetActive (false);
		checkMark.gameObject.SetActive (false);
	}
}
