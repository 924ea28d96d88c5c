using UnityEngine;


#region Public Enums

/// <summary>
/// describes the 4 states a tween can be in
/// </summary>
public enum GoTweenState
{
	/// <summary>
	/// Paused tweens keep their state but skip update ticks; Destroyed goes further than Complete
	/// by removing the tween from play.
	/// </summary>
	Running,	// runing normally
	Paused,		// is running but update ticks are skipped
	Complete,	// tween is finished
	Destroyed	// tween is finished and removed from play
}

#endregion
