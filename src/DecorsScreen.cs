/*
 * On Start, clones itemCell once per static object, initializes each clone's DecorItem with its
 * data, then hides the template.
 */
using UnityEngine;

public class DecorsScreen : MonoBehaviour
{
    public GameObject itemCell;
    void Start() {
        for (int i = 0; i < GameManager.Instance.skDataHolder.staticObjects.Count; i++) {
            GameObject item = GameObject.Instantiate(itemCell, itemCell.transform.parent, false);
            DecorItem decorItem = item.GetComponent<DecorItem>();
            decorItem.Init(GameManager.Instance.skDataHolder.staticObjects[i]);
        }
        itemCell.gameObject.SetActive(false);
    }
}
