using UnityEngine;

/// <summary>
/// Settings of one enemy, set on its prefab and by the level loaders. GetEnemyInfo takes the lives
/// from the guard's upgrade row for the enemy's level.
/// </summary>
public class EnemyProperties : MonoBehaviour
{
    public EnemyType currentEnemyType;
    public string objectCode;
    public int enemyLevel = 1;
    public int enemyHardLevel;
    public int lives;
    public float walkSpeed;
    public float primaryScopeRange;
    public float secondaryScopeRange;
    public float tertiaryScope;
    public int doorHitDamage;
    public int shootMissPrecision;
    public bool hasKeyCard, hasFlashDrive, hasRetinaKey;

    /// <summary>
    /// Campaign levels use enemyLevel; a base (play test, PvP) uses the level of the placed enemy.
    /// </summary>
    public void GetEnemyInfo()
    {
        int level = enemyLevel;
        if (GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.CAMPAIGN_MANUAL_LEVEL && GameManager.Instance.levelStates.LevelType != LOADED_LEVEL_TYPE.CAMPAIGN_TUTORIAL)
        {
            level = GameManager.Instance.gameSessionHandler.GetUpgradeLevelForEnemy(GetComponent<EnemyPatrol>().id);
        }
        UpgradeInfoModal upgradeInfo = GameManager.Instance.skDataHolder.GetUpgradeInfoForEntity("oc9", objectCode, level);
        lives = upgradeInfo.health;
    }
}
