/*
 * On Start, clones itemCell once per defence item, initializes each clone's DefenceItem with its
 * data, then hides the template.
 */
using UnityEngine;

public class DefenceScreen : MonoBehaviour
{
    public GameObject itemCell;
    void Start() {
        for (int i = 0; i < GameManager.Instance.skDataHolder.defenceItems.Count; i++) {
            GameObject item = GameObject.Instantiate(itemCell, itemCell.transform.parent, false);
            DefenceItem defenceItem = item.GetComponent<DefenceItem>();
            defenceItem.Init(GameManager.Instance.skDataHolder.defenceItems[i]);
        }
        itemCell.gameObject.SetActive(false);
    }
}
