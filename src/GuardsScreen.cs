/*
 * On Start, clones itemCell once per guardsInfo entry, initializes each clone's GuardItem with its
 * data, then hides the template.
 */
using UnityEngine;

public class GuardsScreen : MonoBehaviour
{
    public GameObject itemCell;
    void Start() {
        for (int i = 0; i < GameManager.Instance.skDataHolder.guardsInfo.Count; i++) {
            GameObject item = GameObject.Instantiate(itemCell, itemCell.transform.parent, false);
            GuardItem guardItem = item.GetComponent<GuardItem>();
            guardItem.Init(GameManager.Instance.skDataHolder.guardsInfo[i]);
        }
        itemCell.gameObject.SetActive(false);
    }
}
