/*
 * Shows the player's lives as a set of icons and a progress bar that both read the level's player
 * controller. The bar fill is the lives count times 1/totalLives, and it turns red at 40% or
 * below. AddLife turns icons back on and plays an added effect, while coroutines switch the effect
 * and profile animators off after fixed delays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Lives : MonoBehaviour {

	public Image life1;
	public Image life2;
	public Image life3;
	public Image life4;
	public Image life5;

	public Image[] lifes;

	public Image lifesProgressBar;

	public Animator lifesAddedEffect;
	public Animator lifesDeductedEffect;

	/// <summary>
	/// Fill per life, for example totalLives 5 gives 0.2.
	/// </summary>
	private float progressOffset;

	// Use this for initialization
	void Start () {
		progressOffset = 1f/ LevelManager.Instance.playerController.totalLives;
		UpdatePlayerLife (LevelManager.Instance.playerController.GetPlayerLifes ());
	}

	public void UpdateLifes(){
		int lives = LevelManager.Instance.playerController.GetPlayerLifes ();
		// Hides icons from the last one down to the index equal to the lives count, for example 3
		// lives out of 5 icons hides indexes 4 and 3.
		for (int i = lifes.Length - 1; i >= lives; i--) {
			lifes [i].enabled = false;
		}
		// At one life the first icon turns red and its Animator is switched on.
		if (lives == 1) {
			lifes [0].GetComponent<Image> ().color = Color.red;
			lifes [0].GetComponent<Animator> ().enabled = true;
		}
	}

	public void UpdatePlayerLife(int lifes){

		float progress = progressOffset * lifes;
		// With 5 total lives, 2 lives gives 0.4 and a red bar, while 3 gives 0.6 and a green bar.
		if(progress <= 0.4f){
			lifesProgressBar.GetComponent<Image>().color = Color.red;
		}else{
			lifesProgressBar.GetComponent<Image>().color = Color.green;
		}
		if (lifesProgressBar != null) {
			lifesProgressBar.fillAmount = progress;
		}
	}

	public void UpdateLife (int livesToDeduct)
	{
	}


	private void EnableEffect(Animator effect){
		effect.enabled = true;
		LevelManager.Instance.mainDriver.profileView.GetComponent<Animator> ().enabled = true;
		// The profile view animator stops after 0.4 s, and the effect stops after the default 5 s.
		StartCoroutine(DisableEffect(LevelManager.Instance.mainDriver.profileView.GetComponent<Animator> (),0.4f));
		StartCoroutine (DisableEffect (effect));
	}

	IEnumerator DisableEffect(Animator effect , float timeDuration = 5){
		yield return new WaitForSeconds (timeDuration);
		effect.enabled = false;
	}

	public void AddLife(int lifeId){
		EnableEffect (lifesAddedEffect);
		switch (lifeId) {
		case 1:
			life1.enabled = true;
			life1.color = Color.red;
			break;
		// Restoring the second life turns the first icon green again and stops the animator that
		// UpdateLifes started at one life.
		case 2:
			life1.enabled = true;
			life2.enabled = true;
			life2.color = Color.green;
			life1.color = Color.green;
			life1.GetComponent<Animator>().enabled = false;
			break;
		case 3:
			life1.enabled = true;
			life2.enabled = true;
			life3.enabled = true;
			life3.color = Color.green;
			break;
		case 4:
			life4.enabled = true;
			life4.color = Color.green;
			break;
		case 5:
			life5.enabled = true;
			life5.color = Color.green;
			break;
		default:
			break;
		}
	}
}
