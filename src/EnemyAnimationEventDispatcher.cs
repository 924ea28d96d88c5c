/*
 * Forwards animation events from an enemy to its EnemyPatrol. TriggerBullet fires the guns in
 * turn, or uses a robotic-arm punch when the patrol cannot shoot, or switches to Attack when there
 * are no guns. It also shows the muzzle effect, flipped to the enemy's facing side.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EnemyAnimationEventDispatcher : MonoBehaviour
{
	[SerializeField]
	public Gun[] enemyGuns;
	
	public EnemyPatrol enemyPatrol;

	public void ShootBullet(){
	}

	public void TriggerBullet(){
		if (enemyGuns.Length > 0) {
			// The burst starts before the liveness check below, which guards only the muzzle
			// effect and the hand call.
			if (enemyPatrol.CanEnemyShoot ()) {
				StartCoroutine (StartShoot ());
				if (enemyPatrol != null 
				    && !enemyPatrol.isEnemyDied 
				    && !enemyPatrol.IsEnemyDisabled ()) {

					enemyPatrol.effectsManager.ShowEffect (EffectType.kGun,true);
					var gunScale = enemyPatrol.effectsManager.GunEffect.transform.localScale;
					// The x scale sign is forced to match the facing side. A scale of (-1.2, 1, 1)
					// becomes (1.2, 1, 1) when facing right.
					if (enemyPatrol.IsFacingRight) {
						enemyPatrol.effectsManager.GunEffect.transform.localScale = new Vector3 (Mathf.Abs (gunScale.x), gunScale.y, gunScale.z);
					} else {
						enemyPatrol.effectsManager.GunEffect.transform.localScale = new Vector3 (-Mathf.Abs (gunScale.x), gunScale.y, gunScale.z);
					}
					if (enemyPatrol.propertiesComponent.currentEnemyType == EnemyType.kVincentius 
						|| enemyPatrol.propertiesComponent.currentEnemyType == EnemyType.kVincentius2) {
						enemyPatrol.effectsManager.GunEffect.transform.position = enemyPatrol.GetGunPoint ();
					}
					enemyPatrol.DisableHandsWithDelay (true);
				}
			} else {
				enemyPatrol.PunchPlayerByCharlieRoboticArm();
			}
		} else {
			enemyPatrol.SetEnemyState (EnemyState.Attack);
		}
	}

	IEnumerator StartShoot(){
		// Guns fire in array order, each taking index i as its bulletIndex, 0.4 s apart. The check
		// repeats before each shot, so an enemy that dies mid-burst fires no more shots.
		for (int i = 0; i < enemyGuns.Length; i++) {
			if (enemyPatrol != null 
			    && !enemyPatrol.isEnemyDied 
			    && !enemyPatrol.IsEnemyDisabled ()) {
				enemyGuns [i].enemyGunPosition = enemyPatrol.GetGunPoint ();
				enemyGuns [i].bulletIndex = i;
				enemyGuns [i].Shoot ();
			}
			yield return new WaitForSeconds (0.4f);
		}
	}

	//called from the asset, dont remove
	public void OnEnemyFallDown(){
		if (enemyPatrol != null) {
			enemyPatrol.EnableStabButton(1);
		}
	}
	
	//called from the asset, dont remove
	public void MeleeAttackFinished(){
		if (enemyPatrol != null) {
			enemyPatrol.MeleeAttackFinished ();
		}
	}
	
	//called from the asset, dont remove
	public void HalfStandAnimationCompleted(){
		if (enemyPatrol != null) {
			enemyPatrol.EnemyHalfStandAnimationCompleted ();
		}
	}
	
	//called from the asset, dont remove
	public void BulletImapctAnimationFinished(){
		if (enemyPatrol != null) {
			enemyPatrol.BulletImpactFinished ();
		}
	}
	
	//called from the asset, dont remove
	public void IdleSurprisedAnimationFinished(){
		if (enemyPatrol != null) {
			enemyPatrol.IdleSurprisedFinished ();
		}
	}

	//called from the asset, dont remove
	public void TriggerBernalEnemyTurn(){
		if (enemyPatrol != null) {
			enemyPatrol.TriggerBernalEnemyCinematicTurn ();
		}
	}

	//called from the asset, dont remove
	public void TriggerStandToIdleSitAnimation(){
		if (enemyPatrol != null) {
			enemyPatrol.TriggerStandToIdleSitAnimation();
		}
	}
}
