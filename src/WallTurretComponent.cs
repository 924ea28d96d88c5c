/*
 * Forwards 2D trigger events to its assigned WallTurret and measures the space around the turret
 * with raycasts. CalculateBounds sums the horizontal distances to Ground hits on the left and
 * right, then casts left over that length to record a Room BoxCollider2D. currentWallTurret must
 * be assigned before any trigger fires or CalculateBounds runs.
 */
using UnityEngine;

public class WallTurretComponent : MonoBehaviour
{
    private PlayerControl player;

    [HideInInspector]
    public WallTurret currentWallTurret;
    [HideInInspector]
    public BoxCollider2D roomSizeCollider;

    // Use this for initialization
    void Start()
    {
        if (LevelManager.Instance != null)
        {
            player = LevelManager.Instance.playerController;
        }
    }

    public void CalculateBounds()
    {
        int layer = LayerMask.NameToLayer("Ground");
        int clinginglayer = LayerMask.NameToLayer("Clinging");

        // One bit per layer index; a ray stops at the first Ground or Clinging collider, and only
        // Ground hits add distance below.
        LayerMask layerMask = (1 << layer) | (1 << clinginglayer);

        RaycastHit2D hit;

        float boxLength = 0f;

        hit = Physics2D.Raycast(currentWallTurret.turretBoxCollider.bounds.center, Vector3.left, Mathf.Infinity, layerMask);
        if (hit && hit.collider != null)
        {
            GameObject boxObj = hit.collider.gameObject;

            if (boxObj.layer == layer)
            {
                // Measured from this transform and not from the ray origin: a wall at x = 2 with
                // this object at x = 10 adds 8.
                float _distance = this.transform.position.x - boxObj.transform.position.x;
                if (!(boxObj.tag == "StairCase"))
                {
                    boxLength += _distance;
                }
            }
        }

        hit = Physics2D.Raycast(currentWallTurret.turretBoxCollider.bounds.center, Vector3.right, Mathf.Infinity, layerMask);
        if (hit && hit.collider != null)
        {
            GameObject boxObj = hit.collider.gameObject;

            if (boxObj.layer == layer)
            {
                float _distance = boxObj.transform.position.x - this.transform.position.x;
                if (!(boxObj.tag == "StairCase"))
                {
                    boxLength += _distance;
                }
            }
        }

        int roomLayer = LayerMask.NameToLayer("Room");
        layerMask = 1 << roomLayer;

        // This ray only reaches as far as the summed width, so a room collider lying beyond it
        // leaves roomSizeCollider unchanged.
        hit = Physics2D.Raycast(currentWallTurret.turretBoxCollider.bounds.center, Vector3.left, boxLength, layerMask);
        if (hit && hit.collider != null)
        {
            GameObject boxObj = hit.collider.gameObject;
            if (boxObj.layer == roomLayer)
            {
                roomSizeCollider = boxObj.GetComponent<BoxCollider2D>();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        currentWallTurret.PlayerEnterTurretRegion(other);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Called repeatedly while a collider stays inside, so the enter handler runs again each
        // time, and every collider is passed on unfiltered.
        currentWallTurret.PlayerEnterTurretRegion(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        currentWallTurret.PlayerExitTurretRegion(other);
    }
}
