/*
 * Each frame, scales this sprite to fill the grid item's bounds and centres it on the item's cell
 * area at z zero.
 */
using UnityEngine;

public class SpriteBoundsHandler : MonoBehaviour
{
    public GridItem item;
    SpriteRenderer sr;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        Vector3 scale = new Vector3();
        // A ratio of sizes: an item bound 2 wide over a 0.5-wide sprite gives scale 4.
        scale.x = item.Bounds.size.x / sr.sprite.bounds.size.x;
        scale.y = item.Bounds.size.y / sr.sprite.bounds.size.y;
        scale.z = 1;
        this.transform.localScale = scale;
        Vector3 pos = transform.position;
        pos.x = item.Position.x + 0.5f * item.Size.x;
        pos.y = item.Position.y + 0.5f * item.Size.y;
        pos.z = 0;
        this.transform.position = pos;
    }
}
