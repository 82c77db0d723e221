/*
 * Base for exit effects. AnimateOut always stores the completion callback, and subclasses start a
 * tween whose end calls OnComplete, which runs the callback once and clears it.
 */
using UnityEngine;
using Holoville.HOTween;

public abstract class AnimateOutBase : MonoBehaviour 
{
	public float OutDelay;
	public float OutDuration = 0.5f;
	
	protected SceneLayer.OnCompleteDel	completeHandler;
	
	#region Public Methods
	[ContextMenu( "AnimateOut" )]
	public void TestAnimateOut()
	{
		AnimateOut( null );
	}
	
	public virtual void AnimateOut( SceneLayer.OnCompleteDel onComplete )
	{
		//Save this
		if( completeHandler != null )
		{
			Debug.LogError( "onComplete was not null! This is bad!" );
		}
		
		completeHandler	= onComplete;
	}
	
	protected void OnComplete( TweenEvent data )
	{
		//Call onComplete
		if( completeHandler != null )
		{
			completeHandler();
			completeHandler	= null;
		}
	}
	#endregion
}
