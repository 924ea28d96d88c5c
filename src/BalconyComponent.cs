/*
 * Makes a balcony ledge trigger snap the hero into a hanging or clinging pose when a "Hero" layer
 * BoxCollider2D enters. It also hands the ledge's facing sign to enemies whose "EnemyTouch"
 * collider enters. Start registers the balcony with the player controller only when the campaign
 * tutorial state equals CT_COMPLETED_STAGEI. The ledge counts as flipped when its parent has a y
 * rotation of 180 or a negative x scale.
 */
using UnityEngine;

public class BalconyComponent : MonoBehaviour {
	public GameObject balcony;

	void Start () {
        if(balcony != null && GameManager.Instance.gameSessionHandler.CampaignTutorialLevel == GameConstants.CT_COMPLETED_STAGEI)
        {
            LevelManager.Instance.playerController.balconyObject = balcony;
        }
	}

	void OnTriggerEnter2D(Collider2D other) {
		// The hero must not be falling, stabbed or mid melee attack, or the ledge is ignored.
		if ((other.GetComponent<BoxCollider2D>() != null) && other.gameObject.layer == LayerMask.NameToLayer("Hero")
			&& other.gameObject.GetComponentInParent<PlayerControl>() != null 
			&& !other.gameObject.GetComponentInParent<PlayerControl>().IsPlayerFallDown 
			&& !other.gameObject.GetComponentInParent<PlayerControl>().isEnemyStabbed 
			&& !other.gameObject.GetComponentInParent<PlayerControl>().isInMeleeAttack ) {
            PlayerControl player = other.gameObject.GetComponentInParent<PlayerControl> () as PlayerControl;

			bool isHangingAllowed = false;
			// A jump or dash that started less than 15 units from the ledge is ignored. For
			// example, a jump begun 10 units away returns at once.
			if ((player.IsJumping) || (player.isDashing)) {
				float distance = Vector3.Distance (player.JumpStartPosition, gameObject.transform.position);
				if (distance < 15f) {
					return;
				}
			}

			// A jumping hero must face the ledge: on a flipped ledge they must face right,
			// otherwise left. A dash from 15 or more units away is always allowed.
			if (player.IsJumping) {
				if ((gameObject.transform.parent.localEulerAngles.y == 180f || gameObject.transform.parent.localScale.x < 0f)
					&& (player.IsFacingRight)) {
					isHangingAllowed = true;
				} else if ((gameObject.transform.parent.localScale.x > 0f)
					&& (gameObject.transform.parent.localEulerAngles.y != 180f)
					&& (!player.IsFacingRight)) {
					isHangingAllowed = true;
				}
			} else {
				isHangingAllowed = true;
			}

			if (!player.InClingEffect) {
				if (isHangingAllowed) {
					Vector3 playerTransform = player.transform.position;
					Vector3 initialPlayerScale = player.transform.localScale;
					// Input stays disabled from here while the player is moved into the pose.
					LevelManager.Instance.inputController.IsEnabled = false;
					float posX = 0f;
					bool direction = false;
					// In these level types only the 180 y rotation picks the side; elsewhere a
					// negative parent x scale also counts.
					if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.PVP
						|| GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.BASE_BUILDER_PLAY_TEST
						|| GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY) {
						if (gameObject.transform.parent.localEulerAngles.y == 180f) {
							direction = true;
							// Flipped side: for bounds x 10 to 14, centre 12, the player goes to x
							// 16 and the cling point to 11.6.
							playerTransform.x = gameObject.GetComponent<BoxCollider2D>().bounds.max.x + 2f;
							posX = gameObject.GetComponent<BoxCollider2D>().bounds.center.x - 0.4f;
						} else {
							direction = false;
							playerTransform.x = gameObject.GetComponent<BoxCollider2D>().bounds.min.x - 2f;
							posX = gameObject.GetComponent<BoxCollider2D>().bounds.center.x + 0.4f;
						}
					} else {
						if ((gameObject.transform.parent.localScale.x < 0f) ||
							(gameObject.transform.parent.localEulerAngles.y == 180f)) {
							direction = true;
							playerTransform.x = gameObject.GetComponent<BoxCollider2D>().bounds.max.x + 2f;
							posX = gameObject.GetComponent<BoxCollider2D>().bounds.center.x - 0.4f;
						} else {
							direction = false;
							playerTransform.x = gameObject.GetComponent<BoxCollider2D>().bounds.min.x - 2f;
							posX = gameObject.GetComponent<BoxCollider2D>().bounds.center.x + 0.4f;
						}
					}

					playerTransform.y = gameObject.GetComponent<BoxCollider2D>().bounds.center.y;
					// The cling point sits below the ledge centre by the player collider height
					// divided by 1.2, so a height of 6 puts it 5 units lower.
					Vector3 clingEffectPosition = new Vector3(posX, gameObject.GetComponent<BoxCollider2D>().bounds.center.y
						- player.PlayerCollider.bounds.size.y / 1.2f, playerTransform.z);
                    player.MovePlayerToHangingOrClingingEffect (clingEffectPosition, playerTransform, false, direction);
				}
			}
		}

		if (other.gameObject.layer == LayerMask.NameToLayer("EnemyTouch")) {
			// The value is 1 or -1, and Mathf.Sign gives 1 for a zero scale.
			other.gameObject.GetComponentInParent<EnemyPatrol>().balconyScale = Mathf.Sign(gameObject.transform.parent.localScale.x);
		}
	}

	/// <summary>
	/// Places the player 2 units past the ledge edge chosen by the parent's x scale alone, at the
	/// ledge's y, and then calls SetJumpEndTrigger.
	/// </summary>
	void TriggerJumpEndToPlayer(GameObject playerObject) {
		Vector3 playerTransform = playerObject.transform.position;
		if (gameObject.transform.parent.localScale.x < 0f) {
			playerTransform.x = gameObject.GetComponent<BoxCollider2D>().bounds.max.x + 2f;
		} else {
			playerTransform.x = gameObject.GetComponent<BoxCollider2D>().bounds.min.x - 2f;
		}
		playerTransform.y = gameObject.transform.position.y;
		playerObject.transform.position = playerTransform;
		playerObject.GetComponent<PlayerControl>().SetJumpEndTrigger();
	}
	void OnTriggerExit2D(Collider2D other) {
	}
}
