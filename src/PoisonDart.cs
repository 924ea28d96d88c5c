/*
 * Dart projectile that lives at most two seconds. If it reaches a live, enabled enemy while on the
 * hero-bullet layer and the player's target is an enemy, it poisons that enemy and disappears. If
 * it reaches ground, it spawns a brief wall-hit effect and disappears.
 */
using UnityEngine;
 

public class PoisonDart : MonoBehaviour {

	/// <summary>
	/// Shooter whose horizontal scale sets the effect's offset; it must be assigned before the dart
	/// can hit ground.
	/// </summary>
	[HideInInspector]
	public GameObject owner;

	// Use this for initialization
	void Start () {
		
		Destroy (gameObject, 2);
	}

    void OnTriggerEnter2D(Collider2D other)
    {
		PlayerControl player = LevelManager.Instance.playerController;
		if (other.gameObject.layer == LayerMask.NameToLayer ("Enemy"))
        {
			EnemyPatrol enemyScript = other.GetComponentInParent<EnemyPatrol> ();
			if (gameObject.layer == LayerMask.NameToLayer ("HeroBullet") && player.shootObject == "Enemy" && enemyScript !=null && !enemyScript.isEnemyDied && !enemyScript.IsEnemyDisabled()) {
				enemyScript.InjectedByPoisonDart();
				Destroy(gameObject);
			}
        }
		else if(other.gameObject.layer == LayerMask.NameToLayer ("Ground"))
		{
			Quaternion rotation = Quaternion.Euler(0,0, Random.Range(0f,2f));
            // With an owner scale x of -1, shift is -2 and the effect appears two units to the
            // dart's right.
            float shift = 2 * owner.transform.localScale.x;
            var hit = Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/FX_Wall_Hit"), new Vector3(transform.position.x - shift, transform.position.y,transform.position.z),rotation) as GameObject;
            
			Destroy(hit, 0.5f);
			Destroy (gameObject);
		}
    }
}
