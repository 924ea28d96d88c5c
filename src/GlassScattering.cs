/*
 * Breakable glass that shatters once when the player's collider touches it while jumping or
 * dashing. Breaking spawns a shard effect turned toward the player's facing, plays a sound and
 * makes this collider a trigger. It then disables the first child collider tagged Obstacles, swaps
 * the intact and broken visuals and alerts enemies in the room the camera follows. glassBreaked
 * keeps the break to one time, and each exit of the player from the trigger alerts the room again.
 */
using System.Collections;
using UnityEngine;


public class GlassScattering : MonoBehaviour
{
    PlayerControl player;
    bool tentativeTriggerSet;
    bool tentativeCollisionSet;
   [HideInInspector]
    public bool glassBreaked;
    public GameObject glassObj;
    public GameObject brokenGlassObj;

    void Awake()
    {
        // In the base builder editor the player reference is not taken here; the trigger handlers
        // fetch it again before use.
        if(GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR) {
            return;
        }
        player = LevelManager.Instance.playerController;
    }

    void Start()
    {
        
    }

    public void TentativeCollisionCheck()
    {
        if (!glassBreaked)
        {
            GameObject brokenGlass = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/Glasseffect")) as GameObject;
            brokenGlass.transform.SetParent(transform,false);
            tentativeTriggerSet = false;
            tentativeCollisionSet = false;

            // The shards face y 90 when the player's x scale is positive and -90 otherwise.
            brokenGlass.transform.eulerAngles = new Vector3(brokenGlass.transform.eulerAngles.x, (LevelManager.Instance.playerController.transform.localScale.x > 0) ? 90 : -90, brokenGlass.transform.eulerAngles.z);
            
            glassBreaked = true;
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_glass_shatter", false, false, 1);
            // As a trigger this collider no longer blocks bodies, but it still raises the trigger
            // callbacks below.
            GetComponent<BoxCollider2D>().isTrigger = true;
           
                BoxCollider2D[] childColliders = GetComponentsInChildren<BoxCollider2D>();
                for (int ctr = 0; ctr < childColliders.Length; ctr++)
                {
                    // Only the first collider tagged Obstacles found on this object or its
                    // children is disabled.
                    if (childColliders[ctr].tag == "Obstacles")
                    {
                        childColliders[ctr].gameObject.SetActive(false);
                        break;
                    }
                }
                glassObj.SetActive(false);
                brokenGlassObj.SetActive(true);
                // Enemies are alerted only when the camera follows a room.
                if (LevelManager.Instance.cameraController.roomFollow != null)
                {
                    LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheCurrentFloor(LevelManager.Instance.cameraController.roomFollow.gameObject);
                }
            
        }
    }

    IEnumerator TentativeCollisionCheckCoroutine()
    {
        yield return new WaitForSeconds(2);
        tentativeTriggerSet = false;
        tentativeCollisionSet = false;
    }

    void OnjumpEnd()
    {
        // Calls EnableDummyCollider by name after 3 seconds, so renaming that method would break
        // this call.
        Invoke("EnableDummyCollider", 3.0F);
    }

    void OnJumpStart()
    {

    }

    void EnableDummyCollider()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
       
        if (other.GetComponent<BoxCollider2D>() != null)
        {
             if (other.GetComponent<PlayerCollider>() != null)
             {
                 player = LevelManager.Instance.playerController;
                 if (player.IsJumping || player.isDashing)
                 {
                     TentativeCollisionCheck();
                 }
             }
        }

    }


    /// <summary>
    /// Catches a jump or dash that starts while the player is already inside the trigger.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.GetComponent<BoxCollider2D>() != null)
        {
            if (other.GetComponent<PlayerCollider>() != null)
            {
                if (!glassBreaked)
                {
                    player = LevelManager.Instance.playerController;
                    if (player.IsJumping || player.isDashing)
                    {
                        TentativeCollisionCheck();
                    }
                }
            }
        }
    }

  
    /// <summary>
    /// Each time the player's collider leaves, enemies in the followed room are alerted, whether or
    /// not the glass broke.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<BoxCollider2D>() != null)
        {
            if (other.GetComponent<PlayerCollider>() != null)
            {
                if (LevelManager.Instance.cameraController.roomFollow != null)
                {
                    LevelManager.Instance.enemyController.CheckAndAlertAllEnemiesInTheCurrentFloor(LevelManager.Instance.cameraController.roomFollow.gameObject);
                }
            }
        }
    }
}
