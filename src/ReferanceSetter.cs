/*
 * Gives this object's Animator to the SplashLoader on the splash container, when the container
 * exists.
 */
using UnityEngine;

public class ReferanceSetter : MonoBehaviour
{	
	
	// Use this for initialization
	void Start ()
	{
		if(GameManager.Instance.splashContainer!=null){
			GameManager.Instance.splashContainer.GetComponent<SplashLoader>().heroAnim = GetComponent<Animator>();
		}
	}
	
}
