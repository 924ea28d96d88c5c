/*
 * Freezes and restarts one scene object's Animator or ParticleSystem when the level's time manager
 * raises its pause and resume events. OnEnable subscribes the two handlers, OnDisable removes
 * them, and isAnimator chooses which component gets toggled.
 */
using UnityEngine;

public class EnvironmentalObjectsHandler : MonoBehaviour {

	public GameObject environtmentObject;
	public bool isAnimator;

	private void Start () 
	{
		
	}


	private void OnEnable()
	{
		// Subscribes only if the level manager, its time manager and the target object all exist
		// when this component is enabled; otherwise it stays inert until it is enabled again.
		if (LevelManager.Instance != null && LevelManager.Instance.timeManager != null && environtmentObject != null) {
			LevelManager.Instance.timeManager.OnPause += HandlePause;
			LevelManager.Instance.timeManager.OnResume += HandleResume;
		}
	}
	private void OnDisable()
	{
		if (LevelManager.Instance != null && LevelManager.Instance.timeManager != null && environtmentObject != null) {
			LevelManager.Instance.timeManager.OnPause -= HandlePause;
			LevelManager.Instance.timeManager.OnResume -= HandleResume;
		}
	}

	void HandlePause()
	{
		if (isAnimator) {
			if (environtmentObject != null && environtmentObject.GetComponent<Animator> () != null) {
				environtmentObject.GetComponent<Animator> ().enabled = false;
			}
		} else {
			if (environtmentObject != null && environtmentObject.GetComponent<ParticleSystem> () != null) {
				environtmentObject.GetComponent<ParticleSystem> ().Pause ();
			}
		}
	}
	void HandleResume()
	{
		if (isAnimator) {
			if (environtmentObject != null && environtmentObject.GetComponent<Animator> () != null) {
				environtmentObject.GetComponent<Animator> ().enabled = true;
			}
		} else {
			if (environtmentObject != null && environtmentObject.GetComponent<ParticleSystem> () != null) {
				environtmentObject.GetComponent<ParticleSystem> ().Play ();
			}
		}
	}
}
