using UnityEngine;

/// <summary>
/// Splash object kept alive across scene loads.
/// </summary>
public class Splash : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
	
	}
	
	void Awake ()
	{
		DontDestroyOnLoad (this.gameObject);
	}

}
