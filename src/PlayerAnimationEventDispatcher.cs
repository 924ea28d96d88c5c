/*
 * Forwards named, parameterless calls to the Gun or to LevelManager's player and enemy
 * controllers, adding only small guards and ordering. Handlers acting on the player's
 * enemyToBeStabbed mostly check it for null first, then show an effect, apply a stab or end an
 * attack state.
 */
using UnityEngine;

public class PlayerAnimationEventDispatcher : MonoBehaviour
{
	public Gun gun;

	#region Player Bullet

	/// <summary>
	/// Shooting is ended on the player even when no Gun is assigned.
	/// </summary>
	public void ShootBullet()
	{
		if (gun != null) 
		{
			gun.Shoot();
		}
		LevelManager.Instance.playerController.EndPlayerShootWithDelay();
	}

	public void ShootPoisonDart()
	{
		if (gun != null) 
		{
			gun.ShootPoisonDart();
		}
	}
	#endregion

	public void TriggerEnemyShoot () 
	{
		// Time is resumed before the enemy fires, so the shot runs with time already restored.
		LevelManager.Instance.timeManager.Resume ();
        LevelManager.Instance.enemyController.ShootBullet();
	}

    #region Stab 
    public void StabAfterJump()
    {
		// Kills the stabbed enemy with the "DeadByStab" label and 0 as the second argument.
		if (LevelManager.Instance.playerController.enemyToBeStabbed != null) 
		{
            LevelManager.Instance.playerController.enemyToBeStabbed.EnemyStabbed("DeadByStab", 0);
		}
    }

    public void PlayStabEffect()
    {
		if (LevelManager.Instance.playerController.enemyToBeStabbed != null) 
		{
			LevelManager.Instance.playerController.enemyToBeStabbed.effectsManager.ShowEffect (EffectType.KStab, true);
		}
    }

    public void StabFromBehind()
    {
		if (LevelManager.Instance.playerController.enemyToBeStabbed != null) 
		{
			// Damage comes from the player's stealth attack value. The enemies' turn is updated
			// even when no enemy was stabbed.
			LevelManager.Instance.playerController.enemyToBeStabbed.CheckAndDie(string.Empty, true, LevelManager.Instance.playerController.GetStealthAttackDamage());
		}
        LevelManager.Instance.enemyController.UpdateEnemiesTurn();
    }

    public void ShowCinematicEffect()
    {
		if (LevelManager.Instance.playerController.enemyToBeStabbed != null) 
		{
			LevelManager.Instance.playerController.enemyToBeStabbed.ShowCinematicEffect();
		}
    }
    #endregion
	
	public void DisableHands () 
	{
		LevelManager.Instance.playerController.ShootingFinished ();
	}

	public void PlayerStoodBack ()
	{
		LevelManager.Instance.playerController.StoodBack ();
	}

	public void SetHangPose () 
	{
	}

    public void SetClingPose()
    {
    }

	public void OnRollOverAnimationComplete () 
	{

	}

	public void JumpRollingAnimationFinished() 
	{
		LevelManager.Instance.playerController.JumpRollingAnimationFinished();
	}

	public void JumpEndAnimtionCompleted() 
	{
        LevelManager.Instance.playerController.JumpEndAnimationFinished();
	}

	#region melle abilities
	public void StabEnemyWithKnife()
	{
		LevelManager.Instance.playerController.StabbedEnemyWithKnife ();
	}
	
	public void StabbedEnemyWithKnifeFromHang()
	{
		LevelManager.Instance.playerController.StabbedEnemyWithKnifeFromHang ();
	}

	public void BulletImpactAnimationFinished()
	{
		LevelManager.Instance.playerController.BulletImpactAnimationCompleted ();
	}

	public void IdleAttackAnimationFinished ()
	{
		LevelManager.Instance.playerController.IdleAttackAnimationFinished ();
	}

	public void PunchAnimationCompleted()
	{
		LevelManager.Instance.playerController.SetJumpEnd ();
	}

	public void TriggerKnifeImpactForEnemy()
	{
		LevelManager.Instance.playerController.TriggerKnifeImpactForEnemy ();
	}

	public void ShowKinfeDeathEffect()
	{
		if (LevelManager.Instance.playerController.enemyToBeStabbed != null) 
		{
			LevelManager.Instance.playerController.enemyToBeStabbed.effectsManager.ShowEffect (EffectType.kMeleeKill, true); 
		}
	}

	public void ShowMidAirPauseKnifeAttack()
	{
		if (LevelManager.Instance.playerController.enemyToBeStabbed != null) 
		{
			LevelManager.Instance.playerController.enemyToBeStabbed.effectsManager.ShowEffect (EffectType.kHeadBlownOff, true); 
			// The disabling coroutine runs on this component, so it lasts only as long as this
			// component stays active; it is given 1 second.
			StartCoroutine (LevelManager.Instance.playerController.enemyToBeStabbed.effectsManager.DisableEffects (1f));
		}
	}

	public void HideAttackAnimationFinished()
	{
		LevelManager.Instance.playerController.HideAttackCompleted ();
	}

	public void ShowBloodStreamEffectForSecondCinematicEffect()
	{
		// Expects enemyToBeStabbed to already be assigned when this is called.
		LevelManager.Instance.playerController.enemyToBeStabbed.effectsManager.ShowEffect (EffectType.kBloodStream, true); 
	}

	public void ShowBloodSlashEffectForSecondCinematicEffect()
	{
		LevelManager.Instance.playerController.enemyToBeStabbed.effectsManager.ShowEffect (EffectType.kBloodSlash, true); 
	}

	public void LassoStartAnimation()
	{
		LevelManager.Instance.playerController.TriggerLassoLoopState ();
	}

	public void LassoStartAnimationCompleted()
	{
		LevelManager.Instance.playerController.LassoAttackCompleted ();
	}
	public void TriggerEnemyFallDown()
	{
		LevelManager.Instance.playerController.PunchEnemy ();
	}

	public void StabAttackCompleted()
	{
		// Clears the melee flag directly on the player controller instead of through a method.
		LevelManager.Instance.playerController.isInMeleeAttack = false;
	}

	public void HidingCompleted()
	{
		LevelManager.Instance.playerController.HideCompleted ();
	}
	#endregion

	#region GromeeController
	public void OnCufflinkThrowComplete()
	{
		// Both throw handlers call the same method; only the string argument selects what is
		// thrown.
		LevelManager.Instance.playerController.throwCufflinkMine ("CufflinkMine");
	}

	public void OnGranadeThrowComplete()
	{
		LevelManager.Instance.playerController.throwCufflinkMine ("Granade");
	}
	#endregion
}
