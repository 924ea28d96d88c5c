using UnityEngine;

/// <summary>
/// Keeps its GameObject alive across scene loads.
/// </summary>
public class DoNotDestory : MonoBehaviour 
{

	public DoNotDestory(){}

	// Use this for initialization
	void Start () 
	{

	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
		
}
