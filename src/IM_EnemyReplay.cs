/*
 * Replays recorded enemy events. Movement-type records go to the first enemy in the controller's
 * list whose id equals the recorded index, and that enemy receives the whole record. Spawn records
 * skip the lookup and ask the controller to create a new enemy.
 */
using UnityEngine;

[System.Serializable]
/// <summary>
/// Enemy replay.
/// </summary>
public class IM_EnemyReplay
{
	public EnemyController enemyController;

	#region Enemy Replay
	/// <summary>
	/// Processes the enemy replay.
	/// </summary>
	/// <param name="enemyData">Enemy data.</param>
	public void ProcessEnemyReplay (EnemyData enemyData)
	{
		for (int index = 0; index < enemyController.enemiesList.Count; index ++) {
			// If no enemy matches the index, the event is not applied.
			if (enemyController.enemiesList [index].id == enemyData.enemyIndex) {
				ProcessReplay (enemyController.enemiesList [index], enemyData);
				break;
			}
		}
	}

	public void ProcessSpawnEnemyReplay (SpawnEnemyData enemyData)
	{
		enemyController.CreateSpawnEnemInReplay (enemyData.enemyPosition, enemyData.facingDirection, enemyData.patrolDisable, enemyData.type);
	}

	/// <summary>
	/// Processes the replay.
	/// </summary>
	void ProcessReplay (EnemyPatrol enemyPatrol, EnemyData enemyData)
	{
		enemyPatrol.MoveEnemyOnReplay (enemyData);
	}
	#endregion Enemy Replay
}
