/*
 * Lets a scroll-list entry either drag its surrounding ScrollRect or, when the drag leaves the
 * scroll area or the entry is tapped, resolve a world spawn point under the pointer. Start caches
 * the icon, a raycast layer (Extents for rooms, Room otherwise) and the ScrollRect four parents
 * up. Drag events are forwarded to that ScrollRect so the list still scrolls. The spawn point
 * comes from a 2D raycast at the pointer and is converted into the local space of the mission base
 * or the selected room.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MBUIMenuItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public ElementType _elementType;
    public MBItemModel mbItemModel;
    public Transform missionbaseTransRef;

    /// <summary>
    /// Set to 30 for drags and 40 for taps, then added to a room's local y.
    /// </summary>
    private float Y_offsetChamberSpawn;

    public ScrollRect scrollRef;

    private Image propertyImage;

    private int layer_mask;

    private Transform thisUItransform;
    private RectTransform rec;

    /// <summary>
    /// Makes one drag trigger the spawn path at most once; OnEndDrag resets it.
    /// </summary>
    private bool SPAWNED = false;


    private void Awake()
    {
        thisUItransform = transform;
    }

    private void Start()
    {
        propertyImage = transform.Find("PropertyImage").GetComponent<Image>();
        this._elementType = mbItemModel.type;
        SetPropertyIconImage();
        if (mbItemModel.type == ElementType.Room)
        {
            layer_mask = LayerMask.GetMask("Extents");
        }
        else
        {
            layer_mask = LayerMask.GetMask("Room");
        }
        // Requires this item to sit exactly four levels below the ScrollRect in the hierarchy.
        scrollRef = transform.parent.parent.parent.parent.GetComponent<ScrollRect>();
        rec = scrollRef.GetComponent<RectTransform>();
    }

    private void SetPropertyIconImage()
    {
        propertyImage.sprite = Resources.Load<Sprite>("Sprites/BaseBuilder/UI/ScrollViewIcons/" + mbItemModel.name);
    }

    #region IBeginDragHandler implementation
    public void OnBeginDrag(PointerEventData data)
    {
        scrollRef.OnBeginDrag(data);
    }
    #endregion

    #region IDragHandler implementation
    public void OnDrag(PointerEventData data)
    {
        if (SPAWNED)
            return;

        // Once the pointer leaves the ScrollRect's rect, the spawn runs and later drag events in
        // this gesture return before reaching the ScrollRect.
        if (!InsideScroll(data.position))
        {
            Y_offsetChamberSpawn = 30f;
            FindCorrectGridPosition(data.position);
            SPAWNED = true;
        }
        scrollRef.OnDrag(data);
    }
    #endregion

    #region IEndDragHandler implementation
    public void OnEndDrag(PointerEventData data)
    {
        SPAWNED = false;
        scrollRef.OnEndDrag(data);
    }
    #endregion

    public void OnPointerClick(PointerEventData data)
    {
        Y_offsetChamberSpawn = 40f;
        FindCorrectGridPosition(data.position);
    }

    private bool InsideScroll(Vector2 pos)
    {
        if (RectTransformUtility.RectangleContainsScreenPoint(rec, pos))
            return true;

        return false;
    }

    #region Methods


    private void FindCorrectGridPosition(Vector3 pos)
    {
        Camera cam = Camera.main;
        float x = pos.x;
        float y = pos.y;
        // Uses the camera's absolute z as depth, which lands on the z = 0 plane for a camera
        // facing along the z axis.
        Vector3 point3D = cam.ScreenToWorldPoint(new Vector3(x, y, Mathf.Abs((Camera.main.transform.position.z))));
        // Casts 100 units along +z, hitting only the layer chosen in Start.
        RaycastHit2D hit = Physics2D.Raycast(point3D, Vector3.forward, 100, layer_mask);
        if (hit)
        {
            Vector2 targetPos = hit.point;
            ObjectCreater(targetPos, true);
        }
        else
        {
            // Without a hit, the item's own x with y 0 is used and the point is marked unaligned.
            ObjectCreater(new Vector2(thisUItransform.position.x, 0), false);
        }
    }

    private void ObjectCreater(Vector2 spawnPoint, bool aligned)
    {

        if (mbItemModel.type == ElementType.Room)
        {
            Vector2 localSpawnPoint = (Vector2)missionbaseTransRef.InverseTransformPoint(spawnPoint);
            localSpawnPoint = new Vector2(localSpawnPoint.x, localSpawnPoint.y + Y_offsetChamberSpawn);
        }
        else
        {
            // Non-room items need a selected room, or nothing happens; unaligned points are
            // flattened to the room's local y of 0.
            if (BaseBuilderLoader.Instance.roomLayoutHandler.selectedRoomBase == null)
                return;
            Vector2 localSpawnPoint = (Vector2)BaseBuilderLoader.Instance.roomLayoutHandler.selectedRoomBase.transform.InverseTransformPoint(spawnPoint);
            if (!aligned)
                localSpawnPoint = new Vector2(localSpawnPoint.x, 0);
        }
    }
    #endregion
}
