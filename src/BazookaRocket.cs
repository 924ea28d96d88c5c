using UnityEngine;

/// <summary>
/// Rocket fired at the player by the Bartolo enemies; a hit knocks the player down.
/// </summary>
public class BazookaRocket : MonoBehaviour {

	[HideInInspector]
	public GameObject owner;

	void Start () {
		Destroy (gameObject, 2);
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		PlayerControl player = other.GetComponentInParent<PlayerControl> ();
		if (player != null)
		{
			EnemyPatrol enemy = owner.GetComponent<EnemyPatrol> ();
			player.CheckAndDie (1, enemy.id, false, "BazookaAttackFallDownEffect", enemy.propertiesComponent.currentEnemyType, true);
			Destroy (gameObject);
		}
		else if (other.gameObject.layer == LayerMask.NameToLayer ("Ground"))
		{
			Destroy (gameObject);
		}
	}
}
