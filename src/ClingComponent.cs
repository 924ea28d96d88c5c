/*
 * Creates a wall-edge point the hero can hang or cling from. At Start, unless insideRoom is set,
 * it probes three diagonal line casts from just beside its collider against the Room and BlackBox
 * layers, and destroys itself if any cast hits a collider not tagged EmptyFloor. While it exists,
 * a qualifying hero collider entering its trigger is moved into the hanging or clinging state
 * through PlayerControl.MovePlayerToHangingOrClingingEffect. The sign of localScale.x picks which
 * side of the collider the player is placed on.
 */
using UnityEngine;

public class ClingComponent : MonoBehaviour {

	/// <summary>
	/// Cached in Awake so Start can read its bounds.
	/// </summary>
	BoxCollider2D clingCollider;

    /// <summary>
    /// When true, Start skips the probe and the object is always kept.
    /// </summary>
    public bool insideRoom;

	// Use this for initialization
	void Awake ()
    {
        clingCollider = GetComponent<BoxCollider2D>();
	}

	void Start () {

        if (insideRoom)
        {
            return;
        }

        int roomLayer = LayerMask.NameToLayer("Room");
		int blackLayer = LayerMask.NameToLayer("BlackBox");
		// Combined mask, so the casts can hit only colliders on these two layers.
		LayerMask exceptionMask = (1 << roomLayer) | (1 << blackLayer);
        float objWidth = clingCollider.bounds.size.x;

        var bounds = clingCollider.bounds;
        // Sign of the x scale picks the side: positive starts the probe just left of the collider,
        // negative just right.
        float translationValue = Mathf.Sign (transform.localScale.x);
        Vector3 from;
        if (translationValue > 0) {
            from = new Vector3 (bounds.min.x - 0.1f, bounds.center.y, bounds.center.x);
        } else {
			from = new Vector3 (bounds.max.x + 0.1f, bounds.center.y, bounds.center.x);
        }

		// First cast goes up 3 units and across by the collider's width; with width 4 from (10,5)
		// it ends at (14,8).
		Vector3 to = from + new Vector3(objWidth, 3f, 0);
		Debug.DrawLine(from, to, Color.yellow, 30f);
		RaycastHit2D hit = Physics2D.Linecast(from, to, exceptionMask);

		if (hit != null && hit.collider != null) {
			GameObject crossingObject = hit.collider.gameObject;
			if (crossingObject.layer == roomLayer || crossingObject.layer == blackLayer) {
				// EmptyFloor hits are allowed; any other room or black-box collider removes the
				// point. Destroy takes effect at the end of the frame, so the remaining casts
				// still run.
				if (crossingObject.tag != "EmptyFloor") {
					Destroy (gameObject);
				}
			}
		}

		// Second cast mirrors the first to the other side, again 3 units up.
		to = from + new Vector3(-objWidth, 3f, 0);
		Debug.DrawLine(from, to, Color.magenta, 30f);
		hit = Physics2D.Linecast(from, to, exceptionMask);

		if (hit != null && hit.collider != null) {
			GameObject crossingObject = hit.collider.gameObject;
			if (crossingObject.layer == roomLayer || crossingObject.layer == blackLayer) {
				if (crossingObject.tag != "EmptyFloor") {
					Destroy (gameObject);
				}
			}
		}

		// Third cast goes 3 units down, crossing by +width for positive scale and -width for
		// negative scale.
		to = from + new Vector3((translationValue > 0) ? objWidth : -objWidth, -3f, 0);
		Debug.DrawLine(from, to, Color.green, 30f);
		hit = Physics2D.Linecast(from, to, exceptionMask);

		if (hit != null && hit.collider != null) {
			GameObject crossingObject = hit.collider.gameObject;
			if (crossingObject.layer == roomLayer || crossingObject.layer == blackLayer) {
				if (crossingObject.tag != "EmptyFloor") {
					Destroy (gameObject);
				}
			}
		}
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only a BoxCollider2D on the Hero layer counts, and only when its parent PlayerControl
        // isn't fallen, stabbing an enemy, or in a melee attack.
        if (other.GetComponent<BoxCollider2D>() != null && other.gameObject.layer == LayerMask.NameToLayer("Hero") && other.gameObject.GetComponentInParent<PlayerControl>() != null
            && !other.gameObject.GetComponentInParent<PlayerControl>().IsPlayerFallDown
            && !other.gameObject.GetComponentInParent<PlayerControl>().isEnemyStabbed
            && !other.gameObject.GetComponentInParent<PlayerControl>().isInMeleeAttack
            )
        {
            PlayerControl playerControl = other.gameObject.GetComponentInParent<PlayerControl>();
            bool isSendPlayerToHangingMode = false;
            // A jump or dash that began less than 15 units from this point is ignored; one started
            // 10 units away does nothing.
            if (playerControl.IsJumping == true || playerControl.isDashing == true)
            {
                float distance = Vector3.Distance(playerControl.JumpStartPosition, gameObject.transform.position);
                if (distance < 15)
                {
                    return;
                }
            }

            // While jumping, the player clings only when facing the wall: negative scale needs
            // facing right, positive needs facing left. Otherwise the player clings whichever way
            // they face.
            if (playerControl.IsJumping)
            {
                if (gameObject.transform.localScale.x < 0 && playerControl.IsFacingRight == true)
                {
                    isSendPlayerToHangingMode = true;
                }
                else if (gameObject.transform.localScale.x > 0 && playerControl.IsFacingRight == false)
                {
                    isSendPlayerToHangingMode = true;
                }
            }
            else
            {
                isSendPlayerToHangingMode = true;
            }
            // A player already in a cling effect isn't sent again.
            if (!playerControl.InClingEffect)
            {
                if (isSendPlayerToHangingMode == true)
                {
                    Vector3 newPosition = playerControl.transform.position;
                    Vector3 newScale = playerControl.transform.localScale;
                    // Input is switched off before the move is handed to PlayerControl.
                    LevelManager.Instance.inputController.IsEnabled = false;
                    float clingPlayerXDistance = 0;
                    bool faceRight = false;

                    // For negative scale with bounds.max.x of 20, the target x is 22 and the cling
                    // x is 18, and the player faces right; positive scale mirrors this around
                    // bounds.min.x.
                    if (transform.localScale.x < 0)
                    {
                        faceRight = true;
                        newPosition.x = gameObject.GetComponent<BoxCollider2D>().bounds.max.x + 2.0f;
                        clingPlayerXDistance = gameObject.GetComponent<BoxCollider2D>().bounds.max.x - 2.0f;
                    }
                    else
                    {
                        faceRight = false;
                        newPosition.x = gameObject.GetComponent<BoxCollider2D>().bounds.min.x - 2.0f;
                        clingPlayerXDistance = gameObject.GetComponent<BoxCollider2D>().bounds.min.x + 2.0f;
                    }
                    newPosition.y = gameObject.GetComponent<BoxCollider2D>().bounds.center.y - 1.0f;
                    // Cling height sits below the collider centre by the player's height divided
                    // by 1.3; a height of 3.9 puts it 3 units lower.
                    Vector3 playerPosition = new Vector3(clingPlayerXDistance, gameObject.GetComponent<BoxCollider2D>().bounds.center.y - playerControl.PlayerCollider.bounds.size.y / 1.3f, newPosition.z);
                    playerControl.MovePlayerToHangingOrClingingEffect(playerPosition, newPosition, true, faceRight);
                }
            }
        }
    }

	void TriggerJumpEndToPlayer(GameObject playerObject)
	{
		Vector3 newPosition = playerObject.transform.position;
		// Uses the parent's scale rather than this object's, so a parent is required.
		if(gameObject.transform.parent.localScale.x < 0)
		{
			newPosition.x = gameObject.GetComponent<BoxCollider2D> ().bounds.max.x + 2.0f; 
		}
		else
		{
			newPosition.x = gameObject.GetComponent<BoxCollider2D> ().bounds.min.x - 2.0f; 
		}
		newPosition.y = gameObject.transform.position.y;
		playerObject.transform.position = newPosition;
		// Places the player beside the collider at this object's y before signalling the jump end.
		playerObject.GetComponent<PlayerControl> ().SetJumpEndTrigger ();

	}
    void OnTriggerExit2D(Collider2D other)
    {
    }
}
