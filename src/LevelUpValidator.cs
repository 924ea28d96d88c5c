/*
 * Detects level-ups from experience and the levels data held by GameManager, records the result in
 * canShowLevelUp and raises OnLevelUp.
 */
using UnityEngine;
using System.Collections.Generic;
public class LevelUpValidator {

    public event System.Action<GameObject> OnLevelUp;

    public bool canShowLevelUp;

    void Start()
    {
        canShowLevelUp = false;
    }

    void Update()
    {
    }

    /// <summary>
    /// Marks a level-up when currentXp reaches the points of levelsInfo[currentLevel], the next
    /// level's entry; the last level has none.
    /// </summary>
    public void CheckForLevelUp(int currentXp,int currentLevel)
    {
        bool isLevelUp = false;
        // Cleared on every call, so the flag reflects only the latest check.
        canShowLevelUp = false;
        List<SKLevelsInfo> levelInfo = GameManager.Instance.skDataHolder.levelsInfo;
        // Example: currentLevel 2 with levelsInfo[2].points 500 and currentXp 520 levels up; with
        // only two entries the bounds check fails and nothing happens.
        if (levelInfo != null && levelInfo.Count > currentLevel)
        {
            SKLevelsInfo lvlInfo = levelInfo[currentLevel];
            int maxScore = lvlInfo.points;
            if (currentXp >= maxScore)
            {
                isLevelUp = true;
            }
        }
        if (isLevelUp)
        {
            canShowLevelUp = true;
            GameManager.Instance.gameSessionHandler.UpdateScore(0, 0, 0, 1);
            if(OnLevelUp != null)
            {
                OnLevelUp(null);
            }
            string levelName = GameManager.Instance.sceneSwitcher.CurrentLoadedLevel();
            // On these two scenes the alert is shown immediately and the flag cleared; elsewhere
            // canShowLevelUp stays true.
            if(levelName == "LevelMapScene" || levelName == "BaseBuilder")
            {
                canShowLevelUp = false;
                GameManager.Instance.ShowLevelUpAlertWithInfo();
            }
        }
    }
}
