/*
 * Forwards 2D trigger contacts with objects on the Enemy layer to the level's PlayerControl for
 * hit checks.
 */
using UnityEngine;

public class PlayerCollider : MonoBehaviour {

	PlayerControl player  ;
	// Use this for initialization
	void Start () {
		player = LevelManager.Instance.playerController;
	}

	void OnTriggerEnter2D(Collider2D other){
		if (other.gameObject.layer == LayerMask.NameToLayer ("Enemy") && player != null) {
			player.CheckForEnemyHit (other);
		}
	}

	void OnTriggerStay2D(Collider2D other){
		// Stay repeats the check on every physics step while the objects overlap, not only when
		// they first touch.
		if (other.gameObject.layer == LayerMask.NameToLayer ("Enemy") && player != null) {
			player.CheckForEnemyHit (other);
		}
	}


}
