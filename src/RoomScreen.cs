/*
 * On Start, clones itemCell once per roomsInfo entry, calls Init on each clone's RoomItem
 * component with its data, then hides the template.
 */
using UnityEngine;

public class RoomScreen : MonoBehaviour
{

    public GameObject itemCell;
    void Start() {
        for (int i = 0; i < GameManager.Instance.skDataHolder.roomsInfo.Count; i++) {
            GameObject item = GameObject.Instantiate(itemCell, itemCell.transform.parent, false);
            RoomItem roomItem = item.GetComponent<RoomItem>();
            roomItem.Init(GameManager.Instance.skDataHolder.roomsInfo[i]);
        }
        itemCell.gameObject.SetActive(false);
    }
}
