using UnityEngine;

/// <summary>
/// Panel opened beside a level node on the campaign map (prefab Map/DifficultySelectionScreen).
/// Level sets the node and its model before the panel is shown.
/// </summary>
public class DifficultyLevelSelectionScreen : MonoBehaviour
{
    [HideInInspector]
    public Level currentLevelRef;
    [HideInInspector]
    public LevelModel levelModel;

    [SerializeField]
    private Transform pointer;

    /// <summary>
    /// The pointer faces left, toward a node on the panel's left; a panel opened on the node's
    /// left side mirrors it to face right.
    /// </summary>
    public void FlipViewToDisplayOnLeftSide()
    {
        pointer.localScale = new Vector3(-pointer.localScale.x, pointer.localScale.y, pointer.localScale.z);
    }

    /// <summary>
    /// The easy and hard buttons: the choice holds for the mission, and the loadout screen of the
    /// level opens in this panel's place with the default weapons filled in.
    /// </summary>
    public void OnDifficultySelected(bool isHard)
    {
        GameManager.Instance.hardLevelSelected = isHard;
        GameManager.Instance.gamePlayType = GamePlayType.Campaign;
        GameObject levelSelection = GameManager.Instance.uiManager.CreateScreen("Map/LevelSelectionScreenV2", true, string.Empty, true);
        GameManager.Instance.gameSessionHandler.FillDefaultSelectedWeaponList();
        levelSelection.GetComponent<LevelScreen>().Init(GameManager.Instance.skDataHolder.GetLevel(GameManager.Instance.currentLevelCode));
    }
}
