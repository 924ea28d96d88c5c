/*
 * Toggles a set of effect objects, each assigned in the Inspector, on request. ShowEffect maps an
 * EffectType to one object and sets its active state. When an effect is shown, it also makes sure
 * each child particle system has a ReApplyShaders component. The blood-pool case then lines that
 * effect up horizontally with BloodPoolObject. DisableEffects is a coroutine that waits the given
 * time and then deactivates the assigned effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BloodPoolObject is not an effect itself; it is the reference whose x position the blood pool
/// effect copies.
/// </summary>
public class EffectsManager : MonoBehaviour {

	// public fields
	public GameObject BloodPoolObject;
	public GameObject TwoSplitEffect;
	public GameObject BarrelExplosionEffect;
	public GameObject BladeShoesEffect;
	public GameObject BloodSpillEffect;
	public GameObject DashEffect;
	public GameObject DropDownEffect;
	public GameObject GunEffect;
	public GameObject GunShotEffect;
	public GameObject HealthEffect;
	public GameObject HeadBlownOffEffect;
	public GameObject HitBloodEffect;
	public GameObject MeleeKillEffect;
	public GameObject MultipleSplitEffect;
	public GameObject SlashEffect;
	public GameObject StabEffect;
	public GameObject BHeadEffect;
	public GameObject GunDeathEffect;
	public GameObject BloodPoolEffect;
	public GameObject BloodStreamEffect;
	public GameObject BloodSlashEffect;

	// Use this for initialization
	void Start () {
		
	}
	
	/*
	 * Show effect
	 */ 
	public void ShowEffect(EffectType type, bool status = true) {
		// Every case sets the active state before calling ReAssignShaders, so the particle systems
		// are already active when they are searched. Fields are used without a null check, so any
		// effect reached here must be assigned. An EffectType value with no case does nothing.
		switch (type) {
		case EffectType.kTwoSpilt:
			TwoSplitEffect.SetActive (status);
			ReAssignShaders (TwoSplitEffect, status);
			break;
		case EffectType.kBarrelExplosion:
			BarrelExplosionEffect.SetActive (status);
			ReAssignShaders (BarrelExplosionEffect, status);
			break;
		case EffectType.kBladeShoesKill:
			BladeShoesEffect.SetActive (status);
			ReAssignShaders (BladeShoesEffect, status);
			break;
		case EffectType.kBloodSpill:
			BloodSpillEffect.SetActive (status);
			ReAssignShaders (BloodSpillEffect, status);
			break;
		case EffectType.kDash:
			DashEffect.SetActive (status);
			ReAssignShaders (DashEffect, status);
			break;
		case EffectType.kGun:
			GunEffect.SetActive (status);
			ReAssignShaders (GunEffect, status);
			break;
		case EffectType.KMachineGun:
			GunShotEffect.SetActive (status);
			ReAssignShaders (GunShotEffect, status);
			break;
		case EffectType.kHealth:
			HealthEffect.SetActive (status);
			ReAssignShaders (HealthEffect, status);
			break;
		case EffectType.kDropDownKill:
			DropDownEffect.SetActive (status);
			ReAssignShaders (DropDownEffect, status);
			break;
		case EffectType.kHeadBlownOff:
			HeadBlownOffEffect.SetActive (status);
			ReAssignShaders (HeadBlownOffEffect, status);
			break;
		case EffectType.kHitBlood:
			HitBloodEffect.SetActive (status);
			ReAssignShaders (HitBloodEffect, status);
			break;
		case EffectType.kMeleeKill:
			MeleeKillEffect.SetActive (status);
			ReAssignShaders (MeleeKillEffect, status);
			break;
		case EffectType.kMultipleSplit:
			MultipleSplitEffect.SetActive (status);
			ReAssignShaders (MultipleSplitEffect, status);
			break;
		case EffectType.kSlash:
			SlashEffect.SetActive (status);
			ReAssignShaders (SlashEffect, status);
			break;
		case EffectType.KStab:
			StabEffect.SetActive (status);
			ReAssignShaders (StabEffect, status);
			break;
		case EffectType.kBHead:
			BHeadEffect.SetActive (status);
			ReAssignShaders (BHeadEffect, status);
			break;
		case EffectType.kGunDeath:
			GunDeathEffect.SetActive (status);
			ReAssignShaders (GunDeathEffect, status);
			break;
		case EffectType.kBloodPool:
			BloodPoolEffect.SetActive (status);
			ReAssignShaders (BloodPoolEffect, status);
			// This runs for either status, so hiding the blood pool also realigns it.
			AdjustBloodPoolEffectPosition ();
			break;
		case EffectType.kBloodStream:
			BloodStreamEffect.SetActive (status);
			ReAssignShaders (BloodStreamEffect, status);
			break;
		case EffectType.kBloodSlash:
			BloodSlashEffect.SetActive (status);
			ReAssignShaders (BloodSlashEffect, status);
			break;
		}
	}

	public void AdjustBloodPoolEffectPosition() {
		EnemyPatrol enemyPatrol = GetComponentInParent<EnemyPatrol> ();

		// Only x is copied from BloodPoolObject; y and z stay as they are. For example, an effect
		// at local (0, -1, 0) and an object at local x 2.5 end at (2.5, -1, 0). Both values are
		// local coordinates in each object's own parent space.
		Vector3 skullSplash = BloodPoolEffect.transform.localPosition;
		skullSplash.x = BloodPoolObject.transform.localPosition.x;
		BloodPoolEffect.transform.localPosition = skullSplash;
	}

	private void ReAssignShaders(GameObject effect, bool status) {
		// Hiding an effect does nothing here. When showing, each particle system under the effect,
		// the root included, gets a ReApplyShaders component the first time. On later displays,
		// ReassignShaders is called on the existing component.
		if (status) {
			ParticleSystem[] systems = effect.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < systems.Length; i++) {
				if (systems[i].GetComponent<ReApplyShaders> () != null) {
					systems[i].GetComponent<ReApplyShaders> ().ReassignShaders ();
				} else {
					systems[i].gameObject.AddComponent<ReApplyShaders> ();
				}
			}
		}
	}

	public IEnumerator DisableEffects(float time) {
		// This must be run with StartCoroutine, and the effects switch off only after the given
		// number of seconds. Unity's null comparison also treats destroyed objects as null, so
		// those objects and unassigned ones are skipped. BloodPoolEffect is not in this list, so
		// it keeps its state.
		yield return new WaitForSeconds (time);
		if (TwoSplitEffect != null) {
			TwoSplitEffect.SetActive (false);
		}
		if (BarrelExplosionEffect != null) {
			BarrelExplosionEffect.SetActive (false);
		}
		if (BladeShoesEffect != null) {
			BladeShoesEffect.SetActive (false);
		}
		if (BloodSpillEffect != null) {
			BloodSpillEffect.SetActive (false);
		}
		if (DashEffect != null) {
			DashEffect.SetActive (false);
		}
		if (GunEffect != null) {
			GunEffect.SetActive (false);
		}
		if (GunShotEffect != null) {
			GunShotEffect.SetActive (false);
		}
		if (HealthEffect != null) {
			HealthEffect.SetActive (false);
		}
		if (DropDownEffect != null) {
			DropDownEffect.SetActive (false);
		}
		if (HeadBlownOffEffect != null) {
			HeadBlownOffEffect.SetActive (false);
		}
		if (HitBloodEffect != null) {
			HitBloodEffect.SetActive (false);
		}
		if (MeleeKillEffect != null) {
			MeleeKillEffect.SetActive (false);
		}
		if (MultipleSplitEffect != null) {
			MultipleSplitEffect.SetActive (false);
		}
		if (SlashEffect != null) {
			SlashEffect.SetActive (false);
		}
		if (StabEffect != null) {
			StabEffect.SetActive (false);
		}
		if (BHeadEffect != null) {
			BHeadEffect.SetActive (false);
		}
		if (GunDeathEffect != null) {
			GunDeathEffect.SetActive (false);
		}
		if (BloodStreamEffect != null) {
			BloodStreamEffect.SetActive (false);
		}
		if (BloodSlashEffect != null) {
			BloodSlashEffect.SetActive (false);
		}
	}
}
