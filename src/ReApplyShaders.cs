using System;
using UnityEngine;

public class ReApplyShaders : MonoBehaviour
{
	public Renderer renderer;
	public Material[] materials;
	public String[] shaders;

	public void Awake ()
	{
	}
	// Use this for initialization
	void Start ()
	{
		ReassignShaders ();
	}
	
	/// <summary>
	/// Looks each shader up again by name and assigns it to the shared material. Every renderer
	/// using that material is affected.
	/// </summary>
	public void ReassignShaders ()
	{
		renderer = (Renderer)GetComponent (typeof(Renderer));

		if (renderer != null) {
			// Initialize arrays for shader information
			materials = renderer.sharedMaterials;
			shaders = new String[materials.Length];
			
			// Record shader information from all shared materials
			for (int index = 0; index < materials.Length; index++) {
				// Null materials or shaders are skipped and leave a null name entry.
				if ((materials [index] != null) && (materials [index].shader != null)) {
					shaders [index] = materials [index].shader.name;
				}
			}
			
			// Restore the shader information to all shared materials
			for (int index = 0; index < materials.Length; index++) {
				// Check that the material is not null
				if ((materials [index] != null) && (materials [index].shader != null)) {
					// Restore the shader reference
					materials [index].shader = Shader.Find (shaders [index]);
				}
			}
		}
	}
}
