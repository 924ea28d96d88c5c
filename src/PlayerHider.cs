/*
 * Turns a hiding spot into something the player can enter and leave. The player taps the event
 * source's icon, presses joystick Up while standing on its collider to enter, or presses
 * Left/Right while inside to leave. HandleButtonClick checks the player's state and picks which
 * side the player hides on from the enemy's position and facing. It then calls SetHideState with a
 * hide position or a return position, records a replay slot and fires an analytics event.
 * stateChanging blocks further requests until HandlePlayerStateChange clears it and flips
 * playerInside. Start subscribes to the event source and to the static InputController.OnMoving,
 * which OnDestroy unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerHider : MonoBehaviour
{
    public GameObject hidePoint;
    private TimeManager timeManager;
    public EventSource eventSource;
    PlayerControl player;
    [HideInInspector]
    public Vector3 playerStartPos;
    [HideInInspector]
    public bool isPlayerHiddenLeftSide;
    [HideInInspector]
    public bool isEnemyInMiddleOfHider = false;
    Vector3 playerStartScale;
    public GameObject HiderText;

    bool isHiddenByJoystick;


    void Start()
    {
        // eventSource must be assigned before Start, since it is dereferenced immediately.
        eventSource.OnEventTriggered += HandleButtonClick;
        eventSource.OnTriggeredEnter += OnHiderEnter;
        eventSource.SetAnimTriggers(ClickableType.kActionHider);

        player = FindObjectOfType<PlayerControl>();
        // The LevelManager's player controller overrides the scene search whenever a LevelManager
        // exists.
        if (LevelManager.Instance != null)
        {
            player = LevelManager.Instance.playerController;
        }
        if (player != null)
        {
            playerStartPos = player.transform.position;
        }
        timeManager = FindObjectOfType<TimeManager>();
        InputController.OnMoving += OnMoving;
        // The icon scale logic runs after a 0.1 s delay rather than inside Start.
        Invoke("SetPopUpScale", 0.1f);
    }

    private void SetPopUpScale()
    {
        var localScale = eventSource.triggerIcon.gameObject.transform.localScale;
        float width = Screen.width;
        float height = Screen.height;
        float screenRatio = width / height;
        // A 1920x1080 screen gives a ratio of about 1.78, which takes the wide branch and toggles
        // the scale between 1 and 1.4. Narrower screens only raise a scale below 1 up to 1.
        if (screenRatio > 1.5f)
        {
            if (localScale.x == 1f)
            {
                localScale.x = 1.4f;
                localScale.y = 1.4f;
            }
            else
            {
                localScale.x = 1f;
                localScale.y = 1f;
            }
        }
        else
        {
            if (localScale.x < 1f)
            {
                localScale.x = 1f;
                localScale.y = 1f;
            }
        }

        eventSource.SetIconAnim();
    }


    void OnDestroy()
    {
        // OnMoving is a static event, so without this the static delegate would keep calling into
        // a destroyed hider.
        InputController.OnMoving -= OnMoving;
    }

    /// <summary>
    /// obj is not read; the joystick path calls this with null.
    /// </summary>
    public void HandleButtonClick(GameObject obj)
    {
        PlayerControl playerController = LevelManager.Instance.playerController;
        // The request is ignored when the player can neither move by joystick nor is inside an
        // elevator, or is already moving into or out of a hide.
        if ((!playerController.CanPlayerMoveUsingJoystick() && !playerController.playerInsiderElevator) || playerController.movingInHide)
        {
            return;
        }
        
        // When hiding is disallowed or the player is in combat, the request is refused and the
        // hider's text popup is shown instead.
        if (playerController.canPlayerHide == false || playerController.IsPlayerInCombatMode == true)
        {
            isHiddenByJoystick = false;
            if (HiderText != null)
            {
                HiderText.GetComponent<TextPopUp>().ShowPopUp();
            }
        
            return;
        }

        // This case covers a player already flagged hidden who is not recorded as inside this
        // hider; that request is ignored.
        if (playerController.IsPlayerHidden == true && !playerInside)
        {
            return;
        }
        
        playerController.playerHiderInstance = this;

        // The guard is set before the hide or unhide starts and is cleared only in
        // HandlePlayerStateChange.
        if (stateChanging) { return; }

        stateChanging = true;

        float directionMultiplier;
        var b = eventSource.GetComponent<BoxCollider2D>().bounds;
        directionMultiplier = -b.size.x / 1.7f;

        // An enemy to the right of the hider (positive direction) puts the player on the left
        // side. A zero direction, including when there is no enemy, puts the player on the right
        // side.
        isPlayerHiddenLeftSide = true;
        bool isPlayerFacingRightDirection = true;
        if (GetEnemyDirection() <= 0)
        {
            b = eventSource.GetComponent<BoxCollider2D>().bounds;
            directionMultiplier = b.size.x/1.7f;

            isPlayerHiddenLeftSide = false;
            isPlayerFacingRightDirection = false;
        }

        string hideStatus = null;
        if (!playerInside)
        {
            // playerInside is false in this branch, so this sets IsPlayerHidden to true. It stays
            // true until HandlePlayerStateChange reports the player has left.
            playerController.IsPlayerHidden = !playerInside;

            playerStartScale = playerController.transform.localScale;


            // The hide point keeps the player's y and pushes z 10 units further.
            Vector3 hidePos = new Vector3(hidePoint.transform.position.x, playerController.transform.position.y, playerController.transform.position.z + 10);

            
            // If reaching the hide point would cross the enemy's facing line while the player and
            // enemy face opposite ways, the chosen side flags are swapped.
            if (CheckPlayerCrossesEnemy(hidePos))
            {
                Vector3 playerScale = playerController.transform.localScale;
                if (Mathf.Sign(playerScale.x) != Mathf.Sign(playerController.CurrentLevelEnemy.transform.localScale.x))
                {
                    directionMultiplier *= -1;

                    isPlayerHiddenLeftSide = !isPlayerHiddenLeftSide;
                    isPlayerFacingRightDirection = !isPlayerFacingRightDirection;
                }
            }

            playerController.SetHideState(true, hidePos);

            hideStatus = "hide";

            // This recorded position supplies the y and z for unhiding and the position written in
            // HidePlayer's HideOut record.
            playerStartPos = new Vector3(playerController.transform.position.x, playerController.transform.position.y, playerController.transform.position.z);
            playerController.playerHidingPosition = hidePos;

            HidePlayer();
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[4], "sfx_hide", false, false, 1f);

            // While hidden, melee range becomes 95% of the hider's collider width. Unhiding and
            // EndHide set it back to 12.
            playerController.MeleeAttackRange = eventSource.GetComponent<BoxCollider2D>().bounds.size.x * 0.95f;
        }
        else
        {
            hideStatus = "unhide";
            isHiddenByJoystick = false;
            Vector3 hidePos = playerController.playerHidingPosition;
            // The unhide keeps the player's current x and restores y and z from when hiding began.
            playerController.SetHideState(false, new Vector3(playerController.transform.position.x, playerStartPos.y, playerStartPos.z));

            HidePlayer();
            playerController.transform.localScale = playerStartScale;
            playerController.MeleeAttackRange = 12;
        }

        // The analytics driven type is "allAction" when the single-action controller flags it,
        // otherwise "Joystick" or "Icon" depending on how the request arrived.
        if (LevelManager.Instance.singleActionController.isFromAllAction)
        {
            UpdateAnalytics("allAction", hideStatus);
        }
        else
        {
            if (isHiddenByJoystick)
            {
                UpdateAnalytics("Joystick", hideStatus);
            }
            else
            {
                UpdateAnalytics("Icon", hideStatus);
            }
        }
        timeManager.Resume();
    }

    void OnHiderEnter(GameObject eventObject)
    {
        LevelManager.Instance.playerController.hiderInstance = eventObject;
    }

    void saveSlots(TouchState state, Vector3 pos, PlayerData.MovementType type)
    {
        // Nothing is recorded while a replay is playing back.
        if (!GameManager.Instance.replayManager.playReplay)
        {
            PlayerData data = new PlayerData();
            data.movementDirection = new Vector2(0f, 0f);
            data.playerPosition = pos;
            data.actionType = PlayerData.ActionType.Movement;
            data.touchState = state;

            data.movementType = type;
            GameManager.Instance.replayManager.saveSlots(data);
        }
    }
    bool stateChanging;

    void HidePlayer()
    {
        {
            // This is called before playerInside flips, so the hide path records HideIn at the
            // current position and the unhide path records HideOut at playerStartPos.
            if (!playerInside)
            {
                Vector3 hidePos = new Vector3(hidePoint.transform.position.x, player.transform.position.y, 50f);
                saveSlots(TouchState.None, player.transform.position, PlayerData.MovementType.HideIn);

            }
            else
            {
                saveSlots(TouchState.None, playerStartPos, PlayerData.MovementType.HideOut);
            }
        }
    }

    void HandleCallback()

    {
    }

    /// <summary>
    /// This is the completion callback: it re-enables requests and flips playerInside.
    /// IsPlayerHidden is cleared only on leaving, because entering already set it in
    /// HandleButtonClick.
    /// </summary>
    public void HandlePlayerStateChange()
    {

        stateChanging = false;
        playerInside = !playerInside;
        if (!playerInside)
        {
            player.IsPlayerHidden = playerInside;
        }
      
    }


    /// <summary>
    /// Unlike HandlePlayerStateChange, this flips playerInside without clearing stateChanging or
    /// IsPlayerHidden.
    /// </summary>
    public void EndHide()
    {
        playerInside = !playerInside;
        isHiddenByJoystick = false;
        player.MeleeAttackRange = 12;

    }

    /// <summary>
    /// Returns enemy x minus hider x, or 0 with no enemy. With the hider at x 10 and the enemy at x
    /// 15 the result is 5. It becomes -5 when the player and enemy face opposite ways and the
    /// player is not inside.
    /// </summary>
    private float GetEnemyDirection()
    {
        if (player.CurrentLevelEnemy)
        {
            Vector3 hiderPosition = eventSource.transform.position;
            Vector3 enemyPosition = player.CurrentLevelEnemy.transform.position;
            float direction = enemyPosition.x - hiderPosition.x;
            Vector3 playerScale = player.transform.localScale;
            if (Mathf.Sign(playerScale.x) != Mathf.Sign(player.CurrentLevelEnemy.transform.localScale.x) && !playerInside)
            {
                return -direction;
            }

            return direction;
        }

        return 0f;
    }

    public bool CheckPlayerAndEnemyAreInSameSideForHider()
    {
        // A zero direction matches neither side, so with no enemy this returns false.
        if (isPlayerHiddenLeftSide && GetEnemyDirection() < 0)
        {
            return true;
        }
        else if (!isPlayerHiddenLeftSide && GetEnemyDirection() > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// An enemy facing right (positive x scale) at x 20 gives true for pos.x 25 and false for 15; a
    /// left-facing enemy mirrors this. A position equal to the enemy's x returns true either way.
    /// </summary>
    public bool CheckPlayerCrossesEnemy(Vector3 pos)
    {
        if (player.CurrentLevelEnemy == null) { return false; }

        var enemyScale = player.CurrentLevelEnemy.transform.transform.localScale;
        if (enemyScale.x > 0) // pointing right
        {
            if (pos.x < player.CurrentLevelEnemy.transform.position.x)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else // pointing left
        {
            if (pos.x > player.CurrentLevelEnemy.transform.position.x)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    bool playerInside;
    void OnMoving(Vector2 moveDirection, TouchState touchState, Vector2 deltaPos, JoyStickDirection dir)
    {
        if (timeManager.IsPaused)
        {
            return;
        }
        // Only Touching does anything; Began and Ended return without effect.
        if (touchState == TouchState.Began)
        {
            return;
        }
        else if (touchState == TouchState.Touching)
        {
            if (playerInside)
            {
                // Left or Right while inside starts leaving, and clears playerOnCol on the event
                // source first.
                if (dir == JoyStickDirection.Left || dir == JoyStickDirection.Right)
                {
                    isHiddenByJoystick = true;
                    eventSource.playerOnCol = false;
                    player.SetVelocityZero();
                    HandleButtonClick(null);
                }
            }
            if (!playerInside)
            {
                // Up enters only while the player stands on the hider's collider and can move by
                // joystick.
                if (dir == JoyStickDirection.Up && eventSource.playerOnCol && player.CanPlayerMoveUsingJoystick())
                {
                    isHiddenByJoystick = true;
                    player.SetVelocityZero();
                    saveSlots(TouchState.Ended, player.transform.position, PlayerData.MovementType.HideIn);
                    HandleButtonClick(null);
                }
            }
        }
        else if (touchState == TouchState.Ended)
        {
            return;
        }
    }

    void UpdateAnalytics(string drivenType, string hiddenStatus)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("drivenType", drivenType);
        dict.Add("hideStatus", hiddenStatus);
        string hidingLevel = null;
        // The event name is set only for level "L1"; on every other level a null name is passed.
        if (GameManager.Instance.gameSessionHandler.currentLevel == "L1")
        {
            hidingLevel = "L1_2A03";
        }
        AnalyticsManager.FireAnalyticsEvent(hidingLevel, dict);
    }
}
