/*
 * Replays recorded turret events. The action type picks which list to search: sentry guns match on
 * sentryId and wall turrets on turretId, both compared with the record's sentryGunIndex. The first
 * match's GameObject goes to ProcessReplay, which switches on the action type again to choose the
 * component that handles it.
 */
using UnityEngine;

/// <summary>
/// Sentry gun replay.
/// </summary>
public class IM_SentryGunReplay
{
	public SentryGunObjectsController sentryGunObjectsController;

	#region Sentry Gun Replay
	/// <summary>
	/// Processes the sentry gun and wall turret replay.
	/// </summary>
	/// <param name="sentryGunData">Sentry gun data.</param>
	public void ProcessSentryGunReplay (SentryGunData sentryGunData)
	{
		// Any other action type matches neither branch and is dropped without a lookup.
		if (sentryGunData.actionType == SentryGunData.ActionType.TurretShoot || sentryGunData.actionType == SentryGunData.ActionType.TurretHack) {
			for (int index = 0; index < sentryGunObjectsController.sentryGunsList.Count; index ++) {
				if (sentryGunObjectsController.sentryGunsList [index].sentryId == sentryGunData.sentryGunIndex) {
					ProcessReplay (sentryGunObjectsController.sentryGunsList [index].gameObject, sentryGunData);
					break;
				}
			}
		} else if (sentryGunData.actionType == SentryGunData.ActionType.WallTurretShoot || sentryGunData.actionType == SentryGunData.ActionType.WallTurretHack) {
			for (int index = 0; index < sentryGunObjectsController.wallTurretsList.Count; index ++) {
				if (sentryGunObjectsController.wallTurretsList [index].turretId == sentryGunData.sentryGunIndex) {
					ProcessReplay (sentryGunObjectsController.wallTurretsList [index].gameObject, sentryGunData);
					break;
				}
			}
		}
	} 

	/// <summary>
	/// Processes the replay.
	/// </summary>
	void ProcessReplay (GameObject sentryGun, SentryGunData sentryGunData)
	{
		// This switch must agree with the branches above. The component fetched here has to exist
		// on the object found in the list searched for that same action type.
		switch (sentryGunData.actionType) {
		case SentryGunData.ActionType.TurretShoot:
		case SentryGunData.ActionType.TurretHack:
			sentryGun.GetComponent <SentryGun> ().ProcessSentryGunActionInReplay (sentryGunData);
			break;
		case SentryGunData.ActionType.WallTurretShoot:
		case SentryGunData.ActionType.WallTurretHack:
			sentryGun.GetComponent <WallTurret> ().ProcessTurretActionInReplay (sentryGunData);
			break;
		}
	}
	#endregion Sentry Gun Replay
}
