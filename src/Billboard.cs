using UnityEngine;
using System;

public class Billboard : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Each frame, turns every child sprite toward the main camera, with down as the up hint.
        Array.ForEach(this.GetComponentsInChildren<SpriteRenderer>(), sr => sr.transform.LookAt(Camera.main.transform.position, -Vector3.up));

	}
}
