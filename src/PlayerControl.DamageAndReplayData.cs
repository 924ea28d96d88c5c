/*
 * Gameplay helpers on the player controller: damage and weapon-type lookups read armory data from
 * GameManager's data holder, and ammo and selection checks read the session's selected armories. A
 * set of state flags answers whether the player is attacking, falling or moving. Replay input is
 * recorded through UpdatePlayerReplayData, which hands a PlayerData snapshot to the replay manager
 * only while no replay is playing. GetJoyStickDirectionInReplay turns a recorded direction into a
 * four-way joystick value. Teardown unsubscribes from the replay pause event, and ReviveFinished
 * restores the level's player controller after a revive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public partial class PlayerControl : MonoBehaviour 
{
	/// <summary>
	/// Reads the o59 armory level's behaviour string as comma-separated fields and parses the
	/// second one, so "x,25" gives 25. A string without a comma, or a non-numeric second field,
	/// throws.
	/// </summary>
	public int GetStabAttackDamage() 
	{
		ArmoryModel armory = GameManager.Instance.skDataHolder.GetArmory("o59");
		ArmoryLevelData armoryLevel = GameManager.Instance.skDataHolder.GetArmoryLevelData("o59");
		string damage = armoryLevel.behaviour;
		string[] totalDamage = damage.Split(',');
		return int.Parse(totalDamage[1]);
	}

	public int GetHandAttackDamage()
	{
		ArmoryModel armory = GameManager.Instance.skDataHolder.GetArmory("o60");
		ArmoryLevelData armoryLevel = GameManager.Instance.skDataHolder.GetArmoryLevelData("o60");
		return armoryLevel.damage;
	}

	/// <summary>
	/// Sets usedAmmoCount to zero on every armory in the session's armory info, so per-level ammo
	/// use limits start again from nothing.
	/// </summary>
	void UpadateUsedAmmoCountForLevel()
	{
		List<ArmoryModel> info = GameManager.Instance.gameSessionHandler.GetArmoryInfo();
		for(int index = 0;index < info.Count;index ++)
		{
			info[index].usedAmmoCount = 0;
		}
	}

	/// <summary>
	/// Returns false when the selection list is null or o59 is selected, and true when the given
	/// weapon is not among the selected armories. Otherwise it returns true only once the weapon's
	/// use limit is reached or its ammo is gone, so a limit of 3 with 3 used gives true.
	/// </summary>
	public bool CanShowHandAction(string weaponCode)
	{
		bool show = false;
		if(GameManager.Instance.gameSessionHandler.selectedArmories != null)
		{
			if(IsWeaponSelected("o59"))
			{
				show = false;
			}
			else if(GetArmoryInSelectedArmories(weaponCode) == null)
			{
				show = true;
			}
			else
			{
				ArmoryModel armory	= GameManager.Instance.skDataHolder.GetArmory(weaponCode);
				int usedAmmoCount = armory.usedAmmoCount;
				ArmoryLevelData armoryLevel = GameManager.Instance.skDataHolder.GetArmoryLevelData(weaponCode);
				if(usedAmmoCount >= armoryLevel.ammoUseLimit || armory.ammoCount <= 0)
				{
					show = true;
				}
			}
		}
		else
		{
			show = false;
		}

		return show;
	}

	/// <summary>
	/// Scans by object code and expects selectedArmories to be non-null, which CanShowHandAction
	/// checks before calling it.
	/// </summary>
	bool IsWeaponSelected(string weaponCode)
	{
		int armorySelectedCount = GameManager.Instance.gameSessionHandler.selectedArmories.Count;
		bool isSelected = false;
		for(int armoryIndex = 0; armoryIndex < armorySelectedCount; armoryIndex ++)
		{
			if(GameManager.Instance.gameSessionHandler.selectedArmories[armoryIndex].objectCode == weaponCode)
			{
				isSelected = true;
				break;
			}
		}
		
		return isSelected;
	}

	bool IsPlayerInAttackState()
	{
		if(isShooting || InDogAttack || isInMeleeAttack || InLassoAttack 
		   || isEnemyStabbed || playerPunchedEnemy || isFallingFromMidAirAttack 
		   || isFallingFromMidAirShoot || IsPlayerFallDown)
		{ 
			return true;
		}

		return false;
	}

	/// <summary>
	/// Codes not listed, including null, fall through to Gun.
	/// </summary>
	public WeaponType GetWeaponType(string objectCode)
	{
		var type = WeaponType.Gun;
		switch (objectCode)
		{
			case "o88":
				type = WeaponType.Gun;
				break;
			case "o59":
				type = WeaponType.Knife;
				break;
			case "o61":
				type = WeaponType.ShoeKnife;
				break;
			case "o89":
				type = WeaponType.UmbrellaGun;
				break;
			case "o91": 
				type = WeaponType.Lasso;
				break;
			case "o90":
				type = WeaponType.AutomaticRiffle;
				break;
			case "o93":
				type = WeaponType.PoisonDart;
				break;
			case "o92":
				type = WeaponType.CufflinkMine;
				break;	
			case "o198":
				type = WeaponType.Granade;
				break;
			case "o60":
				type = WeaponType.HandAction;
				break;
		}
		
		return type;
	}

	public delegate void Callback();

	public void EnableSoftGlow(bool status)
	{
		SoftGlow.SetActive(status);
	}
	public bool IsPlayerFalling() {

		return FallingFromHang || fallingFromAir || fallingFromAirAfterPause || isFallingFromMidAirAttack;
	}
	public void SetVelocityZero()
	{
		animator.SetFloat ("Speed", 0);
		movementDirection	= Vector2.zero;
		rigidBody.velocity	= Vector2.zero;
	}

	 public JoyStickDirection GetJoyStickDirectionInReplay(Vector2 direction)
	    {
	        PlayerData data = GameManager.Instance.replayManager.GetCurrentSlotPlayerData();

	        JoyStickDirection joyStickDirection = JoyStickDirection.None;  
	        Vector2 axis = Vector2.zero;
	        // A zero vector returns None. Otherwise the larger component decides and a tie goes to
	        // the vertical axis, so (0.6, -0.8) gives Down and (0.5, 0.5) gives Up.
	        if (direction.magnitude > 0)
	        {
	            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
	            {
	                axis = Vector2.right * Mathf.Sign(direction.x);
	            }
	            else
	            {
	                axis = Vector2.up * Mathf.Sign(direction.y);
	            }

	            if (axis.x != 0)
	            {
	                if (axis.x > 0)
	                {
	                    joyStickDirection = JoyStickDirection.Right;
	                }
	                else
	                {
	                    joyStickDirection = JoyStickDirection.Left;
	                }
	            }
	            if (axis.y != 0)
	            {
	                if (axis.y > 0)
	                {
	                    joyStickDirection = JoyStickDirection.Up;
	                }
	                else
	                {
	                    joyStickDirection = JoyStickDirection.Down;
	                }
	            }
	        }
	        return joyStickDirection;
	    }

	public bool IsPlayerMovingUsingJoystick() {
        // A held touch counts as moving even while the direction is zero.
        if (movementDirection.magnitude > 0 || playerTouchState == TouchState.Touching) {
            return true;
        }
        return false;
	    }
	public void UpdatePlayerReplayData(TouchState touchState, Vector3 position,PlayerData.ActionType actionType, 
            PlayerData.MovementType movementType , Vector2 direction, long enemyId=0, 
			int attackType = 0)
	    {
	        // Recording is skipped during playback, so replayed actions are not recorded again.
	        if (!GameManager.Instance.replayManager.playReplay )
	        {
	            PlayerData data = new PlayerData();
	            data.movementDirection = direction;
	            data.playerPosition = position;
	            data.actionType = actionType;
	            data.touchState = touchState;
	            data.movementType = movementType;
	            data.attackedEnemyIndex = enemyId;
				data.attackType = attackType;
	            GameManager.Instance.replayManager.saveSlots(data);
	        }
	    }


	public Vector2 GetMovementDirection()
	{
		return movementDirection;
	}

	void OnDestroy(){
		if (GameManager.Instance != null && GameManager.Instance.replayManager != null) {
			GameManager.Instance.replayManager.OnReplayPaused -= OnReplayPause;
		}
		// Time scale is global, so a fast-forwarded replay would otherwise stay sped up after the
		// player is gone.
		if (GameConstants.REPLAY_FASTFORWARD) {
			Time.timeScale = 1;
		}
	}

	void UpdateAnalytics(long enemyId)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		string analyticsType = null;
		// A dead player outside level L1 leaves the type null and sends it with empty parameters.
		// A living player sends playerHealth with the campaign level as a string.
		if (isDead) {
			if (GameManager.Instance.gameSessionHandler.currentLevel == "L1") {
				analyticsType = "L1_2A09";
			}
		} else {
			parameters.Add ("campaignLevel", string.Empty +GameManager.Instance.gameSessionHandler.CurrentCampaignLevel);
			analyticsType = "playerHealth";
		}
		AnalyticsManager.FireAnalyticsEvent (analyticsType, parameters);
	}

	public void ReviveFinished()
	{
		// Works on the level's registered player controller. The idle state is skipped if this
		// player has fallen down, and life equal to the master revive value is added last.
		LevelManager.Instance.playerController.reviveAvailable = false;
		if(!IsPlayerFallDown)
			LevelManager.Instance.playerController.SetIdleState();
		LevelManager.Instance.playerController.IsActive = true;
		LevelManager.Instance.playerController.AddLife(GameManager.Instance.skDataHolder.masterValues.revive);
	}
}
