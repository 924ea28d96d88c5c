using System;

/// <summary>
/// describes the different types of update performed by GoTween
/// </summary>
public enum GoUpdateType
{
	/// <summary>
	/// Says which Unity update loop drives a tween; TimeScaleIndependentUpdate keeps running when
	/// Time.timeScale is 0.
	/// </summary>
	Update,					// regular Update
	LateUpdate,				// LateUpdate
	FixedUpdate,			// FixedUpdate
	TimeScaleIndependentUpdate	// Ignores timeScale in Update
}


public enum GoLoopType
{
	RestartFromBeginning,	// start from the beginning of the sequence and tween to the end
	PingPong,				// tween to the end of the sequence and then tween to the beginning
}


/// <summary>
/// What to do when a tween is added for a property that another running tween already animates.
/// </summary>
public enum GoDuplicatePropertyRuleType
{
	None,
	RemoveRunningProperty,
	DontAddCurrentProperty
}


public enum GoLogLevel
{
	None,
	Info,
	Warn,
	Error
}


public enum GoLookAtType
{
	None,
	NextPathNode,
	TargetTransform
}


/// <summary>
/// These are bit flags, so types can be combined, for example Position | Eulers is 5.
/// </summary>
[Flags]
public enum GoShakeType
{
	Position = 1,
	Scale = 2,
	Eulers = 4
}


public enum GoSmoothingType
{
	Lerp,
	Slerp
}

#region Spline Enums

/// <summary>
/// describes the spline type used
/// </summary>
public enum GoSplineType
{
	StraightLine,
	QuadraticBezier,
	CubicBezier,
	CatmullRom,
}

#endregion
