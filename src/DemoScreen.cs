/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class DemoScreen : MonoBehaviour {

	void Start ()
	{
		
	}

	void Update ()
	{
		
	}
}
