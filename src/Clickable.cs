/*
 * Makes a sprite object respond to taps. On each left mouse press, every instance raycasts from
 * the pointer, and the instance whose own GameObject was hit raises OnClick with that GameObject.
 * Outside the BaseBuilder scene a tap sound plays first. Clicks are ignored during level replay.
 * While a tutorial is showing, only objects with CanClickableInTrigger respond, and they dismiss
 * the tutorial. When a player controller exists, clicks pass only while the player can move with
 * the joystick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Clickable : MonoBehaviour {

	public Sprite deactivatedSprite;
	public Sprite activatedSprite;

    /// <summary>
    /// Handlers receive the clicked object; PerformClickAction passes null instead.
    /// </summary>
    public event Action<GameObject> OnClick;

    public bool autoToggleState;

    /// <summary>
    /// Lets this object keep responding while the tutorial view is showing.
    /// </summary>
    public bool CanClickableInTrigger;

    public GameObject iconSprite;

    public bool interactionEnabled;

    /// <summary>
    /// Notified by ElevatorIconOpened when it is set.
    /// </summary>
    public ElevatorStop elevatorStopSource;

    public ClickableType clickType;

    public static GameObject GetObjectAtPosition(Vector2 position)
    {
        // A press over UI returns no sprite, so UI taps don't fall through to objects behind them.
        if (Utility.IsUIObject())
        {
            return null;
        }

        Ray targetRay = Camera.main.ScreenPointToRay(position);
        // Bit mask built from the layer index; layer 8, for example, gives 256.
        LayerMask platformLayer = 1 << LayerMask.NameToLayer("SpriteButton");
        RaycastHit2D hit = Physics2D.GetRayIntersection(targetRay, Mathf.Infinity, platformLayer);
        if (hit != null && hit.collider != null)
        {
            return hit.collider.gameObject;
        }

        // Fallback: any collider tagged SpriteButton counts even if it sits on another layer, and
        // the first such hit in array order wins.
        RaycastHit2D[] allIntersection = Physics2D.GetRayIntersectionAll(targetRay, Mathf.Infinity);
        for (int i = 0; i < allIntersection.Length; ++i)
        {
            if (allIntersection[i] != null && allIntersection[i].collider != null && allIntersection[i].collider.tag == "SpriteButton")
            {
                return allIntersection[i].collider.gameObject;
            }
        }

        return null;
    }

    // Use this for initialization
    void Awake () 
	{
        Vector3 iconScale = gameObject.transform.localScale;
        interactionEnabled = true;
    }
	
	// Update is called once per frame
	void Update()
	{
        if (Input.GetMouseButtonDown(0))
        {

            GameObject gameObject = GetObjectAtPosition(Input.mousePosition);
            if (gameObject == this.gameObject)
            {
                // Replays ignore every click.
                if (GameManager.Instance.levelStates.LevelType == LOADED_LEVEL_TYPE.LEVEL_REPLAY)
                {
                    return;
                }

                if (LevelManager.Instance != null && LevelManager.Instance.tutorialController.isTutorialShowing)
                {
                    if (CanClickableInTrigger == true)
                    {
                        UpdateSprite();
                        if (OnClick != null)
                        {
                            Scene activeScene = SceneManager.GetActiveScene();
                            if (activeScene.name != "BaseBuilder")
                            {
                                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
                                // Outside BaseBuilder the tutorial is dismissed before handlers
                                // run; inside BaseBuilder it stays open.
                                LevelManager.Instance.tutorialController.DismissTutorialView();
                            }
                            OnClick(this.gameObject);
                        }
                    }
                }
                else
                {
                    UpdateSprite();
                    PlayerControl playerControl = null;
                    if (LevelManager.Instance != null)
                    {
                        playerControl = LevelManager.Instance.playerController;
                    }
                    if (playerControl != null)
                    {
                        if (OnClick != null)
                        {
                            // With a player present, the click is dropped unless joystick movement
                            // is currently allowed.
                            if (playerControl.CanPlayerMoveUsingJoystick())
                            {
                                Scene activeScene = SceneManager.GetActiveScene();
                                if (activeScene.name != "BaseBuilder")
                                {
                                    SoundManager.Instance.PlaySound (AudioSources.Instance.audioSources[1], "sfx_button_tap",false,false,1f);
                                }
                                OnClick(this.gameObject);
                            }
                        }
                    }
                    else
                    {
                        // Without a LevelManager or player controller, the click goes straight to
                        // the handlers.
                        if (OnClick != null)
                        {
                            Scene activeScene = SceneManager.GetActiveScene();
                            if (activeScene.name != "BaseBuilder")
                            {
                                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
                            }
                            OnClick(this.gameObject);
                        }
                    }
                }
            }
        }
    }


	void UpdateSprite()
	{
	}

	void ResetSpriteState()
	{
	}

	public void UpdateActivatedSprite(bool status)
	{
	}

    public void PerformClickAction()
    {
        // Raises the event from code with a null argument, skipping the raycast and the replay,
        // tutorial and player checks.
        OnClick(null);
    }

    public void CloseTriggerAnim()
    {
    }

    public void CloseSelectAnim()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Forwards the end of the icon's open animation to its elevator stop, if one is set.
    /// </summary>
    public void ElevatorIconOpened()
    {
        if(elevatorStopSource!=null)
        {
            elevatorStopSource.OpenIconAnimCompleted();
        }
    }
}
