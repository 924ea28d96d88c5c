/*
 * Lets the player pass through obstacles by disabling each Obstacles-tagged collider its trigger
 * touches and listing it in allTriggeredCol. reEnableTrajectoryEndCollider keeps enabled only the
 * listed obstacles found just below a landing point. OnDisable switches every listed collider back
 * on. The lists are created in OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class PlayerObsrtacleCollider : MonoBehaviour { 
	public List<Collider2D> allTriggeredCol = null;
	public List<Collider2D> allTrajectoryEndPointColliders = null;

	private void OnEnable()
	{
		allTriggeredCol = new List<Collider2D>();
		allTrajectoryEndPointColliders = new List<Collider2D> ();
	}

	void OnDisable(){

		if (allTriggeredCol != null) {
			for (int iCount = 0; iCount < allTriggeredCol.Count; iCount++) {
				allTriggeredCol [iCount].enabled = true;
			}
			allTriggeredCol.Clear ();
			allTriggeredCol = null;

			// The end-point list is only restored when allTriggeredCol exists.
			if (allTrajectoryEndPointColliders != null) {
				for (int iCount = 0; iCount < allTrajectoryEndPointColliders.Count; iCount++) {
					allTrajectoryEndPointColliders [iCount].enabled = true;
				}
				allTrajectoryEndPointColliders.Clear ();
				allTrajectoryEndPointColliders = null;
			}
		}
	
}

	void OnTriggerEnter2D(Collider2D other){
		// Colliders that are already tracked or sit under the landing point are left alone, so
		// none is disabled or listed twice.
		if (other.tag == "Obstacles" && allTriggeredCol!=null && !allTriggeredCol.Contains(other) && !allTrajectoryEndPointColliders.Contains(other)) {
			other.enabled = false;
			allTriggeredCol.Add (other);
			Debug.Log ("else other.name "+other.name);
		}
	}

	IEnumerator reenableObstacles(Collider2D obs){
		yield return new WaitForSeconds (.5f);
		obs.enabled = true;
		if (allTriggeredCol != null && allTriggeredCol.Contains(obs)) {
			allTriggeredCol.Remove (obs);
		}
	}

	public void reEnableTrajectoryEndCollider(Vector2 finalPosition){
		// Everything is enabled first because Physics2D queries skip disabled colliders, so the
		// linecast below could not find them otherwise.
		if (allTriggeredCol != null) {
			for (int iCount = 0; iCount < allTriggeredCol.Count; iCount++) {
				allTriggeredCol [iCount].enabled = true;
			}
		}
		// Casts from one unit below finalPosition up to finalPosition.
		RaycastHit2D[] hits = Physics2D.LinecastAll (new Vector2 (finalPosition.x, finalPosition.y - 1),new Vector2 (finalPosition.x,finalPosition.y));
		if (hits != null && hits.Count () > 0) {
			allTrajectoryEndPointColliders = hits.Where (entity => entity.collider.tag.Equals ("Obstacles")).Select (entity => entity.collider).ToList ();
			for (int iCount = 0; iCount < allTrajectoryEndPointColliders.Count; iCount++) {
				allTrajectoryEndPointColliders[iCount].enabled = true;
			}
		}
		// For example, with A and B triggered and only B hit, A is disabled again and B stays on.
		// With no hits, the previous end-point list is reused.
		if (allTriggeredCol != null && allTrajectoryEndPointColliders != null) {
			for (int iCount = 0; iCount < allTriggeredCol.Count; iCount++) {
				if (!allTrajectoryEndPointColliders.Contains (allTriggeredCol [iCount])) {
					allTriggeredCol [iCount].enabled = false;
				}
			}
		}
	}
}
