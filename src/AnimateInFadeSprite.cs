/*
 * Fades a tk2d sprite in. HOTween.From sets its alpha to zero, then tweens it linearly back to the
 * colour the sprite had when AnimateIn ran. The tween starts after InDelay, and its end goes to
 * the base OnComplete.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateInFadeSprite : AnimateInBase
{
	protected tk2dBaseSprite	theSprite;
	
	#region Unity Hooks
	protected virtual void Awake()
	{
		theSprite = GetComponent<tk2dBaseSprite>();
		
		if( theSprite == null )
		{
			Debug.LogError( "The sprite is null" );
		}
	}
	#endregion

	#region AnimateInBase overrides
	public override void AnimateIn( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateIn( onComplete );
		
		Color c	= theSprite.color;
		
		TweenParms parms	= new TweenParms()
								.Prop( "color", new PlugColor( new Color( c.r, c.g, c.b, 0 ) ) )
								.Delay( InDelay )
								.Ease( EaseType.Linear )
								.OnComplete( OnComplete );
		
		HOTween.From( theSprite, InDuration, parms );
	}
	#endregion
}
