/*
 * Shows an upper-cased reward string on a TextMesh, floats it upward with a Go tween and destroys
 * the popup when the tween completes.
 */
using UnityEngine;

public class RewardTextPopUp : MonoBehaviour {


    public TextMesh text;

	// Use this for initialization
	void Start () {
	
	}
	

    public void updateRewardText(string rewardText , float animationDuration , float distance)
    {

        // Both arguments are overwritten, so every popup rises 7 units over 1 second.
        animationDuration = 1f;
        distance = 7f;
        

        text = GetComponent<TextMesh>();
		text.text = rewardText.ToUpper();

        GoTween mytween = Go.to(text.transform, animationDuration, new GoTweenConfig().position(new Vector3(transform.position.x, transform.position.y + distance, transform.position.z), false));
        mytween.setOnCompleteHandler((c) =>
        {

            Destroy(this.gameObject);
        });

    }


	// Update is called once per frame
	void Update () {
	
	}
}
