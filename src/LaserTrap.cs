/*
 * Kills the player on entering this trap's trigger volume, with both 3D and 2D physics, unless the
 * player is hidden or inside an elevator. trapEnabled, set true in Start, gates both checks.
 */
using UnityEngine;

public class LaserTrap : MonoBehaviour
{
    #region Public Fields
    public GameObject laserBeam;
    public bool trapEnabled;
    public LaserType currentLaserType;
    #endregion

    #region Private Field
    private float timer = 0;
    #endregion

    #region Main Methods
    void Start()
    {
        trapEnabled = true;
    }

    void OnTriggerStay2D(Collider2D other)
    {
    }

    void OnTriggerEnter(Collider other)
    {
        // PlayerControl is searched on the collider and its parents, so any child collider of the
        // player counts; the null test comes first so other objects are ignored.
        if (trapEnabled && other.GetComponentInParent<PlayerControl>()!=null && !other.GetComponentInParent<PlayerControl>().IsPlayerHidden && !other.GetComponentInParent<PlayerControl>().playerInsiderElevator)
        {
            //call laser death for player in the level protagonist or champion
            other.GetComponentInParent<PlayerControl>().PerformPlayerLaserDeath();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (trapEnabled && other.GetComponentInParent<PlayerControl>() != null && !other.GetComponentInParent<PlayerControl>().IsPlayerHidden && !other.GetComponentInParent<PlayerControl>().playerInsiderElevator)
        {
            //call laser death for player in the level protagonist or champion
            other.GetComponentInParent<PlayerControl>().PerformPlayerLaserDeath();
        }
    }

   
    void OnTriggerExit2D(Collider2D other)
    {
        if (trapEnabled && other.GetComponentInParent<PlayerControl>() != null)
        {
        }
    }
    #endregion

}
