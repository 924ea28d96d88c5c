/*
 * Plays the open animation on Start, switches to the close animation after 3 seconds and destroys
 * the popup 1 second later; SetUI fills the description text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPStarPopUp : MonoBehaviour
{
	public Image StarImage;
	public Text description;
    // Use this for initialization
    void Start()
    {
		Animator anim = transform.GetComponent<Animator>();
		if(anim != null)
		{
			anim.Play("MissionCompleteOpen");
		}	
		Invoke("HidePopUp", 3f);
	}

	void HidePopUp()
	{
		Animator anim = transform.GetComponent<Animator>();
		if (anim != null)
		{
			anim.Play("MissionCompleteClose");
		}
		Invoke("destroyPopUp", 1f);
	}

	void destroyPopUp()
	{
		Destroy(gameObject);
	}

	public void SetUI(string text)
	{
		description.text = text;
	}

}
