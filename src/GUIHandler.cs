/*
 * Shows and hides a pop-up taken from this object's first child, which starts hidden. Both the yes
 * and no handlers only hide it again, and one overload also keeps the grid item the pop-up was
 * opened for.
 */
using UnityEngine;

using UnityEngine.UI;

public class GUIHandler : MonoBehaviour
{
    #region Private Variables
    [SerializeField]
    private GameObject _popUpButon;
    private GridItem _gridItemRef;
    #endregion

    #region Private Methods

    void Awake()
    {
        // This replaces any value set in the inspector, so the pop-up must be child 0.
        _popUpButon = transform.GetChild(0).gameObject;
        _popUpButon.SetActive(false);
    }

    public void PopUpStatus(bool _status)
    {
        _popUpButon.SetActive(_status);
    }
    public void PopUpStatus(bool _status, GridItem _gridItemUsed)
    {
        _gridItemRef = _gridItemUsed;
        _popUpButon.SetActive(_status);
    }

    public void YesClicked()
    {
        PopUpStatus(false);
    }

    public void NoClicked()
    {
        PopUpStatus(false);
    }

    #endregion
}
