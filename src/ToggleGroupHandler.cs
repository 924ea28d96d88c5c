/*
 * Switches the assigned default toggle on each time this object becomes enabled.
 */
using UnityEngine; 
using UnityEngine.UI; 
public class ToggleGroupHandler : MonoBehaviour
{
	public Toggle defaultToggle; 

    private void OnEnable()
    {
		defaultToggle.isOn = true; 
    }

}
