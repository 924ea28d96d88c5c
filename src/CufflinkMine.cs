using UnityEngine;

/// <summary>
/// A thrown cufflink mine or grenade (prefabs DevPrefabs/CufflinkMine and DevPrefabs/Granade).
/// Once a mine lands it draws the enemies of its room to it; either one goes off on the first enemy
/// that touches it.
/// </summary>
public class CufflinkMine : MonoBehaviour
{
    private BoxCollider2D roomSizeCollider;
    private bool landed, exploded;

    /// <summary>
    /// The mine faces the way it was thrown.
    /// </summary>
    public void Init(Vector2 velocity)
    {
        transform.localScale = new Vector3(Mathf.Sign(velocity.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (landed || other.gameObject.layer != LayerMask.NameToLayer("Ground"))
        {
            return;
        }
        landed = true;
        // The room is found the way enemies find theirs: a ray on the Room layer from the mine.
        RaycastHit2D roomRaycast = Physics2D.Raycast(transform.position, Vector3.right, Mathf.Infinity, 1 << LayerMask.NameToLayer("Room"));
        if (roomRaycast && roomRaycast.collider != null)
        {
            roomSizeCollider = roomRaycast.collider.GetComponent<BoxCollider2D>();
        }
        if (name == "CufflinkMine")
        {
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "CufflinkMineBeep", false, false, 1f);
            LevelManager.Instance.enemyController.MoveEnemiesTowardsCufflinkMine(transform.position, roomSizeCollider);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (exploded || other.gameObject.layer != LayerMask.NameToLayer("Enemy"))
        {
            return;
        }
        EnemyPatrol enemy = other.GetComponentInParent<EnemyPatrol>();
        if (enemy == null || enemy.isEnemyDied)
        {
            return;
        }
        exploded = true;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_explosion", false, false, 1f);
        enemy.HitByCufflinkMine(transform.position, name == "Granade" ? Constants.GRENADE : Constants.CUFFLINK_MINE);
        // The other enemies drawn to this mine go back to their patrol.
        if (roomSizeCollider != null)
        {
            LevelManager.Instance.enemyController.DisableCufflinkMode(roomSizeCollider.gameObject, enemy);
        }
        Destroy(gameObject);
    }
}
