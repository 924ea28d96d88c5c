/*
 * Lets the user drag a UI item out of a list or scroll the list instead. On drag start, the
 * pointer's first movement direction decides which one happens. For a pickup, a copy of controller
 * is created and follows the pointer, shrinking as it nears thresholdObject. For a scroll, the
 * drag events are passed on to scrollRect. At drag end, a UI raycast looks for an object tagged
 * tagName and raises OnobjectDetected, or otherwise OnObjectUnDetected, and then destroys the
 * copy. controller must be set, by InitializeDrag or in the Inspector, before a pickup can happen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;


public class Dragable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public LayoutElement layoutElement;
    public GameObject controller;
    public string tagName;
    GameObject dragableObject;
    public bool horizontalScroll;
    public Transform ParentTransform;
    public event Action<GameObject> OnobjectDetected;
    public event Action<bool> OnObjectUnDetected;
    public Transform destinationTransform;
    public ScrollRect scrollRect;
    RectTransform rectTransform;
    /// <summary>
    /// Width in degrees of the band that counts as scrolling. For a vertical list, angles from 67.5
    /// to 112.5 scroll; for example, a delta of (1,1) gives 45 degrees and picks the item up.
    /// </summary>
    float threshold = 45f;
    /// <summary>
    /// Set in OnBeginDrag; while true, OnDrag and OnEndDrag forward the events to scrollRect.
    /// </summary>
    bool alloScroll;
    public bool removeFromScroll = false;

    [SerializeField]
    private RectTransform thresholdObject;
    private Vector3 startPos;
    private float destinationThreshold;

    void Start()
    {
        // The root canvas rect is the plane onto which pointer positions are projected into world
        // space.
        rectTransform = transform.root.GetComponent<RectTransform>();
    }

    public void InitializeDrag(LayoutElement layoutElement, GameObject controller)
    {
        this.layoutElement = layoutElement;
        this.controller = controller;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        float angle = Vector2.Angle(Vector2.right, eventData.delta);
        bool pickUp = false;
        if (!horizontalScroll)
        {
            if (angle < 90 - threshold / 2 || angle > 90 + threshold / 2)
            {
                pickUp = true;
            }
        }
        if (horizontalScroll)
        {
            if (angle > threshold / 2 && angle < 180 - threshold / 2)
            {
                pickUp = true;
            }
        }
        if (pickUp)
        {
            alloScroll = false;
            // Only one copy exists at a time; OnEndDrag destroys it and sets the field back to
            // null.
            if (dragableObject == null)
            {
                dragableObject = GameObject.Instantiate(controller) as GameObject;
                if (layoutElement != null)
                {
                    if (dragableObject.name == "icon(Clone)")
                    {
                        layoutElement.ignoreLayout = false;
                    }
                    else
                    {
                        layoutElement.ignoreLayout = true;
                    }
                }
                if (removeFromScroll)
                {
                    // Scaling to zero hides the original while its copy is dragged; OnEndDrag
                    // restores the scale to one.
                    controller.transform.localScale = Vector3.zero;
                }

                // With no ParentTransform, the copy goes under this object's great-grandparent,
                // keeping its local values.
                if (ParentTransform == null)
                    dragableObject.transform.SetParent(this.transform.parent.parent.parent, false);
                else
                    dragableObject.transform.SetParent(ParentTransform, false);
            }
        }
        else
        {
            alloScroll = true;
            if (scrollRect != null)
            {
                scrollRect.OnBeginDrag(eventData);
            }
        }
        // startPos is recorded even when scrolling, and destinationThreshold is the distance from
        // it to thresholdObject.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, eventData.pressEventCamera, out startPos);
        if (thresholdObject != null)
            destinationThreshold = Mathf.Abs(Vector2.Distance(startPos, thresholdObject.transform.position));
    }

    public void OnDrag(PointerEventData data)
    {
        if (alloScroll)
        {
            if (scrollRect != null)
            {
                scrollRect.OnDrag(data);
            }
        }
        if (dragableObject != null)
        {
            Vector3 localPoint = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, data.pressEventCamera, out localPoint);

            if (thresholdObject != null)
            {
                float dist = Mathf.Abs(Vector3.Distance(startPos, localPoint));
                // The scale eases from 1 down to thresholdObject's x scale over
                // destinationThreshold. For example, with scale 0.5 and threshold 200, a distance
                // of 100 gives 0.75, and any distance of 200 or more gives 0.5.
                float sizeFactor = 1 - ((Mathf.Min(dist, destinationThreshold) / destinationThreshold) * (1 - thresholdObject.transform.localScale.x));
                dragableObject.transform.localScale = Vector3.one * sizeFactor;
            }

            // The copy is placed at the mouse position rather than at data.position.
            dragableObject.transform.position = localPoint;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        startPos = Vector3.zero;
        if (alloScroll)
        {
            if (scrollRect != null)
            {
                scrollRect.OnEndDrag(eventData);
            }
        }
        if (dragableObject != null)
        {
            if (layoutElement != null)
            {
                layoutElement.ignoreLayout = false;
            }
            if (removeFromScroll)
            {
                controller.transform.localScale = Vector3.one;
            }
            List<RaycastResult> raycastResult = new List<RaycastResult>();
            // The first hit carrying tagName is taken, but only if OnobjectDetected has a
            // subscriber; otherwise the code falls through to the undetected path.
            EventSystem.current.RaycastAll(eventData, raycastResult);
            for (int i = 0; i < raycastResult.Count; i++)
            {
                RaycastResult rcResult = raycastResult[i];
                if (rcResult.gameObject.tag == this.tagName && OnobjectDetected != null)
                {
                    OnobjectDetected(raycastResult[i].gameObject);
                    Destroy(dragableObject);
                    dragableObject = null;
                    return;
                }
            }
            // This is reached only when no tagged hit was handled, because a match returns early.
            if (OnObjectUnDetected != null)
                OnObjectUnDetected(true);
            Destroy(dragableObject);
            dragableObject = null;
        }
    }
}
