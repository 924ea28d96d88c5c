/*
 * Sends one recorded player record to the matching replay handler on the player controller, chosen
 * by action type. Trajectory records go to the controller's trajectory object instead.
 */
using UnityEngine;

[System.Serializable]
/// <summary>
/// Player replay.
/// </summary>
public class IM_PlayerReplay
{
	public PlayerControl playerController;

	#region Player Replay
	/// <summary>
	/// Processes the player replay.
	/// </summary>
	/// <param name="playerData">Player data.</param>
	public void ProcessPlayerReplay (PlayerData playerData)
	{
		// ActionType.None, and any value without a case, falls through and is ignored.
		switch (playerData.actionType) {
		case PlayerData.ActionType.Movement:
			playerController.MovePlayerOnReplay (playerData);
			break;
		case PlayerData.ActionType.Trajectory:
			playerController.trajectory.OnReplayDragging (playerData);
			break;
		case PlayerData.ActionType.Level_Complete:
			playerController.OnReplayLevelComplete ();
			break;
		case PlayerData.ActionType.Level_Fail:
			playerController.OnReplayLevelFail ();
			break;
		case PlayerData.ActionType.Attack:
			playerController.AttackOnEnemyInReplay (playerData);
			break;
		}
	} 
	#endregion Player Replay
}
