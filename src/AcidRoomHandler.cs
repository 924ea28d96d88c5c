/*
 * Fails the level when a collider on the Hero layer touches this object and its parent
 * PlayerControl is not already dead.
 */
using UnityEngine;

public class AcidRoomHandler : MonoBehaviour {

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Hero"))
        {
            PlayerControl controller = other.gameObject.GetComponentInParent<PlayerControl>();
            if (controller != null && !controller.isDead)
            {
                LevelManager.Instance.LevelFailed(null);
            }
        }
    }

    
}
