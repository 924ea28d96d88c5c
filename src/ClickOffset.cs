/*
 * Lets a UI element be dragged while keeping the grab point under the pointer. On pointer-down it
 * stores the offset between the pointer's world position and the RectTransform position, and each
 * drag places the element at the pointer minus that offset, keeping its z.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class ClickOffset : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    private RectTransform thisGameObjectRectTransform;
    private Vector2 clickPosition;
    private Vector2 pivotPosition;
    private float xOffset, yOffset;

    // Use this for initialization
    void Awake()
    {
        thisGameObjectRectTransform = gameObject.GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData data)
    {
        clickPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pivotPosition = thisGameObjectRectTransform.position;

        xOffset = clickPosition.x - pivotPosition.x;
        yOffset = clickPosition.y - pivotPosition.y;
    }

    public void OnDrag(PointerEventData data)
    {
        Vector3 tPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        thisGameObjectRectTransform.position = new Vector3(tPos.x - xOffset, tPos.y - yOffset, thisGameObjectRectTransform.position.z);
    }
}
