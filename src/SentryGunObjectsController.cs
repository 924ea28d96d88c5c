/*
 * Creates, in Awake, two empty public lists, one of sentry guns and one of wall turrets.
 */
using UnityEngine;
using System.Collections.Generic;

public class SentryGunObjectsController : MonoBehaviour {

	[HideInInspector]public List<SentryGun> sentryGunsList = null;
	[HideInInspector]public List<WallTurret> wallTurretsList = null;


	void Awake () {
		sentryGunsList = new List<SentryGun>();
		wallTurretsList = new List<WallTurret>();
	}

}
