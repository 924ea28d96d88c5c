/*
 * Tracks attack damage and stars during PvP and replay levels. InitializeBaseValues counts the
 * damageable items once. performDamage is then called for each destroyed object: it recomputes the
 * per-item damage with the live enemy count and pushes the damage and stars to mainDriver.
 * Destroying "o1" starts an ending sequence. PerformLevelCompletionAnimations keeps a few
 * remaining defences for a camera tour and disposes of the rest at once.
 * MoveCamToUnlockedObjPosition and OnCameMoveAnimStart then chain through camera callbacks,
 * sharing camToMoveIndex and currentUnlockedObjects, until EndLevel shows the finish alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseDamageController
{
	public BaseDamageController()
	{
	}

	/// <summary>
	/// Must run before performDamage, which relies on the computer, server, camera, sentry gun and
	/// resource counts set here and never refreshes them. It also zeroes damage, stars and the
	/// resource hit count, so calling it again restarts the tally.
	/// </summary>
	public void InitializeBaseValues()
	{
		this.currentDamage = 0;
		this.damageStarAwarded = false;
		this.starsCount = 0;
		this.curResDamageCount = 0;
		List<GridItemModel> computers = GameManager.Instance.gameSessionHandler.ObjectOccurence("o13", "oc6", true);
		this.computersCount = computers.Count;
		Debug.Log("computeritems: " + computers.Count);
		List<GridItemModel> servers = GameManager.Instance.gameSessionHandler.ObjectOccurence("o14", "oc6", true);
		this.serversCount = servers.Count;
		Debug.Log("serveritems: " + servers.Count);
		this.camerasCount = GameManager.Instance.gameSessionHandler.ObjectOccurence("o9", "oc5", true).Count;
		this.sentryGunsCount = GameManager.Instance.gameSessionHandler.ObjectOccurence("o10", "oc5", true).Count;
		this.enemiesCount = LevelManager.Instance.enemyController.enemiesList.Count;
		this.resourceDamageCount = this.computersCount + this.serversCount;
		this.defenceDamageCount = this.camerasCount + this.sentryGunsCount + this.enemiesCount;
		// Example: 4 computers, 2 servers, 3 cameras, 1 sentry gun and 5 enemies give 100 / (6 + 9
		// + 1) = 6.25, rounded up to 7. The divisor is at least 1 because securityRoomsCount stays
		// 1. Rounding up lets damage reach 100 before every item falls, which performDamage
		// clamps.
		this.damageValue = Mathf.CeilToInt(100f / (this.resourceDamageCount + this.defenceDamageCount + this.securityRoomsCount));
		Debug.Log(string.Concat(new object[]
		{
			"DamagableItems: ",
			this.resourceDamageCount,
			"-",
			this.defenceDamageCount,
			" - ",
			this.securityRoomsCount
		}));
		Debug.Log("Damage per item :" + this.damageValue);
	}

	public void performDamage(string objCode, string catCode)
	{
		// In any other level type no damage is tracked and no UI is updated.
		if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.PVP && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.LEVEL_REPLAY)
		{
			return;
		}
		// Only the enemy count is read again at each call, so damageValue follows the current
		// enemy list while the other counts keep their values from InitializeBaseValues.
		this.enemiesCount = LevelManager.Instance.enemyController.enemiesList.Count;
		this.defenceDamageCount = this.camerasCount + this.sentryGunsCount + this.enemiesCount;
		this.damageValue = Mathf.CeilToInt(100f / (this.resourceDamageCount + this.defenceDamageCount + this.securityRoomsCount));
		Debug.Log(string.Concat(new object[]
		{
			"DamagableItems: ",
			this.resourceDamageCount,
			"-",
			this.defenceDamageCount,
			" - ",
			this.securityRoomsCount
		}));
		Debug.Log("performDamage - objCode: " + this.damageValue);
		// Only "oc6" objects, the category InitializeBaseValues counts as computers and servers,
		// move the resource share toward stars.
		if (catCode == "oc6")
		{
			this.curResDamageCount++;
		}
		int hitDamage = (int)this.damageValue;
		// Clamp so the total never passes 100. Example: currentDamage 98 and a hit of 7 give
		// hitDamage 2.
		if (this.currentDamage + hitDamage > 100)
		{
			hitDamage = 100 - this.currentDamage;
		}
		float firstStarShare = 0.4f;
		float secondStarShare = 0.7f;
		// resourceDamageCount is a float, so this is a real ratio. Example: with 6 resources, the
		// 3rd hit gives 0.5 (first star) and the 5th gives 0.83 (second star).
		float resourceDamageShare = (float)this.curResDamageCount / this.resourceDamageCount;
		// The first star needs 40% or more of resource buildings hit, and is only given while
		// no star is held yet.
		if (resourceDamageShare >= firstStarShare && this.starsCount == 0)
		{
			this.starsCount = 1;
			LevelManager.Instance.mainDriver.ShowPvpPopUp(LocalizationManager.Instance.GetText("40baseDestroyed").ToUpper());
		}
		// The second star needs the first already held, so jumping straight past 70% in one hit
		// gives the first star and then the second on that same call.
		if (resourceDamageShare >= secondStarShare && !this.damageStarAwarded && this.starsCount == 1)
		{
			this.damageStarAwarded = true;
			LevelManager.Instance.mainDriver.ShowPvpPopUp(LocalizationManager.Instance.GetText("70baseDestroyed").ToUpper());
			this.starsCount = 2;
		}
		// Hitting "o1" sets three stars at once, whatever the damage or resource share, and starts
		// the ending sequence.
		if (objCode == "o1")
		{
			this.starsCount = 3;
			LevelManager.Instance.mainDriver.ShowPvpPopUp(LocalizationManager.Instance.GetText("securityRoomBreached").ToUpper());
			this.PerformLevelCompletionAnimations();
		}
		this.currentDamage += hitDamage;
		// Reaching 100 damage also gives three stars, but it does not start the ending sequence;
		// only "o1" does that.
		if (this.currentDamage >= 100)
		{
			this.currentDamage = 100;
			this.starsCount = 3;
		}
		Debug.Log("***********DAMAGE************");
		Debug.Log(string.Concat(new object[]
		{
			"currentDamage:",
			this.currentDamage,
			":: Stars:",
			this.starsCount
		}));
		Debug.Log("***********DAMAGE************");
		// Damage and stars are sent to mainDriver on every call that passes the level-type check.
		LevelManager.Instance.mainDriver.SetDamage(this.currentDamage);
		LevelManager.Instance.mainDriver.updateStars(this.starsCount);
	}

	/// <summary>
	/// Keeps up to 3 rooms, 2 enemies, 1 camera and 1 sentry gun for the camera tour, in that group
	/// order, and hacks or kills any further ones in each group at once. Main-system, hacked or
	/// dead objects are skipped. Example: with 5 living enemies, the first 2 are toured and the
	/// other 3 die here.
	/// </summary>
	private void PerformLevelCompletionAnimations()
	{
		List<GameObject> sweepObjects = new List<GameObject>();
		SecurityRoom[] rooms = LevelManager.Instance.rooms;
		CCCameraController[] cameras = LevelManager.Instance.cameras;
		SentryGun[] sentryGuns = LevelManager.Instance.sentryGuns;
		List<EnemyPatrol> enemies = LevelManager.Instance.enemyController.enemiesList;
		int maxEnemies = 2;
		int maxRooms = 3;
		int maxCameras = 1;
		int maxSentryGuns = 1;
		int enemiesPicked = 0;
		int roomsPicked = 0;
		int camerasPicked = 0;
		int sentryGunsPicked = 0;
		foreach (SecurityRoom securityRoom in rooms)
		{
			if (!securityRoom.isMainSystem && !securityRoom.isHacked)
			{
				if (roomsPicked < maxRooms)
				{
					sweepObjects.Add(securityRoom.gameObject);
					roomsPicked++;
				}
				else
				{
					securityRoom.hackComputerOnSecurityRoomHacked(LevelManager.Instance.playerController.gameObject);
				}
			}
		}
		foreach (EnemyPatrol enemyPatrol in enemies)
		{
			if (!enemyPatrol.isEnemyDied)
			{
				if (enemiesPicked < maxEnemies)
				{
					sweepObjects.Add(enemyPatrol.gameObject);
					enemiesPicked++;
				}
				else
				{
					// Clears playerKill before Die, the same pair of steps OnCameMoveAnimStart
					// uses for toured enemies.
					enemyPatrol.gameObject.GetComponent<EnemyAttackBehaviour>().playerKill = false;
					enemyPatrol.Die("HeadBlownDeath", false, 0f);
				}
			}
		}
		foreach (CCCameraController cccameraController in cameras)
		{
			if (!cccameraController.arHacked)
			{
				if (camerasPicked < maxCameras)
				{
					sweepObjects.Add(cccameraController.gameObject);
					camerasPicked++;
				}
				else
				{
					cccameraController.hackCompleted(null);
				}
			}
		}
		foreach (SentryGun sentryGun in sentryGuns)
		{
			if (!sentryGun.isSentryGunDied && !sentryGun.isSentryGunHacked)
			{
				if (sentryGunsPicked < maxSentryGuns)
				{
					sweepObjects.Add(sentryGun.gameObject);
					sentryGunsPicked++;
				}
				else
				{
					// The same health reduction and death check that toured sentry guns get in
					// OnCameMoveAnimStart.
					sentryGun.ReduceHealth(5);
					sentryGun.CheckAndDie();
				}
			}
		}
		this.PerformCameraMovementAndUnlockObjects(sweepObjects);
	}

	/// <summary>
	/// Saves the camera position the tour returns to. The index is reset before the first move
	/// because both callbacks read it.
	/// </summary>
	private void PerformCameraMovementAndUnlockObjects(List<GameObject> objects)
	{
		CameraController cameraController = LevelManager.Instance.cameraController;
		this.camDefaultPos = cameraController.transform.position;
		this.camToMoveIndex = 0;
		this.currentUnlockedObjects = null;
		this.currentUnlockedObjects = objects;
		this.MoveCamToUnlockedObjPosition();
	}

	/// <summary>
	/// Runs as the first callback of GoToPosition. By then camToMoveIndex has already been
	/// incremented, so index - 1 is the object being visited. Each of the four component checks
	/// runs independently. Toured objects get canUpdateQuest set false before their hack or damage,
	/// which the direct handling in PerformLevelCompletionAnimations does not do.
	/// </summary>
	private void OnCameMoveAnimStart()
	{
		if (this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<CCCameraController>())
		{
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<CCCameraController>().canUpdateQuest = false;
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_tap_computer", false, false, 1f);
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<CCCameraController>().hackCompleted(null);
		}
		if (this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<SecurityRoom>())
		{
			SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_tap_computer", false, false, 1f);
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<SecurityRoom>().canUpdateQuest = false;
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<SecurityRoom>().hackComputerOnSecurityRoomHacked(LevelManager.Instance.playerController.gameObject);
		}
		if (this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<EnemyPatrol>())
		{
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<EnemyPatrol>().gameObject.GetComponent<EnemyAttackBehaviour>().playerKill = false;
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<EnemyPatrol>().Die("HeadBlownDeath", false, 0f);
		}
		if (this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<SentryGun>())
		{
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<SentryGun>().canUpdateQuest = false;
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<SentryGun>().ReduceHealth(5);
			this.currentUnlockedObjects[this.camToMoveIndex - 1].GetComponent<SentryGun>().CheckAndDie();
		}
	}

	/// <summary>
	/// Each call moves the camera to the next object and passes itself as the second callback, so
	/// the tour advances one object at a time. When the list is empty or used up, the camera
	/// returns to camDefaultPos and the level ends.
	/// </summary>
	private void MoveCamToUnlockedObjPosition()
	{
		if (this.currentUnlockedObjects != null && this.currentUnlockedObjects.Count > 0 && this.camToMoveIndex < this.currentUnlockedObjects.Count)
		{
			CameraController cameraController = LevelManager.Instance.cameraController;
			cameraController.GoToPosition(this.currentUnlockedObjects[this.camToMoveIndex].transform.position, new CameraController.Callback(this.OnCameMoveAnimStart), new CameraController.Callback(this.MoveCamToUnlockedObjPosition), true, false);
			this.camToMoveIndex++;
			return;
		}
		LevelManager.Instance.cameraController.resetCameraToDefaultPosition(this.camDefaultPos, null, true);
		this.EndLevel();
	}

	private void EndLevel()
	{
		LevelManager.Instance.mainDriver.showMissionFinishedAlertOnDelay();
	}

	/// <summary>
	/// Kept between 0 and 100 by performDamage.
	/// </summary>
	public int currentDamage;

	/// <summary>
	/// The counts are floats so the share and per-item divisions are done in floating point.
	/// </summary>
	private float computersCount;

	private float serversCount;

	private float camerasCount;

	private float sentryGunsCount;

	private float enemiesCount;

	/// <summary>
	/// Never changed here, so it counts one security room in the per-item divisor.
	/// </summary>
	private int securityRoomsCount = 1;

	private float resourceDamageCount;

	private float defenceDamageCount;

	private float damageValue;

	private int starsCount;

	private Vector3 camDefaultPos = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// Blocks a repeat of the second-star popup.
	/// </summary>
	private bool damageStarAwarded;

	private int curResDamageCount;

	/// <summary>
	/// Index of the next tour object to visit; OnCameMoveAnimStart reads the one before it.
	/// </summary>
	private int camToMoveIndex;

	private List<GameObject> currentUnlockedObjects;
}
