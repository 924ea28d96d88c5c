/*
 * In Awake, passes this object's Animator to SplashLoader.SetStreetAnimator when both the splash
 * container and its SplashLoader exist.
 */
using UnityEngine;

public class StreetRefSetter : MonoBehaviour
{
	void Awake(){
		GameObject container = GameManager.Instance.splashContainer;
		SplashLoader splash = container != null ? container.GetComponent<SplashLoader>() : null;
		
		if(container != null && splash != null){
			splash.SetStreetAnimator(GetComponent<Animator>());
		}
	}
}
