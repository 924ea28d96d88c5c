/*
 * Base for screens; each virtual hook does nothing unless a subclass overrides it.
 */
using UnityEngine;



public abstract class UIBase : MonoBehaviour 
{
	public virtual void SetData (object obj)
	{
	}
	public virtual void InitClass ()
	{
	}
	public virtual void BackButtonPress()
	{
	}
	public virtual void HomeButtonPress()
	{
	}
}
