/*
 * Keeps a selection marker and panel shown or hidden in step with isSelected.
 */
using UnityEngine; 
using UnityEngine.UI; 
public class ToggleGroupItem : MonoBehaviour
{
	private bool _isSelected; 
	public GameObject selectedObject; 
	public GameObject selectedPanel; 

    public bool isSelected {
        get {
            return _isSelected; 
        }
        set {
            // Only a change runs UpdateSelectedPanel; since the field starts false, setting false
            // first leaves both objects as they were.
            if(_isSelected != value)
            {
                _isSelected = value;
                UpdateSelectedPanel();
            }
        }
    }
	void Start ()
	{
	}

    private void Update()
    {
    }
    private void UpdateSelectedPanel()
    {
		selectedObject.SetActive(_isSelected);
        selectedPanel.SetActive(_isSelected); 
    }

}
