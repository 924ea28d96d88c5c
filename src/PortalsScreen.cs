/*
 * On Start, clones itemCell once per portalsInfo entry, initializes each clone's PortalItem with
 * its data, then hides the template.
 */
using UnityEngine;

public class PortalsScreen : MonoBehaviour
{
    public GameObject itemCell;
    void Start () {
        for (int i = 0; i < GameManager.Instance.skDataHolder.portalsInfo.Count; i++) {
            GameObject item = GameObject.Instantiate (itemCell, itemCell.transform.parent, false);
            PortalItem portalItem = item.GetComponent<PortalItem> ();
            portalItem.Init (GameManager.Instance.skDataHolder.portalsInfo [i]);
        }
        itemCell.gameObject.SetActive (false);
	}
}
