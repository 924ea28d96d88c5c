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
}
