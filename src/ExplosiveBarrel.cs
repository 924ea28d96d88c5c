/*
 * Manages a group of explosive barrels that share one shoot icon and one blast area. Start builds
 * the icon on the first barrel and finds the room the barrels sit in. FixedUpdate then shows the
 * icon only while the camera follows that room and the player holds a gun-type weapon. Trigger
 * callbacks keep a list of the player, enemies and other barrels inside the blast area, and a
 * click on the icon asks the player to shoot. StartExplosion hides each barrel after a delay,
 * damages listed characters by their distance from the collider centre and chains into listed
 * barrels that have not exploded yet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveBarrel : MonoBehaviour
{
    /// <summary>
    /// Each entry swaps its actualObj for its effectedObj when it explodes; the first entry also
    /// carries the shoot icon, and the count sets both the icon offset and the enemy damage factor.
    /// </summary>
    public List<Barrals> barrals;
    /// <summary>
    /// True until StartExplosion runs; the trigger callbacks, the icon and chained explosions all
    /// check it, so a group whose flag is false is skipped by a chain.
    /// </summary>
    public bool canShoot;

    /// <summary>
    /// Player objects, enemy parent objects and barrel objects currently inside this trigger, kept
    /// without duplicates and read by StartExplosion.
    /// </summary>
    List<GameObject> effectedObjects;

    private Clickable shootIcon;
    /// <summary>
    /// Room collider found by CalculateBounds; FixedUpdate compares it with the room the camera
    /// follows to decide whether the icon may show.
    /// </summary>
    private BoxCollider2D roomSizeCollider;

    // Start is called before the first frame update
    void Start()
    {
        canShoot = true;
        effectedObjects = new List<GameObject>();
        string explosiveIcon = "Prefabs/DevPrefabs/ActionIcon_Anim";
        // With an empty barrel list no icon is made and shootIcon stays null, which
        // CheckAndEnableButton tolerates.
        if (barrals.Count > 0)
        {
            GameObject actionButton = Instantiate(Resources.Load(explosiveIcon)) as GameObject;
            actionButton.transform.SetParent(barrals[0].GetComponent<Barrals>().actualObj.transform, false);
            // The icon sits above the first barrel and moves right by 2 per extra barrel, e.g. 3
            // barrels give local x 4 and y 9.
            actionButton.transform.localPosition = new Vector3(2 * (barrals.Count - 1), 9, 0);
            GameObject icon = actionButton.transform.Find("AnimObject").gameObject;
            Sprite shootSprite = Resources.Load<Sprite>("Sprites/sp_icons/SP_gun");
            actionButton.transform.localScale = new Vector3(1, 1, 4);
            actionButton.name = "ShootIcon";
            // Starts hidden; FixedUpdate shows and hides this object through CheckAndEnableButton,
            // which toggles the icon's parent.
            actionButton.SetActive(false);

            shootIcon = icon.GetComponent<Clickable>();
            shootIcon.clickType = ClickableType.kActionCameraShoot;
            // Widens the icon's click area by 4 units on x and keeps its height.
            shootIcon.GetComponent<BoxCollider2D>().size = new Vector2(shootIcon.GetComponent<BoxCollider2D>().size.x + 4, shootIcon.GetComponent<BoxCollider2D>().size.y);
            shootIcon.iconSprite.GetComponent<SpriteRenderer>().sprite = shootSprite;
            shootIcon.name = "Shoot";
            // A click on the icon runs OnClickedShootButton.
            shootIcon.OnClick += OnClickedShootButton;
        }
        CalculateBounds();
    }

    /// <summary>
    /// Finds the room this barrel is in: casts left and right from the collider centre against the
    /// Ground layer, sums the x distances to the hits that are not staircases, then casts left
    /// against the Room layer for that summed length and keeps the first room collider hit.
    /// </summary>
    public void CalculateBounds()
    {
        int groundLayerIndex = LayerMask.NameToLayer("Ground");
        var groundLayerMask = (LayerMask)(1 << groundLayerIndex);
        float distanceToCheck = 0;

        RaycastHit2D hit;
        hit = Physics2D.Raycast(GetComponent<BoxCollider2D>().bounds.center, Vector3.left, float.PositiveInfinity, groundLayerMask);
        if (hit != null)
        {
            if (hit.collider != null)
            {
                GameObject obj = hit.collider.gameObject;
                if (obj.layer == groundLayerIndex)
                {
                    // Each cast adds the distance from the barrel x to the hit object's x.
                    // Example: barrel at 10, left ground at 2, right ground at 18 gives 8 + 8 = 16.
                    float dis = gameObject.transform.position.x - obj.transform.position.x;
                    // Hits tagged StairCase add nothing to the cast length.
                    if (obj.tag != "StairCase")
                    {
                        distanceToCheck += dis;
                    }
                }
            }

        }
        hit = Physics2D.Raycast(GetComponent<BoxCollider2D>().bounds.center, Vector3.right, float.PositiveInfinity, groundLayerMask);
        if (hit != null)
        {
            if (hit.collider != null)
            {
                GameObject obj = hit.collider.gameObject;
                if (obj.layer == groundLayerIndex)
                {
                    float dis = obj.transform.position.x - gameObject.transform.position.x;
                    if (obj.tag != "StairCase")
                    {
                        distanceToCheck += dis;
                    }
                }
            }
        }

        int roomLayerIndex = LayerMask.NameToLayer("Room");
        // The ground mask variable is reused here to hold the Room layer mask.
        groundLayerMask = (LayerMask)(1 << roomLayerIndex);
        hit = Physics2D.Raycast(GetComponent<BoxCollider2D>().bounds.center, Vector3.left, distanceToCheck, groundLayerMask);
        if (hit != null)
        {
            if (hit.collider != null)
            {
                GameObject obj = hit.collider.gameObject;
                if (obj.layer == roomLayerIndex)
                {
                    roomSizeCollider = obj.GetComponent<BoxCollider2D>();
                }
            }
        }
    }

    /// <summary>
    /// Waits delay seconds, then hides the intact barrel and shows its exploded version.
    /// </summary>
    IEnumerator ExplodeBarrel(Barrals barral, float delay)
    {
        yield return new WaitForSeconds(delay);
        barral.actualObj.SetActive(false);
        barral.effectedObj.SetActive(true);
    }

    /// <summary>
    /// Clears canShoot before anything else, so a chained barrel whose own list holds this one
    /// finds the flag false and does not call back in.
    /// </summary>
    public void StartExplosion()
    {
        canShoot = false;
        for (int i = 0; i < barrals.Count; i++)
        {
            Barrals barral = barrals[i];
            float delay = 0;
            // The delay is reset on each pass, so the first barrel goes at once and every later
            // one at 0.35 s, e.g. 3 barrels give 0, 0.35 and 0.35.
            if (i >= 1)
            {
                delay += 0.35f;
            }
            StartCoroutine(ExplodeBarrel(barral,delay));
        }

        // The flags set on the player in OnTriggerEnter2D are cleared, since this barrel can no
        // longer be shot.
        LevelManager.Instance.playerController.isNearToExplosiveBarrel = false;
        LevelManager.Instance.playerController.nearExplosiveBarrel = null;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[3], "sfx_explosion", false, false, 1);
        foreach (GameObject obj in effectedObjects)
        {
            if ((obj.GetComponent<PlayerControl>() != null))
            {
                if (!obj.GetComponent<PlayerControl>().isDead)
                {
                  // The distance is horizontal only, measured from this collider's centre to the
                  // object's position.
                  float value = GetComponent<BoxCollider2D>().bounds.center.x - obj.transform.position.x;
                  float absValue = Mathf.Abs(value);
                   // Within 5 units the player takes three times the kick damage, from 5 up to 15
                   // units it takes one times the kick damage, and from 15 on it takes none.
                   if (absValue < 5)
                   {
                        obj.GetComponent<PlayerControl>().CheckAndDie(3*GameManager.Instance.skDataHolder.masterValues.playerKickDamage, 0, false, "ExplosiveBarrelEffect", EnemyType.kNone);
                    }
                   else if(absValue < 15)
                   {
                     obj.GetComponent<PlayerControl>().CheckAndDie(GameManager.Instance.skDataHolder.masterValues.playerKickDamage, 0, false);
                   }
                }
            }
            if (obj.GetComponent<EnemyPatrol>() != null)
            {
                // Enemies flagged targetedToBarrel are left out of the damage.
                if (!obj.GetComponent<EnemyPatrol>().targetedToBarrel)
                {
                   if(!obj.GetComponent<EnemyPatrol>().isEnemyDied)
                   {
                    // Enemies at 16 units or more get damageFactor 0 and still have CheckAndDie
                    // called. Example with 2 barrels: factor 6 under 5 units, 2 under 16.
                    int damageFactor = 0;
                    float value = GetComponent<BoxCollider2D>().bounds.center.x - obj.transform.position.x;
                    float absValue = Mathf.Abs(value);
                    if (absValue < 5)
                    {
                        damageFactor = 3*barrals.Count;
                    }
                    else if (absValue < 16)
                    {
                        damageFactor = barrals.Count;
                    }
                    // The objective counts only enemies that this damage killed.
                    obj.GetComponent<EnemyPatrol>().CheckAndDie(null, false,damageFactor);
                    if (obj.GetComponent<EnemyPatrol>().isEnemyDied)
                    {
                        LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.KillUsingBarrelExplosion,1);
                    }
                  }
                }
            }
            // Listed barrels that can still be shot explode too, and they may chain further
            // through their own lists.
            if (obj.GetComponent<ExplosiveBarrel>() != null)
            {
                if (obj.GetComponent<ExplosiveBarrel>().canShoot)
                {
                    obj.GetComponent<ExplosiveBarrel>().StartExplosion();                    
                }
            }
        }
        
    }

    /// <summary>
    /// The icon shows only when the camera is not in AR mode, this barrel's room is the one the
    /// camera follows, the player is active, canShoot is true and the player holds a Gun,
    /// AutomaticRiffle or UmbrellaGun; every other case hides it.
    /// </summary>
    void FixedUpdate()
    {
        // Nothing happens while no LevelManager exists.
        if (LevelManager.Instance != null)
        {
            if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && roomSizeCollider == LevelManager.Instance.cameraController.roomFollow && LevelManager.Instance.playerController.IsActive && canShoot)
            {
                if (canShoot)
                {
                    if ((LevelManager.Instance.playerController.weaponType == WeaponType.Gun
                      || LevelManager.Instance.playerController.weaponType == WeaponType.AutomaticRiffle
                      || LevelManager.Instance.playerController.weaponType == WeaponType.UmbrellaGun))
                    {
                        CheckAndEnableButton(true, shootIcon);
                    }
                    else
                    {
                        CheckAndEnableButton(false, shootIcon);
                    }

                }
                else
                {
                    CheckAndEnableButton(false, shootIcon);
                }

            }
            else
            {
                CheckAndEnableButton(false, shootIcon);
            }
        }

    }

    /// <summary>
    /// Shows or hides the icon by toggling its parent, the spawned action button. Showing also
    /// makes it the single action controller's current clickable, but only if it was hidden before;
    /// hiding clears that current clickable if it equals this button, even when the button is null.
    /// </summary>
    void CheckAndEnableButton(bool status, Clickable button)
    {
        if (status) //is true turn on the icon
        {
            if (button != null)
            {
                if (button.gameObject.transform.parent.gameObject.activeInHierarchy == false)
                {
                    button.gameObject.transform.parent.gameObject.SetActive(true);
                    if (LevelManager.Instance.singleActionController.CurrentClickableObject != button)
                    {
                        LevelManager.Instance.singleActionController.CurrentClickableObject = button;

                    }
                }
            }
        }
        else    //is false turn off the icon
        {
            if (button != null)
            {
                if (button.gameObject.transform.parent.gameObject.activeInHierarchy == true)
                {
                    button.gameObject.transform.parent.gameObject.SetActive(false);
                }
            }
            if (LevelManager.Instance.singleActionController.CurrentClickableObject == button)
            {
                LevelManager.Instance.singleActionController.CurrentClickableObject = null;
            }
        }
    }

    /// <summary>
    /// Only overlapping barrels are added here; the player and enemies are added on enter.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if ((other.GetComponentInParent<PlayerControl>() != null) && canShoot)
        {
            float value = GetComponent<BoxCollider2D>().bounds.center.x - other.transform.position.x;
        }
        if (canShoot)
        {
            if (other.GetComponent<ExplosiveBarrel>() != null)
            {
                if (!effectedObjects.Contains(other.gameObject))
                {
                    effectedObjects.Add(other.gameObject);
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (canShoot)
        {
           
                // The player counts only through colliders on the Hero layer; it is listed by the
                // collider's own object and is told which barrel it is near.
                if ((other.GetComponentInParent<PlayerControl>() != null) && other.gameObject.layer == LayerMask.NameToLayer("Hero"))
                {
                    if (!effectedObjects.Contains(other.gameObject))
                    {
                        effectedObjects.Add(other.gameObject);
                    }
                    other.GetComponentInParent<PlayerControl>().isNearToExplosiveBarrel = true;
                    other.GetComponentInParent<PlayerControl>().nearExplosiveBarrel = gameObject;
                }
                // Enemies are listed by the collider's parent object, which StartExplosion then
                // checks for EnemyPatrol.
                if ((other.GetComponentInParent<EnemyPatrol>() != null) && !effectedObjects.Contains(other.gameObject.transform.parent.gameObject))
                {
                    effectedObjects.Add(other.gameObject.transform.parent.gameObject);
                }
                if (other.GetComponent<ExplosiveBarrel>() != null)
                {
                    if (!effectedObjects.Contains(other.gameObject))
                    {
                        effectedObjects.Add(other.gameObject);
                    }
                }
            
         }
        
    }
    /// <summary>
    /// Removes the player and enemies as they leave, while barrels stay listed once added; nothing
    /// changes after canShoot turns false.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        if (canShoot)
        {
            if ((other.GetComponentInParent<PlayerControl>() != null) && other.gameObject.layer == LayerMask.NameToLayer("Hero"))
            {
                if (effectedObjects.Contains(other.gameObject))
                {
                    effectedObjects.Remove(other.gameObject);
                }
                other.GetComponentInParent<PlayerControl>().isNearToExplosiveBarrel = false;
                other.GetComponentInParent<PlayerControl>().nearExplosiveBarrel = null;
            }
            if ((other.GetComponentInParent<EnemyPatrol>() != null) && effectedObjects.Contains(other.gameObject.transform.parent.gameObject))
            {
                effectedObjects.Remove(other.gameObject.transform.parent.gameObject);
            }
        }
       
    }

    /// <summary>
    /// Shoots only outside AR mode and with a clear line to the barrel; the player is given this
    /// object's parent, not this object.
    /// </summary>
    void OnClickedShootButton(GameObject gameObject)
    {
        if (LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode && CanSeeBarrel())
        {
            LevelManager.Instance.playerController.ShootExplosive(transform.parent.gameObject);
        }
    }

    //Checks if the player can hit directly to the barrel
    bool CanSeeBarrel()
    {
        // The line runs from the top centre of the player's collider to the top centre of this
        // collider, and z is dropped when the Vector3 values become Vector2.
        Vector2 playerEye = new Vector3(LevelManager.Instance.playerController.PlayerBoxCollider.bounds.center.x, LevelManager.Instance.playerController.PlayerBoxCollider.bounds.max.y, gameObject.transform.position.z);
        Vector2 BarralPosition = new Vector3(gameObject.GetComponent<BoxCollider2D>().bounds.center.x, gameObject.GetComponent<BoxCollider2D>().bounds.max.y, gameObject.transform.position.z);
        // Any Ground collider on that line blocks the shot.
        if (Physics2D.Linecast(playerEye , BarralPosition, 1 << LayerMask.NameToLayer("Ground")))
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
