/*
 * Moves the player onto and off a ladder. Start narrows the ladder's vertical range by fractions
 * of the player's height and picks a climbing x near the facing side. OnEventTriggered walks the
 * player to the ladder's foot or near its top and sets IsInLadder. PlayerReachedBottomOfLadder
 * walks the player back down and clears that state. The top collider is made a trigger on entry
 * and solid again on exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class LadderController : MonoBehaviour
{
	BoxCollider2D boxCollider;
	public BoxCollider2D ladderTopboxCollider;
    
    float maxY, minY;
    float centerX;
    PlayerControl player;
    public Boolean rightFacing;

    public Boolean isjoyStickDown;
    public Boolean isJoyStickUp;

    public List<LadderStop> ladderStopsList;

	private void Awake()
	{
        ladderStopsList = new List<LadderStop>();
	}

	// Use this for initialization
	void Start ()
	{
		// This subscribes to a static event, so OnDestroy must remove the handler to stop it being
		// called on a destroyed ladder.
		InputController.OnMoving += OnMoving;
	    player = LevelManager.Instance.playerController;
	    boxCollider = GetComponent<BoxCollider2D>();
        minY = boxCollider.bounds.min.y;
        maxY = boxCollider.bounds.max.y;
	    var playerCollider = player.PlayerBoxCollider;
	    var playerHeight = playerCollider.bounds.max.y - playerCollider.bounds.min.y;
	    // For example, a 20-unit-tall player on a ladder from 0 to 100 gets minY 5 and maxY 97.
	    minY = minY + (playerHeight/4);
        maxY = maxY - (playerHeight*0.15f);
        // Left-facing ladders climb 2 units inside the right edge, and right-facing ones 2 units
        // inside the left edge.
        centerX = !rightFacing ? boxCollider.bounds.max.x - 2f : boxCollider.bounds.min.x + 2f;
	}

	private void OnDestroy()
	{
		InputController.OnMoving -= OnMoving;
	}

	void OnEventTriggered(GameObject sender)
	{
	    if (sender.tag == "LadderBottomCollider" || sender.name == "ladderSource1")
	    {
	        // This keeps a repeat bottom trigger from restarting the approach while the player is
	        // already climbing.
	        if (player.IsInLadder)
	            return;

			// Input stays off during the half-second walk to the foot, and the callback turns it
			// back on.
			LevelManager.Instance.inputController.IsEnabled = false;
            player.GoToPosition(new Vector3(centerX, 
	                                        boxCollider.bounds.min.y,
                                            player.transform.position.z), () => {
		        player.IsInLadder = true;
                if(ladderTopboxCollider)
		            ladderTopboxCollider.isTrigger = true;
                LevelManager.Instance.inputController.IsEnabled = true;

	        }, 0.5f);
	    }
	    else if(!player.IsInLadder && player != null)
	    {
			// Any other sender counts as entering from the top, so the player is placed 4 units
			// below the ladder's upper bound.
			if(ladderTopboxCollider)
				ladderTopboxCollider.isTrigger = true;
			player.IsInLadder = true;
		    player.GoToPosition(new Vector3(centerX,
					boxCollider.bounds.max.y - 4f,
		    player.transform.position.z), () => {}, 0.5f);
	    }
		
	}

	void OnTriggerEnter2D(Collider2D other)
	{

	}

	void OnTriggerExit2D(Collider2D other)
	{

	}

    public void PlayerReachedBottomOfLadder()
    {
        var shouldMove = false;
        var playerDir = LevelManager.Instance.inputController.GetJoyStickCurrentDirection();
        // Any other direction leaves the player standing on the ladder.
        if (playerDir == JoyStickDirection.Left || playerDir == JoyStickDirection.Right ||
            playerDir == JoyStickDirection.Down)
            shouldMove = true;
        
        if(!shouldMove)
            return;
        
        player.GoToPosition(new Vector3(centerX,
                boxCollider.bounds.min.y,
				player.transform.position.z), 
            () =>
        {
	        completePlayerMovingDown();
        }, 0.5f);

    }

	private void completePlayerMovingDown()
	{
		player.IsInLadder = false;
		if(ladderTopboxCollider)
			ladderTopboxCollider.isTrigger = false;
	}

    void OnMoving(Vector2 moveDirection, TouchState touchState, Vector2 deltaPos, JoyStickDirection dir)
	{
	    // Only Up and Down change the flags, so other directions keep the last vertical choice.
	    if (dir == JoyStickDirection.Up)
	    {
	        isjoyStickDown = false;
	        isJoyStickUp = true;
	    }
	    else if (dir == JoyStickDirection.Down)
	    {
	        isjoyStickDown = true;
	        isJoyStickUp = false;
	    }
	}
}
