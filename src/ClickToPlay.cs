using UnityEngine;

/// <summary>
/// Toggle the Particle System when the mouse is clicked
/// </summary>
public class ClickToPlay : MonoBehaviour
{

    /// <summary>
    /// Called on Load
    /// </summary>
    void Start() {

    }

    /// <summary>
    ///  Called on Every Frame
    /// </summary>
    void Update()
    {
        // Any left mouse press anywhere flips the particle system between playing and stopped.
        if (Input.GetMouseButtonDown(0)) {
            // A ParticleSystem must be on this same object.
            if (!GetComponent<ParticleSystem>().isPlaying)
                GetComponent<ParticleSystem>().Play();
            else
                GetComponent<ParticleSystem>().Stop();
        } 
    }
}
