/*
 * On Start, clones itemCell once per resource object, calls Init on each clone's ResourceItem with
 * its data, then hides the template.
 */
using UnityEngine;

public class ResourceScreen : MonoBehaviour
{
    public GameObject itemCell;
    void Start() {
        for (int i = 0; i < GameManager.Instance.skDataHolder.resourceObjects.Count; i++) {
            GameObject item = GameObject.Instantiate(itemCell, itemCell.transform.parent, false);
            ResourceItem resourceItem = item.GetComponent<ResourceItem>();
            resourceItem.Init(GameManager.Instance.skDataHolder.resourceObjects[i]);
        }
        itemCell.gameObject.SetActive(false);
    }
}
