using UnityEngine;

/// <summary>
/// A safe in a mission level. The player opens it from its trigger icon; it then gives its ammo and
/// blueprint rewards, and the level documents when it holds them. Opening is recorded for replay as
/// SafeCollection, and a replay opens it again through HandleButtonClick.
/// </summary>
public class CollectibleSafe : MonoBehaviour
{
    public int id;
    public EventSource eventSource;
    public bool GetDocuments;
    public CollectibleSafeAmmoReward[] ammoRewards;
    public CollectibleSafeBluePrintReward[] bluePrintRewards;
    [HideInInspector]
    public bool isHacked;

    void Start()
    {
        eventSource.OnEventTriggered += HandleButtonClick;
        eventSource.OnTriggeredEnter += OnSafeEnter;
        eventSource.SetAnimTriggers(ClickableType.kActionCollectSafe);
    }

    void OnSafeEnter(GameObject eventObject)
    {
        LevelManager.Instance.playerController.collectibleSafeInstance = gameObject;
    }

    public void HandleButtonClick(GameObject obj)
    {
        if (isHacked)
        {
            return;
        }
        isHacked = true;
        PlayerControl player = LevelManager.Instance.playerController;
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_safe_dooropen", false, false, 1f);
        // Rewards are given and the opening recorded only in live play.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData data = new PlayerData();
            data.playerPosition = player.transform.position;
            data.actionType = PlayerData.ActionType.Movement;
            data.touchState = TouchState.None;
            data.movementType = PlayerData.MovementType.SafeCollection;
            GameManager.Instance.replayManager.saveSlots(data);

            foreach (CollectibleSafeAmmoReward reward in ammoRewards)
            {
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateAmmoCount(reward.objectCode, reward.count);
            }
            foreach (CollectibleSafeBluePrintReward reward in bluePrintRewards)
            {
                GameManager.Instance.gameSessionHandler.gameSession.armoryData.UpdateBluePrintCount(reward.type, reward.count);
            }
        }
        if (GetDocuments)
        {
            player.AddDocumentKeys(1);
        }
        LevelManager.Instance.objectiveController.UpdateObjective(ObjectiveType.CollectAllSafes, 1);
        if (LevelManager.Instance.singleActionController.CurrentClickableObject == eventSource.triggerIcon)
        {
            LevelManager.Instance.singleActionController.CurrentClickableObject = null;
        }
        // Hiding the event source stops any further triggers from this safe.
        eventSource.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shakes the safe to draw the player's eye when the player steps up to it.
    /// </summary>
    public void showJerkEffect()
    {
        GetComponent<Animator>().SetTrigger("Jerk");
    }
}
