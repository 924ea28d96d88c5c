/*
 * Makes this object's Button play a tap sound and then load the Launch scene with level type NONE.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneExitHandler : MonoBehaviour {


	// Use this for initialization
	void Start () {
		this.GetComponent<Button> ().onClick.AddListener (() => {

			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap",false,false,1);
			HandleClick();
			});
	}
	
	void HandleClick(){
		GameManager.Instance.LoadScene("Launch", string.Empty, LOADED_LEVEL_TYPE.NONE, 1.5f);
	}
	
}
