using UnityEngine;

public class Staircase : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D other){

		if (other.gameObject.layer == LayerMask.NameToLayer ("Hero")) {
			LevelManager.Instance.playerController.IsOnStaircases = true;
		}

		if (other.gameObject.tag == "EnemyStairCase") {
			EnemyPatrol enemyController = other.gameObject.transform.parent.GetComponent<EnemyPatrol>();

			// Rotation comes back in 0..360; values above 180 are folded so the slope is a
			// magnitude, e.g. 350 becomes 10.
			float groundElevation = transform.eulerAngles.z;
			if(groundElevation > 180){
				groundElevation = 360 - groundElevation;
			}

			Vector3 enemyPos = other.gameObject.transform.position;
			// When the enemy is at or above the stair center (by y), the sign of the
			// slope follows facing: e.g. z = 20 gives -340 facing right and -20 facing left.
			if (enemyPos.y>=gameObject.GetComponent<BoxCollider2D> ().bounds.center.y) {
				//Enemy is down
				groundElevation = enemyController.IsFacingRight ? transform.eulerAngles.z - 360 : -transform.eulerAngles.z;
			}

			enemyController.groundElevation = groundElevation;
			enemyController.IsOnStairCases = true;
		}
	}

	void OnTriggerStay2D(Collider2D other){
		if (other.gameObject.layer == LayerMask.NameToLayer ("Hero")) {
		}
	}

	void OnTriggerExit2D(Collider2D other){
		if (other.gameObject.layer == LayerMask.NameToLayer ("Hero")) {

			LevelManager.Instance.playerController.IsOnStaircases = false;
		}

		if (other.gameObject.tag == "EnemyStairCase") {
			
			EnemyPatrol enemyController = other.gameObject.transform.parent.GetComponent<EnemyPatrol>();
			enemyController.IsOnStairCases = false;
		}

	}
}
