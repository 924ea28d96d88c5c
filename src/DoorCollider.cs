using System;
using UnityEngine;

/// <summary>
/// Solid collider of a door panel. It tells the door when the player walks into it or away from it.
/// </summary>
public class DoorCollider : MonoBehaviour
{
    public event Action<GameObject> OnDoorEnter;
    public event Action<GameObject> OnDoorExit;

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.GetComponentInParent<PlayerControl>() != null && OnDoorEnter != null)
        {
            OnDoorEnter(other.gameObject);
        }
    }

    void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.GetComponentInParent<PlayerControl>() != null && OnDoorExit != null)
        {
            OnDoorExit(other.gameObject);
        }
    }
}
