/*
 * StartExplosion stops further shooting, starts the linked object's Animator, disables this box's
 * collider and destroys its game object.
 */
using UnityEngine;

public class ShootableBox : MonoBehaviour {
	public GameObject effectedObject = null;
	public bool canShoot = true;
	void Start () {

	}
	
	public void StartExplosion(){
		canShoot = false;
		effectedObject.GetComponent<Animator>().enabled = true;
		GetComponent<BoxCollider2D>().enabled = false;
		GameObject.Destroy(this.gameObject);
		
	}

	void Update () {
	
	}
}
