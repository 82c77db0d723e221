/*
 * Base for entrance effects. AnimateIn either stores the caller's completion callback
 * (WaitForComplete) or fires it at once. Subclasses start a tween whose end calls OnComplete,
 * which runs the stored callback once.
 */
using UnityEngine;
using Holoville.HOTween;

public abstract class AnimateInBase : MonoBehaviour 
{
	public bool		WaitForComplete	= true;		//If true we wait until the animation is over to call onComplete
	public float	InDuration		= 0.5f;
	public float	InDelay;
	
	protected SceneLayer.OnCompleteDel	completeHandler;
	
	#region Public Methods
	[ContextMenu( "AnimateIn" )]
	public void TestAnimateIn()
	{
		AnimateIn( null );
	}
	
	public virtual void AnimateIn( SceneLayer.OnCompleteDel onComplete )
	{
		//Save this
		if( completeHandler != null )
		{
			Debug.LogError( "onComplete was not null! This is bad!" );
		}
		
		if( WaitForComplete )
		{
			completeHandler	= onComplete;
		}
		else
		{
			completeHandler = null;
			if( onComplete != null )
			{
				onComplete();
			}
		}
	}
	
	protected void OnComplete( TweenEvent data )
	{
		//Call onComplete
		if( completeHandler != null )
		{
			completeHandler();
			// Clearing it lets the next AnimateIn start without the error log.
			completeHandler	= null;
		}
	}
	#endregion
}
