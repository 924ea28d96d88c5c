// Stands in for GoKit's AbstractGoTween: state, play/pause/destroy and the completion handler shared by tweens and chains.
using System;

public abstract class AbstractGoTween
{
	public bool autoRemoveOnComplete = true;
	internal GoTweenState state = GoTweenState.Running;
	internal Action<AbstractGoTween> onComplete;

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		this.onComplete = onComplete;
	}

	public void play()
	{
		state = GoTweenState.Running;
		Go.addTween(this);
	}

	public void pause()
	{
		state = GoTweenState.Paused;
	}

	public void destroy()
	{
		state = GoTweenState.Destroyed;
		Go.removeTween(this);
	}

	// One frame's step; true once the tween is over.
	internal bool tick(float deltaTime)
	{
		if (state != GoTweenState.Running) return state != GoTweenState.Paused;
		if (!update(deltaTime)) return false;
		state = GoTweenState.Complete;
		if (onComplete != null) onComplete(this);
		return true;
	}

	// The runner's step; true once the tween is to leave it.
	internal bool step(float deltaTime)
	{
		return tick(deltaTime) && autoRemoveOnComplete;
	}

	protected abstract bool update(float deltaTime);
}
