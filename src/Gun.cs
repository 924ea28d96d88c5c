/*
 * Spawns projectiles from three prefab fields and aims them according to who is shooting. Shoot
 * picks the first matching case: Hero layer, Enemy layer, SentryGun tag, then WallTurret tag. From
 * that case it takes the spawn point, target point, collision layer, facing and shot count. It
 * also writes owner, target and index into the prefab's component before cloning, so each clone
 * starts with those values. A vertical gap under 2 units gives a flat shot at speed 200; a larger
 * gap gives an angled shot along the normalized direction. Counts above one fire through a
 * coroutine, 0.05 s apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gun : MonoBehaviour
{
	/// <summary>
	/// These are prefabs, not live objects: values written into their components persist between
	/// shots and are copied into every later clone.
	/// </summary>
	public Rigidbody2D bullet, poisonDart, bazookaRocket;
	/// <summary>
	/// Spawn point and aim origin for Enemy, SentryGun and WallTurret shooters; Shoot reads it as
	/// it stands, so it must be set before Shoot runs.
	/// </summary>
	[HideInInspector]
	public Vector3 enemyGunPosition;

	/// <summary>
	/// Copied into the Bullet prefab for Hero and Enemy shots; single shots later reset the
	/// prefab's index to 0, and bursts use the loop counter instead.
	/// </summary>
	[HideInInspector]
	public int bulletIndex;
	/// <summary>
	/// A shooter matching none of the four cases keeps the defaults: zero vectors, one bullet and
	/// an empty layer name.
	/// </summary>
	public void Shoot()
	{
		Vector3 gunPosition = transform.position;
		bool isFacingRight = false;
		string collisionLayer = string.Empty;

		PlayerControl player = LevelManager.Instance.playerController;
		Vector3 bulletDestination = new Vector3 ();
		Vector3 playerTargetPosition = new Vector3 ();
		Vector3 bulletVelocity = new Vector3 ();

		bool missedTarget = false;

		int bulletCount = 1;
		if (gameObject.layer == LayerMask.NameToLayer("Hero")) 
		{
			PlayerControl playerControl = GetComponent<PlayerControl> ();
			// Owner, target and index go onto the prefab, so they must be written before any
			// Instantiate call below.
			bullet.gameObject.GetComponent<Bullet> ().owner = playerControl.gameObject; 
			bullet.gameObject.GetComponent<Bullet> ().bulletIndex = bulletIndex;

			WeaponType weaponType = playerControl.GetWeaponType (playerControl.usedWeapon);

			/*Set Shoot position for player*/
			if (weaponType == WeaponType.Gun) 
			{
				gunPosition = player.gunPosition;
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_handgun", false, false);
			} 
			else if (weaponType == WeaponType.UmbrellaGun)
			{
				// Umbrella shots start 1 unit ahead along the scale sign, at the collider's
				// vertical centre; x = 5 with localScale.x = -1 gives x = 4.
				gunPosition = new Vector3 (gunPosition.x + 1f * Mathf.Sign(transform.localScale.x), player.PlayerBoxCollider.bounds.center.y, gunPosition.z);
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_umbrella_shoot", false, false);
			}
			else if (weaponType == WeaponType.AutomaticRiffle) 
			{
				// With a count of 3 the shot goes through ShootBulletWithDelay instead of a single
				// Instantiate.
				bulletCount = 3;
				gunPosition = player.gunPosition;
				SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_handgun", false, false);
			}

			isFacingRight = playerControl.IsFacingRight;
			collisionLayer = "HeroBullet";

			Vector3 playerBulletStartPosition = gunPosition;
			bulletDestination = playerBulletStartPosition;

			// Stays Vector3.zero when no enemy is targeted or none of the checked components is
			// found, so the aim point is then the world origin.
			Vector3 targetPosition = Vector3.zero;

			// The checks run in order and the first component found decides which collider centre
			// is used; the barrel case looks in children but reads the target's own BoxCollider2D.
			if (playerControl.TargtedEnemy != null && playerControl.TargtedEnemy.GetComponent<EnemyPatrol> () != null) 
			{
				targetPosition = playerControl.TargtedEnemy.GetComponent<EnemyPatrol> ().boxCollider.bounds.center;
			} 
			else if (playerControl.TargtedEnemy != null && playerControl.TargtedEnemy.GetComponent<SentryGun> () != null) 
			{
				targetPosition = playerControl.TargtedEnemy.GetComponent<SentryGun> ().GunBoxCollider.bounds.center;
			} 
			else if (playerControl.TargtedEnemy != null && playerControl.TargtedEnemy.GetComponentInChildren<ExplosiveBarrel> () != null) 
			{
				targetPosition = playerControl.TargtedEnemy.GetComponent<BoxCollider2D> ().bounds.center;
			} 
			else if (playerControl.TargtedEnemy != null && playerControl.TargtedEnemy.GetComponent<WallTurret> () != null) 
			{
				targetPosition = playerControl.TargtedEnemy.GetComponent<WallTurret> ().turretBoxCollider.bounds.center;
			} 
			else if (playerControl.TargtedEnemy != null && playerControl.TargtedEnemy.GetComponent<CCCameraHolder> () != null) 
			{
				targetPosition = playerControl.TargtedEnemy.GetComponent<CCCameraHolder> ().GetComponent<BoxCollider2D> ().bounds.center;
			} 
			else if (playerControl.TargtedEnemy != null && playerControl.TargtedEnemy.GetComponent<NarrativeEnemyBehaviour> () != null) 
			{
				targetPosition = playerControl.TargtedEnemy.GetComponent<NarrativeEnemyBehaviour> ().boxCollider.bounds.center;
			}

			// The prefab's target is written even when it is null, which replaces the target left
			// by an earlier shot.
			bullet.gameObject.GetComponent<Bullet> ().target = playerControl.TargtedEnemy != null ? playerControl.TargtedEnemy.gameObject : null;
			playerTargetPosition = targetPosition; 
			bulletVelocity = playerTargetPosition - playerBulletStartPosition;
		} 
		else if (gameObject.layer == LayerMask.NameToLayer("Enemy"))
		{
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_handgun", false, false);

			EnemyPatrol enemy = GetComponent<EnemyPatrol> ();


			// Bartolo types fire the rocket prefab, so only its owner is set and the Bullet prefab
			// is left as it was.
			if (enemy.propertiesComponent.currentEnemyType == EnemyType.kBartolo1 ||
			    enemy.propertiesComponent.currentEnemyType == EnemyType.kBartolo2)
			{
				bazookaRocket.gameObject.GetComponent<BazookaRocket> ().owner = enemy.gameObject;
			} 
			else 
			{
				bullet.gameObject.GetComponent<Bullet> ().owner = enemy.gameObject;
				bullet.gameObject.GetComponent<Bullet> ().target = player.gameObject;
				bullet.gameObject.GetComponent<Bullet> ().bulletIndex = bulletIndex;
			}
			gunPosition = gunPosition + new Vector3(3.8f * Mathf.Sign(transform.localScale.x), 0.30f, 0);

			// A localScale.x of exactly 0 counts as facing right.
			isFacingRight = enemy.transform.localScale.x >= 0 ? true: false;
			collisionLayer = "EnemyBullet";

			bulletVelocity = playerTargetPosition - enemy.transform.position;

			// For enemies both the spawn point and the aim origin are enemyGunPosition, and the
			// aim point is the enemy's playerShootPosition.
			gunPosition = enemyGunPosition;
			bulletDestination = enemyGunPosition;
			playerTargetPosition = enemy.playerShootPosition;
		}
		else if (gameObject.tag == "SentryGun") 
		{
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_handgun", false, false);

			SentryGun sentryGun = GetComponent<SentryGun> ();
			bulletCount = 4;

			bullet.gameObject.GetComponent<Bullet> ().owner = sentryGun.gameObject;
			bullet.gameObject.GetComponent<Bullet> ().target = sentryGun.targetObject;

			collisionLayer = "SentryGunBullet";

			gunPosition = enemyGunPosition;
			bulletDestination = enemyGunPosition;
			playerTargetPosition = sentryGun.targetPosition;
			bulletVelocity = playerTargetPosition - bulletDestination;

			// Equal x counts as facing left, so a flat shot then gets rotation 180 and x velocity
			// -200.
			if (playerTargetPosition.x <= bulletDestination.x) {
				isFacingRight = false;
			} else {
				isFacingRight = true;
			}
		} 
		else if (gameObject.tag == "WallTurret") 
		{
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_handgun", false, false);

			WallTurret wallTurret = GetComponent<WallTurret> ();
			bulletCount = 4;

			bullet.gameObject.GetComponent<Bullet> ().owner = wallTurret.gameObject;
			bullet.gameObject.GetComponent<Bullet> ().target = wallTurret.targetObject;

			collisionLayer = "WallTurretBullet";

			gunPosition = enemyGunPosition;
			bulletDestination = enemyGunPosition;
			playerTargetPosition = wallTurret.targetPosition;
			// Here too, equal x yields false, i.e. facing left.
			isFacingRight = playerTargetPosition.x > bulletDestination.x;
			bulletVelocity = playerTargetPosition - bulletDestination;
		}

		/*Bullet Direction*/
		bulletVelocity = playerTargetPosition - bulletDestination;

		// Measured before normalizing, so the 2-unit threshold is in world units; from (0,1) to
		// (10,2.5) it is 1.5, a flat shot.
		float yDifference = Mathf.Abs (bulletVelocity.y);
		bulletVelocity = bulletVelocity.normalized;
		if (missedTarget && player.TargtedEnemy != null) 
		{
			Bounds targetBounds = player.TargtedEnemy.GetComponent<EnemyPatrol> ().touchCollider.bounds;
			
			int epsilon = Random.Range (3, 5);
			if (Random.value <= 0.4f)
			{
				playerTargetPosition = new Vector3(targetBounds.max.x - epsilon, targetBounds.max.y, player.TargtedEnemy.transform.position.z);
			}
			else
			{
				playerTargetPosition = new Vector3(targetBounds.max.x + epsilon, targetBounds.min.y, player.TargtedEnemy.transform.position.z);
			}
			
			bulletVelocity = playerTargetPosition - bulletDestination;
			bulletVelocity = bulletVelocity.normalized;
			float angle = Mathf.Atan2 (playerTargetPosition.y - bulletDestination.y, playerTargetPosition.x - bulletDestination.x) * Mathf.Rad2Deg;
			Rigidbody2D spawnedBullet = Instantiate (bullet, gunPosition, Quaternion.Euler (new Vector3 (0f, 0f, angle)));
			spawnedBullet.gameObject.layer = LayerMask.NameToLayer (collisionLayer);
			spawnedBullet.velocity = bulletVelocity * 200f;
			player.EnableTargetMissedTextPopUp ();
		} 
		else if (yDifference < 2) // for straight horizontal shoot
		{
			// A flat shot ignores the target's height: rotation 0 with velocity (200,0), or 180
			// with (-200,0), chosen only by isFacingRight.
			if(bulletCount > 1)
			{
				// Bursts always clone the bullet prefab, never the rocket.
				StartCoroutine (ShootBulletWithDelay (bulletCount, gunPosition, new Vector3 (0f, 0f, !isFacingRight ? 180f : 0f), collisionLayer, new Vector2 (!isFacingRight ? -200f : 200f, 0f)));
			}
			else
			{
				if(gameObject.layer == LayerMask.NameToLayer("Enemy") &&
				   (GetComponent<EnemyPatrol>().propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || 
				 	GetComponent<EnemyPatrol>().propertiesComponent.currentEnemyType == EnemyType.kBartolo2))
				{
					InstantiateBazookaRocket(gunPosition, new Vector3 (0f, 0f, !isFacingRight ? 180f : 0f), collisionLayer, new Vector2 (!isFacingRight ? -200f : 200f, 0f));
				}
				else
				{
					// Single bullets always spawn with index 0, whatever bulletIndex holds.
					bullet.gameObject.GetComponent<Bullet> ().bulletIndex = 0;
					InstantiateBullet(gunPosition, new Vector3 (0f, 0f, !isFacingRight ? 180f : 0f), collisionLayer, new Vector2 (!isFacingRight ? -200f : 200f, 0f));
				}
			}
			
		} 
		else // shoot bullets using angles
		{
			// From (0,1) to (10,5): angle = atan2(4,10) ≈ 21.8°, and velocity ≈ (185.7, 74.3)
			// after normalizing and scaling by 200 (z equal).
			float angle = Mathf.Atan2 (playerTargetPosition.y - bulletDestination.y, playerTargetPosition.x - bulletDestination.x) * Mathf.Rad2Deg;
			if(bulletCount > 1)
			{
				StartCoroutine (ShootBulletWithDelay (bulletCount, gunPosition, new Vector3 (0f, 0f, angle), collisionLayer, bulletVelocity * 200f));
			}
			else
			{
				if(gameObject.layer == LayerMask.NameToLayer("Enemy") &&
				   (GetComponent<EnemyPatrol>().propertiesComponent.currentEnemyType == EnemyType.kBartolo1 || 
				 	GetComponent<EnemyPatrol>().propertiesComponent.currentEnemyType == EnemyType.kBartolo2))
				{
					InstantiateBazookaRocket(gunPosition, new Vector3 (0f, 0f, angle), collisionLayer, bulletVelocity * 200f);
				}
				else
				{
					bullet.gameObject.GetComponent<Bullet> ().bulletIndex = 0;
					InstantiateBullet(gunPosition, new Vector3 (0f, 0f, angle), collisionLayer, bulletVelocity * 200f);
				}
			}
		}
	}

	/// <summary>
	/// The three spawn helpers differ only in the prefab they clone; the layer is looked up by name
	/// on each call.
	/// </summary>
	void InstantiateBullet(Vector3 position, Vector3 rotation, string collisionLayer, Vector2 velocity)
	{
		Rigidbody2D spawnedBullet = Instantiate (bullet, position, Quaternion.Euler (rotation));
		spawnedBullet.gameObject.layer = LayerMask.NameToLayer (collisionLayer);
		spawnedBullet.velocity = velocity;
	}

	void InstantiatePoisonDart(Vector3 position, Vector3 rotation, string collisionLayer, Vector2 velocity)
	{
		Rigidbody2D spawnedBullet = Instantiate (poisonDart, position, Quaternion.Euler (rotation));
		spawnedBullet.gameObject.layer = LayerMask.NameToLayer (collisionLayer);
		spawnedBullet.velocity = velocity;
	}

	void InstantiateBazookaRocket(Vector3 position, Vector3 rotation, string collisionLayer, Vector2 velocity)
	{
		Rigidbody2D spawnedBullet = Instantiate (bazookaRocket, position, Quaternion.Euler (rotation));
		spawnedBullet.gameObject.layer = LayerMask.NameToLayer (collisionLayer);
		spawnedBullet.velocity = velocity;
	}

	/// <summary>
	/// Position, rotation and velocity are fixed when the coroutine starts, so a burst keeps its
	/// first aim even if the shooter moves. Owner and target are read from the prefab at each
	/// spawn. Each bullet gets its loop index (0, 1, 2…). The 0.05 s wait also follows the last
	/// bullet.
	/// </summary>
	IEnumerator ShootBulletWithDelay(int bulletsCount, Vector3 position, Vector3 rotation, string collisionLayer, Vector2 velocity)
	{
		for (int i = 0; i < bulletsCount; i++)
		{
			bullet.gameObject.GetComponent<Bullet>().bulletIndex = i;
			InstantiateBullet(position, rotation, collisionLayer, velocity);

			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Only a shooter on the Hero layer gets an owner, spawn point, sound and layer; any other
	/// shooter keeps the zero vectors and the empty layer name.
	/// </summary>
	public void ShootPoisonDart ()
	{
		bool isFacingRight = false;
		string collisionLayer = string.Empty;

		Vector3 gunPosition = new Vector3 ();
		Vector3 playerTargetPosition = new Vector3 ();
		Vector3 bulletVelocity = new Vector3 ();

		PlayerControl player = LevelManager.Instance.playerController;
		if (gameObject.layer == LayerMask.NameToLayer("Hero")) 
		{
			poisonDart.gameObject.GetComponent<PoisonDart> ().owner = player.gameObject; 

			/*Set Shoot position for player*/
			gunPosition = player.gunPosition;
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[(int)AudioSources.AudioType.UiEffectsSource], "sfx_handgun", false, false);

			isFacingRight = player.IsFacingRight;
			collisionLayer = "HeroBullet";

			if (player.TargtedEnemy != null && player.TargtedEnemy.GetComponent<EnemyPatrol> () != null) 
			{
				// Without a targeted EnemyPatrol the aim point stays at the origin.
				playerTargetPosition = player.TargtedEnemy.GetComponent<EnemyPatrol> ().boxCollider.bounds.center;
			} 
		}

		bulletVelocity = playerTargetPosition - gunPosition;
		float yDifference = Mathf.Abs (bulletVelocity.y);
		bulletVelocity = bulletVelocity.normalized;

		// Uses the same 2-unit rule, speed and rotations as Shoot, but always fires a single dart.
		if (yDifference < 2) // for straight horizontal shoot
		{
			InstantiatePoisonDart (gunPosition, new Vector3 (0f, 0f, !isFacingRight ? 180f : 0f), collisionLayer, new Vector2 (!isFacingRight ? -200f : 200f, 0f));
		} 
		else // shoot bullets using angles
		{
			float angle = Mathf.Atan2 (playerTargetPosition.y - gunPosition.y, playerTargetPosition.x - gunPosition.x) * Mathf.Rad2Deg;
			InstantiatePoisonDart (gunPosition, new Vector3 (0f, 0f, angle), collisionLayer, bulletVelocity * 200f);
		}
	}
}
