/*
 * Fades a tk2d sprite out. HOTween.To tweens its alpha linearly to zero, keeping RGB, over
 * OutDuration after OutDelay, then calls the base OnComplete. The sprite is left transparent
 * rather than hidden.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

public class AnimateOutFadeSprite : AnimateOutBase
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

	#region AnimateOutBase overrides
	public override void AnimateOut( SceneLayer.OnCompleteDel onComplete )
	{
		base.AnimateOut( onComplete );
		
		Color c	= theSprite.color;
		
		TweenParms parms	= new TweenParms()
								.Prop( "color", new PlugColor( new Color( c.r, c.g, c.b, 0 ) ) )
								.Delay( OutDelay )
								.Ease( EaseType.Linear )
								.OnComplete( OnComplete );
		
		HOTween.To( theSprite, OutDuration, parms );
	}
	#endregion
}
