using UnityEngine;

/// <summary>
/// Projectile fired by Gun; owner, target and index are set on the prefab before it is cloned.
/// The hit is dealt when the bullet reaches its target, by the first bullet of a burst only
/// (index 0), so a burst counts as one shot.
/// </summary>
public class Bullet : MonoBehaviour {

	[HideInInspector]
	public GameObject owner;
	[HideInInspector]
	public GameObject target;
	[HideInInspector]
	public int bulletIndex;

	void Start () {
		// Like the poison dart, a bullet that hits nothing removes itself after 2 seconds.
		Destroy (gameObject, 2);
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		for (Transform hit = other.transform; hit != null; hit = hit.parent)
		{
			if (target != null && hit.gameObject == target)
			{
				if (bulletIndex == 0)
				{
					HitTarget ();
				}
				Destroy (gameObject);
				return;
			}
		}
		if (other.gameObject.layer == LayerMask.NameToLayer ("Ground"))
		{
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Turrets deal their upgrade damage; enemies shoot one life off the player, and the player's
	/// shots deal the selected weapon's damage.
	/// </summary>
	void HitTarget()
	{
		int damage = 0;
		if (owner.GetComponent<SentryGun> () != null)
		{
			damage = owner.GetComponent<SentryGun> ().GetSentryGunDamageValue ();
		}
		else if (owner.GetComponent<WallTurret> () != null)
		{
			damage = owner.GetComponent<WallTurret> ().GetTurretDamageValue ();
		}

		if (target.GetComponent<PlayerControl> () != null)
		{
			EnemyPatrol enemy = owner.GetComponent<EnemyPatrol> ();
			if (enemy != null)
			{
				target.GetComponent<PlayerControl> ().CheckAndDie (1, enemy.id, false, null, enemy.propertiesComponent.currentEnemyType);
			}
			else
			{
				target.GetComponent<PlayerControl> ().CheckAndDie (damage, 0, true);
			}
		}
		else if (target.GetComponent<EnemyPatrol> () != null)
		{
			target.GetComponent<EnemyPatrol> ().CheckAndDie (null, false, damage);
		}
		else if (target.GetComponent<NarrativeEnemyBehaviour> () != null)
		{
			target.GetComponent<NarrativeEnemyBehaviour> ().Die ();
		}
		else if (target.GetComponent<SentryGun> () != null)
		{
			target.GetComponent<SentryGun> ().CheckAndDie ();
		}
		else if (target.GetComponent<WallTurret> () != null)
		{
			target.GetComponent<WallTurret> ().CheckAndDie ();
		}
		else if (target.GetComponentInChildren<ExplosiveBarrel> () != null)
		{
			target.GetComponentInChildren<ExplosiveBarrel> ().StartExplosion ();
		}
	}
}
